/*
 * Fills one reward row from a '#'-separated message. The first section lists up to four items as
 * "id x count" entries joined by '_'. The second section holds the target value shown between a
 * prefix and a suffix label, then a button event, a button message, a state code and an optional
 * badge count. SetData creates an item object for each entry and starts GetItemTexture, which
 * waits for the item description and hands the icon bytes to LoadDone; it also schedules the grid
 * reposition and the SuitPos label layout. Clicking an item opens a tip and animates
 * SelectedEffect, and LingQu sends the stored event and message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KaiFuDragObj : MonoBehaviour {
    public UILabel leftZiLbl;
    public UILabel centerZiLbl;
    public UILabel rightZiLbl;
    public UILabel NumLabel;
    public UILabel LQButtonFont;
    public UILabel LQButtonTip;
    public UISprite LQButtonBG;
    public UISprite SelectedEffect;
    public ButtonEffect mEffect;
    public Transform ItemTran;
    public GameObject ItemPrefab;
    public GameObject YLQ;
    public GameObject NumObj;
    public UIGrid mGrid;
    /// <summary>
    /// Cycles through 1..4 to pick the selection sprite names "0001" to "0004".
    /// </summary>
    private int SelectedState = 1;
    public string mType;
    public string ButtonMSG = string.Empty;
    public string ButtonEvent;
    static Dictionary<string, int> pw = null;
    static Dictionary<string, int> px = null;

    void Awake()
    {
        
        // The selection highlight stays hidden until Selected_Click places it over a clicked item.
        SelectedEffect.gameObject.SetActive(false);
    }
    void SetSelectedEffect()
    {
        // Runs every 0.2 s once Selected_Click starts it, for example 4 becomes 5, wraps to 1 and
        // shows sprite "0001".
        SelectedState++;
        if (SelectedState > 4)
        {
            SelectedState = 1;
        }
        SelectedEffect.spriteName = "000" + SelectedState.ToString();
    }
    /// <summary>
    /// msg uses the layout described above; a numeric ButtonFont is the current progress compared
    /// with the target, and mType must already be set because SetFontLabel reads it.
    /// </summary>
    public void SetData(string msg,string ButtonFont)
    {
        NumLabel.text = string.Empty;
        NumObj.SetActive(false);

        if (!string.IsNullOrEmpty(ButtonFont))
        {
            int n = 0;
            int b = 0;
            if (int.TryParse(ButtonFont, out n))
            {
                // The target is the text before the first '_' of the second section, or the
                // current centerZiLbl text when there is no second section. For example,
                // ButtonFont "300" with target 500 gives "([ffffff]300[-] / 500)", and the number
                // turns green once progress reaches the target.
                if (int.TryParse(msg.Split('#').Length > 1 ? msg.Split('#')[1].Split('_')[0] : centerZiLbl.text, out b))
                {
                    string v = "[ffffff]";
                    if (n >= b)
                    {
                        v = "[00ff00]";
                    }
                    
                                        
                    LQButtonTip.text = "(" + v + n + "[-] / " + b + ")";
                    // The effect and the claimed marker move 15 units down from where they are
                    // now, so they shift again on each call that shows a progress tip.
                    mEffect.transform.localPosition -= new Vector3(0, 15);
                    YLQ.transform.localPosition -= new Vector3(0, 15);
                }
                
            }

        }
        string[] lst = msg.Split('#');
        if (lst.Length > 0)
        {
            ItemTran.localPosition = new Vector3(-110, 0, 0);
            // A single entry gets a trailing '_', and the empty piece this adds is skipped by the
            // IsNullOrEmpty check, so the item count stays the same.
            if (!lst[0].Contains("_"))
            {
                lst[0] += "_";
            }
            string[] args = lst[0].Split('_');
            for (int i = 0; i < args.Length; i++)
            {
                // Only indexes 0 to 3 create items, and empty pieces, such as the one from "a__b",
                // still use up an index.
                if (!string.IsNullOrEmpty(args[i]) && i < 4)
                {
                    GameObject itm = GameObject.Instantiate(ItemPrefab) as GameObject;
                    // Each entry is expected as id, 'x', count, and the object is named index_id,
                    // for example "0_1001" for "1001x5".
                    itm.name = i.ToString() + "_" + args[i].Split('x')[0];
                    itm.transform.parent = ItemTran;
                    itm.transform.localScale = Vector3.one;
                    itm.transform.localPosition = Vector3.zero;
                    SevenDayItem item = itm.GetComponent<SevenDayItem>();
                    item.init(this.gameObject, int.MaxValue);
                    int result = 0;
                    // A non-numeric id leaves TypeID at 0, and Selected_Click then ignores that
                    // item.
                    int.TryParse(args[i].Split('x')[0], out result);
                    item.TypeID = result;
                    item.Num.text = args[i].Split('x')[1];
                    StartCoroutine(GetItemTexture(item, 0));
                }
            }
            // The reposition waits 0.01 s so the grid lays out the newly parented items at a
            // 120-unit spacing.
            mGrid.cellWidth = 120;
            Invoke("ReGrid", 0.01f);

            if (lst.Length > 1)
            {
                string[] arr = lst[1].Split('_');
                if (arr.Length > 0)
                {
                    // The prefix and suffix come from mType, the center text becomes the target,
                    // and SuitPos then places the three labels side by side.
                    SetFontLabel();
                    centerZiLbl.text = arr[0].ToString();
                    StartCoroutine(SuitPos());
                    if (arr.Length > 1)
                    {
                        ButtonEvent = arr[1];
                        if (arr.Length > 2)
                        {
                            ButtonMSG = arr[2];
                            if (arr.Length > 3)
                            {
                                // The state code chooses between the "E" look (active button,
                                // effect on, optional badge), the "D" look (grey button), the "O"
                                // look (claimed marker only) and any other code.
                                switch (arr[3])
                                {
                                    case "E":
                                        LQButtonBG.transform.parent.gameObject.SetActive(true);
                                        LQButtonFont.color = Color.white;
                                        LQButtonBG.spriteName = "lvanniu";
                                        YLQ.SetActive(false);
                                        mEffect.SetActive(true);
                                        if (arr.Length > 4)
                                        {
                                            int num = 0;
                                            int.TryParse(arr[4], out num);
                                            // The badge appears only for a positive integer, so
                                            // "0" or text that is not a number keeps it hidden.
                                            if (num > 0)
                                            {
                                                NumLabel.text = arr[4];
                                                NumObj.SetActive(true);
                                            }
                                        }
                                        break;
                                    case "D":
                                        LQButtonBG.transform.parent.gameObject.SetActive(true);
                                        LQButtonFont.color = Color.gray;
                                        LQButtonBG.spriteName = "huianniu";
                                        YLQ.SetActive(false);
                                        mEffect.SetActive(false);
                                        break;
                                    case "O":
                                        LQButtonBG.transform.parent.gameObject.SetActive(false);
                                        YLQ.SetActive(true);
                                        mEffect.SetActive(false);
                                        break;
                                    default:
                                        LQButtonBG.transform.parent.gameObject.SetActive(false);
                                        YLQ.SetActive(false);
                                        mEffect.SetActive(false);
                                        // A numeric code that is not E, D or O is passed to
                                        // ShowSpecialButton as its label.
                                        if (!string.IsNullOrEmpty(arr[3]))
                                        {
                                            int m;
                                            if (int.TryParse(arr[3], out m))
                                            {
                                                ShowSpecialButton(arr[3]);
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    void ReGrid()
    {
        mGrid.Reposition();
    }
    /// <summary>
    /// Turns the claim button into a display that cannot be clicked by disabling its collider. It
    /// shows a left-pivoted sprite with the label wrapped in "[i]" markers at a fixed size and
    /// position.
    /// </summary>
    void ShowSpecialButton(string label)
    {
        LQButtonBG.transform.parent.gameObject.SetActive(true);
        BoxCollider bc = LQButtonBG.GetComponent<BoxCollider>();
        if (bc != null)
        {
            bc.enabled = false;
        }
        LQButtonBG.spriteName = "yuanbao";
        LQButtonBG.MakePixelPerfect();
        LQButtonBG.pivot = UIWidget.Pivot.Left;
        LQButtonBG.transform.localPosition = new Vector3(-70, 0);

        LQButtonFont.text = "[i]" + label + "[i]";
        if (centerZiLbl != null && centerZiLbl.bitmapFont != null)
        {
            FontTest ft = GetComponent<FontTest>();
            // The label is removed from FontTest's list before it takes centerZiLbl's bitmap font,
            // which only happens when that font exists.
            if (ft != null && ft.mLabelList.Contains(LQButtonFont))
            {
                ft.mLabelList.Remove(LQButtonFont);
            }
            LQButtonFont.bitmapFont = centerZiLbl.bitmapFont;
        }
        
        LQButtonFont.fontSize = 24;
        LQButtonFont.spacingX = 2;
        LQButtonFont.pivot = UIWidget.Pivot.Left;
        LQButtonFont.transform.localPosition = new Vector3(-30, 2);
        LQButtonFont.overflowMethod = UILabel.Overflow.ShrinkContent;
        LQButtonFont.width = 120;
        LQButtonFont.height = 30;
        LQButtonFont.effectStyle = UILabel.Effect.None;

    }
    /// <summary>
    /// Sets the prefix and suffix text for each known mType; an unknown type is only logged and
    /// leaves both labels as they were.
    /// </summary>
    void SetFontLabel()
    {
        switch (mType)
        {
            case "dengji_bj":
                leftZiLbl.text = "第";
                rightZiLbl.text = "名";
                break;

            case "danbi_bj":
                leftZiLbl.text = "单笔充值";
                rightZiLbl.text = "元";
                break;

            case "meiri_bj":
                leftZiLbl.text = "每日充值";
                rightZiLbl.text = "元";
                break;

            case "zhanli_bj":
                leftZiLbl.text = "第";
                rightZiLbl.text = "名";
                break;

            case "chongzhi_bj":
                leftZiLbl.text = "累充";
                rightZiLbl.text = "元";
                break;

            case "lianxu_bj":
                leftZiLbl.text = "连续充值";
                rightZiLbl.text = "天";
                break;

            case "cb_bj":
                leftZiLbl.text = "翅膀";
                rightZiLbl.text = "阶";
                break;

            case "zq_bj":
                leftZiLbl.text = "坐骑";
                rightZiLbl.text = "阶";
                break;

            case "ys_bj":
                leftZiLbl.text = "元神";
                rightZiLbl.text = "级";
                break;


            case "xz_bj":
                leftZiLbl.text = "勋章";
                rightZiLbl.text = "阶";
                break;

            case "zhanlitisheng_bj":
                leftZiLbl.text = "战力达到";
                rightZiLbl.text = "";
                break;
            default:
                Debug.Log(mType);
                break;
        }
        
        
    }
    /// <summary>
    /// Retries every 0.05 s until all three labels have bitmap fonts, then chains them by width.
    /// For example, a left label 80 wide at x -460 puts the center at -370, and a center 50 wide
    /// puts the right label at -310.
    /// </summary>
    IEnumerator SuitPos(float wait = 0)
    {
        yield return new WaitForSeconds(wait);
        if(leftZiLbl.bitmapFont != null && centerZiLbl.bitmapFont != null && rightZiLbl.bitmapFont != null)
        {
            // The labels refresh their text metrics before their widths are read for placement.
            leftZiLbl.UpdateNGUIText();
			centerZiLbl.UpdateNGUIText();
			rightZiLbl.UpdateNGUIText();

            leftZiLbl.transform.localPosition = new Vector3(-460, -2, 0);
            centerZiLbl.transform.localPosition = new Vector3(leftZiLbl.transform.localPosition.x + leftZiLbl.width + 10, 2, 0);
            rightZiLbl.transform.localPosition = new Vector3(centerZiLbl.transform.localPosition.x + centerZiLbl.width + 10, -2, 0);
            StopCoroutine("SuitPos");
        }
        else
        {
            StartCoroutine(SuitPos(0.05f));
        }
        
    }
    /// <summary>
    /// If the item description has not arrived, it requests it and checks again every 0.5 s. Once
    /// the description is there, it sets up the effect, using Random.Range(0, 4) for an ID from 0
    /// to 3 and the quality colour, and loads the icon from a path built from the icon ID.
    /// </summary>
    IEnumerator GetItemTexture(SevenDayItem Item, float waitCount=0)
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
                    Item.mEffectID = UnityEngine.Random.Range(0, 4);
                    int quality = Global.mInterClient.mItemDesp2[Item.TypeID].mQuality;
                    Item.EffectColor = EquipUtil.GetEffectColor(quality);
                    // An empty colour for a quality turns the effect off.
                    if (Item.EffectColor.Equals(string.Empty))
                    {
                        Item.OpenEffect = false;
                    }
                    string IconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[Item.TypeID].mIconID);
                    string path = "data/i/" + IconID + ".png";
                    // The item is passed as the callback parameter so LoadDone knows which icon to
                    // fill in.
                    Global.netload.LoadData(path, LoadDone, Item, false);
                }
            }
        }
    }
    /// <summary>
    /// Turns the downloaded bytes into a texture and puts it on the item given as param, doing
    /// nothing when the bytes, the texture or the item is null.
    /// </summary>
    void LoadDone(object retValue, object param)
    {
        byte[] data = (byte[])retValue;
        if (data != null)
        {
            Texture2D tex = Global.byte2texture(data);
            if (tex != null)
            {
                if (param != null)
                {
                    SevenDayItem Item = (SevenDayItem)(param);
                    if (Item != null)
                    {
                        Item.ItemTex.mainTexture = tex;
                    }
                }
                tex = null;
            }
            data = null;
        }
    }


    /// <summary>
    /// Clicking an item with a nonzero TypeID opens its tip and moves SelectedEffect onto that
    /// item's parent, scale and position.
    /// </summary>
    void Selected_Click(GameObject obj)
    {
        SevenDayItem data = obj.GetComponent<SevenDayItem>();
        if (data != null)
        {
            if (data.TypeID != 0)
            {
                ItemTipPanel.Instance.Init(null, data.TypeID, string.Empty, true, true, -1);
                ItemTipPanel.Instance.mTargetTip = SelectedEffect.gameObject;
                SelectedEffect.gameObject.transform.parent = obj.transform.parent;
                SelectedEffect.gameObject.transform.localScale = new Vector3(obj.transform.localScale.x, obj.transform.localScale.y, obj.transform.localScale.z);
                SelectedEffect.gameObject.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, obj.transform.localPosition.z);
                SelectedEffect.atlas = Global.uiMsgReceive.SelectedEffect;
                // Turning the object off and on again restarts it even when it was already
                // showing.
                SelectedEffect.gameObject.SetActive(false);
                SelectedEffect.gameObject.SetActive(true);
                // Cancelling first keeps repeated clicks from starting more than one animation
                // loop.
                CancelInvoke("SetSelectedEffect");
                InvokeRepeating("SetSelectedEffect", 0, 0.2f);
            }
        }
    }
    /// <summary>
    /// The event is sent only when both the event and the message from SetData are non-empty.
    /// </summary>
    public void LingQu()
    {
        if (!string.IsNullOrEmpty(ButtonEvent))
        {
            if (!string.IsNullOrEmpty(ButtonMSG))
            {
                Global.mInterClient.IconTalk(ButtonEvent, string.Empty, ButtonMSG);
            }
        }
    }
    public void PlaySound()
    {
        Global.OpenCloseSound();
    }
 
}
