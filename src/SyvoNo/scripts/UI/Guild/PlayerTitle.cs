/// <summary>
/// Four named codes with the non-consecutive values 101, 102, 200 and 1000.
/// </summary>
public enum PlayerTitle
{
	Request = 101,
	Member = 102,
	Leader = 200,
	Master = 1000,
}
