/*
 * Plays clip 10300 once, then Update repeats it with an 8-second gap. The repeat runs only while
 * that clip is set, stopped, and enabled, and only while DisplayMap.mTarget is null.
 */
using UnityEngine;

public class DengLuSound : MonoBehaviour
{
    public AudioClip _10300;

    /// <summary>
    /// Seconds of silence counted toward the next replay.
    /// </summary>
    private float looptime = 0;

    private AudioSource mAudioSource;

    void Start()
    {
        mAudioSource = GetComponent<AudioSource>();
        mAudioSource.spatialBlend = 0f;
    }

    void Update()
    {
        // The gap counts only while every condition holds and does not reset when one fails.
        if (mAudioSource.isPlaying == false && mAudioSource.clip == _10300 && mAudioSource.enabled == true && DisplayMap.mTarget == null)
        {
            if (looptime < 8)
            {
                looptime += Time.deltaTime;
            }
            else
            {
                looptime = 0;
                mAudioSource.Play();
            }
        }
    }

    public void PlaySound(int ID)
    {
        switch (ID)
        {
            case 10300:
                // Looping is turned off so that Update controls the repeats and their gap.
                mAudioSource.loop = false;
                mAudioSource.clip = _10300;
                break;

          
        }
        if (mAudioSource.enabled)
        {
            mAudioSource.Play();
        }

    }

}
