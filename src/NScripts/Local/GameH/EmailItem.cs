/*
 * One mail row. SetData stores the mail fields, then redraws the title color, the date text, the
 * background and the state icon.
 */
using System;
using UnityEngine;

public class EmailItem : MonoBehaviour
{
	public UILabel mTitleLabel;
	public UILabel mTimeLabel;
	public UISprite mBg;
	public UISprite mStateIcon;

	public int mTime;
	public string mTitle = string.Empty;
	public int mIndex;
	public int mType;
	public int mState;
	public bool mIsSelected;

	public void SetData(int time, string title, int index, int type, int state, bool isSelected)
	{
		mTime = time;
		mTitle = title ?? string.Empty;
		mIndex = index;
		mType = type;
		mState = state;
		mIsSelected = isSelected;

		// Color tag markup: state 0 gets one color and every other state gets the other.
		mTitleLabel.text = (mState == 0 ? "[fe9c08]" : "[ebdcb8]") + mTitle + "[-]";
		mTimeLabel.text = FormatTime(mTime);
		SetItemBg();
	}

	public void SetItemBg()
	{
		mBg.spriteName = mIsSelected ? "youjian_xuanzhong" : "youjian_di";
		// State 0 takes priority over everything else. The middle icon needs both type 1 and state
		// 1.
		if (mState == 0)
		{
			mStateIcon.spriteName = "youjian_weidu";
		}
		else if (mType == 1 && mState == 1)
		{
			mStateIcon.spriteName = "youjian_fujian";
		}
		else
		{
			mStateIcon.spriteName = "youjian_yidu";
		}
	}

	static string FormatTime(int seconds)
	{
		if (seconds <= 0)
		{
			return string.Empty;
		}
		// The input is seconds since the Unix epoch. The epoch has unspecified kind, which
		// ToLocalTime treats as UTC. The date parts are not zero-padded.
		DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime().AddSeconds(seconds);
		return time.Year + "/" + time.Month + "/" + time.Day;
	}
}
