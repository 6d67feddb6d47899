public enum PlayerTitle
{
	Request = 100,
	Member = 101,
	Leader = 102,
	Master = 103,
}
