/// <summary>
/// Display options carried by a window message; hasShiled defaults to true and scale defaults to 1.
/// </summary>
public class FullShieldOption
{
    public string jsonFileName;
    public bool showMainList;
    public bool hasShiled = true;
    public float scale = 1f;

}
