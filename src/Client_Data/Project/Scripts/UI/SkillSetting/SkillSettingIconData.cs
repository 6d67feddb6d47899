/// <summary>
/// Value-type record of a skill setting icon's id, type and iconid.
/// </summary>
public struct SkillSettingIconData
{
    public int id;
    public int type;
    public int iconid;
}
