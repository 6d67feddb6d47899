/// <summary>
/// Two action codes, ACT_IDLE = 0 and ACT_WALK = 1.
/// </summary>
public static class ActionConst
{
	public const int ACT_IDLE = 0;
	public const int ACT_WALK = 1;
}
