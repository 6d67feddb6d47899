/*
 * Shows a paged leaderboard. Chart replies from the server reach SetData through MsgDispatch, and
 * setrealData builds one RankData row per entry in the grid, at ten ranks per page. Scrolling to
 * the bottom requests the next page; CouldSentMsg and curpage gate these requests. ShowStat holds
 * the chart on display, and replies for any other chart are dropped. Each row keeps a reference to
 * the Ranking object and, when clicked, sends it Select and then RankingName_Click.
 * RankingName_Click asks the server for that player's appearance, which arrives as
 * S2CCHARTPLAYERFACADE_MSG and is drawn on a fresh clone of the character template.
 */
using UnityEngine;
using System.Collections.Generic;
using InterMsg;
using AFEngine;

/// <summary>
/// One leaderboard row. init must be called before OnClick, because both messages are sent to the
/// object passed there.
/// </summary>
public class RankData : MonoBehaviour
{
    public UILabel rankOrder;
    public UILabel playerName;
    public UILabel playerClasses;
    public UILabel level;
    public UISprite Num;
    public UISprite Tip;
    public UISprite BG1;
    public UISprite BG2;
    public UISprite BG3;
    public GameObject FartherItem;
    private GameObject mtarget;
    private float xPos;
    private float yPos;

    void Update()
    {
       // Strips any UIPanel from the row on every frame, so its widgets are drawn by a panel
       // further up the hierarchy, since NGUI widgets use the nearest parent panel.
       if (gameObject.GetComponent<UIPanel>() != null)
       {
           Destroy(gameObject.GetComponent<UIPanel>());
       }
    }

    public void OnClick()
    {     
        // Select reaches Ranking.Select, which forwards the row to the grid. The name message then
        // drives RankingName_Click on the same receiver.
        mtarget.SendMessage("Select",gameObject);
        Getnameandpos msg = new Getnameandpos();
        msg.name = playerName.text;
        mtarget.SendMessage("RankingName_Click",msg);
    }

    public void init(GameObject target)
    {
        mtarget = target;
    }

    public void setTargetBG(GameObject targetbg)
    {        
    }


    public void Select()
    {
        ShowBG(false);
    }

    public void UnSelect()
    {
        ShowBG(true);
    }

    private void ShowBG(bool select)
    {          
        // Traced: Select passes false, so BG1 and BG2 are shown, while UnSelect passes true and
        // hides them. BG3 is turned on in both cases.
        BG1.gameObject.SetActive(!select);
        BG2.gameObject.SetActive(!select);
        BG3.gameObject.SetActive(true);
    }
}

/// <summary>
/// Plain holder of a number, a date value and a name; the name starts empty rather than null.
/// </summary>
public class RankDate
{
    public int num;
    public int date;
    public string name = string.Empty;
}

public class Ranking : CustomBehavior
{

    public GameObject rankPref; //跳动的战士
    public GameObject rankItem; //排行右边排行列表
    public GameObject DUQUZHONG; //读取中图片
    public GameObject OperatePanel; //右边操作菜单
    public GameObject TargetBG;  //背景条
    public RankingScroll _RankingScroll; //列表滚动条
    public UISprite QYButtonBG; //群英谱背景
    public UISprite ZSButtonBG; //战神谱背景
    public UISprite FSButtonBG; //法师谱背景
    public UISprite DZButtonBG; //道尊谱背景
    public UISprite FHButtonBG; //最高封魔谱背景  
    public UISprite ZLButtonBG; //战力谱背景 
	public UISprite TSTBG; //通天谱背景     

    
    private object mDate; //异步读取
    private string rankingName; //排行名字
    public UILabel MyPoint; //自己排行
    public UIGrid grid;
    /// <summary>
    /// Chart type ids. They are sent to GetChartInfo and matched against the DDType field of each
    /// reply.
    /// </summary>
    public const int QYRANK = 100;
    public const int ZSRANK = 101;
    public const int FSRANK = 102;
    public const int DZRANK = 103;
    public const int TTRANK = 109;
    public const int ZLRANK = 106;
    public UILabel tips;

