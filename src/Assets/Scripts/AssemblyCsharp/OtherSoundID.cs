/// <summary>
/// Enum that holds one sound ID value as a named constant.
/// </summary>
public enum OtherSoundID
{
	OTHER_HDTS = 10219,
}
