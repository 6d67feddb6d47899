/*
 * Enum of AFEngine message type ids, holding a single explicit value.
 */
namespace AFEngine
{
	public enum MsgType_AF
	{
		Msg_DetectSystem = 13314,
	}
}
