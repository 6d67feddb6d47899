/// <summary>
/// UI window enum with one member, the quick-buy shop window.
/// </summary>
public enum AFUIManagerEnum
{
	AFUI_SHOP_QUICK_BUY = 312,
}
