/*
 * Runs a portable shop window with three panels: one to sell inventory items, one to buy from the
 * coin shop, and one to repair gear. Start requests the shop list. It then lays out a grid of
 * background cells and one item icon per carried item, and sorts each item into a drug group, an
 * equip group or an other-equip group, keyed by its button number. Group toggles and per-item
 * check boxes decide what SellTotal counts and what Sell sends. Server replies arrive through
 * MsgDispatch listeners: one ends the loading state and stores the shop ID, one builds the buy
 * entries, and item deletions re-pack the sell grid.
 */
using AFEngine;
using InterMsg;
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Unity component whose public fields are set in the inspector (prefabs, panels, labels). Its
/// private dictionaries hold the sell grid's state, keyed by the button number each item gets when
/// it is laid out.
/// </summary>
public class PortableShop : CustomBehavior
{
    /// <summary>
    /// 一键出售按钮
    /// </summary>
    public GameObject OneKeySellButton;
    /// <summary>
    /// 顶部规划标志
    /// </summary>
    public UISprite mTitle;
    /// <summary>
    /// Overwritten in Start from Global.uiMsgReceive and then handed to every EquipSpr that
    /// InitEquip creates.
    /// </summary>
    public UIMsgReceive mUIMsgReceive;
    /// <summary>
    /// 出售界面
    /// </summary>
    public GameObject mSellPanel;
    /// <summary>
    /// 购买界面
    /// </summary>
    public GameObject mBuyPanel;
    /// <summary>
    /// 加载界面
    /// </summary>
    public GameObject mLoadingPanel;
    /// <summary>
    /// 出售界面红绿灯
    /// </summary>
    public UISprite mSellPanelButton;
    /// <summary>
    /// 购买界面红绿灯
    /// </summary>
    public UISprite mBuyPanelButton;
    /// <summary>
    /// Shader for every icon material that LoadDone and LoadDone2 create.
    /// </summary>
    public Shader Res_ItemShader;
    /// <summary>
    /// Carries the icon ID and the target texture through the asynchronous load, so LoadDone can
    /// both set the material and cache it under that icon ID.
    /// </summary>
    class LoadParam
    {
        /// <summary>
        /// Cache key in mItemMat.
        /// </summary>
        public string IconID;
        /// <summary>
        /// Texture of the EquipSpr that receives the loaded icon.
        /// </summary>
        public UITexture ItemTex;
    }

    /// <summary>
    /// Stays 0 until InitShopID copies mVcoinShopNpcID into it. Sell, Buy and Repair send whatever
    /// value it holds at the time.
    /// </summary>
    private uint mShopID = 0;
    /// <summary>
    /// Lets InitShopID act only once, so a later reply does not hide the loading panel or re-show
    /// the sell panel again.
    /// </summary>
    private bool mInitFlag = false;
    /// <summary>
    /// Seconds counted toward the next spinner step in Update, reset to 0 after each step.
    /// </summary>
    private float mLoadingTime = 0;
    /// <summary>
    /// kf5412 走一轮 ， 进入是走三轮，3轮后再走1轮
    /// </summary>
    public Transform mLoadingRound;
    private int Offset = 0;
    /// <summary>
    /// 装备道具图片原件
    /// </summary>
    public GameObject Res_EquipSpr;
    /// <summary>
    /// Cloned for each regular grid cell. Res_EquipItemBgL is cloned only for the final extra cell.
    /// </summary>
    public GameObject Res_EquipItemBg;
    public GameObject Res_EquipItemBgL;
    /// <summary>
    ///  使用原装备死掉Check 的图片变灰
    /// </summary>
    public UIToggle Res_EquipToggle;
    /// <summary>
    /// 道具所在的父类
    /// </summary>
    public Transform mItemPanel;
    /// <summary>
    ///  接收坐标的父类
    /// </summary>
    public Transform mItemBgPanel;

    /// <summary>
    /// 所有的装备BG名字的数组
    /// </summary>
    private List<GameObject> mEquipBgArr = new List<GameObject>();
    /// <summary>
    /// One row per grid cell. Column 0 holds the button number of the item placed there, or -1 when
    /// the cell is free. Columns 1 and 2 hold local x and y. InitArr fills only the first 50 rows;
    /// the remaining rows keep their default zeros.
    /// </summary>
    private float[,] mEquip2V3 = new float[1000, 3];
    //设置物品栏的坐标 可调  
    private Vector3 mEquipPos = new Vector3(-470, 154.4f, -4);
    //存储物品栏中申请的物品
    private List<EquipSpr> mEquipArr = new List<EquipSpr>();
    //Icon ID Material
    private Dictionary<string, Material> mItemMat = new Dictionary<string, Material>();
    //存储buttonnum 和 灰色切换功能 
    private Dictionary<int, UIToggle> mGrayItemLis = new Dictionary<int, UIToggle>();
    //存储当前所有装备
    private Dictionary<int, EquipSpr> mAllEquipItemLis = new Dictionary<int, EquipSpr>();
    //存储当前所有药剂
    private Dictionary<int, EquipSpr> mDrugItemLis = new Dictionary<int, EquipSpr>();
    //存储当前所有角色装备
    private Dictionary<int, EquipSpr> mEquipItemLis = new Dictionary<int, EquipSpr>();
    //存储当前所有其他装备
    private Dictionary<int, EquipSpr> mUnEquipItemLis = new Dictionary<int, EquipSpr>();
    //药品开关
    private bool mDrugFlag = true;
    //角色装备开关
    private bool mUnEquipFlag = true;
    //其他装备开关
    private bool mEquipFlag = false;


    /// <summary>
    /// These three toggles show mDrugFlag, mEquipFlag and mUnEquipFlag. The toggle handlers flip
    /// the flags without reading the toggles, so each pair has to be kept in step by hand.
    /// </summary>
    public UIToggle mDrugToggle;
    public UIToggle mEquipToggle;
    public UIToggle mUnEquipToggle;
    /// <summary>
    /// 金币数值
    /// </summary>
    public UILabel mGameMoney;
    /// <summary>
    /// 绑定金币数值
    /// </summary>
    public UILabel mGameMoneyBind;
    /// <summary>
    /// 元宝
    /// </summary>
    public UILabel mVCoin;
    /// <summary>
    /// 绑定元宝
    /// </summary>
    public UILabel mVCoinBind;
    /// <summary>
    ///出售合计
    /// </summary>
    public UILabel mSellLabel;

    //列
    private int mColumn = 10;
    //行
    private int mRow = 5;
    //最大容量
    private int mMaxEquipNum = 49;
    //坐标X   
    private float gridBGWidth = 96;
    //坐标Y
    private float gridBGHeight = 96;

    /// <summary>
    /// Set by InitBuy. Tab_BuyPanel reads it to choose between requesting the list and simply
    /// showing the panel already built.
    /// </summary>
    private bool mInitBuy = false;
    /// <summary>
    /// go
    /// </summary>
    public GameObject Res_BuyItem;
    /// <summary>
    /// 购买的 物品坐标父类
    /// </summary>
    public Transform mBuyItemPanel;
    /// <summary>
    /// Appended to the icon ID to build paths such as data/i/&lt;id&gt;.png.
    /// </summary>
    private string ImageFormat = ".png";
    /// <summary>
    /// Maps each buy entry to its icon path. Entries are added in InitBuy and never removed here.
    /// </summary>
    private Dictionary<PortableShopBuyItem, string> mBuyItems = new Dictionary<PortableShopBuyItem, string>();

    /// <summary>
    /// RepairPanel shows exactly one of the three sub-panels below inside this container.
    /// </summary>
    public GameObject mRepairPanel;
    public GameObject mRepairConfirmPanel;
    public GameObject mRepairUnPanel;
    public GameObject mRepairInsPanel;
    public UILabel mRepairLabel;
    /// <summary>
    /// Recomputed from zero on each RepairPanel call.
    /// </summary>
    private int mRepairPrice;

