/*
 * One cell in a breakdown selection grid. Init shows an item's stack count and quality effect,
 * then starts an async chain that fetches the item definition and after that its icon bytes;
 * InitEmpty blanks the cell. Each callback checks that the cell still holds the item it started
 * with, so a cell reused for another item ignores late results. Clicks toggle selection, which can
 * only be on while an item is present.
 */
using InterMsg;
using UnityEngine;

public class OneKeyBreakDownItem : MonoBehaviour
{
	public UITexture icon;
	public UISprite effect;
	public UILabel numLabel;
	public GameObject selectedMark;

	private InterItem mItem;
	private bool mSelected;

	public void Init(InterItem item)
	{
		mItem = item;
		SetSelected(false);
		icon.mainTexture = null;
		icon.gameObject.SetActive(true);
		// The count is shown only for stacks larger than 1.
		numLabel.text = item.mZipNum > 1 ? item.mZipNum.ToString() : string.Empty;
		EquipUtil.AddItemEffect(effect, item.mQuality);
		EquipUtil.GetDesp(item.mTypeID, OnGetDesp, item);
	}

	public void InitEmpty()
	{
		mItem = null;
		SetSelected(false);
		icon.mainTexture = null;
		icon.gameObject.SetActive(false);
		numLabel.text = string.Empty;
		effect.spriteName = string.Empty;
	}

	private void OnGetDesp(InterItemDef def, object param)
	{
		if (def == null || param != mItem)
		{
			return;
		}
		Global.netload.LoadData("data/i/" + ToolsID2String.tran(def.mIconID) + ".png", OnIconLoaded, param, false);
	}

	private void OnIconLoaded(object retValue, object param)
	{
		byte[] bytes = retValue as byte[];
		// this != null uses Unity's equality for destroyed objects, so a cell destroyed during the
		// load is left alone.
		if (bytes != null && param == mItem && this != null)
		{
			icon.mainTexture = Global.byte2texture(bytes);
		}
	}

	public InterItem GetInterItem()
	{
		return mItem;
	}

	public Transform GetGuideTran()
	{
		return transform;
	}

	public bool IsSelected()
	{
		return mSelected;
	}

	public void SetSelected(bool selected)
	{
		// Selection is forced off while the cell is empty.
		mSelected = selected && mItem != null;
		selectedMark.SetActive(mSelected);
	}

	public void OnItemClick()
	{
		SetSelected(!mSelected);
	}

	void OnClick()
	{
		OnItemClick();
	}
}
