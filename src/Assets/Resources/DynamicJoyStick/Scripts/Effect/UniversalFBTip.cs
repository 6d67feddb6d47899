/*
 * Shows short in-dungeon tips chosen by a "talkid" in a window-parameter dictionary: a sliding
 * banner (0), a two-choice prompt (1), a countdown label (2) and a kill-count label (4).
 * HandleParam opens the matching "universalfbtip"+id window, whose AFUIInit passes the same
 * dictionary to Init. Init takes the first '?'-separated piece of "msg", fills the matching
 * widgets and records the id in mNowType. DestroySelf closes the window by rebuilding that name
 * from mNowType, so the recorded id must match the window that was opened. While enabled, every
 * tip also closes itself on the EnterMap event.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using AFEngine;

public class UniversalFBTip : AFUI
{
    public UILabel mText;
    public GameObject mContent;
    public GameObject mCheckTip;
    public UILabel mCheckLeft;
    public UILabel mCheckRight;
    public UILabel mCheckOverTime;

    private string eventLeft;
    private string eventRight;

    public UILabel mTime;
    public UILabel mKillCount;

	//tip类型0小面板、1选择、2计时器
	int mNowType;

	public int GetNowType()
	{
		return mNowType;
	}
	
	public static void HandleParam(Dictionary<object, object> windowparam)
	{
		// talkid must be a boxed int; id 3 opens nothing.
		int TalkID = (int)windowparam["talkid"];

		switch(TalkID)
		{
		case 0:
			AFUIManager.GetInstance().Open("universalfbtip0",windowparam,null);
			break;
		case 1:
			AFUIManager.GetInstance().Open("universalfbtip1",windowparam,null);
			break;
		case 2:
			AFUIManager.GetInstance().Open("universalfbtip2",windowparam,null);
			break;
		case 3:
			break;
		case 4:
			// Kill-count tips are reused: if a type-4 tip already sits under the rotary anchor,
			// where ForKillCount parents it, it is refreshed in place instead of opening a second
			// window.
			UniversalFBTip tip = FindTip(Global.uiMsgReceive._GamePanelController.rotaryAnchor.transform);
			if(tip != null)
			{
				tip.Init(windowparam);
			}
			else
			{
				AFUIManager.GetInstance().Open("universalfbtip4",windowparam,null);
			}
			break;
		}
	}

	public static UniversalFBTip FindTip(Transform tran)
	{
		// Walks the found tips from the last one backwards and returns the first whose type is 4,
		// or null if there is none.
		UniversalFBTip[] tipList = tran.GetComponentsInChildren<UniversalFBTip>();
		for(int i=tipList.Length-1;i>=0;i--)
		{
			if(tipList[i].GetNowType() == 4)
			{
				return tipList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Destroys every type-4 tip under tran except self.
	/// </summary>
	public static void ClearOtherTip(Transform tran,UniversalFBTip self)
	{
		UniversalFBTip[] tipList = tran.GetComponentsInChildren<UniversalFBTip>();
		for(int i=tipList.Length-1;i>=0;i--)
		{
			if(tipList[i].GetNowType() == 4 && tipList[i] != self)
			{
				GameObject.Destroy(tipList[i].gameObject);
			}
		}
	}

	public override void AFUIInit(object param = null)
	{
		Init(param);
	}

	public void Init(object param = null)
	{
		//信息
		Dictionary<object, object> windowparam = (Dictionary<object, object>)param;
		int TalkID = (int)windowparam["talkid"];
		string content = (string)windowparam["msg"];
		// Empty pieces are dropped, so "?text" still yields "text" at index 0; a msg with no
		// non-empty piece leaves index 0 out of range.
		string[] contentList = content.Split(new char[]{'?'},StringSplitOptions.RemoveEmptyEntries);

		//分类
		switch(TalkID)
		{
		case 0:
			ForTip(contentList[0]);
			break;
		case 1:
			ForCheck(contentList[0]);
			break;
		case 2:
			ForOverTime(contentList[0]);
			break;
		case 4:
			ForKillCount(contentList[0]);
			break;
		}

		// Set after the branch, so GetNowType, FindTip and DestroySelf see the new type only once
		// the widgets are filled.
		mNowType = TalkID;
	}

	void OnEnable()
	{
        //进入新场景时隐藏
        MsgDispatch.AddListener(ActionDef.EnterMap, OnMapEnter);
	}

    void OnDisable()
    {
        MsgDispatch.RemoveListener(ActionDef.EnterMap, OnMapEnter);
    }

    void OnMapEnter(object param)
    {
        DestroySelf();
    }

	//小面板
	void ForTip(string numberStr)
	{
		if(Global.uiMsgReceive != null && Global.mRTAnchor != null)
		{
			// Moves the tip under the shared Windows root at the anchor's height, centred
			// horizontally (x = 0).
			transform.parent = Global.uiMsgReceive.Windows.transform;
			Vector3 pos = Global.mRTAnchor.transform.localPosition;
			pos.x = 0;
			transform.localPosition = pos;

			// Starts with zero height so BeginChange can unfold it vertically.
			mContent.gameObject.transform.localScale = new Vector3(1f,0f,1f);

			pos = mContent.gameObject.transform.localPosition;
			pos.y = -218;
			mContent.gameObject.transform.localPosition = pos;

			mContent.SetActive(true);
			mText.text = numberStr;

			HookController.fubenNavigate.NeedNavigate();
			StartCoroutine(BeginChange());
		}
	}

	/// <summary>
	/// After 0.5 s, grows the content's y scale by 0.05 per step (about 20 steps to full), holds it
	/// for 2 s, shrinks it back by the same steps, then closes the tip. Each WaitForSeconds(1/120)
	/// waits at least one frame, so the real speed depends on the frame rate.
	/// </summary>
	IEnumerator BeginChange()
	{
		Transform tf = mContent.gameObject.transform;

		yield return new WaitForSeconds(0.5f);
		while(tf.localScale.y < 1f)
		{
			Vector3 scale = tf.localScale;
			scale.y += 0.05f;
			tf.localScale = scale;
			yield return new WaitForSeconds(1f / 120f);
		}
		yield return new WaitForSeconds(2f);
		while(tf.localScale.y > 0f)
		{
			Vector3 scale = tf.localScale;
			scale.y -= 0.05f;
			tf.localScale = scale;
			yield return new WaitForSeconds(1f / 120f);
		}

		HookController.fubenNavigate.NeedNavigate();
		DestroySelf();
	}

	//选择
	void ForCheck(string content)
	{
		// Fields are '#'-separated. Index 2 is the left event, and the Global.INT_* indices pick
		// the left label, the right event, the right label and the timeout. An empty timeout hides
		// the countdown label.
		string[] contentList = content.Split(new char[]{'#'});
		mCheckTip.SetActive(true);
		eventLeft = contentList[2];
		mCheckLeft.text = contentList[Global.INT_THREE];
		eventRight = contentList[Global.INT_FOUR];
		mCheckRight.text = contentList[Global.INT_5];
		string overTime = contentList[Global.INT_6];
		if(string.IsNullOrEmpty(overTime))
		{
			mCheckOverTime.gameObject.SetActive(false);
		}
		else
		{
			StartCoroutine(BeginCheckOverTime(int.Parse(overTime)));
		}
	}

	/// <summary>
	/// Shows "(Ns)" once per second down to "(1s)", then acts as if the left button was pressed; a
	/// zero or negative value picks left at once.
	/// </summary>
	IEnumerator BeginCheckOverTime(int second)
	{
		while(second > 0)
		{
			mCheckOverTime.text = "(" + second + "s)";
			second--;
			yield return new WaitForSeconds(1);
		}
		OnLeftBtnClick();
	}

	//计时器
	void ForOverTime(string content)
	{
		if(Global.uiMsgReceive != null && Global.mRTAnchor != null)
		{
			transform.parent = Global.uiMsgReceive.Windows.transform;
			Vector3 pos = Global.mRTAnchor.transform.localPosition;
			pos.x = 0;
			transform.localPosition = pos;

			// Expects text shaped as prefix[cd]number[-]suffix, with the Global.INT_* offsets
			// stepping past each marker. A missing marker gives IndexOf -1, and Substring throws.
			int index = content.IndexOf("[cd]");
			string prefix = content.Substring(0,index);
			content = content.Substring(index + Global.INT_FOUR);

			index = content.IndexOf("[-]");
			string numberStr = content.Substring(0,index);
			int second = int.Parse(numberStr);

			string subfix = content.Substring(index + Global.INT_THREE);

			StartCoroutine(BeginOverTime(second,prefix,subfix));
		}
	}

	/// <summary>
	/// Redraws prefix + remaining seconds + suffix once per second, e.g. 3 shows 3, 2, 1, and then
	/// closes the tip.
	/// </summary>
	IEnumerator BeginOverTime(int time,string prefix,string subfix)
	{
		mTime.gameObject.SetActive(true);
		while(time > 0)
		{
			mTime.text = prefix + time +subfix ;
			time--;
			yield return new WaitForSeconds(1);
		}
		DestroySelf();
	}

	//击杀计数
	void ForKillCount(string content)
	{
		if(Global.uiMsgReceive != null)
		{
	        // This is the anchor that HandleParam searches, so a later type-4 message finds and
	        // updates this tip.
	        transform.parent = Global.uiMsgReceive._GamePanelController.rotaryAnchor.transform;
			transform.localPosition = Vector3.zero;
		}
        mKillCount.text = content;
        mKillCount.gameObject.SetActive(true);
    }

	public void OnLeftBtnClick()
	{
		Global.OpenCloseSound();
		// Sends the chosen event string back through IconTalk before closing.
		Global.mInterClient.IconTalk("client_panel", string.Empty, eventLeft);
		DestroySelf();
	}
	
	public void OnRightBtnClick()
	{
		Global.OpenCloseSound();
		Global.mInterClient.IconTalk("client_panel", string.Empty, eventRight);
        // Choosing the right option also switches the map to looping auto-attack and starts the
        // target search.
        DisplayMap.mAutoFightState = AutoType.LoopAttack;
        DisplayMap.mStartFindTarget = true;
		DestroySelf();
	}

    private void DestroySelf()
    {
		string windowsName = "universalfbtip" + mNowType;
        AFUIManager.GetInstance().Close(windowsName);
    }

}
