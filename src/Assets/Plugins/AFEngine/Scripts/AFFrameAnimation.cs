/*
 * Sets the sprite name to prefix + frame on every listed sprite, advancing one frame per
 * updateTime seconds from suffixBegin to suffixEnd. It loops by default. PlayOnce instead stops on
 * the last frame and disables the component.
 */
using System.Collections.Generic;
using UnityEngine;

public class AFFrameAnimation : MonoBehaviour
{
	public List<UISprite> spriteList = new List<UISprite>();
	public string prefix = string.Empty;
	public int suffixBegin;
	public int suffixEnd;
	public float updateTime = 0.1f;
	private bool mLoop = true;

	private int mFrame;
	private float mElapsed;

	public void ChangeAnimation(string newPrefix, int begin, int end, float time)
	{
		prefix = newPrefix;
		suffixBegin = begin;
		suffixEnd = end;
		updateTime = time;
		Restart();
	}

	public void PlayOnce()
	{
		mLoop = false;
		gameObject.SetActive(true);
		enabled = true;
		Restart();
	}

	void OnEnable()
	{
		Restart();
	}

	void Update()
	{
		if (updateTime <= 0f)
		{
			return;
		}
		mElapsed += Time.deltaTime;
		// The loop catches up after long frames. With updateTime 0.1 and a 0.35 s frame it
		// advances three frames and carries 0.05 s over to the next frame.
		while (mElapsed >= updateTime)
		{
			mElapsed -= updateTime;
			mFrame++;
			if (mFrame > suffixEnd)
			{
				if (!mLoop)
				{
					mFrame = suffixEnd;
					ShowFrame();
					enabled = false;
					return;
				}
				mFrame = suffixBegin;
			}
			ShowFrame();
		}
	}

	private void Restart()
	{
		mFrame = suffixBegin;
		mElapsed = 0f;
		ShowFrame();
	}

	private void ShowFrame()
	{
		for (int i = 0; i < spriteList.Count; i++)
		{
			if (spriteList[i] != null)
			{
				spriteList[i].spriteName = prefix + mFrame;
			}
		}
	}
}
