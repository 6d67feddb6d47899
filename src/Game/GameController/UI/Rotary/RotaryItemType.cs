/// <summary>
/// Two rotary item type codes: SKILL is 32807 and ITEM is 32805.
/// </summary>
public enum RotaryItemType
{
	SKILL = 32807,
	ITEM = 32805,
}
