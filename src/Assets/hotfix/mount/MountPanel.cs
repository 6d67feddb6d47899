/*
 * Main mount screen: shows the mount level and grade, the total mount attributes, the activated
 * mount's name, description and animation, and a ride toggle. It also opens the feeding, grade-up
 * and help windows. Start fills whatever is cached on the main character and sends the INIT talk.
 * The panel stays hidden until the window 45 reply carries the grade, which SetGrade displays
 * before showing the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using InterMsg;
using AFEngine;

public class MountPanel : MonoBehaviour
{
    //动画
    public GameObject objLoading;
    public MountInnerAnimation mountAnimation;
    public tk2dSprite sprite2D;

    //左侧
    public UISprite spriteOperation;    //切换两种类型 "qicheng" “xiama”
    public UILabel labelLevel;          //坐骑等级

    //中间上侧
    public UILabel levelGrade;          //坐骑阶
    public UILabel labelName;           //坐骑名称
    public UILabel labelInfo;           //坐骑简介

    //右侧
    public UILabel upHp;
    public UILabel upMp;
    public UILabel upAC;
    public UILabel upMAC;

    public UILabel downHp;
    public UILabel downMp;
    public UILabel downAC;
    public UILabel downMAC;
    public UILabel downCrit;


    #region Mono
    void Awake()
    {
        MsgDispatch.AddListener((int)EventTypeID.NPC_TALK_WINDOW, OnNpcTalkWindow);
    }

    void OnDestroy()
    {
        MsgDispatch.RemoveListener((int)EventTypeID.NPC_TALK_WINDOW, OnNpcTalkWindow);
    }

    void Start()
    {
        // Without a client nothing is filled and the panel stays as placed.
        if (Global.mInterClient == null)
        {
            return;
        }

        gameObject.SetActive(false);

        MountUtil.TalkLua(((int)MountLuaTalkID.INIT).ToString());    //node100

        MountShowInfo info = Global.mInterClient.mMainCharacter.mMountShowInfo;        //属性
        if (info != null)
        {
            SetUpAttribute(info);
            SetDownAttribute(info);
        }

        MountSystem system = Global.mInterClient.mMainCharacter.mMountSystem;
        if (system != null)
        {
            SetLevel(system.mLevel);
        }

        InterMount activatedMount = Global.mInterClient.mMainCharacter.GetActivatedMount();
        // With no activated mount there is no animation to load, so the loading indicator is
        // hidden at once.
        if (activatedMount != null)																			//激活坐骑
        {
            InterMountDef def = Global.mInterClient.mMountDesp[activatedMount.mMountDefID];

            labelName.text = def.mName;
            labelInfo.text = def.mDesp;
            LoadAnimation(def.mResource_id);
        }
        else
        {
            objLoading.SetActive(false);
        }
        // Without a display target the ride sprite keeps its current name.
        if (DisplayMap.mTarget == null)
        {
            return;
        }
        // The sprite shows the action a click performs: xiama while riding, qicheng otherwise.
        string s = (DisplayMap.mTarget.IsOnMount() ? "xiama" : "qicheng");
        spriteOperation.spriteName = s;
    }

    void OnNpcTalkWindow(object param)
    {
        Dictionary<object, object> _args = (Dictionary<object, object>)param;

        int winID = (int)_args["windowid"];
        if (winID != 45)
        {
            return;
        }
        int targetID = (int)_args["talkid"];
        string messages = (string)_args["msg"];
        // The text before the first '?' must be a plain integer grade.
        string msg = Global.SplitString(messages, '?')[0];

        switch (targetID)
        {
            case (int)MountLuaTalkID.INIT:
                {
                    SetGrade(int.Parse(msg));
                }
                break;
        }
    }
    #endregion

    void SetLevel(int level)
    {
        labelLevel.text = level.ToString();
    }

    //本来可以用COST的返回值复用，但是会不易读懂
    void SetGrade(int grade)
    {
        gameObject.SetActive(true);
        levelGrade.text = grade.ToString();
    }

    private void SetUpAttribute(MountShowInfo info)
    {
        upHp.text = info.mHp.ToString();
        upMp.text = info.mMp.ToString();
        upAC.text = info.mAC + "-" + info.mACMax;
        upMAC.text = info.mMAC + "-" + info.mMACMax;
    }

    private void SetDownAttribute(MountShowInfo info)
    {
        // Percentages are stored in tenths, so mHPPres 150 shows as +15%.
        downHp.text = "+" + (info.mHPPres / 10) + "%";
        downMp.text = "+" + (info.mMPPres / 10) + "%";

        downAC.text = "+" + (info.mACPres / 10) + "%";
        downMAC.text = "+" + (info.mMACPres / 10) + "%";

        // Crit is shown as stored, with no division and no percent sign.
        downCrit.text = "+" + info.mCritRatePres;
    }

    void LoadAnimation(int ID)
    {
        if (ID <= 0)
        {
            return;
        }

        mountAnimation.StartDraw(ID, sprite2D, objLoading);
    }

    public void OnOperation()
    {
        // The sprite flips locally at once, without waiting for any reply.
        string val = (spriteOperation.spriteName.Equals("qicheng") ? "xiama" : "qicheng");
        spriteOperation.spriteName = val;

        // Operation 1 requests mounting when not riding and 2 requests dismounting, both with
        // mount id 0.
        bool wantOpen = (DisplayMap.mTarget.IsOnMount()) ? false : true;
        int mountOperateType = wantOpen ? 1 : 2;

        Global.mInterClient.OperatorMount(mountOperateType, 0);         //骑马命令

        //战戎不要求含有坐骑，为了美化界面用‘骑乘’‘休息’代替
        DisplayMap.mTarget.mMountClose = wantOpen ? false : true;
    }

    public void OnEat()
    {
        // Both menu windows are opened by their title strings.
        Global.OpenAFMenuWindow("坐骑培养");
    }

    public void OnGradeup()
    {
        Global.OpenAFMenuWindow("坐骑进阶");
    }

    public void OnHelpClick()
    {
        string str =
            "1、点击【喂养】按钮后，进入喂养界面，坐骑喂养可以通过材料【喂养】和元宝【喂养50次】进行升级。";
        str += "\n2、点击【进阶】按钮后，进入进阶界面，当坐骑喂养达到一定等级时，消耗相应数量的材料，即可进阶。";
        str += "\n3、点击【骑乘】和【休息】按钮，可以切换人物的骑乘状态。";
        str += "\n4、通过进阶可以获得更多的坐骑外形，可以通过【更换外形】按钮进行更换。";
        str += "\n5、坐骑喂养和进阶所获得的属性将会叠加。";

        PubHelp.Instance.ShowHelp("坐骑玩法", str, 104, "Default", 792, 412);
    }

    public void ClickSound()
    {
        Global.OpenCloseSound();
    }
}
