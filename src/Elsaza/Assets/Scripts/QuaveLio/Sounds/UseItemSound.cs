/*
 * Plays the clip for ID 1003 through an AudioSource made 2D in Start. Other IDs replay the clip
 * already set.
 */
using UnityEngine;

public class UseItemSound : MonoBehaviour
{
    public AudioClip _1003;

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
            case 1003:
                mAudioSource.clip = _1003;
                break;
        }
        // The clip is assigned even when the source is disabled.
        if (mAudioSource.enabled)
        {
            mAudioSource.Play();
        }
    }
}
