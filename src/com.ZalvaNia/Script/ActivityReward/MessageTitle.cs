/// <summary>
/// One named constant, MSG_NPCTALK_WINDOW, with the integer value 13314.
/// </summary>
public enum MessageTitle
{
	MSG_NPCTALK_WINDOW = 13314,
}
