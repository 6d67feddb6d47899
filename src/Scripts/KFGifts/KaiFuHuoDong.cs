/*
 * Drives a window that is filled by NPC talk messages. Requestor remembers which button to open
 * and asks the server for data. OnNpcTalkWindow keeps only messages for window 201 and routes them
 * by talk id to rebuild the buttons, the top area or the object list, or to refresh the top.
 * Button rebuilds split ';' entries and keep "Local" buttons apart, then click the wanted button
 * or the lowest-index ordinary one. The listener is added in Awake and removed in OnDestroy.
 */
using System.Collections.Generic;
using AFEngine;
using UnityEngine;

public class KaiFuHuoDong : CustomBehavior
{
	public const int WINDOW_ID = 201;
	public const int TALK_BUTTONS = 0;
	public const int TALK_TOP = 1;
	public const int TALK_LIST = 2;
	public const int TALK_FRESH = 3;

	public KaiFuButton mButtonPrefab;
	public UIGrid mButtonGrid;
	public KFTopController mTop;
	public KaiFuDragObj mObjPrefab;
	public UIGrid mObjGrid;
	public UIScrollBar mScrollBar;

	public Dictionary<int, KaiFuButton> AllButtons = new Dictionary<int, KaiFuButton>();
	public Dictionary<int, KaiFuButton> AllLocalButtons = new Dictionary<int, KaiFuButton>();
	public int SelectButton = -1;

	private string mWantedButton = string.Empty;

	void Awake()
	{
		MsgDispatch.AddListener(MsgID.NPCTALK_WINDOW, OnNpcTalkWindow);
	}

	void OnDestroy()
	{
		MsgDispatch.RemoveListener(MsgID.NPCTALK_WINDOW, OnNpcTalkWindow);
	}

	public override void Requestor(FullShieldWindowMsg menu)
	{
		// Only a string parameter is kept as the wanted button text; anything else means the
		// default button is picked.
		mWantedButton = menu != null && menu.param is string ? (string)menu.param : string.Empty;
		Global.mInterClient.IconTalk("kfhd", string.Empty, "100");
	}

	private void OnNpcTalkWindow(object param)
	{
		Dictionary<object, object> dic = (Dictionary<object, object>)param;
		// The (int) unboxing needs boxed int values, and a missing key throws
		// KeyNotFoundException.
		if ((int)dic["windowid"] != WINDOW_ID)
		{
			return;
		}
		// Everything after the first '?' is dropped.
		string msg = ((string)dic["msg"]).Split('?')[0];
		switch ((int)dic["talkid"])
		{
			case TALK_BUTTONS:
				SetButtons(msg);
				break;
			case TALK_TOP:
				SetTop(msg);
				break;
			case TALK_LIST:
				SetList(msg);
				break;
			case TALK_FRESH:
				mTop.FreshButton(msg);
				break;
		}
	}

	private void SetButtons(string msg)
	{
		ClearChildren(mButtonGrid.transform);
		AllButtons.Clear();
		AllLocalButtons.Clear();
		SelectButton = -1;

		// Empty entries are dropped, so "a;;b;" gives two buttons with indices 0 and 1.
		string[] buttons = msg.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < buttons.Length; i++)
		{
			KaiFuButton button = Instantiate(mButtonPrefab) as KaiFuButton;
			// Zero-padded names such as "03" and "12" sort alphabetically in index order up to 99.
			button.name = i.ToString("D2");
			button.transform.parent = mButtonGrid.transform;
			button.transform.localScale = Vector3.one;
			button.mTarget = this;
			button.SetButton(i, buttons[i]);
			// Local buttons are kept apart, so they are never picked as the default below.
			if (button.ButtonName == "Local")
			{
				AllLocalButtons[i] = button;
			}
			else
			{
				AllButtons[i] = button;
			}
		}
		mButtonGrid.Reposition();

		// A button whose label matches the wanted text wins; otherwise the ordinary button with
		// the lowest mIndex is clicked.
		KaiFuButton first = FindButton(mWantedButton);
		if (first == null)
		{
			foreach (KaiFuButton button in AllButtons.Values)
			{
				if (first == null || button.mIndex < first.mIndex)
				{
					first = button;
				}
			}
		}
		// Cleared so that a later rebuild does not reopen the same button.
		mWantedButton = string.Empty;
		if (first != null)
		{
			first.Button_Click();
		}
	}

	/// <summary>
	/// Matches the displayed label text, checking ordinary buttons before local ones.
	/// </summary>
	private KaiFuButton FindButton(string font)
	{
		if (string.IsNullOrEmpty(font))
		{
			return null;
		}
		foreach (KaiFuButton button in AllButtons.Values)
		{
			if (button.ButtonFont.text == font)
			{
				return button;
			}
		}
		foreach (KaiFuButton button in AllLocalButtons.Values)
		{
			if (button.ButtonFont.text == font)
			{
				return button;
			}
		}
		return null;
	}

	private void SetTop(string msg)
	{
		// The message splits at the first '|' into the two parts passed to SetParam; with no '|'
		// the top area is only cleared.
		int split = msg.IndexOf('|');
		if (split < 0)
		{
			mTop.ClearParam();
			return;
		}
		mTop.ClearParam();
		mTop.SetParam(msg.Substring(0, split), msg.Substring(split + 1));
	}

	private void SetList(string msg)
	{
		ClearChildren(mObjGrid.transform);
		int split = msg.IndexOf('|');
		string type = split < 0 ? string.Empty : msg.Substring(0, split);
		// With no '|', split is -1, so Substring(0) keeps the whole message and the type stays
		// empty. For example, "rank|a@1;b" gives type "rank" and the objects ("a","1") and
		// ("b","").
		string[] objs = msg.Substring(split + 1).Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < objs.Length; i++)
		{
			string[] parts = objs[i].Split('@');
			KaiFuDragObj obj = Instantiate(mObjPrefab) as KaiFuDragObj;
			obj.name = i.ToString("D2");
			obj.transform.parent = mObjGrid.transform;
			obj.transform.localScale = Vector3.one;
			obj.mType = type;
			obj.SetData(parts[0], parts.Length > 1 ? parts[1] : string.Empty);
		}
		mObjGrid.Reposition();
		if (mScrollBar != null)
		{
			// Resets the scrollbar to its start after a rebuild.
			mScrollBar.value = 0f;
		}
	}

	public void LocalButton_Click(string menuName)
	{
		// Clears the top area and the object list before the menu opens.
		mTop.ClearParam();
		ClearChildren(mObjGrid.transform);
		AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg(menuName, null, null));
	}

	private static void ClearChildren(Transform parent)
	{
		// Children are collected first, because changing parents while enumerating the Transform
		// would change the list under the enumerator.
		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in parent)
		{
			children.Add(child.gameObject);
		}
		foreach (GameObject child in children)
		{
			child.transform.parent = null;
			Destroy(child);
		}
	}

	public void ButtonSound()
	{
		Global.OpenCloseSound();
	}
}
