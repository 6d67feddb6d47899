/// <summary>
/// Numeric codes 1 to 5, one for each boss category.
/// </summary>
public enum BossType
{
	worldBoss = 1,
	eliteBoss = 2,
	PersonalBoss = 3,
	SealBoss = 4,
	vipBoss = 5,
}
