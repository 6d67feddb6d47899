/*
 * Plays a drop sound loaded from Resources by ID. It plays only when the source is enabled and
 * idle.
 */
using UnityEngine;

public class DropItemSound : MonoBehaviour
{
    
    private AudioSource mAudioSource;

    void Start()
    {
        mAudioSource = GetComponent<AudioSource>();
        mAudioSource.spatialBlend = 0f;
    }
    public void PlaySound(int ID)
    {
        // A call that arrives while a sound is playing is ignored, so overlapping drops do not
        // restart it.
        if (mAudioSource.enabled && !mAudioSource.isPlaying)
        {
            switch (ID)
            {
                case 1:
                    // The clip is loaded by path on every accepted call.
                    mAudioSource.clip = Resources.Load("Audio/tulongaudio/dropitem", typeof(AudioClip)) as AudioClip;
                    break;
                default:
                    // An unknown ID clears the clip and returns without playing.
                    mAudioSource.clip = null;
                    return;
            }
            mAudioSource.Play();
        }
    }
}
