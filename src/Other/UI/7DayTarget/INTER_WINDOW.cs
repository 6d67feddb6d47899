/// <summary>
/// Window ID enum with one member, SevenDayTarget, with the value 35.
/// </summary>
public enum INTER_WINDOW
{
	SevenDayTarget = 35,
}
