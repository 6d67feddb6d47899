/*
 * Shows one cumulative-recharge reward row. SetDate parses a message into a claim state, a
 * threshold and a list of reward items, spawns an icon per item and asks the network loader for
 * each icon texture. Items whose description is not yet in Global.mInterClient.mItemDesp2 are
 * requested, then rechecked every half second through UpdataInterDef and RefreshItemDef until the
 * description arrives. Loaded textures pass through LoadDone or LoadDone2, which share the ItemMat
 * cache, so each icon ID gets one material. Clicking an item moves the SelectedEffect frame onto
 * it, and Update cycles that frame through four sprites.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class CZLB : MonoBehaviour
{
    /// <summary>
    /// Sent as the argument of the "jfdh" icon-talk in LingQing; SetDate does not set it.
    /// </summary>
    public string BTMsg = string.Empty;
    public UILabel TopTip1;
    public UILabel Need;
    public UILabel TopTip2;
    public Transform Item;
    public GameObject ItemPrefab;
    public GameObject YLQ;
    public Shader Item_Shader;
    public UISprite LQButton;

    public UISprite SelectedEffect;
    public UIMsgReceive _UIMsgReceive;
    /// <summary>
    /// Divisor for the threshold parsed in SetDate, using integer division: 6480 with DuiHuanLv 10
    /// shows 648, and 6485 also shows 648.
    /// </summary>
    public int DuiHuanLv;

    /// <summary>
    /// Time gathered toward the next 0.2 s frame step; SelectedState is the current frame, from 1
    /// to 4.
    /// </summary>
    private float mTime = 0;
    private int SelectedState = 1;
    private List<SevenDayItem> Items = new List<SevenDayItem>();
    /// <summary>
    /// Keyed by icon ID and shared by LoadDone and LoadDone2, so items with the same icon reuse one
    /// material.
    /// </summary>
    private Dictionary<string, Material> ItemMat = new Dictionary<string, Material>();


    //----------------------------------------------------------------------
    void Awake()
    {
        // Stays hidden until Item_Click places it over an item.
        SelectedEffect.gameObject.SetActive(false);
    }

    //----------------------------------------------------------------------
    void Update()
    {
        // The atlas is assigned only in SetDate, so the frame animation stays idle until the row
        // has data.
        if (SelectedEffect.atlas != null)
        {
            // Dividing by timeScale turns the scaled delta back into real elapsed time, so the
            // cycle speed does not follow game time scaling.
            mTime += Time.deltaTime / Time.timeScale;
            if (mTime >= 0.2f)
            {
                mTime = 0;
                SelectedState += 1;
                if (SelectedState > 4)
                {
                    SelectedState = 1;
                }
                // Shows sprites "0001" to "0004" in turn, so one full loop takes 0.8 s.
                SelectedEffect.spriteName = "000" + SelectedState.ToString();
            }
        }
    }

    //----------------------------------------------------------------------
    public void SetDate(string msg)
    {
        // msg has the form "S_N#list", where S is a state letter, N is the threshold and list
        // holds "typeIDxcount" entries joined by '_'. For example, "E_6480#1001x2_1002x5_" gives
        // state E, threshold 6480 and two items.
        SelectedEffect.atlas = _UIMsgReceive.SelectedEffect;

        // State "O" shows only the YLQ marker. "E" and every other letter show the claim button,
        // with sprite lingqu_a for "E" and lingqu_b for the rest.
        if (msg.Split('#')[0].Split('_')[0] == "O")
        {
            YLQ.SetActive(true);
        }
        else
        {
            if (msg.Split('#')[0].Split('_')[0] == "E")
            {
                LQButton.spriteName = "lingqu_a";
            }
            else
            {
                LQButton.spriteName = "lingqu_b";
            }
            LQButton.gameObject.SetActive(true);
        }
        int VipLv = -1;
        // When parsing fails, TryParse leaves VipLv at 0, so the label shows 0.
        int.TryParse(msg.Split('#')[0].Split('_')[1], out VipLv);
        TopTip1.text = "[b59a52]累计充值满[-]";
        Need.bitmapFont = Global.RankFont;
        Need.text = ((VipLv / DuiHuanLv)).ToString();
        TopTip2.text = "[b59a52]元即可领取:[-]";
        // Places TopTip2 4 units past Need's right edge at y 165. Need's width is read after its
        // text is set, so the second tip follows a number of any length.
        TopTip2.transform.localPosition = new Vector3(Need.transform.localPosition.x + Need.localSize.x + 4, 165, 0);

        string[] ItemMsg = msg.Split('#')[1].Split('_');
        for (int i = 0; i < ItemMsg.Length; i++)
        {
            // Stops at the first empty entry. A trailing '_' produces one at the end, and entries
            // after an empty one in the middle are never shown.
            if (string.IsNullOrEmpty(ItemMsg[i]))
            {
                break;
            }
            GameObject TB = GameObject.Instantiate(ItemPrefab) as GameObject;
            TB.transform.parent = Item.transform;
            TB.transform.localScale = Vector3.one;
            // Icons are laid out by index, 125 units apart: x 0, 125, 250 and so on.
            TB.transform.localPosition = new Vector3(125 * i, 0, 0);
            SevenDayItem TBItem = TB.GetComponent<SevenDayItem>();
            TBItem.init(gameObject);
            TBItem.Num.text = ItemMsg[i].Split('x')[1];       //数目
            bool HisInDict = false;
            // The description table is locked for the lookup and for the request, as
            // RefreshItemDef does.
            lock (Global.mInterClient.mItemDesp2)
            {
                int typeID = -1;
                int.TryParse(ItemMsg[i].Split('x')[0], out typeID);
                TB.name = typeID.ToString();
                if (Global.mInterClient.mItemDesp2.ContainsKey(typeID))
                {
                    HisInDict = true;
                    TBItem.TypeID = typeID;
                    Items.Add(TBItem);
                    string IconID = Global.mInterClient.mItemDesp2[typeID].mIconID.tran();
                    TBItem.ItemEffect.atlas = _UIMsgReceive.Res_ItemEffect;
                    TBItem.OpenEffect = true;
                    TBItem.StartLoading = true;
                    // With int bounds, Random.Range excludes the maximum, so the effect ID is 0 to
                    // 3.
                    TBItem.mEffectID = UnityEngine.Random.Range(0, 4);
                    int quality = Global.mInterClient.mItemDesp2[typeID].mQuality;
                    TBItem.EffectColor = EquipUtil.GetEffectColor(quality);
                    // A quality that maps to an empty color string turns the effect off.
                    if (TBItem.EffectColor.Equals(string.Empty))
                    {
                        TBItem.OpenEffect = false;
                    }

                    string str = "data/i/" + IconID + ".png";
                    LoadParam lp = new LoadParam();
                    lp.IconID = IconID;
                    lp.ItemTex = TBItem.ItemTex;
                    // Loads asynchronously; lp tells LoadDone which texture to fill and which icon
                    // ID to use as the cache key.
                    Global.netload.LoadData(str, LoadDone, lp);
                }
                // When the description is missing, it is requested and a 0.5 s recheck is
                // scheduled. The item joins Items only once its description is found.
                if (!HisInDict)
                {
                    Global.mInterClient.GetItemDesp(typeID,"");
                    Dictionary<string, object> param = new Dictionary<string, object>();
                    param.Add("typeid", typeID);
                    param.Add("mItem", TBItem);
                    StartCoroutine("UpdataInterDef", param);
                }
            }
        }
    }

    //----------------------------------------------------------------------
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
                // the same ID reuse that material, and their own decoded texture is not applied.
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

    //----------------------------------------------------------------------
    void LingQing()
    {
        Global.OpenCloseSound();
        // Sends the claim request named "jfdh" with BTMsg as its message.
        Global.mInterClient.IconTalk("jfdh", string.Empty, this.BTMsg);
    }

    //----------------------------------------------------------------------
    void Item_Click(GameObject obj)
    {
        SevenDayItem item = obj.GetComponent<SevenDayItem>();
        // Opens the item tip using the item's Pos value.
        ItemTipPanel.Instance.Init(null, item.Pos);
        ItemTipPanel.Instance.mTargetTip = SelectedEffect.gameObject;
        SelectedEffect.gameObject.transform.parent = obj.transform.parent;
        SelectedEffect.gameObject.transform.localScale = new Vector3(obj.transform.localScale.x, obj.transform.localScale.y, obj.transform.localScale.z);
        // Puts the frame under the item's parent, 48 units to the right scaled by the item's x
        // scale. An item at x 125 with scale 1 gets the frame at x 173.
        SelectedEffect.gameObject.transform.localPosition = new Vector3(obj.transform.localPosition.x + 48 * obj.transform.localScale.x, obj.transform.localPosition.y, obj.transform.localPosition.z);
        SelectedEffect.gameObject.SetActive(true);
    }

    //----------------------------------------------------------------------
    private IEnumerator UpdataInterDef(object param)
    {
        // Waits half a second before checking the description table again.
        yield return new WaitForSeconds(0.5f);
        RefreshItemDef(param);
    }

    //----------------------------------------------------------------------
    private void RefreshItemDef(object tmp)
    {
        // Repeats SetDate's item setup for an item whose description was missing. If it is still
        // missing, UpdataInterDef is restarted without a new request, so the check runs every 0.5
        // s until the description arrives.
        Dictionary<string, object> param = (Dictionary<string, object>)tmp;
        int typeid = (int)param["typeid"];
        SevenDayItem Item = (SevenDayItem)param["mItem"];
        bool HisInDict = false;
        lock (Global.mInterClient.mItemDesp2)
        {
            if (Global.mInterClient.mItemDesp2.ContainsKey(typeid))
            {
                HisInDict = true;
                Item.TypeID = typeid;
                Items.Add(Item);
                string IconID = Global.mInterClient.mItemDesp2[typeid].mIconID.tran();
                Item.ItemEffect.atlas = _UIMsgReceive.Res_ItemEffect;
                Item.OpenEffect = true;
                Item.StartLoading = true;
                Item.mEffectID = UnityEngine.Random.Range(0, 4);
                int quality = Global.mInterClient.mItemDesp2[typeid].mQuality;
                Item.EffectColor = EquipUtil.GetEffectColor(quality);
                if (Item.EffectColor.Equals(string.Empty))
                {
                    Item.OpenEffect = false;
                }
                string str = "data/i/" + IconID + ".png";
                LoadParam lp = new LoadParam();
                lp.IconID = IconID;
                lp.ItemTex = Item.ItemTex;
                // The result goes to LoadDone2, which fills the texture the same way and uses the
                // same ItemMat cache.
                Global.netload.LoadData(str, LoadDone2, lp);
            }
            if (!HisInDict)
            {
                param = new Dictionary<string, object>();
                param.Add("typeid", typeid);
                param.Add("mItem", Item);
                StartCoroutine("UpdataInterDef", param);
            }
        }
    }

    //----------------------------------------------------------------------
    private void LoadDone2(object retValue, object param)
    {
        byte[] www = (byte[])retValue;
        LoadParam lp = (LoadParam)param;
        if (www != null)
        {
            Texture2D texture = Global.byte2texture(www);
            if (texture != null)
            {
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

    // 加载器参数
    private class LoadParam
    {
        /// <summary>
        /// Carries the icon ID (the cache key) and the target texture to the load callback.
        /// </summary>
        public string IconID;
        public UITexture ItemTex;
    }
}
