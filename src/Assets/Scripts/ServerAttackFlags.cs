/// <summary>
/// Server attack flag codes, with AttackDead set to 1.
/// </summary>
public enum ServerAttackFlags
{
	AttackDead = 1,
}
