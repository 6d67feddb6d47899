/*
 * Plays a monster sound loaded from Resources by ID through the cached 2D AudioSource. It restarts
 * any sound already playing.
 */
using UnityEngine;

public class MonsterSound : MonoBehaviour
{
    private AudioSource mAudioSource;

    void Start()
    {
        mAudioSource = GetComponent<AudioSource>();
        mAudioSource.spatialBlend = 0f;
    }

    public void PlaySound(int ID)
    {
        switch (ID)
        {
            case 1:
                // The clip is loaded by path on every call with ID 1.
                mAudioSource.clip = Resources.Load("Audio/tulongaudio/bossdie", typeof(AudioClip)) as AudioClip;
                break;
            default:
                // An unknown ID clears the clip and returns before any playback.
                mAudioSource.clip = null;
                return;
        }
        if (mAudioSource.enabled)
        {
            // Stopping first makes a repeated call restart the clip.
            if (mAudioSource.isPlaying == true)
            {
                mAudioSource.Stop();
            }
            GetComponent<AudioSource>().Play();
        }
    }
}
