/*
 * Runs a chat panel. It checks and sends what the player types on the selected channel, shows
 * channel history, and opens an item tip or a player-name menu when a link is clicked. Incoming
 * events arrive through MsgDispatch listeners that are added in OnEnable and removed in OnDisable.
 * GetResMsg records each formatted line in the shared ChatMessage, which keeps two parallel lists
 * of text and channel type. It then rebroadcasts the line as message 32906, which GetMsgFromServer
 * passes to chatScrollPanel. currentSelectPage (0–5) chooses the send path, and curShowingPage
 * (0–6, or 8 for all) chooses what RealFirstShow displays.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using InterMsg;
using AFEngine;


public class Chat : CustomBehavior, ChatEventHandler
{
    /// <summary>
    /// Counts value-11 mouse events while a popup is open. OnMouseEvent closes the popup when the
    /// count passes 1, then resets it to 0.
    /// </summary>
    private int showItemCount = 0;
    public GameObject mFacePanel = null;
    public GameObject HighSpeedPref;//高速聊天界面
    public GameObject Panel;//高速聊天父窗体
    public GameObject changePref;//显示内容预制
    public UILabel SelectButtonFont;//选择聊天频道
    public UILabel Warning;//警告
    public UIInput input;//输入窗口

    public UIScrollBar FaceScroll;//表情Scroll
    public UIPanel uiMessagePanel; //信息窗口
    public GameObject btnTopAll;
    public GameObject btnTopCommon;
    public GameObject btnTopGuild;
    public GameObject btnTopPrivate;
    public GameObject btnTopTeam;
    public GameObject btnTopWorld;
    public GameObject btnTopSystem;

    public ChatScrollPanel chatScrollPanel;

    /// <summary>
    /// Message rows created by AddChatMessage. Inserted rows go to the front. CloseButton_Click
    /// destroys every row and empties the list.
    /// </summary>
    private List<MessObj> messObj = new List<MessObj>();
    private int fontSize = 24; //字体大小
    /// <summary>
    /// AddChatMessage uses this as a cap on messObj, not on characters. An insert is accepted while
    /// the count is at most 32, so the list can reach 33 rows.
    /// </summary>
    private int maxMessageCount = 32; //同时最大显示字的数量
    /// <summary>
    /// Send channel; its values 0–5 match the labels in SetSelectButtonFont. Start and
    /// SelectTalkChanel overwrite the initial 1.
    /// </summary>
    private int currentSelectPage = 1; //当前聊天频道
    public UISprite[] mFaceSprites; //表情
    public GameObject[] LowButton;//底部栏扩展按钮
    private String NameStr = null;//点击人名弹出菜单
    private bool isLoading = false;// loading

    /// <summary>
    /// 上次世界频道聊天的信息
    /// </summary>
    static int LastWorldChatIndex = 0;
    /// <summary>
    /// Together with LastWorldChatIndex above, tracks repeats of identical world-channel text. Both
    /// are static, so every instance shares them and they persist after the panel closes.
    /// </summary>
    static string LastWorldChatMessage = string.Empty;

    /// <summary>
    /// Indexed by message type 0–6. colorStr at the same index gives the color tag AddChatMessage
    /// puts before the label, so both arrays must keep the same order and length.
    /// </summary>
    public static string[] ChanelStr = { "[私聊]", "[普通]", "[队伍]", "[公会]", "[世界]", "[传音]", "[系统]" };
    public static string[] colorStr = { "[8144fc]", "[ffffff]", "[00aeff]", "[15fa04]", "[fa6104]", "[fa6104]", "[fa0404]" };
    /// <summary>
    /// Item position parsed from a ##n,...## marker in the outgoing text and passed with every
    /// send. int.MaxValue means no marker; SendMesButtonClick resets it to that before each send.
    /// </summary>
    private volatile int NewShowItemPos = int.MaxValue;//发送消息道具信息协议
    /// <summary>
    /// Private-chat target. SendMesButtonClick skips TargetName.Length + 1 characters of input,
    /// which matches the "/Name " prefix SelectTalkChanel writes.
    /// </summary>
    private String TargetName = string.Empty; //私聊玩家名字
    private string warn = "请输入任意文字！！";

    /// <summary>
    /// Set while the name menu or the item tip is open. OnMouseEvent does nothing while it is
    /// false.
    /// </summary>
    private bool isShowItemPanel = false;//是否打开道具展示面板
    private bool isShowChatChanel = false;//是否开启聊天频道按钮面板
    private GameObject ButtonPanelPref = null;//按钮面板预制
    private GameObject SHowItemPanel = null;//道具tip面板
    private GameObject HighSpeedPanel = null;//高速界面
    private GameObject ButtonPanel = null;//按钮面板
    private ShowPanel sp = null;
    private Vector3 ShowItemPos;//输出内容位置

    private ChatMessage chatMessage = null;
    /// <summary>
    /// Starts at -30 so the first world message passes the 20-second check at once: with Time.time
    /// at 0, 0 - (-30) = 30 &gt; 20.
    /// </summary>
    private static volatile float LastWorldChatTime = -30f;//上次世界聊天时间，保证20秒发一次
    private XmlDataParse _xmlDataParse;
    private UIAtlas faceAtlas;
    private List<GameObject> showingObjs = new List<GameObject>();
    private ChatText last = null;
    /// <summary>
    /// -1 matches no page, so the first RealFirstShow call always rebuilds the view.
    /// </summary>
    private int curShowingPage = -1;
    /// <summary>
    /// Set by the private and item paths of Init so that Start does not overwrite the channel and
    /// input they prepared.
    /// </summary>
    private bool inited = false;
    private void OnEnable()
    {
        // Each message ID is paired with one handler. OnDisable removes exactly the same pairs, so
        // any new listener must be added in both methods.
        MsgDispatch.AddListener(32897, OnMouseEvent);
        MsgDispatch.AddListener(12561, GetResPrivate);
        MsgDispatch.AddListener(12593, GetResGroup);
        MsgDispatch.AddListener(12577, GetResGuild);
        MsgDispatch.AddListener(12641, GetResWorld);
        MsgDispatch.AddListener(12625, GetResTrumpet);
        MsgDispatch.AddListener(12609, GetResNormal);
        MsgDispatch.AddListener(32902, OnShowItemTip);
        MsgDispatch.AddListener(32903, OnShowName);
        MsgDispatch.AddListener(32906, GetMsgFromServer);
    }
    private void OnDisable()
    {
        MsgDispatch.RemoveListener(32897, OnMouseEvent);
        MsgDispatch.RemoveListener(12561, GetResPrivate);
        MsgDispatch.RemoveListener(12593, GetResGroup);
        MsgDispatch.RemoveListener(12577, GetResGuild);
        MsgDispatch.RemoveListener(12641, GetResWorld);
        MsgDispatch.RemoveListener(12625, GetResTrumpet);
        MsgDispatch.RemoveListener(12609, GetResNormal);
        MsgDispatch.RemoveListener(32902, OnShowItemTip);
        MsgDispatch.RemoveListener(32903, OnShowName);
        MsgDispatch.RemoveListener(32906, GetMsgFromServer);

        // Clears the flag Start sets on the shared ChatMessage. The field is still null if Start
        // has not run.
        if (chatMessage != null)
        {
            chatMessage.isShowChatPanel = false;
        }
    }

    private void OnShowItemTip(object param)
    {
        // The payload must be a string; any other type throws InvalidCastException.
        ShowItemTip((string)param);
    }
    private void OnShowName(object param)
    {
        ShowName((string)param);
    }

    /// <summary>
    /// Expects a Dictionary&lt;string, string&gt; with "way" and "name" keys. "私聊" opens private
    /// chat with that name, and "展示" puts the name into the input on channel 4. Any other way does
    /// nothing, and a null param is ignored.
    /// </summary>
    public override void Init(object param)
    {
        if (param == null)
        {
            return;
        }
        Dictionary<string, string> paramDic = param as Dictionary<string, string>;

        if (paramDic["way"] == "私聊")
        {
            string tName = paramDic["name"];
            //打开聊天界面并弹出私聊界面
            SelectTalkChanel(false, tName);
        }
        else if (paramDic["way"] == "展示")
        {
            string tName = paramDic["name"];
            //向信息界面放到角色名称，通过点击名称弹出菜单
            ShowItem(tName);
        }
    }

    void Awake()
    {
        input.selectAllTextOnFocus = false;
        // Runs in Awake so the scroll panel is ready before Start's FirstShow fills it.
        chatScrollPanel.Init();
        FaceScroll.Karl_IsChange = true;
        FaceScroll.barSize = 0.125f;
    }

    void Start()
    {
        // If Init already set inited, the default channel from Global.lastChatType is skipped, so
        // the private target or item text that Init prepared survives.
        if (!inited)
        {
            SelectTalkChanel(true, string.Empty);
        }
        _xmlDataParse = GameObject.Find("Game").GetComponent<XmlDataParse>();

        // Loaded once and kept in faceAtlas for GetFaceAtlas. If the load yields null, the face
        // sprites keep whatever atlas they already had.
        UIAtlas temp = Resources.Load("GameController/Prefab/Face/FaceAltas", typeof(UIAtlas)) as UIAtlas;
        faceAtlas = temp;
        if (temp != null)
        {
            for (int i = 0; i < mFaceSprites.Length; i++)
            {
                mFaceSprites[i].atlas = temp;
            }
        }

        isLoading = false;
        // Start needs Global.uiMsgReceive._ChatMessage to exist, because every later history read
        // and write goes through this reference.
        chatMessage = Global.uiMsgReceive._ChatMessage;
        chatMessage.isShowChatPanel = true;
        Warning.gameObject.SetActive(false);
        ButtonPanelPref = Resources.Load("GameController/Prefab/Chat/buttonPanel", typeof(GameObject)) as GameObject;//按钮面板预制
        isShowItemPanel = false;
        SetSelectButtonFont();
        isShowChatChanel = false;
        input.label.keepCrispWhenShrunk = UILabel.Crispness.Never;
        btnTopAll.GetComponent<UISprite>().spriteName = "zuoan_hong";
        // 8 selects the view of all channels at once.
        FirstShow(8);
    }

    private void FirstShow(int type)
    {
        RealFirstShow(type);
    }

    private void RealFirstShow(int type)
    {
        // Clicking the tab already shown returns early, so the scroll panel is not rebuilt.
        if (curShowingPage == type)
        {
            return;
        }
        curShowingPage = type;
        UpdateLeftButtonState();
        List<string> selectRes = new List<string>();
        if (type != 8)
        {
            // Gathers the entries whose AllMessageType at the same index matches. For example,
            // types [1,2,4,2] with type 2 select the messages at indices 1 and 3. Both lists must
            // stay the same length, which GetResMsg keeps by adding to both.
            for (int i = 0; i < chatMessage.AllRecieveMessage.Count; i++)
            {
                if (chatMessage.AllMessageType[i] == type)
                {
                    selectRes.Add(chatMessage.AllRecieveMessage[i]);
                }
            }
            if (selectRes.Count > 0)
            {
                chatScrollPanel.Show(type, selectRes.ToArray());
            }
            else
            {
                // An empty selection is passed as null, not as an empty array.
                chatScrollPanel.Show(type, null);
            }
        }
        else
        {
            chatScrollPanel.ShowAll(chatMessage.AllRecieveMessage.ToArray(), chatMessage.AllMessageType.ToArray());
        }
    }
    /// <summary>
    /// 设置选择频道名称
    /// </summary>
    private void SetSelectButtonFont()
    {
        // Values outside 0–5 leave the label unchanged.
        switch (currentSelectPage)
        {
            case 0: SelectButtonFont.text = "私  聊"; break;
            case 1: SelectButtonFont.text = "普  通"; break;
            case 2: SelectButtonFont.text = "队  伍"; break;
            case 3: SelectButtonFont.text = "公  会"; break;
            case 4: SelectButtonFont.text = "世  界"; break;
            case 5: SelectButtonFont.text = "传  音"; break;
        }
    }
    /// <summary>
    /// 选择聊天频道
    /// </summary>
    public void SelectTalkChanel(bool isNormal, string Name)
    {
        if (isNormal)
        {
            currentSelectPage = Global.lastChatType;//默认频道
        }
        else
        {
            if (Name == Global.mInterClient.mMainCharacter.mName)
            {

                return;
            }
            TargetName = Name;
            currentSelectPage = 0;
            input.value = "/" + TargetName + " ";
            inited = true;
        }
        SetSelectButtonFont();
    }

    /// <summary>
    /// 装备链接跳转至聊天频道
    /// </summary>
    /// <param name="name"></param>
    void ShowItem(String name)
    {
        // Marks the panel as prepared so Start keeps channel 4 and this input text instead of
        // restoring the saved channel.
        inited = true;
        currentSelectPage = 4;
        input.value = name;
        SetSelectButtonFont();

    }

    /// <summary>
    /// 道具链接tip
    /// </summary>
    /// <returns></returns>
    void ShowItemTip(string text)
    {
        StartCoroutine(TransformItemTip(text));
    }
    void OnMouseEvent(object param)
    {
        // The int payload is only compared with 11. Every other value still reaches the
        // isClosePanel and isClickPanel checks while the item tip is open.
        int i = (int)param;
        if (isShowItemPanel)//如果道具展示窗口打开
        {
            if (SHowItemPanel != null && sp != null)//道具展示
            {
                // An 11 event that is not a click inside the tip counts toward closing; the second
                // such event destroys the tip.
                if (i == 11 && !sp.isClickPanel)//点击到另一个窗口位置，关闭道具窗口
                {
                    showItemCount++;
                    if (showItemCount > 1)
                    {
                        showItemCount = 0;
                        if (SHowItemPanel != null)
                        {
                            Destroy(SHowItemPanel);
                            SHowItemPanel = null;
                            sp = null;
                        }
                        isShowItemPanel = false;
                        return;
                    }
                }
                // When ShowPanel reports isClosePanel, the tip closes at once, whatever the
                // counter says.
                if (sp.isClosePanel)//如果是点击自己窗口
                {
                    if (SHowItemPanel != null)
                    {
                        if (showItemCount>0)
                        {
                            showItemCount = 0;
                        }
                        Destroy(SHowItemPanel);
                        SHowItemPanel = null;
                        sp = null;
                    }
                    isShowItemPanel = false;
                    return;
                }
                else if (sp.isClickPanel)
                {
                    // Consumes the inside-click flag so only the one event it marked is ignored.
                    sp.isClickPanel = false;
                }

            }
            else if (i == 11)
            {
                showItemCount++;
                if (showItemCount > 1)
                {
                    showItemCount = 0;
                    if (ButtonPanel != null)
                    {
                        Destroy(ButtonPanel);
                        ButtonPanel = null;
                    }
                    isShowItemPanel = false;
                }
            }
        }
    }


    void Update2()
    {
        // Hides the loading indicator once uiMessagePanel's local z rises above -9. The flag makes
        // this happen once per loading cycle.
        if (!isLoading)
        {
            if (uiMessagePanel.transform.localPosition.z > -9f)
            {
                isLoading = true;
                UnLoading();
            }
        }
        // Each parser flag is cleared when handled, so one parser event produces one tip or one
        // menu.
        if (_xmlDataParse != null && _xmlDataParse.isShowItem)//链接道具名称tip,XmlDataParse为xml解析器，属于公用解析器，需要有改变道具名称的事件，在此处解析
        {
            StartCoroutine(TransformItemTip(_xmlDataParse.ItemAttr));
            _xmlDataParse.isShowItem = false;
        }

        if (_xmlDataParse != null && _xmlDataParse.isShowName)//链接玩家名字，xml解析器
        {
            _xmlDataParse.isShowName = false;
            NameStr = _xmlDataParse.NameStr;
            ClickName();
        }
    }

    private void SetScrollViewToBottom()
    {
        if (showingObjs.Count > 0)
        {
            // Scrolls so the last row sits near the view. Example: last row at y = -400 gives y =
            // -150, clipOffset y = -150 and panel y = 160. Clip offset and panel y always sum to
            // 10.
            float y = 250;
            y += showingObjs[showingObjs.Count - 1].transform.localPosition.y;
            uiMessagePanel.GetComponent<UIPanel>().clipOffset = new Vector3(0, y);
            var v = uiMessagePanel.transform.localPosition;
            v.y = 10 - y;
            uiMessagePanel.transform.localPosition = v;
        }
    }

    /// <summary>
    /// Static, so any code can post a type-6 line without an instance. It reaches this class
    /// through the 32906 listener in GetMsgFromServer while an instance is enabled.
    /// </summary>
    public static void AddSystemMsg(string msg)
    {
        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic["type"] = 6;
        paramDic["msg"] = msg;
        AFEngine.MsgDispatch.SendMsg(32906, paramDic);
    }

    public static void AddQitaMsg(int type, string msg)
    {
        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic["type"] = type;
        paramDic["msg"] = msg;
        AFEngine.MsgDispatch.SendMsg(32906, paramDic);
    }

    private void GetMsgFromServer(object pp)
    {
        // Expects a Dictionary<string, object> holding an int "type" and a string "msg", the shape
        // AddSystemMsg and AddQitaMsg build.
        Dictionary<string, object> paramDic = (Dictionary<string, object>)pp;
        int type = (int)paramDic["type"];
        string msg = (string)paramDic["msg"];
        chatScrollPanel.Add(type, msg);
    }

    private void RefreshLoc()
    {
        // Stacks rows top to bottom at x = -531. Each row's y is the previous row's y minus its
        // own RealHeight. For example, heights 30 and 40 place rows at 0 and -40.
        for (int i = 0; i < showingObjs.Count; i++)
        {
            GameObject go = showingObjs[i];
            ChatText ct = go.GetComponent<ChatText>();
            if (i == 0)
            {
                go.transform.localPosition = new Vector3(-531, 0, 0);
            }
            else
            {
                go.transform.localPosition = new Vector3(-531f, showingObjs[i - 1].transform.localPosition.y - ct.RealHeight());
            }
            go.SetActive(true);
            ct.UpdateCollider2();
        }
        SetScrollViewToBottom();
    }

    /// <summary>
    /// 点击人名打开菜单
    /// </summary>
    private void ShowName(String name)
    {
        NameStr = name;
        ClickName();
    }
    private void ClickName()
    {
        // Checks the player's own name before destroying anything, so an existing popup stays open
        // in that case.
        if (NameStr == Global.mInterClient.mMainCharacter.mName)
        {
            Global.Alert("无法对自己进行操作！");
            return;
        }
        if (ButtonPanel != null)
        {
            Destroy(ButtonPanel);
            ButtonPanel = null;
        }
        // The name menu and the item tip are exclusive: opening the menu destroys any tip and
        // resets the close counter.
        if (SHowItemPanel != null)
        {
            Destroy(SHowItemPanel);
            SHowItemPanel = null;
            sp = null;
            showItemCount = 0;
        }
        //显示按钮面板
        ButtonPanel = GameObject.Instantiate((UnityEngine.GameObject)ButtonPanelPref) as GameObject;
        ButtonPanel.transform.parent = this.gameObject.transform;
        ButtonPanel.transform.position = ShowItemPos;
        // This local position overrides the world position set just before it.
        ButtonPanel.transform.localPosition = new Vector3(372, -114, 0);
        // Caps the menu 40 units below Global.mRTAnchor's local y. With the anchor at 60, the cap
        // is 20, and -114 stays unchanged.
        if (ButtonPanel.transform.localPosition.y > Global.mRTAnchor.transform.localPosition.y - 40f)
            ButtonPanel.transform.localPosition = new Vector3(ButtonPanel.transform.localPosition.x, Global.mRTAnchor.transform.localPosition.y - 40f, ButtonPanel.transform.localPosition.z);
        ButtonPanel.transform.localScale = Vector3.one;

        // Points every UIButtonMessage in the menu at this object, so the menu buttons' messages
        // are sent to this component.
        UIButtonMessage[] ubm = ButtonPanel.GetComponentsInChildren<UIButtonMessage>();
        for (int i = 0; i < ubm.Length; i++)
        {
            ubm[i].target = this.gameObject;
        }

        isShowItemPanel = true;
    }
    /// <summary>
    /// 关闭ButtonPanel
    /// </summary>
    void CloseButtonPanel()
    {
        Destroy(ButtonPanel);
        ButtonPanel = null;
        // Clears NameStr, so callers must use the name before calling this.
        NameStr = String.Empty;
    }
    /// <summary>
    /// 翻译道具链接
    /// </summary>
    /// <param name="item_param"></param>
    IEnumerator TransformItemTip(String item_param, int waitCount = 0)
    {
        // The first call runs immediately. Retries wait one second, giving the requested item
        // description time to arrive.
        if (waitCount > 0)
        {
            yield return new WaitForSeconds(1f);
        }

        // The text is comma-separated. Field 0 is the item name, field 1 an optional type ID, and
        // fields 2–36 the item stats. A missing or zero ID is looked up by name.
        string[] param = item_param.Split(new char[] { ',' });
        if (param.Length > 0)
        {
            String name = param[0];
            int type_id = 0;
            if (param.Length > 1)
            {
                int.TryParse(param[1], out type_id);
            }
            if (type_id == 0)
            {
                type_id = FindItemID(name);
            }
            // If the description is unknown, call 0 requests it and schedules retry 1. Retries 1
            // and 2 schedule the next one, and retry 3 gives up, so at most three delayed attempts
            // follow.
            if (!Global.mInterClient.mItemDesp2.ContainsKey(type_id))
            {
                if (waitCount == 0)
                {
                    Global.mInterClient.GetItemDesp(type_id, name);
                    StartCoroutine(TransformItemTip(item_param, 1));
                }
                else if (waitCount < 3)
                {
                    StartCoroutine(TransformItemTip(item_param, waitCount + 1));
                }
                yield break;
            }
            InterMsg.InterItem item = new InterMsg.InterItem();
            item.mTypeID = type_id;
            InterMsg.InterItemDef itemdesp = Global.mInterClient.mItemDesp2[type_id];
            item.mCritRate = itemdesp.mCritRate;
            // Short input is padded to 37 fields of "0". Luck, both durability slots and field 36
            // are then taken from the item definition. For "Sword,1001", only "Sword" is copied,
            // because the loop stops before the last field.
            if (param.Length <= 36)
            {
                string[] t = new string[37];
                for (int i = 0; i < 37; ++i)
                {
                    t[i] = "0";
                }
                for (int i = 0; i < param.Length - 1; i++)
                {
                    t[i] = param[i];
                }
                t[3] = itemdesp.mLuck.ToString();
                t[4] = itemdesp.mDurationMax.ToString();
                t[5] = t[4];
                t[36] = itemdesp.mComatEffectiveness.ToString();
                param = t;
            }
            // Each field goes through int.Parse, so a non-numeric field throws FormatException and
            // no tip is shown.
            if (param.Length > 36)
            {
                item.mItemlevel = int.Parse(param[2]);
                item.mLuck = int.Parse(param[3]);
                item.mDuraMax = int.Parse(param[4]);
                item.mDuration = int.Parse(param[5]);
                item.mItemFlags = int.Parse(param[6]);
                item.mAddAC = int.Parse(param[7]);
                item.mAddMAC = int.Parse(param[8]);
                item.mAddDC = int.Parse(param[9]);
                item.mAddMC = int.Parse(param[10]);
                item.mAddSC = int.Parse(param[11]);
                item.mProtect = int.Parse(param[12]);
                item.mAddHp = int.Parse(param[13]);
                item.mAddMp = int.Parse(param[14]);
                item.mUpgradeCount = int.Parse(param[15]);
                item.mWashPrayAdd1 = int.Parse(param[16]);
                item.mWashPrayAdd2 = int.Parse(param[17]);
                item.mWashPrayAdd3 = int.Parse(param[18]);
                item.mWashPrayAdd4 = int.Parse(param[19]);
                item.mWashPrayflags1 = int.Parse(param[20]);
                item.mWashPrayflags2 = int.Parse(param[21]);
                item.mWashPrayflags3 = int.Parse(param[22]);
                item.mWashPrayflags4 = int.Parse(param[23]);
                item.mStrongHp = int.Parse(param[24]);
                item.mStrongMp = int.Parse(param[25]);
                item.mStrongAc = int.Parse(param[26]);
                item.mStrongAcMax = int.Parse(param[27]);
                item.mStrongMac = int.Parse(param[28]);
                item.mStrongMacMax = int.Parse(param[29]);
                item.mStrongDc = int.Parse(param[30]);
                item.mStrongDcMax = int.Parse(param[31]);
                item.mStrongMc = int.Parse(param[32]);
                item.mStrongMcMax = int.Parse(param[33]);
                item.mStrongSc = int.Parse(param[34]);
                item.mStrongScMax = int.Parse(param[35]);
                item.mComat_effectiveness = int.Parse(param[36]);
                //创建tip
                ItemTipPanel.Instance.Init(item, 0, "", true, true, -2);
            }
        }
    }
    /// <summary>
    /// 查找itemID
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    private int FindItemID(String name)
    {
        // Linear scan returning the type ID of the first definition with that exact name, or 0 if
        // none matches.
        Dictionary<int, InterMsg.InterItemDef> itemList = Global.mInterClient.mItemDesp2;
        foreach (KeyValuePair<int, InterMsg.InterItemDef> kvp in itemList)
        {
            if (kvp.Value.mName == name)
            {
                return kvp.Value.mTypeID;
            }
        }
        return 0;
    }
    /// <summary>
    /// 字符处理
    /// </summary>
    /// <param name="desp"></param>
    /// <returns></returns>
    private String TipStringHander(String desp)
    {
        // Converts HTML-like markup to NGUI tags. For example, "<font
        // color='#ff0000'>Hi</font><br>" becomes "[ff0000]Hi\n". Null or empty input is returned
        // unchanged.
        if (!String.IsNullOrEmpty(desp))
        {
            desp = desp.Replace("<br>", "\n");
            desp = desp.Replace("<br/>", "\n");
            desp = desp.Replace("</br>", String.Empty);
            desp = desp.Replace("<font color='#", "[");
            desp = desp.Replace("'>", "]");
            desp = desp.Replace("</font>", String.Empty);
        }
        return desp;
    }

    /// <summary>
    /// 显示从服务器发来的数据
    /// </summary>
    /// <param name="text"></param>
    /// <param name="count"></param>
    /// <param name="isInserst"></param>
    private void AddChatMessage(String text, int count, bool isInserst)
    {
        StringBuilder sb = new StringBuilder();
        // count is an index into AllMessageType, and the type there picks both the color and the
        // channel label.
        sb.Append(colorStr[chatMessage.AllMessageType[count]]);
        sb.Append(ChanelStr[chatMessage.AllMessageType[count]]);
        sb.Append(" ");
        // For type 6 the color is closed right after the label, so system text keeps its own color
        // tags. Other types wrap the whole text, as in "[fa6104][世界] text[-]".
        if (chatMessage.AllMessageType[count] == 6)
        {
            sb.Append("[-]");
            sb.Append(text);
        }
        else
        {
            sb.Append(text);
            sb.Append("[-]");
        }

        GameObject go = NGUITools.AddChild(uiMessagePanel.gameObject, changePref);
        // 更新内容
        ChatText newText = go.GetComponent<ChatText>();
        newText.init(this, fontSize, (int)uiMessagePanel.baseClipRegion.z - 35, chatMessage.AllMessageType[count], sb.ToString(), true);
        
        showingObjs.Add(go);
        MessObj tempMessObj;
        tempMessObj = new MessObj();
        tempMessObj.chatText = newText;
        tempMessObj.oj = go;
        tempMessObj.type = chatMessage.AllMessageType[count];
        // On insert with room, the new row is pushed far back in z and attached above the current
        // first row. With more than 32 rows, the new row is destroyed instead.
        if (isInserst && messObj.Count <= maxMessageCount)
        {
            if (messObj.Count > 0)
            {
                newText.transform.localPosition = new Vector3(0, 0, -10000f);
                newText.StartCoroutine(newText.AppendAttachChatTextTop(messObj[0].chatText));
            }
            messObj.Insert(0, tempMessObj);
        }
        else if (!isInserst)
        {
            messObj.Add(tempMessObj);
        }
        else
        {
            tempMessObj.chatText.StopAllCoroutines();
            Destroy(tempMessObj.oj);
        }
    }


    private void Loading()
    {
        isLoading = true;
        // Loading and UnLoading toggle the shared JiaZai indicator. UnLoading only acts while
        // isLoading is set.
        Global.uiMsgReceive.JiaZai.SetActive(true);
    }

    private void UnLoading()
    {
        if (isLoading)
        {
            isLoading = false;
            Global.uiMsgReceive.JiaZai.SetActive(false);
        }
    }

    private void ShowChatChanel()
    {
        if (isShowChatChanel)
        {
            for (int i = 0; i < LowButton.Length; i++)
            {
                // Opening moves each bottom button still at or below 37*(i+1) up to 60*(i+1) over
                // 0.05*(i+1) seconds. For i = 2, the threshold is 111, the target 180 and the time
                // 0.15 s.
                if (LowButton[i].transform.localPosition.y <= 37 * (i + 1))
                {
                    object[] args = new object[]{ 
                    "position", new Vector3(LowButton[i].transform.localPosition.x,60 * (i + 1), LowButton[i].transform.localPosition.z),
                    "islocal", true,
                    "time", 0.05f * (i + 1f),
                    "EaseType", iTween.EaseType.linear
                };
                    iTween.MoveTo(LowButton[i], iTween.Hash(args));
                }
            }
        }
        else
        {
            for (int i = 0; i < LowButton.Length; i++)
            {
                // Closing moves every button with y of 0 or more back to the origin, with the same
                // staggered timing.
                if (LowButton[i].transform.localPosition.y >= 0)
                {
                    object[] args = new object[]{ 
                    "position", new Vector3(0, 0, 0),
                    "islocal", true,
                    "time", 0.05f * (i + 1f),
                    "EaseType", iTween.EaseType.linear
                };
                    iTween.MoveTo(LowButton[i], iTween.Hash(args));
                }
            }
        }
    }

    private void SendMessageToServer(int type, String text, string target, string GPS)
    {
        StringBuilder sb = new StringBuilder();
        // User text first has "url", "vrl", "URL" and "VRL" replaced by "***". The GPS link is
        // appended afterwards, and its "[url=" and "[/url]" are switched to the vrl form. Example:
        // "see url" becomes "see ***".
        sb.Append(text).Replace("url", "***").Replace("vrl", "***").Replace("URL", "***").Replace("VRL", "***").Append(GPS).Replace("[url=", "[vrl=").Replace("[/url]", "[/vrl]");
        text = sb.ToString();
        switch (type)
        {
            // Private text arrives with the space that followed the name. Substring(1) drops it,
            // so " hello" is sent as "hello".
            case 0: Global.mInterClient.PrivateChat(target, text.Substring(1), NewShowItemPos); break;
            case 1: Global.mInterClient.NormalChat(text, NewShowItemPos); break;
            case 2: Global.mInterClient.GroupChat(text, NewShowItemPos); break;
            case 3: Global.mInterClient.GuildChat(text, NewShowItemPos); break;
            case 4: Global.mInterClient.WorldChat(text, NewShowItemPos); break;
            case 5: Global.mInterClient.HornChat(text, NewShowItemPos); break;
        }
    }

    /// <summary>
    /// 高速聊天
    /// </summary>
    /// <param name="text"></param>
    public void HighSpeedTalk(String text)
    {
        // Appends rather than replaces, then hides any warning shown.
        input.value += text;
        SetWarningActive();
    }
    /// <summary>
    /// 关闭高速聊天
    /// </summary>
    public void CloseHighSpeed()
    {
        Destroy(HighSpeedPanel);
        HighSpeedPanel = null;
    }

    private void SetWarningActive()
    {
        Warning.gameObject.SetActive(false);
    }

    //弹出玩家信息界面，并执行查看信息方法
    void ckzb_Click()
    {
        // Order matters: CloseButton_Click saves the channel, the info window opens with NameStr,
        // and only then does CloseButtonPanel clear NameStr.
        CloseButton_Click();
        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("角色信息", null, NameStr), null);
        CloseButtonPanel();
    }
    void jwhy_Click()
    {
        AFEngine.MsgDispatch.SendMsg(32804, NameStr);
        CloseButtonPanel();
    }
    //弹出私聊
    void siliao_Click()
    {
        SelectTalkChanel(false, NameStr);
        CloseButtonPanel();
    }
    //邀请组队
    void yqzd_Click()
    {
        if (NameStr == Global.mInterClient.mMainCharacter.mName)
        {
            Global.Alert("不能邀请自己组队！");
            return;
        }
        else
        {
            AFEngine.MsgDispatch.SendMsg(32800, NameStr);
        }
        CloseButtonPanel();
    }
    /// <summary>
    /// 表情选择
    /// </summary>
    /// <param name="sender"></param>
    void SelectFace(GameObject sender)
    {
        if (sender != null)
        {
            int faceID = 0;
            // The face ID comes from the sender's object name. IDs 1–20 are always inserted as
            // "[%n%]". Higher IDs are inserted only while VIP.VIPTIME > 0; otherwise message 32808
            // is sent with 1. A non-numeric or zero name does nothing.
            int.TryParse(sender.name, out faceID);
            if (faceID > 0 && faceID <= 20)
            {
                input.value += "[%" + sender.name + "%]";
            }
            else if (faceID > 20)//大于20为vip表情
            {
                //如果VIP时间大于0为vip
                if (VIP.VIPTIME > 0)
                {
                    input.value += "[%" + sender.name + "%]";
                }
                else//发送开通VIP界面消息
                {
                    AFEngine.MsgDispatch.SendMsg(32808, 1);
                }
            }
        }
    }
    //高速聊天 预制
    public void HighSpeedButton_click()
    {
        // Face panel and quick-chat panel are exclusive. The quick-chat button toggles
        // HighSpeedPanel, creating it at local (430, 0).
        mFacePanel.SetActive(false);
        if (HighSpeedPanel == null)
        {
            HighSpeedPanel = NGUITools.AddChild(Panel, HighSpeedPref);
            HighSpeedPanel.transform.localScale = Vector3.one;
            HighSpeedPanel.transform.localPosition = new Vector3(430, 0);
            HighSpeed hs = HighSpeedPanel.GetComponent<HighSpeed>();
            hs.Init(this);
        }
        else
        {
            Destroy(HighSpeedPanel);
            HighSpeedPanel = null;
        }
    }
    /// <summary>
    /// 关闭窗体
    /// </summary>
    private void CloseButton_Click()
    {
        // Saves currentSelectPage into Global.lastChatType so the next Start restores this
        // channel.
        chatMessage.isShowChatPanel = false;
        for (int i = 0; i < messObj.Count; i++)
        {
            messObj[i].chatText.StopAllCoroutines();
            Destroy(messObj[i].oj);
        }
        messObj.RemoveRange(0, messObj.Count);
        Global.lastChatType = currentSelectPage;
    }
    /// <summary>
    /// 是否显示聊天频道按钮面板
    /// </summary>
    public void CurrentChatButton_Click()
    {
        isShowChatChanel = !isShowChatChanel;
        ShowChatChanel();
    }
    /// <summary>
    /// 发送信息到服务器
    /// </summary>
    public void SendMesButton_Click()
    {
        SendMesButtonClick(string.Empty);
    }
    private void SendMesButtonClick(string GPS)
    {
        // GPS is extra link text. SendGPSPos passes a location link, while the send button passes
        // an empty string.
        mFacePanel.SetActive(false);
        string text = input.value;
        NewShowItemPos = int.MaxValue;

        // Example: "look ##12,Sword## here" matches "##12,Sword##". The comma is at index 4, so
        // Substring(2, 2) gives "12" and NewShowItemPos becomes 12.
        System.Text.RegularExpressions.Regex Re = new System.Text.RegularExpressions.Regex(@"##\d+,\S+?##");
        System.Text.RegularExpressions.Match m = Re.Match(text);
        if (m.Success)
        {
            string tempNew = m.Value;
            int tempInt;
            if (tempNew.Contains(",") && int.TryParse(tempNew.Substring(2, tempNew.IndexOf(",") - 2), out tempInt))
            {
                NewShowItemPos = tempInt;
            }
            else
            {
                NewShowItemPos = int.MaxValue;
            }
        }
        // Without VIP, any face tag above 20 blocks the send and clears the input. For example,
        // "[%23%]" yields Substring(2, 2) = "23", which is above 20.
        if (VIP.VIPTIME <= 0)
        {
            Regex regex2 = new Regex(@"\[%\d+?%]");
            System.Text.RegularExpressions.MatchCollection face = regex2.Matches(text);
            if (face.Count > 0)
            {
                // 表情
                string fFace = string.Empty;
                int tempFace = 0;
                foreach (Match faceInfo in face)
                {
                    fFace = faceInfo.Value.Substring(2, faceInfo.Value.Length - 4);
                    if (int.TryParse(fFace, out tempFace) && tempFace > 20)
                    {
                        Global.Alert("不能发送VIP表情，请重新输入！");
                        input.value = string.Empty;
                        return;
                    }
                }
            }
        }

        Encoding ee = Encoding.GetEncoding("UTF-8");
        int length = 0;
        if (ee != null)
        {
            // The limit counts UTF-8 bytes, not characters. A CJK character takes 3 bytes, so 165
            // of them (495 bytes) pass and 166 (498 bytes) are refused.
            length = ee.GetByteCount(text);
        }
        if (length > 496)
        {
            Global.Alert("发送字数超过限制，请重新输入！");
            return;
        }
        // Private messages save only the text after the name, further down.
        if (currentSelectPage != 0)
        {
            Global.saveLastWords = input.value;
        }
        // An empty input can still be sent when a GPS link is attached.
        if (text.Length >= 1 || GPS != string.Empty)
        {
            if (currentSelectPage == 0)//私聊
            {
                if (TargetName == string.Empty || TargetName == null)
                {
                    Global.Alert("缺少私聊对象!!");
                    return;
                }
                string contentText;
                try
                {
                    // Skips the name and one character without checking that they actually read
                    // "/Name ". For "/Bob hello" with target "Bob", this gives " hello". Input
                    // shorter than the name plus one throws and shows the missing-target alert.
                    contentText = text.Substring(TargetName.Length + 1);
                }
                catch
                {
                    Global.Alert("缺少私聊对象!!");
                    return;
                }
                if (contentText != null)
                {
                    string pureContentText = contentText.Trim();
                    if (pureContentText == string.Empty && string.IsNullOrEmpty(GPS))
                    {
                        Global.Alert("请在名字后输入私聊内容!!");
                        return;
                    }
                }

                SendMessageToServer(0, contentText, TargetName, GPS);
                Global.saveLastWords = contentText;
                Global.saveLastName = TargetName;
                input.value = "/" + TargetName + " ";
            }
            else if (currentSelectPage == 4)
            {
                // The cooldown is 20 seconds scaled by Time.timeScale. LastWorldChatTime is
                // static, so every instance shares the limit.
                if (Time.time - LastWorldChatTime > 20 * Time.timeScale)
                {
                    // LastWorldChatIndex resets to 1 on new text and rises with each identical
                    // send. Four identical messages go through; the fifth and any later repeat are
                    // refused until the text changes.
                    if (input.value == LastWorldChatMessage)
                    {
                        LastWorldChatIndex++;
                        if (LastWorldChatIndex >= 5)
                        {
                            Global.Alert("您已经重复说过同一句话了，换一句吧？");
                            return;
                        }
                        else
                        {
                            LastWorldChatTime = Time.time;
                            LastWorldChatMessage = text;
                            input.value = string.Empty;
                            SendMessageToServer(currentSelectPage, text, string.Empty, GPS);
                        }
                    }
                    else
                    {
                        LastWorldChatIndex = 1;
                        LastWorldChatTime = Time.time;
                        LastWorldChatMessage = text;
                        input.value = string.Empty;
                        SendMessageToServer(currentSelectPage, text, string.Empty, GPS);
                    }
                }
                else
                {
                    // Remaining wait. With timeScale 1, a last send at 100 and the time now 107.4,
                    // this gives (int)(20 - 7.4) = 12 seconds.
                    int i = (int)(20f - (Time.time - LastWorldChatTime) / Time.timeScale);
                    Global.Alert("世界频道发言还需间隔" + i + "秒！");
                }
            }
            else if (currentSelectPage == 2)
            {
                // Team chat requires at least one entry in mGroupMembers.
                if (Global.mInterClient.mMainCharacter.mGroupMembers.Count < 1)
                {
                    Global.Alert("您未加入任何队伍，不能发言");
                    return;
                }
                input.value = string.Empty;
                SendMessageToServer(currentSelectPage, text, string.Empty, GPS);
            }
            else if (currentSelectPage == 3)
            {
                // Guild chat is refused while checkInReqGuild returns true.
                if (checkInReqGuild())
                {
                    Global.Alert("您还未加入任何公会");
                    return;
                }
                input.value = string.Empty;
                SendMessageToServer(currentSelectPage, text, string.Empty, GPS);
            }
            else
            {
                input.value = string.Empty;
                SendMessageToServer(currentSelectPage, text, string.Empty, GPS);
            }
        }
        else
        {
            // Nothing to send: the warning shows for 1.5 seconds. Cancelling first restarts the
            // timer when the player clicks again.
            Warning.gameObject.SetActive(true);
            Warning.fontSize = 30;
            Warning.text = warn;
            CancelInvoke("SetWarningActive");
            Invoke("SetWarningActive", 1.5f);

        }
    }

    //验证公会状态
    bool checkInReqGuild()
    {
        // True only when mGuildTitle equals 101; the send path treats that as having no guild.
        return Global.mInterClient.mMainCharacter.mGuildTitle == 101;
    }
    private void GetResNormal(object param)
    {
        GetResMsg(1, (string)param);
    }
    private void GetResWorld(object param)
    {
        GetResMsg(4, (string)param);
    }
    private void GetResGroup(object param)
    {
        GetResMsg(2, (string)param);
    }
    private void GetResGuild(object param)
    {
        GetResMsg(3, (string)param);
    }
    private void GetResTrumpet(object param)
    {
        GetResMsg(5, (string)param);
    }
    private void GetResPrivate(object param)
    {
        // Private results come as a Dictionary<object, object> with string "msg" and "targetname"
        // entries, unlike the plain-string payloads of the other channels.
        Dictionary<object, object> paramDic = (Dictionary<object, object>)param;
        //显示私聊
        GetResMsg(0, (string)paramDic["msg"], (string)paramDic["targetname"]);
    }
    private void GetResMsg(int state, string msg, string target_name = "")
    {
        // Null or empty messages are dropped. Other messages are filtered, formatted with a
        // clickable name link, and added to both history lists at once so their indices stay
        // aligned.
        if (!String.IsNullOrEmpty(msg))
        {
            msg = ChatMessage.ItmeFilter(msg);
            msg = chatMessage.ReplaceTag(msg);
            string vip = (VIP.VIPTIME > 0) ? " [ff9900] [VIP][-]" : string.Empty;
            string name1 = null;
            if (state == 0)
            {
                name1 = "你对[url=event:local_name_" + target_name + "][00FF00][ " + target_name + " ][-][/url] 说: " + msg;
                chatMessage.AllRecieveMessage.Add(name1);
                chatMessage.AllMessageType.Add(state);
            }
            else
            {
                name1 = "[url=event:local_name_" + Global.mInterClient.mMainCharacter.mName + "][00FF00][ " + Global.mInterClient.mMainCharacter.mName + " ][-][/url]" + vip + "  : " + msg;
                chatMessage.AllRecieveMessage.Add(name1);
                chatMessage.AllMessageType.Add(state);
            }
            // Rebroadcasts the line on 32906, which GetMsgFromServer adds to the scroll panel with
            // the same type.
            AddQitaMsg(state, name1);

            // Horn messages also drive chatMessage.trumpet. The VIP flag selects the padded name
            // prefix and the last argument.
            if (state == 5)
            {
                if (VIP.VIPTIME > 0)
                    chatMessage.trumpet.Init("[00FF00][ " + Global.mInterClient.mMainCharacter.mName + " ][-]　　: ", msg, true);
                else
                    chatMessage.trumpet.Init("[00FF00][ " + Global.mInterClient.mMainCharacter.mName + " ][-]: ", msg, false);
            }
        }
    }

    /// <summary>
    /// 输入框事件
    /// </summary>
    public void Input_Click()
    {
        Warning.gameObject.SetActive(false);
    }

    /// <summary>
    /// 点击表情按钮
    /// </summary>
    public void FaceButtonClick()
    {
        // Closing quick chat first keeps the face and quick-chat panels exclusive.
        if (HighSpeedPanel != null)
        {
            CloseHighSpeed();
        }
        if (mFacePanel.activeSelf)
        {
            mFacePanel.SetActive(false);
        }
        else
        {
            mFacePanel.SetActive(true);
            mFacePanel.transform.localPosition = new Vector3(130, 85);
        }
    }

    /// <summary>
    /// 发送坐标协议
    /// </summary>
    public void SendGPSPos()
    {
        // The link encodes the map ID and the target's logic X and Y, separated by "_". The label
        // shows the map name and "x.y". It goes through the normal send path, so channel checks
        // and the world cooldown still apply.
        string GPSStr = "[url=event:local_GPS_" + Global.mInterClient.mMap.mMap_ID + "_" + DisplayMap.mTarget.mLogicPositionX
                        + "_" + DisplayMap.mTarget.mLogicPositionY + "][00f2e7] 坐标 | " + Global.mInterClient.mMap.mName + "【" + DisplayMap.mTarget.mLogicPositionX + "."
                        + DisplayMap.mTarget.mLogicPositionY + "】[-][/url]";
        SendMesButtonClick(GPSStr);
    }

    /// <summary>
    /// 私聊频道
    /// </summary>
    public void SelectPerChatButton_Click()
    {
        isShowChatChanel = false;
        ShowChatChanel();
        // Writing Global.lastChatType at once means a later Start restores this channel even if
        // the panel is not closed through CloseButton_Click.
        Global.lastChatType = currentSelectPage = 0;
        SetSelectButtonFont();
    }

    /// <summary>
    ///普通频道
    /// </summary>
    public void SelectCommonButton_Click()
    {
        isShowChatChanel = false;
        ShowChatChanel();
        Global.lastChatType = currentSelectPage = 1;
        SetSelectButtonFont();
    }

    /// <summary>
    /// 队伍频道
    /// </summary>
    public void SelectTeamButton_Click()
    {
        isShowChatChanel = false;
        ShowChatChanel();
        Global.lastChatType = currentSelectPage = 2;
        SetSelectButtonFont();
    }

    /// <summary>
    ///公会频道
    /// </summary>
    public void SelectGuildButton_Click()
    {
        isShowChatChanel = false;
        ShowChatChanel();
        Global.lastChatType = currentSelectPage = 3;
        SetSelectButtonFont();
    }

    /// <summary>
    ///世界频道
    /// </summary>
    public void SelectWorldButton_Click()
    {
        isShowChatChanel = false;
        ShowChatChanel();
        Global.lastChatType = currentSelectPage = 4;
        SetSelectButtonFont();
    }

    /// <summary>
    /// 传音频道
    /// </summary>
    public void SelectTrumpetButton_Click()
    {
        isShowChatChanel = false;
        ShowChatChanel();
        Global.lastChatType = currentSelectPage = 5;
        SetSelectButtonFont();
    }

    public void ShowAllButton_Click()
    {
        // These buttons change only the displayed filter; the send channel in currentSelectPage is
        // not touched.
        FirstShow(8);
    }
    public void ShowSystemButton_Click()
    {
        FirstShow(6);
    }
    public void ShowWorldButton_Click()
    {
        FirstShow(4);
    }
    public void ShowGuildButton_Click()
    {
        FirstShow(3);
    }
    public void ShowTeamButton_Click()
    {
        FirstShow(2);
    }
    public void ShowCommonButton_Click()
    {
        FirstShow(1);
    }

    private void UpdateLeftButtonState()
    {
        // Resets every tab sprite, then marks only the one matching curShowingPage. A page value
        // outside 0–4, 6 and 8 leaves every tab unmarked.
        btnTopAll.GetComponent<UISprite>().spriteName = "zuoan_hei";
        btnTopPrivate.GetComponent<UISprite>().spriteName = "zuoan_hei";
        btnTopTeam.GetComponent<UISprite>().spriteName = "zuoan_hei";
        btnTopWorld.GetComponent<UISprite>().spriteName = "zuoan_hei";
        btnTopSystem.GetComponent<UISprite>().spriteName = "zuoan_hei";
        btnTopCommon.GetComponent<UISprite>().spriteName = "zuoan_hei";
        btnTopGuild.GetComponent<UISprite>().spriteName = "zuoan_hei";
        if (curShowingPage == 8)
        {
            btnTopAll.GetComponent<UISprite>().spriteName = "zuoan_hong";
        }
        else if (curShowingPage == 0)
        {
            btnTopPrivate.GetComponent<UISprite>().spriteName = "zuoan_hong";
        }
        else if (curShowingPage == 2)
        {
            btnTopTeam.GetComponent<UISprite>().spriteName = "zuoan_hong";
        }
        else if (curShowingPage == 4)
        {
            btnTopWorld.GetComponent<UISprite>().spriteName = "zuoan_hong";
        }
        else if (curShowingPage == 6)
        {
            btnTopSystem.GetComponent<UISprite>().spriteName = "zuoan_hong";
        }
        else if (curShowingPage == 1)
        {
            btnTopCommon.GetComponent<UISprite>().spriteName = "zuoan_hong";
        }
        else if (curShowingPage == 3)
        {
            btnTopGuild.GetComponent<UISprite>().spriteName = "zuoan_hong";
        }
    }
    /// <summary>
    /// 私聊窗口
    /// </summary>
    public void ShowPerChatButton_Click()
    {
        FirstShow(0);
    }
    /// <summary>
    /// 音效
    /// </summary>
    public void BugleSound()
    {
        Global.OpenCloseSound();
    }

    /// <summary>
    /// 执行链接操作
    /// </summary>
    public void HadleLink(string link, ChatText sender)
    {
        // Records the clicked row's position before handing the link to the parser. ClickName
        // reads ShowItemPos when it places the menu.
        ShowItemPos = sender.transform.position;
        if (link != null && _xmlDataParse != null)
        {
            _xmlDataParse.GotoTheTarget(link);
        }
    }

    /// <summary>
    /// 获取faceAtlas
    /// </summary>
    /// <returns></returns>
    public UIAtlas GetFaceAtlas()
    {
        // Null if the atlas failed to load in Start.
        return faceAtlas;
    }
}
