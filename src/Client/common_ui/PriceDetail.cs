/*
 * Serializable pairing of a price label with its money icon sprite.
 */
using System;

[Serializable]
public class PriceDetail
{
	public UILabel label;
	public UISprite moneyIcon;
}
