/*
 * Plays an effect fixed at a map tile. On init it records the tile's pixel anchor and, when
 * isAddEffect is set, places mObj on the middle map layer at that tile and links mObj back to this
 * effect. Each update starts or stops the effect's AudioSource, depending on whether the tile lies
 * within range of the main player. DestroyTheEnd removes the audio component and the map object
 * before the base teardown runs.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

/// <summary>
/// 地图固定位置特效
/// </summary>
public class DisplayEffectMCPosition : DisplayEffectMC
{
    public DisplayObjectEffect mObj = null;

    /// <summary>
    /// Pixel anchor of the tile, read only by isInMap; it stays at one until TheInit fills it.
    /// </summary>
    private Vector2 mCan = Vector2.one;

    public int mForHuoqiang = 0;
    
    public bool isAddEffect = true;  //飞行过程中的特效是否添加到地图中
    
    public void Display_EffectMCPosition(Eff param, int resID)
    {
        Display_EffectMC(param, resID);
    }
    
    public override void TheInit()
    {
        base.TheInit();
        // Tiles are 48 by 32 pixels, and x gets half a tile width while y gets a full tile height,
        // so tile (10, 5) gives (504, 192).
        mCan = new Vector2(mParam.paramX * 48 + 24, mParam.paramY * 32 + 32);
        // mObj is dereferenced without a check, so it must be set before this runs whenever
        // isAddEffect is true.
        if (isAddEffect)
        {
            mObj.set_owner(DisplayMap.mLayerMid);
            mObj.set_position(mParam.paramX, mParam.paramY);
            mObj.mEffectMC = this;
            DisplayMap.mLayerMid.add_object(mObj);
        }
    }

    public override void TheUpdate()
    {
        base.TheUpdate();
        if (EffectObj != null)
        {
            // isInMap dereferences mTarget, so the null check has to come first; when there is no
            // player the sound is stopped.
            if (DisplayMap.mTarget != null && isInMap())
            {
                AudioSource audioSource = EffectObj.GetComponent<AudioSource>();
                if (audioSource != null && audioSource.enabled && !audioSource.isPlaying)
                {
                    audioSource.Play();
                }
            }
            else
            {
                AudioSource audioSource = EffectObj.GetComponent<AudioSource>();
                if (audioSource != null && audioSource.isPlaying)
                {
                    audioSource.Stop();
                }
            }
        }
    }
	
	public bool isInMap()
	{
		// On each axis the limit is the map's width or height times the main camera's orthographic
		// size, truncated to int. The comparison is strict, so a distance exactly equal to the
		// limit counts as out of range.
		if (Math.Abs(DisplayMap.mTarget.mPixelPositionX - mCan.x) < (int)(DisplayMap.mWidth * Camera.main.orthographicSize)
		    && Math.Abs(DisplayMap.mTarget.mPixelPositionY - mCan.y) < (int)(DisplayMap.mHeight * Camera.main.orthographicSize))
		{
			return true;
		}
		return false;
	}


    public override void DestroyTheEnd()
    {
        if (EffectObj != null)
        {
            AudioSource audioSource = EffectObj.GetComponent<AudioSource>();
            if (audioSource != null)
            {
                // Only the AudioSource component is destroyed here, not the effect object itself.
                GameObject.Destroy(audioSource);
            }
        }

        if (mObj != null)
        {
            DisplayMap.mLayerMid.remove_object(mObj);
            mObj.DestroyTheEnd(true);
            // Clearing mObj after its own teardown keeps a second call from touching it again.
            mObj = null;
        }

        base.DestroyTheEnd();
    }
}
