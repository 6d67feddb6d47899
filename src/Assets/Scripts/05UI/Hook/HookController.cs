/*
 * Runs the client's automatic fighting mode: it finds targets around a fixed hook point, casts
 * skills on timers, picks up loot, and drinks HP/MP potions or uses emergency items when health
 * falls below configured percentages. Start creates the helpers, fills the 21-entry switch list,
 * loads settings from PlayerPrefs, and polls until the inventory exists so it can choose default
 * potions. Update then runs the per-frame routines, and everything after target finding needs
 * DisplayMap.mTarget to be set. State is shared through static DisplayMap fields such as
 * mAutoFightState, mStartFindTarget, mHookPoint, mSkillState and mOneSkill, which other code also
 * writes.
 */
using UnityEngine;
using AFEngine;

/// <summary>
/// 自动挂机控制
/// </summary>
public class HookController : MonoBehaviour {
    public UISprite mHookButtonSP;
    /// <summary>
    /// Shown exactly while mIsHooking is true; ChangeHookButtonEffect is the only place that keeps
    /// the two in step.
    /// </summary>
    public GameObject mHookingEffect;

    [HideInInspector]
    public int mRandomProHPHighTick;
    [HideInInspector]
    public int mEscapeProHPHighTick;

    [HideInInspector]
    public int mRandomProHPLowTime = 20;
    [HideInInspector]
    public int mEscapeHPLowTime = 20;


    /// <summary>
    /// Percentage of maximum HP at or below which the quick HP potion is used; with MaxHp 1000 and
    /// the default 60, potions fire at HP &lt;= 600. The paired GP value is only persisted.
    /// </summary>
    [HideInInspector]
    public int mNormalAutoHPHighBP = 60;
    [HideInInspector]
    public int mNormalAutoHPHighGP = 2;
    [HideInInspector]
    public int mNormalAutoMPHighBP = 60;
    [HideInInspector]
    public int mNormalAutoMPHighGP = 2;

    /// <summary>
    /// These special thresholds are loaded and saved with PlayerPrefs but are not read by any
    /// decision in this class.
    /// </summary>
    [HideInInspector]
    public int mSpecialAutoHPLowBP = 25;
    [HideInInspector]
    public int mSpecialAutoMPLowBP = 25;
    [HideInInspector]
    public int mSpecialAutoHPLowGP = 2;
    [HideInInspector]
    public int mSpecialAutoMPLowGP = 2;

    /// <summary>
    /// Percentage thresholds for the random and escape items, compared as Hp &lt;= MaxHp * value /
    /// 100. MaxHp is multiplied first, so MaxHp 999 with 60 gives 59940 / 100 = 599.
    /// </summary>
    [HideInInspector]
    public int mRandomLowHPBP = 60;
    [HideInInspector]
    public int mEscapeLowHPBP = 20;

    /// <summary>
    /// A value of 0 means no potion is chosen, and AutoCheckAndUseItem then skips that potion
    /// entirely. CheckHPMPItem and FindDefaultHp/Mp refill these IDs.
    /// </summary>
    [HideInInspector]
    public int UseHPItemID = 0;
    [HideInInspector]
    public int UseMPItemID = 0;
    
    /// <summary>
    /// Holds 21 on/off switches, where 1 means on. Indices 0-14 persist as hook0..hook14 and 15-20
    /// as the pickUp colour keys. This class reads index 3 (HP potion), 4 (MP potion), 8 (searching
    /// in state 1), 9 (random item), 10 (escape item), 11 (extra skill 106) and 13 (stone).
    /// </summary>
    [HideInInspector]
    public System.Collections.Generic.List<int> mHookSelectedList = new System.Collections.Generic.List<int>();
    /// <summary>
    /// The value 11 equals the index that AutoUseSkill checks with CheckHookFlag(11), although that
    /// call passes the literal number.
    /// </summary>
    public enum HOOKSELECTED { HOOK_JINENG = 11 }

    /// <summary>
    /// Static, so every controller shares one navigator. Its isInFuben flag chooses dungeon
    /// navigation over walking back to the hook point.
    /// </summary>
    public static FubenNavigate fubenNavigate = new FubenNavigate();

    [HideInInspector]
    public uint mNowTime = 0;

    /// <summary>
    /// Started in Start. IsUpdateTime(300) or IsUpdateTime(600) paces skill casts, and ResetTime
    /// restarts the interval after a forced cast.
    /// </summary>
    TimeInterval mTimeInterval = new TimeInterval();

    private bool mIsHooking = false;
    private bool isChangeingHook = false;
    /// <summary>
    /// The HP/MP check runs once every 0.2 unscaled seconds rather than every frame; the flag is
    /// true only on the frame the timer rolls over.
    /// </summary>
    private bool mStartToCheckHPMP = false;
    private float mStartToCheckHPMPTime = 0;
    private uint mLastPickUpItemID = 0;    

    /// <summary>
    /// Grows only until it reaches 0.5 and is never reset. After the first half second, FindMonster
    /// therefore runs on every frame the auto-fight state allows.
    /// </summary>
    private float mFindMonTime = 0;
    private float mCheckPickItemTime = 0;
    /// <summary>
    /// Set by AutoUseSkill and also read by FindMonster's MP check. Before the first cast it is 0.
    /// </summary>
    private int mSkillID = 0;
    private float mCheckLLHDTime = 0;
    /// <summary>
    /// Set to true for 10 seconds by the BeginRandomCD/BeginEscapeCD coroutines after a successful
    /// use, blocking repeat uses.
    /// </summary>
    private bool isRandomCDIng = false;
    private bool isEscapeCDIng = false;


    private HookHelper helper;
    private ItemUser itemUser;
    private XmlDataParse xmlDataParse;
    private int itemCount;
    /// <summary>
    /// True during the 0.5 s between BeginHook and StartAutoFight. This keeps AutoHookAndCancel and
    /// ReSetHookButton from switching the hooking effect off before the state becomes 1.
    /// </summary>
    private bool waitForStartAutoFight = false;
    /// <summary>
    /// Registers in Awake, before Start, so inventory-change messages with id 16134 that arrive
    /// early are still handled.
    /// </summary>
    private void Awake()
    {
        MsgDispatch.AddListener(16134, OnItemChange);
    }