    /// <summary>
    /// Quantity dialog for one buy entry. It opens in BuyPanel and closes in CancerBuy.
    /// </summary>
    public GameObject mBuyNumPanel;
    public UILabel mBuyItemName;
    public UILabel mBuyItemPrice;
    public UILabel mBuyItemTotal;
    public UITexture mBuyItemTexture;
    public UILabel mBuyItemNum;
    public UISlider mBuySlider;
    /// <summary>
    /// Set only by BuyPanel. BuyPrice and Buy read it, so neither works before the dialog has been
    /// opened once.
    /// </summary>
    private PortableShopBuyItem mBuyItem;
    /// <summary>
    /// The buttons and the slider keep it between 1 and 99.
    /// </summary>
    private int mBuyNum;

    //是否为新手指引调用
    private int guideType = 0;
    /// <summary>
    /// 新手指引调用
    /// </summary>
    public override void Init(object param)
    {
        // A null parameter leaves guideType at 0, so no guide runs.
        if (param == null)
        {
            return;
        }
        // Unboxing cast: the parameter has to be a boxed int, or this throws InvalidCastException.
        guideType = (int)param;
    }


    /// <summary>
    /// InitEquip itself calls InitArr and Init again, and Init destroys the cells from the first
    /// pass before creating new ones. The background grid therefore ends up built once per
    /// InitEquip call.
    /// </summary>
    void Start()
    {
        //请求元宝商店
        Global.mInterClient.VcoinShopList(0, 1);

        // Must be assigned before InitEquip, which copies it into each EquipSpr.
        mUIMsgReceive = Global.uiMsgReceive;
        //初始化ToggleList
        InitToggle();
        InitArr(); //初始化物品
        Init(); //创建  
        InitEquip();
        // Runs after InitEquip, whose CheckItemType call has already checked the drug and
        // other-equip items under the default flags, so the first total already includes them.
        SellTotal();


        // The guide starts only after the groups exist, because GuideSell2 checks every item in
        // the equip group.
        if (guideType == 1)
        {
            GuideSell1();
        }
    }

    void GuideSell1()
    {
        // Highlights the equip toggle and passes this gameObject together with the string
        // "GuideSell2" as the next step. The steps are linked by method name, so renaming a
        // GuideSell method breaks the chain.
        GuideTip.Instance.ShowGuide(mEquipToggle.gameObject.transform,
            "kuang", 120, 120, 3, gameObject, "GuideSell2", null, "勾选", 101, 3, true);
    }

    void GuideSell2()
    {
        // The toggle is set first and EquipToggle is called after, because EquipToggle flips
        // mEquipFlag instead of reading the toggle. From the default false, this turns the flag
        // true and checks the whole equip group.
        mEquipToggle.value = true;
        EquipToggle();

        GuideTip.Instance.ShowGuide(OneKeySellButton.transform,
            "kuang", 120, 120, 3, gameObject, "GuideSell3", null, "一键出售", 101, 3, true);
    }

    void GuideSell3() //一键出售指引
    {
        // Sells whatever is checked right away, then points at the window's close button.
        Sell();

        GuideTip.Instance.ShowGuide(AfWindowMgr.Instance.GetCloseTransform(),
            "yuan", 90, 90, 2, gameObject, "GuideSell4", null, "点击关闭", 99, 0, true);
    }

    private void GuideSell4()
    {
        //强制关闭
        AFUIManager.GetInstance().Close("afmenu");
        // Runs after the forced close of the "afmenu" window, ending the guide.
        GuideTip.Instance.CloseGuide(true);
    }

    #region MESG

    private void OnEnable()
    {
        // Listeners exist only while the component is enabled. Replies that arrive while it is
        // disabled are not handled here.
        MsgDispatch.AddListener(ClientMsg.MSG_System_DeleteItem, System_DeleteItem);
        MsgDispatch.AddListener(ClientMsg.MSG_YuanBaoShangDian_RESPOND, YuanBaoShangDianRespond);
        MsgDispatch.AddListener(ClientMsg.MSG_VcoinShopList_RESPOND, OnInitBuy);
    }

    private void OnDisable()
    {
        MsgDispatch.RemoveListener(ClientMsg.MSG_System_DeleteItem, System_DeleteItem);
        MsgDispatch.RemoveListener(ClientMsg.MSG_YuanBaoShangDian_RESPOND, YuanBaoShangDianRespond);
        MsgDispatch.RemoveListener(ClientMsg.MSG_VcoinShopList_RESPOND, OnInitBuy);
    }
    void OnInitBuy(object mParam)
    {
        // Ignores the payload; InitBuy reads the goods from Global.mInterClient.mVcoinShopNpc.
        InitBuy();
    }

    void YuanBaoShangDianRespond(object param)
    {
        // Ignores the payload; InitShopID reads the NPC ID from the client.
        InitShopID();
    } 

    #endregion

    void System_DeleteItem(object msgParam)
    {
        // Payloads that are not a Dictionary<string, int> are ignored. A dictionary without a
        // "position" key throws KeyNotFoundException.
        Dictionary<string, int> mDicParam = msgParam as Dictionary<string, int>;
        if (mDicParam != null)
        {
            // ChangeItem checks the whole grid against the current inventory.
            ChangeItem(mDicParam["position"]);
        }

    }


    void Update()
    {
        if (Global.mInterClient.mMainCharacter != null)
        {
            // Copies the four currency values into their labels on every frame while a main
            // character exists.
            mGameMoney.text = Global.mInterClient.mMainCharacter.mGameMoney.ToString();
            mGameMoneyBind.text = Global.mInterClient.mMainCharacter.mGameMoneyBind.ToString();
            mVCoin.text = Global.mInterClient.mMainCharacter.mVCoin.ToString();
            mVCoinBind.text = Global.mInterClient.mMainCharacter.mVCoinBind.ToString();
        }


        if (mLoadingPanel.activeSelf)
        {
            // Dividing by timeScale undoes time scaling. With timeScale 0.5 and deltaTime 0.01,
            // for example, 0.02 is added.
            mLoadingTime += Time.deltaTime / Time.timeScale;
            //旋转速度kf
            if (mLoadingTime >= 0.01f)
            {
                // Each step turns the spinner 8 degrees clockwise about Z. At 60 frames per second
                // a step fires on every frame, about 480 degrees per second.
                mLoadingTime = 0;
                mLoadingRound.transform.Rotate(new Vector3(0, 0, -8)); 
            }
        }
    }


    public void InitShopID()
    {
        if (!mInitFlag)
        {
            // The shop ID is stored before the sell panel appears, so sales sent from the panel
            // carry it.
            mShopID = Global.mInterClient.mVcoinShopNpcID;
            mLoadingPanel.SetActive(false);
            mSellPanel.SetActive(true);
            mInitFlag = true;
        }
    }



    #region 初始化部分

    void InitToggle()
    {
        // Matches the flag defaults: drugs and other equipment start checked, the equip group does
        // not.
        mDrugToggle.value = true;
        mEquipToggle.value = false;
        mUnEquipToggle.value = true;
    }