    private int page;
    private int type;
    /// <summary>
    /// Starts as ZLRANK, so a ZLRANK reply is accepted even when no chart button has been clicked.
    /// </summary>
    private int ShowStat = ZLRANK; //当前数据展示状态
    /// <summary>
    /// -1 means no page has been accepted yet. It is set only after a full page of ten arrives, and
    /// clearData resets it.
    /// </summary>
    private int curpage = -1;
    /// <summary>
    /// Only a full page in setrealData opens this gate, and Update closes it when it sends a
    /// request, so at most one next-page request is outstanding.
    /// </summary>
    private bool CouldSentMsg = true;

    private float LoadingTime;

    public GameObject character;
    private CharacterShow cShow;
    private GameObject ch;

    DrawMount draw;

    void Awake()
    {
        // UpdateInner stays registered for the object's whole life, while UpdatePlayerShow is
        // added for the same message only while the object is enabled.
        MsgDispatch.AddListener((int)MsgID.S2CCHARTINFO_TOP10_MSG, Process_CHART_INFO);
        MsgDispatch.AddListener((int)MsgID.S2CCHARTPLAYERFACADE_MSG, UpdateInner);
    }

    void OnDestroy()
    {
        MsgDispatch.RemoveListener((int)MsgID.S2CCHARTINFO_TOP10_MSG, Process_CHART_INFO);
        MsgDispatch.RemoveListener((int)MsgID.S2CCHARTPLAYERFACADE_MSG, UpdateInner);
    }

    void Process_CHART_INFO(object param)
    {
        SetData(param);
    }

    void Start()
    {
        DUQUZHONG.SetActive(false);
    }

    void Update()
    {
        // A value of 0.99 or more means the list is scrolled to its end. The request uses the type
        // and page recorded by the last setrealData, so with page 2 shown it asks for page 3.
        if (_RankingScroll.GetComponent<UIScrollBar>().value >= 0.99f &&
            CouldSentMsg) //滑动条滑到最底
        {
            CouldSentMsg = false;
            Global.mInterClient.GetChartInfo(type, page+1);
        }
    }

    void FixedUpdate()
    {
        // Dividing by timeScale keeps the spinner speed independent of time scaling. Inside
        // FixedUpdate, deltaTime is the fixed step, so with a 0.02 s step at timeScale 1 the 0.01
        // threshold is passed on every call and the spinner turns 8 degrees per step.
        LoadingTime += Time.deltaTime / Time.timeScale;
        if (LoadingTime >= 0.01f)
        {
            LoadingTime = 0;
            DUQUZHONG.transform.Rotate(new Vector3(0, 0, -8));
        }
    }

    public override void Requestor(FullShieldWindowMsg menu)
    {     
        switch (menu.menu)
        {
            case "战力榜":
                // This entry requests page 0 directly rather than through ZL_Click, so ShowStat,
                // the header text and the grid are left as they are. The reply is kept only if
                // ShowStat is already ZLRANK.
                Global.mInterClient.GetChartInfo(ZLRANK, 0);
                break;
            case "群英榜":
                QY_Click();
             break;
            case "战神榜":
                ZS_Click();
             break;
            case "法神榜":
                FS_Click();
             break;
            case "道尊榜":
                DZ_Click();
             break;            
            case "通天榜":
                FH_Click();
                break;
        }
    }

    public void SetData(object data)
    {
        mDate = data;
        // setrealData runs 0.01 s later and reads whatever mDate holds at that moment, so a second
        // SetData in between replaces the earlier data.
        Invoke("setrealData", 0.01f);
    }


    void OnEnable()
    {
        MsgDispatch.AddListener((int)MsgID.S2CCHARTPLAYERFACADE_MSG, UpdatePlayerShow);
    }

    void OnDisable()
    {
        MsgDispatch.RemoveListener((int)MsgID.S2CCHARTPLAYERFACADE_MSG, UpdatePlayerShow);
    }

    public void UpdatePlayerShow(object param)
    {
        // Acts only when the payload is a Dictionary<object, object>, whereas UpdateInner reads
        // the same message as Dictionary<string, int>. A missing player_id key throws.
        var p = param as Dictionary<object, object>;
        if(p != null)
        {
            uint id = (uint)p["player_id"];
            SetPlayerEquip(id);
        }
    }

    void SetPlayerEquip(uint id)
    {
        var p = OtherAttribute.GetPlayer(id);
        InitCShow();
        cShow.LoadCharacter(p);
    }

