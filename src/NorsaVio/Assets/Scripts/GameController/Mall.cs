/*
 * Runs a shop window in one of three modes picked by DisplayMap.mMallState: the gold-coin mall, an
 * NPC shop or a guild shop. Init calls OpenMall, which uses SetMallUI to choose the item list and
 * layout numbers for that mode. It then passes its message to RecieveCommmessage, which clears the
 * previous items, takes the goods list from the message and starts LoadItem to build one MallItem
 * per known goods entry, a few per frame. Clicking an item fills shared purchase fields (Price,
 * Price_Type, Pos, Good_ID, Type_ID, BuyLimitCount) that the buy dialog, Update's quantity clamp,
 * the slider, plus/minus and SureButton_Click all read. Server messages arrive through MsgDispatch
 * listeners added in Awake/OnEnable and removed in OnDestroy/OnDisable; a repair estimate is also
 * built here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using InterMsg;
using AFEngine;

/// <summary>
/// 商城界面
/// </summary>
public class Mall : CustomBehavior
{
    #region 商城金市界面相关
    public GameObject objYuanBaoNumber;			//元宝数目  
    public GameObject objBangYuanNumber;			//绑元数目

    public GameObject objGetYuanBao;			//前往获取元宝按钮
    public GameObject objQuickRecharge;			//快速前往充值按钮
    public GameObject objGongXianNumber;
    public GameObject arrowUp;
    public GameObject arrowDown;
    public UISlider slider;                 //普通商城滚动条
    public ScaleItem scale;
    #endregion

    #region 商城界面相关
    public int MallPanelStatus;//商城界面的状态1为普通商城2为反馈3为VIP4为充值
    public UISprite[] buttonSp;
    public UITexture VipBackground;
    /// <summary>
    /// Index 0 is the item-intro layer that SetShowPanelPos parents the detail panel under, and
    /// index 1 is the quantity/buy dialog; Start hides both.
    /// </summary>
    public GameObject[] showPanel;					//购买界面
    public Transform CommodityTran;					//商品
    public UIGrid itemGrid;
    public UIGrid gonghuiGrid;

    public Transform mMallItemList;
    public Transform mNpcShopItemList;
    public Transform mGuildShopItemList;
    public UIScrollView CommDragg;

    /// <summary>
    /// Index 0 shows the item name, 1 the quantity text that Update parses and clamps each frame, 2
    /// the total cost and 3 the unit price.
    /// </summary>
    public UILabel[] buyLabel;						//商品名字，数量，价格label
    public UIInput countInput;						//输入框

    public UIScrollBar scrollBar;
    public Shader Item_Shader;

    GameObject ShowItemPref;
    GameObject ShowItemPanel;
    public GameObject MallItem;					//商品格子预制体
    /// <summary>
    /// Goods of the current page; in guild mode entries are appended from the message, in the other
    /// modes the list object from the message's "data" entry replaces this one.
    /// </summary>
    List<InterMsg.InterGoods> GoodArr = new List<InterMsg.InterGoods>();
    /// <summary>
    /// Built in step with mallArr by LoadItem; DestroyObject indexes mallArr with this list's
    /// count, so both must get one entry per instantiated item.
    /// </summary>
    List<GameObject> ItemArr = new List<GameObject>();
    List<MallItem> mallArr = new List<MallItem>();
    List<string> ItemExplain = new List<string>();
    List<string> ExpText = new List<string>();
    List<int> ItemID = new List<int>();
    /// <summary>
    /// Index 0 and 1 show normal and bound vcoin, 2 and 3 normal and bound game money; Update
    /// refreshes them every frame.
    /// </summary>
    public UILabel[] coinLabel;
    /// <summary>
    /// Selected category tab, 0 to 5, matching the page index sent to VcoinShopList; lastPage keeps
    /// the previous one so ShowCurrentPage can skip a repaint when nothing changed.
    /// </summary>
    int currentPage;
    int lastPage;
    /// <summary>
    /// The "srcid" of the last non-guild goods message; NpcBuy and NpcRepair send it back to the
    /// server.
    /// </summary>
    uint shopID;
    int Good_Page;
    int Good_ID;
    int Type_ID;
    string Weight;
    int Price;
    /// <summary>
    /// Price code whose last decimal digit, read with HandlePriceType, picks the currency: 0 gold,
    /// 1 vcoin, 2 bound vcoin, 3 bound gold, as SureButton_Click checks the balances.
    /// </summary>
    int Price_Type;
    /// <summary>
    /// Purchase quantity; Update rebuilds it from buyLabel[1] each frame while the buy dialog is
    /// open, and SureButton_Click sends it.
    /// </summary>
    int count;
    /// <summary>
    /// Display name of the selected item; goods are found by comparing this against the item
    /// definition names, so goods sharing a name resolve to the last match.
    /// </summary>
    public string Name=string.Empty;
    int Pos;

    /// <summary>
    /// True while the buy dialog (showPanel[1]) is open; Update only clamps the quantity in that
    /// state, and OnMouseEvent ignores clicks then.
    /// </summary>
    bool isShowBuying;								//购买情况
    bool isShowIntro;								//商品介绍情况

    public Material currentMat;

    /// <summary>
    /// The ShowPanel on the current intro panel; OnMouseEvent reads its click and close flags and
    /// clears it when the panel is destroyed.
    /// </summary>
    ShowPanel sp;

	//VIP
	public UISprite mVIPButton;
	#endregion

    //购买数量滑动条;
    public UISlider mSlider;
    public UITexture mBuyIcon;
    public UISprite ItemEffect;
    /// <summary>
    /// Upper bound for the purchase quantity, also the divisor that maps quantity to slider value;
    /// a value of 0 pins the slider at 0.
    /// </summary>
    int BuyLimitCount = 99;

	[HideInInspector]
	//【兑换框】顶部框线到顶部的距离
	public int innerToTop;
	[HideInInspector]
	//【兑换框】的宽度
	public int innerBGWidth = 0;
	[HideInInspector]
	//【兑换框】的高度
	public int innerBGHeight = 0;
	[HideInInspector]
	//【兑换框】上部华文线左部到左边的距离
	public int innerHuawenLTToLeft = 0;
	[HideInInspector]
	//【兑换框】下部华文线左部到左边的距离
	public int innerHuawenLRToLeft = 0;
	[HideInInspector]
	//【商城UI】的高度
	public int height = 0;
	[HideInInspector]
	//【商城UI】的宽度
	public int width = 0;
	[HideInInspector]
	//【外3框】的宽度
	public int mOutBg3Width=0;
	[HideInInspector]
	//【兑换商品框】的宽度
	public int innerBg0Width=0;
	[HideInInspector]
	//【兑换商品框】的高度
	public int innerBg0Height=0;
	[HideInInspector]
	//【背影】的宽度
	public int mOutBg7Width=0;
	[HideInInspector]
	//【背影】的高度
	public int mOutBg7Height=0;
	[HideInInspector]
	//【背影响】的宽度
	public int mOutBg8Width=0;
	[HideInInspector]
	//【背影】的高度
	public int mOutBg8Height=0;
	public Transform mInnerBgTran;
	public List<Transform> mInnerBg;
	public List<Transform> mOutBg;
	public List<Transform> mHuawenList;
	/// <summary>
	/// SetMallUI activates exactly one of these three roots, and SetClipPanel, ChangeMallItemForNPC
	/// and SetBuyPanelMess branch on which one is active.
	/// </summary>
	public GameObject mMallUI;
	public GameObject mNpcShopUI;
	public GameObject mGuildShopUI;

	public UILabel mGongxianzhiLab;

	XmlDataParse _xmlDataParse;
	public UISprite mTitleSp;
	public UISprite mPriceTypeSp;
	public GameObject mBuySuo;

	UIMsgReceive _uiMsgRec;
	public GameObject mRepairPanel;
	public UILabel mRepairGoldLab;

    public float mItemListX;

	public GameObject mKaohuoYuanbao;
	public GameObject mKaohuoBdYuanbao;
	public UILabel mKaohuoYbLab;
	public UILabel mKaohuoBdYbLab;
	/// <summary>
	/// 0 in gold mode and 1 in NPC and guild modes; OpenMall uses it to place and scale mOutBg[11].
	/// </summary>
	int mShowBgState=0;

	public UIPanel mJiantouShang;
	public UIPanel mJiantouXia;

	public UIInput mInputNum;

    /// <summary>
    /// Assigned in Start, so isShow reports whether any Mall has reached Start.
    /// </summary>
    private static Mall Instance;

    /// <summary>
    /// Counts qualifying outside clicks while the intro panel is open; the second one closes it,
    /// and BuyButton_Click and each close reset it to 0.
    /// </summary>
    int countt;

    public static bool isShow()
    {
        return Instance != null;
    }

    /// <summary>
    /// Server listeners stay registered for the component's whole life and are removed in
    /// OnDestroy; the click listener is tied to enable/disable instead.
    /// </summary>
    void Awake()
    {
        MsgDispatch.AddListener((int)MsgID.S2CProcessItemRetMsgID, new Action<object>(Processs_GUILD_SHOP_UPDATE));
        MsgDispatch.AddListener((int)MsgID.S2CNpcTalkMsgID, new Action<object>(OnNpcTalkWindow));
        MsgDispatch.AddListener((int)MsgID.S2C_COMM, new Action<object>(RecieveCommmessage));
        _xmlDataParse = GameObject.Find("Game").GetComponent<XmlDataParse>();
    }

    void OnEnable()
    {
        MsgDispatch.AddListener((int)MsgID.CEventClickPanelMsgID, new Action<object>(OnMouseEvent));
    }

    void OnDisable()
    {
        MsgDispatch.RemoveListener((int)MsgID.CEventClickPanelMsgID, new Action<object>(OnMouseEvent));
    }

    void OnDestroy()
    {
        MsgDispatch.RemoveListener((int)MsgID.S2CProcessItemRetMsgID, new Action<object>(Processs_GUILD_SHOP_UPDATE));
        MsgDispatch.RemoveListener((int)MsgID.S2CNpcTalkMsgID, new Action<object>(OnNpcTalkWindow));
        MsgDispatch.RemoveListener((int)MsgID.S2C_COMM, new Action<object>(RecieveCommmessage));
    }

    /// <summary>
    /// Item-process results are forwarded only while mMallState is 2; UpdateGuildData repeats its
    /// own guild-state check.
    /// </summary>
    void Processs_GUILD_SHOP_UPDATE(object param)
    {

        if (DisplayMap.mMallState == 2)
        {
            UpdateGuildData(param);
        }

    }

    /// <summary>
    /// Expects a dictionary with "windowid", "talkid" and "msg" entries; only the I2CTRAINER_USE
    /// window with the two next-node talk types is handled, and its text is the background spec
    /// that SetBGTex parses.
    /// </summary>
    void OnNpcTalkWindow(object param)
    {
        Dictionary<object, object> _windowMsg = (Dictionary<object, object>)param;
        int _windowId = (int)_windowMsg["windowid"];
        int _talkId = (int)_windowMsg["talkid"];
        string _msg = (string)_windowMsg["msg"];
        if (_windowId != (int)MsgID.I2CTRAINER_USE)
        {
            return;
        }

        switch (_talkId)
        {
            case (int)I2C_TRAINER_USE_TYPE.I2C_COMM_NEXT_NODES:
            case (int)I2C_TRAINER_USE_TYPE.I2C_COMM_CLEAR_NEXT_NODES:
                SetBGTex(_msg);
                break;
        }

    }

    /// <summary>
    /// Start publishes the instance, hides the repair panel, plays the open sound in gold mode and
    /// sends the "shopbg" IconTalk request; OnNpcTalkWindow handles the I2CTRAINER_USE talk
    /// messages that SetBGTex turns into the background image.
    /// </summary>
    void Start()
    {

        Instance = this;
        mRepairPanel.SetActive(false);

        if (_uiMsgRec == null)
        {
            _uiMsgRec = GameObject.Find("UI").GetComponent<UIMsgReceive>();
        }

        if (DisplayMap.mMallState == DisplayMap.MALL_STATE_GOLD)
        {
            if (_xmlDataParse != null)
            {
                if (_xmlDataParse.mNpcTalkSound != null)
                {
                    NpcTalkSound nts = _xmlDataParse.mNpcTalkSound.GetComponent<NpcTalkSound>();
                    if (nts != null)
                    {
                        AudioSource _npcTalkAS = nts.GetComponent<AudioSource>();
                        if(_npcTalkAS!=null)
                        {
                            _npcTalkAS.volume = 1;
                            if (nts.openmall == null)
                            {
                                nts.openmall = Resources.Load("Audio/tulongaudio/openmall", typeof(AudioClip)) as AudioClip;
                            }
                            nts.PlaySound("openmall");
                        }
                    }
                }
            }

        }



        // The gold mall sends "100" and the guild shop "102" with the request; the NPC shop sends
        // nothing.
        if (DisplayMap.mMallState == DisplayMap.MALL_STATE_GOLD || DisplayMap.mMallState == DisplayMap.MALL_STATE_GUILD)
        {
            if (DisplayMap.mMallState == DisplayMap.MALL_STATE_GOLD)
            {
                Global.mInterClient.IconTalk("shopbg", string.Empty, "100");
            }
            else if (DisplayMap.mMallState == DisplayMap.MALL_STATE_GUILD)
            {

                Global.mInterClient.IconTalk("shopbg", string.Empty, "102");

            }

        }



        currentPage = 0;
        // Prefab for the item-intro panel that SetShowPanelPos instantiates.
        ShowItemPref = Resources.Load("GameController/Prefab/Chat/mPanel", typeof(GameObject)) as GameObject;
        for (int i = 0; i < 2; i++)
        {
            showPanel[i].SetActive(false);
        }

        isShowBuying = false;
        isShowIntro = false;
        Invoke("SetScrollBar", 0.8f);
    }

    /// <summary>
    /// The order matters: OpenMall runs SetMallUI, which assigns CommodityTran and activates the
    /// mode's UI root, and RecieveCommmessage needs both to choose the clip region and item list.
    /// </summary>
    public override void Init(object param)
    {

        if (_uiMsgRec == null)
        {
            _uiMsgRec = GameObject.Find("UI").GetComponent<UIMsgReceive>();
        }
        if (_xmlDataParse == null)
        {
            _xmlDataParse = GameObject.Find("Game").GetComponent<XmlDataParse>();
        }

        SetMenuSpacingX();

        SetUIMsgRec(UIMsgReceive.instance);
        OpenMall();

        RecieveCommmessage(param);
    }


    #region 窗口初始化

    /// <summary>
    /// Both NPC and guild modes set the title label spacing to 0; the gold mall leaves the menu's
    /// current spacing as it is.
    /// </summary>
    public void SetMenuSpacingX()
    {
        if (DisplayMap.mMallState == DisplayMap.MALL_STATE_NPC)
        {
            AfMenuController.SetTitleLabelSpacingX(0);
        }
        else if (DisplayMap.mMallState == DisplayMap.MALL_STATE_GUILD)
        {
            AfMenuController.SetTitleLabelSpacingX(0);
        }
    }

    /// <summary>
    /// A null dictionary selects guild mode; otherwise a "msg" of "bagshop" leaves the state
    /// unchanged and any other value is resolved by BagShop.
    /// </summary>
    public static void MallState(Dictionary<object, object> ShopDic)
    {
        if (ShopDic == null)
        {
            DisplayMap.mMallState = DisplayMap.MALL_STATE_GUILD;
            return;
        }

        string sMsg = (string)ShopDic["msg"];
        if (sMsg != "bagshop")
        {
            BagShop(ShopDic);
        }

    }

    /// <summary>
    /// The vcoin shop NPC's id selects the gold mall; any other source selects the NPC shop only
    /// when XmlDataParse is not in sell mode, otherwise the previous state stays.
    /// </summary>
    public static void BagShop(Dictionary<object, object> ShopDic)
    {
        uint nSrcID = (uint)ShopDic["srcid"];
        if (nSrcID == Global.mInterClient.mVcoinShopNpcID)
        {
            DisplayMap.mMallState = DisplayMap.MALL_STATE_GOLD;
        }
        else
        {

            if (!XmlDataParse.mInstance.mIsSell)
            {
                DisplayMap.mMallState = DisplayMap.MALL_STATE_NPC;
            }

        }
    }
    #endregion

    #region 背景商品介绍的关闭
    /// <summary>
    /// Only acts while the intro panel is shown without the buy dialog. An event code of 11 outside
    /// the panel is counted, and the second one closes it; a close flag on the panel closes it at
    /// once, and a click inside only resets the panel's flag.
    /// </summary>
    void OnMouseEvent(object param)
    {
        int Param = (int)param;
        if (isShowIntro && !isShowBuying && sp != null)
        {
            if (Param == 11 && !sp.isClickPanel)
            {
                countt++;

                if (countt > 1)
                {
                    showPanel[0].SetActive(false);
                    isShowIntro = false;
                    currentMat = null;
                    countt = 0;

                    if (ShowItemPanel != null)
                    {
                        Destroy(ShowItemPanel);
                        ShowItemPanel = null;
                        sp = null;
                    }
                    return;
                }
            }

            // Clearing isClickPanel here means the next outside click is judged afresh rather than
            // being treated as still inside the panel.
            if (ShowItemPanel != null)
            {
                if (sp.isClosePanel)
                {
                    showPanel[0].SetActive(false);
                    isShowIntro = false;
                    currentMat = null;
                    countt = 0;

                    Destroy(ShowItemPanel);
                    ShowItemPanel = null;
                    sp = null;
                    return;
                }
                else if (sp.isClickPanel)
                {
                    sp.isClickPanel = false;
                }
            }
        }
    }
    #endregion

    void Update()
    {
        #region 金币及绑金币数量
        // The same balance feeds both the coin label and the matching label in mKaohuo, so both
        // always show the current value.
        coinLabel[0].text = mKaohuoYbLab.text = Global.mInterClient.mMainCharacter.mVCoin.ToString();//元宝
        coinLabel[1].text = mKaohuoBdYbLab.text = Global.mInterClient.mMainCharacter.mVCoinBind.ToString();//绑定元宝
        coinLabel[2].text = Global.mInterClient.mMainCharacter.mGameMoney.ToString();
        coinLabel[3].text = Global.mInterClient.mMainCharacter.mGameMoneyBind.ToString();
        mGongxianzhiLab.text = Global.mInterClient.mMainCharacter.MemberDonation.ToString(); ;//公会贡献

        #endregion

		#region 滑动条浮动
		// CommDragg is enabled by LoadItem only for more than six goods, so the arrows appear only
		// when there is something to scroll; near the bottom (value > 0.99) only the up arrow
		// shows, near the top (< 0.01) only the down arrow.
		if(CommDragg.enabled)
		{
            mJiantouXia.gameObject.SetActive(true);
			if(scrollBar.value > 0.99f)
			{
                mJiantouShang.gameObject.SetActive(true);
				mJiantouXia.gameObject.SetActive(false);
			}
			else if(scrollBar.value < 0.01f)
			{
                mJiantouShang.gameObject.SetActive(false);
				mJiantouXia.gameObject.SetActive(true);
			}
			else
			{
				mJiantouShang.gameObject.SetActive(true);
				mJiantouXia.gameObject.SetActive(true);
			}

			// Each frame the arrow moves 1 unit outward and fades by the frame time; once it
			// passes 30 units it snaps back to 0 with full alpha, giving a repeating pulse.
			if(mJiantouShang.transform.localPosition.y<30)
			{
				mJiantouShang.transform.localPosition += new Vector3(0, 1, 0);
				mJiantouShang.alpha-=Time.deltaTime;
			}
			else
			{
				mJiantouShang.transform.localPosition = new Vector3(mJiantouShang.transform.localPosition.x,0,mJiantouShang.transform.localPosition.z);
				mJiantouShang.alpha=1;
			}

			if(mJiantouXia.transform.localPosition.y>-30)
			{
				mJiantouXia.transform.localPosition += new Vector3(0, -1, 0);
				mJiantouXia.alpha-=Time.deltaTime;
			}
			else
			{
				mJiantouXia.transform.localPosition = new Vector3(mJiantouXia.transform.localPosition.x,0,mJiantouXia.transform.localPosition.z);
				mJiantouXia.alpha=1;
			}
		}
		else
		{
            mJiantouShang.gameObject.SetActive(false);
            mJiantouXia.gameObject.SetActive(false);
		}
		#endregion

		#region 输入框设置
		// Re-reads the typed quantity each frame and clamps it to 1..BuyLimitCount; for example
		// with a limit of 20 and "35" typed it becomes 20, the slider goes to 1.0 and the total
		// shows Price*20. Unparsable text gives 0 and becomes 1, but with a limit of 0 any
		// positive value is cut to 0.
		if(isShowBuying)
		{
            buyLabel[3].text = Price.ToString();
            int.TryParse(buyLabel[1].text, out count);

            if (count > BuyLimitCount)
            {
                count = BuyLimitCount;
            }
            else if (count < 1)
            {
                count = 1;
            }

            buyLabel[1].text = count.ToString();

            if (BuyLimitCount == 0)
            {
                mSlider.value = 0;
            }
            else
            {
                mSlider.value = ((float)count) / BuyLimitCount;
            }

            int _totalCount = Price * count;

            buyLabel[2].text = _totalCount.ToString();
            
            

		}

        // A blank field or one holding only the caret character "|" is reset to "1".
        if (countInput.label.text == string.Empty || countInput.label.text == "|")
        {
            countInput.label.text = "1";
        }
		#endregion
    }

    /// <summary>
    /// Keeps the receiver found in Start or Init; the argument is used only when none is set yet.
    /// </summary>
    public void SetUIMsgRec(UIMsgReceive ui_msg_rec)
    {

        if (_uiMsgRec == null)
        {
            _uiMsgRec = ui_msg_rec;
        }

    }

    void SetScrollBar()
    {
    }
    /// <summary>
    /// Turns HTML-like item text into NGUI markup: break tags become newlines and font colors
    /// become color codes. For example "&lt;font color='#ff0000'&gt;Hot&lt;/font&gt;" becomes
    /// "[ff0000]Hot"; any other "'&gt;" in the text also becomes "]". Null or empty input is
    /// returned as it is.
    /// </summary>
    private string TipStringHander(string desp)
    {
        if (!string.IsNullOrEmpty(desp))
        {
            desp = desp.Replace("<br>", "\n");
            desp = desp.Replace("<br/>", "\n");
            desp = desp.Replace("</br>", string.Empty);//防止出来有</br>
            desp = desp.Replace("<font color='#", "[");
            desp = desp.Replace("'>", "]");
            desp = desp.Replace("</font>", string.Empty);
        }

        return desp;
    }

    /// <summary>
    /// Frees each item's texture before destroying its object, then empties every per-page list so
    /// LoadItem starts from scratch.
    /// </summary>
    void DestroyObject()
    {
        for (int i = 0; i < ItemArr.Count; i++)
        {
            mallArr[i].deleteTexture();
            Destroy(ItemArr[i]);
        }
        if (ShowItemPanel != null)
        {
            Destroy(ShowItemPanel);
            ShowItemPanel = null;
        }
        mallArr.Clear();
        ItemArr.Clear();
        GoodArr.Clear();
        ItemID.Clear();
        ExpText.Clear();
        ItemExplain.Clear();
        currentMat = null;

    }

    /// <summary>
    /// Shows the loading indicator, which ShowCommodityPanel hides once LoadItem has run; the item
    /// list stays hidden meanwhile.
    /// </summary>
    public void RecieveCommmessage(object msg)
    {
        _uiMsgRec.JiaZai.SetActive(true);

        if (CommodityTran == null)
        {
            return;
        }
        DestroyObject();
        CommodityTran.gameObject.SetActive(false);

        // Panel restriction is turned off and any SpringPanel removed so an unfinished spring move
        // from the previous page does not drag the reset view, then restriction is turned back on
        // after the clip is set.
        CommDragg = CommodityTran.GetComponent<UIScrollView>();
        if (CommDragg != null)
        {
            CommDragg.restrictWithinPanel = false;
            SpringPanel _spring = CommDragg.GetComponent<SpringPanel>();
            if (_spring != null)
            {
                Destroy(_spring);
            }
            CommDragg.movement = UIScrollView.Movement.Vertical;

            UIPanel uip = CommodityTran.GetComponent<UIPanel>();
            SetClipPanel(uip);
            CommDragg.restrictWithinPanel = true;
        }
        if (DisplayMap.mMallState == DisplayMap.MALL_STATE_GUILD)
        {
            // Guild goods arrive as a dictionary of InterGoods whose values are appended; another
            // message type leaves the list empty.
            Dictionary<object, InterMsg.InterGoods> _goods = msg as Dictionary<object, InterMsg.InterGoods>;
            if (_goods != null)
            {
                foreach (InterMsg.InterGoods _ig in _goods.Values)
                {
                    GoodArr.Add(_ig);
                }

            }

        }
        else
        {
            // Other modes require "data", "srcid" and "page" entries; shopID and Good_Page are
            // kept for the later NpcBuy call.
            Dictionary<object, object> _commMap = (Dictionary<object, object>)msg;
            GoodArr = (List<InterMsg.InterGoods>)_commMap["data"];
            uint _srcId = (uint)_commMap["srcid"];
            shopID = _srcId;
            Good_Page = (int)_commMap["page"];//第几页

        }

        // In the gold mall, loading the first tab (sprite "annius_a") resets the hot-sell names,
        // which LoadItem refills; other tabs mark an item hot only if its name was recorded this
        // way.
        if (DisplayMap.mMallState == DisplayMap.MALL_STATE_GOLD && buttonSp[0].spriteName == "annius_a")
        {
            mHotSellNameList.Clear();
        }

        // Stopping first keeps an unfinished load of a previous page from adding items to the
        // lists that were just cleared.
        StopCoroutine("LoadItem");
        StartCoroutine("LoadItem");



    }

    /// <summary>
    /// Fixed clip window and list offset for the NPC shop layout.
    /// </summary>
    private void NPCShopClip(UIPanel commodityUIPanel)
    {
        if (commodityUIPanel != null)
        {
            commodityUIPanel.baseClipRegion = new Vector4(253.2f, -72, 941.2f, 334);
            commodityUIPanel.clipOffset = Vector2.zero;
         
        }
        CommodityTran.localPosition = new Vector3(-49, 21, 0);
    }


  

    /// <summary>
    /// The clip and layout depend on which UI root SetMallUI activated; the NPC branch also hides
    /// the VIP background and resizes the frame through ScaleNPC.
    /// </summary>
    private void SetClipPanel(UIPanel commodityUIPanel)
    {
        if (mMallUI.activeSelf)
        {
            MallClip(commodityUIPanel);

        }

        if (mGuildShopUI.activeSelf)
        {
            GuildClip(commodityUIPanel);
            ScaleGuild();
        }

        if (mNpcShopUI.activeSelf)
        {
            NPCShopClip(commodityUIPanel);
            HideVIP();
            ScaleNPC();
        }
    }

    /// <summary>
    /// The message is "image#event" with anything after the first '?' dropped; for example
    /// "vip/bg.png#openvip?x=1" gives the path "vip/bg.png" and the click event "openvip". The
    /// event is cleared first so an old link does not outlive a message without one.
    /// </summary>
    private void SetBGTex(string msg)
    {
        ADTexEvent = string.Empty;
        msg = msg.Split('?')[0];
        string[] _contents = msg.Split('#');
        if (_contents.Length > 0)
        {
            string _picUrl = _contents[0];
            if (!string.IsNullOrEmpty(_picUrl))
            {
                // A path that resolves outside the cache folder is only logged; a cached file is
                // loaded directly, otherwise it is downloaded from the resource server and cached.
                string _savePath = Global.APP_Path + "/cache/" + _picUrl;
                if (!IsInCacheFolder(_savePath))
                {
                    Debug.Log("DownError:" + _picUrl);
                }
                else if (System.IO.File.Exists(_savePath))
                {
                    byte[] b = Global.ReadBytes(_savePath);

                    VipBackground.mainTexture = Global.byte2texture(b); ;
                    VipBackground.autoResizeBoxCollider = true;
					VipBackground.ResizeCollider();
                    VipBackground.transform.localEulerAngles = Vector3.zero;
                }
                else
                {
                    StartCoroutine(LoadTexture(Global.serverRes + _picUrl, _savePath));
                }
            }

            if (_contents.Length > 1)
            {
                ADTexEvent = _contents[1];
            }
        }
    }
    /// <summary>
    /// Both paths are normalised with GetFullPath before the ordinal prefix test, so "cache/../x"
    /// does not count as inside; any exception from an invalid path yields false.
    /// </summary>
    private static bool IsInCacheFolder(string path)
    {
        try
        {
            string _cacheDir = Path.GetFullPath(Global.APP_Path + "/cache/");
            return Path.GetFullPath(path).StartsWith(_cacheDir, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }

    string ADTexEvent = string.Empty;
    /// <summary>
    /// Hands the link event from the last background message to ParseLinkText; nothing happens when
    /// there is none.
    /// </summary>
    public void ADTex_Click()
    {
        if (!string.IsNullOrEmpty(ADTexEvent))
        {
            _xmlDataParse.ParseLinkText(ADTexEvent,string.Empty,false,0,false);
        }
    }

    /// <summary>
    /// On a failed download only a log line is written and the background is left unchanged; on
    /// success the bytes are applied and written to savepath so the next SetBGTex finds them in the
    /// cache.
    /// </summary>
    private IEnumerator LoadTexture(string url, string savepath)
    {
        WWW ImgData = new WWW(url);
        yield return ImgData;
        if (ImgData.error != null)
        {
            Debug.Log("DownError:" + url);
        }
        else
        {
            VipBackground.mainTexture = Global.byte2texture(ImgData.bytes);
			VipBackground.autoResizeBoxCollider = true;
			VipBackground.ResizeCollider();
            VipBackground.transform.localEulerAngles = Vector3.zero;
            Global.WriteBytes(savepath, ImgData.bytes);
        }
    }

    private void HideVIP()
    {
        VipBackground.gameObject.SetActive(false);
    }
 
    /// <summary>
    /// Fixed clip window and list offset for the gold mall layout.
    /// </summary>
    private void MallClip(UIPanel commodityUIPanel)
    {
        if (commodityUIPanel != null)
        {
            commodityUIPanel.baseClipRegion = new Vector4(239.2f, -115, 939.4f, 426.2f);
            commodityUIPanel.clipOffset = Vector2.zero;
        }
        CommodityTran.localPosition = new Vector3(-115, 104.5f, 0);
    }
    private void GuildClip(UIPanel commodityUIPanel)
    {
        if (commodityUIPanel != null)
        {
        }
    }
    private void ScaleGuild()
    {
        
    }

    /// <summary>
    /// The offset is added to the current local position, so each call moves the transform further
    /// by v3.
    /// </summary>
    public static void TransformLocalAdd(Transform transform, Vector3 v3)
    {
        Vector3 tempVec = transform.localPosition;
        transform.localPosition = new Vector3(tempVec.x + v3.x, tempVec.y + v3.y, tempVec.z + v3.z);
    }
    /// <summary>
    /// Sizes and most positions here are set absolutely, but the TransformLocalAdd offsets add to
    /// the current position each time this runs.
    /// </summary>
    private void ScaleNPC()
    {
        scale.scrollBarForground.height = 340;
        scale.scrollBarBackground.height = 340;
        scale.kuang.height = 471;
        scale.kuang.width = 800;
        scale.kuang_down.width = 800;
     
        TransformLocalAdd(scale.scrollBarForground.transform.parent.transform, new Vector3(-40.5f, 0, 0));
        TransformLocalAdd(scale.kuang.transform,new Vector3(192,0,0));
        TransformLocalAdd(scale.kuang_down.transform, new Vector3(192, 0, 0));
        TransformLocalAdd(scale.scrollBarBackground.transform, new Vector3(230, -142, 0));
        TransformLocalAdd(scale.scrollBarForground.transform, new Vector3(230, -142, 0));

        transform.localPosition = new Vector3(-115.18f,85.93f);

        scale.cornerGrid.transform.localPosition = new Vector3(-84, -325, 0);
        scale.cornerGrid.cellHeight = 413.6f;
        scale.cornerGrid.cellWidth = 1200;
        scale.sprite1.transform.localPosition = new Vector3(-34, 35, 0);
        scale.sprite2.transform.localPosition = new Vector3(752, 35, 0);
        scale.sprite3.transform.localPosition = new Vector3(-34, -69, 0);
        scale.sprite4.transform.localPosition = new Vector3(752, -69, 0);

        scale.yuanBaoLabel.localPosition = new Vector3(78, 0, -2);
        scale.yuanBaoLabel1.localPosition = new Vector3(331, 0, -2);
        scale.xiuLiBatton.localPosition = new Vector3(394, -289,-2);
        scale.innerBg.width = 912;

    }

    /// <summary>
    /// Item names recorded while the gold mall's first tab loads; other tabs use it to flag the
    /// same items as hot sellers.
    /// </summary>
    private List<string> mHotSellNameList = new List<string>();

    /// <summary>
    /// Yields one frame before items 0, 6, 12 and so on, so at most six items are built per frame.
    /// Goods whose type_id has no definition are skipped, so ExpText, ItemID, mallArr and ItemArr
    /// stay aligned with each other but not with GoodArr indices.
    /// </summary>
    IEnumerator LoadItem()
    {
        InterGoods iG = null;
        int i = 0;
        for (; i < GoodArr.Count; i++)
        {//打开商城时候，需要加载所有所需要显示的东西
            if (i % 6 == 0)
            {
                yield return null;
            }

            lock (Global.mInterClient.mItemDesp2)
            {

                iG = GoodArr[i]; //获得该物品的所有需求数据信息

                if (!Global.mInterClient.mItemDesp2.ContainsKey(iG.type_id))
                    continue;

                ExpText.Add(Global.mInterClient.mItemDesp2[iG.type_id].mDesp);

                // Each mode parents the item under its own container: guild grid, gold grid or NPC
                // list.
                GameObject go = (GameObject)Instantiate(MallItem);

                if (DisplayMap.mMallState == DisplayMap.MALL_STATE_GUILD)
                {
                    go.transform.parent = gonghuiGrid.transform;
                }
                else if (DisplayMap.mMallState == DisplayMap.MALL_STATE_GOLD)
                {
                    go.transform.parent = itemGrid.transform;
                
                }
                else if (DisplayMap.mMallState == DisplayMap.MALL_STATE_NPC)
                {
                    go.transform.parent = mNpcShopItemList.transform;
                }

                go.transform.localScale = Vector3.one;

                go.name = "Item" + iG.pos;
                var _mallItem = go.GetComponent<MallItem>();
                // Starts with the goods' number field; UpdateGuildData later overwrites it with
                // server counts and BuyButtonClick uses it as the purchase limit.
                _mallItem.mLimitNum = iG.number;
                mallArr.Add(_mallItem);

                ChangeMallItemForNPC(_mallItem);

                UIButtonMessage uiButtonMsg = go.GetComponent<UIButtonMessage>();
                if (uiButtonMsg != null)
                {
                    uiButtonMsg.target = this.gameObject;
                }

             

                string IconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[iG.type_id].mIconID);
                string url = "data/i/" + IconID + ".png";
                string name = Global.mInterClient.mItemDesp2[iG.type_id].mName;

                // On the first gold tab every item is flagged hot with index 0; other gold tabs
                // flag only recorded names and pass the loop index, NPC goods get no flags, and
                // guild goods pass their limit and goods record.
                if (DisplayMap.mMallState == DisplayMap.MALL_STATE_GOLD)
                {
                    if (buttonSp[0].spriteName == "annius_a")
                    {
                        _mallItem.Init(name, iG.price, iG.price_type, url, true, false, 0, null);
                        mHotSellNameList.Add(name);
                    }
                    else
                    {
                        bool showHotSell = false;
                        if (mHotSellNameList.Contains(name))
                        {
                            showHotSell = true;
                        }
                        _mallItem.Init(name, iG.price, iG.price_type, url, showHotSell, false, i, null);
                    }
                 
                }
                else if (DisplayMap.mMallState == DisplayMap.MALL_STATE_NPC)
                {
                    _mallItem.Init(name, iG.price, iG.price_type, url, false, false, 0, null);
                }
                else if (DisplayMap.mMallState == DisplayMap.MALL_STATE_GUILD)
                {
                    _mallItem.Init(name, iG.price, iG.price_type, url, false, true, iG.limit_param, iG);
                }

                ItemID.Add(iG.type_id);
                ItemArr.Add(go);
            }

        }
        if (DisplayMap.mMallState == DisplayMap.MALL_STATE_GUILD)
        {
            gonghuiGrid.Reposition();
        }
        else if (DisplayMap.mMallState == DisplayMap.MALL_STATE_GOLD)
        {
            itemGrid.Reposition();

        }
        else if (DisplayMap.mMallState == DisplayMap.MALL_STATE_NPC)
        {
            mNpcShopItemList.GetComponent<UIGrid>().Reposition();
        }

        // The scroll view is enabled only for more than six goods; the count includes goods
        // skipped for a missing definition.
        if (GoodArr.Count > 6)
        {
            CommDragg.enabled = true;
        }
        else
        {
            CommDragg.enabled = false;
        }
        // The list is shown a quarter second later; after one more frame the scroll bar is reset
        // to the top.
        Invoke("ShowCommodityPanel", 0.25f);
        yield return 1;//够了6个显示第二屏不够的套用默认
        scrollBar.value = 0;
        yield return null;
    }

    private void ChangeMallItemForNPC(MallItem _mallItem)
    {
        if (mNpcShopUI.activeSelf)
        {
           _mallItem.ChangeItemTransformForNPCShop();
        }
    }

    /// <summary>
    /// Expects a Dictionary&lt;string,int&gt; with "index" and "num"; every guild item whose goods
    /// pos equals index gets num as its new limit. An open buy dialog keeps its BuyLimitCount until
    /// the item is clicked again.
    /// </summary>
    public void UpdateGuildData(object param)
    {
        Dictionary<string, int> ProcData = param as Dictionary<string, int>;

        if (DisplayMap.mMallState == DisplayMap.MALL_STATE_GUILD && ProcData != null)
        {
            for (int i = 0; i < ItemArr.Count; i++)
            {
                MallItem _mallItem = ItemArr[i].GetComponent<MallItem>();
                if (_mallItem.Ig != null && _mallItem.Ig.pos == ProcData["index"])
                {
                    _mallItem.mLimitNum = ProcData["num"];
                }
            }

        }
    }


    void ShowCommodityPanel()
    {
        _uiMsgRec.JiaZai.SetActive(false);
        CommodityTran.gameObject.SetActive(true);
    }

    /// <summary>
    /// Colours the tab whose index equals currentPage red and the rest black; nothing is repainted
    /// when the page did not change.
    /// </summary>
    void ShowCurrentPage()
    {
        if (currentPage == lastPage)
        {
            return;
        }

        for (int i = 0; i < buttonSp.Length; i++)
        {
            buttonSp[i].spriteName = i == currentPage ? "zuoan_hong" : "zuoan_hei";
        }

        Invoke("SetScrollBar", 0.8f);
    }

    /// <summary>
    /// Guild purchases start at 1 (or 0 when the limit is 0 or less) with the slider range capped
    /// at min(99, limit); for a limit of 5 the slider starts at 0.2. Other modes pick the currency
    /// icon from the last price digit (1 or 2 vcoin, 0 or 3 gold) and show the lock icon for the
    /// bound types 2 and 3.
    /// </summary>
    void SetBuyPanelMess(string name, int price)
    {

        int _count = 1;
        int _maxMaxCount = 99;
        

        if (DisplayMap.mMallState == DisplayMap.MALL_STATE_GUILD)
        {
            if (BuyLimitCount <= 0)
            {
                _count = 0;
            }
            if (BuyLimitCount < _maxMaxCount)
            {
                _maxMaxCount = BuyLimitCount;
            }
        }
        else
        {
            if (HandlePriceType(Price_Type, 1) == 1 || HandlePriceType(Price_Type, 1) == 2)
            {
                mPriceTypeSp.spriteName = "yuanbao";
                mPriceTypeSp.MakePixelPerfect();
            }
            else if (HandlePriceType(Price_Type, 1) == 0 || HandlePriceType(Price_Type, 1) == 3)
            {
                mPriceTypeSp.spriteName = "jinbi";
                mPriceTypeSp.MakePixelPerfect();
            }


            if (HandlePriceType(Price_Type, 1) == 2 || HandlePriceType(Price_Type, 1) == 3)
            {
                mBuySuo.SetActive(true);
            }
            else
            {
                mBuySuo.SetActive(false);
            }
        }

        // Only the opening position; Update replaces it on the next frame with count /
        // BuyLimitCount.
        if (_maxMaxCount == 0)
        {
            mSlider.value = 0;
        }
        else
        {
            mSlider.value = ((float)_count)/_maxMaxCount;
        }

        buyLabel[0].text = name;
        buyLabel[1].text = _count.ToString();
        buyLabel[2].text = buyLabel[3].text = price.ToString();

        // The icon and effect are copied from the first loaded item with the selected name.
        foreach (MallItem _item in mallArr)
        {
            if (_item.Name == Name)
            {
                mBuyIcon.mainTexture = _item.tex.mainTexture;

                ItemEffect.atlas = _item.mEffectSP.atlas;
                EquipUtil.AddItemEffect(ItemEffect, _item.getEffectColor());
                break;
            }
        }

        // In the guild shop the contribution icon replaces any currency icon and the lock is
        // hidden.
        if(mGuildShopUI.activeSelf)
        {
            mPriceTypeSp.spriteName = "gongxiandu";
            mPriceTypeSp.MakePixelPerfect();
            mBuySuo.SetActive(false);
        }

    }

    /// <summary>
    /// For each goods entry whose definition name matches the clicked item, the purchase fields are
    /// set and a fresh intro panel replaces the previous one, so the last match wins. The tip text
    /// is built from an empty string, which clears the panel's label.
    /// </summary>
    void SetShowPanelPos(GameObject go)
    {
        MallItem _mallItem = (MallItem)go.GetComponent<MallItem>();
        Name = _mallItem.Name;
        currentMat = _mallItem.tex.material;
        InterItem InterMallItem = new InterItem();

        for (int i = 0; i < GoodArr.Count; i++)
        {
            InterGoods iG = GoodArr[i];
            lock (Global.mInterClient.mItemDesp2)
            {

                if (Global.mInterClient.mItemDesp2[iG.type_id].mName.ToString() == Name)
                {
                    Price = iG.price;
                    Price_Type = iG.price_type;
                    Pos = iG.pos;
                    Good_ID = iG.good_id;
                    Type_ID = iG.type_id;
                    BuyLimitCount = iG.limit_param;

                    InterItemDef _curItemDef = Global.mInterClient.mItemDesp2[iG.type_id];
                    InterMallItem.mTypeID = _curItemDef.mTypeID;
                    InterMallItem.mDuraMax = _curItemDef.mDurationMax;
                    InterMallItem.mDuration = _curItemDef.mDurationMax;

                    string _explain = string.Empty;
                    string tip = TipStringHander(_explain);


                    if (ShowItemPanel != null)
                    {
                        Destroy(ShowItemPanel);
                        ShowItemPanel = null;
                    }
                    ShowItemPanel = (GameObject)Instantiate(ShowItemPref);
                    sp = ShowItemPanel.GetComponent<ShowPanel>();
                    ShowItemPanel.transform.parent = showPanel[0].transform;
                    ShowItemPanel.transform.localPosition = new Vector3(250, Global.mRTAnchor.transform.localPosition.y - sp.bgSprite.transform.localPosition.y, 0);
                    ShowItemPanel.transform.localScale = Vector3.one;

                    UILabel textlabel = ShowItemPanel.GetComponentInChildren<UILabel>();
                    textlabel.text = tip;
                    UITexture currentItemImage = ShowItemPanel.GetComponentInChildren<UITexture>();
                    currentItemImage.material = currentMat;



                }
            }
        }


        // After the loop the intro layer is moved to world x,y 0 and the panel to x -278.4,
        // replacing the x of 250 set above; y lines the panel's background up with the global
        // top-right anchor.
        showPanel[0].transform.position = new Vector3(0, 0, showPanel[0].transform.position.z);
        ShowItemPanel.transform.localPosition = new Vector3(-278.4f, Global.mRTAnchor.transform.localPosition.y - sp.bgSprite.transform.localPosition.y, 0);

        InterMallItem = null;

    }

	/// <summary>
	/// Appends a coloured unit-price line only for raw price types 1 (vcoin) and 2 (bound vcoin);
	/// for example AddPrice("Sword", 50, 1) returns "Sword" plus two break tags and "[fedc33]单价：50
	/// 元宝[-]". Other types return text unchanged.
	/// </summary>
	string AddPrice(string text, int price, int priceType)
	{
		string priceTap = string.Empty;
		if(priceType == 1)
		{
			priceTap = "<br><br>" + "[" + "fedc33" + "]" + "单价：" + price + " " + "元宝" + "[-]";
		}
		else if(priceType == 2)
		{
			priceTap = "<br><br>" + "[" + "fedc33" + "]" + "单价：" + price + " " + "绑定元宝" + "[-]";
		}
		return text + priceTap;
	}

	#region 按钮框事件
    #region 购买相关按钮
    void OtherClick()
    {
    }

    void GetvCoin()
    {
        Global.mInterClient.FreshVcoin();
    }

    void RechargevCoin()
    {
        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("开服活动", null, "充值"), null);
    }

    /// <summary>
    /// Switches from the intro panel to the buy dialog and fills it from the purchase fields, which
    /// must already be set by BuyButtonClick or SetShowPanelPos.
    /// </summary>
    void BuyButton_Click()
    {
        showPanel[0].SetActive(false);
        currentMat = null;
        showPanel[1].SetActive(true);
        SetBuyPanelMess(Name, Price);
        isShowIntro = false;
        isShowBuying = true;
        countt = 0;
    }

    /// <summary>
    /// The clicked object is a button inside the item, so the MallItem sits on its parent. The
    /// limit comes from the item's mLimitNum, which UpdateGuildData keeps current, rather than from
    /// the goods record; if no goods name matches, the previous purchase fields remain.
    /// </summary>
    public void BuyButtonClick(GameObject go)
    {
        if (go != null)
        {
            MallItem _mallitem = go.transform.parent.GetComponent<MallItem>();
            if (_mallitem != null)
            {
                Name = _mallitem.Name;
                currentMat = _mallitem.tex.material;
                for (int i = 0; i < GoodArr.Count; i++)
                {
                    InterGoods iG = GoodArr[i];
                    lock (Global.mInterClient.mItemDesp2)
                    {
                        if (!Global.mInterClient.mItemDesp2.ContainsKey(iG.type_id))
                            continue;
                        if (Global.mInterClient.mItemDesp2[iG.type_id].mName.ToString() == Name)
                        {
                            Price = iG.price;
                            Price_Type = iG.price_type;
                            Pos = iG.pos;
                            Good_ID = iG.good_id;
                            Type_ID = iG.type_id;

							BuyLimitCount = _mallitem.mLimitNum;
                            
                        }
                    }
                }

                BuyButton_Click();
            }


        }

    }

    /// <summary>
    /// Guild purchases go straight to GuildBuy without a local balance check. Other modes compare
    /// the balance of the currency named by the last price digit with Price*count and call NpcBuy
    /// only when it is enough. Digits other than 0 to 3 send nothing, and the dialog closes with
    /// the input reset to 1 in every case.
    /// </summary>
    void SureButton_Click()
    {

        //购买
        if (DisplayMap.mMallState == DisplayMap.MALL_STATE_GUILD)
        {
            Global.mInterClient.GuildBuy(0,Pos, count);
        }
        else
        {



            if (HandlePriceType(Price_Type, 1) == 2)
            {
                if (Global.mInterClient.mMainCharacter.mVCoinBind >= Price * count)
                {
                    Global.mInterClient.NpcBuy(shopID, Good_Page, Pos, Good_ID, Type_ID, count);

                }
                else
                {

                    string Buy_tips = "您当前绑定元宝不足，请充值！";
                    MsgDispatch.SendMsg((int)MsgID.S2C_COMM_MSG, Buy_tips, false);
                }

            }
            else if (HandlePriceType(Price_Type, 1) == 1)
            {
                if (Global.mInterClient.mMainCharacter.mVCoin >= Price * count)
                {
                    Global.mInterClient.NpcBuy(shopID, Good_Page, Pos, Good_ID, Type_ID, count);

                }
                else
                {

                    string Buy_tips = "您当前元宝不足，请充值！";

                    MsgDispatch.SendMsg((int)MsgID.S2C_COMM_MSG, Buy_tips, false);
                }

            }
            else if (HandlePriceType(Price_Type, 1) == 0)
            {
                if (Global.mInterClient.mMainCharacter.mGameMoney >= Price * count)
                {
                    Global.mInterClient.NpcBuy(shopID, Good_Page, Pos, Good_ID, Type_ID, count); 
                }
                else
                {

                    string Buy_tips = "金币不足，购买失败！";

                    MsgDispatch.SendMsg((int)MsgID.S2C_COMM_MSG, Buy_tips, false);
                }

            }
            else if (HandlePriceType(Price_Type, 1) == 3)
            {
                if (Global.mInterClient.mMainCharacter.mGameMoneyBind >= Price * count)
                {
                    Global.mInterClient.NpcBuy(shopID, Good_Page, Pos, Good_ID, Type_ID, count);
                }
                else
                {

                    string Buy_tips = "绑定金币不足，购买失败！";
                    MsgDispatch.SendMsg((int)MsgID.S2C_COMM_MSG, Buy_tips, false);
                }

            }

        }

        isShowBuying = false;
        showPanel[1].SetActive(false);
        InputNumClear();

    }

    /// <summary>
    /// Returns the quantity input to "1" so the next purchase does not inherit the last amount.
    /// </summary>
    private void InputNumClear()
    {
        mInputNum.value = 1.ToString();
    }
    void CancleButton_Click()
    {
        isShowBuying = false;
        showPanel[1].SetActive(false);
        InputNumClear();
    }

    /// <summary>
    /// Opens the item tooltip by the item's display name.
    /// </summary>
    void Commodity(GameObject go)
    {
        if (go != null)
        {
            MallItem _mallItem = go.GetComponent<MallItem>();
            if (_mallItem != null)
            {
                _xmlDataParse.ShowItemTips(_mallItem.Name);
            }
        }
    }

    /// <summary>
    /// Reads the display name from the child label "5_Name" and opens its tooltip; nothing happens
    /// without that child.
    /// </summary>
    void ItemInfo(GameObject go)
    {
        if (go != null)
        {
            Transform _tran = go.transform.FindChild("5_Name");
            if (_tran != null)
            {
                UILabel mlabel = _tran.gameObject.GetComponent<UILabel>();
                _xmlDataParse.ShowItemTips(mlabel.text);
            }
        }
    }
    void OnSubmit()
    {
        countInput.label.text = 1.ToString();
    }
    #endregion 

    #region 分类按钮
    /// <summary>
    /// Each tab asks the server for its page (0 to 5); the reply arrives as an S2C_COMM message and
    /// RecieveCommmessage rebuilds the list. Clicking the already selected tab sends nothing.
    /// </summary>
    void ReXiaoButton_Click()
    {

        if (currentPage == 0)
        {
            return;
        }

        Global.mInterClient.VcoinShopList(0, 0);
        lastPage = currentPage;
        currentPage = 0;
        ShowCurrentPage();

    }

    /// <summary>
    /// Page 1 request; same flow as the other category tabs.
    /// </summary>
    void QiangHuarButton_Click()
    {
        if (currentPage == 1)
        {
            return;
        }

        Global.mInterClient.VcoinShopList(1, 0);
        lastPage = currentPage;
        currentPage = 1;
        ShowCurrentPage();
    }

    /// <summary>
    /// Page 2 request; same flow as the other category tabs.
    /// </summary>
    void JingYanButton_Click()
    {
        if (currentPage == 2)
        {
            return;
        }

        Global.mInterClient.VcoinShopList(2, 0);
        lastPage = currentPage;
        currentPage = 2;
        ShowCurrentPage();
    }
    /// <summary>
    /// Page 3 request; same flow as the other category tabs.
    /// </summary>
    void GongNengButton_Click()
    {
        if (currentPage == 3)
        {
            return;
        }

        Global.mInterClient.VcoinShopList(3, 0);
        lastPage = currentPage;
        currentPage = 3;
        ShowCurrentPage();
    }

    /// <summary>
    /// Page 4 request; same flow as the other category tabs.
    /// </summary>
    void MiaoYaoButton_Click()
    {
        if (currentPage == 4)
        {
            return;
        }

        Global.mInterClient.VcoinShopList(4, 0);
        lastPage = currentPage;
        currentPage = 4;
        ShowCurrentPage();
    }

    /// <summary>
    /// Page 5 request; same flow as the other category tabs.
    /// </summary>
    void BangDingButton_Click()
    {
        if (currentPage == 5)
        {
            return;
        }

        Global.mInterClient.VcoinShopList(5, 0);
        lastPage = currentPage;
        currentPage = 5;
        ShowCurrentPage();
    }

    #endregion 
    
	#region VIP和反馈
    /// <summary>
    /// Opens the menu window on its VIP welfare tab.
    /// </summary>
    void Vip_Click()
    {
        FullShieldWindowMsg msg = new FullShieldWindowMsg("VIP福利", null, null);
        AFUIManager.GetInstance().Open("afmenu", msg, null);
    }

    /// <summary>
    /// Sends a local rollback message with no payload for other listeners to handle.
    /// </summary>
    void GetRollBackMessage()
    {
        MsgDispatch.SendMsg((int)MsgID.S2CProcessRollBackMsgID ,null, false);
           
    }

    void SQSJ_Click()//双倍时间
    {
    }

    /// <summary>
    /// Only plays the close sound, loading the clip on first use; closing the window itself is not
    /// done here.
    /// </summary>
    public void CloseButton_Click()
    {
        if (_xmlDataParse != null)
        {
            if (_xmlDataParse.mNpcTalkSound != null)
            {
                NpcTalkSound nts = _xmlDataParse.mNpcTalkSound.GetComponent<NpcTalkSound>();
                if (nts != null)
                {
                    AudioSource _npcTalkAS = nts.GetComponent<AudioSource>();
                    if (_npcTalkAS != null)
                    {
                        _npcTalkAS.volume = 1;
                        if (nts.closemall == null)
                        {
                            nts.closemall = Resources.Load("Audio/tulongaudio/closemall", typeof(AudioClip)) as AudioClip;
                        }
                        nts.PlaySound("closemall");
                    }
                }
            }
        }
    }

    #endregion 
	#endregion

    /// <summary>
    /// Adds one up to BuyLimitCount; unparsable text counts as 0, so the first press gives 1 when
    /// the limit allows. The slider follows count / limit, or stays 0 when the limit is 0.
    /// </summary>
    void Plus()
    {

        int _count = 0;
        int.TryParse(buyLabel[1].text, out _count);

        if (_count < BuyLimitCount)
        {
            _count++;
        }

        if (BuyLimitCount == 0)
        {
            mSlider.value = 0;
        }
        else
        {
            mSlider.value = ((float)_count) / BuyLimitCount;
        }


        buyLabel[1].text = _count.ToString();

    }

    /// <summary>
    /// Subtracts one but never below 1; a value already at 0 stays 0.
    /// </summary>
    void Minus()
    {
        int _count = 0;
        int.TryParse(buyLabel[1].text, out _count);

        if (_count > 1)
        {
            _count--;
        }

        if (BuyLimitCount == 0)
        {
            mSlider.value = 0;
        }
        else
        {
            mSlider.value = ((float)_count) / BuyLimitCount;
        }

        buyLabel[1].text = _count.ToString();
    }

    /// <summary>
    /// 普通商城滚动条改变
    /// </summary>
    public void OnMallSliderChanged()
    {
        // The ranges overlap, so between 0.1 and 0.9 both arrows show.
        arrowUp.SetActive((slider.value >= 0.1f));
        arrowDown.SetActive((slider.value <= 0.9f));
    }

    /// <summary>
    /// Maps the slider to a quantity, truncating but rounding up when the fraction exceeds 0.9:
    /// with a limit of 7, 0.4 gives 2.8 and so 2, while 0.99 gives 6.93 and so 7. The result is
    /// clamped to 1..limit and the slider snapped to count/limit; with a limit of 0 the label shows
    /// 1 until Update cuts it to 0.
    /// </summary>
    public void OnSliderChange()
    {
        
        int _count = 0;

        float count1 = mSlider.value * BuyLimitCount;
        int count2 = (int)(mSlider.value * BuyLimitCount);
        if(count1-count2>0.9f)
        {
            count2++;
        }
        _count = count2;
      

        if (_count < 1)
        {
            _count = 1;
        }
        else if (_count > BuyLimitCount)
        {
            _count = BuyLimitCount;
        }

        if (BuyLimitCount == 0)
        {
            mSlider.value = 0;
        }
        else
        {
            mSlider.value = ((float)_count) / BuyLimitCount;
        }
        buyLabel[1].text = _count.ToString();
    }

	/// <summary>
	/// Sets the layout numbers OpenMall uses, picks the item list that CommodityTran points to and
	/// activates the mode's UI root and background pieces. The NPC case leaves mOutBg3Width,
	/// innerBg0 sizes and the mOutBg7/8 offsets at their current values, and only the guild case
	/// toggles the currency and contribution counters.
	/// </summary>
	public void SetMallUI()
	{
		switch (DisplayMap.mMallState)
		{
		case DisplayMap.MALL_STATE_GOLD://元宝商城

            mItemListX = -114;
			mTitleSp.spriteName = "shangcheng_bt";
			mTitleSp.MakePixelPerfect();
			CommodityTran = mMallItemList;
			width=792;
			mOutBg3Width=-139;
			mOutBg7Width=-522;
			mOutBg7Height=-280;
			mOutBg8Width=-332;
			mOutBg8Height=-290;
			innerBg0Width=785;
			innerBg0Height=492;
			height = 690;
			innerBGHeight = 500;
			innerBGWidth = 1070;
			innerToTop = 35;
			innerHuawenLTToLeft = 230;
			innerHuawenLRToLeft = 230;
			mShowBgState=0;
			
            mNpcShopUI.SetActive(false);
            mGuildShopUI.SetActive(false);
            mMallUI.SetActive(true);
			mOutBg[2].gameObject.SetActive(true);
			mOutBg[12].gameObject.SetActive(true);
			mOutBg[13].gameObject.SetActive(true);
			mOutBg[14].gameObject.SetActive(true);
			mOutBg[15].gameObject.SetActive(true);
			mOutBg[16].gameObject.SetActive(true);
			mOutBg[17].gameObject.SetActive(true);
			mOutBg[18].gameObject.SetActive(true);
			
			mInnerBg[0].gameObject.SetActive(true);
			mInnerBg[1].gameObject.SetActive(true);
			mInnerBg[2].gameObject.SetActive(true);
			mInnerBg[3].gameObject.SetActive(true);
			mJiantouShang.transform.localPosition=new Vector3(94,mJiantouShang.transform.localPosition.y,mJiantouShang.transform.localPosition.z);
			mJiantouXia.transform.localPosition=new Vector3(94,mJiantouXia.transform.localPosition.y,mJiantouXia.transform.localPosition.z);
			break;
		case DisplayMap.MALL_STATE_NPC://NPC商城

            mItemListX = -210;
			CommodityTran = mNpcShopItemList;
			mTitleSp.MakePixelPerfect();
			width=792;
			height = 690;
			innerBGHeight = 500;
			innerBGWidth = 870;
			innerToTop = 35;
			innerHuawenLTToLeft = 5;
			innerHuawenLRToLeft = 5;
			mShowBgState=1;
			
            mMallUI.SetActive(false);
            mGuildShopUI.SetActive(false);
            mNpcShopUI.SetActive(true);
			
			mOutBg[2].gameObject.SetActive(false);
			mOutBg[12].gameObject.SetActive(false);
			mOutBg[13].gameObject.SetActive(false);
			mOutBg[14].gameObject.SetActive(false);
			mOutBg[15].gameObject.SetActive(false);
			mOutBg[16].gameObject.SetActive(false);
			mOutBg[17].gameObject.SetActive(false);
			mOutBg[18].gameObject.SetActive(false);
			
			mInnerBg[0].gameObject.SetActive(false);
			mInnerBg[1].gameObject.SetActive(false);
			mInnerBg[2].gameObject.SetActive(false);
			mJiantouShang.transform.localPosition=new Vector3(0,mJiantouShang.transform.localPosition.y,mJiantouShang.transform.localPosition.z);
			mJiantouXia.transform.localPosition=new Vector3(0,mJiantouXia.transform.localPosition.y,mJiantouXia.transform.localPosition.z);
			break;
		case DisplayMap.MALL_STATE_GUILD://游戏时会显示的商店：公会商店
            mItemListX = -210;
			mTitleSp.spriteName = "gonghuishangdian";
			mTitleSp.MakePixelPerfect();
			CommodityTran = mGuildShopItemList;
			width=945;
			mOutBg3Width=-292;
			innerBg0Width=933;
			innerBg0Height=600;
			mOutBg7Width=-672;
			mOutBg7Height=-278;
			mOutBg8Width=-481;
			mOutBg8Height=-289;
			height=690;
			innerBGHeight = 500;
			innerBGWidth = 870;
			innerToTop = 35;
			innerHuawenLTToLeft = 5;
			innerHuawenLRToLeft = 5;
			mShowBgState=1;
			
			
            mMallUI.SetActive(false);
            mNpcShopUI.SetActive(false);
            mGuildShopUI.SetActive(true);
			mOutBg[2].gameObject.SetActive(false);
			mOutBg[12].gameObject.SetActive(true);
			mOutBg[13].gameObject.SetActive(true);
			mOutBg[14].gameObject.SetActive(true);
			mOutBg[15].gameObject.SetActive(true);
			mOutBg[16].gameObject.SetActive(true);
			mOutBg[17].gameObject.SetActive(true);
			mOutBg[18].gameObject.SetActive(true);
			
			mInnerBg[0].gameObject.SetActive(true);
			mInnerBg[1].gameObject.SetActive(false);
			mInnerBg[2].gameObject.SetActive(false);
			mJiantouShang.transform.localPosition=new Vector3(0,mJiantouShang.transform.localPosition.y,mJiantouShang.transform.localPosition.z);
			mJiantouXia.transform.localPosition=new Vector3(0,mJiantouXia.transform.localPosition.y,mJiantouXia.transform.localPosition.z);
            objYuanBaoNumber.SetActive(false);
            objBangYuanNumber.SetActive(false);
            objGetYuanBao.SetActive(false);
            objQuickRecharge.SetActive(false);
            objGongXianNumber.SetActive(true);
			break;
		}
	}
	
	/// <summary>
	/// SetMallUI must run first because everything below reads the numbers it sets. For the gold
	/// mall (inner frame 1070 by 500) the top corners go to (-535, 245) and (535, 245), the bottom
	/// ones to y -250, the bottom edge is 1050 wide and the backing texture is inset to 1066 by
	/// 496; halves use integer division.
	/// </summary>
	public void OpenMall()
	{
		SetMallUI();
		
		
		int pMaxWidth=34;
		int pMaxHeight=62;
		
		mInnerBg[0].gameObject.GetComponent<UISprite>().width=innerBg0Width;
		mInnerBg[0].gameObject.GetComponent<UISprite>().height=innerBg0Height;
		
		//【兑换氚】
		mInnerBg[3].localPosition = new Vector3(-(innerBGWidth / 2), innerBGHeight/2-5, 0);
		mInnerBg[3].gameObject.GetComponent<UISprite>().MakePixelPerfect();
		mInnerBg[3].gameObject.GetComponent<UISprite>().height=innerBGHeight-20;
		mInnerBg[4].localPosition = new Vector3((innerBGWidth / 2), innerBGHeight/2-5, 0);
		mInnerBg[4].gameObject.GetComponent<UISprite>().MakePixelPerfect();
		mInnerBg[4].gameObject.GetComponent<UISprite>().height=innerBGHeight-20;
		mInnerBg[5].localPosition = new Vector3(-(innerBGWidth / 2), -(innerBGHeight / 2), -1);
		mInnerBg[6].localPosition = new Vector3(0, -(innerBGHeight / 2), 0);
		mInnerBg[6].gameObject.GetComponent<UISprite>().MakePixelPerfect();
		mInnerBg[6].gameObject.GetComponent<UISprite>().width = innerBGWidth-20;
		mInnerBg[7].localPosition = new Vector3((innerBGWidth / 2), -(innerBGHeight / 2), -1);
		
		mInnerBg[8].localPosition = new Vector3(-(innerBGWidth / 2)+2, innerBGHeight/2-2, 0);
		mInnerBg[8].gameObject.GetComponent<UITexture>().width=innerBGWidth-4;
		mInnerBg[8].gameObject.GetComponent<UITexture>().height = innerBGHeight-4;
		
		//兑换的的背景华文线条
		mHuawenList[0].localPosition = new Vector3(mInnerBg[0].localPosition.x + 5+ innerHuawenLTToLeft + pMaxWidth/2, mInnerBg[0].localPosition.y - pMaxHeight/2 - 9, -1);
		// Ornament lines sit just inside the frame corners, offset by half the ornament size (17
		// across, 31 down) plus small fixed margins and the mode's left inset.
		mHuawenList[1].localPosition = new Vector3(mInnerBg[2].localPosition.x - 9 - pMaxWidth/2, mInnerBg[2].localPosition.y - pMaxHeight/2 - 8, -1);
		mHuawenList[2].localPosition = new Vector3(mInnerBg[5].localPosition.x +5+ innerHuawenLRToLeft + pMaxWidth/2, mInnerBg[5].localPosition.y + pMaxHeight/2 + 9, -1);
		mHuawenList[3].localPosition = new Vector3(mInnerBg[7].localPosition.x - 9 - pMaxWidth/2, mInnerBg[7].localPosition.y + pMaxHeight/2 + 9, -1);
		
		//【外2框】
		mOutBg[0].gameObject.GetComponent<UISprite>().width=width;
		mOutBg[1].gameObject.GetComponent<UISprite>().width=width;
		
		
		mOutBg[3].localPosition = new Vector3(mOutBg3Width, mOutBg[3].localPosition.y, 0);
		mOutBg[4].localPosition = new Vector3(mOutBg3Width, mOutBg[4].localPosition.y, 0);
		
		mOutBg[7].localPosition = new Vector3(mOutBg7Width, mOutBg7Height, 0);
		mOutBg[8].localPosition = new Vector3(mOutBg8Width, mOutBg8Height, 0);
		mOutBg[9].localPosition = new Vector3(mOutBg[1].localPosition.x, mOutBg[1].localPosition.y + 25, -1);
		mOutBg[10].localPosition = new Vector3(mOutBg[2].localPosition.x - 20, mOutBg[2].localPosition.y - 5, -1);
		// The gold layout puts mOutBg[11] at x -498 with full width, the narrower NPC and guild
		// layouts at x -402 scaled to 0.81.
		if(mShowBgState==0)
        {
			mOutBg[11].localPosition = new Vector3(-498, mOutBg[11].localPosition.y, mOutBg[11].localPosition.z);
            mOutBg[11].localScale = new Vector3(1f, mOutBg[11].localScale.y, mOutBg[11].localScale.z);
        }
        else if (mShowBgState == 1)
        {
			mOutBg[11].localPosition = new Vector3(-402, mOutBg[11].localPosition.y, mOutBg[11].localPosition.z);
			mOutBg[11].localScale = new Vector3(0.810f, mOutBg[11].localScale.y, mOutBg[11].localScale.z);
        }
    }
	
	int RepairNum=0;
	
	/// <summary>
	/// Sums a repair price over damaged equipment in the listed equipped slots or positions 0 to
	/// 99. The item definition is looked up before the equipment check. An estimate below 5 only
	/// shows an alert; otherwise a confirmation calls Repair(bool).
	/// </summary>
	public void ShowRepairPanel()
	{
		RepairNum = 0;
		lock(Global.mInterClient.mMainCharacter.mItems)
		{
			foreach(InterItem item in ((Dictionary<object, object>)Global.mInterClient.mMainCharacter.mItems).Values)
			{
				if(item != null && item.mDuration < item.mDuraMax)
				{
					if(item.mPosition == -4 || item.mPosition == -6 || item.mPosition == -8
					   || item.mPosition == -10 || item.mPosition == -11 || item.mPosition == -12
					   || item.mPosition == -13 || item.mPosition == -14 || item.mPosition == -16
					   || item.mPosition == -18 || item.mPosition == -20 || item.mPosition == -22
					   || item.mPosition == -62 || (item.mPosition >= 0 && item.mPosition < 100))//身上的装备
					{
						int mDurationPrice = 0;
						InterItemDef itemDef = Global.mInterClient.mItemDesp2[item.mTypeID];
						
						if(!InterItemDef.IsEquipment(item.mTypeID) && !InterItemDef.IsMagicEquipment(item.mTypeID))
						{
							continue;
						}
						
						if(item.mDuraMax > 0)
						{
							// Integer math, left to right: price 300, max 100, duration 50 gives
							// 100 * 50 / 100 = 50, then 50 * 50 / 50 = 50 added; at duration 25 it
							// gives 25, then 25 * 75 / 25 = 75.
							mDurationPrice = itemDef.mPrice / 3 * item.mDuration / item.mDuraMax;
						}
						
						// A zero value, for example from duration 0, charges the full third of the
						// item price instead.
						if(mDurationPrice <= 0)
						{
							RepairNum = RepairNum + itemDef.mPrice / 3;
						}else
						{
							if(item.mDuration > 0)
							{
								RepairNum = RepairNum + Mathf.RoundToInt((float)mDurationPrice * (item.mDuraMax - item.mDuration) / item.mDuration);
							}
						}
					}
				}
			}
		}
		
		if(RepairNum < 5)
		{
			Global.Alert("您的装备不需要修理");
		}
		else
		{
            ConfirmWindowParam confirm;
			confirm = new ConfirmWindowParam();
			confirm.text = "修理全身装备需要    " + RepairNum + "    绑定金币";
			confirm.clickbutton = new ConfirmWindow.OKorCancle(Repair);
			confirm.windowTitle = "一键修理";
			MsgDispatch.SendMsg((int)MsgID.C2SConfirmWindow_OPEN, confirm, false);
		}
	}
	
	/// <summary>
	/// Confirmation callback; only a positive answer proceeds to the repair.
	/// </summary>
	public void Repair(bool confirm)
	{
		if(confirm)
			Repair();
	}
	
	/// <summary>
	/// The estimate is checked against gold and bound gold together before the request goes out
	/// with the stored shopID.
	/// </summary>
	public void Repair()
	{
		if(Global.mInterClient.mMainCharacter.mGameMoney + Global.mInterClient.mMainCharacter.mGameMoneyBind < RepairNum)
		{
			Global.Alert("金币不足!");
			return;
		}
		
		Global.mInterClient.NpcRepair(shopID,0,0,4);
		
		mRepairPanel.SetActive(false); 
	}
	
	public void CancelRepair()
	{
		mRepairPanel.SetActive(false);
	}

    string recieveText;

	public void ButtonSound()
    {
        Global.OpenCloseSound();
    }

    /// <summary>
    /// Returns the decimal digit at rightPosition counting from the right, 1 being the last: 1002
    /// with 1 gives 2, 3 with 1 gives 3, and a number with too few digits, such as 1002 with 5,
    /// gives 0.
    /// </summary>
    public static int HandlePriceType(int priceType, int rightPosition)
    {
        string _priceType = priceType.ToString();
        if (_priceType.Length >= rightPosition)
        {
            return int.Parse(_priceType[_priceType.Length - rightPosition].ToString());
        }

        return 0;

    }
}
