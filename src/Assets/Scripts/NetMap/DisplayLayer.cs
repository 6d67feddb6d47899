/*
 * Keeps a layer's display objects in lists for all, update and post-render use, and splits
 * networked owner and slave objects into shown and hidden sets keyed by mParam so the number shown
 * can be capped at DisplayMap.mShowPlayerNum, with -1 meaning no cap. add_object registers an
 * object and, when its ghost in Global.mInterClient.mMap.mGhosts is an owner or slave, files it
 * under HideObjs or UnHideObjs by its HideObj flag. remove_object unregisters it and may promote a
 * hidden one into the freed slot. SetHidePlayer rebalances the sets after the limit changes,
 * Hide_PlayerObj toggles the shown set as a whole, and SetPlayerActive switches the sprite
 * GameObjects that make an object appear or vanish.
 */
using UnityEngine;
using System.Collections.Generic;
using AFEngine;
using InterMsg;

public class DisplayLayer
{
    /// <summary>
    /// Holds every registered object once; find_object and find_object_position scan it in
    /// insertion order.
    /// </summary>
    public List<DisplayPixesObject> mObjs = new List<DisplayPixesObject>();
    /// <summary>
    /// Subsets of mObjs chosen by mNeedUpdate and mNeedPostRender when add_object runs;
    /// remove_object drops an object from them only if the flag is still set at that time.
    /// </summary>
    public List<DisplayPixesObject> mUpdateObjs = new List<DisplayPixesObject>();
    public List<DisplayPixesObject> mPostRenderObjs = new List<DisplayPixesObject>();

    /// <summary>
    /// Owner and slave objects by mParam, split by their HideObj flag; SetHidePlayer and
    /// remove_object move entries between the two and keep HideObj in step with the set an entry
    /// sits in.
    /// </summary>
    public Dictionary<uint, DisplayPixesObject> HideObjs = new Dictionary<uint, DisplayPixesObject>();
    public Dictionary<uint, DisplayPixesObject> UnHideObjs = new Dictionary<uint, DisplayPixesObject>();

    /// <summary>
    /// Empties the three lists only; HideObjs and UnHideObjs keep their entries.
    /// </summary>
    public void TheInit()
    {
        mObjs.Clear();
        mUpdateObjs.Clear();
        mPostRenderObjs.Clear();
    }

    public void add_object(DisplayPixesObject obj)
    {
        // The Contains checks make a repeated add_object for the same object leave the lists
        // unchanged; each check is a linear scan.
        if (!mObjs.Contains(obj))
        {
            mObjs.Add(obj);
        }
        if (obj.mNeedUpdate && !mUpdateObjs.Contains(obj))
        {
            mUpdateObjs.Add(obj);
        }

        if (obj.mNeedPostRender && !mPostRenderObjs.Contains(obj))
        {
            mPostRenderObjs.Add(obj);
        }

        // The target object is listed for drawing but never counted in the shown or hidden sets,
        // so the limit never hides it.
        if (DisplayMap.mTarget != null && obj.mParam == DisplayMap.mTarget.mParam)
        {
            return;
        }

        // Without a client map there are no ghosts to classify, so the object stays out of both
        // sets.
        if (Global.mInterClient == null || Global.mInterClient.mMap == null)
        {
            return;
        }

        // Shares the lock with any code that locks the same dictionary; ghosts are keyed by mParam
        // as a decimal string, e.g. 1052 becomes "1052".
        lock (Global.mInterClient.mMap.mGhosts)
        {

            string sid = obj.mParam.ToString();
            if (Global.mInterClient.mMap.mGhosts.ContainsKey(sid))
            {
                InterGhost ghost = Global.mInterClient.mMap.mGhosts[sid];
                if (ghost.mType == (int)GhostType.GT_OWNER ||
                    ghost.mType == (int)GhostType.GT_SLAVE)
                {
                    if (obj.HideObj)
                    {
                        // Removing first lets a repeated add replace the stored object instead of
                        // Add throwing on a duplicate key.
                        if (HideObjs.ContainsKey(obj.mParam))
                        {
                            HideObjs.Remove(obj.mParam);
                        }
                        HideObjs.Add(obj.mParam, obj);
                    }
                    else
                    {
                        if (UnHideObjs.ContainsKey(obj.mParam))
                        {
                            UnHideObjs.Remove(obj.mParam);
                        }
                        UnHideObjs.Add(obj.mParam, obj);
                    }
                }
            }
        }
    }