    void InitArr()
    {
        // Runs from 0 to mRow * mColumn - 1, giving cells 0 to 49.
        int arrNum = 0;
        //底层格子类列表 50 个格子
        mRow = mMaxEquipNum % mColumn == 0 ? mMaxEquipNum / mColumn : mMaxEquipNum / mColumn + 1;  //5
        // mRow comes out as 5, since 49 % 10 is 9, which is not 0, so 49 / 10 + 1 = 5. Cell (i, j)
        // sits at x = -470 + j*104 and y = 154.4 - i*104. Cell 12 (i=1, j=2), for example, is at
        // (-262, 50.4).
        for (int i = 0; i < mRow; ++i)
        {
            for (int j = 0; j < mColumn; ++j)
            {
                // Marks the cell free. InitEquip and ChangeItem later write the occupying button
                // number here.
                mEquip2V3[arrNum, 0] = -1;  //item has been occupied
                mEquip2V3[arrNum, 1] = mEquipPos.x + j * (gridBGWidth + 8);
                mEquip2V3[arrNum, 2] = mEquipPos.y - i * (gridBGHeight + 8);
                arrNum++;
            }
        }
    }

    void Init()
    {
        // Creates mMaxEquipNum + 1 = 50 cells. Cells 0 to 48 use the regular prefab and cell 49
        // uses Res_EquipItemBgL.
        int gridNum = mMaxEquipNum + 1;  //添加了分割碎片栏和装备栏的 第50格
        int column = 0;
        int row = 0;
        /////////物品栏格子
        for (int g = 0; g < mEquipBgArr.Count; g++)
        {
            // Destroys the cells of any earlier call, because InitEquip calls Init again each time
            // it rebuilds.
            Destroy(mEquipBgArr[g]);
        }
        mEquipBgArr.Clear();

        //碰撞区
        float Size = (gridBGWidth + 2) * 1.3f;

        // Each cell's collider is (96+2)*1.3 = 127.4 units square, larger than the 98-unit sprite.
        // At 104-unit spacing, neighbouring colliders overlap.
        for (int i = 0; i < gridNum; i++)
        {
            //底层格子生成
            GameObject mItem = null;
            //判断是否是第50格子 碎片栏虚线界限格子
            if (i == gridNum - 1)
            {
                //灰格子生成
                mItem = Instantiate(Res_EquipItemBgL) as GameObject;
                // Only this last cell sends its button message to this component.
                mItem.GetComponent<UIButtonMessage>().target = this.gameObject;
            }
            else
            {
                //红灰格子生成
                mItem = Instantiate(Res_EquipItemBg) as GameObject;
            }
            // The sprite atlas is assigned at runtime from Global.ItemAtlas.
            mItem.GetComponent<UISprite>().atlas = Global.ItemAtlas;
            mItem.transform.parent = mItemBgPanel; //格子BG图片
            mItem.transform.localScale = Vector3.one;

            //碰撞区位置
            BoxCollider mBox = mItem.GetComponent<Collider>() as BoxCollider;
            mBox.size = new Vector3(Size, Size, 0);

            //底层格子背景size
            UISprite _Sprite = mItem.GetComponent<UISprite>();
            // The sprite is 98 by 98, leaving a 6-unit gap at the 104-unit spacing that InitArr
            // uses.
            _Sprite.width = (int)gridBGWidth + 2;  //98
            _Sprite.height = (int)gridBGHeight + 2; //98

            //底层格子位置初始化  行 5 行 
            mItem.transform.localPosition = new Vector3(mEquip2V3[i, 1], mEquip2V3[i, 2], 0);  //底层 

            // mEquipBgArr keeps every cell so the next Init call can destroy them.
            mEquipBgArr.Add(mItem);  //50格子 + 分割线 
            row++;
            if (row >= mColumn)
            {
                column++;
                row = 0;
            }
        }
    }


