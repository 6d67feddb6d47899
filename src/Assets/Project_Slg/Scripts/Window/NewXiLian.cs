/*
 * Drives an equipment washing screen: a list of washable items on the right, the selected item
 * with its material costs on the left, and rows of attributes that can be re-rolled. Server
 * replies come in through OnNpcTalkWindow and are routed by talk id. Id 100 stores the material
 * list and rebuilds the right-hand list through ClearAddItems, which filters and sorts the items
 * (PaiXu), adds rows and auto-selects the first one. Selecting a row (Item_Click) fills
 * SelectedItems slot 0 through CreatMain and slots 1 onward through CreatCaiLiao, and CreatMain
 * fills the attribute rows through CreatParam. XiLian_Click sends the wash request and blocks
 * further clicks until the talk id 1 reply runs WashResule.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AFEngine;
using InterMsg;

public class NewXiLian : MonoBehaviour {
    /// <summary>
    /// Slot 0 holds the main item built by CreatMain, and slots from 1 on hold materials built by
    /// CreatCaiLiao. Slots are created once, reused on later selections, and hidden by
    /// HideLeftItem.
    /// </summary>
    public List<SevenDayItem> SelectedItems = new List<SevenDayItem>();//选中的物品 里面包含旁边一次选中的物品
    public UIGrid CaiLiaoGrid;
    public UIGrid ParamGrid;
    public UILabel NeedYuanBao;
    public UILabel ZDLLabel;
    public UILabel CanPrayLabel;
    public Transform MainItemTran;
    public Transform CaiLiaoTran;
    public Transform RightItemsTran;
    public Transform ParamTran;
    /// <summary>
    /// Attribute rows, grown lazily to MaxType entries and reused. XiLian_Click reads their
    /// isLocked and mLevel values.
    /// </summary>
    public List<XiLianParam> mParams = new List<XiLianParam>();
    public UIScrollBar mScrollBar;
    public GameObject RightItemPrefab;
    public GameObject LeftItemPrefab;
    public GameObject ParamPrefab;
    public GameObject SelectedEffect;
    public GameObject ParamTitle;

    /// <summary>
    /// Item currently chosen for washing. CreatMain sets it only when the clicked position is in
    /// AllmItems, and ClearAddItems resets it to null.
    /// </summary>
    private InterMsg.InterItem MainItem = null;
    /// <summary>
    /// Number of attribute rows CreatParam fills on every call.
    /// </summary>
    private int MaxType = 4;
    /// <summary>
    /// Unlocked rows whose mLevel is at or above this value make XiLian_Click ask for confirmation.
    /// GetTipParam can overwrite it.
    /// </summary>
    private int TipStarLevel = 8;
    /// <summary>
    /// Cleared after XiLian_Click sends a request and set again by WashResule, so clicks made while
    /// a reply is pending are ignored.
    /// </summary>
    private bool CouldClick = true;
    /// <summary>
    /// Default confirmation text, replaced by GetTipParam. The bracket tags are NGUI colour markup.
    /// </summary>
    private string TipDesp = "装备有[ff0000]高星属性未锁定[-]，是否继续？";
    private UIPanel RightItemPanel = null;//右侧Panel
    /// <summary>
    /// Material requirements in the form type ID, then x, then count, taken from the talk id 100
    /// reply.
    /// </summary>
    private List<string> NeedItemParam = new List<string>();
    /// <summary>
    /// Item dictionary keys (positions) of washable items; after PaiXu their order is the display
    /// order of the rows.
    /// </summary>
    private List<int> AllmItems = new List<int>();

    void Awake()
    {
        // The listener is added here and removed in OnDestroy, so replies are handled only while
        // this window exists.
        MsgDispatch.AddListener((int)EventType.NpcTalkWindow, OnNpcTalkWindow);
        // Sends the opening request; the replies reach OnNpcTalkWindow.
        Global.mInterClient.IconTalk("PrayEquipt", string.Empty, "100");
    }

    void Start() {
        // The handle size is fixed here rather than derived from the number of rows.
        mScrollBar.barSize = 0.081633f;
        mScrollBar.Velvovan_IsChange = true;
        // Cached for ReSetRightDragPanel, which rewrites its clip region.
        RightItemPanel = RightItemsTran.GetComponent<UIPanel>();
        // Stays hidden until Item_Click builds at least one material slot.
        ParamTitle.SetActive(false);
    }

    void OnDestroy() {
        MsgDispatch.RemoveListener((int)EventType.NpcTalkWindow, OnNpcTalkWindow);
    }

    private void OnNpcTalkWindow(object param)
    {
        // The payload must hold the keys windowid, talkid and msg with int, int and string values;
        // a missing key or another type throws.
        Dictionary<object, object> p_table = (Dictionary<object, object>)param;
        int windowId = (int)p_table["windowid"];
        int talk_id = (int)p_table["talkid"];
        string talk_msg = (string)p_table["msg"];
        // Replies for other windows and unknown talk ids are ignored.
        if (windowId == (int)WindowID.WindowID_Prayequipt) {
            switch (talk_id) {
                case 0:
                    ShowYuanBao(talk_msg);
                    break;
                case 1:
                    WashResule();
                    break;
                case 2:
                    GetTipParam(talk_msg);
                    break;
                case 100:
                     NeedParam(talk_msg);
                    break;
            }
        }
    }

    void NeedParam(string msg) {
        // Only the text before the first '?' is used. For example, "1001x2,19000x500," gives the
        // entries "1001x2" and "19000x500", and the empty piece after the trailing comma is
        // dropped.
        string m_param = msg.Split('?')[0];
        string[] m_NeedParam = m_param.Split(',');
        NeedItemParam.Clear();
        for (int i = 0; i < m_NeedParam.Length; i++) {
            if (!string.IsNullOrEmpty(m_NeedParam[i])) {
                NeedItemParam.Add(m_NeedParam[i]);
            }
        }
        // Runs after NeedItemParam is filled, because ClearAddItems auto-clicks the first row and
        // Item_Click reads NeedItemParam to build the material slots.
        ClearAddItems();
    }

    /// <summary>
    /// 根据消息得到弹出提示的参数
    /// </summary>
    void GetTipParam(string msg) {
        // For example, "8_text?..." becomes "8_text", so TipStarLevel is 8 and TipDesp is "text".
        // Without an underscore both keep their previous values.
        msg = msg.Split('?')[0];
        if (msg.Contains("_")) {
            string[] mTipStr = msg.Split('_');//前面是限制数字及星星，后面是提示文本
            if (mTipStr.Length > 0) {
                // If the number fails to parse, TryParse writes 0, so every unlocked row would
                // reach the threshold.
                int.TryParse(mTipStr[0], out TipStarLevel);
                if (mTipStr.Length > 1) {
                    // Only the second piece is kept; any text after a second underscore is
                    // dropped.
                    TipDesp = mTipStr[1];
                }
            }
        }

    }//根据消息得到弹出提示的参数

    /// <summary>
    /// 显示要花费多少元宝
    /// </summary>
    void ShowYuanBao(string msg) {
        msg = msg.Split('?')[0];
        int mNum = 0;
        // A positive integer shows the cost panel (the label's parent) with the raw text. Zero, a
        // negative value or text that is not a number hides the panel.
        if (int.TryParse(msg,out mNum) && mNum>0) {
            NeedYuanBao.transform.parent.gameObject.SetActive(true);
            NeedYuanBao.text = msg;
        } else {
            NeedYuanBao.transform.parent.gameObject.SetActive(false);
        }
    }//显示要花费多少元宝

    /// <summary>
    /// 点击洗炼后的结果
    /// </summary>
    void WashResule() {
        // The reply to a wash request re-enables XiLian_Click.
        CouldClick = true;
        // Passing false keeps the current lock state of each row while the attribute values are
        // redrawn.
        CreatParam(false);
        // Material slots are redrawn so the owned counts reflect what was consumed. Numbering
        // starts at 1 because slot 0 is the main item.
        int m_Index = 1;
        foreach (string m_item in NeedItemParam) {
            if (m_item.Contains("x")) {
                int mTypeID = 0;
                // "1001x2" gives type 1001 and need 2. Entries without an 'x' are skipped, and a
                // part that fails to parse becomes 0.
                int.TryParse(m_item.Split('x')[0], out mTypeID);
                int mNeedNum = 0;
                int.TryParse(m_item.Split('x')[1], out mNeedNum);
                CreatCaiLiao(m_Index, mTypeID, mNeedNum);
                m_Index++;
            }
        }
    }

    /// <summary>
    /// 点击左侧物品
    /// </summary>
    public void mItem_Click() {
        if (MainItem == null) {
            return;
        }
        // Shows the tip panel for the selected item; does nothing before a selection exists.
        ItemTipPanel.Instance.Init(MainItem);
    }//点击左侧物品

    /// <summary>
    /// 洗炼按钮
    /// </summary>
    public void XiLian_Click() {
        // Ignored while a wash request is waiting for its reply.
        if (!CouldClick) {
            return;
        }
        if (MainItem == null) {
            Global.Alert("请先选择要洗炼的装备");
            return;
        }
        // An empty mParams list also counts as all locked and produces the alert.
        bool mClean = true;
        foreach (XiLianParam mMpara in mParams) {
            if (!mMpara.isLocked) {
                mClean = false;
                break;
            }
        }
        if (mClean) {
            Global.Alert("所有属性均被锁定，无法洗炼");
            return;
        }
        bool mNeedTip = false;
        // For example, with TipStarLevel 8, an unlocked row at level 9 needs confirmation, while a
        // locked row at level 9 does not.
        foreach (XiLianParam mPara in mParams) {
            if (mPara.mLevel >= TipStarLevel && !mPara.isLocked) {
                mNeedTip = true;
                break;
            }
        }
        if (mNeedTip) {
            //弹出提示窗口
            ConfirmWindowParam param;
            param = new ConfirmWindowParam();
            param.windowTitle = "小提示";
            param.text = TipDesp;
            param.enterTitle = "继续";
            param.closeTitle = "取消";
            // The confirm dialog calls OneKeyLock with the user's choice.
            param.clickbutton = this.OneKeyLock;
            MsgDispatch.SendMsg((int)EventType.UIConfirmSureCancle, param);
            return;
        }
        // The item's position identifies it in the request.
        Global.mInterClient.EquipPrayerUpgrade(this.MainItem.mPosition);
        CouldClick = false;
    }//洗炼按钮

    /// <summary>
    /// Sends the wash request only when the dialog is confirmed. MainItem is checked again because
    /// ClearAddItems can null it while the dialog is open.
    /// </summary>
    private void OneKeyLock(bool result) {
        if (result) {
            if(MainItem!=null)
                Global.mInterClient.EquipPrayerUpgrade(this.MainItem.mPosition);
        }
    }

    /// <summary>
    /// 帮助或者返回
    /// </summary>
    public void HelpOrBack_Click() {
        string mallHelpTitle = "洗炼规则";
        string mallHelpMsg = "1.【高级装备】可通过【洗炼】得到额外属性。\n"
                                  + "2.每件装备最多可以保留4条属性，每次洗炼可以获得最多4条属性。\n"
                                  + "3.属性有星级，星级越高，增加的属性越多，洗出的概率越低，装备的品质决定能洗出的星级上限。\n"
                                  + "4.洗炼需要消耗一定的材料和金币，点击【洗炼】按钮开始洗炼。\n"
                                  + "5.可以锁定需要的属性，已锁定的属性洗炼时不会变化，上锁会消耗元宝，上锁的数量越多，消耗的元宝越多。\n";
        PubHelp.Instance.ShowHelp(mallHelpTitle, mallHelpMsg, 98, "Default", 792, 412);
    }

    /// <summary>
    /// 点击每个物品
    /// </summary>
    void Item_Click(GameObject obj) {
        // Objects without a SevenDayItem component are ignored.
        SevenDayItem mDay = obj.GetComponent<SevenDayItem>();
        if (mDay != null) {
            //选中效果位置
            SelectedEffect.transform.parent = obj.transform.parent;
            SelectedEffect.transform.localPosition =  new Vector3(SelectedEffect.transform.localPosition.x, obj.transform.localPosition.y, SelectedEffect.transform.localPosition.z);
            SelectedEffect.SetActive(true);
            // Clicking the already selected item (same type and position) only moves the
            // highlight, with no rebuild and no new request.
            if (MainItem != null && MainItem.mTypeID == mDay.TypeID && MainItem.mPosition == mDay.Pos) {
                return;
            }
            // Every slot and row is hidden first; CreatMain and CreatCaiLiao reactivate only the
            // ones this item needs, so leftover slots stay hidden.
            HideLeftItem();
            CreatMain(mDay);
            int m_Index = 1;
            foreach (string m_item in NeedItemParam) {
                if (m_item.Contains("x")) {
                    int mTypeID = 0;
                    int.TryParse(m_item.Split('x')[0], out mTypeID);
                    int mNeedNum = 0;
                    int.TryParse(m_item.Split('x')[1], out mNeedNum);
                    CreatCaiLiao(m_Index, mTypeID, mNeedNum);
                    m_Index++;
                }
            }
            // m_Index above 1 means at least one material entry was built.
            if (m_Index > 1) {
                ParamTitle.SetActive(true);
                // Invoke calls the method by its name string, so renaming GridCaiLiao silently
                // stops the reposition. The delay lets the new slots exist before the grid lays
                // them out.
                Invoke("GridCaiLiao", 0.1f);
            }

        }
    }//点击每个物品

    /// <summary>
    /// 点击食材触发弹出提示
    /// </summary>
    void Selected_Click(GameObject obj) {
        // A material slot shows a tip by type ID alone, since it has no item instance.
        SevenDayItem mDay = obj.GetComponent<SevenDayItem>();
        if (mDay != null) {
            ItemTipPanel.Instance.Init(null, mDay.TypeID);
        } else {
            return;
        }
    }//点击食材触发弹出提示

    /// <summary>
    /// 新生成一个物品在左侧
    /// </summary>
    void CreatMain(SevenDayItem item) {
        // Slot 0 is created the first time only and then reused.
        if (SelectedItems.Count < 1) {
            GameObject mRightItem = (GameObject)Instantiate(LeftItemPrefab);
            mRightItem.transform.parent = MainItemTran;
            mRightItem.transform.localScale = Vector3.one;
            mRightItem.transform.localPosition = Vector3.zero;
            SevenDayItem mSevenDayItem = mRightItem.GetComponent<SevenDayItem>();
            SelectedItems.Add(mSevenDayItem);
            SelectedItems[0] = mSevenDayItem;
        }
        SelectedItems[0].gameObject.SetActive(true);
        SelectedItems[0].TypeID = item.TypeID;
        SelectedItems[0].Pos = item.Pos;
        // The slot is initialised with this window and the item's position.
        SelectedItems[0].init(this.gameObject, item.Pos);
        // The main slot hides its background, tip, count and name, leaving the icon and the
        // upgrade text.
        if (SelectedItems[0].ItemBG != null) {
            SelectedItems[0].ItemBG.gameObject.SetActive(false);
        }
        if (SelectedItems[0].Tips != null)
        {
            SelectedItems[0].Tips.gameObject.SetActive(false);
        }
        if (SelectedItems[0].Num != null) {
            SelectedItems[0].Num.gameObject.SetActive(false);
        }
        if (SelectedItems[0].Name != null) {
            SelectedItems[0].Name.gameObject.SetActive(false);
        }

        // MainItem changes only when the clicked position is one of the listed washable items.
        foreach (int pos in AllmItems)
        {

            if (pos == item.Pos)
            {
                MainItem = (InterItem)Global.mInterClient.mMainCharacter.mItems[pos];
                // Asks the server about this item with the extra argument 5. The cost panel stays
                // hidden until a talk id 0 reply shows it.
                Global.mInterClient.EquipPrayerUpgrade(MainItem.mPosition, 5);
                NeedYuanBao.transform.parent.gameObject.SetActive(false);
                // The default resetlock of true resets locks for the newly chosen item.
                CreatParam();
                break;
            }
        }
        if (SelectedItems[0].UpGradeCount != null) {
            // For example, mUpgradeCount 3 shows "+3" at size 26. Otherwise the text is cleared so
            // the previous item's value does not remain.
            if (MainItem != null && MainItem.mUpgradeCount > 0) {
                SelectedItems[0].UpGradeCount.fontSize = 26;
                SelectedItems[0].UpGradeCount.text = "+" + MainItem.mUpgradeCount;
            } else {
                SelectedItems[0].UpGradeCount.text = "";
            }
        }
        // The icon is filled asynchronously by RefreshItem.
        StartCoroutine(RefreshItem(SelectedItems[0]));


    }//新生成一个物品在左侧

    /// <summary>
    /// 属性参数
    /// </summary>
    void CreatParam(bool resetlock = true) {

        if (MainItem != null) {
            // The shared description dictionary is locked while it is read, as every other access
            // in this class does. If the description is not cached yet, the label keeps its old
            // text.
            lock (Global.mInterClient.mItemDesp2) {
                if (Global.mInterClient.mItemDesp2.ContainsKey(this.MainItem.mTypeID)) {
                    CanPrayLabel.text = "(各属性最高可洗炼至" + Global.mInterClient.mItemDesp2[MainItem.mTypeID].mCanPray + "星)";
                }
            }
            this.ZDLLabel.text = MainItem.mComat_effectiveness.ToString();
            // Always fills MaxType rows, creating any that are missing; SetParam receives the row
            // index i.
            for (int i = 0; i < MaxType; i++) {
                if (mParams.Count < i + 1) {
                    GameObject mRightItem = (GameObject)Instantiate(ParamPrefab);
                    mRightItem.transform.parent = ParamTran;
                    mRightItem.transform.localScale = Vector3.one;
                    mRightItem.transform.localPosition = Vector3.zero;
                    XiLianParam mPara = mRightItem.GetComponent<XiLianParam>();
                    mParams.Add(mPara);
                    mParams[i] = mPara;
                }
                mParams[i].gameObject.SetActive(true);
                mParams[i].SetParam(i, MainItem, resetlock);
            }
            // This delayed reposition is also called by its name string.
            Invoke("GridParam", 0.1f);
        }

    }//属性参数

    
    /// <summary>
    /// The appended slot lands at mIndex only when callers pass consecutive indexes starting at 1
    /// after slot 0 exists, as Item_Click and WashResule do. Otherwise the indexer throws.
    /// </summary>
    void CreatCaiLiao(int mIndex, int TypeID, int NeedNum) {
        if (SelectedItems.Count < mIndex + 1) {
            GameObject mRightItem = (GameObject)Instantiate(LeftItemPrefab);
            mRightItem.transform.parent = CaiLiaoTran;
            mRightItem.transform.localScale = Vector3.one;
            mRightItem.transform.localPosition = Vector3.zero;
            SevenDayItem mSevenDayItem = mRightItem.GetComponent<SevenDayItem>();
            SelectedItems.Add(mSevenDayItem);
            SelectedItems[mIndex] = mSevenDayItem;
        }
        SelectedItems[mIndex].gameObject.SetActive(true);
        SelectedItems[mIndex].TypeID = TypeID;
        // int.MaxValue marks a slot with no inventory position, as for the blank rows in
        // NoneEquipInstantiate.
        SelectedItems[mIndex].Pos = int.MaxValue;
        SelectedItems[mIndex].init(this.gameObject, int.MaxValue);
        if (SelectedItems[mIndex].ItemBG != null) {
            SelectedItems[mIndex].ItemBG.gameObject.SetActive(true);
        }
        if (SelectedItems[mIndex].Tips != null) {
            SelectedItems[mIndex].Tips.gameObject.SetActive(false);
        }
        if (SelectedItems[mIndex].UpGradeCount != null) {
            SelectedItems[mIndex].UpGradeCount.gameObject.SetActive(false);
        }
        if (SelectedItems[mIndex].Name != null) {
            SelectedItems[mIndex].Name.gameObject.SetActive(false);
        }
        if (SelectedItems[mIndex].Num != null) {
            int mMyNum = 0;
            // These four type IDs read character fields instead of counting bag items: 19000 and
            // 19007 read mGameMoney, and 19008 and 19009 read mVCoin plus mVCoinBind.
            if (TypeID == 19000 || TypeID == 19007 || TypeID == 19008 || TypeID == 19009) {
                if (TypeID == 19000 || TypeID == 19007) {
                    mMyNum = Global.mInterClient.mMainCharacter.mGameMoney;
                }
                if (TypeID == 19008 || TypeID == 19009) {
                    mMyNum = Global.mInterClient.mMainCharacter.mVCoin + Global.mInterClient.mMainCharacter.mVCoinBind;
                }
            } else {
                mMyNum = GetItemNum(TypeID);
            }
            string str = "[ffffff]";
            // White when enough is owned and red when short. For example, owning 12000 with a need
            // of 5000 shows "[ffffff]1w2k[-]/5k".
            if (mMyNum < NeedNum) {
                str = "[ff0000]";
            }
            SelectedItems[mIndex].Num.text = str + GetShortNum(mMyNum) + "[-]/" + GetShortNum(NeedNum);
            // The count label is moved to a fixed offset inside the slot.
            SelectedItems[mIndex].Num.transform.localPosition = new Vector3(40, -46, 0);
        }
        StartCoroutine(RefreshItem(SelectedItems[mIndex]));
    }

    /// <summary>
    /// 材料重置位置
    /// </summary>
    void GridCaiLiao() {
        CaiLiaoGrid.Reposition();
    }//材料重置位置

    /// <summary>
    /// 属性重置位置
    /// </summary>
    void GridParam() {
        ParamGrid.Reposition();
    }//属性重置位置

    /// <summary>
    /// 清除所有新增加物品
    /// </summary>
    void ClearAddItems() {
        // Removes every row except a child named "Selected". Destroy takes effect at the end of
        // the frame, so the old rows still exist while the new ones are added.
        foreach (Transform item in RightItemsTran) {
            if (item.name != "Selected") {
                Destroy(item.gameObject);
            }
        }
        this.ZDLLabel.text = "";
        this.CanPrayLabel.text = "";
        SelectedEffect.SetActive(false);
        // The selection is dropped here and set again when the first new row is auto-clicked.
        MainItem = null;
        AllmItems.Clear();
        // Both shared dictionaries are held while filtering, the items dictionary first and then
        // the descriptions.
        lock (Global.mInterClient.mMainCharacter.mItems)
        {

            lock (Global.mInterClient.mItemDesp2)
            {

                foreach (InterItem i in Global.mInterClient.mMainCharacter.mItems.Values)
                {
                    // An item becomes a row only if its position is one of these listed values and
                    // its description is already cached with mCanPray above zero. Items without a
                    // cached description are left out.
                    if (i.mPosition == -22
                        || i.mPosition == -20
                        || i.mPosition == -18
                        || i.mPosition == -14
                        || i.mPosition == -13
                        || i.mPosition == -12
                        || i.mPosition == -11
                        || i.mPosition == -10
                        || i.mPosition == -8
                        || i.mPosition == -6
                        || i.mPosition == -4
                        )
                    {
                        if (Global.mInterClient.mItemDesp2.ContainsKey(i.mTypeID))
                        {
                            InterItemDef def = Global.mInterClient.mItemDesp2[i.mTypeID];
                            if (def.mCanPray > 0)
                            {
                                AllmItems.Add(i.mPosition);
                            }
                        }
                    }
                }

            }
        }
        // Sorting comes before instantiation, so the row order follows AllmItems.
        PaiXu();
        int Index = 0;
        foreach (var index in AllmItems) {
            GameObject mRightItem = (GameObject)Instantiate(RightItemPrefab);
            mRightItem.transform.parent = RightItemsTran;
            mRightItem.transform.localScale = Vector3.one;
            // Rows are stacked 125 units apart downward, so the third row sits at y -250.
            mRightItem.transform.localPosition = new Vector3(0, -125 * Index, 0);
            Index++;
            SevenDayItem mSevenDayItem = mRightItem.GetComponent<SevenDayItem>();
            if (mSevenDayItem != null) {
                InterItem item = (InterItem)Global.mInterClient.mMainCharacter.mItems[index];
                mSevenDayItem.TypeID = item.mTypeID;
                mSevenDayItem.Pos = item.mPosition;
                // The position passed here is the same dictionary key stored in AllmItems.
                mSevenDayItem.init(this.gameObject, index);
                if (item.mUpgradeCount > 0 && mSevenDayItem.UpGradeCount != null) {
                    mSevenDayItem.UpGradeCount.fontSize = 26;
                    mSevenDayItem.UpGradeCount.text = "+" + item.mUpgradeCount;
                }
                if (mSevenDayItem.Tips != null) {
                    // Positions 0 to 48 count as bag slots, matching PaiXu and GetItemNum.
                    // Equipped items have their marker hidden.
                    if (item.mPosition >= 0 && item.mPosition <= 48) {//背包
                        mSevenDayItem.Tips.spriteName = "beibao";
                    } else {
                        mSevenDayItem.Tips.spriteName = "shenshang";
                        mSevenDayItem.Tips.gameObject.SetActive(false);
                    }
                    mSevenDayItem.Tips.MakePixelPerfect();
                }
                if (mSevenDayItem.Name != null) {
                    mSevenDayItem.Name.gameObject.SetActive(true);
                }
                StartCoroutine(RefreshItem(mSevenDayItem));
                // Index is already incremented at this point, so 1 means the first row. Clicking
                // it builds the main slot, materials and attribute rows.
                if (Index == 1) {
                    Item_Click(mRightItem);
                }
            }
        }
        // The list is padded to five rows with blanks.
        NoneEquipInstantiate(Index);
        // The scroll position is reset so the rebuilt list shows from its first row.
        ReSetRightDragPanel();
    }//清除所有新增加物品

    /// <summary>
    /// 当没有足够多的物品时，实例化空位置的物品
    /// </summary>
    void NoneEquipInstantiate(int index) {
        // For example, 2 real rows give 3 blanks at y -250, -375 and -500. With five or more real
        // rows nothing is added.
        if (index < 5) {
            int indexWeSeek = 5 - index;
            float nowY = -125 * index;
            for (int i = 0; i < indexWeSeek; i++) {
                GameObject mRightItem = (GameObject)Instantiate(RightItemPrefab);
                mRightItem.transform.parent = RightItemsTran;
                mRightItem.transform.localScale = Vector3.one;
                mRightItem.transform.localPosition = new Vector3(0, nowY - 125 * i, 0);
                SevenDayItem mSevenDayItem = mRightItem.GetComponent<SevenDayItem>();
                if (mSevenDayItem != null) {
                    // Blank rows get no window object and no position, and their loading indicator
                    // is turned off.
                    mSevenDayItem.init(null, int.MaxValue);
                    mSevenDayItem.StartLoading = false;
                    mSevenDayItem.Loading.SetActive(false);
                    if (mSevenDayItem.DianJiLabel != null) {
                        mSevenDayItem.DianJiLabel.SetActive(false);
                    }
                    if (mSevenDayItem.Tips != null) {
                        mSevenDayItem.Tips.gameObject.SetActive(false);
                    }
                }
            }
        }
    }//当没有足够多的物品时，实例化空位置的物品

    //装备排序
    void PaiXu() {
        //背包装备
        List<int> mBags = new List<int>();
        //穿在身上的装备
        List<int> mEquips = new List<int>();
        // Positions 0 to 48 go to the bag list and all others to the equipped list.
        foreach (int AIndex in AllmItems) {
            if (AIndex >= 0 && AIndex <= 48) {
                mBags.Add(AIndex);
            } else {
                mEquips.Add(AIndex);
            }
        }

        // Compares position i with each later j, re-reading both items each time because swaps
        // change which item sits at i. Upgrade count is tested first, then quality, then combat
        // value. For example, bag items at +0 and +2 are swapped so the +2 item comes first.
        for (int i = 0; i < mBags.Count; i++) {

            for (int j = i; j < mBags.Count; j++) {
                InterItem mItemI = (InterItem)Global.mInterClient.mMainCharacter.mItems[mBags[i]];
                InterItem mItemJ = (InterItem)Global.mInterClient.mMainCharacter.mItems[mBags[j]];
                if (mItemI.mUpgradeCount < mItemJ.mUpgradeCount) {
                    int mIndex = mBags[i];
                    mBags[i] = mBags[j];
                    mBags[j] = mIndex;
                } else if (mItemI.mQuality < mItemJ.mQuality) {
                    int mIndex = mBags[i];
                    mBags[i] = mBags[j];
                    mBags[j] = mIndex;
                } else if (mItemI.mComat_effectiveness < mItemJ.mComat_effectiveness) {
                    int mIndex = mBags[i];
                    mBags[i] = mBags[j];
                    mBags[j] = mIndex;
                }
            }
        }

        for (int i = 0; i < mEquips.Count; i++) {
            for (int j = i; j < mEquips.Count; j++) {
                InterItem mItemI = (InterItem)Global.mInterClient.mMainCharacter.mItems[mEquips[i]];
                InterItem mItemJ = (InterItem)Global.mInterClient.mMainCharacter.mItems[mEquips[j]];
                if (mItemI.mUpgradeCount < mItemJ.mUpgradeCount) {
                    int mIndex = mEquips[i];
                    mEquips[i] = mEquips[j];
                    mEquips[j] = mIndex;
                } else if (mItemI.mQuality < mItemJ.mQuality) {
                    int mIndex = mEquips[i];
                    mEquips[i] = mEquips[j];
                    mEquips[j] = mIndex;
                } else if (mItemI.mComat_effectiveness < mItemJ.mComat_effectiveness) {
                    int mIndex = mEquips[i];
                    mEquips[i] = mEquips[j];
                    mEquips[j] = mIndex;
                }

            }
        }
        // Equipped items are listed before bag items.
        AllmItems.Clear();
        foreach (int mB in mEquips) {
            AllmItems.Add(mB);
        }
        foreach (int mE in mBags) {
            AllmItems.Add(mE);
        }
        mBags.Clear();
        mEquips.Clear();
    }//装备排序

    /// <summary>
    /// 获取物品数量
    /// </summary>
    int GetItemNum(int TypeID) {
        int num = 0;
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            // Adds up the stack counts (mZipNum) of matching items across bag positions 0 to 48;
            // empty positions are skipped. For example, stacks of 3 and 5 give 8.
            for (int i = 0; i <= 48; i++)
            {
                if (Global.mInterClient.mMainCharacter.mItems.ContainsKey((int)i))
                {
                    InterItem item = (InterItem)Global.mInterClient.mMainCharacter.mItems[(int)i];
                    if (item.mTypeID == TypeID)
                    {
                        num += item.mZipNum;
                    }
                }
            }
        }
        return num;
    }//获取物品数量

    //数量过大时缩短名字
    string GetShortNum(int num) {
        int yi = 0;
        int wan = 0;
        int qian = 0;
        // Truncates rather than rounds. For example, 123456789 gives yi 1, wan 2345 and qian 6, so
        // "1e2345w6k", and 1500 gives "1k". Values under 1000 are returned as they are.
        if (num > 99999999) {
            yi = num / 100000000;
            num -= yi * 100000000;

            wan = num / 10000;
            num -= wan * 10000;

            qian = num / 1000;
            return yi + "e" + wan + "w" + qian + "k";

        }if (num > 9999) {
            wan = num / 10000;
            num -= wan * 10000;

            qian = num / 1000;
            return wan + "w" + qian + "k";

        }if (num > 999) {
            qian = num / 1000;
            return "" + qian + "k";
        }
        return "" + num;
    }//数量过大时缩短名字

    //滚动条
    void ReSetRightDragPanel() {
        // Restores the list's fixed starting position, clip offset and clip region, and moves the
        // scrollbar back to its start.
        RightItemsTran.localPosition = new Vector3(306, 188, 0);
        RightItemPanel.clipOffset = new Vector2(0, 4);
        RightItemPanel.baseClipRegion = new Vector4(148, -232, 328, 590);
        RightItemPanel.clipSoftness = new Vector2(1, 1);
        mScrollBar.value = 0;
    }//滚动条

    void HideLeftItem() {
        // Null entries are skipped; every slot and attribute row that exists is deactivated.
        foreach (SevenDayItem mSItem in SelectedItems) {
            if (mSItem != null) {
                mSItem.gameObject.SetActive(false);
            }
        }
        foreach (XiLianParam XiLian in mParams) {
            if (XiLian != null) {
                XiLian.gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// 图标的设置函数
    /// </summary>
    IEnumerator RefreshItem(SevenDayItem mItem, float waitCount = 0) {
        // The first call waits 0 seconds. If the description is not cached, it requests the
        // description and schedules itself again after 0.5 seconds, repeating until the
        // description arrives.
        yield return new WaitForSeconds(waitCount);
        if (mItem != null) {
            lock (Global.mInterClient.mItemDesp2)
            {
                if (!Global.mInterClient.mItemDesp2.ContainsKey(mItem.TypeID))
                {
                    Global.mInterClient.GetItemDesp(mItem.TypeID);
                    StartCoroutine(RefreshItem(mItem, 0.5f));
                }
                else
                {
                    string IconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[mItem.TypeID].mIconID);

                    mItem.ItemEffect.atlas = (UIAtlas)Global.uiMsgReceive.Res_ItemEffect;
                    mItem.ItemEffect.spriteName = "";
                    mItem.OpenEffect = true;
                    mItem.StartLoading = true;
                    // Random.Range with int arguments excludes the upper bound, so the value is 0
                    // to 3.
                    mItem.mEffectID = UnityEngine.Random.Range(0, 4);
                    int mQuality = Global.mInterClient.mItemDesp2[mItem.TypeID].mQuality;
                    if (mItem.Name != null)
                    {
                        // The name is written only when its label is active. The main and material
                        // slots hide it, so only list rows get a coloured name.
                        if (mItem.Name.gameObject.activeSelf)
                        {
                            (mItem.Name).text = Global.mInterClient.mItemDesp2[mItem.TypeID].mName;
                            // Quality 1 to 5 each get a fixed colour; any other value gets white.
                            switch (mQuality)
                            {
                                case 1:
                                    mItem.Name.color = new Color(0, 177 / 255.0f, 1.0f);
                                    break;
                                case 2:
                                    mItem.Name.color = new Color(241 / 255.0f, 0, 1.0f);
                                    break;
                                case 3:
                                    mItem.Name.color = new Color(1.0f, 250 / 255.0f, 0);
                                    break;
                                case 4:
                                    mItem.Name.color = new Color(1.0f, 132 / 255.0f, 0);
                                    break;
                                case 5:
                                    mItem.Name.color = new Color(1.0f, 0, 0);
                                    break;
                                default:
                                    mItem.Name.color = Color.white;
                                    break;
                            }
                        }
                    }

                    mItem.EffectColor = EquipUtil.GetEffectColor(mQuality);
                    // An empty effect colour turns the effect off.
                    if (mItem.EffectColor.Equals(""))
                    {
                        mItem.OpenEffect = false;
                    }

                    string sPathName = "data/i/" + IconID + ".png";
                    // The icon loads asynchronously, and the slot is passed as the parameter that
                    // LoadDone receives.
                    Global.netload.LoadData(sPathName, new AFEngine.LoadCallback(LoadDone), mItem);
                }
            }
        }
    }//图标的设置函数

    private void LoadDone(object retValue, object param)
    {
        // If the data is null or converts to no texture, the slot keeps its current texture. The
        // parameter must be the SevenDayItem passed by RefreshItem.
        byte[] data = (byte[])retValue;
        if (data != null)
        {
            Texture2D texUp = Global.byte2texture(data);
            if (texUp != null)
            {
                SevenDayItem mItem = (SevenDayItem)param;
                mItem.ItemTex.mainTexture = texUp;
                texUp = null;
            }
            data = null;
        }
    }

    //总音乐
    public void PlaySound() {
        Global.OpenCloseSound();
    }

}