    public void remove_object(DisplayPixesObject obj)
    {
        mObjs.Remove(obj);

        if (obj.mNeedUpdate)
        {
            mUpdateObjs.Remove(obj);
        }

        if (obj.mNeedPostRender)
        {
            mPostRenderObjs.Remove(obj);
        }
        if (obj.HideObj)
        {
            if (HideObjs.ContainsKey(obj.mParam))
            {
                HideObjs.Remove(obj.mParam);
            }
        }
        else
        {
            if (UnHideObjs.ContainsKey(obj.mParam))
            {
                UnHideObjs.Remove(obj.mParam);
            }
            //遍历隐藏是否有没显示的条件
            List<uint> hideKeys = new List<uint>(HideObjs.Keys);
            // The key copy lets HideObjs change inside the loop without invalidating an
            // enumerator.
            foreach (uint key in hideKeys)
            {
                // Promotes at most one hidden entry, the first key the dictionary yields that is
                // not already shown, when a shown slot is free; with mShowPlayerNum at -1 this
                // test is never true, so nothing is promoted here.
                if (UnHideObjs.Count < DisplayMap.mShowPlayerNum)
                {
                    DisplayPixesObject showObj = HideObjs[key];
                    if (!UnHideObjs.ContainsKey(key))
                    {
                        showObj.HideObj = false;
                        UnHideObjs.Add(key, showObj);
                        SetPlayerActive(showObj,true);
                        if (HideObjs.ContainsKey(key))
                        {
                            HideObjs.Remove(key);
                        }
                        DisplayObjectPlayer player = showObj as DisplayObjectPlayer;
                        if (player != null)
                        {
                            player.headgearPos();
                        }
                        break;
                    }
                }
            }
        }
        
        // These final removals clear the object from both sets whatever its flag, covering an
        // entry filed under the other set.
        if (UnHideObjs.ContainsKey(obj.mParam))
        {
            UnHideObjs.Remove(obj.mParam);
        }
        if (HideObjs.ContainsKey(obj.mParam))
        {
            HideObjs.Remove(obj.mParam);
        }
    }

	/// <summary>
	/// Expects Global.mInterClient.mMap to be set. Acts on shown entries whose ghost is an owner,
	/// or a slave not marked mIsMainSlave, since &amp;&amp; binds tighter than ||. true switches
	/// their sprites off; false turns clothing on and the rest only when the player is not in
	/// CS_DEATH, so a dead player shows just clothing.
	/// </summary>
	public void Hide_PlayerObj(bool isHibe)
	{
		lock (Global.mInterClient.mMap.mGhosts) 
		{
			// Entries in HideObjs are left untouched; the loop only reads, so iterating the live
			// key collection is allowed.
			foreach (uint key in UnHideObjs.Keys)
			{
				DisplayPixesObject showObj = UnHideObjs[key];
				if (Global.mInterClient.mMap.mGhosts.ContainsKey(showObj.mParam.ToString()))
				{
					if (Global.mInterClient.mMap.mGhosts[showObj.mParam.ToString()].mType == (int)GhostType.GT_OWNER ||
					    Global.mInterClient.mMap.mGhosts[showObj.mParam.ToString()].mType == (int)GhostType.GT_SLAVE && !showObj.mIsMainSlave)
					{
						if (isHibe)
						{
							SetPlayerActive(showObj, false);
						}
						else 
						{
							if (showObj.Clothing_sprite != null)
							{
								showObj.Clothing_sprite.gameObject.SetActive(true);
							}
							DisplayObjectPlayer player = showObj as DisplayObjectPlayer;
							if(player.mState != (int)UserDefine.CS_STATE.CS_DEATH)
								SetPlayerActive(showObj, true);
						}
					}
				}
			}
		}
	}

