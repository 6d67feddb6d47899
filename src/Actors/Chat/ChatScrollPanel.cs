/*
 * Feeds channel messages into a ChatScrollView and supplies its row objects from a pool of 100
 * inactive instances kept under parentTransform. Show rebuilds the view for one channel and
 * ShowAll for all channels. Add then forwards only messages that match the current filter.
 * Face-atlas and link requests from rows are passed on to Chat.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChatScrollPanel : MonoBehaviour, ChatEventHandler{
	public Transform parentTransform;
	public ChatScrollView chatScrollView;
	public GameObject chatItemPref;

	public Chat chat;

	// pre-generate 
	private List<GameObject> preGenObjs=new List<GameObject>();

	public UIScrollBar scrollBar;

	/// <summary>
	/// Stays -1 until Show or ShowAll runs, and Add ignores messages until then. The value 8 means
	/// every channel.
	/// </summary>
	private int type = -1;

	public void Init(){

		for(int i=0;i<100;i++){
			GameObject itemObj=Instantiate(chatItemPref)as GameObject;
			itemObj.SetActive(false);
			itemObj.transform.parent=parentTransform;
		    preGenObjs.Add(itemObj);
		}

		chatScrollView.SetScrollBar(scrollBar);
	}

	// type==8 show all type
	public void ShowAll(string[] msgs, int[] type){
		this.type = 8;
		ChatMsg[] chatMsgs = new ChatMsg[msgs.Length];
		for (int i = 0; i < chatMsgs.Length; i++) {
			ChatMsg chatMsg = ChatMsgMgr.CreateChatMsg(type[i], msgs[i]);
			chatMsgs[i] = chatMsg;
		}
		chatScrollView.Init (this, NewChatItem, DeleteChatItem, chatMsgs);
	}

	public void Show(int type, string[] msg){
		this.type = type;
		if (msg != null) {
			ChatMsg[] chatMsgs = new ChatMsg[msg.Length];
			for (int i = 0; i < chatMsgs.Length; i++) {
				ChatMsg chatMsg = ChatMsgMgr.CreateChatMsg (type, msg [i]);
				chatMsgs [i] = chatMsg;
			}
			chatScrollView.Init (this, NewChatItem, DeleteChatItem, chatMsgs);
		} else {
			chatScrollView.Init (this, NewChatItem, DeleteChatItem, null);
		}
	}

	public void Add(int type,string msg){
		if (this.type == -1) {
			return;
		}
		// 8: show all ( current channel
		if (this.type != 8 && this.type != type) {
			return;
		}
		// The view discards messages while it is empty, so the first message rebuilds it through
		// Show or ShowAll instead.
		if (!chatScrollView.IsEmpty ()) {
			ChatMsg chatMsg=ChatMsgMgr.CreateChatMsg(type,msg);
			chatScrollView.AddChatMsg (chatMsg);
		} else if (this.type == 8) {
			ShowAll (new string[1] { msg }, new int[1] { type });
		} else {
			Show (type, new string[1] { msg });
		}
	}

	/// <summary>
	/// Takes the first pooled item. The pool holds only the 100 items made in Init plus the items
	/// returned later, so Init must run first, and no more rows than that may be out at once.
	/// </summary>
	public GameObject NewChatItem(){
		// dynNewObj
		GameObject itemObj=preGenObjs[0];
		preGenObjs.RemoveAt(0);
		
		itemObj.transform.parent = null;
		itemObj.SetActive (true);
		return itemObj;
	}

	/// <summary>
	/// Deactivates and clears the row before re-pooling it, so a reused row starts without old
	/// text.
	/// </summary>
	public void DeleteChatItem(GameObject obj){
		obj.SetActive (false);
		ChatItem ci=obj.GetComponent<ChatItem>();
		if(ci!=null){
			ci.Clear();
		}
		// dynDelObj
		obj.transform.parent = parentTransform;
		preGenObjs.Add(obj);
	}

	public UIAtlas GetFaceAtlas ()
	{
		return chat.GetFaceAtlas ();
	}

	public void HadleLink(string link, ChatText sender){
		chat.HadleLink(link,sender);
	}

}
