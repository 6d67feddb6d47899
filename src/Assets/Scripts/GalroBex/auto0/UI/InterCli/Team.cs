/*
 * Team panel that lists the main character's group members as TeamItem rows in a grid. It rebuilds
 * the rows when the panel is requested or when a character update touches a group field. Choosing
 * a row opens an operation panel at the row's position and remembers that member's name and state,
 * and the check, whisper and add-friend buttons act on the remembered member. A toggle stores
 * whether teaming is allowed in PlayerPrefs under "group".
 */
using System.Collections.Generic;
using UnityEngine;
using AFEngine;
using InterMsg;

public class Team : CustomBehavior
{
	public TeamItem itemPrefab;
	public UIGrid itemGrid;
	public UIToggle allowTeamToggle;		//允许组队
	public GameObject operationPanel;
	private string operationName = string.Empty;
	private string operationState = string.Empty;

	void Awake()
	{
		// The listener is added in Awake and removed in OnDestroy, so updates stop reaching a
		// destroyed panel.
		MsgDispatch.AddListener((int)InterRecEvent.CHARACTER_UPDATE, OnCharacterUpdate);
	}

	void OnDestroy()
	{
		MsgDispatch.RemoveListener((int)InterRecEvent.CHARACTER_UPDATE, OnCharacterUpdate);
	}

	void Start()
	{
		operationPanel.SetActive(false);
		// A missing key defaults to 1, so the toggle starts on.
		allowTeamToggle.value = PlayerPrefs.GetInt("group", 1) == 1;
		EventDelegate.Add(allowTeamToggle.onChange, OnAllowTeamChange);
	}

	public override void Requestor(FullShieldWindowMsg menu)
	{
		Refresh();
	}

	private void OnCharacterUpdate(object param)
	{
		Dictionary<string, object> fields = param as Dictionary<string, object>;
		if (fields != null && (fields.ContainsKey("mGroupMembers") || fields.ContainsKey("mGroupLeader")))
		{
			Refresh();
		}
	}

	public void Refresh()
	{
		OtherClick();
		ClearData();
		// Each member value is cast to Dictionary<object, object>; a value of any other type
		// throws here.
		foreach (object member in Global.mInterClient.mMainCharacter.mGroupMembers.Values)
		{
			MakeTeamItem((Dictionary<object, object>)member);
		}
		itemGrid.Reposition();
	}

	void MakeTeamItem(Dictionary<object, object> member)
	{
		TeamItem item = Instantiate(itemPrefab) as TeamItem;
		item.SetTeamPanel(this);
		item.Init(member);
		itemGrid.AddChild(item.transform);
		item.transform.localScale = Vector3.one;
	}

	void ClearData()
	{
		// Children are copied into a list first, because detaching them while walking
		// itemGrid.transform would change the collection being enumerated.
		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in itemGrid.transform)
		{
			children.Add(child.gameObject);
		}
		foreach (GameObject child in children)
		{
			// Each child is detached before Destroy, which in Unity takes effect only later in the
			// frame, so the following Reposition no longer counts it.
			child.transform.parent = null;
			Destroy(child);
		}
	}

	public void Pitch_On(Getnameandpos member)
	{
		OtherClick();
		if (member.name.Equals(Global.mInterClient.mMainCharacter.mName))
		{
			Global.Alert("无法对自己进行操作");
			return;
		}
		operationName = member.name;
		operationState = member.state;
		operationPanel.SetActive(true);
		operationPanel.transform.position = new Vector3(member.xpos, member.ypos, operationPanel.transform.position.z);
	}

	public void CheckButton_Click()
	{
		OtherClick();
		Ranking.CheckPlayer(operationName);
	}

	public void PrivateChatButton_Click()
	{
		OtherClick();
		if (operationState.Equals("离线"))
		{
			Global.Alert(operationName + " 不在线");
			return;
		}
		OtherCharacterOption.Whisper(operationName);
	}

	public void AddFriendButton_Click()
	{
		OtherClick();
		MsgDispatch.SendMsg((int)MsgDispatch.EngineMsg.ADDFRIEND, operationName);
	}

	public void OnAllowTeamChange()
	{
		PlayerPrefs.SetInt("group", allowTeamToggle.value ? 1 : 0);
		PlayerPrefs.Save();
	}

	public void OtherClick()
	{
		operationPanel.SetActive(false);
	}

	void OnClick()
	{
		OtherClick();
	}

	public void PlaySound()
	{
		Global.OpenCloseSound();
	}
}
