/// <summary>
/// One object type code, 502, which equals GameObjectType.GAMEOBJECT_MONSTER.
/// </summary>
public enum OBJECT_TYPE
{
	OBJ_MONSTER = 502,
}
