/*
 * Drives the locally controlled player character: it turns taps, joystick input and auto-fight
 * decisions into grid moves, path following and skill use, and sends each step to the server
 * through Global.mInterClient. Movement goes one step at a time. Goto, GotoSlow and Follow only
 * set target state (mFindingTarget*, mFollowTarget and flags). Each time DoAction finds the
 * character stopped, UpdateActionEnd advances following, then A* path walking, then joystick
 * walking. Targeting goes through the AttackTarget property, which moves a shared ring object and
 * toggles name/HP bars; attack, autoAttack and AttackButton decide whether to walk closer first or
 * cast. Update reads and resets static DisplayMap state (auto-fight flags, last target name, route
 * dots) every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AFEngine;
using InterMsg;

public class DisplayGameObjectMain : DisplayObjectPlayer
{
	/// <summary>
	/// True while a Goto/GotoSlow/Follow destination is pending; UpdateActionEnd checks it at each
	/// step end to call DoFindRoad.
	/// </summary>
	private bool mFinding;
	/// <summary>
	/// True while mAStarArray holds a path being walked; cleared by StopAStarFindRoad so the next
	/// DoFindRoad computes a new path.
	/// </summary>
	private bool mAStarFinding;
	/// <summary>
	/// Grid path from DisplayMap.FindRoad; AStarFindRoad locates the current cell in it and steps
	/// to the entry after it.
	/// </summary>
	public List<Vector2> mAStarArray;
	private int mAStarLastX;
	private int mAStarLastY;
	/// <summary>
	/// -1 in both coordinates means no destination; StopGoto restores these values.
	/// </summary>
	private int mFindingTargetX = -1;
	private int mFindingTargetY = -1;
	/// <summary>
	/// Compared against the squared grid distance in DoFindRoad, so 2 means arrival on the target
	/// cell or any of its 8 neighbours (1*1+1*1 = 2), and 0 means the exact cell.
	/// </summary>
	private int mFindingRange = 2;
	private bool mFollowing;
	/// <summary>
	/// Per-axis (Chebyshev) distance at which following counts as arrived, checked in DoFollow.
	/// </summary>
	private int mFollowRange = 1;
	private DisplayPixesObject mFollowTarget;
	private bool mTurning;
	private int mTurnTargetDir;
	
	private Texture2D mBiGotoTarget1; //可行走的路efefef
	private Texture2D mBiGotoTarget2; //可行走的路
	private Texture2D mBiGotoTarget3; //不可行走的路
	private Texture2D mBiTarget1; // cf2222
	private Texture2D mBiTarget2; // 1e3c2f
	private Texture2D mBiTarget3; // d40000
	private Texture mBiAutoBD; // 战斗状态
	public bool mShowAutoFight;
	public bool mShowAutoFind;

	InterSource.VDD autoVDD;
	public HookController _hookController;
	XmlDataParse _xmlDataParse;
	
	/// <summary>
	/// Guards the ChangeLastTarget coroutine so it is started once when the target is lost, not
	/// again every frame.
	/// </summary>
	bool mLastTargetTimeBool = false;
	public int mPlantMaxHP; //植物生长的最大血量
	public int mPlantCurHP; //植物生长的当前血量
	public int mAutoFindByWalk;
	
	//currentTarget
	private GameObject TargetRingObj;//target ring
	/// <summary>
	/// Setting a target first hides the previous target's name/HP bar (players and monsters only),
	/// then moves the ring under the new target at local offset (26,-18,0). Players and monsters
	/// get their bar shown, and a player target also raises GM_TARGET_CHANGED. Assigning null parks
	/// the ring under _gameMsgReceive and hides it.
	/// </summary>
	public DisplayPixesObject AttackTarget {
		get{
			return mAttackTarget;
		}
		set{
			if(mAttackTarget != null)
			{
				DisplayObjectPlayer tp = (DisplayObjectPlayer)mAttackTarget;
				if(tp != null){
					if(tp.mObjectType == GameObjectType.GAMEOBJECT_PLAYER || tp.mObjectType == GameObjectType.GAMEOBJECT_MONSTER)
					{
						tp.ShowName_Hp = false;
						// Re-applying the current HP values refreshes the bar after ShowName_Hp
						// changes.
						tp.SetHP(tp.mCurHp, tp.mMaxHp);
					}
				}
			} 
			if(value != null) {
				mAttackTarget = value;
				// Parenting the ring to the target makes it follow that object without per-frame
				// updates.
				TargetRingObj.transform.parent = mAttackTarget.gameObject.transform;
				TargetRingObj.transform.localPosition = new Vector3(26, -18, 0);
				DisplayObjectPlayer atp = (DisplayObjectPlayer)mAttackTarget;
				if(atp != null){
					if(atp.mObjectType == GameObjectType.GAMEOBJECT_NPC){
						// NPCs get a different ring sprite; ShowTargetRingObj also starts the
						// fade-in when the ring was hidden.
						ShowTargetRingObj(true);
					}else{
						ShowTargetRingObj(false);
					}
					
					if(atp.mObjectType == GameObjectType.GAMEOBJECT_PLAYER || atp.mObjectType == GameObjectType.GAMEOBJECT_MONSTER)
					{
						atp.ShowName_Hp = true;
						atp.SetHP(atp.mCurHp, atp.mMaxHp);
					}
					if(atp.mObjectType == GameObjectType.GAMEOBJECT_PLAYER){
						MsgDispatch.SendMsg(GameMsg.GM_TARGET_CHANGED, atp.mParam);
					}
				}
			}
			else {
				TargetRingObj.transform.parent = _gameMsgReceive.gameObject.transform;
				TargetRingObj.SetActive(false);
				mAttackTarget = null;
			}
		}
	}

	private DisplayPixesObject mAttackTarget;
	/// <summary>
	/// Passed with GM_START_ATTACK when DoFindRoad reaches its destination; autoAttack sets it to
	/// true.
	/// </summary>
	public bool FindRoadAttack;
	
	/// <summary>
	/// Seconds accumulated in Update while auto-fighting; once it reaches 2 and an adjacent living
	/// monster is the target, it resets to 0 and a new target search is requested.
	/// </summary>
	public float attackTime; //计算攻击间隔
	public TabEffect mTabEffect; //处理箱子
	GameMsgReceive mGameMsg;
	
	/// <summary>
	/// Enables the title sprite animation in Update; SetMainPlayerTitle turns it on.
	/// </summary>
	bool StartSetTitle = false; //是否监听
	float FreshTitleTime = 0f; //换名字的速度
	int TitleIndex = 0; //名字下标
	// Use this for initialization
	void Start ()
	{
		mFollowing = false;
		mDispatchEvent = true;
		
		// Deferred by one second so SetDefaultSkill reads the character's job and skill list a
		// second after Start runs.
		Invoke("SetStartSkill", 1.0f);
		// All three components are looked up on the scene object named "Game"; if that object is
		// missing, Find returns null and these lines throw.
		_hookController = GameObject.Find("Game").GetComponent<HookController>();
		_xmlDataParse = GameObject.Find("Game").GetComponent<XmlDataParse>();
		mGameMsg = GameObject.Find("Game").GetComponent<GameMsgReceive>();
		
		//小Bar的设置
		SetMainPlayerTitle();
		
		// Job codes 100-102 pick the direction-marker sprite; any other code leaves the sprite
		// unchanged.
		switch (Global.mInterClient.mMainCharacter.mJob)
		{
			case 100:
			mPlayerDirSprite.SetSprite("PlayerDir_Soldier");
			break;
			case 101:
			mPlayerDirSprite.SetSprite("PlayerDir_Master");
			break;
			case 102:
			mPlayerDirSprite.SetSprite("PlayerDir_Priest");
			break;
		}
		
		// Base Start runs last, after this class's own setup.
		base.Start();
	}
	
	/// <summary>
	/// debugDressId comes from the base class; zero means no override, otherwise slot 0 is dressed
	/// with that id.
	/// </summary>
	void DebugDress()
	{
		if(debugDressId != 0)
		{
			Dress(0, debugDressId);
		}
	}
	
	void Update()
	{
		//自动战斗，攻击时间
		if (DisplayMap.mAutoFightState != GameConst.AUTOFIGHT_NONE || DisplayMap.mOneAttack)
		{
			// The timer only runs while the state is 2 or walking; any other state resets it
			// below, so the 2-second wait restarts whenever the character does something else.
			if(mState == 2 || mState == GameConst.StateWalk)
			{
				if(attackTime < 2f)
				{
					// Dividing by timeScale cancels time scaling, so the wait lasts about 2 real
					// seconds. Example: at timeScale 0.5, deltaTime is halved and this restores
					// it.
					attackTime += Time.deltaTime/Time.timeScale;
				}
				else if(AttackTarget != null)
				{
					DisplayObjectPlayer op = AttackTarget as DisplayObjectPlayer;
					if(op != null && op.mObjectType == GameObjectType.GAMEOBJECT_MONSTER && op.mState != GameConst.StateDie
						&& Mathf.Abs(mLogicPositionX - op.mLogicPositionX) <=1 && Mathf.Abs(mLogicPositionY - op.mLogicPositionY) <=1)
					{
						StopGoto();
						DisplayMap.mStartFindTarget = true;
						attackTime = 0;
						DisplayMap.mIsPickUpItem = false; //refresh
					}
				}
			}
			else
			{
				attackTime = 0;
			}
		}

		if (AttackTarget != null)
		{
			mLastTargetTimeBool = false;
			// A live target cancels any pending 30-second clear of the last-target name.
			StopCoroutine("ChangeLastTarget");
			if (DisplayMap.mLastTarget != AttackTarget.mName)
			{
				DisplayMap.mLastTarget = AttackTarget.mName;
			}
		}
		else if (DisplayMap.mLastTarget != string.Empty && !mLastTargetTimeBool)
		{
			mLastTargetTimeBool = true;
			StartCoroutine("ChangeLastTarget");
		}

		//路径上面的小兰点，实时消除
		if (mState == GameConst.StateStop && DisplayMap.mNpcMapLinePosList.Count > 0)
		{
			DisplayMap.mIsCrossAuto = false;
			DisplayMap.mNpcMapLinePosList.Clear();
		}

		// Removes at most one dot per frame: the first one within one cell on both axes. The break
		// is needed because RemoveAt shifts the later indexes.
		for (int i = 0; i < DisplayMap.mNpcMapLinePosList.Count; i++)
		{
			if (Mathf.Abs(DisplayMap.mNpcMapLinePosList[i].x - mLogicPositionX) <= 1)
			{
				if (Mathf.Abs(DisplayMap.mNpcMapLinePosList[i].y - mLogicPositionY) <= 1)
				{
					DisplayMap.mNpcMapLinePosList.RemoveAt(i);
					break;
				}
			}
		}
		// 换标题的名字
		if (StartSetTitle)
		{
			FreshTitleTime += Time.deltaTime;
			// Every 0.1 s the index goes 0,1,2,3,4 and wraps to 0, so the sprite name cycles from
			// "00010000" to "00010004".
			if (FreshTitleTime > 0.1f)
			{
				FreshTitleTime = 0;
				TitleIndex += 1;
				if (TitleIndex > 4)
				{
					TitleIndex = 0;
				}
				mMainPlayerTitle.SetSprite(DisplayMap.GameItem,"0001000" + TitleIndex);
			}
		}
		
	}

	/// <summary>
	/// Resets the title animation to frame 0 and starts it; Update then advances the frames.
	/// </summary>
	public void SetMainPlayerTitle()
	{
		TitleIndex = 0;
		mMainPlayerTitle.SetSprite(DisplayMap.GameItem,"0001000" + TitleIndex);
		StartSetTitle = true;
	}
	
	public void SetTargetRing(GameObject TargetRingGo)
	{
		TargetRingObj = TargetRingGo;
	}
		
	//目标环特效
	void ShowTargetRingObj(bool IsNPC){
		// Does nothing if SetTargetRing has not supplied a ring or the ring has no tk2dSprite.
		if (TargetRingObj != null)
		{			
			tk2dSprite mTargetRing = TargetRingObj.GetComponent<tk2dSprite>();
			if (mTargetRing != null)
			{
				if (IsNPC)
				{
					mTargetRing.SetSprite("00003");
				}else{
					mTargetRing.SetSprite("00002");
				}
				
				// The fade runs only when the ring was hidden, so switching between visible
				// targets keeps full alpha; stopping the old coroutine first stops two fades from
				// adding alpha at once.
				if (!TargetRingObj.activeSelf) //第一次点击当前怪物
				{
					mTargetRing.color = new Color(1,1,1,0); //渐变
					TargetRingObj.SetActive(true); //whenever someone attack any kind of target
					StopCoroutine("ChangeTargetRingAlpha"); //clear others
					StartCoroutine("ChangeTargetRingAlpha",mTargetRing); //start indevidually
				}
			}
		}
	}
	
	//根据透明度改变当前目标的显示和隐藏 
	IEnumerator ChangeTargetRingAlpha(tk2dSprite mTargetRing)
	{
		bool Fadeing = true; 
		while (Fadeing) { //loop
			if (mTargetRing.color.a >= 1f)
			{
				Fadeing = false;
			}
			else
			{
				mTargetRing.color += new Color(0, 0, 0, 0.1f);
			}
			yield return false;
		}
		yield return false;
	}
	
	//更换皮肤之后，加载
	public void InitLoad()
	{
		int[] current_pos;
		int h = mPlayer.mDress[0];
		int w = mPlayer.mDress[1];
		int wings = mPlayer.mDress[2];
		int magicshield = mPlayer.mDress[3];
		string path = string.Empty;
		//attack 1
		if (mPlayer.Action == ActionConst.ACT_IDLE || mPlayer.Action == ActionConst.ACT_WALK)
		{
			current_pos = new int[]{ 9, 8 };
			
			for (int k = 0; k < current_pos.Length; ++k)
			{
				if (wings > 0)
				{
					path = "wing/" + wings + "/"  + current_pos[k];
					mPlayer.mDressCache[2][current_pos[k]] = mPlayer.mLoader.LoadAnim(path, false, true);
				}
			}
			
			for (int k = 0; k < current_pos.Length; ++k)
			{
				if (magicshield > 0)
				{
					path = "m/" + magicshield + "/"  + current_pos[k];
					mPlayer.mDressCache[3][current_pos[k]] = mPlayer.mLoader.LoadAnim(path, false, true);
				}
			}
			
			//头顺序：4：c2:wizard3:taoist5
			//攻击状态下加载
			if (Global.mInterClient.mMainCharacter.mJob == GameConst.JOB_WARRIOR)
			{
				current_pos = new int[]{ 4 };
			}
			else
			{
				current_pos = new int[]{ 5 };
			}
			
			for (int k = 0; k < current_pos.Length; ++k)
			{
				if (h > 0)
				{
					path = "h/" + h + "/"  + current_pos[k];
					// Ids 4 and 1004 are loaded with the second LoadAnim argument set to true;
					// every other id passes false.
					if (h == 4 || h == 1004)
					{
						mPlayer.mDressCache[0][current_pos[k]] = mPlayer.mLoader.LoadAnim(path, true, true);
					}
					else
					{
						mPlayer.mDressCache[0][current_pos[k]] = mPlayer.mLoader.LoadAnim(path, false, true);
					}
				}
			}
		}
		//通常加载
		else
		{
			//加载头顺序0：2：c0:wizard1:taoist3
			if (Global.mInterClient.mMainCharacter.mJob == GameConst.JOB_WARRIOR)
			{
				current_pos = new int[]{ 2, 0, 4 };
			}
			else
			{
				current_pos = new int[]{ 2, 0, 5 };
			}
			for (int k = 0; k < current_pos.Length; ++k)
			{
				if (h > 0)
				{
					path = "h/" + h + "/" + current_pos[k];
					
					if (h == 4 || h == 1004)
					{
						mPlayer.mDressCache[0][current_pos[k]] = mPlayer.mLoader.LoadAnim(path, true, true);
					}
					else
					{
						mPlayer.mDressCache[0][current_pos[k]] = mPlayer.mLoader.LoadAnim(path, false, true);
					}
				}
			}

		}

		current_pos = null;
		//加载衣服顺序4：2:0
		if (Global.mInterClient.mMainCharacter.mJob == GameConst.JOB_WARRIOR)
		{
			current_pos = new int[]{ 4, 2, 0 };
		}
		else
		{
			current_pos = new int[]{ 5, 2, 0 };
		}
		
		for (int k = 0; k < current_pos.Length; ++k)
		{
			if (w > 0)
			{
				path = "w/" + w + "/" + current_pos[k].ToString();
				
				mPlayer.mDressCache[1][current_pos[k]] = mPlayer.mLoader.LoadAnim(path, false, true);
			}
		}
		
		for (int k = 0; k < current_pos.Length; ++k)
		{
			if (wings > 0)
			{
				path = "wing/" + wings + "/"  + current_pos[k];
				mPlayer.mDressCache[2][current_pos[k]] = mPlayer.mLoader.LoadAnim(path, false, true);
			}
		}
	}
	
	private void SetStartSkill()
	{
		SetDefaultSkill(0);
	}
	
	/// <summary>
	/// Also drops the follow reference, so DoFollow cannot run against a destroyed object.
	/// </summary>
	public override void DestroyTheEnd(bool _destroy)
	{
		base.DestroyTheEnd(_destroy);

		mFollowTarget = null;
	}
	
	/// <summary>
	/// The main player never reports a hit from this override, so click tests on it always fail.
	/// </summary>
	public override bool MyHitTest(int x, int y)
	{
		return false;
	}
	
	public override void TheNewUpdate(int tick)
	{
	}
	/// <summary>
	/// Clears the remembered target name 30 seconds after the target is lost; Update stops it if a
	/// target returns first.
	/// </summary>
	IEnumerator ChangeLastTarget()
	{
		yield return new WaitForSeconds(30.0f);
		DisplayMap.mLastTarget = string.Empty;
	}
	
	/// <summary>
	/// Runs TheUpdate at most once per call, when tick has passed the next scheduled tick, and then
	/// pushes the schedule forward by mNewUpdateGap. The first call only sets the schedule.
	/// Example: gap 50, schedule 1000, tick 1010 runs the update and sets the schedule to 1050.
	/// Returns whether an update ran.
	/// </summary>
	public bool update_main(int tick)
	{                    
		if (mNewUpdateTick == 0)
			mNewUpdateTick = tick;
		
		if (mNewUpdateTick < tick)
		{
			mNewUpdateTick += mNewUpdateGap;
			TheUpdate();
			return true;
		}
		
		return false;
	}
	
	void processWalkSndTimer()
	{

	}

	protected override void DoAction()
	{
		base.DoAction();
		
		// Only a stopped character chooses its next step, so each movement step is finished before
		// the next one is decided.
		if (mState == GameConst.StateStop)
		{
			UpdateActionEnd();
		}
	}
	
	protected void UpdateActionEnd()
	{
		// Following runs before path finding because DoFollow rewrites mFinding and the finding
		// target, and DoFindRoad in the same step then uses them.
		if (mFollowing)
		{
			DoFollow(false);
		}
		
		if (mFinding)
		{
			DoFindRoad();
		}
		
		// Joystick walking runs last; if a queued walk has already started a step, walk(dir)
		// ignores it because the state is no longer stopped.
		if (XmlDataParse.JoystickDown && DisplayMap.mRundir >= 0)
		{
			walk(DisplayMap.mRundir);
		}
        
	}
	public void Goto(int x, int y)
	{
		Goto(x, y, 2);
	}
	
	/// <summary>
	/// Stores a destination; the walk starts now if the character is stopped, otherwise at the next
	/// step end. Petrified characters ignore the call.
	/// </summary>
	public void Goto(int x, int y, int range)
	{
		if (mPetrifaction) return; // 石化状态禁止移动
		
		if (DisplayMap.mNpcMapLinePosList.Count > 0)
		{
			DisplayMap.mNpcMapLinePosList.Clear();
		}
		// StopFindingMouse resets the finding fields through StopGoto, so it must run before the
		// new target is written, or the new target would be wiped.
		StopFindingMouse(); //stop last
		mFindingTargetX = x;
		mFindingTargetY = y;
		mFindingRange = range;
		
		mFinding = true;

		if (mState == GameConst.StateStop)
		{
			DoFindRoad();
		}
	}
	
	public void GotoSlow(int x, int y)
	{
		GotoSlow(x, y, 2);
	}
	
	/// <summary>
	/// Same as Goto but without the petrification check.
	/// </summary>
	public void GotoSlow(int x, int y, int range)
	{
		StopFindingMouse();
		
		mFindingTargetX = x;
		mFindingTargetY = y;
		mFindingRange = range;
		
		mFinding = true;
		
		if (mState == GameConst.StateStop)
			DoFindRoad();
	}
	
	/// <summary>
	/// Clears every piece of Goto state: route dots, A* path, target, range, auto-find display and
	/// mAutoFindByWalk.
	/// </summary>
	public void StopGoto()
	{
		if (DisplayMap.mNpcMapLinePosList.Count > 0)
		{
			DisplayMap.mNpcMapLinePosList.Clear();
		}
		
		StopAStarFindRoad();
		
		mFindingTargetX = -1;
		mFindingTargetY = -1;
		mFindingRange = 2;
		mFinding = false;

		mShowAutoFind = false;

		mAutoFindByWalk = 0;
	}
	
	/// <summary>
	/// Scores the cell one step in dir from (fromX, fromY) with evaluatePosition.
	/// </summary>
	int evaluateWalkDirection(
		int fromX, int fromY, int dir)
	{
		int x = fromX + ToolsDirHelper.DIR_WALK_X[dir];
		int y = fromY + ToolsDirHelper.DIR_WALK_Y[dir];
		
		return evaluatePosition(x, y);
	}
	
	int evaluatePosition(int xx, int yy)
	{
		return evaluatePosition(xx, yy, true);
	}
	
	/// <summary>
	/// Manhattan distance from the cell to the finding target; a blocked cell scores
	/// Int32.MaxValue. Example: cell (3,4), target (6,8) gives 3+4 = 7.
	/// </summary>
	int evaluatePosition(int xx, int yy, bool check_obj)
	{
		if (DisplayMap.GetBlockLogic(xx, yy, check_obj) > 0)
			return System.Int32.MaxValue;
		
		return Mathf.Abs(xx - mFindingTargetX) + Mathf.Abs(yy - mFindingTargetY);
	}
	
	/// <summary>
	/// One step of path walking. First it checks arrival by squared distance against mFindingRange.
	/// Otherwise it walks the current A* path, and if this cell is not on that path or is its last
	/// entry, it computes a new path once from here and tries again.
	/// </summary>
	private void DoFindRoad()
	{
		int xx = mFindingTargetX - MoveX();
		int yy = mFindingTargetY - MoveY();
		
		//判断是否到达，如果不是则寻找角色所在位置周边8格中离目标点最近的
		if (xx * xx + yy * yy <= mFindingRange)
		{
			// Arrival raises GM_START_ATTACK only for Goto destinations, not while following.
			if (mFinding && !mFollowing)
			{
				MsgDispatch.SendMsg(GameMsg.GM_START_ATTACK, FindRoadAttack);
			}
			StopGoto();
			
			return;
		}
		
		if (mAStarFinding)
		{
			if (AStarFindRoad())
				return;
			else
				StopAStarFindRoad();
		}
		
		if (!mAStarFinding)
		{
			StartAStarFindRoad();
			
			if (mAStarFinding)
			{
				if (AStarFindRoad())
					return;
			}
		}
	}
	
	private void StartAStarFindRoad()
	{
		mAStarFinding = true;
		// Path is computed from MoveX/MoveY, the cell the character is moving to, rather than the
		// logic position.
		mAStarArray = DisplayMap.FindRoad(
			new Vector2(MoveX(), MoveY()),
			new Vector2(mFindingTargetX, mFindingTargetY));
	}
	
	private void StopAStarFindRoad()
	{
		mAStarFinding = false;
		
		if (mAStarArray != null)
			mAStarArray.Clear();
	}
	
	//通过A*算法找到路径走过去
	private bool AStarFindRoad()
	{
		// A null path list is replaced with an empty one and counts as failure, so DoFindRoad
		// stops this search.
		if (mAStarArray == null)
		{
			mAStarArray = new List<Vector2>();
			
			return false;
		}
		
		Vector2 cur_pos;
		int dir;
		
		int last_x = MoveX();
		int last_y = MoveY();
		for (int i = 0; i < mAStarArray.Count; ++i)
		{
			cur_pos = mAStarArray[i];
			// Path entries are matched by exact equality of float coordinates with the integer
			// cell; a path with no entry for the current cell returns false.
			if (cur_pos.x == last_x && cur_pos.y == last_y)
			{
				if (mAStarArray != null && mAStarArray.Count > i + 1)
				{
					cur_pos = mAStarArray[i + 1];
					// The direction is taken from the offset to the next path entry, and one
					// slow-walk step is sent in that direction.
					dir = ToolsDirHelper.Diff2Dir(
						(int)cur_pos.x - last_x,
						(int)cur_pos.y - last_y);
					
					SendSlowWalkEvent(dir);
					
					return true;
				}
				else
				{
					break;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Starts following av: StopFindingMouse drops any Goto first. A stopped character reacts at
	/// once through UpdateActionEnd; a moving one reacts at its next step end.
	/// </summary>
	public void Follow(DisplayPixesObject av, int range)
	{
		StopFindingMouse();
		
		mFollowRange = range;
		
		mFollowing = true;
		mFollowTarget = av;
		
		if (mState == GameConst.StateStop)
			UpdateActionEnd();
	}
	
	/// <summary>
	/// Resets all follow state; mFinding is not touched here, so a pending Goto destination stays.
	/// </summary>
	public void StopFollow()
	{
		mShowAutoFind = false;

		mFollowing = false;
		mFollowRange = 1;
		mFollowTarget = null;
		
		mAutoFindByWalk = 0;
	}
	
	//寻路跟随
	private void DoFollow(bool harf)
	{
		int xx = mFollowTarget.MoveX() - MoveX();
		int yy = mFollowTarget.MoveY() - MoveY();
		
		if (Mathf.Abs(xx) <= mFollowRange && Mathf.Abs(yy) <= mFollowRange) //到达
		{
			// Sharing the target's cell does not count as arrival; that case falls through and
			// steps aside below.
			if (xx != 0 || yy != 0)
			{
				mFinding = false;
				
				StopFollow(); //到达目的地
				
				return;
			}
		}
		
		if (harf)
			return;//idle 节点
		
		//还有一部分路要走
		if (xx == 0 && yy == 0)
		{
			//同步位置，需再向周边 8 格寻路
			mFinding = true;
			mFindingRange = 2;
			mFindingTargetX = mFollowTarget.MoveX2();
			mFindingTargetY = mFollowTarget.MoveY2();
			
			//选择一个方向离开0位
			for (int i = mPlayer.mCurrentDir; i < mPlayer.mCurrentDir + 8; ++i)
			{
				int dir = i % 8;
				
				Vector2 v = NextPosition(dir, 1, true);
				if (v.x != MoveX() || v.y != MoveY())
				{
					mFindingTargetX = (int)v.x;
					mFindingTargetY = (int)v.y;
					break;
				}
			}
		}
		else
		{
			mFinding = true;
			mFindingRange = mFollowRange + 2;
			mFindingTargetX = mFollowTarget.MoveX2();
			mFindingTargetY = mFollowTarget.MoveY2();
		}
	}
	
	/// <summary>
	/// type is not read; the call only runs DoFindingMouse when the character is stopped.
	/// </summary>
	public void FindingMouse(int type)
	{

		if (mState == GameConst.StateStop)
			DoFindingMouse();
	}
	
	public void StopFindingMouse()
	{
		StopGoto();
		
	}
	
	private void DoFindingMouse()
	{
	}
	
	//页面点击停止自动战斗等
	public void StopMove()
	{
		StopFindingMouse();
		StopFollow();
		StopGoto();

		DisplayMap.mAutoFightState = GameConst.AUTOFIGHT_NONE;
		DisplayMap.mStartAutoFight = false;
		
		if (DisplayMap.mPlantLoading.mShowLoading)
		{
			DisplayMap.mPlantLoading.StopLoading();
		}

		DisplayMap.mIsCollecting = false;

		DisplayMap.mOneAttack = false;
		if (DisplayMap.mOneSkill == 100 && Global.mInterClient.mMainCharacter.mJob != GameConst.JOB_WARRIOR)
			DisplayMap.mOneSkill = 0;
	}
	//玩家角色走路将角色位置信息同步到服务器端
	public void walk(int dir)
	{
		if (mState == GameConst.StateStop)
		{
			Vector2 v = NextPosition(dir, 1, true);
			
			int block = DisplayMap.GetBlockLogic( (int)v.x, (int)v.y);
			if(block>100 || (block>0 && !DisplayMap.mTarget.mWalkThrow))
			{
				walk(dir, mLogicPositionX, mLogicPositionY);
			}
			else
			{
				Global.mInterClient.SlowWalk(
					dir, (int)v.x, (int)v.y);
				walk(dir, (int)v.x, (int)v.y);
			}
		}
	}
	
	/// <summary>
	/// Adds the footstep sound to the base walk; every walk and run sets volume 0.35 before
	/// playing.
	/// </summary>
	public override void walk(int dir, int nx, int ny)
	{
		base.walk(dir, nx, ny);
		if (_mHeroSound != null)
		{
			_mHeroSound.GetComponent<AudioSource>().volume = 0.35f;
			_mHeroSound.PlaySound(4801);
		}
	}

	public void run(int dir)
	{
		if (mState == GameConst.StateStop)
		{
			// Step argument 3 to NextPosition, with no block check here; the server is told before
			// the local run starts.
			Vector2 v = NextPosition(dir, 3, true);
			
			Global.mInterClient.Run(
				dir, (int)v.x, (int)v.y);
			
			run(dir, (int)v.x, (int)v.y);
		}
	}
	
	public override void run(int dir, int nx, int ny)
	{
		base.run(dir, nx, ny);
		if (_mHeroSound != null)
		{
			_mHeroSound.GetComponent<AudioSource>().volume = 0.35f;
			_mHeroSound.PlaySound(4003); //声效
		}
	}
	//重点：攻击
	public void attack(int skill_type)
	{
		if(mPetrifaction) return;
		if (AttackTarget != null)
		{
			DisplayObjectPlayer p = AttackTarget as DisplayObjectPlayer;
			if(p.mObjectType == GameObjectType.GAMEOBJECT_PLAYER)
			{
				LeftTopController.Instance.AttackModePrompt(skill_type);
			}
			if(p != null && p.mState == GameConst.StateDie && DisplayMap.mAutoFightState != GameConst.AUTOFIGHT_NONE)
			{
				DisplayMap.mStartAutoFight = false;
				DisplayMap.mStartFindTarget = true;
				return;
			}
			
			if(InterSkill.IsNearSkill(skill_type))
			{
				if(Mathf.Abs(mLogicPositionX - AttackTarget.mLogicPositionX) > 1 
					|| Mathf.Abs(mLogicPositionY - AttackTarget.mLogicPositionY) > 1)
				{
					Vector2 point = FindPointToGo(AttackTarget.mLogicPositionX, AttackTarget.mLogicPositionY);
					Goto((int)point.x, (int)point.y, 0);
					return;
				}
			}
			else if(skill_type != GameConst.SKILL_HF)
			{
				if(Mathf.Abs(mLogicPositionX - AttackTarget.mLogicPositionX) > 8
					|| Mathf.Abs(mLogicPositionY - AttackTarget.mLogicPositionY) > 8)
				{
					Vector2 point = LongDistanceAttackPointHandle(AttackTarget.mLogicPositionX, AttackTarget.mLogicPositionY);
					Goto((int)point.x, (int)point.y, 0);
					return;
				}
			}
			
			StopGoto();
			
			//转向攻击点
			int dir = attackDirHander(AttackTarget.mLogicPositionX, AttackTarget.mLogicPositionY);
			if (mPlayer.Direction != dir)
			{
				mPlayer.Direction = dir;
				Global.mInterClient.Turn(dir);
			}
			
			//实际攻击行为
			Global.mInterClient.UseSkill(skill_type, 
			                             AttackTarget.mLogicPositionX,
			                             AttackTarget.mLogicPositionY, AttackTarget.mParam);
		}
		else if (DisplayMap.mAutoFightState!= GameConst.AUTOFIGHT_NONE)
		{
			DisplayMap.mStartAutoFight = false;
			DisplayMap.mStartFindTarget = true;
		}
	}
	
	/// <summary>
	/// Collects living, non-team monsters from mLayer.mObjs that pass isInMap. It keeps up to 3
	/// nearest by squared pixel distance to DisplayMap.mTarget and returns one of them at random,
	/// or null if there are none. Example: distances [9,4,16,1,25] keep the monsters at 1, 4 and 9.
	/// </summary>
	public DisplayObjectPlayer FindNearestTarget()
	{
		List<DisplayObjectPlayer> list = new List<DisplayObjectPlayer>();
		List<float> list2 = new List<float>(list.Count);
		DisplayObjectPlayer p = null;
		foreach (DisplayPixesObject displayPixesObject in mLayer.mObjs)
		{
			p = displayPixesObject as DisplayObjectPlayer;
			if (p == null)
			{
				continue;
			}
			
			if (p.mObjectType != GameObjectType.GAMEOBJECT_MONSTER)
			{
				continue;
			}
			
			if (p.mState == GameConst.StateDie)
			{
				continue;
			}
			
			if (DisplayGround.IsSameTeam(p))
			{
				continue;
			}
			
			if (!DisplayGround.isInMap(p.mPixelPositionX, p.mPixelPositionY))
			{
				continue;
			}
			
			float dis = CalDistance(p, DisplayMap.mTarget);
			list.Add(p);
			list2.Add(dis);
		}
		if (list.Count <= 0)
			return null;
		
		//方法一 : 先寻找最近的三个怪物，在随机选择一个
			
			List<DisplayObjectPlayer> list3 = new List<DisplayObjectPlayer>(3);
			// Repeated minimum extraction: each pass removes the closest entry from both lists,
			// which keeps them index-aligned.
			for (int j = list.Count > 3 ? 3 : list.Count, k = 0; k < j; k++)
			{
				int minIndex = findMinIndex(list2);
				list3.Add(list[minIndex]);
				list.RemoveAt(minIndex);
				list2.RemoveAt(minIndex);
			}
			
			// Random.Range with int bounds excludes the maximum, so every kept candidate can be
			// chosen.
			int randomIndex = Random.Range(0, list3.Count);
			return list3[randomIndex];
	}
	
	/// <summary>
	/// Index of the first smallest value; the list must not be empty because dis[0] is read
	/// unconditionally.
	/// </summary>
	int findMinIndex(List<float> dis)
	{
		int index = 0;
		float min = dis[0];
		for (int i = 1; i < dis.Count; i++)
		{
			if (dis[i] < min)
			{
				index = i;
				min = dis[i];
			}
		}
		return index;
	}
	/// <summary>
	/// Squared pixel distance, which is enough for ordering and skips the square root.
	/// </summary>
	float CalDistance(DisplayObjectPlayer a, DisplayObjectPlayer b)
	{
		float x = a.mPixelPositionX - b.mPixelPositionX;
		float y = a.mPixelPositionY - b.mPixelPositionY;
		return x * x + y * y;
	}
	/// <summary>
	/// Picks or refreshes the auto-fight target when isFind is true (no target, or the current one
	/// is dead). With a target it records its name and id on DisplayMap and flags auto fight to
	/// start, returning true. Without one it schedules tmzcQingChuWanBi through Invoke with zero
	/// delay and returns false.
	/// </summary>
	public bool autoAttack(int skillID, bool isFind = true)
	{
		if (isFind)
		{
			if (AttackTarget == null)
			{
				AttackTarget = FindNearestTarget();
			}
			else
			{
				DisplayObjectPlayer p = AttackTarget as DisplayObjectPlayer;
				if(p != null && p.mState == GameConst.StateDie)
				{
					AttackTarget = FindNearestTarget();
				}
			}
		}
		
		if (AttackTarget != null)
		{
			//当前没在攻击，让它立刻去打目标
			FindRoadAttack = true;
			DisplayMap.mLastFindTargetName = AttackTarget.mName;
			DisplayMap.mLastFindTargetID = AttackTarget.mParam;
			DisplayMap.mStartAutoFight = true;
			
			if (_hookController != null)
			{
				// mUseSkillNowFlag is only raised when Start found a HookController.
				DisplayMap.mUseSkillNowFlag = true;
			}
			
			return true;
		}
		else
		{
			Invoke("tmzcQingChuWanBi", 0f);
		}
		
		return false;
	}
	
	/// <summary>
	/// Picks the next patrol point while auto-fighting on an instance map. Maps whose id contains
	/// certain substrings cycle through a fixed monster position list. Other maps cycle
	/// navigateIndex over 5 points: the centre (index 0) and the four corners (1-4). From a corner
	/// it moves one cell inward on both axes, up to 17 times, until CanGoto accepts a cell.
	/// Example: index 2 with width W tries (W-1,1), (W-2,2) and so on.
	/// </summary>
	public void FunbenNavigate()
	{
		int startx = DisplayMap.mLogicWidth;
		int starty = DisplayMap.mLogicHeight;
		int cornerDes = 0;
		int diff = 0;
		int moreDistance = 0;
		FubenNavigate fubenNavigate = HookController.fubenNavigate;
		int maxDistance = 18;
		
		if (Global.mInterClient.mMap.mMap_ID.Contains("cb") || Global.mInterClient.mMap.mMap_ID.Contains("mount"))
		{
			List<Vector2> posList = Global.uiMsgReceive._DisplayGround.GetMapMonsterList("tyhj");
			FuBenOfFeiFangXing(fubenNavigate, cornerDes, diff, posList);
		}
		else if (Global.mInterClient.mMap.mMap_ID.Contains("fb3"))
		{
			List<Vector2> posList = Global.uiMsgReceive._DisplayGround.GetMapMonsterList("jyfb");
			FuBenOfFeiFangXing(fubenNavigate, cornerDes, diff, posList);
		}
		else if (Global.mInterClient.mMap.mMap_ID.Contains("wq"))
		{
			List<Vector2> posList = Global.uiMsgReceive._DisplayGround.GetMapMonsterList("bxbk");
			FuBenOfFeiFangXing(fubenNavigate, cornerDes, diff, posList);
		}
		else
		{
			fubenNavigate.navigateIndex = (fubenNavigate.navigateIndex + 1) % 5;
			int index = fubenNavigate.navigateIndex;
			
			if (index == 1)
			{
				cornerDes = 0;
				diff = 0;
				moreDistance = 1;
				for (; moreDistance < maxDistance; ++moreDistance)
				{
					if (CanGoto(cornerDes + moreDistance, diff + moreDistance))
					{
						fubenNavigate.movingToDes = true;
						fubenNavigate.desPos = new Vector2(cornerDes + moreDistance, diff + moreDistance);
						Goto(cornerDes + moreDistance, diff + moreDistance);
						return;
					}
				}
				// Reached only when all 17 inward cells are blocked; no destination is set then,
				// and the next call moves on to the next index.
				if (moreDistance == maxDistance)
				{
					Debug.Log("navigate wrong");
				}
			}
			else if (index == 2)
			{
				cornerDes = startx;
				diff = 0;
				moreDistance = 1;
				for (; moreDistance < maxDistance; ++moreDistance)
				{
					if (CanGoto(cornerDes - moreDistance, diff + moreDistance))
					{
						fubenNavigate.movingToDes = true;
						fubenNavigate.desPos = new Vector2(cornerDes - moreDistance, diff + moreDistance);
						Goto(cornerDes - moreDistance, diff + moreDistance);
						return;
					}
				}
				if (moreDistance == maxDistance)
				{
					Debug.Log("navigate wrong");
				}
			}
			else if (index == 3)
			{
				cornerDes = 0;
				diff = starty;
				moreDistance = 1;
				for (; moreDistance < maxDistance; ++moreDistance)
				{
					if (CanGoto(cornerDes + moreDistance, diff - moreDistance))
					{
						fubenNavigate.movingToDes = true;
						fubenNavigate.desPos = new Vector2(cornerDes + moreDistance, diff - moreDistance);
						Goto(cornerDes + moreDistance, diff - moreDistance);
						return;
					}
				}
				if (moreDistance == maxDistance)
				{
					Debug.Log("navigate wrong");
				}
			}
			else if (index == 4)
			{
				cornerDes = startx;
				diff = starty;
				moreDistance = 1;
				for (; moreDistance < maxDistance; ++moreDistance)
				{
					if (CanGoto(cornerDes - moreDistance, diff - moreDistance))
					{
						fubenNavigate.movingToDes = true;
						fubenNavigate.desPos = new Vector2(cornerDes - moreDistance, diff - moreDistance);
						Goto(cornerDes - moreDistance, diff - moreDistance);
						return;
					}
				}
				if (moreDistance == maxDistance)
				{
					Debug.Log("navigate wrong");
				}
			}
			else
			{
				// moreDistance is still 0 in this branch, so index 0 always tries the map centre;
				// integer division rounds down for odd sizes.
				if (moreDistance == 0)
				{
					if (CanGoto(startx / 2, starty / 2))
					{
						fubenNavigate.movingToDes = true;
						fubenNavigate.desPos = new Vector2(startx / 2, starty / 2);
						Goto(startx / 2, starty / 2);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Advances navigateIndex modulo the list size and goes to that position if it is walkable; a
	/// blocked point is simply skipped until the next call. The startx and starty arguments are
	/// overwritten before use.
	/// </summary>
	private void FuBenOfFeiFangXing(FubenNavigate fubenNav, int startx, int starty, List<Vector2> posList)
	{
		if (fubenNav != null && posList != null && posList.Count > 0)
		{
			fubenNav.navigateIndex = (fubenNav.navigateIndex + 1) % posList.Count;
			int index = fubenNav.navigateIndex;
			if (posList.Count > index)
			{
				Vector2 dp = posList[index];
				startx = (int)dp.x;
				starty = (int)dp.y;
				if (CanGoto(startx, starty))
				{
					fubenNav.movingToDes = true;
					fubenNav.desPos = new Vector2(startx, starty);
					Goto(startx, starty);
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Time accumulated by FubenNavigateWithSpan; it runs its logic when this passes 1 second.
	/// </summary>
	float navigateTime = 0f;
	/// <summary>
	/// Meant to be called every frame: at most about once per second it checks progress. Within 3
	/// cells (Euclidean, logic grid) of desPos the point counts as reached and a new one is chosen.
	/// An unreachable desPos also leads to a new choice; otherwise Goto is issued again toward
	/// desPos.
	/// </summary>
	public void FubenNavigateWithSpan()
	{
		navigateTime += Time.deltaTime;
		if (navigateTime > 1f)
		{
			FubenNavigate fubenNavigate = HookController.fubenNavigate;
			float desdis = Vector2.Distance(new Vector2(mLogicPositionX, mLogicPositionY), fubenNavigate.desPos);
			
			if (desdis < 3f)
			{
				fubenNavigate.movingToDes = false;
			}
			
			if (!fubenNavigate.movingToDes)
			{
				FunbenNavigate();
			}
			else
			{
				if (CanGoto((int)fubenNavigate.desPos.x, (int)fubenNavigate.desPos.y))
				{
					Goto((int)fubenNavigate.desPos.x, (int)fubenNavigate.desPos.y);
				}
				else
				{
					FunbenNavigate();
				}
			}
			navigateTime = 0f;
		}
	}

	// 屠魔
	void tmzcQingChuWanBi()
	{
		if (Global.mInterClient.mMap.mName == "屠魔战场" && DisplayMap.mAutoFightState != GameConst.AUTOFIGHT_NONE)
		{
			// mGhosts is locked while iterating; the lock implies other threads may change the
			// collection.
			lock (Global.mInterClient.mMap.mGhosts)
			{
				foreach (InterGhost ig in Global.mInterClient.mMap.mGhosts.Values)
				{
					if (ig.mType == GameObjectType.GAMEOBJECT_NPC)
					{
						mGameMsg.TalkToNpc = true;
						mGameMsg.LastFindNpcName = DisplayMap.mLastFindTargetName = ig.mName;
						mGameMsg.LastFindNpcID = DisplayMap.mLastFindTargetID = ig.mID;
						
						DisplayMap.mAutoFightState = GameConst.AUTOFIGHT_NONE;
						DisplayMap.mLastFindTargetName = ig.mName;
						DisplayMap.mLastFindTargetID = ig.mID;
						if (DisplayMap.mLayerMid != null)
						{
							mGameMsg.mTalkNpc = (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object(ig.mID);
							if (mGameMsg.mTalkNpc != null)
							{
								DisplayMap.mTarget.AttackTarget = mGameMsg.mTalkNpc;
							}
						}
						
						if (Mathf.Abs(DisplayMap.mTarget.mLogicPositionX - ig.mX) > 1 || Mathf.Abs(DisplayMap.mTarget.mLogicPositionY - ig.mY) > 1)
						{
							Vector2 v = DisplayMap.FindNpcPointHandle(ig.mX, ig.mY);
							Goto((int)v.x - 1, (int)v.y - 1, 0);
						}
						else
						{
							_xmlDataParse.PlayNpcSound(DisplayMap.mLastFindTargetName, DisplayMap.mLayerMid.find_object(ig.mID).transform.position);
							Global.mInterClient.NpcTalk((int)ig.mID, "100");
						}
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the neighbour cell of (x,y) on the player's side, or the same cell on an axis where
	/// the player is level with it. If that cell is blocked, it jumps 2 cells to the opposite side
	/// of the target. Example: player (10,10), target (5,5) gives (6,6); if blocked, (4,4).
	/// </summary>
	public Vector2 NearDistanceAttackPointHandle(int x, int y)
	{
		Vector2 point = new Vector2(x, y);
		
		if (x > mLogicPositionX)
		{
			point.x = x - 1;
		}
		else if (x == mLogicPositionX)
		{
			point.x = x;
		}
		else
		{
			point.x = x + 1;
		}
		
		if (y > mLogicPositionY)
		{
			point.y = y - 1;
		}
		else if (y == mLogicPositionY)
		{
			point.y = y;
		}
		else
		{
			point.y = y + 1;
		}
		
		int block = DisplayMap.GetBlockLogic((int)point.x, (int)point.y);
		if(block>100 || (block>0 && !mWalkThrow))
		{
			if(point.x>x)
				point.x -= 2;
			else if(point.x<x)
				point.x +=2;
			if(point.y>y)
				point.y -= 2;
			else if(point.y<y)
				point.y +=2;
		}
		
		return point;
	}
	
	/// <summary>
	/// Scans the 15x15 square of offsets -7..7 around the target and keeps the walkable cell with
	/// the smallest Euclidean distance to the player; the strict comparison keeps the earlier cell
	/// on ties. If no cell qualifies, the target cell itself is returned. Example: player (0,0),
	/// target (20,0) gives (13,0) if walkable.
	/// </summary>
	public Vector2 LongDistanceAttackPointHandle(int x, int y)
	{
		int width = 8;
		int height = 8;
		int tgX = x;
		int tgY = y;
		for (int tx = -width + 1; tx < width; tx++)
		{
			for (int ty = -height + 1; ty < height; ty++)
			{
				if (Vector2.Distance(new Vector2(mLogicPositionX, mLogicPositionY), new Vector2(tgX, tgY)) >
				    Vector2.Distance(new Vector2(mLogicPositionX, mLogicPositionY), new Vector2(x + tx, y + ty)))
				{
					if (CanGoto(x + tx, y + ty))
					{
						tgX = x + tx;
						tgY = y + ty;
					}
					else //没有合适的
					{
						continue;
					}
				}
			}
		}
		
		return new Vector2(tgX, tgY);
	}
	// 玩家点了人物头像里面的按钮走到目标旁边进行自动攻击
	public void AttackButton(int skillID)
	{
		if (AttackTarget != null)
		{
			// Skill ids below 400 are treated as melee. SKILL_FIRE is cast directly when the
			// target is within half the screen width in pixels; other melee skills walk to the
			// target with the default range 2.
			if (skillID < 400) // 近程技能
			{
				if (skillID == GameConst.SKILL_FIRE)
				{
					// Logic cells become pixels through the grid size, with y negated so both
					// points use the same sign for y.
					Vector2 tpress = new Vector3(AttackTarget.mLogicPositionX * DisplayMap.gridPixelWidth, -AttackTarget.mLogicPositionY * DisplayMap.gridPixelHeight);
					if (Vector2.Distance(new Vector3(mPixelPositionX, -mPixelPositionY), tpress) <= Screen.width / 2)
					{
						DisplayMap.mOneAttack = true;
						Global.mInterClient.UseSkill(skillID, AttackTarget.mLogicPositionX, 
						                             AttackTarget.mLogicPositionY, AttackTarget.mParam);
						return;
					}
				}
				
				DisplayMap.mOneAttack = true;
				DisplayMap.mMonTarget = AttackTarget.mParam;
				Goto(AttackTarget.mLogicPositionX, AttackTarget.mLogicPositionY);
			}
			else // 远程技能
			{
				Vector2 press = new Vector3(AttackTarget.mLogicPositionX * DisplayMap.gridPixelWidth, -AttackTarget.mLogicPositionY * DisplayMap.gridPixelHeight);
				
				// Ranged skills walk closer only when farther than half the screen width in
				// pixels; otherwise they cast at once.
				if (Vector2.Distance(new Vector3(mPixelPositionX, -mPixelPositionY), press) > Screen.width / 2)
				{
					DisplayMap.mMonTarget = AttackTarget.mParam;
					DisplayMap.mOneAttack = true;
					Goto(AttackTarget.mLogicPositionX, AttackTarget.mLogicPositionY);
				}
				else
				{
					DisplayMap.mOneAttack = true;
					Global.mInterClient.UseSkill(skillID, AttackTarget.mLogicPositionX,
					                             AttackTarget.mLogicPositionY, AttackTarget.mParam);
				}
			}
		}
		else
		{
			// Without a target the skill is cast on the player's own cell and id.
			DisplayMap.mOneAttack = true;
			Global.mInterClient.UseSkill(skillID, mLogicPositionX, mLogicPositionY, this.mParam);
		}
	}
	
	/// <summary>
	/// Maps the offset to (x,y) to a direction 0-7: 0 for straight up (smaller y), then clockwise:
	/// 1 up-right, 2 right, 3 down-right, 4 down, 5 down-left, 6 left, 7 up-left. The same cell
	/// keeps the current facing. Example: self (5,5), target (6,4) gives 1.
	/// </summary>
	public int attackDirHander(int x, int y)
	{
		if (mLogicPositionY == y)
		{
			if (this.mLogicPositionX < x)
			{
				return 2;
			}
			else if (this.mLogicPositionX > x)
			{
				return 6;
			}
		}
		else if (mLogicPositionY > y)
		{
			if (this.mLogicPositionX < x)
			{
				return 1;
			}
			else if (this.mLogicPositionX > x)
			{
				return 7;
			}
			else if (this.mLogicPositionX == x)
			{
				return 0;
			}
		}
		else if (mLogicPositionY < y)
		{
			if (this.mLogicPositionX < x)
			{
				return 3;
			}
			else if (this.mLogicPositionX > x)
			{
				return 5;
			}
			else if (this.mLogicPositionX == x)
			{
				return 4;
			}
		}
		return mPlayer.Direction;
	}
	
	//点地点或点人
	public bool SendRunEvent(int dir)
	{
		Dictionary<object, object> dictionary = new Dictionary<object, object>();
		
		Vector2 vec = NextPosition(dir, 3, false);
		// The run is skipped only while following when the computed cell already equals the
		// current finding target.
		if (!mFollowing || mFindingTargetX != vec.x || mFindingTargetY != vec.y)
		{
			// When mDispatchEvent is off nothing is sent, but the method still returns true.
			if (mDispatchEvent)
			{
				dictionary["dir"] = dir;
				
				dictionary["newx"] = (int)vec.x;
				dictionary["newy"] = (int)vec.y;
				dictionary["srcid"] = mParam;
				
				run(dir, (int)vec.x, (int)vec.y);
				Global.mInterClient.Run(dir, (int)vec.x, (int)vec.y);
			}
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Uses step argument 2 to NextPosition; returns false only when event dispatch is off.
	/// </summary>
	public bool SendWalkEvent(int dir)
	{
		Dictionary<object, object> dictionary = new Dictionary<object, object>();
		if (mDispatchEvent)
		{
			Vector2 vec = NextPosition(dir, 2, false);
			dictionary["dir"] = dir;
			dictionary["newx"] = (int)vec.x;
			dictionary["newy"] = (int)vec.y;
			dictionary["srcid"] = mParam;
			
			run(dir, (int)vec.x, (int)vec.y);
			Global.mInterClient.Walk(dir, (int)vec.x, (int)vec.y);
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// One-cell step used by A* path walking: the local walk starts first, then SlowWalk is sent to
	/// the server.
	/// </summary>
	public void SendSlowWalkEvent(int dir)
	{
		Dictionary<object, object> dictionary = new Dictionary<object, object>();
		if (mDispatchEvent)
		{
			Vector2 vec = NextPosition(dir, 1, false);
			dictionary["dir"] = dir;
			dictionary["newx"] = (int)vec.x;
			dictionary["newy"] = (int)vec.y;
			dictionary["srcid"] = mParam;
			
			walk(dir, (int)vec.x, (int)vec.y);
			Global.mInterClient.SlowWalk(dir, (int)vec.x, (int)vec.y);
		}
	}
	
	//采集到玩家身上开始时显示加载loading
	public void addPlantLoading()
	{
		if (DisplayMap.mPlantLoading != null)
		{
			DisplayMap.mPlantLoading.SetLoadingProcess();
		}
	}
	
	public void removePlantLoading()
	{
	}
	
	public void setPlantLoadingProcess()
	{
	}
	
	//设置自动战斗的默认技能
	public void SetDefaultSkill(int skill_type = 0)
	{
		if (skill_type > 0)
		{
			// 设置默认技能
			DisplayMap.mDefaultKill = skill_type;
		}
		else
		{
			// 根据职业设置默认技能
			if (Global.mInterClient.mMainCharacter.mJob == GameConst.JOB_WARRIOR)
			{
				DisplayMap.mDefaultKill = GameConst.SKILL_HA;
			}
			else if (Global.mInterClient.mMainCharacter.mJob == GameConst.JOB_SORCERER)
			{
				if (Global.mInterClient.mMainCharacter.mSkills.ContainsKey(GameConst.SKILL_MF))
				{
					DisplayMap.mDefaultKill = GameConst.SKILL_MF;
				}
				else if (Global.mInterClient.mMainCharacter.mSkills.ContainsKey(GameConst.SKILL_LN))
				{
					DisplayMap.mDefaultKill = GameConst.SKILL_LN;
				}
				else
				{
					DisplayMap.mDefaultKill = GameConst.SKILL_HA;
				}
			}
			else if (Global.mInterClient.mMainCharacter.mJob == GameConst.JOB_PRIEST)
			{
				if (Global.mInterClient.mMainCharacter.mSkills.ContainsKey(GameConst.SKILL_ZF))
				{
					DisplayMap.mDefaultKill = GameConst.SKILL_ZF;
				}
				else
				{
					DisplayMap.mDefaultKill = GameConst.SKILL_HA;
				}
			}
		}
	}
	
	//处理空白终点坐标
	Vector2 FindPointToGo(int x, int y)
	{
		int oldX = x;
		int oldY = y;
		bool NoPath = false;  //没有寻到路径
		
		if (mLogicPositionX > oldX)
		{
			if (mLogicPositionY > oldY)
			{
				if (CanGoto(oldX + 1, oldY + 1))
				{
					return new Vector2(oldX + 1, oldY + 1);
				}
				else
				{
					NoPath = true;
				}
			}
			else if (mLogicPositionY == oldY || NoPath)
			{
				NoPath = false; //不再为真
				
				if (CanGoto(oldX + 1, oldY))
				{
					return new Vector2(oldX + 1, oldY);
				}
				else
				{
					NoPath = true;
				}
			}
			else if (mLogicPositionY < oldY || NoPath)
			{
				NoPath = false; //不再为真
				
				if (CanGoto(oldX + 1, oldY - 1))
				{
					return new Vector2(oldX + 1, oldY - 1);
				}
				else
				{
					NoPath = true;
				}
			}
		}
		else if (mLogicPositionX == oldX || NoPath)
		{
			NoPath = false;  //不再为真
			if (mLogicPositionY > oldY)
			{
				if (CanGoto(oldX, oldY + 1))
				{
					return new Vector2(oldX, oldY + 1);
				}
				else
				{
					NoPath = true;
				}
			}
			else if (mLogicPositionY == oldY || NoPath)
			{
				NoPath = false; //不再为真
				
				if (CanGoto(oldX, oldY))
				{
					return new Vector2(oldX, oldY);
				}
				else
				{
					NoPath = true;
				}
			}
			else if (mLogicPositionY < oldY || NoPath)
			{
				NoPath = false; //不再为真
				if (CanGoto(oldX, oldY - 1))
				{
					return new Vector2(oldX, oldY - 1);
				}
				else
				{
					NoPath = true;
				}
			}
		}
		else if (mLogicPositionX < oldX || NoPath)
		{
			NoPath = false; //不再为真
			if (mLogicPositionY > oldY)
			{
				if (CanGoto(oldX - 1, oldY + 1))
				{
					return new Vector2(oldX - 1, oldY + 1);
				}
				else
				{
					NoPath = true;
				}
			}
			else if (mLogicPositionY == oldY || NoPath)
			{
				NoPath = false; //不再为真
				
				if (CanGoto(oldX - 1, oldY))
				{
					return new Vector2(oldX - 1, oldY);
				}
				else
				{
					NoPath = true;
				}
			}
			else if (mLogicPositionY < oldY || NoPath)
			{
				NoPath = false; //不再为真
				
				if (CanGoto(oldX - 1, oldY - 1))
				{
					return new Vector2(oldX - 1, oldY - 1);
				}
				else
				{
					NoPath = true;
				}
			}
		}
		
		return new Vector2(x, y);
	}
	
	//是否可以寻路过去
	public bool CanGoto(int x, int y)
	{
		int block = DisplayMap.GetBlockLogic(x, y);
		//阻挡 怪物玩家能否通过
		if(block>100)
		{
			return false;
		}
		if(block>0 && !mWalkThrow)
		{
			return false;
		}
		
		return true;
	}
}
