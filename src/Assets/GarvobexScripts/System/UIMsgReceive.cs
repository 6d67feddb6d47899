using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using InterMsg;
using AFEngine;

public class UIMsgReceive : MonoBehaviour
{
	public static UIMsgReceive instance { get; private set; }

	private const int DefaultRQ = 3000;

	public AudioClip _button;
	public AudioClip _interface;
	public AudioClip mTabClickSound;
	public AudioClip skillTabSound;
	public SceneSound _sceneSound;

	public AudioSource mDengLuSound;

	public DengLuSound _DengLuSound;
	public TenLoopSound _tenLoopSound;
	public UseItemSound _UseItemSound;
	public LevelUpHDTSSound _LevelUpHDTSSound;

	public List<AudioSource> GameMusic;
	public List<AudioSource> IncidentalMusic = new List<AudioSource>();

	[HideInInspector]
	public Dictionary<int, int> mDisposeFlag = new Dictionary<int, int>();
	private PowerAnimation PowerAnimationObj;

	public UIAtlas Res_ItemEffect;
	public UIAtlas ButtonEffect;
	public UIAtlas SelectedEffect;
	public UIAtlas gameUI2;

	public LittleMap littleMap;
	public UIJoystick Joystick;
	public UIAnchor righttopAnchor;
	public ChatMessage _ChatMessage;
	public AutoActTip _AutoActTip;
	public RotaryContrillers Rotary;
	public XmlDataParse _xmlDataParse;
	public MiniTaskController _MiniTaskController;
	public OtherPlayerStatus OplayerS;
	public LoadingPanel loadController;
	public ToolsPlantLoader mPlantLoad;
	public DisplayGround _DisplayGround;
	public CameraEffect GameCameraEffect;
	public GrayscaleEffect _GameCameraEffect;
	public DialogController _dialogController;
	public NewDialogControllerSpecial _NewDialogControllerSpecial;
	public GamePanelController _GamePanelController;

	public GameObject FCM;
	public UILabel mChinaLimitTipsLab;

	public UIPanel mMainPanel;
	public Transform Login;
	public Transform LeftPanel;
	public GameObject LeftTaskPanel;
	public GameObject JiaZai;
	public GameObject Round;
	public GameObject Windows;
	public Camera _Camera;
	public UICamera _UICamera;

	public Recieve m_Recieve;
	public GameMsgReceive _gameMsgReceive;
	public GameObject Res_PowerAnimation;

	public GameObject activityTipPrefab;
	GameObject activityTipsPanel = null;

	bool mIsGameBack = false;
	float Change_time = 0f;
	bool AddMainPanelAlpha = false;
	bool ReduceDengLuMusic = false;
	
	int mBackState = 0;
	int mBgState = 0;

	string PkLeftEvent;
	int PKSeed;

	[HideInInspector]
	public bool IsDie = false;

	/// <summary>
	/// 保存死亡玩家的名字
	/// </summary>
	string WhoKillMe = string.Empty;

	public static bool startChange = false;

	void Awake ()
	{
		instance = this;
		AFUIManager.GetInstance().Init("AfMenu/afpaneldata", Windows.transform, new AFUIManager.LoadResourceDelegate(Global.netload.LoadResource), config.ASSERT_PATH);

		Global.mFont14 = Resources.Load("GameController/Font/A750-14", typeof(UIFont)) as UIFont;;
		Global.RankFont = Resources.Load("GameController/Font/Rank/RankFont", typeof(UIFont)) as UIFont;;
		Global.ShouChongFont = Resources.Load("GameController/Font/shouchong/ShouChongFont", typeof(UIFont)) as UIFont;;
		Global.LiBaoMoney = Resources.Load("GameController/Font/libao/huodongNum", typeof(UIFont)) as UIFont;;

		Global.QiangHuaFont = Resources.Load("GameController/Font/qianghua/Font_Attriblute", typeof(UIFont)) as UIFont;;
		Global.UpGradeFont = Resources.Load("GameController/Font/UpGrade/mUpGradeFont", typeof(UIFont)) as UIFont;;
		Global.ZDLFont = Resources.Load("GameController/Font/ZDL/ZDLFont", typeof(UIFont)) as UIFont;;

		Global.ItemAtlas = Resources.Load("PublicAltas/ItemAtlas",typeof(UIAtlas)) as UIAtlas;;

		Global.mUIReceive = this.gameObject;
		Global.uiMsgReceive = this;
		Global.UIOpen = this.gameObject.GetComponent<AudioSource>();

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		if (Global.IsIpadScreen()) {
			UISettingPanel.mUICameraMaxSize =  1.5f;
			UISettingPanel.mUICameraMinSize = 1f;
			if(PlayerPrefs.GetFloat("UICameraSize") <= 1.35f)
			{
				DisplayMap.ChangeCameraParam = 1.35f;
				PlayerPrefs.SetFloat("UICameraSize",DisplayMap.ChangeCameraParam);
			}
			DisplayMap.ChangeCameraParam = PlayerPrefs.GetFloat("UICameraSize");
			
		}else {
			UISettingPanel.mUICameraMaxSize = 1.3f;
			UISettingPanel.mUICameraMinSize = 0.8f;
			if(PlayerPrefs.GetFloat("UICameraSize") <= 1.05f)
			{
				DisplayMap.ChangeCameraParam = 1.05f;
				PlayerPrefs.SetFloat("UICameraSize",DisplayMap.ChangeCameraParam);
			}
			DisplayMap.ChangeCameraParam = PlayerPrefs.GetFloat("UICameraSize");
		}
		
		if(!PlayerPrefs.HasKey("group")) {
			PlayerPrefs.SetInt("group",1);
		}

		if(PlayerPrefs.GetFloat("GameCameraSize") > 0.7f || PlayerPrefs.GetFloat("GameCameraSize") < 0.2f) {
			Camera.main.orthographicSize = 0.6f/(Screen.height/7f/80f);
			Camera.main.orthographicSize = Camera.main.orthographicSize >0.7f?0.7f:Camera.main.orthographicSize;
			Camera.main.orthographicSize = Camera.main.orthographicSize <0.2f?0.2f:Camera.main.orthographicSize;
			PlayerPrefs.SetFloat("GameCameraSize",Camera.main.orthographicSize);
		}else {
			Camera.main.orthographicSize = PlayerPrefs.GetFloat("GameCameraSize");
		}

		DisplayMap.GameCameraSize = Camera.main.orthographicSize;
		
		Global.mGameReceive.GetComponent<GameMsgReceive>().littleMapCamera.GetComponent<Camera>().orthographicSize = DisplayMap.GameCameraSize*2f;
		DisplayMap.UICameraSize = DisplayMap.ChangeCameraParam;

		JiaZai.SetActive(false);
		SoundInit ();
		RegisterUIEvent();
		AFUIManager.GetInstance().SetFullShiledOpenImpl(FullShiledOpenImpl);
		AFUIManager.GetInstance().SetFullShiledCloseImpl(FullShiledCloseImpl);
		Global.mRTAnchor = righttopAnchor;
		m_Recieve = GameObject.Find("AF_Recieve").GetComponent<Recieve>();
	}

