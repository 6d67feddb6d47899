/*
 * Shows the mount's current grade beside the next one, with attributes, animations and the upgrade
 * cost, and sends the grade-up request. Start hides the panel and sends the GRADE and SHOP_INFO
 * talks. The GRADE reply on window 45 carries an underscore-separated record, which SetInfo
 * parses; it shows the panel again and fills both sides. TryPlayTeXiao keeps the last seen grade
 * in saveGrade, so the effect plays only when a later reply reports a different grade. When Init
 * sets hasGuide, guide steps lead from the grade-up button to the close button.
 */
using System.Collections.Generic;
using UnityEngine;
using InterMsg;
using AFEngine;

public class MountGradeupPanel : CustomBehavior
{
    public GameObject rightContent;
    public GameObject midContent;
    public Transform buttonGradeUp;

    public UILabel labelNameLeft;
    public UILabel labelNameRight;
    public UILabel labelGradeLeft;
    public UILabel labelGradeRight;

    //动画
    public GameObject objLoadingLeft;
    public MountInnerAnimation mountAnimationLeft;
    public tk2dSprite sprite2DLeft;

    public GameObject objLoadingRight;
    public MountInnerAnimation mountAnimationRight;
    public tk2dSprite sprite2DRight;


    public UILabel labelHPLeft;
    public UILabel labelMPLeft;
    public UILabel labelACLeft;
    public UILabel labelMACLeft;

    public UILabel labelHPRight;
    public UILabel labelMPRight;
    public UILabel labelACRight;
    public UILabel labelMACRight;


    public EquipItem costItem;
    public UILabel labelCost;
    public UILabel labelCostTip;
    public UILabel labelCostYuanBao;

    public UIToggle toggleAutoCost;
    public UILabel labelGradeupButton;

    public GameObject objTeXiao;

    /// <summary>
    /// Set only by Init and cleared by CloseGuide; it controls both guide steps.
    /// </summary>
    bool hasGuide = false;

    /// <summary>
    /// -1 means no grade has been seen yet, so the first reply never plays the effect.
    /// </summary>
    int saveGrade = -1;

    public override void Init(object param)
    {
        if (param != null)
        {
            // A non-null param must be a bool.
            this.hasGuide = (bool)param;
        }
    }

    #region Mono

    void Awake()
    {
        MsgDispatch.AddListener((int)EventTypeID.NPC_TALK_WINDOW, OnNpcTalkWindow);
        MsgDispatch.AddListener((int)EventTypeID.NOTIFY_MOUNT_SHOP_DATA, RefreshCanGradeup);
    }

    void OnDestroy()
    {
        MsgDispatch.RemoveListener((int)EventTypeID.NPC_TALK_WINDOW, OnNpcTalkWindow);
        MsgDispatch.RemoveListener((int)EventTypeID.NOTIFY_MOUNT_SHOP_DATA, RefreshCanGradeup);
    }

    void Start()
    {
        // Stays hidden until the GRADE reply arrives and SetInfo shows it, so no unfilled labels
        // appear.
        gameObject.SetActive(false);
        MountUtil.TalkLua(((int)MountLuaTalkID.GRADE).ToString());           //node400
        MountUtil.TalkLua(((int)MountLuaTalkID.SHOP_INFO).ToString());       //node2000
        
        if(hasGuide)
        {
            if (GuideTip.Instance != null)
            {
                GuideTip.Instance.ShowGuide(buttonGradeUp, "yuan", 72, 72, 2, this.gameObject,
                    "OnGradeup", null, "点击升阶", 99, 0, true);
            }
        }
           
    }
  
    void Test()
    {
        costItem.Init();
        costItem.SetEquipInfo(19065);

        labelCost.text = "[ff0000]20[-]/12";
        labelCostTip.text = "[ff0000]【坐骑经验丹】[-][E1D2B0]不足时\n自动消耗[-]";
        labelCostYuanBao.text = "200 [E1D2B0]提升[-]";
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
        // Only the text before the first '?' is used.
        string msg = Global.SplitString(messages, '?')[0];

        switch (targetID)
        {
            case (int)MountLuaTalkID.GRADE:
                {
                    SetInfo(msg);
                    RefreshCanGradeup();
                }
                break;
        }
    }
    #endregion


    void RefreshCanGradeup(object param = null)
    {
        if (!Global.mInterClient.mMainCharacter.mMountShopInfoDic.ContainsKey(0))
        {
            return;
        }

        if(MountUtil.CanGradeup(Global.mInterClient.mMainCharacter.mMountShopInfoDic[0]))
        {
        }
    }

    void SetInfo(string info)
    {
        gameObject.SetActive(true);

        // Expected fields are grade_leftID_rightID_costItemID_needNumber_needYuanBao. For example,
        // 3_11_12_500_10_200 shows def 11 at grade 3, def 12 at grade 4, and a cost of 10 of item
        // 500 or 200 yuanbao.
        string[] ret = Global.SplitString(info, '_');

        int grade = int.Parse(ret[0]);
        TryPlayTeXiao(grade);

        int leftID = int.Parse(ret[1]);
        int rightID = int.Parse(ret[2]);

        int leftGrade = grade;

        SetLeftInfo(leftID, leftGrade);

        // A right id of 0 means there is no next grade: the comparison and cost are hidden, and
        // only the first three fields are read.
        if (rightID == 0)
        {
            rightContent.SetActive(false);
            midContent.SetActive(false);

            HideCost();
        }
        else
        {
            int rightGrade = grade + 1;
            SetRightInfo(rightID, rightGrade);

            int costItemTypeID = int.Parse(ret[3]);
            int needNumber = int.Parse(ret[4]);
            int needYuanBao = int.Parse(ret[5]);

            SetCost(costItemTypeID, needNumber, needYuanBao);
        }

    }

