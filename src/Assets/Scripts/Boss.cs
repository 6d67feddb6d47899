/*
 * Shows a boss list panel with five category tabs, a detail pane, a drop grid, a travel button and
 * a live respawn timer. Start shows a loading object and runs GetVersion, which may refresh a
 * cached boss.xml before GetData and loadBossXml parse it as a JSON array into mBossItem.
 * ChangePanel then highlights the active tab, and CreatBossItem builds or reuses a BossItem per
 * matching entry and selects the first one. SetShowDate sends a "BossReliveTime" request, and the
 * reply returns through the ShowNpcTalkWindow message into SetBossParam. BossDrag and the arrow
 * handlers share CurPage and Page to scroll the clipped UIPanel one page at a time.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AFEngine;
using LitJson;
using System.Text;
using InterSource;

/// <summary>
/// The panel's state is held in mType (active tab label), mBossItem (all parsed entries),
/// ShowBossItem (pooled row widgets), SelectedBoss and the page counters; most methods read or
/// reset several of these, so change them together.
/// </summary>
public class Boss : CustomBehavior
{
    /// <summary>
    /// boss类型
    /// </summary>
    public string mType = string.Empty;

    public Transform ItemTran;
    public UIPanel BossTran;

    /// <summary>
    /// Prefab cloned by CreatBossItem; it must carry a BossItem whose mBossDrag is set, because
    /// that reference is dereferenced right after Instantiate.
    /// </summary>
    public GameObject BossItemPrefab;                   //boss生成预制件
    public GameObject BossItemTran;                     //boss生成的父亲结点

    public GameObject LeftArrow;
    public GameObject RightArrow;
    public GameObject DownSelected;

    public UISprite JYButtonBG;
    public UISprite SJButtonBG;
    public UISprite VIPButtonBG;
    public UISprite FYButtonBG;
    public UISprite GRButtonBG;
    public UITexture mBossTexture = null;               //boss图像
    public UILabel mBossName = null;
    public UILabel mBossMap = null;
    public UILabel mBossTime = null;
    public UILabel mRecommendLevel = null;
    public UILabel mCount = null;

    /// <summary>
    /// Count of rows shown for the current tab, rebuilt on each CreatBossItem call and used to
    /// derive Page.
    /// </summary>
    public int mBossNum = 0;
    /// <summary>
    /// 所有BOSS信息
    /// </summary>
    private List<BossParam> mBossItem = new List<BossParam>();
    public List<BossItem> ShowBossItem = new List<BossItem>();
    /// <summary>
    /// Page is the page count at seven rows per page; CurPage is the zero-based page that
    /// BossDrag.Update scrolls toward.
    /// </summary>
    public int Page = 0;
    public int CurPage = 0;
    /// <summary>
    /// Points at one of the pooled BossItem widgets, not at a BossParam, so its fields change when
    /// CreatBossItem refills that widget.
    /// </summary>
    public BossItem SelectedBoss = null;
    private UIGrid BossGrid;
    /// <summary>
    /// 当前搜索到的最迟刷新boss时间，倒计时
    /// </summary>
    private int mTime = 0;
    XmlDataParse _xmlDataParse;

    void Awake()
    {
        _xmlDataParse = GameObject.Find("Game").GetComponent<XmlDataParse>();
        // Registered here and removed in OnDestroy, so replies stop reaching a destroyed panel.
        MsgDispatch.AddListener(ID.MsgType.ShowNpcTalkWindow, OnNpcTalkWindow);
        BossGrid = BossItemTran.GetComponent<UIGrid>();
        // Arrows stay hidden until CreatBossItem knows whether there is more than one page.
        LeftArrow.SetActive(false);
        RightArrow.SetActive(false);
    }

    void Start()
    {
        // The loading object shown here is hidden again only at the end of CreatBossItem.
        Global.uiMsgReceive.JiaZai.SetActive(true);
        StartCoroutine("GetVersion");
    }

    void OnDestroy()
    {
        MsgDispatch.RemoveListener(ID.MsgType.ShowNpcTalkWindow, OnNpcTalkWindow);
    }

    public override void Init(object param)
    {
        // Maps a BossType value to the tab label used across this class; a value matching no case
        // leaves mType as it was, so ChangePanel may then highlight nothing and list no rows.
        if (param != null)
        {
            switch ((int)param)
            {
                case (int)BossType.eliteBoss://精英
                    mType = "精英";
                    break;
                case (int)BossType.worldBoss://世界
                    mType = "世界";
                    break;
                case (int)BossType.vipBoss:
                    mType = "VIP";
                    break;
                case (int)BossType.SealBoss://封印
                    mType = "封印";
                    break;
                case (int)BossType.PersonalBoss://个人
                    mType = "个人";
                    break;
            }
        }
    }

    /// <summary>
    /// 外挂回调，接受boss信息
    /// </summary>
    /// <param name="param"></param>
    private void OnNpcTalkWindow(object param)
    {
        // Expects a dictionary with "windowid", "talkid" and "msg" keys; only window 55 is handled
        // and every other window is ignored.
        Dictionary<object, object> msgdic = (Dictionary<object, object>)param;

        int window = (int)msgdic["windowid"];
        int talkid = (int)msgdic["talkid"]; 
        string msg = (string)msgdic["msg"];

        //boss界面
        if (window == 55)
        {
            //Boss生成信息
            string Tmp = talkid.ToString() + "_" + msg.Split(':')[0];
            SetBossParam(Tmp);
        }
    }

    /// <summary>
    /// Each tab handler only sets the label and calls ChangePanel, which owns the highlight, timer
    /// reset and list rebuild.
    /// </summary>
    public void JY_Click()
    {
        mType = "精英";
        ChangePanel();
    }

    public void SJ_Click()
    {
        mType = "世界";
        ChangePanel();
    }

    public void VIP_Click()
    {
        mType = "VIP";
        ChangePanel();
    }

    public void FY_Click()
    {
        mType = "封印";
        ChangePanel();
    }

    public void GR_Click()
    {
        mType = "个人";
        ChangePanel();
    }

    private void ChangePanel()
    {
        // The active tab gets "zuoan_hong" and the other four "zuoan_hei"; an mType matching no
        // case leaves all five sprites unchanged.
        switch (mType)
        {
            case "精英":
                this.JYButtonBG.spriteName = "zuoan_hong";
                this.SJButtonBG.spriteName = "zuoan_hei";
                this.VIPButtonBG.spriteName = "zuoan_hei";
                this.FYButtonBG.spriteName = "zuoan_hei";
                this.GRButtonBG.spriteName = "zuoan_hei";
                break;
            case "世界":
                this.JYButtonBG.spriteName = "zuoan_hei";
                this.SJButtonBG.spriteName = "zuoan_hong";
                this.VIPButtonBG.spriteName = "zuoan_hei";
                this.FYButtonBG.spriteName = "zuoan_hei";
                this.GRButtonBG.spriteName = "zuoan_hei";
                break;
            case "VIP":
                this.JYButtonBG.spriteName = "zuoan_hei";
                this.SJButtonBG.spriteName = "zuoan_hei";
                this.VIPButtonBG.spriteName = "zuoan_hong";
                this.FYButtonBG.spriteName = "zuoan_hei";
                this.GRButtonBG.spriteName = "zuoan_hei";
                break;
            case "封印":
                this.JYButtonBG.spriteName = "zuoan_hei";
                this.SJButtonBG.spriteName = "zuoan_hei";
                this.VIPButtonBG.spriteName = "zuoan_hei";
                this.FYButtonBG.spriteName = "zuoan_hong";
                this.GRButtonBG.spriteName = "zuoan_hei";
                break;
            case "个人":
                this.JYButtonBG.spriteName = "zuoan_hei";
                this.SJButtonBG.spriteName = "zuoan_hei";
                this.VIPButtonBG.spriteName = "zuoan_hei";
                this.FYButtonBG.spriteName = "zuoan_hei";
                this.GRButtonBG.spriteName = "zuoan_hong";
                break;
        }
        
        //每次显示不同类型时都会清除类型boss时间掉此计数
        CancelInvoke("ShowBossTime");
        mBossTime.text = string.Empty;
        //显示boss列表
        CreatBossItem();
    }

    /// <summary>
    ///传送按钮响应
    /// </summary>
    public void Go_Click()
    {
        // The menu is closed even when nothing is selected, in which case the click does nothing
        // else.
        AFUIManager.GetInstance().Close("afmenu");
        if (SelectedBoss != null)
        {
            // Stops movement, task, auto-path and auto-fight state in DisplayMap before starting a
            // new trip, so the new route is not overridden by an earlier one.
            if (DisplayMap.mTarget != null)
            {
                DisplayMap.mTarget.StopMove();
            }
            //停止当前任务
            DisplayMap.mIsDoTask = false;
            DisplayMap.mIsDoingTask = false;
            //停止自动跨地图寻路
            DisplayMap.mIsCrossAuto = false;
            DisplayMap.mAutoFightState = (int)AutoFightState.AUTO_NONE;
            //停止使用飞行符
            MsgDispatch.SendMsg(ID.MsgType.SendUseFeixingfuLinshi, (int)UseFreeItemType.None, false);
            // A non-empty Event takes priority: the fly effect plays and the Event string goes to
            // the server script call, and no local pathfinding is started.
            if (!string.IsNullOrEmpty(SelectedBoss.Event))
            {
                _xmlDataParse.PlayFlyEffect();
                Global.mInterClient.ServerScript(SelectedBoss.Event);
            }
            else
            {

                string map = string.Empty;                      //地图名
                string findTarget = string.Empty;               //NPC名
                int tmpX = 0;
                int tmpY = 0;
                string curMap = SelectedBoss.GoPos1;            //目标地图
                //同时判断gopos2可用性
                if (!string.IsNullOrEmpty(SelectedBoss.GoPos2))
                {
                    DisplayMap.mContinuFindRoud = SelectedBoss.GoPos2;

                    string tmp = SelectedBoss.GoPos2.Split('_')[0];
                    tmp = System.Text.RegularExpressions.Regex.Replace(tmp, @"\d", string.Empty);

                    if (Global.mInterClient.mMap.mMap_ID.Contains(tmp))
                    {
                        curMap = SelectedBoss.GoPos2;
                    }
                }

                // Position strings are read as map_x_y_?_target; the fourth part is skipped.
                // Example: "M_120_85" gives map "M", x 120, y 85 and an empty target, since there
                // are fewer than five parts. A part that fails to parse leaves 0.
                string[] arr = curMap.Split('_');
                if (arr.Length > 0)
                {
                    map = arr[0];
                }
                if (arr.Length > 1)
                {
                    int.TryParse(arr[1], out tmpX);
                }
                if (arr.Length > 2)
                {
                    int.TryParse(arr[2], out tmpY);
                }
                if (arr.Length > 4)
                {
                    findTarget = arr[4];
                }

                // Records the destination in DisplayMap before CrossAutoFindRoad runs.
                DisplayMap.mLastFindMap = map;
                DisplayMap.mLastFindMapX = tmpX;
                DisplayMap.mLastFindMapY = tmpY;
                DisplayMap.mLastFindTargetName = findTarget;

                DisplayMap.mWalk = 1;

                DisplayMap.CrossAutoFindRoad(map, tmpX, tmpY, findTarget, 1, true, true);
            }
        }
    }

    /// <summary>
    /// 设置显示数据
    /// </summary>
    private void SetShowDate()
    {
        if (SelectedBoss == null)
        {
            return;
        }

        mBossName.text = SelectedBoss.Name;
        mBossMap.text = SelectedBoss.Map;
        // Null and empty Fresh or Recommend both show as an empty label; SetBossParam later fills
        // them from server data only while they are empty.
        if (string.IsNullOrEmpty(SelectedBoss.Fresh))
        {
            mBossTime.text = string.Empty;
        }
        else
        {
            mBossTime.text = SelectedBoss.Fresh;
        }

        if (string.IsNullOrEmpty(SelectedBoss.Recommend))
        {
            mRecommendLevel.text = string.Empty;
        }
        else
        {
            mRecommendLevel.text = SelectedBoss.Recommend;
        }

        //确保多在线boss个数挂钩不会显示上一boss的数据
        CancelInvoke("ShowBossTime");
        mCount.text = string.Empty;
        mCount.transform.parent.gameObject.SetActive(false);

        // The reply comes back through OnNpcTalkWindow, and SetBossParam accepts it only if its
        // leading id equals the id sent here.
        Global.mInterClient.IconTalk("BossReliveTime", string.Empty, GetMsgID());

        //显示boss外形
        this.mBossTexture.mainTexture = Global.TextAssetToTexture("BossTexture/" + this.SelectedBoss.Icon);

        //boss掉落
        CreatDropItem();
    }

    /// <summary>
    /// Builds the request id as type base (100, 200, 300, 400 or 500) plus ID plus 1. Example: a
    /// world-tab boss with ID 0 gives "201". With no selection or an unknown type it returns "0".
    /// </summary>
    private string GetMsgID()
    {
        int id = 0;
        if (SelectedBoss != null)
        {
            switch (SelectedBoss.Type)
            {
                case "精英":
                    id = 100 + SelectedBoss.ID + 1;
                    break;
                case "世界":
                    id = 200 + SelectedBoss.ID + 1;
                    break;
                case "VIP":
                    id = 300 + SelectedBoss.ID + 1;
                    break;
                case "封印":
                    id = 400 + SelectedBoss.ID + 1;
                    break;
                case "个人":
                    id = 500 + SelectedBoss.ID + 1;
                    break;
            }
        }
        return id.ToString();
    }

    private void SetBossParam(string msg)
    {
        //如果选中boss为空那么不用显示boss掉落数据
        if (SelectedBoss == null)
        {
            return;
        }

        // SetBossParam repeats GetMsgID's formula to check that the reply belongs to the boss
        // still selected; a reply for an earlier selection is dropped.
        string[] arr = msg.Split('_');
        if (arr.Length > 0)
        {
            //判断当动态请求到的当前boss如果不是显示中的boss，那么数据不用更新
            int id = 0;
            if (!int.TryParse(arr[0], out id))
            {
                return;
            }
            int Tmp = 0;
            switch (SelectedBoss.Type)
            {
                case "精英":
                    Tmp = 100 + SelectedBoss.ID + 1;
                    break;
                case "世界":
                    Tmp = 200 + SelectedBoss.ID + 1;
                    break;
                case "VIP":
                    Tmp = 300 + SelectedBoss.ID + 1;
                    break;
                case "封印":
                    Tmp = 400 + SelectedBoss.ID + 1;
                    break;
                case "个人":
                    Tmp = 500 + SelectedBoss.ID + 1;
                    break;
            }
            if (Tmp != id)
            {
                return;
            }

            // Both state and time are needed; a reply with fewer than three parts updates nothing
            // after the id check.
            if (arr.Length > 2)
            {
                string state = arr[1];
                string time = arr[2];

                // Server timing is used only when the entry has no fixed Fresh text. State "0"
                // shows the refreshed label, state "1" starts a one-second countdown from time
                // when it is above zero, and any other state leaves the label as it is.
                if (string.IsNullOrEmpty(SelectedBoss.Fresh))
                {
                    switch (state)
                    {
                        case "0":
                            mBossTime.text = "已刷新";
                            break;
                        case "1":
                            mTime = 0;
                            if (int.TryParse(time, out mTime))
                            {
                                if (mTime > 0)
                                {
                                    InvokeRepeating("ShowBossTime", 0, 1);
                                }
                            }
                            break;
                    }
                }

                // With no fixed Recommend text, the third part of the reply is shown in the
                // recommend label.
                if (string.IsNullOrEmpty(SelectedBoss.Recommend))
                {
                    mRecommendLevel.text = time;
                }

                //仅仅是多在线boss才显示人数
                if (id > 500 && id < 601)
                {
                    mCount.text = state + " / " + time;
                    mCount.transform.parent.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Runs every second through InvokeRepeating. It decrements first, then splits into zero-padded
    /// hh:mm:ss. Example: mTime 3725 becomes 3724, giving hour 1, rest 124, minute 2, second 4, so
    /// "01:02:04". At zero or below it shows the refreshed label and cancels itself.
    /// </summary>
    private void ShowBossTime()
    {
        mTime--;
        if (mTime > 0)
        {
            int hour = mTime / 3600;
            int rest = mTime - hour * 3600;
            int minute = rest / 60;
            int second = rest - minute * 60;

            string h;
            if (hour < 10)
            {
                h = "0" + hour.ToString();
            }
            else
            {
                h = hour.ToString();
            }
            string m;
            if (minute < 10)
            {
                m = "0" + minute.ToString();
            }
            else
            {
                m = minute.ToString();
            }
            string s;
            if (second < 10)
            {
                s = "0" + second.ToString();
            }
            else
            {
                s = second.ToString();
            }

            mBossTime.text = h + ":" + m + ":" + s;
        }
        else
        {
            mBossTime.text = "已刷新";
            CancelInvoke("ShowBossTime");
        }
    }

    /// <summary>
    /// Reads version.inf from the best server host and compares it with the stored "BossVersion",
    /// which defaults to 10. Only a higher number causes boss.xml to be downloaded into the cache
    /// and the new version to be saved.
    /// </summary>
    IEnumerator GetVersion()
    {
        string netpath = "http://" + Global.GetBestIP() + "/asset/csby/data/xml/BossXml/";
        WWW Ver = new WWW(netpath + "version.inf");
        yield return Ver;
        if (Ver.error != null)
        {
            Global.AFDebug(Ver.error);
        }
        else
        {
            int newVersion = 0;
            if (int.TryParse(Ver.text, out newVersion))
            {
                int oldVersion = 0;
                oldVersion = PlayerPrefs.GetInt("BossVersion", 10);
                if (newVersion > oldVersion)
                {
                    WWW boss = new WWW("http://" + Global.GetBestIP() + "/asset/csby/data/xml/BossXml/boss.xml");
                    yield return boss;
                    if (boss.error != null)
                    {
                        Global.AFDebug(boss.error);
                    }
                    else
                    {
                        //保存地址  Android/data/cache/data/xml/BossXml/boss.xml
                        Global.WriteBytes(StaticData.SavePath + "/cache/data/xml/BossXml/boss.xml", boss.bytes);
                        PlayerPrefs.SetInt("BossVersion", newVersion);
                    }
                }
            }
        }
        //获取数据
        GetData();
    }

    /// <summary>
    /// Uses the cached file through a file URL when it exists; otherwise it cuts the path at
    /// "BossXml/" and appends that tail to Global.ASSERT_PATH, giving ASSERT_PATH plus
    /// "BossXml/boss.xml".
    /// </summary>
    private void GetData()
    {
        string Path = StaticData.SavePath + "/cache/data/xml/BossXml/boss.xml";
        if (File.Exists(Path))
        {
            Path = "file://" + Path;
        }
        else
        {
            //路径：../cache/data/xml/BossXml/boss.xml
            //路径：../BossXml/boss.xml
            Path = Global.ASSERT_PATH + Path.Substring(Path.LastIndexOf("BossXml/"));
        }

        StartCoroutine(loadBossXml(Path));
    }

    private IEnumerator loadBossXml(string Path)
    {
        WWW getData = new WWW(Path);
        yield return getData;

        if (getData.error != null)
        {
            Global.AFDebug(getData.error);
        }
        else if(!string.IsNullOrEmpty(getData.text))
        {
            try
            {
                string text = System.Text.Encoding.UTF8.GetString(getData.bytes);
                // The file is parsed as a JSON array of objects whose values, including id, are
                // read as strings; a value of another JSON type makes the cast throw and is caught
                // below.
                JsonData jsons = JsonMapper.ToObject(text.Trim());
                if (jsons != null)
                {
                    // The list is cleared before parsing, so an exception part way through leaves
                    // only the entries read so far and skips ChangePanel.
                    mBossItem.Clear();
                    for (int i = 0; i < jsons.Count; ++i)
                    {
                        JsonData json = jsons[i];
                        // Keys missing from an entry leave its defaults: null strings and ID 0.
                        BossParam mBoss = default(BossParam);

                        if (LoginController.JsonDataContainsKey(json, "id"))
                        {
                            int.TryParse((string)json["id"], out mBoss.ID);
                        }
                        if (LoginController.JsonDataContainsKey(json, "type"))
                        {
                            mBoss.Type = (string)json["type"];
                        }
                        if (LoginController.JsonDataContainsKey(json, "name"))
                        {
                            mBoss.Name = (string)json["name"];
                        }
                        if (LoginController.JsonDataContainsKey(json, "iconname"))
                        {
                            mBoss.Icon = (string)json["iconname"];
                        }
                        if (LoginController.JsonDataContainsKey(json, "fresh"))
                        {
                            mBoss.Fresh = (string)json["fresh"];
                        }
                        if (LoginController.JsonDataContainsKey(json, "map"))
                        {
                            mBoss.Map = (string)json["map"];
                        }
                        if (LoginController.JsonDataContainsKey(json, "gopos1"))
                        {
                            mBoss.GoPos1 = (string)json["gopos1"];
                        }
                        if (LoginController.JsonDataContainsKey(json, "gopos2"))
                        {
                            mBoss.GoPos2 = (string)json["gopos2"];
                        }
                        if (LoginController.JsonDataContainsKey(json, "event"))
                        {
                            mBoss.Event = (string)json["event"];
                        }
                        if (LoginController.JsonDataContainsKey(json, "level"))
                        {
                            mBoss.Level = (string)json["level"];
                        }
                        if (LoginController.JsonDataContainsKey(json, "recommend"))
                        {
                            mBoss.Recommend = (string)json["recommend"];
                        }
                        if (LoginController.JsonDataContainsKey(json, "drop"))
                        {
                            mBoss.Drop = (string)json["drop"];
                        }

                        mBossItem.Add(mBoss);
                    }
                    // Rebuilds the list for whatever mType is already set, normally by Init; with
                    // no label set no rows match.
                    ChangePanel();
                }
            }
            catch (System.Exception err)
            {
               Global.AFDebug(err.Message);
            }
        }
    }

    /// <summary>
    /// 加载boss列表
    /// </summary>
    private void CreatBossItem()
    {
        // All pooled rows are hidden first, and only rows whose entry matches mType are shown
        // again.
        foreach (BossItem item in ShowBossItem)
        {
            item.gameObject.SetActive(false);
        }

        bool isFirst = true;//创建第一个BossItem的标志
        mBossNum = 0;
        for (int i = 0; i < mBossItem.Count; i++)
        {
            //类型相符的时候才会Boss显示列表中Item
            if (mBossItem[i].Type == mType)
            {
                //如果已经存在则设置、如果不存在则创建
                if (ShowBossItem != null && ShowBossItem.Count > i)
                {
                    ShowBossItem[i].Type = mBossItem[i].Type;
                    ShowBossItem[i].ID = mBossItem[i].ID;
                    ShowBossItem[i].Name = mBossItem[i].Name;
                    ShowBossItem[i].Icon = mBossItem[i].Icon;
                    ShowBossItem[i].Fresh = mBossItem[i].Fresh;
                    ShowBossItem[i].Map = mBossItem[i].Map;
                    ShowBossItem[i].GoPos1 = mBossItem[i].GoPos1;
                    ShowBossItem[i].GoPos2 = mBossItem[i].GoPos2;
                    ShowBossItem[i].Event = mBossItem[i].Event;
                    ShowBossItem[i].Level = mBossItem[i].Level;
                    ShowBossItem[i].Recommend = mBossItem[i].Recommend;
                    ShowBossItem[i].Drop = mBossItem[i].Drop;
                    ShowBossItem[i].SetDate(); 
                    ShowBossItem[i].gameObject.SetActive(true);
                    mBossNum++; 
                    // The first matching entry becomes the selection, and the block after this
                    // branch shows its details and moves the DownSelected marker onto it.
                    if (isFirst)
                    {
                        SelectedBoss = ShowBossItem[i];
                    }
                }
                else
                {
                    //Instantiate预制
                    GameObject item = UnityEngine.Object.Instantiate(BossItemPrefab) as GameObject;
                    item.name = mBossItem[i].ID.ToString();
                    item.transform.parent = BossItemTran.transform;
                    item.transform.localScale = Vector3.one;
                    item.transform.localPosition = Vector3.zero;
                    BossItem BOSSitem = item.GetComponent<BossItem>();
                    // mTarget lets BossItem.On_Click reach the private Boss_Click on this object
                    // through SendMessage.
                    BOSSitem.mTarget = gameObject;
                    BOSSitem.Type = mBossItem[i].Type;
                    BOSSitem.ID = mBossItem[i].ID;
                    BOSSitem.Name = mBossItem[i].Name;
                    BOSSitem.Icon = mBossItem[i].Icon;
                    BOSSitem.Fresh = mBossItem[i].Fresh;
                    BOSSitem.Map = mBossItem[i].Map;
                    BOSSitem.GoPos1 = mBossItem[i].GoPos1;
                    BOSSitem.GoPos2 = mBossItem[i].GoPos2;
                    BOSSitem.Event = mBossItem[i].Event;
                    BOSSitem.Level = mBossItem[i].Level;
                    BOSSitem.Recommend = mBossItem[i].Recommend;
                    BOSSitem.Drop = mBossItem[i].Drop;
                    BOSSitem.SetDate();

                    //设置BOSS List 滑动对象
                    BOSSitem.mBossDrag.mBOSS = this;
                    ShowBossItem.Add(BOSSitem);
                    mBossNum++;
                    //处理默认第一个
                    if (isFirst)
                    {
                        SelectedBoss = BOSSitem;
                    }
                }
                //设置默认选中boss对象，并且创建boss掉落列表
                if (isFirst)
                {
                    SetShowDate();
                    DownSelected.SetActive(true);
                    DownSelected.transform.position = SelectedBoss.transform.position;
                    isFirst = false;
                }
            }
        }
        //重置表格
        BossGrid.cellWidth = 130f;
        BossGrid.Reposition();
        //拖拽面板大小
        ReSetDragPanel();
        //计算页数
        if (mBossNum % 7 == 0)
        {
            this.Page = mBossNum / 7;
        }
        else
        {
            this.Page = (mBossNum / 7) + 1;
        }
        //设置当前页
        this.CurPage = 0;

        //按钮状态更新
        RightArrow.SetActive(false);
        // Back on page 0, only LeftArrow is shown, and only when a later page exists.
        if (this.Page > 1)
        {
            LeftArrow.SetActive(true);
            LeftArrowAnim();
        }
        else
        {
            LeftArrow.SetActive(false);
        }
        
        Global.uiMsgReceive.JiaZai.SetActive(false);
    }

    /// <summary>
    /// 列表另一个箭头
    /// </summary>
    public void Left_Click()
    {
        //最大页数-1
        if (CurPage >= this.Page - 1)
        {
            return;
        }
        CurPage++;

        if (this.Page > 1)
        {
            //第一页
            if (CurPage == 0)
            {
                RightArrow.SetActive(false);
                LeftArrow.SetActive(true);
                iTween.Stop(RightArrow);
                LeftArrowAnim();
                BossTran.baseClipRegion = new Vector4(389f, -24f, 1020, 178f);
            }
            //最后一页
            else if (CurPage == this.Page - 1)
            {
                LeftArrow.SetActive(false);
                RightArrow.SetActive(true);
                RightArrowAnim();
                iTween.Stop(LeftArrow);
                BossTran.baseClipRegion = new Vector4(389f, -24f, 910, 178f);
            }
        }
        else
        {
            LeftArrow.SetActive(false);
            RightArrow.SetActive(false);
            iTween.Stop(LeftArrow);
            iTween.Stop(RightArrow);
            BossTran.baseClipRegion = new Vector4(389f, -24f, 910, 178f);
        }
    }

    /// <summary>
    /// 列表一个箭头
    /// </summary>
    public void Right_Click()
    {
        //第一条
        if (CurPage < 1)
        {
            return;
        }
        CurPage--;

        if (this.Page > 1)
        {
            //第一页
            if (CurPage == 0)
            {
                RightArrow.SetActive(false);
                LeftArrow.SetActive(true);
                iTween.Stop(RightArrow);
                LeftArrowAnim();
                BossTran.baseClipRegion = new Vector4(389f, -24f, 1020, 178f);
            }
            //最后一页
            else if (CurPage == this.Page - 1)
            {
                LeftArrow.SetActive(false);
                RightArrow.SetActive(true);
                RightArrowAnim();
                iTween.Stop(LeftArrow);
                BossTran.baseClipRegion = new Vector4(389f, -24f, 910, 178f);
            }
        }
        else
        {
            LeftArrow.SetActive(false);
            RightArrow.SetActive(false);
            iTween.Stop(LeftArrow);
            iTween.Stop(RightArrow);
            BossTran.baseClipRegion = new Vector4(389f, -24f, 910, 178f);
        }
    }

    //右向左小箭头
    public void LeftArrowAnim() 
    {
        // Resets the arrow to its start point before tweening, so repeated calls do not drift. It
        // then ping-pongs 20 units over 0.3 seconds in local space.
        LeftArrow.transform.localPosition = new Vector3(-473f, 0f, 0f);
        //动画移动箭头指示
        iTween.MoveTo(LeftArrow, iTween.Hash("position", new Vector3(-493f, 0f, 0f), "time", 0.3f, "EaseType", iTween.EaseType.linear, "loopType", iTween.LoopType.pingPong, "islocal", true));
        
    }

    //左向右小箭头
    public void RightArrowAnim()
    {
        // Mirror of LeftArrowAnim on the right side: reset to 473, then ping-pong to 493.
        RightArrow.transform.localPosition = new Vector3(473f, 0f, 0f);
        //动画移动箭头指示
        iTween.MoveTo(RightArrow, iTween.Hash("position", new Vector3(493f, 0f, 0f), "time", 0.3f, "EaseType", iTween.EaseType.linear, "loopType", iTween.LoopType.pingPong, "islocal", true));      
    }

    /// <summary>
    /// Sets the panel position (-385, 25) and clip offset (-5, 0) to the values BossDrag.Update
    /// targets when CurPage is 0, so the panel is not animated after a rebuild.
    /// </summary>
    private void ReSetDragPanel()
    {
        Transform tempTran = DownSelected.transform;
        Vector3 p = Vector3.zero;
        BossItemTran.transform.localPosition = p;
        tempTran.localPosition = p;
        BossTran.transform.localPosition = new Vector3(-385f, 25f, 0f);
        BossTran.clipOffset = new Vector2(-5f, 0f);
        BossTran.baseClipRegion = new Vector4(389f, -24f, 1020, 178f);
        BossTran.clipSoftness = new Vector2(1f, 1f);
    }

    /// <summary>
    ///创建选中boss的掉落列表
    /// </summary>
    private void CreatDropItem()
    {
        //如果选中boss为空那么不用显示boss掉落数据
        if (SelectedBoss == null)
        {
            return;
        }

        //如果掉落道具没有掉落信息，那么不用显示boss掉落数据  id_id_id
        if (!string.IsNullOrEmpty(SelectedBoss.Drop))
        {
            //请求boss掉落数据前先清除
            foreach (Transform child in ItemTran)
            {
                Object.Destroy(child.gameObject);
            }
            string[] ss = SelectedBoss.Drop.Split('_');
            for (int i = 0; i < ss.Length; i++)
            {
                if (!string.IsNullOrEmpty(ss[i]))
                {
                    // Positions come from the split index, so empty parts are skipped but still
                    // take a slot. Indexes above 11 stop the loop, for at most twelve slots in
                    // rows of six.
                    if (i > 11)
                    {
                        return;
                    }

                    float x = 0.0f;
                    float y = 0.0f;
   
                    // Example: index 7 gives column 1 and row 1, so x is 92 and y is -90.
                    x = (i % 6) * 92.0f;
                    y = -(i / 6) * 90;
                    
                    ItemParam mParam = new ItemParam();
                    mParam.mParent = ItemTran;
                    mParam.mLocalScale = new Vector3(0.791667f, 0.791667f, 1f);
                    mParam.mLocalPos = new Vector3(x, y, 0f);
                    int.TryParse(ss[i], out mParam.mTypeID);
                    // Icon creation is delegated through the ShowItemData message with parent,
                    // scale, position and item type id; a part that is not a number sends type id
                    // 0.
                    AFEngine.MsgDispatch.SendMsg(ID.MsgType.ShowItemData, mParam, false);
                }
            }
        }
    }

    /// <summary>
    /// 响应boss点击事件
    /// </summary>
    /// <param name="mBoss"></param>
    private void Boss_Click(BossItem mBoss)
    {
        // Called by SendMessage from BossItem.On_Click. Clicking the row already selected does
        // nothing, so no new request is sent.
        if (SelectedBoss == mBoss)
        {
            return;
        }
        SelectedBoss = mBoss;
        DownSelected.SetActive(true);
        DownSelected.transform.position = mBoss.transform.position;
        SetShowDate();
    }

    /// <summary>
    /// Boss数据
    /// </summary>
    private struct BossParam
    {
        public string Type;                    //类型
        public int ID;                         //ID
        public string Name;                    //name
        public string Icon;                    //icon
        public string Fresh;                   //刷新时间
        public string Map;                     //地图                     
        public string GoPos1;                  //寻路位置 
        public string GoPos2;                  //寻路位置  
        public string Event;                   //点击事件   
        public string Level;                   //等级
        public string Recommend;               //推荐
        public string Drop;                    //掉落  目前最多十二个掉落
    }

    public void PlaySound()
    {
        Global.OpenCloseSound();
    }
}

/// <summary>
/// Sits on each boss row and turns a horizontal drag into a one-page change of the owning Boss
/// panel, then animates the scroll every frame.
/// </summary>
public class BossDrag : MonoBehaviour
{
    public Boss mBOSS = null;
    public bool isTouch = false;
    public bool isOnDrag = false;
    public bool isLeft = false;
    public bool isRight = false;

    /// <summary>
    /// Only the first drag event after a touch sets the direction, and only if it moves more than
    /// 0.5 units horizontally; isTouch blocks later events until OnPress clears it.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        if (!isTouch)
        {
            if (delta.x > 0.5f)
            {
                isRight = true;
                isOnDrag = true;
            }
            else if (delta.x < -0.5f)
            {
                isLeft = true;
                isOnDrag = true;
            }
            isTouch = true;
        }
    }

    void OnPress()
    {
        // A leftward drag moves forward and a rightward drag moves back, each within 0 to Page-1;
        // the arrow and clip-width updates repeat Boss.Left_Click and Right_Click.
        if (mBOSS.CurPage < mBOSS.Page - 1 && isLeft)
        {
            mBOSS.CurPage++;
        }
        if (mBOSS.CurPage > 0 && isRight)
        {
            mBOSS.CurPage--;
        }

        if (mBOSS.Page > 1)
        {
            //第一页
            if (mBOSS.CurPage == 0)
            {
                mBOSS.RightArrow.SetActive(false);
                mBOSS.LeftArrow.SetActive(true);
                iTween.Stop(mBOSS.RightArrow);
                mBOSS.LeftArrowAnim();
                mBOSS.BossTran.baseClipRegion = new Vector4(389f, -24f, 1020, 178f);
            }
            //最后一页
            else if (mBOSS.CurPage == mBOSS.Page - 1)
            {
                mBOSS.LeftArrow.SetActive(false);
                mBOSS.RightArrow.SetActive(true);
                mBOSS.RightArrowAnim();
                iTween.Stop(mBOSS.LeftArrow);
                mBOSS.BossTran.baseClipRegion = new Vector4(389f, -24f, 910, 178f);
            }
        }
        else
        {
            mBOSS.LeftArrow.SetActive(false);
            mBOSS.RightArrow.SetActive(false);
            iTween.Stop(mBOSS.LeftArrow);
            iTween.Stop(mBOSS.RightArrow);
            mBOSS.BossTran.baseClipRegion = new Vector4(389f, -24f, 910, 178f);
        }

        // Clearing the flags here lets the next touch pick a new direction.
        isTouch = false;
        isLeft = false;
        isRight = false;
    }

    void Update()
    {
        // Eases the panel toward page CurPage, moving its position left by as much as its clip
        // offset moves right, with a step of clip width plus twice the softness. Example: width
        // 1020 and softness 1 give a step of 1022, so page 1 targets x -1407 and clip offset 1017.
        mBOSS.BossTran.transform.localPosition = Vector3.Lerp(mBOSS.BossTran.transform.localPosition, new Vector3(-(mBOSS.CurPage * (mBOSS.BossTran.baseClipRegion.z + mBOSS.BossTran.clipSoftness.x * 2f) + 385f), 25f, 0f), Time.deltaTime * 3f);
        mBOSS.BossTran.clipOffset = Vector2.Lerp(mBOSS.BossTran.clipOffset, new Vector2(mBOSS.CurPage * (mBOSS.BossTran.baseClipRegion.z + mBOSS.BossTran.clipSoftness.x * 2f) - 5f, 0f), Time.deltaTime * 3f);
    }

    /// <summary>
    /// Clears the drag flag set in OnDrag; the click itself is handled by BossItem.On_Click.
    /// </summary>
    void OnClick()
    {
        if (isOnDrag)
        {
            isOnDrag = false;
        }
    }
}

/// <summary>
/// boss每个实体
/// </summary>
public class BossItem : MonoBehaviour
{
    /// <summary>
    /// Row widget for one boss; Boss copies every field from its parsed entry and then calls
    /// SetDate to draw it.
    /// </summary>
    public UISprite BossIcon;
    public UILabel BossName;
    public UILabel BossLevel;
    public BossDrag mBossDrag;

    public GameObject mTarget = null;
    public string Type = string.Empty;
    /// <summary>
    /// -1 marks a widget not yet filled; CreatBossItem sets it from the entry.
    /// </summary>
    public int ID = -1;
    public string Name = string.Empty;
    public string Icon = string.Empty;
    public string Fresh = string.Empty;
    public string Map = string.Empty;
    public string GoPos1 = string.Empty;
    public string GoPos2 = string.Empty;
    public string Event = string.Empty;
    public string Level = string.Empty;
    public string Recommend = string.Empty;
    public string Drop = string.Empty;

    /// <summary>
    /// 点击响应
    /// </summary>
    public void On_Click()
    {
        // Forwards the click to the Boss panel set in mTarget; a widget without a target ignores
        // the click.
        if (mTarget != null)
        {
            mTarget.SendMessage("Boss_Click", this);
        }
    }
    /// <summary>
    /// 数据显示
    /// </summary>
    public void SetDate()
    {
        BossIcon.spriteName = this.Icon;
        BossIcon.MakePixelPerfect();
        BossName.text = this.Name;
        BossLevel.text = this.Level;
        // A world-tab boss with no level text gets its name placed 16 units lower, at -76 instead
        // of -60.
        if (Type == "世界" && string.IsNullOrEmpty(Level))
        {
            BossName.transform.localPosition = new Vector3(0f, -76f);
        }
        else
        {
            BossName.transform.localPosition = new Vector3(0f, -60f);
        }
    }
}
