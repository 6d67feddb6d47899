/// <summary>
/// Holds one window range constant, GEMSTONE_WINDOW, with the value 306.
/// </summary>
public enum NpcTalkWindowRange
{
	GEMSTONE_WINDOW = 306,
}