    void Start()
    {

        // The helpers receive this controller, so they must be built before Update calls into
        // them.
        xmlDataParse = GetComponent<XmlDataParse>();
        helper = new HookHelper(this);
        itemUser = new ItemUser(this);

        mTimeInterval.StartTime();


        // These defaults are placeholders: GetSettingData overwrites all 21 entries on the next
        // line, either from PlayerPrefs or with 1. The list must still contain 21 items before
        // that call indexes it.
        for (int i = 0; i < 21; ++i )
        {
            if( i == 9 || i == 10 )
                mHookSelectedList.Add(0);
            else
                mHookSelectedList.Add(1);
        }

        GetSettingData();
        ReSetHookButton();
        // The inventory may not exist yet at Start, so default potions are chosen by a coroutine
        // that keeps retrying.
        StartCoroutine(SetDefaultHPMP());
    }

    // Update is called once per frame
    void Update()
    {
        // The "walked back to hook point" flag is cleared whenever the state is not 1. Leaving
        // hook mode therefore cannot leave target searching blocked.
        if (DisplayMap.mAutoFightState != 1)
            DisplayMap.mIsOutHookPoint = false;

        mNowTime = Global.getTime();
        // mOneAttack lets single-target auto attack search even while mAutoFightState is 0.
        if ( DisplayMap.mAutoFightState != 0 || DisplayMap.mOneAttack)   //自动找怪,用于单挂和挂机
            AutoFindMonster();
        // Pickup, skills, items and the effect sync all dereference the player object, so they run
        // only while it exists.
        if (null != DisplayMap.mTarget)
        {
            AutoPickupItem();   //挂机开始工作
            AutoUseSkill();
            AutoUseItem();

            //自动挂机开关
            AutoHookAndCancel();
        }
    }

    /// <summary>
    /// Debounces inventory changes: each message cancels the pending check and schedules a new one
    /// 0.1 s later, so a burst of changes causes one check.
    /// </summary>
    void OnItemChange( object param )
    {
        CancelInvoke("CheckHPMPItem");
        Invoke("CheckHPMPItem", 0.1f);
    }

    /// <summary>
    /// Keeps the chosen potion while at least one remains. Otherwise it clears the choice and takes
    /// the first stocked entry from the HookPanel list. If nothing is stocked, the ID stays 0 and
    /// potion use stops.
    /// </summary>
    void CheckHPMPItem()
    {
        if (0 == UseHPItemID)
        {
            FindDefaultHp();
        }
        else if (GetItemNum(UseHPItemID) < 1)
        {
            UseHPItemID = 0;
            FindDefaultHp();
        }

        if (0 == UseMPItemID)
        {
            FindDefaultMp();
        }
        else if (GetItemNum(UseMPItemID) < 1)
        {
            UseMPItemID = 0;
            FindDefaultMp();
        }

    }

    void FindDefaultHp()
    {
        // Picks the first entry in HookPanel's list order that has stock, so that list's order
        // sets the priority.
        foreach (int itemTypeId in HookPanel.AllHPItemID)
        {
            if (GetItemNum(itemTypeId) > 0)
            {
                UseHPItemID = itemTypeId;
                break;
            }
        }
    }

    void FindDefaultMp()
    {
        foreach (int itemTypeId in HookPanel.AllMPItemID)
        {            
            if (GetItemNum(itemTypeId) > 0)
            {
                UseMPItemID = itemTypeId;
                break;
            }
        }
    }

    /// <summary>
    /// Each attempt waits `wait` seconds, then either picks defaults or starts a fresh attempt with
    /// a 1 s delay. Polling continues until the player, client, item definitions and item table are
    /// all non-null.
    /// </summary>
    System.Collections.IEnumerator SetDefaultHPMP(float wait = 0)
    {
        yield return new WaitForSeconds(wait);
        if( DisplayMap.mTarget != null 
            && Global.mInterClient != null
            && Global.mInterClient.mMainCharacter != null
            && Global.mInterClient.mItemDesp2 != null
            && Global.mInterClient.mMainCharacter.mItems != null)
        {
            FindDefaultHp();
            FindDefaultMp();
            StopCoroutine("SetDefaultHPMP");
        }
        else
            StartCoroutine(SetDefaultHPMP(1));
    }

