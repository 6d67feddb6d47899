/// <summary>
/// Object type codes 500 to 502, one for each building kind.
/// </summary>
public static class EPixmapObjType
{
	public const int Building_Neutral = 500;
	public const int Building_Garden = 501;
	public const int Building_Type_Jungle = 502;
}
