/// <summary>
/// Five named codes with consecutive values, 104 through 108, nt_general first.
/// </summary>
public enum NameTitle
{
	nt_general = 104,
	nt_LeftHufa = 105,
	nt_RightHufa = 106,
	nt_Marshal = 107,
	nt_LordWife = 108,
}
