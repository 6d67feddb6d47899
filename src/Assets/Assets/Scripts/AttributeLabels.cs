/// <summary>
/// Serializable bundle of seven labels, life plus three min/max pairs, that the inspector assigns
/// together.
/// </summary>
[System.Serializable]
public class AttributeLabels
{
    public UILabel life;
    public UILabel min_attack;
    public UILabel max_attack;
    public UILabel min_adefend;
    public UILabel max_adefend;
    public UILabel min_mdefend;
    public UILabel max_mdefend;
}
