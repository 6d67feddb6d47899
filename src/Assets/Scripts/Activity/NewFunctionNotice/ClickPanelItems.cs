/*
 * Holds the inspector-assigned icon, icon text and label of one panel entry.
 */
using System;

[Serializable]
public class ClickPanelItems
{
	public UISprite icon;
	public UISprite iconText;
	public UILabel label;
}
