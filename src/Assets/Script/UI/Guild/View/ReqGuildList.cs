/*
 * Lists the pending join applications for one guild as a grid of cells, and lets a player with
 * guild title 1000 or 200 approve or reject them. ReqSetData clears the grid and, after a short
 * delay, SetData builds one cell per entry in the guild's entering-members table. It also keeps a
 * text snapshot in arr, which ReqSearch filters and rebuilds from. Cells call ReqOperate and
 * OtherClick by message name, and the applicant chosen in ReqOperate is stored in ReqName for
 * TongGuo and JuJue to act on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using InterMsg;
using System.Text.RegularExpressions;

public class ReqGuildList : MonoBehaviour
{
    public GameObject ReqOperationPanel;
    public GameObject ReqList;
    public GameObject ReqListPref;
    public UIScrollBar mScrollBar;
    /// <summary>
    /// Loading indicator supplied through Init; SetData and ReqSearch dereference it, so Init must
    /// run first.
    /// </summary>
    private GameObject loading;
    private int ReqOperationStat;
    private string guildname;
    private string ReqName = string.Empty;
    /// <summary>
    /// Snapshot of the cells built by the last SetData; ReqSearch filters this list rather than the
    /// guild data, so it only sees what SetData last loaded.
    /// </summary>
    private List<ReqData> arr = new List<ReqData>();
    void Start()
    {
        ReqOperationPanel.SetActive(false);
    }

    public void Init(GameObject target)
    {
        loading = target;
    }

    public void ReqSetData(string name)
    {
        guildname = name;
        ReqClearData();
        // Destroy in ReqClearData only takes effect at the end of the frame, so the rebuild is
        // delayed to keep the old cells out of the new grid layout.
        Invoke("SetData",0.01f);
    }

    public void SetData()
    {
        // Returns without building anything, leaving the grid empty, when the guild is not loaded
        // or has no application table.
        if (!Global.mInterClient.mGuildList.ContainsKey(guildname))
            return;

        InterGuild guild = Global.mInterClient.mGuildList[guildname] as InterGuild;

        if (guild.mEnteringMembers == null)
            return;
        
        arr.Clear();

        Dictionary<object, object>.ValueCollection objheader = guild.mEnteringMembers.Values;
        loading.SetActive(true);
        foreach (Dictionary<object, object> member in objheader)
        {
            GameObject cell = Instantiate(ReqListPref) as GameObject;
            cell.transform.parent = ReqList.transform;
            cell.transform.localScale = Vector3.one;
            cell.transform.localPosition = new Vector3(cell.transform.localPosition.x, cell.transform.localPosition.y, -1);

            guildData data = cell.GetComponent<guildData>();

            data.Init(this.gameObject);
            data.SetData(member);

            // Reads back the label texts the cell just filled in, so a later search can recreate
            // the cell without the source dictionary.
            ReqData mem = new ReqData(data.SHENQINGREN.text, data.DENGJI.text, data.ZHIYE.text, data.XINGBIE.text);
            arr.Add(mem);
        }
        ReqList.GetComponent<UIGrid>().Reposition();
        loading.SetActive(false);
    }

    void ReqClearData()
    {
        foreach (Transform cell in ReqList.transform)
        {
            UnityEngine.Object.Destroy(cell.gameObject);
        }
        ReqList.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// While the panel is closed, a click opens it for name if the title is 1000 or 200 and
    /// otherwise shows an alert. While it is open, a click closes it and reopens it only for a
    /// different applicant, so clicking the same row twice closes it.
    /// </summary>
    public void ReqOperate(string name)
    {
        if (ReqOperationStat == 0)
        {
            if (Global.mInterClient.mMainCharacter.mGuildTitle == 1000 || Global.mInterClient.mMainCharacter.mGuildTitle == 200)
            {
                ReqOperationPanel.SetActive(true);
                ReqOperationStat = 1;
                ReqName = name;
            }
            else
            {
                Global.Alert("权限不够,无法进行此项操作");
            }
        }
        else
        {
            OtherClick();

            if (ReqName != name)
            {
                ReqOperationPanel.SetActive(true);
                ReqOperationStat = 1;
                ReqName = name;
            }
        }
    }

    public void TongGuo()
    {
        PlaySound();
        OtherClick();
        if (Global.mInterClient.mMainCharacter.mGuildTitle == 1000 || Global.mInterClient.mMainCharacter.mGuildTitle == 200)
        {
            // Sets the applicant's title to 1, clears the grid and requests the member list again
            // with 100 as the second argument; JuJue does the same with title 0.
            Global.mInterClient.ChangeGuildMemberTitle(Global.mInterClient.mMainCharacter.mGuildName, ReqName, 1);
            ReqClearData();
            Global.mInterClient.ListGuildMember(Global.mInterClient.mMainCharacter.mGuildName, 100);
        }
    }

    public void JuJue()
    {
        PlaySound();
        OtherClick();
        if (Global.mInterClient.mMainCharacter.mGuildTitle == 1000 || Global.mInterClient.mMainCharacter.mGuildTitle == 200)
        {
            Global.mInterClient.ChangeGuildMemberTitle(Global.mInterClient.mMainCharacter.mGuildName, ReqName, 0);
            ReqClearData();
            Global.mInterClient.ListGuildMember(Global.mInterClient.mMainCharacter.mGuildName, 100);
        }
    }
    /// <summary>
    /// Keeps only names that contain a 【…区】 segment and whose remainder contains temp. For example,
    /// name 【3区】abc with temp ab leaves abc, which matches, while a name without the segment is
    /// always dropped.
    /// </summary>
    public void ReqSearch(string temp)
    {
        ReqClearData();
        List<ReqData> tempArr = new List<ReqData>();

        foreach (ReqData data in arr)
        {
            Regex reg = new Regex(@"【(.*?)区】");
            Match mat = reg.Match(data.Name);
            if (reg != null && mat.Value != string.Empty)
            {
                string str = data.Name.Replace(mat.Value, string.Empty);
                if (str.Contains(temp))
                {
                    tempArr.Add(data);
                }
            }
        }
        loading.SetActive(true);
        for (int i = 0; i < tempArr.Count; i++)
        {
            GameObject cell = Instantiate(ReqListPref) as GameObject;
            cell.transform.parent = ReqList.transform;
            cell.transform.localScale = Vector3.one;
            cell.transform.localPosition = new Vector3(cell.transform.localPosition.x, cell.transform.localPosition.y, -1);

            guildData data = cell.GetComponent<guildData>();

            data.Init(this.gameObject);
            data.SHENQINGREN.text = tempArr[i].Name;
            data.DENGJI.text = tempArr[i].Level;
            data.ZHIYE.text = tempArr[i].Job;
            data.XINGBIE.text = tempArr[i].Sex;
        }
        Invoke("Reposition", 0.01f);
        loading.SetActive(false);
    }

    /// <summary>
    /// Re-lays out the grid and resets the scroll bar, list position and panel clipping to fixed
    /// values.
    /// </summary>
    public void Reposition()
    {
        ReqList.GetComponent<UIGrid>().Reposition();
        mScrollBar.value = 0;
        ReqList.transform.localPosition = new Vector3(0, 122, -1);
        UIPanel panel = ReqList.GetComponent<UIPanel>();
        panel.clipOffset = Vector2.zero;
        panel.baseClipRegion = new Vector4(0, -160, 1046, 394);
        
    }
    
    public void OtherClick()
    {
        ReqOperationPanel.SetActive(false);
        ReqOperationStat = 0;
    }
    public void PlaySound()
    {
        Global.OpenCloseSound();
    }
} 
