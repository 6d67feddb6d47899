/// <summary>
/// Character state codes; CS_DEATH is 7, the same value as ePlayerDie and DS_DYING.
/// </summary>
public static class UserDefine
{
	public enum CS_STATE
	{
		CS_DEATH = 7,
	}
}
