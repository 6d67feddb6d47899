/*
 * One member, ItemId, at 0, which is also the enum's default value.
 */
namespace AFEngine
{
	public enum TalkItem
	{
		ItemId = 0,
	}
}
