/*
 * Three numeric codes; NPC_TALK_WINDOW shares 13314 with five MsgID constants.
 */
namespace AFEngine
{
	public enum KeyWord
	{
		NPC_TALK_WINDOW = 13314,
		BACKTOLOGIN = 32857,
		ENTERGAME = 33000,
	}
}
