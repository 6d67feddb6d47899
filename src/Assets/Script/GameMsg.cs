/// <summary>
/// Two integer message ids; neither collides with any MsgID value.
/// </summary>
public static class GameMsg
{
	public const int GM_TARGET_CHANGED = 33005;
	public const int GM_START_ATTACK = 32899;
}
