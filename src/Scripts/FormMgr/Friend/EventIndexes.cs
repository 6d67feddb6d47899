/// <summary>
/// Holds one event index constant, Abandon.
/// </summary>
public static class EventIndexes
{
	public const int Abandon = 16427;
}
