/*
 * Holds a tip's text and its kind: System, Get or Lose.
 */
using UnityEngine;

internal class MessageTip
{
	public MessageType mType;
	public string mMessage = string.Empty;

	public enum MessageType
	{
		System = 0,
		Get = 1,
		Lose = 2,
	}
}
