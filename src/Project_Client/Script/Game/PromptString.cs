/// <summary>
/// Holds constant prompt texts, grouped by name prefix into item-tip, revive and status strings;
/// each is compiled into the code that references it.
/// </summary>
public static class PromptString
{
	/// <summary>
	/// Has the same text as cStatusPKDown2, but the two constants are separate, so editing one
	/// leaves the other unchanged.
	/// </summary>
	public const string cItemTipDian = "点";
	public const string cItemTipEquiped = "(已装备)";
	public const string cRecverAutoRelive = "即将自动复活";
	public const string cStatusACAdd = "物防提升:";
	public const string cStatusDCAdd = "物攻提升:";
	public const string cStatusMACAdd = "魔防提升:";
	public const string cStatusMCAdd = "魔攻提升:";
	public const string cStatusSCAdd = "道攻提升:";
	public const string cStatusDoushenpihu = "斗神披护";
	public const string cStatusMoshenpihu = "魔神披护";
	public const string cStatusFashenlindun = "法神灵盾";
	public const string cStatusExpMul = "经验倍数:";
	public const string cStatusHuifuHP = "恢复生命";
	public const string cStatusHuifuMP = "恢复魔法";
	public const string cStatusMabi = "麻痹";
	public const string cStatusMonDropAddProb = "杀怪掉率提升:";
	public const string cStatusPKDown1 = "PK值每分钟减少";
	public const string cStatusPKDown2 = "点";
	public const string cStatusPaoDian = "泡点经验";
	public const string cStatusSiwangwupingbaohu = "死亡物品保护:";
	public const string cStatusWudi = "无敌:";
	public const string cStatusYingshen = "隐身";
	public const string cStatusYingshengBig = "强效隐身";
	public const string cStatusZhongdu = "中毒";
	public const string cStatusZhongduJianshaofangyu = "中毒减防";
}
