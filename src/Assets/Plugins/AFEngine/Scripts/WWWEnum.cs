/*
 * Load kinds numbered 100 to 107, stored in LoadInfo.Type.
 */
namespace AFEngine
{
	public enum WWWEnum
	{
		WWW = 100,
		WWW_TEXT = 101,
		WWWEnum_Text = 102,
		WWW_UNITY = 103,
		WWW_CACHE = 104,
		WWWL_IMAGE = 105,
		WWWL_TEXT = 106,
		WWWL_ASSET = 107,
	}
}
