/// <summary>
/// Numeric talk IDs 1 through 5: init, grade, grade-up, auto-charge grade-up and shop info.
/// </summary>
public enum MountLuaTalkID
{
	INIT = 1,
	GRADE = 2,
	GRADEUP = 3,
	GRADEUP_AUTO_CHARGE = 4,
	SHOP_INFO = 5,
}
