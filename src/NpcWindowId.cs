/// <summary>
/// Two NPC window IDs, 304 and 305.
/// </summary>
public enum NpcWindowId
{
	NPC_ShenQiShenJia_Window = 304,
	NPC_ZhuFuYou_Window = 305,
}
