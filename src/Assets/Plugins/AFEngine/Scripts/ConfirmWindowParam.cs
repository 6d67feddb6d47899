/*
 * Options for a confirm window: texts, a click callback, an attached object and two button event
 * strings. The strings default to empty.
 */
using UnityEngine;

public class ConfirmWindowParam
{
	public string text = string.Empty;
	public ConfirmWindow.OKorCancle clickbutton;
	public GameObject attach;
	public string windowTitle = string.Empty;
	public string enterTitle = string.Empty;
	public string closeTitle = string.Empty;
	public string buttonevent1 = string.Empty;
	public string buttonevent2 = string.Empty;
}
