/*
 * Base class for skill effects. It holds the Eff parameters, a play flag that start sets and that
 * completion or teardown clears, and empty TheInit and TheUpdate hooks for subclasses.
 */
using UnityEngine;

public class DisplayEffect
{
    public delegate void SkillCompleteCallBack();

    public SkillCompleteCallBack completeCallBack = null;

    protected Eff mParam;
    public bool mPlayFlag = false;

    protected bool isOwnerEffect = false;

    public void Display_Effect(Eff param)
    {
        mParam = param;
    }

    /// <summary>
    /// Ends playback. It hides the given sprite only when a blank background texture is available,
    /// then runs completeCallBack if one is set.
    /// </summary>
    protected void DispatchComplete(tk2dSprite effectObj)
    {
        mPlayFlag = false;
        Texture2D tex = Global.getBlankBg();

        if (tex != null && effectObj != null)
        {
            effectObj.gameObject.SetActive(false);
        }

        if (completeCallBack != null)
        {
            completeCallBack();
        }

        tex = null;
        return;
    }

    public virtual void TheInit()
    {

    }

    public virtual void TheUpdate()
    {

    }

    public virtual void start()
    {
        mPlayFlag = true;
    }

    public virtual void DestroyTheEnd()
    {
        if (mParam != null)
        {
            mParam = null;
        }

        mPlayFlag = false;
    }
}
