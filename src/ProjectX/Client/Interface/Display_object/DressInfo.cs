/// <summary>
/// Nests a Gender enum whose members are 200 and 201, so default(Gender), which is 0, is not a
/// named member.
/// </summary>
public static class DressInfo
{
	public enum Gender
	{
		Male = 200,
		Female = 201,
	}
}
