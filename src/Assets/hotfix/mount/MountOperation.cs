/// <summary>
/// Mount operation codes. Only SWITCH_EQUIP_STATE, value 1, is defined.
/// </summary>
public enum MountOperation
{
	SWITCH_EQUIP_STATE = 1,
}
