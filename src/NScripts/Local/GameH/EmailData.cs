/*
 * Mail record sorted newest first. CompareTo orders by Time descending, then by Index descending,
 * and places null last.
 */
using System;

public class EmailData : IComparable<EmailData>
{
	public int Index;
	public int Time;
	public int Type;
	public int State;
	public string Title = string.Empty;
	public string Content = string.Empty;
	public string Event = string.Empty;

	public int CompareTo(EmailData other)
	{
		if (other == null)
		{
			return -1;
		}
		if (Time != other.Time)
		{
			return other.Time.CompareTo(Time);
		}
		return other.Index.CompareTo(Index);
	}
}
