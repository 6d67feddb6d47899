/*
 * Builds and updates a daily sign-in reward panel from server messages. Awake registers
 * OnNpcTalkWindow for message 13314 and sends an initial request. Replies for window 43 are routed
 * by talk id: SetData builds the grid of day items, ButtonState marks one day as signed with a
 * tick animation, and RightParam sets the percent text, the claim button state and message, and
 * the extra reward items. Each item's icon comes from GetItemTexture, which waits until the item
 * description is cached and then loads the image, which LoadDone places on the item. Clicking the
 * current day's item sends its stored claim message, and clicking any other item shows its tooltip
 * and moves the animated selection frame.
 */
using AFEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SignIn : MonoBehaviour
{
    public UIScrollBar mScrollBar;
    public Transform mItemsTran;
    public Transform SpecialTran;
    public UIGrid mGrid;
    public UILabel LQButtonFont;
    public UILabel PercentLabel;
    public UISprite HelpButton;
    public UISprite SelectedEffect;
    public UISprite LQButtonBG;
    public ButtonEffect mEffect;
    public GameObject ItemPrefab;

    /// <summary>
    /// Set to the item whose status is "k" in the last SetData; Selected_Click sends LingQuMSG for
    /// it once and then clears both.
    /// </summary>
    private SevenDayItem CurShowItem = null;
    /// <summary>
    /// Current frame, from 1 to 4, of the selection frame animation.
    /// </summary>
    private int SelectedState = 1;
    private string LingQuMSG = string.Empty;
    /// <summary>
    /// Filled from the third '#' field in RightParam and sent by LingQu_Click.
    /// </summary>
    private string ButtonMSG = string.Empty;
    private List<SevenDayItem> mAllItems = new List<SevenDayItem>();
    /// <summary>
    /// A pool reused across RightParam calls: all items are hidden first, then reactivated only as
    /// far as the new list reaches.
    /// </summary>
    private List<SevenDayItem> mSpecialItems = new List<SevenDayItem>();

    private void Awake()
    {
        this.LQButtonFont.text = string.Empty;
        this.LQButtonFont.gameObject.SetActive(false);
        this.LQButtonBG.gameObject.SetActive(false);
        // OnDestroy removes this same listener, so registration lasts exactly as long as the
        // object.
        MsgDispatch.AddListener(13314, OnNpcTalkWindow);
        // Sends the initial request; its replies arrive through OnNpcTalkWindow.
        Global.mInterClient.IconTalk("\u006D\u0065\u0069\u0072\u0069\u0071\u0069\u0061\u006E\u0064\u0061\u006F", string.Empty, "\u0031\u0030\u0030");

    }

    private void Start()
    {
        this.mScrollBar.barSize = 0.14724f;
        this.mScrollBar.Karl_IsChange = true;
    }

    private void OnDestroy()
    {
        MsgDispatch.RemoveListener(13314, OnNpcTalkWindow);
        // Stops the repeating selection animation started by SetData or Selected_Click.
        this.CancelInvoke("SetSelectedEffect");
    }

    private void OnNpcTalkWindow(object param)
    {
        // Expects a dictionary holding an int windowid, an int talkid and a string msg; a missing
        // key or a different type makes the lookups or casts throw.
        Dictionary<object, object> mParam = param as Dictionary<object, object>;
        int mWindowID = (int)mParam["windowid"];
        int mTalkID = (int)mParam["talkid"];
        string mMsg = (string)mParam["msg"];
        // Only window 43 is handled, and only talk ids 0, 1 and 3; all others are ignored.
        if (mWindowID == 43)
        {
            switch (mTalkID)
            {
                case 0:
                    this.SetData(mMsg);
                    break;
                case 1:
                    this.ButtonState(mMsg);
                    break;
                case 3:
                    this.RightParam(mMsg);
                    break;
            }
        }
    }

    private void SetSelectedEffect()
    {
        this.SelectedState++;
        // Cycles 1, 2, 3, 4, 1 every 0.2 s, giving sprite names "0001" to "0004".
        if (this.SelectedState > 4)
        {
            this.SelectedState = 1;
        }
        this.SelectedEffect.spriteName = "000" + this.SelectedState.ToString();
    }

    private void SetData(string mmsg)
    {
        // The text before the first '?' is split at '#'. Part 0 holds the approved day count after
        // its first '_', so "a_3" gives 3, and part 1 is a ':'-separated list of item entries.
        int nApprovedDays = 0;//获取服务器已签到天数
        int.TryParse(mmsg.Split('?')[0].Split('#')[0].Split('_')[1], out nApprovedDays);
        // Each entry split at '_' gives the day number [0], type id [2], count text [3], claim
        // message [4], status k, w or y [5], and an optional double flag [6].
        string[] mItemInfos = mmsg.Split('?')[0].Split('#')[1].Split(':');
        mAllItems.Clear();
        this.CurShowItem = null;
        for (int i = 0; i < mItemInfos.Length; i++)
        {
            // An empty entry, such as one left by a trailing ':', ends the build, so no later
            // entry is created.
            if (string.IsNullOrEmpty(mItemInfos[i]))
            {
                return;
            }
            GameObject mItemObj = GameObject.Instantiate(this.ItemPrefab) as GameObject;
            mItemObj.name = i.ToString() + "_" + mItemInfos[i].Split('_')[2];
            mItemObj.transform.parent = this.mItemsTran;
            mItemObj.transform.localScale = Vector3.one;
            // Five items per row: i = 7 lands in column 2 of row 1, at x 280 and y -120.
            float posX = (i % 5) * 140f;
            float posY = -(i / 5) * 120f;
            mItemObj.transform.localPosition = new Vector3(posX, posY, 0);
            SevenDayItem mItem = mItemObj.GetComponent<SevenDayItem>();
            mItem.init(this.gameObject);
            if (mItem.ItemBG != null)
            {
                mItem.ItemBG.gameObject.SetActive(true);
                mItem.ItemBG.autoResizeBoxCollider = false;
                mItem.ItemBG.GetComponent<BoxCollider>().size = new Vector3(150, 150, 0);
            }
            int mTypeID = 0;
            int.TryParse(mItemInfos[i].Split('_')[2], out mTypeID);
            mItem.TypeID = mTypeID;
            mItem.Num.text = mItemInfos[i].Split('_')[3];
            mItem.mDay = i + 1;
            mItem.Day.text = "第" + (i + 1).ToString() + "天";
            int mDay = 0;
            int.TryParse(mItemInfos[i].Split('_')[0], out mDay);
            // Days up to the approved count get the cover and the tick, and later days lose both;
            // the status field below can override this.
            if (mDay > nApprovedDays)
            {
                mItem.ZheZhao.SetActive(false);
                mItem.Gou.SetActive(false);
            }
            else
            {
                mItem.ZheZhao.SetActive(true);
                mItem.Gou.SetActive(true);
            }
            switch (mItemInfos[i].Split('_')[5])
            {
                // "k" marks the claimable item. It stays uncovered, receives the selection frame,
                // and the scroll position follows its index.
                case "k":
                    this.LingQuMSG = mItemInfos[i].Split('_')[4];
                    this.CurShowItem = mItem;
                    mItem.ZheZhao.SetActive(false);
                    mItem.Gou.SetActive(false);
                    this.SelectedEffect.gameObject.transform.parent = mItem.transform.parent;
                    this.SelectedEffect.gameObject.transform.localScale = new Vector3(mItem.transform.localScale.x, mItem.transform.localScale.y, mItem.transform.localScale.z);
                    this.SelectedEffect.gameObject.transform.localPosition = new Vector3(mItem.transform.localPosition.x, mItem.transform.localPosition.y, mItem.transform.localPosition.z);
                    this.SelectedEffect.atlas = Global.uiMsgReceive.SelectedEffect;
                    this.SelectedEffect.gameObject.SetActive(true);
                    this.CancelInvoke("SetSelectedEffect");
                    this.InvokeRepeating("SetSelectedEffect", 0f, 0.2f);
                    // Eight entries per step: i from 0 to 15 puts the bar at the top, 16 to 23 in
                    // the middle and 24 to 39 at the bottom; 40 or more leaves it unchanged.
                    switch (i / 8)
                    {
                        case 0:
                        case 1:
                            this.mScrollBar.value = 0;
                            break;
                        case 2:
                            this.mScrollBar.value = 0.5f;
                            break;
                        case 3:
                        case 4:
                            this.mScrollBar.value = 1f;
                            break;
                    }
                    break;
                case "w":
                    mItem.Gou.SetActive(false);
                    break;
                case "y":
                    mItem.Gou.SetActive(true);
                    break;
            }
            // The double flag is optional; without it, Double keeps whatever state the prefab had.
            if (mItemInfos[i].Split('_').Length > 6)
            {
                if (mItemInfos[i].Split('_')[6] == "1")
                {
                    mItem.Double.SetActive(true);
                }
                else
                {
                    mItem.Double.SetActive(false);
                }
            }
            this.mAllItems.Add(mItem);
            // Each item's icon loads on its own coroutine, so icons can appear in any order.
            StartCoroutine(this.GetItemTexture(mItem));
            this.mItemsTran.localPosition = new Vector3(-345f, -1f, 0);
            UIPanel panel = this.mItemsTran.GetComponent<UIPanel>();
            panel.clipOffset = new Vector2(0, -10);
            panel.baseClipRegion = new Vector4(270f + 4, -120f, 678f + 12, 412);
            panel.clipSoftness = new Vector2(1f, 1f);
            this.mItemsTran.gameObject.SetActive(true);
        }
    }

    private void ButtonState(string mmsg)
    {
        int mDay = 0;
        // The day number is the text before the first '_'; only the first item with a matching
        // mDay is marked.
        int.TryParse(mmsg.Split('?')[0].Split('_')[0], out mDay);
        foreach (SevenDayItem item in mAllItems)
        {
            if (item.mDay == mDay)
            {
                this.SelectedEffect.gameObject.SetActive(false);
                item.ZheZhao.SetActive(true);
                // The tick starts at zero scale and grows to full size in 0.3 s. On completion
                // iTween calls StopTween on this object, passing the tick.
                item.Gou.transform.localScale = Vector3.zero;
                item.Gou.SetActive(true);
                iTween.ScaleTo(item.Gou, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easeType", iTween.EaseType.linear, "islocal", true, "oncomplete", "StopTween", "oncompleteparams", item.Gou, "oncompletetarget", this.gameObject));
                break;
            }
        }
    }

    private void RightParam(string mmsg)
    {
        // The fields, split at '#', are the percent text [0], button state D, E or O [1], button
        // message [2] and comma-separated special rewards [3].
        string paramInfos = mmsg.Split('?')[0];
        string[] param = paramInfos.Split('#');
        if (param.Length > 0)
        {
            this.PercentLabel.text = param[0];
            if (param.Length > 1) //领取按钮状态
            {
                // Only "E" leaves the button visible. "D" and "O" set text and colour but then
                // hide it, and any other letter leaves the button unchanged.
                switch (param[1])
                {
                    case "D":   //不可领取
                        this.LQButtonFont.text = "领取";
                        this.LQButtonFont.spacingX = 24;
                        this.LQButtonFont.color = Color.gray;
                        this.LQButtonBG.spriteName = "anniu_hui";
                        this.LQButtonFont.gameObject.SetActive(false);
                        this.LQButtonBG.gameObject.SetActive(false);
                        this.mEffect.SetActive(false);
                        break;
                    case "E":   //可领取
                        this.LQButtonFont.text = "领取";
                        this.LQButtonFont.spacingX = 24;
                        this.LQButtonFont.color = Color.white;
                        this.LQButtonBG.spriteName = "anniu";
                        this.LQButtonFont.gameObject.SetActive(true);
                        this.LQButtonBG.gameObject.SetActive(true);
                        this.mEffect.ChangeColor(ButtonEffect.ButtonColor.RED);
                        this.mEffect.SetActive(true);
                        break;
                    case "O":   //已领取
                        this.LQButtonFont.text = "已领";
                        this.LQButtonFont.spacingX = 24;
                        this.LQButtonFont.color = Color.gray;
                        this.LQButtonBG.spriteName = "anniu_hui";
                        this.LQButtonFont.gameObject.SetActive(false);
                        this.LQButtonBG.gameObject.SetActive(false);
                        this.mEffect.SetActive(false);
                        break;
                }
                if (param.Length > 2) //领取按钮MSG
                {
                    this.ButtonMSG = param[2];
                    if (param.Length > 3)
                    {
                        // Hiding every pooled item first keeps items from a longer earlier list
                        // from staying on screen.
                        foreach (SevenDayItem item in mSpecialItems)
                        {
                            item.gameObject.SetActive(false);
                        }
                        string[] mSpecials = param[3].Split(',');
                        for (int i = 0; i < mSpecials.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(mSpecials[i]))
                            {
                                // The pool grows one item at a time, and items already created are
                                // reused by index.
                                if (mSpecialItems.Count < i + 1)
                                {
                                    GameObject mItem = GameObject.Instantiate(this.ItemPrefab) as GameObject;
                                    mItem.transform.parent = this.SpecialTran;
                                    mItem.transform.localScale = Vector3.one;
                                    mItem.transform.localPosition = Vector3.zero;
                                    SevenDayItem mSpecialItem = mItem.GetComponent<SevenDayItem>();
                                    mSpecialItem.init(this.gameObject);
                                    mSpecialItems.Add(mSpecialItem);
                                    mSpecialItems[i] = mSpecialItem;
                                }
                                mSpecialItems[i].gameObject.SetActive(true);
                                if (mSpecialItems[i].Day != null)
                                {
                                    // Special rewards show no day label, so the parent of Day is
                                    // hidden.
                                    mSpecialItems[i].Day.transform.parent.gameObject.SetActive(false);
                                }
                                // An entry "1001x5" gives TypeID 1001 and count text "5"; an entry
                                // without 'x' makes the [1] lookup throw.
                                int.TryParse(mSpecials[i].Split('x')[0], out mSpecialItems[i].TypeID);
                                mSpecialItems[i].Num.text = mSpecials[i].Split('x')[1];
                                StartCoroutine(GetItemTexture(mSpecialItems[i]));
                            }
                        }
                        // The grid is laid out 0.1 s later rather than immediately.
                        this.Invoke("Reposition", 0.1f);
                    }
                }
            }
        }
    }

    private void Reposition()
    {
        this.mGrid.Reposition();
    }

    /// <summary>
    /// The oncomplete target of the tick tween started in ButtonState.
    /// </summary>
    private void StopTween(GameObject obj)
    {
        if (obj != null)
        {
            iTween.Stop(obj);
        }
    }

    public void LingQu_Click()
    {
        // Does nothing until RightParam has supplied a message.
        if (!string.IsNullOrEmpty(this.ButtonMSG))
        {
            Global.mInterClient.IconTalk("\u006D\u0065\u0069\u0072\u0069\u0071\u0069\u0061\u006E\u0064\u0061\u006F", string.Empty, this.ButtonMSG);
        }
    }

    public void HelpOrBack_Click()
    {
        string Description = "1、依据累计签到的天数，可领取相应的签到奖励。\n2、VIP玩家可以领取到部分特定的双倍奖励。\n3、非VIP玩家的第二份奖励也可在当日内升级VIP后补领。\n4、每日签到奖励将在每天的 00:00 计算至隔天，前一天未领取的奖励不能被领取。";
        PubHelp.Instance.ShowHelp("签到规则", Description, 93, "Default", 792, 412);
    }

    private void Selected_Click(GameObject obj)
    {
        SevenDayItem component = obj.GetComponent<SevenDayItem>();
        // Items with TypeID 0 ignore clicks.
        if (component != null && component.TypeID != 0)
        {
            // The claimable item sends its claim message only once; because both fields are
            // cleared, a second click shows the tooltip instead.
            if (component == this.CurShowItem && !string.IsNullOrEmpty(this.LingQuMSG))
            {
                Global.mInterClient.IconTalk("meiriqiandao", string.Empty, this.LingQuMSG);
                this.CurShowItem = null;
                this.LingQuMSG = string.Empty;
            }
            else
            {
                ItemTipPanel.Instance.Init(null, component.TypeID, string.Empty, true, true, -1);
                ItemTipPanel.Instance.mTargetTip = this.SelectedEffect.gameObject;
                this.SelectedEffect.gameObject.transform.parent = obj.transform.parent;
                this.SelectedEffect.gameObject.transform.localScale = new Vector3(obj.transform.localScale.x, obj.transform.localScale.y, obj.transform.localScale.z);
                this.SelectedEffect.gameObject.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, obj.transform.localPosition.z);
                this.SelectedEffect.atlas = Global.uiMsgReceive.SelectedEffect;
                this.SelectedEffect.gameObject.SetActive(false);
                this.SelectedEffect.gameObject.SetActive(true);
                this.CancelInvoke("SetSelectedEffect");
                this.InvokeRepeating("SetSelectedEffect", 0f, 0.2f);
            }
        }
    }

    /// <summary>
    /// If the description cache has no entry for this TypeID, it requests the description again and
    /// retries every 0.5 s until the entry appears. It then sets up the item effect and starts
    /// loading the icon image.
    /// </summary>
    private IEnumerator GetItemTexture(SevenDayItem Item, float waitCount = 0f)
    {
        yield return new WaitForSeconds(waitCount);
        if (Item != null)
        {
            // The shared description dictionary is checked and read only while holding its lock.
            lock (Global.mInterClient.mItemDesp2)
            {
                if (!Global.mInterClient.mItemDesp2.ContainsKey(Item.TypeID))
                {
                    Global.mInterClient.GetItemDesp(Item.TypeID, string.Empty);
                    StartCoroutine(this.GetItemTexture(Item, 0.5f));
                }
                else
                {
                    Item.ItemEffect.atlas = Global.uiMsgReceive.Res_ItemEffect;
                    Item.ItemEffect.spriteName = string.Empty;
                    Item.OpenEffect = true;
                    Item.StartLoading = true;
                    // Range with int arguments excludes the upper bound, so the effect id is 0 to
                    // 3.
                    Item.mEffectID = UnityEngine.Random.Range(0, 4);
                    int IconID = Global.mInterClient.mItemDesp2[Item.TypeID].mQuality;
                    Item.EffectColor = EquipUtil.GetEffectColor(IconID);
                    // A quality with no effect colour turns the effect off.
                    if (Item.EffectColor.Equals(string.Empty))
                    {
                        Item.OpenEffect = false;
                    }
                    string IconID1 = ToolsID2String.tran(Global.mInterClient.mItemDesp2[Item.TypeID].mIconID);
                    string mUrl = "data/i/" + IconID1 + ".png";
                    // The item is passed through so that LoadDone knows where the loaded texture
                    // goes.
                    Global.netload.LoadData(mUrl, new LoadCallback(this.LoadDone), Item, false);
                }
            }
        }
    }

    private void LoadDone(object retValue, object param)
    {
        // A null result skips everything, and a result that isn't a byte array makes the cast
        // throw.
        byte[] mTexture = (byte[])retValue;
        if (mTexture != null)
        {
            Texture2D mTexture2 = Global.byte2texture(mTexture);
            if (mTexture2 != null)
            {
                if (param != null)
                {
                    SevenDayItem mItem = (SevenDayItem)param;
                    if (mItem != null)
                    {
                        mItem.ItemTex.mainTexture = mTexture2;
                    }
                }
                mTexture2 = null;
            }
            mTexture = null;
        }
    }

    public void PlaySound()
    {
        Global.OpenCloseSound();
    }
}
