/// <summary>
/// NPC talk window message code 13314, the same value as MessageID.MSG_QUESTION.
/// </summary>
public enum NpcTalkMessage
{
	NPCTALK_WINDOW = 13314,
}
