public enum EquipTitleType
{
	UpArrow = 1,
	DownArrow = 2,
	Unavailable = 3,
}
