/*
 * Fills and drives the own-guild panel. MyGuildSetData reads the named guild from the client's
 * list and writes its details, the local title, territory, own donation and notice into the
 * labels. MyGuildResetData refreshes only the donation figures, or shows placeholders when the
 * character has no guild. The buttons play a sound and pass shop, donation, notice and leave
 * requests to the client, checking the local guild title where a role is needed. init must run
 * before the data methods, because they switch the loading object off and Sure uses the guild
 * window.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using InterMsg;
using System;

public class MyGuild : MonoBehaviour
{
    public UILabel mGuildName;
    public UILabel mGuildLevel;
    public UILabel mGuildCommander;
    public UILabel mGuildNumb;
    public UILabel mMap;
    public UILabel mGuildProsperity;
    public UILabel mGuildJob;
    public UILabel mGuildContribution;
    public UILabel mGuildNoticeInput;
    public BoxCollider mGuildNoticeBox;
    public GameObject JuanPanel;
    private GameObject loading;
    /// <summary>
    /// Notice text last loaded by MyGuildSetData. SaveNote puts the input back to it when a save is
    /// refused.
    /// </summary>
    private string mNote;
    /// <summary>
    /// 0 while the donation panel is hidden, 1 while it is shown. Juan flips both together.
    /// </summary>
    private int JuanPanelState;
    /// <summary>
    /// NGUI colour markup wrapped around the member numbers.
    /// </summary>
    private const string NUM_COLOR = "[ffffff]";
    private const string NUM_MAX_COLOR = "[fcf476]";
    private const string COLOR_END = "[-]";
    /// <summary>
    /// Guild window passed to init. Sure uses it to switch to the guild list after leaving and
    /// skips that step when it is null.
    /// </summary>
    private Guild mGuild;
    void Start()
    {
        JuanPanel.SetActive(false);
    }
    public void init(GameObject target, Guild guild)
    {
        loading = target;
        mGuild = guild;
    }
    /// <summary>
    /// Returns without touching any label, or the loading object, when the guild isn't in the
    /// client's list.
    /// </summary>
    public void MyGuildSetData(string guildname)
    {
        if (!Global.mInterClient.mGuildList.ContainsKey(guildname))
        {
            return;
        }
        InterGuild myguild = Global.mInterClient.mGuildList[guildname];
        mGuildName.text = myguild.mName;
        mGuildLevel.text = myguild.mLevel.ToString();
        // Match takes the first 【…区】 tag and Replace drops every copy of it, so a master named
        // with the tag plus Moon shows as Moon. Names without a tag are shown unchanged.
        Regex reg = new Regex(@"【(.*?)区】");
        Match m = reg.Match(myguild.mMasterName);
        mGuildCommander.text = myguild.mMasterName;
        if (reg != null && m.Value != string.Empty)
        {
            mGuildCommander.text = myguild.mMasterName.Replace(m.Value, string.Empty); ;
        }
        m = reg.Match(myguild.mName);
        if (reg != null && m.Value != string.Empty)
        {
            mGuildName.text = myguild.mName.Replace(m.Value, string.Empty); ;
        }
        // Shows current/maximum members, each wrapped in NUM_COLOR markup.
        mGuildNumb.text = NumDecate(myguild) + "/" + NumMaxDecate(myguild);
        mGuildProsperity.text = myguild.mDonation.ToString();
        // Follows the local character's title. Any other title leaves the label as it was.
        switch (Global.mInterClient.mMainCharacter.mGuildTitle)
        {
            case (int)PlayerTitle.Master:
                mGuildJob.text = "会长";
                mGuildJob.color = new Color(1.0f, 150 / 255.0f, 0);
                break;
            case (int)PlayerTitle.Leader:
                mGuildJob.text = "长老";
                mGuildJob.color = new Color(1.0f, 228 / 255.0f, 0);
                break;
            case (int)PlayerTitle.Member:
                mGuildJob.text = "会员";
                mGuildJob.color = new Color(1.0f, 1.0f, 1.0f);
                break;
            default:
                break;
        }
        // Any non-zero IsKingGuild shows the single fixed territory name.
        if (myguild.IsKingGuild == 0)
        {
            mMap.text = "当前公会没有占领的驻地,快去驻地争霸占领吧.";
        }
        else
        {
            mMap.text = "皇城";
        }
        mGuildContribution.text = myguild.mMydonation.ToString();
        mGuildNoticeInput.text = myguild.mNotice;
       
        // Only the master gets an enabled collider, so only the master's notice box receives
        // clicks. SaveNote checks the title again before saving.
        if (Global.mInterClient.mMainCharacter.mGuildTitle != (int)PlayerTitle.Master)
        {
            mGuildNoticeBox.enabled = false ;
        }
        else
        {
            mGuildNoticeBox.enabled = true;
        }
        mNote = myguild.mNotice;
        loading.SetActive(false);
    }
    /// <summary>
    /// Skipped while the title is the request code. If the guild is still listed, prosperity and
    /// own contribution come from the main character's values rather than the guild entry. With no
    /// guild name, every label falls back to a placeholder and loading is hidden.
    /// </summary>
    public void MyGuildResetData(string guildname)
    {
        if (GuildUtil.IsInReqGuild())
        {
            return;
        }
        if (Global.mInterClient.mGuildList.ContainsKey(guildname))
        {
            mGuildProsperity.text = Global.mInterClient.mMainCharacter.GuildDonation.ToString();
            mGuildContribution.text = Global.mInterClient.mMainCharacter.MemberDonation.ToString();
        }
        if (string.IsNullOrEmpty(Global.mInterClient.mMainCharacter.mGuildName))
        {
            mGuildName.text = "未加入公会";
            mGuildLevel.text = "无";
            mGuildCommander.text = "无";
            mGuildNumb.text = "0/40";
            mGuildProsperity.text = "0";
            mGuildJob.text = "无";
            mGuildContribution.text = "0";
            mGuildNoticeInput.text = string.Empty;
            loading.SetActive(false);
        }

    }
    /// <summary>
    /// 公会商店
    /// </summary>
    public void GuildShop()
    {
        PlaySound();
        Global.mInterClient.ReqGuildShop(0);
    }
    /// <summary>
    /// 捐献
    /// </summary>
    public void Juan()
    {
        PlaySound();
        // Each press flips the donation panel between shown and hidden.
        if (JuanPanelState == 0)
        {
            JuanPanel.SetActive(true);
            JuanPanelState = 1;
        }
        else
        {
            JuanPanel.SetActive(false);
            JuanPanelState = 0;
        }
    }
    /// <summary>
    /// 仙币
    /// </summary>
    public void GiveGold()
    {
        PlaySound();
        Global.mInterClient.Donate(2);
    }
    /// <summary>
    /// 钻石10
    /// </summary>
    public void GiveVcion1()
    {
        PlaySound();
        Global.mInterClient.Donate(0);
    }
    /// <summary>
    /// 钻石100
    /// </summary>
    public void GiveVcion2()
    {
        PlaySound();
        Global.mInterClient.Donate(1);
    }
    /// <summary>
    /// 保存公告
    /// </summary>
    public void SaveNote()
    {
        PlaySound();
        // A text over 126 characters, or any edit by a non-master, is refused and the input goes
        // back to mNote. On success the text is sent with an empty second argument; mNote changes
        // only on the next MyGuildSetData.
        if (mGuildNoticeInput.text.Length > 126)
        {
            Global.Alert("公告内容限63字以内,请重新输入");
            mGuildNoticeInput.text = mNote;
            return;
        }
        else
        {
            if (Global.mInterClient.mMainCharacter.mGuildTitle != (int)PlayerTitle.Master)
            {
                Global.Alert("权限不够,无法修改公会公告");
                mGuildNoticeInput.text = mNote;
                return;
            }
            Global.mInterClient.SetGuildInfo(Global.mInterClient.mMainCharacter.mGuildName.ToString(), string.Empty, mGuildNoticeInput.text);
            return;
        }
    }
    public void QuiteGuild()
    {
        PlaySound();
    }
    /// <summary>
    /// Does nothing without a guild name. Master and leader titles only get an alert. Everyone else
    /// leaves through the client, and the window then switches to the guild list if mGuild was set.
    /// </summary>
    public void Sure()
    {
        PlaySound();
        if (string.IsNullOrEmpty(Global.mInterClient.mMainCharacter.mGuildName))
        {
            return;
        }
        if (Global.mInterClient.mMainCharacter.mGuildTitle == (int)PlayerTitle.Master)
        {
            Global.Alert("会长无法退出公会");
        }
        else if (Global.mInterClient.mMainCharacter.mGuildTitle == (int)PlayerTitle.Leader)
        {
            Global.Alert("长老无法直接退出公会");
        }
        else
        {
            Global.mInterClient.LeaveGuild();
            if (mGuild != null)
            {
                mGuild.GuildList_Click();
            }
            Global.Alert("您已退出公会");
        }
    }
    public void Cancel()
    {
        PlaySound();
    }
    public void PlaySound()
    {
        Global.OpenCloseSound();
    }
    /// <summary>
    /// Both counts use NUM_COLOR.
    /// </summary>
    string NumDecate(InterGuild iguild)
    {
        return NUM_COLOR + iguild.mMemberNumber.ToString() + COLOR_END;
    }
    string NumMaxDecate(InterGuild iguild)
    {
        return NUM_COLOR + iguild.Member_Max.ToString() + COLOR_END;
    }
}

/// <summary>
/// Holds four display strings for one player, all set through the constructor.
/// </summary>
public class ReqData
{
    public string Name;
    public string Level;
    public string Job;
    public string Sex;
    public ReqData(string name, string level, string job, string sex)
    {
        Name = name;
        Level = level;
        Job = job;
        Sex = sex;
    }

}
