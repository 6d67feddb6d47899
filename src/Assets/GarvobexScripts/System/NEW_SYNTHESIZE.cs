/// <summary>
/// Three consecutive numeric codes, 33081 to 33083, grouped in one enum.
/// </summary>
public enum NEW_SYNTHESIZE
{
	s_menu_Flag_Spec = 33081,
	s_Look_Spec = 33082,
	s_Buy_Spec = 33083,
}
