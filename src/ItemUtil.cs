/*
 * Static helpers over the main character's item dictionary, each iterating it while holding its
 * lock: one sums stack sizes for a type ID, and the others clear the new-item flag for a range of
 * positions.
 */
using System.Collections;
using System.Collections.Generic;
using InterMsg;

public class ItemUtil
{
    #region 数数

    //typeId为1101, 那么数数背包中1101装备的个数
    public static int CountItemNumber(int typeId)
    {
        int count = 0;

        // Sums mZipNum rather than counting entries, for positions 0 to 48 only. Two stacks of the
        // type holding 5 and 3 return 8, and items at any other position are ignored.
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            Dictionary<object, object>.ValueCollection items = Global.mInterClient.mMainCharacter.mItems.Values;
            for (IEnumerator i = items.GetEnumerator(); i.MoveNext();)
            {
                InterItem item = (InterItem)i.Current;
                if ((item.mTypeID == typeId)
                    && (item.mPosition >= 0)
                    && (item.mPosition < 49))
                {
                    count = count + item.mZipNum;
                }
            }
        }

        return count;
    }    
    #endregion

     
    public static void ClearAllNewTipBag()
    { 
        ClearAllNewTip(0, 100);
        
    }

    public static void ClearAllNewTipStorage()
    {
        ClearAllNewTip(1000, 2000);
    }

    /// <summary>
    /// The range is half-open: the bag call clears positions 0–99 and the storage call clears
    /// 1000–1999.
    /// </summary>
    private static void ClearAllNewTip(int leftValue, int rightValue)
    {
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            Dictionary<object, object>.ValueCollection items = Global.mInterClient.mMainCharacter.mItems.Values;
            for (IEnumerator i = items.GetEnumerator(); i.MoveNext();)
            {
                InterItem item = (InterItem)i.Current;
                if ((item.mPosition >= leftValue)
                    && (item.mPosition < rightValue))
                {
                    item.mIsNewGet = false;
                }
            }
        }
    }
}
