/// <summary>
/// Single message code for opening the gift window, with the value 16279.
/// </summary>
public enum GiftBagMessage
{
	OPEN_GIFT_WINDOW = 16279,
}
