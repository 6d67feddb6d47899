/*
 * Serializable set of widget references for a wine detail view, which the inspector assigns
 * together.
 */
using System;
using UnityEngine;

[Serializable]
public class WineUIDetail
{
	public UILabel name;
	public UILabel descript;
	public UILabel exp;
	public UILabel haveNum;
	public UILabel drinkButtonText;
	public UITexture itemIcon;
	public UISprite ItemEffect;
	public GameObject cube;
}
