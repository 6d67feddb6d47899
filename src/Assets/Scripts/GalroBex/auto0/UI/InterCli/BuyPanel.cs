/*
 * Runs a purchase dialog where the player picks how many of one item to buy, then sends that
 * choice to the server. The caller fills mname, moneyType, price, talkid and npcid, then calls
 * InitializeBuy. InitializeBuy looks up the item by name for its icon and stack limit, shows the
 * price and total, sets the currency sprite and opens the panel. Plus, Minus and OnSliderChange
 * each recompute the count within a cap, keep the slider in step and pass the count to NumChange.
 * The cap is 99, or the item's overlay limit when DisplayMap.mMallState is 2.
 */
using InterMsg;
using UnityEngine;

public class BuyPanel : MonoBehaviour
{
    public  string price;
    public  UITexture icon;
    public  UISlider mSlider;
    public  UISprite money;
    public  UISprite suo;
    public  UILabel totalLabel;
    public  UILabel priceLabel;
    public  UILabel numLabel;
    public  UILabel namelabel;
    /// <summary>
    /// Overlay count of the matched item definition; it lowers the quantity cap only while
    /// DisplayMap.mMallState is 2.
    /// </summary>
    private int _buyLimitCount;
    public  int moneyType;
    private string _iconid;

    public string mname
    {
        get;
        set;
    }
    public int talkid
    {
        get;
        set;
    }
    public int npcid
    {
        get;
        set;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void CancleButton_Click()
    {
        gameObject.SetActive(false);
    }

    public void SureButton_Click()
    {
        // The request body is talkid, "||", then the count shown in numLabel, so talkid 10005 with
        // count 3 sends "10005||3".
        Global.mInterClient.NpcTalk (npcid, talkid + "||" + numLabel.text);
        CancleButton_Click ();
    }

    public void InitializeBuy()
    {
        // InitializeName throws when the name is unknown, so the price, the money type and Show
        // are then never reached.
        InitializeName();
        InitializePrice();
        InitializeMoneyType();
        Show();
    }

    private void InitializeMoneyType()
    {
        // moneyType picks the currency sprite and whether the suo sprite is visible; values
        // outside 0 to 5 leave both as the previous item set them.
        switch (moneyType)
        {
            case 0:
                money.spriteName = "jinbi";
                suo.gameObject.SetActive(false);
                break;
            case 1:
                money.spriteName = "yuanbao";
                suo.gameObject.SetActive(false);
                break;
            case 2:
                money.spriteName = "yuanbao";
                suo.gameObject.SetActive(true);
                break;
            case 3:
                money.spriteName = "jinbi";
                suo.gameObject.SetActive(true);
                break;
            case 4:
                money.spriteName = "jinbi";
                suo.gameObject.SetActive(true);
                break;
            case 5:
                money.spriteName = "yuanbao";
                suo.gameObject.SetActive(true);
                break;
        }
    }

    private void InitializePrice()
    {
        priceLabel.text = price + string.Empty;
        int num;
        // Reuses the count already shown so the total matches it; unparsable text gives 0.
        int.TryParse(numLabel.text, out num);
        NumChange(num);
    }

    private void InitializeName()
    {
        namelabel.text = mname;
        // The shared definition table is locked while it is scanned; the item is matched by
        // display name and the first match in enumeration order wins.
        lock(Global.mInterClient.mItemDesp2)
        {
            var dataSource = Global.mInterClient.mItemDesp2;
            foreach (int descID in dataSource.Keys)
            {
                InterItemDef current = dataSource[descID];
                if (current.mName == mname)
                {
                    _buyLimitCount = current.mOverLay;
                    _iconid = ToolsID2String.tran(current.mIconID);
                    MountAndWing.SetICON(icon, _iconid, 32889);
                    return;
                }
            }
        }
        throw new UnityException("Item Info Not Found " + mname);
    }

    void Plus()
    {
        int num = 0;
        int.TryParse(numLabel.text, out num);

        int maxNum = 99;
        // The overlay limit can only lower the cap below 99, never raise it.
        if (DisplayMap.mMallState == 2 && _buyLimitCount < maxNum)
        {
            maxNum = _buyLimitCount;
        }

        // At the cap the count stays put, e.g. count 5 with limit 5 stays 5 and the slider sits at
        // 5/5 = 1.
        if (num < maxNum)
        {
            num++;
        }

        // A cap of zero would divide by zero, so the slider is pinned to 0 instead.
        if (maxNum == 0)
        {
            mSlider.value = 0;
        }
        else
        {
            mSlider.value = (float)num / maxNum;
        }

        NumChange(num);
    }

    void Minus()
    {
        int num = 0;
        int.TryParse(numLabel.text, out num);

        int minNum = 1;//最低购买数量
        int maxNum = 99;//最大购买数量
        // In mall state 2, a limit of zero or less lets the count drop to 0 instead of stopping at
        // 1.
        if (DisplayMap.mMallState == 2)
        {
            if(_buyLimitCount<=0)
            {
                minNum = 0;
            }

            if (maxNum > _buyLimitCount)
            {
                maxNum = _buyLimitCount;
            }
        }

        if (num > minNum)
        {
            num--;
        }

        if (maxNum == 0)
        {
            mSlider.value = 0;
        }
        else
        {
            mSlider.value = (float)num / maxNum;
        }
        
        NumChange(num);
    }

    void NumChange(int num)
    {
        numLabel.text = num + string.Empty;
        int price;
        // The price string is parsed on every change, and an unparsable price makes the total 0.
        int.TryParse(this.price, out price);
        totalLabel.text = (num * price) + string.Empty;
    }

    public void OnSliderChange()
    {
        int maxNum = 99;
        int minNum = 1;
        if(DisplayMap.mMallState == 2)
        {
            if (_buyLimitCount <= 0)
            {
                minNum = 0;
            }

            if (_buyLimitCount < maxNum)
            {
                maxNum = _buyLimitCount;
            }
        }
        // Snaps the slider to a whole count, rounding up only when the fraction exceeds 0.9: with
        // a cap of 10, value 0.495 gives 4.95 and becomes 5, while 0.48 gives 4.8 and stays 4.
        float tempValue = ((float)mSlider.value) * maxNum;
        int num = (int)(mSlider.value * maxNum);

        if ((tempValue - num) > 0.9f)
        {
            num++;
        }

        // After clamping, the slider is set back to the exact step of the chosen count.
        if (num < minNum)
        {
            num = minNum;
        }
        else if (num > maxNum)
        {
            num = maxNum;
        }

        if(maxNum == 0)
        {
            mSlider.value = 0;
        }
        else
        {
            mSlider.value = (float)num / maxNum;
        }

        NumChange(num);
    }
}
