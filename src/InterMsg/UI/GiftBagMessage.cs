public enum GiftBagMessage
{
	OPEN_GIFT_WINDOW = 13314,
}
