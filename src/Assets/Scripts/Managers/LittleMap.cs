/*
 * Minimap corner panel. Init resets the slide animation, shows the current map name, totals the
 * activity badge and lays out the icons. The in/out click flips ShowRightTop between the on-screen
 * and off-screen animation states and copies the result into the static mapEmergy. The leave
 * button closes any leave guide and sends a leavefb icon talk.
 */
using System.Collections.Generic;
using UnityEngine;

public class LittleMap : MonoBehaviour
{
	public static bool mapEmergy = true;
	public static Dictionary<int, int> mActivityNum = new Dictionary<int, int>();
	public static int OffDeadTime = 0;

	public UILabel Label_MapName;
	public GameObject mLeaveButton;
	public UIGrid mIconGrid;
	public UILabel mActivityNumLabel;
	public GameObject mActivityRedPoint;
	public GameObject mActivityButton;

	[HideInInspector]
	public bool LeaveGuide = false;
	[HideInInspector]
	public bool ShowRightTop = true;

	void Awake()
	{
		UIEventListener.Get(mLeaveButton).onClick = OnLeaveButtonClick;
		UIEventListener.Get(mActivityButton).onClick = OnActivityButtonClick;
	}

	public void Init()
	{
		mapEmergy = true;
		ShowRightTop = true;
		LittleMapAnimation.SendMsg(LittleMapAnimation.Reset);
		if (Global.mInterClient != null && Global.mInterClient.mMap != null)
		{
			Label_MapName.text = Global.mInterClient.mMap.mName;
		}
		SetActivityParam();
		SetIconPos();
	}

	public void PickUpMapPanel(bool show)
	{
		ShowRightTop = show;
		LittleMapAnimation.SendMsg(show ? LittleMapAnimation.RightTopIdle : LittleMapAnimation.RightOutScreen);
	}

	public void OnInOutMapClick()
	{
		bool show = !ShowRightTop;
		mapEmergy = show;
		PickUpMapPanel(show);
	}

	public void SetIconPos()
	{
		// Inactive icons are left out of the grid layout.
		mIconGrid.hideInactive = true;
		mIconGrid.Reposition();
	}

	public void ReSetIconPos()
	{
		LittleMapAnimation.SendMsg(LittleMapAnimation.Reset);
		ShowRightTop = true;
		SetIconPos();
	}

	public void SetActivityParam()
	{
		int total = EmailController.mEmailNum;
		// For example, 2 emails, a positive OffDeadTime and activity counts {3, 1} give 2 + 1 + 4
		// = 7; a total of 0 clears the label text and hides the red point.
		if (OffDeadTime > 0)
		{
			total++;
		}
		if (mActivityNum != null)
		{
			foreach (int num in mActivityNum.Values)
			{
				total += num;
			}
		}
		mActivityNumLabel.text = total > 0 ? total.ToString() : string.Empty;
		mActivityRedPoint.SetActive(total > 0);
	}

	public void CancelTips()
	{
		// The guide is closed only when LeaveGuide is set; the flag is cleared either way.
		if (LeaveGuide && GuideTip.Instance != null)
		{
			GuideTip.Instance.CloseGuide(false);
		}
		LeaveGuide = false;
	}

	private void OnActivityButtonClick(GameObject go)
	{
		Global.OpenCloseSound();
		AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg(null, null, null, "menu_activity"));
	}

	private void OnLeaveButtonClick(GameObject go)
	{
		ClickLeaveButton();
	}

	public void ClickLeaveButton()
	{
		CancelTips();
		Global.mInterClient.IconTalk("leavefb", string.Empty, "100");
	}
}
