/// <summary>
/// Plain pair holding an icon name and a label text.
/// </summary>
public class ItemData
{
	public string iconName;
	public string label;
}
