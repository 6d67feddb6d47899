/*
 * Fills one top banner of an event panel from a '#'-separated server string. SetParam starts a
 * one-second countdown, spawns one reward item per '_' entry, sets the title and the claim button,
 * and shows a progress value. Reward icons load in two asynchronous steps: GetItemTexture polls
 * the shared item description table until the item's entry exists, then LoadDone applies the
 * downloaded texture. The label placement coroutines retry every 0.05 seconds until the labels
 * have bitmap fonts. ButtonEvent and ButtonMSG are kept from SetParam, and LQ and FreshButton both
 * depend on them, so SetParam must run first; ClearParam resets this state and hides the banner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AF_InterClientLib;
using InterMsg;
using AFEngine;

public class KFTopController : MonoBehaviour
{
    public UIGrid mGrid;
    public Transform ItemTran;

    public UISprite LQButtonBG;
    public UISprite SelectedEffect;
    public ButtonEffect mEffect;

    public GameObject ItemPrefab;
    public UILabel leftZiLbl;
    public UILabel FontLabel;
    public UILabel rightZiLbl;
    public UILabel LQButtonFont;
    public UILabel mParamTypeLabel;
    public UILabel mParamLabel;
    public UILabel mTimeCountLabel;
    /// <summary>
    /// Remaining seconds of the countdown. It is parsed from the first field of SetParam and
    /// lowered by one on each StartCountTime tick.
    /// </summary>
    public int TimeCount;

    /// <summary>
    /// Frame counter for the selection highlight sprite. It cycles from 1 to 4, and ClearParam
    /// resets it to 1.
    /// </summary>
    private int SelectedState = 1;
    private string ButtonMSG = string.Empty;
    /// <summary>
    /// LQ sends this event together with ButtonMSG. FreshButton only updates the button when both
    /// values equal the first two parts of its message.
    /// </summary>
    private string ButtonEvent;
    /// <summary>
    /// NGUI color tags placed around the digits and around the unit words of the countdown text.
    /// </summary>
    private string NumColor = "[00ff00]";
    private string ChineseColor = "[fecb41]";

    /// <summary>
    /// Expects msg as 'seconds#rewards#title_event_message_state#value'. Fields can be left off
    /// from the end, so a message holding only the first field just restarts the countdown.
    /// Example: '3600#101x2_205x1#Title_evt_7_E#12' gives a one-hour countdown, two reward items
    /// (type 101 with count 2, type 205 with count 1), an enabled button that sends evt/7, and the
    /// value 12.
    /// </summary>
    public void SetParam(string type, string msg)
    {
        gameObject.SetActive(true);
        SetParamType(type);

        string[] items = msg.Split('#');
        if (items.Length > 0)
        {
            // If parsing fails, TryParse still writes 0 to TimeCount, so a countdown that is
            // already running ends at its next tick.
            if (int.TryParse(items[0], out TimeCount))
            {
                SetTimeCount();
            }
            if (items.Length > 1)
            {
                //奖品
                ClearItem();
                // Appending '_' lets a single reward split into an entry of its own. The empty
                // piece this leaves at the end is skipped below.
                if (!items[1].Contains("_")) items[1] += "_";

                string[] parms = items[1].Split('_');
                for (int i = 0; i < parms.Length; i++)
                {
                    if (string.IsNullOrEmpty(parms[i])) continue;
                    GameObject obj = (GameObject)GameObject.Instantiate(ItemPrefab);
                    obj.transform.parent = ItemTran;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = Vector3.zero;
                    SevenDayItem sdi = obj.GetComponent<SevenDayItem>();
                    sdi.init(gameObject, int.MaxValue);
                    string typeID = "0";
                    string num = "1";
                    // Entries have the form 'typeIDxcount'. An entry without an 'x' keeps type ID
                    // 0 and count 1.
                    if (parms[i].Contains("x"))
                    {
                        typeID = parms[i].Split('x')[0];
                        num = parms[i].Split('x')[1];
                    }
                    // A type ID that does not parse writes 0 into TypeID.
                    int.TryParse(typeID, out sdi.TypeID);
                    sdi.Num.text = num;

                    // Each item loads its icon in its own coroutine, so the items appear before
                    // their textures arrive.
                    StartCoroutine(GetItemTexture(sdi));
                }

                Reposition();
            }
            if (items.Length > 2)
            {
                //名称
                string[] parms = items[2].Split('_');
                if (parms.Length > 0)
                {
                    FontLabel.text = parms[0];
                    // The title is placed by a coroutine because the placement depends on
                    // printedSize and waits until the labels have fonts.
                    StartCoroutine(SetLeftLabelPos());
                    if (parms.Length > 1)
                    {
                        ButtonEvent = parms[1];
                        if (parms.Length > 2)
                        {
                            ButtonMSG = parms[2];
                            if (parms.Length > 3)
                            {
                                // The fourth title part turns the button on and picks its look. E
                                // gives the enabled look with the effect, D greys it out, and O
                                // greys it out as already claimed. Any other value hides the
                                // button again.
                                LQButtonBG.transform.parent.gameObject.SetActive(true);
                                switch (parms[3])
                                { 
                                    case "E":
                                        //可领取，按钮变绿，且有特效
                                        LQButtonFont.text = "领取";
                                        LQButtonFont.spacingX = 22;
                                        LQButtonFont.color = Color.white;
                                        LQButtonBG.spriteName = "lvanniu";
                                        mEffect.SetActive(true);
                                        break;
                                    case "D":
                                        //不可领取，按钮变灰
                                        LQButtonFont.text = "领取";
                                        LQButtonFont.spacingX = 22;
                                        LQButtonFont.color = Color.gray;
                                        LQButtonBG.spriteName = "huianniu";
                                        mEffect.SetActive(false);
                                        break;
                                    case "O":
                                        //已领取，按钮变灰
                                        LQButtonFont.text =  "已领取";
                                        LQButtonFont.spacingX = 4;
                                        LQButtonFont.color = Color.gray;
                                        LQButtonBG.spriteName = "huianniu";
                                        mEffect.SetActive(false);
                                        break;
                                    default:
                                        //隐藏
                                        mEffect.SetActive(false);
                                        LQButtonBG.transform.parent.gameObject.SetActive(false);
                                        break;
                                }
                            }
                        }
                    }
                }
                // The fourth field is the player's current value. It is shown next to the caption
                // set by SetParamType and is only read when a title field is also present.
                if (items.Length > 3)                 
                    {
                        mParamLabel.text = items[3];
                        StartCoroutine(SetParamLabelPos());
                    }
            }
        }
    }

    /// <summary>
    /// Expects 'event_message_count'. A count above 0 gives the enabled look and any other number
    /// gives the claimed look. Example: with ButtonEvent 'evt' and ButtonMSG '7', 'evt_7_0' shows
    /// the button as claimed and 'evt_8_3' is ignored. A count that is not a number changes
    /// nothing.
    /// </summary>
    public void FreshButton(string msg)
    {
        string[] ms = msg.Split('_');
        if (ms.Length > 2 && ButtonEvent == ms[0] && ButtonMSG == ms[1])
        {
            int index = 0;
            if (int.TryParse(ms[2], out index))
            {
                if (index > 0)
                {
                    LQButtonFont.text = "领取";
                    LQButtonFont.spacingX = 22;
                    LQButtonFont.color = Color.white;
                    LQButtonBG.spriteName = "lvanniu";
                    mEffect.SetActive(true);
                }
                else 
                {
                    LQButtonFont.text = "已领取";
                    LQButtonFont.spacingX = 4;
                    LQButtonFont.color = Color.gray;
                    LQButtonBG.spriteName = "huianniu";
                    mEffect.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Sets the words on the left and right of the title and the caption before the value. An
    /// unknown type is only logged, and the earlier texts stay in place.
    /// </summary>
    void SetParamType(string type)
    {
        switch (type)
        {
            case "dengji_bj":
            case "zhanli_bj":
                leftZiLbl.text = "第";
                mParamTypeLabel.text = "我的排名：";
                rightZiLbl.text = "名";
                break;
            case "danbi_bj":
                leftZiLbl.text = "单笔充值";
                mParamTypeLabel.text = "已充值：";
                rightZiLbl.text = "元";
                break;
            case "meiri_bj":
                leftZiLbl.text = "每日充值";
                mParamTypeLabel.text = "已充值：";
                rightZiLbl.text = "元";
                break;
            case "chongzhi_bj":
                leftZiLbl.text = "累充";
                mParamTypeLabel.text = "已充值：";
                rightZiLbl.text = "元";
                break;
            case "lianxu_bj":
                leftZiLbl.text = "连续充值";
                mParamTypeLabel.text = "已充值：";
                rightZiLbl.text = "天";
                break;
            case "cb_bj":
                leftZiLbl.text = "翅膀";
                mParamTypeLabel.text = "翅膀等阶：";
                rightZiLbl.text = "阶";
                break;
            case "zq_bj":
                leftZiLbl.text = "坐骑";
                mParamTypeLabel.text = "坐骑等阶：";
                rightZiLbl.text = "阶";
                break;
            case "ys_bj":
                leftZiLbl.text = "元神";
                mParamTypeLabel.text = "元神等级：";
                rightZiLbl.text = "级";
                break;
            case "xz_bj":
                leftZiLbl.text = "勋章";
                mParamTypeLabel.text = "勋章等阶：";
                rightZiLbl.text = "阶";
                break;
            default:
                Debug.Log(type);
                break;
        }
    }

    /// <summary>
    /// Centers the title between the left and right words by placing each one half the title's
    /// printed width from the title's x. Example: a title at x 0 that prints 120 wide puts the left
    /// word at -60 and the right word at 60, both at y -4. Until all three labels have bitmap
    /// fonts, it starts itself again with a 0.05-second wait.
    /// </summary>
    IEnumerator SetLeftLabelPos(float wait = 0)
    {
        yield return new WaitForSeconds(wait);

        if (leftZiLbl.bitmapFont != null && rightZiLbl.bitmapFont != null && FontLabel.bitmapFont != null)
        {
            leftZiLbl.UpdateNGUIText();
            rightZiLbl.UpdateNGUIText();
            FontLabel.UpdateNGUIText();

            leftZiLbl.transform.localPosition = new Vector3(FontLabel.transform.localPosition.x - FontLabel.printedSize.x / 2, -4);
            rightZiLbl.transform.localPosition = new Vector3(FontLabel.transform.localPosition.x + FontLabel.printedSize.x / 2, -4);
            
            StopCoroutine(SetLeftLabelPos());
        }
        else
        {
            StartCoroutine(SetLeftLabelPos(0.05f));
        }
    }

    /// <summary>
    /// Places the value at (0, 6) and the caption to its left, offset by the value's full printed
    /// width. Example: a value 80 wide puts the caption at x -80. Retries every 0.05 seconds until
    /// both labels have bitmap fonts.
    /// </summary>
    IEnumerator SetParamLabelPos(float wait = 0)
    {
        yield return new WaitForSeconds(wait);

        if (mParamTypeLabel.bitmapFont != null && mParamLabel.bitmapFont != null)
        {
            mParamTypeLabel.UpdateNGUIText();
            mParamLabel.UpdateNGUIText();

            mParamLabel.transform.localPosition = new Vector3(0, 6);
            mParamTypeLabel.transform.localPosition = new Vector3(mParamLabel.transform.localPosition.x - mParamLabel.printedSize.x, 0);
            
            StopCoroutine(SetParamLabelPos());
        }
        else
        {
            StartCoroutine(SetParamLabelPos(0.05f));
        }
    }

    /// <summary>
    /// Calling CancelInvoke first stops repeated SetParam calls from stacking several one-second
    /// ticks.
    /// </summary>
    public void SetTimeCount()
    {
        mTimeCountLabel.fontSize = 24;
        CancelInvoke("StartCountTime");
        InvokeRepeating("StartCountTime", 0, 1);
    }

    /// <summary>
    /// Each tick subtracts one second before formatting, so the first display is one second below
    /// the value given. Parts that are zero are dropped, and hours, minutes and seconds below 10
    /// get a leading 0. Example: 90061 becomes 90060, which is 1 day, 1 hour, 1 minute and 0
    /// seconds, so it shows days, '01' hours and '01' minutes with no seconds part.
    /// </summary>
    void StartCountTime()
    {
        if (TimeCount > 0)
        {
            TimeCount--;

            int day = TimeCount / 86400;
            int hour = (TimeCount % 86400) / 3600;
            int minut = (TimeCount % 86400) % 3600 / 60;
            int second = (TimeCount % 86400) % 3600 % 60;

            string dayStr = NumColor + day.ToString() + "[-]" + ChineseColor+"天[-]";
            string hourStr = NumColor + hour.ToString() + "[-]" + ChineseColor+"小时[-]";
            if (hour < 10) hourStr = NumColor + "0[-]" + hourStr;
            string minutStr = NumColor + minut.ToString() + "[-]" + ChineseColor+"分[-]";
            if (minut < 10) minutStr = NumColor+"0[-]" + minutStr;
            string secondStr = NumColor + second.ToString() + "[-]" + ChineseColor+"秒[-]";
            if (second < 10) secondStr = NumColor+"0[-]" + secondStr;

            if (day < 1) dayStr = string.Empty;
            if (hour < 1) hourStr = string.Empty;
            if (minut < 1) minutStr = string.Empty;
            if (second < 1) secondStr = string.Empty;

            mTimeCountLabel.text = "[i]" + dayStr + hourStr + minutStr + secondStr + "[i]";
        }
        else
        {
            // At zero or below, the repeating tick is cancelled and the label shows the end
            // message.
            TimeCount = 0;
            CancelInvoke("StartCountTime");
            mTimeCountLabel.text = "[i][ff0000]活动已结束![-][i]";
        }
    }

    /// <summary>
    /// The grid is laid out horizontally in 110 by 100 cells. The Reposition call is deferred by
    /// 0.01 seconds through ReGrid.
    /// </summary>
    void Reposition()
    {
        mGrid.arrangement = UIGrid.Arrangement.Horizontal;
        mGrid.cellWidth = 110;
        mGrid.cellHeight = 100;
        Invoke("ReGrid", 0.01f);
    }

    void ReGrid()
    {
        mGrid.Reposition();
    }

    /// <summary>
    /// Waits waitCount seconds. If the item's description is not cached yet, it requests it and
    /// checks again every 0.5 seconds. Once the entry exists, it sets up the quality effect and
    /// loads the icon from data/i/&lt;icon&gt;.png, passing the item so that LoadDone knows where
    /// the texture belongs. In Unity a destroyed item compares equal to null, so clearing the
    /// rewards stops its polling.
    /// </summary>
    IEnumerator GetItemTexture(SevenDayItem Item, float waitCount = 0)
    {
        yield return new WaitForSeconds(waitCount);
        if (Item != null)
        {
            lock (Global.mInterClient.mItemDesp2)
            {
                if (!Global.mInterClient.mItemDesp2.ContainsKey(Item.TypeID))
                {
                    Global.mInterClient.GetItemDesp(Item.TypeID, string.Empty);
                    StartCoroutine(GetItemTexture(Item, 0.5f));
                }
                else
                {
                    Item.ItemEffect.atlas = Global.uiMsgReceive.Res_ItemEffect;
                    Item.ItemEffect.spriteName = string.Empty;
                    Item.OpenEffect = true;
                    Item.StartLoading = true;
                    // Random.Range with int arguments excludes the upper bound, so the effect ID
                    // is between 0 and 3.
                    Item.mEffectID = UnityEngine.Random.Range(0, 4);
                    int itemQuality = Global.mInterClient.mItemDesp2[Item.TypeID].mQuality;
                    Item.EffectColor = EquipUtil.GetEffectColor(itemQuality);
                    // An empty color from EquipUtil turns the quality effect off for this item.
                    if (Item.EffectColor.Equals(string.Empty)) Item.OpenEffect = false;

                    String IconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[Item.TypeID].mIconID);
                    string path = "data/i/" + IconID + ".png";
                    Global.netload.LoadData(path, new LoadCallback(LoadDone), Item, false);
                }
            }
        }
    }

    /// <summary>
    /// Applies the downloaded icon bytes to the SevenDayItem that was passed through LoadData. Null
    /// bytes or a failed conversion leave the item without a texture.
    /// </summary>
    void LoadDone(object retValue, object param)
    {
        byte[] req = (byte[])retValue;
        if (req == null)
        {
            return;
        }
        Texture2D mTexture = null;
        mTexture = Global.byte2texture(req);

        if (mTexture != null)
        {
            if (param != null)
            {
                SevenDayItem ItemPolish = (SevenDayItem)param;
                if (ItemPolish != null)
                    ItemPolish.ItemTex.mainTexture = mTexture;
            }

            mTexture = null;
        }

        req = null;
    }
    //领取奖品
    public void LQ()
    {
        if (!string.IsNullOrEmpty(ButtonEvent) && !string.IsNullOrEmpty(ButtonMSG))
        {
            Global.mInterClient.IconTalk(ButtonEvent, string.Empty, ButtonMSG);
        }
    }

    /// <summary>
    /// Opens the item tip for the clicked reward and moves the selection highlight onto it, copying
    /// the reward's parent, scale and position. It then steps the highlight frames every 0.2
    /// seconds, cancelling any earlier repeat first.
    /// </summary>
    void Selected_Click(GameObject obj)
    {
        SevenDayItem Item = obj.GetComponent<SevenDayItem>();
        ItemTipPanel.Instance.Init(null, Item.TypeID, string.Empty, true, true, -1);
        ItemTipPanel.Instance.mTargetTip = SelectedEffect.gameObject;

        SelectedEffect.gameObject.transform.parent = obj.transform.parent;
        SelectedEffect.gameObject.transform.localScale = new Vector3(obj.transform.localScale.x, obj.transform.localScale.y, obj.transform.localScale.z);
        SelectedEffect.gameObject.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, obj.transform.localPosition.z);
        SelectedEffect.atlas = Global.uiMsgReceive.SelectedEffect;
        SelectedEffect.gameObject.SetActive(false);
        SelectedEffect.gameObject.SetActive(true);
        CancelInvoke("SetSelectedEffect");
        InvokeRepeating("SetSelectedEffect", 0, 0.2f);
    }

    /// <summary>
    /// Removes the rewards, empties the labels, zeroes the countdown value, resets the highlight
    /// frame and the stored button event, and then hides the banner.
    /// </summary>
    public void ClearParam()
    {
        ClearItem();
        mEffect.SetActive(false);
        mTimeCountLabel.text = mParamLabel.text = mParamTypeLabel.text = LQButtonFont.text = FontLabel.text = string.Empty;
        TimeCount = 0;
        SelectedState = 1;
        ButtonMSG = ButtonEvent = string.Empty;
        
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Destroys every child except one named Selected.
    /// </summary>
    void ClearItem()
    {
        foreach (Transform child in ItemTran)
        {
            if (child.name != "Selected")
                Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Cycles SelectedState through 1, 2, 3, 4 and back to 1, choosing sprites '0001' to '0004'.
    /// </summary>
    void SetSelectedEffect()
    {
        SelectedState++;
        if (SelectedState > 4) SelectedState = 1;
        SelectedEffect.spriteName = "000" + SelectedState;
    }

    public void PlaySound()
    {
        Global.OpenCloseSound();
    }
}
