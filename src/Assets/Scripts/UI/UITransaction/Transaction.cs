/*
 * Runs the player-to-player trade window. It lays out the player's bag as a 49-slot grid and
 * mirrors the partner's offered items and money from the main character's trade state. The player
 * offers items by dragging them or through the item tip, and offers game money or ingots through a
 * slider panel. OpenTransactionPanel is the refresh point: it runs on Start and whenever message
 * 16183 arrives, and it rebuilds only the partner side. Money offers go to the server as
 * differences over the totals cached at the last refresh. Icons load asynchronously and share
 * materials by icon ID.
 */
using UnityEngine;
using System.Collections.Generic;
using AFEngine;
using InterMsg;
using System;


public class Transaction : MonoBehaviour 
{
    public UIMsgReceive _UIMsgReceive;
    public GameObject Res_ItemBg;
    public GameObject Res_Item;
    public UISprite mTitle;
    public GameObject AddPanel;
    /// <summary>
    /// 0 means the add panel edits game money; any other value means ingots (VCoin).
    /// </summary>
    private int AddPanelType;
    public UISlider AddSlider;
    public UILabel AddPanelInputLabel;
    public UILabel TransactionStatus;
    public UILabel playerName;
    public UILabel mPlayerVCoin;
    public UILabel mPlayerGameMoney;
    public UILabel mMainVCoin;
    public UILabel mMainGameMoney;
    public Transform ItemPanel;
    public Transform EquipItemPanel;
    /// <summary>
    /// Set by LoadEquipItem so the bag grid is built only once, even though OpenTransactionPanel
    /// runs on every trade update.
    /// </summary>
    private bool loadEquip = false;
    public Shader Item_Shader;

    /// <summary>
    /// Game money and ingots this player has already offered, captured in OpenTransactionPanel;
    /// AddPanelEnter sends only the difference from these.
    /// </summary>
    private int MainCoinNum;
    private int MainIngotNum;

    /// <summary>
    /// Item last shown in the tip by showPanel; PutToTransaction offers the bag item at its
    /// position.
    /// </summary>
    private InterItem TargetObj;
    public GameObject enterButton;//确定按钮
    public GameObject InputCoin;  //设置元宝
    public GameObject InputMoney; //设置金币
    public Transform mItemTip;
    /// <summary>
    /// While true, Update stops reconciling the input label with the slider, so a drag in progress
    /// is not overwritten.
    /// </summary>
    public bool mDragAddPanelSlider = false;

    public UILabel labelTransactionTips;
    /// <summary>
    /// When true, OnDisable skips CloseTrade; it is set only when the trade target has become
    /// empty.
    /// </summary>
    private bool IsTradeSuccessful = false;

    /// <summary>
    /// Keyed by bag position; used to hide a bag slot's sprite once its item is offered.
    /// </summary>
    Dictionary<int, EquipSpr> EquipItemArr = new Dictionary<int, EquipSpr>();//装备栏
    Dictionary<int, GameObject> ItemArr = new Dictionary<int, GameObject>();//我拖进交易框的物品装备
    Dictionary<int, GameObject> DesItemArr = new Dictionary<int, GameObject>();//其他玩家拖进交易框的物品装备

    Dictionary<int, int> ItemArrType = new Dictionary<int, int>();//我拖进交易框的物品装备ID
    Dictionary<int, int> DesItemArrType = new Dictionary<int, int>();//其他玩家拖进交易框的物品装备ID

    /// <summary>
    /// Materials cached by icon ID, so items sharing an icon share one material.
    /// </summary>
    Dictionary<string, Material> ItemMat = new Dictionary<string, Material>();
    string ImageFormat = ".png";

    public List<UISprite> mTransactionItemBG = new List<UISprite>();

    /// <summary>
    /// Stays -1 until OpenTransactionPanel finds the partner's ghost by name; it is passed to the
    /// item tip for the partner's items.
    /// </summary>
    int mTradeTargetID = -1;

    /// <summary>
    /// Static flag that is true from Awake to OnDestroy, so other code can tell whether a trade
    /// window exists.
    /// </summary>
    public static bool isOpening = false;

