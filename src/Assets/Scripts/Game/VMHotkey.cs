/*
 * Turns keyboard input into movement, skill casts and menu toggles for the player's character
 * while hotkeys are switched on. The SC_ChangeHotkeyState message reaches ChangeState only while
 * the component is enabled, and ChangeState sets the OpenHotkey flag that gates all of Update.
 * Each frame, Update turns held WASD keys into an eight-way direction message and reloads the
 * digit-key skill table through HotKeyEnable when the character's job changes. Digit and Space
 * presses go to ClickHander, which picks a casting route by skill ID and target. That route either
 * sends UseSkill at once or, while auto-fight runs, queues the skill in DisplayMap's shared
 * fields. Letter keys open or close tabs of the "afmenu" window, some only past a level read from
 * DisplayGround.FunctionLevel.
 */
using UnityEngine;
using AFEngine;
using InterMsg;
public class VMHotkey : MonoBehaviour {
    /// <summary>
    /// Gates every input branch in Update. Only ChangeState sets it true, and HotKeyEnable clears
    /// it for a job with no mapping. The KeyN fields below hold the skill ID each digit key passes
    /// to ClickHander, and 0 marks an empty slot.
    /// </summary>
    private bool OpenHotkey = false;
    //技能
    private int Key1 = 0;
    private int Key2 = 0;
    private int Key3 = 0;
    private int Key4 = 0;
    private int Key5 = 0;
    private int Key6 = 0;
    private int Key7 = 0;
    private int Key8 = 0;
    private int Key9 = 0;
    private int Key0 = 0;
    //職業
    private int Key_Job = 0;
    /// <summary>
    /// The listener is registered only while the component is enabled, so a state message sent
    /// while it is disabled is not seen and OpenHotkey keeps its last value.
    /// </summary>
    void OnEnable()
    {
        MsgDispatch.AddListener((int)eMsgOperate.SC_ChangeHotkeyState, ChangeState);
    }

