/// <summary>
/// Two event codes that equal the MsgID values 13314 and 32879.
/// </summary>
public enum EventType
{
	NpcTalkWindow = 13314,
	UIConfirmSureCancle = 32879,
}
