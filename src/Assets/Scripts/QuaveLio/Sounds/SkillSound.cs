/*
 * Plays skill sounds chosen by numeric ID through the attached AudioSource. Start caches the
 * source and makes it 2D once. PlaySound maps each listed ID to the field named after it and plays
 * it when the source is enabled. An ID that matches no case leaves the current clip in place,
 * which is played again.
 */
using UnityEngine;

public class SkillSound : MonoBehaviour
{
    /// <summary>
    /// Each field's number is the ID that selects it. A field left empty in the inspector sets a
    /// null clip, and that ID stays silent.
    /// </summary>
    public AudioClip _56;
    public AudioClip _1132;
    public AudioClip _2000;
    public AudioClip _2003;
    public AudioClip _3001;
    public AudioClip _10105;
    public AudioClip _10106;
    public AudioClip _10108;
    public AudioClip _10110;
    public AudioClip _10111;
    public AudioClip _10112;
    public AudioClip _10114;
    public AudioClip _10206;
    public AudioClip _10208;
    public AudioClip _10209;
    public AudioClip _10212;
    public AudioClip _10214;
    public AudioClip _10217;
    public AudioClip _10218;

    private AudioSource mAudioSource;

    void Start()
    {
        mAudioSource = GetComponent<AudioSource>();
        mAudioSource.spatialBlend = 0f;
    }

    public void PlaySound(int ID)
    {
        // There is no default case, so an unknown ID does not clear the clip.
        switch (ID)
        {
            case 56:
                mAudioSource.clip = _56;
                break;
            case 1132:
                mAudioSource.clip = _1132;
                break;
            case 2000:
                mAudioSource.clip = _2000;
                break;
            case 2003:
                mAudioSource.clip = _2003;
                break;
            case 3001:
                mAudioSource.clip = _3001;
                break;
            case 10105:
                mAudioSource.clip = _10105;
                break;
            case 10106:
                mAudioSource.clip = _10106;
                break;
            case 10108:
                mAudioSource.clip = _10108;
                break;
            case 10110:
                mAudioSource.clip = _10110;
                break;
            case 10111:
                mAudioSource.clip = _10111;
                break;
            case 10112:
                mAudioSource.clip = _10112;
                break;
            case 10114:
                mAudioSource.clip = _10114;
                break;
            case 10206:
                mAudioSource.clip = _10206;
                break;
            case 10208:
                mAudioSource.clip = _10208;
                break;
            case 10209:
                mAudioSource.clip = _10209;
                break;
            case 10212:
                mAudioSource.clip = _10212;
                break;
            case 10214:
                mAudioSource.clip = _10214;
                break;
            case 10217:
                mAudioSource.clip = _10217;
                break;
            case 10218:
                mAudioSource.clip = _10218;
                break;
        }

        // Play on a source that is already playing restarts it, so rapid calls cut each other off.
        if (mAudioSource.enabled)
        {
            mAudioSource.Play();
        }
    }
}
