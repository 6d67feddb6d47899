/*
 * Holds the shared state of the current map scene in static fields: the camera focus, the block
 * and cover grids, the main character, the resource loaders, and the flags for auto pathing, auto
 * fighting and display options. entermap builds a scene: it reads the saved preferences once,
 * creates the layer and loaders, spawns the hero and starts loading the map, and TheInit later
 * attaches the parsed grids. GetBlockLogic combines the block grid with the objects on mLayerMid
 * into a movement cost. CrossAutoFindRoad, FindPointToGo, FindNpcPointHandle and
 * AutoCrossFindPoint use that cost to choose where the hero walks, and cross-map routes search
 * mMiniMapConn breadth-first. SetGhostName colours overhead names from InterGhost data, and
 * CleanData or DestroyTheEnd release the loaders and grids between maps.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using AFEngine;
using InterMsg;
using InterSource;

/// <summary>
/// Every member is static, so only one map scene exists at a time and all callers share the same
/// focus, grids and main character.
/// </summary>
public class DisplayMap
{
	//人物最后部件
	public const int mNPCLastClothID = 3005;
	public const int mPlayerLastWomanClothID = 1008;
	public const int mPlayerLastManClothID = 8;
	public const int mPlayerLastWeaponID = 40;
	public const int mPlayerLastWingID = 2;
	
	//常量
	public static int mWidth = 800;
	public static int mHeight = 480;
	public static int mHeightForLittleMap = 800;
	/// <summary>
	/// A 48x32 tile size also appears as literal multipliers in entermap and in Pixel2ScreenX/Y;
	/// those literals do not read these fields, so changing one does not change the other.
	/// </summary>
	public static int cellWidth = 48;
	public static int cellHeight = 32;
	public static string mMapName;
	/// <summary>
	/// Copied from the current map in entermap; when true, GetBlockLogic treats tiles holding
	/// monsters (mRunMonster) or players (mRunPlayer) as free instead of occupied.
	/// </summary>
	public static bool mRunMonster = false;
	public static bool mRunPlayer = false;
	//地形
	public static int mLogicWidth = 256;
	public static int mLogicHeight = 256;
	public static int mDefaultBlock = 0;
	//焦点
	public static int mFocusX = 0;
	public static int mFocusY = 0;
	public static int mRenderFocusX = 0;
	public static int mRenderFocusY = 0;
	//焦点目前坐标
	public static int mFocusLastStepX = 0;
	public static int mFocusLastStepY = 0;
	//焦点与目前坐标差异超过160能走完的时间
	public static int mFocusMoveTimeX = 160;
	public static int mFocusMoveTimeY = 240;
	//绘制时钟
	public static int mRenderTick = 0;
	public static  int mRenderCount = 0;
	public static int mRenderCountMax = 2;
	//绘制间距
	public static int mRenderGap = 0;
	//处理时间缓冲
	public static bool mWindowFocus = true;
	/// <summary>
	/// Must be assigned before the first entermap call, because entermap passes its mAnimLoader
	/// into every new NetLoaderAnimation.
	/// </summary>
	public static NetLoaderMaster netloaderM;
	public static NetLoaderVDD mVDDLoader;
	public static NetLoaderVDD mVDDPreLoader;
	public static NetLoaderAnimation mAnimLoader;
	public static DisplayAnim mMonsterDieAnimLoader;
	public static DisplayGround mGround;
	public static DisplayLayer mLayerMid;
	public static int mSceneCharactersNum = 0;
	public static float mScale = 1;
	//数据
	public static bool[,] mBlockData;
	public static int[,] mCoverData;
	//主角
	public static DisplayGameObjectMain mTarget;
	public static bool mRightDown = false;
	public static ToolsPlantLoader mPlantLoading;
	public static VDD mMapconnVDD;
	//寻路路径
	public static List<Vector2> mNpcMapLinePosList = new List<Vector2>();
	public static Vector3 mNpcEndPoint = new Vector3(0, 0, 0);
	public static string mNpcPosShowText = string.Empty;
	public static int mRunSoundID = 4003;
	public static int mWeather = 0;
	public static bool initflag = false;
	public static bool ChangeMapLoading = false;
	public static bool mShowOtherPlayer = true;
	public static bool mShowPlayerName = true;
	public static bool mIsFlyTo = false;
	public static bool mIsCrossAuto = false;
	public static bool mIsCollecting = false;
	public static int mAutoFightState = 0;
	public static bool mIsFightingMon = false;//发送自动战斗技能时需要设置的
	/// <summary>
	/// Stored only when a route leaves the current map, and included in the route key that
	/// CrossAutoFindRoad builds to detect a repeated search.
	/// </summary>
	public static int mWalk = 0;
	public static int mRundir=-1;
	public static string mNPCTalkTarget = string.Empty;
	public static uint mMonTarget = 0;
	public static string mLastFindMap = string.Empty;
	public static string mLastFindTargetName = string.Empty;
	public static uint mLastFindTargetID = 0;
	public static int mLastFindMapX = 0;
	public static int mLastFindMapY = 0;
	/// <summary>
	/// CrossAutoFindRoad clears this when the new route key differs; while it is non-empty and
	/// equal to the current key, the fly message with value 1 is not sent.
	/// </summary>
	public static string mContinuFindRoud = string.Empty;

	public static bool mStartAutoFight = false;
	public static bool mStartFindTarget = false;
	public static bool mOneAttack = false;
	public static int mOneSkill = 0;
	public static int mSkillState = 0;
	public static int mLastSkill = 0;
	public static int mDefaultKill = 0;
	public static bool PlayerHide = false;
	public static bool isStart = false;
	public static bool mIsDoTask = false;

	public static string mUIToNotice = string.Empty;
	public static bool mIsConnectAgain = false;
	public static string mLoginName = string.Empty;

	public static bool mIsAutoLogin = false;
	public static bool mIsDoingTask = false;
	public static bool mIsFirstInGame = false;
	
	//跨地图钩子
	public static Vector2 mHookPoint = new Vector2(0,0);
	public static bool mIsOutHookPoint = false;
	public static bool mIsDelayTalk = false;
	public static bool mIsStopDoingSth = false;
	//相机 Size 
	public static float ChangeCameraParam = 1.0f;

	//特殊状态下的战斗
	public static bool mFlyToFight = false;
	public static bool mFindAttackMonPos = false;
	public static int mFindAttackX = 0;
	public static int mFindAttackY = 0;
	
	public static string mLastTarget = string.Empty;
	public static bool mShowXunzhang = false;
	public static string mTmzcState = string.Empty;
	
	public static bool CouldUseFeiXie = false;
	public static int mDialogImgIndex = 0;
	
	//ui相机size
	private static float mUICameraSize;
	/// <summary>
	/// Every assignment broadcasts message 32794, even when the value is unchanged, so listeners
	/// can react to the new UI camera size.
	/// </summary>
	public static float UICameraSize {
		get {
			return mUICameraSize;
		}
		set {
			mUICameraSize = value;
			MsgDispatch.SendMsg(32794, null);
		}
	}
	//游戏相机 size
	public static float GameCameraSize;


	/// <summary>
	/// Hero is the prefab loaded by start and Game is the scene object found there; entermap
	/// instantiates Hero under Game and reads GameMsgReceive from Game, so start must run first.
	/// </summary>
	private static GameObject Hero;
	private static GameObject Game;

	//缓存
	public static tk2dSpriteCollectionData GameItem;
	public static NetLoaderMapData netLoader;
	//游戏区
	public static string mGameArea = string.Empty;
	//表现模式类型 限制技能只能放一次
	public static int mMallState = 0;//0显示战士 1显示魔法师  2显示道士 -1显示NPC
	public const int MALL_STATE_GOLD = 0;
	public const int MALL_STATE_GUILD = 2;
	public const int MALL_STATE_NPC = 1;
	/// <summary>
	/// Mirrors the cell size constants of DisplayGround at compile time.
	/// </summary>
	public const int gridPixelWidth = DisplayGround.mCellWidth;
	public const int gridPixelHeight = DisplayGround.mCellHeight;
	public enum SKILL_PHASE { SKILL_NONE, SKILL_TARGET, SKILL_WAITTING }
	public enum EAutoFightState { E_NONE, E_FINDROAD, E_ATTACK }

	public static bool mUseNPCLast = false;
	public static bool mUsePlayerLast = false;
	public static bool mHideWing = false;
	//地气级别
	public static int mAllActivityLevelPoint = 0;
	public static int mMaxActivityLevelPoint = 0;

	public static bool mLevelFlag = true;
	public static bool mBlueEffectFlag  = false;
	public static bool mPurpleEffectFlag  = false;
	public static bool mOrangeEffectFlag  = false;
	public static bool mGoldenEffectFlag  = false;
	public static bool mRedEffectFlag  = false;
	//拾取玩家的特效
	public static bool mPickUpWhite = false;
	public static bool mPickUpBlue = false;
	public static bool mPickUpPurple = false;
	public static bool mPickUpGolden = false;
	public static bool mPickUpOrange = false;
	public static bool mPickUpRed = false;

	public static bool mUpdatePos = false;
	public static bool mIsPickUpItem = false;
	public static uint mPickUpItemID = 0;

	//显玩家个数
	public static int mShowPlayerNum = -1;
	//服务器名称
	public static string mServerName = string.Empty;
	//服务器id
	public static string mServerId = string.Empty;

	//联盟战相关
	public static bool mUseSkillNowFlag = false;
	public static bool ShowJHM = false;
	public static int HCorZYZ = 0;
	
	/// <summary>
	/// Runs once per session, triggered from entermap through isStart. Each effect and pickup flag
	/// is true when its key is missing or stored as 1, and a missing key is written back as 1; any
	/// other stored value gives false. The pickUp_Yellow key drives mPickUpGolden.
	/// </summary>
	private static void start()
	{
		//地图特效
		if(!PlayerPrefs.HasKey("blue_effect_flag") || PlayerPrefs.GetInt("blue_effect_flag") == 1)
		{
			PlayerPrefs.SetInt ("blue_effect_flag", 1);
			mBlueEffectFlag = true;
		}else{
			mBlueEffectFlag = false;
		}
		if(!PlayerPrefs.HasKey("purple_effect_flag") || PlayerPrefs.GetInt("purple_effect_flag") == 1)
		{
			PlayerPrefs.SetInt ("purple_effect_flag", 1);
			mPurpleEffectFlag = true;
		}else{
			mPurpleEffectFlag = false;
		}
		if(!PlayerPrefs.HasKey("orange_effect_flag") || PlayerPrefs.GetInt("orange_effect_flag") == 1)
		{
			PlayerPrefs.SetInt ("orange_effect_flag", 1);
			mOrangeEffectFlag = true;
		}else{
			mOrangeEffectFlag = false;
		}
		if(!PlayerPrefs.HasKey("golden_effect_flag") || PlayerPrefs.GetInt("golden_effect_flag") == 1)
		{
			PlayerPrefs.SetInt ("golden_effect_flag", 1);
			mGoldenEffectFlag = true;
		}else{
			mGoldenEffectFlag = false;
		}
		if(!PlayerPrefs.HasKey("red_effect_flag") || PlayerPrefs.GetInt("red_effect_flag") == 1)
		{
			PlayerPrefs.SetInt ("red_effect_flag", 1);
			mRedEffectFlag = true;
		}else{
			mRedEffectFlag = false;
		}


		//拾取信息
		if(!PlayerPrefs.HasKey("pickUp_White") || PlayerPrefs.GetInt("pickUp_White") == 1)
		{
			PlayerPrefs.SetInt ("pickUp_White", 1);
			mPickUpWhite = true;
		}else{
			mPickUpWhite = false;
		}
		if(!PlayerPrefs.HasKey("pickUp_Blue") || PlayerPrefs.GetInt("pickUp_Blue") == 1)
		{
			PlayerPrefs.SetInt ("pickUp_Blue", 1);
			mPickUpBlue = true;
		}else{
			mPickUpBlue = false;
		}
		if(!PlayerPrefs.HasKey("pickUp_Purple") || PlayerPrefs.GetInt("pickUp_Purple") == 1)
		{
			PlayerPrefs.SetInt ("pickUp_Purple", 1);
			mPickUpPurple = true;
		}else{
			mPickUpPurple = false;
		}
		if(!PlayerPrefs.HasKey("pickUp_Yellow") || PlayerPrefs.GetInt("pickUp_Yellow") == 1)
		{
			PlayerPrefs.SetInt ("pickUp_Yellow", 1);
			mPickUpGolden = true;
		}else{
			mPickUpGolden = false;
		}
		if(!PlayerPrefs.HasKey("pickUp_Orange") || PlayerPrefs.GetInt("pickUp_Orange") == 1)
		{
			PlayerPrefs.SetInt ("pickUp_Orange", 1);
			mPickUpOrange = true;
		}else{
			mPickUpOrange = false;
		}
		if(!PlayerPrefs.HasKey("pickUp_Red") || PlayerPrefs.GetInt("pickUp_Red") == 1)
		{
			PlayerPrefs.SetInt ("pickUp_Red", 1);
			mPickUpRed = true;
		}else{
			mPickUpRed = false;
		}


		// The mapping here is inverted: a missing or 1 Performance_flag writes 0 to the four
		// dependent keys and clears their fields. Any other value rewrites Performance_flag as 0
		// and sets the four keys and fields to 1 and true.
		if (!PlayerPrefs.HasKey("Performance_flag") || PlayerPrefs.GetInt("Performance_flag") == 1) {
			PlayerPrefs.SetInt ("Performance_flag", 1);
			PlayerPrefs.SetInt ("level_flag", 0);
			mLevelFlag = false;

			PlayerPrefs.SetInt ("oneNPC_flag", 0);
			mUseNPCLast = false;
			PlayerPrefs.SetInt ("onePlayer_flag", 0);
			mUsePlayerLast = false;
			PlayerPrefs.SetInt ("hideWing_flag", 0);
			mHideWing = false;
		} else {
			PlayerPrefs.SetInt ("Performance_flag", 0);
			PlayerPrefs.SetInt ("level_flag", 1);
			mLevelFlag = true;

			PlayerPrefs.SetInt ("oneNPC_flag", 1);
			mUseNPCLast = true;
			PlayerPrefs.SetInt ("onePlayer_flag", 1);
			mUsePlayerLast = true;
			PlayerPrefs.SetInt ("hideWing_flag", 1);
			mHideWing = true;
		}

		//玩家显示个数
		if(!PlayerPrefs.HasKey("show_player_num"))
		{
			// The first run stores 50 so later sessions read back the same default.
			PlayerPrefs.SetInt ("show_player_num", 50);
			mShowPlayerNum = 50;
		}else{
			mShowPlayerNum = PlayerPrefs.GetInt ("show_player_num");
		}


		// Set before the loads below so that entermap never reruns start, even if these lookups
		// fail.
		isStart = true;
		Hero = (GameObject)Resources.Load ("GameController/Player/Hero");
		Game = GameObject.Find ("Game");
	}
	
	/// <summary>
	/// Builds a full scene for map_name, with characterx and charactery in logic tiles. The order
	/// matters: preferences and prefabs first, then the loaders, the hero, the map data request,
	/// the character state, and finally the focus, initflag and the map-entered broadcast.
	/// </summary>
	public static void entermap(string map_name, int weather, int characterx, int charactery)
	{
		if (!isStart) {
			start();
		}
		mMapName = map_name;
		mWeather = weather;
		
		// A new middle layer is created on every call; nothing here removes objects from the
		// previous one.
		mLayerMid = new DisplayLayer();
		mLayerMid.TheInit();
		
		GameMsgReceive.ClearAttackEffectList();
		
		// The preloader is created only once, and neither CleanData nor DestroyTheEnd clears it.
		// The skill effects chosen by mJob 100, 101 or 102 therefore depend on the character's job
		// at the first map entry only; any other job preloads just the two shared entries below.
		if (mVDDPreLoader == null) {
			mVDDPreLoader = new NetLoaderVDD();
			mVDDPreLoader.TheInit(null);
			
			
			//加载技能
			if(Global.mInterClient.mMainCharacter.mJob == 100){
				mVDDPreLoader.LoadAF("e/103/1", true, null);
				mVDDPreLoader.LoadAF("e/104/1", true, null);
				mVDDPreLoader.LoadAF("e/105/1", true, null);
				mVDDPreLoader.LoadAF("e/106/1", true, null);
				mVDDPreLoader.LoadAF("e/107/1", true, null);
			}else if(Global.mInterClient.mMainCharacter.mJob == 101){
				mVDDPreLoader.LoadAF("e/405/1", true, null);
				mVDDPreLoader.LoadAF("e/405/2", true, null);
				mVDDPreLoader.LoadAF("e/408/1", true, null);
				mVDDPreLoader.LoadAF("e/409/1", true, null);
				mVDDPreLoader.LoadAF("e/409/2", true, null);
				mVDDPreLoader.LoadAF("e/412/1", true, null);
				mVDDPreLoader.LoadAF("e/412/2", true, null);
				mVDDPreLoader.LoadAF("e/414/1", true, null);
				mVDDPreLoader.LoadAF("e/414/2", true, null);
				mVDDPreLoader.LoadAF("e/411/1", true, null);
			}else if(Global.mInterClient.mMainCharacter.mJob == 102){
				mVDDPreLoader.LoadAF("e/503/1", true, null);
				mVDDPreLoader.LoadAF("e/503/2", true, null);
				mVDDPreLoader.LoadAF("e/504/2", true, null);
				mVDDPreLoader.LoadAF("e/504/3", true, null);
				mVDDPreLoader.LoadAF("e/508/1", true, null);
				mVDDPreLoader.LoadAF("e/508/2", true, null);
				mVDDPreLoader.LoadAF("e/509/1", true, null);
				mVDDPreLoader.LoadAF("e/509/2", true, null);
				mVDDPreLoader.LoadAF("e/514/1", true, null);
			}
			
			
			//血条和职业
			mVDDPreLoader.LoadVDDLocal("e/602/1", true, null);
			mVDDPreLoader.LoadVDDLocal("e/10000/0", true, null);
		}
		// Recreated after each cleanup and chained to the long-lived preloader.
		if (mVDDLoader == null) {
			mVDDLoader = new NetLoaderVDD();
			mVDDLoader.TheInit(mVDDPreLoader);
		}
		
		//预加载聊天表情
		if (Global.mInterClient.mMap.mMap_ID.Contains("bjxc")) {
			mVDDLoader.LoadVDDLocal("h/3030/0", false, null);
		}
		
		if (mPlantLoading == null) {
			mPlantLoading = Global.mUIReceive.GetComponent<UIMsgReceive>().mPlantLoad;
		}
		
		// A new animation loader is made on every entry. The monster death animation below is
		// reloaded only after CleanData has nulled it, because DestroyTheEnd leaves it in place.
		mAnimLoader = new NetLoaderAnimation();
		mAnimLoader.TheInit(mVDDLoader, netloaderM.mAnimLoader, netloaderM);
		if (mMonsterDieAnimLoader == null) {
			mMonsterDieAnimLoader = mAnimLoader.LoadAnim("e/10001/1");//怪物死亡特效，玩家死亡是e/10002
		}
		if (mGround == null) {
			mGround = Camera.main.GetComponent<DisplayGround>();
		}
		
		// Instantiates a fresh hero under Game and resets its scale to one, so any parent scale
		// does not change its size.
		mTarget = ((GameObject) MonoBehaviour.Instantiate(Hero)).GetComponent<DisplayGameObjectMain>();
		mTarget.gameObject.transform.parent = Game.transform;
		mTarget.gameObject.transform.localScale = Vector3.one;
		// Tile to pixel conversion at 48x32 per tile, e.g. tile (10,5) gives pixel (480,160); the
		// focus set later adds half a tile to reach the centre.
		mTarget.mPixelPositionX = characterx * 48;
		mTarget.mPixelPositionY = charactery * 32;
		
		
		// Starts loading the map file from the asset path; the block and cover grids arrive later
		// through TheInit.
		netLoader = new NetLoaderMapData();
		netLoader.Load (Global.ASSERT_PATH + "map/" + map_name);
		mRunMonster = Global.mInterClient.mMap.mRunMonster;
		mRunPlayer = Global.mInterClient.mMap.mRunPlayer;
		
		
		mTarget.mIsMain = true;
		mTarget.mObjectType = 0x3E7;
		mTarget.set_owner(mLayerMid);
		mTarget.mParam = Global.mInterClient.mMainCharacter.mID;
		mTarget.SetHP((Global.mInterClient.mMainCharacter).mHp, (Global.mInterClient.mMainCharacter).mMaxHp);
		mTarget.mLevel = (Global.mInterClient.mMainCharacter).mLevel;
		mTarget.mRebornLevel = (Global.mInterClient.mMainCharacter).mRebornLevel;
		mTarget.mEquipEffect = (Global.mInterClient.mMainCharacter).mEquipEffect;
		mTarget.mTeXiao = (Global.mInterClient.mMainCharacter).mTeXiao;
		//如果主玩家有vip
		bool tempV = VIP.VIPTIME > 0 ? true : false;
		mTarget.SetName((Global.mInterClient.mMainCharacter).mName, 0xffffff, tempV);
		mTarget.mIsMain = true;
		mTarget._gameMsgReceive = Game.GetComponent<GameMsgReceive>();
		mTarget.SetTargetRing(mTarget._gameMsgReceive.TargetRingObj);
		mTarget.CheckSetStarLevel();
		mTarget._gameMsgReceive.CheckParalysis(mTarget);
		mTarget._gameMsgReceive.CheckRingBuff();
		mTarget.mTextNameShow = true;
		mTarget.mGender = Global.mInterClient.mMainCharacter.mGender;

		//骑坐骑
		if(!PlayerPrefs.HasKey("LaunchedMountStatus_"+Global.mInterClient.mMainCharacter.mName)){
			PlayerPrefs.SetInt("LaunchedMountStatus_"+Global.mInterClient.mMainCharacter.mName, 1);
		}
		int tempMountState = PlayerPrefs.GetInt("LaunchedMountStatus_"+Global.mInterClient.mMainCharacter.mName);
		if(tempMountState == 0){
			mTarget.mMountClose = true;
		}else{
			mTarget.mMountClose = false;
		}
		// Slots 0 to 3 hold cloth, weapon, wing and mount, the same mapping RefreshGhostCloth
		// uses.
		mTarget.Dress(0, Global.mInterClient.mMainCharacter.mCloth);
		mTarget.Dress(1, Global.mInterClient.mMainCharacter.mWeapon);
		mTarget.Dress(2, Global.mInterClient.mMainCharacter.mWing);
		mTarget.Dress(3, Global.mInterClient.mMainCharacter.mMount);
		mTarget.set_position(characterx, charactery);
		mTarget.mPlayer.Direction = Global.mInterClient.mMainCharacter.mDir;
		mLayerMid.add_object(mTarget);
		if(Global.mInterClient.mMainCharacter.mName == GameMsgReceive.ZhanShenName){
			Global.mGameReceive.SendMessage("SetPlayerTitle", mTarget.mParam);
		}

		// Locks mGhosts as every other reader of it in this class does. If the hero's own ghost
		// entry has status key 0, the hero is flagged and message 16194 is sent with its id.
		lock (Global.mInterClient.mMap.mGhosts) {
			if (Global.mInterClient.mMap.mGhosts.ContainsKey(mTarget.mParam.ToString())) {
				InterGhost g = (InterGhost)Global.mInterClient.mMap.mGhosts[mTarget.mParam.ToString()];
				SetGhostName(g, mTarget);
				if (g.mStatus.ContainsKey(0)) {
					mTarget.mMofadunbegin = true;
					MsgDispatch.SendMsg(16194, mTarget.mParam);
				}
			}
		}
		// An HP of zero or less puts the hero straight into the dead state instead of refreshing
		// the bar.
		if (Global.mInterClient.mMainCharacter.mHp <= 0) {
			mTarget.dead();
		} else {
			mTarget.SetHP(Global.mInterClient.mMainCharacter.mHp, Global.mInterClient.mMainCharacter.mMaxHp);
		}
		// Only job 100 gets the walk speed-up, using the client-side parameter.
		if (Global.mInterClient.mMainCharacter.mJob == 100) {
			mTarget.SpeedUp = true;
			mTarget.SpeedUpParam = Global.mInterClient.mWalkSpeedWarriorClientParam;
		}
		// Centres the focus on the spawn tile: (characterx*48+24, charactery*32+16).
		mFocusX = characterx * 48 + 24;
		mFocusY = charactery * 32 + 16;
		
		
		// Set only after the hero is configured, before InitLoad and the NPC location setup that
		// follow.
		initflag = true;
		mTarget.InitLoad();
		
		ToolsAStar.SetupMapNpcLocations();
		
		
		MsgDispatch.SendMsg(32862, mMapName);
	}
	
	public static void DieMask()
	{
	}
	
	public static void ClearDieMask()
	{
	}
	
	public static void ResetSize()
	{
	}
	
	public static void BuildMask(int mask_type)
	{
	}
	
	/// <summary>
	/// Resizing only delegates to ResetSize.
	/// </summary>
	public static void processResize()
	{
		ResetSize();
	}
	
	public static void SetRenderGap(int i)
	{
	}
	
	/// <summary>
	/// Takes the grids and the default block value from the parsed map data; until this runs,
	/// GetBlockLogic returns mDefaultBlock for every tile.
	/// </summary>
	public static void TheInit(DisplayMapData mapdata)
	{
		mBlockData = mapdata.mBlockData;
		mDefaultBlock = mapdata.mDefaultBlock;
		mCoverData = mapdata.mCoverData;
	}
	
	public static void SetMapconnData(string desname, int x, int y)
	{
		mGround.CreateMapConn(desname, x, y);
	}
	
	/// <summary>
	/// Clears the auto fight, task and target-search state and stops the hero; needs mTarget to be
	/// set.
	/// </summary>
	public static void StopAction()
	{
		mStartAutoFight = false;
		mAutoFightState = 0;
		mIsDoTask = false;
		mIsDoingTask = false;

		mLastFindTargetName = string.Empty; 
		mLastFindTargetID = 0;
		mTarget.StopMove();
		mIsCrossAuto = false;

	}
	
	/// <summary>
	/// Runs a new A* search on the current block grid for each call, over the fixed 256x256 logic
	/// size, and returns whatever findPath yields once the searcher is destroyed.
	/// </summary>
	public static List<Vector2> FindRoad(Vector2 sp, Vector2 ep)
	{
		List<Vector2> arr = null;
		ToolsAStar aStar = new ToolsAStar();
		
		aStar.TheInit(mBlockData, mLogicWidth, mLogicHeight, sp, ep);
		arr = aStar.findPath();
		aStar.DestroyTheEnd();
		aStar = null;
		return arr;
	}
	
	/// <summary>
	/// Releases the per-map resources while keeping mGround and the hero: the ground map is
	/// cleared, and the loaders and grids are dropped. When gc_clean is true it also unloads unused
	/// assets and forces a full garbage collection, which is costly to call often.
	/// </summary>
	public static void CleanData(bool gc_clean = true)
	{
		FunPreNotice.Hide();
		//删除死亡动画
		if (mMonsterDieAnimLoader != null) {
			mMonsterDieAnimLoader.DestroyTheEnd();
			mMonsterDieAnimLoader = null;
		}
		//地图数据
		if (netLoader != null) {
			netLoader.DestroyTheEnd();
			netLoader = null;
		}
		if (mGround != null) {
			mGround.CleanMap();
		}
		if (mAnimLoader != null) {
			mAnimLoader.DestroyTheEnd();
			mAnimLoader = null;
		}
		
		//2014-05-21 释放相关缓存
		if (mVDDLoader != null) {
			mVDDLoader.DestroyTheEnd();
			mVDDLoader = null;
		}
		
		
		mBlockData = null;
		mCoverData = null;
		
		if (gc_clean) {
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}
	}
	
	/// <summary>
	/// Unlike CleanData, this nulls the hero and calls DestroyTheEnd on the ground but keeps the
	/// mGround reference, netLoader and the monster death animation. Neither method touches
	/// mVDDPreLoader or mLayerMid.
	/// </summary>
	public static void DestroyTheEnd(bool gc_clean = true)
	{
		mTarget = null;
		if (mGround != null) {
			mGround.DestroyTheEnd();
		}
		if (mAnimLoader != null) {
			mAnimLoader.DestroyTheEnd();
			mAnimLoader = null;
		}
		//2014-05-21 释放相关缓存
		if (mVDDLoader != null) {
			mVDDLoader.DestroyTheEnd();
			mVDDLoader = null;
		}
		
		//非cache，本身就是由netloadermaster来预载入，只需置空
		mBlockData = null;
		mCoverData = null;
		mMapconnVDD = null;
		
		if (gc_clean) {
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}
	}
	
	public static void processActivate()
	{
		mWindowFocus = true;
	}
	
	public static void processDeactivate()
	{
		mWindowFocus = false;
	}
	
	public static DisplayPixesObject MouseFocusObject {
		set {
		}
	}
	
	public static DisplayPixesObject MyHitTest(int x, int y)
	{
		return null;
	}
	
	/// <summary>
	/// Subtracts the render focus; negative pixel positions are shifted one more tile (48) left.
	/// With mRenderFocusX 100, x 10 gives -90 and x -10 gives -158. Screen2PixelX reverses only the
	/// non-negative case.
	/// </summary>
	public static int Pixel2ScreenX(int x)
	{
		if (x < 0) {
			return x - mRenderFocusX - 48;
		} else {
			return x - mRenderFocusX;
		}
	}
	
	/// <summary>
	/// Same rule on the vertical axis, with a 32 pixel extra shift for negative positions.
	/// </summary>
	public static int Pixel2ScreenY(int y)
	{
		if (y < 0) {
			return y - mRenderFocusY - 32;
		} else {
			return y - mRenderFocusY;
		}
	}
	
	public static int Screen2PixelX(int x)
	{
		return x + mRenderFocusX;
	}
	
	public static int Screen2PixelY(int y)
	{
		return y + mRenderFocusY;
	}
	
	/// <summary>
	/// Returns the cover value of a tile, or 0 when the tile is outside the grid or no cover grid
	/// is loaded.
	/// </summary>
	public static int GetAlphaLogic(int x, int y)
	{
		int result = 0;
		if (!IsValidLogic(x, y)) {
			return 0;
		}
		if (mCoverData != null) {
			result = mCoverData[x, y];
		}
		return result;
	}
	
	/// <summary>
	/// Can only mark a tile as blocked; nothing here clears a block once set.
	/// </summary>
	public static void SetBlockLogic(int x, int y)
	{
		if ((IsValidLogic(x, y)) && (mBlockData != null)) {
			mBlockData[x, y] = true;
		}
	}
	
	public static int GetBlockLogic(int x, int y)
	{
		return GetBlockLogic(x, y, true);
	}
	
	/// <summary>
	/// Returns the movement cost of a logic tile. Callers treat values above 100 as a wall and
	/// values from 1 to 100 as an occupied tile that the hero can enter only when mWalkThrow is
	/// set. checkobj controls whether objects standing on the tile count.
	/// </summary>
	public static int GetBlockLogic(int x, int y, bool checkobj)
	{
		int result = 0;
		if ((mBlockData != null) && (IsValidLogic(x, y))) {
			// A blocked grid cell always costs 1000, whatever object stands on it.
			if (mBlockData [x,y]) {
				result = 1000;
			} else if (Global.mInterClient != null && Global.mInterClient.mMap != null && mTarget != null) {
				if (Global.mInterClient.mMap.IsInSafeArea(x, y)) {
					result = 0;
				} else if (checkobj) {
					// Type 500 always occupies a tile; players (501) and monsters (502) occupy it
					// unless the map's run-through flag is set. Listed types and any other object
					// type leave the cost at 0.
					DisplayPixesObject obj = mLayerMid.find_object_position(x, y);
					if (obj != null) {
						switch (obj.mObjectType) {
						case 500:
							result = 1;
							break;
						case 501:
							//玩家
							if (mRunPlayer) {
								result = 0;
							} else {
								result = 1;
							}
							break;
						case 502:
							//怪
							if (mRunMonster) {
								result = 0;
							} else {
								result = 1;
							}
							break;
						case 503:
						case 504:
						case 505:
						case 507:
						case 999:
							result = 0;
							break;
						}
					} else {
						result = 0;
					}
				} else {
					result = 0;
				}
			} else {
				result = 1000;
			}
		} else {
			result = mDefaultBlock;
		}
		return result;
	}
	
	/// <summary>
	/// Accepts 0 &lt;= x &lt; mLogicWidth and 0 &lt;= y &lt; mLogicHeight, i.e. 0..255 at the
	/// defaults.
	/// </summary>
	public static bool IsValidLogic(int x, int y)
	{
		if ((x < 0) || (x >= mLogicWidth) || (y < 0) || (y >= mLogicHeight)) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Chooses the name text and colour for a ghost's display object from its type. For monsters
	/// the colour depends on the mTeXiao bit; for players it depends on the hero's attack mode, the
	/// PK value and guild war state. The final colour is also written back to g.mNameColor unless
	/// mCloth falls in [3300,3500).
	/// </summary>
	public static void SetGhostName(InterGhost g, DisplayObjectPlayer obj)
	{
		int name_color = 0xffffff;
		string tempName = g.mName;
		obj.mName = g.mName;
		
		if (g == null || obj == null) {
			return;
		}
		// Types 502 and 507 share the colour rule, but only 502 calls SetName, so a 507 keeps its
		// previous label and only records the colour.
		if (g.mType == 502 || g.mType == 507) {
			
			if(Global.CheckBinary(g.mTeXiao, 1)){
				name_color = 0xFF0000;
			}else{
				name_color = 0xFF9922;
			}
			
			
			
			
			if(g.mType == 502){
				//需要将tempName中的数字去掉
				string tName = tempName;
				// Removes every digit, then appends the level: "Wolf12" at level 30 becomes "Wolf
				// Lv30". A monster on the hero's own team is shown in 0xffffff instead.
				if(!string.IsNullOrEmpty(tName)){
					tName = tName.Replace("0", string.Empty);
					tName = tName.Replace("1", string.Empty);
					tName = tName.Replace("2", string.Empty);
					tName = tName.Replace("3", string.Empty);
					tName = tName.Replace("4", string.Empty);
					tName = tName.Replace("5", string.Empty);
					tName = tName.Replace("6", string.Empty);
					tName = tName.Replace("7", string.Empty);
					tName = tName.Replace("8", string.Empty);
					tName = tName.Replace("9", string.Empty);
				}
				//判断是否是自己的组队怪 如果是自己的组队怪 改颜色为白色
				if(Global.mInterClient.mMainCharacter.mTeamID > 0 && g.mTeamID == Global.mInterClient.mMainCharacter.mTeamID){
					name_color = 0xffffff;
				}
				
				obj.SetName(tName + " Lv" + g.mLevel, name_color, false);
			}
		} else if (g.mType == 501 || g.mType == 999) {
			bool check_attack_mode = true;//需检查战斗模式
			if (g.mType == 501) {
				// In modes 0x66 and 0x67 a matching group or guild clears check_attack_mode, which
				// skips the PK colouring below. Mode 0x69 always picks a colour from team
				// membership, and the default mode only marks guild mates.
				switch (Global.mInterClient.mMainCharacter.mAttackMode) {
                    case 0x66:
					if (Global.mInterClient.mMainCharacter.mGroupID > 0 && g.mGroupID == Global.mInterClient.mMainCharacter.mGroupID) {
						name_color = 0xff00;
						check_attack_mode = false;
					}
					break;
					//战盟模式颜色
                    case 0x67:
					if ((g.mGuildName.Length > 0) && (g.mGuildTitle > 0x65) && (Global.mInterClient.mMainCharacter.mGuildTitle > 0x65) && (Global.mInterClient.mMainCharacter.mGuildName.Length > 0)) {
						if (Global.mInterClient.mMainCharacter.mGuildName == g.mGuildName) {
							name_color = 0xff;
							check_attack_mode = false;
						} else {
							name_color = 0xFF99FF;
						}
					}
					break;
                    case 0x69:
                        if (Global.mInterClient.mMainCharacter.mTeamID > 0 && g.mTeamID == Global.mInterClient.mMainCharacter.mTeamID && g.mTeamName.Length > 0)
                        {
						name_color = (int) 0xff;
					} else {
						name_color = (int) 0xff0000;
					}
					break;
				default:
					if ((g.mGuildName.Length > 0) && (g.mGuildTitle > 0x65) && (Global.mInterClient.mMainCharacter.mGuildTitle > 0x65) && (Global.mInterClient.mMainCharacter.mGuildName.Length > 0) && (Global.mInterClient.mMainCharacter.mGuildName == g.mGuildName)) {
						name_color = 0xff00;
					}
					break;
				}
			}
			bool clienttyeVip = false;
			// For the hero's own ghost the VIP mark comes from the local VIP time and mode 0x69
			// forces 0xff; other players use their mVip field.
			if (Global.mInterClient.mMainCharacter.mID == g.mID) {
				if( VIP.VIPTIME>0 ){
					clienttyeVip = true;
				}
				//检查是否攻城模式
                if (Global.mInterClient.mMainCharacter.mAttackMode == 0x69) {
					name_color = 0xff;
				}
			} else {
				clienttyeVip = g.mVip > 0 ? true : false;
			}
			//检测是否红名
			if (g.mTeamID == 0 && check_attack_mode) {
				//检测玩家的PK值是不是大于200 如果大于 则字体颜色改为红色
				if(g.mPKValue >= 200){
					name_color = (int) 0xFF0000;
					obj.mRedColor = true;
				}else{
					obj.mRedColor = false;
					if (g.mPKState > 0) {
						name_color = (int) 0x888888;
					} else if (g.mPKValue >= 100) {
						name_color = 0xffff00;
					}
				}
			}
			//联盟战在所有的名称上加一个颜色 并且自己战盟的玩家和自己一个特殊颜色
			if(Global.mInterClient.mWarState > 0 && g.mGuildName.Length > 0){
				name_color = (int) 0xFF00FF;
				if ((g.mGuildName.Length > 0) && (Global.mInterClient.mMainCharacter.mGuildName.Length > 0) && Global.mInterClient.mMainCharacter.mGuildName == g.mGuildName) {
					name_color = (int) 0x339900;
				}
				if(g.mID == Global.mInterClient.mMainCharacter.mID){
					name_color = (int) 0x339900;
				}
			}
			obj.SetName(tempName, name_color, clienttyeVip);
			obj.CheckMedalLevel(g.mID);
			// The prefix is converted from font tags to bracket colour markup before it is shown
			// as a title; an empty result closes the title.
			if (mNamePreHander(g.mNamePre) != string.Empty) {
				obj.Show_title(mNamePreHander(g.mNamePre));
			} else {
				obj.Close_title();
			}

			if(g.yuanshenlevel != 0){
				obj.Show_YuanShenLevel(g.yuanshenlevel);
			}
			if (g.mGuildName != string.Empty) {
				// Only titles 102, 200 and 1000 show a guild label. A 【...区】 segment is removed
				// first, so "【3区】Alpha" shows as "Alpha", with the rank suffix and colour chosen
				// by the title.
				if (g.mGuildTitle == 102 || g.mGuildTitle == 200 || g.mGuildTitle == 1000) {
					string gname = g.mGuildName;
					//需要将战盟名称中的区号去除
					Regex reg = new Regex(@"【(.*?)区】");
					Match match = reg.Match(gname);
					if(match != null && !string.IsNullOrEmpty(match.Value)){
						//去除区号之后 再进行显示
						gname = gname.Replace(match.Value, string.Empty);
					}
					switch (g.mGuildTitle) {
					case 102:
						obj.Show_gangsName(gname, 0xFFFFFF);
						break;
					case 200:
						obj.Show_gangsName(gname + " 长老", 0xFEFE33);
						break;
					case 1000:
						obj.Show_gangsName(gname + " 会长", 0xFE9833);
						break;
					}
				} else {
					obj.Close_gangsName();
				}
			} else {
				obj.Close_gangsName();
			}
		} else if (g.mType == 500) {
			//自己的坐骑
			name_color = (int) 0xFF00;
		} else if (g.mType == 504) {
			name_color = 0xE4FF;
		} else if (g.mType == 505) {
			name_color = (int) 0xFFFF;
			// Prefix, name and suffix are joined with <br>, and digits are then stripped from the
			// whole joined text, prefix and suffix included.
			if (g.mNamePre.Length > 0) {
				tempName = g.mNamePre + "<br>" + tempName;
			}
			if (g.mNamePro.Length > 0) {
				tempName = tempName + "<br>" + g.mNamePro;
			}

			//需要将tempName中的数字去掉
			string tName = tempName;
			if(!string.IsNullOrEmpty(tName)){
				tName = tName.Replace("0", string.Empty);
				tName = tName.Replace("1", string.Empty);
				tName = tName.Replace("2", string.Empty);
				tName = tName.Replace("3", string.Empty);
				tName = tName.Replace("4", string.Empty);
				tName = tName.Replace("5", string.Empty);
				tName = tName.Replace("6", string.Empty);
				tName = tName.Replace("7", string.Empty);
				tName = tName.Replace("8", string.Empty);
				tName = tName.Replace("9", string.Empty);
			}
			
			obj.SetName(tName, name_color, false);
		}
		//处理显示为npc 处于这一区间的不改名称颜色
		if (g.mCloth < 3300 || g.mCloth >= 3500) {
			g.mNameColor = name_color;
		}
	}
	
	/// <summary>
	/// 将font颜色标签转换为[rrggbb]...[-]格式
	/// </summary>
	/// <returns>The pre hander.</returns>
	/// <param name="str">String.</param>
	static string mNamePreHander(string str){
		if (!string.IsNullOrEmpty(str)) {
			str = str.Replace("<font color='#", "[");
			str = str.Replace("'>", "]");
			str = str.Replace("</font>", "[-]");
		}
		return str;
	}

	/// <summary>
	/// Reapplies SetGhostName to every player ghost (501 or 999) that has a display object on the
	/// middle layer, e.g. after the hero's attack mode or guild changes.
	/// </summary>
	public static void RefreshGhostNameLevel() {
		lock (Global.mInterClient.mMap.mGhosts) {
			foreach (InterGhost g in Global.mInterClient.mMap.mGhosts.Values) {
				if (g.mType == 501 || g.mType == 999) {
					DisplayPixesObject obj = mLayerMid.find_object(g.mID);
					if (obj != null) {
						SetGhostName(g, (DisplayObjectPlayer) obj);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Redresses one equipment slot on every shown ghost of type objType, using the ghost's current
	/// slot value; slot numbers other than 0 to 3 are ignored.
	/// </summary>
	public static void RefreshGhostCloth(int objType, int type) {
		lock (Global.mInterClient.mMap.mGhosts) {
			foreach (InterGhost g in Global.mInterClient.mMap.mGhosts.Values) {
				if (objType == g.mType) {
					DisplayPixesObject obj = mLayerMid.find_object(g.mID);
					if (obj != null) {
						switch (type) {
						case 0:
							((DisplayObjectPlayer) obj).Dress(type, g.mCloth);
							break;
						case 1:
							((DisplayObjectPlayer) obj).Dress(type, g.mWeapon);
							break;
						case 3:
							((DisplayObjectPlayer) obj).Dress(type, g.mMount);
							break;
						case 2:
							((DisplayObjectPlayer) obj).Dress(type, g.mWing);
							break;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Expects param[2] to hold the map, param[3] and param[4] the tile and the last element the
	/// target name; 7 elements also turn on fly-to-fight. With any other length it only resets the
	/// auto-fight search state and sets mIsDoTask.
	/// </summary>
	public static void DoGotoCommand(string[] param)
	{
		//将自动战斗的状态设置为 没有开始寻路
		if (mAutoFightState == 1)
		{
			mAutoFightState = 0;
		}
		//设置是否在执行任务的状态
		mIsDoTask = true;
		if (param.Length == 6 || param.Length == 7) {
			//处理过滤跨图问题
			string map_name = param[2];
			// For multi-line maps the goto is kept on the current line when the hero is already on
			// one, otherwise the search starts from "bjxc0" or "bianjingxd".
			if (map_name.Contains("bjxc")) {
				if (Global.mInterClient.mMap.mMap_ID.Contains("bjxc")) {
					mLastFindMap = Global.mInterClient.mMap.mMap_ID;
				} else {
					mLastFindMap = "bjxc0";
				}
			} else if (map_name.Contains("bianjingxd")) {
				if (Global.mInterClient.mMap.mMap_ID.Contains("bianjingxd")) {
					mLastFindMap = Global.mInterClient.mMap.mMap_ID;
				} else {
					mLastFindMap = "bianjingxd";
				}
			} else {
				mLastFindMap = map_name;
		
			}
			int X = 0;
			int Y = 0;
			// A coordinate that fails to parse stays 0.
			int.TryParse(param[3], out X);
			int.TryParse(param[4], out Y);
			mLastFindMapX = X;
			mLastFindMapY = Y;
			string name = string.Empty;
			switch (param.Length) {
			case 6:
				name = param[5];
				mFlyToFight = false;
				break;
			case 7:
				name = param[6];
				mFlyToFight = true;
				break;
			default:
				name = string.Empty;
				mFlyToFight = false;
				break;
			}

			// Switching to a different target name stops any collecting in progress.
			if (mLastFindTargetName != name) {
				mIsCollecting = false;
			}
		
			mLastFindTargetName = name;
			// The first ghost whose name matches supplies the target id; with no match the
			// previous mLastFindTargetID is kept.
			lock (Global.mInterClient.mMap.mGhosts) {
				foreach (InterGhost g in Global.mInterClient.mMap.mGhosts.Values) {
					if (g.mName == name) {
						mLastFindTargetID = g.mID;
						break;
					}
				}
			}
			CrossAutoFindRoad(mLastFindMap, X, Y, name, 1, mFlyToFight, false);
		}
	}
	
	/// <summary>
	/// Sends the hero toward tile (x,y) on map_name. On the same map it walks there directly.
	/// Otherwise it takes a direct connection to the target, or the first connection whose
	/// breadth-first search reaches it, and shows a tip when no route exists. walk is stored on the
	/// hero, and the fly message 32806 with value 1 may be sent when CouldUseFeiXie allows it.
	/// </summary>
	public static void CrossAutoFindRoad(string map_name, int x, int y, string target_npc, int walk, bool flytofight = false, bool findboss = false)
	{
		//有些地图存在不同线的情况,需要找当前真实地图
		map_name = map_name = LinesMapNameReset(map_name);
		if (mTarget == null) {
			return;
		}
		if (!string.IsNullOrEmpty(target_npc)) {
			mLastFindTargetName = target_npc;
		}
		mOneAttack = false;
		//判断 自动寻路时使用的技能为烈火时 如果是职业不对 则将技能改为普通攻击
		if (mOneSkill == 100 && Global.mInterClient.mMainCharacter.mJob != 100) {
			mOneSkill = 0;
		}
		// Always sends 32806 with 0 first; the branches below may follow it with 1.
		MsgDispatch.SendMsg(32806, 0);
		mFlyToFight = flytofight;
		//处理寻路死循环的问题
		string cuurentFind = map_name + "_" + x + "_" + y + "_" + mWalk + "_" + target_npc;
		if (!findboss) {
			if (cuurentFind != mContinuFindRoud) {
				mContinuFindRoud = string.Empty;
			}
		}

		//如果是同一张地图 则 不需要飞
		if (Global.mInterClient.mMap.mMap_ID == map_name) {
			//自动寻路的时候  如果和目标点的距离大于5个格子 则 飞过去
			if (Mathf.Abs(x-mTarget.mLogicPositionX) > 5 || Mathf.Abs(y-mTarget.mLogicPositionY) > 5) {
				mIsCrossAuto = true;
				if (CouldUseFeiXie && mIsDoingTask && map_name != "sc") {
					if (string.IsNullOrEmpty(mContinuFindRoud) || cuurentFind != mContinuFindRoud) {
						//发送消息飞行
						MsgDispatch.SendMsg(32806, 1);
					}
				}
			}
			mTarget.mShowAutoFind = true;
			mTarget.mAutoFindByWalk = walk;
			// A walled target, or an occupied one the hero cannot walk through, is replaced by the
			// first free neighbour from FindPointToGo, and the replacement is saved as the last
			// find position.
			int startbloc = GetBlockLogic(x, y);
			if (startbloc > 100 || (startbloc > 0 && !mTarget.mWalkThrow)) {
				Vector2 newpos = FindPointToGo(x,y);
				mLastFindMapX = (int) newpos.x;
				mLastFindMapY = (int) newpos.y;
				mTarget.Goto((int) newpos.x, (int) newpos.y);
			} else {
				mTarget.Goto(x, y);
			}
		} else {
			mWalk = walk;
			bool foundit = false;
			// A connection whose destination is map_name wins at once; the hero walks to the
			// connection's start tile.
			lock (Global.mInterClient.mMap.mConn) {
				foreach (InterMapConn conn in Global.mInterClient.mMap.mConn) {
					if (conn.mDesMapID == map_name) {
						mIsCrossAuto = true;
						mTarget.mShowAutoFind = true;
						mTarget.mAutoFindByWalk = walk;
						mTarget.Goto(conn.mFromX, conn.mFromY, 1);
						//是否使用飞行道具
						if (CouldUseFeiXie && map_name != Global.mInterClient.mMap.mMap_ID) {
							if (mIsDoingTask || map_name != "sc") {
								if (string.IsNullOrEmpty(mContinuFindRoud) || cuurentFind != mContinuFindRoud) {
									//发送消息飞行
									MsgDispatch.SendMsg(32806, 1);
								}
							}
						}
						foundit = true;
						break;
					}
				}
			}
			// For each connection out of the current map, a breadth-first walk over mMiniMapConn
			// starts from that connection's destination, with findmap as the visited set and carr
			// as the frontier. The depth is capped at 100 levels. Example: current A, a connection
			// to B, and mMiniMapConn[B] containing C; a goto to C is found at depth 1, and the
			// hero walks to the A-to-B connection.
			if (foundit == false) {
				//自动寻路 选择临近次数最少的地图
				bool enabled = false;
				int minfind = 300;
				int tx = 0;
				int ty = 0;
				string mapId = string.Empty;
				lock (Global.mInterClient.mMap.mConn) {
					foreach (InterMapConn conn in Global.mInterClient.mMap.mConn) {
						bool foundconn = false;
						int findtimer = 0;
						Dictionary<string, string> findmap = new Dictionary<string, string>();
						findmap[Global.mInterClient.mMap.mMap_ID] = Global.mInterClient.mMap.mMap_ID;
						List<string> carr = new List<string>();
						carr.Add(conn.mDesMapID);
						while (findtimer < 100 && foundconn == false) {
							findtimer++;
							if (findtimer >= minfind) {
								break;
							}
							object[] keys = carr.ToArray();
							carr = new List<string>();
							foreach (string key in keys) {
								if (foundconn == true) {
									break;
								}
								findmap[key] = key;
								if (!Global.mInterClient.mMiniMapConn.ContainsKey(key) || Global.mInterClient.mMiniMapConn[key] == null) {
									continue;
								}
								foreach (string desname in Global.mInterClient.mMiniMapConn[key]) {
									if (desname == map_name) {
										foundconn = true;
										if (findtimer < minfind) {
											enabled = true;
											minfind = findtimer;
											tx = conn.mFromX;
											ty = conn.mFromY;
											mapId = conn.mDesMapID;
										}
										break;
									} else if (findmap.ContainsKey(desname) || carr.Contains(desname)) {
										continue;
									}
									carr.Add(desname);
								}
							}
						}
						// The loop over connections stops at the first one whose walk reaches
						// map_name, so that connection's start tile is the one used.
						if (foundconn == true) {
							break;
						}
					}
				}
				if (enabled == true) {
					mIsCrossAuto = true;
					mTarget.mShowAutoFind = true;
					mTarget.mAutoFindByWalk = walk;
					mTarget.Goto(tx, ty, 1);
					//是否使用飞行道具
					if (CouldUseFeiXie && mapId != Global.mInterClient.mMap.mMap_ID) {
						if (mIsDoingTask || map_name != "sc") {
							//为了防止循环飞行 使用缓存来记录当前是否执行过飞行
							if (string.IsNullOrEmpty(mContinuFindRoud) || cuurentFind != mContinuFindRoud) {
								//发送消息飞行
								MsgDispatch.SendMsg(32806, 1);
							}
						}
					}
				} else {
					// With no connections on the current map the first tip is shown; if
					// connections exist but none leads to the target, the second tip is shown.
					if (Global.mInterClient.mMap == null || Global.mInterClient.mMap.mConn == null) {
						Global.FindRoadTip(Global.FindRoadTips1);
					} else {
						lock (Global.mInterClient.mMap.mConn) {
							if (Global.mInterClient.mMap.mConn.Count <= 0) {
								Global.FindRoadTip(Global.FindRoadTips1);
								return;
							}
						}
						Global.FindRoadTip(Global.FindRoadTips2);
					}
				}
			}
		}
	}

	//寻路对于NPC的一些特殊处理
	public static Vector2 FindNpcPointHandle(int x, int y){
		int bx = x;
		int by = y;
		if(Mathf.Abs(x - mTarget.mLogicPositionX) > 1){
			if(x > mTarget.mLogicPositionX){
				x -= 1;
			}else{
				x += 1;
			}
		}
		if(Mathf.Abs(y - mTarget.mLogicPositionY) > 1){
			if(y > mTarget.mLogicPositionY){
				y -= 1;
			}else{
				y += 1;
			}
		}

		Vector2 target = new Vector2(x, y);

		if(GetBlockLogic((int)target.x, (int)target.y) > 0){
			target = FindPointToGo(bx, by);
		}
		return target;
	}
	
	/// <summary>
	/// The flag is always stored; the layer is updated only when the layer and the map's ghost
	/// table exist.
	/// </summary>
	public static void HidePlayer(bool isHibe) {
		PlayerHide = isHibe;
		if (mLayerMid != null && Global.mInterClient != null && Global.mInterClient.mMap != null && Global.mInterClient.mMap.mGhosts != null) {
			mLayerMid.Hide_PlayerObj(isHibe);
		}
	}
	
	/// <summary>
	/// From a blocked tile, steps along x away from the hero's side until it finds a tile the hero
	/// can enter: toward larger x when the hero is to the right, otherwise toward smaller x. Hero x
	/// 20 with target (10,5) and (11,5) free returns (11,5). If the edge is reached, a tip is shown
	/// and the hero's own tile is returned.
	/// </summary>
	public static Vector2 AutoCrossFindPoint(int x, int y)
	{
		Vector2 result = new Vector2(x, y);

		if (mTarget.mLogicPositionX > x) {
			while (result.x > 0 && result.x < mLogicWidth) {
				result += new Vector2(1, 0);
				int bloc = GetBlockLogic((int) result.x, (int) result.y);
				if (bloc > 100 || (bloc > 0 && !mTarget.mWalkThrow)) {
				} else {
					return result;
				}
			}
		} else if (mTarget.mLogicPositionX <= x) {
			while (result.x > 0 && result.x < mLogicWidth) {
				result += new Vector2(-1, 0);
				int bloc = GetBlockLogic((int) result.x, (int) result.y);
				if (bloc > 100 || (bloc > 0 && !mTarget.mWalkThrow)) {
				} else {
					return result;
				}
			}
		} else if (mTarget.mLogicPositionY > y) {
			while (result.y > 0 && result.y < mLogicHeight) {
				result += new Vector2(0, 1);
				if (GetBlockLogic((int) result.x, (int) result.y) > 100 || (GetBlockLogic((int)result.x, (int) result.y) > 0 && !mTarget.mWalkThrow)) {
				} else {
					return result;
				}
			}
		} else if (mTarget.mLogicPositionY <= y) {
			while (result.y > 0 && result.y < mLogicHeight) {
				result += new Vector2(0, -1);
				if (GetBlockLogic((int) result.x, (int) result.y) > 100 || (GetBlockLogic((int)result.x, (int) result.y) > 0 && !mTarget.mWalkThrow)) {
				} else {
					return result;
				}
			}
		}
		Global.FindRoadTip(Global.FindRoadTips3);
		return new Vector2(mTarget.mLogicPositionX, mTarget.mLogicPositionY);
	}
	
	/// <summary>
	/// Checks the 8 neighbours in order, x offset -1 to 1 outside and y offset -1 to 1 inside, and
	/// returns the first one with cost 0. For (10,10) the first tried is (9,9), then (9,10) and
	/// (9,11). Any occupant makes a tile count as taken here. With no free neighbour it shows a tip
	/// and returns the hero's tile.
	/// </summary>
	public static Vector2 FindPointToGo(int x, int y) {
		int bx = x;
		int by = y;
		bool found = false;
		for (int i = -1; i <= 1; i++) {
			for (int j = -1; j <= 1; j++) {
				if (i == 0 && j == 0) {
					continue;
				}
				if (GetBlockLogic(x + i, y + j) > 0) {
					continue;
				}
				bx = x + i;
				by = y + j;
				found = true;
				break;
			}
			if (found) {
				break;
			}
		}
		if (!found) {
			Global.FindRoadTip(Global.FindRoadTips3);
			return new Vector2(mTarget.mLogicPositionX, mTarget.mLogicPositionY);
		} else {
			Vector2 pos = new Vector2(bx, by);
			return pos;
		}
	}
	
	/// <summary>
	/// Only multi-line maps are rewritten. When the hero is on a different line from mLastFindMap
	/// but the letter prefixes match, the current map is used: current "bjxc2" with last "bjxc0"
	/// returns "bjxc2".
	/// </summary>
	public static string LinesMapNameReset(string map_name)
	{
		if(!map_name.Contains("bjxc") && !map_name.Contains("bianjingxd")){
			return map_name;
		}
		string nowmap = Global.mInterClient.mMap.mMap_ID;
		string nowMapErase = eraseNumStr(nowmap);
		string lastMapErase = eraseNumStr(mLastFindMap);
		if(nowmap != mLastFindMap && nowMapErase.Contains(lastMapErase)){
			return nowmap;
		}
		return map_name;
	}
	
	/// <summary>
	/// Returns the leading run of ASCII letters, e.g. "bjxc2" gives "bjxc", or an empty string when
	/// the text starts with something else.
	/// </summary>
	public static string eraseNumStr(string origin) {
		string pattern = @"(^[A-Za-z]+)";
		Match match = Regex.Match(origin, pattern);
		if(match.Success){
			string s = match.Groups[1].Value;
			return s;
		}
		return string.Empty;
	}
	//寻路时和npc的距离是否太远
	/// <summary>
	/// Determines whether this instance is too far the specified npcid.
	/// </summary>
	/// <returns><c>true</c> if this instance is too far the specified npcid; otherwise, <c>false</c>.</returns>
	/// <param name="npcid">Npcid.</param>
	public static bool IsTooFar(uint npcid) {
		DisplayObjectPlayer player = mLayerMid.find_object(npcid) as DisplayObjectPlayer;
		if(player != null){
			if (Mathf.Abs(mTarget.mLogicPositionX - player.mLogicPositionX) > 5 || Mathf.Abs(mTarget.mLogicPositionY - player.mLogicPositionY) > 5) {
				return true;
			}
		}else{
			return true;
		}
		return false;
	}
}
