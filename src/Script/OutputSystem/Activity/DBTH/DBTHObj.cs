/*
 * Fills one single-recharge reward row. SetData parses a message into the amount, the claim
 * request (ButtonEvent and ButtonMSG), a state letter, an optional count and up to four reward
 * items. Each item gets a GetItemTexture coroutine that waits for the item description, requesting
 * it and rechecking every 0.5 s, then loads the icon into a per-row material cache. LingQu sends
 * the claim request, and DBTH calls RefreshButton when the server reports a new count. Update
 * animates the selection frame once SetData has given it an atlas.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class DBTHObj : MonoBehaviour
{
    public UILabel leftZiLbl;
    public UILabel centerZiLbl;
    public UILabel rightZiLbl;
    public UILabel NumLabel;
    public UISprite LQButtonBG;
    public UISprite SelectedEffect;
    public ButtonEffect mEffect;
    public Transform ItemTran;
    public GameObject ItemPrefab;
    public GameObject YLQ; 
    public GameObject NumBG; 
    public UIGrid mGrid;
    public string ButtonEvent;
    public string ButtonMSG = string.Empty;
    public Shader Item_Shader;

    private float mTime = 0;
    private int SelectedState = 1;
    private UIMsgReceive _UIMsgReceive;
    private static Dictionary<string, int> pc;
    private Dictionary<string, Material> ItemMat = new Dictionary<string, Material>();

    void Start()
    {
        // Also resolved in SetData, because DBTH calls SetData right after creating the row,
        // before Start has run.
        _UIMsgReceive = Global.mUIReceive.GetComponent<UIMsgReceive>();
        SelectedEffect.gameObject.SetActive(false);
    }

    void Update()
    {
        if (SelectedEffect.atlas != null)
        {
            // Uses scaled time, so this frame cycle, unlike the one in CZLB, follows
            // Time.timeScale.
            mTime += Time.deltaTime;
            if (mTime >= 0.2f)
            {
                mTime = 0;
                SelectedState += 1;
                if (SelectedState > 4)
                {
                    SelectedState = 1;
                }
                SelectedEffect.spriteName = "000" + SelectedState.ToString();
            }
        }
    }

    public void SetData(string msg)
    {
        if (_UIMsgReceive == null)
        {
            _UIMsgReceive = Global.mUIReceive.GetComponent<UIMsgReceive>();
        }
        SelectedEffect.atlas = _UIMsgReceive.SelectedEffect;
        leftZiLbl.transform.localPosition = new Vector3(-444, 0);
        leftZiLbl.text = "单笔";
        rightZiLbl.text = "元";
        // msg has the form "items#amount_event_msg_state[_count]". Convert.ToInt32 throws if the
        // amount is not an integer.
        centerZiLbl.text = msg.Split('#')[1].Split('_')[0];
        Int32 Num = Convert.ToInt32(centerZiLbl.text);
        // Amounts of five or more digits sit 4 units lower.
        if (Num > 9999)
        {
            centerZiLbl.transform.localPosition = new Vector3(-360, 3);
        }
        else
        {
            centerZiLbl.transform.localPosition = new Vector3(-360, 7);
        }
        rightZiLbl.transform.localPosition = new Vector3(-287.42f,0);
        ButtonEvent = msg.Split('#')[1].Split('_')[1];
        ButtonMSG = msg.Split('#')[1].Split('_')[2];
        // "E" shows the button with its effect, "D" shows it without the effect, "O" shows only
        // the YLQ marker, and any other letter hides all three.
        switch (msg.Split('#')[1].Split('_')[3])
        {
            case "E":
                LQButtonBG.transform.parent.gameObject.SetActive(true);
                LQButtonBG.spriteName = "lvanniu";
                YLQ.SetActive(false);
                mEffect.SetActive(true);
                break;
            case "D":
                LQButtonBG.transform.parent.gameObject.SetActive(true);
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
                break;
        }
        // When the count field is absent, NumBG and NumLabel keep their earlier state.
        if (msg.Split('#')[1].Split('_').Length > 4)
        {
            int num = 0;
            int.TryParse(msg.Split('#')[1].Split('_')[4], out num);
            if (num > 0)
            {
                NumBG.SetActive(true);
                NumLabel.text = num.ToString();
            }
            else
            {
                NumBG.SetActive(false);
                NumLabel.text = string.Empty;
            }
        }
        ItemTran.localPosition = new Vector3(-128, 0);
        mGrid.cellWidth = 127;
        string ss = msg.Split('#')[0];
        // A single entry without '_' gets one appended, so the split gives the entry plus an empty
        // string, which the loop skips.
        if (!ss.Contains("_"))
        {
            ss += "_";
        }
        string[] str = ss.Split('_');
        for (int i = 0; i < str.Length; i++)
        {
            // Only indexes 0 to 3 are shown; a fifth entry and beyond are ignored.
            if (!string.IsNullOrEmpty(str[i]) && i < 4)
            {
                GameObject OR = GameObject.Instantiate(ItemPrefab) as GameObject;
                OR.name = i.ToString() + "_" + str[i].Split('x')[0];
                OR.transform.parent = ItemTran;
                OR.transform.localScale = Vector3.one;
                OR.transform.localPosition = Vector3.zero;
                SevenDayItem DBTHItem = OR.GetComponent<SevenDayItem>();
                DBTHItem.init(gameObject);
                int typeid = 0;
                // An unparsable type ID stays 0, and Selected_Click then ignores the item.
                int.TryParse(str[i].Split('x')[0], out typeid);
                DBTHItem.TypeID = typeid;
                DBTHItem.Num.text = str[i].Split('x')[1];       
                StartCoroutine(GetItemTexture(DBTHItem));
            }
        }
        // Lays the new items out 127 units apart.
        mGrid.Reposition();
    }

    private IEnumerator GetItemTexture(SevenDayItem Item, float waitCount = 0f)
    {
        // The first call passes 0, which still waits until a later frame. Retries wait 0.5 s.
        yield return new WaitForSeconds(waitCount);
        // Stops if the item object was destroyed while waiting.
        if (Item != null)
        {
            lock (Global.mInterClient.mItemDesp2)
            {
                // A missing description is requested again and rechecked every 0.5 s until it
                // appears.
                if (!Global.mInterClient.mItemDesp2.ContainsKey(Item.TypeID))
                {
                    Global.mInterClient.GetItemDesp(Item.TypeID,"");
                    StartCoroutine(GetItemTexture(Item,0.5f));
                }
                else
                {
                    string IconID = Global.mInterClient.mItemDesp2[Item.TypeID].mIconID.tran();
                    Item.ItemEffect.atlas = _UIMsgReceive.Res_ItemEffect;
                    Item.ItemEffect.spriteName = string.Empty;
                    Item.OpenEffect = true;
                    Item.StartLoading = true;
                    // Random.Range with int bounds gives 0 to 3.
                    Item.mEffectID = UnityEngine.Random.Range(0, 4);
                    int quality = Global.mInterClient.mItemDesp2[Item.TypeID].mQuality;
                    Item.EffectColor = EquipUtil.GetEffectColor(quality);
                    // A quality with no effect color turns the effect off.
                    if (Item.EffectColor.Equals(string.Empty))
                    {
                        Item.OpenEffect = false;
                    }
                    string str = "data/i/" + IconID + ".png";
                    LoadParam lp = new LoadParam();
                    lp.IconID = IconID;
                    lp.ItemTex = Item.ItemTex;
                    Global.netload.LoadData(str, LoadDone, lp);
                }
            }
        }
    }

    // 加载图片成功
    private void LoadDone(object retValue, object param)
    {
        byte[] www = (byte[])retValue;
        LoadParam lp = (LoadParam)param;
        if (www != null)
        {
            Texture2D texture = Global.byte2texture(www);
            if (texture != null)
            {
                // The first texture for an icon ID creates and caches a material. Later loads of
                // the same ID reuse it, and their own decoded texture is not applied.
                if (ItemMat.ContainsKey(lp.IconID))
                {
                    lp.ItemTex.material = ItemMat[lp.IconID];
                }
                else
                {
                    Material mat = new Material(Item_Shader);
                    mat.mainTexture = texture;
                    lp.ItemTex.material = mat;
                    ItemMat[lp.IconID] = mat;
                }
                texture = null;
            }
            www = null;
        }
    }

    void Selected_Click(GameObject obj)
    {
        SevenDayItem sd = obj.GetComponent<SevenDayItem>();
        // A type ID of 0 means it could not be parsed, so no tip or frame is shown.
        if (sd != null && sd.TypeID != 0)
        { 
            ItemTipPanel.Instance.Init(null, sd.TypeID);
            ItemTipPanel.Instance.mTargetTip = SelectedEffect.gameObject;
            SelectedEffect.gameObject.transform.parent = obj.transform.parent;
            SelectedEffect.gameObject.transform.localScale = new Vector3(obj.transform.localScale.x, obj.transform.localScale.y, obj.transform.localScale.z);
            // Unlike CZLB, the frame sits exactly on the item, with no offset.
            SelectedEffect.gameObject.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, obj.transform.localPosition.z);
            SelectedEffect.gameObject.SetActive(true);
            
        }
    }

    public void LingQu()
    {
        // Sends the event and message parsed in SetData. The reply updates this row through
        // DBTH.RefreshDate and RefreshButton.
        Global.mInterClient.IconTalk(ButtonEvent, string.Empty, ButtonMSG);
    }

    public void RefreshButton(int num)
    {
        // Always shows the button and hides the YLQ marker. A positive count gives the "lvanniu"
        // sprite with the count and effect; zero or less gives "huianniu" with neither.
        LQButtonBG.transform.parent.gameObject.SetActive(true);
        YLQ.SetActive(false);
        if (num > 0)
        {
            LQButtonBG.spriteName = "lvanniu";
            NumBG.SetActive(true);
            NumLabel.text = num.ToString();
            mEffect.SetActive(true);
        }
        else
        {
            LQButtonBG.spriteName = "huianniu";
            NumBG.SetActive(false);
            NumLabel.text = string.Empty;
            mEffect.SetActive(false);
        }
    }

    public void PlaySound()
    {
        Global.OpenCloseSound();
    }

    // 加载器参数
    private class LoadParam
    {
        /// <summary>
        /// Carries the icon ID (the cache key) and the target texture to LoadDone.
        /// </summary>
        public string IconID;
        public UITexture ItemTex;
    }
}