    void InitCShow()
    {
        // Destroys the clone from the previous call. The template in character is left untouched
        // and only supplies the clone's scale and local position.
        Destroy(ch);
        Transform tmp0 = character.transform;
        ch = Instantiate(character, Vector3.one,
            Quaternion.identity) as GameObject;
        ch.transform.parent = this.transform;
        ch.transform.localScale = tmp0.localScale;
        ch.transform.localPosition = tmp0.localPosition;
        ch.gameObject.SetActive(true);

        // cShow and draw are refetched on every call, so they belong to the current clone.
        cShow = ch.GetComponent<CharacterShow>();
        draw = ch.GetComponent<DrawMount>();
    }

    void setrealData()
    {       
        if (mDate != null)
        {
            // The cast throws if mDate is not a list of dictionaries. Resetting page and type
            // means an empty list leaves page at -1 and type at 0, so the next scroll request asks
            // for page 0 of type 0.
            List<Dictionary<object, object>> list = (List<Dictionary<object, object>>)mDate;
            page = -1;
            type = 0;
            if (list.Count>0)
            {
                type = (int)list[0]["DDType"];
                // A reply for a chart other than the one now shown, such as a late page after
                // switching tabs, empties the grid and is discarded.
                if (type != ShowStat)
                {
                    clearData();
                    return;
                }
                page = (int)list[0]["DDPage"];
                if (page == curpage)
                    return; //上拉请求时页数相同就返回
                // Page 0, or a page below curpage, starts a new list, so the grid is emptied
                // before rows are added. A higher page is appended to the existing rows.
                if (page == 0 || page < curpage)
                    clearData(); //切页清数据               
            }

            // Zero means the player has no rank on this chart.
            if (Global.mInterClient.mChartMyRank != 0)
            {
                MyPoint.text = Global.mInterClient.mChartMyRank.ToString();
            }
            else
            {
                MyPoint.text = "未上榜";
            }

            for (int i = 0; i < list.Count; i++)
            { 
                var objClone = Instantiate(rankPref);
                RankData rkdata = objClone.GetComponent<RankData>();
                // The rank is page * 10 + i + 1: the fourth entry (i = 3) of page 2 is rank 24.
                // The rank also prefixes the row's object name.
                objClone.name = (page * 10 + i + 1) + "_" + (string)list[i]["DDName"];
            
                rkdata.init(gameObject);
                rkdata.setTargetBG(TargetBG); //目标背景条

       
                       // Ranks 1 to 3 get the no1 to no3 sprite and hide the number label, and
                       // every later rank shows the number instead.
                       switch (page * 10 + i + 1)
                    {
                    case 1:
                        rkdata.Num.spriteName ="no1";
                        break;
                    case 2:
                        rkdata.Num.spriteName = "no2";
                        break;
                    case 3:
                        rkdata.Num.spriteName = "no3";
                        break;
                }

                if (page * 10 + i + 1 < 4) //设定前三显示图片1-3
                {
                    rkdata.rankOrder.gameObject.SetActive(false);
                    rkdata.Num.gameObject.SetActive(true);                    
                }
                else
                {                    
                    rkdata.rankOrder.gameObject.SetActive(true); 
                    rkdata.Num.gameObject.SetActive(false); 
                }

                rkdata.rankOrder.text = (page * 10 + i + 1).ToString();
                rkdata.playerName.text = (string)list[i]["DDName"];
                int _job = (int)list[i]["DDJob"];
                // Job ids 100, 101 and 102 set the class text and colour. Any other id leaves the
                // prefab's label as it is.
                switch (_job)
                {
                    case 100:
                        rkdata.playerClasses.color = new Color(1, 0, 0);
                        rkdata.playerClasses.text = ("战士");
                        break;
                    case 101:
                        rkdata.playerClasses.color = new Color(0.3882353f, 0.7921569f, 0.96862745f);
                        rkdata.playerClasses.text = ("法师");
                        break;
                    case 102:
                        rkdata.playerClasses.color = new Color(0.96862745f, 0.74509805f, 0);
                        rkdata.playerClasses.text = ("道士");
                        break;
                }

                string re = string.Empty; //没有转生

                // The suffix uses NGUI colour markup: DDParam 80 with reborn level 2 shows as 80
                // followed by [2转] in colour f1cc00. TTRANK and ZLRANK rows, and rows with reborn
                // level 0, show the number alone.
                if (ShowStat != TTRANK && ShowStat != ZLRANK &&
                    (int) list[i]["DDRebornLevel"] != 0) //通天谱和战力谱不显示转生
                {
                    string tzstr = " [f1cc00][";
                    int _zs = (int)list[i]["DDRebornLevel"];
                    re = tzstr + _zs + "转][-]";
                }
                rkdata.level.text = ((int) list[i]["DDParam"])+re;
                   objClone.transform.parent = grid.transform;
                objClone.transform.localScale = Vector3.one;
                // The grid is repositioned after each row, and ClickFirstItem selects rank 1 as
                // soon as that row exists.
                grid.Reposition();
                ClickFirstItem(page, i, rkdata);
            }

            // Only a full page of ten reopens paging. A shorter page marks the end of the chart,
            // so CouldSentMsg stays false and no further request is sent until a later full page
            // arrives.
            if (list.Count == 10)
            {
                curpage = page;
                CouldSentMsg = true;
            }
        }

        // The spinner is hidden on every run, including when mDate was null.
        if (DUQUZHONG.activeSelf)
            DUQUZHONG.SetActive(false);   
    }

