/*
 * Fills and runs an NPC dialog window built from NGUI widgets. StartInsertData parses a JSON task
 * payload into fields of the shared XmlDataParse component found on the object named Game. It then
 * rebuilds the view from those fields: the colored speaker-and-text label, the accept or finish
 * button, and a grid of reward icons. The button either accepts a task, starts a five-second
 * auto-confirm countdown, or follows a pending link, and GetTaskButton acts on that choice after a
 * distance check against the NPC. Closing goes out through MsgDispatch ids, and message 32869
 * redraws text and rewards while this component is alive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AFEngine;

public class DialogController : MonoBehaviour
{
	/// <summary>
	/// mButtonText is copied from the parser on each StartInsertData and selects the button mode.
	/// mTaskLinktext holds a link the button follows instead of the parser's default action, and it
	/// is cleared for every new dialog.
	/// </summary>
	string mButtonText = string.Empty,mTaskLinktext = string.Empty,mLinkText = string.Empty;
	public GameObject mContent,mHtmlList,mNotAllowTouch;
	public UILabel mNpcNameLabel;
	public ChatMessage _chatMessage;
	public UILabel mItemNumLab,mItemNameLab,mItemPriceLab;
	public GameObject mButtonBg;
	public GameObject mButtonContent;
	public UISprite mButtonStateImg;
	public UILabel mTaskNameLab;
	public UILabel mButtonTaskLabel;
	public RewardItem mRewardImgPref;
	public Transform mRewardImgListTran;
	public GameObject mScrollBackground;
	public UIDragScrollView uiContentDragContents;
	public GameObject mTaskPanel;
	public Transform mContentBgL,mContentBgR;
	public UILabel ListLabel;
	public UIGrid mRewardGrid;
	UISprite mAnniutexiaoSprite;
	/// <summary>
	/// Local position of the reward panel, captured in Start; CleanData springs the panel back to
	/// its x and y.
	/// </summary>
	Vector3 _orgSpringPos;
	UIPanel mRewardTranUIPanel;
	private XmlDataParse _xmlDataParse;

	void Awake()
	{
		// Requires a scene object named Game that carries XmlDataParse; StartInsertData repeats
		// the lookup in case it is called before Awake.
		_xmlDataParse = GameObject.Find("Game").GetComponent<XmlDataParse>();
	}
	
	void Start () 
	{
		ResetClip();
		mRewardTranUIPanel = mRewardImgListTran.GetComponent<UIPanel>();
		_orgSpringPos = mRewardTranUIPanel.transform.localPosition;
		// Paired with the RemoveListener in OnDestroy, so the dispatcher stops calling back into a
		// destroyed component.
		MsgDispatch.AddListener((object)32869,UpdateDialogUI);
	}

	void OnDestroy()
	{
		MsgDispatch.RemoveListener((object)32869,UpdateDialogUI);
		// Cancels a pending auto-confirm countdown started by SetTaskButtonOver; stopping by name
		// matches the string-based StartCoroutine.
		StopCoroutine("AutoCutFinishTime");
	}

	void OnDescLabelClick()
	{
		// Finds the link under the last touch point in the dialog text and hands it to the parser
		// as a link command.
		string url = ListLabel.GetUrlAtPosition(UICamera.lastWorldPosition);
		_xmlDataParse.ParseLinkText(url, string.Empty, false, 0, false);
	}

	public void CleanData()
	{
		mNpcNameLabel.text = string.Empty;
		mTaskNameLab.text = string.Empty;
		ListLabel.text = string.Empty;
		mTaskPanel.SetActive(false);
		// Despite its name, this springs the reward panel back to its starting position rather
		// than removing the spring.
		ResetOffSetAndDestroySpring(mRewardTranUIPanel);
		foreach (Transform child in mRewardGrid.gameObject.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        // Destroy only takes effect at the end of the frame, so detaching here empties the grid
        // immediately and a later Reposition sees only new items.
        mRewardGrid.gameObject.transform.DetachChildren();
	}

	void HideNotAllowTouch()
	{
		mNotAllowTouch.SetActive(false);
		// Runs 0.8 seconds after StartInsertData; until then touches are blocked and the scroll
		// view is free of panel bounds while the content is reset.
		mContent.GetComponent<UIScrollView>().restrictWithinPanel = true;
		// Dragging the text is allowed only while the scroll background is showing.
		if (mScrollBackground.activeSelf)
		{
			uiContentDragContents.enabled = true;
		}
		else {
			uiContentDragContents.enabled = false;
		}
	}

	public void StartInsertData(string xml)
	{
		// Covers a call that arrives before Awake has run on this object.
		if (_xmlDataParse == null)
		{
			_xmlDataParse = GameObject.Find("Game").GetComponent<XmlDataParse>();
		}
		if (!string.IsNullOrEmpty(xml))
		{
			// Any exception while reading the payload falls through to the catch, which shows the
			// raw input as the dialog text. That includes input that is not JSON and an [attach]
			// segment with no closing [-]. Fields set before the failure keep their new values.
			try {
			JsonData jsonData = JsonMapper.ToObject(xml);
			
			if (jsonData != null && LoginController.JsonDataContainsKey(jsonData, "taskroot"))
			{
				JsonData taskroot = jsonData["taskroot"];
				if (taskroot != null)
				{
					if (LoginController.JsonDataContainsKey(taskroot, "title")) 
					{
						mTaskNameLab.text = (string)taskroot["title"];
					}
					if (LoginController.JsonDataContainsKey(taskroot, "content")) 
					{
						string content = (string)taskroot["content"];
						// Example: content "Go [attach]3[-] now" gives attachStr "[attach]3[-]
						// now", pos1 9 and circleStr "3". The replacements yield "Go [ffffff]", a
						// newline, then " (3环)[-] now", so the marker becomes a white color tag
						// around the count.
						if (content.Contains("[attach]"))
						{
							int pos = content.IndexOf("[attach]");
							string attachStr = content.Substring(pos);
							int pos1 = attachStr.IndexOf("[-]");
							// 8 is the length of "[attach]", so this takes the text between the
							// marker and the first [-] after it.
							string circleStr = attachStr.Substring(8, pos1-8);
							if (!string.IsNullOrEmpty(circleStr))
							{
								content = content.Replace(circleStr, "\n (" + circleStr + "环)");
								content = content.Replace("attach", "ffffff");
							}
						}
						_xmlDataParse.mDialogHtml = content;
					} 
					if (LoginController.JsonDataContainsKey(taskroot, "task"))
					{
						JsonData task = taskroot["task"];
						if (task != null)
						{
							if (LoginController.JsonDataContainsKey(task, "id")) 
							{
								_xmlDataParse.mTaskID = (string)task["id"];
							}
							if (LoginController.JsonDataContainsKey(task, "stat")) 
							{
								// The status string also becomes the button text; without a stat
								// key the button keeps whatever text the parser already held.
								_xmlDataParse.mState = _xmlDataParse.mDialogButtonText = (string)task["stat"];
							}
						}
					}
					// Only a payload with a reward key replaces the reward list; otherwise the
					// previous list stays and is drawn again.
					if (LoginController.JsonDataContainsKey(taskroot, "reward"))
					{
						JsonData rewardArray = taskroot["reward"];
						List<string> icons = new List<string>();
						if (rewardArray != null)
						{
							for (int i = 0; i < rewardArray.Count; i++)
							{
								string img = string.Empty;
								string name = string.Empty;
								string num = string.Empty;
								JsonData reward = rewardArray[i];
								if (LoginController.JsonDataContainsKey(reward, "img"))
								{
									img = (string)reward["img"];
								}
								if (LoginController.JsonDataContainsKey(reward, "name"))
								{
									name = (string)reward["name"];
								}
								if (LoginController.JsonDataContainsKey(reward, "num"))
								{
									num = (string)reward["num"];
								}
								// Entries missing any of img, name or num are dropped. Kept ones
								// are packed as img_num_name, for example coin_10_Gold, and split
								// again in ShowRewardImg.
								if (!string.IsNullOrEmpty(img) && !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(num))
								{
									icons.Add(img + "_" + num + "_" + name);
								}
							}
							_xmlDataParse.mRewardImgUrlList = icons;
						}
					}

				}
			}
		 } catch {
					_xmlDataParse.mDialogHtml = xml;
                }

		}
		// From here the view is rebuilt even for an empty payload, using whatever the parser
		// fields hold.
		DisplayMap.mDialogImgIndex = 0;
		mTaskLinktext = string.Empty;
		mNotAllowTouch.SetActive(true);
		ResetClip();
		UIScrollView SV = mContent.GetComponent<UIScrollView>();
		SV.restrictWithinPanel = false;
        SV.movement = UIScrollView.Movement.Vertical;
		// Removes any running spring on the text panel so it cannot pull the content away from the
		// position set next.
		StopMoveDown();
		mHtmlList.transform.localPosition = new Vector3(2, -15, -2);
		mNpcNameLabel.text = _xmlDataParse.mTalkNPCName;
		mButtonText = _xmlDataParse.mDialogButtonText;
		RefreshTaskText();
		// Cancelling first keeps a quick second call from unblocking touches early.
		CancelInvoke("HideNotAllowTouch");
		Invoke("HideNotAllowTouch",0.8f);		
		// ShowButton must follow the reset of mTaskLinktext because it may fill it again from the
		// parser.
		ShowButton();
		ShowRewardImg();
	}

	void RefreshTaskText()
	{
		// Example: NPC name N gives [00ff00]N :[-] followed by the dialog text wrapped in
		// [e9b981]...[-].
		ListLabel.text = AddColor(_xmlDataParse.mTalkNPCName + " :","00ff00") + AddColor(_xmlDataParse.mDialogHtml,"e9b981");
	}

	string AddColor(string str,string color)
	{
		// NGUI color markup: AddColor("Hi", "00ff00") returns [00ff00]Hi[-].
		return "[" + color + "]" + str + "[-]";
	}

	void ResetClip()
	{
		mContent.transform.localPosition = new Vector3(142 ,122, -2);
		UIPanel panel = mContent.GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.baseClipRegion = new Vector4(230, -106.6f, 760.6f,85);
			// Zeroing the offset undoes any scrolling, so the text starts at the top of the fixed
			// clip region.
			panel.clipOffset = new Vector2(0,0);
		}
	}

	public void CloseButtonClicked()
	{
        DisplayMap.mIsDoingTask = false;
        // Unlike GetTaskButton, closing this way clears the doing-task flag.
        MsgDispatch.SendMsg((object)32809, (object)7, false);
		CloseDialog();
	}

	public void CloseDialog()
	{
		MsgDispatch.SendMsg((object)32868, null, false);
	}

	public void GetTaskButton()
	{
		// The dialog closes before the checks, so it is gone even when the distance check below
		// refuses the action.
		CloseDialog();
        if (DisplayMap.mLayerMid != null)
        {
            DisplayObjectPlayer target = DisplayMap.mLayerMid.find_object((uint)_xmlDataParse.mCurNpcID) as DisplayObjectPlayer;
            if (target != null)
            {
                // The player must be within 5 logical units of the NPC on both axes; a gap of 6 on
                // x alone is enough to refuse. A missing NPC is refused the same way, while a
                // missing mid layer skips the check.
                if (Mathf.Abs(DisplayMap.mTarget.mLogicPositionX - target.mLogicPositionX) > 5 ||
                    Mathf.Abs(DisplayMap.mTarget.mLogicPositionY - target.mLogicPositionY) > 5)
                {
                    Global.Alert("距离太远了！");
                    return;
                }
            }
            else
            {
                Global.Alert("距离太远了！");
                return;
            }
        }
        
        DisplayMap.mIsDoingTask = true;
        
		if (mButtonText == "acpt") {
            if (ListLabel.text.Contains("五行轮回"))
            {
                _xmlDataParse.StartToDoTask(150);
            }
            
			DisplayMap.mIsDoTask = true;
			TaskController.IsWaitForNewTask = true;
            
		} else if (mButtonText == "done") {

		}
		// A link captured by ShowButton takes priority over the parser's default button action.
		if (mTaskLinktext != string.Empty)
		{
			_xmlDataParse.GotoTheTarget(mTaskLinktext);
		} else {
			_xmlDataParse.GetTaskButton();
		}
	}

	public void ShowButton()
	{
		// acpt and done come from the task stat field; any other value falls back to pending link
		// text or finish text left on the parser.
		if (mButtonText == "acpt") {
			mTaskPanel.SetActive(true);
			SetTaskButtonGet();
		} else if (mButtonText == "done") {
			mTaskPanel.SetActive(true);
			SetTaskButtonOver();
		} else {
			if (_xmlDataParse.mTaskLinktext != string.Empty){
				mTaskPanel.SetActive(true);
				SetTaskButtonGet();
                mTaskLinktext = _xmlDataParse.mTaskLinktext;
			    // Clearing the parser copy means each pending link drives only one dialog.
			    _xmlDataParse.mTaskLinktext = string.Empty;
			} else if (!string.IsNullOrEmpty(_xmlDataParse.mFinishText)){
				mTaskPanel.SetActive(true);
				SetTaskButtonOver();
                // In the finish state the countdown later follows this text through GetTaskButton.
                mTaskLinktext = _xmlDataParse.mFinishText;
			    _xmlDataParse.mFinishText = string.Empty;
			} else {
				mTaskPanel.SetActive(false);
			}
		}
	}

	void SetTaskButtonOver()
	{
		mButtonStateImg.spriteName = "wanchengrw";
		mButtonTaskLabel.text = "完成奖励";
		// Restarting resets the countdown to a full five seconds whenever the finish state is
		// shown again.
		StopCoroutine("AutoCutFinishTime");
		StartCoroutine("AutoCutFinishTime");
	}

	void SetTaskButtonGet()
	{
		mButtonStateImg.spriteName = "lingqurw";
		mButtonTaskLabel.text = "领取任务";
	}

    IEnumerator AutoCutFinishTime()
    {
		// Trace: second goes 4, 3, 2, 1, 0 with a one-second wait after each decrement, and the
		// check after the fifth wait breaks. GetTaskButton therefore runs about five seconds after
		// the start.
		int second = 5;
		while(true) {
			second -- ;
			yield return new WaitForSeconds(1);
			if (second == 0) {
				break;
			}
		}
		GetTaskButton();
    }

	public void UpdateDialogUI(object param = null)
	{
		if (ListLabel != null)
		{
			RefreshTaskText();
		}
		ShowRewardImg();
	}

    public void onLinkClicked(GameObject sender) 
	{
		if (sender != null)
		{
			_chatMessage.ShowItemPos = sender.transform.position;
		}
		// Item links in the text record their position on the ChatMessage; the dialog closes only
		// when a button mode is set.
		if (mButtonText != string.Empty){
			CloseDialog();
		}
	}

	void BuyItem()
	{
		// Joins the stored link and the quantity label with || into one command string for the
		// parser.
		string str = mLinkText + "||" + mItemNumLab.text;
		_xmlDataParse.ParseLinkText(str, string.Empty, false, 0, false);
	}

	void PlaySound()
	{
		Global.OpenCloseSound();
	}

	public void ButtonSound()
	{
		Global.OpenCloseSound();
	}
	
	public void StopMoveDown()
	{
		SpringPanel sp = mContent.GetComponent<SpringPanel>();
		if (sp != null)
		{
			GameObject.Destroy(sp);
		}
	}

	void ShowRewardImg()
	{
		// mDialogImgIndex ends as the number of icons this call creates, or 0 when the list is
		// empty or the prefab is missing.
		DisplayMap.mDialogImgIndex = 0;
		
		if (_xmlDataParse.mRewardImgUrlList.Count == 0)
		{
			return;
		}
		if (mRewardImgPref == null)
		{
			return;
		}
		foreach (string path in _xmlDataParse.mRewardImgUrlList)
		{
			
			string[] params1 = path.Split('_');
			// Expects img_num_name from StartInsertData: index 0 is the image, 1 the count and 2
			// the name. So coin_10_Gold loads data/coin with name Gold and count 10.
			if (params1.Length > 2)
			{
				RewardItem itemObj = (RewardItem)GameObject.Instantiate(mRewardImgPref);
				if (itemObj != null)
				{
					// Keeps the icon on the reward list's layer and hooks its drag script to that
					// list's scroll view, so dragging an icon scrolls the rewards.
					itemObj.gameObject.layer = mRewardImgListTran.gameObject.layer;
					itemObj.transform.parent = mRewardGrid.gameObject.transform ;
					itemObj.transform.localScale = Vector3.one;
					itemObj.AutoSetData("data/"+params1[0], params1[2], params1[1]);
					UIDragScrollView dragScrollView = itemObj.GetComponent<UIDragScrollView>();
					if (dragScrollView != null)
					{
						dragScrollView.scrollView = mRewardImgListTran.GetComponent<UIScrollView>();
					}
					DisplayMap.mDialogImgIndex ++;
				}
			}
		}
		// Lays out all new children once, after the loop.
		mRewardGrid.Reposition();
	}

	void ResetOffSetAndDestroySpring(UIPanel panel)
	{
		if (panel == null)
		{
			return;
		}
		SpringPanel sp = panel.gameObject.GetComponent<SpringPanel>();
		// Reuses an existing spring or adds one; enabling it animates the panel toward the saved x
		// and y.
		if(sp == null) sp = panel.gameObject.AddComponent<SpringPanel>();
		sp.target.x = _orgSpringPos.x;
		sp.target.y = _orgSpringPos.y;
		sp.enabled = true;
	}

    public void ShowItemTips(GameObject sender)
	{
		if (sender == null)
		{
			return;
		}
		RewardItem rewardItem = sender.GetComponent<RewardItem>();
		// Only reward items with a name open tips; the name is the third part of the packed reward
		// string.
		if (rewardItem != null && !string.IsNullOrEmpty(rewardItem.mName))
		{
			_xmlDataParse.ShowItemTips(rewardItem.mName);
		}
	}

	
}
