/*
 * Supplies the pieces of the auto-fight ("hook") feature. FubenNavigate holds dungeon navigation
 * state, AutoFightState names three mode values, and HookHelper makes MP-gated skill decisions
 * from the controller's option list. HookPanel is the settings screen: it copies thresholds from a
 * HookController, edits its own cached copies as sliders move, and writes them and the toggle
 * states back to the controller only in SaveSetting. Potion slots are built lazily from one shared
 * prefab. Each slot's icon comes from a coroutine that requests the item description, retries
 * every half second until it exists, then downloads the icon bytes into the slot's texture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using InterMsg;
using AFEngine;

/// <summary>
/// 副本导航
/// </summary>
public class FubenNavigate
{
    public Vector2 desPos = Vector2.zero;//目的地
    /// <summary>
    /// Set only by NeedNavigate, which always leaves it in the range 0 to 4.
    /// </summary>
    public int navigateIndex;//当前目的地索引
    public bool isInFuben = false;//是否在副本内
    public bool movingToDes;//正在移动至目的地

    /// <summary>
    /// 需要副本导航
    /// </summary>
    public void NeedNavigate()
    {
        isInFuben = true;
        movingToDes = false;
        // Random.Range with int arguments excludes the maximum, so this yields 0 to 99, and % 5
        // maps it to 0 to 4. It writes through the static HookController.fubenNavigate rather than
        // this instance.
        HookController.fubenNavigate.navigateIndex = UnityEngine.Random.Range(0,100)%5;//随机导航索引
    }

    /// <summary>
    /// 无需副本导航
    /// </summary>
    public void NoNavigate()
    {
        // Only the flag is cleared; movingToDes, navigateIndex and desPos keep their previous
        // values until the next NeedNavigate.
        isInFuben = false;
    }
}

/// <summary>
/// 挂机状态
/// </summary>
public class AutoFightState
{
    /// <summary>
    /// Plain int constants rather than an enum, so a state is stored as an int and compared against
    /// these values.
    /// </summary>
    public const int AUTO_NONE = 0;
    public const int AUTO_HOOKING = 1;
    public const int AUTO_FIGHTING = 2;
}

public class HookHelper
{
    /// <summary>
    /// Supplies mHookSelectedList; this helper reads entries 12 and 14 as on/off switches, where 1
    /// means enabled.
    /// </summary>
    private HookController controller;
    //当目标不处于夜魔地盾状态时，优先使用夜魔地盾
    public HookHelper(HookController controller)
    {
        this.controller = controller;
    }


    /// <summary>
    /// Checks run in a fixed order, each returning silently: the target already has mMofadun,
    /// option 12 is off, skill 412 is not learned, it has no definition, or MP is short.
    /// DisplayMap.mTarget is read before any other check, so a target must exist when this is
    /// called.
    /// </summary>
    public void TryUseMofadun()
    {

        if (DisplayMap.mTarget.mMofadun)
        {
            return;
        }

        //判断挂机面板的选择
        if (controller.mHookSelectedList[12] != 1)
        {
            return;
        }

        //优先使用夜魔地盾
        if (!Global.mInterClient.mMainCharacter.mSkills.ContainsKey(412))
        {
            return;
        }

        if (!Global.mInterClient.mSkillDesp.ContainsKey(412))
        {
            return;
        }
        InterSkill skill = Global.mInterClient.mMainCharacter.mSkills[412] as InterSkill;
        InterSkillDef skillDef = Global.mInterClient.mSkillDesp[412] as InterSkillDef;

        // The cost is the base plus a level-scaled part, with the multiply done before the integer
        // divide. For example, spell_def 10, spell 6 and mLevel 3 give 10 + 6*4/4 = 16; at mLevel
        // 0 the scaled part is 6*1/4 = 1, so the cost is 11.
        int mp = skillDef.spell_def + skillDef.spell * (skill.mLevel + 1) / 4;

        int currentMp = Global.mInterClient.mMainCharacter.mMp;

        if (currentMp < mp)
        {
            return;
        }

        // The skill is cast at the target's logical tile and passes the target's mParam, unlike
        // TryUesZhaoHuan, which casts on the caster.
        Global.mInterClient.UseSkill(412, DisplayMap.mTarget.mLogicPositionX, DisplayMap.mTarget.mLogicPositionY, DisplayMap.mTarget.mParam, 0);
    }


    /// <summary>
    /// Returns true when the skill is not learned or has no definition, so callers treat unknown
    /// skills as affordable. Otherwise it uses the same cost formula as TryUseMofadun.
    /// </summary>
    public bool IsEnoughMp(int skillID)
    {
        if (!Global.mInterClient.mMainCharacter.mSkills.ContainsKey(skillID))
        {
            return true;
        }

        if (!Global.mInterClient.mSkillDesp.ContainsKey(skillID))
        {
            return true;
        }

        InterSkill skill = Global.mInterClient.mMainCharacter.mSkills[skillID] as InterSkill;
        InterSkillDef skillDef = Global.mInterClient.mSkillDesp[skillID] as InterSkillDef;
        int mp = skillDef.spell_def + skillDef.spell * (skill.mLevel + 1) / 4;
        int currentMp = Global.mInterClient.mMainCharacter.mMp;
        if (currentMp < mp)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Gated by option 14. While auto-fight is running, the skill is queued through DisplayMap
    /// instead of being sent at once.
    /// </summary>
    public void TryUesZhaoHuan()
    {
        //判断挂机面板的选择
        if (controller.mHookSelectedList[14] != 1)
        {
            return;
        }

        if (DisplayMap.mStartAutoFight)
        {
            // Hands skill 505 to DisplayMap's auto-fight loop via mOneSkill and mSkillState 2
            // rather than calling UseSkill directly.
            DisplayMap.mOneSkill = 505;
            DisplayMap.mSkillState = 2;
            return;
        }

        // Outside auto-fight, the cast targets the character's own position and its own ID.
        Global.mInterClient.UseSkill(505, Global.mInterClient.mMainCharacter.mX, Global.mInterClient.mMainCharacter.mY, Global.mInterClient.mMainCharacter.mID, 0);
    }

    /// <summary>
    /// Returns true for exactly the seven listed type IDs and false for every other value.
    /// </summary>
    public bool IsStone(int typeID)
    {
        switch (typeID)
        {
            case 120106://道运石card
            case 120108://魔血之石
            case 120109://阔魔血之石
            case 120007://阔魔血之石总类
            case 120008://阔魔血之石总类
            case 120009://阔魔血之石总类
            case 120099://猴脸石总类
                return true;
            default:
                return false;
        }
    }
}

/// <summary>
/// 挂机界面
/// </summary>
public class HookPanel : MonoBehaviour
{
    #region 变量
    public HookController _hookController;
    #region 血蓝药以及随机传送 回城传送
    public UILabel mNormalAutoHPLabel;
    public UISlider mNormalAutoHPSlider;
    public UILabel mNormalAutoMPLabel;
    public UISlider mNormalAutoMPSlider;
    public UILabel mRandomProHPLabel;
    public UISlider mRandomProHPSlider;
    public UILabel mEscapeHPLabel;
    public UISlider mEscapeHPSlider;
    #endregion

    #region 职业辅助
    public GameObject mSkill_AutoFire;
    public GameObject mSkill_AutoShield;
    public GameObject mSkill_AutoZhaoHuan;
    #endregion

    #region 挂机技能优先级
    public UISprite SelectHPMPPanelBG;
    public GameObject HPMPPrefab;
    public GameObject SelectHPMPPanel;
    public Transform HPMPItemTran;
    #endregion

    public int mRandomProHPHighTick;
    public int mEscapeProHPHighTick;
    /// <summary>
    /// Each BEGIN/END pair wraps an integer percentage with NGUI colour codes, where [-] closes the
    /// last colour. For example, 30 produces BEGIN + "30" + END, so the number shows in the
    /// [00ff00] colour followed by the % sign.
    /// </summary>
    const string AUTO_HP_TEXT_BEGIN = "[dcc69d]当角色[ff0000]生命值[-]低于 [00ff00]";
    const string AUTO_HP_TEXT_END = "%[-] 时，使用药品恢复[-]";
    const string AUTO_MP_TEXT_BEGIN = "[dcc69d]当角色[00baff]魔法值[-]低于 [00ff00]";
    const string AUTO_MP_TEXT_END = "%[-] 时，使用药品恢复[-]";
    const string AUTO_RANDOM_TEXT_BEGIN = "[dcc69d]当[ff0000]生命值[-]低于 [00ff00]";
    const string AUTO_RANDOM_TEXT_END = "%[-] 时，使用 随机传送物品[-]";
    const string AUTO_ESCAPE_TEXT_BEGIN = "[dcc69d]当[ff0000]生命值[-]低于 [00ff00]";
    const string AUTO_ESCAPE_TEXT_END = "%[-] 时，使用 回城传送物品[-]";

    //未选中灰度
    public List<GameObject> mSelectedSpriteList = new List<GameObject>();
    #region 缓存数据
    /// <summary>
    /// Panel-side copies of the thresholds as whole percentages. The sliders edit these, and they
    /// reach the controller only when SaveSetting runs.
    /// </summary>
    private int mNormalAutoHP;
    private int mNormalAutoMP;
    private int mSpecialAutoHP;
    private int mSpecialAutoMP;
    private int mRandomProHP;
    private int mEscapeHP;
    public int mRandomProHPLowTime = 2000;
    public int mEscapeHPLowTime = 2000;

    //药HP
    public static int[] AllHPItemID = new int[] { 10042, 10057, 10056, 10046, 10045 };
    //药品MP
    public static int[] AllMPItemID = new int[] { 10042, 10057, 10056, 10052, 10051 };
    /// <summary>
    /// AllmItems holds picker slots shared by the HP and MP pickers and reused between them.
    /// CurUseItem holds the shown current-potion slots: index 0 is HP and index 1 is MP, and index
    /// 0 may be null if the MP slot was built first.
    /// </summary>
    List<SevenDayItem> AllmItems = new List<SevenDayItem>();
    List<SevenDayItem> CurUseItem = new List<SevenDayItem>();


    #endregion 
    #endregion

    #region 功能
    private void OnEnable()
    {
        // The controller is looked up on the scene object named "Game" the first time it is
        // needed; CloseHook and SetSelected repeat the same lazy lookup.
        if (_hookController == null)
            _hookController = GameObject.Find("Game").GetComponent<HookController>();
        // Item changes in the bag trigger a debounced refresh of the current HP and MP slots
        // through OnItemChange.
        MsgDispatch.AddListener((uint)MsgID.IdMsgGetMainCharacterItem, new System.Action<object>(OnItemChange));
    }

    private void OnDisable()
    {
        MsgDispatch.RemoveListener((uint)MsgID.IdMsgGetMainCharacterItem, new System.Action<object>(OnItemChange));
    }

    void Start()
    {
        // Unity runs OnEnable before Start, so _hookController is already set when GetSettingData
        // reads from it.
        GetSettingData();
        // Sprites set from PlayerPrefs inside GetSettingData are then overwritten by the
        // controller's list here, for every index that list covers.
        SetSelected();
        // Only one assist option is made visible, chosen by job 100, 101 or 102. For any other job
        // none of the three is activated here.
        switch (Global.mInterClient.mMainCharacter.mJob)
        {
            case 100://烈火  
                mSkill_AutoFire.SetActive(true);
                break;
            case 101://冰川 
                mSkill_AutoShield.SetActive(true);
                break;
            case 102://龙和泉(召唤挂机)
                mSkill_AutoZhaoHuan.SetActive(true);
                break;
        }

        GetDefaultHPMP();
    }

    private void OnItemChange(object param)
    {
        // Cancelling first turns a burst of item messages into a single GetDefaultHPMP call, made
        // 0.5 s after the last message.
        CancelInvoke("GetDefaultHPMP");
        Invoke("GetDefaultHPMP", 0.5f);
    }

    /// <summary>
    /// 关闭挂机界面
    /// </summary>
    public void CloseHook()
    {
        if (_hookController == null)
            _hookController = GameObject.Find("Game").GetComponent<HookController>();
        _hookController.CloseHookUI();

    }
    /// <summary>
    /// 设置挂机图标选中
    /// </summary>
    public void SetSelected()
    {
        if (_hookController == null)
            _hookController = GameObject.Find("Game").GetComponent<HookController>();
        // The loop is bounded by the controller's list, so mSelectedSpriteList must have at least
        // as many entries.
        for (int i = 0; i < _hookController.mHookSelectedList.Count; i++)
        {
            if (_hookController.mHookSelectedList[i] == 0)
            {
                mSelectedSpriteList[i].SetActive(false);
            }
            else
            {
                mSelectedSpriteList[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// 从本地存储获取配置数据
    /// </summary>
    private void GetSettingData()
    {
        // The two special values are copied here and passed unchanged into SaveSetting; no slider
        // in this class edits them.
        mNormalAutoHP = _hookController.mNormalAutoHPHighBP;
        mNormalAutoMP = _hookController.mNormalAutoMPHighBP;
        mSpecialAutoHP = _hookController.mSpecialAutoHPLowBP;
        mSpecialAutoMP = _hookController.mSpecialAutoMPLowBP;
        mRandomProHP = _hookController.mRandomLowHPBP;
        mEscapeHP = _hookController.mEscapeLowHPBP;

        SettingData();

        // Sprites start from PlayerPrefs keys "hook0", "hook1" and so on. A missing key reads as
        // 0, which hides the sprite.
        for (int i = 0; i < mSelectedSpriteList.Count; i++)
        {
            string key = "hook" + i.ToString();
            if (PlayerPrefs.GetInt(key) == 0)
                mSelectedSpriteList[i].SetActive(false);
            else
                mSelectedSpriteList[i].SetActive(true);
        }
    }

    /// <summary>
    /// Reloads the controller's own settings and re-mirrors the toggles. The panel's cached slider
    /// percentages are not re-read here.
    /// </summary>
    public void BackSetting()
    {
        if (_hookController != null)
            _hookController.GetSettingData();
        SetSelected();
    }

    public void SaveSetting()
    {
        if (_hookController == null)
            _hookController = GameObject.Find("Game").GetComponent<HookController>();
        // Visible sprites become 1 and hidden ones become 0 at the same index, so the controller
        // list must be at least as long as the sprite list.
        for (int i = 0; i < mSelectedSpriteList.Count; i++)
        {
            if (mSelectedSpriteList[i].activeSelf)
            {
                _hookController.mHookSelectedList[i] = 1;
            }
            else
            {
                _hookController.mHookSelectedList[i] = 0;
            }
        }

        // Twelve strings in six pairs. Each pair is a panel-edited percentage followed by the
        // controller's own matching value: a GP setting for the first four pairs and a low-time
        // value for the last two.
        _hookController.SaveSetting(mNormalAutoHP.ToString(), _hookController.mNormalAutoHPHighGP.ToString(), mNormalAutoMP.ToString(), _hookController.mNormalAutoMPHighGP.ToString(), mSpecialAutoHP.ToString(), _hookController.mSpecialAutoHPLowGP.ToString(), mSpecialAutoMP.ToString(), _hookController.mSpecialAutoMPLowGP.ToString(), mRandomProHP.ToString(), _hookController.mRandomProHPLowTime.ToString(), mEscapeHP.ToString(), _hookController.mEscapeHPLowTime.ToString());
    }

    /// <summary>
    /// Toggles the sender's child named "Select", which must exist. Sprite index 1 acts as the
    /// master for indexes 15 to 20: "1_Equip" switches all six together, and any sender whose name
    /// contains "PickUp" turns index 1 back on when selected.
    /// </summary>
    public void SeletedController(GameObject sender)
    {
        Transform childSeleted = sender.transform.FindChild("Select");
        if (childSeleted.gameObject.activeSelf)
        {
            childSeleted.gameObject.SetActive(false);

            if (sender.name == "1_Equip")
            {
                mSelectedSpriteList[15].SetActive(false);
                mSelectedSpriteList[16].SetActive(false);
                mSelectedSpriteList[17].SetActive(false);
                mSelectedSpriteList[18].SetActive(false);
                mSelectedSpriteList[19].SetActive(false);
                mSelectedSpriteList[20].SetActive(false);
            }

            // This check runs after every deselect, not only for "1_Equip". For example,
            // deselecting one of the six while the other five are already off also clears index 1.
            if (!(mSelectedSpriteList[15].activeSelf) && !(mSelectedSpriteList[16].activeSelf) && !(mSelectedSpriteList[17].activeSelf) && !(mSelectedSpriteList[18].activeSelf) && !(mSelectedSpriteList[19].activeSelf) && !(mSelectedSpriteList[20].activeSelf))
            {
                mSelectedSpriteList[1].SetActive(false);
            }
        }
        else
        {
            childSeleted.gameObject.SetActive(true);

            if (sender.name == "1_Equip")
            {
                mSelectedSpriteList[15].SetActive(true);
                mSelectedSpriteList[16].SetActive(true);
                mSelectedSpriteList[17].SetActive(true);
                mSelectedSpriteList[18].SetActive(true);
                mSelectedSpriteList[19].SetActive(true);
                mSelectedSpriteList[20].SetActive(true);
            }
            if (sender.name.Contains("PickUp"))
            {
                mSelectedSpriteList[1].SetActive(true);
            }
        }
    }

    /// <summary>
    /// 设置数值与本地数值匹配
    /// </summary>
    private void SettingData()
    {
        // A slider and its label are rewritten only when the slider's truncated percentage differs
        // from the cached value, so a label keeps its existing text when the two already agree.
        if ((int)(mNormalAutoHPSlider.value * 100) != mNormalAutoHP)
        {
            mNormalAutoHPSlider.value = mNormalAutoHP * 1.0f / 100;
            mNormalAutoHPLabel.text = AUTO_HP_TEXT_BEGIN + mNormalAutoHP + AUTO_HP_TEXT_END;
        }

        if ((int)(mNormalAutoMPSlider.value * 100) != mNormalAutoMP)
        {
            mNormalAutoMPSlider.value = mNormalAutoMP * 1.0f / 100;
            mNormalAutoMPLabel.text = AUTO_MP_TEXT_BEGIN + mNormalAutoMP + AUTO_MP_TEXT_END;
        }

        if ((int)(mRandomProHPSlider.value * 100) != mRandomProHP)
        {
            mRandomProHPSlider.value = mRandomProHP * 1.0f / 100;
            mRandomProHPLabel.text = AUTO_RANDOM_TEXT_BEGIN + mRandomProHP + AUTO_RANDOM_TEXT_END;
        }
        if ((int)(mEscapeHPSlider.value * 100) != mEscapeHP)
        {
            mEscapeHPSlider.value = mEscapeHP * 1.0f / 100;
            mEscapeHPLabel.text = AUTO_ESCAPE_TEXT_BEGIN + mEscapeHP + AUTO_ESCAPE_TEXT_END;
        }
    }

    /// <summary>
    /// 设置数值 为了适合服务器规则防止卡死权限
    /// </summary>
    /// <param name="slider"></param>
    public void ChangeSetting(UISlider slider)
    {
        // Truncates and caps the value, so 0.456 becomes 45 and a full slider at 1.0 becomes 99.
        // The panel therefore never stores 100.
        int value = (int)(slider.value * 100);
        if (value >= 100)
            value = 99;


        // The slider is identified by its GameObject name. Any unlisted name computes the value
        // and then ignores it.
        switch (slider.gameObject.name)
        {
            case "3_NormalAutoHP":
                mNormalAutoHP = value;
                mNormalAutoHPLabel.text = AUTO_HP_TEXT_BEGIN + mNormalAutoHP + AUTO_HP_TEXT_END;
                break;
            case "3_NormalAutoMP":
                mNormalAutoMP = value;
                mNormalAutoMPLabel.text = AUTO_MP_TEXT_BEGIN + mNormalAutoMP + AUTO_MP_TEXT_END;
                break;
            case "3_RandomProHP":
                mRandomProHP = value;
                mRandomProHPLabel.text = AUTO_RANDOM_TEXT_BEGIN + mRandomProHP + AUTO_RANDOM_TEXT_END;
                break;
            case "3_EscapeHP":
                mEscapeHP = value;
                mEscapeHPLabel.text = AUTO_ESCAPE_TEXT_BEGIN + mEscapeHP + AUTO_ESCAPE_TEXT_END;
                break;
        }
    }

    public void SelectHP_Click()//状态0==最左边HP药品栏，状态1==最左边MP药品栏
    {
        // The y value 56 marks the HP picker as open, so a second click closes it. If the MP
        // picker (y -85) is open, it is moved here and repopulated instead. The exact float
        // comparison works because y is only ever set from these same constants.
        if (SelectHPMPPanel.activeSelf)
        {
            if (SelectHPMPPanel.transform.localPosition.y == 56)
            {
                HideAllItem();
                return;
            }
        }

        SelectHPMPPanel.transform.localPosition = new Vector3(-121, 56, 0);
        int ItemNum = 0;
        for (int i = 0; i < AllHPItemID.Length; i++)
        {
            if (AllmItems.Count > i)
            {
                AllmItems[i].gameObject.SetActive(true);
                ItemNum += 1;
            }
            else
            {
                GameObject mItemObj = GameObject.Instantiate(HPMPPrefab) as GameObject;
                mItemObj.transform.parent = HPMPItemTran;
                mItemObj.transform.localScale = Vector3.one;
                mItemObj.transform.localPosition = Vector3.zero;
                BoxCollider collider = mItemObj.GetComponent<BoxCollider>();
                if (collider != null)
                {
                    collider.enabled = true;
                }
                SevenDayItem item = mItemObj.GetComponent<SevenDayItem>();
                AllmItems.Add(item);
                AllmItems[i] = item;
                ItemNum += 1;
            }
            // Width and x grow 100 per shown slot. With all five slots the width is 100*4+120 =
            // 520, and the slots sit at x 60, 160, 260, 360 and 460.
            SelectHPMPPanelBG.width = 100 * (ItemNum - 1) + 120;
            if (AllmItems[i] != null && AllmItems[i].gameObject.activeSelf)
            {
                AllmItems[i].transform.localPosition = new Vector3(100 * (ItemNum - 1) + 60, 0, 0);
                if (AllmItems[i].Num != null)
                {
                    AllmItems[i].Num.text = GetItemNum(AllHPItemID[i]).ToString();
                }
                AllmItems[i].TypeID = AllHPItemID[i];
                // The slot is given the handler name "SelectHP" along with this panel's
                // GameObject, and SelectHP below takes the clicked slot's GameObject.
                AllmItems[i].CallBackMeth = "SelectHP";
                AllmItems[i].init(this.gameObject);
                AllmItems[i].StartLoading = true;
                StartCoroutine(RefreshItem(AllmItems[i]));
            }
        }
        SelectHPMPPanel.gameObject.SetActive(true);
    }

    void SelectHP(GameObject Obj)
    {
        if (Obj != null)
        {
            SevenDayItem mItem = Obj.GetComponent<SevenDayItem>();
            if (mItem != null)
            {
                // A chosen potion with stock becomes the controller's UseHPItemID; the display
                // slot is rebuilt and the picker closes. Otherwise an alert is shown and the first
                // in-stock ID from AllHPItemID is chosen, with the picker left open and the
                // display slot not rebuilt. If none has stock, UseHPItemID stays as it was.
                if (GetItemNum(mItem.TypeID) > 0)
                {
                    _hookController.UseHPItemID = mItem.TypeID;
                    CreatHPItem();
                    HideAllItem();
                }
                else
                {
                    Global.Alert("药品数量不足！");
                    foreach (int id in AllHPItemID)
                    {
                        if (GetItemNum(id) > 0)
                        {
                            _hookController.UseHPItemID = id;
                            break;
                        }
                    }
                }
            }
        }
    }

    public void SelectMP_Click()//状态0==最左边HP药品栏，状态1==最左边MP药品栏
    {
        if (SelectHPMPPanel.activeSelf)
        {
            // Mirror of SelectHP_Click, using y -85 as the open marker and filling the slots from
            // AllMPItemID with the handler "SelectMP".
            if (SelectHPMPPanel.transform.localPosition.y == -85)
            {
                HideAllItem();
                return;
            }
        }

        SelectHPMPPanel.transform.localPosition = new Vector3(-121, -85, 0);
        int ItemNum = 0;
        for (int i = 0; i < AllMPItemID.Length; i++)
        {
            if (AllmItems.Count > i)
            {
                AllmItems[i].gameObject.SetActive(true);
                ItemNum += 1;
            }
            else
            {
                GameObject mItemObj = GameObject.Instantiate(HPMPPrefab) as GameObject;
                mItemObj.transform.parent = HPMPItemTran;
                mItemObj.transform.localScale = Vector3.one;
                mItemObj.transform.localPosition = Vector3.zero;
                BoxCollider collider = mItemObj.GetComponent<BoxCollider>();
                if (collider != null)
                {
                    collider.enabled = true;
                }
                SevenDayItem item = mItemObj.GetComponent<SevenDayItem>();
                AllmItems.Add(item);
                AllmItems[i] = item;
                ItemNum += 1;
            }
            SelectHPMPPanelBG.width = 100 * (ItemNum - 1) + 120;
            if (AllmItems[i] != null && AllmItems[i].gameObject.activeSelf)
            {
                AllmItems[i].transform.localPosition = new Vector3(100 * (ItemNum - 1) + 60, 0, 0);
                if (AllmItems[i].Num != null)
                {
                    AllmItems[i].Num.text = GetItemNum(AllMPItemID[i]).ToString();
                }
                AllmItems[i].TypeID = AllMPItemID[i];
                AllmItems[i].CallBackMeth = "SelectMP";
                AllmItems[i].init(this.gameObject);
                AllmItems[i].StartLoading = true;
                StartCoroutine(RefreshItem(AllmItems[i]));
            }
        }
        SelectHPMPPanel.gameObject.SetActive(true);
    }

    void SelectMP(GameObject Obj)
    {
        if (Obj != null)
        {
            SevenDayItem mItem = Obj.GetComponent<SevenDayItem>();
            if (mItem != null)
            {
                // Same flow as SelectHP, setting UseMPItemID, rebuilding slot 1 and falling back
                // through AllMPItemID.
                if (GetItemNum(mItem.TypeID) > 0)
                {
                    _hookController.UseMPItemID = mItem.TypeID;
                    CreatMPItem();
                    HideAllItem();
                }
                else
                {
                    Global.Alert("药品数量不足！");
                    foreach (int id in AllMPItemID)
                    {
                        if (GetItemNum(id) > 0)
                        {
                            _hookController.UseMPItemID = id;
                            break;
                        }
                    }
                }
            }
        }
    }

    void HideAllItem()
    {
        // Clearing the texture and showing the loading object stops a reopened slot from briefly
        // showing the last icon before RefreshItem loads the new one.
        foreach (SevenDayItem item in AllmItems)
        {
            item.ItemTex.mainTexture = null;
            item.Loading.SetActive(true);
            item.gameObject.SetActive(false);
        }
        SelectHPMPPanel.gameObject.SetActive(false);
    }

    void GetDefaultHPMP()
    {
        CreatHPItem();
        CreatMPItem();

    }

    void CreatHPItem()
    {
        // An ID of 0 means no HP potion is chosen, so the display slot is hidden rather than
        // destroyed and can be reused later.
        if (_hookController.UseHPItemID == 0)
        {
            if (CurUseItem.Count > 0 && CurUseItem[0] != null && CurUseItem[0].gameObject.activeSelf)
            {
                CurUseItem[0].gameObject.SetActive(false);
            }
            return;
        }
        //创建一个物品格子
        //Hp and MP
        if (CurUseItem.Count < 1 || CurUseItem[0] == null)
        {
            GameObject mBigItem = GameObject.Instantiate(HPMPPrefab) as GameObject;
            mBigItem.transform.parent = mNormalAutoHPLabel.transform.parent;
            mBigItem.transform.localScale = Vector3.one;
            mBigItem.transform.localPosition = new Vector3(-120, -24, 0);
            BoxCollider collider = mBigItem.GetComponent<BoxCollider>();
            if (collider != null)
            {
                collider.enabled = false;
            }
            SevenDayItem item = mBigItem.GetComponent<SevenDayItem>();
            if (item != null)
            {
                item.init(this.gameObject);
                if (CurUseItem.Count < 1)
                {
                    CurUseItem.Add(item);
                }
                else
                {
                    CurUseItem[0] = item;
                }
            }
        }
        CurUseItem[0].gameObject.SetActive(true);
        CurUseItem[0].TypeID = _hookController.UseHPItemID;
        CurUseItem[0].ItemTex.mainTexture = null;
        CurUseItem[0].Loading.SetActive(true);
        CurUseItem[0].StartLoading = true;
        // Unity cannot start a coroutine on an inactive GameObject. When the panel is hidden, the
        // slot keeps its loading state until a later call.
        if (this.gameObject.activeInHierarchy)
            StartCoroutine(RefreshItem(CurUseItem[0]));
    }

    void CreatMPItem()
    {
        // Mirrors CreatHPItem for slot index 1, parented under the MP label's parent.
        if (_hookController.UseMPItemID == 0)
        {
            if (CurUseItem.Count > 1 && CurUseItem[1] != null && CurUseItem[1].gameObject.activeSelf)
            {
                CurUseItem[1].gameObject.SetActive(false);
            }
            return;
        }
        //创建一个物品格子
        //Hp and MP
        if (CurUseItem.Count < 2 || CurUseItem[1] == null)
        {
            GameObject mBigItem = GameObject.Instantiate(HPMPPrefab) as GameObject;
            mBigItem.transform.parent = mNormalAutoMPLabel.transform.parent;
            mBigItem.transform.localScale = Vector3.one;
            mBigItem.transform.localPosition = new Vector3(-120, -24, 0);
            BoxCollider collider = mBigItem.GetComponent<BoxCollider>();
            if (collider != null)
            {
                collider.enabled = false;
            }
            SevenDayItem item = mBigItem.GetComponent<SevenDayItem>();
            if (item != null)
            {
                item.init(this.gameObject);
                if (CurUseItem.Count < 2)
                {
                    // Pads index 0 with null so the MP slot lands at index 1. CreatHPItem later
                    // sees the null and fills index 0 with a real slot.
                    if (CurUseItem.Count < 1)
                        CurUseItem.Add(null);
                    CurUseItem.Add(item);
                }
                else
                {
                    CurUseItem[1] = item;
                }
            }
        }
        CurUseItem[1].gameObject.SetActive(true);
        CurUseItem[1].TypeID = _hookController.UseMPItemID;
        CurUseItem[1].ItemTex.mainTexture = null;
        CurUseItem[1].Loading.SetActive(true);
        CurUseItem[1].StartLoading = true;
        if (this.gameObject.activeInHierarchy)
            StartCoroutine(RefreshItem(CurUseItem[1]));
    }


    #region 显示物品图片商城道具调用
    /// <summary>
    /// Counts stock across bag slot keys 0 to 48, holding both tables' locks for the whole scan. A
    /// normal item adds its mZipNum when its own type matches. An ammo item adds mZipNum times
    /// mDurationMax when its mAC equals the requested ID, so a stack of 2 with mDurationMax 50 adds
    /// 100. Items whose definition has not arrived add nothing.
    /// </summary>
    int GetItemNum(int TypeID)
    {
        int num = 0;
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            lock (Global.mInterClient.mItemDesp2)
            {
                for (int i = 0; i < 49; i++)
                {
                    if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(i))
                    {
                        InterItem item = (InterItem)Global.mInterClient.mMainCharacter.mItems[i];
                        if (Global.mInterClient.mItemDesp2.ContainsKey(item.mTypeID))
                        {
                            InterItemDef reader = (InterItemDef)Global.mInterClient.mItemDesp2[item.mTypeID];
                            // 非Ammo
                            if (reader.SubType != (int)E_SubType.Sub_Ammo)
                            {
                                if (item.mTypeID == TypeID)
                                {
                                    num += item.mZipNum;
                                }
                            }
                            else if (reader.mAC == TypeID)
                            {
                                num += item.mZipNum * reader.mDurationMax;
                            }
                        }
                    }
                }
            }
        }
        return num;
    }
    /// <summary>
    /// The first call passes waitCount 0, so it simply defers to a later frame. If the item
    /// description is still missing, it is requested and the coroutine restarts itself after 0.5 s
    /// with no retry limit. The lock covers only the check, not the wait.
    /// </summary>
    private IEnumerator RefreshItem(SevenDayItem mItem, float waitCount = 0)
    {
        yield return new WaitForSeconds(waitCount);
        if (mItem != null)
        {
            lock (Global.mInterClient.mItemDesp2)
            {
                if (!Global.mInterClient.mItemDesp2.ContainsKey((int)mItem.TypeID))
                {
                    Global.mInterClient.GetItemDesp((int)mItem.TypeID, string.Empty);
                    StartCoroutine(RefreshItem(mItem, 0.5f));
                }
                else
                {
                    // Renames the slot GameObject to "TypeID_name".
                    mItem.name = mItem.TypeID.ToString() + "_" + Global.mInterClient.mItemDesp2[mItem.TypeID].mName;
                    string IconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[mItem.TypeID].mIconID);
                    mItem.ItemEffect.atlas = Global.uiMsgReceive.Res_ItemEffect;
                    mItem.ItemEffect.spriteName = string.Empty;
                    mItem.OpenEffect = true;
                    mItem.StartLoading = true;
                    // Picks one of four effect IDs, 0 to 3, at random for each refresh.
                    mItem.mEffectID = UnityEngine.Random.Range(0, 4);
                    int Quality = Global.mInterClient.mItemDesp2[mItem.TypeID].mQuality;
                    mItem.EffectColor = EquipUtil.GetEffectColor(Quality);

                    // An empty effect colour for this quality turns the effect off.
                    if (mItem.EffectColor.Equals(string.Empty))
                    {
                        mItem.OpenEffect = false;
                    }

                    string url = "data/i/" + IconID + ".png";
                    // The slot is passed as the callback parameter, so LoadDone knows which slot's
                    // texture to set.
                    Global.netload.LoadData(url, LoadDone, mItem);
                }
            }
        }
    }
    void LoadDone(object retValue, object param)
    {
        // When the bytes are null or the conversion fails, the slot keeps its null texture, and
        // the loading object is left as it was.
        byte[] bytes = (byte[])retValue;
        if (bytes != null)
        {
            Texture2D texture = Global.byte2texture(bytes);
            if (texture != null)
            {
                SevenDayItem item = (SevenDayItem)param;
                item.ItemTex.mainTexture = texture;
                texture = null;
            }
            bytes = null;
        }
    }
    #endregion
    public void PlaySound()
    {
        // Plays the shared open/close sound.
        Global.OpenCloseSound();
    }
}
#endregion