    /// <summary>
    /// Throws away the previous item objects and rebuilds the grid. Then, under the item-table
    /// lock, it creates one EquipSpr for each carried item whose position is 0 to 99 and whose type
    /// is not 19003. Items are numbered in enumeration order, and that number is at once the grid
    /// cell, the object name suffix, the button number and the key in mGrayItemLis and
    /// mAllEquipItemLis.
    /// </summary>
    void InitEquip()
    {
        string itemIconID;
        string path;
        int i = 0;
        //清空格子状态
        for (int j = 0; j < mEquipArr.Count; j++)
        {
            // Old objects are hidden and their material dropped, not destroyed.
            mEquipArr[j].gameObject.SetActive(false);
            mEquipArr[j].TheTexture.material = null;
        }
        mEquipArr.Clear();
        //初始化背景位置
        InitArr();
        //创建背景
        Init();
        // Holds the lock on the item table for the whole loop, so other code using the same lock
        // cannot change it mid-iteration.
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            foreach (var kv in Global.mInterClient.mMainCharacter.mItems.Values)
            {
                InterItem it = (InterItem)kv;
                //道具栏物品 [ -4 ,刀 ] [ -6 ,枪 ] [ -8 , 戒指] [ 0 - 99 , 049列 背包 ]
                if (it.mPosition >= 0 && it.mPosition < 100 && it.mTypeID != 19003)
                {

                    //实例化物品
                    GameObject obj = Instantiate(Res_EquipSpr) as GameObject;
                    // The prefab has to carry an EquipSpr with an EquipBt, which is wired back to
                    // this shop below.
                    EquipSpr _EquIpSpr = obj.GetComponent<EquipSpr>();
                    EquipButton _EquIpBut = _EquIpSpr.EquipBt;
                    _EquIpBut.ItemPanel = mItemPanel.gameObject;
                    obj.transform.parent = mItemPanel;
                    obj.transform.localScale = Vector3.one;
                    //勾选 , 初始化 Display 选中 Destroy
                    UIToggle mToggle = Instantiate(Res_EquipToggle) as UIToggle;
                    // Each item gets its own check box as a child, at (-29, -26) and scale 0.7,
                    // starting unchecked.
                    mToggle.transform.parent = obj.transform;
                    mToggle.transform.localPosition = new Vector3(-29, -26, 0);
                    mToggle.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);
                    mToggle.value = false;  //初始化勾选
                    // Stored both here and in EquipSpr.mGraySprite, so ChangeItem can re-key the
                    // box after the grid is re-packed.
                    mGrayItemLis.Add(i, mToggle);
                    _EquIpSpr.mGraySprite = mToggle;
                    //碰撞区
                    BoxCollider mBox = obj.GetComponent<Collider>() as BoxCollider;
                    // Item colliders are 103 square, smaller than the 127.4 of the background
                    // cells.
                    mBox.size = new Vector3(103, 103, 0);

                    _EquIpSpr._UiMsgReceive = mUIMsgReceive;
                    _EquIpSpr.it = it;

                    //装备红绿灯
                    SetEquipPowerTitle(_EquIpSpr);

                    //强化等级 XX
                    _EquIpSpr.SetUpgradeCount(it.mUpgradeCount);

                    //物品显示 Icon图片（道具皮肤组） 
                    lock (Global.mInterClient.mItemDesp2)
                    {
                        // The icon ID comes from the item definition for this type, under the
                        // definition table's lock.
                        itemIconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[it.mTypeID].mIconID);
                        path = "data/i/" + itemIconID + ImageFormat;

                        //物品质量特效
                        SetItemEffect(_EquIpSpr);
                    }

                    // A count label is shown only for stacks above 1.
                    if (it.mZipNum > 1)
                    {
                        _EquIpSpr.TheLabel.gameObject.SetActive(true);
                        _EquIpSpr.TheLabel.text = it.mZipNum.ToString();
                        _EquIpSpr.TheLabel.transform.localPosition = new Vector3(41f, -30f, -2);
                    }
                    else
                    {
                        _EquIpSpr.TheLabel.gameObject.SetActive(false);
                    }
                    LoadParam param = new LoadParam();
                    param.IconID = itemIconID;
                    param.ItemTex = _EquIpSpr.TheTexture;
                    // Asynchronous load; LoadDone later receives the bytes together with this
                    // LoadParam.
                    Global.netload.LoadData(path, LoadDone, param, false);

                    obj.name = "Item" + i;
                    _EquIpBut.buttonNum = i;// 解决bug 须保留
                    // These flags tell the EquipButton it belongs to the portable shop and refer
                    // it back to this component.
                    _EquIpBut.TransactionClick = true;


                    _EquIpBut.isPortable = true;
                    _EquIpBut.isEquip = false;
                    _EquIpBut.isSend = true;
                    _EquIpBut.mPortableShop = this;

                    // Adds the item to mAllEquipItemLis and possibly to one group, so it has to
                    // run before CheckItemType.
                    SetItemType(i, _EquIpSpr, Global.mInterClient.mItemDesp2[it.mTypeID]);

                    //位置初始化   Offset 没用到，计算得0
                    obj.transform.localPosition = new Vector3(mEquip2V3[i - Offset, 1], mEquip2V3[i - Offset, 2], -4);

                    // Marks cell i as taken by button i.
                    mEquip2V3[i - Offset, 0] = i;

                    _EquIpSpr.it = it;

                    // Bit 0 of mItemFlags alone decides Binding: flags 0x5 give true, 0x4 give
                    // false.
                    if ((it.mItemFlags & 0x1) != 0)  //&1  按位与运算
                    {
                        _EquIpSpr.Binding = true;
                    }
                    else
                    {
                        _EquIpSpr.Binding = false;
                    }

                    _EquIpSpr.SetEquipItemLockStatus(_EquIpSpr.Binding);

                    mEquipArr.Add(_EquIpSpr);
                    // i counts only accepted items, so the grid is packed with no gaps. Items in
                    // inventory slots 3 and 17, for example, become cells 0 and 1.
                    i++;
                }
            }
        }
        // With no argument (flag 0), all three group flags are applied to the check boxes.
        CheckItemType();

        // Scrolls the item view back to its start after the rebuild.
        mItemPanel.GetComponent<UIScrollView>().ResetPosition();
    }
    #endregion

    /// <summary>
    /// 道具Icon加载
    /// </summary>
    void LoadDone(object retValue, object param)
    {
        // Null bytes or a failed decode leave the target texture without a material.
        byte[] mByte = (byte[])retValue;
        LoadParam pParam = (LoadParam)param;
        if (mByte != null)
        {
            Texture2D _Texture2D = Global.byte2texture(mByte);
            if (_Texture2D != null)
            {
                // Materials are cached per icon ID. Later items with the same icon reuse the
                // cached material, and their freshly decoded texture is not used.
                if (mItemMat.ContainsKey(pParam.IconID))
                {
                    pParam.ItemTex.material = mItemMat[pParam.IconID];
                }
                else
                {
                    // The first load of an icon wraps its texture in a new material built from
                    // Res_ItemShader.
                    Material mMaterial = new Material(Res_ItemShader);
                    mMaterial.mainTexture = _Texture2D;
                    pParam.ItemTex.material = mMaterial;
                    mItemMat[pParam.IconID] = mMaterial;
                }
                _Texture2D = null;
            }
            mByte = null;
        }
    }


    #region //出售面板
    /// <summary>
    /// 修改位置
    /// </summary>
    public void ChangeItem(int Pos)
    {
        // Hides every entry whose item position is gone from the inventory and removes it from
        // mGrayItemLis and mAllEquipItemLis. If any were removed, all group dictionaries are
        // cleared and the surviving entries get new consecutive button numbers, cells and names,
        // and are re-sorted into groups through SetItemType.
        bool Flag = false;

        // Copies the keys first, so entries can be removed from the dictionary while looping.
        List<int> mList = new List<int>(mAllEquipItemLis.Keys);
        //遍历当前身上的装备格子，如果没有对应Pos位置的装备 , 把相应格子隐藏 , 同时把参数写入列表
        for (int i = 0; i < mList.Count; i++)
        {
            // Entry i is kept only while its item's position is still a key in mItems.
            if (!Global.mInterClient.mMainCharacter.mItems.ContainsKey(mAllEquipItemLis[i].it.mPosition))
            {
                mAllEquipItemLis[i].gameObject.SetActive(false);
                mGrayItemLis[i].value = true;
                mGrayItemLis.Remove(i);
                mAllEquipItemLis.Remove(i);
                Flag = true;
            }
        }
        //有格子被移除
        if (Flag)
        {
            // Frees every row before the survivors are placed again from cell 0.
            for (int i = 0; i < mEquip2V3.GetLength(0); i++)
            {
                mEquip2V3[i, 0] = -1;
            }
            //装备实体列表
            Dictionary<int, EquipSpr> mAllEquipItemListTemp = new Dictionary<int, EquipSpr>(mAllEquipItemLis);

            // Clearing all five maps and refilling them from the copy keeps button numbers, check
            // boxes and groups in agreement.
            mGrayItemLis.Clear();
            mDrugItemLis.Clear();
            mEquipItemLis.Clear();
            mUnEquipItemLis.Clear();
            mAllEquipItemLis.Clear();

            int j = 0;
            foreach (EquipSpr equip in mAllEquipItemListTemp.Values)
            {
                // Survivors whose type has no definition are skipped and get no new button number.
                if (!Global.mInterClient.mItemDesp2.ContainsKey(equip.it.mTypeID))
                {
                    continue;
                }

                equip.transform.localPosition = new Vector3(mEquip2V3[j - Offset, 1], mEquip2V3[j - Offset, 2], -4);

                // The same check box object is reused, so its checked state carries over under the
                // new number.
                mGrayItemLis.Add(j, equip.mGraySprite);

                mEquip2V3[j - Offset, 0] = j;

                equip.gameObject.name = "Item" + j;

                equip.EquipBt.buttonNum = j;// 解决bug 须保留

                SetItemType(j, equip, Global.mInterClient.mItemDesp2[equip.it.mTypeID]);

                j++;
            }

        }
    }



    /// <summary>
    /// Flips the check box of the given button number; numbers that are not in mGrayItemLis are
    /// ignored. Unchecking an item clears the flag and toggle of its group, so that toggle no
    /// longer claims the whole group. Checking an item never sets them back.
    /// </summary>
    public void ItemClick(int ButtonID)
    {
        if (!mGrayItemLis.ContainsKey(ButtonID))
        {
            return;
        }

        if (mGrayItemLis[ButtonID].value == false)
        {
            mGrayItemLis[ButtonID].value = true;
        }
        else
        {
            mGrayItemLis[ButtonID].value = false;
        }

        if (mGrayItemLis[ButtonID].value == false)
        {
            //一旦不勾选有物品  DrugToggle 给予不勾选 DrugFlag 不给予不勾选
            if (mDrugItemLis.ContainsKey(ButtonID))
            {
                // Drug membership is tested first. Only an item outside the drug group can clear
                // an equip-group flag.
                mDrugFlag = false;
                mDrugToggle.value = false;
            }
            else
            {
                if (mEquipItemLis.ContainsKey(ButtonID))
                {
                    mEquipFlag = false;
                    mEquipToggle.value = false;
                }
                if (mUnEquipItemLis.ContainsKey(ButtonID))
                {
                    mUnEquipFlag = false;
                    mUnEquipToggle.value = false;
                }
            }

        }

        SellTotal();


    }

    /// <summary>
    ///出售合计
    /// </summary>
    void SellTotal()
    {
        // Adds up every checked item's sell value. The unit price is mPrice / 3 in integer math.
        // Equipment is scaled by durability, with the multiply before the divide. For example
        // mPrice 300, durability 50 of 100 gives 100*50/100 = 50. Prices of 0 or less are raised
        // to 1, and each price is multiplied by the stack size mZipNum.
        int total = 0;
        int Price = 0;
        if (Global.mInterClient != null)
        {
            lock (Global.mInterClient.mItemDesp2)
            {
                if (mGrayItemLis != null)
                {
                    InterItemDef itemDef;
                    InterItem item;
                    UIToggle mToggle;
                    foreach (int Buttonnum in mGrayItemLis.Keys)
                    {
                        mToggle = mGrayItemLis[Buttonnum];
                        if (mToggle != null && mToggle.value == true)
                        {
                            if (mAllEquipItemLis.ContainsKey(Buttonnum))
                            {
                                item = mAllEquipItemLis[Buttonnum].it;

                                if (item != null)
                                {
                                    if (Global.mInterClient.mItemDesp2.ContainsKey(item.mTypeID))
                                    {
                                        itemDef = Global.mInterClient.mItemDesp2[item.mTypeID];
                                        Price = itemDef.mPrice / 3;

                                        if (InterItemDef.IsEquipment(item.mTypeID))
                                        {
                                            Price = itemDef.mPrice / 3 * item.mDuration / item.mDuraMax;
                                        }
                                        // A cheap item priced 2 gives 2 / 3 = 0, which is raised
                                        // to 1 here.
                                        if (Price <= 0)
                                        {
                                            Price = 1;
                                        }
                                        // For example, a stack of 20 at 5 adds 100.
                                        total += Price * item.mZipNum;
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }
        mSellLabel.text = total.ToString();
    }


    /// <summary>
    /// 三种道具都是互不相同的集合:药材与装备分割线 , 角色装备分割线 
    /// 药剂道具集合 , 装备集合 , 其他装备集合
    /// passFlag :1,药剂 2,装备 3,其他装备 
    /// </summary>
    void CheckItemType(int flag = 0)
    {
        //药剂道具集合
        if (flag == 1 || flag == 0)
        {
            // The argument picks what to apply: 1 the drug group, 2 the equip group, 3 the
            // other-equip group, 0 all three. A group whose flag is true has every box checked.
            // When the flag is false its boxes are unchecked, except items that also sit in the
            // other equip group stay checked while that group's flag is true.
            if (mDrugFlag)  //一旦为false
            {
                foreach (EquipSpr equip in mDrugItemLis.Values)
                {
                    // Indexes mGrayItemLis by button number; every grouped item needs an entry
                    // there, or this throws.
                    mGrayItemLis[equip.EquipBt.buttonNum].value = true;
                }
            }
            else
            {
                foreach (EquipSpr equip in mDrugItemLis.Values)
                {
                    mGrayItemLis[equip.EquipBt.buttonNum].value = false;
                }
            }
        }
        //装备集合
        if (flag == 2 || flag == 0)
        {
            if (mEquipFlag)
            {
                foreach (EquipSpr equip in mEquipItemLis.Values)
                {
                    mGrayItemLis[equip.EquipBt.buttonNum].value = true;
                }
            }
            else
            {
                foreach (EquipSpr equip in mEquipItemLis.Values)
                {
                    // An item in both equip groups is unchecked only when both flags are false.
                    if (mUnEquipItemLis.ContainsKey(equip.EquipBt.buttonNum))
                    {
                        if (!mUnEquipFlag)
                        {
                            mGrayItemLis[equip.EquipBt.buttonNum].value = false;
                        }
                    }
                    else
                    {
                        mGrayItemLis[equip.EquipBt.buttonNum].value = false;
                    }
                }

            }
        }
        //其他装备集合
        if (flag == 3 || flag == 0)
        {
            if (mUnEquipFlag)
            {
                foreach (EquipSpr equip in mUnEquipItemLis.Values)
                {
                    mGrayItemLis[equip.EquipBt.buttonNum].value = true;
                }
            }
            else
            {
                foreach (EquipSpr equip in mUnEquipItemLis.Values)
                {
                    if (mEquipItemLis.ContainsKey(equip.EquipBt.buttonNum))
                    {
                        if (!mEquipFlag)
                        {
                            mGrayItemLis[equip.EquipBt.buttonNum].value = false;
                        }
                    }
                    else
                    {
                        mGrayItemLis[equip.EquipBt.buttonNum].value = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Type IDs 10044 to 10059, except 10056 and 10058, go to the drug group unless the definition
    /// name contains either listed substring. Hero equipment goes to the equip group when CheckItem
    /// returns 1, to the other-equip group when it returns 2, and to neither on 0. Every item goes
    /// into mAllEquipItemLis, and Add throws if the button number is already there.
    /// </summary>
    void SetItemType(int ButtonID, EquipSpr equipSpr, InterItemDef interItemDef)
    {
        //弹药道具
        if (equipSpr.it.mTypeID >= 10044
            && equipSpr.it.mTypeID <= 10059
            && equipSpr.it.mTypeID != 10056
            && equipSpr.it.mTypeID != 10058)
        {
            // Items that match a listed substring stay only in mAllEquipItemLis and no group
            // toggle touches them.
            if (!interItemDef.mName.Contains("强效") && !interItemDef.mName.Contains("超级"))  //潜能丹 强效潜能
            {
                mDrugItemLis.Add(ButtonID, equipSpr);
            }
        }
        else if (EquipUtil.IsHeroEquip(equipSpr.it.mTypeID)) //此处加载  kf690
        {
            //检查是否不是新装备
            int index = CheckItem(equipSpr.it);   //红绿灯
            switch (index)
            {
                case 1:
                    mEquipItemLis.Add(ButtonID, equipSpr);
                    break;
                case 2:
                    mUnEquipItemLis.Add(ButtonID, equipSpr);
                    break;
            }
        }
        mAllEquipItemLis.Add(ButtonID, equipSpr);
    }


    /// <summary>
    /// 物品质量特效
    /// </summary>
    void SetItemEffect(EquipSpr espr)
    {
        // The effect is switched on first, then switched off again if the quality maps to an empty
        // color string.
        espr.OpenEffect = true;
        Int32 quantity = Global.mInterClient.mItemDesp2[espr.it.mTypeID].mQuality;
        espr.EffectColor = EquipUtil.GetEffectColor(quantity);

        if (espr.EffectColor.Equals(string.Empty))
        {
            espr.OpenEffect = false;
        }
    }
    #endregion



    #region 装备红绿灯
    /// <summary>
    /// Only equipment that is neither magic equipment nor a gem stone gets a title marker.
    /// </summary>
    bool IsNeedToShowTitle(InterItem it)
    {
        return InterItemDef.IsEquipment(it.mTypeID)
                && !InterItemDef.IsMagicEquipment(it.mTypeID)
                && !InterItemDef.IsGemStone(it.mTypeID);
    }
    //装备红绿灯判定
    public void SetEquipPowerTitle(EquipSpr equipSpr)
    {
        // The marker is -1 for items without a title and 2 for items the character cannot use.
        // Otherwise it is the result of CheckItem(it, 0), which is 1, 3 or 0.
        InterItem it = equipSpr.it;
        if (!IsNeedToShowTitle(it))
        {
            equipSpr.EquipTitleInit(-1);
            return;
        }
        InterItemDef ItemDef = Global.mInterClient.mItemDesp2[it.mTypeID];
        if (InterItemDef.IsYuanShenEquip(it.mTypeID))
        {
            // For this equipment kind only the character's yuanshenlevel is compared with
            // mNeedParam.
            if (Global.mInterClient.mMainCharacter.yuanshenlevel < ItemDef.mNeedParam)
            {
                equipSpr.EquipTitleInit(2);
                return;
            }
        }
        else
        {
            // The item is usable when its job is the character's or 0, and the level meets
            // mNeedParam or the reborn level is above mNeedParam2, and mNeedParam2 is at most the
            // reborn level. Example: need level 60 and mNeedParam2 1, with a level 50 character at
            // reborn 2: 2 > 1 and 1 <= 2, so it is usable.
            if (!((ItemDef.mNeedType == Global.mInterClient.mMainCharacter.mJob || ItemDef.mNeedType == 0) &&
                            (ItemDef.mNeedParam <= Global.mInterClient.mMainCharacter.mLevel || Global.mInterClient.mMainCharacter.mRebornLevel > ItemDef.mNeedParam2) && ItemDef.mNeedParam2 <= Global.mInterClient.mMainCharacter.mRebornLevel))
            {
                equipSpr.EquipTitleInit(2);
                return;
            }
        }
        if (InterItemDef.IsCloth(ItemDef.mTypeID))
        {
            // Clothes are also checked against the gender code. Code 201 rejects resource IDs 1 to
            // 999, and code 200 rejects 1000 to 1999.
            if (Global.mInterClient.mMainCharacter.mGender == 201)
            {
                if (ItemDef.mResourceID < 1000 && ItemDef.mResourceID != 0)
                {
                    equipSpr.EquipTitleInit(2);
                    return;
                }
            }
            else if (Global.mInterClient.mMainCharacter.mGender == 200)
            {
                if (ItemDef.mResourceID >= 1000 && ItemDef.mResourceID < 2000 && ItemDef.mResourceID != 0)
                {
                    equipSpr.EquipTitleInit(2);
                    return;
                }
            }
        }
        equipSpr.EquipTitleInit(CheckItem(it, 0));
    }

    //passFlag:0,首检测1次,检测红绿灯，1,检测灰度,不检测颜色.2,灰度与红绿灯都检测
    int CheckItem(InterItem interItem, int flag)
    {
        // Maps type / 10000 to the slot keys of the worn item it competes with. Most listed
        // categories use -(category*2): type 21005 is category 2, so slot -4. Category 5 uses
        // slots -10 and -11, and category 6 uses -12 and -13. Unlisted categories keep key 0 and
        // return 3. With flag 0, combat effectiveness is compared (1 better, 3 equal, 0 worse);
        // any other flag compares requirements instead.
        int key1 = 0;
        int key2 = 0;

        InterItem mItemOld;
        InterItem mItemOld1;
        int itemType = interItem.mTypeID;

        switch (itemType / 10000)
        {
            case 2: //arm
            case 3:
            case 4:
            case 7://fashion
            case 8:
            case 9:
            case 10:
            case 11:
            case 12:
            case 19://gem
            case 20:
            case 21:
            case 22:
            case 23:
            case 24:
            case 31://cangbao
            case 61://hunjie
            case 62:
            case 63:
            case 64:
            case 42://护盾
            case 43:
                key1 = -(itemType / 10000 * 2);
                break;

            case 5://fu
                key1 = -10;
                key2 = -11;
                break;

            case 6://shou
                key1 = -12;
                key2 = -13;
                break;
        }

        if ((itemType / 10000) == 5 || (itemType / 10000) == 6)
        {
            // For the two-slot categories, this branch always ends returning 1 while either slot
            // is empty. A missing second slot replaces key1, and otherwise the first slot is the
            // missing one, so the ContainsKey test below fails.
            if (!Global.mInterClient.mMainCharacter.mItems.ContainsKey(key1) ||
                !Global.mInterClient.mMainCharacter.mItems.ContainsKey(key2))
            {

                if (!Global.mInterClient.mMainCharacter.mItems.ContainsKey(key2))
                {
                    key1 = key2;
                }

                if (key1 != 0)
                {
                    if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(key1))
                    {
                        mItemOld = (InterItem)Global.mInterClient.mMainCharacter.mItems[key1];

                        if (flag == 0)
                        {
                            if (interItem.mComat_effectiveness > mItemOld.mComat_effectiveness)
                            {
                                return 1;
                            }
                            else if (interItem.mComat_effectiveness == mItemOld.mComat_effectiveness)
                            {
                                return 3;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                        else
                        {
                            InterItemDef mOldItemDef = Global.mInterClient.mItemDesp2[mItemOld.mTypeID];
                            InterItemDef mNewItemDef = Global.mInterClient.mItemDesp2[interItem.mTypeID];
                            if (mNewItemDef.mNeedParam2 >= mOldItemDef.mNeedParam2 &&
                                mNewItemDef.mNeedParam >= mOldItemDef.mNeedParam)
                            {
                                return 1;
                            }
                            return 0;


                        }
                    }
                    else
                    {
                        //空手套或首饰
                        return 1;
                    }
                }
                else
                {
                    return 3;
                }
            }
            else
            {
                // Both slots are filled. Under flag 0 the item rates 1 if it beats either worn
                // item and 3 only if it equals both. For example, new 500 against worn 400 and 600
                // returns 1.
                mItemOld = (InterItem)Global.mInterClient.mMainCharacter.mItems[key1];
                mItemOld1 = (InterItem)Global.mInterClient.mMainCharacter.mItems[key2];

                if (flag == 0)
                {
                    if (interItem.mComat_effectiveness > mItemOld.mComat_effectiveness ||
                        interItem.mComat_effectiveness > mItemOld1.mComat_effectiveness)
                    {
                        return 1;
                    }
                    else if (interItem.mComat_effectiveness == mItemOld.mComat_effectiveness &&
                        interItem.mComat_effectiveness == mItemOld1.mComat_effectiveness)
                    {
                        return 3;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    InterItemDef mOldItemDef = Global.mInterClient.mItemDesp2[mItemOld.mTypeID];
                    InterItemDef mOldItemDef1 = Global.mInterClient.mItemDesp2[mItemOld1.mTypeID];
                    InterItemDef mNewItemDef = Global.mInterClient.mItemDesp2[interItem.mTypeID];

                    // Returns 1 only when both requirement values are at least those of each worn
                    // item.
                    if (mNewItemDef.mNeedParam2 >= mOldItemDef.mNeedParam2 &&
                                mNewItemDef.mNeedParam >= mOldItemDef.mNeedParam &&
                                mNewItemDef.mNeedParam2 >= mOldItemDef1.mNeedParam2 &&
                                mNewItemDef.mNeedParam >= mOldItemDef1.mNeedParam)
                    {
                        return 1;
                    }
                    return 0;

                }
            }
        }
        else
        {
            // Single-slot categories: an empty slot returns 1, and a filled slot is compared the
            // same way as above.
            if (key1 != 0)
            {
                if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(key1))
                {
                    mItemOld = (InterItem)Global.mInterClient.mMainCharacter.mItems[key1];

                    if (flag == 0)
                    {
                        if (interItem.mComat_effectiveness > mItemOld.mComat_effectiveness)
                        {
                            return 1;
                        }
                        else if (interItem.mComat_effectiveness == mItemOld.mComat_effectiveness)
                        {
                            return 3;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else
                    {
                        InterItemDef mOldItemDef = Global.mInterClient.mItemDesp2[mItemOld.mTypeID];
                        InterItemDef mNewItemDef = Global.mInterClient.mItemDesp2[interItem.mTypeID];
                        if (mNewItemDef.mNeedParam2 >= mOldItemDef.mNeedParam2 &&
                            mNewItemDef.mNeedParam >= mOldItemDef.mNeedParam)
                        {
                            return 1;
                        }
                        return 0;

                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return 3;
            }
        }
    }



    /// <summary>
    /// The character's level limits how many listed name substrings are tried: reborn or level 90
    /// and up tries 3, 70 tries 2, 40 tries 1, and below 40 returns 0 at once. On the first match
    /// it returns 1 if the job fits (or is 0) and 2 if not. At level 75, for example, an item whose
    /// name holds only the third substring returns 0.
    /// </summary>
    private int CheckItem(InterItem interItem)
    {
        string[] szName = { "青霜", "斩魔", "金鹏" };
        InterItemDef mNewItem = Global.mInterClient.mItemDesp2[interItem.mTypeID];
        int nMaxs = 0;
        if (Global.mInterClient.mMainCharacter.mRebornLevel > 0)
        {
            nMaxs = 3;
        }
        else if (Global.mInterClient.mMainCharacter.mLevel >= 90)
        {
            nMaxs = 3;
        }
        else if (Global.mInterClient.mMainCharacter.mLevel >= 70)
        {
            nMaxs = 2;
        }
        else if (Global.mInterClient.mMainCharacter.mLevel >= 40)
        {
            nMaxs = 1;
        }
        else
        {
            return 0;
        }
        for (int i = 0; i < nMaxs; ++i)
        {
            if (mNewItem.mName.Contains(szName[i]))
            {
                if (!((mNewItem.mNeedType == Global.mInterClient.mMainCharacter.mJob || mNewItem.mNeedType == 0)))
                {
                    return 2;
                }
                return 1;
            }
        }
        //新手套或首饰
        return 0;
    }
    /// <summary>
    /// Only categories 2 and 3 are checked, against the worn items in slots -4 and -6. Every other
    /// case returns false.
    /// </summary>
    private bool CheckShenQi(InterItem interItem)
    {
        int itemType = interItem.mTypeID;

        switch (itemType / 10000)
        {
            case 2:
                if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(-4))
                {
                    if (InterItemDef.Isshenqi(((InterItem)Global.mInterClient.mMainCharacter.mItems[-4]).mTypeID))
                    {
                        return true;
                    }
                }
                break;
            case 3:
                if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(-6))
                {
                    if (InterItemDef.Isshenqi(((InterItem)Global.mInterClient.mMainCharacter.mItems[-6]).mTypeID))
                    {
                        return true;
                    }
                }
                break;

        }
        return false;
    }
    #endregion

    /// <summary>
    /// 出售方法
    /// </summary>
    public void Sell()
    {
        // One entry for each inventory position 0 to 49, holding the type ID of each checked item
        // at its own position and 0 elsewhere. Sell leaves the grid as it is; entries are removed
        // when MSG_System_DeleteItem reaches System_DeleteItem.
        int[] mTypeIDs = new int[50];
        foreach (int i in mGrayItemLis.Keys)
        {
            //勾选状态
            if (mGrayItemLis[i].value)
            {
                //根据buttonnum 在mEquipArr找到对应equip
                mTypeIDs[mAllEquipItemLis[i].it.mPosition] = mAllEquipItemLis[i].it.mTypeID;
            }
        }
        //出售
        Global.mInterClient.BatchNpcSell(mShopID, mTypeIDs);
        // The label is zeroed right away, while the check boxes keep their states.
        mSellLabel.text = "0";
    }


    #region 勾选切换
    /// <summary>
    /// The toggle handlers flip their flag without reading the toggle, then re-apply just that
    /// group and recompute the total.
    /// </summary>
    public void DrugToggle()
    {
        mDrugFlag = !mDrugFlag;
        CheckItemType(1);
        SellTotal();
    }

    public void EquipToggle()
    {
        mEquipFlag = !mEquipFlag;
        CheckItemType(2);
        SellTotal();
    }

    public void UnEquipToggle()
    {
        mUnEquipFlag = !mUnEquipFlag;
        CheckItemType(3);
        SellTotal();
    }
    #endregion



    #region    购买面板

    /// <summary>
    /// Creates one entry for each good in the coin-shop list, in two columns. Even indices sit at x
    /// = -265 and odd ones at 265; row index / 2 sits at y = 116 - row*136. Index 3, for example,
    /// lands at (265, -20). Each icon loads asynchronously into LoadDone2.
    /// </summary>
    public void InitBuy()
    {
        // Marked first, so later Tab_BuyPanel calls only show the panel.
        mInitBuy = true;
        // The loading cover is swapped for the buy panel only if the buy panel is still hidden.
        if (!mBuyPanel.activeSelf)
        {
            mLoadingPanel.SetActive(false);
            mBuyPanel.SetActive(true);
        }
        GameObject obj;
        PortableShopBuyItem item;
        InterItemDef itemDef;
        string path;
        string itemIconID;
        float x = 0;
        float y = 0;
        float offsetX = -265;
        float startY = 116;
        float spacingY = 136;

        for (int index = 0; index < Global.mInterClient.mVcoinShopNpc.mNpcGoods.Count; index++)
        {
            InterGoods mGoods = Global.mInterClient.mVcoinShopNpc.mNpcGoods[index];
            obj = Instantiate(Res_BuyItem) as GameObject;
            obj.transform.parent = mBuyItemPanel;
            obj.transform.localScale = Vector3.one;
            x = (index % 2 == 0) ? offsetX : -offsetX;
            y = index / 2 * -spacingY;
            obj.transform.localPosition = new Vector3(x, y + startY, 0);

            itemDef = Global.mInterClient.mItemDesp2[mGoods.type_id];
            item = obj.GetComponent<PortableShopBuyItem>();
            item.Init(mGoods.good_id, itemDef.mName, mGoods.price, itemDef.mQuality, mGoods, this);

            itemIconID = ToolsID2String.tran(itemDef.mIconID);
            path = "data/i/" + itemIconID + ImageFormat;
            // Add throws if the same entry component is added twice; each new instance is a fresh
            // key.
            mBuyItems.Add(item, path);

            Global.netload.LoadData(path, LoadDone2, item, false);
        }
        mBuyItemPanel.GetComponent<UIScrollView>().ResetPosition();
    }

    void LoadDone2(object retValue, object param)
    {
        byte[] mByte = (byte[])retValue;
        PortableShopBuyItem pParam = (PortableShopBuyItem)param;
        if (mByte != null)
        {
            Texture2D _Texture2D = Global.byte2texture(mByte);
            if (_Texture2D != null)
            {
                // Unlike LoadDone, every entry gets its own new material, with no cache.
                Material mMaterial = new Material(Res_ItemShader);
                mMaterial.mainTexture = _Texture2D;
                pParam.SetItemIcon(mMaterial);
                _Texture2D = null;
            }
        }
    }

    /// <summary>
    /// Opens the quantity dialog at 1, with the slider at 1/99 (about 0.0101), and copies the
    /// entry's name, price and icon material into it.
    /// </summary>
    public void BuyPanel(PortableShopBuyItem buyItem)
    {
        mBuyNumPanel.SetActive(true);
        mBuyNum = 1;
        mBuyItem = buyItem;
        mBuyItemNum.text = mBuyNum.ToString();
        mBuySlider.value = mBuyNum / (float)99;
        mBuyItemPrice.text = buyItem.mPrice.ToString();
        mBuyItemName.text = buyItem.mItemName.text;
        mBuyItemTexture.material = buyItem.mItemIcon.material;
        BuyPrice();
    }

    public void ItemTip(int itemType, GameObject shine)
    {
        // Opens the shared item tip for this item type. When a shine object is given, it is
        // registered as the tip's target and shown.
        ItemTipPanel.Instance.Init(null, itemType, string.Empty, true, true, -1);

        if (shine != null)
        {
            ItemTipPanel.Instance.mTargetTip = shine;
            shine.SetActive(true);
        }
    }

    public void AddBuyNum()
    {
        // 99 is the upper limit; CutBuyNum keeps 1 as the lower limit.
        if (mBuyNum == 99)
        {
            return;
        }
        mBuyNum++;
        mBuyItemNum.text = mBuyNum.ToString();
        mBuySlider.value = mBuyNum / (float)99;

        BuyPrice();
    }

    public void CutBuyNum()
    {
        if (mBuyNum == 1)
        {
            return;
        }
        mBuyNum--;
        mBuyItemNum.text = mBuyNum.ToString();
        mBuySlider.value = mBuyNum / (float)99;

        BuyPrice();
    }

    /// <summary>
    /// Parses the typed quantity and moves the slider to match; text that cannot be parsed gives 0.
    /// mBuyNum itself changes only through the buttons and OnSliderChange, so the total here uses
    /// the current mBuyNum.
    /// </summary>
    public void BuyItemNumChange()
    {
        int maxItemNum = 99;
        int num = 0;
        int.TryParse(mBuyItemNum.text, out num);
        mBuySlider.value = num / (float)maxItemNum;

        BuyPrice();
    }

    public void OnSliderChange()
    {
        int maxItemNum = 99;
        // Maps the slider to a whole number, then snaps the slider onto that step. For example 0.3
        // gives 29.7, which becomes 30, and the slider moves to 30/99 ≈ 0.303.
        int num = Mathf.RoundToInt(mBuySlider.value * maxItemNum);
        //必须买一个
        if (num <= 0) { num = 1; }
        mBuySlider.value = num / (float)maxItemNum;
        mBuyNum = num;
        mBuyItemNum.text = mBuyNum.ToString();

        BuyPrice();
    }

    public void BuyPrice()
    {
        // For example, 12 items at 50 show 600.
        mBuyItemTotal.text = (mBuyNum * mBuyItem.mPrice).ToString();
    }

    public void Buy()
    {
        // Sends the shop ID, the good's pos, good ID, type ID and the chosen quantity, then closes
        // the dialog.
        Global.mInterClient.NpcBuy(mShopID,
            0,
            mBuyItem.mInterGoods.pos,
            mBuyItem.mInterGoods.good_id,
            mBuyItem.mInterGoods.type_id,
            mBuyNum);
        CancerBuy();
    }

    public void CancerBuy()
    {
        mBuyNumPanel.SetActive(false);
        // Closing also drops the icon material that BuyPanel copied in.
        mBuyItemTexture.material = null;
    }
    #endregion

    #region 修理
    /// <summary>
    /// Adds up repair costs for hero equipment. The price is first the durability-scaled sell value
    /// mPrice/3*dur/max. A price of 0 or less adds the full mPrice/3; otherwise
    /// round(price*(max-dur)/dur) is added. For example mPrice 300 at durability 40 of 100 gives
    /// 40, and then 40*60/40 = 60.
    /// </summary>
    public void RepairPanel()
    {
        mRepairPrice = 0;
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            foreach (object o in Global.mInterClient.mMainCharacter.mItems.Values)
            {
                InterItem item = (InterItem)o;
                if (item != null)
                {
                    if (item.mDuration < item.mDuraMax &&
                        (item.mPosition == -4 ||
                        item.mPosition == -6 ||
                        item.mPosition == -8 ||
                       item.mPosition == -10 ||
                       item.mPosition == -11 ||
                       item.mPosition == -12 ||
                       item.mPosition == -13 ||
                       item.mPosition == -14 ||
                       item.mPosition == -16 ||
                       item.mPosition == -18 ||
                       item.mPosition == -20 ||
                       item.mPosition == -22 ||
                       item.mPosition == -62) ||
                        (item.mPosition >= 0 && item.mPosition <= 100)
                        )
                    {
                        // Only hero equipment is priced; every other item passing the test is
                        // skipped.
                        if (!EquipUtil.IsHeroEquip(item.mTypeID))
                        {
                            continue;
                        }
                        int price = 0;
                        InterItemDef mE = Global.mInterClient.mItemDesp2[item.mTypeID];
                        if (item.mDuraMax > 0)
                        {
                            price = mE.mPrice / 3 * item.mDuration / item.mDuraMax;
                        }

                        if (price <= 0)
                        {
                            mRepairPrice += mE.mPrice / 3 * 1;
                        }
                        else if (item.mDuration > 0)
                        {
                            mRepairPrice += Mathf.RoundToInt(price * (float)(item.mDuraMax - item.mDuration) / item.mDuration);
                        }
                    }
                }
            }
        }
        // A total below 10 shows the nothing-to-repair panel. Otherwise the combined normal and
        // bound money decides between the insufficient-funds panel and the confirmation panel.
        if (mRepairPrice < 10)
        {
            mRepairUnPanel.SetActive(true);
            mRepairInsPanel.SetActive(false);
            mRepairConfirmPanel.SetActive(false);
        }
        else
        {
            float mGameMoney = Global.mInterClient.mMainCharacter.mGameMoney;
            float mGameMoneyBind = Global.mInterClient.mMainCharacter.mGameMoneyBind;
            if (mGameMoney + mGameMoneyBind < mRepairPrice)
            {
                mRepairInsPanel.SetActive(true);
                mRepairConfirmPanel.SetActive(false);
                mRepairUnPanel.SetActive(false);
            }
            else
            {
                // The price sits between NGUI color tags in the confirmation text.
                mRepairLabel.text = ("将花费 [fbc501]" + mRepairPrice + "[-] 绑定金币修理您身上的所有装备\n是否确定修理？").ToString();
                mRepairConfirmPanel.SetActive(true);
                mRepairInsPanel.SetActive(false);
                mRepairUnPanel.SetActive(false);
            }
        }
        mRepairPanel.SetActive(true);
    }

    public void Repair()
    {
        // Sends the repair request with the stored shop ID, then hides the repair panel.
        Global.mInterClient.NpcRepair(mShopID, 0, 0, 4);
        CancelRepair();
    }

    public void CancelRepair()
    {
        // Hides the whole repair container, whichever sub-panel is active.
        mRepairPanel.SetActive(false);
    }
    #endregion

    #region 面板切换
    /// <summary>
    /// Shows the sell list and swaps the tab sprites: the active tab gets the highlighted sprite at
    /// height 96, the other the dark one at 46. MakePixelPerfect runs after both changes.
    /// </summary>
    public void Tab_SellPanel()
    {
        //切换出售列表
        mBuyPanel.SetActive(false);
        mSellPanel.SetActive(true);
        //出售界面红绿灯
        mSellPanelButton.spriteName = "shangan_hong";
        mSellPanelButton.height = 96;
        //购买界面红绿灯
        mBuyPanelButton.spriteName = "shangan_hei";
        mBuyPanelButton.height = 46;

        mSellPanelButton.MakePixelPerfect();
        mBuyPanelButton.MakePixelPerfect();

        // Scrolls the sell grid back to its start whenever the tab opens.
        mItemPanel.GetComponent<UIScrollView>().ResetPosition();
    }
    public void Tab_BuyPanel()
    {
        //切换购买列表
        mSellPanel.SetActive(false);
        //出售界面红绿灯
        mSellPanelButton.spriteName = "shangan_hei";
        mSellPanelButton.height = 46;
        //购买界面红绿灯
        mBuyPanelButton.spriteName = "shangan_hong";
        mBuyPanelButton.height = 96;

        mSellPanelButton.MakePixelPerfect();
        mBuyPanelButton.MakePixelPerfect();

        // On the first visit the list is requested and the loading cover shown. InitBuy later
        // hides the cover and reveals the buy panel when the reply arrives.
        if (!mInitBuy)
        {
            //请求元宝商店
            Global.mInterClient.VcoinShopList(1, 1);
            //panel加载遮挡打开
            mLoadingPanel.SetActive(true);
        }
        else
        {
            // Later visits show the entries already built and scroll back to the top.
            mBuyPanel.SetActive(true);
            mBuyItemPanel.GetComponent<UIScrollView>().ResetPosition();
        }
    } 
    #endregion

    /// <summary>
    /// 播放声音
    /// </summary>
    public void PlaySound()
    {
        //播放关闭声音
        Global.OpenCloseSound();
    }
}
