/// <summary>
/// Message type codes; ShowNpcTalkWindow repeats the 13314 used by NPCID and UIMsgCmd.
/// </summary>
public static class ID
{
	public static class MsgType
	{
		public const int ShowNpcTalkWindow = 13314;
		public const int ShowItemData = 33066;
		public const int SendUseFeixingfuLinshi = 33067;
	}
}
