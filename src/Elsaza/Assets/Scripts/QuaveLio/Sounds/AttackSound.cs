/*
 * Plays one attack clip for ID 1201 through the attached AudioSource, made 2D in Start. Any other
 * ID replays whatever clip is already set.
 */
using UnityEngine;

public class AttackSound : MonoBehaviour
{
    public AudioClip _1201;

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
            case 1201:
                mAudioSource.clip = _1201;
                break;
        }
        // When the source is disabled, the clip is still assigned but nothing plays.
        if (mAudioSource.enabled)
        {
            mAudioSource.Play();
        }
    }
}
