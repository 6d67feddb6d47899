/*
 * Drives the bottom HUD bar: it shows the main character's HP and MP as fill bars and percentages,
 * slides a set of panels between a collapsed and an expanded layout, and opens menu windows once
 * the character's level allows it. Awake publishes the static Instance and subscribes to messages:
 * level-up refreshes the bars, and the two others collapse the bar. Start labels the buttons and
 * draws the bars once. ShowButtons and QuickReset share nowShowButton and isSwitching, and they
 * must use the same collapsed coordinates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AFEngine;
using InterMsg;

public class DownController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it refers to whichever instance woke most recently.
    /// </summary>
    public static DownController Instance;
    /// <summary>
    /// 血条
    /// </summary>
    public UISprite spriteHp;
    public UISprite spriteMp;
    public UILabel labelHp;
    public UILabel labelMp;
    /// <summary>
    /// 切换按钮
    /// </summary>
    public Transform switchBtn;
    /// <summary>
    /// 轮盘、功能列表父物体
    /// </summary>
    public GameObject joystickOffset;
    /// <summary>
    /// 功能列表Panel
    /// </summary>
    public GameObject newFunctionPanel;
    /// <summary>
    /// 倒数第二行
    /// </summary>
    public GameObject littleChatPanel;
    /// <summary>
    /// Along with bagW and littleChatPanel, it is hidden as soon as the bar expands and shown again
    /// only after the collapse animation ends.
    /// </summary>
    public GameObject smallAssistant;
    public GameObject bagW;
    /// <summary>
    /// 底部按钮
    /// </summary>
    public GameObject buttons;
    /// <summary>
    /// 右下角
    /// </summary>
    public GameObject rightDownPanel;
    //------------------------------- 
    /// <summary>
    /// 底部按钮列表
    /// </summary>
    public List<DownCenterButton> buttonList;
    /// <summary>
    /// 是否显示底部按钮
    /// </summary>
    [HideInInspector]
    public bool nowShowButton = false;
    /// <summary>
    /// 是否在切换中
    /// </summary>
    bool isSwitching;

    //------------------------------

	void Awake()
    {
        Instance = this;

        // The level-up handler only redraws HP/MP. The other two handlers collapse the bar, which
        // snaps instantly if this object is inactive.
        MsgDispatch.AddListener(32799, OnLevelup);
        MsgDispatch.AddListener(32857, OnBackLogin);//账号被挤也回到登录界面
        MsgDispatch.AddListener(32858, OnBackSelectChar);
    }

    void Start()
    {
        // Labels come first; UpdateHpMp then reads Global.mInterClient.mMainCharacter, which must
        // already exist here.
        InitButton();
        UpdateHpMp();
    }

    ///////跟新血条红蓝//////////
    void OnLevelup(object param)
    {
        UpdateHpMp();
    }
    void OnBackLogin(object param)
    {
        ShowButtons(false);
    }
    void OnBackSelectChar(object param)
    {
        ShowButtons(false);
    }
    void InitButton()
    {
        // Needs at least ten entries, and the index order must match the button layout in the
        // scene.
        buttonList[0].Init("角色");
        buttonList[1].Init("技能");
        buttonList[2].Init("翅膀");
        buttonList[3].Init("坐骑");
        buttonList[4].Init("锻造");
        buttonList[5].Init("社交");
        buttonList[6].Init("公会");
        buttonList[7].Init("排行");
        buttonList[8].Init("背包");
        buttonList[9].Init("设置");
    }
    /// <summary>
    /// 刷新血条
    /// </summary>
    public void UpdateHpMp()
    {
        // The ratio is computed before the zero checks below, which replace it with 0 when a
        // maximum is 0. Example: mHp 999 and mMaxHp 1000 give 0.999, so the fill is 0.999 and the
        // label reads 99%, because the cast truncates.
        float hpF = (float)Global.mInterClient.mMainCharacter.mHp / (float)Global.mInterClient.mMainCharacter.mMaxHp;
        float mpF = (float)Global.mInterClient.mMainCharacter.mMp / (float)Global.mInterClient.mMainCharacter.mMaxMp;
        if (Global.mInterClient.mMainCharacter.mMaxHp == 0)
        {
            hpF = 0;
        }
        if (Global.mInterClient.mMainCharacter.mMaxMp == 0)
        {
            mpF = 0;
        }
        spriteHp.fillAmount = hpF;
        spriteMp.fillAmount = mpF;
        labelHp.text = ((int)(hpF * 100)).ToString() + "%";
        labelMp.text = ((int)(mpF * 100)).ToString() + "%";
    }
    ////////////////点切换按钮/////////
    /// <summary>
    /// 切换按钮按下
    /// </summary>
    public void SwitchButtons()
    {
        // Each call flips the layout. Calls made during the 0.6 s lockout are dropped.
        ShowButtons(!nowShowButton);
    }
    /// <summary>
    /// 调整按钮位置
    /// </summary>
    /// <param name="isShow"></param>
    public void ShowButtons(bool isShow = true)
    {
        //特殊处理
        if (!gameObject.activeInHierarchy)
        {
            // Coroutines cannot start on an inactive object, so a collapse is applied instantly
            // through QuickReset, and an expand request is simply ignored.
            if (!isShow)
            {
                QuickReset();
            }
            return;
        }
        // The lockout lasts 0.6 s, the same as the tween time, so a new animation never starts
        // over a running one.
        if (isSwitching) return;

        isSwitching = true;
        StartCoroutine(DelayToResetSwitching());
        // Set before the animation finishes, so SwitchButtons always toggles relative to the last
        // requested state.
        nowShowButton = isShow;

        if (isShow)
        {//展开
            //切换按钮
            iTween.RotateTo(switchBtn.gameObject, iTween.Hash("z", 180, "time", 0.6f, "islocal", true));
            // These are the expanded local positions. The collapsed targets below must match the Y
            // values in QuickReset, or the two paths will leave panels in different places.
            PlayiTweenOutBack(joystickOffset, new Vector3(0, 80, 0));
            PlayiTweenOutBack(newFunctionPanel, new Vector3(36.5f, -148, 0));
            PlayiTweenOutBack(buttons, new Vector3(0, 34, 0));
            PlayiTweenOutBack(rightDownPanel, new Vector3(-13, 46, 0));
            smallAssistant.SetActive(false);
            bagW.SetActive(false);
            littleChatPanel.SetActive(false);
        }
        else
        {
            iTween.RotateTo(switchBtn.gameObject, iTween.Hash("z", 360, "time", 0.6f, "islocal", true));
            PlayiTweenInBack(joystickOffset, new Vector3(0, 0, 0));
            PlayiTweenInBack(newFunctionPanel, new Vector3(36.5f, -168, 0));
            PlayiTweenInBack(buttons, new Vector3(0, -110, 0));
            PlayiTweenInBack(rightDownPanel, new Vector3(-13, -44, 0));
            // The three hidden panels come back only after the 0.6 s slide-in, so they don't
            // overlap the moving buttons.
            StartCoroutine(DelayToSetLittleChatPanel());
        }
    }
    /// <summary>
    /// 切换游戏场景时快速重置
    /// </summary>
    void QuickReset()
    {
        // Stops the panel's running tween so it can't move the panel off the position set below.
        // QuickReset only sets Y, so each X keeps whatever value it already has.
        iTween.Stop(newFunctionPanel);
        // A Z of 360 matches the collapsed rotation that ShowButtons tweens to.
        TransformUtil.SetEulerAnglesZ(switchBtn, 360);
        TransformUtil.SetY(newFunctionPanel.transform, -168);
        TransformUtil.SetY(buttons.transform, -110);
        TransformUtil.SetY(rightDownPanel.transform, -44);
        TransformUtil.SetY(joystickOffset.transform, 0);
        littleChatPanel.SetActive(true);
        smallAssistant.SetActive(true);
        bagW.SetActive(true);
    }    
    /// <summary>
    /// 点击切换按钮的OutBack动画
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="position"></param>
    void PlayiTweenOutBack(GameObject obj,Vector3 position)
    {
        // easeOutBack overshoots the target slightly and then settles, which gives the expanding
        // slide its bounce.
        iTween.MoveTo(obj, iTween.Hash("position", position, "time", 0.6f, "islocal", true, "EaseType", iTween.EaseType.easeOutBack));
    }
    /// <summary>
    /// 点击切换按钮的InBack动画
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="position"></param>
    void PlayiTweenInBack(GameObject obj, Vector3 position)
    {
        // easeInBack pulls back slightly before moving to the target.
        iTween.MoveTo(obj, iTween.Hash("position", position, "time", 0.6f, "islocal", true, "EaseType", iTween.EaseType.easeInBack));
    }
    /// <summary>
    /// 点击切换按钮的收回动画
    /// </summary>
    /// <returns></returns>
    IEnumerator DelayToSetLittleChatPanel()
    {
        // Matches the 0.6 s slide-in in ShowButtons.
        yield return new WaitForSeconds(.6f);
        littleChatPanel.SetActive(true);
        smallAssistant.SetActive(true);
        bagW.SetActive(true);
    }
    /// <summary>
    /// 限制切换按钮频率
    /// </summary>
    /// <returns></returns>
    IEnumerator DelayToResetSwitching()
    {
        yield return new WaitForSeconds(.6f);
        isSwitching = false;
    }
    ////////////////////////////
    #region 功能按钮

    public void OnJueSe()
    {
        // The character, bag and settings windows open without CheckLevel. The window name passed
        // can differ from the button label.
        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("属性"));
    }

    public void OnJiNeng()
    {
        if (CheckLevel("技能"))
        {
            AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("技能"));
        }
    }
    public void OnBeiBao()
    {
        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("背包"));
    }
    public void OnChiBang()
    {
        if (CheckLevel("翅膀"))
        {
            AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("翅膀升阶"));
        }
    }
    public void OnZuoQi()
    {
        if (CheckLevel("坐骑"))
        {
            AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("坐骑"));
        }
    }
    public void OnDuanZao()
    {
        if (CheckLevel("锻造"))
        {
            AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("强化"));
        }
    }
    public void OnLiaoTian()
    {
        // The check runs with no alert: below the required level, the mail window opens instead of
        // the friends window, and nothing is shown to the player.
        if (CheckLevel("好友", false))
        {
            AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("好友"));
        }
        else
        {
            AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("邮件"));
        }
    }

    public void OnGongHui()
    {
        if (CheckLevel("公会"))
        {
            AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("我的公会"));
        }
    }
    public void OnPaiHang()
    {
        if (CheckLevel("排行"))
        {
            AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("战力榜"));
        }
    }

    public void OpenSetting()
    {
        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("设置"));
    }

    bool CheckLevel(string typeName, bool alert = true)
    {
        // With no client or character, it returns false without any alert.
        if (Global.mInterClient == null || Global.mInterClient.mMainCharacter == null) return false;

        //转生后不受等级限制
        if (Global.mInterClient.mMainCharacter.mRebornLevel > 0)
        {
            return true;
        }

        // A name missing from FunctionLevel, or a null table, returns false without an alert.
        // Example: level 20 with a requirement of 25 shows the alert with 25 and returns false;
        // level 30 returns true.
        if (DisplayGround.FunctionLevel != null && DisplayGround.FunctionLevel.ContainsKey(typeName))
        {
            int nowLevel = Global.mInterClient.mMainCharacter.mLevel;
            int demandLevel = DisplayGround.FunctionLevel[typeName];
            if (nowLevel >= demandLevel)
            {
                return true;
            }
            else
            {
                if (alert)
                {
                    Global.Alert(typeName + "功能" + demandLevel + "级开启，赶快去升级吧!");
                }
                return false;
            }
        }
        return false;
    }
    #endregion
}
