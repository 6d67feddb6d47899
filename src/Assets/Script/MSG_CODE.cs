/// <summary>
/// Message codes. MAP_ENTER and NPC_TALK_WINDOW repeat MsgID values, and PLAYER_INFO equals
/// MsgDispatch.EngineMsg.GET_SHOW_CHARACTER.
/// </summary>
public static class MSG_CODE
{
	public const int MAP_ENTER = 16128;
	public const int NPC_TALK_WINDOW = 13314;
	public const int PLAYER_INFO = 12945;
	public const int FBTIMEPARAM = 32810;
}
