/*
 * Runs an equipment panel that lists bag items at positions 0 to 48 with an upgrade count of at
 * least +5, lets the player pick one, and sends extraction requests through Global.mInterClient.
 * Awake registers the message listeners and sends the opening IconTalk. Server replies then arrive
 * in OnNpcTalkWindow: AllLuckInit fills AllmLuck and rebuilds the list, GetParam fills BLDate and
 * shows rate, cost and target, and Result reacts to the outcome. Choosing a row sets MainItem and
 * sends the state 0 request, and BoLi_Click or Sure_Click sends state 1. MainItem, BLDate and the
 * four SelectedItems slots are shared by nearly every method.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using AF_UIFunc;
using InterMsg;
using AFEngine;

public class BoLi : MonoBehaviour
{
    /// <summary>
    /// Its render queue is set in Start from LeftItemsPanel's depth.
    /// </summary>
    public ParticleRenderQ mRenderQ;
    public UIPanel LeftItemsPanel;
    public Transform LeftItemsTran;
    public Transform RightItemsTran;
    public Transform AllItemsTran;
    public UIScrollBar mScrollBar;
    public UILabel ZDLLabel;
    public UILabel WenHaoTip;
    public UILabel TipLabel;
    public UISprite ZDLSprite;
    public UISprite WenHao;
    public UILabel SuccessLabel;
    public UILabel SuccessTitle;
    public UISprite StarsBG;
    public UIGrid StarGrid;
    public GameObject StarPrefab;
    public GameObject SelectedEffect;
    public GameObject LeftItemPrefab;
    public GameObject RightItemPrefab;
    public GameObject TeXiao;
    public GameObject TipPanel;
    public GameObject AllLucksKuang;
    /// <summary>
    /// Fetched in Start. ReSetRightDragPanel uses it, so it stays null until Start has run.
    /// </summary>
    private UIPanel RightItemPanel;
    /// <summary>
    /// Copied from Global.uiMsgReceive in Start. RefreshItem reads its Res_ItemEffect atlas.
    /// </summary>
    private UIMsgReceive _UIMsgReceive;
    /// <summary>
    /// The bag item currently chosen for extraction, taken from mItems in Item_Click. Every send
    /// and confirmation path returns early while it is null.
    /// </summary>
    private InterItem MainItem;
    /// <summary>
    /// Pool of star sprites reused by SetStar. It only grows, and ClearStars hides the stars
    /// instead of destroying them.
    /// </summary>
    public List<UISprite> AllStars = new List<UISprite>();
    /// <summary>
    /// Slots indexed 0 to 3: 0 is the chosen equipment, 1 shows BLDate[4], 2 shows BLDate[1] with
    /// the money cost, and 3 is the chosen luck item. The code indexes up to 3, so the list needs
    /// at least four entries. Null entries are filled lazily from LeftItemPrefab.
    /// </summary>
    public List<SevenDayItem> SelectedItems = new List<SevenDayItem>();
    /// <summary>
    /// Integers parsed by GetParam. [0] is shown as the success percentage, [1] is a type ID shown
    /// in slot 2, [2] is compared with the player's money, [3] is compared with the player's level,
    /// and [4] is a type ID shown in slot 1. Each reader checks Count before indexing.
    /// </summary>
    private List<int> BLDate = new List<int>();
    /// <summary>
    /// Bag positions of the listed rows, in display order once PaiXu has run. Item_Click only
    /// accepts a position found here.
    /// </summary>
    private List<int> AllmItems = new List<int>();
    /// <summary>
    /// Type IDs parsed by AllLuckInit and offered by CreatAllLuck.
    /// </summary>
    private List<int> AllmLuck = new List<int>();

    void Awake()
    {
        // Both listeners are removed in OnDestroy. Add and remove must stay paired, or a destroyed
        // panel keeps receiving messages.
        MsgDispatch.AddListener((int)NPCID.TALK_WINDOW, OnNpcTalkWindow);
        MsgDispatch.AddListener((int)MsgID.MsgID_Property, UpdateLuckNum);
        // Resets stars, labels and the luck slot before any server data exists.
        ClearParamLabels();
        Global.mInterClient.IconTalk("FusionSystem", string.Empty, "100");
    }

    void OnDestroy()
    {
        MsgDispatch.RemoveListener((int)NPCID.TALK_WINDOW, OnNpcTalkWindow);
        MsgDispatch.RemoveListener((int)MsgID.MsgID_Property, UpdateLuckNum);
    }

    // Use this for initialization
    void Start()
    {
        // A fixed bar size, not one derived from the number of rows.
        mScrollBar.barSize = 0.081633F;
        mScrollBar.Karl_IsChange = true;
        _UIMsgReceive = Global.uiMsgReceive;

        // The particle queue follows the left panel's depth plus a fixed offset, so changing that
        // depth also moves the particles.
        mRenderQ.SetRenderQ(LeftItemsPanel.depth + 3005, false);
        RightItemPanel = RightItemsTran.GetComponent<UIPanel>();
    }

    public void mItem_Click()
    {
        // Nothing is chosen yet, so there is no tip to show.
        if (MainItem == null)
        {
            return;
        }

        ItemTipPanel.Instance.Init(MainItem,0,String.Empty,false,true);
    }

    public void TargetItem_Click()
    {
        // Slot 1 is only filled when BLDate has more than four values. Until then it is null or
        // hidden and the click is ignored.
        if (SelectedItems[1] == null || !SelectedItems[1].gameObject.activeSelf)
        {
            return;
        }

        ItemTipPanel.Instance.Init(null, SelectedItems[1].TypeID,String.Empty,true,true);
    }

    public void Gold_Click()
    {
        // Slot 2 exists only after GetParam has received at least two values.
        if (SelectedItems[2] == null || !SelectedItems[2].gameObject.activeSelf)
        {
            return;
        }

        ItemTipPanel.Instance.Init(null, SelectedItems[2].TypeID, String.Empty, false, true);
    }

    /// <summary>
    /// When a luck item is placed, shows its tip. Otherwise the click toggles the luck picker.
    /// </summary>
    public void Luck_Click()
    {
        if (SelectedItems[3] != null && SelectedItems[3].gameObject.activeSelf)
        {
            ItemTipPanel.Instance.Init(null, SelectedItems[3].TypeID, String.Empty, false, true);
        }
        else
        {
            if (!AllLucksKuang.activeSelf)
            {
                Jia_Click();
            }
            else
            {
                CloseAllShowLuck();
            }
        }
    }

    public void Jia_Click()
    {
        // The luck picker needs a chosen item first, so the player gets an alert instead.
        if (MainItem == null)
        {
            Global.Alert("请先选择你要剥离的装备");
            return;
        }

        CreatAllLuck();
    }

    public void BoLi_Click()
    {
        if (MainItem == null)
        {
            return;
        }

        // Level gate against BLDate[3]. It is skipped when fewer than four values have arrived.
        if (Global.mInterClient != null && Global.mInterClient.mMainCharacter != null && BLDate != null && BLDate.Count > 3 && Global.mInterClient.mMainCharacter.mLevel < BLDate[3])
        {
            Global.Alert("等级不足，无法剥离");
            return;
        }

        // Items above +7 need confirmation unless the shown rate reaches 100. Example:
        // SuccessLabel "85%" becomes "85", then 85, so the tip panel opens and nothing is sent
        // yet.
        if (MainItem.mUpgradeCount > 7 && BLDate.Count > 0)
        {
            int rate = BLDate[0];
            // int.TryParse writes 0 to rate when parsing fails, so an empty or odd label replaces
            // BLDate[0] with 0 and leads to the confirmation.
            int.TryParse(SuccessLabel.text.Replace(" ", String.Empty).Replace("+", String.Empty).Replace("%", String.Empty), out rate);
            if (rate < 100)
            {
                ShowTipPanel();
                return;
            }
        }

        SendMsg(1);
    }

    public void ShowTipPanel()
    {
        if (MainItem != null)
        {
            // The count shown is one below the item's upgrade count. For example, a +9 item shows
            // +8.
            TipLabel.text ="剥离失败后，将获得 +"+ (MainItem.mUpgradeCount - 1).ToString() +"极品强化石，是否确认剥离？";
            TipPanel.gameObject.SetActive(true);
        }
    }

    public void Sure_Click()
    {
        if (MainItem == null)
        {
            return;
        }

        // Repeats the level gate because this handler is reached from the tip panel, not through
        // BoLi_Click.
        if (Global.mInterClient != null && Global.mInterClient.mMainCharacter != null && BLDate != null && BLDate.Count > 3 && Global.mInterClient.mMainCharacter.mLevel < BLDate[3])
        {
            Global.Alert("等级不足，无法剥离");
            return;
        }

        SendMsg(1);
        Cancel_Click();
    }

    private void SendMsg(int state)
    {
        // State 0 is sent from Item_Click when a new item is chosen. State 1 is sent from
        // BoLi_Click and Sure_Click.
        switch (state)
        {
            case 0:
                Global.mInterClient.ExtractUpgradeStone(MainItem.mPosition,int.MaxValue,0);
                break;
            case 1:
                // If the luck type is in the bag, its lowest position is sent with -1. If not,
                // int.MaxValue is sent with the type ID. Without a luck item, int.MaxValue and -1
                // are sent.
                if (SelectedItems[3] != null && SelectedItems[3].gameObject.activeSelf)
                {
                    if (CheckLuckNum(SelectedItems[3].TypeID) > 0)
                    {
                        Global.mInterClient.ExtractUpgradeStone(MainItem.mPosition, CheckLuckPos(SelectedItems[3].TypeID), -1);
                    }
                    else
                    {
                        Global.mInterClient.ExtractUpgradeStone(MainItem.mPosition, int.MaxValue, SelectedItems[3].TypeID);
                    }
                }
                else
                {
                    Global.mInterClient.ExtractUpgradeStone(MainItem.mPosition, int.MaxValue, -1);
                }
                break;
        }
    }

    public void Cancel_Click()
    {
        TipPanel.gameObject.SetActive(false);
    }

    public void HelpOrBack_Click()
    {
        // Help text listing the rules shown to the player. The code does not enforce these rules.
        string Content = "1、如果背包里拥有强化+5以上的装备可通过【剥离】按钮进行剥离。\n" +
                         "2、于右侧列表中，选中并放入需要剥离的装备后，点击【剥离】按钮，消耗相应数量的【金币】，即可剥离装备。\n" +
                         "3、剥离【成功率】随装备强化等级的提升而降低、剥离后装备不消失，强化等级归零。\n" +
                         "4、剥离成功可获得与装备强化等级相同的【极品强化石】，失败则获得低一级的【极品强化石】，获得的【极品强化石】均为绑定。";
        PubHelp.Instance.ShowHelp("剥离规则", Content, 98, "Default", 792, 412);
    }
    
    void OnNpcTalkWindow(object param)
    {
        // Expects a Dictionary<object, object> with windowid, talkid and msg. The Dictionary
        // indexer throws on a missing key, and the casts throw on other value types.
        Dictionary<object, object> dic = param as Dictionary<object, object>;
        int windowid = (int)(dic["windowid"]);
        int talkid = (int)(dic["talkid"]);
        string msg = (string)(dic["msg"]);

        // Forge-window replies carry the parameters or the result. Common-window replies carry the
        // luck list.
        if (windowid == (int)WINDOW_ID.WINDOW_ID_FORGE)
        {
            switch (talkid)
            {
                case (int)TalkIDExtractUpgradeStone.TALKID_EXTRACTSUCCESS:
                    GetParam(msg);
                    break;
                case (int)TalkIDExtractUpgradeStone.TALKID_EXTRACTUPGRADESTONE:
                    Result(msg);
                    break;
            }
        }
        else if (windowid == (int)WINDOW_ID.WINDOW_ID_COMMON)
        {
            switch (talkid)
            {
                case (int)TalkIDExtractUpgradeStone.TALKID_EXTRACTCOMMON:
                    AllLuckInit(msg);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Keeps only the text before the first '?', then splits it on '_'. Example: "12_34_?x" gives
    /// [12, 34]. Empty pieces are skipped and non-numeric pieces become 0. The list is then rebuilt
    /// from the bag.
    /// </summary>
    private void AllLuckInit(object msg)
    {
        string temp = ((string)msg).Split(new char[] { '?' })[0];
        AllmLuck.Clear();
        string[] vals = temp.Split(new char[] { '_' });
        for (int i = 0; i < vals.Length; i++)
        {
            if (!String.IsNullOrEmpty(vals[i]))
            {
                int val = 0;
                int.TryParse(vals[i], out val);
                AllmLuck.Add(val);
            }
        }
        ClearAddItems();
    }

    /// <summary>
    /// Uses the same parsing as AllLuckInit. The previous parameters are always cleared first, so a
    /// short reply leaves the later indexes absent, not stale.
    /// </summary>
    private void GetParam(object msg)
    {
        string temp = ((string)msg).Split(new char[] { '?' })[0];
        BLDate.Clear();
        string[] vals = temp.Split(new char[] { '_' });
        foreach (string val in vals)
        {
            if (!string.IsNullOrEmpty(val))
            {
                int a = 0;
                int.TryParse(val, out a);
                BLDate.Add(a);
            }
        }
        
        if (BLDate.Count > 0)
        {
            SuccessLabel.text = BLDate[0].ToString() + "%";
            SuccessTitle.gameObject.SetActive(true);
            if (BLDate.Count > 1)
            {
                // Slot 2 is created once at a fixed local position and reused on later replies.
                if (SelectedItems[2] == null)
                {
                    GameObject newitem = Instantiate(LeftItemPrefab) as GameObject;
                    newitem.transform.parent = LeftItemsTran;
                    newitem.transform.localScale = Vector3.one;
                    newitem.transform.localPosition = new Vector3(-653, -159, 0);
                    SelectedItems[2] = newitem.GetComponent<SevenDayItem>();
                }
                SelectedItems[2].gameObject.SetActive(true);
                SelectedItems[2].TypeID = BLDate[1];
                if (SelectedItems[2].ItemBG != null)
                {
                    SelectedItems[2].ItemBG.gameObject.SetActive(false);
                }
                SelectedItems[2].init(this.gameObject, int.MaxValue);
                if (SelectedItems[2].Tips != null)
                {
                    SelectedItems[2].Tips.gameObject.SetActive(false);
                }
                if (SelectedItems[2].Name != null)
                {
                    SelectedItems[2].Name.gameObject.SetActive(false);
                }
                if (SelectedItems[2].Num != null)
                {
                    SelectedItems[2].Num.gameObject.SetActive(false);
                    if (BLDate.Count > 2)
                    {
                        string color = "[ffffff]";
                        // Combines both money fields. The label turns red when their sum is below
                        // BLDate[2]. Example: 25000 held against 30000 needed shows red "2w5k[-] /
                        // 3w".
                        int allgold = Global.mInterClient.mMainCharacter.mGameMoney + Global.mInterClient.mMainCharacter.mGameMoneyBind;
                        if (allgold < BLDate[2])
                        {
                            color = "[ff0000]";
                        }
                        SelectedItems[2].Num.text = color + GetShortNum(allgold) + "[-] / " + GetShortNum(BLDate[2]);
                        SelectedItems[2].Num.gameObject.SetActive(true);
                    }
                } 
                // The icon and name load asynchronously. RefreshItem retries until the item
                // description is present.
                StartCoroutine(RefreshItem(SelectedItems[2], 0, false));

                // A fifth value replaces the WenHao placeholder with an item shown in slot 1.
                if (BLDate.Count > 4)
                {
                    WenHao.gameObject.SetActive(false);
                    WenHaoTip.gameObject.SetActive(false);
                    if (SelectedItems[1] == null)
                    {
                        GameObject newitem = Instantiate(LeftItemPrefab) as GameObject;
                        newitem.transform.parent = LeftItemsTran;
                        newitem.transform.localScale = Vector3.one;
                        newitem.transform.localPosition = new Vector3(-355, 134, 0);
                        SelectedItems[1] = newitem.GetComponent<SevenDayItem>();
                    }
                    SelectedItems[1].gameObject.SetActive(true);
                    SelectedItems[1].TypeID = BLDate[4];
                    if (SelectedItems[1].ItemBG != null)
                    {
                        SelectedItems[1].ItemBG.gameObject.SetActive(false);
                    }
                    SelectedItems[1].init(this.gameObject, int.MaxValue);
                    if (SelectedItems[1].Tips != null)
                    {
                        SelectedItems[1].Tips.gameObject.SetActive(false);
                    }
                    if (SelectedItems[1].Name != null)
                    {
                        SelectedItems[1].Name.gameObject.SetActive(false);
                    }
                    if (SelectedItems[1].Num != null)
                    {
                        SelectedItems[1].Num.gameObject.SetActive(false);
                    }
                    StartCoroutine(RefreshItem(SelectedItems[1], 0, false));
                    
                }
            }
        }
    }

    private void Result(object msg)
    {
        string temp = ((string)msg).Split(new char[] { '?' })[0];
        // Refreshes the luck count first, since a finished extraction can consume luck items.
        UpdateLuckNum();

        switch (temp)
        {
            // "1" plays the effect and rebuilds the list. Any other reply only hides the effect.
            case "1":
                if (!TeXiao.activeSelf)
                {
                    TeXiao.SetActive(true);
                    // Invoke finds HideTeXiao by name, so renaming that method silently stops the
                    // effect from hiding.
                    Invoke("HideTeXiao", 1.2f);
                }
                ClearAddItems();
                break;
            default:
                if (TeXiao.activeSelf)
                {
                    TeXiao.SetActive(false);
                }
                break;
        }
    }

    private void HideTeXiao()
    {
        TeXiao.SetActive(false);
    }

    private void ClearAddItems()
    {
        // Every row except the child named "Selected" is destroyed. Object.Destroy takes effect at
        // the end of the frame, so old and new rows exist together briefly.
        foreach (Transform child in RightItemsTran)
        {
            if (child.name != "Selected")
            {
                Destroy(child.gameObject);
            }
        }

        SelectedEffect.SetActive(false);
        // ClearLeftItems hides all left slots. ClearParamLabels, through UnLoadLuck, also hides
        // slot 3, so a rebuild drops any placed luck item.
        ClearLeftItems();
        ClearParamLabels();

        AllmItems.Clear();

        // Takes mItems and then mItemDesp2 in that order. CheckLuckPos, CheckLuckNum and the
        // coroutines each take one of these same locks.
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            lock (Global.mInterClient.mItemDesp2)
            {
                foreach (InterItem item in Global.mInterClient.mMainCharacter.mItems.Values)
                {
                    // Keeps positions 0 to 48 with an upgrade count above 4. It accepts equipment
                    // outside the excluded categories, and it always accepts YuanShen equipment
                    // even though that category is excluded inside the first group.
                    if (item.mPosition >= 0 && item.mPosition < 49 && item.mUpgradeCount > 4)
                    {
                        if ((InterItemDef.IsEquipment(item.mTypeID) && !InterItemDef.IsMagicEquipment(item.mTypeID) && !InterItemDef.IsGemStone(item.mTypeID) && !InterItemDef.IsYuanShenEquip(item.mTypeID) && !InterItemDef.IsWingEquip(item.mTypeID)
                               && !InterItemDef.IsMedalItems(item.mTypeID) && !InterItemDef.IsFaBao(item.mTypeID) && !InterItemDef.IsMountEquip(item.mTypeID) && !InterItemDef.IsfashionCloth(item.mTypeID) && !InterItemDef.IsfashionWeapon(item.mTypeID))
                            || InterItemDef.IsYuanShenEquip(item.mTypeID))
                        {
                            AllmItems.Add(item.mPosition);
                        }
                    }
                }
            }
        }

        PaiXu();

        int i = 0;
        foreach (int pos in AllmItems)
        {
            GameObject newitem = Instantiate(RightItemPrefab) as GameObject;
            newitem.transform.parent = RightItemsTran;
            newitem.transform.localScale = Vector3.one;
            // Rows are spaced 125 units apart from y = 20, giving 20, -105, -230 and so on.
            // NoneEquipInstantiate continues the same spacing.
            newitem.transform.localPosition = new Vector3(0, 20 - 125 * i, 0);
            i++;
            SevenDayItem item = newitem.GetComponent<SevenDayItem>();
            if (item != null)
            {
                // mItems is keyed by bag position, which is why the stored positions can index it
                // directly.
                InterItem item2 = (InterItem)Global.mInterClient.mMainCharacter.mItems[pos];
                item.TypeID = item2.mTypeID;
                item.Pos = item2.mPosition;
                item.init(this.gameObject, pos);
                if (item2.mUpgradeCount > 0 && item.UpGradeCount != null)
                {
                    item.UpGradeCount.fontSize = 26;
                    item.UpGradeCount.text = "+" + item2.mUpgradeCount.ToString();
                }

                if (item.Tips != null)
                {
                    item.Tips.gameObject.SetActive(false);
                }

                if (item.Name != null)
                {
                    item.Name.gameObject.SetActive(true);
                }

                StartCoroutine(RefreshItem(item, 0, false));
                // i has already been incremented, so this condition means the first row. It is
                // chosen automatically, which sets MainItem and sends state 0.
                if (i == 1)
                {
                    Item_Click(newitem);
                }
            }
        }

        // Receives the row count so that empty rows fill the list up to five.
        NoneEquipInstantiate(i);
        ReSetRightDragPanel();
    }

    private void CreatAllLuck()
    {
        if (MainItem == null)
        {
            return;
        }

        // Closes the picker before rebuilding its contents.
        if (AllLucksKuang.activeSelf)
        {
            CloseAllShowLuck();
        }

        foreach (Transform child in AllItemsTran)
        {
            // The child named "UnLoad" survives the rebuild, so it stays in the picker.
            if (child.name != "UnLoad")
            {
                Destroy(child.gameObject);
            }
        }

        int i = 0;

        foreach (int k in AllmLuck)
        {
            // Only the first two AllmLuck entries are shown, at x = -100 and x = 0.
            if (i < 2)
            {
                GameObject newitem = Instantiate(LeftItemPrefab) as GameObject;
                newitem.transform.parent = AllItemsTran;
                newitem.transform.localScale = Vector3.one;
                int k2 = i % 4;
                newitem.transform.localPosition = new Vector3(-100 + 100 * k2, 0, 0);
                i++;
                SevenDayItem item = newitem.GetComponent<SevenDayItem>();
                if (item != null)
                {
                    if (item.ItemBG != null)
                    {
                        item.ItemBG.gameObject.SetActive(true);
                    }
                    // CheckLuckPos returns int.MaxValue when the bag holds none of this type.
                    item.init(this.gameObject, CheckLuckPos(k));
                    if (item.Name != null)
                    {
                        item.Name.gameObject.SetActive(false);
                    }

                    if (item.UpGradeCount != null)
                    {
                        item.UpGradeCount.text = String.Empty;
                    }

                    if (item.Tips != null)
                    {
                        item.Tips.gameObject.SetActive(false);
                    }
                    item.TypeID = k;
                    item.Pos = CheckLuckPos(k);
                    StartCoroutine(RefreshItem(item, 0, true));
                }
            }
        }

        // When AllmLuck is empty, nothing is created and the picker stays closed.
        if (i == 0)
        {
            Debug.Log("mItemDesp!!!SubType201");
        }
        else
        {
            AllLucksKuang.SetActive(true);   
        }
    }

    public void CloseAllShowLuck()
    {
        AllLucksKuang.SetActive(false);
    }

    private void Item_Click(GameObject obj)
    {
        SevenDayItem item = obj.GetComponent<SevenDayItem>();
        if (item != null)
        {
            // The highlight moves under the clicked row's parent, and only its y position is
            // copied.
            SelectedEffect.transform.parent = obj.transform.parent;
            SelectedEffect.transform.localPosition = new Vector3(SelectedEffect.transform.localPosition.x, obj.transform.localPosition.y, SelectedEffect.transform.localPosition.z);
            SelectedEffect.SetActive(true);

            // Clicking the item already chosen keeps the highlight and resends nothing.
            if (MainItem != null && MainItem.mTypeID == item.TypeID && MainItem.mPosition == item.Pos)
            {
                return;
            }
            
            if (SelectedItems[0] == null)
            {
                GameObject newitem = Instantiate(LeftItemPrefab) as GameObject;
                newitem.transform.parent = LeftItemsTran;
                newitem.transform.localScale = Vector3.one;
                newitem.transform.localPosition = new Vector3(-762, 134, 0);
                SelectedItems[0] = newitem.GetComponent<SevenDayItem>();
            }

            SelectedItems[0].gameObject.SetActive(true);
            SelectedItems[0].TypeID = item.TypeID;
            SelectedItems[0].Pos = item.Pos;

            foreach (int k in AllmItems)
			{
                // MainItem only changes when the row's position is in AllmItems. Padding rows made
                // by NoneEquipInstantiate never match.
                if (k == item.Pos)
                {
                    MainItem = (InterItem)Global.mInterClient.mMainCharacter.mItems[k];
                    SendMsg(0);
                    // Stars are drawn before the parameters arrive, using the item's own upgrade
                    // count.
                    SetStar(MainItem.mUpgradeCount, MainItem.mTypeID);
                    ZDLLabel.text = MainItem.mComat_effectiveness.ToString();
                    ZDLSprite.gameObject.SetActive(true);
                    break;
                } 
			}
            
            if (SelectedItems[0].ItemBG != null)
            {
                SelectedItems[0].ItemBG.gameObject.SetActive(false);
            }

            SelectedItems[0].init(this.gameObject, item.Pos);
            if (SelectedItems[0].Tips != null)
            {
                SelectedItems[0].Tips.gameObject.SetActive(false);
            }

            if (SelectedItems[0].Name != null)
            {
                SelectedItems[0].Name.gameObject.SetActive(false);
            }

            StartCoroutine(RefreshItem(SelectedItems[0], 0, false));
        }
    }

    private void Selected_Click(GameObject obj)
    {
        SevenDayItem item = obj.GetComponent<SevenDayItem>();
        if (item != null)
        {
            CloseAllShowLuck();
            // The first use creates slot 3 at a fixed position. Later uses reactivate the existing
            // slot.
            if (SelectedItems[3] == null)
            {
                GameObject newitem = Instantiate(LeftItemPrefab) as GameObject;
                newitem.transform.parent = LeftItemsTran;
                newitem.transform.localScale = Vector3.one;
                newitem.transform.localPosition = new Vector3(-768, -159, 0);
                SelectedItems[3] = newitem.GetComponent<SevenDayItem>();
            }
            else
            {
                SelectedItems[3].gameObject.SetActive(true);
            }

            SelectedItems[3].TypeID = item.TypeID;
            SelectedItems[3].Pos = item.Pos;

            if (SelectedItems[3].ItemBG != null)
            {
                SelectedItems[3].ItemBG.gameObject.SetActive(false);
            }

            SelectedItems[3].init(this.gameObject, item.Pos);
            if (SelectedItems[3].Tips != null)
            {
                SelectedItems[3].Tips.gameObject.SetActive(false);
            }

            if (SelectedItems[3].Name != null)
            {
                SelectedItems[3].Name.gameObject.SetActive(false);
            }

            // Shows the total stack count of this type in the bag, from CheckLuckNum. Unlike other
            // slots, Num is used here without a null check.
            SelectedItems[3].Num.text = CheckLuckNum(item.TypeID).ToString();

            StartCoroutine(RefreshItem(SelectedItems[3], 0, false));

            StopCoroutine("GetAddLuckPoint");
            // Recomputes the shown rate with this luck type's bonus.
            StartCoroutine(GetAddLuckPoint(SelectedItems[3].TypeID));
        }
    }

    /// <summary>
    /// Also runs as the MsgID_Property listener. The default null lets Result call it directly.
    /// </summary>
    private void UpdateLuckNum(object msg = null)
    {
        if (SelectedItems[3] != null && SelectedItems[3].gameObject.activeSelf)
        {
            SelectedItems[3].Num.text = CheckLuckNum(SelectedItems[3].TypeID).ToString();

            StopCoroutine("GetAddLuckPoint");
            StartCoroutine(GetAddLuckPoint(SelectedItems[3].TypeID));
        }
        else if (BLDate.Count > 0)
        {
            SuccessLabel.text = BLDate[0].ToString() + "%";
        }
    }

    public void UnLoadLuck()
    {
        AllLucksKuang.SetActive(false);
        if (SelectedItems[3] != null)
        {
            SelectedItems[3].gameObject.SetActive(false);
        }

        // Restores the base rate once the luck item is removed.
        if (BLDate.Count > 0)
        {
            SuccessLabel.text = BLDate[0].ToString() + "%";
        }
    }
    

    /// <summary>
    /// If the item description is missing, it is requested and a new coroutine retries after 0.5
    /// seconds, repeating until the description exists. The rate is BLDate[0] plus mLuck, capped at
    /// 100. Example: 85 + 20 = 105, shown as 100%. With no BLDate, only the luck value is shown.
    /// </summary>
    private IEnumerator GetAddLuckPoint(int TypeID, float waitCount = 0.0f)
    {
        yield return new WaitForSeconds(waitCount);
        lock (Global.mInterClient.mItemDesp2)
        {
           
            if (!Global.mInterClient.mItemDesp2.ContainsKey(TypeID))
            {
                Global.mInterClient.GetItemDesp(TypeID, string.Empty);
                StartCoroutine(GetAddLuckPoint(TypeID, 0.5f));
            }
            else
            {
                InterItemDef luck = Global.mInterClient.mItemDesp2[TypeID];
                int add = luck.mLuck;
                int now = 0;
                if (BLDate.Count > 0)
                {
                    now = BLDate[0] + add;
                    if (now > 100)
                    {
                        now = 100;
                    }
                }
                else
                {
                    now = add;
                    if (now > 100)
                    {
                        now = 100;
                    }
                }

                SuccessLabel.text = now.ToString() + "%";
            }
        }
    }

    /// <summary>
    /// A type ID of 0 only clears the stars. Otherwise it draws MaxUpgradeLevel stars: the first
    /// Level stars use "xing1" and the rest "xing2". The background width is 20 + 30 × max, so 10
    /// stars give 320.
    /// </summary>
    private void SetStar(int Level, int mTypeID = 0)
    {
        ClearStars();

        if (mTypeID > 0)
        {
            int max = MaxUpgradeLevel(mTypeID);
            StarsBG.width = 20 + 30 * max;
            StarsBG.gameObject.SetActive(true);
            for (int i = 0; i < max; i++)
            {
                UISprite star = null;
                if (AllStars.Count > i)
                {
                    star = AllStars[i];
                }
                else
                {
                    GameObject obj = Instantiate(StarPrefab) as GameObject;
                    obj.transform.parent = StarGrid.transform;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = Vector3.zero;
                    star = obj.GetComponent<UISprite>();
                    AllStars.Add(star);
                }

                if (i < Level)
                {
                    star.spriteName = "xing1";
                }
                else
                {
                    star.spriteName = "xing2";
                }
                star.gameObject.SetActive(true);
            }

            // hideInactive keeps pooled stars beyond max out of the layout.
            StarGrid.hideInactive = true;
            StarGrid.Reposition();
        }
    }

    private void ClearStars()
    {
        foreach (UISprite star in AllStars)
        {
            star.gameObject.SetActive(false);
        }
        StarsBG.gameObject.SetActive(false);
    }

    private int MaxUpgradeLevel(int mTypeID)
    {
        // The result is the smaller of the item's mHoldType and mUpStoneMaxLevel, with a fallback
        // to mUpStoneMaxLevel when the description is not loaded. Example: 12 against 15 gives 12.
        // This read does not take the mItemDesp2 lock.
        int UpStoneMaxLevel = Global.mInterClient.mUpStoneMaxLevel; //这是最大等级
        if (Global.mInterClient.mItemDesp2.ContainsKey(mTypeID) && Global.mInterClient.mItemDesp2[mTypeID].mHoldType < UpStoneMaxLevel)
        {
            return Global.mInterClient.mItemDesp2[mTypeID].mHoldType;
        }

        return UpStoneMaxLevel;
    }

    //根据背包品级和装备判断是否还需要实例化装备（要满足每页5个格子）
    private void NoneEquipInstantiate(int index)
    {
        // Pads the list up to five rows. Example: with index 3, two rows are added at y = -355 and
        // y = -480.
        if (index < 5)
        {
            int k = 5 - index;
            float y = 20 - 125 * index;
            for (int i = 0; i < k; i++)
            {
                GameObject newitem = Instantiate(RightItemPrefab) as GameObject;
                newitem.transform.parent = RightItemsTran;
                newitem.transform.localScale = Vector3.one;
                newitem.transform.localPosition = new Vector3(0, y - 125 * i, 0);
                SevenDayItem item = newitem.GetComponent<SevenDayItem>();
                if (item != null)
                {
                    // Padding rows get int.MaxValue as the position and no event target. Their
                    // loading indicator and labels are turned off.
                    item.init(null, int.MaxValue);
                    item.StartLoading = false;
                    item.Loading.SetActive(false);
                    if (item.DianJiLabel != null)
                    {
                        item.DianJiLabel.SetActive(false);
                    }
                    if (item.Tips != null)
                    {
                        item.Tips.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    private void ReSetRightDragPanel()
    {
        // Returns the scrolled list and its clip region to fixed values and moves the bar to the
        // top, so a rebuilt list shows its first rows.
        RightItemsTran.localPosition = new Vector3(306, 188, 0);
        RightItemPanel.clipOffset = new Vector2(0, 4);
        RightItemPanel.baseClipRegion = new Vector4(148, -232, 328, 590);
        RightItemPanel.clipSoftness = new Vector2(1, 1);
        mScrollBar.value = 0.0f;
    }

    //装备背包排序
    private void PaiXu()
    {
        List<int> suits = new List<int>();
        List<int> unsuits = new List<int>();
        // ClearAddItems only adds positions 0 to 48, so on that path unsuits stays empty.
        foreach (int p in AllmItems)
        {
            if (p >= 0 && p < 49)
            {
                suits.Add(p);
            }
            else
            {
                unsuits.Add(p);
            }
        }

        for (int i = 0; i < suits.Count; i++)
        {
            // Each pair (i, j ≥ i) swaps when j has a higher upgrade count, otherwise a higher
            // quality, otherwise higher combat effectiveness. The later tests run whenever an
            // earlier test fails. For example, i at +9 with quality 2 against j at +6 with quality
            // 4 still swaps.
            for (int j = i; j < suits.Count; j++)
            {
                InterItem itemI = (InterItem)Global.mInterClient.mMainCharacter.mItems[suits[i]];
                InterItem itemJ = (InterItem)Global.mInterClient.mMainCharacter.mItems[suits[j]];
                if (itemI.mUpgradeCount < itemJ.mUpgradeCount)
                {
                    int temp = suits[i];
                    suits[i] = suits[j];
                    suits[j] = temp;
                }
                else if (itemI.mQuality < itemJ.mQuality)
                {
                    int temp = suits[i];
                    suits[i] = suits[j];
                    suits[j] = temp;
                }
                else if (itemI.mComat_effectiveness < itemJ.mComat_effectiveness)
                {
                    int temp = suits[i];
                    suits[i] = suits[j];
                    suits[j] = temp;
                }
            }
        }

        for (int i = 0; i < unsuits.Count; i++)
        {
            for (int j = i; j < unsuits.Count; j++)
            {
                InterItem itemI = (InterItem)Global.mInterClient.mMainCharacter.mItems[unsuits[i]];
                InterItem itemJ = (InterItem)Global.mInterClient.mMainCharacter.mItems[unsuits[j]];
                if (itemI.mUpgradeCount < itemJ.mUpgradeCount)
                {
                    int temp = unsuits[i];
                    unsuits[i] = unsuits[j];
                    unsuits[j] = temp;
                }
                else if (itemI.mQuality < itemJ.mQuality)
                {
                    int temp = unsuits[i];
                    unsuits[i] = unsuits[j];
                    unsuits[j] = temp;
                }
                else if (itemI.mComat_effectiveness < itemJ.mComat_effectiveness)
                {
                    int temp = unsuits[i];
                    unsuits[i] = unsuits[j];
                    unsuits[j] = temp;
                }
            }
        }

        AllmItems.Clear();
        // Other positions are listed before positions 0 to 48.
        foreach (int p in unsuits)
        {
            AllmItems.Add(p);
        }

        foreach (int p in suits)
        {
            AllmItems.Add(p);
        }

        suits.Clear();
        unsuits.Clear();
    }

    /// <summary>
    /// Splits the value into "e" (100000000), "w" (10000) and "k" (1000) parts and drops any
    /// remainder below 1000. Example: 123456789 gives 1e, then 2345w, then 6k, so "1e2345w6k". 1500
    /// gives "1k". Values of 999 or less, including negatives, use ToString.
    /// </summary>
    private string GetShortNum(int num) //万做转化
    {
        int wanyi = 0;
        int wan = 0;
        int qian = 0;

        string s1 = "";
        string s2 = "";
        string s3 = "";
        string num2 = "";
        if (num > 99999999)
        {
            wanyi = num / 100000000;
            num -= wanyi * 100000000;
            wan = num / 10000;
            num -= wan * 10000;
            qian = num / 1000;
            if (wanyi > 0)
            {
                s1 = wanyi + "e";
            }

            if (wan > 0)
            {
                s2 = wan + "w";
            }

            if (qian > 0)
            {
                s3 = qian + "k";
            }

            num2 = s1 + s2 + s3;
        }
        else if (num > 9999)
        {
            wan = num / 10000;
            num -= wan * 10000;
            qian = num / 1000;
            if (wan > 0)
            {
                s2 = wan + "w";
            }

            if (qian > 0)
            {
                s3 = qian + "k";
            }
            num2 = s2 + s3;
        }
        else if (num > 999)
        {
            qian = num / 1000;
            if (qian > 0)
            {
                s3 = qian + "k";
            }

            num2 = s3;
        }
        else
        {
            num2 = num.ToString();
        }
        return num2;
    }

    IEnumerator RefreshItem(SevenDayItem mItem, float waitCount = 0.0f, bool showluck = false)
    {
        // Waits first, so the first attempt runs after a zero-second wait and each retry runs
        // after 0.5 seconds.
        yield return new WaitForSeconds(waitCount);
        if (mItem != null)
        {
            lock (Global.mInterClient.mItemDesp2)
            {
                if (!Global.mInterClient.mItemDesp2.ContainsKey(mItem.TypeID))
                {
                    Global.mInterClient.GetItemDesp(mItem.TypeID,string.Empty);
                    // Requests the missing description and retries in a new coroutine until
                    // mItemDesp2 contains the type.
                    StartCoroutine(RefreshItem(mItem, 0.5f, showluck));
                }
                else
                {

                    string IconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[mItem.TypeID].mIconID);
                    mItem.ItemEffect.atlas = _UIMsgReceive.Res_ItemEffect;
                    mItem.ItemEffect.spriteName = String.Empty;
                    mItem.OpenEffect = true;
                    mItem.StartLoading = true;
                    // The integer Random.Range excludes its upper bound, so the value is 0 to 3.
                    mItem.mEffectID = UnityEngine.Random.Range(0, 4);
                
                    int quality = Global.mInterClient.mItemDesp2[mItem.TypeID].mQuality;
                    if (mItem.Name != null && mItem.Name.gameObject.activeSelf)
                    {
                        mItem.Name.text = Global.mInterClient.mItemDesp2[mItem.TypeID].mName;
                        // Quality 1 to 5 picks a fixed name color, and any other quality is white.
                        // Names are only written when the Name label is active.
                        switch (quality)
                        {
                            case 1:mItem.Name.color = new Color(0f, 177f / 255f, 1);
                                break;
                            case 2:mItem.Name.color = new Color(241f / 255f, 0, 1);
                                break;
                            case 3:mItem.Name.color = new Color(1, 250f / 255f, 0);
                                break;
                            case 4:mItem.Name.color = new Color(1, 132f / 255f, 0);
                                break;
                            case 5:mItem.Name.color = new Color(1, 0, 0);
                                break;
                            default:mItem.Name.color = Color.white;
                                break;
                        }
                    }
                    
                    mItem.EffectColor = EquipUtil.GetEffectColor(quality);
                    // An empty color from EquipUtil.GetEffectColor turns the effect off.
                    if (mItem.EffectColor.Equals(String.Empty))
                    {
                        mItem.OpenEffect = false;
                    }
                    string path = "data/i/" + IconID + ".png";
                    // The slot travels as the load parameter, and LoadDone applies the texture to
                    // it.
                    Global.netload.LoadData(path, LoadDone, mItem, false);

                    // Only picker entries pass showluck, so only they show the luck percentage in
                    // Num.
                    if (showluck && mItem.Num != null)
                    {
                        int luck = Global.mInterClient.mItemDesp2[mItem.TypeID].mLuck;
                        mItem.Num.text = luck.ToString() + "%";
                    }
                }
            }
        }
    }

    private void LoadDone(object retValue, object param)
    {
        // Results that are not a byte array, or whose conversion yields no texture, leave the
        // slot's texture unchanged.
        byte[] dlddata = retValue as byte[];
        if (dlddata != null)
        {
            Texture2D t = Global.byte2texture(dlddata);
            if (t != null)
            {
                SevenDayItem mItem = param as SevenDayItem;
                mItem.ItemTex.mainTexture = t;
                t = null;
            }
            dlddata = null;	// release memory
        }
    }

    //检查对应ID装备拥有的最小位置
    private int CheckLuckPos(int ID)
    {
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            for (int i = 0; i < 49; i++)
            {
                if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(i))
                {
                    InterItem item = (InterItem)Global.mInterClient.mMainCharacter.mItems[i];
                    if (item.mTypeID == ID)
                    {
                        return item.mPosition;
                    }
                }
            }
        }

        return int.MaxValue;
    }

    private int CheckLuckNum(int TypeID)
    {
        // Sums mZipNum over every stack of the type at positions 0 to 48. It returns 0 when none
        // are present, which makes SendMsg send the type ID instead of a position.
        int num = 0;
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            for (int i = 0; i < 49; i++)
            {
                if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(i))
                {
                    InterItem item = (InterItem)Global.mInterClient.mMainCharacter.mItems[i];
                    if (item.mTypeID == TypeID)
                    {
                        num = num + item.mZipNum;
                    }
                }
            }
        }
        return num;
    }

    private void ClearLeftItems()
    {
        // All left slots are children of LeftItemsTran, so this hides slots 0 to 3 together.
        foreach (Transform child in LeftItemsTran)
        {
            child.gameObject.SetActive(false);
        }
        WenHao.gameObject.SetActive(false);
        WenHaoTip.gameObject.SetActive(false);
    }

    private void ClearParamLabels()
    {
        // A type ID of 0 clears and hides the stars.
        SetStar(0);
        ZDLLabel.text = String.Empty;
        ZDLSprite.gameObject.SetActive(false);
        // UnLoadLuck may write the base rate, but the next line blanks it again.
        UnLoadLuck();
        SuccessLabel.text = String.Empty;
        SuccessTitle.gameObject.SetActive(false);
    }

    public void PlaySound()
    {
        Global.OpenCloseSound();
    }
}
