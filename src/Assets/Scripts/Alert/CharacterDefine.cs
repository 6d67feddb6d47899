public static class CharacterDefine
{
	public enum ENTITY_TYPE
	{
		ENTITY_TYPE_SKILL = 1,
		ENTITY_TYPE_ITEM = 2,
	}

	public enum INVENTORY_TYPE
	{
		ENTITY_ITEM_POSITION_BEGIN = 0,
		ENTITY_ITEM_POSITION_END = 49,
	}
}
