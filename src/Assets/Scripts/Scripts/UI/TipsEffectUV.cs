/*
 * Plays a frame-by-frame effect by setting the names of several NGUI sprites, or one tk2d sprite,
 * to mHead followed by a frame number. Frames advance every mSpeed seconds. After
 * mEffectPlayTimeCount seconds of play (0 means forever), the effect is hidden for mDelayTime when
 * mDelay is set, then restarts.
 */
using UnityEngine;
using System.Collections.Generic;
public class TipsEffectUV : MonoBehaviour 
{	
	public enum SpriteType
	{
		UIsprite=0,
		TK2DSprite=1,
	}
	public SpriteType mSpriteType;
	public tk2dSprite mEffecTk2DSprite;
    public List<UISprite> mEffectSprites;
	public bool mDelay;
	public float mDelayTime;
	public float mEffectPlayTimeCount;
	float mEffectPlayTime;
	public int mCount;
	public float mSpeed;
	public int mEffectFrame;
	public string mHead = string.Empty;
	float mEffectTime;
	public bool mIsMakePixelPerfect;
	void Update()
	{
		// Dividing by timeScale cancels game-speed scaling, so frame pacing follows real time.
		mEffectTime += Time.deltaTime / Time.timeScale;
		if(mEffectPlayTimeCount==0 || mEffectPlayTime <mEffectPlayTimeCount)
		{
			if(mEffectTime >= this.mSpeed)
			{
				mEffectPlayTime += mEffectTime;
				if(mSpriteType == SpriteType.UIsprite)
				{
					ReSetEffectSpriteNames();
				}
				else
				{
					mEffecTk2DSprite.SetSprite(mHead+mEffectFrame);
				}
				mEffectTime = 0;
				this.mEffectFrame ++;
				// Frames run from 0 through mCount inclusive. With mCount 3 and mHead "fx", the
				// names go fx0, fx1, fx2, fx3, fx0.
				if(this.mEffectFrame > mCount)
				{
					this.mEffectFrame = 0;
				}
			}
	    }
		else if(mDelay)
		{
			MonoBehaviour mMono = (MonoBehaviour)mEffecTk2DSprite;
			if(mSpriteType == SpriteType.UIsprite)
			{
				HideEffectSprites();
			}
			else
			{
				mMono.enabled = false;
			}
			
			// The pause is counted from the last frame change, because mEffectTime is not reset
			// when playback ends.
			if(mEffectTime >= mDelayTime) 
			{
				mEffectTime = 0;
				mEffectPlayTime = 0;
				if(mSpriteType == SpriteType.UIsprite)
				{
					ShowEffectSprites();
				}
				else
				{
					mMono.enabled = true;
				}
			}
		}		
	}
	
	void ShowEffectSprites()
	{
		foreach(UISprite sp in mEffectSprites)
		{
			sp.enabled = true;
		}
	}
	
	void HideEffectSprites()
	{
		foreach(UISprite sp in mEffectSprites)
		{
			sp.enabled = false;
		}
	}
	
	void ReSetEffectSpriteNames()
	{
		string newSpriteName  = mHead+mEffectFrame;
		foreach(UISprite sp in mEffectSprites)
		{
			sp.spriteName = newSpriteName;
			if(this.mIsMakePixelPerfect)
			{
				sp.MakePixelPerfect();
			}
		}
	}
}
