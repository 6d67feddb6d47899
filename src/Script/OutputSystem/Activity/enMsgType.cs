/// <summary>
/// Enum with a single message type value, NpcTalkWindow.
/// </summary>
public enum enMsgType
{
	NpcTalkWindow = 13314,
}
