/*
 * Serializable pair of left and right background sprites for inspector assignment.
 */
using System;

[Serializable]
public class BackGround
{
	public UISprite leftBg;
	public UISprite rightBg;
}