	void RegisterUIEvent()
	{
		MsgDispatch.AddListener((uint)UIEvent.NEW__MAIN_POWER, ShowMainPower);
		MsgDispatch.AddListener((uint)UIEvent.NEW_REBORNATTRIBUTE_CHANGE, Process_NEW_REBORNATTRIBUTE_CHANGE);
		MsgDispatch.AddListener((uint)InterRecEvent.NPC_TALK_WINDOW, NpcTalkWindow);
		MsgDispatch.AddListener((uint)UIEvent.ADD_NAME, processNameAdd);
		MsgDispatch.AddListener((uint)InterRecEvent.PLAYER_NOTIFY_NPC_SHOP, Process_NPCShop);
		MsgDispatch.AddListener((uint)InterRecEvent.GAME_MONEY_CHANGE, Process_GameMoneyChange);
		MsgDispatch.AddListener((uint)InterRecEvent.INTER_NOTIFY_TASK, InsertTask);
		MsgDispatch.AddListener((uint)InterRecEvent.INTER_NOTIFY_ARP, Process_ALERT_NOTIFY);
		MsgDispatch.AddListener((uint)InterRecEvent.INTER_NOTIFY_REFRESH_URL, Process_REFRESH_GUILD_SHOP);
		MsgDispatch.AddListener((uint)InterRecEvent.INTER_BURST_PLAYER, Info_Player);
		MsgDispatch.AddListener((uint)InterRecEvent.INTER_JOIN_TO_LEADER, Process_JOIN_GROUP_TO_LEADER);
		MsgDispatch.AddListener((uint)InterRecEvent.INTER_INVITE_TO_MEMBER, Process_INVITE_GROUP_TO_MEMBER);
		MsgDispatch.AddListener((uint)InterRecEvent.RES_DISPOSE_FLAG, Process_RES_DISPOSE_FLAG);
		MsgDispatch.AddListener((uint)InterRecEvent.INTER_TRADE_INVITE, SetOtherPlayerTradeInviteButton);
		MsgDispatch.AddListener((uint)InterRecEvent.INTER_TRADE_INFO, OtherPlayerTradeInfo);
		MsgDispatch.AddListener((uint)UIEvent.CHECK_PLAYER_TALK,CheckPLAYERTalk);
		MsgDispatch.AddListener((uint)InterRecEvent.FB_COUNT_DOWN, Process_FB_COUNT_DOWN);
		MsgDispatch.AddListener((uint)InterRecEvent.SESSION_CLOSED, Process_SESSION_CLOSED);
		MsgDispatch.AddListener((uint)InterRecEvent.INTER_CHINA_LIMIT, ProcessChinaLimit);
		MsgDispatch.AddListener((uint)InterRecEvent.INTER_NOTIFY_BLACKBOARD, Process_BLACK_BOARD_NOTIFY);
		MsgDispatch.AddListener((uint)InterRecEvent.INTER_NOTIFY_GUILD_SHOP,Process_NOTIFY_GUILD_SHOP);
		MsgDispatch.AddListener((uint)InterRecEvent.INTER_NEW_FUNCTION, processNewFunction);
		MsgDispatch.AddListener((uint)InterRecEvent.INTER_ACTIVITY_LEVEL_CHANGE,processActivityLevelChange);
		MsgDispatch.AddListener((uint)InterRecEvent.SEVEN_DAY_WINDOWN,processSevenDayWindown);
		MsgDispatch.AddListener((uint)InterRecEvent.NOTIFY_NEW_EMAIL, Process_INTER_NOTIFY_NEW_EMAIL);
		MsgDispatch.AddListener((uint)InterRecEvent.INTER_NOTIFY_MAIL, Process_INTER_NOTIFY_MAIL);
		MsgDispatch.AddListener((uint)InterRecEvent.INTER_NOTIFY_ITEM,Process_ITEM_CHANGE);
		MsgDispatch.AddListener((uint)InterRecEvent.INTER_NOTIFY_HIGH_FOCUS,OnNotifyHighFocus);
		MsgDispatch.AddListener((uint)UIEvent.OPEN_CHARACTERPANEL, loadChar);
		MsgDispatch.AddListener((uint)UIEvent.PUB_CONFIRM, pubConfirm);
		MsgDispatch.AddListener((uint)UIEvent.OPEN_NONETWORKTIPS, loadNoNetworkTips);
		MsgDispatch.AddListener((uint)UIEvent.CLOSE_NEWPLAYER_TIP, CloseNewPlayerTip);
		MsgDispatch.AddListener((uint)UIEvent.OPEN_REVIVAL_PANEL, OpenRevivalPanel);
		MsgDispatch.AddListener((uint)UIEvent.CLOSE_REVIVAL_PANEL, CloseRevivalPanel);
		MsgDispatch.AddListener((uint)UIEvent.ADD_FRIEND, AddFriend);
		MsgDispatch.AddListener((uint)UIEvent.INVITE_TEAM, InviteTeam);
		MsgDispatch.AddListener((uint)UIEvent.REFRESH_SPIRIT, RefreshSpirit);
		
		MsgDispatch.AddListener((uint)UIEvent.ADD_ACTIVITY_TIPS, AddActivityTips);
		MsgDispatch.AddListener((uint)UIEvent.ADD_ACTIVATE_TIPS, AddActivateTips);
		MsgDispatch.AddListener((uint)UIEvent.ADD_EQUIP_TIPS, AddEquipTips);
		MsgDispatch.AddListener((uint)UIEvent.ADD_TASK_TIPS, AddTaskTips);
		MsgDispatch.AddListener((uint)UIEvent.ADD_CHANGEITEM_TIPS, AddChangeItemTips);
		
		MsgDispatch.AddListener((uint)UIEvent.OPEN_HDTS_PANEL, OpenHDTSPanel);
		MsgDispatch.AddListener((uint)UIEvent.OPEN_TSWF_PANEL, OpenTeSeWanFa);

		MsgDispatch.AddListener((uint)UIEvent.OPEN_CZJL_PANEL, OpenCZJL);
		MsgDispatch.AddListener((uint)UIEvent.OPEN_FULI_PANEL, OpenFULI);
		MsgDispatch.AddListener((uint)UIEvent.OPEN_CHAOZHI_PANEL,OpenCHAOZHIPanel);
		
		MsgDispatch.AddListener((uint)UIEvent.ADD_SKILL_SHORTCUT_BUTTON, AddSkillEffect);
		MsgDispatch.AddListener((uint)UIEvent.ADD_ROTARY, OnAddRotary);
		MsgDispatch.AddListener((uint)UIEvent.VCOIN_SHOP_LIST, OnVcoinShopList);
		MsgDispatch.AddListener((uint)UIEvent.OTHER_PLAYER_STATUS, OnOpenOtherPlayerPanel);
		
		MsgDispatch.AddListener((uint)UIEvent.OPEN_TASK_PANEL, OpenTaskPanel);

		MsgDispatch.AddListener((uint)UIEvent.OPEN_DIALOG_PANEL, OpenDialogPanel);
		MsgDispatch.AddListener((uint)UIEvent.QUIT_DIALOG_PANEL, OnQuitDialogPanel);

		MsgDispatch.AddListener((uint)UIEvent.PUSH_OPEN_BGPANEL, OpenBGPANEL);
		MsgDispatch.AddListener((uint)UIEvent.PUSH_CLOSE_BGPANEL, CloseBGPANEL);

		MsgDispatch.AddListener((uint)UIEvent.OPEN_LOGINPANEL, OpenLoginPanel);

		MsgDispatch.AddListener((uint)UIEvent.OPEN_LOADING, OpenLoading);
		MsgDispatch.AddListener((uint)UIEvent.BACK_LOGIN, BackLogin);
		MsgDispatch.AddListener((uint)UIEvent.BACK_SELECTCHAR, BackSelectChar);
		MsgDispatch.AddListener((uint)UIEvent.CHANGE_MAP, ChangeMap);
		MsgDispatch.AddListener((uint)UIEvent.SHOW_CONNECTAGAIN_TIPS, OnShowConnectAgainTips);
		MsgDispatch.AddListener((uint)UIEvent.CONNECTAGAIN_TIPS, OnConnectAgainTips);
		MsgDispatch.AddListener((uint)UIEvent.SHOW_FCM_TIP, ShowFCM);
		MsgDispatch.AddListener((uint)UIEvent.QUIT_FCM_TIP, QuitFCM);
		MsgDispatch.AddListener((uint)UIEvent.TAB_TARGET, OnTabTarget);
		MsgDispatch.AddListener((uint)UIEvent.SHOW_NEW_FUNCTION_TIPS_SPECIAL,OnShowNewFunctionSpecial);
		MsgDispatch.AddListener((uint)UIEvent.FUN_PRE_NOTICE,OnFunPreNotice);
		MsgDispatch.AddListener((uint)UIEvent.GET_USE_ID, OnGetUseId);
		MsgDispatch.AddListener((uint)UIEvent.DISCONNECT_NET, DisconnectNet);
		MsgDispatch.AddListener((uint)UIEvent.UI_ENTER_GAME, processUIentergame);
		MsgDispatch.AddListener((uint)UIEvent.INTERENTER_TIPS, processUnusualtip);

		MsgDispatch.AddListener((uint)UIEvent.INSTANCE_PUB_ITEM, processCreatItem);
		
		MsgDispatch.AddListener((uint)UIEvent.FLY_SHOE_BUTTON, processFlyShoeButton);
		MsgDispatch.AddListener((uint)UIEvent.BUY_VIP_PANEL, processBuyVIPPanel);
		
		MsgDispatch.AddListener((uint)UIEvent.MINI_TASK, processMiniTask);
		
		MsgDispatch.AddListener((uint)UIEvent.HTML_NPC_SHOP, NpcTalkWindow);
	}

	void OnNotifyHighFocus(object param)
	{
		Dictionary<object,object> AFParam = (Dictionary<object,object>)param;
		int win = (int)AFParam["window"];
		string fingerFunction = (string)AFParam["txt"];
		int xx = (int)AFParam["xx"];
		int yy = (int)AFParam["yy"];
		string goodname = (string)AFParam["goodname"];
		
		if (win <= 1000 && !string.IsNullOrEmpty(fingerFunction))
		{
			if (fingerFunction.Equals("0"))
			{
				RedPointTipsData.RemoveRedPoint(win);
			}
			else if (fingerFunction.Equals("1"))
			{
				RedPointTipsData.AddRedPoint(win);
			}
		}
	}

	public static List<string> mLocalEmail = new List<string>();
	void LocalEmailInit()
	{
		mLocalEmail.Clear();
		
		if (Global.mInterClient != null && Global.mInterClient.mMainCharacter != null) {
			string email_path = InterSource.StaticData.SavePath + "/cache/data/email/" + Global.mInterClient.mMainCharacter.mName + ".txt";

			if (System.IO.File.Exists(email_path)) {
				string email_string = System.Text.Encoding.UTF8.GetString (Global.ReadBytes (email_path));
				
				if (!string.IsNullOrEmpty (email_string) && email_string.Contains ("@")) {
					for (int i = 0; i < email_string.Split('@').Length; i++) {
						if (!string.IsNullOrEmpty(email_string.Split('@')[i])) {
							mLocalEmail.Add (email_string.Split('@') [i]);
						}
					}
				}
			}
		}
	}
	
	int LocalEmailCount()
	{
		int num = 0;
		if (mLocalEmail != null) {
			for (int i = 0; i < mLocalEmail.Count; i++) {
				if (!string.IsNullOrEmpty(mLocalEmail[i]) && (mLocalEmail[i].Substring(0,1) == "0")) {
					num++;
				}
			}
		}
		return num;
	}

	void processUIentergame( object param) {
		int type = (int)param;
		switch (type) {
			case 100:
				LocalEmailInit();
				Global.mInterClient.IconTalk("czxg", string.Empty, "100");
				SetDepth(JiaZai, 550);
				break;
			case 103:
				ShowConnectAgainTips();
				break;
			default:
				BackToLogin();
				break;
		}
	}

	void processUnusualtip(object param) {
		GameObject LoginUnusualTip = Resources.Load("Login/UnusualTipPanel",typeof(GameObject)) as GameObject;
		if(LoginUnusualTip != null) {
			GameObject _Go = GameObject.Instantiate(LoginUnusualTip) as GameObject;
			if(_Go != null ) {
				_Go.transform.parent = Login;
				_Go.transform.localScale = Vector3.one;
				_Go.transform.localPosition = Vector3.zero;
				LoginUnusualTips _LoginUnusualTips = _Go.GetComponent<LoginUnusualTips>();
				if(_LoginUnusualTips != null ) {
						_LoginUnusualTips.SetData(param);
				}
			}
		}
	}

	void pubConfirm(object param) {
		ConfirmWindowParam confirmParam = (ConfirmWindowParam)param;
		ConfirmWindow.Instance.Init(confirmParam.text, confirmParam.clickbutton, confirmParam.attach, confirmParam.windowTitle, confirmParam.enterTitle, confirmParam.closeTitle, confirmParam.buttonevent1, confirmParam.buttonevent2);
	}

	void processCreatItem( object param) {
		GameObject ItemPrefab = Resources.Load("ItemPrefab/PubItemPrefab",typeof(GameObject)) as GameObject;
		if(ItemPrefab != null) {
			GameObject _Go = GameObject.Instantiate(ItemPrefab) as GameObject;
			if(_Go != null ) {
				PubItemInit itm = _Go.GetComponent<PubItemInit>();
				if(itm != null ) {
					itm.Creat(param);
				}
			}
		}
	}
	//process fly shoe button
	void processFlyShoeButton(object param){
		int type = (int)param;
		switch (type){
			case 0:
				if(FlyShoeButton.Instance != null ){
					FlyShoeButton.Instance.HideFlyButton();
				}
				break;
			case 1:
				if(FlyShoeButton.Instance == null ){
					GameObject FlyShoePrefab = Resources.Load("FlyShoe/FlyButton",typeof(GameObject)) as GameObject;
					if(FlyShoePrefab != null) {
						GameObject _Go = GameObject.Instantiate(FlyShoePrefab) as GameObject;
						_Go.transform.parent = Windows.transform;
						_Go.transform.localScale = new Vector3(1.2f,1.2f,0f);
						_Go.transform.localPosition = new Vector3(224, -130,0f);
						if(_Go != null ) {
							FlyShoeButton itm = _Go.GetComponent<FlyShoeButton>();
							if(itm != null ) {
								itm._SceneSound = _sceneSound;
								itm.ShowFlyButton();
							}
						}
					}
				}else{
					FlyShoeButton.Instance.ShowFlyButton();
				}
				break;
		}
	}
	//process buy vip panel
	void processBuyVIPPanel(object param){
		int type = (int)param;
		if(BuyVIPPanel.Instance != null && type ==0){
			Destroy(BuyVIPPanel.Instance.gameObject);
		}else if(type == 1 || type == 2){
			if(BuyVIPPanel.Instance == null ){
				GameObject BuyVIPPanelPrefab = Resources.Load("GameController/Prefab/BuyVIPPanel/BuyVIP",typeof(GameObject)) as GameObject;
				if(BuyVIPPanelPrefab != null) {
					GameObject _Go = GameObject.Instantiate(BuyVIPPanelPrefab) as GameObject;
					if(_Go != null ) {
						_Go.transform.parent = Windows.transform;
						_Go.transform.localPosition = new Vector3(0f,63f,0f);
						_Go.transform.localScale = Vector3.one;
						_Go.GetComponent<UIPanel>().depth = 120;
						BuyVIPPanel itm = _Go.GetComponent<BuyVIPPanel>();
						if(itm != null ) {
							itm.Init(type);
						}
					}
				}
			}else{
				BuyVIPPanel.Instance.gameObject.SetActive(true);
				BuyVIPPanel.Instance.Init(type);
			}
		}
	}




