/*
 * Shows one reward slot. It is filled either from an item type id, whose name, quality effect and
 * icon arrive later through EquipUtil.GetDesp, or from an icon path, name and count given
 * directly. Each setter clears the slot first. Both asynchronous callbacks compare their param
 * with the current type id or icon URL, so late replies for an earlier item are dropped.
 */
using AFEngine;
using InterMsg;
using UnityEngine;

public class RewardItem : MonoBehaviour
{
	public UITexture mIcon;
	public UILabel mNumLabel;
	public UILabel mNameLabel;
	public UISprite mEffect;

	public int mTypeID;
	public string mName = string.Empty;
	private string mNumber = string.Empty;

	private string mIconUrl = string.Empty;

	public void AutoSetData(int typeID, string number)
	{
		ClearData();
		mTypeID = typeID;
		SetNumber(number);
		EquipUtil.GetDesp(typeID, OnGetDesp, typeID);
	}

	public void AutoSetData(string iconPath, string name, string number)
	{
		ClearData();
		SetNumber(number);
		SetName(name);
		LoadIcon(iconPath);
	}

	public void ClearData()
	{
		mTypeID = 0;
		mName = string.Empty;
		mNumber = string.Empty;
		mIconUrl = string.Empty;
		mIcon.mainTexture = null;
		mNumLabel.text = string.Empty;
		mNameLabel.text = string.Empty;
		mEffect.spriteName = string.Empty;
	}

	public void setEmpty()
	{
		ClearData();
		gameObject.SetActive(true);
	}

	private void OnGetDesp(InterItemDef itemDef, object param)
	{
		if (itemDef == null || (int)param != mTypeID)
		{
			return;
		}
		SetName(itemDef.mName);
		EquipUtil.AddItemEffect(mEffect, EquipUtil.GetEffectColor(itemDef.mQuality));
		LoadIcon("data/i/" + ToolsID2String.tran(itemDef.mIconID) + ".png");
	}

	private void SetNumber(string number)
	{
		mNumber = number ?? string.Empty;
		int count;
		// A numeric count shows only when it is above 1, so "1" and "0" leave the label blank;
		// non-numeric text shows whenever it is non-empty.
		bool showNumber = int.TryParse(mNumber, out count) ? count > 1 : mNumber.Length > 0;
		mNumLabel.text = showNumber ? mNumber : string.Empty;
	}

	private void SetName(string name)
	{
		mName = name ?? string.Empty;
		mNameLabel.text = mName;
	}

	private void LoadIcon(string url)
	{
		mIconUrl = url;
		Global.netload.LoadData(url, new LoadCallback(OnIconLoaded), url, false);
	}

	private void OnIconLoaded(object data, object param)
	{
		byte[] bytes = data as byte[];
		// this == null uses Unity's overload and catches a slot that was destroyed while its icon
		// was loading.
		if (bytes == null || (string)param != mIconUrl || this == null)
		{
			return;
		}
		mIcon.mainTexture = Global.byte2texture(bytes);
	}
}
