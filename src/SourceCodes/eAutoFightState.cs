/// <summary>
/// Two named integer states: Stop is 0 and NeedStartFight is 1.
/// </summary>
public enum eAutoFightState
{
	Stop = 0,
	NeedStartFight = 1,
}
