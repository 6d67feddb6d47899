/*
 * Drives one list cell used for guild, member or applicant rows, filling its labels and forwarding
 * clicks to the GameObject given to Init through SendMessage with a method name. For guild rows it
 * keeps buttonText in step with GuildUtil.IsApplyingGuild(mGuildName). That text is refreshed by
 * message 14257 while the cell is enabled and also by polling in Update.
 */
using System.Collections.Generic;
using UnityEngine;
using AFEngine;

public class guildData : MonoBehaviour
{
    public UILabel buttonText;

    // 工会信息
    public UILabel GUILDNAME;
    public UILabel GUILDNUMB;
    public UILabel GUILDFANRONG;
    public UILabel GUILDHUIZHANG;
    public UILabel GUILDLEVEL;

    // 工会工会成员
    public UILabel MEMBERNAME;
    public UILabel MEMBERLEVEL;
    public UILabel MEMBERGONGXIAN;
    public UILabel MEMBERZHIWEI;
    public UILabel ZUIJINDENGLU;

    // 申请人信息
    public UILabel SHENQINGREN;
    public UILabel DENGJI;
    public UILabel ZHIYE;
    public UILabel XINGBIE;

    public UISprite BG1;
    public UISprite BG2;
    public UISprite TIP;

    [HideInInspector]
    public string mGuildName = string.Empty;

    [HideInInspector]
    public int PAIMING;

    private GameObject mtarget;

    private float updateTime = 0;

    void OnClick()
    {
        otherclick();
    }

    void OnEnable()
    {
        // The listener is added on enable and removed on disable, so a disabled or destroyed cell
        // no longer receives message 14257.
        MsgDispatch.AddListener(14257, OnNotifyApplyGuildChange);
    }

    void OnDisable()
    {
        MsgDispatch.RemoveListener(14257, OnNotifyApplyGuildChange);
    }

    public void Init(GameObject target)
    {
        mtarget = target;
    }

    /// <summary>
    /// Polls every 0.1 s while the button text is empty and every 2 s otherwise; for example, at 60
    /// frames per second an empty label is refreshed on about the seventh frame.
    /// </summary>
    void Update()
    {
        updateTime += Time.deltaTime;
        if (buttonText != null && string.IsNullOrEmpty(buttonText.text) && updateTime > 0.1f)
        {
            updateTime = 0;
            OnNotifyApplyGuildChange();
        }
        else if (updateTime > 2.0f)
        {
            updateTime = 0;
            OnNotifyApplyGuildChange();
        }
    }

    void OnNotifyApplyGuildChange(object param = null)
    {
        if (buttonText == null) return;

        if (GuildUtil.IsApplyingGuild(mGuildName))
        {
            buttonText.text = "已申请";
        }
        else
        {
            buttonText.text = "申请";
        }
    }

    public void SetButtonText(string text)
    {
        buttonText.text = text;
    }

    /// <summary>
    /// Expects nick_name as a string and job and gender as boxed ints. A job other than 100, 101 or
    /// 102 leaves ZHIYE unchanged, and any gender other than 200 gets the second label.
    /// </summary>
    public void SetData(Dictionary<object, object> member)
    {
        SHENQINGREN.text = (string)member["nick_name"];
        DENGJI.text = member["level"].ToString();

        int tempInt = (int)member["job"];

        switch (tempInt)
        {
            case 100:
                ZHIYE.text = "[ff0000]战士[-]";
                break;
            case 101:
                ZHIYE.text = "[00ffff]法师[-]";
                break;
            case 102:
                ZHIYE.text = "[00ff00]道士[-]";
                break;
        }

        int temp = (int)member["gender"];
        XINGBIE.text = temp == 200 ? "男" : "女";

        OnNotifyApplyGuildChange();
    }

    public void JoinReqMSG()
    {
        PlaySound();

        // The action is chosen from the text currently shown, so it follows whatever the last
        // refresh or SetButtonText wrote.
        if (buttonText.text.Equals("申请"))
        {
            mtarget.SendMessage("JoinReq", mGuildName);
        }
        else if (buttonText.text.Equals("已申请"))
        {
            mtarget.SendMessage("Unapply", mGuildName);
        }
    }

    public void ReqOperateMSG()
    {
        PlaySound();
        mtarget.SendMessage("ReqOperate", SHENQINGREN.text);
    }

    public void MemberOperateMSG()
    {
        PlaySound();
        mtarget.SendMessage("MemberOperate", MEMBERNAME.text);
    }

    public void otherclick()
    {
        mtarget.SendMessage("OtherClick");
    }

    public void PlaySound()
    {
        Global.OpenCloseSound();
    }
}
