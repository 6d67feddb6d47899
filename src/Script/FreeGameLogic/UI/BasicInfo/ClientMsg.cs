/// <summary>
/// Integer message identifiers kept as const, so their values are compiled into each place that
/// uses them.
/// </summary>
public static class ClientMsg
{
	public const int MSG_VcoinShopList_RESPOND = 16431;
	public const int MSG_YuanBaoShangDian_RESPOND = 16505;
	public const int MSG_System_DeleteItem = 16134;
}
