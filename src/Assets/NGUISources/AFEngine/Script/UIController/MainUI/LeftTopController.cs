/*
 * Drives the top-left HUD: currency labels, combat power digits, level and name, portrait, VIP
 * button state, the attack-mode warning pulse and the role panel slide. Start registers message
 * listeners that OnDestroy removes, and the public start() method runs a delayed refresh that
 * reads everything from Global.mInterClient.mMainCharacter. OnEnable downloads the combat-analysis
 * unlock level and notice into SALevel and SANotice. UpdateLevelAndName and SmallAssistantClick
 * both compare these against level plus rebirth level times 100. AttackModePromptTime is shared
 * between AttackModePrompt and the AttackModePromptUpdate coroutine, and a value above zero tells
 * AttackModePrompt that the pulse is already running.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using AFEngine;
using InterMsg;
//左上角控制，包含快捷菜单的相关方法
public class LeftTopController : MonoBehaviour {
    /// <summary>
    /// Set in Awake; if there are several instances, the last one to wake is kept.
    /// </summary>
    public static LeftTopController Instance;
    /// <summary>
    /// 罗盘
    /// </summary>
    public Transform GuideBG;
    public UIMsgReceive _UIMsgReceive;
    public GameObject BuffButton;
    public GameObject RolePanel;

    public UISprite AttackMode;             //攻击模式
    public UISprite AttackModeBg;           //攻击模式底图
    public UISprite Portrait;               //主角头像
    public UISprite VipButtonBg;            //VIP
    public UILabel lblYuanbao;
    public UILabel lblJinbi;
    public UILabel labelName;
    public UILabel labelLevel;
    public UISprite spriteLevelBg;

    /// <summary>
    /// Hidden in Awake and switched on by UpdateLevelAndName once the unlock level is reached; its
    /// enabled flag keeps that switch from running again.
    /// </summary>
    public AFFrameAnimation SAEffect;
    /// <summary>
    /// One sprite per digit of the combat power, left to right; each sprite name is the digit
    /// character itself.
    /// </summary>
    public List<UISprite> powerSpriteList;

    /// <summary>
    /// Seconds left in the attack-mode warning; above zero means the pulse coroutine is running, so
    /// AttackModePrompt only extends it.
    /// </summary>
    private float AttackModePromptTime = 0;       //攻击模式提示时间

    //战力分析等级要求
    private int SALevel = 0;
    //战力分析开放提示
    private string SANotice = string.Empty;

    /// <summary>
    /// 头像男孩
    /// </summary>
    private Dictionary<int, string> boyJobHeadDic = new Dictionary<int, string>() {
        {100, "MaleSoldiers"},
        {101, "MaleMaster"},
        {102, "MalePriests"}
    };

    /// <summary>
    /// 头像女孩
    /// </summary>
    private Dictionary<int, string> girlJobHeadDic = new Dictionary<int, string>() {
        {100, "FemaleSoldiers"},
        {101, "FemaleMaster"},
        {102, "FemalePriests"}
    };
    /// <summary>
    /// Hides the combat-analysis effect before any refresh runs, so it only appears after
    /// UpdateLevelAndName unlocks it.
    /// </summary>
    void Awake()
    {
        Instance = this;
        SAEffect.enabled = false;
        SAEffect.gameObject.SetActive(false);
    }

	// Use this for initialization
	void Start () {
        // Every listener added here has a matching RemoveListener with the same method in
        // OnDestroy; adding one without the other leaves a handler pointing at a destroyed object.
        AFEngine.MsgDispatch.AddListener(32792, OnHideRolePanelTrue);
        AFEngine.MsgDispatch.AddListener(32793, OnHideRolePanelFalse);
        //会员状态
        AFEngine.MsgDispatch.AddListener(16304, RefreshVIPStatus);
        AFEngine.MsgDispatch.AddListener(13489, RefreshVIPStatus);
        AFEngine.MsgDispatch.AddListener(16266, RefreshVIPStatus);
        //刷新VIP状态按钮
        RefreshVIPStatus();

        // Replaces whatever was assigned to GuideBG in the inspector with the portrait's
        // transform.
        GuideBG = Portrait.transform;
	}
	
	void OnDestroy(){
        AFEngine.MsgDispatch.RemoveListener(32792, OnHideRolePanelTrue);
        AFEngine.MsgDispatch.RemoveListener(32793, OnHideRolePanelFalse);

        AFEngine.MsgDispatch.RemoveListener(16304, RefreshVIPStatus);
        AFEngine.MsgDispatch.RemoveListener(13489, RefreshVIPStatus);
        AFEngine.MsgDispatch.RemoveListener(16266, RefreshVIPStatus);
	}

    void OnEnable()
    {
        // Runs again on every enable, so the unlock level and notice are reloaded each time; until
        // the first download finishes, SALevel stays 0.
        StartCoroutine("CheckLevel");
    }

    public void ClearCritText()
    {
        RisingText[] crits = transform.GetComponentsInChildren<RisingText>();
        foreach (RisingText crit in crits)
        {
            Destroy(crit.gameObject);
        }
    }

    /// <summary>
    /// 打开开服充值页面
    /// </summary>
    public void OpenChongzhiJiemian()
    {
        Global.OpenCloseSound();

        FullShieldWindowMsg fsvm = new FullShieldWindowMsg("开服活动", null, "充值");
        AFUIManager.GetInstance().Open("afmenu", fsvm, null);
    }

    /// <summary>
    /// 显示左上角货币
    /// </summary>
    public void UpdateYuanbaoJinbi()
    {
        // Values above 99999999 are shown as hundred-millions with e plus the remaining
        // ten-thousands with w, and values above 9999 as ten-thousands only; anything under 10000
        // in the remainder is dropped. For example, 123456789 becomes 1e2345w, 56789 becomes 5w,
        // and 9999 stays 9999.
        int data = Global.mInterClient.mMainCharacter.mGameMoney;
        int TempMoney = 0;
        int TempMoney1 = 0;
        if (data > 99999999)
        {
            TempMoney = data / 100000000;
            data = data - (TempMoney * 100000000);
            TempMoney1 = data / 10000;
            lblJinbi.text = TempMoney + "e" + TempMoney1 + "w";
        }
        else if (data > 9999)
        {
            TempMoney1 = data / 10000;
            lblJinbi.text = TempMoney1 + "w";
        }
        else
        {
            lblJinbi.text = data.ToString();
        }
        data = Global.mInterClient.mMainCharacter.mVCoin;
        if (data > 99999999)
        {
            TempMoney = data / 100000000;
            data = data - (TempMoney * 100000000);
            TempMoney1 = data / 10000;
            lblYuanbao.text = TempMoney + "e" + TempMoney1 + "w";
        }
        else if (data > 9999)
        {
            TempMoney1 = data / 10000;
            lblYuanbao.text = TempMoney1 + "w";
        }
        else
        {
            lblYuanbao.text = data.ToString();
        }
    }

	/// <summary>
	/// Distinct from Unity's Start: called from elsewhere to refresh the HUD after 0.5 seconds and
	/// to cancel any running warning pulse, restoring the icon to opaque white.
	/// </summary>
	public void start()
	{
		StartCoroutine(wait()) ;
        // Stopping by name works because AttackModePrompt starts the coroutine with the same
        // string.
        StopCoroutine("AttackModePromptUpdate");
        AttackModePromptTime = 0;
        AttackMode.alpha = 1;
        AttackMode.color = new Color(1, 1, 1);
    }

    public void UpdatePower()
    {
        // For 4052, the first four sprites become 4, 0, 5 and 2, and the rest are hidden; the list
        // must hold at least as many sprites as the value has digits.
        string strCombatpower = Global.mInterClient.mMainCharacter.mAllce.ToString();
        int power = strCombatpower.Length;
        int spriteCount = powerSpriteList.Count;
        for (int i = 0; i < power; i++)
        {
            string str = strCombatpower.Substring(i, 1);
            powerSpriteList[i].spriteName = str;
            powerSpriteList[i].gameObject.SetActive(true);
        }
        for (int i = power; i < spriteCount ; i++)
        {
            powerSpriteList[i].gameObject.SetActive(false);
        }
    }

    public void AttackModePrompt(int SkillID)
    {
        if (Global.mInterClient.mMainCharacter == null || DisplayMap.mTarget == null || DisplayMap.mTarget.AttackTarget == null)
        {
            return;
        }

        if (Global.mInterClient.mMainCharacter.mAttackMode == ATTACK_MODE.MODE_PEACE && DisplayMap.mTarget.AttackTarget.mObjectType == (int)OBJECT_TYPE.OBJ_MONSTER)
        {
            // Only in peace mode against a monster target. The first call starts a 3 second pulse;
            // later calls made while it runs just reset the countdown to 3 rather than starting a
            // second coroutine.
            if (AttackModePromptTime <= 0)
            {
                AttackModePromptTime = 3;
                StartCoroutine("AttackModePromptUpdate");
            }
            else
            {
                AttackModePromptTime = 3;
            }
        }
    }
	
    public void UpdateLevelAndName()
    {
        string level = Global.mInterClient.mMainCharacter.mLevel.ToString();
        labelLevel.text = level;
        labelName.text = Global.mInterClient.mMainCharacter.mName;
        int rebornLevel = Global.mInterClient.mMainCharacter.mRebornLevel;
        spriteLevelBg.gameObject.SetActive(rebornLevel > 0 ? true : false);
        // Rebirth 1, 2, 3, and 4 or more each select their own frame sprite; rebirth 0 hides the
        // frame.
        if (rebornLevel >= 4)
        {
            spriteLevelBg.spriteName = "dengjiq_cheng";
        }
        else if (rebornLevel >= 3)
        {
            spriteLevelBg.spriteName = "dengjiq_jin";
        }
        else if (rebornLevel >= 2)
        {
            spriteLevelBg.spriteName = "dengjiq_zi";
        }
        else if (rebornLevel >= 1)
        {
            spriteLevelBg.spriteName = "dengjiq_lan";
        }
        else
        {
            spriteLevelBg.gameObject.SetActive(false);
        }
        // Combined level is level plus rebirth times 100, so level 80 at rebirth 1 counts as 180.
        // Reaching SALevel switches the effect on once.
        if (!SAEffect.enabled && Global.mInterClient.mMainCharacter.mLevel + Global.mInterClient.mMainCharacter.mRebornLevel * 100 >= SALevel)
        {
            SAEffect.gameObject.SetActive(true);
            SAEffect.enabled = true;
        }
    }

    /// <summary>
    /// Runs half a second after start(). It refreshes the VIP state and portrait, switches the
    /// client to peace attack mode, then updates power, level and name.
    /// </summary>
    IEnumerator wait()
    {
        yield return new WaitForSeconds(0.5f);
        RefreshVIPStatus();
        SetPortrait();
        //默认战斗模式
        Global.mInterClient.ChangeAttackMode(ATTACK_MODE.MODE_PEACE);
        //更新战力
        UpdatePower();
        UpdateLevelAndName();

        //显示名字前面不提取【】
        string myName = Global.mInterClient.mMainCharacter.mName;
        if (myName != null && myName != string.Empty)
        {
            // The lazy match finds the first 【…区】 segment with the shortest content, and only that
            // segment is removed from myName.
            Regex userOldName = new Regex(@"【(.*?)区】");
            Match m = userOldName.Match(myName);
            if (userOldName != null && !string.IsNullOrEmpty(m.Value))
            {
                myName = myName.Replace(m.Value, string.Empty);
            }
        }
    }

    /// <summary>
    /// Tints the icon red, moves its alpha 0.01 per frame between about 0.47 and 0.71 until the
    /// countdown ends, then returns it to opaque white.
    /// </summary>
    IEnumerator AttackModePromptUpdate()//攻击模式提示
    {
        AttackMode.color = new Color(1, 0, 0);
        bool alphaUp = false;
        while (AttackModePromptTime > 0)
        {
            // Dividing by timeScale makes the countdown run in real seconds even when game time is
            // slowed.
            AttackModePromptTime -= Time.deltaTime / Time.timeScale;
            float add = alphaUp ? 0.01f : -0.01f;
            AttackMode.alpha += add;
            if (AttackMode.alpha <= 0.4705882f)
            {
                alphaUp = true;
            }
            else if (AttackMode.alpha >= 0.7058824f)
            {
                // The pulse only ends at the top of a swing; with under 0.2 seconds left, it
                // resets the icon and zeroes the countdown so the loop exits.
                if (AttackModePromptTime < 0.2)
                {
                    AttackModePromptTime = 0;
                    AttackMode.alpha = 1;
                    AttackMode.color = new Color(1, 1, 1);
                }
                else
                {
                    alphaUp = false;
                }
            }

            if (AttackModePromptTime <= 0 && AttackMode.alpha != 1)
            {
                // If time runs out mid-swing, this grants roughly enough frames for alpha to climb
                // back, plus 20 frames when it is still falling, so the loop continues until the
                // reset above. At alpha 0.6 while falling, that is 8 plus 20 frame times.
                AttackModePromptTime = (1 - AttackMode.alpha) / 0.05f * Time.deltaTime;
                if (alphaUp == false)
                {
                    AttackModePromptTime += 20 * Time.deltaTime;
                }
            }
            yield return false;
        }
        yield return false;
    }

    private void OnHideRolePanelTrue(object param)
    {
        SetRolePanelActive(true);
    }

    private void OnHideRolePanelFalse(object param)
    {
        SetRolePanelActive(false);
    }

    /// <summary>
    /// true tweens RolePanel to local y 530 and BuffButton to local x 64; false only tweens
    /// RolePanel back to y 0 and leaves BuffButton where it is.
    /// </summary>
    private void SetRolePanelActive(bool active)
    {
        if (active)
        {
            iTween.MoveTo(RolePanel, iTween.Hash("position", new Vector3(RolePanel.transform.localPosition.x, 530, RolePanel.transform.localPosition.z), "time", 0.7f, "EaseType", iTween.EaseType.easeOutBack, "islocal", true));
            iTween.MoveTo(BuffButton, iTween.Hash("position", new Vector3(64, BuffButton.transform.localPosition.y, BuffButton.transform.localPosition.z), "time", 0.5f, "EaseType", iTween.EaseType.easeInOutBack, "islocal", true));
        }
        else
        {
            iTween.MoveTo(RolePanel, iTween.Hash("position", new Vector3(RolePanel.transform.localPosition.x, 0, RolePanel.transform.localPosition.z), "time", 0.4f, "EaseType", iTween.EaseType.linear, "islocal", true));
        }
    }
    //设置主角头像
    private void SetPortrait()
    {
        // Job ids 100 to 102 are the only keys in both tables, so any other job throws on lookup;
        // a gender other than Boy or Girl leaves the sprite unchanged.
        int gender = Global.mInterClient.mMainCharacter.mGender;
        int job = Global.mInterClient.mMainCharacter.mJob;
        if (gender == (int)GameObGender.Boy)
        {
            Portrait.spriteName = boyJobHeadDic[job];
        }
        else if (gender == (int)GameObGender.Girl)
        {
            Portrait.spriteName = girlJobHeadDic[job];
        }
    }

    //刷新VIP状态按钮的显示
    private void RefreshVIPStatus(object param = null)
    {
        // The optional parameter lets this serve as both a message listener and a direct call; it
        // returns early until the client and main character exist.
        if (Global.mInterClient == null || Global.mInterClient.mMainCharacter == null)
        {
            return;
        }
        bool isVip = VIP.VIPTIME > 0;
        VipButtonBg.spriteName = isVip ? "vip_l_me" : "vip_h_me";
    }

    public void Portrait_Click()
    {
        DownController.Instance.SwitchButtons();
    }

    public void Vip_Click()
    {
        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("VIP福利", null, null), null);
    }

    public void ShowModePanel()
    {
        ClickSound();
        AFUIManager.GetInstance().Open("othermodelpanel", gameObject, transform, null);
    }
    public void TeamClick()
    {
        ClickSound();
        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("组队", null, null), null);
    }

    public void SmallAssistantClick()
    {
        // Uses the same combined level as UpdateLevelAndName; below SALevel it shows the
        // downloaded notice, which stays empty until CheckLevel succeeds.
        if (Global.mInterClient.mMainCharacter.mLevel + Global.mInterClient.mMainCharacter.mRebornLevel * 100 >= SALevel)
        {
            AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("战斗力分析", null, null, "menu_nolist"), null);
        }
        else
        {
            Global.Alert(SANotice);
        }
    }

    /// <summary>
    /// Downloads a text of the form level#notice from the host that Global.GetBestIP returns.
    /// </summary>
    IEnumerator CheckLevel()
    {
        string url = "http://" + Global.GetBestIP() + "/asset/csby/data/json/Detect/openlevel.txt";
        WWW www = new WWW(url);
        yield return www;

        // On a network error, it logs, alerts the player, and leaves SALevel and SANotice
        // unchanged.
        if (www.error != null)
        {
            Debug.Log(www.error + "\nURL = " + url);
            Global.Alert("服务器异常，请联系管理员!");
        }
        else if (!string.IsNullOrEmpty(www.text))
        {
            string[] msg = www.text.Split('#');
            if (msg.Length > 0)
            {
                // For 60#text, SALevel becomes 60 and SANotice becomes text; a first part that is
                // not a number sets SALevel to 0.
                int.TryParse(msg[0], out SALevel);
                if (msg.Length > 1)
                {
                    SANotice = msg[1];
                }
            }
        }
    }

    /// <summary>
    /// 点击音效
    /// </summary>
    public void ClickSound()
    {
        Global.OpenCloseSound();
    }
}
