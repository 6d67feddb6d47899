/*
 * Keeps chat messages oldest-first in a list capped at MaxCount and looks up a message's
 * neighbours by id. Every add drops the oldest entries once the cap is passed. CreateChatMsg and
 * Add(type, text) take ids from one static counter shared by all instances, so ids rise in
 * creation order.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChatMsg{
	public int id, type;
	public string text;
}

/// <summary>
/// Chat message mgr,save all local chat message
/// </summary>

public class ChatMsgMgr {
	/// <summary>
	/// Every add trims at once, so the list never holds more than MaxCount + 1 items, even briefly.
	/// </summary>
	public const int MaxCount=200;

	private List<ChatMsg> chatMsgs=new List<ChatMsg>();
	public static int msgIndexCount=0;

	public void Add(ChatMsg chatMsg){
		chatMsgs.Add (chatMsg);
		if (chatMsgs.Count > MaxCount) {
			chatMsgs.RemoveRange(0,chatMsgs.Count-MaxCount);
		}
	}

	/// <summary>
	/// The list holds at most MaxCount before this add, so at most one message is dropped: the
	/// oldest. It goes into outDataMsgs and true is returned, so the caller can discard that
	/// message's row.
	/// </summary>
	public bool Add(ChatMsg chatMsg, List<ChatMsg> outDataMsgs){
		chatMsgs.Add (chatMsg);
		if (chatMsgs.Count > MaxCount) {
			for(int i=0;i<chatMsgs.Count-MaxCount;i++){
				outDataMsgs.Add(chatMsgs[0]);
			}
			chatMsgs.RemoveRange(0,chatMsgs.Count-MaxCount);
			return true;
		}
		return false;
	}
	
	public static ChatMsg CreateChatMsg(int type, string text){
		ChatMsg chatMsg = new ChatMsg ();
		msgIndexCount++;
		chatMsg.type = type;
		chatMsg.id = msgIndexCount;
		chatMsg.text = text;
		return chatMsg;
	}

	public void Add(int type,string text){
		ChatMsg chatMsg=new ChatMsg();
		chatMsg.text=text;
		chatMsg.type=type;
		msgIndexCount++;
		chatMsg.id=msgIndexCount;
		chatMsgs.Add (chatMsg);
		if (chatMsgs.Count > MaxCount) {
			chatMsgs.RemoveRange(0,chatMsgs.Count-MaxCount);
		}
	}

	public ChatMsg[] GetAll(){
		return chatMsgs.ToArray();
	}

	public void Clear(){
		chatMsgs.Clear ();
	}

	/// <summary>
	/// Returns the message just before id (older), or null if id is absent or already first.
	/// </summary>
	public ChatMsg GetFrontOf(int id){
		if (chatMsgs.Count == 0) {
			return null;
		}
		
		int i = 0;
		for (i = 0; i < chatMsgs.Count; i++) {
			if(chatMsgs[i].id==id){
				break;
			}
		}
		
		if (i != chatMsgs.Count && i != 0) {
			return chatMsgs[i-1];
		}
		return null;
	}
	
	/// <summary>
	/// Returns the message just after id (newer), or null if id is absent or last.
	/// </summary>
	public ChatMsg GetBottomOf(int id){
		if (chatMsgs.Count == 0) {
			return null;
		}
		
		int i = 0;
		for (i = 0; i < chatMsgs.Count; i++) {
			if(chatMsgs[i].id==id){
				break;
			}
		}
		
		if (i != chatMsgs.Count && i != chatMsgs.Count - 1) {
			return chatMsgs[i+1];
		}
		return null;
	}	

}
