/// <summary>
/// Serializable pair of labels for a minimum and a maximum value, shown as one inspector field.
/// </summary>
[System.Serializable]
public class FightDesp
{
    public UILabel min;
    public UILabel max;
}
