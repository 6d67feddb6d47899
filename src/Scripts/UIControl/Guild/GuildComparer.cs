/*
 * Sorts guild rows by a chosen column: GuildComparerUp sorts ascending, and GuildComparerDown
 * sorts descending by swapping the operands. Each class has its own ComparerType enum, so the
 * values are not interchangeable between them.
 */
using System.Collections.Generic;
using InterMsg;

public class GuildComparerUp : IComparer<GuildType>
{
	public enum ComparerType
	{
		Name,
		Level,
		Fanrong,
		Renshu,
		Mastername
	}
	
	private ComparerType type;
	
	public GuildComparerUp(ComparerType type)
	{
		this.type = type;
	}
	
	/// <summary>
	/// Delegates to each field's CompareTo, and any unlisted type falls back to Name.
	/// </summary>
	public int Compare(GuildType x, GuildType y)
	{
		switch (type)
		{
			case ComparerType.Name:
				return x.Name.CompareTo(y.Name);
			case ComparerType.Level:
				return x.Level.CompareTo(y.Level);
			case ComparerType.Fanrong:
				return x.Fanrong.CompareTo(y.Fanrong);
			case ComparerType.Renshu:
				return x.Renshu.CompareTo(y.Renshu);
			case ComparerType.Mastername:
				return x.Mastername.CompareTo(y.Mastername);
			default:
				return x.Name.CompareTo(y.Name);
		}
		
	}
}


public class GuildComparerDown : IComparer<GuildType>
{
	public enum ComparerType
	{
		Name,
		Level,
		Fanrong,
		Renshu,
		Mastername
	}
	
	private ComparerType type;
	
	public GuildComparerDown(ComparerType type)
	{
		this.type = type;
	}

	/// <summary>
	/// Swapping x and y reverses the order: comparing Level 3 with Level 5 gives a positive result,
	/// so 5 sorts first.
	/// </summary>
	public int Compare(GuildType x, GuildType y)
	{
		switch (type)
		{
			case ComparerType.Name:
				return y.Name.CompareTo(x.Name);
			case ComparerType.Level:
				return y.Level.CompareTo(x.Level);
			case ComparerType.Fanrong:
				return y.Fanrong.CompareTo(x.Fanrong);
			case ComparerType.Renshu:
				return y.Renshu.CompareTo(x.Renshu);
			case ComparerType.Mastername:
				return y.Mastername.CompareTo(x.Mastername);
			default:
				return y.Name.CompareTo(x.Name);
		}
		
	}
}
