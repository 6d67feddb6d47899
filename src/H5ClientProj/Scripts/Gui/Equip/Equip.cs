/*
 * Shows the player's bag or depot as a grid of item icons, marks each equipment piece as better,
 * worse, equal or unusable against what is worn, and turns tip-panel button presses into client
 * requests. Init(param) picks the mode, then Start calls Initial, which lays out the grid and
 * fills it from the character's item table. Later single-slot changes arrive as messages through
 * RefreshItem, ChangeItem and ItemPosHander. Equip2V3 is shared by all of these: each row holds a
 * slot's occupant number (-1 when empty) and its local x and y. Sprites move between the live list
 * EquipArr and the recycle list ItemPool. TargetObj holds the item whose tip was opened last, and
 * every button callback acts on it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using AFEngine;
using InterMsg;

public class Equip : CustomBehavior
{
    /// <summary>
    /// Travels with an asynchronous icon load so the callback knows which material cache key to use
    /// and which texture widget to fill.
    /// </summary>
    private class LoadParam
    {
        public string IconID;
        public UITexture ItemTex;
    }

    /// <summary>
    /// Picks which server positions are shown. Equip covers positions 0 to 99 and Depot covers 1000
    /// to 1999, and the same ranges are tested in StartEquip, ChangeItem and RefreshItem.
    /// </summary>
    public enum EquipMode
    {
        Equip = 0,
        Depot = 1
    }

    /// <summary>
    /// ItemPosHander and DragHandler branch on this state, and ALLItem is its only value.
    /// </summary>
    private enum EquipShowStat
    {
        ALLItem,
    }

    /// <summary>
    /// Ids used with MsgDispatch. The first four are subscribed in OnEnable. MsgOpenConfirmWindow
    /// is sent to open a yes/no dialog, and PanelIdDepot is the panel id that processOpenGUIPanel
    /// answers.
    /// </summary>
    private const int MsgRefreshItem = 16134;
    private const int MsgResetEquipPowerTitle = 32904;
    private const int MsgOpenGuiPanel = 16233;
    private const int MsgEnterEquipSelect = 32907;
    private const int MsgOpenConfirmWindow = 32879;
    private const int PanelIdDepot = 100;

    /// <summary>
    /// Values of an item definition's mDoAction. 1 allows the shortcut button, 2 allows one-key use
    /// and 3 allows both; see CanSettingRoatry and CanOneKeyUse.
    /// </summary>
    private const int DoActionShortcutOnly = 1;
    private const int DoActionDirectOnly = 2;
    private const int DoActionBoth = 3;

    /// <summary>
    /// Codes handed to EquipSpr.EquipTitleInit. CheckItemPower returns PowerUp, PowerDown or
    /// PowerSame, and SetEquipPowerTitle uses PowerNone for non-equipment and NoPower for gear the
    /// character cannot wear.
    /// </summary>
    private const int PowerNone = -1;
    private const int PowerDown = 0;
    private const int PowerUp = 1;
    private const int NoPower = 2;
    private const int PowerSame = 3;

    /// <summary>
    /// Compared with the character's mGender in the clothing check of SetEquipPowerTitle.
    /// </summary>
    private const int SexFemale = 200;
    private const int SexMale = 201;

    public List<Transform> buttonList;

    private List<Vector3> buttonV31 = new List<Vector3>()
    {
        new Vector3(0f, 0f, 0f),
        new Vector3(-43.8f, 0f, 0f),
        new Vector3(-88f, 0f, 0f),
        new Vector3(86f, 0f, 0f),
        new Vector3(43.3f, 0f, 0f),
        new Vector3(0f, 0f, 0f),
    };

    private List<Vector3> buttonV32 = new List<Vector3>()
    {
        new Vector3(45.4f, 0f, 0f),
        new Vector3(81.4f, 0f, 0f),
        new Vector3(-88f, 0f, 0f),
        new Vector3(117.8f, 0f, 0f),
        new Vector3(43.3f, 0f, 0f),
        new Vector3(-54.5f, 0f, 0f),
    };


    public EquipMode mMode = EquipMode.Equip;
    /// <summary>
    /// Subtracted from a server position to get a grid slot index: 0 in bag mode and 1000 in depot
    /// mode. Depot position 1012 therefore maps to slot 12, which is row 1, column 2.
    /// </summary>
    private int Offset = 0;
    /// <summary>
    /// Inactive sprites waiting for reuse. Index 0 is taken before any new Res_EquipSpr is
    /// instantiated.
    /// </summary>
    private List<EquipSpr> ItemPool = new List<EquipSpr>();
    /// <summary>
    /// Sprites currently shown. After ChangeItem renumbers them, a sprite's index here equals its
    /// buttonNum and the occupant number stored in Equip2V3.
    /// </summary>
    private List<EquipSpr> EquipArr = new List<EquipSpr>();
    /// <summary>
    /// Rebuilt on every ItemPosHander call, keyed by the sprite's index in EquipArr.
    /// </summary>
    private Dictionary<int, EquipSpr> EquipReady = new Dictionary<int, EquipSpr>();
    /// <summary>
    /// Material cache keyed by icon id, so every sprite showing the same icon shares one Material.
    /// </summary>
    private Dictionary<string, Material> ItemMat = new Dictionary<string, Material>();
    /// <summary>
    /// Slot background objects. Init destroys and rebuilds them each time.
    /// </summary>
    private List<GameObject> EquipBgArr = new List<GameObject>();
    /// <summary>
    /// Per-slot table. Column 0 holds the occupant number or -1, and columns 1 and 2 hold the local
    /// x and y. It has room for 1000 slots.
    /// </summary>
    public float[,] Equip2V3 = new float[1000, 3];

    /// <summary>
    /// Local position of the top-left slot; the grid extends right and down from here. GetItemDef
    /// has its own local variable with this name.
    /// </summary>
    private Vector3 equipPos = new Vector3(-468f, 203.4f, -4f);
    public Transform mItemTip;
    public Transform mItemPanelDrag;

    private EquipShowStat ShowStat;
    public GameObject EquipBg;

    public UILabel CoinLabel;
    public UILabel IngotLabel;
    public UILabel BindCoinLabel;
    public UILabel BindIngotLabel;
    public Transform RD;
    public Transform LT;
    public GameObject LockPanel;
    public UILabel UnlockLabel;
    public Shader Item_Shader;
    public GameObject ArrangeButton;
    public GameObject ReloadsButton;

    public GameObject DepotButton;
    public UISprite DepotButtonBG;
    public UISprite DepotButtonTitle;
    public GameObject PortableButton;
    public GameObject FreshVcoinButton;

    public GameObject Res_EquipSpr;
    public GameObject EquipItemBg;
    public GameObject EquipItemBgL;
    public GameObject ItemPanel;
    public GameObject ItemBgPanel;

    public GameObject DepotTipPanel;
    public GameObject DepotBuyPanel;
    public GameObject DepotBuyTip;

    /// <summary>
    /// Captured when discard is clicked, so the confirm callback drops that item even if TargetObj
    /// changes before the answer.
    /// </summary>
    InterItem DiscardItem;

    public UISprite AllButtonBg;
    public UISprite EquipButtonBg;
    public UISprite DrugButtonBg;
    public UISprite OtherButtonBg;

    /// <summary>
    /// Item and binding flag of the tip opened last by showPanel.
    /// </summary>
    TargetData TargetObj = new TargetData();

    public RotaryContrillers _RotaryContrillers;

    /// <summary>
    /// Set by the "tucheng" argument. Like an active VIP, it unlocks the depot and the put-to-depot
    /// button.
    /// </summary>
    bool showPutToDepot = false;

    /// <summary>
    /// Stays false until Initial has built the grid; StartEquip does nothing before then.
    /// </summary>
    bool isInstantiation = false;

    /// <summary>
    /// True while a discard, destroy or break-down confirmation is open. Arrange refuses to run
    /// while it is set.
    /// </summary>
    bool ready_Discard = false;

    /// <summary>
    /// Grid layout. InitArr recomputes row from MaxEquipNum, which is 49 plus mDepotSlotAdd in
    /// depot mode.
    /// </summary>
    int column = 10;
    int row = 5;
    int MaxEquipNum = 49;
    /// <summary>
    /// Slot size in UI units. InitArr adds 8 units of horizontal gap and 6 of vertical gap, and
    /// DragHandler measures drag steps in gridBGWidth.
    /// </summary>
    float gridBGWidth = 96f;
    float gridBGHeight = 96f;

    SliderShower mSliderShower;
    public UIPanel mGrayPanel;
    private UIMsgReceive uiMsgReceive;
    public GameObject ToEquipButton;
    public GameObject UpLvDepotPanel;
    public UILabel UpLvNum;
    public UILabel UpLvPrice;
    /// <summary>
    /// Accumulates unscaled time so Update recomputes the upgrade price every 0.1 seconds rather
    /// than every frame.
    /// </summary>
    private float mUpLvTime;
    private int mUpLvNum;
    public int mSeed;

    public GameObject PutAllToEquipButton;
    public GameObject RecoverButton;

    public GameObject mLabelBG;
    public uint NpcID;

    public EquipSpr SellTarget;
    public UIScrollBar Scroll;

    public SelectNumberPanel objResource;     //选择物品数量的界面
    public Transform otherPanelTran;

    EquipSpr nowEquipSpr;

    /// <summary>
    /// Item type the guide should point at. A value above 0 starts the item guide, -100 starts the
    /// sell guide and 0 starts nothing.
    /// </summary>
    private int guideId = 0;
    /// <summary>
    /// Set in StartEquip to the sprite whose item type equals guideId.
    /// </summary>
    private EquipSpr guideEquipSpr = null;

    /// <summary>
    /// Unity does not call this method automatically. Initial calls it on every mode switch to
    /// cache the slider and scroll the list back to the top.
    /// </summary>
    private void Awake2()
    {
        mSliderShower = ArrangeButton.GetComponent<SliderShower>();
        Scroll.value = 0;
        Scroll.Karl_IsChange = true;
        Scroll.foregroundWidget.transform.localScale = Vector3.one;
    }

    private void SetBagStorage(int where)           //设置背包位置,1为背包,2为仓库
    {
    }

    /// <summary>
    /// Expects a Dictionary&lt;string,string&gt; whose "mode" key is "背包" (bag) or "仓库" (depot). If
    /// the key is missing the indexer throws, and any other value leaves mMode unchanged. A null or
    /// non-dictionary param keeps the defaults.
    /// </summary>
    public override void Init(object param)
    {
        // Done before the argument checks, so uiMsgReceive is set even when no param is passed.
        uiMsgReceive = GameObject.Find("UI").GetComponent<UIMsgReceive>();

        if (param == null)
        {
            return;
        }
        Dictionary<string, string> args = param as Dictionary<string, string>;
        if (args == null)
        {
            return;
        }
        if (args["mode"] == "背包")
        {
            mMode = EquipMode.Equip;
            if (args.ContainsKey("tucheng") && args["tucheng"] == "1")
            {
                showPutToDepot = true;
            }
            if (args.ContainsKey("guideId"))
            {
                // Convert.ToInt32 throws on text that is not a number.
                this.guideId = Convert.ToInt32(args["guideId"]);
            }
        }
        else if (args["mode"] == "仓库")
        {
            mMode = EquipMode.Depot;
        }
    }

    /// <summary>
    /// Subscriptions are tied to the enabled state, so a hidden panel receives no item refreshes
    /// and OnDisable removes exactly these four.
    /// </summary>
    void OnEnable()
    {
        MsgDispatch.AddListener(MsgRefreshItem, RefreshItem);
        MsgDispatch.AddListener(MsgResetEquipPowerTitle, OnResetEquipPowerTitle);
        MsgDispatch.AddListener(MsgOpenGuiPanel, processOpenGUIPanel);
        MsgDispatch.AddListener(MsgEnterEquipSelect, enterEquipSelect);
    }

    void OnDisable()
    {
        MsgDispatch.RemoveListener(MsgRefreshItem, RefreshItem);
        MsgDispatch.RemoveListener(MsgResetEquipPowerTitle, OnResetEquipPowerTitle);
        MsgDispatch.RemoveListener(MsgOpenGuiPanel, processOpenGUIPanel);
        MsgDispatch.RemoveListener(MsgEnterEquipSelect, enterEquipSelect);
    }

    /// <summary>
    /// Clears the "new item" markers of whichever container was last shown.
    /// </summary>
    void OnDestroy()
    {
        EquipArr.Clear();

        switch (mMode)
        {
            case EquipMode.Equip:
                ItemUtil.ClearAllNewTipBag();
                break;
            case EquipMode.Depot:
                ItemUtil.ClearAllNewTipStorage();
                break;
        }
    }

    private void processOpenGUIPanel(object param)
    {
        // The message payload must be a boxed int. Panel ids other than the depot id are ignored.
        int type = (int)param;
        if (type != PanelIdDepot)
        {
            return;
        }
        Initial(EquipMode.Depot);
    }

    private void OnResetEquipPowerTitle(object param)
    {
        ResetEquipPowerTitle();
    }

    void Start()
    {
        Initial(this.mMode);
    }

    /// <summary>
    /// Order matters here. MaxEquipNum is reset and the depot slots are added before InitArr
    /// computes rows, Offset is set before StartEquip maps positions, and isInstantiation must be
    /// true before StartEquip or it returns at once. For example, a depot with mDepotSlotAdd 11
    /// gets 60 slots, which makes 6 rows.
    /// </summary>
    private void Initial(EquipMode mMode)
    {
        this.mMode = mMode;
        Awake2();
        ItemTipPanel.Instance.CloseTip();
        ToEquipButton.SetActive(false);
        PutAllToEquipButton.SetActive(false);
        RecoverButton.SetActive(false);
        PortableButton.SetActive(false);
        // Resetting here keeps a bag view opened after the depot from inheriting the depot's extra
        // slots.
        MaxEquipNum = 49;
        switch (mMode)
        {
            case EquipMode.Equip:
                DepotButton.SetActive(true);
                FreshVcoinButton.SetActive(true);
                PortableButton.SetActive(true);
                ToEquipButton.SetActive(false);
                ArrangeButton.GetComponentInChildren<UILabel>().text = "整理背包";
                SetBagStorage(1);
                break;
            case EquipMode.Depot:
                ToEquipButton.SetActive(true);
                MaxEquipNum += Global.mInterClient.mMainCharacter.mDepotSlotAdd;
                ArrangeButton.SetActive(true);
                ArrangeButton.GetComponentInChildren<UILabel>().text = "整理仓库";
                ReloadsButton.SetActive(true);
                DepotButton.SetActive(false);
                FreshVcoinButton.SetActive(false);
                SetBagStorage(2);
                break;
        }
        switch (mMode)
        {
            case EquipMode.Equip:
                Offset = 0;
                break;
            case EquipMode.Depot:
                Offset = 1000;
                break;
        }
        InitArr();
        Init();

        isInstantiation = true;
        StartEquip();

        InitLabelColor();

        // The guide runs only after StartEquip, because StartEquip is what finds guideEquipSpr.
        if (this.guideId > 0)
        {
            ShowGuide();
        }
        else if (this.guideId == -100)
        {
            ShowSellGuide();
        }
    }

    /// <summary>
    /// Points the guide at the portable shop button. The guide receives this object and the name of
    /// the next step, ShowSellGuide2.
    /// </summary>
    private void ShowSellGuide()
    {
        // 显示快捷引导窗口
        GuideTip.Instance.ShowGuide(this.PortableButton.transform, "kuang", 120, 120, 3, this.gameObject, "ShowSellGuide2", null, "随身商店", 101, 3, true);
    }

    private void ShowSellGuide2()
    {
        int type = 1;
        // Type 1 is passed through to the shop window.
        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("随身商店", null, type));
    }

    /// <summary>
    /// Slots lower than y -200 are scrolled into view first. Row 4 sits at 203.4 - 4 * 102 =
    /// -204.6, so the list scrolls to the bottom and the pointer waits 0.2 seconds. Row 3 sits at
    /// -102.6 and is pointed at directly.
    /// </summary>
    private void ShowGuide()
    {
        if (this.guideEquipSpr != null)
        {
            if (this.guideEquipSpr.transform.localPosition.y < -200)
            {
                Scroll.value = 1f;
                Invoke("DelayShowGuide", 0.2f);
            }
            else
            {
                DelayShowGuide();
            }
        }
        else
        {
            Global.AFDebug("guideEquipSpr = null");
        }
    }

    private void DelayShowGuide()
    {
        GuideTip.Instance.ShowGuide(this.guideEquipSpr.gameObject.transform, "kuang", 120, 120, 3, this.gameObject, "ShowGuide2", null, "点击物品", 101, 3, true);
    }

    /// <summary>
    /// Opens the item's tip, then waits 0.35 seconds so the tip's use button exists before the
    /// guide looks it up.
    /// </summary>
    private void ShowGuide2()
    {
        showPanel(guideEquipSpr.gameObject);
        Invoke("RealShowGuide2", 0.35f);
    }

    private void RealShowGuide2()
    {
        Transform useButton = ItemTipPanel.Instance.GetUseButtonTransform();
        GuideTip.Instance.ShowGuide(useButton, "kuang", 140, 70, 3, this.gameObject, "ShowGuide3", null, "点击使用", 141, 10, true);
    }

    /// <summary>
    /// Performs the use for the player, closes the tip and moves the guide to the window close
    /// button.
    /// </summary>
    private void ShowGuide3()
    {
        Use_Click();
        ItemTipPanel.Instance.CloseTip();
        GuideTip.Instance.ShowGuide(AfWindowMgr.Instance.GetCloseTransform(), "yuan", 90, 90, 2, this.gameObject, "GuideClose_Click", null, "点击关闭", 99, 0, true);
    }

    private void GuideClose_Click()
    {
        AFUIManager.GetInstance().Close("afmenu");
        GuideTip.Instance.CloseGuide(true);
    }

    /// <summary>
    /// Currency labels are copied from the main character every frame.
    /// </summary>
    void Update()
    {
        //MainCharacter主角 人物属性中的银币 元宝 绑银 绑定元宝
        if (Global.mInterClient.mMainCharacter != null)
        {
            this.CoinLabel.text = Global.mInterClient.mMainCharacter.mGameMoney.ToString();
            this.BindCoinLabel.text = Global.mInterClient.mMainCharacter.mGameMoneyBind.ToString();
            this.IngotLabel.text = Global.mInterClient.mMainCharacter.mVCoin.ToString();
            this.BindIngotLabel.text = Global.mInterClient.mMainCharacter.mVCoinBind.ToString();
        }

        if (UpLvDepotPanel.activeSelf)
        {
            // Dividing by timeScale turns the scaled frame time back into real time.
            mUpLvTime += Time.deltaTime / Time.timeScale;
            if (mUpLvTime >= 0.1f)
            {
                mUpLvTime = 0f;
                // Text that does not parse leaves mUpLvNum at 0, so the price shows "0". Entering
                // "3" shows 600.
                int.TryParse(UpLvNum.text, out mUpLvNum);
                UpLvPrice.text = (mUpLvNum * 200).ToString();
            }
        }
    }

    private void InitLabelColor()
    {
    }

    /// <summary>
    /// Finds the definition of the item worn in the equip slot that matches typeId. For single-slot
    /// categories the slot is -(typeId / 10000) * 2 when keyPos is 0, so a type in category 3 maps
    /// to -6 and any other keyPos returns null. Category 5 uses -10 or -11 and category 6 uses -12
    /// or -13. On a null result, item is either null or the last item examined.
    /// </summary>
    private InterItemDef GetItemDef(int typeId, int keyPos, out InterItem item)
    {
        int equipPos = 0;
        item = null;

        if (!InterItemDef.IsEquipment(typeId) && !InterItemDef.IsMagicEquipment(typeId))
        {
            return null;
        }

        switch (typeId / 10000)
        {
            case 2:
            case 3:
            case 4:
            case 7:
            case 8:
            case 9:
            case 10:
            case 11:
            case 12:
            case 31:
                equipPos = keyPos == 0 ? -(typeId / 10000) * 2 : 0;
                break;

            case 5:
                equipPos = keyPos == 0 ? -10 : -11;
                break;
            case 6:
                equipPos = keyPos == 0 ? -12 : -13;
                break;
        }
        if (equipPos == 0)
        {
            return null;
        }

        // The item table is locked before the definition table, the same order StartEquip uses.
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            foreach (object it in Global.mInterClient.mMainCharacter.mItems.Values)
            {
                item = (InterItem)it;
                if (item.mPosition == equipPos)
                {
                    lock (Global.mInterClient.mItemDesp2)
                    {
                        // The indexer throws if the worn item's type has no definition.
                        var itemDef = Global.mInterClient.mItemDesp2[item.mTypeID];
                        return itemDef;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Builds the map from button name to callback that ItemTipPanel turns into buttons. In bag
    /// mode, equipment gets an equip action and other items get use, one-key use and shortcut when
    /// allowed. Depot mode offers only taking the item out. Type 19003 opens no tip at all.
    /// TargetObj and nowEquipSpr are recorded for the callbacks.
    /// </summary>
    public void showPanel(GameObject Gobj)
    {
        Dictionary<string, ItemTipButtonMsg.ClickCallBack> mButtonCallBackFunc = new Dictionary<string, ItemTipButtonMsg.ClickCallBack>();
        EquipSpr TempIdx = Gobj.GetComponent<EquipSpr>();
        if (TempIdx.it.mTypeID == 19003)
        {
            return;
        }

        // Opening the tip counts as having seen the item, which clears its new marker.
        TempIdx.it.mIsNewGet = false;

        ItemTipPanel.Instance.Init(TempIdx.it, 0, string.Empty, true, true);
        if (mMode == EquipMode.Equip)
        {
            if (InterItemDef.IsEquipment(TempIdx.it.mTypeID))
            {
                mButtonCallBackFunc.Add("EquipButton", new ItemTipButtonMsg.ClickCallBack(this.Use_Click));
                mButtonCallBackFunc.Add("ShowButton", new ItemTipButtonMsg.ClickCallBack(this.Show_Click));

                if (VIP.VIPTIME > 0 || showPutToDepot)
                {
                    mButtonCallBackFunc.Add("PutToDepotButton", new ItemTipButtonMsg.ClickCallBack(this.PutToDepot));
                }
                // Splitting a stack needs at least two pieces; Divide_Click handles the amounts.
                if (TempIdx.it.mZipNum >= 2)
                {
                    mButtonCallBackFunc.Add("DivideButton", new ItemTipButtonMsg.ClickCallBack(this.Divide_Click));
                }
                mButtonCallBackFunc.Add("DiscardButton", new ItemTipButtonMsg.ClickCallBack(this.Discard_Click));
                mButtonCallBackFunc.Add("DestroyButton", new ItemTipButtonMsg.ClickCallBack(this.Destroy_Click));
            }
            else
            {
                mButtonCallBackFunc.Add("UseButton", new ItemTipButtonMsg.ClickCallBack(this.Use_Click));

                if (CanOneKeyUse(TempIdx.it.mTypeID))
                {
                    mButtonCallBackFunc.Add("OneKeyUseButton", new ItemTipButtonMsg.ClickCallBack(this.OneKeyUse_Click));
                }

                mButtonCallBackFunc.Add("ShowButton", new ItemTipButtonMsg.ClickCallBack(this.Show_Click));
                if (VIP.VIPTIME > 0 || showPutToDepot)
                {
                    mButtonCallBackFunc.Add("PutToDepotButton", new ItemTipButtonMsg.ClickCallBack(this.PutToDepot));
                }
                if (TempIdx.it.mZipNum >= 2)
                {
                    mButtonCallBackFunc.Add("DivideButton", new ItemTipButtonMsg.ClickCallBack(this.Divide_Click));
                }
                mButtonCallBackFunc.Add("DiscardButton", new ItemTipButtonMsg.ClickCallBack(this.Discard_Click));
                mButtonCallBackFunc.Add("DestroyButton", new ItemTipButtonMsg.ClickCallBack(this.Destroy_Click));

                if (CanSettingRoatry(TempIdx.it.mTypeID))
                {
                    mButtonCallBackFunc.Add("ShortcutButton", new ItemTipButtonMsg.ClickCallBack(this.Shortcut_Click));
                }
            }
        }
        else
        {
            mButtonCallBackFunc.Add("PutToEquipButton", new ItemTipButtonMsg.ClickCallBack(this.PutToEquip));
        }
        ItemTipPanel.Instance.InitButton(mButtonCallBackFunc);
        ItemTipPanel.Instance.SetLocalPositionX(Gobj.transform.position.x);        //Panel显示的时候，Panel的坐标根据在那个块来定位
        TargetObj.it = TempIdx.it;
        TargetObj.Binding = TempIdx.Binding;
        // The tip anchor is reparented to the sprite's container so it follows that grid cell.
        mItemTip.parent = Gobj.transform.parent;
        mItemTip.localPosition = Gobj.transform.localPosition;
        ItemTipPanel.Instance.mTargetTip = mItemTip.gameObject;
        mItemTip.gameObject.SetActive(true);

        nowEquipSpr = TempIdx;
    }
    /// <summary>物品可以设置到快捷栏上</summary>
    private bool CanSettingRoatry(int type_id)
    {
        if (!InterItemDef.IsEquipment(type_id))
        {
            if (Global.mInterClient != null)
            {
                if (Global.mInterClient.mItemDesp2 != null)
                {
                    if (Global.mInterClient.mItemDesp2.ContainsKey(type_id))
                    {
                        int do_action = Global.mInterClient.mItemDesp2[type_id].mDoAction;
                        if (do_action == DoActionShortcutOnly
                            || do_action == DoActionBoth)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }
    /// <summary>物品可以一键使用</summary>
    private bool CanOneKeyUse(int type_id)
    {
        if (Global.mInterClient == null || Global.mInterClient.mItemDesp2 == null)
        {
            return false;
        }
        if (!InterItemDef.IsEquipment(type_id))
        {
            if (Global.mInterClient.mItemDesp2.ContainsKey(type_id))
            {
                int do_action = Global.mInterClient.mItemDesp2[type_id].mDoAction;
                if (do_action == DoActionDirectOnly
                    || do_action == DoActionBoth)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Recomputes row as the ceiling of MaxEquipNum / column, so 49 slots give 5 rows and 60 give
    /// 6. It then fills row * column entries, marks every slot empty (-1) and places them at x =
    /// -468 + col * 104 and y = 203.4 - row * 102. Slot 13, for example, is column 3, row 1, at
    /// (-156, 101.4).
    /// </summary>
    private void InitArr()
    {
        int Num = 0;
        row = MaxEquipNum % column == 0 ? MaxEquipNum / column : MaxEquipNum / column + 1;
        for (int y = 0; y < row; y++)
        {
            for (int x = 0; x < column; x++)
            {
                Equip2V3[Num, 0] = -1;
                //设置装备Sprite的x，y轴
                Equip2V3[Num, 1] = equipPos.x + x * (gridBGWidth + 8);
                Equip2V3[Num, 2] = equipPos.y - y * (gridBGHeight + 6);
                Num++;
            }
        }
    }

    /// <summary>
    /// Rebuilds MaxEquipNum + 1 slot backgrounds, positioned from Equip2V3, so InitArr must run
    /// first. The final one uses the EquipItemBgL variant and sends its button messages to this
    /// object. With 49 slots that extra cell is index 49, the last cell of row 4.
    /// </summary>
    private void Init()
    {
        int Num = MaxEquipNum + 1;
        int currNum = 0;
        int currRow = 0;
        for (int i = 0; i < EquipBgArr.Count; i++)
        {
            Destroy(EquipBgArr[i]);
        }
        EquipBgArr.Clear();

        // Colliders are 1.3 times the 98-unit sprite, which is 127.4 units.
        float boxColOffSet = (gridBGWidth + 2) * 1.3f;
        for (int i = 0; i < Num; i++)
        {
            GameObject go;
            if (i == Num - 1)
            {
                go = (GameObject)Instantiate(EquipItemBgL);
                go.GetComponent<UIButtonMessage>().target = gameObject;
            }
            else
            {
                go = (GameObject)Instantiate(EquipItemBg);
                go.GetComponent<UISprite>().atlas = Global.ItemAtlas;
            }
            go.transform.parent = ItemBgPanel.transform;
            go.transform.localScale = Vector3.one;
            BoxCollider collider = go.GetComponent<Collider>() as BoxCollider;
            collider.size = new Vector3(boxColOffSet, boxColOffSet, 0);

            UISprite sp = go.GetComponent<UISprite>();
            sp.width = (int)gridBGWidth + 2;
            sp.height = (int)gridBGHeight + 2;

            go.transform.localPosition = new Vector3(Equip2V3[i, 1], Equip2V3[i, 2], 0f);
            EquipBgArr.Add(go);

            currNum++;
            if (currNum >= column)
            {
                currRow += 1;
                currNum = 0;
            }
        }
    }

    /// <summary>
    /// Rebuilds the whole grid from the character's item table. Every live sprite goes back to the
    /// pool, the layout is recomputed, and then a sprite is set up for each item in the current
    /// mode's range. Num counts only placed items, so it equals the sprite's index in EquipArr and
    /// is stored as that slot's occupant.
    /// </summary>
    public void StartEquip()
    {
        if (isInstantiation == false)
        {
            return;
        }
        int Num = 0; string icon; string res;
        bool add;
        //重置装备Spr然后回池子
        for (int i = 0; i < EquipArr.Count; i++)
        {
            EquipArr[i].gameObject.SetActive(false);
            // Clearing the material stops a recycled sprite from showing its previous icon until
            // the new load finishes.
            EquipArr[i].TheTexture.material = null;
            ItemPool.Add(EquipArr[i]);
        }
        EquipArr.Clear();
        InitArr();
        Init();

        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            foreach (object it in Global.mInterClient.mMainCharacter.mItems.Values)
            {
                add = false;
                InterItem TempItem = (InterItem)it;

                switch (mMode)
                {
                    case EquipMode.Equip:
                        if (TempItem.mPosition >= 0 && TempItem.mPosition < 100)
                        {
                            add = true;
                        }
                        break;
                    case EquipMode.Depot:
                        if (TempItem.mPosition >= 1000 && TempItem.mPosition < 2000)
                        {
                            add = true;
                        }
                        break;
                }

                if (add)
                {
                    GameObject gg;
                    if (ItemPool.Count != 0)
                    {
                        gg = ItemPool[0].gameObject;
                        gg.SetActive(true);
                        ItemPool.RemoveAt(0);
                    }
                    else
                    {
                        gg = (GameObject)Instantiate(Res_EquipSpr);
                    }
                    EquipSpr TempSpr = gg.GetComponent<EquipSpr>();

                    EquipButton tempEquipButton = TempSpr.EquipBt;
                    tempEquipButton.ItemPanel = ItemPanel;
                    gg.transform.parent = ItemPanel.transform;
                    gg.transform.localScale = Vector3.one;
                    BoxCollider collider = gg.GetComponent<Collider>() as BoxCollider;
                    collider.size = new Vector3(103, 103, 0);

                    TempSpr._UiMsgReceive = uiMsgReceive;
                    TempSpr.it = TempItem;
                    if (TempItem.mTypeID == guideId)
                    {
                        guideEquipSpr = TempSpr;
                    }
                    SetEquipPowerTitle(TempSpr);
                    TempSpr.SetUpgradeCount(TempItem.mUpgradeCount);
                    lock (Global.mInterClient.mItemDesp2)
                    {
                        // Items without a definition are not shown; their sprite goes straight
                        // back to the pool.
                        if (Global.mInterClient.mItemDesp2.ContainsKey(TempItem.mTypeID) == false)
                        {
                            Debug.Log("id not contains:" + TempItem.mTypeID);
                            gg.SetActive(false);
                            ItemPool.Add(TempSpr);
                            continue;
                        }
                        // Icons are fetched from "data/i/<icon>.png" through Global.netload, and
                        // LoadDone1 assigns the result later.
                        icon = ToolsID2String.tran(Global.mInterClient.mItemDesp2[TempItem.mTypeID].mIconID);
                        res = "data/i/" + icon + ".png";
                        SetItemEffect(TempSpr);
                    }
                    //弓箭,飞镖,标签
                    if (TempItem.mZipNum > 1)
                    {
                        TempSpr.TheLabel.gameObject.SetActive(true);
                        TempSpr.TheLabel.text = TempItem.mZipNum.ToString();
                        TempSpr.TheLabel.transform.localPosition = new Vector3(41, -30, -2);
                    }
                    else
                    {
                        TempSpr.TheLabel.gameObject.SetActive(false);
                    }

                    LoadParam lp = new LoadParam();
                    lp.IconID = icon;
                    lp.ItemTex = TempSpr.TheTexture;
                    Global.netload.LoadData(res, LoadDone1, lp, false);

                    gg.name = "Item" + Num;
                    tempEquipButton.Target = this;
                    tempEquipButton.buttonNum = Num;
                    // A position whose slot index falls outside Equip2V3 throws here, and the
                    // catch ends StartEquip, so items later in the enumeration are not placed.
                    try
                    {
                        gg.transform.localPosition = new Vector3(Equip2V3[TempItem.mPosition - Offset, 1],
                            Equip2V3[TempItem.mPosition - Offset, 2], -4);
                        Equip2V3[TempItem.mPosition - Offset, 0] = Num;
                    }
                    catch
                    {
                        return;
                    }
                    // mItemFlags 位 0x01 为绑定物品
                    TempSpr.it = TempItem;
                    // Type 19003 is never shown as bound, and it receives TransactionClick
                    // instead.
                    if (((1 & TempItem.mItemFlags) != 0) && (TempItem.mTypeID != 19003))
                    {
                        TempSpr.Binding = true;
                    }
                    else
                    {
                        TempSpr.Binding = false;
                    }
                    if (TempItem.mTypeID == 19003)
                    {
                        TempSpr.EquipBt.TransactionClick = true;
                    }
                    TempSpr.SetEquipItemLockStatus(TempSpr.Binding);
                    EquipArr.Add(TempSpr);

                    Num++;
                }
            }
        }
    }



    /// <summary>
    /// Runs when an icon download finishes. It decodes the bytes and reuses the cached material for
    /// that icon id if one exists; otherwise it creates one with Item_Shader and caches it. Null
    /// bytes or a failed decode leave the texture without a material.
    /// </summary>
    private void LoadDone1(object retValue, object param)
    {
        byte[] bytes = (byte[])retValue;

        LoadParam lp = (LoadParam)param;
        if (bytes != null)
        {
            Texture2D tex = Global.byte2texture(bytes);
            if (tex != null)
            {
                if (ItemMat.ContainsKey(lp.IconID))
                {
                    lp.ItemTex.material = ItemMat[lp.IconID];
                }
                else
                {
                    Material curMat = new Material(Item_Shader);
                    curMat.mainTexture = tex;
                    lp.ItemTex.material = curMat;
                    ItemMat[lp.IconID] = curMat;
                }
                tex = null;
            }
            bytes = null;
        }
    }

    /// <summary>
    /// Runs on the reset message and re-evaluates the title of every shown sprite, for example
    /// after the character's gear or level changes.
    /// </summary>
    public void ResetEquipPowerTitle()
    {
        for (var index = 0; index < EquipArr.Count; index++)
        {
            SetEquipPowerTitle(EquipArr[index]);
        }
    }

    private bool IsNeedToShowTitle(InterItem it)
    {
        // Only regular equipment gets a title; magic equipment and gem stones do not.
        return InterItemDef.IsEquipment(it.mTypeID) && !InterItemDef.IsMagicEquipment(it.mTypeID) && !InterItemDef.IsGemStone(it.mTypeID);
    }

    /// <summary>
    /// Checks are made in a fixed order: not applicable, then level or job, then clothing gender,
    /// then the power comparison. For a level check with mNeedParam 60 and mNeedParam2 0, a
    /// level-50 character at reborn 0 gets NoPower because 60 &gt; 50 and 0 &lt;= 0. The same
    /// character at reborn 1 passes, since its rebirth level exceeds mNeedParam2.
    /// </summary>
    public void SetEquipPowerTitle(EquipSpr equipSpr)
    {
        InterItem it = equipSpr.it;
        if (!IsNeedToShowTitle(it))
        {
            equipSpr.EquipTitleInit(PowerNone);
            return;
        }

        // The indexer throws if the equipment's type has no definition.
        var itemDef = Global.mInterClient.mItemDesp2[it.mTypeID];
        //元神装备等级过大提示
        if (InterItemDef.IsYuanShenEquip(it.mTypeID))
        {
            if (Global.mInterClient.mMainCharacter.yuanshenlevel < itemDef.mNeedParam)
            {
                equipSpr.EquipTitleInit(NoPower);
                return;
            }
        }
        else
        {
            //这个属于职业不符合,或者等级过大
            //首先则判断装备需要的职业类,是否符合主角职业,如果符合
            if ((itemDef.mNeedType != Global.mInterClient.mMainCharacter.mJob && itemDef.mNeedType != 0)
                || (itemDef.mNeedParam > Global.mInterClient.mMainCharacter.mLevel
                && Global.mInterClient.mMainCharacter.mRebornLevel <= itemDef.mNeedParam2)
                || itemDef.mNeedParam2 > Global.mInterClient.mMainCharacter.mRebornLevel)
            {
                equipSpr.EquipTitleInit(NoPower);
                return;
            }
        }

        if (InterItemDef.IsCloth(itemDef.mTypeID))
        {
            // A resource id of 0 fits both genders. Male characters are refused resource ids 1 to
            // 999, and female characters are refused 1000 to 1999.
            if (Global.mInterClient.mMainCharacter.mGender == SexMale)
            {             //如果主角为男的,而衣服为女的,则不能通行
                if (itemDef.mResourceID < 1000 && itemDef.mResourceID != 0)
                {
                    equipSpr.EquipTitleInit(NoPower);
                    return;
                }
            }
            else if (Global.mInterClient.mMainCharacter.mGender == SexFemale)
            {             //如果主角为女的,而衣服为男的,则不能通行
                if (itemDef.mResourceID >= 1000 && itemDef.mResourceID < 2000 && itemDef.mResourceID != 0)
                {
                    equipSpr.EquipTitleInit(NoPower);
                    return;
                }
            }
        }

        //再比较与装备的属性
        equipSpr.EquipTitleInit(CheckItemPower(it));
    }

    //比较道具权重
    private int CheckItemPower(InterItem interItem)
    {
        int index1, index2;
        index1 = index2 = 0;

        int newTypeId = interItem.mTypeID;
        switch (newTypeId / 10000)
        {
            case 2:
            case 3:
            case 4:
            case 7:
            case 8:
            case 9:
            case 10:
            case 11:
            case 12:
            case 19:
            case 20:
            case 21:
            case 22:
            case 23:
            case 24:
            case 31:
            case 61:
            case 62:
            case 63:
            case 64:
            case 42:
            case 43:
                index1 = -(newTypeId / 10000) * 2;
                break;

            case 5:
                index1 = -10;
                index2 = -11;
                break;
            case 6:
                index1 = -12;
                index2 = -13;
                break;
        }

        //以下是武器和戒指的判断
        if ((newTypeId / 10000 == 5) || (newTypeId / 10000 == 6))
        {
            if (!Global.mInterClient.mMainCharacter.mItems.ContainsKey(index1) || !Global.mInterClient.mMainCharacter.mItems.ContainsKey(index2))
            {
                if (!Global.mInterClient.mMainCharacter.mItems.ContainsKey(index2))
                {
                    index1 = index2;
                }
                if (index1 != 0)
                {
                    if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(index1))
                    {
                        InterItem it = (InterItem)Global.mInterClient.mMainCharacter.mItems[index1];
                        //攻击力 ,防御力
                        if (interItem.mComat_effectiveness > it.mComat_effectiveness)
                        {
                            return PowerUp;
                        }
                        else if (interItem.mComat_effectiveness == it.mComat_effectiveness)
                        {
                            return PowerSame;
                        }
                        else
                        {
                            return PowerDown;
                        }
                    }
                    else
                    {
                        return PowerUp;
                    }
                }
                else
                {
                    return PowerSame;
                }
            }
            else
            {
                InterItem it1 = (InterItem)Global.mInterClient.mMainCharacter.mItems[index1];
                InterItem it2 = (InterItem)Global.mInterClient.mMainCharacter.mItems[index2];
                if (interItem.mComat_effectiveness > it1.mComat_effectiveness || interItem.mComat_effectiveness > it2.mComat_effectiveness)
                {
                    return PowerUp;
                }
                else if (interItem.mComat_effectiveness == it1.mComat_effectiveness && interItem.mComat_effectiveness == it2.mComat_effectiveness)
                {
                    return PowerSame;
                }
                else
                {
                    return PowerDown;
                }
            }
        }

        //非武器和戒指
        if (index1 != 0)
        {
            if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(index1))
            {
                InterItem it1 = (InterItem)Global.mInterClient.mMainCharacter.mItems[index1];
                if (interItem.mComat_effectiveness > it1.mComat_effectiveness)
                {
                    return PowerUp;
                }
                else if (interItem.mComat_effectiveness == it1.mComat_effectiveness)
                {
                    return PowerSame;
                }
                else
                {
                    return PowerDown;
                }
            }
            else
            {
                return PowerUp;
            }
        }
        else
        {
            return PowerSame;
        }
    }

    
    /// <summary>
    /// Handles the refresh message, whose payload must be a Dictionary&lt;string,int&gt; with a
    /// "position" key. Positions outside the current mode's range are ignored.
    /// </summary>
    public void RefreshItem(object msgPram)
    {
        Dictionary<string,int> mApram = msgPram as Dictionary<string,int>;
        int Pos = mApram["position"];
        switch (mMode)
        {
            case EquipMode.Equip:
                if (Pos >= 0 && Pos < 100)
                {
                    ChangeItem(Pos);
                }
                break;
            case EquipMode.Depot:
                if (Pos >= 1000 && Pos < 2000)
                {
                    ChangeItem(Pos);
                }
                break;
        }
    }

    /// <summary>
    /// Brings one position up to date. It finds the item now at Pos, counting in-range items up to
    /// it into NumItem, and pools any sprite still showing Pos. If an item is present it sets up a
    /// fresh sprite. Afterwards every sprite is renumbered so its index, name, buttonNum and slot
    /// occupant agree, and ItemPosHander then repositions them all.
    /// </summary>
    public void ChangeItem(int Pos)
    {
        bool adderror = false;
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            bool adde = false;
            int NumItem = 0;
            InterItem TempItem = new InterItem();
            foreach (object it in Global.mInterClient.mMainCharacter.mItems.Values)
            {
                TempItem = (InterItem)it;
                adderror = false;
                switch (mMode)
                {
                    case EquipMode.Equip:
                        if (TempItem.mPosition >= 0 && TempItem.mPosition < 100)
                        {
                            adderror = true;
                        }
                        break;
                    case EquipMode.Depot:
                        if (TempItem.mPosition >= 1000 && TempItem.mPosition < 2000)
                        {
                            adderror = true;
                        }
                        break;
                }

                if (adderror)
                {
                    NumItem++;
                    if (TempItem != null && TempItem.mPosition == Pos)
                    {
                        adde = true;
                        break;
                    }
                }
            }
            // Sprites tied to Pos go back to the pool whether or not an item still sits there; an
            // item that left Pos simply gets no new sprite.
            for (int i = 0; i < EquipArr.Count; i++)
            {
                if (EquipArr[i].it.mPosition == Pos)
                {
                    EquipArr[i].gameObject.SetActive(false);
                    Equip2V3[Pos - Offset, 0] = -1;
                    EquipArr[i].TheTexture.material = null;
                    ItemPool.Add(EquipArr[i]);
                    EquipArr.RemoveAt(i);
                }
            }

            if (adde)
            {
                GameObject gg;
                if (ItemPool.Count != 0)
                {
                    gg = ItemPool[0].gameObject;
                    gg.SetActive(true);
                    ItemPool.RemoveAt(0);
                }
                else
                {
                    gg = (GameObject)Instantiate(Res_EquipSpr);
                }
                EquipButton tempEquipButton = gg.GetComponent<EquipButton>();
                tempEquipButton.ItemPanel = ItemPanel;
                gg.transform.parent = ItemPanel.transform;
                gg.transform.localScale = Vector3.one;
                BoxCollider collider = gg.GetComponent<Collider>() as BoxCollider;
                collider.size = new Vector3(103, 103, 0);
                EquipSpr TempSpr = gg.GetComponent<EquipSpr>();
                TempSpr._UiMsgReceive = uiMsgReceive;
                TempSpr.it = TempItem;
                SetEquipPowerTitle(TempSpr);
                TempSpr.SetUpgradeCount(TempItem.mUpgradeCount);
                //弓箭,飞镖,标签
                if (TempItem.mZipNum > 1)
                {
                    TempSpr.TheLabel.gameObject.SetActive(true);
                    TempSpr.TheLabel.text = TempItem.mZipNum.ToString();
                    TempSpr.TheLabel.transform.localPosition = new Vector3(41, -30, -2);
                }
                else
                {
                    TempSpr.TheLabel.gameObject.SetActive(false);
                }
                string icon; string res;
                lock (Global.mInterClient.mItemDesp2)
                {
                    // The definition indexer throws when the item's type has none.
                    icon = ToolsID2String.tran(Global.mInterClient.mItemDesp2[TempItem.mTypeID].mIconID);
                    res = "data/i/" + icon + ".png";
                    SetItemEffect(TempSpr);
                }

                LoadParam lp = new LoadParam();
                lp.IconID = icon;
                lp.ItemTex = TempSpr.TheTexture;
                Global.netload.LoadData(res, LoadDone2, lp, false);

                gg.name = "Item" + NumItem.ToString();
                tempEquipButton.Target = this;
                tempEquipButton.buttonNum = NumItem;
                gg.transform.localPosition = new Vector3(Equip2V3[TempItem.mPosition - Offset, 1], Equip2V3[TempItem.mPosition - Offset, 2], -4);
                if ((1 & TempItem.mItemFlags) != 0)
                {
                    TempSpr.Binding = true;
                }
                else
                {
                    TempSpr.Binding = false;
                }
                TempSpr.SetEquipItemLockStatus(TempSpr.Binding);
                Equip2V3[TempItem.mPosition - Offset, 0] = NumItem;
                EquipArr.Add(TempSpr);
            }
        }
        // Occupancy is reset before renumbering, so stale occupant numbers from removed sprites do
        // not survive.
        InitArr();

        for (int j = 0; j < EquipArr.Count; j++)
        {
            EquipArr[j].EquipBt.buttonNum = j;
            EquipArr[j].gameObject.name = "Item" + j.ToString();
            Equip2V3[EquipArr[j].it.mPosition - Offset, 0] = j;
            EquipArr[j].gameObject.transform.localPosition = new Vector3(Equip2V3[EquipArr[j].it.mPosition - Offset, 1],
                Equip2V3[EquipArr[j].it.mPosition - Offset, 2], -4);
        }

        ItemPosHander();
    }

    /// <summary>
    /// Icon callback for sprites created by ChangeItem. It follows the same caching rules as
    /// LoadDone1.
    /// </summary>
    private void LoadDone2(object retValue, object param)
    {
        byte[] bytes = (byte[])retValue;
        LoadParam lp = (LoadParam)param;
        if (bytes != null)
        {
            Texture2D tex = Global.byte2texture(bytes);
            if (tex != null)
            {
                if (ItemMat.ContainsKey(lp.IconID))
                {
                    lp.ItemTex.material = ItemMat[lp.IconID];
                }
                else
                {
                    Material curMat = new Material(Item_Shader);
                    curMat.mainTexture = tex;
                    lp.ItemTex.material = curMat;
                    ItemMat[lp.IconID] = curMat;
                }
                tex = null;
            }
            bytes = null;
        }
    }

    //尝试设置快捷栏
    public void TryShortcutSelect(int itemID, int position)
    {
        // Hands the item and its position to the rotary controller, which decides where the
        // shortcut goes.
        uiMsgReceive.Rotary.SetQuickItem(itemID, position);
    }

    /// <summary>
    /// Builds a gray overlay from a prefab in Resources under mGrayPanel and passes it the item id,
    /// position and rotary detail text.
    /// </summary>
    private void OpenGrayPanel(int id, int position)
    {
        GameObject obj = Resources.Load("GameController/Prefab/Skill/GrayPanel", typeof(GameObject)) as GameObject;
        GameObject go = (GameObject)Instantiate(obj);
        go.transform.parent = mGrayPanel.transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        ShortcutGrayPanel sgp = go.GetComponent<ShortcutGrayPanel>();
        sgp.targetid = id;
        sgp.flag = 0;    //证明是装备的处理
        sgp.itempos = position;
        sgp.SetDetail(RotaryContrillers.RotaryDetailString);
    }

    public void enterEquipSelect(object param)
    {
        // Any equip-select message closes the afmenu window this panel belongs to.
        AFUIManager.GetInstance().Close("afmenu");
    }

    /// <summary>
    /// _arr holds the sprite index, the drag x offset and the drag y offset. An offset under half a
    /// slot (48) is zero steps, and larger ones take (|d| - 48) / 96 + 1 steps, truncated. For dx =
    /// -150 that is 2 steps left, and for dy = -100 it is 1 row down. A sprite in slot 12 would
    /// target 1 * 10 + 12 - 2 = 20.
    /// </summary>
    public void DragHandler(float[] _arr, bool isEnter)
    {
        if (EquipArr == null || EquipArr.Count == 0)
        {
            return;
        }

        int _id = (int)_arr[0];

        if (EquipArr.Count - 1 < _id || EquipArr[_id] == null)
        {
            return;
        }

        float DistanceX = Mathf.Abs(_arr[1]);
        float DistanceY = Mathf.Abs(_arr[2]);

        Vector3 Pos = EquipArr[_id].transform.localPosition + new Vector3(0, 0, -1);

        int XBG = (int)((DistanceX - gridBGWidth / 2) / gridBGWidth + 1);
        XBG = DistanceX < gridBGWidth / 2 ? 0 : XBG;
        XBG = _arr[1] < 0 ? -XBG : XBG;

        int YBG = (int)((DistanceY - gridBGWidth / 2) / gridBGWidth + 1);
        YBG = DistanceY < gridBGWidth / 2 ? 0 : YBG;
        YBG = _arr[2] < 0 ? YBG : -YBG;
        for (int i = 0; i < MaxEquipNum; i++)
        {
            int index = YBG * column + i + XBG;
            // Dropping out of range, on the index equal to MaxEquipNum, or while not showing all
            // items animates the sprite back by the drag offset over 0.2 seconds instead of moving
            // it.
            if (index > Equip2V3.GetLength(0) || index == MaxEquipNum || this.ShowStat != EquipShowStat.ALLItem)
            {
                Vector3 GoalPos = Pos - new Vector3(_arr[1], _arr[2], 0);
                iTween.MoveTo(EquipArr[_id].gameObject, iTween.Hash("position", GoalPos,
                    "time", 0.2f, "EaseType", iTween.EaseType.linear, "islocal", true));
                return;
            }
            if (Equip2V3[i, 0] == _id)
            {
                // A negative or occupied target also sends the sprite back.
                if (index < 0 || Equip2V3[index, 0] != -1)
                {
                    Vector3 GoalPos = Pos - new Vector3(_arr[1], _arr[2], 0);
                    iTween.MoveTo(EquipArr[_id].gameObject, iTween.Hash("position", GoalPos,
                        "time", 0.2f, "EaseType", iTween.EaseType.linear, "islocal", true));
                    return;
                }

                EquipArr[_id].transform.localPosition = new Vector3(Equip2V3[index, 1], Equip2V3[index, 2], -4);
                EquipSpr es = EquipArr[_id].gameObject.GetComponent<EquipSpr>();
                if (es != null && Global.mInterClient != null)
                {
                    // The server swap uses the item's current server position and the target slot
                    // plus Offset, so depot moves stay within the 1000-based range.
                    Global.mInterClient.ItemPositionExchange(es.it.mPosition, index + Offset);
                }
                Equip2V3[index, 0] = _id;
                Equip2V3[i, 0] = -1;
                break;
            }
        }
    }

    /// <summary>
    /// Runs when a drop lands inside EquipBg's scaled rectangle, centred on this transform. It
    /// requests an exchange into the first empty slot index, or slot 0 if none is empty. That index
    /// has no Offset added.
    /// </summary>
    public void CheckPos(float x, float y, int id, int pos)
    {
        float w = EquipBg.transform.localScale.x;
        float h = EquipBg.transform.localScale.y;
        if (x < transform.localPosition.x + w / 2)
        {
            if (x > transform.localPosition.x - w / 2)
            {
                if (y < transform.localPosition.y + h / 2)
                {
                    if (y > transform.localPosition.y - h / 2)
                    {
                        int j = 0;
                        for (int i = 0; i < Equip2V3.GetLength(0); i++)
                        {
                            if (Equip2V3[i, 0] == -1)
                            {
                                j = i;
                                break;
                            }
                        }
                        Global.mInterClient.ItemPositionExchange(pos, j);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Undoes selling previews by showing every sprite again with its full stack count.
    /// </summary>
    public void SellRep(object param)
    {
        for (int i = 0; i < EquipArr.Count; i++)
        {
            EquipArr[i].gameObject.SetActive(true);
            EquipArr[i].TheLabel.text = EquipArr[i].it.mZipNum.ToString();
        }
    }

    /// <summary>
    /// Same restore as SellRep, but for the first sprite at Pos only.
    /// </summary>
    public void SellRepItem(int Pos)
    {
        for (int i = 0; i < EquipArr.Count; i++)
        {
            if (EquipArr[i].it.mPosition == Pos)
            {
                EquipArr[i].gameObject.SetActive(true);
                EquipArr[i].TheLabel.text = EquipArr[i].it.mZipNum.ToString();
                break;
            }
        }
    }

    //卖东西卖一个就更新列表,但是只限于堆叠物品
    public void SellSetObj(int Pos, int Num)
    {
        // Previews selling Num pieces. A stack of 10 with 3 sold shows 7, and selling 10 or more
        // hides the sprite.
        for (int i = 0; i < EquipArr.Count; i++)
        {
            if (EquipArr[i].it.mPosition == Pos)
            {
                if (Num < EquipArr[i].it.mZipNum)
                {
                    EquipArr[i].TheLabel.text = (EquipArr[i].it.mZipNum - Num).ToString();
                }
                else
                {
                    EquipArr[i].gameObject.SetActive(false);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Places every live sprite at the slot of its own server position. It writes a running counter
    /// as the occupant number, and that counter equals the sprite's index because every index below
    /// the count is present. The loop stops at MaxEquipNum, so sprites with a higher index are not
    /// repositioned.
    /// </summary>
    private void ItemPosHander()
    {
        EquipReady.Clear();
        InitArr();
        switch (this.ShowStat)
        {
            case EquipShowStat.ALLItem:
                for (int i = 0; i < EquipArr.Count; i++)
                {
                    EquipArr[i].gameObject.SetActive(true);
                    EquipReady[i] = EquipArr[i];
                }
                break;
        }

        int keyPos = 0;
        for (int i = 0; i < MaxEquipNum; i++)
        {
            if (EquipReady.ContainsKey(i))
            {
                if (this.ShowStat == EquipShowStat.ALLItem)
                {
                    EquipReady[i].transform.localPosition = new Vector3(Equip2V3[EquipReady[i].it.mPosition - Offset, 1],
                        Equip2V3[EquipReady[i].it.mPosition - Offset, 2], -4);
                    Equip2V3[EquipReady[i].it.mPosition - Offset, 0] = keyPos;
                    EquipReady[i].EquipBt.buttonNum = i;
                    keyPos++;
                }
                else
                {
                    foreach (EquipSpr item in EquipReady.Values)
                    {
                        if (EquipReady[i].it.mPosition > item.it.mPosition)
                        {
                            keyPos++;
                        }
                    }
                    EquipReady[i].transform.localPosition = new Vector3(Equip2V3[keyPos, 1], Equip2V3[keyPos, 2], -4);
                    Equip2V3[keyPos, 0] = keyPos;
                    EquipReady[i].EquipBt.buttonNum = i;
                    keyPos = 0;
                }
            }
        }
    }

    /// <summary>
    /// Chooses the glow colour from the definition's quality; an empty colour string turns the
    /// effect off.
    /// </summary>
    void SetItemEffect(EquipSpr espr)
    {
        // 设置特效
        espr.OpenEffect = true;
        int quality = Global.mInterClient.mItemDesp2[espr.it.mTypeID].mQuality;
        espr.EffectColor = EquipUtil.GetEffectColor(quality);
        if (espr.EffectColor.Equals(string.Empty))
        {
            espr.OpenEffect = false;
        }
    }

    /// <summary>
    /// Asks the server to sort the bag (type 0) or the depot (type 1), after clearing the new
    /// markers, and restarts the arrange button's slider animation. Nothing happens while a
    /// confirmation dialog is open.
    /// </summary>
    public void Arrange()
    {
        if (ready_Discard)
        {
            return;
        }
        int theBagType = 0;

        switch (mMode)
        {
            case EquipMode.Equip:
                ItemUtil.ClearAllNewTipBag();
                theBagType = 0;
                break;
            case EquipMode.Depot:
                ItemUtil.ClearAllNewTipStorage();
                theBagType = 1;
                break;
        }
        Global.mInterClient.SortItem(theBagType);

        mSliderShower.Restart();
    }

    void Show_Click()
    {
        string itemName = null;
        lock (Global.mInterClient.mItemDesp2)
        {
            if (Global.mInterClient.mItemDesp2.ContainsKey(TargetObj.it.mTypeID))
            {
                InterItemDef def = Global.mInterClient.mItemDesp2[TargetObj.it.mTypeID];
                // Builds the "##position,name##" token that the chat window receives for showing
                // off an item. If the type has no definition the name stays null.
                itemName = "##" +
                    TargetObj.it.mPosition + "," +
                    def.mName +
                    "##";
            }
        }

        Dictionary<string, string> args = new Dictionary<string, string>();
        args["way"] = "展示";
        args["name"] = itemName;
        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("聊天", null, args));
    }

    /// <summary>
    /// Opens the opening-event window on its recharge tab.
    /// </summary>
    public void ReCharge()
    {
        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("开服活动", null, "充值"), null);
    }

    /// <summary>
    /// Bound items cannot be dropped. Otherwise the item is captured, a confirmation is requested
    /// by message, and every sprite's collider is turned off until the answer arrives, so no other
    /// item can be picked meanwhile.
    /// </summary>
    public void Discard_Click()
    {
        if (TargetObj.Binding)
        {
            Global.Alert("亲，绑定物品不能丢弃哦！");
            return;
        }
        DiscardItem = TargetObj.it;
        ConfirmWindowParam confirmParam = new ConfirmWindowParam();
        confirmParam.text = "[FFFF00]是否丢弃物品？[-]";
        confirmParam.clickbutton = onConfirmDiscardResult;
        confirmParam.windowTitle = "确认提示";
        MsgDispatch.SendMsg(MsgOpenConfirmWindow, confirmParam);
        for (int i = 0; i < EquipArr.Count; i++)
        {
            if (EquipArr[i] != null)
            {
                Collider c = EquipArr[i].gameObject.GetComponent<Collider>();
                if (c != null)
                    c.enabled = false;
            }
        }
        ready_Discard = true;
    }

    /// <summary>
    /// A drop is requested only for a yes answer, but colliders are restored for both answers.
    /// </summary>
    void onConfirmDiscardResult(bool result)
    {
        if (result && DiscardItem != null)
        {
            Global.mInterClient.DropItem(DiscardItem.mPosition, DiscardItem.mTypeID);
        }
        CloseDiscardPanel();
    }

    /// <summary>
    /// Turns colliders back on and clears ready_Discard, skipping missing sprites or colliders.
    /// </summary>
    private void CloseDiscardPanel()
    {
        for (int i = 0; i < EquipArr.Count; i++)
        {
            if (EquipArr[i] == null) { continue; }
            EquipSpr spr = EquipArr[i];
            if (spr == null) { continue; }
            Collider c = spr.gameObject.GetComponent<Collider>();
            if (c == null) { continue; }
            c.enabled = true;
        }
        ready_Discard = false;
    }

    /// <summary>
    /// Works like discard but with no binding check. The callback also reads TargetObj at answer
    /// time rather than a captured item.
    /// </summary>
    public void Destroy_Click()
    {
        ConfirmWindowParam oklistener;
        oklistener = new ConfirmWindowParam();
        oklistener.text = "[FFFF00]物品销毁将永久消失，不可找回，\n是否继续销毁该物品？[-]";
        oklistener.clickbutton = onConfirmDestroyResult;

        MsgDispatch.SendMsg(MsgOpenConfirmWindow, oklistener);
        for (int i = 0; i < EquipArr.Count; i++)
        {
            if (EquipArr[i] != null)
            {
                Collider c = EquipArr[i].gameObject.GetComponent<Collider>();
                if (c != null)
                    c.enabled = false;
            }
        }
        ready_Discard = true;
    }

    public void onConfirmDestroyResult(bool result)
    {
        if (result)
        {
            Global.mInterClient.DestoryItem(TargetObj.it.mPosition, TargetObj.it.mTypeID);
        }
        CloseDestroyPanel();
    }

    /// <summary>
    /// Shared by the destroy and break-down confirmations to unlock the grid again.
    /// </summary>
    public void CloseDestroyPanel()
    {
        for (int i = 0; i < EquipArr.Count; i++)
        {
            if (EquipArr[i] != null)
            {
                Collider c = EquipArr[i].gameObject.GetComponent<Collider>();
                if (c != null)
                    c.enabled = true;
            }
        }
        ready_Discard = false;
    }

    /// <summary>
    /// The confirmation text warns separately when the equipment has gems set in it.
    /// </summary>
    public void BreakDown_Click()
    {
        string confirmText;
        if (EquipUtil.CheckHasStone(TargetObj.it))
        {
            confirmText = "装备镶嵌有宝石，是否继续分解？";
        }
        else
        {
            confirmText = "物品将会被分解，是否继续？";
        }

        ConfirmWindowParam oklistener;
        oklistener = new ConfirmWindowParam();
        oklistener.text = confirmText;
        oklistener.clickbutton = onConfirmBreakDownResult;

        MsgDispatch.SendMsg(MsgOpenConfirmWindow, oklistener);
        for (int i = 0; i < EquipArr.Count; i++)
        {
            EquipArr[i].gameObject.GetComponent<Collider>().enabled = false;
        }
        ready_Discard = true;
    }

    private void onConfirmBreakDownResult(bool result)
    {
        if (result)
        {
            // EquipBreakDowner does the break-down of the target item; this panel only collects
            // the confirmation.
            EquipBreakDowner breakDowner = new EquipBreakDowner();
            breakDowner.BreakDown(TargetObj.it);
        }
        CloseDestroyPanel();
    }

    //打开仓库
    public void OpenDepot()
    {
        if (VIP.VIPTIME > 0 || showPutToDepot)
        {
            Initial(EquipMode.Depot);
            ItemUtil.ClearAllNewTipBag();
        }
        else
        {
            DepotTipPanel.SetActive(true);
        }
    }

    /// <summary>
    /// The request is sent only when the character has at least 120 mVCoin. Otherwise the buy panel
    /// is swapped for the shortage tip.
    /// </summary>
    public void BuyVip()
    {
        //购买vip
        if (Global.mInterClient.mMainCharacter.mVCoin >= 120)
        {
            Global.mInterClient.ReqToBuyVip(0);
            CloseDepotTip();
        }
        else
        {
            DepotBuyPanel.SetActive(false);
            DepotBuyTip.SetActive(true);
        }
    }

    /// <summary>
    /// Returns the depot tip and its two sub-panels to their starting state.
    /// </summary>
    public void CloseDepotTip()
    {
        DepotTipPanel.SetActive(false);
        DepotBuyPanel.SetActive(true);
        DepotBuyTip.SetActive(false);
    }

    //打开随身杂货铺
    public void OpenPortableShop()
    {
        AFUIManager.GetInstance().Open("afmenu",new FullShieldWindowMsg("随身商店",null,null), null);
    }

    //一键分解
    public void OneKeyBreakDownClick()
    {
        // The break-down window receives 0 for the bag and 1 for the depot.
        int type = 1;
        switch (mMode)
        {
            case EquipMode.Equip:
                type = 0;
                break;
            case EquipMode.Depot:
                type = 1;
                break;
        }
        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("装备分解", null, type), null);
    }

    /// <summary>
    /// Sends a use of exactly one piece. For stacks larger than one, the tip is told not to close,
    /// so the player can use again from it.
    /// </summary>
    private void Use_Click()
    {        
        if(TargetObj.it.mZipNum>1)
        {
            ItemTipPanel.Instance.readyClose =false;        
        }
        
        // These subtypes play the item-use sound, 1003, before the request is sent.
        if(TargetObj.it.mSubType == 1 || TargetObj.it.mSubType == 2 || TargetObj.it.mSubType == 4 || TargetObj.it.mSubType == 5 || TargetObj.it.mSubType == 7 || TargetObj.it.mSubType == 8)
        {
            uiMsgReceive._UseItemSound.PlaySound(1003);      //播放使用药品的声音
        }
        Global.mInterClient.BagUseItem(TargetObj.it.mPosition, TargetObj.it.mTypeID, 1);
    }

    //一键使用，此处是弹出数量选择板
    private void OneKeyUse_Click()
    {
        if (TargetObj.it.mSubType == 1 || TargetObj.it.mSubType == 2 || TargetObj.it.mSubType == 4 || TargetObj.it.mSubType == 5 || TargetObj.it.mSubType == 7 || TargetObj.it.mSubType == 8)
        {
            uiMsgReceive._UseItemSound.PlaySound(1003);
        }
        SelectNumberPanel.Create(objResource, "一键使用", "选择数量", TargetObj.it.mZipNum, TargetObj.it.mZipNum,
            nowEquipSpr.TheTexture.material, nowEquipSpr.EffectColor, otherPanelTran, OnOneKeyUseCallBack);
    }

    //一键使用的回调，发送数据
    private void OnOneKeyUseCallBack(int number)
    {
        Global.mInterClient.BagUseItem(TargetObj.it.mPosition, TargetObj.it.mTypeID, number);
    }

    //放入仓库
    public void PutToDepot()
    {
        int TargetPos = -1;
        int EquipPos = 1048 + Global.mInterClient.mMainCharacter.mDepotSlotAdd;

        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            for (int i = 1000; i < EquipPos; i++)
            {
                if (!Global.mInterClient.mMainCharacter.mItems.ContainsKey(i))
                {
                    TargetPos = i;
                    break;
                }
            }
        }
        if (TargetPos == -1)
        {
            Global.Alert("仓库已满,无法存入");
            return;
        }
        Global.mInterClient.ItemPositionExchange(TargetObj.it.mPosition, TargetPos);
    }

    /// <summary>
    /// A stack of two or fewer splits off one piece at once. Larger stacks open a picker limited to
    /// mZipNum - 1 with a starting value of 1, so at least one piece stays: a stack of 10 allows 1
    /// to 9.
    /// </summary>
    private void Divide_Click()
    {
        if (TargetObj.it.mZipNum <= 2)
        {
            Global.mInterClient.DivideItem(TargetObj.it.mPosition, 1);
            return;
        }

        SelectNumberPanel.Create(objResource, "拆分物品", "选择数量", TargetObj.it.mZipNum - 1, 1,
            nowEquipSpr.TheTexture.material, nowEquipSpr.EffectColor, otherPanelTran, DivideCallBack);
    }

    private void DivideCallBack(int number)
    {
        Global.mInterClient.DivideItem(TargetObj.it.mPosition, number);
    }

    public void FreshVcoin()
    {
        Global.mInterClient.FreshVcoin();
    }

    /// <summary>
    /// Switches back to the bag view and clears the depot's new markers.
    /// </summary>
    public void OpenEquip()
    {
        Initial(EquipMode.Equip);
        ItemUtil.ClearAllNewTipStorage();
    }

    public void ClickSound()
    {
        Global.OpenCloseSound();
    }

    void Shortcut_Click()
    {
        TryShortcutSelect(TargetObj.it.mTypeID, TargetObj.it.mPosition);
    }

    /// <summary>
    /// Moves the target item into the first free bag position, scanning from 0 below MaxEquipNum.
    /// If none is free it alerts and sends nothing.
    /// </summary>
    void PutToEquip()
    {
        int TargetPos = -1;
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            for (int i = 0; i < MaxEquipNum; i++)
            {
                if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(i))
                {
                    continue;
                }
                else
                {
                    TargetPos = i;
                    break;
                }
            }
        }
        if (TargetPos == -1)
        {
            Global.Alert("背包已满,无法取出");
            return;
        }
        Global.mInterClient.ItemPositionExchange(TargetObj.it.mPosition, TargetPos);
    }
}
