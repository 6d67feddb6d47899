/*
 * Lists the names taken from the "msg" parameter, which is the text before the first '?' split on
 * commas, one name per line. AddButton_Click sends a friend change for each name and then closes
 * the panel by name; AFUIInit must run first so that names is set.
 */
using System.Collections.Generic;
using AFEngine;

//一键添加好友
public class OneKeyAddFriendsPanel : AFUI
{
	public UILabel labelNames;
	private string[] names;

	public override void AFUIInit(object param)
	{
		Dictionary<object,object> AFParam = (Dictionary<object,object>)param;
		names = ((string)AFParam["msg"]).Split('?')[0].Split(',');
		labelNames.text = string.Join("\n", names);
	}

	public void AddButton_Click()
	{
		foreach (string name in names)
		{
			Global.mInterClient.FriendChange(name, Friends.FRIENDS);
		}
		AFUIManager.GetInstance().Close("onekeyaddfriendspanel");
	}
}
