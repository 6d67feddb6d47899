/// <summary>
/// Server-side skill id constants, used by name instead of as raw numbers.
/// </summary>
public enum ServerSkillIDDef
{
	SK_FIRESHIELD = 200,
	SK_CHONGZHUANG = 105,
}
