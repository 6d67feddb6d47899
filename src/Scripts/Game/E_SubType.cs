/// <summary>
/// Item subtype enum with one member, Sub_Ammo.
/// </summary>
public enum E_SubType
{
	Sub_Ammo = 1,
}
