/*
 * Switches the settings window between three tabs (UI, performance and hook) by highlighting one
 * tab sprite, showing that tab's buttons and activating its panel. mState records the open tab.
 * ClosePanel hides the panel for the current mState, so each Click_ method calls it before
 * changing mState. comeback_Click forwards a reset to the open tab's panel component. The account
 * buttons dispatch messages and clear auto login.
 */
using UnityEngine;
using System.Collections.Generic;
using AFEngine;

public class SettingPanelController : MonoBehaviour
{
	/// <summary>
	/// 0-挂机设置面板 1-游戏设置面板 2-性能设置面板
	/// </summary>
	int mState;

	/// <summary>
	/// 标签列表
	/// </summary>
	public List<UISprite> mBgList;

	/// <summary>
	/// 按钮列表
	/// </summary>
	public List<GameObject> mButtonList;
	
	/// <summary>
	/// 界面设置面板
	/// </summary>
	public GameObject mUISettingPanel;

	/// <summary>
	/// 挂机设置面板
	/// </summary>
	public GameObject mHookSettingPanel;

	/// <summary>
	/// 性能设置面板
	/// </summary>
	public GameObject mPerformanceSettingPanel;

    private HookPanel _hookPanel;

    public UILabel mPersonalCentreTitle;
	/// <summary>
	/// Opens the UI panel directly, then Click_UI closes and reopens it so the tab sprites and
	/// buttons are laid out as well.
	/// </summary>
	void Start () 
	{
        _hookPanel = mHookSettingPanel.GetComponent<HookPanel>();
		mState = SettingState.UI;
		mUISettingPanel.SetActive (true);
		mHookSettingPanel.SetActive (false);
		mPerformanceSettingPanel.SetActive (false);
		Click_UI ();
		
	}
	
	public void Click_UI()
	{
        // Runs whenever the UI tab opens, including from Start, provided the hook panel component
        // was found.
        if (_hookPanel != null)
        {
            _hookPanel.BackSetting();
        }
		// The selected tab gets the "shangan_hong" sprite and the others get "shangan_hei".
		// mBgList needs at least three entries.
		mBgList[0].spriteName = "shangan_hong";
		mBgList[1].spriteName = "shangan_hei";
		mBgList[2].spriteName = "shangan_hei";

		// Button 2 is hidden on this tab, and buttons 0, 1 and 3 are spaced 381 units apart at y
		// -292. mButtonList needs at least four entries.
		for (int i=0; i<mButtonList.Count; ++i)
		{
			if (i == 2)
			{
				mButtonList[i].SetActive(false);
			}
			else
			{
				mButtonList[i].SetActive(true);
			}
		}
		mButtonList[0].transform.localPosition = new Vector3(-381.0f,-292.0f);
		mButtonList[1].transform.localPosition = new Vector3(0.0f,-292.0f);
		mButtonList[3].transform.localPosition = new Vector3(381.0f,-292.0f);

		ClosePanel ();
		mState = SettingState.UI;
		mUISettingPanel.SetActive (true);
	}
	
	public void Click_Performance()
	{
		mBgList[0].spriteName = "shangan_hei";
		mBgList[1].spriteName = "shangan_hong";
		mBgList[2].spriteName = "shangan_hei";
		
		// Only button 3 stays visible on the performance tab.
		mButtonList [0].SetActive (false);
		mButtonList [1].SetActive (false);
		mButtonList [2].SetActive (false);
		mButtonList [3].SetActive (true);

		ClosePanel ();
		mState = SettingState.PERFORMANCE;
		mPerformanceSettingPanel.SetActive (true);
	}
	
	public void Click_Hook()
	{
		mBgList[0].spriteName = "shangan_hei";
		mBgList[1].spriteName = "shangan_hei";
		mBgList[2].spriteName = "shangan_hong";
		
		for (int i=0; i<mButtonList.Count; ++i)
		{
			mButtonList[i].SetActive(false);
		}

		ClosePanel ();
		mState = SettingState.HOOK;
		mHookSettingPanel.SetActive (true);
	}
	
	/// <summary>
	/// Hides only the panel named by mState, so it must run before mState is changed.
	/// </summary>
	public void ClosePanel()
	{
		switch (mState)
		{
		case SettingState.HOOK:
			mHookSettingPanel.SetActive (false);
			break;
		case SettingState.UI:
			mUISettingPanel.SetActive (false);	
			break;
		case SettingState.PERFORMANCE:
			mPerformanceSettingPanel.SetActive (false);
			break;
		}
	}

    public void ChangeRoleButton_Click()
    {
        MsgDispatch.SendMsg(32858, null, false);
        DisplayMap.mIsAutoLogin = false;
    }

    public void ChangeAccoutButton_Click()
    {
        MsgDispatch.SendMsg(32857, true, false);
        DisplayMap.mIsAutoLogin = false;
    }

	/// <summary>
	/// Only the UI and performance tabs have a reset. On the hook tab, or when the tab's panel is
	/// inactive, nothing happens.
	/// </summary>
	public void comeback_Click()
	{
		switch (mState)
		{
		case SettingState.UI:
			if (mUISettingPanel.activeSelf)
			{
				UISettingPanel uiSettingPanel = mUISettingPanel.GetComponent<UISettingPanel>();
				uiSettingPanel.comeback_Click();
			}
			break;
		case SettingState.PERFORMANCE:
			if (mPerformanceSettingPanel.activeSelf) 
			{
				EffectSettingPanel effectSettingPanel = mPerformanceSettingPanel.GetComponent<EffectSettingPanel>();
				effectSettingPanel.comeback_Click();
			}
			break;
		}
	}

    public void PersonalCentreButton_Click()
    {
        // Looks up the receiver by the object name "AF_Recieve" at click time.
        Recieve recieve = GameObject.Find("AF_Recieve").GetComponent<Recieve>();
        recieve.OpenAccountsManager();
    }
    public void ButtonSound()
    {
        Global.OpenCloseSound();
    }
}

/// <summary>
/// Plain int constants, so they can serve as switch labels against mState.
/// </summary>
public class SettingState
{
	/// <summary>
	/// 挂机
	/// </summary>
	public const int HOOK = 0;

	/// <summary>
	/// 界面
	/// </summary>
	public const int UI = 1;

	/// <summary>
	/// 性能
	/// </summary>
	public const int PERFORMANCE = 2;
}
