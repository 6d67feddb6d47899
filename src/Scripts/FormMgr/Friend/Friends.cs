/*
 * Shows the player's contacts split into three groups by each entry's "title" value, filling a
 * UIGrid with one FriendItem per entry of the group chosen through Requestor. SetInitData copies
 * entries from the main character's mFriends dictionary into three lists under a lock, then
 * SetData creates rows for the current ShowStat, filtered by the search label. ClearData destroys
 * the rows, and Refresh, fired by the Abandon event, runs both. Clicking a row opens one shared
 * operation panel; its buttons act on the remembered operationName and first close the panel
 * through OtherClick.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InterMsg;
using AFEngine;

public class Friends : CustomBehavior
{
	/// <summary>
	/// These values are both the "title" codes read from each entry and the codes the move buttons
	/// send to FriendChange, so changing one changes the grouping and the request together.
	/// </summary>
	public const int FRIENDS	= 100;
	public const int ENEMY		= 50;
	public const int BLACKLIST	= 20;
	public FriendItem itemPrefab;
	public List<Dictionary<object,object>> listFriend = new List<Dictionary<object, object>>();
	public List<Dictionary<object,object>> listEnemy = new List<Dictionary<object, object>>();
	public List<Dictionary<object,object>> listBlack = new List<Dictionary<object, object>>();
	public UIGrid itemGrid;
	/// <summary>
	/// Picks which list SetData shows; stays on FRIENDS until Requestor chooses another.
	/// </summary>
	int ShowStat = FRIENDS;
	public UILabel ChouRen;
	
	public UIScrollBar itemScrollBar;
	public UILabel inputSearch;
	public GameObject operationPanel;
	public GameObject oneKeyAddButton;		//一键添加好友
	
	void Awake()
	{
		// Paired with RemoveListener in OnDestroy so a destroyed panel is not called back.
		MsgDispatch.AddListener(EventIndexes.Abandon,this.Refresh);
	}
	
	private void OnDestroy()
	{
		MsgDispatch.RemoveListener(EventIndexes.Abandon,this.Refresh);
	}
	
	void Start () 
	{
		itemScrollBar.value = 0.01f;
		itemScrollBar.barSize = 0.1f;
        itemScrollBar.Velvovan_IsChange = true;
		// config.SongShen also switches the alert text in DragToEnemyButton_Click, so the two must
		// stay in step.
		if( config.SongShen )
		{
			ChouRen.text = "加入屏蔽";
		}
		else
		{
			ChouRen.text = "转至仇人";
		}
		operationPanel.SetActive(false);
    }
	
	public override void Requestor( FullShieldWindowMsg menu )
	{
		// Two menu labels map onto ENEMY; an unknown label keeps the previous ShowStat, but the
		// data is still refetched and rebuilt.
		switch(menu.menu)
		{
		case "好友":
			ShowStat = FRIENDS;
			break;
		case "屏蔽":
		case "仇人":
			ShowStat = ENEMY;
			break;
		case "黑名单":
			ShowStat = BLACKLIST;
			break;
		default:
			break;
		}
		Global.mInterClient.FriendFresh();
		SetInitData();
	}
	
	public override void Init(object param)
	{
		if(GuideTip.Instance != null)
			GuideTip.Instance.ShowGuide(oneKeyAddButton.transform,"kuang",178,85,2,gameObject,"OneKeyAdd",null);
	}
	
	public void OnSearch ()
	{
		operationPanel.SetActive(false);
		ClearData();
		// Destroy only takes effect at the end of the frame, so the rebuild from the already
		// filled lists is delayed a little; searching does not refetch data.
		Invoke("SetData",0.01f);
	}

	public void OneKeyAdd()
	{
		Global.mInterClient.IconTalk ("friendrecomm", string.Empty, "100");
	}
	
	private void Refresh( object param=null )
	{
		ClearData();
		SetInitData();
	}
	
	public void SetInitData()
	{
		listFriend.Clear();
		listEnemy.Clear();
		listBlack.Clear();
		// Locks on the same dictionary object the client holds, so enumeration does not overlap
		// other code that locks it.
		lock(Global.mInterClient.mMainCharacter.mFriends)
		{
			foreach(System.Object d in (Global.mInterClient.mMainCharacter.mFriends as Dictionary<object,object>).Values)
			{
				Dictionary<object,object> d1 = d as Dictionary<object,object>;
				// Each entry needs an int under "title"; a missing key or another type throws, and
				// titles other than the three constants are dropped.
				switch((int)d1["title"])
				{
				case FRIENDS:
					listFriend.Add(d1);
					break;
				case ENEMY:
					listEnemy.Add(d1);
					break;
				case BLACKLIST:
					listBlack.Add(d1);
					break;
				}
			}
		}
		SetData();
	}

	private void SetData()
	{
		switch(ShowStat)
		{
		case FRIENDS:
			for(int i = 0; i < listFriend.Count; i++)
			{
				Dictionary<object,object> item = listFriend[i];
				newData(item);
			}
			break;
		case ENEMY:
			for(int i = 0; i < listEnemy.Count; i++)
			{
				Dictionary<object,object> item = listEnemy[i];
				newData(item);
			}
			break;
		case BLACKLIST:
			for(int i = 0; i < listBlack.Count; i++)
			{
				Dictionary<object,object> item = listBlack[i];
				newData(item);
			}
			break;
		}
		// The scrollbar reset runs in a coroutine, so it is applied after a short wait rather than
		// in the same frame as the rebuild.
		itemGrid.Reposition();
		StartCoroutine (DelayToSetScrollBar());
	}

	private IEnumerator DelayToSetScrollBar ()
	{
		yield return new WaitForSeconds (0.0166666688f);
		itemScrollBar.value = 0.01f;
	}

	private void newData(Dictionary<object,object> item)
	{
		string name = (string)item["name"];
		// The placeholder text counts as an empty search; otherwise the name must contain the
		// search text as a case-sensitive substring, e.g. "ab" keeps "cab" but not "AB".
		if(!inputSearch.text.Equals("请输入") && !name.Contains(inputSearch.text))
			return;
		
		MakeFriendItem(item);
	}
	
	void MakeFriendItem(Dictionary<object,object> item)
	{
		FriendItem newFriendItem = Instantiate( itemPrefab ) as FriendItem;
		
		newFriendItem.SetFriendsPanel( this );
		newFriendItem.Init( item );
		
		itemGrid.AddChild( newFriendItem.transform );
		// Scale is reset after parenting so the new row keeps unit size under the grid.
		newFriendItem.transform.localScale = Vector3.one;
	}
	
	void OnClick()
	{
		OtherClick();
	}
	
	void ClearData ()
	{
		foreach (Transform child in itemGrid.transform)
		{
			Destroy (child.gameObject);
		}
	}

	public void OnOperation(FriendItem item)
	{
		// Rows showing the player's own name are refused before the panel opens.
		if (Global.mInterClient.mMainCharacter.mName.Equals (item.labelName.text)) 
		{
			Global.Alert("无法对自己进行操作");
			return;
		}

		// operationActive is 0 while the panel is closed; if it is open, it is closed first and
		// reopened for the clicked row only when operationName differs from this GameObject's
		// name.
		if(operationActive == 0)
		{
			ShowOperationPanel(item.transform.localPosition,item.labelName.text);
		}
		else
		{
			OtherClick();
			if(operationName != gameObject.name)
			{
				ShowOperationPanel(item.transform.localPosition,item.labelName.text);
			}
		}
	}

	void ShowOperationPanel(Vector3 pos,string name)
	{
		operationPanel.SetActive(true);
		operationActive = 1;		
		operationName = name;
	}
	
	public void CheckButton_Click()
	{
		OtherClick();
		Ranking.CheckPlayer(operationName);
	}
	
	public void DeleteButton_Click()
	{
		OtherClick();
		// -1 is sent for deletion, while the other move buttons send the group constants.
		Global.mInterClient.FriendChange(operationName,-1);
		Global.Alert("已删除好友 " + operationName);
	}
	
	public void DragToBlackListButton_Click()
	{
		OtherClick();
		Global.mInterClient.FriendChange(operationName,BLACKLIST);
		Global.Alert("已将 " + operationName + " 拉至黑名单");
	}
	
	public void DragToEnemyButton_Click()
	{
		OtherClick();
		Global.mInterClient.FriendChange(operationName,ENEMY);
		if(config.SongShen)
		{
			Global.Alert("已将 " + operationName + " 加入屏蔽列表");
		}
		else
		{
			Global.Alert(operationName + " 现在是您的仇人");
		}
	}
	
	public void DragToFriendsButton_Click()
	{
		OtherClick();
		Global.mInterClient.FriendChange(operationName,FRIENDS);
		Global.Alert("已将 " + operationName + " 添加为好友");
	}
	
	public void PrivateChatButton_Click()
	{
		OtherClick();
		OtherCharacterOption.Whisper(operationName);
	}
	
	/// <summary>
	/// Read by every action button; it keeps the last name even after OtherClick closes the panel.
	/// </summary>
	private string operationName;
	private int operationActive;
	public void OtherClick()
	{
		operationPanel.SetActive(false);
		operationActive = 0;
	}

	public void PlaySound()
	{
		Global.OpenCloseSound ();
	}
	
}
