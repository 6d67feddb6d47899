/*
 * Fills the notice label from an init dictionary: first each bulletin's title and content lines,
 * then the AboutGameString and FAQString texts when present.
 */
using System.Collections.Generic;

//公告
public class NoticePanel : CustomBehavior
{
	public UILabel labelContent;

	public override void Init(object param)
	{
		Dictionary<string, object> tparam = (Dictionary<string, object>)param;
		Dictionary<string, string> types = (Dictionary<string, string>)tparam["type"];
		List<BullentinData> contents = (List<BullentinData>)tparam["content"];
		string text = string.Empty;
		foreach (BullentinData data in contents)
		{
			text += data.title + "\n" + data.content + "\n";
		}
		// Keys that are missing are skipped, and the fixed order keeps the about text before the
		// FAQ.
		foreach (string key in new string[] { "AboutGameString", "FAQString" })
		{
			if (types.ContainsKey(key))
			{
				text += types[key] + "\n";
			}
		}
		labelContent.text = text;
	}
}
