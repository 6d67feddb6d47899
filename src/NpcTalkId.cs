/// <summary>
/// Single NPC talk ID, NPC_Window, with the value 1.
/// </summary>
public enum NpcTalkId
{
	NPC_Window = 1,
}