    /// <summary>
    /// Sums stack sizes across bag slots 0 to 48. For items whose definition SubType is not 9, the
    /// stack counts when its own type ID matches. For SubType 9, it counts when the definition's
    /// mAC matches, weighted by mDurationMax: 3 such items with mDurationMax 50 add 150. Slots
    /// without a definition are skipped, and missing client data returns 0.
    /// </summary>
    private int GetItemNum(int TypeID)
    {
        int mCount = 0;
        if ( Global.mInterClient != null
            && Global.mInterClient.mItemDesp2 != null
            && Global.mInterClient.mMainCharacter != null
            && Global.mInterClient.mMainCharacter.mItems != null)
        {
            // Locks the item table and then the definition table, in that order, for the whole
            // scan.
            lock (Global.mInterClient.mMainCharacter.mItems)
            {
                lock (Global.mInterClient.mItemDesp2)
                {
                    for (int stIndex = 0; stIndex < 49; ++stIndex)
                    {
                        if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(stIndex))
                        {
                            InterMsg.InterItem calcItem = (InterMsg.InterItem)Global.mInterClient.mMainCharacter.mItems[stIndex];
                            if (Global.mInterClient.mItemDesp2.ContainsKey(calcItem.mTypeID))
                            {
                                InterMsg.InterItemDef calcItemDef = Global.mInterClient.mItemDesp2[calcItem.mTypeID];
                                if (9 != calcItemDef.SubType)
                                {
                                    if (calcItem.mTypeID == TypeID)
                                        mCount += calcItem.mZipNum;
                                }
                                else
                                {
                                    if (calcItemDef.mAC == TypeID)
                                        mCount += calcItem.mZipNum * calcItemDef.mDurationMax;
                                }
                            }
                        }
                    }
                }
            }
        }
        return mCount;
    }

    private void AutoFindMonster()
    {
        if( mFindMonTime < 0.5f )
        {
            mFindMonTime += Time.deltaTime;
        }
        else
            FindMonster();
    }

    /// <summary>
    /// Tries a pickup at the player's tile once per second while mState is 0. Dividing by timeScale
    /// turns scaled deltaTime into real seconds: at timeScale 2 a frame of 0.032 counts as 0.016.
    /// </summary>
    private void AutoPickupItem()
    {
        if (DisplayMap.mTarget.mState == 0)
        {
            mCheckPickItemTime += Time.deltaTime / Time.timeScale;
            if (mCheckPickItemTime >= 1.0f)
            {
                mCheckPickItemTime = 0f;
                xmlDataParse.TryPickupItem(DisplayMap.mTarget.mLogicPositionX, DisplayMap.mTarget.mLogicPositionY);
            }
        }
    }

    /// <summary>
    /// Casts only while auto fight is running and nothing has stopped it. A queued mOneSkill
    /// overrides mDefaultKill. Near skills fire every 300 ms and others every 600 ms, while
    /// mUseSkillNowFlag forces an immediate cast and restarts the interval. Without enough MP, it
    /// attacks with id 100 instead.
    /// </summary>
    private void AutoUseSkill()
    {
        if (DisplayMap.mStartAutoFight && !DisplayMap.mIsStopDoingSth)
        {
            if (DisplayMap.mOneSkill != 0)
                mSkillID = DisplayMap.mOneSkill;
            else
                mSkillID = DisplayMap.mDefaultKill;
            
            if (InterMsg.InterSkill.IsNearSkill(mSkillID))
            {
                if( mTimeInterval.IsUpdateTime(300) || DisplayMap.mUseSkillNowFlag )
                {
                    if( DisplayMap.mUseSkillNowFlag )
                        mTimeInterval.ResetTime();

                    DisplayMap.mUseSkillNowFlag = false;
                    switch (DisplayMap.mSkillState)
                    {
                        // State 1 casts the queued skill at the attack target's position and
                        // returns, so no normal attack happens that tick. State 2 also needs an
                        // attack target but casts at the player's own position. Both paths consume
                        // mSkillState and mOneSkill even when there is no target.
                        case 1:
                            DisplayMap.mSkillState = 0;
                            if (null != DisplayMap.mTarget.AttackTarget)
                            {
                                Global.mInterClient.UseSkill(DisplayMap.mOneSkill,
                                        DisplayMap.mTarget.AttackTarget.mLogicPositionX, DisplayMap.mTarget.AttackTarget.mLogicPositionY,
                                        DisplayMap.mTarget.AttackTarget.mParam, 0);
                                DisplayMap.mOneSkill = 0;
                                return;
                            }
                            else
                                DisplayMap.mOneSkill = 0;
                            break;
                        case 2:
                            DisplayMap.mSkillState = 0;
                            if (null != DisplayMap.mTarget.AttackTarget)
                            {
                                Global.mInterClient.UseSkill(DisplayMap.mOneSkill,
                                        DisplayMap.mTarget.mLogicPositionX, DisplayMap.mTarget.mLogicPositionY, DisplayMap.mTarget.mParam, 0);
                                DisplayMap.mOneSkill = 0;
                                return;
                            }
                            else
                                DisplayMap.mOneSkill = 0;
                            break;
                    }
                    if( !helper.IsEnoughMp(mSkillID) )
                        DisplayMap.mTarget.attack(100);
                    else
                    {
                        if (CheckHookFlag(11))
                        {
                            //开启后, mp足够时使用106技能
                            if(Global.mInterClient.mMainCharacter.mSkills.ContainsKey(106))
                            {
                                InterMsg.InterSkill calcSkillProp = Global.mInterClient.mMainCharacter.mSkills[106] as InterMsg.InterSkill;
                                if (Global.mInterClient.mSkillDesp.ContainsKey(106))
                                {
                                    InterMsg.InterSkillDef skillDef = Global.mInterClient.mSkillDesp[106] as InterMsg.InterSkillDef;
                                    // Required MP is spell_def + spell * (mLevel + 1) / 4. For
                                    // example, spell_def 10, spell 8 and mLevel 2 give 10 + 24 / 4
                                    // = 16.
                                    if (Global.mInterClient.mMainCharacter.mMp >= (skillDef.spell_def + skillDef.spell * (calcSkillProp.mLevel + 1) / 4))
                                    {
                                        DisplayMap.mTarget.attack(106);
                                    }
                                }
                            }
                        }
                        // Runs whether or not skill 106 was just used, so one tick can issue two
                        // attack calls.
                        DisplayMap.mTarget.attack(mSkillID);
                    }
                    
                }
            }
            else if (mTimeInterval.IsUpdateTime(600) || DisplayMap.mUseSkillNowFlag)
            {
                if (DisplayMap.mUseSkillNowFlag)
                    mTimeInterval.ResetTime();

                DisplayMap.mUseSkillNowFlag = false;
                switch (DisplayMap.mSkillState)
                {
                    case 1:
                        DisplayMap.mSkillState = 0;
                        if (null != DisplayMap.mTarget.AttackTarget)
                        {
                            Global.mInterClient.UseSkill(DisplayMap.mOneSkill,
                                    DisplayMap.mTarget.AttackTarget.mLogicPositionX, DisplayMap.mTarget.AttackTarget.mLogicPositionY,
                                    DisplayMap.mTarget.AttackTarget.mParam, 0);
                            DisplayMap.mOneSkill = 0;
                            return;
                        }
                        else
                            DisplayMap.mOneSkill = 0;
                        break;
                    case 2:
                        DisplayMap.mSkillState = 0;
                        if (null != DisplayMap.mTarget.AttackTarget)
                        {
                            Global.mInterClient.UseSkill(DisplayMap.mOneSkill,
                                    DisplayMap.mTarget.mLogicPositionX, DisplayMap.mTarget.mLogicPositionY, DisplayMap.mTarget.mParam, 0);
                            DisplayMap.mOneSkill = 0;
                            return;
                        }
                        else
                            DisplayMap.mOneSkill = 0;
                        break;
                }
                if (!helper.IsEnoughMp(mSkillID))
                    DisplayMap.mTarget.attack(100);
                else
                    DisplayMap.mTarget.attack(mSkillID);
                
            }
            
                

        }

        // For job 101 this runs whenever the player exists, independent of auto fight, calling
        // TryUseMofadun every 10 real seconds.
        if (Global.mInterClient.mMainCharacter.mJob == 101)
        {
            if (mCheckLLHDTime < 10)
            {
                mCheckLLHDTime += Time.deltaTime / Time.timeScale;
            }
            else
            {
                helper.TryUseMofadun();
                mCheckLLHDTime = 0;
            }
        }
    }

    /// <summary>
    /// While mState is 7 or HP is 0, the check is suppressed for that frame. The timer keeps its
    /// value, so checks resume without a fresh 0.2 s wait.
    /// </summary>
    private void AutoUseItem()
    {
        if (DisplayMap.mTarget.mState != 7 && Global.mInterClient.mMainCharacter.mHp > 0 )
        {
            if (mStartToCheckHPMPTime < 0.2f)
            {
                mStartToCheckHPMPTime += Time.deltaTime / Time.timeScale;
                mStartToCheckHPMP = false;
            }
            else
            {
                mStartToCheckHPMPTime = 0;
                mStartToCheckHPMP = true;
            }
        }
        else
        {
            mStartToCheckHPMP = false;
        }

        if (mStartToCheckHPMP)
        {
            AutoCheckAndUseItem();
        }
    }

    /// <summary>
    /// Keeps the hooking effect in line with the shared state. It is on for state 1 or 2, and off
    /// when activity is stopped, when collecting, during cross-map auto, or when idle and not
    /// waiting for StartAutoFight. The else-if order means the collecting and cross checks apply
    /// only outside states 1 and 2.
    /// </summary>
    private void AutoHookAndCancel()
    {
        if (DisplayMap.mIsStopDoingSth)
        {
            if (mIsHooking)
            {
                ChangeHookButtonEffect();
            }
            return;
        }

        if ( DisplayMap.mAutoFightState == 2 || 
            DisplayMap.mAutoFightState == 1 )
        {
            if (!mIsHooking)
            {
                ChangeHookButtonEffect();
            }
        }
        else if( DisplayMap.mIsCollecting )
        {
            if (mIsHooking)
            {
                ChangeHookButtonEffect();
            }
        }
        else if (DisplayMap.mIsCrossAuto)
        {
            if (mIsHooking)
            {
                ChangeHookButtonEffect();
            }
        }
        else if (!waitForStartAutoFight)
        {
            if (mIsHooking)
            {
                ChangeHookButtonEffect();
            }
        }
    }

    /// <summary>
    /// Turns the effect off unless a BeginHook is still pending.
    /// </summary>
    public void ReSetHookButton()
    {
        if (!waitForStartAutoFight)
        {
            if (mIsHooking)
            {
                ChangeHookButtonEffect();
            }
        }
    }

    //召唤可能出现没钱情况
    public void TryUesZhaoHuan()
    {
        helper.TryUesZhaoHuan();
    }

    public HookHelper GetHookHelper()
    {
        return helper;
    }

    /// <summary>
    /// Toggles the effect first, then starts or stops. Starting only schedules StartAutoFight;
    /// stopping changes state only from 1 or 2.
    /// </summary>
    public void Hook()
    {
        if (!mIsHooking)
        {
            ChangeHookButtonEffect();
            //Hook
            BeginHook();
        }
        else
        {
            if (mIsHooking)
            {
                ChangeHookButtonEffect();
            }

            StopHook();
        }
    }

    /// <summary>
    /// Does nothing while a pickup is in progress or the player is petrified. A search happens only
    /// when mStartFindTarget is armed. Early returns for looting, a disabled switch 8 or an active
    /// return trip leave the flag armed, so the search repeats next frame.
    /// </summary>
    private void FindMonster()
    {
        if(XmlDataParse.BeginPickUp || (null != DisplayMap.mTarget && DisplayMap.mTarget.mPetrifaction))
        {
            return;
        }

        if (DisplayMap.mStartFindTarget && null != DisplayMap.mTarget)
        {
            DisplayMap.mStartAutoFight = false;
            //是否需要捡东西
            if (!DisplayMap.mOneAttack && xmlDataParse.CanPickUpItem(false))
            {
                return;
            }

            //限制范围
            if (!fubenNavigate.isInFuben && DisplayMap.mAutoFightState == 1 && !DisplayMap.mIsOutHookPoint)
            {
                if (Mathf.Abs(DisplayMap.mHookPoint.x - DisplayMap.mTarget.mLogicPositionX) > 18 || Mathf.Abs(DisplayMap.mHookPoint.y - DisplayMap.mTarget.mLogicPositionY) > 18)
                {
                    ReturnToHookPoint();
                    return;
                }
            }

            if (DisplayMap.mIsOutHookPoint)
            {
                return;
            }

            if (!CheckHookFlag(8) && DisplayMap.mAutoFightState == 1)
            {
                return;
            }

            //不够蓝就使用普通攻击
            bool tryToFind = false;
            if (!helper.IsEnoughMp(mSkillID))
            {
                tryToFind = DisplayMap.mTarget.autoAttack(100, true); //普通攻击开启自动跑
            }
            else
            {
                tryToFind = DisplayMap.mTarget.autoAttack(mSkillID, true); //自动开启自动跑
            }

            // autoAttack returning false means no target was engaged. The player then navigates
            // the dungeon or heads back to the hook point.
            if (!tryToFind)
            {
                if (fubenNavigate.isInFuben)
                    DisplayMap.mTarget.FubenNavigateWithSpan();
                else
                    ReturnToHookPoint();
            }

            DisplayMap.mStartFindTarget = false;
        }

        //超出限定范围 找一个目标身边攻击
        if (null != DisplayMap.mTarget && 
                DisplayMap.mAutoFightState != 0
            && null == DisplayMap.mTarget.AttackTarget
            && !DisplayMap.mIsOutHookPoint
            && Global.mInterClient.mMap.mName != "屠魔战场")
        {
            DisplayMap.mStartFindTarget = true;
        }
    }

    /// <summary>
    /// Walks to the hook point and clears every current target. It sets mIsOutHookPoint, which
    /// blocks searching here until Update clears it when the state leaves 1.
    /// </summary>
    private void ReturnToHookPoint()
    {
        DisplayMap.mTarget.Goto((int)DisplayMap.mHookPoint.x, (int)DisplayMap.mHookPoint.y);
        DisplayMap.mIsOutHookPoint = true;
        DisplayMap.mStartAutoFight = false;
        DisplayMap.mLastFindTargetName = string.Empty;
        DisplayMap.mLastFindTargetID = 0;
        DisplayMap.mTarget.AttackTarget = null;
    }

    private void ResetPickItem()
    {
        DisplayMap.mIsPickUpItem = false;
    }

    /// <summary>
    /// Looks up the remembered item ID as a string key among map ghosts. If it is still present, it
    /// drops the pickup target and resends the player's position with its facing.
    /// </summary>
    public void CheckItemExist()    //寻找物品被抢走时，判断物品是否还存在地图中
    {
        lock (Global.mInterClient.mMap.mGhosts)
        {
            if (Global.mInterClient.mMap.mGhosts.ContainsKey(mLastPickUpItemID.ToString()))
            {
                DisplayMap.mLastFindTargetID = 0;
                DisplayMap.mLastFindTargetName = string.Empty;
                DisplayMap.mPickUpItemID = 0;
                Global.mInterClient.MainPlayerLocalPosition(DisplayMap.mTarget.mLogicPositionX, DisplayMap.mTarget.mLogicPositionY, DisplayMap.mTarget.mPlayer.Direction);
            }
        }
    }

    /// <summary>
    /// Stops movement, cancels cross-map auto and sets the waiting flag so the effect survives. In
    /// a dungeon it requests navigation, then delays StartAutoFight by 0.5 s.
    /// </summary>
    public void BeginHook()
    {
        if (null != DisplayMap.mTarget)
        {
            DisplayMap.mTarget.StopMove();
        }

        DisplayMap.mIsCrossAuto = false;
        waitForStartAutoFight = true;

        if (fubenNavigate.isInFuben)
            fubenNavigate.NeedNavigate();

        Invoke("StartAutoFight", 0.5f);
    }

    /// <summary>
    /// The presence of "normal_auto_hp_bp" alone decides between loading every setting and writing
    /// the defaults. On first run all 21 switches become 1, including indices 9 and 10.
    /// </summary>
    public void GetSettingData()
    {
        //如果没有记录过, 初始化所有开关为开
            //如果有记录，重新获得
        if (PlayerPrefs.HasKey("normal_auto_hp_bp"))
        {
            //获取历史设置
            mNormalAutoHPHighBP = PlayerPrefs.GetInt("normal_auto_hp_bp");
            // PlayerPrefs.GetInt returns 0 for a missing key, so any key absent while
            // normal_auto_hp_bp exists loads as 0.
            mNormalAutoHPHighGP = PlayerPrefs.GetInt("normal_auto_hp_time");
            mNormalAutoMPHighBP = PlayerPrefs.GetInt("normal_auto_mp_bp");
            mNormalAutoMPHighGP = PlayerPrefs.GetInt("normal_auto_mp_time");

            mSpecialAutoHPLowBP = PlayerPrefs.GetInt("special_auto_hp_bp");
            mSpecialAutoHPLowGP = PlayerPrefs.GetInt("special_auto_hp_time");
            mSpecialAutoMPLowBP = PlayerPrefs.GetInt("special_auto_mp_bp");
            mSpecialAutoMPLowGP = PlayerPrefs.GetInt("special_auto_mp_time");

            mRandomLowHPBP = PlayerPrefs.GetInt("random_pro_hp");
            mRandomProHPLowTime = PlayerPrefs.GetInt("random_pro_hp_time");
            mEscapeLowHPBP = PlayerPrefs.GetInt("escape_pro_hp");
            mEscapeHPLowTime = PlayerPrefs.GetInt("escape_pro_hp_time");

            mHookSelectedList[0] = PlayerPrefs.GetInt("hook0");
            mHookSelectedList[1] = PlayerPrefs.GetInt("hook1");
            mHookSelectedList[2] = PlayerPrefs.GetInt("hook2");
            mHookSelectedList[3] = PlayerPrefs.GetInt("hook3");
            mHookSelectedList[4] = PlayerPrefs.GetInt("hook4");
            mHookSelectedList[5] = PlayerPrefs.GetInt("hook5");
            mHookSelectedList[6] = PlayerPrefs.GetInt("hook6");
            mHookSelectedList[7] = PlayerPrefs.GetInt("hook7");
            mHookSelectedList[8] = PlayerPrefs.GetInt("hook8");
            mHookSelectedList[9] = PlayerPrefs.GetInt("hook9");
            mHookSelectedList[10] = PlayerPrefs.GetInt("hook10");
            mHookSelectedList[11] = PlayerPrefs.GetInt("hook11");
            mHookSelectedList[12] = PlayerPrefs.GetInt("hook12");
            mHookSelectedList[13] = PlayerPrefs.GetInt("hook13");
            mHookSelectedList[14] = PlayerPrefs.GetInt("hook14");
            mHookSelectedList[15] = PlayerPrefs.GetInt("pickUp_White");
            mHookSelectedList[16] = PlayerPrefs.GetInt("pickUp_Blue");
            mHookSelectedList[17] =  PlayerPrefs.GetInt("pickUp_Purple");
            mHookSelectedList[18] = PlayerPrefs.GetInt("pickUp_Yellow");
            mHookSelectedList[19] = PlayerPrefs.GetInt("pickUp_Orange");
            mHookSelectedList[20] = PlayerPrefs.GetInt("pickUp_Red");

        }
        else
        {
            PlayerPrefs.SetInt("normal_auto_hp_bp", mNormalAutoHPHighBP);
            PlayerPrefs.SetInt("normal_auto_hp_time", mNormalAutoHPHighGP);
            PlayerPrefs.SetInt("normal_auto_mp_bp", mNormalAutoMPHighBP);
            PlayerPrefs.SetInt("normal_auto_mp_time", mNormalAutoMPHighGP);

            PlayerPrefs.SetInt("special_auto_hp_bp", mSpecialAutoHPLowBP);
            PlayerPrefs.SetInt("special_auto_hp_time", mSpecialAutoHPLowGP);
            PlayerPrefs.SetInt("special_auto_mp_bp", mSpecialAutoMPLowBP);
            PlayerPrefs.SetInt("special_auto_mp_time", mSpecialAutoMPLowGP);

            PlayerPrefs.SetInt("random_pro_hp", mRandomLowHPBP);
            PlayerPrefs.SetInt("random_pro_hp_time", mRandomProHPLowTime);
            PlayerPrefs.SetInt("escape_pro_hp", mEscapeLowHPBP);
            PlayerPrefs.SetInt("escape_pro_hp_time", mEscapeHPLowTime);

            //开关默认全是开
            mHookSelectedList[0] = 1;
            mHookSelectedList[1] = 1;
            mHookSelectedList[2] = 1;
            mHookSelectedList[3] = 1;
            mHookSelectedList[4] = 1;
            mHookSelectedList[5] = 1;
            mHookSelectedList[6] = 1;
            mHookSelectedList[7] = 1;
            mHookSelectedList[8] = 1;
            mHookSelectedList[9] = 1;
            mHookSelectedList[10] = 1;
            mHookSelectedList[11] = 1;
            mHookSelectedList[12] = 1;
            mHookSelectedList[13] = 1;
            mHookSelectedList[14] = 1;
            mHookSelectedList[15] = 1;
            mHookSelectedList[16] = 1;
            mHookSelectedList[17] = 1;
            mHookSelectedList[18] = 1;
            mHookSelectedList[19] = 1;
            mHookSelectedList[20] = 1;

            PlayerPrefs.SetInt("hook0", mHookSelectedList[0]);
            PlayerPrefs.SetInt("hook1", mHookSelectedList[1]);
            PlayerPrefs.SetInt("hook2", mHookSelectedList[2]);
            PlayerPrefs.SetInt("hook3", mHookSelectedList[3]);
            PlayerPrefs.SetInt("hook4", mHookSelectedList[4]);
            PlayerPrefs.SetInt("hook5", mHookSelectedList[5]);
            PlayerPrefs.SetInt("hook6", mHookSelectedList[6]);
            PlayerPrefs.SetInt("hook7", mHookSelectedList[7]);
            PlayerPrefs.SetInt("hook8", mHookSelectedList[8]);
            PlayerPrefs.SetInt("hook9", mHookSelectedList[9]);
            PlayerPrefs.SetInt("hook10", mHookSelectedList[10]);
            PlayerPrefs.SetInt("hook11", mHookSelectedList[11]);
            PlayerPrefs.SetInt("hook12", mHookSelectedList[12]);
            PlayerPrefs.SetInt("hook13", mHookSelectedList[13]);
            PlayerPrefs.SetInt("hook14", mHookSelectedList[14]);
            PlayerPrefs.SetInt("pickUp_White", mHookSelectedList[15]);
            PlayerPrefs.SetInt("pickUp_Blue", mHookSelectedList[16]);
            PlayerPrefs.SetInt("pickUp_Purple", mHookSelectedList[17]);
            PlayerPrefs.SetInt("pickUp_Yellow", mHookSelectedList[18]);
            PlayerPrefs.SetInt("pickUp_Orange", mHookSelectedList[19]);
            PlayerPrefs.SetInt("pickUp_Red", mHookSelectedList[20]);
        }

        //没有记录白色物品,点击白色我要备份,display map\record map
        if (!PlayerPrefs.HasKey("pickUp_White") || PlayerPrefs.GetInt("pickUp_White") == 1)
        {
            PlayerPrefs.SetInt("pickUp_White", 1);            
            DisplayMap.mPickUpWhite = true;
        }
        else
        {
            DisplayMap.mPickUpWhite = false;
        }

        if (!PlayerPrefs.HasKey("pickUp_Blue") || PlayerPrefs.GetInt("pickUp_Blue") == 1)
        {
            PlayerPrefs.SetInt("pickUp_Blue", 1);            
            DisplayMap.mPickUpBlue = true;
        }
        else
        {
            DisplayMap.mPickUpBlue = false;
        }

        if (!PlayerPrefs.HasKey("pickUp_Purple") || PlayerPrefs.GetInt("pickUp_Purple") == 1)
        {
            PlayerPrefs.SetInt("pickUp_Purple", 1);            
            DisplayMap.mPickUpPurple = true;
        }
        else
        {
            DisplayMap.mPickUpPurple = false;
        }

        if (!PlayerPrefs.HasKey("pickUp_Yellow") || PlayerPrefs.GetInt("pickUp_Yellow") == 1)
        {
            PlayerPrefs.SetInt("pickUp_Yellow", 1);            
            DisplayMap.mPickUpGolden = true;
        }
        else
        {
            DisplayMap.mPickUpGolden = false;
        }

        if (!PlayerPrefs.HasKey("pickUp_Orange") || PlayerPrefs.GetInt("pickUp_Orange") == 1)
        {
            PlayerPrefs.SetInt("pickUp_Orange", 1);            
            DisplayMap.mPickUpOrange = true;
        }
        else
        {
            DisplayMap.mPickUpOrange = false;
        }


        if (!PlayerPrefs.HasKey("pickUp_Red") || PlayerPrefs.GetInt("pickUp_Red") == 1)
        {
            PlayerPrefs.SetInt("pickUp_Red", 1);
            DisplayMap.mPickUpRed = true;
        }
        else
        {
            DisplayMap.mPickUpRed = false;
        }
    }

    /// <summary>
    /// Percent fields keep at most their first two characters, with empty input becoming "70"; "85"
    /// stays 85 and "123" becomes 12. Time fields parse as integers. A failed TryParse stores 0.
    /// </summary>
    public void SaveSetting(string normalAutoHP, string normalAutoHPTime, string normalAutoMP, string normalAutoMPTime,
                    string specialAutoHP, string specialAutoHPTime, string specialAutoMP, string specialAutoMPTime,
                    string randomProHP, string randomProHPTime, string escapeHP, string escapeHPTime)
    {
        int tempNum = 0;

        int.TryParse(GetFormatStringNum(normalAutoHP), out tempNum);
        PlayerPrefs.SetInt("normal_auto_hp_bp", tempNum);
        int.TryParse(GetFormatTimeString(normalAutoHPTime), out tempNum);
        PlayerPrefs.SetInt("normal_auto_hp_time", tempNum);
        int.TryParse(GetFormatStringNum(normalAutoMP), out tempNum);
        PlayerPrefs.SetInt("normal_auto_mp_bp", tempNum);
        int.TryParse(GetFormatTimeString(normalAutoMPTime), out tempNum);
        PlayerPrefs.SetInt("normal_auto_mp_time", tempNum);

        int.TryParse(GetFormatStringNum(specialAutoHP), out tempNum);
        PlayerPrefs.SetInt("special_auto_hp_bp", tempNum);
        int.TryParse(GetFormatTimeString(specialAutoHPTime), out tempNum);
        PlayerPrefs.SetInt("special_auto_hp_time", tempNum);
        int.TryParse(GetFormatStringNum(specialAutoMP), out tempNum);
        PlayerPrefs.SetInt("special_auto_mp_bp", tempNum);
        int.TryParse(GetFormatTimeString(specialAutoMPTime), out tempNum);
        PlayerPrefs.SetInt("special_auto_mp_time", tempNum);

        int.TryParse(GetFormatStringNum(randomProHP), out tempNum);
        PlayerPrefs.SetInt("random_pro_hp", tempNum);
        int.TryParse(GetFormatTimeString(randomProHPTime), out tempNum);
        PlayerPrefs.SetInt("random_pro_hp_time", tempNum);
        int.TryParse(GetFormatStringNum(escapeHP), out tempNum);
        PlayerPrefs.SetInt("escape_pro_hp", tempNum);
        int.TryParse(GetFormatTimeString(escapeHPTime), out tempNum);
        PlayerPrefs.SetInt("escape_pro_hp_time", tempNum);

        //保存开关
        PlayerPrefs.SetInt("hook0", mHookSelectedList[0]);
        PlayerPrefs.SetInt("hook1", mHookSelectedList[1]);
        PlayerPrefs.SetInt("hook2", mHookSelectedList[2]);
        PlayerPrefs.SetInt("hook3", mHookSelectedList[3]);
        PlayerPrefs.SetInt("hook4", mHookSelectedList[4]);
        PlayerPrefs.SetInt("hook5", mHookSelectedList[5]);
        PlayerPrefs.SetInt("hook6", mHookSelectedList[6]);
        PlayerPrefs.SetInt("hook7", mHookSelectedList[7]);
        PlayerPrefs.SetInt("hook8", mHookSelectedList[8]);
        PlayerPrefs.SetInt("hook9", mHookSelectedList[9]);
        PlayerPrefs.SetInt("hook10", mHookSelectedList[10]);
        PlayerPrefs.SetInt("hook11", mHookSelectedList[11]);
        PlayerPrefs.SetInt("hook12", mHookSelectedList[12]);
        PlayerPrefs.SetInt("hook13", mHookSelectedList[13]);
        PlayerPrefs.SetInt("hook14", mHookSelectedList[14]);
        PlayerPrefs.SetInt("pickUp_White", mHookSelectedList[15]);
        PlayerPrefs.SetInt("pickUp_Blue", mHookSelectedList[16]);
        PlayerPrefs.SetInt("pickUp_Purple", mHookSelectedList[17]);
        PlayerPrefs.SetInt("pickUp_Yellow", mHookSelectedList[18]);
        PlayerPrefs.SetInt("pickUp_Orange", mHookSelectedList[19]);
        PlayerPrefs.SetInt("pickUp_Red", mHookSelectedList[20]);

        //重新获取设置
        GetSettingData();

        // Turning switch 8 off while hooking disarms the pending search and the skill loop
        // immediately.
        if (DisplayMap.mAutoFightState == 1 && !CheckHookFlag(8))
        {
            DisplayMap.mStartFindTarget = false;
            DisplayMap.mStartAutoFight = false;
        }

        TryUesZhaoHuan();
    }

    /// <summary>
    /// Reloads from PlayerPrefs, so any unsaved switch edits in mHookSelectedList are replaced by
    /// stored values.
    /// </summary>
    public void CloseHookUI()
    {
        GetSettingData();
    }

    /// <summary>
    /// Acts only in states 1 and 2; any other state is left unchanged.
    /// </summary>
    public void StopHook()
    {
        if (DisplayMap.mAutoFightState == 1 || DisplayMap.mAutoFightState == 2)
        {
            if (null != DisplayMap.mTarget)
            {
                DisplayMap.mTarget.StopMove();
            }

            DisplayMap.mAutoFightState = 0;
        }
    }

    /// <summary>
    /// Called through Invoke from BeginHook. When the state is not already 1, it clears target
    /// memory and arms a search. The hook point is always reset to the player's current tile, which
    /// recentres the 18-tile leash.
    /// </summary>
    public void StartAutoFight()
    {
        waitForStartAutoFight = false;
        if (DisplayMap.mAutoFightState != 1)
        {
            DisplayMap.mLastFindTargetName = string.Empty;
            DisplayMap.mLastFindTargetID = 0;

            if (null != DisplayMap.mTarget)
            {
                DisplayMap.mTarget.AttackTarget = null;
            }

            DisplayMap.mStartFindTarget = true;
            DisplayMap.mAutoFightState = 1;
        }

        if (null != DisplayMap.mTarget)
        {
            DisplayMap.mHookPoint.x = DisplayMap.mTarget.mLogicPositionX;
            DisplayMap.mHookPoint.y = DisplayMap.mTarget.mLogicPositionY;
        }
    }

    /// <summary>
    /// Each rule compares against a percentage of the maximum with integer math. Random and escape
    /// items are skipped on maps whose ID contains "fb4", "pk" or "lwc", and potions only on "pk".
    /// Potions also need a chosen ID above 0. The stone is used while the item table has no entry
    /// at key -24.
    /// </summary>
    private void AutoCheckAndUseItem()
    {
        if (null == Global.mInterClient || null == Global.mInterClient.mMap)
            return;

        if (CheckHookFlag(9)
            && !IsInMap("fb4") && !IsInMap("pk") && !IsInMap("lwc") && Global.mInterClient.mMainCharacter.mHp <= Global.mInterClient.mMainCharacter.mMaxHp * mRandomLowHPBP / 100 )
        {
            AutoUseRandomItem();
        }
        if (CheckHookFlag(10)
            && !IsInMap("fb4") && !IsInMap("pk") && !IsInMap("lwc") &&  Global.mInterClient.mMainCharacter.mHp <= Global.mInterClient.mMainCharacter.mMaxHp * mEscapeLowHPBP / 100)
        {
            AutoUseEscapeItem();
        }
        if (CheckHookFlag(3) && !IsInMap("pk") &&
            Global.mInterClient.mMainCharacter.mHp <= Global.mInterClient.mMainCharacter.mMaxHp * mNormalAutoHPHighBP / 100 &&
            UseHPItemID > 0)
        {
            itemUser.AutoUseQuickHpItem(UseHPItemID);
        }
        if (CheckHookFlag(4) && !IsInMap("pk") &&
            Global.mInterClient.mMainCharacter.mMp <= Global.mInterClient.mMainCharacter.mMaxMp * mNormalAutoMPHighBP / 100 &&
             UseMPItemID > 0)
        {
            itemUser.AutoUseQuickMpItem(UseMPItemID);
        }

        //开启后自动使用石头
        if (CheckHookFlag(13) && Global.mInterClient.mMainCharacter != null && DisplayMap.mTarget != null &&
            !Global.mInterClient.mMainCharacter.mItems.ContainsKey(-24))
        {
            itemUser.AutoUseStone();
        }
    }

    // 自动使用随机替身
    public void AutoUseRandomItem()
    {
        bool isInSafe = Global.mInterClient.mMap.IsInSafeArea(DisplayMap.mTarget.mLogicPositionX, DisplayMap.mTarget.mLogicPositionY);
        if (isInSafe)
        {
            return;
        }

        if (isRandomCDIng)
        {
            return;
        }

        if (itemUser.TryUseRandomItem())
        {
            StartCoroutine(BeginRandomCD());
        }
        else
        {
            itemUser.TryUseRandomPackage();
        }
    }

    //使用随机替身CD控制
    System.Collections.IEnumerator BeginRandomCD()
    {
        this.isRandomCDIng = true;
        yield return new WaitForSeconds(10);
        isRandomCDIng = false;
    }

    // 自动使用传送珠和逃离替身
    private void AutoUseEscapeItem()
    {
        bool isInSafe = Global.mInterClient.mMap.IsInSafeArea(DisplayMap.mTarget.mLogicPositionX, DisplayMap.mTarget.mLogicPositionY);
        if (isInSafe)
        {
            return;
        }

        if (isEscapeCDIng)
        {
            return;
        }

        if (itemUser.TryUseEscapeItem())
        {
            StartCoroutine(BeginEscapeCD());
        }
    }

    //逃脱替身cd控制
    System.Collections.IEnumerator BeginEscapeCD()
    {
        this.isEscapeCDIng = true;
        yield return new WaitForSeconds(10);
        isEscapeCDIng = false;
    }

    /// <summary>
    /// The only place mIsHooking flips. Callers check its current value before calling so the
    /// toggle goes the intended way.
    /// </summary>
    private void ChangeHookButtonEffect()
    {
        mIsHooking = !mIsHooking;
        mHookingEffect.SetActive(mIsHooking);
    }

    /// <summary>
    /// Only the value 1 counts as on. An index beyond 20 throws because the list holds 21 entries.
    /// </summary>
    private bool CheckHookFlag(int index)
    {
        return mHookSelectedList[index] == 1;
    }

    /// <summary>
    /// This is a substring match, so "pk" matches any map ID that contains it.
    /// </summary>
    private bool IsInMap(string map)
    {
        return Global.mInterClient.mMap.mMap_ID.Contains(map);
    }

    private string GetFormatStringNum(string str)
    {
        if (string.IsNullOrEmpty(str))
            return "70";
        return str.Substring(0, str.Length > 2 ? 2 : str.Length);
    }

    /// <summary>
    /// Normalises time text to an integer string: non-numeric text becomes "0".
    /// </summary>
    private string GetFormatTimeString(string str)
    {
        int num = 0;
        int.TryParse(str, out num);
        return num.ToString();
    }
}
