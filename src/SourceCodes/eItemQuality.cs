/// <summary>
/// Five consecutive integer levels, eIQ_Normal at 0 through eIQ_Red at 4.
/// </summary>
public enum eItemQuality
{
	eIQ_Normal = 0,
	eIQ_Good = 1,
	eIQ_Perfect = 2,
	eIQ_Orange = 3,
	eIQ_Red = 4,
}
