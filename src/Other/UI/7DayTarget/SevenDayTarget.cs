/*
 * Drives a reward panel from server replies. It asks for data through Global.mInterClient.IconTalk
 * with a talk id and gets each reply through the NPC talk-window message, then routes it by
 * talkid. At startup, reply 102 fills the lock, box and count strings, the points and the
 * countdown, and then asks for 100. Reply 100 either asks for 101 or reads the cached data, and
 * that data builds the left buttons and the boxes. Clicking a left button builds its top buttons.
 * Clicking a top button asks for its version (id+"0"), then its data (id+"1") or the cached copy,
 * builds the drag rows and asks for their claim states (id+"2"). Versions and data are cached as
 * UTF-8 files under LocalSavePath and fetched again only when the server version is higher.
 */
using UnityEngine;
using System.Text;
using System.IO;
using System.Collections.Generic;

public class SevenDayTarget : MonoBehaviour
{
    /// <summary>
    /// Set in CreatBoxs from the last non-empty box entry. It is the divisor for the progress bar
    /// and box positions, and every division checks it is above 0 first.
    /// </summary>
    int MaxPoint = 0;
    /// <summary>
    /// Target of the progress animation: ProGressAnim raises mPoint by one per tick until it
    /// reaches this value.
    /// </summary>
    int UpToPoint = 0;
    /// <summary>
    /// Remaining countdown seconds, taken from the 102 reply and decreased by one each second in
    /// StartCountTime.
    /// </summary>
    int mTime = 0;
    /// <summary>
    /// Index of the selected left button, -1 when none. ClearLeftButtons resets it, so after a
    /// rebuild a click on index 0 is still seen as a change.
    /// </summary>
    public int LButtonState = -1;
    public int TButtonState = -1;
    /// <summary>
    /// One character per left button by index, passed to the button as its lock key. Buttons past
    /// the end of the string get "0".
    /// </summary>
    string LockParam = "0000000";
    /// <summary>
    /// One character per box by index, passed to the box as its state. Boxes past the end get "D".
    /// A 103 reply replaces the whole string.
    /// </summary>
    string BoxParam = "0000";
    /// <summary>
    /// Counts per left button separated by '@', each holding per-top-button counts separated by
    /// ';'. GetButtonNum reads it and SaveNumParam rewrites it.
    /// </summary>
    string NumParam = string.Empty;

    public UIPanel mLButtonClip;
    public UIPanel mDragClip;
    public UILabel mTitleLabel;
    public UILabel mTimeLabel;
    public GameObject mBoxPrefab;
    public GameObject mDragPrefab;
    public GameObject mLButtonPrefab;
    public GameObject mTButtonPrefab;
    public GameObject mProGressObj;
    public Transform mLButtonTran;
    public Transform mTButtonTran;
    public Transform mDragTran;
    public Transform mBoxTran;

    public UILabel mProGressLabel;
    public UISprite mProGressSprite;

    /// <summary>
    /// Points shown on the progress bar. The 102 reply sets it, and FreshProGressBar and
    /// ProGressAnim move it toward UpToPoint.
    /// </summary>
    public int mPoint = 0;

    //本地路径
    string VerFileName = "version.txt";//主界面版本文件名
    /// <summary>
    /// Per-button cache files sit beside this one, named "&lt;buttonid&gt;ver.txt" and
    /// "&lt;buttonid&gt;param.txt".
    /// </summary>
    string ParamFileName = "7daygoal.txt";//主界面数据文件名
    string LocalSavePath = (config.APP_Path + "/cache/data/7daygoal/");

    /// <summary>
    /// Boxes and buttons are stored in creation order, so index i here matches character i of
    /// BoxParam and LockParam.
    /// </summary>
    List<SDTButton> AllBoxes = new List<SDTButton>();
    List<SDTButton> AllLButtons = new List<SDTButton>();
    List<SDTButton> AllTButtons = new List<SDTButton>();
    List<SDTDragObj> AllDragObjs = new List<SDTDragObj>();
    /// <summary>
    /// Latest drag-row data per button id. The id is the talk id with its last digit removed.
    /// </summary>
    Dictionary<string, string> ButtonParam = new Dictionary<string, string>();
    /// <summary>
    /// Server version per button id, recorded only when it is newer than the cache.
    /// SaveNetButtonParam writes it to disk once the matching data has arrived.
    /// </summary>
    Dictionary<string, string> NetButtonVersion = new Dictionary<string, string>();

    void OnEnable()
    {
        // The listener is added here and removed in OnDisable, so replies are handled only while
        // the panel is active.
        AFEngine.MsgDispatch.AddListener((object)(int)PMSG_ID.PMSG_ID_NPCTALKWINDOW, OnNpcTalkWindow);//对话框消息
    }

    void OnDisable()
    {
        AFEngine.MsgDispatch.RemoveListener((object)(int)PMSG_ID.PMSG_ID_NPCTALKWINDOW, OnNpcTalkWindow);//对话框消息
    }

    /// <summary>
    /// Request 102 starts the chain. Its handler requests 100, so the lock, box and count strings
    /// are set before any button or box is built.
    /// </summary>
    void Start()
    {
        //打开界面初始化数据
        Global.mInterClient.IconTalk("daygoals", string.Empty, "102");//请求界面解密信息
    }

