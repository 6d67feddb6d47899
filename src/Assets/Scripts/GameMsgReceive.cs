/*
 * Receives game and input messages through MsgDispatch and turns them into changes to the map
 * scene: Awake binds each message id to a handler, and the handlers create, move, hurt, kill,
 * revive and remove the display objects held in DisplayMap.mLayerMid. Entering a map tears down
 * the previous scene or, on first entry, starts summon and mail setup. Nearby objects are queued
 * in MeetList, and the MapMeet coroutine drains that queue one per frame while Update restarts the
 * coroutine if its heartbeat stops. Most handlers read shared InterGhost data from
 * Global.mInterClient.mMap.mGhosts under a lock on that dictionary. Path-finding state lives in
 * static DisplayMap fields, and processGotoEnd uses it on arrival to decide whether to talk,
 * fight, collect or pick up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AFEngine;
using System;
using InterMsg;

/// <summary>
/// Needs scene objects named "Pool" and "ShadowPool", because Awake looks them up by name. Awake
/// also publishes this component's GameObject through Global.mGameReceive.
/// </summary>
public class GameMsgReceive : MonoBehaviour

{
	
	/// <summary>
	/// Set once in Awake from the scene object named "ShadowPool" and shared through this static
	/// field.
	/// </summary>
	public static Transform ShadowPool;
	/// <summary>
	/// The one shared title object. SetPlayerTitle creates it or reparents it onto the current
	/// holder, and Process_MAP_ENTER destroys it on every map switch.
	/// </summary>
	public static GameObject ZhanShenTitle;
	public static uint ZhanShenID = 0;
	/// <summary>
	/// Set by processPlayerTitle. processMapMeet compares each newly displayed player's name with
	/// it, so a holder who arrives later still gets the title.
	/// </summary>
	public static string ZhanShenName = string.Empty;
	private static List<GameObject> attackEffectPoor = new List<GameObject>();
	/// <summary>
	/// Every effect made by CloneAttackEffect is recorded here so that ClearAttackEffectList can
	/// destroy the ones still alive. Effects destroyed by the three-second timer stay in the list
	/// until it is cleared.
	/// </summary>
	private static List<GameObject> effectMapFlyList = new List<GameObject>(); 
	/// <summary>
	/// Set to 1 / Screen.height in Start, for example about 0.00139 on a 720-pixel-tall screen.
	/// This object's transform is scaled by it, so children placed in pixel units span one world
	/// unit over the screen height.
	/// </summary>
	public static float GameScale;
	
	public SkillSound _SkillSound;
	public mHeroSound _mHeroSound;
	public AttackSound _AttackSound;
	public DengLuSound _DengLuSound;
	public TenLoopSound _TenLoopSound;
	public MonsterSound _MonsterSound;
	public DropItemSound _DropItemSound;
	public LevelUpHDTSSound _LevelUpHDTSSound;
	public XmlDataParse _xmlDataParse;
	public UIMsgReceive mUIMsgRec;
	public HookController _hookController;
	
	public GameObject otherPlayerPrefab;
	
	public GameObject MapItemTK2D;
	
	public GameObject otherPlayerParent;
	
	public GameObject Res_Paralysis;
	public GameObject Res_DieEffect;
		
	public Camera GameCamera;
	public GameObject littleMapCamera;
	
	public tk2dSpriteCollectionData GameItem;

	[HideInInspector]
	public GameObject Crit;
	[HideInInspector]
	public GameObject TargetRingObj;
	
	
	/// <summary>
	/// TalkToNpc, LastFindNpcName, LastFindNpcID and mTalkNpc describe the NPC currently chosen for
	/// talking. They are set together in processMapMeet or HandleTypeNpc and reset together only by
	/// NpcTalkOver.
	/// </summary>
	[HideInInspector]
	public bool TalkToNpc;
	[HideInInspector]
	public string LastFindNpcName=  string.Empty;
	[HideInInspector]
	public uint LastFindNpcID;
	/// <summary>
	/// Queue of boxed uint ghost ids that have arrived but are not displayed yet.
	/// processMapMeetAddQueue adds to it, processMapDequeue and MapMeet remove from it, and map
	/// enter and leave clear it.
	/// </summary>
	[HideInInspector]
	public List<object> MeetList = new List<object>();

	[HideInInspector]
	public DisplayPixesObject mTalkNpc;
	
	private static GameObject Res_AttackEffect;
	private static Transform PoolTransform;
	private GameObject mObjectSource;
	private GameObject mItemSource;
	private GameObject mAttackEffectSource;
	/// <summary>
	/// Main character HP from the previous processHpMpChange. It starts at 0, so the first update
	/// never counts as a drop.
	/// </summary>
	private int LastMainCharacterHP;
	/// <summary>
	/// MapMeet adds one to this every frame. Update reads and resets it every three seconds to tell
	/// whether the coroutine is still running.
	/// </summary>
	private int MapMeetPing;
	private float MapMeetPingTime;
	/// <summary>
	/// Camera size saved when entering a zoomed map. A value of 0 means nothing was saved, so no
	/// restore happens on ordinary maps.
	/// </summary>
	private float LastGameCameraSize;
	
	/// <summary>
	/// Menu-name fragments. If the open menu's name contains any of them, CheckNeedToCloseAfWindow
	/// makes Process_MAP_LEAVE close the menu.
	/// </summary>
	private string[] needToCloseWhenMapLeave = {
		"地图","邮件","坐骑","翅膀","属性","角色信息","排行"
	};
	
	/// <summary>
	/// Prepare all the game object in Send/Recieved message.
	/// </summary>
	void Awake()
	{
		// Assigned first so other components can reach this receiver through Global during their
		// own startup.
		Global.mGameReceive = this.gameObject;
		
		// GameObject.Find returns null when no object has that name, so reading .transform here
		// throws if the scene lacks "Pool" or "ShadowPool".
		PoolTransform = GameObject.Find("Pool").transform;
		ShadowPool = GameObject.Find("ShadowPool").transform;
		Res_AttackEffect = (GameObject)Resources.Load("GameController/Player/AttactEffect",typeof(GameObject));
		

		LoadTargetRing();
		// Handlers are registered in Awake, before Start, so they are ready before the MapMeet
		// coroutine and the pooled instances exist.
		RegisterGameEvent();
	}
	
	/// <summary>
	/// Start runs after Awake, so Res_AttackEffect and PoolTransform are already set when
	/// InitObjBegin uses them.
	/// </summary>
	void Start()
	{
		
		// Example: Screen.height 1080 gives a GameScale of about 0.000926. DisplayMap also
		// receives the raw pixel width and height.
		GameScale = 1.0f / Screen.height;
		transform.localScale = new Vector3(GameScale,GameScale,GameScale);
		
		
		DisplayMap.mHeight = Screen.height;
		DisplayMap.mWidth = Screen.width;
		DisplayMap.GameItem = GameItem;
		

		// Started by name on purpose. Unity can only stop a coroutine started with a string
		// through StopCoroutine with the same string, which Update relies on.
		StartCoroutine("MapMeet");
		InitObjBegin();
	}
	
	/// <summary>
	/// Binds each numeric message id to one handler. processPlay_Effect serves both 16199 and
	/// 32790. The 327xx ids from 32784 to 32789 are sent from the client side to drive the main
	/// character's actions.
	/// </summary>
	void RegisterGameEvent()
	{
		MsgDispatch.AddListener(12291, Process_CHARACTER_LOAD);
		MsgDispatch.AddListener(16128, Process_MAP_ENTER);
		MsgDispatch.AddListener(16129, processMapMeetAddQueue);
		MsgDispatch.AddListener(16130, Process_MAP_LEAVE);
		MsgDispatch.AddListener(16131, processMapDequeue);
		MsgDispatch.AddListener(12834, processTurn);
		MsgDispatch.AddListener(12802, Process_Walk);
		MsgDispatch.AddListener(16149, Process_FORCE_MOVE);
		MsgDispatch.AddListener(12818, Process_RUN);
		MsgDispatch.AddListener(12992, processPlayerTitle);
		MsgDispatch.AddListener(16132, ProcessInjury);
		MsgDispatch.AddListener(16133, processDie);
		MsgDispatch.AddListener(16282, Process_SLAVE_DIE);
		MsgDispatch.AddListener(16135, processPlayerChange);
		MsgDispatch.AddListener(12882, processUseSkill);
		MsgDispatch.AddListener(16145, processHpMpChange);
		MsgDispatch.AddListener(16162, processRelive);
		MsgDispatch.AddListener(13057, processAttackModeRes);
		MsgDispatch.AddListener(16168, processMapConn);
		MsgDispatch.AddListener(16176, processNpcShowFlags);
		MsgDispatch.AddListener(16179, processFindRoadGoto);
		MsgDispatch.AddListener(16192, processPKstate_Effect);
		MsgDispatch.AddListener(16194, processPlayer_BuffChange);
		MsgDispatch.AddListener(16195, processItemTalk);		
		MsgDispatch.AddListener(16199, processPlay_Effect);
		MsgDispatch.AddListener(16336, processUseSkill_Ex);
		MsgDispatch.AddListener(16359, processMainPlayerPosition);
		MsgDispatch.AddListener(16376, processOperatorMount);
		MsgDispatch.AddListener(16382,processNPCNameChange);
		
		MsgDispatch.AddListener(12817, processResRun);
		
		MsgDispatch.AddListener(32899,processGotoEnd);
		
		MsgDispatch.AddListener(32784,attack);
		MsgDispatch.AddListener(32785,die);
		MsgDispatch.AddListener(32786,idle);
		MsgDispatch.AddListener(32787,magic);
		MsgDispatch.AddListener(32788,run);
		MsgDispatch.AddListener(32789,walk);
		
		MsgDispatch.AddListener(32790, processPlay_Effect);
	}

	void LoadTargetRing()
	{
		// The ring is parented under this object, so it inherits the GameScale set later in Start.
		// It starts inactive until something activates it.
		GameObject res_targetRing = (GameObject)Resources.Load("GameController/Player/TargetRing",typeof(GameObject));
		TargetRingObj = (GameObject)Instantiate(res_targetRing);
		TargetRingObj.transform.parent = this.transform;
		TargetRingObj.transform.localScale = new Vector3(100,100,1);
		TargetRingObj.transform.localPosition = new Vector3(21.0f,-19.0f,0.0f);
		TargetRingObj.SetActive(false);
	}
	
	void Process_CHARACTER_LOAD(object param)
	{

		
		// lastHp is seeded before InGame and the controller setup that follows it.
		mUIMsgRec._GamePanelController.lastHp = Global.mInterClient.mMainCharacter.mHp ;		
		mUIMsgRec.InGame();
		
		mUIMsgRec._DisplayGround._LeftTopController.start();
		mUIMsgRec.Rotary.Init();
		mUIMsgRec.littleMap.Init();
		
		// If no "isLeftDir" value is saved, or it is 0, ChangJoystaic receives true. Any other
		// saved value, for example 1, gives false.
		if(!PlayerPrefs.HasKey("isLeftDir") || PlayerPrefs.GetInt("isLeftDir") == 0)
		{
			mUIMsgRec._GamePanelController.ChangJoystaic(true);
		}else
		{
			mUIMsgRec._GamePanelController.ChangJoystaic(false);
		}
		
	}
	
	/// <summary>
	/// A player enters a map
	/// </summary>
	/// <param name="param">
	/// A <see cref="System.Object"/>
	/// 代表地图数据信息的对象
	/// </param>
	/// 
	void Process_MAP_ENTER(object param)
	{
		// Runs on every map entry. DisplayMap.initflag tells a map switch, which tears down the
		// previous scene, apart from the first entry after login.
		Global.mInterClient.GetVipinfo(Global.mInterClient.mMainCharacter.mVip);
		//清除指引点远程指引的标志位
		DisplayMap.mIsOutHookPoint = false;
		
		InterMap map = (InterMap)param;
		DisplayMap.mOneAttack = false;
		// mOneSkill 100 is kept only while the job is 100. Any other job falls back to 0, the same
		// rule processDie applies.
		if(DisplayMap.mOneSkill == 100 && Global.mInterClient.mMainCharacter.mJob != 100)
		{
			DisplayMap.mOneSkill = 0;
		}
		
		// Stops any collection progress bar and hides any confirm dialog, since neither belongs on
		// the new map.
		if(DisplayMap.mPlantLoading != null && DisplayMap.mPlantLoading.mShowLoading)
		{
			DisplayMap.mPlantLoading.StopLoading();
		}
		
		if(ConfirmWindow.Instance != null && ConfirmWindow.Instance.mContent.activeSelf)
		{
			ConfirmWindow.Instance.mContent.SetActive(false);
		}
		
		
		if(DisplayMap.initflag)
		{//切换地图
			// On the one named map, the NPC talk is ended and mFlyToFight is set.
			// processFindRoadGoto later passes mFlyToFight to DisplayMap.CrossAutoFindRoad.
			if(Global.mInterClient.mMap.mName == "屠魔战场")
			{
				NpcTalkOver();
				DisplayMap.mFlyToFight = true;
				
				if(DisplayMap.mTmzcState == "event:talk_jinru"){
						Global.Alert("为了避免不必要的损失，请先清理背包，保持足够的空间！");
				}
				
			}

			// Teardown order matters: auto fight is reset, the title is destroyed, and the old
			// main character object is stopped and destroyed. MeetList is then cleared so ids
			// queued for the old map are never displayed. DisplayMap data and every child of
			// otherPlayerParent are then removed.
			mUIMsgRec.littleMap.CancelTips();
			MsgDispatch.SendMsg(32859,false);
			DisplayMap.ChangeMapLoading = true;
			MsgDispatch.SendMsg(32820,false);
			
			DisplayMap.mAutoFightState = 0;
			if(ZhanShenTitle != null)
			{
				GameObject.Destroy(ZhanShenTitle);
				ZhanShenTitle = null;
			}
			if(DisplayMap.mTarget != null)
			{
				if(!DisplayMap.mIsCrossAuto)
				{
					DisplayMap.mTarget.StopMove();
				}
				DisplayMap.mTarget.DestroyTheEnd(true);
				GameObject.Destroy(DisplayMap.mTarget.gameObject);
			}
			DisplayMap.mIsStopDoingSth=true;
			DisplayMap.mIsPickUpItem=false;
			MeetList.Clear();
			
			DisplayMap.CleanData(true);
			CleanPlayerItem();
			
			_xmlDataParse.ClearTargetSelect(false);
			
		}else
		{//进入游戏
			
			DisplayMap.mIsDoingTask = false;
			Global.LoginTime = DateTime.Now.ToUniversalTime().Ticks;
			
			// Only on the first entry after login: SkillSlave starts the delayed summon check,
			// mail is opened, and 32809 is sent with 7.
			StartCoroutine(this.SkillSlave());
			
			Global.mInterClient.OpenMail();
			
			MsgDispatch.SendMsg(32809,7);
		}
		
		// Builds the new map at the main character's stored position. The end of this method
		// dereferences DisplayMap.mTarget, which was destroyed above on a switch, so it relies on
		// entermap leaving a main character in place.
		DisplayMap.entermap(map.mMapFile, map.mWeather, Global.mInterClient.mMainCharacter.mX, Global.mInterClient.mMainCharacter.mY);
		
		//自动寻路进入地图时
		if(!string.IsNullOrEmpty(DisplayMap.mContinuFindRoud))
		{
			ContinuFindRoad();
		}
		
		
		bool IsSafeArea = false;	
		
		//安全区判断
		if(map.mMap_ID.Contains("hghy") || map.mMap_ID.Contains("cb") || map.mMap_ID.Contains("wq") 
			|| map.mMap_ID.Contains("mount") || map.mMap_ID.Contains("xz") || map.mMap_ID.Contains("ryzt")|| map.mMap_ID.Contains("fb3"))
		{
			// Any map id containing one of the listed fragments sets auto-fight state 2, asks for
			// target search and folds the right-top panel. Example: an id containing "fb3" takes
			// this path.
			DisplayMap.mAutoFightState = 2;
			DisplayMap.mStartFindTarget = true;
			IsSafeArea = true;
			if(Global.uiMsgReceive.littleMap.ShowRightTop)
			{
				Global.uiMsgReceive.littleMap.PickUpMapPanel(false);
			}
		}else
		{
			// On other maps the right-top panel is folded when a leave button is needed and
			// unfolded otherwise.
			if(mUIMsgRec._DisplayGround.CheckNeedLeaveButton())
			{
				if(Global.uiMsgReceive.littleMap.ShowRightTop)
				{
					Global.uiMsgReceive.littleMap.PickUpMapPanel(false);
				}
				
			}else if(!Global.uiMsgReceive.littleMap.ShowRightTop)
			{
				Global.uiMsgReceive.littleMap.PickUpMapPanel(true);
			}
		}
		
		// Zoomed maps get a camera size of 0.5 / (H / 7 / 80), which equals 280 / H. Example: H =
		// 720 gives 720/7/80 ≈ 1.2857, so the size is about 0.389. The little-map camera gets
		// double that, and the value is also saved to PlayerPrefs.
		if (map.mMapFile.Contains("fb1") || map.mMapFile.Contains("fb2"))
		{
			LastGameCameraSize = DisplayMap.GameCameraSize;
			DisplayMap.GameCameraSize =  0.5f/(Screen.height / 7.0f / 80.0f);
			Global.mGameReceive.GetComponent<GameMsgReceive>().littleMapCamera.GetComponent<Camera>().orthographicSize = DisplayMap.GameCameraSize * 2;
			PlayerPrefs.SetFloat("GameCameraSize", DisplayMap.GameCameraSize);
			Camera.main.orthographicSize =  DisplayMap.GameCameraSize;
		}else
		{
			// On other maps the size saved before zooming is restored only when one was saved,
			// that is, when it is not 0.
			if(LastGameCameraSize != 0)
			{
				DisplayMap.GameCameraSize = LastGameCameraSize;
				Global.mGameReceive.GetComponent<GameMsgReceive>().littleMapCamera.GetComponent<Camera>().orthographicSize = DisplayMap.GameCameraSize * 2;
				PlayerPrefs.SetFloat("GameCameraSize", DisplayMap.GameCameraSize);
				Camera.main.orthographicSize =  DisplayMap.GameCameraSize;
			}
		}
		
		DownController.Instance.UpdateHpMp();
		_xmlDataParse.mNpcTalkSound.GetComponent<AudioSource>().Stop();
		mUIMsgRec.LoginMusicSlowDown();
		
		// The new main character receives the shared sound components, then its buffs are rebuilt
		// from its ghost status through processPlayer_Buff.
		DisplayMap.mTarget._SkillSound = _SkillSound;
		DisplayMap.mTarget._mHeroSound = _mHeroSound;
		DisplayMap.mTarget._AttackSound = _AttackSound;
		
		processPlayer_Buff(DisplayMap.mTarget.mParam);
	}
	
	
	
	bool CheckNeedToCloseAfWindow()
	{
		// Returns false when the window manager, the current window or its menu name is missing.
		// Otherwise it returns true on the first fragment found inside the menu name, for example
		// any name containing one of the listed fragments.
		if(AfWindowMgr.Instance == null || AfWindowMgr.Instance.curWindow == null || AfWindowMgr.Instance.curWindow.curMainMenu == null)		{
			return false;
		}
		string curWindowName = AfWindowMgr.Instance.curWindow.curMainMenu;
		
		foreach(string menuName in needToCloseWhenMapLeave)
		{
			if(curWindowName.Contains(menuName))
			{
				return true;
			}
		}
		return false;
	}
	
	void Process_MAP_LEAVE(object param)
	{
		// Hides the loading object, closes tips, drops queued arrivals and starts the camera
		// effect before the next map arrives. Matching menus are then closed and 32862 is sent.
		mUIMsgRec.JiaZai.SetActive(false);
		
		ItemTipPanel.Instance.CloseTip();
		MeetList.Clear();
		mUIMsgRec.GameCameraEffect.StartInstantiate();
		
		if(CheckNeedToCloseAfWindow())
		{
			AFUIManager.GetInstance().Close("afmenu");	
		}
		MsgDispatch.SendMsg(32862,null);
	}
	
	/// <summary>
	/// 
	/// </summary>
	/// <param name="param">
	/// A <see cref="System.Object"/>
	/// </param>
	void Process_Walk(object param)
	{
		// Ignored until a map layer exists. The message values are unboxed directly, so "newx",
		// "newy" and "dir" must be boxed ints and "srcid" a boxed uint, or an InvalidCastException
		// is thrown.
		if(DisplayMap.mLayerMid == null)
			return;
		//Display a other player walkting.
		Dictionary<object, object> messagebody = param as Dictionary<object, object>;
		
		if (messagebody != null) 
		{
			int newx = (int)messagebody["newx"];
			int newy = (int)messagebody["newy"];
			int dir = (int)messagebody["dir"];
			uint srcid = (uint)messagebody["srcid"];
			// The found object is cast straight to DisplayObjectPlayer, so the id must belong to a
			// player-type display object.
			DisplayObjectPlayer lobj = (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object(srcid);
			if (lobj != null && Global.mInterClient != null && Global.mInterClient.mMap != null)
			{
				// mWalkThrow follows the destination tile: true inside a safe area, false
				// elsewhere. It is set before walk is called.
				if (Global.mInterClient.mMap.IsInSafeArea(newx, newy))
				{
					lobj.mWalkThrow = true;
				}
				else
				{
					lobj.mWalkThrow = false;
				}
				lobj.walk(dir, newx, newy);
			}
		}
	}
	
	void Process_FORCE_MOVE(object pparam)
	{
		Dictionary<object, object> messagebody = pparam as Dictionary<object, object>;
		
		if(messagebody != null)
		{
			uint ownerID = (uint)messagebody["srcid"];
			int newx = (int)messagebody["newx"];
			int newy = (int)messagebody["newy"];
			
			// Any display object is placed at the new tile. Player-type objects are first forced
			// idle there, so no walk animation continues.
			DisplayPixesObject obj = DisplayMap.mLayerMid.find_object(ownerID);
			
			if(obj != null)
			{
				DisplayObjectPlayer dop = obj as DisplayObjectPlayer;
				if(dop != null)
				{
					dop.force_idle(0,newx,newy);
				}
				obj.set_position(newx,newy);
			}
			
			
			// For the main character, delayed talk is cleared and 32899 is sent. 32899 is bound to
			// processGotoEnd, so a forced move runs the arrival logic as if path-finding had
			// finished.
			if(ownerID == DisplayMap.mTarget.mParam)
			{
				DisplayMap.mIsDelayTalk=false;
				
				//如果有些NPC不是延时行走则不会触发回调 这里需要处理）
				MsgDispatch.SendMsg(32899,null);
			}
		}
	}
	void Process_RUN(object param)
	{
		if(DisplayMap.mLayerMid == null)
			return;
		//Display a other player runing.
		Dictionary<object, object> messagebody = param as Dictionary<object, object>;
		
		if (messagebody != null) 
		{
			int newx = (int)messagebody["newx"];
			int newy = (int)messagebody["newy"];
			int dir = (int)messagebody["dir"];
			uint srcid = (uint)messagebody["srcid"];
			// Same flow as Process_Walk, including the call to walk with the new tile.
			DisplayObjectPlayer lobj = (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object(srcid);
			if (lobj != null) 
			{
				if (Global.mInterClient.mMap.IsInSafeArea(newx, newy))
				{
					lobj.mWalkThrow = true;
				}
				else
				{
					lobj.mWalkThrow = false;
				}
				lobj.walk(dir, newx, newy);
			}
		}
	}
	
	//召唤兽死亡特效
	void Process_SLAVE_DIE(object param)
	{
		// The summon may have died, so TryUesZhaoHuan is called to try summoning again.
		_hookController.TryUesZhaoHuan();
	}
	
	/// <summary>
	/// Init game objects.
	/// </summary>
	void InitObjBegin()
	{
		// Parks one inactive instance of each prefab under the pool. Repeated calls do nothing,
		// because InstantiateWithSource returns early when its ref field is already set.
		InstantiateWithSource(ref mObjectSource,otherPlayerPrefab);
		
		InstantiateWithSource(ref mAttackEffectSource,Res_AttackEffect);
		
		InstantiateWithSource(ref mItemSource,MapItemTK2D);

	}

	/// <summary>
	/// Instantiates with source.
	/// </summary>
	/// <param name='obj'>
	/// The game object which is to create.
	/// </param>
	/// <param name='source'>
	/// The game object which will copy to the new object
	/// </param>
	void InstantiateWithSource(ref GameObject obj, GameObject source)
	{
		// Uses Unity's object truth test, so a field pointing at a destroyed object counts as
		// empty and is replaced.
		if(obj) return;
		obj = (GameObject)Instantiate(source);
		obj.transform.parent = PoolTransform;
		obj.SetActive(false);
	}


	
	/// <summary>
	/// Clear the game map attack effect list.
	/// </summary>
	public static void ClearAttackEffectList()
	{
		// Unity's != null test is also false for objects already destroyed, for example by
		// DelayToDestroyEffectImpl, so only live effects are destroyed before the list is emptied.
		for(int i = 0;i < effectMapFlyList.Count;i++)
		{
			if(effectMapFlyList[i] != null)
			{
				Destroy(effectMapFlyList[i]);
			}
		}
		effectMapFlyList.Clear();
	}

	
	/// <summary>
	/// Destroies the attack effect.
	/// </summary>
	/// <param name='obj'>
	/// The GameObject which will destory.
	/// </param>
	public static void DestroyAttackEffect(GameObject obj)
	{
		// A destroyed or missing object returns at once, so calling this twice is harmless.
		if(!obj) return;
		Destroy(obj);
	}

	
	/// <summary>
	/// Clones the attack effect.
	/// </summary>
	/// <returns>
	/// The GameObject which is an attack effect.
	/// </returns>
	public static GameObject CloneAttackEffect(bool needAutoDestroy=true)
	{
		// Each call creates a new instance; the pooled copy is not reused. With the default
		// argument, the effect is destroyed three seconds later through the receiver reached from
		// Global.uiMsgReceive, which must already be set.
		GameObject obj = (GameObject)Instantiate(Res_AttackEffect);
		effectMapFlyList.Add(obj);
		obj.SetActive(true);
		if(needAutoDestroy)
		{
			Global.uiMsgReceive._gameMsgReceive.DelayToDestroyEffect(obj);
		}
		return obj;
	}
	
	public void DelayToDestroyEffect(GameObject effect)
	{
		StartCoroutine(DelayToDestroyEffectImpl(effect));
	}
	
	IEnumerator DelayToDestroyEffectImpl(GameObject effect)
	{
		// Waits three seconds of scaled time. The effect may already have been destroyed, for
		// example by ClearAttackEffectList, and that case is skipped.
		yield return new WaitForSeconds(3);
		if(!effect) yield break;
		Destroy(effect);
	}
	
	/// <summary>
	/// Cleans the player item.
	/// </summary>
	public void CleanPlayerItem()

	{
		// Destroy takes effect at the end of the frame, so childCount does not shrink during the
		// loop and every child is visited by index.
		for(int i = 0; i < otherPlayerParent.transform.childCount; i++)
		{
			Destroy(otherPlayerParent.transform.GetChild(i).gameObject);
		}
	}
	

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		// Every three seconds: if MapMeet increased the ping, the counter is reset; if the ping
		// stayed at 0, the coroutine is restarted by name. Example: with the coroutine stopped,
		// three seconds pass with no increments and it is started again.
		MapMeetPingTime += Time.deltaTime;
		
		if(MapMeetPingTime >= 3)
		{
			MapMeetPingTime = 0;
			if(MapMeetPing > 0){
				MapMeetPing = 0;
			}else{
				StopCoroutine("MapMeet");
				StartCoroutine("MapMeet");
			}
		}
		
		// While talking, the talk ends only when both the last search target name and its id
		// differ from the stored NPC. Otherwise the NPC is kept as the main character's
		// AttackTarget every frame.
		if(DisplayMap.mTarget != null && TalkToNpc)
		{
			if(DisplayMap.mLastFindTargetName != LastFindNpcName && DisplayMap.mLastFindTargetID != LastFindNpcID)
			{
				if(DisplayMap.mTarget.AttackTarget != null)
				{
					DisplayMap.mTarget.AttackTarget = null;
				}
				NpcTalkOver();
			}else
			{
				if(mTalkNpc != null)
				{
					DisplayMap.mTarget.AttackTarget = mTalkNpc;
				}
			}
		}
		
		
	}
	

	/// <summary>
	/// 必须等地图loading完毕之后
	/// 开始进行召唤兽系统的设置
	/// 主要是设置召唤兽的配置选项
	/// </summary>
	IEnumerator SkillSlave()
	{
		// Waits 1.5 seconds after map entry or revival, then tries summoning for job 102.
		// SetFirstGetTask clears XmlDataParse.mIsFirstOpenTask another 1.5 seconds later, about
		// three seconds in total.
		yield return new WaitForSeconds(1.5f);
		
		if(DisplayMap.mTarget != null && Global.mInterClient.mMainCharacter.mJob == 102)
		{
			_hookController.TryUesZhaoHuan();	
		}
		
		//召唤兽设置完毕后设置这个标志,代表以前那个指引没有了
		StartCoroutine(SetFirstGetTask());
	}
	
	IEnumerator SetFirstGetTask()
	{
		yield return new WaitForSeconds(1.5f);
		XmlDataParse.mIsFirstOpenTask = false;
		//接了任务以后，以前的那个任务无效
	}
	
	void attack(object param)
	{
		// The parameter must be a boxed int, or the cast throws.
		DisplayMap.mTarget.AttackButton((int)param);
	}
		
	void die(object param)
	{
		
	}
	void idle(object param)
	{
		
	}
	void magic(object param)
	{
	}
	void run(object param)
	{		
		// The cast runs before the null check, so param must be a boxed int. While the main
		// character's mState is not 0, only the direction is stored in DisplayMap.mRundir; at
		// state 0 it moves at once.
		int dir = (int)param;
			
		if(DisplayMap.mTarget == null)
			return;
		
		if(DisplayMap.mTarget.mState != 0)
		{
			DisplayMap.mRundir = dir;
		}
		else
		{
			DisplayMap.mTarget.run(dir);
		}
		
	}
	void walk(object param)
	{
		// Same rule as run, but calls walk.
		int dir = (int)param;
		
		if(DisplayMap.mTarget == null)
			return;
		
		if(DisplayMap.mTarget.mState != 0)
		{
			DisplayMap.mRundir = dir;
		}
		else
		{
			DisplayMap.mTarget.walk(dir);
		}
		
	}

	void processMapConn(object param)
	{
		
		// The parameter must be an InterMapConn. Its destination map name and source tile are
		// handed to DisplayMap.
		InterMapConn mapConn = param as InterMapConn;

		DisplayMap.SetMapconnData(mapConn.mDesMapName, mapConn.mFromX, mapConn.mFromY);
	}

	/// <summary>
	/// Process the map meet.处理进入附近的人
	/// </summary>
	/// <param name="param">
	/// 代表附近的人信息。
	/// </param>
	void processMapMeetAddQueue(object param)
	{
		// The parameter must be an InterGhost. Only its id is queued. Contains compares boxed
		// values by value, so an id already waiting is not added twice.
		InterGhost ig = (InterGhost)param;
		if(!MeetList.Contains(ig.mID))
			MeetList.Add(ig.mID);
	}
	
	void processMapDequeue(object param)
	{
		// An id still waiting in the queue was never displayed, so it is simply dropped. Otherwise
		// the object is on screen and processMapBye removes it.
		if(MeetList.Contains(param))
			MeetList.Remove(param);
		else
			processMapBye(param);
	}
	
	/// <summary>
	/// Runs forever, displaying at most one queued ghost per frame.
	/// </summary>
	IEnumerator MapMeet()
	{
		InterGhost ig = null ;
		while(true)
		{
			//心跳
			MapMeetPing++;
			
			//处理附近玩家进入
			if(MeetList.Count > 0)
			{
				//延时处理其它玩家进入事件
				if(Global.mInterClient != null && Global.mInterClient.mMap != null)
				{
					lock(Global.mInterClient.mMap.mGhosts)
					{
						// Keys are the id's ToString. If the ghost data has not arrived yet, the
						// id stays at the front and is retried next frame, and later ids wait
						// behind it.
						if(Global.mInterClient.mMap.mGhosts.ContainsKey(MeetList[0].ToString()))
						{
							ig = Global.mInterClient.mMap.mGhosts[MeetList[0].ToString()];
							if(ig != null)
							{
								processMapMeet(ig);	
							}
							// The id is removed once its key is found, even when the stored ghost
							// is null and nothing was displayed.
							MeetList.Remove(MeetList[0]);
						}
					}
				}

				// Yields once per frame in both branches, so the ping grows each frame while the
				// coroutine lives.
				yield return null;
			}
			else
			{
				yield return null;
			}
		}
	}
	
	/// <summary>
	///Display a new player on map.处理地图内人的移动, 参数为附近的人字典
	/// </summary>
	/// <param name="param">
	/// A <see cref="System.Object"/>该对象为InterPlayer
	/// </param>
	void processMapMeet(object param)
	{
		//if no object to show.防止接受重复包
		try{
		
		// Null input is ignored. An id already in the layer is skipped, so repeated arrivals do
		// not create duplicates.
		if(param == null)
		{
			return;
		}
		//Process params
			InterGhost ig = param as InterGhost;
			if(DisplayMap.mLayerMid!=null&&DisplayMap.mLayerMid.find_object(ig.mID)!=null)
			{
				return;
			}
			
		// Map items take the item branch at the end. Message objects create nothing. Every other
		// type gets a copy of otherPlayerPrefab.
		if(ig.mType != (int)ObjectType.OBJECT_MAPITEM && ig.mType != (int)ObjectType.OBJECT_MESSAGE)
		{
			
			// Parented under otherPlayerParent, so CleanPlayerItem destroys it on the next map
			// switch.
			GameObject obj = (GameObject)Instantiate(otherPlayerPrefab);
			obj.transform.parent = otherPlayerParent.transform;
			obj.transform.localScale = Vector3.one;
			DisplayObjectPlayer dop = obj.GetComponent<DisplayObjectPlayer>();
			
			// A positive name height from the server replaces only the y of the title position.
			if( ig.mNameHeight > 0 ) 
				dop.mPlayerTitlePos = new Vector3 ( dop.mPlayerTitlePos.x, ig.mNameHeight, dop.mPlayerTitlePos.z);

			dop._gameMsgReceive = this;
			dop.mParam = ig.mID;
			dop.mEquipEffect = ig.mEquipEffect;
			dop.mObjectType = ig.mType;
			
			// Dress slots 0 to 3 receive cloth, weapon, wing and mount, in that order.
			dop.Dress(0,ig.mCloth);
			dop.Dress(1,ig.mWeapon);
			dop.Dress(2,ig.mWing);
			dop.Dress(3,ig.mMount);
			obj.SetActive(true);
			
			DisplayMap.SetGhostName(ig, dop);
			
			dop.set_position(ig.mX,ig.mY);
			
			// Default name size is 36. The monster and NPC branches lower it to 34.
			dop.mTextName.fontSize = 36;
			
			#region 根据其它不同的玩家的类型进行分类处理
			if(ig.mType == (int)ObjectType.OBJECT_CAISHENNPC)
			{
				DisplayMap.mLayerMid.add_object(dop);
			}
			else if(ig.mType == (int)ObjectType.OBJECT_MONSTER)
			{
				dop.mTeXiao = ig.mTeXiao;
				dop.mTextName.fontSize = 34;
				DisplayMap.mLayerMid.add_object(dop);
				dop.mLevel = ig.mLevel;
				dop.mDisableMagic = true;
				dop.mDisablePrepare = true;
				dop.mDisableRun = true;
				//怪物应该不attact，直接掉头扣血
				dop.ShadowTK2D.SetActive(true);
				
				if(Global.mInterClient.mMap.IsInSafeArea(ig.mX,ig.mY))
				{
					dop.mWalkThrow = true;
				}
				else
				{
					dop.mWalkThrow = false;
				}
				
				// For these monsters the digits 0 to 9 are removed from the name, for example
				// "Beast12" becomes "Beast". The king guild name is then shown beneath it.
				if(ig.mName.Contains("守护神兽"))
				{
					for(int k=0;k<10;k++)
					{
						ig.mName= ig.mName.Replace(k.ToString(),string.Empty);	
					}
					
					dop.mName = ig.mName;
					dop.SetName(dop.mName,16745472,false);
					dop.Show_gangsName(Global.mInterClient.mKingGuild,16777215);
				}
				dop.mSpecialMonster = ig.mSpecialMonster;
				//战神脚下特效加载
				if(dop.mSpecialMonster)
				{
					dop.mDisableMagic = false;
					// A special monster with mZhanShenSpecial equal to 1 gets its own title
					// instance, separate from the shared ZhanShenTitle.
					if(ig.mZhanShenSpecial == 1)
					{
						dop.mZhanShenSpecialTitle = (GameObject)Instantiate(Resources.Load("GameController/Player/ZhanShenTitle"));
						dop.mZhanShenSpecialTitle.transform.parent = dop.gameObject.transform;
						dop.mZhanShenSpecialTitle.transform.localPosition =	 new Vector3(26.6f,120,0);
						dop.mZhanShenSpecialTitle.transform.localScale = new Vector3(1,1,1);
					}
				}
			}
			else if(ig.mType == (int)ObjectType.OBJECT_MONSTERNOEXP)
			{
				DisplayMap.mLayerMid.add_object(dop);
				dop.mName = ig.mName;
				dop.mID = ig.mID;
				dop.mDisableMagic = true;
				dop.mDisablePrepare = true;
				dop.mDisableRun = true;
				dop.ShadowTK2D.SetActive(true);
				if(Global.mInterClient.mMap.IsInSafeArea(ig.mX,ig.mY))
				{
					dop.mWalkThrow = true;
				}
				else
				{
					dop.mWalkThrow = false;
				}
					
			}
			else if(ig.mType == (int)ObjectType.OBJECT_MESSAGEBOARD)
			{
				DisplayMap.mLayerMid.add_object(dop);
				dop.mDisableMagic = true;
				dop.mDisablePrepare = true;
				dop.mDisableRun = true;
				dop.ShadowTK2D.SetActive(false);
				if(Global.mInterClient.mMap.IsInSafeArea(ig.mX,ig.mY))
				{
					dop.mWalkThrow = true;
				}
				else
				{
					dop.mWalkThrow = false;
				}
					
			}
			else if(ig.mType == (int)ObjectType.OBJECT_PLAYER)
			{
				dop.mTeXiao = ig.mTeXiao;
				
				dop.mID = ig.mID;
				dop.mName = ig.mName;
				dop.mGhostJob = ig.mGhostJob;
				dop.mGender = ig.mGhostGender;
				
				dop.mLevel = ig.mLevel;
				dop.mRebornLevel = ig.mRebornLevel;
				// Hidden when other players are switched off.
				dop.mHide = !DisplayMap.mShowOtherPlayer;
				dop.ShadowTK2D.SetActive(true);
				
				//设置成星星等级
				dop.CheckSetStarLevel();
				
				dop.mMountClose = false;
				
				// mShowPlayerNum -1 means no limit. Otherwise, a new player arriving when the
				// visible count already reaches the limit is hidden. Example: limit 10 with 10
				// visible makes the eleventh hidden, and its four sprites are turned off.
				if(DisplayMap.mShowPlayerNum != -1 && DisplayMap.mLayerMid.UnHideObjs.Count >= DisplayMap.mShowPlayerNum)
				{
					dop.HideObj = true;
				}
				
				if(dop.HideObj || DisplayMap.PlayerHide)
				{
					dop.Clothing_sprite.gameObject.SetActive(false);
					dop.Weapon_sprite.gameObject.SetActive(false);
					dop.Wing_sprite.gameObject.SetActive(false);
					dop.Mount_sprite.gameObject.SetActive(false);
				}
				
				//如果攻击目标为归来，则进行攻击者显示处理
				if(dop.mName == DisplayMap.mLastTarget 
					&& DisplayMap.mTarget != null)
				{
					//处理进入地图是到了归来角色的附近，情况下进行显示处理
					DisplayMap.mTarget.AttackTarget = dop;
					// A returning player whose name matches the last target becomes the main
					// character's AttackTarget, and their details load into the other-player
					// panel.
					mUIMsgRec.OplayerS.loadMsg(ig.mID);
				}
						
				// Added to the layer before CheckParalysis, CheckRingBuff and processPlayer_Buff,
				// which look the object up by id.
				DisplayMap.mLayerMid.add_object(dop);
				
				CheckParalysis(dop);
				
				CheckRingBuff();
				
				processPlayer_Buff(dop.mParam);
				
				if(Global.mInterClient.mMap.IsInSafeArea(ig.mX,ig.mY))
				{
					dop.mWalkThrow = true;
				}
				else
				{
					dop.mWalkThrow = false;
				}
				
			}
			else if(ig.mType == (int)ObjectType.OBJECT_SLAVE)
			{
				// The slave counts as the main character's own when its name contains the main
				// character's name past the first character. Only other players' slaves follow the
				// hide and limit rules.
				if(ig.mName.IndexOf(Global.mInterClient.mMainCharacter.mName)>0)
				{
					dop.mIsMainSlave = true;
				}
				
				if(!dop.mIsMainSlave)
				{
					dop.mHide = !DisplayMap.mShowOtherPlayer;
					
					if(DisplayMap.mShowPlayerNum != -1 && DisplayMap.mLayerMid.UnHideObjs.Count >= DisplayMap.mShowPlayerNum)
					{
						dop.HideObj = true;
					}
					
					if(dop.HideObj || DisplayMap.PlayerHide)
					{
						dop.Clothing_sprite.gameObject.SetActive(false);
						dop.Weapon_sprite.gameObject.SetActive(false);
						dop.Wing_sprite.gameObject.SetActive(false);
						dop.Mount_sprite.gameObject.SetActive(false);
					}
				}
				
				
				DisplayMap.mLayerMid.add_object(dop);
				
				if(Global.mInterClient.mMap.IsInSafeArea(ig.mX,ig.mY))
				{
					dop.mWalkThrow = true;
				}
				else
				{
					dop.mWalkThrow = false;
				}
				
				dop.SetName(ig.mName,ig.mNameColor,false);
				dop.mTextName.effectStyle = UILabel.Effect.Outline;
				dop.mDisableMagic = true;
				dop.mDisablePrepare = true;
				dop.mDisableRun = true;
				dop.mTextName.effectColor = Color.grey;
				
				dop.ShadowTK2D.SetActive(true);
				
			}
			else if(ig.mType == (int)ObjectType.OBJECT_NPC)
			{
				dop.mTextName.fontSize = 34;
				DisplayMap.mLayerMid.add_object(dop);
				dop.mTextNameShow = true;
				Vector3 nameObjectPos = dop.mTextName.gameObject.transform.localPosition;
				nameObjectPos.y = ig.mNameHeight;
				dop.mTextName.gameObject.transform.localPosition = nameObjectPos;
				dop.ShadowTK2D.SetActive(true);
				
				if(DisplayMap.mShowPlayerName)
				{
					// Only the text after the first "||" is shown. Example: "Shop||Anna" shows
					// "Anna", and a name without "||" is shown whole.
					int label =ig.mName.IndexOf("||");
					string npcName = label == -1 ? ig.mName : ig.mName.Substring(label + 2, ig.mName.Length - (label + 2));
					dop.SetName(npcName,ig.mNameColor,false);
				}
				//判断是否是NPC
				if(ig.mName == LastFindNpcName)
				{
					// An NPC matching the name being searched for becomes the talk target. If the
					// camera's loading screen is showing, the NPC sound is handed to CameraEffect
					// to play later instead of now.
					TalkToNpc = true;
					LastFindNpcName =  ig.mName;
					LastFindNpcID = ig.mID;
					mTalkNpc = DisplayMap.mLayerMid.find_object(LastFindNpcID);
					if(mTalkNpc != null && DisplayMap.mTarget != null)
					{
						DisplayMap.mTarget.AttackTarget = mTalkNpc;
						//npcname
						CameraEffect e = GameCamera.GetComponent<CameraEffect>();
						//loading 界面
						if( !e.showLoading )		
							_xmlDataParse.PlayNpcSound(LastFindNpcName,mTalkNpc.transform.position);
						else
						{
							e.NpcName = LastFindNpcName;
							e.NpcPos = mTalkNpc.transform.position;
							e.DelyPlayNpcSound = true;
						}
					}
				}
				
				// Flag 1 marks a task to accept, 10 a task to complete, and any other value hides
				// the flag object.
				switch(ig.mNpcShowFlags)
				{
				case 1:
					dop.Npc_flags.npcFlagAccept();
					break;
				case 10:
					dop.Npc_flags.npcFlagComlete();
					break;
				default:
					dop.Npc_flags.gameObject.SetActive(false);
					break;
				}
				
			}
			#endregion
			dop._SkillSound = _SkillSound;
			dop._mHeroSound = _mHeroSound;
			dop._AttackSound = _AttackSound;
			
			// z is -y/100, for example pixel y 500 gives z -5, so depth follows each object's
			// vertical position on the map.
			obj.transform.localPosition = new Vector3(dop.mPixelPositionX,-dop.mPixelPositionY,-(float)dop.mPixelPositionY/100); 
			
			dop.mPlayer.Direction = ig.mDir;
			dop.set_owner(DisplayMap.mLayerMid);
		
			// HP is applied only when a maximum is known. A ghost with HP at or below 0 is shown
			// at 0 and put into its die state.
			if(ig.mMaxHp > 0)
			{
				if(ig.mHp <= 0)
				{
					dop.SetHP(0,0);
					dop.die();
				}
				else
				{
					dop.SetHP(ig.mHp,ig.mMaxHp);
				}
			}

			// NPC flags are applied again after set_owner and SetHP.
			if(ig.mType ==(int) ObjectType.OBJECT_NPC)
			{
				switch(ig.mNpcShowFlags)
				{
				case 1:
							dop.Npc_flags.npcFlagAccept();
							break;
						case 10:
							dop.Npc_flags.npcFlagComlete();
							break;
						default:
							dop.Npc_flags.gameObject.SetActive(false);
							break;
				}
			}
			else if(ig.mType == (int)ObjectType.OBJECT_PLAYER)
			{
				//如果是战神，则添加战神的标志
				if(dop.mName == ZhanShenName)
				{
					SetPlayerTitle(ig.mID);
				}
				// A living player gets action 8 when mounted and 0 otherwise. A player with HP at
				// or below 0 gets action 7.
				if( ig.mType == (int)ObjectType.OBJECT_PLAYER )
				{
					if(ig.mHp > 0)
					{
						if(ig.mMount != 0)
						{
							dop.mPlayer.Action = 8;
						}
						else
						{
							dop.mPlayer.Action = 0;
						}
					}
					else
					{
						dop.mPlayer.Action = 7;
					}
					
					// Reuses processOperatorMount with a built body. A mounted player sends flags
					// 0, so mSetectMount becomes true; an unmounted player sends 1.
					Dictionary<string, int> messageBody = new  Dictionary<string, int>();
					messageBody.Add("id",(int)ig.mID);
					if(ig.mMount != 0)
					{
						messageBody.Add("flags",0);
					}else
					{
						messageBody.Add("flags",1);
					}

					//这里好像不需要主动播放
					processOperatorMount(messageBody);
					
				}
			}
			
		}
		else if(ig.mType == (int)ObjectType.OBJECT_MAPITEM)
		{
			// Defaults are used when the item type is unknown: icon 1, grade 0.5 and white. A
			// known type takes its icon, a grade of 1 for cloth, weapons and the three listed ids,
			// and its colour when that colour is positive.
			int mItemsIconIdx = 1;
			float customGrade = 0.5f;
			int customColor = 0xffffff;
			
			lock(Global.mInterClient.mItemDesp2)
			{
				if(Global.mInterClient.mItemDesp2.ContainsKey(ig.mCloth))
				{
					
					mItemsIconIdx = Global.mInterClient.mItemDesp2[ig.mCloth].mIconID;
					
					if(InterItemDef.IsCloth(ig.mCloth) || InterItemDef.IsWeapon(ig.mCloth) || ig.mCloth==19000 || ig.mCloth==19007 || ig.mCloth == 120009)
					{
						 customGrade = 1;	
					}
					
					InterItemDef inteItem = Global.mInterClient.mItemDesp2[ig.mCloth];
					
					if(inteItem.mColor > 0)
					{
						customColor = inteItem.mColor;
					}
				}
			}
				
			// Map items are added to the layer like other objects, but their z is fixed at 0.02
			// instead of depending on y.
			GameObject objMapItem = (GameObject)Instantiate(MapItemTK2D);
			objMapItem.transform.parent = otherPlayerParent.transform;
			objMapItem.transform.localScale = Vector3.one;
			
			objMapItem.SetActive(true);
			DisplayObjectItem objItem = objMapItem.GetComponent<DisplayObjectItem> ();
			
			objItem.mTeXiao = ig.mTeXiao;
			
			objItem.set_position(ig.mX,ig.mY);
			objItem.mObjectType = (int)(ObjectType.OBJECT_MAPITEM);
			
			objItem.Display_ObjectItem(ig.mX,ig.mY,mItemsIconIdx,customGrade,ig.mCloth);
			
			objItem.TheInit(DisplayMap.mVDDLoader);
			
			objItem.mParam = ig.mID;
			objItem.SetName(ig.mName,customColor,0,0,false);
			objItem.set_owner(DisplayMap.mLayerMid);
			objItem.mTextNameShow = true;
			DisplayMap.mLayerMid.add_object(objItem);
			objMapItem.transform.localPosition = new Vector3(objItem.mPixelPositionX,-objItem.mPixelPositionY,0.02f);
			
			_DropItemSound.PlaySound(objItem.mTeXiao);
		}
			
		}catch(Exception e)
		{
			// Exceptions are logged by message only and swallowed, so the MapMeet coroutine that
			// called this keeps running.
			Debug.LogError(e.Message);
		}
	}
	
	/// <summary>
	/// Process the bye ghost
	/// 处理地图内玩家离开
	/// </summary>
	/// <param name="param">
	/// A <see cref="System.Object"/>//游戏世界唯一ID
	/// </param>
	void processMapBye(object param)
	{
		// The parameter must be a boxed uint id.
		if(DisplayMap.mLayerMid == null)
			return;
		
		uint mUniqueID = (uint)param;
 		
		DisplayPixesObject lobj = (DisplayPixesObject)DisplayMap.mLayerMid.find_object(mUniqueID);
		
		if(DisplayMap.mTarget != null)
		{
			if(DisplayMap.mTarget.AttackTarget != null)
			{
				// If the leaving object is the main character's target, the target is cleared, and
				// the talk state is ended when it was the talk NPC.
				if(DisplayMap.mTarget.AttackTarget.mParam == mUniqueID)
				{
					DisplayMap.mTarget.AttackTarget = null;
					//安全起见npc释放相关内存
					if(LastFindNpcID == mUniqueID)
					{
						NpcTalkOver();
					}
				}
			}
		}
		
		if(lobj != null)
		{
			// Removed from the layer before being destroyed, so later find_object calls no longer
			// return it.
			DisplayMap.mLayerMid.remove_object(lobj);
			GameObject.Destroy(lobj.gameObject);
			lobj = null;
		}
	}
	
	/// <summary>
	/// Process the res run.
	/// 本地角色移动，坐标校正 
	/// </summary>
	/// <param name="param">
	/// A <see cref="System.Object"/>//包括新坐标和方向
	/// </param>
	void processResRun(object param)
	{
		Dictionary<object, object> messagebody = param as Dictionary<object, object>;
		// A server position 5 or more tiles away on either axis always overrides the client. A
		// smaller difference is applied only when moveStep matches the client's current step.
		// Example: client (10,10) and server (16,10) differ by 6 and snap; a difference of 2 with
		// a stale step is ignored.
		if (messagebody != null&&DisplayMap.mTarget !=null )
		{
			//移动坐标插值
			if(Mathf.Abs(Global.mInterClient.mMainCharacter.mX - (int)messagebody["newx"]) >= 5 || Mathf.Abs(Global.mInterClient.mMainCharacter.mY - (int)messagebody["newy"]) >=5)
			{
				ResRunHander((int)messagebody["dir"],(int)messagebody["newx"],(int)messagebody["newy"]);	
			}
			else
			{
				if(Global.mInterClient.mMoveStep==(int)messagebody["moveStep"])
				{
					ResRunHander((int)messagebody["dir"],(int)messagebody["newx"],(int)messagebody["newy"]);
				}
			}
	
			
			//如果当前是要挂机
			if( DisplayMap.mAutoFightState == 0 )
			{
				// With auto fight off, each confirmed position also tries to pick up an item on
				// that tile.
				int newx = (int)messagebody["newx"];
				int newy = (int)messagebody["newy"];
				
				_xmlDataParse.TryPickupItem(newx,newy);

			}
		}
	}
	
	void ResRunHander(int dir, int newx, int newy)
	{
		
		// In action 2 or 9 the character moves to the corrected tile through MoveTarget. In any
		// other action it is placed there at once. Both paths set the direction first.
		if(DisplayMap.mTarget.mPlayer.Action == 2 || DisplayMap.mTarget.mPlayer.Action == 9)
		{
			DisplayMap.mTarget.mPlayer.Direction = dir;
			DisplayMap.mTarget.MoveTarget(newx,newy);
		}else
		{
			DisplayMap.mTarget.mPlayer.Direction = dir;
			DisplayMap.mTarget.set_position(newx,newy);
		}
	}
	void processItemTalk(object param)
	{
		
	  	// Needs string "msg" and int "item_id" and "seed" entries.
	  	Dictionary<object,object> messageBody = param as Dictionary<object, object>;
	  	if( messageBody != null )
			_xmlDataParse.ShowItemTask((string)messageBody["msg"],(int)messageBody["item_id"],(int)messageBody["seed"]);	
	}
	
	/// <summary>
	/// Processes the attack mode result.
	/// </summary>
	/// <param name='param'>
	/// Parameter.
	/// </param>
	void processAttackModeRes(object param)
	{
		// Modes 100 to 105 each select an icon and a background sprite. Any other mode leaves both
		// sprites unchanged.
		DisplayPixesObject tan;
		UISprite attackMode = mUIMsgRec._DisplayGround._LeftTopController.AttackMode;
		UISprite attackModeBg = mUIMsgRec._DisplayGround._LeftTopController.AttackModeBg;
		
		switch(Global.mInterClient.mMainCharacter.mAttackMode)
		{
			case 100:
			attackMode.spriteName = "quanti";
			attackModeBg.spriteName = "honganniu";
			break;
			
			case 101:
			attackMode.spriteName = "heping";
			attackModeBg.spriteName = "lvanniu";
			break;
			
			case 102:
			attackMode.spriteName = "zudui";
			attackModeBg.spriteName = "honganniu";
			break;
			
			case 103:
			attackMode.spriteName = "gonghui";
			attackModeBg.spriteName = "honganniu";
			break;
			
			case 104:
			attackMode.spriteName = "shane";
			attackModeBg.spriteName = "honganniu";
			break;
			
			case 105:
			attackMode.spriteName = "zhenying";
			attackModeBg.spriteName = "honganniu";
			break;
			
		}
		
		//所有角色的名字刷新
		lock(Global.mInterClient.mMap.mGhosts)
		{
		// Every displayed player, OBJECT_PLAYER_MOGONG object and slave has its name rebuilt
		// through SetGhostName after the mode change.
		foreach(InterGhost igTemp in Global.mInterClient.mMap.mGhosts.Values)
		{	
				tan = DisplayMap.mLayerMid.find_object(igTemp.mID);
			
				
				if(tan != null)
				{
					if(tan.mObjectType == (int)(ObjectType.OBJECT_PLAYER) || tan.mObjectType == (int)(ObjectType.OBJECT_PLAYER_MOGONG) || tan.mObjectType == (int)(ObjectType.OBJECT_SLAVE))
					{
						
						DisplayObjectPlayer dTan = (DisplayObjectPlayer)tan;
						DisplayMap.SetGhostName(igTemp,dTan);
					}
				}
			}
		}
	
	}

	void processPlayerChange(object param)
	{
		if(Global.mInterClient == null || DisplayMap.mLayerMid == null)
			return;
		
		// Convert.ToUInt32 accepts any numeric boxed id. Equipment, effects, star level, paralysis
		// marker, ring buffs and name are all refreshed from the stored ghost.
		uint id = Convert.ToUInt32(param);
		DisplayObjectPlayer dop = (DisplayObjectPlayer)(DisplayMap.mLayerMid.find_object(id));
		if(dop != null)
		{
			lock(Global.mInterClient.mMap.mGhosts)
			{
				if(Global.mInterClient.mMap.mGhosts.ContainsKey(id.ToString()))
				{
				InterGhost ig = Global.mInterClient.mMap.mGhosts[id.ToString()];
					
					
				dop.mTeXiao = ig.mTeXiao;
				dop.mEquipEffect = ig.mEquipEffect;
				
				dop.Dress(0,ig.mCloth);
				dop.Dress(1,ig.mWeapon);
				dop.Dress(2,ig.mWing);
				dop.Dress(3,ig.mMount);
				
				//设置成星星等级
				dop.CheckSetStarLevel();
				CheckParalysis(dop);
					
				CheckRingBuff();
					
				DisplayMap.SetGhostName(ig,dop);
				
				// When the changed object is the main character, 32904 is sent as well.
				if(DisplayMap.mTarget != null && id == DisplayMap.mTarget.mParam)
				{	
					MsgDispatch.SendMsg(32904,null);
				}
				}
			}
			
		}
	}
	
	void processHpMpChange(object param)
	{

		if(DisplayMap.mLayerMid == null || Global.mInterClient == null || Global.mInterClient.mMap == null || Global.mInterClient.mMap.mGhosts == null)
			return;
		
		Dictionary<object, object> messageBody = param as Dictionary<object, object>;
		
		if(messageBody == null) return;
		
		uint id = (uint)messageBody["id"];
		int hp = (int)messageBody["hp"];
		// The optional "hp_change" entry supplies the number shown for damage over time. Without
		// it the value stays 0 and no tip is shown.
		int changehp = 0;
		
		//毒瘟需要飘血
		if(messageBody.ContainsKey("hp_change"))
		{
			changehp = (int)messageBody["hp_change"];
		}
			
		lock(Global.mInterClient.mMap.mGhosts)
		{
			if(Global.mInterClient.mMap.mGhosts.ContainsKey(id.ToString()))
			{

				DisplayObjectPlayer dop = (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object(id);
				
				if(dop != null)
				{
					if(Global.mInterClient.mMap.mGhosts.ContainsKey(id.ToString()))
					{
						InterGhost ig = Global.mInterClient.mMap.mGhosts[id.ToString()];
						
						ig.mHp = hp;
						// A ghost marked dead always shows 0 HP, whatever value arrived.
						if(ig.mDead > 0)
						{
							dop.SetHP(0,0);	
						}
						else
						{
							dop.SetHP(ig.mHp,ig.mMaxHp);	
						}
						// Only for the main character: a positive change shows a tip, the HP bar
						// is updated, and 32898 carries whether HP fell. Example: last 500, new
						// 420 gives true.
						if(id == Global.mInterClient.mMainCharacter.mID)
						{
							if(changehp > 0)
							{
								dop.Add_HPChangeTips(changehp);
							}
						DownController.Instance.UpdateHpMp();
						bool x = (hp < LastMainCharacterHP);//影响主界面闪红
						MsgDispatch.SendMsg(32898, x);
						LastMainCharacterHP =hp ;
						}
						
					}
				}
			}
		}
	}
	
	/// <summary>
	/// 玩家技能处理
	/// </summary>
	/// <param name="param">
	/// A <see cref="System.Object"/>
	/// </param>
	void processUseSkill(object param)
	{
		Dictionary<object, object> messagebody = param as Dictionary<object, object>;
		
		if(messagebody == null)
		{
			return;
		}
		
		uint ownerID = (uint)messagebody["srcid"];
		DisplayObjectPlayer obj = (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object(ownerID);
		if(obj == null)
		{
			return;
		}
		Eff eff = new Eff();
		eff.ownerID = ownerID;
		eff.skill_type= (int)messagebody["skill_type"];
		eff.skill_name = (string)messagebody["skill_name"];
		eff.paramX = (int)messagebody["paramX"];
		eff.paramY= (int)messagebody["paramY"];
		eff.paramID = (uint)messagebody["paramID"];
		eff.resID = (int)messagebody["resID"];
		
		if (eff.skill_type == 412 && obj.mMofadunbegin)
			return;
		
		// Type 412 is dropped when the caster's mMofadunbegin is already set. Types at or above
		// SK_FIRESHIELD, except 901, play as magic; SK_CHONGZHUANG has its own effect; every other
		// type plays as a plain attack.
		if(eff.skill_type >= (int)ServerSkillIDDef.SK_FIRESHIELD && eff.skill_type != 901)
		{
			obj.magic(eff);
		}
		else if (eff.skill_type == (int)ServerSkillIDDef.SK_CHONGZHUANG)
		{
			ShowYeManChongZhuang(eff);
		}
		else
		{
			obj.attack(eff);
		}
		
		// When the main character uses a skill on another player, the other-player panel opens.
		DisplayObjectPlayer obje = (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object(eff.paramID);

		if(obje != null && obje.mObjectType == (int)ObjectType.OBJECT_PLAYER && DisplayMap.mTarget!= null && eff.ownerID == DisplayMap.mTarget.mParam)
		{
			mUIMsgRec.OplayerS.OpenOtherPlayer(true,true);
		}
			
	}
	
	/// <summary>
	/// Processs the turn player for attack.
	/// </summary>
	/// <param name='param'>
	/// Parameter.
	/// </param>
	void processTurn(object param)
	{
		Dictionary<object, object> messagebody = param as Dictionary<object, object>;
		
		if(messagebody != null)
		{
			uint ownerID = (uint)messagebody["srcid"];
			int dir = (int)messagebody["dir"];
			
			DisplayObjectPlayer obj = DisplayMap.mLayerMid.find_object(ownerID) as DisplayObjectPlayer;
			
			// Turns only when the direction actually changes.
			if( obj != null && obj.mPlayer.Direction != dir )
				obj.trun(dir);
		}
	}
	void processPlay_Effect(object param)
	{
		Dictionary<object, object> messageBody = param as Dictionary<object, object>;

		if(messageBody != null )
		{
			Eff e = new Eff();
			e.skill_name = (string)messageBody["skill_name"];
			e.skill_type = (int)messageBody["skill_type"];
			e.paramID = (uint)messageBody["paramID"];
			e.resID = (int)messageBody["resID"];
			e.ownerID = (uint)messageBody["ownerID"];
			e.paramX = (int)messageBody["paramX"];
			e.paramY = (int)messageBody["paramY"];
			
			if(messageBody.ContainsKey("local"))
			{
				// The optional "local" flag defaults to the Eff field's initial value.
				e.local = (bool)messageBody["local"];
			}
			
			DisplayObjectPlayer dop = (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object(e.ownerID);
			
			
			// The first type 412 effect for an object goes through processUseSkill with "srcid"
			// filled in. The flag is set only afterwards, so processUseSkill's 412 guard does not
			// block this first call.
			if(dop != null && e.skill_type == 412 && !dop.mMofadunbegin)
			{
				Dictionary<object,object> mMessageBody = new Dictionary<object, object>();
				mMessageBody["skill_type"]= e.skill_type;
				mMessageBody["skill_name"] = e.skill_name;
				mMessageBody["paramX"] = e.paramX;
				mMessageBody["paramY"] = e.paramY;
				mMessageBody["paramID"] = e.paramID;
				mMessageBody["srcid"] = e.ownerID;
				mMessageBody["resID"] = e.resID;
				processUseSkill(mMessageBody);
				dop.mMofadunbegin = true;
				return;
			}
			
			// Type 602 on the main character plays sound 10215, sends 32799 and refreshes
			// level-related UI. It also calls OnRoleLevelUp on the object found by the name
			// "AF_Recieve".
			if(dop != null && e.skill_type == 602 && dop.mIsMain)
			{
				_LevelUpHDTSSound.GetComponent<AudioSource>().volume = 1;
				_LevelUpHDTSSound.PlaySound(10215);
				
				MsgDispatch.SendMsg(32799, null);
				FunPreNotice.Refresh();
				LeftTopController.Instance.UpdateLevelAndName();
				GameObject.Find("AF_Recieve").GetComponent<Recieve>().OnRoleLevelUp();
			}
			// The factory may return null, in which case no effect is started.
			DisplayEffect mEffect = DisplayEffectFactory.BuildEffect(e);
			
			
			if(mEffect != null)
			{
				mEffect.start();
			}
			
			//在进入附近信息的时候，貌似没有进入   因为  mMap.Player.Level   这个属性没有
			lock(Global.mInterClient.mMap.mGhosts)
			{
				// Type 602 on any displayed ghost rebuilds its name.
				if(dop != null && Global.mInterClient.mMap.mGhosts.ContainsKey(dop.mParam.ToString()) && e.skill_type == 602)
				{
					InterGhost ig = Global.mInterClient.mMap.mGhosts[dop.mParam.ToString()];
					DisplayMap.SetGhostName(ig,dop);
				}
			}
			
			// After the main character's 602, each inventory item is checked through
			// EquipUtil.GetDesp with ShowEquipCanEquipTips as callback, and the item change panel
			// is then shown.
			if(DisplayMap.mTarget != null && e.ownerID == DisplayMap.mTarget.mParam && e.skill_type == 602)
			{
				lock(Global.mInterClient.mMainCharacter.mItems)
				{
					// The items dictionary is locked while iterating. A type missing from
					// mItemDesp2 is only logged before GetDesp is called.
					foreach(object o in ((Dictionary<object,object>)Global.mInterClient.mMainCharacter.mItems).Values)
					{
						InterItem ii = o as InterItem;
						if(!Global.mInterClient.mItemDesp2.ContainsKey(ii.mTypeID))
						{
							Debug.Log(ii.mTypeID);
						}
						EquipUtil.GetDesp(ii.mTypeID,ShowEquipCanEquipTips,ii);	
					}
				}
				mUIMsgRec._ChatMessage.ShowItemChangePanel();
			}
		}
		
	}

	/// <summary>
	/// 判断背包物品是否可以装备
	/// </summary>
	void ShowEquipCanEquipTips(InterItemDef itemDef,object param)
	{
		InterItem itemInstance = (InterItem)param;
		// Accepts equipment, wing equipment, fashion items and ids whose value / 10000 is 12, for
		// example 120009 / 10000 = 12.
		if(InterItemDef.IsEquipment(itemInstance.mTypeID) || InterItemDef.IsWingEquip(itemInstance.mTypeID) || itemInstance.mTypeID/10000 == 12 || InterItemDef.IsfashionCloth(itemInstance.mTypeID) ||InterItemDef.IsfashionWeapon(itemInstance.mTypeID))
		{
			// The candidate must meet the level requirement, and its mNeedType must be 0 or equal
			// the job. It must also sit in bag position 0 to 49 with durability above 0.
			if(EquipUtil.IsEnoughLevelToEquip(Global.mInterClient.mItemDesp2[itemInstance.mTypeID]))
			{
				if(Global.mInterClient.mItemDesp2[itemInstance.mTypeID].mNeedType == Global.mInterClient.mMainCharacter.mJob || Global.mInterClient.mItemDesp2[itemInstance.mTypeID].mNeedType == 0)
				{
					//不等于现在的装备
					//检查性别是否符合
					if(itemInstance.mPosition>=0 && itemInstance.mPosition <50 && itemInstance.mDuration>0)
					{
						// Clothing also checks gender. Gender 200 needs a resource id from 1 to
						// 999; other genders need one above 1000, so 1000 itself matches neither.
						if(InterItemDef.IsCloth(itemInstance.mTypeID) || InterItemDef.IsfashionCloth(itemInstance.mTypeID))
						{
							//性别符合
							if(Global.mInterClient.mMainCharacter.mGender == 200)
							{
								// ItemList is keyed by bag position, so a second item at the same
								// position replaces the first.
								if(Global.mInterClient.mItemDesp2[itemInstance.mTypeID].mResourceID != 0 && Global.mInterClient.mItemDesp2[itemInstance.mTypeID].mResourceID<1000)
								{
									if(!mUIMsgRec._ChatMessage.ItemList.ContainsKey( itemInstance.mPosition))
									{
										mUIMsgRec._ChatMessage.ItemList.Add( itemInstance.mPosition,itemInstance.mTypeID);		
									}else
									{
										mUIMsgRec._ChatMessage.ItemList[itemInstance.mPosition]=itemInstance.mTypeID;
									}
									
								}
							}
							else
							{
								if(Global.mInterClient.mItemDesp2[itemInstance.mTypeID].mResourceID >1000)
								{
									if(!mUIMsgRec._ChatMessage.ItemList.ContainsKey(itemInstance.mPosition))
									{
										mUIMsgRec._ChatMessage.ItemList.Add(itemInstance.mPosition,itemInstance.mTypeID);		
									}else
									{
										mUIMsgRec._ChatMessage.ItemList[itemInstance.mPosition]=itemInstance.mTypeID;
									}
								}
							}
						}
						else
						{
							if(!mUIMsgRec._ChatMessage.ItemList.ContainsKey(itemInstance.mPosition))
							{
								mUIMsgRec._ChatMessage.ItemList.Add(itemInstance.mPosition,itemInstance.mTypeID);		
							}else
							{
								mUIMsgRec._ChatMessage.ItemList[itemInstance.mPosition]=itemInstance.mTypeID;
							}
						}
					}
		
					
				}
			}
		}
		
	}
	
	void processUseSkill_Ex(object param)
	{
	}
	
	void ShowYeManChongZhuang(Eff eff)
	{
		// The effect is built before the charge sound plays. It is started only when the factory
		// returned one.
		DisplayEffect effect = DisplayEffectFactory.BuildEffect(eff);
		if(eff.skill_type == (int)ServerSkillIDDef.SK_CHONGZHUANG)
		{
			_SkillSound.GetComponent<AudioSource>().volume = 1;
			_SkillSound.PlaySound(3001);
		}
		
		if(effect != null)
		{
			effect.start();
		}
		
		DisplayObjectPlayer objplay = ((DisplayObjectPlayer)DisplayMap.mLayerMid.find_object(eff.paramID));
	    
		if(objplay != null && objplay.mObjectType == (int)ObjectType.OBJECT_PLAYER && DisplayMap.mTarget!= null && eff.ownerID == DisplayMap.mTarget.mParam)
		{
			mUIMsgRec.OplayerS.OpenOtherPlayer(true,true);
		}
	}
	
	public void processLaunchedMount(object param)
	{
		// Plays the mount effect only for the main character's own ghost with mMount of 3 or more.
		// The effect is played after the lock is released.
		lock(Global.mInterClient.mMap.mGhosts)
		{
			if(Global.mInterClient.mMap == null || !Global.mInterClient.mMap.mGhosts.ContainsKey(((uint)param).ToString()))
			{
				return;
			}
			InterGhost dop = Global.mInterClient.mMap.mGhosts[((uint)param).ToString()];
			
			if(dop == null || dop.mMount < 3 || (uint)param != Global.mInterClient.mMainCharacter.mID)
			{
				return;
			}
		}
		
		
		DisplayEffectLaunchedMount.PlayMountEffect((uint)param);
	}
	
	void processPKstate_Effect(object param)
	{//

		// The parameter must be a boxed uint. Only player and OBJECT_PLAYER_MOGONG ghosts have
		// their names rebuilt.
		if (DisplayMap.mLayerMid == null || Global.mInterClient.mMap == null || Global.mInterClient.mMap.mGhosts == null)
			return ;
		
		lock(Global.mInterClient.mMap.mGhosts)
		{
			if(Global.mInterClient.mMap.mGhosts.ContainsKey(((uint)param).ToString()))
			{
				InterGhost ig = Global.mInterClient.mMap.mGhosts[((uint)param).ToString()];
				
				if(ig.mType == (int)ObjectType.OBJECT_PLAYER || ig.mType == (int)ObjectType.OBJECT_PLAYER_MOGONG)
				{
			
					DisplayObjectPlayer dop = (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object((uint)param);
				
					if(dop != null)
					{
						//处理在地图中对象的setName
						DisplayMap.SetGhostName(ig, dop);
					}
				}
			}
		}
	}
	
	void processDie(object param)
	{
		Dictionary<object, object> messagebody = param as Dictionary<object, object>;
		
		if(messagebody != null && DisplayMap.mTarget!=null)
		{
			uint ownerID = (uint)messagebody["srcid"];
			DisplayObjectPlayer obj = DisplayMap.mLayerMid.find_object(ownerID) as DisplayObjectPlayer;
			if(obj != null)
			{
				// The attacker arrives as an int. Convert.ToUInt32 throws OverflowException for a
				// negative value.
				uint id=System.Convert.ToUInt32((int)messagebody["attacker"]);
				DisplayObjectPlayer ats = DisplayMap.mLayerMid.find_object(id) as DisplayObjectPlayer;
				
				//隐身死亡时不需要显示血丝
				if(obj.mObjectType != (int)ObjectType.OBJECT_INVISIBLE && (int)messagebody["change"] != 0 )
				{
					//自己打怪要显示血
					if(( DisplayMap.mTarget != null && id == DisplayMap.mTarget.mParam ) 
					||( DisplayMap.mTarget != null && (uint)messagebody["srcid"] == DisplayMap.mTarget.mParam ) 
					 ||(ats != null && ats.mIsMainSlave )|| obj.mIsMainSlave )
					{
							// The death number is shown only for fights involving the main
							// character or its slave, as attacker or victim, and never for
							// invisible objects or a zero change.
							obj.Add_Injury((int)messagebody["change"],obj.mParam, true,(int)ServerAttackFlags.AttackDead);	
						//人物死亡处理
						if((id == DisplayMap.mTarget.mParam && obj.mObjectType == (int)ObjectType.OBJECT_PLAYER) || obj.mIsMain) 
						{
							MsgDispatch.SendMsg(32880, null);//折叠广告需要刷新
						}
						if(obj.mIsMain && obj.mMountReady)
						{
							obj.StartMountTimer();
						}
						
					}
				}
				
				// HP is zeroed for everyone. The main character's death sound depends on gender
				// and is skipped while mState is 7. Monsters play their own death sound keyed by
				// mTeXiao.
				obj.SetHP(0,0);
				
				
				//英雄死亡音效
				if(obj.mParam == Global.mInterClient.mMainCharacter.mID && obj.mState != 7 && _mHeroSound != null)
				{
					if(Global.mInterClient.mMainCharacter.mGender == 200)
					{
						_mHeroSound.GetComponent<AudioSource>().volume = 0.5f;
						_mHeroSound.PlaySound(152);
					}else
					{
						_mHeroSound.GetComponent<AudioSource>().volume = 0.5f;
						_mHeroSound.PlaySound(153);
					}
				}
				
				//怪物死亡音效
				if(obj.mObjectType == (int)ObjectType.OBJECT_MONSTER)
				{
					_MonsterSound.PlaySound(obj.mTeXiao);	
				}
				
				obj.die();

				// When the main character dies: pickup is cancelled with 32820, movement stops,
				// cross-map path-finding ends with 32806, and either the auto-relive alert or
				// 32870 follows.
				if(obj.mParam == Global.mInterClient.mMainCharacter.mID)
				{
					//取消自动拾取物品
					MsgDispatch.SendMsg(32820,false);
					DisplayMap.mTarget.StopMove();
					if(DisplayMap.mIsCrossAuto)
					{
						DisplayMap.mIsCrossAuto = false;
						MsgDispatch.SendMsg(32806,0);
					}
					if(Global.mInterClient.mMap.mOptionAutoAlive != 0)
					{
						Global.Alert(PromptString.cRecverAutoRelive);
					}else
					{
						MsgDispatch.SendMsg(32870,null);
					}
				}
				else
				{
					//判断是否和自己攻击的对象相同
					if(DisplayMap.mTarget.AttackTarget != null )
					{
						// Another object's death clears the main character's target only when it
						// was that target. Search resumes whenever auto fight is on.
						if((uint)messagebody["srcid"] == DisplayMap.mTarget.AttackTarget.mParam)
						{
							if(DisplayMap.mTarget.AttackTarget.mObjectType == (int)ObjectType.OBJECT_PLAYER)
							{
								mUIMsgRec.OplayerS.OpenOtherPlayer(false,true);
							}
							DisplayMap.mStartAutoFight = false;
							DisplayMap.mTarget.AttackTarget = null;
							DisplayMap.mLastFindTargetID = 0;
							if(DisplayMap.mAutoFightState != 0)
							{
								DisplayMap.mStartFindTarget = true;
							}
						}
					}else
					{
						//处理当不是攻击对象死亡的情况
						DisplayMap.mStartAutoFight = false;
						if(DisplayMap.mAutoFightState != 0)
						{
							DisplayMap.mStartFindTarget = true;
						}
					}
					
					// A one-shot attack ends on any other object's death, with the same mOneSkill
					// reset as map entry.
					if(DisplayMap.mOneAttack)
					{
						if(DisplayMap.mOneSkill == 100 && Global.mInterClient.mMainCharacter.mJob != 100)
						{
							DisplayMap.mOneSkill = 0;
						}
						DisplayMap.mOneAttack = false;	
					}
				}
			}
		}
	}
	
	
	void processRelive(object param)
	{
		Dictionary<object, object> messagebody = param as Dictionary<object, object>;

		if(messagebody != null && DisplayMap.mTarget!=null)
		{
			// The main character's revival re-enables pickup with 32820, stops movement, sends
			// 32871 and reruns the summon setup.
			uint ownerID = System.Convert.ToUInt32(messagebody["srcid"]);
			DisplayObjectPlayer obj = (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object(ownerID);
			if(obj != null)
			{
				if(ownerID == Global.mInterClient.mMainCharacter.mID)
				{
					MsgDispatch.SendMsg(32820,true);
					DisplayMap.mTarget.StopMove();
					
					MsgDispatch.SendMsg(32871,null);
					//英雄复活处理召唤兽
					StartCoroutine(SkillSlave());
				}
				
				//兔子复活的状态
				if(obj.mObjectType == (int)ObjectType.OBJECT_MONSTER && obj.mState != (int)ObjectandPlayerState.ePlayerDie)
				{
					obj.isRelive = true;
					return;
				}
				
				// Each present sprite is set to "default" and hidden before relive is called.
				if(obj.Clothing_sprite != null)
				{
					obj.Clothing_sprite.SetSprite(DisplayMap.GameItem,"default");
					obj.Clothing_sprite.gameObject.SetActive(false);
				}
				if(obj.Weapon_sprite != null)
				{
					obj.Weapon_sprite.SetSprite(DisplayMap.GameItem,"default");
					obj.Weapon_sprite.gameObject.SetActive(false);
				}
				if(obj.Wing_sprite != null)
				{
					obj.Wing_sprite.SetSprite(DisplayMap.GameItem,"default");
					obj.Wing_sprite.gameObject.SetActive(false);
				}
				if(obj.Mount_sprite != null)
				{
					obj.Mount_sprite.SetSprite(DisplayMap.GameItem,"default");
					obj.Mount_sprite.gameObject.SetActive(false);
				}
				
				if(obj.mEffect != null)
				{
					obj.mEffect.SetSprite(DisplayMap.GameItem,"default");
					obj.mEffect.gameObject.SetActive(false);
				}
				
				
				obj.relive();
				
			}
		}
	}

	
	/// <summary>
	/// Processes the injury.
	/// </summary>
	/// <param name="param">
	/// A <see cref="System.Object"/>
	/// </param>
	void ProcessInjury(object param)
	{
		Dictionary<object, object> messagebody = param as Dictionary<object, object>;
		 
		if(messagebody != null && DisplayMap.mTarget!=null)
		{
			uint ownerID = (uint)messagebody["srcid"];
			int hp = (int)messagebody["newhp"];
			int change = (int)messagebody["change"];
			int flags = (int)messagebody["flags"];
			uint attacker = System.Convert.ToUInt32((int)messagebody["attacker"]);
			
			//遭受到怪物的攻击后hp小于0.5，就停止挂机，使用道具喝药
			if(DisplayMap.mAutoFightState == 1 && ownerID == DisplayMap.mTarget.mParam 
				&& (((float)hp/Global.mInterClient.mMainCharacter.mMaxHp)<=0.5f))
			{
				// Reached in auto-fight state 1 when the main character's hp / mMaxHp is 0.5 or
				// less, for example 400 of 1000 gives 0.4.
				if(Global.mInterClient != null && Global.mInterClient.mMap != null)
				{
					//战神不做处理
					if(!Global.mInterClient.mMap.mMap_ID.Contains("fb4")
						&& !Global.mInterClient.mMap.mMap_ID.Contains("pk")
						&& !Global.mInterClient.mMap.mMap_ID.Contains("lwc") && PlayerPrefs.HasKey("hook9") 
                   		&& PlayerPrefs.GetInt("hook9") == 1)
					{
						// On other maps, with the "hook9" preference at 1, a hit from a player
						// stops the hook and uses an item. StartHook is then rescheduled one
						// second later; CancelInvoke first drops any pending call, so repeated
						// hits restart the timer rather than stacking it.
						lock(Global.mInterClient.mMap.mGhosts)
						{
							if(Global.mInterClient.mMap.mGhosts.ContainsKey(attacker.ToString()))
							{
								InterGhost igAttacker = Global.mInterClient.mMap.mGhosts[attacker.ToString()];
								if(igAttacker.mType == (int)ObjectType.OBJECT_PLAYER)
								{
									_hookController.StopHook();
									_hookController.AutoUseRandomItem();
									CancelInvoke("StartHook");
									Invoke("StartHook",1);
								}
							}
						}
					}
				}
			
			}
			
			DisplayObjectPlayer obj = (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object(ownerID);

			lock(Global.mInterClient.mMap.mGhosts)
			{
				if(obj != null)
				{
					if(Global.mInterClient.mMap.mGhosts.ContainsKey(ownerID.ToString()))
					{
					InterGhost ig = Global.mInterClient.mMap.mGhosts[ownerID.ToString()];
						
						// A dead ghost shows 0. Otherwise the new HP is shown against the stored
						// maximum.
						if(ig.mDead > 0)
						{
							obj.SetHP(0,0);
						}
						else
						{
							obj.SetHP(hp,ig.mMaxHp);
						}
					
						obj.injury();
						
						//自己打怪或者怪物打自己显示血量
						//召唤兽之间打要显示
						DisplayObjectPlayer atack = DisplayMap.mLayerMid.find_object(attacker) as DisplayObjectPlayer;
						// The damage number appears only when the main character or its slave is
						// the attacker or the victim.
						if((attacker == DisplayMap.mTarget.mParam )|| (ownerID == DisplayMap.mTarget.mParam )  || (atack != null && atack.mIsMainSlave ) || obj.mIsMainSlave)
						{
							obj.Add_Injury(change,attacker, false, flags);
							if(obj.mIsMain && obj.mMountReady)
							{
								obj.StartMountTimer();
							}
							
							//单人模式下对象过多时，优先隐藏后显示对方的角色

							if(ownerID == DisplayMap.mTarget.mParam && atack != null)
							{
									// When the main character is hit by an attacker hidden by the
									// player limit, the attacker is made visible. A limit of 0
									// skips the trimming below.
									if(DisplayMap.mShowPlayerNum != -1 && atack.HideObj)
									{
										if(DisplayMap.mShowPlayerNum != 0)
										{
											atack.HideObj = false;
											
											// With the visible count at the limit, visible objects
											// are hidden one by one until the count drops below
											// it. Example: limit 5 with 5 visible hides one,
											// leaving 4, and adding the attacker brings the count
											// back to 5.
											if(DisplayMap.mLayerMid.UnHideObjs.Count >= DisplayMap.mShowPlayerNum)
											{
												List<DisplayPixesObject> mUnHide= new List<DisplayPixesObject>(DisplayMap.mLayerMid.UnHideObjs.Values);
												foreach(DisplayPixesObject dop in mUnHide)
												{
													if(!DisplayMap.mLayerMid.HideObjs.ContainsKey(dop.mParam))
													{
														DisplayMap.mLayerMid.HideObjs.Add(dop.mParam,dop);
													}
													dop.Clothing_sprite.gameObject.SetActive(false);
													dop.Weapon_sprite.gameObject.SetActive(false);
													dop.Wing_sprite.gameObject.SetActive(false);
													dop.Mount_sprite.gameObject.SetActive(false);
													
													//设置隐藏标志
													dop.HideObj = true;
													
													DisplayMap.mLayerMid.UnHideObjs.Remove(dop.mParam);
													
													if(DisplayMap.mLayerMid.UnHideObjs.Count < DisplayMap.mShowPlayerNum)
													{
														break;
													}
												}
											}
											
											
											
											// The attacker moves from the hidden set to the
											// visible set. Its sprites turn on unless players are
											// hidden globally.
											if(!DisplayMap.mLayerMid.UnHideObjs.ContainsKey(atack.mParam))
											{
												DisplayMap.mLayerMid.UnHideObjs.Add(atack.mParam,atack);
											}
											if(DisplayMap.mLayerMid.HideObjs.ContainsKey(atack.mParam))
											{
												DisplayMap.mLayerMid.HideObjs.Remove(atack.mParam);
											}
											
											//如果是战神免隐
											if(!DisplayMap.PlayerHide)
											{
												atack.Clothing_sprite.gameObject.SetActive(true);
												atack.Weapon_sprite.gameObject.SetActive(true);
												atack.Wing_sprite.gameObject.SetActive(true);
												atack.Mount_sprite.gameObject.SetActive(true);
											}
										}else
										{
											atack.HideObj = false;
											
											if(!DisplayMap.mLayerMid.UnHideObjs.ContainsKey(atack.mParam))
											{
												DisplayMap.mLayerMid.UnHideObjs.Add(atack.mParam,atack);
											}
											
											if(DisplayMap.mLayerMid.HideObjs.ContainsKey(atack.mParam))
											{
												DisplayMap.mLayerMid.HideObjs.Remove(atack.mParam);
											}
											
											//如果是战神免隐
											if(!DisplayMap.PlayerHide)
											{
												atack.Clothing_sprite.gameObject.SetActive(true);
												atack.Weapon_sprite.gameObject.SetActive(true);
												atack.Wing_sprite.gameObject.SetActive(true);
												atack.Mount_sprite.gameObject.SetActive(true);
											}
										}
										
										obj.headgearPos();
									}
							//当主角被人砍的时候，会显示折叠广告（如过有的话）
							if(atack.mObjectType == (int)ObjectType.OBJECT_PLAYER ){
							// A hit from a player on the main character is reported to the game
							// panel.
							Global.uiMsgReceive._GamePanelController.TellGetHurt();
							}
							
							}
						}
						
						
						//处理主角受击声音
						if(ownerID == Global.mInterClient.mMainCharacter.mID && obj != null)
						{
							// The hit sound is chosen by the main character's gender. Volume is
							// set on this receiver's sound component, and playback goes through
							// the object's own reference.
							if(_mHeroSound != null)
							{
								if(Global.mInterClient.mMainCharacter.mGender == 200)
								{
									_mHeroSound.GetComponent<AudioSource>().volume = 1;
									obj._mHeroSound.PlaySound(150);
								}else
								{
									_mHeroSound.GetComponent<AudioSource>().volume = 1;
									obj._mHeroSound.PlaySound(151);
								}
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Called through Invoke by name from ProcessInjury.
	/// </summary>
	void StartHook()
	{
		_hookController.BeginHook();
	}
	
	/// <summary>
	/// 处理在场景内玩家Buff属性变化，设置显示的状态
	/// </summary>
	/// <param name='param'>
	/// Parameter.
	/// </param>
	void processPlayer_BuffChange(object param)
	{
	
		if(Global.mInterClient == null || Global.mInterClient.mMap == null)
		{
			return;
		}
		
		// Unlike most handlers, this body is keyed by string and needs "ID" (uint) and "status"
		// (InterStatus).
		Dictionary<string,object> messageBody = param as Dictionary<string,object>;
		
		if(messageBody == null)
		{
			return;	
		}
		
		uint id = (uint) messageBody["ID"];

		if(id != 0 && DisplayMap.mLayerMid != null)
		{
			lock(Global.mInterClient.mMap.mGhosts)
			{
				//查看是否包含此玩家数据
				if(Global.mInterClient.mMap.mGhosts.ContainsKey(id.ToString()))
				{
					InterGhost ig = Global.mInterClient.mMap.mGhosts[id.ToString()];
					if(ig != null)
					{
						InterStatus interStatus = (InterStatus)messageBody["status"];

						bool IsMainPlayer = false;
						
						//处理MainPlayer的Buff状态
						if(DisplayMap.mTarget != null && ig.mID == DisplayMap.mTarget.mParam)
						{
							IsMainPlayer = true;
						}
						
						//设置到播放器
						DisplayPixesObject object_player = DisplayMap.mLayerMid.find_object(id);
						
						if(object_player != null)
						{
							bool bplayeff = false;
							// The change is handled only when the ghost still holds that status
							// id. The stored status replaces the received one. A positive duration
							// is applied through BuffSelector; otherwise the matching visual flag
							// is cleared.
							int idtemp = interStatus.id;
							//判断当前状态包含才处理
							if(((Dictionary<object,object>)ig.mStatus).ContainsKey(interStatus.id))
							{
								interStatus = (InterStatus)((Dictionary<object,object>)ig.mStatus)[interStatus.id];
								if(interStatus != null && interStatus.dura > 0)
								{
									//选择器模式
									bplayeff = new BuffSelector(BuffController.Instance).Buff_Hander(IsMainPlayer, idtemp, interStatus, object_player,bplayeff,true);
       							}
								else if(interStatus != null)
								{
									switch(idtemp)
									{
									case (int)StatusDef.SKILL_STAUTS_DUNNSHIELD:
										object_player.mMofadun = false;
										break;
										
									case (int)StatusDef.SKILL_STAUTS_INVISIBLE:
										object_player.mAlphaColor = false;
										break;
										
									case (int)StatusDef.SKILL_STAUTS_POISON:
										object_player.mGreenColor = false;
										break;
										
									case (int)StatusDef.SKILL_STAUTS_PETRIFACTION://火焰亡灵灰化后不可操作
										object_player.mGrayColor = false;
										object_player.mPetrifaction = false;
										break;
									}

									//从Buff列表中移除
									if(IsMainPlayer)
									{
										// Expired buffs are removed from the buff list only for
										// the main character.
										BuffController.Instance.RemoveBuffItem(idtemp);
									}
								}
								
								//播放解除音效
								if(bplayeff)
								{
									
									// When BuffSelector reports it, a type 412 effect is played on
									// the object through processPlay_Effect. That method locks
									// mGhosts again; the C# lock allows the same thread to
									// re-enter it.
									Dictionary<object,object> eff = new Dictionary<object,object>();
									eff["skill_name"] = "skill412";			//技能名称
									eff["skill_type"] = 412;				//技能类型
									eff["paramID"] = object_player.mParam;	//参数ID
									eff["resID"] = 0;						//资源ID
									eff["ownerID"] =object_player.mParam;   //目标ID
									eff["paramX"] = object_player.mPixelPositionX;//X坐标
									eff["paramY"] = object_player.mPixelPositionY;//Y坐标
									processPlay_Effect(eff);				
								}

								
							}
						}
						
						//无论是主角还是否都要初始化
						if(IsMainPlayer)
						{
							// For the main character the buff list is always finalised with
							// InitOver, whether or not anything changed.
							BuffController.Instance.InitOver();
						}
					}
				}				
			}

		}
	}
	
	/// <summary>
	/// 处理在场景内玩家Buff属性
	/// </summary>
	/// <param name='param'>
	/// Parameter.
	/// </param>
	void processPlayer_Buff(object param)
	{
		// The parameter must be a boxed uint. Id 0 and a missing layer are ignored.
		uint id = (uint)param;
		
		if(id == 0 || DisplayMap.mLayerMid == null)
		{
			return;	
		}
		
		lock(Global.mInterClient.mMap.mGhosts)
		{	
			if(!Global.mInterClient.mMap.mGhosts.ContainsKey(id.ToString()))
			{
				return;	
			}
			
			InterGhost ig = Global.mInterClient.mMap.mGhosts[id.ToString()];

			if(ig == null)
			{
				return;	
			}				
				
				
			bool IsMainPlayer = false;
			
			//处理MainPlayer的Buff状态
			if(DisplayMap.mTarget != null && ig.mID == DisplayMap.mTarget.mParam)
			{
				IsMainPlayer = true;				
				// For the main character the buff list is reset with Init before the statuses are
				// replayed.
				BuffController.Instance.Init();
			}
			
			//设置到播放器
			DisplayPixesObject object_player = DisplayMap.mLayerMid.find_object(id);
			
			// All colour and petrification flags are cleared first, then rebuilt from every status
			// the ghost holds.
			if(object_player != null)
			{
				//改变原有状态
				object_player.mAlphaColor = false;
				object_player.mGreenColor = false;
				object_player.mBlueColor = false;
				object_player.mPetrifaction = false;
				object_player.mGrayColor = false;
				
				bool bplayeff = false;
				int key = 0;

				//如果有数据则处理
				foreach(object statusBorad in ((Dictionary<object,object>)ig.mStatus).Keys)
				{
					// Keys are boxed ints. Positive durations go through BuffSelector, the rest
					// clear their visual flag.
					key = (int)statusBorad;
					InterStatus interStatus = ((Dictionary<object,object>)ig.mStatus)[key] as InterStatus;
					
					if(interStatus != null && interStatus.dura > 0)
					{
						//选择器模式
						bplayeff = new BuffSelector(BuffController.Instance).Buff_Hander(IsMainPlayer, key, interStatus, object_player, bplayeff, false);
					}
					else if(interStatus != null)
					{
						switch(key)
						{
							case (int)StatusDef.SKILL_STAUTS_DUNNSHIELD :
							object_player.mMofadun = false;
							break;
							
							case (int)StatusDef.SKILL_STAUTS_INVISIBLE:
							object_player.mAlphaColor = false;
							break;
							
							case (int)StatusDef.SKILL_STAUTS_POISON:
							object_player.mGreenColor = false;
							break;
							
							case (int)StatusDef.SKILL_STAUTS_PETRIFACTION://火焰亡灵灰化后不可操作
							object_player.mGrayColor = false;
							object_player.mPetrifaction = false;
							break;
						}
						
						//从Buff列表中移除
						if(IsMainPlayer)
						{
							BuffController.Instance.RemoveBuffItem(key);
						}
					}
				}


				
				//播放解除音效
				if(bplayeff)
				{	
					Dictionary<object,object> eff = new Dictionary<object,object>();
					eff["skill_name"] = "skill412";			//技能名称
					eff["skill_type"] = 412;				//技能类型
					eff["paramID"] = object_player.mParam;	//参数ID
					eff["resID"] = 0;						//资源ID
					eff["ownerID"] =object_player.mParam;   //目标ID
					eff["paramX"] = object_player.mPixelPositionX;//X坐标
					eff["paramY"] = object_player.mPixelPositionY;//Y坐标
					processPlay_Effect(eff);				
				}
			}		
			
			//无论是主角还是否都要初始化
			if(IsMainPlayer)
			{//角色初始化完毕发送消息到BuffManager
				// The main character's ring buffs are re-added before the list is finalised.
				CheckRingBuff();
				BuffController.Instance.InitOver();
			}	
		}
		
	}
	
	/// <summary>
	/// 麻痹状态
	/// </summary>
	/// <param name='obj'>
	/// Object.
	/// </param>
	public  void CheckParalysis(DisplayPixesObject  obj)
	{
		// The lowest bit of mTeXiao controls the paralysis marker. Example: 6 is "110", so the
		// last character is '0' and any marker is removed.
		string binary = Convert.ToString(obj.mTeXiao, 2); // int 转为二进制 值为 1001011
		char status = binary[binary.Length - 1];
		//移动状态
		if( status == '1' && obj.ParalysisStat == null)
		{
			GameObject objMapItem = (GameObject)Instantiate(Res_Paralysis);
			objMapItem.transform.parent = obj.transform;
			objMapItem.transform.localPosition = new Vector3(-76,40,0.04f);
			objMapItem.transform.localScale = new Vector3(120,120,120);
			obj.ParalysisStat = objMapItem.GetComponent<tk2dSprite>();
		}
		else if(status == '0'&& obj.ParalysisStat != null)
		{
			// After Destroy, the field compares equal to null under Unity rules, so a later '1'
			// creates a new marker.
			GameObject.Destroy(obj.ParalysisStat.gameObject);
		}
	}
	
		public void CheckRingBuff()
		{
			if(Global.mInterClient.mMainCharacter.mItems == null)
			{
				return;
			}
			
			// Each entry pairs a bit position in the main character's mEquipEffect with a buff id
			// and text. Every entry is either created or removed, so the list always matches the
			// current bits.
			List<RingBuff> mBuffs = new List<RingBuff>();
			
			mBuffs.Add(new RingBuff(1, 50103, "攻击时有一定几率使目标进入麻痹状态,被麻痹的目标将无法移动及反击" ));
			mBuffs.Add(new RingBuff(2, 50104, "使用当前魔法抵消所受到的伤害"));
			mBuffs.Add(new RingBuff(3, 50105, "死亡后有一定几率满血满蓝复活"));
			mBuffs.Add(new RingBuff(4, 50106, ""));
			mBuffs.Add(new RingBuff(5, 50107, "濒临死亡的一段时间进入反击状态，攻击大幅提升")); 
			mBuffs.Add(new RingBuff(6, 50108, "使用后进入隐身状态，攻击或被招式命中时自动解除隐身")); 
			mBuffs.Add(new RingBuff(7, 50109, "对目标造成伤害的同时，立即为自身回复当前所造成伤害值一定百分比的血量"));
			mBuffs.Add(new RingBuff(8, 50110, "通过祝福油获得的幸运值基础上，额外增加一定的幸运值"));
			mBuffs.Add(new RingBuff(9, 50111, "提升一定的暴击率"));

			
			string binary = Convert.ToString(Global.mInterClient.mMainCharacter.mEquipEffect, 2); // int 转为二进制
			
			for( int i=0; i<mBuffs.Count; i++)
			{
				RingBuff bf = mBuffs[i];
				
				// The test always uses the main character's mEquipEffect, whichever object
				// triggered the call.
				if(new AttributeUtil().hasRingEffect(binary,bf.rightPosition))
				{
					BuffController.Instance.CreateBuffItem(bf.id.ToString(), bf.id, bf.desc, bf.time);
				}
				else
				{
					BuffController.Instance.RemoveBuffItem(bf.id);	
				}
			}
		}
		
		/// <summary>
		/// 参数为附近的人字典
		/// </summary>
		/// <param name="param">
		/// A <see cref="System.Object"/>
		/// </param>
		void processPlayerTitle(object param)
		{
			Dictionary<object, object> messagebody = param as Dictionary<object, object>;
			
			if(messagebody != null)
			{
				// The name is stored first, so players displayed later can take the title in
				// processMapMeet.
				ZhanShenName = (string)messagebody["name"];
				lock(Global.mInterClient.mMap.mGhosts)
				{
					foreach(InterGhost ig in Global.mInterClient.mMap.mGhosts.Values)
					{
						//在主角还在的情况下
						if(ig.mName ==(string)messagebody["name"])
						{
							// The first ghost with that name gets the title and the method
							// returns. With no match, any title is destroyed and the main
							// character's headgear is repositioned 0.1 seconds later.
							SetPlayerTitle(ig.mID);	
							return;
						}
					}
	 			}
				//在主角不在的情况下
				if(ZhanShenTitle != null)
				{
					Destroy(ZhanShenTitle);	
				}
				Invoke("RefreshmMainPlayerTitle",0.1f);
			}
		}
		
		void SetPlayerTitle(uint id)
		{
			if(DisplayMap.mLayerMid == null)
				return;
				
			DisplayObjectPlayer displayPlayer = (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object(id);

			// ZhanShenID is recorded even when the player is not displayed. In that case any
			// existing title is destroyed.
			ZhanShenID = id;
			
			if(displayPlayer != null)
			{
				// A single title is reused: created once, then reparented and repositioned onto
				// the current holder before headgearPos moves the headgear.
				if(ZhanShenTitle == null)
				{//添加战神头衔
					//战神脚下光效制作
					 ZhanShenTitle = (GameObject)Instantiate(Resources.Load("GameController/Player/ZhanShenTitle"));
				}
				ZhanShenTitle.transform.parent = displayPlayer.gameObject.transform;
				ZhanShenTitle.transform.localPosition =	 new Vector3(26.6f,120,0);
				ZhanShenTitle.transform.localScale = new Vector3(1,1,0.65f);
				
				//战神头衔上移
				displayPlayer.headgearPos();
			}else
			{
				if(ZhanShenTitle != null)
				{//移除战神头衔
					Destroy(ZhanShenTitle);
				}
			}
		}
		
		void RefreshmMainPlayerTitle()
		{
			if(Global.mInterClient != null && Global.mInterClient.mMainCharacter != null)
			{
				if(DisplayMap.mTarget != null)
				{
					DisplayObjectPlayer dop = DisplayMap.mTarget.GetComponent<DisplayObjectPlayer>();
					if(dop != null)
					{
						dop.headgearPos();
					}
				}
			}
		}
		
		/// <summary>
		/// 
		/// </summary>
		/// <param name="param">
		/// A <see cref="System.Object"/>
		/// 服务器发来的枚举值
		/// </param>
		void processNpcShowFlags(object param)
		{
			// The parameter must be an InterGhost. It uses the same flag mapping as
			// processMapMeet: 1 accept, 10 complete, otherwise hidden.
			InterGhost ig = (InterGhost)param;
			
			if(ig == null)
			{
				return;
			}

			//查找出地图中的desple采集物
			DisplayObjectPlayer objFind = (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object(ig.mID);
			
			if(objFind == null)
			{
				return;
			}
			
			switch(ig.mNpcShowFlags)
			{
			case 1:
				objFind.Npc_flags.npcFlagAccept();
				break;
			case 10:
				objFind.Npc_flags.npcFlagComlete();
				break;
			default:
				objFind.Npc_flags.gameObject.SetActive(false);
				break;
			}
		}
		
		void processGotoEnd(object param)
		{
			//只处理自动寻路对象;
			DisplayMap.mContinuFindRoud = string.Empty;
		
			// The name "autofightstart" is replaced by the current task's target name.
			if(DisplayMap.mLastFindTargetName == "autofightstart"){
				DisplayMap.mLastFindTargetName = _xmlDataParse.FindTaskTargetName(_xmlDataParse.mTaskHtml);
			}
			
			//采集完毕 寻路参数置回
			DisplayMap.mIsPickUpItem = false;
				
				
			//如果是挂机状态 则跳过攻击判断
			if(DisplayMap.mIsOutHookPoint && DisplayMap.mAutoFightState == 1)
			{
				// An out-of-hook-point trip during auto-fight state 1 only resumes target search.
				DisplayMap.mIsOutHookPoint = false;
				DisplayMap.mStartFindTarget = true;
				return;
			}
			
			if(DisplayMap.mTarget == null)
			{
				return;	
			}

			//自动结束时判断是否已经到达目标地图 如果到达关闭自动 此时场景确定网络连通但Obj不一定拿到
			if(Global.mInterClient != null && Global.mInterClient.mMap != null && Global.mInterClient.mMap.mMap_ID == DisplayMap.mLastFindMap)
			{
				// Cross-map path-finding ends when the character is within 2 tiles of the target
				// on both axes on the target map. Example: target (50,60) and position (52,59)
				// ends it and sends 32806.
				if(Math.Abs(DisplayMap.mTarget.mLogicPositionX - DisplayMap.mLastFindMapX) <= 2 && Math.Abs(DisplayMap.mTarget.mLogicPositionY - DisplayMap.mLastFindMapY) <= 2)
				{
					DisplayMap.mIsCrossAuto = false;
					MsgDispatch.SendMsg(32806,0);
				}
			}	
			
			// A pending one-shot attack with a target starts fighting at once and skips the ghost
			// scan.
			if(DisplayMap.mTarget.AttackTarget != null && DisplayMap.mOneAttack)
			{
				if( DisplayMap.mTarget != null && DisplayMap.mTarget._hookController != null )
				{
					DisplayMap.mUseSkillNowFlag = true;
				}
				
				DisplayMap.mStartAutoFight = true;
				return;
			}

			//当进入Map之后，对在一起的玩家进行相关的行为处理
			lock(Global.mInterClient.mMap.mGhosts)
			{
			// Ghosts are scanned in the dictionary's enumeration order. The first type handler
			// that returns true ends the scan.
			foreach(InterGhost ig in Global.mInterClient.mMap.mGhosts.Values)
			{
				switch(ig.mType)
				{
					//找到需要对话的NPC，发送对话请求，记录NPC信息
					case (int)ObjectType.OBJECT_NPC : 
						if(HandleTypeNpc(ig)){
						return;}
					   break;
				
					case (int)ObjectType.OBJECT_PLAYER:
					//处理PK判断是否是怪物
						if(HandleTypePlayer(ig)){
						return;}
						break;

					case (int)ObjectType.OBJECT_MONSTER :
						if(HandleTypeMonster(ig)){
						return;}
						break;
						
					//找到需要采集的物品，发送采集请求，记录采集信息
					case (int)ObjectType.OBJECT_PLANT :
						if(HandleTypePlant(ig)){
						return;}
						break;
						
					case (int)ObjectType.OBJECT_MAPITEM :
						if(HandleTypeMapItem(ig)){
						return;}
						break;
				}
			}
			}
		}
		
		//因为事件是在lock里触发的 如果再调用lock代码块容易出死锁问题
		bool HandleTypeNpc(InterGhost ig)
		{
			// Matches by name. If the dialog panel is already open for the same NPC, the talk is
			// not sent again. Otherwise the NPC becomes the target, its sound plays, and NpcTalk
			// is sent with "100".
			if(ig.mName == DisplayMap.mLastFindTargetName)
			{
				TalkToNpc = true;
				LastFindNpcName = ig.mName;
				LastFindNpcID = ig.mID;
				
				DisplayMap.mIsCrossAuto = false;
				
				//判断正在做的任务是否对话，如果正在否则发送对话
				//如果有对话窗口,且NPC名称相同
				if(_xmlDataParse.dialogPanel.activeSelf || _xmlDataParse.dialogPanelSpecial.activeSelf)
				{
					//已经打开对话面板还来同一个NPC
					if(_xmlDataParse.mTalkNPCName == ig.mName)
					{
						return true;
					}	
				}
				if(DisplayMap.mLayerMid != null)
				{
					mTalkNpc = DisplayMap.mLayerMid.find_object(LastFindNpcID);
					
					if(mTalkNpc != null)
					{
						DisplayMap.mTarget.AttackTarget = mTalkNpc;

							_xmlDataParse.PlayNpcSound(LastFindNpcName,mTalkNpc.transform.position);

					}
				}
				Global.mInterClient.NpcTalk((int)LastFindNpcID,"100");	
				return true; 
			}	
			return false;
		}
		
		bool HandleTypePlayer(InterGhost ig)
		{
			// Non-NPC handlers end any NPC talk first. Fighting starts only when this player is
			// mMonTarget and the current target still exists in the layer.
			NpcTalkOver(); // NPC对话结果
			if(DisplayMap.mTarget != null && DisplayMap.mTarget.AttackTarget != null)
			{
				if(ig.mID == DisplayMap.mMonTarget)
				{
					DisplayPixesObject dop = DisplayMap.mLayerMid.find_object(DisplayMap.mTarget.AttackTarget.mParam);
					if(dop != null)
					{
						DisplayMap.mIsCrossAuto = false;
						if(DisplayMap.mTarget != null && DisplayMap.mTarget._hookController != null)
						{
							DisplayMap.mUseSkillNowFlag = true;
						}
						DisplayMap.mStartAutoFight = true;
				
						return true;
					}
				}
				
			}
			return false;
		}
		
		bool HandleTypePlant(InterGhost ig)
		{
			NpcTalkOver(); // NPC对话结果
			//自动接取的采集任务
			if(DisplayMap.mIsDoTask)
			{
				if(ig.mName ==DisplayMap.mLastFindTargetName)
				{
					DisplayMap.mIsDoTask = false;
					DisplayMap.mIsCrossAuto = false;
					DisplayMap.mAutoFightState = 0;
					DisplayMap.mStartAutoFight = false;
					DisplayMap.mPlantLoading.DownMount();
					DisplayMap.mIsCollecting = true; 
					//loading条计时器显示
					DisplayMap.mPlantLoading.StartToCollectPlant();
					return true;
				}
				
			}
			
			if(DisplayMap.mTarget != null)
			{
					if(ig.mID == DisplayMap.mLastFindTargetID)
					{
						DisplayMap.mIsCrossAuto = false;
						DisplayMap.mAutoFightState = 0;
						DisplayMap.mStartAutoFight = false;
						DisplayMap.mPlantLoading.DownMount();
						DisplayMap.mTarget.addPlantLoading();
						return true;
					}
			}
			return false;
		}
		
		bool HandleTypeMapItem(InterGhost ig)
		{
			NpcTalkOver(); // NPC对话结果
			
			// A match by last found id sends the pickup and clears the search target. It returns
			// true only when auto fight is on, so otherwise the scan continues.
			if(ig.mID == DisplayMap.mLastFindTargetID)
			{
				Global.mInterClient.PickUp(ig.mID);
				DisplayMap.mPickUpItemID = ig.mID;
				DisplayMap.mLastFindTargetName = string.Empty;
				DisplayMap.mLastFindTargetID = 0;
				//如果是自动挂机
				if(DisplayMap.mAutoFightState != 0)
				{
					DisplayMap.mStartFindTarget = true;
				
					return true;
				}
			}	
			return false;
		}
		
		bool HandleTypeMonster(InterGhost ig) {
			NpcTalkOver(); // NPC对话结果
			//自动接取的采集任务
			if(DisplayMap.mAutoFightState == 0)
			{//自己打怪后都会走到这里，此时挂机状态肯定为0，所以要返回.
				if(DisplayMap.mIsDoTask || DisplayMap.mIsDoingTask)
				{//寻路过程中闯进杀人任务
					if(DisplayMap.mLastFindTargetName.Contains("任意怪") || ig.mName ==DisplayMap.mLastFindTargetName )
					{
						DisplayMap.mIsDoTask = false;
						DisplayMap.mIsCrossAuto = false;
						DisplayMap.mAutoFightState = 2;
						DisplayMap.mStartFindTarget = true;
						//打怪进行处理
						return true;
					}
				}
			}
			
			// A monster matching the last found id ends the scan. If it is dead, the search
			// resets. Otherwise it becomes the attack target and fighting starts.
			if(ig.mID == DisplayMap.mLastFindTargetID)
			{
				DisplayPixesObject d_monster = DisplayMap.mLayerMid.find_object(DisplayMap.mLastFindTargetID);
				DisplayObjectPlayer d_player = d_monster as DisplayObjectPlayer;

				if(d_player != null && d_player.mState == (int)ObjectandPlayerState.ePlayerDie)
				{
					DisplayMap.mMonTarget = 0;
					DisplayMap.mIsCrossAuto = false;
					//怪物死亡返回继续寻找
					return true;
				}
				
				if(DisplayMap.mTarget != null)
				{
					if(d_monster != null)
					{
						DisplayMap.mTarget.AttackTarget = d_monster;

						if(DisplayMap.mTarget != null && DisplayMap.mTarget._hookController != null)
						{
							DisplayMap.mUseSkillNowFlag = true;
						}

						DisplayMap.mStartAutoFight = true;
					}
				}
				
				DisplayMap.mMonTarget = 0;
				
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Processs the index of the map.
		/// </summary>
		/// <param name='param'>
		/// Parameter.
		/// </param>
		void processMainPlayerPosition(object param)
		{
			// mUpdatePos is reset before any checks, so it is cleared even when the body is
			// rejected. The body must be a Dictionary<string,int> with "cpos_x", "cpos_y" and
			// "cdir".
			DisplayMap.mUpdatePos = false;
			
			Dictionary<string ,int> messageBody = param as Dictionary<string,int>;
			
			
			if(messageBody == null)
			{
				return;	
			}
						
				if(!messageBody.ContainsKey("cpos_x") || !messageBody.ContainsKey("cpos_y") || !messageBody.ContainsKey("cdir"))
				{
					return;	
				}
			
				// The server path is followed only when the client still stands at the reported
				// tile facing the reported direction. Then Goto heads for "spos_x", "spos_y".
				if(DisplayMap.mTarget.mLogicPositionX == messageBody["cpos_x"] && DisplayMap.mTarget.mLogicPositionY == messageBody["cpos_y"] && DisplayMap.mTarget.mPlayer.Direction ==(int)messageBody["cdir"])
				{
					if(messageBody.ContainsKey("spos_x") && messageBody.ContainsKey("spos_y") && messageBody.ContainsKey("sdir"))
					{
						int gotox = (int)messageBody["spos_x"];
						int gotoy = (int)messageBody["spos_y"];
						DisplayMap.mTarget.Goto(gotox,gotoy,(int)0);
					}
				}
			
		}
		/// <summary>
		////寻路副本MAP，进图时判断是否继续寻找
		/// </summary>
		void ContinuFindRoad()
		{
			//判断需要继续让人物走到当前的NPC那里给以角度
			if(!string.IsNullOrEmpty(DisplayMap.mContinuFindRoud))
			{
				Global.AFDebug("ContinuFindRoad > " + DisplayMap.mContinuFindRoud);
				string newmapid = string.Empty;

				//NPC坐标
				string task_target = string.Empty;
				//副本npc的x,Y坐标
				int TextX = 0;
				int TextY = 0;
				
				// The string is split on '_': part 0 is the map id, parts 1 and 2 are x and y, and
				// part 4 is the target; part 3 is not read. Example: "m1_12_34_x_Npc" gives map
				// m1, tile (12,34) and target Npc. A field that fails to parse leaves 0.
				string[] tempContinue = DisplayMap.mContinuFindRoud.Split('_');
				
				if(tempContinue.Length > 0)
				{
					newmapid = tempContinue[0];
				}
				
				if(tempContinue.Length > 1)
				{			
					Int32.TryParse(tempContinue[1],out TextX);
				}

				if(tempContinue.Length > 2)
				{			
					Int32.TryParse(tempContinue[2],out TextY);
				}
				
				if(tempContinue.Length > 4)
				{
					task_target = tempContinue[4];
				}

				DisplayMap.mLastFindMap = newmapid;
				DisplayMap.mLastFindMapX = TextX;
				DisplayMap.mLastFindMapY = TextY;
				DisplayMap.mLastFindTargetName = task_target;
				DisplayMap.mWalk = 1;
			}
		}
		
		/// <summary>
		/// Process the index of the NPC  name color.
		/// </summary>
		/// <param name='param'>
		/// Parameter.
		/// </param>
		void processNPCNameChange(object param)
		{
			// Convert.ToUInt32 accepts any numeric boxed id.
			uint id = Convert.ToUInt32(param);
			
			if(DisplayMap.mLayerMid == null || Global.mInterClient.mMap == null)
			{
				return;	
			}
			
			lock(Global.mInterClient.mMap.mGhosts)
			{//目前只有npc名字在切换地图时改变
				DisplayPixesObject tan = DisplayMap.mLayerMid.find_object(id);
			
				InterGhost ig = (InterGhost)Global.mInterClient.mMap.mGhosts[id.ToString()];
					
				if(tan == null || ig == null)
				{
					return;	
				}
				
				if(!DisplayMap.mShowPlayerName)
				{
					return;	
				}
				
				//获取名称修正逻辑
				int label =ig.mName.IndexOf("||");
				string npcName = label == -1 ? ig.mName : ig.mName.Substring(label + 2, ig.mName.Length - (label + 2));
				//设置名称,先切换地图，后接受下一个地图的数据
				tan.SetName(npcName,ig.mNameColor,false);
			}
			
		}
		
		void processOperatorMount(object param)
		{
			// The cast requires a Dictionary<string,int>. The "id" entry is unboxed to uint, and
			// flags 0 sets mSetectMount while any other value clears it.
			Dictionary<string,int> messageBody = (Dictionary<string ,int>)param;

			if(messageBody==null)
			{
				return;
			}
			
			uint uniqueId = (uint)messageBody["id"];

			DisplayPixesObject player = DisplayMap.mLayerMid.find_object(uniqueId);

			if(player == null)
			{
				return;
			}

			if((int)messageBody["flags"] == 0)
			{
				player.mSetectMount = true;
			}
			else
			{
				player.mSetectMount = false;
			}
		}
		
		void processFindRoadGoto(object param)
		{
			//寻路的时候协议双方都会发来这个，客户端判断是否已经寻路到位(过图后寻路对象为引导对象)
				if(DisplayMap.mTarget != null)
				{
					// The body needs "map", "x", "y", "target" and "walk". They are copied into
					// DisplayMap before CrossAutoFindRoad starts with the current mFlyToFight.
					DisplayMap.mTarget.StopMove();
				}
				DisplayMap.mTarget.AttackTarget = null;
				DisplayMap.mStartFindTarget = false;
				DisplayMap.mIsDoingTask = true;
				Dictionary<object, object> mBody = (Dictionary<object, object>)param;
				DisplayMap.mLastFindMap = (string)mBody["map"];
				DisplayMap.mLastFindMapX = (int)mBody["x"];
				DisplayMap.mLastFindMapY = (int)mBody["y"];
				DisplayMap.mLastFindTargetName = (string)mBody["target"];
				DisplayMap.mWalk = (int)mBody["walk"];
				DisplayMap.CrossAutoFindRoad(DisplayMap.mLastFindMap, DisplayMap.mLastFindMapX, DisplayMap.mLastFindMapY, DisplayMap.mLastFindTargetName, DisplayMap.mWalk, DisplayMap.mFlyToFight, false);
		}
		
		public void NpcTalkOver(){
			
			// Does nothing when no talk is active. Otherwise it clears every talk field together.
			if(!TalkToNpc)
				return ;

			LastFindNpcName = string.Empty;
			LastFindNpcID = 0;
			mTalkNpc = null;
			TalkToNpc = false;
		}
		
		/// <summary>
		/// One ring effect: the bit position passed to AttributeUtil.hasRingEffect, the buff id and
		/// text given to BuffController, and a time that defaults to 0.
		/// </summary>
		private class RingBuff
		{
			public int rightPosition;
			public int id;
			public string desc;
			public float time;
			
			public RingBuff(int rightPosition, int id, string desc, float time = 0)
			{
				this.rightPosition = rightPosition;
				this.id = id;
				this.desc = desc;
				this.time = time;
			}
		}
		
	}
