/// <summary>
/// Action codes; EnterMap is 16128, the same number as MSG_CODE.MAP_ENTER.
/// </summary>
public static class ActionDef
{
	public const int EnterMap = 16128;
	public const int MainCharacterExperienceChange = 16500;
	public const int MainUIScreenChange = 32794;
}