	//process mini task
	void processMiniTask(object param){
		if(_MiniTaskController != null ){
			_MiniTaskController.FreshTask(param);
		}
	}

	private void FullShiledOpenImpl(object param)
	{
		AfWindowMgr.Instance.Show((FullShieldWindowMsg)param);
	}

	private void FullShiledCloseImpl()
	{
		AfWindowMgr.Instance.Close();
	}

	void Process_ITEM_CHANGE( object param) {
		Dictionary<string, int> Msg = param as Dictionary<string, int>;
		if (Msg != null) {
			//burst item
			if ((Msg["position"] >= 2000 && Msg["position"] < 2049) || (Msg["position"] >= 3000 && Msg["position"] < 3049)) {
				MsgDispatch.SendMsg((uint)UIEvent.BURST_PERSON_ITEM,Msg["position"]);
			}
			//vip ticket
			lock (Global.mInterClient.mMainCharacter.mItems) {
				if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(Msg["position"])) {
					InterItem tmp_item = (InterItem)Global.mInterClient.mMainCharacter.mItems[Msg["position"]];
					if(tmp_item.mTypeID.Equals(BuyPlugs.BuyItemID)){
						MsgDispatch.SendMsg((uint)UIEvent.SHOW_BUYBUTTON_INMALL, BuyPlugs.BuyItemID);
						MsgDispatch.SendMsg((uint)UIEvent.SHOW_BUYPANEL_INMALL, BuyPlugs.BuyItemID);

						MsgDispatch.SendMsg((uint)UIEvent.SHOW_BUYVIP_BUTTON, BuyPlugs.BuyItemID);
					}
				}
			}
		}

	}

	void Process_INTER_NOTIFY_MAIL( object param) {
		List<Dictionary<string, int>> mMailNotice = (List<Dictionary<string, int>>)param;
		if (mMailNotice != null) {
			EmailController.mEmailNum = 0;
			for (int i = 0; i < mMailNotice.Count; i++) {
				if (mMailNotice[i]["istate"] == 0) {
					EmailController.mEmailNum++;
				}
			}
			EmailController.mEmailNum += LocalEmailCount();
			littleMap.SetActivityParam();
			Dictionary<string,bool> AFparam = new Dictionary<string,bool>();
			if(EmailController.mEmailNum == 0){			
				AFparam.Add("EMail", false);
			}else{
				AFparam.Add("EMail", true);
			}
			MsgDispatch.SendMsg((uint)NEW_SYNTHESIZE.s_menu_Flag_Spec, AFparam);
		}
	}

	void Process_INTER_NOTIFY_NEW_EMAIL( object param) {
		int num = 0;
		num = EmailController.mEmailNum;
		num += 1;
		EmailController.mEmailNum = num;
		littleMap.SetActivityParam();
		Dictionary<string,bool> AFparam = new Dictionary<string,bool>();		
		AFparam.Add("EMail", true);		
		MsgDispatch.SendMsg((uint)NEW_SYNTHESIZE.s_menu_Flag_Spec, AFparam);
	}

	void Process_NOTIFY_GUILD_SHOP(object param){
		Dictionary<object, InterGoods> mGuildGoods = (Dictionary<object, InterGoods>)param;
		if (mGuildGoods != null){
			OpenNpcShop(param,"公会商店",true);
		}
	}

	void Process_BLACK_BOARD_NOTIFY( object param) {
		if (Global.mInterClient.mBlackBoardMsg == string.Empty) {
			AFUIManager.GetInstance().Close("zyzpanel");
			ShowLeftTaskPanel(true);
		} else {
			ShowLeftTaskPanel(false);
			AFUIManager.GetInstance().Open("zyzpanel",null);
		}
	}

	void Process_SESSION_CLOSED(object param) {
		Global.AFDebug("InterRecEvent.SESSION_CLOSED");
		BackToLogin(false);
		StartCoroutine(SessionClosed(param));
	}

	void Process_FB_COUNT_DOWN(object param) {
		Dictionary<object, object> AFParam = (Dictionary<object, object>)param;
		int time = (int)AFParam["limittime"];
		if (time != 0) {
			AFUIManager.GetInstance().Close("fbcounttime");
			AFUIManager.GetInstance().Open("fbcounttime",param);
		} else {
			AFUIManager.GetInstance().Close("fbcounttime");
			AFUIManager.GetInstance().Close("pkcounttime");
		}
	}

	void Process_RES_DISPOSE_FLAG(object param) {
		Dictionary<string, int> mDispos = param as Dictionary<string, int>;
		if (mDisposeFlag == null) {
			mDisposeFlag = new Dictionary<int, int>();
		}

		if (LittleMap.mActivityNum == null) {
			LittleMap.mActivityNum = new Dictionary<int, int>();
		}
		if (mDispos != null) {
			int mWinID = mDispos["windowid"];
			int mFlag = mDispos["flag"];
			int mHandle = mFlag % 10;
			int mNum = (mFlag / 10);
			if (mHandle == 0) {
				if (mDisposeFlag.ContainsKey(mWinID)) {
					mDisposeFlag[mWinID] = mHandle;
				} else {
					mDisposeFlag.Add(mWinID, mHandle);
				}
				if (LittleMap.mActivityNum.ContainsKey(mWinID)) {
					LittleMap.mActivityNum[mWinID] = mNum;
				} else {
					LittleMap.mActivityNum.Add(mWinID, mNum);
				}
			} else {
				if (mDisposeFlag.ContainsKey(mWinID)) {
					mDisposeFlag.Remove(mWinID);
				}
				if (LittleMap.mActivityNum.ContainsKey(mWinID)) {
					LittleMap.mActivityNum.Remove(mWinID);
				}
			}
			littleMap.SetActivityParam();
			AfWindowMgr.Instance.UpdateActivitCount();
		}
	}

	void Process_INVITE_GROUP_TO_MEMBER( object param) {
		if(PlayerPrefs.HasKey("group"))
		{
			int group = PlayerPrefs.GetInt("group");
			if(group == 1)
			{
				AFUIManager.GetInstance().Open("teaminvitepanel", param);
			}else
			{
				Dictionary<object, object> pPlayer = (Dictionary<object, object>)param;
				Global.Alert("已拒绝加入" + (string)pPlayer["leader_name"] + " 的队伍");
			}
		}
	}

	void Process_JOIN_GROUP_TO_LEADER( object param) {
		if(PlayerPrefs.HasKey("group"))
		{
			int group = PlayerPrefs.GetInt("group");
			if(group == 1)
			{
				AFUIManager.GetInstance().Open("teamreqpanel", param);
			}else
			{
				Global.Alert("已拒绝" + (string)param + " 加入队伍");
			}
		}
	}

	void Process_REFRESH_GUILD_SHOP(object param) {
		if(DisplayMap.mMallState == 2)
		{
			Global.mInterClient.ReqGuildShop(0);
		}
	}

	void Process_ALERT_NOTIFY( object param) {
		Dictionary<object, object> AFParam = (Dictionary<object, object>)param;
		string msg = (string)AFParam["msg"];
		if (Global.mInterClient.mMainCharacter.mLevel > 1 && msg.Contains("<HDTS>")) {
			msg = msg.Replace("<HDTS>","");
			string tmp_string = msg.Split('?')[0];
			int tmp_int = 0;
			int.TryParse(tmp_string.Split('#')[0],out tmp_int);
			if(tmp_int == 24 && DisplayMap.mTarget != null ){
				DisplayMap.mTarget.StopMove();
				DisplayMap.mIsCrossAuto = false;
			}
			StartCoroutine(WaitSendHDTS(msg));
		} else {
			_ChatMessage.ShowSystemMessage(param);
		}
	}

	IEnumerator WaitSendHDTS(string param) {
		float wait = 0f;
		if(loadController != null ) {
			wait = 2f;
		}
		yield return new WaitForSeconds(wait);
		HDTS.HDTSSeed = -1;
		MsgDispatch.SendMsg((uint)UIEvent.OPEN_HDTS_PANEL, param);
	}
	
	void Process_GameMoneyChange( object param) {
		_ChatMessage.GetMoneyMessage(param);
		if(LeftTopController.Instance != null) {
			LeftTopController.Instance.UpdateYuanbaoJinbi();
		}
	}

	void Process_NEW_REBORNATTRIBUTE_CHANGE(object param) {
		uint tmp_uint = (uint)param;
		if(DisplayMap.mTarget!= null && tmp_uint.Equals(DisplayMap.mTarget.mParam)) {
			AFUIManager.GetInstance().Open("zhuanshengsuccessprefab",null);
			if(DisplayMap.mTarget != null )
				DisplayMap.SetGhostName(Global.mInterClient.mMainCharacter,DisplayMap.mTarget);
		} else if(DisplayMap.mLayerMid != null) {
			DisplayPixesObject temp_Ghost = DisplayMap.mLayerMid.find_object(tmp_uint);
			InterGhost ghost = null;
			lock(Global.mInterClient.mMap.mGhosts) {
				if( Global.mInterClient.mMap.mGhosts.ContainsKey(tmp_uint.ToString())) {
					ghost = Global.mInterClient.mMap.mGhosts[tmp_uint.ToString()];
				}
			}
			if( temp_Ghost != null && ghost != null) {
				DisplayMap.SetGhostName(ghost,(DisplayObjectPlayer)temp_Ghost);
			}
		}

	}

	void Process_NPCShop(object param) {
		OpenNpcShop(param,"商城");
	}

	public void LoginMusicSlowDown()
	{
		ReduceDengLuMusic = true;
	}

	public void SoundInit()
	{
		if (PlayerPrefs.GetInt("isAllMusicOff") == 1)
		{
			AudioListener.volume = 0;
			return;
		}
		AudioListener.volume = 1;
		if (PlayerPrefs.GetInt("isGameMusicOn") == 1)
		{
			foreach(AudioSource bgmusic in GameMusic)
			{
				bgmusic.volume = 0f;
				bgmusic.enabled = false;
			}
		}
		else
		{
			foreach(AudioSource bgmusic in GameMusic)
			{
				bgmusic.volume = 1f;
				bgmusic.enabled = true;
			}
		}
		
		if (PlayerPrefs.GetInt("isIncidentalMusicOn") == 1)
		{
			foreach(AudioSource bgmusic in IncidentalMusic)
			{
				bgmusic.volume = 0f;
				bgmusic.enabled = false;
			}
		}
		else
		{
			foreach(AudioSource bgmusic in IncidentalMusic)
			{
				bgmusic.volume = 1f;
				bgmusic.enabled = true;
			}
		}
	}
	void Start ()
	{
		InterSource.StaticData.MAINURL = Global.serverRes; 
		SkillParam.Init();
		
		Global.buttonsound = _button;
		Global.interfacesound = _interface;
		Global.mTabClickSound = mTabClickSound;
		Global.skillPageSound = skillTabSound;
		Global.gameUI2 = gameUI2;
		
		ItemTipPanel.Instance.InitItemTipPanel();
		
		SetDepth(Windows, 10);
	}

	float LoadingTime = 0f;
	void FixedUpdate ()
	{
		LoadingTime += Time.deltaTime;
		if(LoadingTime >= 0.01f) {
			LoadingTime = 0f;
			Round.transform.Rotate(new Vector3(0, 0, -8));
		}

		if(ReduceDengLuMusic && mDengLuSound.isPlaying && mDengLuSound.volume > 0f) {
			mDengLuSound.volume -= Time.deltaTime/2f;
			if(mDengLuSound.volume == 0f) {
				ReduceDengLuMusic = false;
				_DengLuSound._10300 = null;
				AudioSource temp_Audio = _DengLuSound.GetComponent<AudioSource>();
				if(temp_Audio != null && temp_Audio.clip != null ) {
					temp_Audio.clip = null;
				}
			}
		}

		if(AddMainPanelAlpha ) {
			mMainPanel.alpha += Time.deltaTime*3f;
			if(mMainPanel.alpha >= 1f) {
				mMainPanel.alpha = 1f;
				AddMainPanelAlpha = false;
			}
		}
	}

	/// <summary>
	/// Plaies the welcome sound.
	/// </summary>
	public void PlayWelcomeSound() {
		AudioSource temp_Audio = GetComponent<AudioSource>();
		if(temp_Audio.isPlaying)
			temp_Audio.Stop();
		temp_Audio.clip = Resources.Load("Audio/welcome",typeof(AudioClip)) as AudioClip;
		temp_Audio.priority = 0;
		temp_Audio.volume = 1f;
		temp_Audio.Play();
		Invoke("CloseWelcomeSound",5f);
	}

	void CloseWelcomeSound() {
		AudioSource temp_Audio = GetComponent<AudioSource>();
		if(temp_Audio.clip != null && temp_Audio.clip.name == "welcome") {
			if(temp_Audio.isPlaying)
				temp_Audio.Stop();
			temp_Audio.clip = null;
			Resources.UnloadUnusedAssets();
			GC.Collect();
		}
	}

	void CloseNewPlayerTip(object param)
	{
		AFUIManager.GetInstance().Close("newplayertips");
		if(!littleMap.gameObject.activeSelf) {
			littleMap.gameObject.SetActive(true);
		}
		if(!_ChatMessage.gameObject.activeSelf) {
			_ChatMessage.gameObject.SetActive(true);
		}
		if(!_GamePanelController.gameObject.activeSelf) {
			_GamePanelController.gameObject.SetActive(true);
		}
		AddMainPanelAlpha = true;
		MsgDispatch.SendMsg((uint)UIEvent.MINI_TASK, 2);
	}

	void processActivityLevelChange(object param) {
		if(param != null ) {
			Dictionary<string, object> _param =  param as Dictionary<string, object>;
			DisplayMap.mAllActivityLevelPoint = (int)_param["allpoint"];
			if((string)_param["addtype"] != string.Empty) {
				if((int)_param["addpoint"] > 0) {
					//活跃度面板在这个项目里又分一套逻辑
					LivenessAnimation.Instance.TryPlayAnimation((int)_param["addpoint"]);
				}
			} else {
				DisplayMap.mMaxActivityLevelPoint = (int)_param["addCnt"];
			}
		}
	}

	void processSevenDayWindown(object param) { 
		int windownId = (int)param;
		switch(windownId) {
			case 5:
				StopCoroutine("WaitOpenPanel");
				StartCoroutine(WaitOpenPanel(windownId));
				break;
			case 36:
				StopCoroutine("WaitOpenPanel");
				StartCoroutine(WaitOpenPanel(windownId));
				break;
			case 53:
				//第七天才打开
				FullShieldWindowMsg SevenDayMsg = new FullShieldWindowMsg("皇城争霸", null, null, "menu_others");
				AFUIManager.GetInstance().Open("afmenu",SevenDayMsg);
				break;
			case 64:
				StopCoroutine("WaitOpenPanel");
				StartCoroutine(WaitOpenPanel(windownId));
				break;
			case 68:
				StopCoroutine("WaitOpenPanel");
				StartCoroutine(WaitOpenPanel(windownId));
				
				break;
			case 80:
				StopCoroutine("WaitOpenPanel");
				StartCoroutine(WaitOpenPanel(windownId));
				break;
			case 100:
				//结婚聚魂面板不会弹框只能等待聚魂消息来执行。执行UIEvent.BURST_PERSON_ITEM
				DisplayMap.ShowJHM = true;
				break;
			case 200:
			case 201:
				DisplayMap.HCorZYZ = windownId;
				break;
			case 220:
				AFUIManager.GetInstance().Open("vipalertpanel", param);
				break;
			case 300:
				AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("技能", null, 1));
				break;
			case 400:
				StopCoroutine("WaitOpenPanel");
				StartCoroutine(WaitOpenPanel(windownId));
				break;
			case 500:
				_xmlDataParse.ParseLinkText("event:local_guide_more",string.Empty,false,0,false);
				break;
			case 600:
				StopCoroutine("WaitOpenPanel");
				StartCoroutine(WaitOpenPanel(windownId));
				break;
		}
	}
	
	IEnumerator WaitOpenPanel(int WindownId)
	{
		float wait = 0f;
		if(LoadingPanel.Instance != null ) {
			wait = 2.5f;
		}
		yield return new WaitForSeconds(wait);
		switch (WindownId) {
		case 5:
			AFUIManager.GetInstance().Open("equipquickpush", "终极技能");
		    break;
		case 36:
			AFUIManager.GetInstance().Open("equipquickpush", "神器神甲");
	        break;
		case 64:
			AFUIManager.GetInstance().Open("equipquickpush", "8元神兵");
			break;
		case 68:
			FullShieldWindowMsg BattleMsg = new FullShieldWindowMsg("战斗力分析", null, null, "menu_nolist");
	        AFUIManager.GetInstance().Open("afmenu", BattleMsg);
	        break;
		case 80:
			AFUIManager.GetInstance().Open("equipquickpush", "祝福油");
            break;
		case 400:
			AFUIManager.GetInstance().Open("equipquickpush", "降妖除魔");
			break;
		case 600:
			AFUIManager.GetInstance().Open("equipquickpush", "BOSS界面");
			break;
		}
	}

	void AddFriend(object param) {
		Global.mInterClient.FriendChange((string)param, 100);
	}

	void InviteTeam(object param) {
		Global.mInterClient.FastTeam((string)param);
	}

	void RefreshSpirit(object param) {
		if(DisplayMap.mTarget != null) {
			DisplayMap.SetGhostName(Global.mInterClient.mMainCharacter, DisplayMap.mTarget);
		}
	}

	void AddActivityTips(object param) {
		if (activityTipsPanel != null) {
			ActivityTips tmp_script = activityTipsPanel.GetComponent<ActivityTips>();
			if (tmp_script != null) {
				tmp_script.CloseActivity(true);
			}
		}
		loadActivityTips(activityTipPrefab, param);
	}

	void AddActivateTips(object param) {
		AFUIManager.GetInstance().Open("activatetipspanel", param);
	}

	void AddEquipTips(object param) {
		AFUIManager.GetInstance().Close("equiptipspanel");
		AFUIManager.GetInstance().Open("equiptipspanel", param);
	}

	void AddTaskTips(object param) {
		AFUIManager.GetInstance().Close("tasktipspanel");
		AFUIManager.GetInstance().Open("tasktipspanel", param);
	}

	void AddChangeItemTips(object param) {
		AFUIManager.GetInstance().Open("changitemtipspanel", param);
	}

	void OpenHDTSPanel(object param) {
		if(GuideTip.Instance != null || DisplayMap.mTarget == null)
			return;
		AFUIManager.GetInstance().Close("hdtspanel");
		AFUIManager.GetInstance().Open("hdtspanel", param);
	}

	void OpenTeSeWanFa(object param) {
	}

	void OpenCZJL(object param) {
		switch ((int)param) {
			case 0:
				AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("七日充值", null, null, "menu_others"));
				break;
			case 1:
				AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("开服活动", null, "累充豪礼"));
				break;
		}
	}

	void OpenFULI(object param) {
		switch ((int)param) {
			case 0:
				AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("等级礼包", null, null));
				break;
			case 2:
				AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("在线奖励", null, null));
				break;
		}
	}

	void OpenCHAOZHIPanel(object param) {
		AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("开服活动", null, "首充礼包"));
	}

	void OnAddRotary(object param) {
		AddRotary(param);
	}

	void OnVcoinShopList(object param) {
		Global.mInterClient.VcoinShopList(0, 0);
	}

	void OnOpenOtherPlayerPanel(object param) {
		openOtherPlayerPanel(param);
	}

	void OpenTaskPanel(object param) {
		if(GuideTip.Instance != null)
			return;
		AFUIManager.GetInstance().Close("afmenu");
		JiaZai.SetActive(true);
		AFUIManager.GetInstance().Open("taskpanel", null);
		Global.UIOpenSound();
		JiaZai.SetActive(false);
	}

	void OpenDialogPanel(object param) {
		if(GuideTip.Instance != null)
			return;
		if(NewFunctionTipsSpecial.Instance != null)
			return;
		if(_xmlDataParse.mDialogHtml.Contains("覆盖当前状态")) {
			_xmlDataParse.mTalkNPCName = "使用物品";
			param = _xmlDataParse.mDialogHtml;
			ItemTipPanel.Instance.CloseTip();
		}
		string dialogText = param as string;
		if(_dialogController != null && dialogText.Contains("taskroot")) {
			_dialogController.gameObject.SetActive(true);
			_dialogController.StartInsertData(_xmlDataParse.mDialogHtml);
		} else if(dialogText.Contains("window")) {
			if(DisplayMap.mTarget == null)
				return;
			AFUIManager.GetInstance().Close("afmenu");
			_NewDialogControllerSpecial.gameObject.transform.localPosition = new Vector3(0f, 0f, -55f);
			_NewDialogControllerSpecial.gameObject.SetActive(true);
			_NewDialogControllerSpecial.StartLoad(dialogText);
		} else {
			switch (_xmlDataParse.mTalkNPCName) {
				case "传送员":
					AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("传送", null, 0));
					break;
				case "转生使者":
					if(AfWindowMgr.Instance.isOpen("转生使者")) {
						MsgDispatch.SendMsg((uint)UIEvent.REFRESH_REBORN_PANEL, _xmlDataParse);
					} else {
						AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("转生使者", null, _xmlDataParse));
					}
					break;
				default:
					AFUIManager.GetInstance().Close("afmenu");
					_dialogController.gameObject.SetActive(true);
					_dialogController.StartInsertData(_xmlDataParse.mDialogHtml);
					break;
			}
		}
	}

	void OnQuitDialogPanel(object param) {
		if(_dialogController.gameObject.activeSelf) {
			_dialogController.CleanData();
			_dialogController.gameObject.SetActive(false);
			if(DisplayMap.mShowXunzhang && _ChatMessage.ShowItemPanel != null) {
				Destroy(_ChatMessage.ShowItemPanel);
				_ChatMessage.ShowItemPanel = null;
			}
			DisplayMap.mIsDoingTask = false;
			MsgDispatch.SendMsg((uint)UIEvent.MINI_TASK, 7);
		} else if(_NewDialogControllerSpecial.gameObject.activeSelf) {
			_NewDialogControllerSpecial.gameObject.SetActive(false);
		}
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	void OpenBGPANEL(object param) {
		AFUIManager.GetInstance().Open("bgpanel", param, loadBgPanel);
	}

	void CloseBGPANEL(object param) {
		AFUIManager.GetInstance().Close("bgpanel");
	}
	
	void openOtherPlayerPanel(object param) {
		OplayerS.loadMsg((uint)param);
	}
	
	void Info_Player(object param)
	{
		Dictionary<object,object> AFParam = param as Dictionary<object,object>;
		if(AFParam != null) {
			DisplayObjectPlayer _player = (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object((uint)AFParam["player_id"]);
			if(_player != null && _player.mObjectType == 501) {
				_player.CheckStarLevel();
				_gameMsgReceive.CheckParalysis(_player);
				_gameMsgReceive.CheckRingBuff();
				lock(Global.mInterClient.mMap.mGhosts) {
					if(Global.mInterClient.mMap.mGhosts.ContainsKey(_player.mParam.ToString())) {
						InterGhost _Ghost = Global.mInterClient.mMap.mGhosts[_player.mParam.ToString()];
						DisplayMap.SetGhostName(_Ghost,_player);
						
					}
				}
			}
		}
	}
	
	void SetOtherPlayerTradeInviteButton(object param)
	{
		OplayerS.SaveTransactionLis((string)param);
		_GamePanelController.ShowTransactionIcon();
	}
	
	public void OtherPlayerTradeInvite() {
		OplayerS.ShowConfirmPanel();
	}
	
	void OtherPlayerTradeInfo(object param) {
		if(Transaction.isOpening )
			return;
		if(Global.mInterClient.mMainCharacter.mTradeTarget.Equals(string.Empty))
			return;
		AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("交易", null, null));
	}
	
	void ProcessChinaLimit(object param)
	{
		MsgDispatch.SendMsg((uint)UIEvent.SHOW_FCM_TIP, param);
	}

	void OpenNpcShop(object param,string name,bool open = true) {
		if(param == null)
			return;
        Dictionary<object, object> ShopDic = param as Dictionary<object, object>;
		if (ShopDic != null) 
		{			
			int page = (int)ShopDic["page"];
	        if (page == 20|| page == 21) 
	        {
	            if (page == 20) 
	            {
		            MsgDispatch.SendMsg((uint)NEW_SYNTHESIZE.s_Look_Spec, param);
	            }
	            return;
	        }
            
        }
		Mall.MallState(ShopDic);
        if (isSell(ShopDic) || isPortable(ShopDic))
        {
			return;
            
        }
        name = ChangeByStateAndNpcID(name, ShopDic);
        if (Mall.isShow()) 
        {
			MsgDispatch.SendMsg((uint)NEW_SYNTHESIZE.s_Buy_Spec, param);
		}
        else 
        {
			AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg(name, null, param));
        }
	}

	public string ChangeByStateAndNpcID(string name, Dictionary<object, object> shopDic)
    {
        //状态:0商城; 1NPC商店; 2公会商店; 3SVIP商店
        if (DisplayMap.mMallState == 1) 
        {           
			uint npcid = (uint)shopDic[ "srcid" ];
            lock (Global.mInterClient.mMap.mGhosts) {
			    if (Global.mInterClient.mMap.mGhosts.ContainsKey(npcid.ToString()))
			    {
				    return Global.mInterClient.mMap.mGhosts[npcid.ToString()].mName;
			    }
			    else 
			    {
				    return "npc商店";
			    }
            }
		}
        else 
        {
			return name;
		}
    }
	bool isPortable(Dictionary<object, object> shopDic) {
		if(shopDic == null)
			return false;
		if((string)shopDic["msg"] == "bagshop"){
			MsgDispatch.SendMsg((uint)UIEvent.LEFTTOP_BUYPLUGS,null);
			return true;
		}
		return false;
	}

    bool isSell(Dictionary<object, object> ShopDic)
    {
        return _xmlDataParse.mIsSell;				
    }

	public void CloseAllLoginPanel()
	{
		MsgDispatch.SendMsg((uint)UIEvent.CLOSE_VERSIONPANEL, null, true);
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}
	
	void LoadBrivaniaCenterPanel(object retVal, object param) {
	}

	void loadActivityTips(object retVal, object param)
	{
		activityTipsPanel = (GameObject)GameObject.Instantiate(retVal as UnityEngine.Object);
		activityTipsPanel.SetActive(true);
		activityTipsPanel.transform.parent = Windows.transform;
		activityTipsPanel.transform.localScale = Vector3.one;
		SetDepth(activityTipsPanel, 250);
		ActivityTips tmp_script = activityTipsPanel.GetComponent<ActivityTips>();
		tmp_script.AddAcitivityTips((string)param);
	}

	private void PlayDengLuSound()
	{
		ReduceDengLuMusic = false;
		if(_DengLuSound._10300 == null) {
			_DengLuSound._10300 = Resources.Load("Audio/10300",typeof(AudioClip)) as AudioClip;
		}
		AudioSource tmp_audio = _DengLuSound.GetComponent<AudioSource>();
		if(tmp_audio != null ) {
			tmp_audio.volume = 1f;
			if(!tmp_audio.isPlaying)
				_DengLuSound.PlaySound(10300);
		}
	}
	
	public class BgState
	{
		public const int STATE_LOGIN = 1;
		public const int STATE_SELECTCHAR = 2;
		public const int STATE_NONETWORKTIPS = 3;
	}

	public class BackStateFromGame
	{
		public const int BACK_STATE_NONE = 0;
		public const int BACK_STATE_LOGIN = 1;
		public const int BACK_STATE_SELECTCHAR = 2;
		public const int BACK_STATE_CONNECTAGAIN = 3;
	}

	private void loadBgPanel(GameObject go)
	{
		_tenLoopSound.GetComponent<AudioSource>().Stop();
		go.transform.parent = Login.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		go.SetActive(false);

		switch (mBgState)
		{
		    case BgState.STATE_LOGIN:
			    loadLogin(null);
			    mBgState = -1;
			    break;
		    case BgState.STATE_SELECTCHAR:
                break;
		    case BgState.STATE_NONETWORKTIPS:
			    go.SetActive(true);
			    break;
		}
	}

	void loadLogin(object param)
	{
		AFUIManager.GetInstance().Open("login",param, Login.transform);
		_tenLoopSound.GetComponent<AudioSource>().Stop (); //轮流等待音乐
		PlayDengLuSound();
	}

	void loadChar(object param)
	{
		_tenLoopSound.GetComponent<AudioSource>().Stop (); //轮流等待音乐
		PlayDengLuSound();
		AFUIManager.GetInstance().Open("characterpanel", param, Login.transform);
	}

	private void loadLoadingDone(GameObject go)
	{
		go.name = "Loading";
		go.transform.parent = Login.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		SetDepth(go, 30, 1);
		LoadingComplete(go);
	}

	void LoadingComplete(GameObject go)
	{
		_tenLoopSound.GetComponent<AudioSource>().Stop(); //轮流等待音乐
		loadController = go.GetComponent<LoadingPanel>();
		loadController.mType = LoadingPanel.MyType.LoadingPanel;
		ShowLoadingBar(1,35);

		switch (mBackState)
		{
		    case BackStateFromGame.BACK_STATE_LOGIN:
                CleanLoginData();
                break;
		    case BackStateFromGame.BACK_STATE_SELECTCHAR:
                mBackState = BackStateFromGame.BACK_STATE_NONE;
                CleanSelectCharData();
                MsgDispatch.SendMsg(MsgID.MsgID_connectServer);
                break;
		    case BackStateFromGame.BACK_STATE_CONNECTAGAIN:
                break;
		}
	}

	void loadNoNetworkTips(object param)
	{
		_tenLoopSound.GetComponent<AudioSource>().Stop();//轮流等待音乐
		mBgState = BgState.STATE_NONETWORKTIPS;

		AFUIManager.GetInstance().Close("loading");
		AFUIManager.GetInstance().Open("nonetworktips", null, Login.transform);      
	}

	void loadConnectAgainTips(GameObject go)
	{
		_tenLoopSound.GetComponent<AudioSource>().Stop();//轮流等待音乐
		go.name = "ConnectAgain";
		go.transform.parent = Login.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		SetDepth(go, 55, 1);
		LoadingPanel loadpanel = go.GetComponent<LoadingPanel>();
		loadpanel.mType = LoadingPanel.MyType.ConnectAgainTips;
		loadpanel.StartLoadProcess(0);
	}

	void ShowMainPower(object param)
	{
		Dictionary<object, object> powerParam = param as Dictionary<object, object>;
		if(powerParam != null && Res_PowerAnimation != null) {
			int oldPower = (int)powerParam["oldAllce"];
			int newPower = (int)powerParam["newAllce"];
			if(oldPower == 0 || newPower == oldPower)
				return;
			if(PowerAnimationObj == null) {
				GameObject powerGo = (GameObject)Instantiate(Res_PowerAnimation);
				powerGo.transform.parent = Windows.transform;
				powerGo.transform.localPosition = new Vector3(0f, -Global.mRTAnchor.transform.localPosition.y + 210f, -200f);
				powerGo.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
				PowerAnimationObj = powerGo.GetComponent<PowerAnimation>();
			}
			if(PowerAnimationObj != null) {
				PowerAnimationObj.Init(oldPower, newPower);
			}
			_DisplayGround._LeftTopController.UpdatePower();
		}
	}

	void AddRotary(object param)
	{
		Dictionary<string, int> rotaryParam = param as Dictionary<string, int>;
		if(rotaryParam == null)
			return;
		int typeId = rotaryParam["Type_Id"];
		int itemPos = rotaryParam["Item_Pos"];
		int buttonType = rotaryParam["Button_Type"];
		int iconId = rotaryParam["IconID"];
		int buttonPos = rotaryParam["Button_Pos"];
		int cover = rotaryParam["Cover"];
		if(Rotary.ButtonTrans.Count < buttonPos + 1)
			return;
		if(cover == 1) {
			Rotary.ButtonTrans[buttonPos].SetButton(typeId, buttonType, itemPos, iconId, -1, false);
			Rotary.SaveSet();
			return;
		}
		if(Rotary.ButtonTrans[buttonPos].ButtonID == 0) {
			Rotary.ButtonTrans[buttonPos].SetButton(typeId, buttonType, itemPos, iconId, -1, false);
			Rotary.SaveSet();
		}
	}

	void AddSkillEffect(object param)
	{
		Dictionary<string, object> skillParam = param as Dictionary<string, object>;
		if(skillParam == null)
			return;
		int skillId = (int)skillParam["SkillID"];
		int buttonIndex = Rotary.TryGetEmptyButton(skillId);
		if(SkillUtil.IsFirstGetZhudongjineng(skillId))
			return;
		if(buttonIndex == -1)
			return;
		Rotary.ShowAddSkillEffect(buttonIndex, skillId, (Vector3)skillParam["Pos"]);
	}

	void CheckPLAYERTalk(object msg)
	{
		Dictionary<object, object> talkParam = msg as Dictionary<object, object>;
		foreach(KeyValuePair<object, object> pair in talkParam) {
			string value = pair.Value.ToString();
			if(value.Contains("far_npc") && value.Contains("{")) {
				int braceIndex = value.IndexOf("{");
				string talkContent = value.Substring(braceIndex);
				string head = value.Substring(0, braceIndex);
				head = head.Replace(" ", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty);
				head = head.Substring(1, head.Length - 2);
				string[] headParts = head.Split(':');
				headParts = headParts[1].Split('_');
				int npcId;
				int.TryParse(headParts[1], out npcId);
				uint npcUid = (uint)npcId;
				_xmlDataParse.GetTalkData(headParts[0], talkContent, npcUid);
			}
		}
		if(HDTS.RecPKHDTS) {
			string talkMsg = (string)talkParam["msg"];
			if(Global.mInterClient.mMainCharacter.mLevel > 1) {
				if(talkMsg.Contains("<HDTS>")) {
					talkMsg = talkMsg.Replace("<HDTS>", string.Empty);
					PKSeed = (int)talkParam["seed"];
					string[] pkParts = talkMsg.Split(new char[]{'#'}, StringSplitOptions.RemoveEmptyEntries);
					string windowTitle = pkParts[0];
					string text = pkParts[1];
					string enterTitle = pkParts[2];
					PkLeftEvent = pkParts[3];
					string closeTitle = pkParts[4];
					AFUIManager.GetInstance().CloseAll();
					ConfirmWindowParam confirmParam = new ConfirmWindowParam();
					confirmParam.text = text;
					confirmParam.clickbutton = OnPKConfirmResult;
					confirmParam.windowTitle = windowTitle;
					confirmParam.enterTitle = enterTitle;
					confirmParam.closeTitle = closeTitle;
					MsgDispatch.SendMsg((uint)UIEvent.PUB_CONFIRM, confirmParam);
				} else if(talkMsg.Contains("<confirm_game>")) {
					talkMsg = talkMsg.Replace("<confirm_game>", string.Empty);
					JYLPanel.LoadJYLPanelParam jylParam = JYLPanel.MakeJYLPanelParam(talkParam, talkMsg);
					if(JYLPanel.Instance != null) {
						JYLPanel.Instance.AddMsg(jylParam);
					} else {
						JYLPanel.AddParam(jylParam);
						_GamePanelController.ShowJYLIcon();
					}
				}
			}
		}
	}

	void OnPKConfirmResult(bool result)
	{
		if(result) {
			_xmlDataParse.ParseLinkText(PkLeftEvent, string.Empty, false, PKSeed, false);
		}
	}

	void InsertTask(object param)
	{
		InterTask task = param as InterTask;
		string taskName = task.mName;
		if(taskName.Contains(" ")) {
			taskName = taskName.Substring(0, taskName.IndexOf(" "));
		}
		_xmlDataParse.GetTaskData(task.mShortDesp, taskName, task.mTaskID, task.mState, task.mParam_1, task.mParam_2, task.mParam_3, task.mParam_4, task.mFlags);
	}

	public void LeaveFBGuide()
	{
		if(littleMap.mLeaveButton != null && littleMap.mLeaveButton.activeSelf) {
			AFUIManager.GetInstance().Close("afmenu");
			littleMap.LeaveGuide = true;
			XmlDataParse.BeginPickUp = true;
			if(GuideTip.Instance == null) {
				GameObject guidePrefab = Resources.Load("GuideTips/GuideTips", typeof(GameObject)) as GameObject;
				GameObject guideGo = (GameObject)Instantiate(guidePrefab);
				guideGo.transform.parent = AfWindowMgr.Instance.transform;
				guideGo.transform.localScale = new Vector3(UICamera.mainCamera.orthographicSize, UICamera.mainCamera.orthographicSize, 1f);
				guideGo.transform.localPosition = Vector3.zero;
			}
			GuideTip.Instance.ShowGuide(littleMap.mLeaveButton.transform, "yuan", 100, 100, 2, littleMap.gameObject, "ClickLeaveButton", null, "点击离开副本", 10, 0, false);
		}
	}

	void processNameAdd(object param) {
		uint divId = (uint)param;
        lock (Global.mInterClient.mMap.mGhosts) {
        if (DisplayMap.mLayerMid != null && Global.mInterClient != null && Global.mInterClient.mMap.mGhosts.ContainsKey(divId.ToString()) && DisplayMap.mLayerMid.find_object(divId) != null) {
            DisplayMap.SetGhostName(Global.mInterClient.mMap.mGhosts[divId.ToString()], (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object(divId));             
        }
        }
	}
	
	void processNewFunction(object param) {
		Dictionary<string, object> msg = param as Dictionary<string, object>;
		int flag = (int)msg["flag"];
		string Icon = (string)msg["Icon"];
		switch (flag){
			case 1:
				switch (Icon){
					case "翅膀系统":
					case "坐骑系统":
					case "勋章系统":
						MsgDispatch.SendMsg((uint)UIEvent.SHOW_NEW_FUNCTION_TIPS_SPECIAL,Icon.Replace("系统",string.Empty));
						break;
					case "小飞鞋":
						DisplayMap.CouldUseFeiXie = true;
						break;
					default:
						break;
				}
				break;
			case 2:
				switch (Icon){
					case "小飞鞋":
						DisplayMap.CouldUseFeiXie = true;
						break;
					default:
						break;
				}				
				break;
			default:
				break;
		}
	}
	
	void OpenRevivalPanel(object param)
	{
		_GameCameraEffect.enabled = true;
		AFUIManager.GetInstance().Open("revivalpanel", WhoKillMe);
		IsDie = true;
		_UICamera.eventReceiverMask = 1<<12;
		_Camera.cullingMask = 1<<12;
	}
	
	void CloseRevivalPanel(object param)
	{
		_GameCameraEffect.enabled = false;
		WhoKillMe = string.Empty;
		AFUIManager.GetInstance().Close("revivalpanel");
		Resources.UnloadUnusedAssets();
		GC.Collect();
		IsDie = false;
		_UICamera.eventReceiverMask = 1 << 9;
		_Camera.cullingMask = 1 << 9;
	}

	void OpenLoginPanel(object param)
	{
		loadLogin(param);
	}

	void OpenLoading(object param)
	{
		AFUIManager.GetInstance().Open("loading", param, loadLoadingDone);
	}
	
	void BackLogin(object param)
	{
		bool flat = true;
		if(param != null ) {
			flat = (bool)param;
		}
		BackToLogin(flat);
		_ChatMessage.Clear();
		AFUIManager.GetInstance().Close("equiptipspanel");
		if(PowerAnimationObj != null ) {
			Destroy(PowerAnimationObj.gameObject);
		}
	}
	
	void BackSelectChar(object param)
	{
		BackToSelectChar();
		_ChatMessage.Clear();
		if (activityTipsPanel != null) {
			ActivityTips tmp_script = activityTipsPanel.GetComponent<ActivityTips>();
			tmp_script.CloseActivity(true);
		}
		AFUIManager.GetInstance().Close("equiptipspanel");
		if(PowerAnimationObj != null ) {
			Destroy(PowerAnimationObj.gameObject);
		}
	}
	
	void ChangeMap(object param)
	{
		if (activityTipsPanel != null) {
			ActivityTips tmp_script = activityTipsPanel.GetComponent<ActivityTips>();
			tmp_script.CloseActivity(true);
		}
		AFUIManager.GetInstance().Close("equiptipspanel");
		FunPreNotice.Refresh();
	}

	void OnShowConnectAgainTips(object param)
	{
		AFUIManager.GetInstance().Open("loading", param, loadConnectAgainTips);
	}

	void OnConnectAgainTips(object param)
	{
		ShowConnectAgainTips();
	}
	
	void ShowFCM(object param)
	{
		mChinaLimitTipsLab.text = (string)param;
		SetDepth(FCM, 50);
		FCM.SetActive(true);
	}

	void QuitFCM(object param)
	{
		FCM.SetActive(false);
	}

	void OnTabTarget(object param)
	{
		_DisplayGround.ChangeRangeTarget((int)param);
	}

    void OnShowNewFunctionSpecial(object param)
    {
		if(GuideTip.Instance != null){
			GuideTip.DelayNewFunctionParam = (string)param;
			return;
		}
		GuideTip.DelayNewFunctionParam = string.Empty;
		AFUIManager.GetInstance().Open("newfunctiontipsspecial", param);
        
	}

	private void OnFunPreNotice(object param)
	{
		FunPreNotice.Initialze();
	}

	void OnGetUseId(object param)
	{
		DisplayMap.mLoginName = m_Recieve.uid;
		mBgState = BgState.STATE_LOGIN;
		AFUIManager.GetInstance().Open("bgpanel", param, loadBgPanel);
	}

	void Update()
	{
		UpdateVIPTime();
		if (startChange) {
			Change_time += Time.deltaTime;
			if (Change_time >= 0.02f) {
				if ( DisplayMap.ChangeCameraParam > UICamera.mainCamera.orthographicSize )
				{
					#if UNITY_WEBPLAYER || UNITY_DESKTOP
					UICamera.mainCamera.orthographicSize += 0.03f;
					#else
					UICamera.mainCamera.orthographicSize += 0.01f;
					#endif
					Change_time = 0f;
					if(UICamera.mainCamera.orthographicSize >= DisplayMap.ChangeCameraParam){
						UICamera.mainCamera.orthographicSize = DisplayMap.ChangeCameraParam;
						AfWindowMgr.Instance.SetScaleSize(DisplayMap.ChangeCameraParam);
						startChange = false;
					}
				} else {
					#if UNITY_WEBPLAYER || UNITY_DESKTOP
					UICamera.mainCamera.orthographicSize -= 0.03f;
					#else
					UICamera.mainCamera.orthographicSize -= 0.01f;
					#endif
					Change_time = 0f;
					if(UICamera.mainCamera.orthographicSize <= DisplayMap.ChangeCameraParam){
						UICamera.mainCamera.orthographicSize = DisplayMap.ChangeCameraParam;
						AfWindowMgr.Instance.SetScaleSize(DisplayMap.ChangeCameraParam);
						startChange = false;
					}
				}
			}
			//游戏重新加载后zoomInOut属性就不起作用了，暂时做强制更新
			AFEngine.MsgDispatch.SendMsg((uint)InterRecEvent.INTER_UPDATE_POSITION);
		}
	}

	#region NPC对话小窗口
	void NpcTalkWindow(object param) {
		Dictionary<object,object> AFParam = (Dictionary<object,object>)param;
		switch ((int)AFParam[ "windowid" ]) {
			//破境
			case 1:
				AFUIManager.GetInstance().Open("dungeonspanel",param);
				break;
			case 3:
				AFUIManager.GetInstance().Open("toastpanel",param);
				break;
			
			case 5:
				int Ptalkid = (int)AFParam["talkid"];
				switch (Ptalkid) {
				case 1:
					DisplayMap.SetGhostName(Global.mInterClient.mMainCharacter,DisplayMap.mTarget);
					break;
				default:
					break;
				}	
				break;
				
			//元神殿
			case 8:
				FullShieldWindowMsg yuanshendian = new FullShieldWindowMsg("元神殿堂",null,param);
				AFUIManager.GetInstance().Open("afmenu", yuanshendian);
				break;
			case 40:
				int Bngtalkid = (int)AFParam["talkid"];
				switch (Bngtalkid) {
				case 0:
					FullShieldWindowMsg BngHuoDong = new FullShieldWindowMsg("限时活动",null,param);
					AFUIManager.GetInstance().Open("afmenu", BngHuoDong);
					break;
			
				default:
					break;
				}
				break;
			case 41:
				int Alktalkid = (int)AFParam["talkid"];
				switch (Alktalkid) {
				case 2:
					string[] tmp_string = ((string)AFParam["msg"]).Split(new char[]{'?'},StringSplitOptions.RemoveEmptyEntries);
					if(tmp_string[0] == "1"){
						//一键寻路退出
						LittleMap.OffDeadTime = 0;	
						littleMap.SetActivityParam();
					}
					break;
				case 3:
					string[] _msgstr = ((string)AFParam["msg"]).Split(new char[]{'?'},StringSplitOptions.RemoveEmptyEntries);
					_msgstr = _msgstr[0].Split(new char[]{';'},StringSplitOptions.RemoveEmptyEntries);
					string[] tep_string = _msgstr[0].Split(new char[]{'#'},StringSplitOptions.RemoveEmptyEntries);
					int time = int.Parse(tep_string[1]);
					if(LittleMap.OffDeadTime == 0){
						time -= Global.mInterClient.mMainCharacter.mLoadtime;
						LittleMap.OffDeadTime = time;
					}else{
						time = LittleMap.OffDeadTime;
					}				
					if(LittleMap.OffDeadTime > 0){
						CancelInvoke("ReduceOfftime");
						InvokeRepeating("ReduceOfftime",1f,1f);
					}
					FullShieldWindowMsg LiXianJinYan = new FullShieldWindowMsg("离线经验",null,null);
					AFUIManager.GetInstance().Open("afmenu", LiXianJinYan);
					break;
				default:
					break;
				}
				break;
			
			//副本
			case 61:
				int talkid = (int)AFParam ["talkid"];
				switch (talkid) {
				case 0:
					AFUIManager.GetInstance().Close("afmenu");
					if (DisplayMap.mTarget != null) {
						DisplayMap.mTarget.StopMove();
					}
					DisplayMap.mIsDoTask = false;
					DisplayMap.mIsDoingTask = false;
					DisplayMap.mIsCrossAuto = false;
					DisplayMap.mAutoFightState = 0;
					XmlDataParse.BeginPickUp = true;
					AFUIManager.GetInstance().Open("fbstatistics", AFParam["msg"]);
					MsgDispatch.SendMsg((uint)UIEvent.MINI_TASK, 7);
					break;
				case 10:
					AFUIManager.GetInstance().Close("fbstatistics");
					break;
					
				default:
					break;
				}
				break;
			
			//好友
			case 63:
				AFUIManager.GetInstance().Open("onekeyaddfriendspanel",AFParam);
				break;
				
			//设置功能开启版本等级
			case 65:
				int _talkid = (int)AFParam["talkid"];
				switch (_talkid) {
				case 0:
					CheckFunVer(((string)AFParam["msg"]).Split('?')[0]);
					break;
				case 1:
					SetFunVer(((string)AFParam["msg"]).Split('?')[0]);
					break;
				}
				break;

			//购买
			case 69:
				int buytalkid = (int)AFParam["talkid"];
				switch (buytalkid) {
				case 0:
					GameObject BuyPlugsPrefab =  (GameObject)GameObject.Instantiate( Resources.Load("GameController/Prefab/BuyVIPPanel/BuyPanel",typeof(GameObject)) as GameObject);
					BuyPlugsPrefab.transform.parent = Windows.transform;
					BuyPlugsPrefab.transform.localPosition = Vector3.zero;
					BuyPlugsPrefab.transform.localScale = Vector3.one;
					BuyPlugs _buyPlugs = BuyPlugsPrefab.GetComponent<BuyPlugs>();
					_buyPlugs.SetID((string)AFParam["msg"]);
					break;
				default:
					break;
				}
				break;

			//奖励
			case 111:
				if((int)AFParam["talkid"] >= 1000) {
					FBTaskPanel.Instance.HandleParam(AFParam);
				} else if((int)AFParam["talkid"] == 500) {
					ItemRecommendPanel.HandleParam(AFParam);
				}  else {
					UniversalFBTip.HandleParam(AFParam);
				}
				break;
			case 2000:
				WhoKillMe = (string)AFParam["msg"];
				break;
			default:
				break;
		}
	}

	void ReduceOfftime(){
		LittleMap.OffDeadTime -= 1;
		if(LittleMap.OffDeadTime <= 0){
			LittleMap.OffDeadTime = 0;
			CancelInvoke("ReduceOfftime");
		}
	}

	void CheckFunVer(string msg){
		int tmp_ver = 1;
		int tmp_int = 1;
		string tmp_string = string.Empty;
		if(PlayerPrefs.HasKey("FunctionLevel")){
			string tmp_temp = PlayerPrefs.GetString("FunctionLevel");
			int.TryParse(tmp_temp.Split('#')[0],out tmp_ver);
			tmp_string = tmp_temp.Split('#')[1];
		}else{
			TextAsset _txt = Resources.Load("FunctionLevel/FunLevel",typeof(TextAsset)) as TextAsset;
			int.TryParse(_txt.text.Split('#')[0],out tmp_ver);
			tmp_string = _txt.text.Split('#')[1];
		}
		int.TryParse(msg,out tmp_int);
		//保存数据
		if(tmp_ver >= tmp_int)	{
			string[] tmp_Array = tmp_string.Split(';');
			for (int i = 0; i < tmp_Array.Length; i++){
				if(!string.IsNullOrEmpty(tmp_Array[i])){
					string tmp_Function = tmp_Array[i].Split('_')[0];
					int tmp_Level = 1;
					int.TryParse(tmp_Array[i].Split('_')[1], out tmp_Level);
					DisplayGround.SetFunctionLevel(tmp_Function,tmp_Level);
				}
			}
		}else{
			//请求全部功能开启等级
			Global.mInterClient.IconTalk("FunctionLevel",string.Empty,"101");
		}
	
	}
	
	void SetFunVer(string msg){
		string[] tmp_Array = msg.Split('#')[1].Split(';');
		for (int i = 0; i < tmp_Array.Length; i++){
			if(!string.IsNullOrEmpty(tmp_Array[i])){
				string tmp_Function = tmp_Array[i].Split('_')[0];
				int tmp_Level = 1;
				int.TryParse(tmp_Array[i].Split('_')[1], out tmp_Level);
				DisplayGround.SetFunctionLevel(tmp_Function,tmp_Level);
			}
		}
		PlayerPrefs.SetString("FunctionLevel",msg);
	}


	#endregion

	void UpdateVIPTime()
	{
		if(VIP.VIPTIME > 0 && Global.mInterClient != null && Global.mInterClient.mMainCharacter != null) {
			long nowTicks = DateTime.Now.ToUniversalTime().Ticks;
			VIP.VIPTIME = VIP.VIPTIMELIMIT - (int)((nowTicks - Global.LoginTime) / TimeSpan.TicksPerSecond) - Global.mInterClient.mMainCharacter.mLoadtime;
			if(VIP.VIPTIME < 1f) {
				Global.mInterClient.GetVipinfo(Global.mInterClient.mMainCharacter.mVip);
				VIP.VIPTIME--;
			}
		}
	}

	void DisconnectNet(object param)
	{
		startChange = false;
		UICamera.mainCamera.orthographicSize = 1f;
		if(DisplayMap.mTarget == null) {
			MsgDispatch.SendMsg((uint)UIEvent.OPEN_LOGINPANEL, null);
		} else {
			ShowConnectAgainTips();
		}
	}
	
	public void IsBackToLogin(bool is_backtologin) {
		if(!is_backtologin) {
			BackToLogin();
		} else {
			GoConnectAgain();
		}
	}

	private void ShowLoadingBar(int Type = 0, int Depth = 0)
	{
		if(loadController != null ) {
			SetDepth(loadController.gameObject, Depth,1);
			loadController.StartLoadProcess(Type);
		}
	}

	IEnumerator SessionClosed(object param) {
		yield return new WaitForSeconds(1f);
		string str = (string)param;
		if (!string.IsNullOrEmpty(str))
		{
			UnusualTipParam mparam = new UnusualTipParam();
			mparam.Type = (uint)InterRecEvent.SESSION_CLOSED;
			mparam.Tips = str;
		    MsgDispatch.SendMsg((uint)UIEvent.INTERENTER_TIPS, mparam);
		}
	}

	public void SetDepth(GameObject mPanel, int mDepth, int Type = 0)
	{
		if(mPanel == null)
			return ;
		UIPanel tmpPanel = mPanel.GetComponent<UIPanel>();
		if(tmpPanel != null ) {
			tmpPanel.depth = mDepth;
			if(Type == 1) {
				tmpPanel.renderQueue = UIPanel.RenderQueue.StartAt;
				tmpPanel.startingRenderQueue = DefaultRQ+mDepth;
			} else {
				tmpPanel.renderQueue = UIPanel.RenderQueue.Automatic;
			}
			if(mPanel == FCM) {
				if(AfWindowMgr.Instance.isOpen("角色", "属性")) {
					tmpPanel.sortingOrder = 3;
				}
			}
		}
	}

	void ShowLeftTaskPanel(bool show)
	{
		LeftTaskPanel.SetActive(show);
		_MiniTaskController.mTaskShoufangButton.gameObject.SetActive(show);
	}

	//显示加载的图标等待
	public void ShowLoadingTip(int depth = 5, Vector3 localPosition = new Vector3()) {
		JiaZai.SetActive(true);
		JiaZai.GetComponent<UIPanel>().depth = depth;
		JiaZai.transform.localPosition = localPosition;
	}

	public void HideLoadingTip() {
		if (!JiaZai.activeSelf) {
			return;
		}
		JiaZai.SetActive(false);
		JiaZai.transform.localPosition = new Vector3();
	}

	public void InGame()
	{
		_GamePanelController.gameObject.SetActive(true);
		BuffController.Instance.transform.parent = LeftPanel.transform.parent;
		BuffController.Instance.transform.localPosition = new Vector3(170, -9, 0f);

		_ChatMessage.gameObject.SetActive(true);
		littleMap.gameObject.SetActive(true);

		mMainPanel.alpha = 0.001f;

		CancelInvoke("ShowNetStateTip");
		Invoke("ShowNetStateTip",13f);
	}

	void ShowNetStateTip()
	{
		GameObject NetTip = Resources.Load("Login/NetStateTip",typeof(GameObject)) as GameObject;
		GameObject tmp_NetTip = (GameObject)Instantiate(NetTip);
		tmp_NetTip.transform.parent = Login;
		tmp_NetTip.transform.localScale = Vector3.one;
		tmp_NetTip.transform.localPosition = new Vector3(0, Global.mRTAnchor.transform.localPosition.y, 0);
	}

	private void ClearEventTrigger()
	{
		if (NewFunctionNoticeController.Instance != null)
			NewFunctionNoticeController.Instance.ClearAll();
		MsgDispatch.SendMsg((uint)UIEvent.MINI_TASK, 5);
	}

	private void BackToLogin(bool shouldCallLogin=true)
	{
		ResetGameData();
		if (AFUIManager.GetInstance() != null)
		{
		    AFUIManager.GetInstance().Close("newfunctiontipsspecial");
		    AFUIManager.GetInstance().Close("afmenu");
		}
		
		_DisplayGround.CancelInvoke("CloseLoading");

		startChange = false;
		UICamera.mainCamera.orthographicSize = 1f;

		MsgDispatch.SendMsg((uint)UIEvent.CLOSE_VERSIONPANEL, null, true);
		GameMsgReceive.ClearAttackEffectList();
		ClearEventTrigger();
		
		mBackState = BackStateFromGame.BACK_STATE_LOGIN;
		mBgState = BgState.STATE_LOGIN;
		MsgDispatch.SendMsg((uint)UIEvent.CLOSE_REVIVAL_PANEL, null);
		if (mDisposeFlag != null) {
			mDisposeFlag.Clear();
			mDisposeFlag = null;
		}
		
		_tenLoopSound.GetComponent<AudioSource>().Stop (); //轮流等待音乐
		CleanLoginData();
		
		if (mIsGameBack) {
			mIsGameBack = false;
			if(shouldCallLogin)
				m_Recieve.SwitchAccount();
		} 
	}

	private void CleanLoginData()
	{
		GameMsgReceive.ClearAttackEffectList();
		mIsGameBack = true;
		OplayerS.OpenOtherPlayer(false, true);
		if (DisplayMap.mVDDPreLoader != null) {
			DisplayMap.mVDDPreLoader.DestroyTheEnd();
			DisplayMap.mVDDPreLoader = null;
		}
		if (DisplayMap.mTarget != null) {
			DisplayMap.mTarget.StopMove();
			DisplayMap.mTarget.AttackTarget = null;
			DisplayMap.mTarget.DestroyTheEnd(true);
			Destroy(DisplayMap.mTarget.gameObject);
		}
		
		XmlDataParse.BeginPickUp = false;
		DisplayMap.mIsAutoLogin = false;
		DisplayMap.CleanData(true);
		DisplayMap.DestroyTheEnd(true);
		DisplayMap.mContinuFindRoud = string.Empty;
		_gameMsgReceive.MeetList.Clear();
		if (ItemTipPanel.Instance != null && ItemTipPanel.Instance.gameObject.activeSelf) {
			ItemTipPanel.Instance.gameObject.SetActive(false);
		}
        littleMap.gameObject.SetActive(false);
		XmlDataParse.mIsFirstOpenTask = true;
		Global.ReplaceWelcomeName = true;
		Global.DetectCacheParam = string.Empty;
		MsgDispatch.SendMsg((uint)UIEvent.MINI_TASK, 6);
	}

	private void BackToSelectChar()
	{
		ResetGameData();
		if (AFUIManager.GetInstance() != null)
		{
		    AFUIManager.GetInstance().Close("afmenu");
		}

		startChange = false;
		UICamera.mainCamera.orthographicSize = 1f;

		MsgDispatch.SendMsg((uint)UIEvent.CLOSE_VERSIONPANEL, null, true);
		GameMsgReceive.ClearAttackEffectList();
		ClearEventTrigger();
		
		mBackState = BackStateFromGame.BACK_STATE_SELECTCHAR;
		mBgState = BgState.STATE_SELECTCHAR;
		MsgDispatch.SendMsg((uint)UIEvent.OPEN_LOADING);
		MsgDispatch.SendMsg((uint)UIEvent.CLOSE_REVIVAL_PANEL);
		if (mDisposeFlag != null) {
			mDisposeFlag.Clear();
			mDisposeFlag = null;
		}
		
		_tenLoopSound.GetComponent<AudioSource>().Stop(); //轮流等待音乐
	}

	private void CleanSelectCharData()
	{
		ResetGameData();
		GameCameraEffect.InMap();
		GameMsgReceive.ClearAttackEffectList();
		OplayerS.OpenOtherPlayer(false, true);
		if (DisplayMap.mVDDPreLoader != null) {
			DisplayMap.mVDDPreLoader.DestroyTheEnd();
			DisplayMap.mVDDPreLoader = null;
		}
		if (DisplayMap.mTarget != null) {
			DisplayMap.mTarget.StopMove();
			DisplayMap.mTarget.AttackTarget = null;
			DisplayMap.mTarget.DestroyTheEnd(true);
			Destroy(DisplayMap.mTarget.gameObject);
		}
		XmlDataParse.BeginPickUp = false;
		_gameMsgReceive.MeetList.Clear();
        littleMap.gameObject.SetActive(false);
		MsgDispatch.SendMsg((uint)UIEvent.CLOSE_TOP_PANEL);
		MsgDispatch.SendMsg((uint)UIEvent.MINI_TASK, 6);
		XmlDataParse.mIsFirstOpenTask = true;
		Global.ReplaceWelcomeName = true;
		Global.DetectCacheParam = string.Empty;
	}
	
	private void ShowNoNetworkTips(object param)
	{
		if (Global.mInterClient != null) {
			Global.mInterClient.DestroyTheEnd();
			Global.mInterClient.fdispatchmsg -= MsgDispatch.SendMsg;
			Global.mInterClient = null;
		}
		mBgState = BgState.STATE_NONETWORKTIPS;
		startChange = false;
		UICamera.mainCamera.orthographicSize = 1f;

		MsgDispatch.SendMsg((uint)UIEvent.CLOSE_VERSIONPANEL, null, true);

		DisplayMap.ChangeMapLoading = false;

		_tenLoopSound.GetComponent<AudioSource>().Stop();//轮流等待音乐
		PlayDengLuSound();

		OplayerS.OpenOtherPlayer(false, true);
		if (DisplayMap.mVDDPreLoader != null) {
			DisplayMap.mVDDPreLoader.DestroyTheEnd();
			DisplayMap.mVDDPreLoader = null;
		}
	}

	private void ShowConnectAgainTips()
	{
		startChange = false;
		UICamera.mainCamera.orthographicSize = 1f;
		MsgDispatch.SendMsg((uint)UIEvent.CLOSE_VERSIONPANEL, null, true);
		m_Recieve.isSessionValid();
	}
	
	private void GoConnectAgain()
	{
		ClearEventTrigger();
		if (AFUIManager.GetInstance() != null)
		{
            AFUIManager.GetInstance().Close("afmenu");
		}

		DisplayMap.mIsAutoLogin = true;
		mBackState = BackStateFromGame.BACK_STATE_CONNECTAGAIN;
		MsgDispatch.SendMsg((uint)UIEvent.CLOSE_REVIVAL_PANEL);
		CleanConnectAgainData();

		_tenLoopSound.GetComponent<AudioSource>().Stop ();//轮流等待音乐
		PlayDengLuSound();
	}

	private void CleanConnectAgainData()
	{
		ResetGameData();
		MsgDispatch.SendMsg((uint)UIEvent.SHOW_CONNECTAGAIN_TIPS);
		if (DisplayMap.mTarget != null) {
			DisplayMap.mTarget.DestroyTheEnd(true);
			Destroy(DisplayMap.mTarget.gameObject);
		}
		littleMap.gameObject.SetActive(false);
		MsgDispatch.SendMsg((uint)UIEvent.MINI_TASK, 6);
		Global.ReplaceWelcomeName = true;
		Global.DetectCacheParam = string.Empty;
		DisplayMap.mContinuFindRoud = string.Empty;
	}

	private void ResetGameData()
	{
		ClearEventTrigger();
		if (AFUIManager.GetInstance() != null)
		{
			AFUIManager.GetInstance().Close("newfunctiontipsspecial");
            AFUIManager.GetInstance().Close("afmenu");
            AFUIManager.GetInstance().CloseAll();
        }
        RedPointTipsData.Clear();
		MsgDispatch.SendMsg((uint)UIEvent.PUSH_OPEN_BGPANEL);
		
		if (DisplayMap.mTarget != null) {
			DisplayMap.mTarget.StopMove();
			DisplayMap.mTarget.AttackTarget = null;
			DisplayMap.mTarget.DestroyTheEnd(true);
			Destroy(DisplayMap.mTarget.gameObject);
		}
		_DisplayGround.isingame = false;
		ShowLeftTaskPanel(true);
		DisplayGround.FunctionLevel.Clear();
		if (Global.mInterClient != null) {
			Global.mInterClient.DestroyTheEnd();
		}
		DisplayMap.ChangeMapLoading = false;
		DisplayMap.mIsCrossAuto = false;
		DisplayMap.mUpdatePos = false;
		DisplayMap.mIsOutHookPoint = false;
		DisplayMap.mLastFindTargetID = 0;
		DisplayMap.mLastFindTargetName = string.Empty;
		DisplayMap.mContinuFindRoud = string.Empty;
		DisplayMap.mIsPickUpItem = false;
		DisplayMap.mStartFindTarget = false;
		DisplayMap.mLastTarget = string.Empty;
		DisplayMap.initflag = false;
		DisplayMap.mFlyToFight = false;

		DisplayMap.mOneSkill = 0;
		DisplayMap.mIsDoTask = false;
		DisplayMap.CouldUseFeiXie = false;
		DisplayMap.ShowJHM = false;
		_ChatMessage.SkillTips.Clear();
		_ChatMessage.IsShowSkillTip = false;
		HDTS.RecPKHDTS = true;

		SetDepth(JiaZai, 5);
		ChatMessage.isChangItem = false;
		
		if(LeftTopController.Instance != null) {
			LeftTopController.Instance.ClearCritText();
		}

		GameCameraEffect.DestroyMapLoading();

		MsgDispatch.SendMsg((uint)UIEvent.INGAME_RETURN,false);

		DisplayMap.CleanData(false);
		DisplayMap.DestroyTheEnd(false);

		if (GuideTip.Instance != null) {
			GuideTip.Instance.CloseGuide(false);
		}
		if (ConfirmWindow.Instance != null && ConfirmWindow.Instance.mContent.activeSelf) {
			ConfirmWindow.Instance.mContent.SetActive(false);
		}
		if (ItemTipPanel.Instance != null && ItemTipPanel.Instance.gameObject.activeSelf) {
			ItemTipPanel.Instance.gameObject.SetActive(false);
		}
		if (!littleMap.ShowRightTop) {
			littleMap.PickUpMapPanel(false);
		}

		XmlDataParse.mIsFirstOpenTask = true;
		XmlDataParse.BeginPickUp = false;

		mMainPanel.alpha = 0.001f;
		DisplayMap.mTmzcState = string.Empty;
		_GamePanelController.CloseRedShine();
		_xmlDataParse.CleanData();
		AddMainPanelAlpha = false;
		_ChatMessage.gameObject.SetActive(false);
		_GamePanelController.gameObject.SetActive(false);
		littleMap.CancelTips();
		littleMap.ReSetIconPos(); //换地页面handleMonsterPanel
		if(HDTSController.Instance != null) {
			HDTSController.Instance.ClearClose();
		}
		_ChatMessage.ItemList.Clear(); //换地清理道具
		
		_gameMsgReceive.CleanPlayerItem();

		_gameMsgReceive._hookController.ReSetHookButton();
		_AutoActTip.HideAutoTips();
		
		if ( BuffController.Instance != null ) {
			BuffController.Instance.transform.parent = _GamePanelController.transform.parent;
			BuffController.Instance.RemoveAllBuffItem();
		}

		DisplayMap.mAutoFightState = 0;
		//回调
		MsgDispatch.SendMsg((uint)UIEvent.MISS_ROCTAGUIDECOMPLETE);
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}
}
