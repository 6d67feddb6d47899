/// <summary>
/// One named constant, MOUNT_UP, with the integer value 308.
/// </summary>
public enum eNPCTalkWinID
{
	MOUNT_UP = 308,
}
