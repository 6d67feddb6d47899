/*
 * Runs the client's login flow and the notice board on the login screen, reacting to MsgDispatch
 * messages registered in OnEnable. The connection chain starts with connectServer, which opens a
 * gateway InterClient; Process_CONNECT posts a signed account form over HTTP, and
 * checkloadCompleted passes the returned token to Authenticate. checkLogin then asks for the
 * character list, after which auto-login or the create-player panel leads through userEntergame
 * and processEnterOK to EnterGame, answered by Process_ENTER_GAME. Most steps arm an 8-second
 * connectTimeout that the matching reply cancels. Notices are fetched by a coroutine and cached in
 * two collections, and static helpers fetch and parse server lists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using AFEngine;

public class LoginController : MonoBehaviour
{
	public GameObject QQButton ;
	public GameObject WeiChatButton;

	/// <summary>
	/// Time-limited notices (types 21 and 22) shown in the notice window. PostBullentinData fills
	/// it, and openBullentin prunes it to the current time window.
	/// </summary>
	public List<BullentinData> mBullentinDataList = new List<BullentinData>();

	/// <summary>
	/// Text sections keyed AboutGame* and FAQ* (string, ggID, version), filled from notice types 11
	/// and 12. The notice window receives it as its "type" entry.
	/// </summary>
	private Dictionary<string,string> mBullentinString = new Dictionary<string,string>();

	/// <summary>
	/// Bridge component looked up in Start. PostBullentinData and GetDeviceData read its channel
	/// and uid, so they rely on Start having run.
	/// </summary>
	private Recieve m_Recieve;

	/// <summary>
	/// Name passed to the last userEntergame call. processEnterOK enters the game with it, and
	/// auto-login reuses it.
	/// </summary>
	private string mCharacterName;
	
	// 公告是否显示
	private bool ShowBullentin=false;

	public GameObject mBg;
	public UITexture StaticBG;

	/// <summary>
	/// Each listener added here is removed in OnDisable with the same delegate, so only an enabled
	/// controller reacts to login messages.
	/// </summary>
	void OnEnable()
	{
		MsgDispatch.AddListener(MsgID.MsgID_GatewayAuth, checkLogin);
		MsgDispatch.AddListener(MsgID.MsgID_ListChar, Process_LIST_CHARACTER);
		MsgDispatch.AddListener(MsgID.MsgID_connect, Process_CONNECT);
		MsgDispatch.AddListener(MsgID.MsgID_EnterGame, Process_ENTER_GAME);
		MsgDispatch.AddListener(MsgID.MsgID_UserEnterGame, userEntergame);
		MsgDispatch.AddListener(MsgID.MsgID_ProcessEnter, processEnterOK);
		MsgDispatch.AddListener(MsgID.MsgID_OpenBullentin, openBullentin);
		MsgDispatch.AddListener(MsgID.MsgID_CloseBullentin, closeBullentin);
		MsgDispatch.AddListener(MsgID.MsgID_connectServer, connectServer);
        MsgDispatch.AddListener(MsgID.MsgID_ShowStaticBg, ShowStaticBG);
        MsgDispatch.AddListener(MsgID.MsgID_HideStaticBg, HideStaticBG);
        MsgDispatch.AddListener(MsgID.MsgID_AgainEnterBullenin, SDKBullentin);
    }
    void OnDisable()
    {
        MsgDispatch.RemoveListener(MsgID.MsgID_GatewayAuth, checkLogin);
        MsgDispatch.RemoveListener(MsgID.MsgID_ListChar, Process_LIST_CHARACTER);
        MsgDispatch.RemoveListener(MsgID.MsgID_connect, Process_CONNECT);
        MsgDispatch.RemoveListener(MsgID.MsgID_EnterGame, Process_ENTER_GAME);
        MsgDispatch.RemoveListener(MsgID.MsgID_UserEnterGame, userEntergame);
        MsgDispatch.RemoveListener(MsgID.MsgID_ProcessEnter, processEnterOK);
        MsgDispatch.RemoveListener(MsgID.MsgID_OpenBullentin, openBullentin);
        MsgDispatch.RemoveListener(MsgID.MsgID_CloseBullentin, closeBullentin);
        MsgDispatch.RemoveListener(MsgID.MsgID_connectServer, connectServer);
        MsgDispatch.RemoveListener(MsgID.MsgID_ShowStaticBg, ShowStaticBG);
        MsgDispatch.RemoveListener(MsgID.MsgID_HideStaticBg, HideStaticBG);
        MsgDispatch.RemoveListener(MsgID.MsgID_AgainEnterBullenin, SDKBullentin);
    }

    void Awake()
    {
        // Shows the static login background before any Start runs.
        ShowStaticBG(null);
    }
    // Use this for initialization
    void Start()
    {
        QQButton.SetActive(false);
        WeiChatButton.SetActive(false);
        m_Recieve = GameObject.Find("AF_Recieve").GetComponent<Recieve>();
    }

    void DEMOBullentin()
    {
        openBullentin(null);
    }

    /// <summary>
    /// Handler for MsgID_AgainEnterBullenin; the argument is ignored and the board opens as on any
    /// other request.
    /// </summary>
    void SDKBullentin(object param)
    {
        openBullentin(null);
    }

    public void openBullentin(object param)
    {
        ShowBullentin = true;
        // The cache is reused only when both collections hold something. If the server sent only
        // timed notices or only text sections, every open refetches.
        if (mBullentinDataList.Count > 0 && mBullentinString.Count > 0)
        {
            // Walks backwards so that removing an entry does not skip the next one. An entry
            // survives only if start <= now <= end.
            for (int i = mBullentinDataList.Count - 1; i >= 0; i--)
            {
                BullentinData data = mBullentinDataList[i];
                DateTime start = System.Convert.ToDateTime(data.startTime);
                DateTime end = System.Convert.ToDateTime(data.endTime);
                DateTime now = System.DateTime.Now;
                if (System.DateTime.Compare(start, now) > 0 || System.DateTime.Compare(end, now) < 0)
                {
                    mBullentinDataList.Remove(data);
                }
            }
            Dictionary<string, object> tparam = new Dictionary<string, object>();
            // The window gets the text sections under "type" and the timed notices under
            // "content".
            tparam.Add("type", mBullentinString);
            tparam.Add("content", mBullentinDataList);
            AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("公告", null, tparam));
        }
        else
        {
            // Both caches are emptied so the coroutine rebuilds them instead of appending timed
            // notices a second time.
            mBullentinDataList.Clear();
            mBullentinString.Clear();
            StartCoroutine("PostBullentinData");
        }
    }

    public void closeBullentin(object param)
    {
        // StopCoroutine by name only stops coroutines started by name, which is how openBullentin
        // starts this one.
        StopCoroutine("PostBullentinData");
        ShowBullentin = false;
        AFUIManager.GetInstance().Close("afmenu");
    }

    /// <summary>
    /// Posts getNoticeList to getjson.php on the address from Global.GetBestIP and rebuilds both
    /// caches from the JSON array in the reply.
    /// </summary>
    IEnumerator PostBullentinData()
    {
        string channel = m_Recieve.getChannel();
        string operating = string.Empty;
        string platform = string.Empty;
        string uid = m_Recieve.uid;
        string extra = Recieve.GetSDKValue("SDK_LOGIN_EXTRA");
        if (!string.IsNullOrEmpty(channel))
        {
            // A channel such as "abc_ios" splits into operating "abc" and platform "ios". Parts
            // after the second are ignored, and without an underscore both fields stay empty.
            string[] data = channel.Split('_');
            if (data.Length > 1)
            {
                operating = data[0];
                platform = data[1];
            }
        }
        WWWForm form = new WWWForm();
        form.AddField("func","getNoticeList");
        form.AddField("operating",operating);
        form.AddField("platform",platform);
        form.AddField("uid",uid);
        form.AddField("extra",extra);
        string choosedIp = Global.GetBestIP();
        WWW www = new WWW("http://" + choosedIp + "/server/getjson.php", form);
        yield return www;
        // On a request error the caches stay empty and no window opens.
        if (www.error != null)
        {
            Debug.Log(www.error);
        }
        else
        {
            // The body is skipped when it is empty or when it contains the text "null" anywhere.
            if (!string.IsNullOrEmpty(www.text) && !www.text.Contains("null"))
            {
                try
                {
                    JsonData jsons = JsonMapper.ToObject(www.text);
                    for (int i = 0; i < jsons.Count; i++)
                    {
                        JsonData json = jsons[i];
                        string type = string.Empty;
                        // Items without a "type" key are skipped; the other fields default to
                        // empty strings when absent.
                        if (LoginController.JsonDataContainsKey(json, "type"))
                        {
                            type = (string)json["type"];
                            string ggID = string.Empty;
                            string startTime = string.Empty;
                            string endTime = string.Empty;
                            string title = string.Empty;
                            string url = string.Empty;
                            if (LoginController.JsonDataContainsKey(json, "ggid"))
                            {
                                ggID = (string)json["ggid"];
                            }

                            if (LoginController.JsonDataContainsKey(json, "starttime"))
                            {
                                startTime = (string)json["starttime"];
                            }

                            if (LoginController.JsonDataContainsKey(json, "endtime"))
                            {
                                endTime = (string)json["endtime"];
                            }

                            if (LoginController.JsonDataContainsKey(json, "title"))
                            {
                                title = (string)json["title"];
                            }

                            if (LoginController.JsonDataContainsKey(json, "url"))
                            {
                                url = (string)json["url"];
                            }

                            // Types 11 and 12 overwrite the AboutGame and FAQ entries, so if an
                            // item repeats, the last one wins. Types 21 and 22 become list
                            // entries, and any other type is ignored.
                            switch (type)
                            {
                                case "11":
                                    if (!string.IsNullOrEmpty(title))
                                    {
                                        if (mBullentinString.ContainsKey("AboutGameString"))
                                        {
                                            mBullentinString["AboutGameString"] = TipStringHander(title);
                                        }
                                        else
                                        {
                                            mBullentinString.Add("AboutGameString", TipStringHander(title));
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(ggID))
                                    {
                                        if (mBullentinString.ContainsKey("AboutGameggID"))
                                        {
                                            mBullentinString["AboutGameggID"] = ggID;
                                        }
                                        else
                                        {
                                            mBullentinString.Add("AboutGameggID", ggID);
                                        }
                                    }

                                    if (LoginController.JsonDataContainsKey(json, "ver"))
                                    {
                                        if (mBullentinString.ContainsKey("AboutGameVersion"))
                                        {
                                            mBullentinString["AboutGameVersion"] = (string)json["ver"];
                                        }
                                        else
                                        {
                                            mBullentinString.Add("AboutGameVersion", (string)json["ver"]);
                                        }
                                    }
                                    break;
                                case "12":
                                    if (!string.IsNullOrEmpty(title))
                                    {
                                        if (mBullentinString.ContainsKey("FAQString"))
                                        {
                                            mBullentinString["FAQString"] = TipStringHander(title);
                                        }
                                        else
                                        {
                                            mBullentinString.Add("FAQString", TipStringHander(title));
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(ggID))
                                    {
                                        if (mBullentinString.ContainsKey("FAQggID"))
                                        {
                                            mBullentinString["FAQggID"] = ggID;
                                        }
                                        else
                                        {
                                            mBullentinString.Add("FAQggID", ggID);
                                        }
                                    }

                                    if (LoginController.JsonDataContainsKey(json, "ver"))
                                    {
                                        if (mBullentinString.ContainsKey("FAQVersion"))
                                        {
                                            mBullentinString["FAQVersion"] = (string)json["ver"];
                                        }
                                        else
                                        {
                                            mBullentinString.Add("FAQVersion", (string)json["ver"]);
                                        }
                                    }
                                    break;
                                case "21":
                                    BullentinData data = new BullentinData();
                                    if (!string.IsNullOrEmpty(ggID))
                                    {
                                        // int.TryParse writes 0 when parsing fails, so a
                                        // non-numeric ggid gives 0, not -1.
                                        int id = -1;
                                        int.TryParse(ggID, out id);
                                        data.ggID = id;
                                    }
                                    if (!string.IsNullOrEmpty(type))
                                    {
                                        data.Type = type;
                                    }
                                    if (!string.IsNullOrEmpty(startTime))
                                    {
                                        data.startTime = startTime;
                                    }
                                    if (!string.IsNullOrEmpty(endTime))
                                    {
                                        data.endTime = endTime;
                                    }
                                    if (!string.IsNullOrEmpty(title))
                                    {
                                        data.title = title;
                                    }
                                    if (!string.IsNullOrEmpty(url))
                                    {
                                        data.textureUrl = url;
                                    }
                                    // Kept only if the notice is live now, inclusive at both ends.
                                    // A date Convert.ToDateTime cannot read throws, which the
                                    // catch below turns into a log line, and the remaining items
                                    // are then not parsed.
                                    DateTime start = System.Convert.ToDateTime(data.startTime);
                                    DateTime end = System.Convert.ToDateTime(data.endTime);
                                    DateTime now = System.DateTime.Now;
                                    if (System.DateTime.Compare(start, now) <= 0 && System.DateTime.Compare(end, now) >= 0)
                                    {
                                        mBullentinDataList.Add(data);
                                    }
                                    break;
                                case "22":
                                    // Same construction and time filter as type 21; both types
                                    // share one list.
                                    BullentinData text = new BullentinData();
                                    if (!string.IsNullOrEmpty(ggID))
                                    {
                                        int id = -1;
                                        int.TryParse(ggID, out id);
                                        text.ggID = id;
                                    }
                                    if (!string.IsNullOrEmpty(type))
                                    {
                                        text.Type = type;
                                    }
                                    if (!string.IsNullOrEmpty(startTime))
                                    {
                                        text.startTime = startTime;
                                    }
                                    if (!string.IsNullOrEmpty(endTime))
                                    {
                                        text.endTime = endTime;
                                    }
                                    if (!string.IsNullOrEmpty(title))
                                    {
                                        text.title = title;
                                    }
                                    if (!string.IsNullOrEmpty(url))
                                    {
                                        text.textureUrl = url;
                                    }
                                    DateTime startText = System.Convert.ToDateTime(text.startTime);
                                    DateTime endText = System.Convert.ToDateTime(text.endTime);
                                    DateTime nowText = System.DateTime.Now;
                                    if (System.DateTime.Compare(startText, nowText) <= 0 && System.DateTime.Compare(endText, nowText) >= 0)
                                    {
                                        mBullentinDataList.Add(text);
                                    }
                                    break;
                            }
                        }
                    }
                    // Opens the window only if neither closeBullentin nor Process_ENTER_GAME
                    // cleared the flag while the request ran.
                    if (ShowBullentin)
                    {
                        Dictionary<string, object> tparam = new Dictionary<string, object>();
                        tparam.Add("type", mBullentinString);
                        tparam.Add("content", mBullentinDataList);
                        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("公告", null, tparam));
                    }
                }
                catch (Exception e)
                {
                    Debug.Log(e.Message);
                }
            }
        }
    }

    /// <summary>
    /// Replaces each "[br]" with a newline; null or empty input is returned unchanged.
    /// </summary>
    private string TipStringHander(string desp)
    {
        if (!string.IsNullOrEmpty(desp))
        {
            desp = desp.Replace("[br]", "\n");
        }
        return desp;
    }

    /// <summary>
    /// 连接 网关服务器 
    /// </summary>
    public void connectServer(object param)
    {
        // With no gateway address, tip type 107 and the unusual-tips panel are shown, and no
        // client is created.
        if (string.IsNullOrEmpty(Global.serverIP))
        {
            UnusualTipParam tparam = new UnusualTipParam();
            tparam.Type = 107;
            tparam.Tips = "网络异常！";
            MsgDispatch.SendMsg(MsgID.MsgID_ShowTipPanel, tparam);
            Debug.Log("connectServer > ShowNoNetWorkPanel 111111");
            MsgDispatch.SendMsg(MsgID.MsgID_ShowUnusualTipsPanel);
            return;
        }

        // With no network, the loading window is closed before the unusual-tips panel is
        // requested.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            AFUIManager.GetInstance().Close("loading");
            Debug.Log("connectServer > ShowNoNetWorkPanel 222222");
            MsgDispatch.SendMsg(MsgID.MsgID_ShowUnusualTipsPanel);
            return;
        }
        // An older client is torn down and unhooked from MsgDispatch first, so its events cannot
        // reach the listeners alongside the new client's.
        if (Global.mInterClient != null)
        {
            Global.mInterClient.DestroyTheEnd();
            Global.mInterClient.fdispatchmsg -= MsgDispatch.SendMsg;
            Global.mInterClient = null;
        }
        // Subscribing before TheInit routes the client's dispatched messages through MsgDispatch
        // from the start.
        Global.mInterClient = new InterMsg.InterClient();
        Global.mInterClient.fdispatchmsg += MsgDispatch.SendMsg;
        Global.mInterClient.TheInit(Global.serverIP, Global.serverPort);

        // Shows the unusual-tips panel after 8 s unless Process_CONNECT cancels it first.
        Invoke("connectTimeout", 8);
    }

    /// <summary>
    /// 连接 网关服务器 返回
    /// </summary>
    /// <param name="param"></param>
    private void Process_CONNECT(object param)
    {
        CancelInvoke("connectTimeout");
        // 0 means the connection succeeded; any other code shows the connect-error panel and the
        // chain stops.
        int ret = (int)param;
        if (ret == 0)
        {
            Connect();
        }
        else
        {
            MsgDispatch.SendMsg(MsgID.MsgID_ShowConnectErrorPanel);
            return;
        }
    }

    /// <summary>
    /// 发送登录帐户信息到 网关服务器
    /// </summary>
    void Connect()
    {
        WWWForm form = new WWWForm();
        form.AddField("username", DisplayMap.mLoginName);
        form.AddField("unionid", "melvero");
        form.AddField("servernum", DisplayMap.mServerId);
        // sign is the lowercase hex MD5 of login name, union id, server id and Global.serverkey,
        // concatenated in that order. Changing any of these values or their order changes the
        // signature.
        form.AddField("sign", GetMD5HashHex(DisplayMap.mLoginName + "melvero" + DisplayMap.mServerId + Global.serverkey));
        form.AddField("device", GetDeviceData());
        // Text request to Global.server; its result arrives in checkloadCompleted.
        var load = new LoadInfo(Global.server, WWWEnum.WWWEnum_Text, 1);
        load.Callback = checkloadCompleted;
        load.Form = form;
        load.ClearStillCallback = true;
        Loader.Instance.Load(load);

        Invoke("connectTimeout", 8);
    }

    void checkloadCompleted(object retValue, object param)
    {
        CancelInvoke("connectTimeout");
        // A missing reply, a reply shorter than 4 characters, or a client dropped in the meantime
        // counts as failed verification. This shows tip type 108 and reopens the login window.
        if (retValue == null || Global.mInterClient == null || ((string)retValue).Length < 4)
        {
            UnusualTipParam tparam = new UnusualTipParam();
            tparam.Type = 108;
            tparam.Tips = "验证失败！";
            MsgDispatch.SendMsg(MsgID.MsgID_ShowTipPanel, tparam);
            MsgDispatch.SendMsg(MsgID.MsgID_OpenLogin);
            return;
        }
        string token = (string)retValue;
        // The reply text is the token for gateway authentication, and the timeout is re-armed
        // until checkLogin cancels it.
        Global.mInterClient.Authenticate(101, token, 1999, 0);
        Invoke("connectTimeout", 8);
    }

    /// <summary>
    /// 登录验证部分 返回
    /// </summary>
    /// <param name="param"></param>
    private void checkLogin(object param)
    {
        CancelInvoke("connectTimeout");
        int ret = (int)param;
        UnusualTipParam tparam = new UnusualTipParam();
        // 100 moves on to the character list, 101 to 105 show a general failure tip, and 106 shows
        // the full-server queue tip; other codes do nothing. The timeout is cancelled for every
        // code but re-armed only on 100, by ListCharacter.
        switch (ret)
        {
            case 100:
                {
                    ListCharacter();
                }
                break;
            case 101:
            case 102:
            case 103:
            case 104:
            case 105:
                {
                    tparam.Type = 101;
                    tparam.Tips = "登录失败，请稍后再试！";
                    MsgDispatch.SendMsg(MsgID.MsgID_ShowTipPanel, tparam);
                }
                break;
            case 106:// 正常登录排队
                {
                    tparam.Type = 106;
                    tparam.Tips = "服务器人数已满\n正在排队中...";
                    MsgDispatch.SendMsg(MsgID.MsgID_ShowTipPanel, tparam);
                }
                break;
        }
    }
    /// <summary>
    /// 请求列出 角色列表
    /// </summary>
    void ListCharacter()
    {
        int GameArea = 0;
        // A non-numeric game area falls back to 0.
        int.TryParse(DisplayMap.mGameArea, out GameArea);
        Global.mInterClient.ListCharacter(GameArea);
        Invoke("connectTimeout", 8);
    }

    /// <summary>
    /// 角色列表返回
    /// </summary>
    /// <param name="param"></param>
    private void Process_LIST_CHARACTER(object param)
    {
        CancelInvoke("connectTimeout");

        // With auto-login, the name stored by the previous userEntergame is reused. Otherwise the
        // create-player panel opens with the character count.
        if (DisplayMap.mIsAutoLogin)
        {
            userEntergame(mCharacterName);
        }
        else
        {
            MsgDispatch.SendMsg(MsgID.MsgID_OpenCreatePlayerPanel, Global.mInterClient.mCharList.Count);
        }
    }

    /// <summary>
    /// 请求进入游戏
    /// </summary>
    /// <param name="param">角色名</param>
    private void userEntergame(object param)
    {
        mCharacterName = (string)param;
        // Forces a collection before a new NetLoaderMaster is built and initialised. The name
        // stored above is read later by processEnterOK.
        System.GC.Collect();
        DisplayMap.netloaderM = new InterSource.NetLoaderMaster();
        DisplayMap.netloaderM.TheInit();
    }

    /// <summary>
    /// 资源 检测
    /// </summary>
    /// <param name="param"></param>
    public void processEnterOK(object param)
    {
        // Copies the loader's map connection into DisplayMap before the enter-game request, which
        // uses the name stored by userEntergame.
        DisplayMap.mMapconnVDD = DisplayMap.netloaderM.mMapconnVDD;
        Global.mInterClient.EnterGame(mCharacterName);
        Invoke("connectTimeout", 8);
    }

    private void Process_ENTER_GAME(object param)
    {
        // Clearing the flag keeps a still-running notice fetch from opening its window once the
        // game is entered.
        ShowBullentin = false;
        CancelInvoke("connectTimeout");
        int ret = (int)param;

        // 100 is success. Any other code closes the loading and no-network windows, reopens login
        // and returns, so MsgID_ProcessEnterGame is sent only on success.
        if (ret == 100)
        {
            Global.mInterClient.UpdateChinaLimit(string.Empty, string.Empty, Global.isChild);
            Global.mInterClient.IconTalk("FunctionLevel", string.Empty, "100");
          
            AFUIManager.GetInstance().Close("login");
            AFUIManager.GetInstance().Close("bgpanel");
            // Emptied so that the next login fetches notices again.
            mBullentinDataList.Clear();
            mBullentinString.Clear();
            // Delays are in seconds: CheckOffLine fires at 4 s, one second before OnEnterGame at 5
            // s.
            Invoke("OnEnterGame", 5);
            Invoke("CheckOffLine", 4);
        }
        else
        {
            Debug.Log("ENTER_GAME_ERROR : " + (int)param);
            AFUIManager.GetInstance().Close("loading");
            AFUIManager.GetInstance().Close("nonetworktips");
            MsgDispatch.SendMsg(MsgID.MsgID_OpenLogin);
            return;
        }
        MsgDispatch.SendMsg(MsgID.MsgID_ProcessEnterGame, param);
    }
    private void OnEnterGame()
    {
        m_Recieve.OnEnterGame();
    }

    // 检测离线托管的程序是否在运行，如果在，则提示用户是否选择离线托管（重连时的返回） 
    private void CheckOffLine()
    {
        Global.mInterClient.IconTalk("lxgj", string.Empty, "101");
    }

    /// <summary>
    /// Shared timeout for every step. It only requests the unusual-tips panel and does not touch
    /// the client.
    /// </summary>
    private void connectTimeout()
    {
        MsgDispatch.SendMsg(MsgID.MsgID_ShowUnusualTipsPanel);
    }
    /// <summary>
    /// login账号 转 MD5 账号
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    private string GetMD5HashHex(string input)
    {
        MD5 md5 = new MD5CryptoServiceProvider();
        byte[] inputBytes = System.Text.Encoding.Default.GetBytes(input);
        byte[] md5Bytes = md5.ComputeHash(inputBytes, 0, inputBytes.Length);
        string hex = string.Empty;
        // Uri.HexEscape turns each byte into "%XX" with uppercase hex digits. Removing "%" and
        // lowercasing then gives two lowercase digits per byte, 32 characters for the 16-byte
        // digest; byte 0x0A, for example, becomes "%0A" and then "0a".
        for (int i = 0; i < md5Bytes.Length; i++)
            hex += Uri.HexEscape((char)md5Bytes[i]);
        if (!string.IsNullOrEmpty(hex))
        {
            hex = hex.Replace("%", string.Empty);
        }
        hex = hex.ToLower();
        return hex;
    }

    private string GetDeviceData()
    {
        // Builds a JSON object string by hand from the bridge uid, Unity's device identifier and
        // values read through SDKApi. os and aid are not assigned here and keep whatever
        // DeviceData holds.
        DeviceData data = new DeviceData();
        data.uid = m_Recieve.uid;
        data.u3d_id = SystemInfo.deviceUniqueIdentifier;
        data.mac = SDKApi.U3D_GetFromLibrary<string>("A_GetMac", new System.Object[] { });
        data.device_id = SDKApi.U3D_GetFromLibrary<string>("A_GetDeviceId", new System.Object[] { });
        data.serial = SDKApi.U3D_GetFromLibrary<string>("A_GetSerialNumber", new System.Object[] { });
        data.android_id = SDKApi.U3D_GetFromLibrary<string>("A_GetAndroidId", new System.Object[] { });
        data.imsi = SDKApi.U3D_GetFromLibrary<string>("A_GetImsi", new System.Object[] { });
        string params_str = "\"uid\":\"{0}\",\"os\":\"{1}\",\"u3d_id\":\"{2}\",\"mac\":\"{3}\",\"device_id\":\"{4}\",\"serial\":\"{5}\",\"android_id\":\"{6}\",\"imsi\":\"{7}\",\"aid\":\"{8}\"";
        // Values are inserted as they are, between quotes, in the order uid, os, u3d_id, mac,
        // device_id, serial, android_id, imsi, aid; the braces are added afterwards.
        string param = string.Format(params_str, data.uid, data.os, data.u3d_id, data.mac, data.device_id, data.serial, data.android_id, data.imsi, data.aid);
        param = "{" + param + "}";
        return param;
    }

    public void PlaySound()
    {
        Global.OpenCloseSound();
    }

    public void ShowStaticBG(object param)
    {
        // Collects all three generations before the full-screen texture is loaded. The texture is
        // loaded only when none is assigned, so repeated calls reuse it.
        System.GC.Collect(0, GCCollectionMode.Forced);
        System.GC.Collect(1, GCCollectionMode.Forced);
        System.GC.Collect(2, GCCollectionMode.Forced);
        if (StaticBG.mainTexture == null)
            StaticBG.mainTexture = Global.TextAssetToTexture("login/login_bj");
        StaticBG.transform.localPosition = Vector3.zero;
        mBg.SetActive(true);
    }

    public void HideStaticBG(object param)
    {
        mBg.SetActive(false);
        // Dropping the reference before UnloadUnusedAssets lets Unity free the background texture.
        StaticBG.mainTexture = null;
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Parses one server reply: it receives whether the request succeeded and the raw body, and
    /// returns whether parsing worked.
    /// </summary>
    public delegate bool ProcessOneServerResponse(bool response, byte[] bytes);
    /// <summary>
    /// Receives the outcome of FindServerInfo: -1 for no reply, -2 for a reply that was not parsed,
    /// 0 for success.
    /// </summary>
    public delegate void FindErrorProcess(int retCode);
    
    /// <summary>
    /// 获得服务器列表
    /// </summary>
    /// <returns></returns>
    public static IEnumerator FindServerInfo(string postFun, Dictionary<string, string> postFields, ProcessOneServerResponse response, FindErrorProcess errorProcess)
    {
        // Waits one frame before building the request.
        yield return null;

        WWW getData = null;

        // Looks up the bridge itself because this method is static.
        Recieve AF_Recieve = GameObject.Find("AF_Recieve").GetComponent<Recieve>();
        string channel = AF_Recieve.getChannel();
        string operating = string.Empty;
        string platform = string.Empty;
        string uid = AF_Recieve.uid;
        string extra = Recieve.GetSDKValue("SDK_LOGIN_EXTRA");
        if (!string.IsNullOrEmpty(channel))
        {
            string[] data = channel.Split('_');
            if (data.Length > 1)
            {
                operating = data[0];
                platform = data[1];
            }
        }

        WWWForm form = new WWWForm();
        form.AddField("func", postFun);
        form.AddField("operating", operating);
        form.AddField("platform", platform);
        form.AddField("uid", uid);
        form.AddField("extra", extra);

        // Unlike the notice request, this one adds the client version, then any caller fields
        // after the fixed ones.
        form.AddField("version", SDKApi.getVersion());
        if (postFields != null)
        {
            foreach (string key in postFields.Keys)
            {
                form.AddField(key, postFields[key]);
            }
        }

        // noServerReturn clears when the request succeeds, and allParseWrong clears when the
        // response callback accepts the body. Because allParseWrong starts true, the block below
        // always runs, making a single attempt.
        bool noServerReturn = true;
        bool allParseWrong = true;
        if (allParseWrong)
        {
            string choosedIp = Global.GetBestIP();
            string url = "http://" + choosedIp + "/server/getjson.php";
            getData = new WWW(url, form);

            yield return getData;

            if (getData.error == null)
            {
                noServerReturn = false;
                // The callback decides success; returning false marks the body as unparsed.
                bool parse_success = response(true, getData.bytes);

                if (parse_success == true)
                {
                    allParseWrong = false;
                }
            }
            else
            {
                Debug.Log("ip : " + choosedIp + " doesn't work!");
            }
        }

        // A request error gives -1, a rejected body -2 and success 0; with a null errorProcess no
        // code is reported.
        if (noServerReturn)
        {
            if (errorProcess != null)
            {
                errorProcess(-1);
            }
        }
        else
            if (allParseWrong)
            {
                if (errorProcess != null)
                {
                    errorProcess(-2);
                }
            }
            else
            {
                if (errorProcess != null)
                {
                    errorProcess(0);
                }
            }


        yield return null;


    }
    /// <summary>
    /// 解析服务器列表
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static List<ServerArea> ParseServerArea(byte[] bytes)
    {
        // Decompresses with InterMsg.ByteArray.ZOutput and decodes UTF-8. A failure there or an
        // empty result yields null; otherwise the string overload parses the text.
        string json;
        try
        {
            byte[] uncom = InterMsg.ByteArray.ZOutput(bytes, false);
            json = System.Text.Encoding.UTF8.GetString(uncom, 0, uncom.Length);
        }
        catch (Exception err)
        {
            Debug.Log("get server list failed:" + err.Message);
            return null;
        }

        if (string.IsNullOrEmpty(json))
        {
            return null;
        }

        return ParseServerArea(json);
    }

    public static List<ServerArea> ParseServerArea(string json)
    {
        try
        {
            // Expects "nav" as an array of tab names and "list" as an object with keys "sublist0",
            // "sublist1" and so on, one per nav entry; with two nav entries, for example, sublist0
            // and sublist1 are read. Any exception returns null for the whole list.
            List<ServerArea> servers = new List<ServerArea>();
            JsonData returnValue = JsonMapper.ToObject(json);
            JsonData nav = returnValue["nav"];
            JsonData list = returnValue["list"];
            for (int i = 0; i < nav.Count; i++)
            {
                string sublistKey = "sublist" + i;
                JsonData sublist = list[sublistKey];
                ServerArea serverArea = new ServerArea();
                serverArea.servers = new ServerData[sublist.Count];
                serverArea.navName = nav[i].ToString();

                servers.Add(serverArea);

                for (int j = 0; j < sublist.Count; j++)
                {
                    ServerData data = new ServerData();
                    JsonData temp = sublist[j];
                    data.id = JsonDataGetString(temp, "zoneid");
                    data.name = JsonDataGetString(temp, "name");
                    data.recommend = JsonDataGetString(temp, "tj");
                    data.state = JsonDataGetString(temp, "state");
                    data.gamearea = JsonDataGetString(temp, "area");
                    data.server = JsonDataGetString(temp, "server");
                    data.ip = JsonDataGetString(temp, "ip");
                    data.res = JsonDataGetString(temp, "res");
                    data.area_id = JsonDataGetString(temp, "areaid");
                    data.playerstate = JsonDataGetString(temp, "player_state");
                    data.port = JsonDataGetString(temp, "port");
                    data.serverhost = JsonDataGetString(temp, "host");
                    data.errormsg = JsonDataGetString(temp, "errormsg");
                    // Each server records the index of its tab as a string.
                    data.nav = i.ToString();
                    serverArea.servers[j] = data;
                }

            }

            return servers;
        }
        catch (Exception err)
        {
            Debug.Log("parse server list failed:" + err.Message);
            return null;
        }
    }
    private static string JsonDataGetString(JsonData data, string key)
    {
        // Returns an empty string when the key is absent. Unlike JsonDataContainsKey, it does not
        // first check that data is a non-null object.
        string value = string.Empty;
        if (((IDictionary)data).Contains(key))
        {
            value = (string)data[key];
        }
        return value;
    }
    /// <summary>
    /// JsonData的容错处理
    /// </summary>
    /// <returns><c>true</c>, if data contains key was jsoned, <c>false</c> otherwise.</returns>
    /// <param name="data">Data.</param>
    /// <param name="key">Key.</param>
    public static bool JsonDataContainsKey(JsonData data, string key)
    {
        // Returns false for null, for JSON that is not an object (an array or a string, for
        // example), and when the key is missing.
        bool contains = false;
        if (data == null)
        {
            return contains;
        }

        if (!data.IsObject)
        {
            return contains;
        }

        IDictionary mdic = data as IDictionary;
        if (mdic == null)
        {
            return contains;
        }

        if (mdic.Contains(key))
        {
            contains = true;
        }

        return contains;
    }
}
