/// <summary>
/// One named constant, eAllBagItemNum, fixed at the integer 49.
/// </summary>
public enum eBagInventoryRule
{
	eAllBagItemNum = 49,
}
