/*
 * Shows one item entry in a drop-down menu, with a quality-colored name, an icon and how many of
 * it can be made. SetSubMenuParam sets the fusion cost from the id range and counts the items of
 * type id − 1 in the player's first 50 bag slots. GetmNum divides that count by the cost and
 * reports the result to the owning menu via AddNum. FreshIcon waits until the item description is
 * cached, then sets the label and loads the icon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using InterMsg;


public class DropDownSubMenu : MonoBehaviour
{

    public UITexture mLittleIcon;
    public UILabel mSubMenuLabel;
    public int mID;
	public int mOutPutNum;

    public string mName = string.Empty;
    /// <summary>
    /// Default fusion cost, kept when no client exists or the id falls outside every range in
    /// GetNeedNum.
    /// </summary>
    private int mNeedNum = 4;
    private GameObject mTarget;

    public void SetSubMenuParam(int id, GameObject target)
    {
        mID = id;
        mTarget = target;
        GetNeedNum();
        GetmNum();
    }

    /// <summary>
    /// Re-runs itself every 0.5 s while the description is missing, asking the client each time,
    /// until mItemDesp2 holds mID.
    /// </summary>
    IEnumerator FreshIcon(float waitCount = 0f)
    {
        yield return new WaitForSeconds(waitCount);
        if (this.gameObject != null)
        {
            lock (Global.mInterClient.mItemDesp2)
            {
                if (!Global.mInterClient.mItemDesp2.ContainsKey(mID))
                {
                    Global.mInterClient.GetItemDesp(mID, string.Empty);
                    StartCoroutine(FreshIcon(0.5f));
                }
                else
                {
                    string IconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[mID].mIconID);
                    int quality = Global.mInterClient.mItemDesp2[mID].mQuality;
                    string color = "[ffffff]";
                    // Quality values 1 to 5 map to NGUI color tags, and any other value gets the
                    // default tag.
                    switch (quality)
                    {
                        case 1:
                            color = "[00b1ff]";
                            break;
                        case 2:
                            color = "[f100ff]";
                            break;
                        case 3:
                            color = "[fffa00]";
                            break;
                        case 4:
                            color = "[ff8400]";
                            break;
                        case 5:
                            color = "[ff0000]";
                            break;
                        default:
                            color = "[ffffff]";
                            break;
                    }
                    mName = color + Global.mInterClient.mItemDesp2[mID].mName + "[-]";
                    SetLabel();
                    // Icons are fetched by path built from the converted icon id; LoadDone
                    // receives the bytes asynchronously.
                    string name = "data/i/" + IconID + ".png";
                    Global.netload.LoadData(name, LoadDone);
                    StopCoroutine(FreshIcon());
                }
            } //end lock
        }
    }

    void LoadDone(object retValue, object param)
    {
        // Null bytes, or bytes that do not convert to a texture, leave the current icon in place.
        byte[] bytes = (byte[])retValue;
        if (bytes != null)
        {
            Texture2D mTexture = Global.byte2texture(bytes);
            if (mTexture != null)
            {
                mLittleIcon.mainTexture = mTexture;
                mTexture = null;
            }
            bytes = null;
        }
    }

    public void Click_Sub()
    {
        if (mTarget != null)
        {
            mTarget.SendMessage("mSub_Clicked", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void IsShowIcon(bool show)
    {
        if (show)
        {
            // Coroutines can't start on an inactive object, so a hidden item waits until it is
            // shown again.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(FreshIcon());
            }
        }
        else
        {
            StopCoroutine(FreshIcon());
        }
    }

    void GetNeedNum()
    {
        if (Global.mInterClient != null)
        {
            // Ranges are exclusive at both ends except the last: 13001–13999 and 14001–14999 use
            // the upstone cost, 10846–10899 the feather cost, and 130000–139000 the gem cost.
            if ((mID > 13000 && mID < 14000) || (mID > 14000 && mID < 15000))
            {
                mNeedNum = Global.mInterClient.mUpStoneFusionNum;
            }
            else if (mID > 10845 && mID < 10900)
            {
                mNeedNum = Global.mInterClient.mFeatherFusionNum;
            }
            else if (mID >= 130000 && mID <= 139000)
            {
                mNeedNum = Global.mInterClient.mGemStoneFusionNum;
            }
        }
    }

    public void GetmNum()
    {
        // Counts the item one id below this entry and divides with integer division. For example,
        // 9 items with a cost of 4 gives 2, and 3 items gives 0.
        mOutPutNum = GetItemNum(mID - 1) / mNeedNum;

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(FreshIcon());
        }

        if (mTarget != null)
        {
            // The owning menu adds this value to its total, so it is sent again each time FreshNum
            // rebuilds the totals.
            mTarget.SendMessage("AddNum", mOutPutNum, SendMessageOptions.DontRequireReceiver);
        }
    }

    void SetLabel()
    {
        if (mOutPutNum > 0)
        {
            mSubMenuLabel.text = mName + " [00ff00](" + mOutPutNum + ")[-]";
        }
        else
        {
            mSubMenuLabel.text = mName;
        }
    }

    int GetItemNum(int TypeID)
    {
        int num = 0;

        if (Global.mInterClient != null && Global.mInterClient.mMainCharacter != null)
        {
            lock (Global.mInterClient.mMainCharacter.mItems)
            {
                // Scans bag slots 0 to 49 only, adding up stack sizes of every slot whose type
                // matches.
                for (int i = 0; i < 50; i++)
                {
                    if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(i))
                    {
                        InterItem item = (InterItem)Global.mInterClient.mMainCharacter.mItems[i];
                        if (item.mTypeID == TypeID)
                        {
                            num += item.mZipNum;
                        }
                    }
                }
            }
        }

        return num;
    }

    public void ButtonSound()
    {
        Global.OpenCloseSound();
    }
}