    // Use this for initialization
    void Awake()
    {
        isOpening = true;
        // Message 16183 triggers a full refresh from the trade state; it is paired with
        // RemoveListener in OnDestroy.
        MsgDispatch.AddListener(16183, OtherPlayerTradeInfo);
    }

    void OnDestroy()
    {
        MsgDispatch.RemoveListener(16183, OtherPlayerTradeInfo);
        isOpening = false;
    }

    void OtherPlayerTradeInfo(object param)
    {
        OpenTransactionPanel();
    }

    void Start()
    {
        _UIMsgReceive = Global.mUIReceive.GetComponent<UIMsgReceive>();
        InitEquipItemBg();
        for (int i = 0; i < mTransactionItemBG.Count; i++)
        {
            mTransactionItemBG[i].atlas = Global.ItemAtlas;
        }
        // First refresh; later ones come from message 16183.
        OpenTransactionPanel();
        // Shows the daily ingot trade limit in red using NGUI color markup.
        labelTransactionTips.text = "[ff0000]每日交易元宝限额 " + Global.mInterClient.mTradeLimitVcoinDay + "[-]";
    }

    void Update()
    {
        // Every fifth frame, unless the slider is held, the typed amount is clamped and the slider
        // is moved to match.
        if (Time.frameCount % 5 == 0 && mDragAddPanelSlider == false)
        {
            AddPanelLabelHander();
        }
    }

    /// <summary>
    /// Builds 49 empty slot backgrounds in a 5-column grid, 106 units apart, starting at (-212,
    /// 236). The expression i - (i/5)*5 is the column. Slot 7, for example, is in column 2 and row
    /// 1, so it lands at (2*106-212, 236-106) = (0, 130).
    /// </summary>
    void InitEquipItemBg()
    {
        int i = 0;
        float x = -212;
        float maxx = 236;
        float incc = 106;

        for (; i < 49; i++)
        {
            GameObject nItemBg = (GameObject)Instantiate(Res_ItemBg);
            UISprite nSprite = nItemBg.GetComponent<UISprite>();
            nSprite.atlas = Global.ItemAtlas;
            nSprite.width = 96;
            nSprite.height = 96;
            nItemBg.transform.parent = EquipItemPanel;
            nItemBg.transform.localScale = Vector3.one;
            float xx = (i - (i / 5) * 5) * incc + x;
            float yy = maxx - (i / 5) * incc;
            nItemBg.transform.localPosition = new Vector3(xx, yy, 0);
            nItemBg.GetComponent<BoxCollider>().size = new Vector3(105, 105, 0);
        }
    }

    /// <summary>
    /// Can be called repeatedly: the bag grid is built once, and the partner's sprites are
    /// destroyed and rebuilt on each call.
    /// </summary>
    public void OpenTransactionPanel()
    {
        // An empty trade target means the trade has ended; setting the flag stops OnDisable from
        // sending another CloseTrade when the menu closes.
        if (Global.mInterClient.mMainCharacter.mTradeTarget == System.String.Empty)
        {
            IsTradeSuccessful = true;
            AFUIManager.GetInstance().Close("afmenu");
            return;
        }
        // Resolved once, by scanning the map ghosts for the partner's name under a lock on the
        // ghost table.
        if (mTradeTargetID == -1)
        {
            lock (Global.mInterClient.mMap.mGhosts)
            {
                foreach (InterGhost g in Global.mInterClient.mMap.mGhosts.Values)
                {
                    if (g.mName == Global.mInterClient.mMainCharacter.mTradeTarget)
                    {
                        mTradeTargetID = (int)g.mID;
                        break;
                    }
                }
            }
        }
        // A value of 1 means the partner has confirmed.
        if (Global.mInterClient.mMainCharacter.mTradeDesSubmit == 1)
        {
            playerEnter(true);
        }
        // Only the partner's sprites are destroyed; this player's offered sprites stay, since they
        // are created locally at the moment of offering.
        ClearArr(false);
        if (!loadEquip)
        {
            LoadEquipItem();
        }
        // Each partner item is recreated with isMain false, and each call also re-lays out both
        // columns.
        lock (Global.mInterClient.mMainCharacter.mDesTradeItems)
        {
            foreach (object objitem in Global.mInterClient.mMainCharacter.mDesTradeItems.Values)
            {
                if (objitem != null)
                {
                    InterItem item = (InterItem)objitem;
                    CreateItem(item, false);
                }
            }
        }
        // The partner's amounts go to one side and this player's offered amounts to the other; the
        // player's amounts are also cached as the base for AddPanelEnter.
        mPlayerGameMoney.text = Global.mInterClient.mMainCharacter.mTradeDesGameMoney.ToString();
        mPlayerVCoin.text = Global.mInterClient.mMainCharacter.mTradeDesVcoin.ToString();
        mMainVCoin.text = Global.mInterClient.mMainCharacter.mTradeVcoin.ToString();
        MainIngotNum = Global.mInterClient.mMainCharacter.mTradeVcoin;
        mMainGameMoney.text = Global.mInterClient.mMainCharacter.mTradeGameMoney.ToString();
        MainCoinNum = Global.mInterClient.mMainCharacter.mTradeGameMoney;
        playerName.text = Global.mInterClient.mMainCharacter.mTradeTarget + "(Lv" + Global.mInterClient.mMainCharacter.mTradeDesLevel + ")";
    }

