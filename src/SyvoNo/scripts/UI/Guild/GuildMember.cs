/*
 * Builds and manages the guild member list. SetMemberData copies the named guild's raw member
 * dictionaries from the shared client into arr, sorted by title. ReGrid then turns arr into one
 * prefab row per member under MemberList. The column sorts and MemberSearch redraw from that same
 * arr, so arr is the source for every redraw. Selecting a row opens an operation panel and stores
 * the target in MemberName, which every later action reads. Promotion, demotion, hand-over and
 * removal check the local character's guild title, call the client, clear the rows and then
 * request the member list again after a short delay.
 */
using UnityEngine;
using System.Collections;
using InterMsg;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class GuildMember : MonoBehaviour
{
    public GameObject MemberOperationPanel;
    public GameObject ChuanWeiPanel;
    public UILabel chuanweiname;
    public GameObject MemberList;
    public GameObject MemberListPref;
    public UIScrollBar mScrollBar;
    public GameObject appellation;
    /// <summary>
    /// Set through Init. ReGrid and MemberSearch switch it on and off, so Init must run before any
    /// rebuild or those calls hit a null reference.
    /// </summary>
    private GameObject loading;
    /// <summary>
    /// Confirmation text for handing over a title. MemberOperate builds it and chuanwei shows it in
    /// the confirm dialog.
    /// </summary>
    private string chuanweitext;
    /// <summary>
    /// 0 while the operation panel is closed, 1 while it is open for MemberName. OtherClick puts it
    /// back to 0.
    /// </summary>
    private int MemberOperationStat;
    /// <summary>
    /// Target of the last opened panel. It is kept after the panel closes, so the action buttons
    /// still know whom they act on.
    /// </summary>
    private string MemberName;
    private List<MemberType> arr = new List<MemberType>();
    /// <summary>
    /// Sort direction toggles for the name, level and donation columns. A value of 1 means the next
    /// click sorts descending and 0 means ascending. Each starts at 1, so the first click on a
    /// column gives a descending list.
    /// </summary>
    private int namecom = 1;
    private int levelcom = 1;
    private int gongcom = 1;
    void Start()
    {
        MemberOperationPanel.SetActive(false);
        ChuanWeiPanel.SetActive(false);
        appellation.SetActive(false);
    }

    public void Init(GameObject target)
    {
        loading = target;
    }
    /// <summary>
    /// Does nothing while the local title is the request code or the guild is missing from the
    /// client's list. If mRealMembers is null, arr and the existing rows stay as they were.
    /// </summary>
    public void SetMemberData(string guildname)
    {
        if (GuildUtil.IsInReqGuild())
        {
            return;
        }
        if (Global.mInterClient.mGuildList.ContainsKey(guildname))
        {
            InterGuild guild = Global.mInterClient.mGuildList[guildname];
            Dictionary<object, object> realMembers = guild.mRealMembers;
            if (realMembers != null)
            {
                // Cleared before the refill so that repeated calls don't add members twice.
                arr.Clear();
                foreach (Dictionary<object, object> member in realMembers.Values)
                {
                    // lasttime holds Unix seconds. Multiplying by 10,000,000 gives .NET ticks, and
                    // adding 621355968000000000 (the tick count of the Unix epoch) gives an
                    // absolute tick value. For example, 86400 lands exactly one day after the
                    // epoch. No time-zone conversion is applied. Each (int) cast unboxes, so a
                    // field stored as any other boxed type throws InvalidCastException.
                    long time = (int)member["lasttime"] * 10000000L + 621355968000000000L;
                    DateTime zuijin = new DateTime(time);
                    // The yyyy/MM/dd format keeps text order equal to date order, which lets the
                    // Zuijin comparers sort it as a string.
                    MemberType type = new MemberType((string)member["nick_name"], (int)member["level"], (int)member["donation"], (int)member["title"], zuijin.ToString("yyyy/MM/dd"), (int)member["rebornlevel"]);
                    arr.Add(type);
                }
                // The first display is in title order, highest code first.
                zhiwei_paixu();
            }
        }
    }
    //清空MemberList
    void ClearMemberData()
    {
        // Destroy only takes effect at the end of the frame, so the old rows are still children
        // when Reposition runs below. Callers therefore delay their rebuild with Invoke.
        foreach (Transform trans in MemberList.transform)
        {
            Destroy(trans.gameObject);
        }
        MemberList.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// From 1 it sorts descending and sets 0; from 0 it sorts ascending and sets 1. Three clicks
    /// therefore give descending, ascending, then descending. Any other value sorts nothing but
    /// still redraws.
    /// </summary>
    void name_paixu()
    {
        switch (namecom)
        {
            case 0:
                namecom = 1;
                arr.Sort(new MemberComparerUp(MemberComparerUp.ComparerType.Name));
                break;
            case 1:
                namecom = 0;
                arr.Sort(new MemberComparerDown(MemberComparerDown.ComparerType.Name));
                break;
            default:
                break;
        }
        ClearMemberData();
        // The 0.01 s delay lets the destroyed rows go before ReGrid adds the new ones.
        Invoke("ReGrid", 0.01f);
    }
    /// <summary>
    /// Same toggle as name_paixu, applied to Level through levelcom.
    /// </summary>
    void dengji_paixu()
    {
        switch (levelcom)
        {
            case 0:
                levelcom = 1;
                arr.Sort(new MemberComparerUp(MemberComparerUp.ComparerType.Level));
                break;
            case 1:
                levelcom = 0;
                arr.Sort(new MemberComparerDown(MemberComparerDown.ComparerType.Level));
                break;
            default:
                break;
        }
        ClearMemberData();
        Invoke("ReGrid", 0.01f);
    }
    /// <summary>
    /// Same toggle as name_paixu, applied to the donation value through gongcom.
    /// </summary>
    void gongxian_paixu()
    {
        switch (gongcom)
        {
            case 0:
                gongcom = 1;
                arr.Sort(new MemberComparerUp(MemberComparerUp.ComparerType.Gongxian));
                break;
            case 1:
                gongcom = 0;
                arr.Sort(new MemberComparerDown(MemberComparerDown.ComparerType.Gongxian));
                break;
            default:
                break;
        }
        ClearMemberData();
        Invoke("ReGrid", 0.01f);
    }
    /// <summary>
    /// No toggle: always descending by Zhiwei, so codes 1000, 200 and 102 come out in that order.
    /// </summary>
    void zhiwei_paixu()
    {
        arr.Sort(new MemberComparerDown(MemberComparerDown.ComparerType.Zhiwei));
        ClearMemberData();
        Invoke("ReGrid", 0.01f);
    }

    /// <summary>
    /// Creates one row per arr entry in its current order. It fills the row's labels, hands this
    /// object to the row through Init, and lays out the grid once every row exists.
    /// </summary>
    public void ReGrid()
    {
        loading.SetActive(true);
        foreach (MemberType member in arr)
        {
            GameObject parentGO = (GameObject)Instantiate(MemberListPref);
            parentGO.transform.parent = MemberList.transform;
            parentGO.transform.localScale = Vector3.one;
            parentGO.transform.localPosition = new Vector3(parentGO.transform.localPosition.x, parentGO.transform.localPosition.y, -1);
            guildData parentdata = parentGO.GetComponent<guildData>();
            parentdata.Init(gameObject);
            parentdata.MEMBERNAME.text = member.Name;
            parentdata.MEMBERLEVEL.text = member.Level.ToString();
            string rlevel = string.Empty;
            // A reborn level of 0 adds nothing. Otherwise the level text gets a suffix in NGUI
            // colour markup; for example, level 80 with RebornLevel 2 shows 80 followed by the
            // coloured tag holding 2.
            if (member.RebornLevel != 0)
            {
                rlevel = " [f1cc00][" + member.RebornLevel.ToString() + "转][-]";
            }
            parentdata.MEMBERLEVEL.text += rlevel;
            parentdata.MEMBERGONGXIAN.text = member.Gongxian.ToString();
            // Only codes 1000, 200 and 102 set a title text and colour. Any other Zhiwei leaves
            // the prefab's default label.
            switch (member.Zhiwei)
            {
                case 1000:
                    parentdata.MEMBERZHIWEI.text = "会长";
                    parentdata.MEMBERZHIWEI.color = new Color(1.0f, 150 / 255.0f, 0);
                    break;
                case 200:
                    parentdata.MEMBERZHIWEI.text = "长老";
                    parentdata.MEMBERZHIWEI.color = new Color(1.0f, 228 / 255.0f, 0);
                    break;
                case 102:
                    parentdata.MEMBERZHIWEI.text = "会员";
                    parentdata.MEMBERZHIWEI.color = new Color(1.0f, 1.0f, 1.0f);
                    break;
                default:
                    break;
            }
            parentdata.ZUIJINDENGLU.text = member.Zuijin;
        }
        MemberList.GetComponent<UIGrid>().Reposition();
        loading.SetActive(false);
    }

    /// <summary>
    /// Filters into a temporary list and leaves arr unchanged, so a later sort still covers every
    /// member. Only names that contain the 【…区】 tag can match. The tag is stripped and the rest is
    /// checked with an ordinal, case-sensitive Contains, so an empty temp matches every tagged
    /// name.
    /// </summary>
    public void MemberSearch(string temp)
    {
        ClearMemberData();
        List<MemberType> taemplist = new List<MemberType>();
        foreach (MemberType type in arr)
        {
            Regex reg = new Regex(@"【(.*?)区】");
            Match m = reg.Match(type.Name);
            if (reg != null && m.Value != string.Empty)
            {
                // Match found the first tag; Replace removes every copy of that exact text,
                // leaving only the bare name.
                string ReName = type.Name.Replace(m.Value, string.Empty);
                if (ReName.Contains(temp))
                {
                    taemplist.Add(type);
                }
            }
        }
        loading.SetActive(true);
        // Rows are filled the same way as in ReGrid, but from taemplist instead of arr.
        for (int i = 0; i < taemplist.Count; i++)
        {
            GameObject parentGO = (GameObject)Instantiate(MemberListPref);
            parentGO.transform.parent = MemberList.transform;
            parentGO.transform.localScale = Vector3.one;
            parentGO.transform.localPosition = new Vector3(parentGO.transform.localPosition.x, parentGO.transform.localPosition.y, -1);
            guildData parentdata = parentGO.GetComponent<guildData>();
            parentdata.Init(gameObject);
            parentdata.MEMBERNAME.text = taemplist[i].Name;
            parentdata.MEMBERLEVEL.text = taemplist[i].Level.ToString();
            string rlevel = string.Empty;
            if (taemplist[i].RebornLevel != 0)
            {
                rlevel = " [f1cc00][" + taemplist[i].RebornLevel.ToString() + "转][-]";
            }
            parentdata.MEMBERLEVEL.text += rlevel;
            parentdata.MEMBERGONGXIAN.text = taemplist[i].Gongxian.ToString();
            switch (taemplist[i].Zhiwei)
            {
                case 1000:
                    parentdata.MEMBERZHIWEI.text = "会长";
                    parentdata.MEMBERZHIWEI.color = new Color(1.0f, 150 / 255.0f, 0);
                    break;
                case 200:
                    parentdata.MEMBERZHIWEI.text = "长老";
                    parentdata.MEMBERZHIWEI.color = new Color(1.0f, 228 / 255.0f, 0);
                    break;
                case 102:
                    parentdata.MEMBERZHIWEI.text = "会员";
                    parentdata.MEMBERZHIWEI.color = new Color(1.0f, 1.0f, 1.0f);
                    break;
                default:
                    break;
            }
            parentdata.ZUIJINDENGLU.text = taemplist[i].Zuijin;
        }
        loading.SetActive(false);
        // Delayed so the rows destroyed at the start are gone before the grid is laid out again.
        Invoke("Reposition", 0.01f);
    }

    /// <summary>
    /// Lays out the grid, moves the scroll bar to 0 and sets the list's position, clip offset and
    /// clip region to fixed values, so a filtered list starts from its first row.
    /// </summary>
    void Reposition()
    {
        MemberList.GetComponent<UIGrid>().Reposition();
        mScrollBar.value = 0;
        MemberList.transform.localPosition = new Vector3(0, 122, -1);
        UIPanel panel = MemberList.GetComponent<UIPanel>();
        panel.clipOffset = Vector2.zero;
        panel.baseClipRegion = new Vector4(0,-160,1046,394);
    }
    /// <summary>
    /// The hand-over text is rebuilt only when the name carries the tag and the local title is
    /// Master or Leader. Otherwise chuanweitext keeps its earlier value.
    /// </summary>
    void MemberOperate(string name)
    {
        chuanweiname.text = name;
        Regex reg = new Regex(@"【(.*?)区】");
        Match m = reg.Match(name);
        if (reg != null && m.Value != string.Empty)
        {
            if (Global.mInterClient.mMainCharacter.mGuildTitle == (int)PlayerTitle.Master)
            {
                chuanweitext = "你确定将 [ff9600]会长[-] 职位传给 [f1ecbd]" + name.Replace(m.Value, string.Empty) + "[-] 吗?";
            }
            if (Global.mInterClient.mMainCharacter.mGuildTitle == (int)PlayerTitle.Leader)
            {
                chuanweitext = "你确定将 [fefe33]长老[-] 职位传给 [f1ecbd]" + name.Replace(m.Value, string.Empty) + "[-] 吗?";
            }
        }
        // With the panel closed, clicking another member opens it. With the panel open, any click
        // closes it first; a different member then reopens it for that name, while the same member
        // leaves it closed. For example, clicking A opens the panel, A again closes it, then B
        // opens it for B. Selecting oneself only shows an alert.
        if (MemberOperationStat == 0)
        {
            if (name != Global.mInterClient.mMainCharacter.mName)
            {
                MemberOperationPanel.SetActive(true);
                MemberOperationStat = 1;
                MemberName = name;
            }
            else
            {
                Global.Alert("无法对自己进行操作");
            }
        }
        else
        {
            OtherClick();
            if (name == Global.mInterClient.mMainCharacter.mName)
            {
                Global.Alert("无法对自己进行操作");
            }
            else
            {
                if (MemberName != name)
                {
                    MemberOperationPanel.SetActive(true);
                    MemberOperationStat = 1;
                    MemberName = name;
                }
            }
        }
    }
    //私聊
    public void siliao()
    {
        // Each action plays the sound and closes the panel through OtherClick first. MemberName
        // survives that reset, so it still names the target.
        PlaySound();
        OtherClick();
        OtherCharacterOption.Whisper(MemberName);
    }
    //查看
    public void chakan()
    {
        PlaySound();
        OtherClick();
        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("角色信息", "属性", MemberName), null);
    }
    //加好友
    public void jiahaoyou()
    {
        PlaySound();
        OtherClick();
        AFEngine.MsgDispatch.SendMsg(32804, MemberName);
    }
    //邀请
    public void yaoqing()
    {
        PlaySound();
        OtherClick();
        // A missing group key counts as allowed; only a stored 0 blocks the invite.
        if (PlayerPrefs.HasKey("group") && PlayerPrefs.GetInt("group") == 0)
        {
            Global.Alert("已关闭组队,请前往队伍界面勾选允许组队");
        }
        else
        {
            Global.mInterClient.FastTeam(MemberName);
        }
    }
    //提升
    public void tisheng()
    {
        PlaySound();
        OtherClick();
        // Only the master may promote. Title code 1 is sent for MemberName, then the rows are
        // cleared and the member list is requested again after 0.01 s.
        if (Global.mInterClient.mMainCharacter.mGuildTitle == (int)PlayerTitle.Master)
        {
            Global.mInterClient.ChangeGuildMemberTitle(Global.mInterClient.mMainCharacter.mGuildName, MemberName, 1);
            ClearMemberData();
            Invoke("reqlistguild", 0.01f);
        }
        else
        {
            Global.Alert("权限不够,无法进行此项操作");
        }
    }
    //降低
    public void jiangdi()
    {
        PlaySound();
        OtherClick();
        // The master may demote anyone. A leader may demote only a member whose Zhiwei is below
        // their own title code. The lookup starts from the Master code, so a name missing from arr
        // is treated as the master.
        if (Global.mInterClient.mMainCharacter.mGuildTitle == (int)PlayerTitle.Master)
        {
            Global.mInterClient.ChangeGuildMemberTitle(Global.mInterClient.mMainCharacter.mGuildName, MemberName, 0);
            ClearMemberData();
            Invoke("reqlistguild", 0.01f);
        }
        else if (Global.mInterClient.mMainCharacter.mGuildTitle == (int)PlayerTitle.Leader)
        {
            int zhiwei = (int)PlayerTitle.Master;
            foreach (MemberType type in arr)
            {
                if (type.Name == MemberName)
                {
                    zhiwei = type.Zhiwei;
                    break;
                }
            }
            if (Global.mInterClient.mMainCharacter.mGuildTitle > zhiwei)
            {
                Global.mInterClient.ChangeGuildMemberTitle(Global.mInterClient.mMainCharacter.mGuildName, MemberName, 0);
                ClearMemberData();
                Invoke("reqlistguild", 0.01f);
            }
            else
            {
                Global.Alert("权限不够,无法进行此项操作");
            }
        }
        else
        {
            Global.Alert("权限不够,无法进行此项操作");
        }
    }
    //传位
    public void chuanwei()
    {
        PlaySound();
        OtherClick();
        // Masters always get the confirm dialog. Leaders get it only for a member with a lower
        // Zhiwei, found by the same lookup as in jiangdi. The dialog goes through the message
        // dispatcher with queding as its callback, and the early returns skip the closing alert.
        if (Global.mInterClient.mMainCharacter.mGuildTitle == (int)PlayerTitle.Master)
        {
            ConfirmWindowParam wp;
            wp = new ConfirmWindowParam();
            wp.text = chuanweitext;
            wp.clickbutton = new ConfirmWindow.OKorCancle(queding);
            AFEngine.MsgDispatch.SendMsg(32879, wp);
            return;
        }
        else
        {
            if (Global.mInterClient.mMainCharacter.mGuildTitle == (int)PlayerTitle.Leader)
            {
                int zhiwei = (int)PlayerTitle.Master;
                foreach (MemberType type in arr)
                {
                    if (type.Name.Equals(MemberName))
                    {
                        zhiwei = type.Zhiwei;
                        break;
                    }
                }
                if (Global.mInterClient.mMainCharacter.mGuildTitle > zhiwei)
                {
                    ConfirmWindowParam wp;
                    wp = new ConfirmWindowParam();
                    wp.text = chuanweitext;
                    wp.clickbutton = new ConfirmWindow.OKorCancle(queding);
                    AFEngine.MsgDispatch.SendMsg(32879, wp);
                    return;
                }
            }
        }
        Global.Alert("权限不够,无法进行此项操作");
    }

    /// <summary>
    /// On confirm, sends the local character's own title code as MemberName's new title, then
    /// refreshes the list. Cancelling returns at once.
    /// </summary>
    public void queding(bool choose)
    {
        if (!choose)
        {
            return;
        }
        PlaySound();
        if (Global.mInterClient.mMainCharacter.mGuildTitle == (int)PlayerTitle.Master)
        {
            Global.mInterClient.ChangeGuildMemberTitle(Global.mInterClient.mMainCharacter.mGuildName, MemberName, (int)PlayerTitle.Master);
            ClearMemberData();
            Invoke("reqlistguild", 0.01f);
        }
        if (Global.mInterClient.mMainCharacter.mGuildTitle == (int)PlayerTitle.Leader)
        {
            Global.mInterClient.ChangeGuildMemberTitle(Global.mInterClient.mMainCharacter.mGuildName, MemberName, (int)PlayerTitle.Leader);
            ClearMemberData();
            Invoke("reqlistguild", 0.01f);
        }
        ChuanWeiPanel.SetActive(false);
    }

    public void quxiao()
    {
        PlaySound();
        ChuanWeiPanel.SetActive(false);
    }

    /// <summary>
    /// Master only. Sends title 0 for MemberName, the same request jiangdi makes for a master, then
    /// refreshes the list.
    /// </summary>
    public void tichu()
    {
        PlaySound();
        OtherClick();
        if (Global.mInterClient.mMainCharacter.mGuildTitle == (int)PlayerTitle.Master)
        {
            Global.mInterClient.ChangeGuildMemberTitle(Global.mInterClient.mMainCharacter.mGuildName, MemberName, 0);
            ClearMemberData();
            Invoke("reqlistguild", 0.01f);
        }
        else
        {
            Global.Alert("权限不够,无法进行此项操作");
        }
    }
    /// <summary>
    /// Requests the local guild's member list again. It is invoked with a delay after promotion,
    /// demotion, hand-over and removal.
    /// </summary>
    void reqlistguild()
    {
        Global.mInterClient.ListGuildMember(Global.mInterClient.mMainCharacter.mGuildName, 101);
    }
    /// <summary>
    /// Resetting MemberOperationStat here means the next row click opens the panel again.
    /// </summary>
    void OtherClick()
    {
        appellation.SetActive(false);
        MemberOperationPanel.SetActive(false);
        MemberOperationStat = 0;
    }
    void PlaySound()
    {
        Global.OpenCloseSound();
    }

    /// <summary>
    /// Masters and leaders can open the appellation panel, but TryChangeGuildMemberTitle sends the
    /// chosen appellation only for the master.
    /// </summary>
    public void OnSetAppellationClick()
    {
        PlaySound();
        OtherClick();
        if (Global.mInterClient.mMainCharacter.mGuildTitle == (int)PlayerTitle.Master || Global.mInterClient.mMainCharacter.mGuildTitle == (int)PlayerTitle.Leader)
        {
            appellation.SetActive(true);
        }
        else
        {
             Global.Alert("权限不够,无法进行此项操作");
        }
    }

    /// <summary>
    /// Each appellation button passes its NameTitle value as the title code for MemberName.
    /// </summary>
    void OnLordWifeClick()
    {
        PlaySound();
        OtherClick();
        TryChangeGuildMemberTitle((int)NameTitle.nt_LordWife);
    }

    void OnLeftHufaClick()
    {
        PlaySound();
        OtherClick();
        TryChangeGuildMemberTitle((int)NameTitle.nt_LeftHufa);
    }
    void OnRightHufaClick()
    {
        PlaySound();
        OtherClick();
        TryChangeGuildMemberTitle((int)NameTitle.nt_RightHufa);
    }
    void OnGeneralClick()
    {
        PlaySound();
        OtherClick();
        TryChangeGuildMemberTitle((int)NameTitle.nt_general);
    }
    void OnMarshalClick()
    {
        PlaySound();
        OtherClick();
        TryChangeGuildMemberTitle((int)NameTitle.nt_Marshal);
    }

    /// <summary>
    /// Unlike the other title changes, this neither clears nor requests the list again.
    /// </summary>
    void TryChangeGuildMemberTitle(int dir)
    {
        if (Global.mInterClient.mMainCharacter.mGuildTitle == (int)PlayerTitle.Master)
        {
            Global.mInterClient.ChangeGuildMemberTitle(Global.mInterClient.mMainCharacter.mGuildName, MemberName, dir);
        }
        else
        {
            Global.Alert("权限不够,无法进行此项操作");
        }
    }
}
/// <summary>
/// One member row as copied from the client's dictionaries in SetMemberData. All fields are set
/// once, through the constructor.
/// </summary>
public class MemberType
{
    public string Name;
    public int Level;
    public int Gongxian;
    public int Zhiwei;
    public string Zuijin;
    public int RebornLevel;
    public MemberType(string name, int level, int gongxian, int zhiwei, string zuijin,int rebornlevel)
    {
        Name = name;
        Level = level;
        Gongxian = gongxian;
        Zhiwei = zhiwei;
        Zuijin = zuijin;
        RebornLevel = rebornlevel;
    }

}

