/// <summary>
/// Game-wide integer constants in separate groups whose values overlap. ATTACK_ALL, JOB_WARRIOR and
/// SKILL_HA are all 100, so a value alone does not show which group it belongs to.
/// </summary>
public static class GameConst
{
	public const int StateStop = 0;
	public const int StateWalk = 1;
	public const int StateDie = 7;
	public const int JOB_WARRIOR = 100;
	public const int JOB_SORCERER = 101;
	public const int JOB_PRIEST = 102;
	public const int MAP_PLAYER = 501;
	public const int AUTOFIGHT_NONE = 0;
	/// <summary>
	/// Matches ATTACK_MODE.MODE_PEACE; OtherModelPanel sends it from Peace_Click.
	/// </summary>
	public const int ATTACK_NONE = 101;
	public const int ATTACK_ALL = 100;
	public const int ATTACK_GROUP = 102;
	public const int ATTACK_GUILD = 103;
	public const int ATTACK_PK = 104;
	public const int ATTACK_TEAM = 105;
	public const int SKILL_HA = 100;
	public const int SKILL_FIRE = 106;
	public const int SKILL_MF = 401;
	public const int SKILL_LN = 405;
	public const int SKILL_HF = 407;
	public const int SKILL_ZF = 504;
}
