/*
 * Plays one of two scene clips chosen by a SCENEAUDIOSTATE key through an AudioSource made 2D in
 * Start. Looping is turned off before each play.
 */
using UnityEngine;

public class SCENEAUDIOSTATE
{
    public const string FEIXIE = "feixie";
    public const string RENWU = "renwu";
}

public class SceneSound : MonoBehaviour
{
    private AudioSource mAudioSource;
    public AudioClip feixie;
    public AudioClip renwu;

    void Start()
    {
        mAudioSource = GetComponent<AudioSource>();
        mAudioSource.spatialBlend = 0f;
    }

    public void PlaySound(string state)
    {
        // Looping is cleared on every call, whatever it was set to before.
        mAudioSource.loop = false;
        // A key that matches no case leaves the current clip, which plays again below.
        switch (state)
        {
            case SCENEAUDIOSTATE.FEIXIE:
                mAudioSource.clip = feixie;
                break;
            case SCENEAUDIOSTATE.RENWU:
                mAudioSource.clip = renwu;
                break;
        }
        // A disabled source skips playback.
        if (mAudioSource.enabled)
        {
            mAudioSource.Play();
        }
    }
}
