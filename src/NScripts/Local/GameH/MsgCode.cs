/// <summary>
/// Integer codes for mail notifications, mail removal, mail pack changes and a tips update, kept as
/// compile-time constants.
/// </summary>
public static class MsgCode
{
	public const int INTER_NOTIFY_NEW_EMAIL = 16420;
	public const int INTER_NOTIFY_MAIL = 16421;
	public const int INTER_NOTIFY_MAIL_DATA = 16424;
	public const int INTER_NOTIFY_MAIL_CONTENT = 16425;
	public const int INTER_NOTIFY_MAIL_ITEMRESULT = 16426;
	public const int INTER_NOTIFY_MAIL_REMOVE = 16509;
	public const int INTER_EMAIL_CHANGE_PACK = 16510;
	public const int INTER_UPDATE_TIPS = 33065;
}
