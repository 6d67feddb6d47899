/*
 * Shows one of an item's four mWashPray slots and lets the player lock or unlock it. SetParam
 * reads the slot's add value and flag from the InterItem, splitting the flag into a type label
 * from its hundreds and a level from its remainder, and the level sets the star colour. Lock_Click
 * toggles the lock, and LockAble reports the change through Global.mInterClient.EquipPrayerUpgrade
 * with a signed, one-based slot index.
 */
using InterMsg;
using UnityEngine;
public class XiLianParam : MonoBehaviour
{
    public UILabel mTypeLabel;
    public UILabel mPointLabel;
    public UILabel mStarLabel;

    public GameObject Gou;

    public bool isLocked;
    public int mIndex;
    public int mLevel;
    public int mAddPoint;
    /// <summary>
    /// xiLianType
    /// </summary>
    public string mType = string.Empty;

    InterMsg.InterItem mItem;

    /// <summary>
    /// resetlock clears the lock mark without sending anything, and it runs before the null check;
    /// a null item returns before ClearParam, so the labels keep their previous text.
    /// </summary>
    public void SetParam(int index, InterMsg.InterItem item, bool resetlock)
    {
        mIndex = index;
        mItem = item;
        if(resetlock)
        {
            LockAble(false, false);
        }
        if (mItem == null)
        {
            Debug.Log("InterItem = null");
            return;
        }
        ClearParam();
        int add = 0;
        int flag = 0;
        switch (mIndex)
        {
            case 0:
                add = item.mWashPrayAdd1;
                flag = item.mWashPrayflags1;
                break;
            case 1:
                add = item.mWashPrayAdd2;
                flag = item.mWashPrayflags2;
                break;
            case 2:
                add = item.mWashPrayAdd3;
                flag = item.mWashPrayflags3;
                break;
            case 3:
                add = item.mWashPrayAdd4;
                flag = item.mWashPrayflags4;
                break;
            default:
                Debug.Log("XILIAN_TypeError");
                return;
        }
        // A slot with add 0 or below stays cleared. Example: flag 305 gives case 3 and level 5,
        // shown with colour [00b1ff].
        if (add > 0)
        {
            switch (flag / 100)
            {
                case 1:
                    mType = "最小物攻";
                    break;
                case 2:
                    mType = "最大物攻";
                    break;
                case 3:
                    mType = "最小魔攻";
                    break;
                case 4:
                    mType = "最大魔攻";
                    break;
                case 5:
                    mType = "最小道攻";
                    break;
                case 6:
                    mType = "最大道攻";
                    break;
                case 7:
                    mType = "血量";
                    break;
                case 8:
                    mType = "最小物理防御";
                    break;
                case 9:
                    mType = "最大物理防御";
                    break;
                case 10:
                    mType = "最小魔法防御";
                    break;
                case 11:
                    mType = "最大魔法防御";
                    break;
                case 12:
                    mType = "暴击";
                    break;
                default:
                    mType = "当前无洗炼属性";
                    break;
            }
            mLevel = flag % 100;
            mAddPoint = add;
        }

        // ClearParam reset mAddPoint, so it is positive only when this call set it from a positive
        // add.
        if (mAddPoint > 0)
        {
            mTypeLabel.text = mType;
            mPointLabel.text = "+ " + mAddPoint.ToString();
            string c = string.Empty;
            switch (mLevel)
            {
                case 4:
			    case 5:
				    c = "[00b1ff]";                    
				    break;
			    case 6:
			    case 7:						
				    c = "[f100ff]";
				    break;								
			    case 8:
			    case 9:								
				    c = "[ff8400]";
				    break;											
			    case 10:								
				    c = "[ff0000]";
				    break;									
			    default:	
				    c = "[ffffff]";											
				    break;
            }
            // The hex prefix is an NGUI colour tag that [-] closes; levels below 4 or above 10
            // show white.
            mStarLabel.text = c + mLevel.ToString() + "[-]";
        }
    }

    /// <summary>
    /// Unlocking is always allowed; locking needs a positive add value, otherwise an alert is shown
    /// instead.
    /// </summary>
    public void Lock_Click()
    {
        if (isLocked)
        {
            LockAble(false, true);
        }
        else if (mAddPoint > 0)
        {
            LockAble(true, true);
        }
        else
        {
            Global.Alert("先洗炼才能锁定！");
        }
    }

    /// <summary>
    /// Sends mIndex + 1 when locking and its negative when unlocking, so mIndex 2 sends 3 or -3;
    /// nothing is sent while no item is set.
    /// </summary>
    void LockAble(bool islock = false, bool sendmsg = false)
    {
        Gou.gameObject.SetActive(islock);
        isLocked = islock; 
        if(sendmsg)
        {
            if (mItem != null)
            {
                int index = mIndex + 1;
                if (!islock)
                {
                    index = -index;
                }
                Global.mInterClient.EquipPrayerUpgrade(mItem.mPosition, index);
            }
        }
    }

    /// <summary>
    /// Zeroes the fields Lock_Click checks, so a slot left without data cannot be locked.
    /// </summary>
    private void ClearParam()
    {
        mType = string.Empty;
        mLevel = 0;
        mAddPoint = 0;
        mTypeLabel.text = "当前无洗炼属性";
        mPointLabel.text = "/";
        mStarLabel.text = "0";
    }

    public void ButtonSound()
    {
        Global.OpenCloseSound();
    }
}
