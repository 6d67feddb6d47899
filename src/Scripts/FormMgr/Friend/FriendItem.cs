/*
 * Row that shows a friend's name, level and online state from a key/value dictionary, and passes
 * clicks to the Friends panel set through SetFriendsPanel.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendItem : MonoBehaviour
{
	public UILabel labelName;
	public UILabel labelLevel;
	public UILabel labelState;

	private Friends mFriends;

	public void SetFriendsPanel(Friends friends)
	{
		mFriends = friends;
	}

	public void Init(Dictionary<object, object> friend)
	{
		labelName.text = Read(friend, "name");
		string level = Read(friend, "level");
		// An empty level leaves the label blank instead of showing "Lv." alone.
		labelLevel.text = string.IsNullOrEmpty(level) ? string.Empty : "Lv." + level;
		// A missing online key reads as empty text, which is not "0", so the friend is shown as
		// online.
		bool online = Read(friend, "online") != "0";
		// Uses NGUI colour tags: [rrggbb] starts a colour and [-] ends it.
		labelState.text = online ? "[00ff00]在线[-]" : "[808080]离线[-]";
	}

	private static string Read(Dictionary<object, object> friend, string key)
	{
		object value;
		if (friend == null || !friend.TryGetValue(key, out value) || value == null)
		{
			return string.Empty;
		}
		return value.ToString();
	}

	void OnClick()
	{
		if (mFriends != null)
		{
			mFriends.OnOperation(this);
		}
	}
}
