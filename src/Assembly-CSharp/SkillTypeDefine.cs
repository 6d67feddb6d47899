/// <summary>
/// Two kinds, SKILL = 1 and ITEM = 2; the default value 0 matches neither.
/// </summary>
public enum SkillTypeDefine
{
	SKILL = 1,
	ITEM = 2,
}
