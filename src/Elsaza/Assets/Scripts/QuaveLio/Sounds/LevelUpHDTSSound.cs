/*
 * Plays one of three clips, selected by IDs 10215, 10216 or 10219, through an AudioSource made 2D
 * in Start. Play runs whenever the source is enabled.
 */
using UnityEngine;

/// <summary>
/// 高速通关
/// </summary>
public class LevelUpHDTSSound : MonoBehaviour
{
    public AudioClip _10215;
    public AudioClip _10216;
    public AudioClip _10219;


    private AudioSource mAudioSource;

    void Start()
    {
        mAudioSource = GetComponent<AudioSource>();
        mAudioSource.spatialBlend = 0f;
    }

    public void PlaySound(int ID)
    {
        // An ID not listed keeps the previous clip, and that clip plays again.
        switch (ID)
        {
            case 10215:
                mAudioSource.clip = _10215;
                break;
            case 10216:
                mAudioSource.clip = _10216;
                break;
            case 10219:
                mAudioSource.clip = _10219;
                break;
        }
        // A disabled source skips playback, but the clip chosen above stays assigned.
        if (mAudioSource.enabled)
        {
            mAudioSource.Play();
        }
    }
}
