/// <summary>
/// Message IDs. MSG_QUESTION shares 13314 with NpcTalkMessage.NPCTALK_WINDOW.
/// </summary>
public enum MessageID
{
	MSG_QUESTION = 13314,
	MSG_UPDATEITEM = 16134,
}
