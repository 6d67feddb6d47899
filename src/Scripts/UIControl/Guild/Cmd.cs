/// <summary>
/// Holds enum Cmd_GhostMsg, pairing four message names with fixed numeric codes.
/// </summary>
public static class Cmd
{
	public enum Cmd_GhostMsg
	{
		MSG_LIST_GUILD = 16428,
		MSG_GUILD_INFO = 16429,
		MSG_LIST_GUILD_MEMBER = 16430,
		MSG_GET_GUILD_INFO = 16511,
	}
}
