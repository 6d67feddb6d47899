/*
 * Wraps a ChatText row. Init adds the channel color and label to the text, and GetHeight measures
 * the rendered height that ChatScrollView uses for layout.
 */
using UnityEngine;

public class ChatItem : MonoBehaviour{
	public ChatText chatText;

	public int textId;

	// real chat length
	public int length;

	public int GetHeight(){
		length=chatText.RealHeight();
		return length;
	}

	public void Init(ChatEventHandler chatEventHandler,string text,int type,int id){
		textId=id;
		// For type 6 the "[-]" closes the color right after the label, so only the label is
		// colored. Other channels color the whole line. Types outside 0..6 pass through unchanged.
		if (type <= 6 && type >= 0) {
			if(Chat.colorStr.Length>type && Chat.ChanelStr.Length>type){
				if(type==6){
					//系统
					text=Chat.colorStr[type]+Chat.ChanelStr[type]+"[-]"+text;
				}else{
					text=Chat.colorStr[type]+Chat.ChanelStr[type]+text+"[-]";
				}
			}else{
				Debug.Log("ChatTypeError > "+type);
			}
		} 
		
		if(chatText!=null && chatEventHandler!=null){
			chatText.init(chatEventHandler
			              ,22,1060
			              ,type,text,true);
		}
	}

	public void Clear(){
		chatText.Clear();
	}
}
