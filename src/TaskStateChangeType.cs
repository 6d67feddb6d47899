/// <summary>
/// One named constant, CANCEL_FLY, equal to 1; the default zero has no name.
/// </summary>
public enum TaskStateChangeType
{
	CANCEL_FLY = 1,
}
