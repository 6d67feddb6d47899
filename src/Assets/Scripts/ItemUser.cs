/*
 * Uses consumable items from the main character's bag for the hook controller: HP and MP potions,
 * quick HP and MP items by type id, escape items, random items, packages and stones. Every use
 * goes through UseItem, which fetches the item's definition and, in its callback, asks the client
 * to use one unit at the item's bag position. Where a method locks both the character's item
 * dictionary and the definition dictionary, the item dictionary is taken first. Per-kind ticks
 * checked against the controller's clock space the potion uses apart. The escape and potion
 * methods try items by their own definition before SubType 9 items, which are matched through
 * their ZipType or mAC.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using AFEngine;

using InterMsg;

public class ItemUser
{
    /// <summary>
    /// Comma-joined potion names; the auto-use methods match a definition's name by substring
    /// search in this text, not by exact entry.
    /// </summary>
    string mNormalAutoHPHighItem = "金创药(小),金创药(中),强效金创药";
    string mNormalAutoMPHighItem = "魔法药(小),魔法药(中),强效魔法药";
    string mAutoHPLowItem = string.Empty;
    string mAutoMPLowItem = string.Empty;
    /// <summary>
    /// Controller-clock times of the last normal and special potion uses, compared with the
    /// controller's intervals to space uses apart.
    /// </summary>
    int mNormalAutoHPHighTick = 0;
    int mNormalAutoMPHighTick = 0;

    int mSpecialAutoHPLowTick = 0;
    int mSpecialAutoMPLowTick = 0;

    /// <summary>
    /// Stone buffer, refilled on each AutoUseStone call and read by UseBestStone.
    /// </summary>
    List<InterItem> mAllStone = new List<InterItem>();

    private HookController controller;
    private UIMsgReceive uiMsgReceive;

    /// <summary>
    /// The controller supplies the clock and the use intervals read by the potion methods, and the
    /// hook helper used by AutoUseStone.
    /// </summary>
    public ItemUser(HookController controller)
    {
        this.controller = controller;
        uiMsgReceive = Global.uiMsgReceive;
    }

    public static void UseItem(InterItem it)
    {
        // The use is deferred to the definition callback, so the bag check and the use request
        // happen in OnGetDesp, with the item passed as the callback parameter.
        EquipUtil.GetDesp(it.mTypeID, OnGetDesp, it);
    }

    static void OnGetDesp(InterItemDef itemDef, System.Object param)
    {
        InterItem it = (InterItem)param;
        // Items of SubType 9 are skipped when Global.checkBagFull reports a full bag; other
        // subtypes are used without that check.
        if (itemDef.SubType == 9)
        {
            if (Global.checkBagFull())
            {
                return;
            }
        }
        // Requests use of exactly one unit from the item's bag position.
        Global.mInterClient.BagUseItem(it.mPosition, it.mTypeID, 1);
    }

    /// <summary>
    /// Uses the first bag item whose definition is type 10001 or 10041 and returns true; the
    /// enumeration order of mItems decides which one when several are present, and false means none
    /// was found.
    /// </summary>
    public bool TryUseRandomItem()
    {
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            foreach (InterItem it in Global.mInterClient.mMainCharacter.mItems.Values)
            {
                if (!InterItemDef.IsPosInBag(it.mPosition))
                    continue;
                if (!InterItemDef.IsDissipative(it.mTypeID))
                    continue;

                // The definition dictionary is locked per item inside the item lock, keeping the
                // same lock order as the other scans.
                lock (Global.mInterClient.mItemDesp2)
                {
                    if (Global.mInterClient.mItemDesp2.ContainsKey(it.mTypeID))
                    {
                        InterItemDef def = Global.mInterClient.mItemDesp2[it.mTypeID];
                        if (def.mTypeID == 10041 || def.mTypeID == 10001)
                        {
                            UseItem(it);
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same scan as TryUseRandomItem, but it matches only definition type 10004.
    /// </summary>
    public bool TryUseRandomPackage()
    {
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            foreach (InterItem it in Global.mInterClient.mMainCharacter.mItems.Values)
            {
                if (!InterItemDef.IsPosInBag(it.mPosition))
                    continue;
                if (!InterItemDef.IsDissipative(it.mTypeID))
                    continue;

                lock (Global.mInterClient.mItemDesp2)
                {
                    if (Global.mInterClient.mItemDesp2.ContainsKey(it.mTypeID))
                    {
                        InterItemDef def = Global.mInterClient.mItemDesp2[it.mTypeID];
                        if (def.mTypeID == 10004)
                        {
                            UseItem(it);
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Two passes. The first uses an item whose own type is 10002 or 10180. Only if none exists
    /// does the second use a SubType 9 item whose ZipType definition is 10002, and it passes the
    /// bag item itself, not the contained type, to UseItem.
    /// </summary>
    public bool TryUseEscapeItem()
    {
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            // Both locks are held across both passes, in the same order as the other scans.
            lock (Global.mInterClient.mItemDesp2)
            {
                foreach (InterItem it in Global.mInterClient.mMainCharacter.mItems.Values)
                {
                    if (!InterItemDef.IsPosInBag(it.mPosition))
                        continue;
                    if (!InterItemDef.IsDissipative(it.mTypeID))
                        continue;


                    if (Global.mInterClient.mItemDesp2.ContainsKey(it.mTypeID))
                    {
                        InterItemDef def = Global.mInterClient.mItemDesp2[it.mTypeID];
                        if (def.mTypeID == 10002 || def.mTypeID == 10180)
                        {
                            UseItem(it);
                            return true;
                        }
                    }
                }

                foreach (InterItem it in Global.mInterClient.mMainCharacter.mItems.Values)
                {
                    if (!InterItemDef.IsPosInBag(it.mPosition))
                        continue;
                    if (!InterItemDef.IsDissipative(it.mTypeID))
                        continue;

                    if (Global.mInterClient.mItemDesp2.ContainsKey(it.mTypeID))
                    {
                        InterItemDef def = Global.mInterClient.mItemDesp2[it.mTypeID];
                        // If the ZipType has no definition, the item's own definition is kept, so
                        // the item matches only when its own type is 10002.
                        if (def.SubType == 9 && Global.mInterClient.mItemDesp2.ContainsKey(def.ZipType))
                            def = Global.mInterClient.mItemDesp2[def.ZipType];
                        if (def.mTypeID == 10002)
                        {
                            UseItem(it);
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    public void AutoUseQuickMpItem(int useitem)
    {
        // Interval check: with a last tick of 10000 and a GP of 3, each call returns until
        // mNowTime exceeds 13000.
        if (mSpecialAutoMPLowTick + controller.mSpecialAutoMPLowGP * 1000 >= controller.mNowTime)
        {
            return;
        }

        // The tick is stamped before scanning, so a call that finds nothing still starts a new
        // interval.
        mSpecialAutoMPLowTick = (int)controller.mNowTime;

        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            lock (Global.mInterClient.mItemDesp2)
            {
                // The first pass uses only an item whose own type id equals useitem.
                foreach (InterItem it in Global.mInterClient.mMainCharacter.mItems.Values)
                {
                    if (!InterItemDef.IsPosInBag(it.mPosition))
                        continue;
                    if (!InterItemDef.IsDissipative(it.mTypeID))
                        continue;

                    if (it.mTypeID != useitem)
                        continue;

                    if (!Global.mInterClient.mItemDesp2.ContainsKey(it.mTypeID))
                        continue;

                    // Sound 1003 plays just before each automatic use.
                    uiMsgReceive._UseItemSound.PlaySound(1003);
                    UseItem(it);
                    mSpecialAutoMPLowTick = (int)controller.mNowTime;
                    return;
                }

                foreach (InterItem it in Global.mInterClient.mMainCharacter.mItems.Values)
                {
                    if (!InterItemDef.IsPosInBag(it.mPosition))
                        continue;
                    if (!InterItemDef.IsDissipative(it.mTypeID))
                        continue;

                    if (!Global.mInterClient.mItemDesp2.ContainsKey(it.mTypeID))
                        continue;

                    InterItemDef def = Global.mInterClient.mItemDesp2[it.mTypeID];

                    // In the second pass, only SubType 9 items whose mAC equals useitem are used;
                    // the ZipType is not consulted here.
                    if (def.SubType != 9)
                        continue;

                    if (def.mAC != useitem)
                        continue;

                    uiMsgReceive._UseItemSound.PlaySound(1003);
                    UseItem(it);
                    mSpecialAutoMPLowTick = (int)controller.mNowTime;
                    return;


                }
            }
        }

    }

    public void AutoUseMpItem(bool force)
    {
        if (mNormalAutoMPHighTick + controller.mNormalAutoMPHighGP * 1000 >= controller.mNowTime)
        {
            return;
        }

        mNormalAutoMPHighTick = (int)controller.mNowTime;

        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            lock (Global.mInterClient.mItemDesp2)
            {
                foreach (InterItem it in Global.mInterClient.mMainCharacter.mItems.Values)
                {
                    if (!InterItemDef.IsPosInBag(it.mPosition))
                        continue;
                    if (!InterItemDef.IsDissipative(it.mTypeID))
                        continue;

                    if (!Global.mInterClient.mItemDesp2.ContainsKey(it.mTypeID))
                        continue;

                    InterItemDef def = Global.mInterClient.mItemDesp2[it.mTypeID];
                    if (def.SubType != 2 && def.SubType != 7)
                        continue;
                    // force widens the match to names in mAutoMPLowItem as well as
                    // mNormalAutoMPHighItem, and only definitions of SubType 2 or 7 qualify.
                    if (mNormalAutoMPHighItem.IndexOf(def.mName) >= 0 || (force && mAutoMPLowItem.IndexOf(def.mName) >= 0))
                    {
                        Global.uiMsgReceive._UseItemSound.PlaySound(1003);
                        UseItem(it);
                        mNormalAutoMPHighTick = (int)controller.mNowTime;
                        return;
                    }
                }

                foreach (InterItem it in Global.mInterClient.mMainCharacter.mItems.Values)
                {
                    if (!InterItemDef.IsPosInBag(it.mPosition))
                        continue;
                    if (!InterItemDef.IsDissipative(it.mTypeID))
                        continue;

                    if (!Global.mInterClient.mItemDesp2.ContainsKey(it.mTypeID))
                        continue;

                    InterItemDef def = Global.mInterClient.mItemDesp2[it.mTypeID];
                    // Unwrapping zeroes the tick. If no later item is used, the method returns
                    // with the tick still at 0, so the next call passes the interval check at
                    // once.
                    if (def.SubType == 9 && Global.mInterClient.mItemDesp2.ContainsKey(def.ZipType))
                    {
                        def = Global.mInterClient.mItemDesp2[def.ZipType];
                        // 礼盒中的品级可能比背包的高 放行判问
                        mNormalAutoMPHighTick = 0;
                    }
                    if (def.SubType != 2 && def.SubType != 7)
                        continue;
                    // Example: with force false, a SubType 2 definition named only in
                    // mAutoMPLowItem is skipped.
                    if (mNormalAutoMPHighItem.IndexOf(def.mName) >= 0 || (force && mAutoMPLowItem.IndexOf(def.mName) >= 0))
                    {
                        Global.uiMsgReceive._UseItemSound.PlaySound(1003);
                        UseItem(it);
                        mNormalAutoMPHighTick = (int)controller.mNowTime;
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mirrors AutoUseQuickMpItem, using the HP tick and the mSpecialAutoHPLowGP interval.
    /// </summary>
    public void AutoUseQuickHpItem(int useitem)
    {
        if (mSpecialAutoHPLowTick + controller.mSpecialAutoHPLowGP * 1000 >= controller.mNowTime)
        {
            return;
        }

        mSpecialAutoHPLowTick = (int)controller.mNowTime;
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            lock (Global.mInterClient.mItemDesp2)
            {
                foreach (InterItem it in Global.mInterClient.mMainCharacter.mItems.Values)
                {
                    if (!InterItemDef.IsPosInBag(it.mPosition))
                        continue;
                    if (!InterItemDef.IsDissipative(it.mTypeID))
                        continue;

                    if (it.mTypeID != useitem)
                        continue;

                    if (!Global.mInterClient.mItemDesp2.ContainsKey(it.mTypeID))
                        continue;

                    uiMsgReceive._UseItemSound.PlaySound(1003);
                    UseItem(it);
                    mSpecialAutoHPLowTick = (int)controller.mNowTime;
                    return;
                }

                foreach (InterItem it in Global.mInterClient.mMainCharacter.mItems.Values)
                {
                    if (!InterItemDef.IsPosInBag(it.mPosition))
                        continue;
                    if (!InterItemDef.IsDissipative(it.mTypeID))
                        continue;

                    if (!Global.mInterClient.mItemDesp2.ContainsKey(it.mTypeID))
                        continue;

                    InterItemDef def = Global.mInterClient.mItemDesp2[it.mTypeID];

                    if (def.SubType != 9)
                        continue;

                    if (def.mAC != useitem)
                        continue;

                    uiMsgReceive._UseItemSound.PlaySound(1003);
                    UseItem(it);
                    mSpecialAutoHPLowTick = (int)controller.mNowTime;
                    return;

                }
            }
        }
    }

    /// <summary>
    /// Mirrors AutoUseMpItem for HP, accepting SubType 1 or 7 and matching against the HP name
    /// lists.
    /// </summary>
    public void AutoUseHpItem(bool force)
    {
        if (mNormalAutoHPHighTick + controller.mNormalAutoHPHighGP * 1000 >= controller.mNowTime)
        {
            return;
        }

        mNormalAutoHPHighTick = (int)controller.mNowTime;

        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            lock (Global.mInterClient.mItemDesp2)
            {
                foreach (InterItem it in Global.mInterClient.mMainCharacter.mItems.Values)
                {
                    if (!InterItemDef.IsPosInBag(it.mPosition))
                        continue;
                    if (!InterItemDef.IsDissipative(it.mTypeID))
                        continue;

                    if (!Global.mInterClient.mItemDesp2.ContainsKey(it.mTypeID))
                        continue;

                    InterItemDef def = Global.mInterClient.mItemDesp2[it.mTypeID];
                    if (def.SubType != 1 && def.SubType != 7)
                        continue;
                    if (mNormalAutoHPHighItem.IndexOf(def.mName) >= 0 || (force && mAutoHPLowItem.IndexOf(def.mName) >= 0))
                    {
                        uiMsgReceive._UseItemSound.PlaySound(1003);
                        UseItem(it);
                        mNormalAutoHPHighTick = (int)controller.mNowTime;
                        return;
                    }
                }

                foreach (InterItem it in Global.mInterClient.mMainCharacter.mItems.Values)
                {
                    if (!InterItemDef.IsPosInBag(it.mPosition))
                        continue;
                    if (!InterItemDef.IsDissipative(it.mTypeID))
                        continue;

                    if (!Global.mInterClient.mItemDesp2.ContainsKey(it.mTypeID))
                        continue;

                    InterItemDef def = Global.mInterClient.mItemDesp2[it.mTypeID];
                    // As in AutoUseMpItem, the zeroed tick stays 0 if this pass ends without a
                    // use.
                    if (def.SubType == 9 && Global.mInterClient.mItemDesp2.ContainsKey(def.ZipType))
                    {
                        def = Global.mInterClient.mItemDesp2[def.ZipType];
                        // 礼盒中的品级可能比背包的高 放行查找
                        mNormalAutoHPHighTick = 0;
                    }
                    if (def.SubType != 1 && def.SubType != 7)
                        continue;
                    if (mNormalAutoHPHighItem.IndexOf(def.mName) >= 0 || (force && mAutoHPLowItem.IndexOf(def.mName) >= 0))
                    {
                        uiMsgReceive._UseItemSound.PlaySound(1003);
                        UseItem(it);
                        mNormalAutoHPHighTick = (int)controller.mNowTime;
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Collects every non-null item at positions 0 to 49 that the hook helper reports as a stone,
    /// then tries them in UseBestStone's fixed order.
    /// </summary>
    public void AutoUseStone()
    {
        mAllStone.Clear();
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            foreach (InterItem item in Global.mInterClient.mMainCharacter.mItems.Values)
            {
                if (item == null)
                    continue;

                int pos = item.mPosition;
                // The position range is tested directly here rather than with IsPosInBag, and no
                // dissipative check is made.
                if (pos >= 0 && pos < 50 && controller.GetHookHelper().IsStone(item.mTypeID))
                    mAllStone.Add(item);
            }
        }
        UseBestStone(120099);
    }

    /// <summary>
    /// Uses the first buffered stone whose type equals bestid. If none matches, it recurses to the
    /// next id in the chain 120099, 120109, 120009, 120008, 120108, 120007, 120106, and stops
    /// without a use after 120106 or for an id outside the chain. At most one stone is used per
    /// call.
    /// </summary>
    void UseBestStone(int bestid)
    {
        bool found = false;
        for (int i = 0; i < mAllStone.Count; i++)
        {
            int itemid = mAllStone[i].mTypeID;

            if (itemid == bestid)
            {
                found = true;
                // break ensures that only the first stone of that type is used.
                UseItem(mAllStone[i]);
                break;
            }
        }

        // Example: with only a 120008 stone buffered, the calls try 120099, 120109, 120009, then
        // 120008, which is used.
        if (!found)
        {
            if (bestid == 120099)
            {
                UseBestStone(120109);
            }
            else if (bestid == 120109)
            {
                UseBestStone(120009);
            }
            else if (bestid == 120009)
            {
                UseBestStone(120008);
            }
            else if (bestid == 120008)
            {
                UseBestStone(120108);
            }
            else if (bestid == 120108)
            {
                UseBestStone(120007);
            }
            else if (bestid == 120007)
            {
                UseBestStone(120106);
            }
        }
    }
}