    /// <summary>
    /// Selecting and clicking the first row of page 0 makes a newly opened chart highlight rank 1
    /// and request its appearance.
    /// </summary>
    static void ClickFirstItem(int page, int i, RankData rkdata)
    {
        //第一个默认选中，发送请求
        if (page == 0 && i == 0)
        {
            rkdata.Select();
            rkdata.OnClick();
        }
    }

    public void clearData()
    {
        foreach (Transform tr in grid.transform)
        {
            // Destroy takes effect at the end of the frame, so the children still exist for the
            // rest of this frame.
            Destroy(tr.gameObject);
        }
        
        mDate = null;
        // Resetting curpage to -1 lets the next page 0 reply pass the duplicate check in
        // setrealData.
        curpage = -1;
    }

    /// <summary>
    /// Each chart button runs the same steps in order. It skips if its chart is already shown, then
    /// switches ShowStat so older replies are dropped, updates the header, closes popups, empties
    /// the grid, shows the spinner and asks for page 0. CouldSentMsg is not changed here.
    /// </summary>
    void QY_Click()
    {   
        if (ShowStat == QYRANK) //检测重复按钮
            return;      
        ShowStat = QYRANK;
        ChangeTopBg();
        OtherClick();
        clearData();
        DUQUZHONG.SetActive(true);
        Global.mInterClient.GetChartInfo(QYRANK, 0);
    }

    void ZS_Click()
    {
        if (ShowStat == ZSRANK) //检测重复按钮
            return;     
        ShowStat = ZSRANK;
        ChangeTopBg();
        OtherClick();
        clearData();
        DUQUZHONG.SetActive(true);
        Global.mInterClient.GetChartInfo(ZSRANK, 0);
    }

    void FS_Click()
    {
        if (ShowStat == FSRANK) //检测重复按钮
            return;             
        ShowStat = FSRANK;
        ChangeTopBg();
        OtherClick();
        clearData();
        DUQUZHONG.SetActive(true);
        Global.mInterClient.GetChartInfo(FSRANK, 0);
    }

    void DZ_Click()
    {
        if (ShowStat == DZRANK) //检测重复按钮
            return;
        ShowStat = DZRANK;
        ChangeTopBg();
        OtherClick();
        clearData();
        DUQUZHONG.SetActive(true);
        Global.mInterClient.GetChartInfo(DZRANK, 0);
    }

    void FH_Click()
    {
        if (ShowStat == TTRANK) //检测重复按钮
            return;   
        ShowStat = TTRANK;
        ChangeTopBg();
        OtherClick();
        clearData();
        DUQUZHONG.SetActive(true);
        Global.mInterClient.GetChartInfo(TTRANK, 0);
    }

    void ZL_Click()
    {
        if (ShowStat == ZLRANK) //检测重复按钮
            return;     
        ShowStat = ZLRANK;
        ChangeTopBg();
        OtherClick();
        clearData();
        DUQUZHONG.SetActive(true);
        Global.mInterClient.GetChartInfo(ZLRANK, 0);
    }

