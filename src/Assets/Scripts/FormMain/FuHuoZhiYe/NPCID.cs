/// <summary>
/// NPC message code, equal to UIMsgCmd.NpcTalkWindow and ID.MsgType.ShowNpcTalkWindow.
/// </summary>
public enum NPCID
{
	TALK_WINDOW = 13314,
}