    private void OnNpcTalkWindow(object param) //委托事件  处理网络返回数据
    {
        Dictionary<object, object> envet = (Dictionary<object, object>)param;
        // The payload must hold windowid, talkid and msg of these types, or the casts throw.
        int windowid = (int)(int)envet["windowid"];
        int talkid = (int)(int)envet["talkid"];
        string msg = (string)envet["msg"];
        if (windowid == (int)INTER_WINDOW.SevenDayTarget)//界面ID为35
        {
            // Ids 121 to 999 are tested before the switch, so they always count as single-box
            // updates. Ids not listed below and outside that range fall to the default branch.
            if (talkid > 120 && talkid < 1000)//刷新某个宝箱打开状态
            {
                FreshBox(msg, talkid);
            }
            else
            {
                switch (talkid)
                {
                    case 0:
                        break;
                    case 1://刷新按钮完成信息
                        FreshParam(msg);
                        break;
                    case 100://界面版本信息
                        GetNetVer(msg);
                        break;
                    case 101://界面数据信息
                        GetMainDate(msg);
                        break;
                    case 102://界面解密信息
                        // Like most replies, only the text before the first '?' is used.
                        msg = msg.Split(new char[] { '?' })[0];
                        // Example: "1010000_1100_35@2;3@1#86400" gives LockParam "1010000",
                        // BoxParam "1100", mPoint 35, NumParam "2;3@1" and mTime 86400.
                        string[] AllParams = msg.Split(new char[] { '#' });
                        if (AllParams.Length > 0)
                        {
                            string[] KeyBoxParam = AllParams[0].Split(new char[] { '_' });
                            if (KeyBoxParam.Length > 0)
                            {
                                LockParam = KeyBoxParam[0];
                                if (KeyBoxParam.Length > 1)
                                {
                                    BoxParam = KeyBoxParam[1];
                                    if (KeyBoxParam.Length > 2)
                                    {
                                        string[] AllButtomNum = KeyBoxParam[2].Split(new char[] { '@' });
                                        if (AllButtomNum.Length > 0)
                                        {
                                            int.TryParse(AllButtomNum[0], out mPoint);
                                            // Removes the leading points value and its '@', so
                                            // "35@2;3@1" leaves "2;3@1" for NumParam.
                                            NumParam = KeyBoxParam[2].Replace(AllButtomNum[0] + "@", string.Empty);
                                        }
                                    }
                                }
                            }
                            if (AllParams.Length > 1)
                            {
                                // The countdown starts only for a positive value. Otherwise the
                                // time label keeps its text.
                                int.TryParse(AllParams[1], out mTime);
                                if (mTime > 0)
                                {
                                    SetTimeLabel();
                                }
                            }
                        }
                        // Sent after parsing, so buttons and boxes built from the version or data
                        // reply see the new strings.
                        Global.mInterClient.IconTalk("daygoals", string.Empty, "100");//请求版本  根据返回的版本号   比本地高去请求具体数据  否则读本地数据
                        break;
                    case 103://领取宝箱奖励数据
                        FreshBox(msg);
                        break;


                    // Ids such as 50, 51 and 52 stand for button id 5 plus a last digit: 0 is its
                    // version, 1 its data and 2 its claim states.
                    default://1-九个按钮的请求数据
                        switch (talkid % 10)
                        {
                            case 0://请求对应按钮版本号
                                GetTBVer(talkid.ToString(), msg);
                                break;
                            case 1://请求对应按钮数据
                                GetTBDate(talkid.ToString(), msg);
                                break;
                            case 2://请求按钮列表中的领取状态
                                GetRBDate(msg);
                                break;
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Restyles and moves the label. It cancels any running timer before starting a new one-second
    /// repeat, so a second 102 reply does not run two countdowns at once.
    /// </summary>
    void SetTimeLabel()
    {
        mTimeLabel.fontSize = 24;
        mTimeLabel.pivot = UIWidget.Pivot.Right;
        mTimeLabel.transform.localPosition = new Vector3(600, 240, 0);

        this.CancelInvoke("StartCountTime");
        this.InvokeRepeating("StartCountTime", 0, 1);
    }

    /// <summary>
    /// Decreases the counter before formatting. Example: 90061 becomes 90060, shown as 1 day and
    /// 01:01:00. After the label shows 0 days 00:00:00, the next tick takes the else branch, stops
    /// the repeat and shows the end text.
    /// </summary>
    void StartCountTime()
    {
        if (mTime > 0)
        {
            mTime--;
            int day = mTime / (24 * 3600);
            int hours = mTime % (24 * 3600) / 3600;
            int minutes = mTime % (24 * 3600) % 3600 / 60;
            int seconds = mTime % (24 * 3600) % 3600 % 60;
            string strhours = hours.ToString();
            if (hours < 10) strhours = "0" + strhours;
            string strminutes = minutes.ToString();
            if (minutes < 10) strminutes = "0" + strminutes;
            string strseconds = seconds.ToString();
            if (seconds < 10) strseconds = "0" + strseconds;
            mTimeLabel.text = "[00ff00]活动倒计时: [-][ff0000]" + day.ToString() + "天" + strhours + ":" + strminutes + ":" + strseconds + "[-]";
        }
        else
        {
            mTime = 0;
            this.CancelInvoke("StartCountTime");
            mTimeLabel.text = "[ff0000]活动已结束![-]";
        }
    }

    //获得主界面版本信息比较和是否获得主界面数据
    private void GetNetVer(string msg)
    {
        // An unreadable version parses to 0, which is never above the local version, so the cache
        // is used. The local version is 0 unless both cache files exist, so a missing cache forces
        // request 101 whenever the server version is positive. The version file is written here
        // and the data file later in GetMainDate.
        msg = msg.Split(new char[] { '?' })[0];
        int netver = 0;
        int.TryParse(msg, out netver);
        if (netver > GetLocalVer())
        {
            SaveNetParam(LocalSavePath + VerFileName, msg);
            Global.mInterClient.IconTalk("daygoals", string.Empty, "101");//请求界面数据具体数据参数
        }
        else
        {
            // If the cache is missing or has no '#', GetLocalJson yields empty or unusable text
            // and InitParam builds nothing.
            InitParam(GetLocalJson());
        }
    }

    //获得对应按钮界面版本信息比较和是否获得界面数据
    private void GetTBVer(string button, string msg)
    {
        // Example: talk id "50" gives button id "5". A newer version is kept only in memory here.
        // It is written to disk in GetTBDate after the data arrives, so a lost data reply leaves
        // the old cache in place.
        msg = msg.Split(new char[] { '?' })[0];
        int netver = 0;
        int.TryParse(msg, out netver);
        string buttonid = button.Substring(0, button.Length - 1);
        if (netver > GetLocalButtonVer(buttonid))
        {
            if (NetButtonVersion.ContainsKey(buttonid)) NetButtonVersion[buttonid] = msg;
            else NetButtonVersion.Add(buttonid, msg);
            string iTalkId = buttonid + "1";
            Global.mInterClient.IconTalk("daygoals", string.Empty, iTalkId);//请求右侧界面数据具体数据参数
        }
        else
        {
            // Rows built from the cache still request their claim states through CreatDragObjs.
            CreatDragObjs(buttonid, GetLocalButtonParam(buttonid));
        }
    }

    //获得主界面数据和存储主界面数据
    private void GetMainDate(string msg)
    {
        // Saves the server data before building from it, so the next open can read it from the
        // cache when the version matches.
        msg = msg.Split(new char[] { '?' })[0];
        SaveNetParam(LocalSavePath + ParamFileName, msg);
        InitParam(msg);
    }

    //获得对应按钮内容数据和存储数据 生成拖拽条
    private void GetTBDate(string button, string msg)
    {
        // Stores the rows by button id, writes the version and data files, then builds the rows,
        // which in turn asks for claim states.
        msg = msg.Split(new char[] { '?' })[0];
        string buttonid = button.Substring(0, button.Length - 1);
        if (ButtonParam.ContainsKey(buttonid)) ButtonParam[buttonid] = msg;
        else ButtonParam.Add(buttonid, msg);
        SaveNetButtonParam(buttonid);
        CreatDragObjs(buttonid, ButtonParam[buttonid]);
    }

    //刷新对应Drag奖励领取状态
    private void GetRBDate(string msg)
    {
        // The reply must contain at least one comma. States are applied by position to the rows in
        // their current list order. Extra entries are ignored, and rows with no entry keep their
        // state.
        msg = msg.Split(new char[] { '?' })[0];
        if (!string.IsNullOrEmpty(msg) && msg.Contains(","))
        {
            string[] RBMsgs = msg.Split(new char[] { ',' });
            for (int i = 0; i < AllDragObjs.Count; i++)
            {
                if (RBMsgs.Length > i)
                {
                    AllDragObjs[i].ChangeRBState(RBMsgs[i]);
                }
            }
            PaiXu();
        }
    }

    /// <summary>
    /// Exchange sort on isYLQ, ascending. For each slot i it swaps with any later row holding a
    /// smaller value, and swaps their screen positions too, so list order and visual order stay the
    /// same. Example: values 1,0,1 end as 0,1,1.
    /// </summary>
    private void PaiXu()
    {
        for (int i = 0; i < AllDragObjs.Count; i++)
        {
            for (int j = i; j < AllDragObjs.Count; j++)
            {
                SDTDragObj iObj = AllDragObjs[i];
                SDTDragObj jObj = AllDragObjs[j];
                if (iObj.isYLQ > jObj.isYLQ)
                {
                    Vector3 date = iObj.transform.localPosition;
                    iObj.transform.localPosition = jObj.transform.localPosition;
                    jObj.transform.localPosition = date;
                    AllDragObjs[i] = jObj;
                    AllDragObjs[j] = iObj;
                }
            }
        }
    }

    /// <summary>
    /// Expects "title#leftbuttons#boxes". The left part is split on '_' and regrouped into triples
    /// joined by '_', each ended with '#'. Example: "a_b_c_d_e_f" becomes "a_b_c#d_e_f#". With 7
    /// items the seventh is dropped, since a group starts only when 3 items remain.
    /// </summary>
    private void InitParam(string msg)
    {
        if (!string.IsNullOrEmpty(msg) && msg.Contains("#"))
        {
            string[] namArray = msg.Split(new char[] { '#' });
            if (namArray.Length > 0)
            {
                mTitleLabel.text = namArray[0];
                if (namArray.Length > 1)
                {
                    string leftbutton = namArray[1];
                    string[] tempArray = leftbutton.Split(new char[] { '_' });
                    string trueleftbutton = string.Empty;
                    for (int i = 0; i <= tempArray.Length - 3; i = i + 3)
                    {
                        string tempmsg = string.Empty;
                        for (int j = i; j < i + 3; j++)
                        {
                            if (tempArray.Length > j)
                            {
                                if (j % 3 == 0)
                                {
                                    tempmsg += tempArray[j];
                                }
                                else
                                {
                                    tempmsg = tempmsg + "_" + tempArray[j];
                                }
                            }
                        }
                        trueleftbutton = trueleftbutton + tempmsg + "#";
                    }
                    // Left buttons are built before the boxes. Boxes are built only when a third
                    // '#' segment exists.
                    CreatLeftButtons(trueleftbutton);
                    if (namArray.Length > 2)
                    {
                        CreatBoxs(namArray[2]);
                    }
                }
            }
        }
    }
    //生成左侧按钮
    void CreatLeftButtons(string leftbutton)
    {
        // Clears the old buttons first, which resets LButtonState. It then makes one button per
        // non-empty entry, 81 units apart going down; the empty entry after the final '#' is
        // skipped. The lock key is LockParam's character at the same index, and the count is the
        // sum of all top counts for that index.
        if (!string.IsNullOrEmpty(leftbutton) && leftbutton.Contains("#"))
        {
            ClearLeftButtons();
            string[] namArray = leftbutton.Split(new char[] { '#' });
            char[] keys = LockParam.ToCharArray();
            for (int i = 0; i < namArray.Length; i++)
            {
                if (!string.IsNullOrEmpty(namArray[i]))
                {
                    GameObject objClone = (GameObject)Object.Instantiate(mLButtonPrefab);
                    objClone.transform.parent = mLButtonTran;
                    objClone.transform.localScale = Vector3.one;
                    objClone.transform.localPosition = new Vector3(0, -i * 81, 0);
                    SDTButton tempDSTb = objClone.GetComponent<SDTButton>();
                    AllLButtons.Add(tempDSTb);
                    string lockkey = "0";
                    if (keys.Length > i)
                    {
                        lockkey = keys[i].ToString();
                    }
                    tempDSTb.SetDate(i, this, "LB", namArray[i], lockkey);
                    tempDSTb.GetNum(GetButtonNum(i));
                }
            }
            UIScrollView tempusv = mLButtonTran.GetComponent<UIScrollView>();
            if (tempusv != null)
            {
                // Scrolling is turned on only for more than seven buttons.
                if (AllLButtons.Count > 7)
                {
                    tempusv.enabled = true;
                }
                else
                {
                    tempusv.enabled = false;
                }
            }

            // Resets the clip region and list position after each rebuild so the new list starts
            // at the top.
            SetLeftButtonsClip();
        }
    }
    //生成左侧七个按钮对应的顶部按钮
    void CreatTopButtons(string topbutton)
    {
        // Receives the second comma field of the left button's content and needs at least one '_'.
        // Each non-empty item becomes a top button, 170 units apart across. Counts come from
        // GetButtonNum(LButtonState, i), so LButtonState must already be set, as Click_LButton
        // does.
        if (!string.IsNullOrEmpty(topbutton) && topbutton.Contains("_"))
        {
            ClearTopButtons();
            string[] tempA = topbutton.Split(new char[] { '_' });
            for (int i = 0; i < tempA.Length; i++)
            {
                if (!string.IsNullOrEmpty(tempA[i]))
                {
                    GameObject objClone = (GameObject)Object.Instantiate(mTButtonPrefab);
                    objClone.transform.parent = mTButtonTran;
                    objClone.transform.localScale = Vector3.one;
                    objClone.transform.localPosition = new Vector3(i * 170, 0, 0);
                    SDTButton tempDSTb = objClone.GetComponent<SDTButton>();
                    AllTButtons.Add(tempDSTb);
                    tempDSTb.SetDate(i, this, "TB", tempA[i], "0");
                    tempDSTb.GetNum(GetButtonNum(LButtonState, i));
                }
            }
        }
    }
    //创建拖拽条
    void CreatDragObjs(string topbuttonid, string dragparam)
    {
        // Needs at least one '@'. Rows are named from 1, sit 130 units apart and are filled from
        // each non-empty item. The claim-state request goes out only after all rows exist, because
        // GetRBDate applies states by row position.
        if (!string.IsNullOrEmpty(dragparam) && dragparam.Contains("@"))
        {
            ClearDragObjs();
            string[] tempA = dragparam.Split(new char[] { '@' });
            for (int i = 0; i < tempA.Length; i++)
            {
                if (!string.IsNullOrEmpty(tempA[i]))
                {
                    GameObject objClone = (GameObject)Object.Instantiate(mDragPrefab);
                    objClone.name = (i + 1).ToString();
                    objClone.transform.parent = mDragTran;
                    objClone.transform.localScale = Vector3.one;
                    objClone.transform.localPosition = new Vector3(0, -i * 130, 0);
                    SDTDragObj tempDSTb = objClone.GetComponent<SDTDragObj>();
                    AllDragObjs.Add(tempDSTb);
                    tempDSTb.SetDate(tempA[i]);

                }
            }

            //请求该topbutton中各奖励的领取状态
            string iTalkId = topbuttonid + "2";
            Global.mInterClient.IconTalk("daygoals", string.Empty, iTalkId);

            SetDragClip();
        }
    }
    //左按钮点击
    public void Click_LButton(SDTButton button)
    {
        // A click on the already selected button does nothing. LButtonState is updated before
        // every button is told to refresh its look.
        if (LButtonState != button.mIndex)
        {
            LButtonState = button.mIndex;
            foreach (SDTButton tempd in AllLButtons)
            {
                tempd.ChangeLTBState();
            }
            // The content must contain a comma, or indexing the second field throws.
            string content = button.mContent.Split(new char[] { ',' })[1];
            CreatTopButtons(content);
        }
    }
    //顶部按钮点击
    public void Click_TButton(SDTButton button)
    {
        // As with left buttons, a repeat click on the current index is ignored.
        if (TButtonState != button.mIndex)
        {
            TButtonState = button.mIndex;
            foreach (SDTButton tempd in AllTButtons)
            {
                tempd.ChangeLTBState();
            }
            // The version request is sent only when the content has at least two ';' parts. It
            // uses mID, not mIndex, so mID 5 sends "50", and GetTBVer handles that reply as button
            // id "5".
            if (!string.IsNullOrEmpty(button.mContent) && button.mContent.Contains(";") && button.mContent.Split(new char[] { ';' }).Length > 1)
            {
                string iTalkId = button.mID.ToString() + "0";
                Global.mInterClient.IconTalk("daygoals", string.Empty, iTalkId);
            }
        }
    }

    //生成右侧宝箱
    void CreatBoxs(string msg)
    {
        // The first loop scans from the end for the last non-empty entry and takes its first comma
        // field as MaxPoint, then draws the bar. Each entry with a comma becomes a box placed at
        // poolid / MaxPoint of the bar width, capped at 1. Example: MaxPoint 100, poolid 30, width
        // 600 gives x = 180.
        if (!string.IsNullOrEmpty(msg) && msg.Contains("@"))
        {
            string[] BoxSeceMsgs = msg.Split(new char[] { '@' });
            if (BoxSeceMsgs.Length > 0)
            {
                for (int i = BoxSeceMsgs.Length - 1; i >= 0; i--)
                {
                    if (!string.IsNullOrEmpty(BoxSeceMsgs[i]))
                    {
                        string bagmsg = BoxSeceMsgs[i].Split(new char[] { ',' })[0];
                        int.TryParse(bagmsg, out MaxPoint);
                        ShowDownProgress();
                        break;
                    }
                }

                ClearBoxes();
                char[] Keys = BoxParam.ToCharArray();
                for (int j = 0; j < BoxSeceMsgs.Length; j++)
                {
                    if (!string.IsNullOrEmpty(BoxSeceMsgs[j]) && BoxSeceMsgs[j].Contains(","))
                    {
                        string[] BoxMsg = BoxSeceMsgs[j].Split(new char[] { ',' });
                        int poolid = 0;
                        int.TryParse(BoxMsg[0], out poolid);

                        GameObject objClone = (GameObject)Object.Instantiate(mBoxPrefab);
                        objClone.transform.parent = mBoxTran;
                        objClone.transform.localScale = Vector3.one;
                        float boxpos = 0;
                        if (MaxPoint > 0)
                        {
                            boxpos = (float)poolid / MaxPoint;
                            if (boxpos > 1)
                            {
                                boxpos = 1;
                            }
                        }
                       
                        objClone.transform.localPosition = new Vector3(boxpos * mProGressSprite.width, 0, 0);
                        SDTButton BoxBtn = objClone.GetComponent<SDTButton>();
                        AllBoxes.Add(BoxBtn);
                        string isget = "D";
                        if (Keys.Length > j)
                        {
                            isget = Keys[j].ToString();
                        }
                        // The box takes BoxParam's character at its index as its state, or "D"
                        // when the string is shorter.
                        BoxBtn.SetDate(j, this, "Box", BoxSeceMsgs[j], isget);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The fill is capped at 1, but the label is not. Example: mPoint 150 with MaxPoint 100 gives
    /// full scale and the label 150 / 100.
    /// </summary>
    void ShowDownProgress()
    {
        mProGressLabel.text = "[ff0000]" + mPoint.ToString() + "[-] / " + MaxPoint.ToString();
        float sccal = 0;
        if (MaxPoint > 0)
        {
            sccal = (float)mPoint / MaxPoint;
            if (sccal > 1)
            {
                sccal = 1;
            }
        }
        mProGressSprite.transform.localScale = new Vector3(sccal, 1, 1);
        mProGressObj.SetActive(true);
    }

    #region 接受网络界面

    //刷新领取状态界面
    void FreshParam(string msg)
    {
        // The reply looks like "w2t3b1_5": the number between 'w' and 't' is the 1-based left
        // index, the number between 't' and 'b' the 1-based top index, and the part after '_' is
        // the amount added. So this gives left 2, top 3 and +5. If the markers are missing or out
        // of order, Substring throws.
        msg = msg.Split(new char[] { '?' })[0];
        if (!string.IsNullOrEmpty(msg))
        {
            string[] NumArray = msg.Split(new char[] { '_' });
            if (NumArray.Length > 0)
            {
                FreshRBState(NumArray[0]);//刷新一个RbState
                if (NumArray.Length > 1)
                {
                    int addnum = 0;
                    int.TryParse(NumArray[1], out addnum);
                    // While an animation runs, the new amount is added to its target, not to the
                    // partly raised mPoint. Example: animating 10 to 20, then +5, gives a target
                    // of 25.
                    FreshProGressBar((this.IsInvoking("ProGressAnim") ? UpToPoint : mPoint) + addnum);//刷新进度条
                    int ws = NumArray[0].IndexOf("w");
                    int ts = NumArray[0].IndexOf("t");
                    string tempcs = NumArray[0].Substring(ws + 1, ts - ws - 1);
                    int taskcenindex = 0;
                    int.TryParse(tempcs, out taskcenindex);

                    // Matches the button at 1-based position taskcenindex. An out-of-range index
                    // leaves every button unchanged.
                    for (int i = 0; i < AllLButtons.Count; i++)
                    {
                        if (i + 1 == taskcenindex)
                        {
                            AllLButtons[i].FreshNum(addnum);
                            break;
                        }
                    }
                    int bs = NumArray[0].IndexOf("b");
                    string tempttaskid = NumArray[0].Substring(ts + 1, bs - ts - 1);
                    int taskid = 0;
                    int.TryParse(tempttaskid, out taskid);
                    for (int i = 0; i < AllTButtons.Count; i++)
                    {
                        if (i + 1 == taskid)
                        {
                            AllTButtons[i].FreshNum(addnum);
                            break;
                        }
                    }

                    // Lowers the stored count by the same amount, so later rebuilds of the top
                    // buttons show the reduced number.
                    SaveNumParam(taskcenindex, taskid, addnum);
                }
            }
        }
    }
    //刷新对应Drag奖励领取状态
    void FreshRBState(string id)
    {
        // Marks the first row whose ButtonMSG equals the id with "O;". The rows are re-sorted even
        // when no row matches.
        for (int i = 0; i < AllDragObjs.Count; i++)
        {
            if (AllDragObjs[i].ButtonMSG == id)
            {
                AllDragObjs[i].ChangeRBState("O;");
                break;
            }
        }
        PaiXu();
    }

    //刷新进度条
    void FreshProGressBar(int topoint)
    {
        // Stops any running animation. A lower target is shown at once, without refreshing boxes.
        // A higher one climbs one point every 0.025 seconds, about 40 points a second. An equal
        // target changes nothing.
        UpToPoint = topoint;
        this.CancelInvoke("ProGressAnim");
        if (UpToPoint < mPoint)//变少直接出结果
        {
            float sccal = 0;
            if (MaxPoint > 0)
            {
                sccal = (float)UpToPoint / MaxPoint;
                if (sccal > 1)
                {
                    sccal = 1;
                }
            }
            mProGressLabel.text = "[ff0000]" + UpToPoint.ToString() + "[-] / " + MaxPoint.ToString();
            mProGressSprite.transform.localScale = new Vector3(sccal, 1, 1);
            mPoint = UpToPoint;
        }
        else if (UpToPoint > mPoint)
        {
            this.InvokeRepeating("ProGressAnim", 0f, 0.025f);
        }

    }
    //进度条滚动动画
    void ProGressAnim()
    {
        // Each tick adds one point. On reaching the target it snaps to UpToPoint, stops and resets
        // every box from BoxParam. Before that, the first box whose BoxPoint equals the current
        // points takes its BoxParam state, so boxes change as the bar passes them.
        mPoint++;
        float sccal = 0;
        if (mPoint >= UpToPoint)
        {
            this.CancelInvoke("ProGressAnim");
            if (MaxPoint > 0)
            {
                sccal = (float)UpToPoint / MaxPoint;
                if (sccal > 1)
                {
                    sccal = 1;
                }
            }
            mProGressLabel.text = "[ff0000]" + UpToPoint.ToString() + "[-] / " + MaxPoint.ToString();
            mProGressSprite.transform.localScale = new Vector3(sccal, 1, 1);
            mPoint = UpToPoint;
            FreshAllBox();
        }
        else
        {
            if (MaxPoint > 0)
            {
                sccal = (float)mPoint / MaxPoint;
                if (sccal > 1)
                {
                    sccal = 1;
                }
            }
            mProGressLabel.text = "[ff0000]" + mPoint.ToString() + "[-] / " + MaxPoint.ToString();
            mProGressSprite.transform.localScale = new Vector3(sccal, 1, 1);
            char[] Keys = BoxParam.ToCharArray();
            for (int i = 0; i < AllBoxes.Count; i++)
            {
                if (AllBoxes[i].BoxPoint == mPoint)
                {
                    string isget = "D";
                    if (Keys.Length > i)
                    {
                        isget = Keys[i].ToString();
                    }
                    AllBoxes[i].SetBoxState(isget);
                    break;
                }
            }
        }
    }

    //刷新宝箱状态
    void FreshBox(string msg, int boxid = 120)
    {
        // With the default id of 120 (talkid 103), the message replaces BoxParam, and existing
        // boxes stay unchanged until FreshAllBox runs or the boxes are rebuilt. With a larger id,
        // only the first box whose mID equals it takes the message as its state.
        msg = msg.Split(new char[] { '?' })[0];
        if (boxid > 120)
        {
            foreach (SDTButton tempd in AllBoxes)
            {
                if (tempd.mID == boxid)
                {
                    tempd.SetBoxState(msg);
                    return;
                }
            }
        }
        else
        {
            BoxParam = msg;
        }
    }

    void FreshAllBox()
    {
        // Boxes past the end of BoxParam get "D", the same default CreatBoxs uses.
        char[] Keys = BoxParam.ToCharArray();
        for (int i = 0; i < AllBoxes.Count; i++)
        {
            string isget = "D";
            if (Keys.Length > i)
            {
                isget = Keys[i].ToString();
            }
            AllBoxes[i].SetBoxState(isget);
        }
    }
    #endregion

    /// <summary>
    /// L and T are 0-based here. Example with NumParam "2;3@1": GetButtonNum(0) is 5,
    /// GetButtonNum(0,1) is 3, GetButtonNum(1) is 1 and GetButtonNum(2) is 0. Unreadable entries
    /// count as 0.
    /// </summary>
    int GetButtonNum(int L, int T = -1)
    {
        int num = 0;
        if (!string.IsNullOrEmpty(NumParam))
        {
            string[] LArray = NumParam.Split(new char[] { '@' });
            if (LArray.Length > L)
            {
                string[] TArray = LArray[L].Split(new char[] { ';' });
                if (T < 0)//不需要区分t
                {
                    foreach (string s in TArray)
                    {
                        if (!string.IsNullOrEmpty(s))
                        {
                            int tempnum = 0;
                            int.TryParse(s, out tempnum);
                            num += tempnum;
                        }
                    }
                }
                else//需要区分t
                {
                    if (TArray.Length > T)
                    {
                        int.TryParse(TArray[T], out num);
                    }
                }
            }
        }
        return num;
    }

    void SaveNumParam(int L, int T, int point)
    {
        if (!string.IsNullOrEmpty(NumParam))
        {
            string[] LArray = NumParam.Split(new char[] { '@' });
            List<string> afterLeftList = new List<string>();
            string newParam = string.Empty;
            for (int i = 0; i < LArray.Length; i++)
            {
                if (!string.IsNullOrEmpty(LArray[i]))
                {
                    if (i != (L - 1))
                    {
                        afterLeftList.Add(LArray[i]);
                    }
                    else
                    {
                        string[] TArray = LArray[L - 1].Split(new char[] { ';' });
                        List<string> afterTopList = new List<string>();
                        for (int j = 0; j < TArray.Length; j++)
                        {
                            if (!string.IsNullOrEmpty(TArray[j]))
                            {
                                if (j != T - 1)
                                {
                                    afterTopList.Add(TArray[j]);
                                }
                                else
                                {
                                    int oldNum = 0;
                                    int.TryParse(TArray[j], out oldNum);
                                    int newNum = oldNum - point;
                                    if (newNum < 0) newNum = 0;
                                    afterTopList.Add(newNum.ToString());
                                }
                            }
                        }
                        string newTString = string.Empty;
                        foreach (string s in afterTopList)
                        {
                            newTString = newTString + s + ";";
                        }
                        afterLeftList.Add(newTString);
                    }
                }
            }

            // Groups are joined with '@' and no trailing '@', so the result parses the same way in
            // GetButtonNum.
            for (int k = 0; k < afterLeftList.Count; k++)
            {
                if (k == afterLeftList.Count - 1)
                {
                    newParam = newParam + afterLeftList[k];
                }
                else
                {
                    newParam = newParam + afterLeftList[k] + "@";
                }
            }
            Global.AFDebug("oldnum >> " + NumParam + "\nnewnum >> " + newParam);
            NumParam = newParam;
        }
    }

    /// <summary>
    /// Fixed panel offset and clip values that put the left list back at its start after a rebuild.
    /// </summary>
    void SetLeftButtonsClip()
    {
        mLButtonTran.localPosition = new Vector3(0, 249, 0);
        mLButtonClip.clipOffset = new Vector2(0, 1);
        mLButtonClip.baseClipRegion = new Vector4(0, -250, 176, 594);
        mLButtonClip.clipSoftness = new Vector2(1, 1);
    }

    void SetDragClip()
    {
        // The SpringPanel is turned off so a running spring motion does not move the list after it
        // is reset below.
        SpringPanel tempsp = mDragTran.GetComponent<SpringPanel>();
        if (tempsp != null)
        {
            tempsp.enabled = false;
        }

        mDragTran.localPosition = new Vector3(-1, 194, 0);
        mDragClip.clipOffset = new Vector2(0, 9);
        mDragClip.baseClipRegion = new Vector4(0, -152, 1024, 438);
        mDragClip.clipSoftness = new Vector2(1, 1);
    }

    /// <summary>
    /// Destroys every child under the list root and resets the selection, so the next click on any
    /// index counts as a change.
    /// </summary>
    void ClearLeftButtons()
    {
        foreach (Transform t in mLButtonTran)
        {
            Destroy(t.gameObject);
        }
        AllLButtons.Clear();
        LButtonState = -1;
    }

    /// <summary>
    /// Also resets TButtonState, so the first click on the new top buttons sends a request.
    /// </summary>
    void ClearTopButtons()
    {
        foreach (Transform t in mTButtonTran)
        {
            Destroy(t.gameObject);
        }
        AllTButtons.Clear();
        TButtonState = -1;
    }

    void ClearDragObjs()
    {
        // Rows are destroyed and the list emptied, so later claim states and sorting apply only to
        // rows rebuilt afterwards.
        foreach (Transform t in mDragTran)
        {
            Destroy(t.gameObject);
        }
        AllDragObjs.Clear();
    }

    void ClearBoxes()
    {
        foreach (Transform t in mBoxTran)
        {
            Destroy(t.gameObject);
        }
        AllBoxes.Clear();
    }

    /// <summary>
    /// Empties the boxes and hides the bar. The scale is set to 0.001 rather than 0.
    /// </summary>
    void ReSetProGress()
    {
        ClearBoxes();
        mProGressLabel.text = string.Empty;
        mProGressSprite.transform.localScale = new Vector3(0.001f, 1, 1);
        mProGressObj.SetActive(false);
    }

    #region 本地数据
    /// <summary>
    /// Returns 0 unless both the version and data files exist and the version parses. A read error
    /// is logged and also yields 0, which forces a new download.
    /// </summary>
    int GetLocalVer()
    {
        int VerId = 0;
        if (File.Exists(LocalSavePath + VerFileName) && File.Exists(LocalSavePath + ParamFileName))
        {
            try
            {
                byte[] keyValue = Global.ReadBytes(LocalSavePath + VerFileName);
                string tempA = Encoding.UTF8.GetString(keyValue);
                int.TryParse(tempA, out VerId);
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }
        return VerId;
    }

    /// <summary>
    /// Uses the same rule per button: both of that button's files must exist, or the version counts
    /// as 0.
    /// </summary>
    int GetLocalButtonVer(string buttonid)
    {
        int VerId = 0;
        string buttonverpath = LocalSavePath + buttonid + "ver.txt";
        string buttonparampath = LocalSavePath + buttonid + "param.txt";
        if (File.Exists(buttonverpath) && File.Exists(buttonparampath))
        {
            try
            {
                byte[] keyValue = Global.ReadBytes(buttonverpath);
                string tempA = Encoding.UTF8.GetString(keyValue);
                int.TryParse(tempA, out VerId);
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }
        return VerId;
    }

    /// <summary>
    /// Returns an empty string when the file is missing or cannot be read.
    /// </summary>
    string GetLocalJson()
    {
        string json = string.Empty;
        if (File.Exists(LocalSavePath + ParamFileName))
        {
            try
            {
                byte[] keyValue = Global.ReadBytes(LocalSavePath + ParamFileName);
                json = Encoding.UTF8.GetString(keyValue);
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }
        return json;
    }

    /// <summary>
    /// Returns an empty string when missing or unreadable, and CreatDragObjs then builds nothing.
    /// </summary>
    string GetLocalButtonParam(string buttonid)
    {
        string buttonparam = string.Empty;
        string buttonparampath = LocalSavePath + buttonid + "param.txt";
        if (File.Exists(buttonparampath))
        {
            try
            {
                byte[] keyValue = Global.ReadBytes(buttonparampath);
                buttonparam = Encoding.UTF8.GetString(keyValue);
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }
        return buttonparam;
    }

    //存储最新的母版本或者具体数据
    private void SaveNetParam(string savepath, string savestring)
    {
        // Write errors are only logged. A failed write leaves the old file, and the version is
        // checked against it next time.
        try
        {
            byte[] keyValue = Encoding.UTF8.GetBytes(savestring);
            Global.WriteBytes(savepath, keyValue);
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }
    //存储每个按钮对应的具体数据
    private void SaveNetButtonParam(string buttonid)
    {
        // Writes the version file only if the id is in NetButtonVersion, and the data file only if
        // it is in ButtonParam. Each key loop stops at the first match, the same as a key lookup.
        try
        {
            foreach (var item in NetButtonVersion.Keys)
            {
                if (item == buttonid)
                {
                    byte[] keyValue = Encoding.UTF8.GetBytes(NetButtonVersion[buttonid]);
                    Global.WriteBytes(LocalSavePath + buttonid + "ver.txt", keyValue);
                    break;
                }
            }
            foreach (var item in ButtonParam.Keys)
            {
                if (item == buttonid)
                {
                    byte[] keyValue = Encoding.UTF8.GetBytes(ButtonParam[buttonid]);
                    Global.WriteBytes(LocalSavePath + buttonid + "param.txt", keyValue);
                    break;
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }
    #endregion
}