    /// <summary>
    /// Linear search returning the first object with that mParam, or null.
    /// </summary>
    public DisplayPixesObject find_object(uint param)
    {
        for (int i = 0; i < mObjs.Count; i++)
        {
            if (mObjs[i].mParam == param)
            {
                return mObjs[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first object on that logic cell whose mParam is above 0, so objects with mParam
    /// 0 are never found; null if none.
    /// </summary>
    public DisplayPixesObject find_object_position(int x, int y)
    {
        for (int i = 0; i < mObjs.Count; i++)
        {
            if (mObjs[i].mLogicPositionX == x && mObjs[i].mLogicPositionY == y && mObjs[i].mParam > 0)
            {
                return mObjs[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Rebalances the sets to DisplayMap.mShowPlayerNum, moving one entry per outer iteration and
    /// calling headgearPos on each moved player.
    /// </summary>
    public void SetHidePlayer()
    {
        //所有人可见
        if (DisplayMap.mShowPlayerNum == -1)
        {
            // For -1 every hidden entry moves to shown and HideObjs is emptied; whether their
            // sprites turn on follows DisplayMap.PlayerHide.
            List<uint> hideKeys = new List<uint>(HideObjs.Keys);
            foreach (uint key in hideKeys)
            {
                DisplayPixesObject showObj = HideObjs[key];
                if (!UnHideObjs.ContainsKey(key))
                {
                    showObj.HideObj = false;
                    UnHideObjs.Add(key, showObj);
                    if (HideObjs.ContainsKey(key))
                    {
                        HideObjs.Remove(key);
                    }
                }

				if (!DisplayMap.PlayerHide)
				{
					SetPlayerActive(showObj, true);
				}
				else 
				{
					SetPlayerActive(showObj, false);
				}
               
                DisplayObjectPlayer player = showObj as DisplayObjectPlayer;
                if (player != null)
                {
                    player.headgearPos();
                }
            }
            HideObjs.Clear();
            return;
        }
        int sNum = 0;
        // Example: limit 5 with 3 shown and 4 hidden gives sNum 2, so two entries are promoted,
        // leaving 5 shown and 2 hidden; the loop stops early once HideObjs is empty.
        if(DisplayMap.mShowPlayerNum - UnHideObjs.Count > 0)
        {
            sNum = DisplayMap.mShowPlayerNum - UnHideObjs.Count;
            for (int i = 0; i < sNum; i++)
            {
                if (UnHideObjs.Count < DisplayMap.mShowPlayerNum && HideObjs.Count > 0)
                {
                    List<uint> hideKeys = new List<uint>(HideObjs.Keys);
                    foreach (uint key in hideKeys)
                    {
                        DisplayPixesObject showObj = HideObjs[key];
                        if (!UnHideObjs.ContainsKey(key))
                        {
                            showObj.HideObj = false;
                            UnHideObjs.Add(key, showObj);
                            SetPlayerActive(showObj, true);
                            if (HideObjs.ContainsKey(key))
                            {
                                HideObjs.Remove(key);
                            }
                            DisplayObjectPlayer player = showObj as DisplayObjectPlayer;
                            if (player != null)
                            {
                                player.headgearPos();
                            }
                            break;
                        }
                    }
                }
                else
                {
                    break;
                }
            }
        }
        else
        {
            // Also reached when the counts are equal, giving sNum 0 and no change. Example: limit
            // 2 with 5 shown gives sNum 3, so three shown entries are hidden and switched off.
            sNum = UnHideObjs.Count - DisplayMap.mShowPlayerNum;
            for (int i = 0; i < sNum; i++)
            {
                if (UnHideObjs.Count > DisplayMap.mShowPlayerNum)
                {
                    // Which entry gets hidden depends on dictionary enumeration order, not on any
                    // property of the player.
                    List<uint> hideKeys = new List<uint>(UnHideObjs.Keys);
                    foreach (uint key in hideKeys)
                    {
                        DisplayPixesObject showObj = UnHideObjs[key];
                        if (!HideObjs.ContainsKey(key))
                        {
                            showObj.HideObj = true;
                            HideObjs.Add(key, showObj);
                            SetPlayerActive(showObj,false);
                            if (UnHideObjs.ContainsKey(key))
                            {
                                UnHideObjs.Remove(key);
                            }
                            DisplayObjectPlayer player = showObj as DisplayObjectPlayer;
                            if (player != null)
                            {
                                player.headgearPos();
                            }
                            break;
                        }
                    }
                }
                else
                {
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// Sets the active state of each attached sprite GameObject that exists; the object's own
    /// GameObject is not touched here.
    /// </summary>
    private void SetPlayerActive(DisplayPixesObject dpObject , bool active)
    {
        //衣服
        if (dpObject.Clothing_sprite != null)
        {
            dpObject.Clothing_sprite.gameObject.SetActive(active);
        }
        //武器
        if (dpObject.Weapon_sprite != null)
        {
            dpObject.Weapon_sprite.gameObject.SetActive(active);
        }
        //羽翼
        if (dpObject.Wing_sprite != null)
        {
            dpObject.Wing_sprite.gameObject.SetActive(active);
        }
        //宠物
        if (dpObject.Mount_sprite != null)
        {
            dpObject.Mount_sprite.gameObject.SetActive(active);
        }
        //摩法盾
        if (dpObject.MoFaDunEffect != null)
        {
            dpObject.MoFaDunEffect.gameObject.SetActive(active);
        }
    }

}
