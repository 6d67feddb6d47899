/*
 * Pops up a one-item prompt when the bag or equipment changes, and keeps auto-fight running on
 * listed maps. Awake downloads a list of consumable item IDs and a per-item tip table. Item_Change
 * messages route the changed position to the durability, HP-stone or consumable check; while a
 * loading panel exists, they are delayed three seconds first. Each check clears the panel, sets
 * UseItemID, QuickBuy and CountTime, shows TipsObj, and spins the icon until the item's definition
 * and icon load. The button then uses the item from the bag, or with QuickBuy requests shop page
 * 21, matches the good in Process_NPCShop, asks for confirmation and buys after a balance check.
 * Separately, map and state messages call StartCheckState, which polls every second on maps whose
 * ID contains a listed key and restarts auto-fight four seconds after the target goes idle with
 * auto-fight stopped.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using AFEngine;
using InterMsg;
using LitJson;

public class CheckSystem : MonoBehaviour
{
    public UILabel ItemName;                                        //道具名字
    public UILabel ItemNum;                                         //道具数量
    public UILabel DespLabel;                                       //道具信息描述
    public UILabel ButtonFont;                                      //按钮文字
    public UISprite BGSprite;                                       //背景框精灵
    public UISprite ItemEffect;                                     //道具特效
    public UISprite SelectedEffect;                                 //点击道具其中的一个效果
    public UITexture Loading;                                       //初始图片
    public UITexture ItemTexture;                                   //道具图标
    public GameObject TipsObj;                                      //进度轮

    /// <summary>
    /// Keys are matched against the current map ID with Contains, so a short key such as "fb" also
    /// matches any longer ID that includes those letters.
    /// </summary>
    string[] mapNeedAutoFight = new string[] { 
        "bosstz" /*镖门宝藏 */ 
        ,"smsd"/*神魔神殿*/
        ,"jyfb"/*精英副本*/
        ,"cb"/*藏宝任务*/
        ,"mount" /*神坐测试*/
        ,"xz"/*宣战地图*/
        ,"vip"/*war2 vipboss战场*/
        ,"wgfd"/*唯格副本*/
        ,"ryzt"/*日月禁地*/
        ,"yls"/*war15  yaolansenlin 妖蓝森林*/
        , "hghy"/*war4 火光皓月*/
        , "hdzc"/*war 10大地战场*/
        ,"fb" /*war3 沙巴克攻防战*/
        ,"ssd"/*ssd 宣战之地*/
        ,"wq"/*war5  幻焰禁室*/
        ,"zd4c"
        ,"bsmz"/*玺武禁室*/
        ,"shenmiandian"/*神殿*/
        ,"paodian"/*泡点*/
        ,"ttt"/*ttt 英雄崛起 */
        ,"msd"/*命殒禁室*/
        ,"fyzd"/*幻焰禁室*/
    
    };

    /// <summary>
    /// Type ID the prompt currently offers. Clear sets it to 0, and Item_Click does nothing unless
    /// it is positive.
    /// </summary>
    public int UseItemID;                                           //准备使用的道具ID


    /// <summary>
    /// Filled once by GetItemDate. A type ID that is not in this list never triggers the consumable
    /// prompt in CheckExpend.
    /// </summary>
    List<int> ExpendItemID = new List<int>();                       //记录可消耗的物品ID
    /// <summary>
    /// Filled by GetItemTips and keyed by type ID. When an ID has no entry here, DespLabel keeps
    /// its earlier text, because Clear does not reset it.
    /// </summary>
    Dictionary<int, string> ItemTipDesp = new Dictionary<int, string>();//记录道具提示信息

    /// <summary>
    /// Frame counter for the selection effect, cycled from 1 to 4 by SetSelectedEffect.
    /// </summary>
    int SelectedState = 1;                                          //基本上为1

    /// <summary>
    /// When true, the button buys from shop page 21 if the bag lacks the item. ChangeButtonFont
    /// checks it before CountTime.
    /// </summary>
    public bool QuickBuy = false; 									//是否需要直接购买并使用
    /// <summary>
    /// Equipment position last prompted for zero durability. CheckDura skips a repeat prompt for
    /// the same position until Clear resets this to 0.
    /// </summary>
    int NullDruaPos = 0;                                            //缺耐久的装备位置
    /// <summary>
    /// Seconds left before AutoCountTime uses the item by itself; Clear restores it to 5.
    /// </summary>
    int TimeLimit = 5;                                              //引导5秒
    bool CountTime = false;                                         //是否需要倒计时
    string EffectColor = string.Empty;                              //XXX特效颜色

    /// <summary>
    /// Copied from UseItemID when a purchase starts. Shop replies are matched against this value,
    /// so matching still works after Clear zeroes UseItemID.
    /// </summary>
    int BuyItemID;                                                  //准备购买的物品ID
    /// <summary>
    /// These four shop fields and PriceType are filled from the matching good in Process_NPCShop.
    /// The confirmation text, the balance check and the NpcBuy call all reuse them.
    /// </summary>
    uint ShopID;                                                    //商城标志
    int GoodID;                                                     //物品商城标志
    int GoodPos;                                                    //物品在商城的位置
    int PriceType;                                                  //物品价格类型
    int GoodPrice;                                                  //物品当前价格
    /// <summary>
    /// Type ID that HasRepairOil searches the bag for and that CheckDura offers.
    /// </summary>
    int OilID = 10183;                                              //普通修复油ID
    /// <summary>
    /// Type ID that CheckStone offers when no stone is found; IsStone also accepts it.
    /// </summary>
    int StoneID = 120109;                                           //喷血红石ID

    /// <summary>
    /// Map arrival, map change, path finish or break, a PK mode change and the break message all
    /// reset the auto-fight poll. List-view load and eMsgConntratsLear start the poll without
    /// cancelling it first.
    /// </summary>
    void OnEnable()
    {
        MsgDispatch.AddListener((int)eMsgOperate.MSG_AUTO_WAY_FINISHED, ReSetState);
        MsgDispatch.AddListener((int)eMsgOperate.MSG_AUTO_WAY_BREAK, ReSetState);
        MsgDispatch.AddListener((int)eMsgOperate.eMsgBreakAny, ReSetState);
        MsgDispatch.AddListener((int)eMsgOperate.eMsgPKModeChanged, ReSetState);
        MsgDispatch.AddListener((int)eMsgOperate.MSG_MAP_ARRIVED, ReSetState);
        MsgDispatch.AddListener((int)eMsgOperate.eMsgMapChangeEnd, ReSetState);
        MsgDispatch.AddListener((int)eMsgOperate.eMsgSListViewLoad, StartCheckState);
        MsgDispatch.AddListener((int)eMsgOperate.MSG_SC_NPCBUY_SHOP, Process_NPCShop);
        MsgDispatch.AddListener((int)eMsgOperate.MSG_SC_ITEM_CHANGE, Item_Change);
        MsgDispatch.AddListener((int)eMsgOperate.eMsgConntratsLear, StartCheckState);
    }

    /// <summary>
    /// Both downloads run once per component. Until GetItemDate finishes, ExpendItemID is empty and
    /// CheckExpend finds nothing.
    /// </summary>
    void Awake()
    {
        ExpendItemID.Clear();
        ItemTipDesp.Clear();
        StartCoroutine("GetItemDate");
        StartCoroutine("GetItemTips");
    }

    void Item_Change(object param)
    {
        if (param != null)
        {
            StartCoroutine(WaitItemChange(param));
        }
    }

    IEnumerator WaitItemChange(object param)
    {
        // With no loading panel the wait is zero seconds, so the change is handled after one
        // yield; with a panel it waits three seconds.
        float wait = 0f;
        if (LoadingPanel.Instance != null)
        {
            wait += 3f;
        }
        yield return new WaitForSeconds(wait);

        if (param != null)
            Process_Item_Change(param);
    }

    void Process_Item_Change(object param)
    {
        if (param != null)
        {
            // Only a Dictionary<string,int> payload is handled, and it must carry a "position"
            // key.
            Dictionary<string, int> items = param as Dictionary<string, int>;
            if (items != null)
            {
                int position = items["position"];
                // Negated eEquipID values mark equipment slots. The negated itHP slot goes to the
                // stone check, and positions from 0 up to eAllBagItemNum are bag slots.
                if (IsEquipInRole(position))
                {
                    CheckDura(position);
                }
                else if (position == -(int)eEquipID.itHP)
                {
                    CheckStone();
                }
                else if (position >= 0 && position < (int)eBagInventoryRule.eAllBagItemNum)
                {
                    CheckExpend(position);
                }

                // Refreshes the button text only while the prompt is visible. This call also
                // starts the countdown when CountTime is set.
                if (TipsObj.activeSelf)
                {
                    ChangeButtonFont();
                }
            }
        }
    }

    void CheckDura(int changepos)
    {
        // Prompts only when the changed slot has durability below 1 and is not the slot already
        // prompted. For example, a weapon dropping to 0 prompts once, and later changes to it are
        // ignored until Clear.
        if (CheckZeroDuraPos(changepos) && NullDruaPos != changepos)
        {
            Clear();
            if (ItemTipDesp.ContainsKey(OilID))
            {
                DespLabel.text = ItemTipDesp[OilID];
            }
            UseItemID = OilID;
            NullDruaPos = changepos;
            // With oil in the bag, the prompt counts down and then uses it; without oil, it offers
            // buy-and-use.
            if (HasRepairOil())
            {
                QuickBuy = false;
                CountTime = true;
            }
            else QuickBuy = true;

            BGSprite.spriteName = "kuang20";
            TipsObj.gameObject.SetActive(true);
            // Turns the placeholder icon every 0.01 seconds until LoadDone cancels this once the
            // real icon arrives.
            InvokeRepeating("ChangeTextureRota", 0, 0.01f);
            StartCoroutine(GetItemDespByID(OilID));
        }
    }

    void CheckStone()
    {
        // Runs whenever the HP slot changes. It prompts only when neither that slot nor any bag
        // slot holds a type that IsStone accepts.
        if (!HasHPStone())
        {
            Clear();
            if (ItemTipDesp.ContainsKey(StoneID))
            {
                DespLabel.text = ItemTipDesp[StoneID];
            }
            UseItemID = StoneID;
            // A stone prompt is always buy-and-use with no countdown. UseOrBuyItem still uses a
            // stone from the bag if one is there.
            QuickBuy = true;
            BGSprite.spriteName = "kuang20";
            TipsObj.gameObject.SetActive(true);
            InvokeRepeating("ChangeTextureRota", 0, 0.01f);
            StartCoroutine(GetItemDespByID(StoneID));
        }
    }

    void CheckExpend(int pos)
    {
        int id = GetExpendItemIDByPos(pos);
        if (id > 0)
        {
            Clear();
            if (ItemTipDesp.ContainsKey(id))
            {
                DespLabel.text = ItemTipDesp[id];
            }
            UseItemID = id;
            // Shows the total count of this type held, as reported by ItemUtil.
            ItemNum.text = ItemUtil.CountItemNumber(UseItemID).ToString();
            QuickBuy = false;
            CountTime = true;
            // The consumable prompt uses a different frame sprite from the durability and stone
            // prompts.
            BGSprite.spriteName = "kuang21";
            TipsObj.gameObject.SetActive(true);
            InvokeRepeating("ChangeTextureRota", 0, 0.01f);
            StartCoroutine(GetItemDespByID(id));
        }
    }

    void ChangeButtonFont()
    {
        // QuickBuy is checked first, so a buy prompt never counts down.
        if (QuickBuy)
        {
            ButtonFont.text = "购买并使用";
        }
        else if (CountTime)
        {
            ButtonFont.text = "使用" + " [00ff00](" + TimeLimit + "S)[-]";
            // Guarded so that repeated item changes while the prompt is visible do not start a
            // second countdown.
            if (!IsInvoking("AutoCountTime"))
                InvokeRepeating("AutoCountTime", 1, 1);
        }
        else
        {
            ButtonFont.text = "使用";
        }
    }

    void AutoCountTime()
    {
        // Ticks once a second starting from 5. It shows 4, 3, 2 and 1, and on the fifth tick
        // reaches 0, stops itself and calls UseOrBuyItem.
        TimeLimit = TimeLimit - 1;
        if(TimeLimit > 0)
        {
            ButtonFont.text =  "使用" + " [00ff00](" + TimeLimit + "S)[-]";
        }
        else
        {
            CancelInvoke("AutoCountTime");
            UseOrBuyItem();
        }
    }

    void ReSetState(object param)
    {
        // Cancels both pending fight timers before re-evaluating, so the poll does not run twice
        // after a map or state change.
        CancelFight();
        StartCheckState(null);
    }

    void StartCheckState(object param)
    {
        bool needfight = false;
        // With no client or map loaded, needfight stays false and the poll is cancelled. If any
        // listed key appears in the map ID, the poll is enabled.
        if (Global.mInterClient != null && Global.mInterClient.mMap != null)
        {
            foreach(string one in mapNeedAutoFight)
            {
                if(Global.mInterClient.mMap.mMap_ID.Contains(one))
                {
                    needfight = true;
                    break;
                }
            }
        }

        if (needfight)
        {
            InvokeRepeating("CheckFightState", 1, 1);
        }
        else
        {
            CancelFight();
        }
    }

    void CancelFight()
    {
        CancelInvoke("CheckFightState");
        CancelInvoke("StartFight");
    }

    void CheckFightState()
    {
        // Restarts only when a target exists, is in the free action state, and auto-fight is
        // stopped. The poll is cancelled first so that StartFight runs once, four seconds later.
        if(DisplayMap.mTarget != null && DisplayMap.mTarget.mState == (int)eCharacterAction.eCharacterAction_Free 
            && DisplayMap.mAutoFightState == (int)eAutoFightState.Stop)
        {
            CancelFight();
            Invoke("StartFight", 4f);
        }
    }

    void StartFight()
    {
        DisplayMap.mAutoFightState = (int)eAutoFightState.NeedStartFight;
        DisplayMap.mStartFindTarget = true;
        // Resumes the per-second poll immediately after requesting the fight, so the next idle
        // stop is caught again.
        InvokeRepeating("CheckFightState", 0, 1);
    }

    bool CheckZeroDuraPos(int pos)
    {
        if (Global.mInterClient != null && Global.mInterClient.mMainCharacter != null)
        {
            // Reads under the same lock on mItems that every other inventory scan in this class
            // uses.
            lock (Global.mInterClient.mMainCharacter.mItems)
            {
                if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(pos))
                {
                    InterItem item = (InterItem)Global.mInterClient.mMainCharacter.mItems[pos];
                    if (item.mDuration < 1)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    bool IsEquipInRole(int pos)
    {
        // Thirteen equipment slots are listed by negated eEquipID. The HP slot is handled
        // separately, by CheckStone.
        if (pos == -(int)eEquipID.itHead || pos == -(int)eEquipID.itNeck || pos == -(int)eEquipID.itGlove
            || pos == -(int)eEquipID.itShoe || pos == -(int)eEquipID.itWeapon || pos == -(int)eEquipID.itDecoration
            || pos == -(int)eEquipID.itRing || pos == -(int)eEquipID.itShoulder || pos == -(int)eEquipID.itLeft
            || pos == -(int)eEquipID.itCuff || pos == -(int)eEquipID.itBelt || pos == -(int)eEquipID.itPifeng
            || pos == -(int)eEquipID.itSilk)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Scans held items for one at the given position and returns its definition name. The name is
    /// wrapped in a quality colour tag unless needcolor is false. Returns an empty string when no
    /// item or definition is found. The mItemDesp2 lock is taken while mItems is already held.
    /// </summary>
    string GetItemNameByPos(int pos,bool needcolor = true)
    {
        if (Global.mInterClient != null && Global.mInterClient.mMainCharacter != null)
        {
            lock (Global.mInterClient.mMainCharacter.mItems)
            {
                foreach (object item in Global.mInterClient.mMainCharacter.mItems.Values)
                {
                    InterItem theItem = (InterItem)(item);
                    if (theItem.mPosition == pos)
                    {
                        lock (Global.mInterClient.mItemDesp2)
                        {
                            if (Global.mInterClient.mItemDesp2.ContainsKey(theItem.mTypeID))
                            {
                                InterItemDef def = Global.mInterClient.mItemDesp2[theItem.mTypeID];
                                string itemName = def.mName;
                                string color = "[ffffff]";
                                switch (def.mQuality)
                                {
                                    case (int)eItemQuality.eIQ_Normal:
                                        color = "[00b1ff]";
                                        break;
                                    case (int)eItemQuality.eIQ_Good:
                                        color = "[f100ff]";
                                        break;
                                    case (int)eItemQuality.eIQ_Perfect:
                                        color = "[fffa00]";
                                        break;
                                    case (int)eItemQuality.eIQ_Orange:
                                        color = "[ff8400]";
                                        break;
                                    case (int)eItemQuality.eIQ_Red:
                                        color = "[ff0000]";
                                        break;
                                    default:
                                        color = "[ffffff]";
                                        break;
                                }

                                if (needcolor)
                                {
                                    itemName = color + itemName + "[-]";
                                }

                                return itemName;
                                
                            }
                        }
                    }
                }
            }
        }
        return string.Empty;
    }

    int GetExpendItemIDByPos(int pos)
    {
        // Returns the type ID at a bag position only when that type is in the downloaded
        // consumable list; otherwise it returns 0.
        if (Global.mInterClient != null && Global.mInterClient.mMainCharacter != null)
        {
            lock (Global.mInterClient.mMainCharacter.mItems)
            {
                foreach (object item in Global.mInterClient.mMainCharacter.mItems.Values)
                {
                    InterItem theItem = (InterItem)(item);
                    if (theItem.mPosition == pos && ExpendItemID.Contains(theItem.mTypeID))
                    {
                        return theItem.mTypeID;
                    }
                }
            }
        }
        return 0;
    }
    //取道具資訊
    IEnumerator GetItemDespByID(int typeid, float waittime = 0)
    {
        // If the definition is not cached, this requests it and retries every half second until it
        // arrives. Once found, it sets the coloured name and starts the icon download, and
        // LoadDone finishes the display.
        yield return new WaitForSeconds(waittime);
        if (Global.mInterClient != null)
        {
            lock (Global.mInterClient.mItemDesp2)
            {
                if (!Global.mInterClient.mItemDesp2.ContainsKey(typeid))
                {
                    Global.mInterClient.GetItemDesp(typeid, string.Empty);
                    StartCoroutine(GetItemDespByID(typeid, 0.5f));
                }
                else
                {
                    InterItemDef def = Global.mInterClient.mItemDesp2[typeid];
                    int quality = def.mQuality;
                    // Stored here so that LoadDone can apply the matching item effect after the
                    // icon loads.
                    EffectColor = EquipUtil.GetEffectColor(quality);
                    string color = "[ffffff]";
                    switch (quality)
                    {
                        case (int)eItemQuality.eIQ_Normal:
                            color = "[00b1ff]";
                            break;
                        case (int)eItemQuality.eIQ_Good:
                            color = "[f100ff]";
                            break;
                        case (int)eItemQuality.eIQ_Perfect:
                            color = "[fffa00]";
                            break;
                        case (int)eItemQuality.eIQ_Orange:
                            color = "[ff8400]";
                            break;
                        case (int)eItemQuality.eIQ_Red:
                            color = "[ff0000]";
                            break;
                        default:
                            color = "[ffffff]";
                            break;
                    }
                    ItemName.text = color + def.mName + "[-]";
                    // ToolsID2String converts the icon ID into the file name used to build the
                    // relative icon path handed to Global.netload.
                    string IconID = ToolsID2String.tran(def.mIconID);
                    string url = "data/i/" + IconID + ".png";
                    Global.netload.LoadData(url, LoadDone);
                }
            }
        }
    }
    void LoadDone(object retValue, object param)
    {
        byte[] bytes = (byte[])retValue;
        // The spin is stopped and the rotation reset only when the bytes decode to a texture. If
        // decoding fails, the placeholder keeps spinning.
        if (bytes != null)
        {
            Texture2D tex = Global.byte2texture(bytes);
            if (tex != null)
            {
                CancelInvoke("ChangeTextureRota");
                ItemTexture.transform.localEulerAngles = Vector3.zero;
                ItemTexture.mainTexture = tex;
                EquipUtil.AddItemEffect(ItemEffect, EffectColor);
                tex = null;
            }
            bytes = null;
        }
    }
    void ChangeTextureRota()
    {
        // Subtracts 8 degrees on the Z axis each time it is invoked.
        ItemTexture.transform.localEulerAngles -= new Vector3(0, 0, 8);
    }
    //背包是否存在修复油
    bool HasRepairOil()
    {
        if (Global.mInterClient != null && Global.mInterClient.mMainCharacter != null)
        {
            lock (Global.mInterClient.mMainCharacter.mItems)
            {
                // Only bag slots 0 to eAllBagItemNum-1 are searched, so oil in an equipment
                // position does not count.
                for (int i = 0; i < (int)eBagInventoryRule.eAllBagItemNum; i++)
                {
                    if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(i))
                    {
                        InterItem item = (InterItem)Global.mInterClient.mMainCharacter.mItems[i];
                        if (item.mTypeID == OilID)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }
    //是否喷血石
    bool HasHPStone()
    {
        if (Global.mInterClient != null && Global.mInterClient.mMainCharacter != null)
        {
            lock (Global.mInterClient.mMainCharacter.mItems)
            {
                // The HP equipment slot is checked first, then every bag slot.
                if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(-(int)eEquipID.itHP))
                {
                    InterItem item = (InterItem)Global.mInterClient.mMainCharacter.mItems[-(int)eEquipID.itHP];
                    if (IsStone(item.mTypeID))
                    {
                        return true;
                    }
                }
                for (int i = 0; i < (int)eBagInventoryRule.eAllBagItemNum; i++)
                {
                    if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(i))
                    {
                        InterItem item = (InterItem)Global.mInterClient.mMainCharacter.mItems[i];
                        if (IsStone(item.mTypeID))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }
    bool IsStone(int typeID)
    {
        // Accepts a fixed set of seven type IDs, StoneID among them.
        if (typeID == 120007 || typeID == 120008 || typeID == 120009 || typeID == 120099 || typeID == 120106 || typeID == 120108 || typeID == 120109)
        {
            return true;
        }
        return false;
    }

    void Clear()
    {
        // Restores every timer, flag and the countdown, hides the selection effect and shows the
        // placeholder texture. DespLabel, ItemName and BGSprite keep their current values.
        ButtonFont.text = string.Empty;
        ItemNum.text = string.Empty;
        UseItemID = 0;
        TimeLimit = 5;
        NullDruaPos = 0;
        QuickBuy = false;
        CountTime = false;
        CancelInvoke("AutoCountTime");
        CancelInvoke("ChangeTextureRota");
        CancelInvoke("SetSelectedEffect");
        SelectedEffect.gameObject.SetActive(false);
        ItemTexture.transform.localEulerAngles = Vector3.zero;
        if (Loading.mainTexture != null)
        {
            ItemTexture.mainTexture = Loading.mainTexture;
        }
    }

    void SetSelectedEffect()
    {
        // Cycles 1, 2, 3, 4 and back to 1 every 0.2 seconds, giving sprite names "0001" to "0004".
        SelectedState++;
        if( SelectedState > 4)
        {
            SelectedState = 1;
        }
        SelectedEffect.spriteName = "000" + SelectedState.ToString();
    }

    //取消耗品和更新方式
    IEnumerator GetItemDate()
    {
        // The host comes from Global.GetBestIP, and the file is read as comma-separated IDs.
        string url = "http://" + Global.GetBestIP() + "/asset/csby/data/txt/tipitem/date.txt";

        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error + "\nURL = " + url);
        }
        else
        {
            // Text without any comma is ignored entirely, so a file holding a single ID adds
            // nothing. Non-numeric entries are skipped.
            if (!string.IsNullOrEmpty(www.text) && www.text.Contains(","))
            {
                string[] date = www.text.Split(',');
                for (int i = 0; i < date.Length; i++)
                {
                    if (!string.IsNullOrEmpty(date[i]))
                    {
                        int id = 0;
                        if (int.TryParse(date[i], out id))
                        {
                            ExpendItemID.Add(id);
                        }
                    }
                }
            }
        }
    }

    IEnumerator GetItemTips()
    {
        // Expects a JSON object whose "date" array holds entries with string "typeid" and "desp"
        // fields.
        string url = "http://" + Global.GetBestIP() + "/asset/csby/data/txt/tipitem/desp.json";

        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error + "\nURL = " + url);
        }
        else
        {
            if (!string.IsNullOrEmpty(www.text))
            {
                try
                {
                    // The response is decoded again from its raw bytes as UTF-8 before parsing.
                    string text  = System.Text.Encoding.UTF8.GetString(www.bytes);
                    JsonData jsons = JsonMapper.ToObject(text.Trim());
                    if(jsons != null && LoginController.JsonDataContainsKey(jsons, "date"))
                    {
                        JsonData date = jsons["date"];
                        if(date != null)
                        {
                            for (int i = 0; i < date.Count; i++)
                            {
                                JsonData json = date[i];
                                int id = 0;
                                string desp = string.Empty;
                                if (LoginController.JsonDataContainsKey(json, "typeid"))
                                {
                                    // A typeid that is missing or unparsable stores the tip under
                                    // key 0. A typeid that is not a string fails the cast, and the
                                    // catch logs it, ending the loop. Later duplicates overwrite
                                    // earlier ones.
                                    int.TryParse((string)json["typeid"], out id);
                                }
                                if (LoginController.JsonDataContainsKey(json, "desp"))
                                {
                                    desp = (string)json["desp"];
                                }
                                if (ItemTipDesp.ContainsKey(id))
                                {
                                    ItemTipDesp[id] = desp;
                                }
                                else
                                {
                                    ItemTipDesp.Add(id, desp);
                                }
                            }
                        }
                    }
                }
                catch (Exception error)
                {
                    Debug.Log(error.Message);
                }
            }
        }
    }

    public void UseOrBuyItem()
    {
        // Uses every bag stack of UseItemID, with one BagUseItem call per matching slot. Only when
        // none is found and QuickBuy is set does it request shop page 21. The panel closes in
        // either case, before any shop reply arrives.
        bool hasItem = false;
        if (Global.mInterClient != null && Global.mInterClient.mMainCharacter != null)
        {
            lock (Global.mInterClient.mMainCharacter.mItems)
            {
                for(int i = 0; i < (int)eBagInventoryRule.eAllBagItemNum; i++ )
                {
                    if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(i))
                    {
                        InterItem item = (InterItem)Global.mInterClient.mMainCharacter.mItems[i];
                        if (item.mTypeID == UseItemID)
                        {
                            hasItem = true;
                            Global.mInterClient.BagUseItem(item.mPosition, item.mTypeID, item.mZipNum);
                        }
                    }
                }      
            }
        }
        if (!hasItem && QuickBuy)
        {
            // Must be set before CloseThis runs, because Clear zeroes UseItemID and
            // Process_NPCShop matches the reply against BuyItemID.
            BuyItemID = UseItemID;
            Global.mInterClient.VcoinShopList(21, 0);
        }
        CloseThis();
    }

    void Process_NPCShop(object param)
    {
        if (param == null)
        {
            return;
        }
        Dictionary<object, object> msg = param as Dictionary<object, object>;
        int page = (int)msg["page"];
        // Only replies for page 21 are handled. The first good whose type matches BuyItemID is
        // recorded and the confirmation coroutine is restarted; if nothing matches, an alert is
        // raised.
        if (msg != null && page == (int)21)
        {
            ShopID = (uint)msg["srcid"];
            List<InterGoods> goodlist = (List<InterGoods>)msg["data"];
            foreach (InterGoods good in goodlist)
            {
                if (good.type_id == BuyItemID)
                {
                    GoodPos = good.pos;
                    GoodID = good.good_id;
                    PriceType = good.price_type;
                    GoodPrice = good.price;

                    // Stops any pending confirmation before starting a new one, so two shop
                    // replies do not both open a dialog.
                    StopCoroutine("GetBuyItemDesp");
                    StartCoroutine("GetBuyItemDesp");
                    return;
                }
            }
            Global.Alert("商城21页未找到物品" + BuyItemID);
        }
    }

    IEnumerator GetBuyItemDesp()
    {
        // Waits half a second on each attempt and re-requests the definition until it is cached.
        // It then opens the common confirm window with the price, currency and coloured name, and
        // SureBuy receives the answer.
        yield return new WaitForSeconds(0.5f);
        if (Global.mInterClient != null)
        {
            lock (Global.mInterClient.mItemDesp2)
            {
                if (!Global.mInterClient.mItemDesp2.ContainsKey(BuyItemID))
                {
                    Global.mInterClient.GetItemDesp(BuyItemID, string.Empty);
                    StartCoroutine("GetBuyItemDesp");
                }
                else
                {
                    InterItemDef def = Global.mInterClient.mItemDesp2[BuyItemID];
                    int quality = def.mQuality;
                    string color = "[ffffff]";
                    switch (quality)
                    {
                        case (int)eItemQuality.eIQ_Normal:
                            color = "[00b1ff]";
                            break;
                        case (int)eItemQuality.eIQ_Good:
                            color = "[f100ff]";
                            break;
                        case (int)eItemQuality.eIQ_Perfect:
                            color = "[fffa00]";
                            break;
                        case (int)eItemQuality.eIQ_Orange:
                            color = "[ff8400]";
                            break;
                        case (int)eItemQuality.eIQ_Red:
                            color = "[ff0000]";
                            break;
                        default:
                            color = "[ffffff]";
                            break;
                    }
                    ConfirmWindowParam Confirm;
                    Confirm = new ConfirmWindowParam();
                    Confirm.windowTitle = "购买提示";
                    Confirm.text = "是否花费 [00ff00]" + GoodPrice + "[-] " + PriceTypeToString() + "购买并使用 " + color + def.mName + "[-] ?";
                    Confirm.enterTitle = "确定";
                    Confirm.closeTitle = "取消";
                    Confirm.clickbutton = SureBuy;
                    MsgDispatch.SendMsg((int)eMsgOperate.MSG_OPEN_CONFIRM_COMMON, Confirm);
                }
            }
        }
    }

    string PriceTypeToString()
    {
        // The currency is chosen by PriceType % 100, so for example 102 and 2 give the same case.
        // Unknown codes show the RMB wording.
        switch (PriceType % 100)
        {
            case (int)ePriceType.gold:
                return "金币";
            case (int)ePriceType.RMB:
                return "元宝";
            case (int)ePriceType.bindRMB:
                return "绑定元宝";
            case (int)ePriceType.bindGold:
                return "绑定金币";
            default:
                return "元宝";
        }
    }

    void SureBuy(bool result)
    {
        // Buys one unit from page 21 only when the player confirms and PriceTypeToBool passes.
        if (result && PriceTypeToBool())
        {
            Global.mInterClient.NpcBuy(ShopID, 21, GoodPos, (int)GoodID, BuyItemID, 1);
        }
    }

    bool PriceTypeToBool()
    {
        // Compares the matching balance with GoodPrice. A shortage raises an alert, and for the
        // two RMB currencies also opens the recharge menu. Unknown codes refuse the purchase, even
        // though PriceTypeToString displays them as RMB.
        switch (PriceType % 100)
        {
            case (int)ePriceType.gold:
                if (Global.mInterClient.mMainCharacter.mGameMoney >= GoodPrice)
                {
                    return true;
                }
                Global.Alert("金币不足，购买失败！");
                return false;
            case (int)ePriceType.RMB:
                if (Global.mInterClient.mMainCharacter.mVCoin >= GoodPrice)
                {
                    return true;
                }
                Global.Alert("您当前元宝不足，请充值！");
                AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("开服活动", null, "充值"), null);
                return false;
            case (int)ePriceType.bindRMB:
                if (Global.mInterClient.mMainCharacter.mVCoinBind >= GoodPrice)
                {
                    return true;
                }
                Global.Alert("您当前绑定元宝不足，请充值！");
                AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("开服活动", null, "充值"), null);
                return false;
            case (int)ePriceType.bindGold:
                if (Global.mInterClient.mMainCharacter.mGameMoneyBind >= GoodPrice)
                {
                    return true;
                }
                Global.Alert("绑定金币不足，购买失败！");
                return false;
            default:
                return false;
        }
    }

    //装备点击事件
    public void Item_Click()
    {
        // Opens the item tip for UseItemID and restarts the four-frame selection animation. The
        // effect is switched off and then on again before the animation restarts.
        if (UseItemID > 0)
        {
            ItemTipPanel.Instance.Init(null, UseItemID, string.Empty);
            ItemTipPanel.Instance.mTargetTip = SelectedEffect.gameObject;
            SelectedEffect.atlas = Global.uiMsgReceive.SelectedEffect;
            SelectedEffect.gameObject.SetActive(false);
            SelectedEffect.gameObject.SetActive(true);
            CancelInvoke("SetSelectedEffect");
            InvokeRepeating("SetSelectedEffect", 0, 0.2f);
        }
    }

    public void CloseThis()
    {
        // Reached from the button path and from the end of the countdown, both through
        // UseOrBuyItem.
        Clear();
        TipsObj.gameObject.SetActive(false);
    }

    /// <summary>
    /// 播放按鈕音效
    /// </summary>
    public void ButtonSound()
    {
        Global.OpenCloseSound();
    }
}
