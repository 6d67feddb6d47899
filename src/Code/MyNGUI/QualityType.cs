/// <summary>
/// Quality values 1 to 5. Orange is 4 and Yellow is 3, whatever the declaration order.
/// </summary>
public enum QualityType
{
	Blue = 1,
	Purple = 2,
	Orange = 4,
	Yellow = 3,
	Red = 5,
}
