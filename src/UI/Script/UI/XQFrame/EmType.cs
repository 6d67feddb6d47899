/// <summary>
/// Six named codes numbered consecutively from Gem_Hp at 1 to Gem_Mac at 6.
/// </summary>
public enum EmType
{
	Gem_Hp = 1,
	Gem_Attack = 2,
	Gem_Dc = 3,
	Gem_Mc = 4,
	Gem_Sc = 5,
	Gem_Mac = 6,
}