    void RankingName_Click(Getnameandpos dorank)
    {
        // Clicking one's own row shows an alert and hides the operation panel. rankingName keeps
        // the last other player clicked, so PrivateChat, CheckEquip and AddFriend still act on
        // that player.
        if (dorank.name == Global.mInterClient.mMainCharacter.mName)
        {
            Global.Alert("无法对自己进行操作");
            OperatePanel.SetActive(false);            
            LoadNone();            
            return;
        }

        OperatePanel.SetActive(true);
        rankingName = dorank.name;                

        LoadInner();
    }

    void LoadInner()
    {
        // The reply comes back as S2CCHARTPLAYERFACADE_MSG and is handled by UpdateInner.
        Global.mInterClient.GetChartPlayerFacade(rankingName);
    }

    private void UpdateInner(object param)
    {
        // Each reply rebuilds the clone. A key missing from the dictionary throws
        // KeyNotFoundException, and addparam1 and addparam2 supply the job and gender ids.
        InitCShow();
        Dictionary<string,int> mDate = param as Dictionary<string, int>;
        InnerResource res = new InnerResource();
        res.clothID = mDate["cloth"];
        res.wingID = mDate["wing"];
        res.weaponID = mDate["weapon"];
        res.hatID = mDate["helmet"];
        res.jobID = mDate["addparam1"];
        res.genderID = mDate["addparam2"];
        res.draw = draw;
        cShow.LoadInner(res);
    }


    void LoadNone()
    {
        
    }

    public void Select(GameObject go)
    {
        // Each clicked row calls this through SendMessage, and it passes the row on to components
        // on the grid's object.
        grid.SendMessage("Select",go);
    }

    void PrivateChat()
    {
        // rankingName stays null until another player's row has been clicked, so these actions do
        // nothing before then.
        if(rankingName == null)
        {
            return;
        }
        OtherCharacterOption.Whisper(rankingName);
    }

    void CheckEquip()
    {
        if (rankingName == null)
        {
            return;
        }
        OtherClick();
        CheckPlayer(rankingName);
    }

    public static void CheckPlayer(string name)
    {
        // Opens the afmenu window with a FullShieldWindowMsg for the named player.
        var msg = new FullShieldWindowMsg("角色信息", "属性", name);
        AFUIManager.GetInstance().Open(
            "afmenu", msg, null);
    }

    //friend add
    void AddFriend()
    {
        if(rankingName == null) return;
        OtherClick();
        AddFriend(rankingName);
    }

    void PlaySound()
    {
        Global.OpenCloseSound();
    }

    public static void AddFriend(string name)
    {
        MsgDispatch.SendMsg((int)MsgID.C2SFRIENDADD_MSG,  name );
    }

    //确认关闭面板

    void CloseRank()
    {
    }

    void OtherClick()
    {
    }

    // ----------bullshit methods begin----------
    
    List<UISprite> AddBgSpritesToList()
    {
        // Order matters here, because SelectSprite's index is a position in this list: 0 is
        // QYButtonBG and 5 is ZLButtonBG. TSTBG is not in the list.
        List<UISprite> bglist = new List<UISprite>();       
        bglist.Add(QYButtonBG);
        bglist.Add(ZSButtonBG);
        bglist.Add(FSButtonBG);
        bglist.Add(DZButtonBG);
        bglist.Add(FHButtonBG);
        bglist.Add(ZLButtonBG);
        return bglist;
    }

    void SelectSprite(List<UISprite> bglist, int index)
    {
        // The entry at index is selected and all others are unselected. An index outside the list
        // unselects every entry.
        for (int i = 0; i < bglist.Count; i++)
        {
            if (index == i)
            {
                Guild.SelectButtonSprite(bglist[i]);
            }
            else
            {
                Guild.UnSelectButtonSprite(bglist[i]);
            }
        }
    }

    void ChangeTopBg()
    {
        // Sets the value-column header. The four level charts share one label, while TTRANK and
        // ZLRANK each have their own, and any other ShowStat leaves the text unchanged.
        switch ((ShowStat))
        {          
            case QYRANK:
            case ZSRANK:
            case FSRANK:
            case DZRANK:
                tips.text = "等级";
                break;
            case TTRANK:
                tips.text = "挑战层数";
                break;

            case ZLRANK:
                tips.text = "战斗力";
                break;
        }
    }

    // ----------bullshit methods end------------
}
