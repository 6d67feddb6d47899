/// <summary>
/// Fixed message code with the same value as DeclareMgrCmd.PLAYER_ITEM_CHANGE.
/// </summary>
public static class MsgElement
{
	public enum FixedMsg
	{
		ChangeItem = 16134,
	}
}
