/*
 * A popup that lists the bag's gem stones that can go into one hole of an inlay panel. Init clears
 * the previous list, positions the popup, tallies gems with CountGems and creates one grid entry
 * per gem type. Each entry's description is requested through EquipUtil.GetDesp and handled in
 * OnGetDesp, which drops gems that don't fit the hole and fills in the label and icon for the
 * rest. mEntries maps each entry object to its gem type ID. A click sends that ID to the hole's
 * panel and closes the popup.
 */
using System.Collections.Generic;
using InterMsg;
using UnityEngine;

public class GemsPopup : MonoBehaviour
{
	public UISprite bg;
	public UIGrid grid;
	public GameObject itemPrefab;
	public UILabel emptyLabel;

	private BSXQHole mHole;
	private readonly Dictionary<GameObject, int> mEntries = new Dictionary<GameObject, int>();
	private readonly Dictionary<int, int> mCounts = new Dictionary<int, int>();

	public void Init(BSXQHole hole, float x, float y, bool alignTop, bool alignRight)
	{
		ClosePopup();
		mHole = hole;
		gameObject.SetActive(true);
		// alignRight moves the popup left by the background width, and alignTop moves it up by the
		// background height. With x 100 and width 200, x becomes -100.
		transform.localPosition = new Vector3(alignRight ? x - bg.width : x, alignTop ? y + bg.height : y, transform.localPosition.z);

		CountGems();
		foreach (KeyValuePair<int, int> gem in mCounts)
		{
			GameObject entry = Instantiate(itemPrefab) as GameObject;
			entry.name = gem.Key.ToString();
			entry.transform.parent = grid.transform;
			entry.transform.localScale = Vector3.one;
			entry.SetActive(true);
			UIEventListener.Get(entry).onClick = OnItemClick;
			mEntries[entry] = gem.Key;
			EquipUtil.GetDesp(gem.Key, OnGetDesp, entry);
		}
		Refresh();
	}

	private void CountGems()
	{
		mCounts.Clear();
		lock (Global.mInterClient.mMainCharacter.mItems)
		{
			foreach (object o in Global.mInterClient.mMainCharacter.mItems.Values)
			{
				InterItem item = o as InterItem;
				if (item == null || !EquipUtil.IsItemInBag(item) || !InterItemDef.IsGemStone(item.mTypeID))
				{
					continue;
				}
				int count;
				mCounts.TryGetValue(item.mTypeID, out count);
				// A stacked item counts as its mZipNum, and every item counts at least once.
				mCounts[item.mTypeID] = count + Mathf.Max(1, item.mZipNum);
			}
		}
		// Each gem already assigned to another hole in InlayTask takes one off its type's tally.
		// This hole's own choice is not deducted, so it still appears. With three in the bag and
		// two other holes using that type, one remains.
		int[] task = mHole.XiangQianPanel.InlayTask;
		for (int i = 0; task != null && i < task.Length; i++)
		{
			if (i != mHole.HoleIndex && mCounts.ContainsKey(task[i]))
			{
				mCounts[task[i]]--;
			}
		}
		List<int> used = new List<int>();
		foreach (KeyValuePair<int, int> gem in mCounts)
		{
			if (gem.Value <= 0)
			{
				used.Add(gem.Key);
			}
		}
		foreach (int typeID in used)
		{
			mCounts.Remove(typeID);
		}
	}

	private bool Fits(InterItemDef gem)
	{
		if (mHole == null)
		{
			return false;
		}
		// Hole types outside 0 to 5 accept any gem. Otherwise SubType must be one higher than the
		// hole type, so type 2 takes SubType 3.
		if (mHole.type < 0 || mHole.type > 5)
		{
			return true;
		}
		return gem.SubType == mHole.type + 1;
	}

	private void OnGetDesp(InterItemDef def, object param)
	{
		GameObject entry = param as GameObject;
		// Entries removed by ClosePopup or by a newer Init are no longer in mEntries, so
		// descriptions that arrive for them later are ignored.
		if (entry == null || !mEntries.ContainsKey(entry))
		{
			return;
		}
		if (!Fits(def))
		{
			mEntries.Remove(entry);
			entry.transform.parent = null;
			Destroy(entry);
			Refresh();
			return;
		}
		UILabel label = entry.GetComponentInChildren<UILabel>();
		if (label != null)
		{
			label.text = def.mName + " x" + mCounts[def.mTypeID];
		}
		UITexture icon = entry.GetComponentInChildren<UITexture>();
		if (icon != null)
		{
			Global.netload.LoadData("data/i/" + ToolsID2String.tran(def.mIconID) + ".png", OnIconLoaded, icon, false);
		}
	}

	private void OnIconLoaded(object retValue, object param)
	{
		byte[] bytes = retValue as byte[];
		UITexture icon = param as UITexture;
		if (bytes != null && icon != null)
		{
			icon.mainTexture = Global.byte2texture(bytes);
		}
	}

	private void Refresh()
	{
		emptyLabel.gameObject.SetActive(mEntries.Count == 0);
		emptyLabel.text = mEntries.Count == 0 ? "背包中没有可镶嵌的宝石" : string.Empty;
		grid.Reposition();
	}

	private void OnItemClick(GameObject go)
	{
		int typeID;
		if (mHole == null || !mEntries.TryGetValue(go, out typeID))
		{
			return;
		}
		mHole.XiangQianPanel.SelectGemToHole(mHole.HoleIndex, typeID);
		ClosePopup();
	}

	public void ClosePopup()
	{
		foreach (GameObject entry in mEntries.Keys)
		{
			Destroy(entry);
		}
		mEntries.Clear();
		mHole = null;
		gameObject.SetActive(false);
	}
}
