/*
 * Plays the item pickup clip for ID 1 through the AudioSource cached in Start, which is set to 2D.
 * Other IDs replay the current clip.
 */
using UnityEngine;

public class GetItemSound : MonoBehaviour
{
    public AudioClip _Effect_get;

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
                mAudioSource.clip = _Effect_get;
                break;

        }
        if (mAudioSource.enabled)
        {
            // GetComponent returns the same first AudioSource that Start cached.
            GetComponent<AudioSource>().Play();
        }
    }
}
