/// <summary>
/// Eight facings numbered 0 to 7, going from UP through LEFT and DOWN to RIGHT_UP.
/// </summary>
public enum Direction
{
	UP = 0,
	LEFT_UP = 1,
	LEFT = 2,
	LEFT_DOWN = 3,
	DOWN = 4,
	RIGHT_DOWN = 5,
	RIGHT = 6,
	RIGHT_UP = 7,
}
