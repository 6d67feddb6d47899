/// <summary>
/// Message code for a player item change, equal to MsgElement.FixedMsg.ChangeItem.
/// </summary>
public enum DeclareMgrCmd
{
	PLAYER_ITEM_CHANGE = 16134,
}
