public enum RotaryItemType
{
	SKILL = 1,
	ITEM = 2,
}
