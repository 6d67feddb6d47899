/// <summary>
/// Holds entity type codes and the begin and end item positions, 0 and 49.
/// </summary>
public static class CharacterDefine
{
	public enum ENTITY_TYPE
	{
		ENTITY_TYPE_SKILL = 32807,
		ENTITY_TYPE_ITEM = 32805,
	}

	public enum INVENTORY_TYPE
	{
		ENTITY_ITEM_POSITION_BEGIN = 0,
		ENTITY_ITEM_POSITION_END = 49,
	}
}
