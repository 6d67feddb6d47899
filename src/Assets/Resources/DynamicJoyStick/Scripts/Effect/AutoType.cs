/// <summary>
/// One constant, LoopAttack = 1; the class holds no other members.
/// </summary>
public static class AutoType
{
	public const int LoopAttack = 1;
}