    /// <summary>
    /// Creates a sprite for each bag item whose position is 0–99, on the same 5-column grid as the
    /// backgrounds. Here y starts at 237 instead of 236, and z is -1 so the sprite sits in front.
    /// Position 12, for example, goes to column 2, row 2: (0, 237-212) = (0, 25).
    /// </summary>
    void LoadEquipItem()
    {
        loadEquip = true;

        float x = -212;
        float maxx = 237;
        float incc = 106;
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            foreach (object objitem in Global.mInterClient.mMainCharacter.mItems.Values)
            {
                InterItem item = (InterItem)objitem;
                if (item != null && item.mPosition >= 0 && item.mPosition < 100)
                {
                    GameObject nItemBg = (GameObject)Instantiate(Res_Item);
                    nItemBg.transform.parent = EquipItemPanel;
                    nItemBg.transform.localScale = Vector3.one;
                    BoxCollider nItemCollider = nItemBg.GetComponent<Collider>() as BoxCollider;
                    nItemCollider.size = new Vector3(102, 102, 0);
                    float xx = (item.mPosition - (item.mPosition / 5) * 5) * incc + x;
                    float yy = maxx - (item.mPosition / 5) * incc;
                    nItemBg.transform.localPosition = new Vector3(xx, yy, -1);
                    EquipSpr nSprite = nItemBg.GetComponent<EquipSpr>();
                    EquipButton bt = nSprite.EquipBt;
                    bt.ItemPanel = EquipItemPanel.gameObject;
                    nSprite._UiMsgReceive = _UIMsgReceive;
                    nSprite.it = item;
                    // Pushes the effect to z 1, behind the icon.
                    nSprite.ItemEffect.gameObject.transform.localPosition = new Vector3(nSprite.ItemEffect.transform.localPosition.x, nSprite.ItemEffect.transform.localPosition.y, 1);
                    string aa;
                    string bb;
                    lock (Global.mInterClient.mItemDesp2)
                    {
                        aa = ToolsID2String.tran(Global.mInterClient.mItemDesp2[item.mTypeID].mIconID);
                        // The icon path is data/i/ plus the converted icon ID plus the .png
                        // extension.
                        bb = "data/i/" + aa + ImageFormat;
                        nSprite.OpenEffect = true;
                        int quality = Global.mInterClient.mItemDesp2[item.mTypeID].mQuality;
                        nSprite.EffectColor = EquipUtil.GetEffectColor(quality); // 特效的颜色值
                        // An empty color string from GetEffectColor turns the quality glow off.
                        if (nSprite.EffectColor.Equals(string.Empty))
                        {
                            nSprite.OpenEffect = false;
                        }
                    }
                    // The stack count label appears only for stacks larger than one.
                    if (item.mZipNum > 1)
                    {
                        nSprite.TheLabel.gameObject.SetActive(true);
                        nSprite.TheLabel.text = item.mZipNum.ToString();
                        nSprite.TheLabel.transform.localPosition = new Vector3(41f, -30f, -2f);
                    }
                    else
                    {
                        nSprite.TheLabel.gameObject.SetActive(false);
                    }
                    NetLoadParam param = new NetLoadParam();
                    param.IconID = aa;
                    param.espr = nSprite;
                    // The icon arrives later through LoadDone_SetIcon, which needs the sprite and
                    // icon ID carried in param.
                    Global.netload.LoadData(bb, LoadDone_SetIcon, param, false);
                    nItemBg.name = "Item" + item.mPosition;
                    bt.TransactionTarget = this;
                    bt.buttonNum = item.mTypeID;
                    bt.ItemPos = item.mPosition;
                    bt.isEquip = false;
                    // Bit 1 of mItemFlags marks binding; type 19003 is exempt here, so it stays
                    // unlocked in the grid.
                    if ((item.mItemFlags & 1) != 0 && item.mTypeID != 19003) //绑定的装备不允许交易
                    {
                        nSprite.Binding = true;
                    }
                    else
                    {
                        nSprite.Binding = false;
                    }
                    nSprite.EquipBt.TransactionClick = true;
                    nSprite.SetUpgradeCount(item.mUpgradeCount);
                    nSprite.SetEquipItemLockStatus(nSprite.Binding);
                    // A repeated position replaces the stored sprite.
                    if (EquipItemArr.ContainsKey(item.mPosition))
                    {
                        EquipItemArr[item.mPosition] = nSprite;
                    }
                    else
                    {
                        EquipItemArr.Add(item.mPosition, nSprite);
                    }
                }

            }
        }
    }

    //检测拖东西
    public bool CheckPos(float x, float y, int id, int pos, GameObject Item)
    {
        x = x + EquipItemPanel.localPosition.x;
        y = y + EquipItemPanel.localPosition.y;

        float x1 = -212;
        float maxx = 237;
        float incc = 106;

        Item.transform.parent = EquipItemPanel;

        float xx = (pos - (pos / 5) * 5) * incc + x1;
        Item.transform.parent = EquipItemPanel;
        float yy = maxx - (pos / 5) * incc;
        Item.transform.localPosition = new Vector3(xx, yy, -1);
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(pos))
            {
                InterItem item = (InterItem)Global.mInterClient.mMainCharacter.mItems[pos];
                if (item != null && (item.mItemFlags & 1) != 0)
                {
                    Global.Alert("亲，绑定物品不能交易哦！");
                    return false;
                }
            }
        }
        if (ItemArr.Count >= 6)
        {
            return false;
        }

        float incre = 116.75f;

        Vector2 nBaseEquipPos = new Vector2(-467, -146.2f);
        for (int i = 0; i < 5; i++)
        {
            //交易框
            Vector2 nTempPos = new Vector2(nBaseEquipPos.x + i * incre, nBaseEquipPos.y);
            if (x < nTempPos.x + 50 && x > nTempPos.x - 50 && y > nTempPos.y - 50 && y < nTempPos.y + 50)
            {
                Global.mInterClient.TradeAddItem(pos, id);
                lock (Global.mInterClient.mMainCharacter.mItems)
                {
                    if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(pos))
                    {
                        CreateItem((InterItem)Global.mInterClient.mMainCharacter.mItems[pos], true);
                    }
                }
                return true;
            }
        }
        return false;
    }

    //add item
    private void CreateItem(InterItem item, bool isMain)
    {
        if (Res_Item != null)
        {
            GameObject nItemBg = (GameObject)Instantiate(Res_Item);
            nItemBg.transform.parent = ItemPanel;
            nItemBg.transform.localScale = Vector3.one;
            BoxCollider nItemCollider = nItemBg.GetComponent<Collider>() as BoxCollider;
            if (nItemCollider != null)
            {
                nItemCollider.size = new Vector3(102, 102);
            }
            EquipSpr nSprite = nItemBg.GetComponent<EquipSpr>();
            if (nSprite != null)
            {
                EquipButton bt = nSprite.EquipBt;
                if (bt != null)
                {
                    bt.ItemPanel = ItemPanel.gameObject;
                    nSprite._UiMsgReceive = _UIMsgReceive;
                    nSprite.it = new InterMsg.InterItem();
                    nSprite.it.mTypeID = item.mTypeID;
                    nSprite.it.mPosition = item.mPosition;
                    nSprite.it.mDuration = item.mDuration;
                    nSprite.it.mDuraMax = item.mDuraMax;
                    nSprite.it.mAddAC = item.mAddAC;
                    nSprite.it.mAddDC = item.mAddDC;
                    nSprite.it.mAddSC = item.mAddSC;
                    nSprite.it.mAddMC = item.mAddMC;
                    nSprite.it.mAddMAC = item.mAddMAC;
                    nSprite.it.mAddHp = item.mAddHp;
                    nSprite.it.mAddMp = item.mAddMp;
                    nSprite.it.mComat_effectiveness = item.mComat_effectiveness;
                    nSprite.mTradeItem = true;
                    nSprite.ItemEffect.gameObject.transform.localPosition = new Vector3(nSprite.ItemEffect.transform.localPosition.x, nSprite.ItemEffect.transform.localPosition.y, 1);
                    if (Global.mInterClient != null)
                    {

                        lock (Global.mInterClient.mItemDesp2)
                        {
                            if (Global.mInterClient.mItemDesp2.ContainsKey(item.mTypeID))
                            {
                                string aa = ToolsID2String.tran(Global.mInterClient.mItemDesp2[item.mTypeID].mIconID);
                                string bb = "data/i/" + aa + ImageFormat;
                                NetLoadParam param = new NetLoadParam();
                                param.IconID = aa;
                                param.espr = nSprite;
                                Global.netload.LoadData(bb, LoadDone_SetIcon, param, false);

                                nSprite.OpenEffect = true;
                                int quality = Global.mInterClient.mItemDesp2[item.mTypeID].mQuality;
                                nSprite.EffectColor = EquipUtil.GetEffectColor(quality); // 特效的颜色值
                                if (nSprite.EffectColor.Equals(string.Empty))
                                {
                                    nSprite.OpenEffect = false;
                                }
                            }
                        }

                    }
                    if (item.mZipNum > 1)
                    {
                        nSprite.TheLabel.gameObject.SetActive(true);
                        nSprite.TheLabel.text = item.mZipNum.ToString();
                        nSprite.TheLabel.transform.localPosition = new Vector3(41f, -30, -2f);
                    }
                    else
                    {
                        nSprite.TheLabel.gameObject.SetActive(false);
                    }
                    // Draw order inside the slot: effect 4, icon 5, stack label 6, upgrade count
                    // 7.
                    nSprite.TheTexture.depth = 5;
                    nSprite.ItemEffect.depth = 4;
                    nSprite.TheLabel.depth = 6;
                    nSprite.SetUpgradeCount(item.mUpgradeCount);
                    nSprite.mUpgradeCount.depth = 7;
                    nItemBg.name = "Item" + item.mPosition.ToString();
                    bt.TransactionTarget = this;
                    bt.buttonNum = item.mTypeID;
                    bt.ItemPos = item.mPosition;
                    bt.isEquip = false;
                    bt.TransactionClick = true;
                    if (isMain)
                    {
                        ItemArr[item.mPosition] = nItemBg;
                        ItemArrType[item.mPosition] = item.mTypeID;
                    }
                    else
                    {
                        DesItemArr[item.mPosition] = nItemBg;
                        DesItemArrType[item.mPosition] = item.mTypeID;
                    }
                }
            }
        }
        // This runs even when no sprite was built, so the bag slot is hidden whenever isMain is
        // set.
        if (isMain)
        {
            if (EquipItemArr.ContainsKey(item.mPosition))
            {
                EquipItemArr[item.mPosition].gameObject.SetActive(false);
            }
        }
        ItemPos();
    }

    /// <summary>
    /// Lays out offered items in rows of three, 95 units apart, in dictionary enumeration order.
    /// Own items start from (-79, 70) and the partner's from (-414, 70). The fourth item wraps to
    /// column 0 of row 1: (-79, 70-95) = (-79, -25).
    /// </summary>
    void ItemPos()
    {
        //ItemPanel
        float incre = 95f;
        Vector2 nBase = new Vector2(-79, 70);
        int i = 0;
        int index = 0;
        foreach (GameObject go in ItemArr.Values)
        {
            go.transform.localPosition = new Vector3(nBase.x + i * incre, nBase.y - index * incre, -1);
            i++;
            if (i > 2)
            {
                i = 0;
                index++;
            }
        }
        //desPanel
        nBase = new Vector2(-414, 70);
        i = 0;
        index = 0;
        foreach (GameObject go in DesItemArr.Values)
        {
            go.transform.localPosition = new Vector3(nBase.x + i * incre, nBase.y - index * incre, -1);
            i++;
            if (i > 2)
            {
                i = 0;
                index++;
            }
        }
    }

    /// <summary>
    /// Opens the item tip for a clicked sprite. Sprites above local y 0 are shown with the
    /// partner's ID, and others with the current map target's parameter. Only sprites not yet
    /// offered get the button that calls PutToTransaction. mItemTip is moved onto the clicked
    /// sprite's parent and position, and the item is kept in TargetObj for that button.
    /// </summary>
    public void showPanel(GameObject Gobj)
    {
        EquipSpr nSprite = Gobj.GetComponent<EquipSpr>();
        int id = -1;

        if (nSprite.it.mTypeID == 19003) //如果是游戏币 点击物品时 不显示
        {
            return;
        }

        if (Gobj.transform.localPosition.y > 0)
        {
            id = mTradeTargetID;
        }
        else
        {
            id = (int)DisplayMap.mTarget.mParam;//For ItemTipPanel				
        }

        ItemTipPanel.Instance.Init(nSprite.it, 0, string.Empty, true, true, id);
        if (!nSprite.mTradeItem)
        {
            Dictionary<string, ItemTipButtonMsg.ClickCallBack> nDic = new Dictionary<string, ItemTipButtonMsg.ClickCallBack>();
            nDic.Add("PutTransactionButton", PutToTransaction);
            ItemTipPanel.Instance.InitButton(nDic);
        }
        ItemTipPanel.Instance.SetLocalPositionX(Gobj.transform.position.x);
        mItemTip.transform.parent = Gobj.transform.parent;
        mItemTip.localPosition = Gobj.transform.localPosition;
        ItemTipPanel.Instance.mTargetTip = mItemTip.gameObject;
        mItemTip.gameObject.SetActive(true);
        TargetObj = nSprite.it;
    }

    /// <summary>
    /// Keeps the typed amount between what is already offered (shown in the main label) and that
    /// amount plus the unoffered wallet, and moves the slider to match. With 100 offered and 400 in
    /// the wallet: typing 300 sets the slider to (300-100)/400 = 0.5; typing 600 clamps to 500 with
    /// the slider at 1; typing 50 resets to 100 with the slider at 0. Unparsable text reads as 0.
    /// </summary>
    public void AddPanelLabelHander()
    {
        if (AddPanel.activeSelf)
        {
            if (AddPanelType == 0)
            {
                int coin = 0;
                int.TryParse(mMainGameMoney.text, out coin);
                int panelcoin = 0;
                int.TryParse(AddPanelInputLabel.text, out panelcoin);
                if (coin < panelcoin)
                {
                    if (panelcoin >= ((InterGhost)Global.mInterClient.mMainCharacter).mGameMoney + coin)
                    {
                        AddPanelInputLabel.text = (((InterGhost)Global.mInterClient.mMainCharacter).mGameMoney + coin).ToString();
                        AddSlider.value = 1;
                    }
                    else
                    {
                        AddSlider.value = (float)(panelcoin - coin) / ((InterGhost)Global.mInterClient.mMainCharacter).mGameMoney;
                    }
                }
                else
                {
                    AddPanelInputLabel.text = mMainGameMoney.text;
                    AddSlider.value = 0;
                }
            }
            else
            {
                // Same rule for ingots, checked against mVCoin.
                int coin = 0;
                int.TryParse(mMainVCoin.text, out coin);
                int panelcoin = 0;
                int.TryParse(AddPanelInputLabel.text, out panelcoin);
                if (coin < panelcoin)
                {
                    if (panelcoin >= Global.mInterClient.mMainCharacter.mVCoin + coin)
                    {
                        AddPanelInputLabel.text = (Global.mInterClient.mMainCharacter.mVCoin + coin).ToString();
                        AddSlider.value = 1;
                    }
                    else
                    {
                        AddSlider.value = (float)(panelcoin - coin) / Global.mInterClient.mMainCharacter.mVCoin;
                    }
                }
                else
                {
                    AddPanelInputLabel.text = mMainVCoin.text;
                    AddSlider.value = 0;
                }
            }
        }

    }

    /// <summary>
    /// Inverse of AddPanelLabelHander: amount = offered + wallet * slider, truncated to an integer.
    /// With 100 offered, 400 in the wallet and the slider at 0.25, the label shows 200.
    /// </summary>
    public void AddPanelSlider()
    {
        if (AddPanel.activeSelf)
        {
            if (AddPanelType == 0)
            {
                int coin = 0;
                int.TryParse(mMainGameMoney.text, out coin);
                AddPanelInputLabel.text = ((int)((float)((InterGhost)Global.mInterClient.mMainCharacter).mGameMoney * AddSlider.value) + coin).ToString();
            }
            else
            {
                int coin = 0;
                int.TryParse(mMainVCoin.text, out coin);
                AddPanelInputLabel.text = ((int)((float)Global.mInterClient.mMainCharacter.mVCoin * AddSlider.value) + coin).ToString();
            }
        }

    }

    /// <summary>
    /// With false, only the partner's sprites are destroyed; with true, this player's offered
    /// sprites are destroyed as well.
    /// </summary>
    private void ClearArr(bool isFull)
    {
        foreach (GameObject go in DesItemArr.Values)
        {
            Destroy(go);
        }
        DesItemArr.Clear();
        if (!isFull)
        {
            return;
        }
        foreach (GameObject go in ItemArr.Values)
        {
            Destroy(go);
        }
        ItemArr.Clear();
    }

    /// <summary>
    /// Steps the slider by one hundredth, which is 1% of the wallet; with 400 coins, each click
    /// adds 4.
    /// </summary>
    public void AddNum()
    {
        AddSlider.value += 0.01f;
        AddPanelSlider();
    }

    public void CutNum()
    {
        AddSlider.value -= 0.01f;
        AddPanelSlider();
    }

    /// <summary>
    /// Handler for the tip's put button. It offers the bag item at TargetObj's position and refuses
    /// when six items are already offered or the item is bound. Unlike CheckPos, it creates the
    /// local sprite before notifying the server.
    /// </summary>
    public void PutToTransaction()
    {
        if (ItemArr.Count < 6)
        {
            lock (Global.mInterClient.mMainCharacter.mItems)
            {
                if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(TargetObj.mPosition))
                {
                    InterItem item = (InterItem)Global.mInterClient.mMainCharacter.mItems[TargetObj.mPosition];
                    if (item != null)
                    {
                        if ((item.mItemFlags & 1) != 0)
                        {
                            Global.Alert("亲，绑定物品不能交易哦！");
                            return;
                        }
                        CreateItem(item, true);
                        Global.mInterClient.TradeAddItem(TargetObj.mPosition, TargetObj.mTypeID);
                    }
                }
            }
        }
        else
        {
            Global.Alert("交易栏已满！！！");
        }
    }

    /// <summary>
    /// Closing the window any other way ends the trade on the server.
    /// </summary>
    private void OnDisable()
    {
        if (!IsTradeSuccessful)
        {
            Global.mInterClient.CloseTrade();
        }
    }

    /// <summary>
    /// Disables the colliders on both amount buttons and the confirm button so nothing can be
    /// changed after cancelling; this method itself does not close the window.
    /// </summary>
    public void CloseTransa()//取消交易
    {
        ChatMessage.isCancelTrans = true;
        Global.mInterClient.CloseTrade();
        InputCoin.GetComponent<Collider>().enabled = false;
        InputMoney.GetComponent<Collider>().enabled = false;
        enterButton.GetComponent<Collider>().enabled = false;
    }

    /// <summary>
    /// Submits this side's confirmation and locks the same three controls as CloseTransa.
    /// </summary>
    public void EnterTransa()//确定交易
    {
        Global.mInterClient.TradeSubmit();
        InputCoin.GetComponent<Collider>().enabled = false;
        InputMoney.GetComponent<Collider>().enabled = false;
        enterButton.GetComponent<Collider>().enabled = false;
    }

    /// <summary>
    /// Opens the amount panel for game money with the slider at 0, so AddPanelSlider fills in the
    /// amount already offered.
    /// </summary>
    public void AddCoinPanel()
    {
        mDragAddPanelSlider = true;
        AddPanelType = 0;
        AddSlider.value = 0;
        AddPanel.SetActive(true);
        AddPanelSlider();
        mDragAddPanelSlider = false;
    }

    /// <summary>
    /// Same as AddCoinPanel, for ingots.
    /// </summary>
    public void AddIngotPanel()
    {
        mDragAddPanelSlider = true;
        AddPanelType = 1;
        AddSlider.value = 0;
        AddPanel.SetActive(true);
        AddPanelSlider();
        mDragAddPanelSlider = false;
    }

    /// <summary>
    /// Shows green text for confirmed and red text otherwise.
    /// </summary>
    public void playerEnter(bool isEnter)
    {
        if (isEnter == true)
        {
            TransactionStatus.text = "已确定";
            TransactionStatus.color = new Color(0, 1, 0);
        }
        else
        {
            TransactionStatus.text = "未确定";
            TransactionStatus.color = new Color(1, 0, 0);
        }
    }

    //添加东西
    public void AddPanelEnter()
    {
        // Sends only the increase over the amount already offered, capped at the wallet. With 100
        // offered and 400 in the wallet, typing 300 sends 200. Typing 600 gives 500, which is
        // above 400, so 400 is sent. A smaller amount gives a negative difference, which is sent
        // unchanged.
        if (AddPanelType == 0)
        {
            int coin = 0;
            int.TryParse(AddPanelInputLabel.text, out coin);
            if (coin - MainCoinNum <= ((InterGhost)Global.mInterClient.mMainCharacter).mGameMoney)
            {
                Global.mInterClient.TradeAddGameMoney(coin - MainCoinNum);
            }
            else
            {
                Global.mInterClient.TradeAddGameMoney(((InterGhost)Global.mInterClient.mMainCharacter).mGameMoney);
            }

        }
        else
        {
            int Vcion = 0;
            int.TryParse(AddPanelInputLabel.text, out Vcion);
            if (Vcion - MainIngotNum <= Global.mInterClient.mMainCharacter.mVCoin)
            {
                Global.mInterClient.TradeAddVcoin(Vcion - MainIngotNum);
            }
            else
            {
                Global.mInterClient.TradeAddVcoin(Global.mInterClient.mMainCharacter.mVCoin);
            }

        }
        AddPanel.SetActive(false);
        AddPanelInputLabel.text = string.Empty;
    }

    public void AddPanelCancel()
    {
        AddPanel.SetActive(false);
        AddPanelInputLabel.text = string.Empty;
    }

    public void ClickSound()
    {
        Global.OpenCloseSound();
    }

    #region Net Load Part

    /// <summary>
    /// Callback for icon downloads. It decodes the bytes and gives the sprite the material for its
    /// icon ID, reusing a cached material when one exists; in that case the newly decoded texture
    /// is not used. Null data leaves the sprite without an icon.
    /// </summary>
    private void LoadDone_SetIcon(object retValue, object param)
    {
        byte[] nRetByte = retValue as byte[];
        NetLoadParam p = (NetLoadParam)param;
        if (nRetByte == null)
        {
            return;
        }
        Texture2D nTexture = Global.byte2texture(nRetByte);

        if (nTexture != null)
        {
            if (ItemMat.ContainsKey(p.IconID))
            {
                p.espr.TheTexture.material = ItemMat[p.IconID];
            }
            else
            {
                Material m = new Material(Item_Shader);
                m.mainTexture = nTexture;
                p.espr.TheTexture.material = m;
                ItemMat[p.IconID] = m;
            }
            nTexture = null;
        }
        nRetByte = null;
    }

    /// <summary>
    /// Carries through LoadData the icon ID for the material cache and the sprite that receives the
    /// material.
    /// </summary>
    private class NetLoadParam
    {
        public string IconID;
        public EquipSpr espr;
    }

    #endregion
}