    void TryPlayTeXiao(int grade)
    {
        if(saveGrade == -1)
        {
            saveGrade = grade;
            return;
        }

        if(grade == saveGrade)
        {
            return;
        }

        saveGrade = grade;

        // Turned off first so that activating again restarts the effect when it is already
        // showing.
        if (objTeXiao.activeSelf)
        {
            objTeXiao.SetActive(false);
        }

        objTeXiao.SetActive(true);

        // Invoke finds the method by name, so HideTeXiao must keep that name; the effect hides 1.5
        // seconds later.
        Invoke("HideTeXiao", 1.5f);
    }

    void HideTeXiao()
    {
        objTeXiao.SetActive(false);
    }

    void HideCost()
    {
        // Init runs before hiding so the slot keeps no previous item.
        costItem.Init();
        costItem.gameObject.SetActive(false);
        labelCost.gameObject.SetActive(false);
        labelCostTip.gameObject.SetActive(false);
        labelCostYuanBao.gameObject.SetActive(false);
    }

    void SetCost(int itemTypeID, int needNumber, int needYuanBao)
    {
        costItem.gameObject.SetActive(true);
        costItem.Init();
        costItem.SetEquipInfo(itemTypeID);

        // ShowItemNum writes the owned count against the required number into labelCost.
        int count = MountUtil.CountItemNumber(itemTypeID);
        MountUtil.ShowItemNum(count, needNumber, labelCost);

        // OnGetItemDesp fills in the tip text once the item description is delivered.
        EquipUtil.GetDesp(itemTypeID, OnGetItemDesp);

        labelCostYuanBao.text = needYuanBao + "[E1D2B0]提升[-]";
    }

    void OnGetItemDesp(InterItemDef itemDef, object param)
    {
        labelCostTip.text = "[ff0000]【" + itemDef.mName + "】[-][E1D2B0]不足时\n自动消耗[-]";
    }

    void SetLeftInfo(int ID, int grade)
    {
        labelGradeLeft.text = grade.ToString();

        InterMountDef def = Global.mInterClient.mMountDesp[ID];
        labelNameLeft.text = def.mName;

        labelHPLeft.text = def.mAdd_hp.ToString();
        labelMPLeft.text = def.mAdd_mp.ToString();

        // Flat ranges only; unlike the appearance panel, this panel shows no percentage bonuses.
        labelACLeft.text = def.mAdd_ac + "-" + def.mAdd_acmax;
        labelMACLeft.text = def.mAdd_mac + "-" + def.mAdd_macmax;

        LoadAnimationImpl(mountAnimationLeft, sprite2DLeft, def.mResource_id, objLoadingLeft);
    }

    void SetRightInfo(int ID, int grade)
    {
        labelGradeRight.text = grade.ToString();

        InterMountDef def = Global.mInterClient.mMountDesp[ID];
        labelNameRight.text = def.mName;

        labelHPRight.text = def.mAdd_hp.ToString();
        labelMPRight.text = def.mAdd_mp.ToString();

        labelACRight.text = def.mAdd_ac + "-" + def.mAdd_acmax;
        labelMACRight.text = def.mAdd_mac + "-" + def.mAdd_macmax;

        LoadAnimationImpl(mountAnimationRight, sprite2DRight, def.mResource_id, objLoadingRight);
    }

    void LoadAnimationImpl(MountInnerAnimation animation, tk2dSprite sprite2D, int ID, GameObject objLoading)
    {
        // A resource id of zero or below leaves that side's animation untouched.
        if (ID <= 0)
        {
            return;
        }

        animation.StartDraw(ID, sprite2D, objLoading);
    }

    

    public void OnGradeup()
    {
        // While guiding, the next guide step points at the window's close button and names
        // CloseGuide on this object.
        if(hasGuide)
        {
            if (GuideTip.Instance != null)
            {
                GuideTip.Instance.ShowGuide(AfWindowMgr.Instance.GetCloseTransform(), "yuan", 72, 72, 2, this.gameObject,
                    "CloseGuide", null, "点击关闭", 99, 0, true);
            }
        }

        // The toggle's value at the moment of the click selects which grade-up talk is sent.
        if (toggleAutoCost.value)
        {
            MountUtil.TalkLua(((int)MountLuaTalkID.GRADEUP_AUTO_CHARGE).ToString()); 
        }
        else
        {
            MountUtil.TalkLua(((int)MountLuaTalkID.GRADEUP).ToString());
        }
    }

    void CloseGuide()
    {
        // Cleared first so that later grade-up clicks no longer show guide steps.
        hasGuide = false;

        if (GuideTip.Instance != null)
        {
            GuideTip.Instance.CloseGuide(true);
        }
    }
}
