/// <summary>
/// Types of free item use; only None, 0, is defined.
/// </summary>
public enum UseFreeItemType
{
	None = 0,
}
