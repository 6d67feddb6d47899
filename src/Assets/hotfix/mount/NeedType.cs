/// <summary>
/// Four requirement kinds numbered 1 to 4, from LEVEL_GRADE to KING_GUILD.
/// </summary>
public enum NeedType
{
	LEVEL_GRADE = 1,
	LIMIT_TIME = 2,
	SET = 3,
	KING_GUILD = 4,
}
