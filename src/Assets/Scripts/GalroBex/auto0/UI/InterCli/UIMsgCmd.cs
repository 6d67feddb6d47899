/// <summary>
/// UI message code equal to NPCID.TALK_WINDOW and ID.MsgType.ShowNpcTalkWindow.
/// </summary>
public enum UIMsgCmd
{
	NpcTalkWindow = 13314,
}
