/*
 * Plays hero sounds by numeric ID through the attached AudioSource, which Start caches and makes
 * 2D. PlaySound picks the field named after the ID and plays it if the source is enabled. An ID
 * outside the eight listed leaves the current clip, which plays again.
 */
using UnityEngine;

public class mHeroSound : MonoBehaviour
{
    /// <summary>
    /// Each field's number is the ID that selects it in PlaySound. An empty field makes that ID
    /// play nothing.
    /// </summary>
    public AudioClip _150;
    public AudioClip _151;
    public AudioClip _152;
    public AudioClip _153;
    public AudioClip _1111;
    public AudioClip _1112;
    public AudioClip _4003;
    public AudioClip _4801;

    private AudioSource mAudioSource;

    void Start()
    {
        mAudioSource = GetComponent<AudioSource>();
        mAudioSource.spatialBlend = 0f;
    }

    public void PlaySound(int ID)
    {
        // There is no default case, so an unknown ID leaves the clip unchanged instead of clearing
        // it.
        switch (ID)
        {
            case 150:
                mAudioSource.clip = _150;
                break;
            case 151:
                mAudioSource.clip = _151;
                break;
            case 152:
                mAudioSource.clip = _152;
                break;
            case 153:
                mAudioSource.clip = _153;
                break;
            case 1111:
                mAudioSource.clip = _1111;
                break;
            case 1112:
                mAudioSource.clip = _1112;
                break;
            case 4003:
                mAudioSource.clip = _4003;
                break;
            case 4801:
                mAudioSource.clip = _4801;
                break;
        }
        // Play on a source that is already playing restarts from the start, so a new hero sound
        // cuts off the previous one.
        if (mAudioSource.enabled)
        {
            mAudioSource.Play();
        }
    }
}
