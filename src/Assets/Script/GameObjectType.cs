/// <summary>
/// Object type codes 500 to 502; 502 also appears as OBJECT_TYPE.OBJ_MONSTER.
/// </summary>
public static class GameObjectType
{
	public const int GAMEOBJECT_NPC = 500;
	public const int GAMEOBJECT_PLAYER = 501;
	public const int GAMEOBJECT_MONSTER = 502;
}
