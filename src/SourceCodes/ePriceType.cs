/// <summary>
/// Four named codes numbered 1 to 4; the default value 0 has no name.
/// </summary>
public enum ePriceType
{
	gold = 1,
	bindGold = 2,
	RMB = 3,
	bindRMB = 4,
}
