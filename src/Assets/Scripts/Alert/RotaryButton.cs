/*
 * Drives one button of a rotary skill bar that holds a skill or a bag item, shows its cooldown
 * sweep and an in-use light, and acts on it when pressed. SetButton assigns or clears the
 * contents, starts a 1.5 s cooldown and requests the icon; the loader callback puts the icon into
 * a material private to this button. A press then a release, or a click that does both, reaches
 * ClickHander, which checks the target and mana before casting through Global.mInterClient,
 * queueing the skill in DisplayMap for auto-fight, or using an item. While enabled, the button
 * listens for item-change messages and clears itself once no matching item is left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AFEngine;
using InterMsg;

public class RotaryButton : MonoBehaviour
{
    /// <summary>
    /// Owning controller. It supplies the button shader and mask texture, the sibling list scanned
    /// for flags and the ready-effect state. Its SaveSet is called after this button clears itself.
    /// </summary>
    public RotaryContrillers _RotaryContrillers;

    /// <summary>
    /// Icon widget. It is hidden while the button is empty and gets the shared material on each
    /// icon load. Its world position is passed to CheckTrans when an icon is dropped.
    /// </summary>
    public UITexture Maskbg;

    /// <summary>
    /// Filled sprite whose fillAmount shows cooldown progress from 0 to 1; Update reads it back to
    /// decide when the cooldown is over.
    /// </summary>
    public UISprite spriteCD;

    /// <summary>
    /// Sweep marker turned about Z to follow the cooldown edge; it is hidden at exactly 0 and 1.
    /// </summary>
    public Transform light;

    /// <summary>
    /// Shown while the skill with this button's ID has a non-zero mParam1, as worked out by
    /// CheckActive.
    /// </summary>
    public GameObject objUsingLight;

    /// <summary>
    /// Flash played once the cooldown reaches 0.99 or more.
    /// </summary>
    public AFFrameAnimation cdOverLight;

    /// <summary>
    /// A big button ignores presses, does not advance its own cooldown in Update, and uses an
    /// 85-pixel icon instead of 104.
    /// </summary>
    public bool isBigButton;

    public bool isQuickButton;
    
    /// <summary>
    /// Set on press and required on release, so a release whose press was refused (big button or
    /// cooldown) does nothing.
    /// </summary>
    [HideInInspector]
    public bool Downing = false;              //是否处于按下状态

    /// <summary>
    /// Compared with the ENTITY_TYPE skill and item values; clearing the button sets it to 0.
    /// </summary>
    [HideInInspector]
    public int ButtonType;             //button类型

    [HideInInspector]
    public int ButtonID;             //button id


    /// <summary>
    /// Bag slot for item buttons. ClickHander moves it to another slot with the same item type when
    /// the stored slot no longer holds one.
    /// </summary>
    [HideInInspector]
    public int ButtonPos;             //button位置

    [HideInInspector]
    public int ButtonIcon;             //button图标id图片

    /// <summary>
    /// Ordinal among buttons that hold the same ID; unless a flag is passed in, SetButton sets it
    /// one above the highest flag found for that ID.
    /// </summary>
    [HideInInspector]
    public int ButtonFlag;

    [HideInInspector]
    public bool mCDBegin = false;          //是否处于技能冷却

    [HideInInspector]
    public float mCDTime;                   //技能冷却时间

    /// <summary>
    /// Counts up in real time while mCDBegin is set; the fill is mCurCDTime divided by mCDTime.
    /// </summary>
    [HideInInspector]
    public float mCurCDTime = 0;            //当前技能冷却时间

	private bool isDesIcon = false;		//判断是否拖释图标

    /// <summary>
    /// Hold mode. While it is set and the press has lasted 0.2 s, Update calls ClickHander on every
    /// frame, because _time is not reset after firing.
    /// </summary>
    private bool DownMode;

    /// <summary>
    /// Seconds the current press has been held, in real time.
    /// </summary>
    private float _time;

    /// <summary>
    /// Created on the first SetButton from the controller's shader and reused for each icon; the
    /// load callbacks need it to exist.
    /// </summary>
    private Material mat;

    private UIMsgReceive uiMsgReceive;

    /// <summary>
    /// Caches the receiver whose item sound ClickHander plays, and starts with the in-use light
    /// off.
    /// </summary>
    void Start()
    {
        uiMsgReceive = Global.mUIReceive.GetComponent<UIMsgReceive>();
        objUsingLight.SetActive(false);
    }

    private void OnEnable()
    {
        // Added only while enabled and removed in OnDisable, so toggling the object never leaves a
        // second handler registered.
        MsgDispatch.AddListener((int)MsgElement.FixedMsg.ChangeItem, OnItemChange);
    }

    private void OnDisable()
    {
        MsgDispatch.RemoveListener((int)MsgElement.FixedMsg.ChangeItem, OnItemChange);
    }

    /// <summary>
    /// Only item buttons react. The recount is scheduled by method name, so the string must match
    /// RefreshItemNumber.
    /// </summary>
    private void OnItemChange(object param)
    {
        if(ButtonType == (int)CharacterDefine.ENTITY_TYPE.ENTITY_TYPE_ITEM)
        {
            //变化过后物品数量会有极小的延时,需要延时0.5s才能刷新
            Invoke("RefreshItemNumber",0.5f);
        }
    }
    
    /// <summary>
    /// Draws cooldown progress, where 0 means just started and 1 means finished. Between the two,
    /// the light is turned to 360*(1-value) degrees: 0.25 gives 270 and 0.75 gives 90.
    /// </summary>
    public void SetCDFillAMount(float value)
    {
        spriteCD.fillAmount = value;
        if(value >= 0.99f)
        {
            cdOverLight.PlayOnce();
        }
        // At either end the light is hidden instead of being turned.
        if (value == 1)
        {
            light.gameObject.SetActive(false);
        }
        else if (value == 0)
        {
            light.gameObject.SetActive(false);
        }
        else
        {
            TransformUtil.SetEulerAnglesZ(light, 360 * (1 - value));
            if (!light.gameObject.activeSelf)
            {
                light.gameObject.SetActive(true);
            }
        }
    }
    
    public void SetUsingLightActive(bool active)
    {
        objUsingLight.SetActive(active);
    }
    
    private void Update()
    {
        // Dividing by timeScale measures real time, so slow motion does not lengthen the 0.2 s
        // hold threshold.
        if (DownMode)
        {
            _time += (Time.deltaTime / Time.timeScale);
            if (_time >= 0.2f)
            {
                ClickHander();
            }
        }


        // For mCDTime 1.5, the fill is 0.5 after 0.75 s. When the fill reaches 1, it is set back
        // to 0, which hides the sweep, and the cooldown ends.
        if (!isBigButton && mCDBegin)
        {
            mCurCDTime += (Time.deltaTime / Time.timeScale);
            SetCDFillAMount(mCurCDTime / mCDTime);
            if (spriteCD.fillAmount >= 1f)
            {
                SetCDFillAMount(0);
                mCDBegin = false;
            }
        }

    }
    /// <summary>
    /// A click runs press and release back to back. Downing and DownMode are cleared before Update
    /// runs again, so a click fires ClickHander once, through the release path.
    /// </summary>
    void OnClick()
    {
        PrivateOnPress(true);
        PrivateOnPress(false);
    }
    
    /// <summary>
    /// A press arms the button. A release either drops a dragged icon or acts on the contents, then
    /// resets the press state and schedules a light check.
    /// </summary>
    private void PrivateOnPress(bool isDown)
    {
        if (isDown)
        {
            if (isBigButton)
            {
                return;
            }
            // Refusing here leaves Downing false, so the matching release returns at once as well.
            if (mCDBegin)
            {
                Global.Alert("技能冷却中");
                return;
            }
            Downing = true;
            // Hold repeat is armed only when at most one finger is touching.
            if (Input.touchCount <= 1)
            {
                DownMode = true;
                _time = 0;
            }

        }
        else
        {
            if (isBigButton) return;
            if (!Downing)
            {
                return;
            }

            Downing = false;
            DownMode = false;
            // ID, type, slot and icon position are read before SetButton clears them to 0, because
            // CheckTrans needs the old contents.
            if (isDesIcon)
            {
                int id = ButtonID;
                int type = ButtonType;
                int pos = ButtonPos;

                Vector3 mPos = Maskbg.transform.position;

                SetButton(0, 0, 0, 0, -1, false);
                _RotaryContrillers.CheckTrans(mPos,id,type,pos);
                _RotaryContrillers.SaveSet();
            }
            else
            {
                ClickHander();
            }
            isDesIcon = false;
            _time = 0;
            // Rechecks the in-use light half a second after the release.
            StartCoroutine(WaitCheckActive());
        }
    }

    /// <summary>
    /// Starts a cooldown of CDTime seconds from an empty fill; only non-big buttons count it down
    /// in Update.
    /// </summary>
    public void BeginCD(float CDTime)
    {
        SetCDFillAMount(0);
        mCDTime = CDTime;
        mCDBegin = true;
        mCurCDTime = 0;
    }

    /// <summary>
    /// Acts on the button's contents. Skill buttons are refused for some attack-target types, for
    /// same-team players, while collecting, and when mana is short. A skill is then either sent
    /// with UseSkill at the target's or the player's logic position, or, while auto-fight runs,
    /// stored in DisplayMap.mOneSkill. In most branches mSkillState is 1 when the skill aims at the
    /// attack target and 2 when it aims at the player. Item buttons use one item from the bag.
    /// </summary>
    public void ClickHander()//按下的事件
    {
        // Nothing can be done without the player's display object and the client.
        if (DisplayMap.mTarget == null || Global.mInterClient == null)
            return;

        if (DisplayMap.mTarget.AttackTarget != null && DisplayMap.mTarget.AttackTarget.mObjectType == (int)ENTITY_TYPE.ENTITY_TYPE_GHOST && ButtonType == (int)ENTITY_TYPE.ENTITY_TYPE_SKILL)
        {
            return;
        }

        if (ButtonType == (int)ENTITY_TYPE.ENTITY_TYPE_SKILL && DisplayMap.mTarget.AttackTarget != null && DisplayMap.mTarget.AttackTarget.mObjectType == (int)ENTITY_TYPE.ENTITY_TYPE_PLAYER
            && DisplayGround.IsSameTeam(DisplayMap.mTarget.AttackTarget as DisplayObjectPlayer))
        {
            return;
        }

        if (DisplayMap.mTarget.AttackTarget != null && DisplayMap.mTarget.AttackTarget.mObjectType == 500 && ButtonType == (int)ENTITY_TYPE.ENTITY_TYPE_SKILL)
        {
            return;
        }

        if (DisplayMap.mIsCollecting && ButtonType == (int)ENTITY_TYPE.ENTITY_TYPE_SKILL)
        {
            return;
        }

        // Mana check, skipped for pickup, poison arrow and poison boom, and for IDs missing from
        // either skill table. The cost is spell_def + spell*(level+1)/4: spell_def 10, spell 8 and
        // level 1 give 10 + 8*2/4 = 14, so 13 MP is refused.
        if (ButtonType == (int)ENTITY_TYPE.ENTITY_TYPE_SKILL && ButtonID != (int)ENTITY_SKILL_TYPE.DEF_SKILL_PICKUP_ID && Global.mInterClient.mSkillDesp.ContainsKey(ButtonID) && Global.mInterClient.mMainCharacter.mSkills.ContainsKey(ButtonID))
        {
            InterSkillDef skillDef = Global.mInterClient.mSkillDesp[ButtonID] as InterSkillDef;
            InterSkill skill = Global.mInterClient.mMainCharacter.mSkills[ButtonID] as InterSkill;
            if (ButtonID != (int)ENTITY_SKILL_TYPE.ENTITY_SKILL_POISON_ARROW && ButtonID != (int)ENTITY_SKILL_TYPE.ENTITY_SKILL_POISON_BOOM && Global.mInterClient.mMainCharacter.mMp < (skillDef.spell_def + skillDef.spell * (skill.mLevel + 1) / 4))
            {
                Global.Alert("您的魔法值不足。");
                isDesIcon = false;
                _time = 0;
                return;
            }
        }


        switch (ButtonType)
        {
            case (Int32)ENTITY_TYPE.ENTITY_TYPE_SKILL:
                // Casting a skill first stops a running plant-loading bar.
                if (DisplayMap.mPlantLoading != null && DisplayMap.mPlantLoading.mShowLoading)
                {
                    DisplayMap.mPlantLoading.StopLoading();
                }
                #region 技能


                // Cleared on every skill press and set again only by a successful pickup press.
                XmlDataParse.BeginPickUp = false;
                // Pickup casts nothing. Unless the bag is full, it stops the player, drops the
                // attack target and the remembered find target, and raises BeginPickUp.
                if (ButtonID == (Int32)ENTITY_SKILL_TYPE.DEF_SKILL_PICKUP_ID)
                {
					if(Global.checkBagFull())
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
                else if ((ButtonID == (Int32)ENTITY_SKILL_TYPE.ENTITY_SKILL_POISON || ButtonID == (Int32)ENTITY_SKILL_TYPE.ENTITY_SKILL_POISON2) && DisplayMap.mTarget.AttackTarget != null)
                {
                    // Poison skills with an attack target aim at the target's position; the plain
                    // poison skill sends its effect skill first, then itself.
                    int x = (int)(DisplayMap.mTarget.AttackTarget.mLogicPositionX);
                    int y = (int)(DisplayMap.mTarget.AttackTarget.mLogicPositionY);
                    uint param = DisplayMap.mTarget.AttackTarget.mParam;


                    // While auto-fight runs, the skill is only queued for the auto-fight logic,
                    // with state 1 for a target cast; it is not sent here.
                    if (DisplayMap.mStartAutoFight)
                    {
                        DisplayMap.mOneSkill = ButtonID;
                        DisplayMap.mSkillState = 1;
                    }
                    else
                    {
                        LeftTopController.Instance.AttackModePrompt(ButtonID);
                        if (ButtonID == (int)ENTITY_SKILL_TYPE.ENTITY_SKILL_POISON)
                        {
                            Global.mInterClient.UseSkill((int)ENTITY_SKILL_TYPE.ENTITY_SKILL_POISON_NEW_SKILL_EFFCT, x, y, param, 0);//中毒神技效果释放
                            Global.mInterClient.UseSkill(ButtonID, x, y, param, 0);
                        }
                        else
                        {
                            Global.mInterClient.UseSkill(ButtonID, x, y, param, 0);
                        }
                    }
                }
                else if (ButtonID == 101 || ButtonID == (Int32)ENTITY_SKILL_TYPE.ENTITY_SKILL_POISON ||
                         ButtonID == (Int32)ENTITY_SKILL_TYPE.ENTITY_SKILL_TAOYUE || ButtonID == (Int32)ENTITY_SKILL_TYPE.ENTITY_SKILL_WEAGON_DEF ||
                         ButtonID == (Int32)ENTITY_SKILL_TYPE.ENTITY_SKILL_WEAGON_AIM || ButtonID == (Int32)ENTITY_SKILL_TYPE.ENTITY_SKILL_AUTO_ATTACK ||
                         ButtonID == (Int32)ENTITY_SKILL_TYPE.DEF_SKILL_CHANGE_POS || ButtonID == (Int32)ENTITY_SKILL_TYPE.ENTITY_SKILL_THROW_INSECT
                         || ButtonID == (int)ENTITY_SKILL_TYPE.ENTITY_SKILL_GOD_POISON || ButtonID == (int)ENTITY_SKILL_TYPE.ENTITY_SKILL_GOD_WITHCAST || ButtonID == (int)ENTITY_SKILL_TYPE.ENTITY_SKILL_GOD_FIRE || ButtonID == (int)ENTITY_SKILL_TYPE.ENTITY_SKILL_GOD_SQURT || ButtonID == (int)ENTITY_SKILL_TYPE.ENTITY_SKILL_GOD_MAYHEM)
                {
                    // The plain poison skill reaches this branch only without an attack target,
                    // because the branch above takes it otherwise. The god skills aim at the
                    // attack target only when its object type is 501; in every other case they aim
                    // at the player's own position.
                    if (ButtonID == (int)ENTITY_SKILL_TYPE.ENTITY_SKILL_GOD_POISON || ButtonID == (int)ENTITY_SKILL_TYPE.ENTITY_SKILL_GOD_WITHCAST || ButtonID == (int)ENTITY_SKILL_TYPE.ENTITY_SKILL_GOD_FIRE || ButtonID == (int)ENTITY_SKILL_TYPE.ENTITY_SKILL_GOD_SQURT || ButtonID == (int)ENTITY_SKILL_TYPE.ENTITY_SKILL_GOD_MAYHEM)
                    {
                        if (DisplayMap.mTarget.AttackTarget != null)
                        {
                            DisplayObjectPlayer playerTarget = (DisplayObjectPlayer)DisplayMap.mTarget.AttackTarget;
                            if (playerTarget != null && playerTarget.mObjectType == 501)
                            {
                                int x, y; uint param;

                                x = DisplayMap.mTarget.AttackTarget.mLogicPositionX;
                                y = DisplayMap.mTarget.AttackTarget.mLogicPositionY;
                                param = DisplayMap.mTarget.AttackTarget.mParam;

                                if (DisplayMap.mStartAutoFight)
                                {
                                    DisplayMap.mOneSkill = ButtonID;
                                    DisplayMap.mSkillState = 1;
                                }
                                else
                                {
                                    LeftTopController.Instance.AttackModePrompt(ButtonID);
                                    Global.mInterClient.UseSkill(ButtonID, x, y, param, 0);
                                }
                            }
                            else
                            {
                                int x = (int)(DisplayMap.mTarget.mLogicPositionX);
                                int y = (int)(DisplayMap.mTarget.mLogicPositionY);
                                uint param = DisplayMap.mTarget.mParam;

                                if (DisplayMap.mStartAutoFight)
                                {
                                    DisplayMap.mOneSkill = ButtonID;
                                    DisplayMap.mSkillState = 2;
                                }
                                else
                                {
                                    LeftTopController.Instance.AttackModePrompt(ButtonID);
                                    Global.mInterClient.UseSkill(ButtonID, x, y, param, 0);
                                }
                            }
                        }
                        else
                        {
                            int x = (int)(DisplayMap.mTarget.mLogicPositionX);
                            int y = (int)(DisplayMap.mTarget.mLogicPositionY);
                            uint param = DisplayMap.mTarget.mParam;

                            if (DisplayMap.mStartAutoFight)
                            {
                                DisplayMap.mOneSkill = ButtonID;
                                DisplayMap.mSkillState = 2;
                            }
                            else
                            {
                                LeftTopController.Instance.AttackModePrompt(ButtonID);
                                Global.mInterClient.UseSkill(ButtonID, x, y, param, 0);
                            }
                        }
                    }
                    else
                    {
                        // The other listed IDs always aim at the player's own position and are
                        // queued with state 2 under auto-fight.
                        int x = (int)(DisplayMap.mTarget.mLogicPositionX);
                        int y = (int)(DisplayMap.mTarget.mLogicPositionY);
                        uint param = DisplayMap.mTarget.mParam;

                        if (DisplayMap.mStartAutoFight)
                        {
                            DisplayMap.mOneSkill = ButtonID;
                            DisplayMap.mSkillState = 2;
                        }
                        else
                        {
                            LeftTopController.Instance.AttackModePrompt(ButtonID);
                            Global.mInterClient.UseSkill(ButtonID, x, y, param, 0);
                        }
                    }
                }
                else if (Global.mInterClient.mMainCharacter != null && Global.mInterClient.mMainCharacter.mJob == 100 && ButtonID != (Int32)ENTITY_SKILL_TYPE.ENTITY_SKILL_AIM)
                {
                    // For a main character whose mJob is 100, any skill except aim lands here.
                    // Poison boom and arrow aim at the player; other skills aim at the attack
                    // target when there is one, otherwise at the player.
                    if (ButtonID == (Int32)ENTITY_SKILL_TYPE.ENTITY_SKILL_POISON_BOOM || ButtonID == (Int32)ENTITY_SKILL_TYPE.ENTITY_SKILL_POISON_ARROW)
                    {
                        int x = (int)(DisplayMap.mTarget.mLogicPositionX);
                        int y = (int)(DisplayMap.mTarget.mLogicPositionY);
                        uint param = DisplayMap.mTarget.mParam;

                        if (DisplayMap.mStartAutoFight)
                        {
                            DisplayMap.mOneSkill = ButtonID;
                            DisplayMap.mSkillState = 2;
                        }
                        else
                        {
                            LeftTopController.Instance.AttackModePrompt(ButtonID);
                            Global.mInterClient.UseSkill(ButtonID, x, y, param, 0);
                        }
                    }
                    else if (DisplayMap.mTarget.AttackTarget != null)
                    {
                        int x = (int)(DisplayMap.mTarget.AttackTarget.mLogicPositionX);
                        int y = (int)(DisplayMap.mTarget.AttackTarget.mLogicPositionY);
                        uint param = DisplayMap.mTarget.AttackTarget.mParam;

                        if (DisplayMap.mStartAutoFight)
                        {
                            DisplayMap.mOneSkill = ButtonID;
                            DisplayMap.mSkillState = 1;
                        }
                        else
                        {
                            LeftTopController.Instance.AttackModePrompt(ButtonID);
                            Global.mInterClient.UseSkill(ButtonID, x, y, param, 0);
                        }
                    }
                    else
                    {
                        int x = (int)(DisplayMap.mTarget.mLogicPositionX);
                        int y = (int)(DisplayMap.mTarget.mLogicPositionY);
                        uint param = DisplayMap.mTarget.mParam;

                        if (DisplayMap.mStartAutoFight)
                        {
                            DisplayMap.mOneSkill = ButtonID;
                            DisplayMap.mSkillState = 2;
                        }
                        else
                        {
                            LeftTopController.Instance.AttackModePrompt(ButtonID);
                            Global.mInterClient.UseSkill(ButtonID, x, y, param, 0);
                        }
                    }
                }
                else if (DisplayMap.mTarget.AttackTarget != null &&
                    ButtonID != (Int32)ENTITY_SKILL_TYPE.ENTITY_SKILL_GOD_SQURT &&
                    ButtonID != (Int32)ENTITY_SKILL_TYPE.ENTITY_SKILL_GOD_WITHCAST &&
                    ButtonID != (Int32)ENTITY_SKILL_TYPE.ENTITY_SKILL_GOD_FIRE &&
                    ButtonID != (Int32)ENTITY_SKILL_TYPE.ENTITY_SKILL_GOD_MAYHEM)
                {
                    // With an attack target (god skills excluded), the hunt skill casts at the
                    // target. Other skills go through autoAttack.
                    if (ButtonID == (Int32)ENTITY_SKILL_TYPE.ENTITY_SKILL_HUNT)
                    {
                        int x = (int)(DisplayMap.mTarget.AttackTarget.mLogicPositionX);
                        int y = (int)(DisplayMap.mTarget.AttackTarget.mLogicPositionY);
                        uint param = DisplayMap.mTarget.AttackTarget.mParam;

                        if(CheckMapSet())
                        {
                            if (DisplayMap.mStartAutoFight)
                            {
                                DisplayMap.mOneSkill = ButtonID;
                                DisplayMap.mSkillState = 1;
                            }
                            else
                            {
                                LeftTopController.Instance.AttackModePrompt(ButtonID);
                                Global.mInterClient.UseSkill(ButtonID, x, y, param, 0);
                            }
                        }
                        else
                        {
                            // Without a client map, the queued state is 0 instead of 1.
                            if (DisplayMap.mStartAutoFight)
                            {
                                DisplayMap.mOneSkill = ButtonID;
                                DisplayMap.mSkillState = 0;
                            }
                            else
                            {
                                LeftTopController.Instance.AttackModePrompt(ButtonID);
                                Global.mInterClient.UseSkill(ButtonID, x, y, param, 0);
                            }
                        }
                        
                    }
                    else
                    {
                        // The player's autoAttack carries out the skill with mOneAttack set,
                        // instead of a UseSkill call here.
                        DisplayMap.mOneSkill = ButtonID;
                        DisplayMap.mOneAttack = true;
                        DisplayMap.mTarget.autoAttack(ButtonID, false);
                    }
                }
                else if (DisplayMap.mTarget != null)
                {

                    // No attack target: the nearest target becomes the attack target, and the
                    // skill waits in mOneSkill with mStartFindTarget raised. If none is found, the
                    // skill is cast at the player's own position.
                    DisplayObjectPlayer player = DisplayMap.mTarget.FindNearestTarget();
                    if (player != null)
                    {
                        DisplayMap.mTarget.AttackTarget = DisplayMap.mLayerMid.find_object(player.mParam);
                        DisplayMap.mOneSkill = ButtonID;
                        DisplayMap.mOneAttack = true;
                        DisplayMap.mStartFindTarget = true;
                    }
                    else
                    {
                        int x = (int)(DisplayMap.mTarget.mLogicPositionX);
                        int y = (int)(DisplayMap.mTarget.mLogicPositionY);
                        uint param = DisplayMap.mTarget.mParam;

                        DisplayMap.mOneAttack = true;

                        if (DisplayMap.mStartAutoFight)
                        {
                            DisplayMap.mOneSkill = ButtonID;
                            DisplayMap.mSkillState = 2;
                        }
                        else
                        {
                            LeftTopController.Instance.AttackModePrompt(ButtonID);
                            Global.mInterClient.UseSkill(ButtonID, x, y, param, 0);
                        }
                        
                    }
                }
                #endregion
                break;
            case (Int32)ENTITY_TYPE.ENTITY_TYPE_ITEM:
                #region 物品
                // The item table stays locked for the whole search. The first pass looks for the
                // button's type ID in the stored slot. The second pass takes any bag slot with
                // that type ID, which becomes the new ButtonPos. One item is used per press. If
                // neither pass finds one, the button clears itself and the controller saves the
                // layout.
                lock (Global.mInterClient.mMainCharacter.mItems)
                {
                    foreach (object o in Global.mInterClient.mMainCharacter.mItems.Values)
                    {
                        InterItem item = (InterItem)o;
                        if (item.mPosition >= (int)CharacterDefine.INVENTORY_TYPE.ENTITY_ITEM_POSITION_BEGIN && item.mPosition < (int)CharacterDefine.INVENTORY_TYPE.ENTITY_ITEM_POSITION_END && item.mPosition == ButtonPos && item.mTypeID == ButtonID)
                        {
                            // Items of the listed sub-types also play the item-open sound before
                            // use.
                            if(item.mSubType == 1 || item.mSubType == 2 || item.mSubType == 4 || item.mSubType == 5 || item.mSubType == 7 || item.mSubType == 8)
                            {
                                uiMsgReceive._UseItemSound.PlaySound((int)SOUND_TYPE.PLAY_TYPE_ITEM_OPEN);
                            }
                            Global.mInterClient.BagUseItem(ButtonPos, ButtonID, 1);
                            return;
                        }
                    }
                    foreach (object o in Global.mInterClient.mMainCharacter.mItems.Values)
                    {
                        InterItem item = (InterItem)o;
                        if (item.mPosition >= (int)CharacterDefine.INVENTORY_TYPE.ENTITY_ITEM_POSITION_BEGIN && item.mPosition < (int)CharacterDefine.INVENTORY_TYPE.ENTITY_ITEM_POSITION_END && item.mTypeID == ButtonID)
                        {
                            ButtonPos = item.mPosition;
                            if (item.mSubType == 1 || item.mSubType == 2 || item.mSubType == 4 || item.mSubType == 5 || item.mSubType == 7 || item.mSubType == 8)
                            {
                                uiMsgReceive._UseItemSound.PlaySound((int)SOUND_TYPE.PLAY_TYPE_ITEM_OPEN);
                            }
                            Global.mInterClient.BagUseItem(ButtonPos, ButtonID, 1);
                            return;
                        }
                    }
                    SetButton(0, 0, 0, 0, -1, false);
                    _RotaryContrillers.SaveSet();
                }
                #endregion
                break;
        }

        // After the switch, the auto-attack skill also sends a skill-CD message with a fixed
        // argument.
        if (ButtonID == (Int32)ENTITY_SKILL_TYPE.ENTITY_SKILL_AUTO_ATTACK)
        {
            DisplayEffectFactory.SendSkillCDMsg(406);
        }
    }

    /// <summary>
    /// True when both the client and its map exist; only the hunt branch reads it.
    /// </summary>
    bool CheckMapSet()
    {
        if (Global.mInterClient != null && Global.mInterClient.mMap != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Waits 0.3 s, casts the skill, then sets mStartAutoFight again when mAutoFightState is
    /// non-zero.
    /// </summary>
    IEnumerator SkillWait(Int32 _SkillID, Int32 paramX, Int32 paramY, uint paramID, Int32 auto)
    {
        yield return new WaitForSeconds(0.3f);
        Global.mInterClient.UseSkill(_SkillID, paramX, paramY, paramID, auto);
        if (DisplayMap.mAutoFightState != 0)
        {
            DisplayMap.mStartAutoFight = true;
        }
    }

    /// <summary>
    /// Sets or clears the contents. An ID, type and slot of (0,0,0) clears the button: the icon is
    /// hidden and any cooldown stops. Any other value requests the icon, sizes it and starts a 1.5
    /// s cooldown. A flag of -1 means the flag is computed.
    /// </summary>
    public void SetButton(Int32 _id, Int32 type, Int32 pos, Int32 IconID, Int32 flag = -1, bool fadeIn = false)
    {
        if (mat == null)
        {
            mat = new Material(_RotaryContrillers.button_shader);
        }
        
        // Compared with the old ButtonID before it is overwritten below: replacing or clearing the
        // ready button drops the all-targets-ready state and hides its effect.
        if (_RotaryContrillers.ReadyButtonID == ButtonID)
        {
            RotaryContrillers.isAllTargetReady = false;
            _RotaryContrillers.ReadyEffect.SetActive(false);
        }

        if (_id == 0 && type == 0 && pos == 0)
        {
            Maskbg.gameObject.SetActive(false);

            SetCDFillAMount(0);
            mCDBegin = false;

        }
        else
        {
            SetRotaryButtonIcon(type, _id, IconID);

            if (isBigButton)
            {
                Maskbg.width = 85;
                Maskbg.height = 85;
            }
            else
            {
                Maskbg.width = 104;
                Maskbg.height = 104;
            }
            BeginCD(1.5f);
        }
        
        // Every assignment, including a clear, turns the button's collider back on.
        GetComponent<Collider>().enabled = true;

        ButtonType = type;
        ButtonID = _id;
        ButtonPos = pos;
        ButtonIcon = IconID;


        // The flag is one above the highest flag among controller buttons with this ID, or 0 if
        // there are none: with flags 0 and 1 already present it becomes 2. ButtonID is set before
        // the loop, so if this button is in the list, its old flag counts too.
        if (flag == -1 && _id != 0)
        {
            flag = 0;
            for (int k = 0; k < _RotaryContrillers.ButtonTrans.Count; k++)
            {

                if (_RotaryContrillers.ButtonTrans[k].ButtonID == _id && flag <= _RotaryContrillers.ButtonTrans[k].ButtonFlag  )
                    flag = _RotaryContrillers.ButtonTrans[k].ButtonFlag + 1;
            }
        }

        ButtonFlag = flag;

        // Refreshes the in-use light for the new ID.
        CheckActive();

        // Assigning poison arrow or boom whose skill has mParam1 0 casts it at the player's
        // position at once, or queues it with state 2 while non-cross auto-fight runs.
        if (ButtonID == (int)ENTITY_SKILL_TYPE.ENTITY_SKILL_POISON_ARROW || ButtonID == (int)ENTITY_SKILL_TYPE.ENTITY_SKILL_POISON_BOOM)
        {
            if (DisplayMap.mTarget != null)
            {
                lock (Global.mInterClient.mMainCharacter.mSkills)
                {
                    if (Global.mInterClient.mMainCharacter.mSkills.ContainsKey(ButtonID))
                    {
                        InterMsg.InterSkill skill = (InterMsg.InterSkill)Global.mInterClient.mMainCharacter.mSkills[ButtonID];
                        if (skill != null && skill.mParam1 == 0)
                        {
                            Int32 x = (Int32)(DisplayMap.mTarget.mLogicPositionX);
                            Int32 y = (Int32)(DisplayMap.mTarget.mLogicPositionY);
                            uint param = DisplayMap.mTarget.mParam;

                            if (DisplayMap.mStartAutoFight && !DisplayMap.mIsCrossAuto)
                            {
                                DisplayMap.mOneAttack = true;
                                DisplayMap.mOneSkill = ButtonID;
                                DisplayMap.mSkillState = 2;
                            }
                            else
                            {
                                Global.mInterClient.UseSkill(ButtonID, x, y, param, 0);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Skill icons load from a path built from the skill ID, item icons from a path built from the
    /// icon ID; other types load nothing. The bytes arrive later through LoadDone or LoadDone1.
    /// </summary>
    public void SetRotaryButtonIcon(int type, Int32 _id, Int32 IconID)
    {
        string filename = string.Empty;
        switch (type)
        {
            case (int)ENTITY_TYPE.ENTITY_TYPE_SKILL:
                filename = "data/s/skill" + _id + ".jpg";
                Global.netload.LoadData(filename, LoadDone, null, false);
                break;
            case (int)ENTITY_TYPE.ENTITY_TYPE_ITEM:
                filename = "data/i/" + ToolsID2String.tran(IconID) + ".png";
                Global.netload.LoadData(filename, LoadDone1, null, false);
                break;
        }
    }

    /// <summary>
    /// Null bytes or an undecodable texture keep the current icon. mat must already exist, which
    /// SetButton ensures before it requests an icon.
    /// </summary>
    void LoadDone(object retValue, object param)
    {
        byte[] bytes = (byte[])retValue;

        if (bytes == null)
        {
            return;
        }

        Texture2D texture2d = Global.byte2texture(bytes);
        if (texture2d == null)
        {
            return;
        }

        mat.SetTexture("_MainTex", texture2d);
        if (isQuickButton)
        {
            mat.SetTexture("_Mask", _RotaryContrillers.yuanMask);
        }
        else
        {
            mat.SetTexture("_Mask", _RotaryContrillers.yuanMask);
        }

        // The icon object is switched off and on around the material swap so that it is enabled
        // again with the new material.
        Maskbg.gameObject.SetActive(false);
        Maskbg.material = mat;
        Maskbg.gameObject.SetActive(true);
    }

    /// <summary>
    /// Same as LoadDone but for item icons, with the material set before the object is toggled.
    /// </summary>
    void LoadDone1(object retValue, object param)
    {
        byte[] bytes = (byte[])retValue;

        if (bytes == null)
        {
            return;
        }

        Texture2D texture2d = Global.byte2texture(bytes);
        if (texture2d == null)
        {
            return;
        }


        mat.SetTexture("_MainTex", texture2d);
        mat.SetTexture("_Mask", _RotaryContrillers.yuanMask);

        Maskbg.material = mat;

        Maskbg.gameObject.SetActive(false);
        Maskbg.gameObject.SetActive(true);

    }

    private void Drag()
    {//拖动
        Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.GetTouch(0, false).pos);
        Vector3 mousePos = ray.origin;
        mousePos.z = -1;
    }

    /// <summary>
    /// Delays the in-use light check by 0.5 s.
    /// </summary>
    IEnumerator WaitCheckActive()
    {
        yield return new WaitForSeconds(0.5f);
       
        CheckActive();
    }

    /// <summary>
    /// Uses the first skill whose type ID matches ButtonID: the light is on when its mParam1 is
    /// non-zero and off when it is 0. With no match, the light is off.
    /// </summary>
    public void CheckActive()
    {
        lock (Global.mInterClient.mMainCharacter.mSkills)
        {
            foreach (object o in Global.mInterClient.mMainCharacter.mSkills.Values)
            {
                InterSkill skill = (InterSkill)o;
                if (skill.mTypeID == ButtonID)
                {
                    if (skill.mParam1 == 0)
                    {
                        SetUsingLightActive(false);
                    }
                    else
                    {
                        SetUsingLightActive(true);
                    }
                    return;
                }
            }
            SetUsingLightActive(false);
        }
    }

    /// <summary>
    /// Visible only when the parent widget's alpha is exactly 1; a parent without a UIWidget counts
    /// as visible.
    /// </summary>
    bool IsThisButtonVisible()
    {
        UIWidget self = transform.parent.GetComponent<UIWidget>();
        if (self == null)
        {
            return true;
        }
        return self.alpha == 1;
    }
    
    /// <summary>
    /// Clears the button and saves the layout once no item of its type is left in the bag.
    /// </summary>
    void RefreshItemNumber()
    {
        if (CountItemNumber() == 0)
        {
            SetButton(0, 0, 0, 0);
            _RotaryContrillers.SaveSet();
        }
    }

    /// <summary>
    /// Sums the stack counts (mZipNum) of items with this type ID, keyed from the first bag
    /// position up to key 48; empty keys are skipped. Stacks of 5 and 3 give 8.
    /// </summary>
    int CountItemNumber()
    {
        int number = 0;
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            for (int i = (int)INVENTORY_TYPE.ENTITY_ITEM_POSITION_BEGIN; i < 49; i++)
            {
                if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(i))
                {
                    InterItem tmp = (InterItem)Global.mInterClient.mMainCharacter.mItems[i];
                    if (tmp.mTypeID == ButtonID)
                    {
                        number += tmp.mZipNum;
                    }
                }
            }
        }
        return number;
    }
}
