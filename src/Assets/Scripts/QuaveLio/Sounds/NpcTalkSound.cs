/*
 * Plays NPC voice clips chosen by string key. NPCTALKAUDIOSTATE holds the keys, and PlaySound
 * switches on them to pick the matching AudioClip field. Each call stops any current clip, makes
 * the source 2D, swaps the clip if it differs, and plays it when the AudioSource is enabled. A key
 * that matches no case leaves the clip unchanged, so the previous clip plays again.
 */
using UnityEngine;

/// <summary>
/// Callers must pass these constants, since PlaySound's case labels use them directly.
/// </summary>
public class NPCTALKAUDIOSTATE
{
    public const string BIQICHENGZHU = "biqichengzhu";
    public const string CANGKU = "cangku";
    public const string CHUANSONGYUAN = "chuansongyuan";
    public const string JINGYANFUBEN = "jingyanfuben";
    public const string WULINZHENGBA = "wulinzhengba";
    public const string XINSHOUZHIDAOYUAN = "xinshouzhidaoyuan";
    public const string YAODIANSHANGREN = "yaodianshangren";
    public const string XIANGYAOFUMO = "xiangyaofumo";
    public const string SANZUDINGLI = "sanzudingli";
    public const string BOSSTIAOZHAN = "bosstiaozhan";
    public const string TUMOZHANCHANG = "tumozhanchang";
    public const string OPENMALL = "openmall";
    public const string CLOSEMALL = "closemall";
}


public class NpcTalkSound : MonoBehaviour
{
    public AudioClip biqichengzhu;
    public AudioClip cangku;
    public AudioClip chuansongyuan;
    public AudioClip jingyanfuben;
    public AudioClip wulinzhengba;
    public AudioClip xinshouzhidaoyuan;
    public AudioClip yaodianshangren;
    public AudioClip xiangyaofumo;
    public AudioClip sanzudingli;
    public AudioClip bosstiaozhan;
    public AudioClip tumozhanchang;
    public AudioClip openmall;
    public AudioClip closemall;

    /// <summary>
    /// Assigned in Start, so PlaySound depends on Start having run.
    /// </summary>
    private AudioSource mAudio;

    void Start()
    {
        mAudio = GetComponent<AudioSource>();
    }
    public void PlaySound(string state)
    {
        // Any clip still playing is cut off, so only one NPC voice is heard at a time.
        if (mAudio.isPlaying == true)
        {
            mAudio.Stop();
        }
        switch (state)
        {
            case NPCTALKAUDIOSTATE.BIQICHENGZHU:
                // spatialBlend 0 makes the source fully 2D, so its volume does not depend on the
                // listener's distance. Every case sets it before choosing the clip.
                mAudio.spatialBlend = 0f;
                // The clip is assigned only when it differs. Play after the switch still restarts
                // it from the beginning.
                if (mAudio.clip != biqichengzhu)
                {
                    mAudio.clip = biqichengzhu;
                }
                break;
            // The remaining cases repeat the same steps for their own key and clip field.
            case NPCTALKAUDIOSTATE.CANGKU:
                mAudio.spatialBlend = 0f;

                if (mAudio.clip != cangku)
                {
                    mAudio.clip = cangku;
                }
                break;
            case NPCTALKAUDIOSTATE.CHUANSONGYUAN:
                mAudio.spatialBlend = 0f;

                if (mAudio.clip != chuansongyuan)
                {
                    mAudio.clip = chuansongyuan;
                }
                break;
            case NPCTALKAUDIOSTATE.JINGYANFUBEN:
                mAudio.spatialBlend = 0f;

                if (mAudio.clip != jingyanfuben)
                {
                    mAudio.clip = jingyanfuben;
                }
                break;
            case NPCTALKAUDIOSTATE.WULINZHENGBA:
                mAudio.spatialBlend = 0f;

                if (mAudio.clip != wulinzhengba)
                {
                    mAudio.clip = wulinzhengba;
                }
                break;
            case NPCTALKAUDIOSTATE.XINSHOUZHIDAOYUAN:
                mAudio.spatialBlend = 0f;

                if (mAudio.clip != xinshouzhidaoyuan)
                {
                    mAudio.clip = xinshouzhidaoyuan;
                }
                break;
            case NPCTALKAUDIOSTATE.YAODIANSHANGREN:
                mAudio.spatialBlend = 0f;

                if (mAudio.clip != yaodianshangren)
                {
                    mAudio.clip = yaodianshangren;
                }
                break;
            case NPCTALKAUDIOSTATE.XIANGYAOFUMO:
                mAudio.spatialBlend = 0f;

                if (mAudio.clip != xiangyaofumo)
                {
                    mAudio.clip = xiangyaofumo;
                }
                break;
            case NPCTALKAUDIOSTATE.SANZUDINGLI:
                mAudio.spatialBlend = 0f;

                if (mAudio.clip != sanzudingli)
                {
                    mAudio.clip = sanzudingli;
                }
                break;
            case NPCTALKAUDIOSTATE.BOSSTIAOZHAN:
                mAudio.spatialBlend = 0f;

                if (mAudio.clip != bosstiaozhan)
                {
                    mAudio.clip = bosstiaozhan;
                }
                break;
            case NPCTALKAUDIOSTATE.TUMOZHANCHANG:
                mAudio.spatialBlend = 0f;

                if (mAudio.clip != tumozhanchang)
                {
                    mAudio.clip = tumozhanchang;
                }
                break;
            case NPCTALKAUDIOSTATE.OPENMALL:
                mAudio.spatialBlend = 0f;

                if (mAudio.clip != openmall)
                {
                    mAudio.clip = openmall;
                }
                break;
            case NPCTALKAUDIOSTATE.CLOSEMALL:
                mAudio.spatialBlend = 0f;

                if (mAudio.clip != closemall)
                {
                    mAudio.clip = closemall;
                }
                break;

        }
        // When the source is disabled, the clip is still switched but nothing plays.
        if (mAudio.enabled)
        {
            mAudio.Play();
        }
    }
}