    void OnDisable()
    {
        // Pairs with OnEnable so the ChangeState delegate does not stay registered after the
        // component is disabled.
        MsgDispatch.RemoveListener((int)eMsgOperate.SC_ChangeHotkeyState, ChangeState);
    }
    /// <summary>
    /// Recomputes OpenHotkey from a payload expected to be a boxed bool. A null payload leaves
    /// open_param false, and so does any other type, because the unboxing cast throws and the empty
    /// catch swallows it; both cases close the hotkeys.
    /// </summary>
    void ChangeState(object param)
    {
        bool open_param = false;

        if (param != null)
        {
            try
            {
                open_param = (bool)param;
            }
            catch
            {
            }
        }
        // Clearing first means that any failed condition below, not just a false payload, closes
        // the hotkeys. The client and main-character checks are made only here, and Update reads
        // mMainCharacter later without checking it again.
        OpenHotkey = false;
        if (open_param && DisplayMap.mTarget != null && DisplayMap.mTarget.mState != (int)eDisplayGhostState.DS_DYING
            && !Global.uiMsgReceive.GameCameraEffect.showLoading
            && Global.mInterClient != null
            && Global.mInterClient.mMainCharacter != null)
        {
            OpenHotkey = true;
        }
    }
    // Update is called once per frame
    /*行動
    * W:向上
    * S:向下
    * A:往左
    * D:往右
    */
    void Update()
    {

        // Nothing is read from the keyboard unless ChangeState has opened the hotkeys.
        if (OpenHotkey)
        {
            // Target, dying and loading are checked again every frame because they can change
            // after ChangeState ran. Returning here blocks the menu keys as well as combat.
            if (DisplayMap.mTarget == null || DisplayMap.mTarget.mState == (int)eDisplayGhostState.DS_DYING || Global.uiMsgReceive.GameCameraEffect.showLoading)
            {
                return;
            }

            // GetKey is true on every frame a key is held, so this block runs once per frame of a
            // held key. Each time, the current move is stopped, the auto-fight, task and cross-map
            // flags are cleared, and a direction message is sent again. A petrified character
            // ignores movement keys, but the rest of Update still runs.
            if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.D))
            {
                if (DisplayMap.mTarget.mPetrifaction == false)
                {
                    DisplayMap.mTarget.StopMove();
                    DisplayMap.mStartAutoFight = false;
                    DisplayMap.mIsDoTask = false;
                    DisplayMap.mIsDoingTask = false;
                    DisplayMap.mIsCrossAuto = false;
                    // The auto-fight state is reset to 0 together with the flags, so a held key
                    // keeps auto-fight off for as long as it is down.
                    DisplayMap.mAutoFightState = 0;

                    // Sends eOA_AutoFight with argument 7, after the local auto-fight fields above
                    // are already cleared.
                    MsgDispatch.SendMsg((int)eMsgOperate.eOA_AutoFight, 7, false);

                    // Directions run 0 to 7 clockwise from W: W 0, W+D 1, D 2, D+S 3, S 4, S+A 5,
                    // A 6, A+W 7. Diagonal pairs are tested before single keys, and among single
                    // keys the test order is A, S, D, W. So W+S held gives 4 and A+D held gives 6,
                    // and the initial 0 also covers W alone.
                    int direction = 0;

                    if (Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.W))
                    {
                        direction = 7;
                    }
                    else if (Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.S))
                    {
                        direction = 5;
                    }
                    else if (Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.S))
                    {
                        direction = 3;
                    }
                    else if (Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.W))
                    {
                        direction = 1;
                    }
                    else if (Input.GetKey(KeyCode.A))
                    {
                        direction = 6;
                    }
                    else if (Input.GetKey(KeyCode.S))
                    {
                        direction = 4;
                    }
                    else if (Input.GetKey(KeyCode.D))
                    {
                        direction = 2;
                    }
                    else if (Input.GetKey(KeyCode.W))
                    {
                        direction = 0;
                    }

                    // Sent every frame a movement key is held, carrying the direction chosen
                    // above.
                    MsgDispatch.SendMsg((int)eMsgOperate.eOA_HorizontalAndVerticalKeyDown, direction, false);
                }
            }
            // Key_Job caches the job the slots were built for. Because it starts at 0, the first
            // open frame loads the mapping unless mJob is 0. A later job change rebuilds the slots
            // without waiting for a new state message.
            if (Key_Job != Global.mInterClient.mMainCharacter.mJob)
            {
                // Key_Job is updated before HotKeyEnable runs, so a job with no mapping is not
                // retried on the next frame.
                Key_Job = Global.mInterClient.mMainCharacter.mJob;
                HotKeyEnable(Key_Job);
            }
            // GetKeyDown fires once per press, so holding a digit casts once. A slot that is still
            // 0 passes 0 to ClickHander.
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                ClickHander(Key1);
            }
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                ClickHander(Key2);
            }
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                ClickHander(Key3);
            }
            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                ClickHander(Key4);
            }
            if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                ClickHander(Key5);
            }
            if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                ClickHander(Key6);
            }
            if (Input.GetKeyDown(KeyCode.Alpha7))
            {
                ClickHander(Key7);
            }
            if (Input.GetKeyDown(KeyCode.Alpha8))
            {
                ClickHander(Key8);
            }
            if (Input.GetKeyDown(KeyCode.Alpha9))
            {
                ClickHander(Key9);
            }
            if (Input.GetKeyDown(KeyCode.Alpha0))
            {
                ClickHander(Key0);
            }
            // Space always sends skill ID 100 whatever the job. The blader branch of ClickHander
            // excludes 100, so for every job it reaches either the targeted branch or the
            // nearest-target branch.
            if (Input.GetKeyDown(KeyCode.Space))
            {
                ClickHander(100);
            }
            // F9 calls Hook on the player's hook controller, with no checks beyond those at the
            // top of Update.
            if (Input.GetKeyDown(KeyCode.F9))
            {
                DisplayMap.mTarget._hookController.Hook();
            }
            // Tab sends SC_ChangeLeftTopSize with the value 502 instead of opening a window.
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                MsgDispatch.SendMsg((int)eMsgOperate.SC_ChangeLeftTopSize, 502, false);
            }
            // Menu keys toggle. When the current window's main menu already equals the tab name,
            // "afmenu" is closed; otherwise it is opened on that tab through a
            // FullShieldWindowMsg. With no current window the key always opens. C, I, T, L and O
            // are not level-gated.
            if (Input.GetKeyDown(KeyCode.C))//属性
            {
                if (AfWindowMgr.Instance != null && AfWindowMgr.Instance.curWindow != null && AfWindowMgr.Instance.curWindow.curMainMenu.Equals("属性"))
                {
                    AFUIManager.GetInstance().Close("afmenu");
                }
                else
                {
                    FullShieldWindowMsg msg = new FullShieldWindowMsg("属性", null, null);
                    AFUIManager.GetInstance().Open("afmenu", msg, null);
                }
            }
            if (Input.GetKeyDown(KeyCode.I))//背包
            {
                if (AfWindowMgr.Instance != null && AfWindowMgr.Instance.curWindow != null && AfWindowMgr.Instance.curWindow.curMainMenu.Equals("背包"))
                {
                    AFUIManager.GetInstance().Close("afmenu");
                }
                else
                {
                    FullShieldWindowMsg msg = new FullShieldWindowMsg("背包", null, null);
                    AFUIManager.GetInstance().Open("afmenu", msg, null);
                }
            }
            if (Input.GetKeyDown(KeyCode.T))//组队
            {
                if (AfWindowMgr.Instance != null && AfWindowMgr.Instance.curWindow != null && AfWindowMgr.Instance.curWindow.curMainMenu.Equals("组队"))
                {
                    AFUIManager.GetInstance().Close("afmenu");
                }
                else
                {
                    FullShieldWindowMsg msg = new FullShieldWindowMsg("组队", null, null);
                    AFUIManager.GetInstance().Open("afmenu", msg, null);
                }
            }
            if (Input.GetKeyDown(KeyCode.L))
            {
                if (AfWindowMgr.Instance != null && AfWindowMgr.Instance.curWindow != null && AfWindowMgr.Instance.curWindow.curMainMenu.Equals("聊天"))
                {
                    AFUIManager.GetInstance().Close("afmenu");
                }
                else
                {
                    FullShieldWindowMsg msg = new FullShieldWindowMsg("聊天", null, null);
                    AFUIManager.GetInstance().Open("afmenu", msg, null);
                }
            }
            if (Input.GetKeyDown(KeyCode.O))
            {
                if (AfWindowMgr.Instance != null && AfWindowMgr.Instance.curWindow != null && AfWindowMgr.Instance.curWindow.curMainMenu.Equals("设置"))
                {
                    AFUIManager.GetInstance().Close("afmenu");
                }
                else
                {
                    FullShieldWindowMsg msg = new FullShieldWindowMsg("设置", null, null);
                    AFUIManager.GetInstance().Open("afmenu", msg, null);
                }
            }
            // M shares only the close test with the other menus. To open, it calls
            // VcoinShopList(0, 0) on the client instead of opening "afmenu" directly.
            if (Input.GetKeyDown(KeyCode.M))//商城
            {
				if (AfWindowMgr.Instance != null && AfWindowMgr.Instance.curWindow != null && AfWindowMgr.Instance.curWindow.curMainMenu.Equals("商城"))
                {
                    AFUIManager.GetInstance().Close("afmenu");
                }
                else
                {
                    Global.mInterClient.VcoinShopList(0, 0);
                }
            }
            // The outer test lets the dictionary walk run only on frames where one of the ten
            // gated keys went down. Each key is paired with one FunctionLevel name, and a key
            // whose name is missing from FunctionLevel does nothing.
            if (Input.GetKeyDown(KeyCode.F) || Input.GetKeyDown(KeyCode.B) || Input.GetKeyDown(KeyCode.J) ||
                Input.GetKeyDown(KeyCode.X) || Input.GetKeyDown(KeyCode.G) || Input.GetKeyDown(KeyCode.K) ||
                Input.GetKeyDown(KeyCode.V) || Input.GetKeyDown(KeyCode.Z) || Input.GetKeyDown(KeyCode.N) || Input.GetKeyDown(KeyCode.P))
            {
                // The loop breaks after the first entry whose name matches a pressed key. If two
                // gated keys go down in the same frame, only the one the dictionary enumeration
                // reaches first is handled.
                foreach (string functionName in DisplayGround.FunctionLevel.Keys)
                {
                    int nLv = DisplayGround.FunctionLevel[functionName];
                    if (functionName == "好友" && Input.GetKeyDown(KeyCode.F))
                    {
                        // A feature is locked only when the level is below nLv and mRebornLevel is
                        // 0, so any reborn level unlocks it. With nLv 30 and level 25, reborn 0
                        // shows the alert, while reborn 1 toggles the menu.
                        if (Global.mInterClient.mMainCharacter.mLevel < nLv && Global.mInterClient.mMainCharacter.mRebornLevel == 0)
                        {
                            // The alert puts the required level nLv into the message, so it
                            // follows whatever FunctionLevel holds.
                            Global.Alert("好友功能 " + nLv + " 级开启，赶快去升级吧！");
                        }
                        else
                        {
                            if (AfWindowMgr.Instance != null && AfWindowMgr.Instance.curWindow != null && AfWindowMgr.Instance.curWindow.curMainMenu.Equals("好友"))
                            {
                                AFUIManager.GetInstance().Close("afmenu");
                            }
                            else
                            {
                                FullShieldWindowMsg msg = new FullShieldWindowMsg("好友", null, null);
                                AFUIManager.GetInstance().Open("afmenu", msg, null);
                            }
                        }
                        break;

                    }
                    else if (functionName == "技能" && Input.GetKeyDown(KeyCode.K))
                    {
                        if (Global.mInterClient.mMainCharacter.mLevel < nLv && Global.mInterClient.mMainCharacter.mRebornLevel == 0)
                        {
                            Global.Alert("技能功能 " + nLv + " 级开启，赶快去升级吧！");
                        }
                        else
                        {
                            if (AfWindowMgr.Instance != null && AfWindowMgr.Instance.curWindow != null && AfWindowMgr.Instance.curWindow.curMainMenu.Equals("技能"))
                            {
                                AFUIManager.GetInstance().Close("afmenu");
                            }
                            else
                            {
                                FullShieldWindowMsg msg = new FullShieldWindowMsg("技能", null, null);
                                AFUIManager.GetInstance().Open("afmenu", msg, null);
                            }
                        }
                        break;
                    }
                    else if (functionName == "炼器" && Input.GetKeyDown(KeyCode.N))
                    {
                        if (Global.mInterClient.mMainCharacter.mLevel < nLv && Global.mInterClient.mMainCharacter.mRebornLevel == 0)
                        {
                            Global.Alert("炼器功能 " + nLv + " 级开启，赶快去升级吧！");
                        }
                        else
                        {
                            if (AfWindowMgr.Instance != null && AfWindowMgr.Instance.curWindow != null && AfWindowMgr.Instance.curWindow.curMainMenu.Equals("炼器"))
                            {
                                AFUIManager.GetInstance().Close("afmenu");
                            }
                            else
                            {
                                FullShieldWindowMsg msg = new FullShieldWindowMsg("炼器", null, null);
                                AFUIManager.GetInstance().Open("afmenu", msg, null);
                            }
                        }
                        break;
                    }
                    else if (functionName == "锻造" && Input.GetKeyDown(KeyCode.J))
                    {
                        if (Global.mInterClient.mMainCharacter.mLevel < nLv && Global.mInterClient.mMainCharacter.mRebornLevel == 0)
                        {
                            Global.Alert("锻造功能 " + nLv + " 级开启，赶快去升级吧！");
                        }
                        else
                        {
                            // The 锻造 function opens and closes the 强化 tab; the function name and
                            // the tab name differ here.
                            if (AfWindowMgr.Instance != null && AfWindowMgr.Instance.curWindow != null && AfWindowMgr.Instance.curWindow.curMainMenu.Equals("强化"))
                            {
                                AFUIManager.GetInstance().Close("afmenu");
                            }
                            else
                            {
                                FullShieldWindowMsg msg = new FullShieldWindowMsg("强化", null, null);
                                AFUIManager.GetInstance().Open("afmenu", msg, null);
                            }
                        }
                        break;
                    }
                    else if (functionName == "元神" && Input.GetKeyDown(KeyCode.P))
                    {
                        if (Global.mInterClient.mMainCharacter.mLevel < nLv && Global.mInterClient.mMainCharacter.mRebornLevel == 0)
                        {
                            Global.Alert("元神功能 " + nLv + " 级开启，赶快去升级吧！");
                        }
                        else
                        {
                            if (AfWindowMgr.Instance != null && AfWindowMgr.Instance.curWindow != null && AfWindowMgr.Instance.curWindow.curMainMenu.Equals("元神"))
                            {
                                AFUIManager.GetInstance().Close("afmenu");
                            }
                            else
                            {
                                FullShieldWindowMsg msg = new FullShieldWindowMsg("元神", null, null);
                                AFUIManager.GetInstance().Open("afmenu", msg, null);
                            }
                        }
                        break;
                    }
                    else if (functionName == "排行" && Input.GetKeyDown(KeyCode.B))
                    {
                        if (Global.mInterClient.mMainCharacter.mLevel < nLv && Global.mInterClient.mMainCharacter.mRebornLevel == 0)
                        {
                            Global.Alert("排行功能 " + nLv + " 级开启，赶快去升级吧！");
                        }
                        else
                        {
                            // The 排行 function toggles the 战力榜 tab.
                            if (AfWindowMgr.Instance != null && AfWindowMgr.Instance.curWindow != null && AfWindowMgr.Instance.curWindow.curMainMenu.Equals("战力榜"))
                            {
                                AFUIManager.GetInstance().Close("afmenu");
                            }
                            else
                            {
                                FullShieldWindowMsg msg = new FullShieldWindowMsg("战力榜", null, null);
                                AFUIManager.GetInstance().Open("afmenu", msg, null);
                            }
                        }
                        break;
                    }
                    else if (functionName == "公会" && Input.GetKeyDown(KeyCode.G))
                    {
                        if (Global.mInterClient.mMainCharacter.mLevel < nLv && Global.mInterClient.mMainCharacter.mRebornLevel == 0)
                        {
                            Global.Alert("公会功能 " + nLv + " 级开启，赶快去升级吧！");
                        }
                        else
                        {
                            // Any of the four guild tabs counts as open, so G closes the menu from
                            // whichever guild page is showing, but it always opens on 公会列表.
                            if (AfWindowMgr.Instance != null && AfWindowMgr.Instance.curWindow != null
                                && (AfWindowMgr.Instance.curWindow.curMainMenu.Equals("我的公会")
                                    || AfWindowMgr.Instance.curWindow.curMainMenu.Equals("成员列表")
                                    || AfWindowMgr.Instance.curWindow.curMainMenu.Equals("申请列表")
                                    || AfWindowMgr.Instance.curWindow.curMainMenu.Equals("公会列表")))
                            {
                                AFUIManager.GetInstance().Close("afmenu");
                            }
                            else
                            {
                                FullShieldWindowMsg msg = new FullShieldWindowMsg("公会列表", null, null);
                                AFUIManager.GetInstance().Open("afmenu", msg, null);
                            }
                        }
                        break;
                    }
                    else if (functionName == "勋章" && Input.GetKeyDown(KeyCode.X))
                    {
                        if (Global.mInterClient.mMainCharacter.mLevel < nLv && Global.mInterClient.mMainCharacter.mRebornLevel == 0)
                        {
                            Global.Alert("勋章功能 " + nLv + " 级开启，赶快去升级吧！");
                        }
                        else
                        {
                            if (AfWindowMgr.Instance != null && AfWindowMgr.Instance.curWindow != null && AfWindowMgr.Instance.curWindow.curMainMenu.Equals("勋章"))
                            {
                                AFUIManager.GetInstance().Close("afmenu");
                            }
                            else
                            {
                                FullShieldWindowMsg msg = new FullShieldWindowMsg("勋章", null, null);
                                AFUIManager.GetInstance().Open("afmenu", msg, null);
                            }
                        }
                        break;
                    }
                    else if (functionName == "坐骑" && Input.GetKeyDown(KeyCode.Z))
                    {
                        if (Global.mInterClient.mMainCharacter.mLevel < nLv && Global.mInterClient.mMainCharacter.mRebornLevel == 0)
                        {
                            Global.Alert("坐骑功能 " + nLv + " 级开启，赶快去升级吧！");
                        }
                        else
                        {
                            if (AfWindowMgr.Instance != null && AfWindowMgr.Instance.curWindow != null && AfWindowMgr.Instance.curWindow.curMainMenu.Equals("坐骑"))
                            {
                                AFUIManager.GetInstance().Close("afmenu");
                            }
                            else
                            {
                                FullShieldWindowMsg msg = new FullShieldWindowMsg("坐骑", null, null);
                                AFUIManager.GetInstance().Open("afmenu", msg, null);
                            }
                        }
                        break;
                    }
                    else if (functionName == "翅膀" && Input.GetKeyDown(KeyCode.V))
                    {
                        if (Global.mInterClient.mMainCharacter.mLevel < nLv && Global.mInterClient.mMainCharacter.mRebornLevel == 0)
                        {
                            Global.Alert("翅膀功能 " + nLv + " 级开启，赶快去升级吧！");
                        }
                        else
                        {
                            // The 翅膀 function toggles the 翅膀升阶 tab.
                            if (AfWindowMgr.Instance != null && AfWindowMgr.Instance.curWindow != null && AfWindowMgr.Instance.curWindow.curMainMenu.Equals("翅膀升阶"))
                            {
                                AFUIManager.GetInstance().Close("afmenu");
                            }
                            else
                            {
                                FullShieldWindowMsg msg = new FullShieldWindowMsg("翅膀升阶", null, null);
                                AFUIManager.GetInstance().Open("afmenu", msg, null);
                            }
                        }
                        break;
                    }
                }
            }

        }
    }

    /// <summary>
    /// Rebuilds the ten digit slots for a job ID, first showing the alert if one is given. Every
    /// slot is zeroed before the switch, so each job sets only the slots it uses. A job with no
    /// case leaves all slots at 0 and also sets OpenHotkey false, which shuts off every hotkey
    /// until ChangeState opens them again. Update passes no alert.
    /// </summary>
    public void HotKeyEnable(int type, string alert = "")
    {
        if (!string.IsNullOrEmpty(alert))
        {
            Global.Alert(alert);
        }
        Key1 = Key2 = Key3 = Key4 = Key5 = Key6 = Key7 = Key8 = Key9 = Key0 = 0;
        switch (type)
        {
            // Only three jobs have mappings. VOCATION_BLADER fills Key1 to Key4, and the other two
            // fill all ten slots.
            case (int)eGhostJob.VOCATION_BLADER://战士
                Key1 = 103;
                Key2 = 104;
                Key3 = 105;
                Key4 = 107;
                Key5 = 0;
                Key6 = 0;
                Key7 = 0;
                Key8 = 0;
                Key9 = 0;
                Key0 = 0;
                break;
            case (int)eGhostJob.VOCATION_WIZARDER://法师
                Key1 = 401;
                Key2 = 405;
                Key3 = 408;
                Key4 = 409;
                Key5 = 410;
                Key6 = 411;
                Key7 = 414;
                Key8 = 402;
                Key9 = 406;
                Key0 = 412;
                break;
            case (int)eGhostJob.VOCATION_SHAMANER://召唤
                Key1 = 504;
                Key2 = 503;
                Key3 = 505;
                Key4 = 501;
                Key5 = 506;
                Key6 = 514;
                Key7 = 512;
                Key8 = 507;
                Key9 = 508;
                Key0 = 509;
                break;
            default:
                OpenHotkey = false;
                break;
        }

    }
    /// <summary>
    /// Runs a skill by ID, choosing a route from the ID, the current AttackTarget and whether
    /// auto-fight is on. Most routes end the same way. With auto-fight on, the skill is only stored
    /// in DisplayMap.mOneSkill together with an mSkillState. Otherwise LeftTopController shows the
    /// attack mode and UseSkill is sent at once with a position and an object param. mSkillState 1
    /// goes with target coordinates, 2 with the player's own, and 0 only with skill 409 when no map
    /// is set.
    /// </summary>
    public void ClickHander(int SkillID)
    {
        // Repeats Update's guards and adds mIsCollecting, because this public method does not
        // depend on Update's checks.
        if (DisplayMap.mTarget == null || DisplayMap.mTarget.mState == (int)eDisplayGhostState.DS_DYING
            || Global.uiMsgReceive.GameCameraEffect.showLoading
            || DisplayMap.mIsCollecting)
        {
            return;
        }

        // Every skill ID, pickup ID 800 included, is ignored while the current target has
        // mObjectType 507.
        if (DisplayMap.mTarget.AttackTarget != null && DisplayMap.mTarget.AttackTarget.mObjectType == 507)//採石技能
        {
            return;
        }
        // Mana is checked only when the ID is in both the skill description table and the
        // character's learned skills. An ID missing from either skips the check and still runs
        // below, and 800, 103 and 104 never pay mana here.
        if (SkillID != 800 && Global.mInterClient.mSkillDesp.ContainsKey(SkillID)
                && Global.mInterClient.mMainCharacter.mSkills.ContainsKey(SkillID))
        {
            InterSkillDef skilldef = Global.mInterClient.mSkillDesp[SkillID] as InterSkillDef;
            InterSkill skill = Global.mInterClient.mMainCharacter.mSkills[SkillID] as InterSkill;
            //檢查魔法
            if (SkillID != 103
                && SkillID != 104
                && Global.mInterClient.mMainCharacter.mMp < skilldef.spell_def + (skilldef.spell * (skill.mLevel + 1) / 4))
            {
                // The mana needed is spell_def + spell * (mLevel + 1) / 4, multiplied before
                // dividing. With spell_def 10, spell 4 and mLevel 1 the cost is 10 + 4 * 2 / 4 =
                // 12, so a character with 11 mana sees this alert and the cast stops.
                Global.Alert("您的魔法值不足。");
                return;
            }
        }
        //關閉先採集
        if (DisplayMap.mPlantLoading != null && DisplayMap.mPlantLoading.mShowLoading)
        {
            // Every call that passes the checks above cancels a running collection bar and then
            // clears pickup mode. Skill 800 turns pickup back on below.
            DisplayMap.mPlantLoading.StopLoading();
        }
        //關閉拾取
        XmlDataParse.BeginPickUp = false;

        //拾取技能
        if (SkillID == 800)
        {
            // When the bag is full, only the alert appears and BeginPickUp stays false from the
            // reset above. Otherwise movement stops, the attack target and the last found target
            // ID and name are cleared, and pickup starts with mIsPickUpItem reset.
            if (Global.checkBagFull() == true)
            {
                Global.Alert("包裹已满，不能拾取");
            }
            else
            {
                DisplayMap.mTarget.StopMove();
                DisplayMap.mTarget.AttackTarget = null;
                DisplayMap.mLastFindTargetID = 0;
                DisplayMap.mLastFindTargetName = string.Empty;
                XmlDataParse.BeginPickUp = true;
                DisplayMap.mIsPickUpItem = false;
            }
        }
		else if ((SkillID == 105 || SkillID == 503) && DisplayMap.mTarget.AttackTarget != null)//刺杀指定目标
        {
            // With a target, 105 and 503 aim at that target's logical position and param.
            int x = DisplayMap.mTarget.AttackTarget.mLogicPositionX;
            int y = DisplayMap.mTarget.AttackTarget.mLogicPositionY;
            uint param = DisplayMap.mTarget.AttackTarget.mParam;

            if (DisplayMap.mStartAutoFight)
            {
                DisplayMap.mOneSkill = SkillID;
                // State 1 is used here because the queued skill carries the target's coordinates.
                DisplayMap.mSkillState = 1;
            }
            else
            {
                LeftTopController.Instance.AttackModePrompt(SkillID);
                if (SkillID == 105)
                {
                    // A manual 105 sends two requests to the same spot, first 106 and then 105;
                    // 503 is sent alone.
                    Global.mInterClient.UseSkill(106, x, y, param, 0);
                    Global.mInterClient.UseSkill(SkillID, x, y, param, 0);
                }
                else
                {
                    Global.mInterClient.UseSkill(SkillID, x, y, param, 0);
                }
            }
        }
		else if (SkillID == 505 || SkillID == 412 || SkillID == 411 || SkillID == 406 || SkillID == 402
                        || SkillID == 101 || SkillID == 105 || SkillID == 506 || SkillID == 501 || SkillID == 503)
        {
            // The listed IDs reach this branch, but 105 and 503 do so only when AttackTarget is
            // null, because the branch above takes them otherwise. All IDs except 501 cast at the
            // player's own position with state 2.
            if (SkillID == 501)
            {
                if (DisplayMap.mTarget.AttackTarget != null)
                {
                    DisplayObjectPlayer player = (DisplayObjectPlayer)DisplayMap.mTarget.AttackTarget;
                    // 501 aims at the target only when the target's mObjectType is 501. Any other
                    // target, like no target at all, falls back to the player's own position.
                    if (player != null && player.mObjectType == 501)
                    {
                        int x = DisplayMap.mTarget.AttackTarget.mLogicPositionX;
                        int y = DisplayMap.mTarget.AttackTarget.mLogicPositionY;
                        uint param = DisplayMap.mTarget.AttackTarget.mParam;

                        if (DisplayMap.mStartAutoFight)
                        {
                            DisplayMap.mOneSkill = SkillID;
                            DisplayMap.mSkillState = 1;
                        }
                        else
                        {
                            LeftTopController.Instance.AttackModePrompt(SkillID);
                            Global.mInterClient.UseSkill(SkillID, x, y, param, 0);
                        }
                    }
                    else
                    {
                        int x = DisplayMap.mTarget.mLogicPositionX;
                        int y = DisplayMap.mTarget.mLogicPositionY;
                        uint param = DisplayMap.mTarget.mParam;

                        if (DisplayMap.mStartAutoFight)
                        {
                            DisplayMap.mOneSkill = SkillID;
                            DisplayMap.mSkillState = 2;
                        }
                        else
                        {
                            LeftTopController.Instance.AttackModePrompt(SkillID);
                            Global.mInterClient.UseSkill(SkillID, x, y, param, 0);
                        }
                    }
                }
                else
                {
                    int x = DisplayMap.mTarget.mLogicPositionX;
                    int y = DisplayMap.mTarget.mLogicPositionY;
                    uint param = DisplayMap.mTarget.mParam;

                    if (DisplayMap.mStartAutoFight)
                    {
                        DisplayMap.mOneSkill = SkillID;
                        DisplayMap.mSkillState = 2;
                    }
                    else
                    {
                        LeftTopController.Instance.AttackModePrompt(SkillID);
                        Global.mInterClient.UseSkill(SkillID, x, y, param, 0);
                    }
                }
            }
            else
            {
                int x = DisplayMap.mTarget.mLogicPositionX;
                int y = DisplayMap.mTarget.mLogicPositionY;
                uint param = DisplayMap.mTarget.mParam;

                if (DisplayMap.mStartAutoFight)
                {
                    DisplayMap.mOneSkill = SkillID;
                    DisplayMap.mSkillState = 2;
                }
                else
                {
                    LeftTopController.Instance.AttackModePrompt(SkillID);
                    Global.mInterClient.UseSkill(SkillID, x, y, param, 0);
                }
            }
        }
        //物理
        else if (Global.mInterClient.mMainCharacter != null && Global.mInterClient.mMainCharacter.mJob == (int)eGhostJob.VOCATION_BLADER && SkillID != 100)
        {
            // For a blader, any ID except 100 lands here. 103 and 104 use the player's own
            // position; any other ID uses the attack target's position when there is one and the
            // player's own otherwise.
            if (SkillID == 104 || SkillID == 103)
            {
                int x = DisplayMap.mTarget.mLogicPositionX;
                int y = DisplayMap.mTarget.mLogicPositionY;
                uint param = DisplayMap.mTarget.mParam;

                if (DisplayMap.mStartAutoFight)
                {
                    DisplayMap.mOneSkill = SkillID;
                    DisplayMap.mSkillState = 2;
                }
                else
                {
                    LeftTopController.Instance.AttackModePrompt(SkillID);
                    Global.mInterClient.UseSkill(SkillID, x, y, param, 0);
                }
            }
            else if (DisplayMap.mTarget.AttackTarget != null)
            {
                int x = DisplayMap.mTarget.AttackTarget.mLogicPositionX;
                int y = DisplayMap.mTarget.AttackTarget.mLogicPositionY;
                uint param = DisplayMap.mTarget.AttackTarget.mParam;

                if (DisplayMap.mStartAutoFight)
                {
                    DisplayMap.mOneSkill = SkillID;
                    DisplayMap.mSkillState = 1;
                }
                else
                {
                    LeftTopController.Instance.AttackModePrompt(SkillID);
                    Global.mInterClient.UseSkill(SkillID, x, y, param, 0);
                }
            }
            else
            {
                int x = DisplayMap.mTarget.mLogicPositionX;
                int y = DisplayMap.mTarget.mLogicPositionY;
                uint param = DisplayMap.mTarget.mParam;

                if (DisplayMap.mStartAutoFight)
                {
                    DisplayMap.mOneSkill = SkillID;
                    DisplayMap.mSkillState = 2;
                }
                else
                {
                    LeftTopController.Instance.AttackModePrompt(SkillID);
                    Global.mInterClient.UseSkill(SkillID, x, y, param, 0);
                }
            }
        }
        else if (DisplayMap.mTarget.AttackTarget != null
            && SkillID != 507 && SkillID != 508
            && SkillID != 509 && SkillID != 512)//super targetting
        {
            // This branch takes any targeted skill except 507, 508, 509 and 512, which go on to
            // the area handling at the end.
            if (SkillID == 409)//炸弹人，如果有目标就是放炸弹。
            {
                int x = DisplayMap.mTarget.AttackTarget.mLogicPositionX;
                int y = DisplayMap.mTarget.AttackTarget.mLogicPositionY;
                uint param = DisplayMap.mTarget.AttackTarget.mParam;
                // For 409 on a target with auto-fight on, the state is 1 when the client has a map
                // and 0 when it has none. Manual casting sends the same UseSkill either way.
                if (CheckMapSet() == true)
                {
                    if (DisplayMap.mStartAutoFight)
                    {
                        DisplayMap.mOneSkill = SkillID;
                        DisplayMap.mSkillState = 1;
                    }
                    else
                    {
                        LeftTopController.Instance.AttackModePrompt(SkillID);
                        Global.mInterClient.UseSkill(SkillID, x, y, param, 0);
                    }
                }
                else
                {
                    if (DisplayMap.mStartAutoFight)
                    {
                        DisplayMap.mOneSkill = SkillID;
                        DisplayMap.mSkillState = 0;
                    }
                    else
                    {
                        LeftTopController.Instance.AttackModePrompt(SkillID);
                        Global.mInterClient.UseSkill(SkillID, x, y, param, 0);
                    }
                }
            }
            else
            {
                // Any other targeted skill skips UseSkill here. mOneSkill and mOneAttack are set
                // and autoAttack is started with false, whatever the auto-fight flag.
                DisplayMap.mOneSkill = SkillID;
                DisplayMap.mOneAttack = true;
                DisplayMap.mTarget.autoAttack(SkillID, false);
            }
        }
        else if (AllTarget(SkillID) == false)
        {
            // Here AttackTarget is null and the ID is not an area skill. The nearest target found
            // becomes AttackTarget, looked up by its param in mLayerMid, and mStartFindTarget is
            // set without sending UseSkill. Only when no target is found is the skill cast at the
            // player's own position.
            if (DisplayMap.mTarget != null)
            {
                DisplayObjectPlayer objecttarget = DisplayMap.mTarget.FindNearestTarget();
                if (objecttarget != null)
                {
                    DisplayMap.mTarget.AttackTarget = DisplayMap.mLayerMid.find_object(objecttarget.mParam);
                    DisplayMap.mOneSkill = SkillID;
                    DisplayMap.mOneAttack = true;
                    DisplayMap.mStartFindTarget = true;
                }
                else
                {
                    int x = DisplayMap.mTarget.mLogicPositionX;
                    int y = DisplayMap.mTarget.mLogicPositionY;
                    uint param = DisplayMap.mTarget.mParam;

                    // mOneAttack is set on both the auto and manual paths here, unlike the other
                    // own-position casts.
                    DisplayMap.mOneAttack = true;
                    if (DisplayMap.mStartAutoFight)
                    {//开始自动战斗
                        DisplayMap.mOneSkill = SkillID;
                        DisplayMap.mSkillState = 2;
                    }
                    else
                    {
                        LeftTopController.Instance.AttackModePrompt(SkillID);
                        Global.mInterClient.UseSkill(SkillID, x, y, param, 0);
                    }
                }
            }
        }
        else
        {
            // For a character that is not a blader, area skills arrive here: with no attack
            // target, or for 507, 508, 509 and 512 with or without one. Instead of casting, the
            // rotary control is armed. Its ready flag is set, its ReadyEffect is parented under
            // this object, and the skill ID is stored as ReadyButtonID.
            RotaryContrillers.isAllTargetReady = true;
            Global.uiMsgReceive.Rotary.ReadyEffect.transform.parent = gameObject.transform;
            Global.uiMsgReceive.Rotary.ReadyButtonID = SkillID;
        }
    }
    //是否有地图
    private bool CheckMapSet()
    {
        // True only when both the client and its map exist. In this class it only chooses the
        // auto-fight state for skill 409.
        if (Global.mInterClient != null && Global.mInterClient.mMap != null)
        {
            return true;
        }
        return false;
    }
    private bool AllTarget(int SkillID)
    {
        // These IDs take the rotary ready path. 408, 409, 414 and 514 still get ordinary targeted
        // casting when an AttackTarget exists, because the targeted branch is tested before this
        // method.
        if (SkillID == 507
            || SkillID == 508
            || SkillID == 509
            || SkillID == 512
            || SkillID == 514
            || SkillID == 408
            || SkillID == 409
            || SkillID == 414)
        {
            return true;
        }
        return false;
    }
}
