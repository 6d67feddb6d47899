/// <summary>
/// Equipment title markers: down arrow 0, up arrow 1, unavailable 2.
/// </summary>
public enum EquipTitleType
{
	DownArrow = 0,
	UpArrow = 1,
	Unavailable = 2,
}
