/// <summary>
/// Enum of two NPC talk style values, 310 and 311.
/// </summary>
public enum enNpcTalkStyle
{
	enShop = 310,
	enDaBiao = 311,
}
