/*
 * Serializable group of sprite, grid and transform references, so one field on a component exposes
 * all of them together in the Unity inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class ScaleItem
{
	public UIGrid cornerGrid;
	public UISprite innerBg;
	public UISprite kuang;
	public UISprite kuang_down;
	public UISprite scrollBarBackground;
	public UISprite scrollBarForground;
	public UISprite sprite1;
	public UISprite sprite2;
	public UISprite sprite3;
	public UISprite sprite4;
	public Transform xiuLiBatton;
	public Transform yuanBaoLabel;
	public Transform yuanBaoLabel1;
}
