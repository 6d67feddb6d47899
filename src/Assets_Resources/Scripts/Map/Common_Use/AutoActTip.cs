/*
 * Each frame, while DisplayMap has a target, mirrors DisplayMap's shared flags into an on-screen
 * tip. The Content object is shown with a status sprite picked by the first matching state, and
 * hidden when the target is stopped or no state applies. The checks run in a fixed priority:
 * stopped, auto-fight state 2, state 1, collecting, cross-auto, then hide. ADD_HIDE_AUTOFIGHT_TIPS
 * is sent with 0 whenever the tip is hidden, and on every frame in the fight and collecting
 * states. Awake and HideAutoTips share the same hide path.
 */
using UnityEngine;

using AF_Graphics;
using AFEngine;

public class AutoActTip : MonoBehaviour
{	
	const int ADD_HIDE_AUTOFIGHT_TIPS = 32806;

	public GameObject Content;
	public UISprite mAutoActTipsSprite;
	public UISprite mActTips;
	public TipsEffectUV mAutoActTipsEffectUv;
	
	void Awake()
	{
		HideAutoTips();
	}
    void Update()
    {
		// With no target nothing changes, so the tip keeps whatever visibility it last had.
		if(DisplayMap.mTarget != null)
        {
            // Stopping outranks every auto state; the message and the hide happen only while
            // Content is still active.
            if(DisplayMap.mIsStopDoingSth)
            {
                if(Content.activeSelf)
                {
                    MsgDispatch.SendMsg(ADD_HIDE_AUTOFIGHT_TIPS,0);
                    Content.SetActive(false);
                }
                return;
            }
        	if(DisplayMap.mAutoFightState == 2)
			{
				// Sprite names are reassigned only when they differ, so a state that holds costs
				// just string comparisons per frame.
				if(mAutoActTipsEffectUv.mHead != "hg")
				{
					mAutoActTipsEffectUv.mHead = "hg";
            		mAutoActTipsSprite.spriteName = mAutoActTipsEffectUv.mHead + mAutoActTipsEffectUv.mEffectFrame;
				}
				if(mActTips.spriteName!= "zdzhandouz")
				{
					mActTips.spriteName = "zdzhandouz";
				}			
				MsgDispatch.SendMsg(ADD_HIDE_AUTOFIGHT_TIPS,0);
				if(!Content.activeSelf)
				{
					Content.SetActive(true);
				}
			}
			else if(DisplayMap.mAutoFightState == 1)
			{
				if(mAutoActTipsEffectUv.mHead != "hg")
				{
					mAutoActTipsEffectUv.mHead = "hg";
            		mAutoActTipsSprite.spriteName = mAutoActTipsEffectUv.mHead + mAutoActTipsEffectUv.mEffectFrame;
					mAutoActTipsEffectUv.enabled = true;
				}
				if(mActTips.spriteName!= "zdzhandouz")
				{
					mActTips.spriteName = "zdzhandouz";
				}			
				MsgDispatch.SendMsg(ADD_HIDE_AUTOFIGHT_TIPS,0);
				if(!Content.activeSelf)
				{
					Content.SetActive(true);
				}
			}
			else if(DisplayMap.mIsCollecting)
			{
				if(mAutoActTipsEffectUv.mHead != "hg")
				{
					mAutoActTipsEffectUv.mHead = "hg";
            		mAutoActTipsSprite.spriteName = mAutoActTipsEffectUv.mHead + mAutoActTipsEffectUv.mEffectFrame;
				}
				if(mActTips.spriteName != "zdcaijiz")
				{
					mActTips.spriteName = "zdcaijiz";
				}
				MsgDispatch.SendMsg(ADD_HIDE_AUTOFIGHT_TIPS,0);
				if(!Content.activeSelf)
				{
					Content.SetActive(true);
				}
			}
			else if(DisplayMap.mIsCrossAuto)
			{
				if(mAutoActTipsEffectUv.mHead != "hg")
				{
					mAutoActTipsEffectUv.mHead = "hg";
            		mAutoActTipsSprite.spriteName = mAutoActTipsEffectUv.mHead + mAutoActTipsEffectUv.mEffectFrame;
					mAutoActTipsEffectUv.enabled = true;
				}
				if(mActTips.spriteName!= "zdxunluz")
				{
					mActTips.spriteName = "zdxunluz";
				}
				if (!Content.activeSelf)
				{
					Content.SetActive(true);
				}
			}
			else
			{
                if(Content.activeSelf)
                {
                    MsgDispatch.SendMsg(ADD_HIDE_AUTOFIGHT_TIPS,0);
                    Content.SetActive(false);
                }
			}	
		}
    }
    public void HideAutoTips()
    {
        if(Content.activeSelf)
    		{
    			MsgDispatch.SendMsg(ADD_HIDE_AUTOFIGHT_TIPS,0);
    			Content.SetActive(false);
    		}
    }
}
