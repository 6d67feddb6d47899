/// <summary>
/// Single NPC talk message value, UITrigger, equal to 300.
/// </summary>
public enum NpcTalkMsgEnum
{
	UITrigger = 300,
}
