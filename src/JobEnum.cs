/// <summary>
/// Job codes 100 to 102, the same numbers as Ghost's job constants.
/// </summary>
public enum JobEnum
{
	emJobSwordMan = 100,
	emJobWizard = 101,
	emJobArcher = 102,
}
