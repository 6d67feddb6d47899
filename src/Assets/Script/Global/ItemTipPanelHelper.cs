/*
 * Fills tip labels from an underscore-separated string and finds what the main character holds at
 * a position derived from an item type ID. CheckRoleId and GetItemDef share one mapping. The
 * category typeId / 10000 becomes a negative position, which is matched against mPosition of the
 * character's items while that item collection is locked. CheckRoleId returns the matched item's
 * type ID, and GetItemDef returns its definition from mItemDesp2.
 */
using System;
using System.Collections.Generic;

using InterMsg;

public class TipsItem
{
    public enum TipsType
    {
        Need = 0,
        Normal,
        UpgradeCount,
        Stone,
        Separated,
    }

    public UILabel mDesp;
    public UILabel mDesp1;
    public List<UISprite> mUpgradeCountList;
    public UISprite mSeparatedSprite;
    public List<UnityEngine.Transform> mStoneItemList;
    public TipsType mTipsType = TipsType.Normal;
}

public class ItemTipPanelHelper
{
    /// <summary>
    /// labels must hold at least one label, since labels[0] is read unconditionally. With only one,
    /// a clone is made under the same parent and appended to the caller's list, so a later call
    /// with that list reuses the clone instead of cloning again.
    /// </summary>
    public TipsItem TipStringNeedHander(TipsItem tipsItem, string param, System.Collections.Generic.List<UILabel> labels)
    {
        // Empty segments are dropped, so "A__B" gives two parts, not three.
        string[] arr = param.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);

        UILabel label2, label;

        if (labels.Count > 1) { label = labels[0]; label2 = labels[1]; }
        else {
            label = labels[0];

            label2 = UnityEngine.Object.Instantiate(label.gameObject).GetComponent<UILabel>();
            label2.gameObject.transform.parent = label.gameObject.transform.parent;
            label2.gameObject.transform.localScale = UnityEngine.Vector3.one;
            labels.Add(label2);
        }

        // Both labels are blanked first, so a part count of 0 or more than 4 leaves them empty
        // rather than showing old text.
        label.text = string.Empty;
        label2.text = string.Empty;

        switch (arr.Length)
        {
            case 1:
                label.text = arr[0];
                break;
            case 2:
                label.text = arr[0];
                label2.text = arr[1];
                break;
            // Example: "A_B_C" puts "A", a blank line and "B" in the first label and "C" in the
            // second.
            case 3:
                label.text = arr[0] + "\n\n" + arr[1];
                label2.text = arr[2];
                break;
            case 4:
                label.text = arr[0] + "\n\n" + arr[1];
                label2.text = arr[2] + "\n\n" + arr[3];
                break;
            default:
                break;
        }
        tipsItem.mDesp = label;
        tipsItem.mDesp1 = label2;
        tipsItem.mDesp.fontSize = 22;
        tipsItem.mDesp1.fontSize = 22;

        return tipsItem;
    }

    /// <summary>
    /// Returns 0 when the category is not accepted by the three Check methods or when no item sits
    /// at the position. Example: typeId 50321 gives t = 5 and position -10 for keyPos 0, or -11
    /// otherwise. typeId 31005 gives -62 for keyPos 0, but 0 (and so a result of 0) for any other
    /// keyPos.
    /// </summary>
    public int CheckRoleId(int typeId, int keyPos)
    {
        int index = 0;
        int node = 0;
        int t = typeId / 10000;
        if (false == CheckEquip(t) && false == CheckSpiritEquip(t) && false == CheckMountEquip(t))
        {
            return node;
        }
        else if (t == 5)
        {
            index = keyPos == 0 ? -10 : -11;
        }
        else if (t == 6)
        {
            index = keyPos == 0 ? -12 : -13;
        }
        else
        {
            index = keyPos == 0 ? -t * 2 : 0;
        }

        if (index == 0)
        {
            return node;
        }
        // The first item whose position matches wins.
        lock (Global.mInterClient.mMainCharacter.mItems)
            foreach (object value in Global.mInterClient.mMainCharacter.mItems.Values)
            {
                InterItem itemInstance = (InterItem)value;
                if (itemInstance.mPosition == index)
                {
                    node = itemInstance.mTypeID;
                    break;
                }
            }
        return node;
    }
    /// <summary>
    /// Uses CheckRoleId's position mapping but gates on IsEquipment or IsMagicEquipment. Returns
    /// null when the gate fails, the category has no case, keyPos is nonzero outside categories 5
    /// and 6, or no item is at the position.
    /// </summary>
    public InterItemDef GetItemDef(int typeId, int keyPos, out InterItem item)
    {
        int index = 0;
        item = null;

        if (InterItemDef.IsEquipment(typeId) == false && InterItemDef.IsMagicEquipment(typeId) == false)
        {
            return null;
        }
        // The case list equals the categories CheckEquip, CheckSpiritEquip and CheckMountEquip
        // accept; 5 and 6 get their own position pairs.
        switch (typeId / 10000)
        {
            case 2: case 3: case 4: case 7:
            case 8: case 9: case 10: case 11: case 12:
            case 15: case 16: case 17: case 18: case 19:
            case 20: case 21: case 22: case 31: case 42: case 43:
            case 61: case 62: case 63: case 64:
                index = keyPos == 0 ? -(typeId / 10000 * 2) : 0;
                break;
            case 5:
                index = keyPos == 0 ? -10 : -11;
                break;
            case 6:
                index = keyPos == 0 ? -12 : -13;
                break;
        }
        if (index == 0)
        {
            return null;
        }
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            foreach (object value in Global.mInterClient.mMainCharacter.mItems.Values)
            {
                item  = (InterItem)value;
                if (item.mPosition == index)
                {
                    lock (Global.mInterClient.mItemDesp2)
                    {
                        InterItemDef item2 = Global.mInterClient.mItemDesp2[item.mTypeID];
                        return item2;
                    }
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Each Check method takes the category typeId / 10000, not a raw type ID.
    /// </summary>
    private bool CheckEquip(int pos)
    {
        if (2 <= pos && pos <= 12)
        {
            return true;
        }
        if (pos == 31)
        {
            return true;
        }
        if (pos == 42 || pos == 43)
        {
            return true;
        }
        return false;
    }
    private bool CheckSpiritEquip(int pos)
    {
        if (15 <= pos && pos <= 22)
        {
            return true;
        }
        return false;
    }
    private bool CheckMountEquip(int pos)
    {
        if (61 <= pos && pos <= 64)
        {
            return true;
        }
        return false;
    }
}