/// <summary>
/// Ascending comparer on the chosen field. Name is the default case, so any value not listed sorts
/// by name. Name and Zuijin use culture-sensitive string comparison.
/// </summary>
public class MemberComparerUp : IComparer<MemberType>
{
    public enum ComparerType { Name, Level, Gongxian, Zhiwei, Zuijin }
    private ComparerType type;

    public MemberComparerUp(ComparerType type)
    {
        this.type = type;
    }

    public int Compare(MemberType x, MemberType y)
    {
        switch (type)
        {
            case ComparerType.Level:
                return x.Level.CompareTo(y.Level);
            case ComparerType.Gongxian:
                return x.Gongxian.CompareTo(y.Gongxian);
            case ComparerType.Zhiwei:
                return x.Zhiwei.CompareTo(y.Zhiwei);
            case ComparerType.Zuijin:
                return x.Zuijin.CompareTo(y.Zuijin);
            default:
                return x.Name.CompareTo(y.Name);
        }
    }
}

/// <summary>
/// Descending counterpart that swaps the arguments; for example, levels 10 and 20 sort as 20 then
/// 10. Its ComparerType is a separate enum from MemberComparerUp's.
/// </summary>
public class MemberComparerDown : IComparer<MemberType>
{
    public enum ComparerType { Name, Level, Gongxian, Zhiwei, Zuijin }
    private ComparerType type;

    public MemberComparerDown(ComparerType type)
    {
        this.type = type;
    }

    public int Compare(MemberType x, MemberType y)
    {
        switch (type)
        {
            case ComparerType.Level:
                return y.Level.CompareTo(x.Level);
            case ComparerType.Gongxian:
                return y.Gongxian.CompareTo(x.Gongxian);
            case ComparerType.Zhiwei:
                return y.Zhiwei.CompareTo(x.Zhiwei);
            case ComparerType.Zuijin:
                return y.Zuijin.CompareTo(x.Zuijin);
            default:
                return y.Name.CompareTo(x.Name);
        }
    }
}
