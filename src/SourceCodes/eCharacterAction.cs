/// <summary>
/// One named constant, eCharacterAction_Free, equal to zero, the enum's default.
/// </summary>
public enum eCharacterAction
{
	eCharacterAction_Free = 0,
}
