/// <summary>
/// Holds one attack mode constant, 101, which is the same value as GameConst.ATTACK_NONE.
/// </summary>
public static class ATTACK_MODE
{
	public const int MODE_PEACE = 101;
}
