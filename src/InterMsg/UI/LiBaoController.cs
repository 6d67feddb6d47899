/*
 * Fills a gift-bag window whose contents come from a server message. Requestor maps the chosen
 * menu name to a talk request and places the widgets for that layout. RecieveMessage parses the
 * reply, shows the header image, builds one item per entry and may start a per-second countdown.
 * The header image is looked up in three places in order: a bundled texture, then a file in the
 * local cache folder, then a download that is written back to that cache. Item icons load
 * asynchronously via GetItemTexture and LoadDone. Clicking an item moves an animated highlight
 * onto it, and LQ claims the gift by the type stored from the last message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net.Sockets;
using UnityEngine;
using InterMsg;
using AF.Analytics;
using ImageSet;
using AFEngine;

public class LiBaoController : CustomBehavior
{
    public GameObject mSubMenu;
    /// <summary>
    /// Menu name passed in by Requestor. It selects both the request code and the layout in
    /// ChangeUIPos.
    /// </summary>
    public string mType = string.Empty;
    public UIGrid mGrid;
    public UILabel mTimeCountLabel;
    public Transform BGTran;
    public Transform Item;
    public Transform mButton;
    public UISprite DaoJiShiSprite;
    public UITexture TopBG;
    public UITexture DownBG;
    public UISprite SelectedEffect;
    public ButtonEffect mEffect;
    public GameObject DaoJiShi;
    public GameObject DownKuang;
    public GameObject ItemPrefab;

    /// <summary>
    /// Gift type from the last OPEN_GIFT_WINDOW message. LQ sends it when claiming.
    /// </summary>
    private int type;
    /// <summary>
    /// Zero-based index of the last non-empty item entry, not a count. It drives Reposition's
    /// column choice.
    /// </summary>
    private int mItemNum;
    /// <summary>
    /// Seconds left in the countdown, decremented once per second by StartCountTime.
    /// </summary>
    private int TimeCount = 0;


    /// <summary>
    /// Current highlight frame, 1..4, advanced by SetSelectedEffect.
    /// </summary>
    private int SelectedState = 1;
    /// <summary>
    /// Colour markup prefixes wrapped around numbers and unit text in the countdown label, each
    /// closed with "[-]".
    /// </summary>
    private string NumColor = "[00ff00]";
    private string ChineseColor = "[fecb41]";

    /// <summary>
    /// The listener is only active while the window is enabled, and the submenu is hidden on every
    /// enable.
    /// </summary>
    void OnEnable()
    {
        mSubMenu.SetActive(false);

        MsgDispatch.AddListener((int)(GiftBagMessage.OPEN_GIFT_WINDOW), RecieveMessage);
    }

    void OnDisable()
    {
        MsgDispatch.RemoveListener((int)(GiftBagMessage.OPEN_GIFT_WINDOW), RecieveMessage);
    }

    /// <summary>
    /// Runs every 0.2 s from Selected_Click. It increments before use, so sprites cycle "0002",
    /// "0003", "0004", "0001".
    /// </summary>
    private void SetSelectedEffect()
    {
        SelectedState++;
        if (SelectedState > 4)
        {
            SelectedState = 1;
        }
        SelectedEffect.spriteName = "000" + SelectedState.ToString();
    }

    /// <summary>
    /// Each known menu name sends its own request code. An unknown name sends nothing but still
    /// runs ChangeUIPos, which also ignores it.
    /// </summary>
    public override void Requestor(FullShieldWindowMsg menu)
    {
        mType = menu.menu;

        switch (mType)
        {
            case "8元神兵":
                Global.mInterClient.IconTalk("LowPriceGift", string.Empty, "100");
                break;
            case "升级必备":
                Global.mInterClient.IconTalk("sjbb", string.Empty, "100");
                break;
            case "充值送神戒":
                Global.mInterClient.IconTalk("czssj", string.Empty, "100");
                break;
            case "神翼大礼包":
                Global.mInterClient.IconTalk("sylb", string.Empty, "100");
                break;
            case "坐骑大礼包":
                Global.mInterClient.IconTalk("zqlb", string.Empty, "100");
                break;
            case "宝石大礼包":
                Global.mInterClient.IconTalk("bslb", string.Empty, "100");
                break;
            case "元神大礼包":
                Global.mInterClient.IconTalk("yslb", string.Empty, "100");
                break;
            case "勋章大礼包":
                Global.mInterClient.IconTalk("xzlb", string.Empty, "100");
                break;
            default:
                break;
        }

        ChangeUIPos();
    }

    /// <summary>
    /// 清楚所有的子物体
    /// </summary>
    private void ClearDate()
    {
        // Children named "Selected" survive, so the highlight is not destroyed between refreshes.
        foreach (Transform item in this.Item.transform)
        {
            if (item.name != "Selected")
            {
                Destroy(item.gameObject);
            }
        }
    }

    private void RecieveMessage(object msg)
    {
        // Old items are cleared before rebuilding. Unity's Destroy takes effect at the end of the
        // frame, not immediately.
        ClearDate();

        Dictionary<object, object> ht = (Dictionary<object, object>)msg;

        type = (int)ht["type"];
        string itemname = (string)ht["itemname"];

        // Expects itemname as "image#entries#seconds". Without any '#', nothing in the window
        // changes.
        if (itemname.Contains("#"))
        {
            string[] values = itemname.Split('#');
            if (values.Length > 0)
            {
                string toptexturename = values[0];
                // A bundled texture is tried first. The cache file and download are only used when
                // that fails.
                if (!TryLoadLocalTexture(toptexturename))
                {
                    string cachefolder = Global.APP_Path + "/cache/data/libao/";
                    string filepath = cachefolder + toptexturename;
                    // A name that resolves outside the cache folder, such as one climbing with
                    // "..", clears the header and logs the path instead of reading or downloading.
                    if (!IsInsideFolder(cachefolder, filepath))
                    {
                        TopBG.mainTexture = null;
                        Debug.Log(filepath);
                    }
                    else if (File.Exists(filepath))
                    {
                        GetCacheTexture(filepath);
                    }
                    else
                    {
                        // The server URL mirrors the cache layout, so the downloaded file is saved
                        // at the same relative path.
                        string path = InterSource.StaticData.MAINURL + "data/libao/" + toptexturename;
                        StartCoroutine(DownLoadTexture(path, filepath));
                    }
                }

                if (values.Length > 1)
                {

                    string itemstylenum = values[1];

                    // A lone entry gets a trailing comma. The empty piece after the split is
                    // skipped by the IsNullOrEmpty check.
                    if (itemstylenum.Contains(",") == false)
                    {
                        itemstylenum = itemstylenum + ",";
                    }

                    string[] items = itemstylenum.Split(',');

                    mItemNum = 0;
                    for (int i = 0; i < items.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(items[i]))
                        {
                            // Holds the last non-empty index. For "1x2,,3x1" it ends as 2, not 2
                            // items.
                            mItemNum = i;
                            GameObject cache = Instantiate(ItemPrefab) as GameObject;
                            cache.transform.parent = this.Item;
                            cache.transform.localScale = Vector3.one;
                            cache.transform.localPosition = Vector3.zero;
                            SevenDayItem Itemcache = cache.GetComponent<SevenDayItem>();
                            Itemcache.init(this.gameObject);
                            string TypeIDstr = "0";
                            string Numberstr = "1";

                            // Without an 'x', the item keeps TypeID 0 and shows count "1".
                            if (items[i].Contains("x"))
                            {
                                TypeIDstr = items[i].Split('x')[0];
                                Numberstr = items[i].Split('x')[1];
                            }

                            int.TryParse(TypeIDstr, out Itemcache.TypeID);
                            Itemcache.Num.text = Numberstr;
                            // Each item fetches its own description and icon independently.
                            StartCoroutine(GetItemTexture(Itemcache));
                        }
                    }

                    // Layout waits 0.05 s after the items are created and parented.
                    Invoke("Reposition", 0.05f);

                    // The countdown only starts when a third field parses to a positive number.
                    // Otherwise DaoJiShi is left as it was.
                    if (values.Length > 2)
                    {
                        string time = values[2];
                        if (int.TryParse(time, out TimeCount))
                        {
                            if (TimeCount > 0)
                            {
                                DaoJiShi.SetActive(true);
                                SetTimeLabel();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resolves both paths to absolute form and checks a prefix with ordinal comparison. Any
    /// exception from GetFullPath, such as an invalid character, counts as outside.
    /// </summary>
    private static bool IsInsideFolder(string folder, string path)
    {
        try
        {
            // The trailing separator stops a sibling like ".../libao2/x" from matching the prefix
            // ".../libao".
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullFolder, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Strips ".jpg" and ".png" and looks under "LiBaoTexture/". It returns false for an empty name
    /// or a null texture, letting the caller fall back.
    /// </summary>
    private bool TryLoadLocalTexture(string name)
    {
        if (!string.IsNullOrEmpty(name))
        {
            name = name.Replace(".jpg", string.Empty).Replace(".png", string.Empty);
            string path = "LiBaoTexture/" + name;
            Texture localtex = Global.TextAssetToTexture(path);
            if (localtex != null)
            {
                TopBG.mainTexture = localtex;
                TopBG.MakePixelPerfect();
                return true;
            }
        }

        return false;
    }

    private void GetCacheTexture(string path)
    {
        // An unreadable or undecodable file clears the header and logs, rather than throwing out
        // of RecieveMessage.
        if (File.Exists(path))
        {
            try
            {
                byte[] bytes = Global.ReadBytes(path);
                TopBG.mainTexture = Global.byte2texture(bytes);
                TopBG.MakePixelPerfect();
                return;
            }
            catch (Exception ex)
            {
                TopBG.mainTexture = null;
                Debug.Log(ex.Message);
            }
        }
        else
        {
            TopBG.mainTexture = null;
            Debug.Log(path);
        }
    }

    /// <summary>
    /// Yields until the WWW request finishes. On error it only logs, so the header keeps its
    /// previous texture.
    /// </summary>
    IEnumerator DownLoadTexture(string path, string savepath)
    {
        WWW www = new WWW(path);
        yield return www;
        if (www.error != null)
        {
            Global.AFDebug(www.error + "\n" + path);
        }
        else
        {
            TopBG.mainTexture = Global.byte2texture(www.bytes);
            TopBG.MakePixelPerfect();

            // Written to the cache so the next open finds the file and uses GetCacheTexture
            // instead of downloading again.
            SaveTexture(www.bytes, savepath);
        }
    }

    private void SaveTexture(byte[] bytes, string savepath)
    {
        try
        {
            // A failed write is only logged. The texture already shown is unaffected.
            Global.WriteBytes(savepath, bytes);
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }

    /// <summary>
    /// Positions and styles the countdown label, then starts ticking.
    /// </summary>
    private void SetTimeLabel()
    {
        mTimeCountLabel.fontSize = 24;
        mTimeCountLabel.pivot = UIWidget.Pivot.Left;

        DaoJiShi.transform.localPosition = new Vector3(-422f, -317f);
        mTimeCountLabel.transform.localPosition = new Vector3(DaoJiShiSprite.transform.localPosition.x + 145f, 2f);

        // Cancelling first keeps a second message from leaving two timers running, which would
        // count down twice per second.
        CancelInvoke("StartCountTime");
        InvokeRepeating("StartCountTime", 0f, 1f);
    }

    /// <summary>
    /// Decrements before formatting, so the first display already shows one second less than
    /// received.
    /// </summary>
    private void StartCountTime()
    {
        if (TimeCount > 0)
        {
            TimeCount--;

            // A TimeSpan tick is 100 ns, so 10,000,000 ticks make one second. For example, 3661
            // gives 0 days, 1 hour, 1 minute and 1 second.
            TimeSpan ts = new TimeSpan(TimeCount * 10000000L);
            int day = ts.Days;
            int hour = ts.Hours;
            int minute = ts.Minutes;
            int second = ts.Seconds;

            string dayStr = NumColor + day.ToString() + "[-]" + ChineseColor + "天[-]";
            string hourStr = NumColor + hour.ToString() + "[-]" + ChineseColor + "小时[-]";
            // Hours, minutes and seconds below 10 get a coloured leading "0" as a separate tag.
            // Days are never padded.
            if (hour < 10)
            {
                hourStr = NumColor + "0[-]" + hourStr;
            }

            string minuteStr = NumColor + minute.ToString() + "[-]" + ChineseColor + "分[-]";
            if (minute < 10)
            {
                minuteStr = NumColor + "0[-]" + minuteStr;
            }

            string secondStr = NumColor + second.ToString() + "[-]" + ChineseColor + "秒[-]";
            if (second < 10)
            {
                secondStr = NumColor + "0[-]" + secondStr;
            }

            // Zero-valued parts are dropped. 3661 shows "01" hours, "01" minutes and "01" seconds
            // with no day part, and the tick that reaches 0 leaves only the italic tags.
            if (day < 1)
            {
                dayStr = string.Empty;
            }

            if (hour < 1)
            {
                hourStr = string.Empty;
            }

            if (minute < 1)
            {
                minuteStr = string.Empty;
            }

            if (second < 1)
            {
                secondStr = string.Empty;
            }

            mTimeCountLabel.text = "[i]" + dayStr + hourStr + minuteStr + secondStr + "[i]";
        }
        else
        {
            // The tick after zero stops the timer, shows the end text in red, and hides the effect
            // and countdown widget.
            TimeCount = 0;
            CancelInvoke("StartCountTime");
            mTimeCountLabel.text = "[i][ff0000]活动已结束![-][i]";
            mEffect.SetActive(false);
            DaoJiShi.SetActive(false);
        }
    }

    /// <summary>
    /// Lays the grid out in 120×110 cells with a per-row limit taken from mItemNum.
    /// </summary>
    void Reposition()
    {
        mGrid.arrangement = UIGrid.Arrangement.Horizontal;
        mGrid.cellWidth = 120f;
        mGrid.cellHeight = 110f;
        // Indexes below 7 use 6 per row. Otherwise the row holds half, rounded up: mItemNum 9
        // gives 5 and 8 gives 4.
        if (mItemNum < 7)
        {
            mGrid.maxPerLine = 6;
        }
        else
        {
            if (mItemNum % 2 == 0)
            {
                mGrid.maxPerLine = mItemNum / 2;
            }
            else
            {
                mGrid.maxPerLine = mItemNum / 2 + 1;
            }
        }
        mGrid.Reposition();
    }

    /// <summary>
    /// DownBG is re-shown first, so only the layouts that hide it leave it off. Unknown menus keep
    /// the current positions.
    /// </summary>
    private void ChangeUIPos()
    {
        DownBG.gameObject.SetActive(true);
        switch (mType)
        {
            case "8元神兵":
            case "升级必备":
                DownKuang.SetActive(true);
                this.Item.localPosition = new Vector3(99f, -109f, 0f);
                mButton.localPosition = new Vector3(99f, -253f, 0f);

                break;
            case "充值送神戒":
                DownKuang.SetActive(false);
                DownBG.gameObject.SetActive(false);
                this.Item.localPosition = new Vector3(252f, -115f, 0f);
                mButton.localPosition = new Vector3(430f, -238f, 0f);
                break;

            case "神翼大礼包":
            case "坐骑大礼包":
            case "宝石大礼包":
            case "元神大礼包":
            case "勋章大礼包":
                DownKuang.SetActive(false);
                DownBG.gameObject.SetActive(false);
                this.Item.localPosition = new Vector3(340f, -60f, 0f);
                mButton.localPosition = new Vector3(346f, -250f, 0f);
                break;

            default:
                break;
        }
    }

    //加载物品的图标
    IEnumerator GetItemTexture(SevenDayItem Item, float waitCount = 0f)
    {
        // Stops if the item was destroyed during the wait. A missing description is requested and
        // retried every 0.5 s.
        yield return new WaitForSeconds(waitCount);
        if (Item != null)
        {
            lock (Global.mInterClient.mItemDesp2)
            {
                if (!Global.mInterClient.mItemDesp2.ContainsKey(Item.TypeID))
                {
                    Global.mInterClient.GetItemDesp(Item.TypeID);
                    StartCoroutine(GetItemTexture(Item, 0.5f));
                }
                else
                {
                    //设置特效
                    Item.ItemEffect.atlas = Global.uiMsgReceive.Res_ItemEffect;
                    Item.ItemEffect.spriteName = string.Empty;
                    Item.OpenEffect = true;
                    Item.StartLoading = true;
                    // Picks an effect variant from 0 to 3, since the integer Random.Range excludes
                    // its upper bound.
                    Item.mEffectID = UnityEngine.Random.Range(0, 4);

                    int quality = Global.mInterClient.mItemDesp2[Item.TypeID].mQuality;
                    Item.EffectColor = EquipUtil.GetEffectColor(quality);
                    // A quality with no effect colour turns the effect off.
                    if (Item.EffectColor.Equals(string.Empty))
                    {
                        Item.OpenEffect = false;
                    }

                    string IconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[Item.TypeID].mIconID);
                    string itemtexturepath = "data/i/" + IconID + ".png";
                    // The item itself travels as the callback parameter, so LoadDone knows which
                    // icon to set.
                    Global.netload.LoadData(itemtexturepath, LoadDone, Item, false);
                }
            }
        }
    }

    private void LoadDone(object retValue, object param)
    {
        // Null bytes, a failed decode or a null parameter leave the icon unchanged.
        byte[] bytes = (byte[])retValue;

        if (bytes != null)
        {
            Texture2D tex = Global.byte2texture(bytes);
            if (tex != null)
            {
                if (param != null)
                {
                    SevenDayItem it = (SevenDayItem)param;
                    if (it != null)
                    {
                        it.ItemTex.mainTexture = tex;
                    }
                }

                tex = null;
            }

            bytes = null;
        }
    }

    public void LQ()
    {
        // Claims using the type from the most recent OPEN_GIFT_WINDOW message.
        Global.mInterClient.GetGift(type);
    }

    private void Selected_Click(GameObject obj)
    {
        // Opens the item tip and copies the clicked item's parent, scale and position onto the
        // highlight.
        SevenDayItem sj = obj.GetComponent<SevenDayItem>();
        ItemTipPanel.Instance.Init(null, sj.TypeID, string.Empty);
        ItemTipPanel.Instance.mTargetTip = SelectedEffect.gameObject;
        SelectedEffect.gameObject.transform.parent = obj.transform.parent;
        SelectedEffect.gameObject.transform.localScale = new Vector3(obj.transform.localScale.x, obj.transform.localScale.y,
            obj.transform.localScale.z);
        SelectedEffect.gameObject.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y,
            obj.transform.localPosition.z);
        SelectedEffect.atlas = Global.uiMsgReceive.SelectedEffect;
        // Toggling the highlight off and on restarts it even when it was already active.
        SelectedEffect.gameObject.SetActive(false);
        SelectedEffect.gameObject.SetActive(true);

        // Restarts the frame timer so repeated clicks keep a single 0.2 s cycle.
        CancelInvoke("SetSelectedEffect");
        InvokeRepeating("SetSelectedEffect", 0f, 0.2f);
    }

    public void PlaySound()
    {
        Global.OpenCloseSound();
    }
}
