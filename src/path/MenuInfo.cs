/*
 * Shows a menu entry's name and count badge. Start labels the entry with Item.DisplayName, or with
 * Item.Name when DisplayName is empty, and then RefreshCount reads AfWindowMgr.GetActivityCount
 * for Item.Name. ButtonSelect and ButtonUnselect swap the sprite and the label colour, and a click
 * goes to Controller.ClickHandler with Item and this object.
 */
using UnityEngine;

public class MenuInfo : MonoBehaviour
{
	public AfMenuItem Item;
	public AfMenuController Controller;
	public UILabel label;
	public GameObject countObj;
	public UILabel countLabel;

	void Start()
	{
		if (Item != null)
		{
			label.text = string.IsNullOrEmpty(Item.DisplayName) ? Item.Name : Item.DisplayName;
		}
		RefreshCount();
	}

	public void RefreshCount()
	{
		int count = 0;
		if (Item != null)
		{
			AfWindowMgr.GetActivityCount(Item.Name, out count);
		}
		// With no Item the count stays 0, so the badge is hidden.
		countObj.SetActive(count > 0);
		countLabel.text = count > 0 ? count.ToString() : string.Empty;
	}

	void ButtonSelect(int type)
	{
		SetSprite("zianniu");
		label.color = Color.white;
	}

	void ButtonUnselect()
	{
		SetSprite("zuoan_hei");
		label.color = Color.gray;
	}

	void SetSprite(string spriteName)
	{
		UISprite sprite = GetComponent<UISprite>();
		if (sprite != null)
		{
			sprite.spriteName = spriteName;
		}
	}

	void OnClick()
	{
		if (Controller != null && Item != null)
		{
			Controller.ClickHandler(Item, gameObject);
		}
	}
}
