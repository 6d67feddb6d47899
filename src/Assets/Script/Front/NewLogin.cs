/*
 * Runs the login screen. On start it lays out the widgets around Global.mRTAnchor, clears the
 * global server fields, and requests server info for the last-used zone. processServerchange then
 * fills DisplayMap, Global and PlayerPrefs and hands off to the Recieve component. The start
 * button runs SDKEnter_Game: it shows a spinner, checks a remote minimum version, then either
 * enters the game through MsgDispatch messages or restores the panel and sends a tip message.
 * Update makes the enter-game panel fade in and out in a repeating loop.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AFEngine;
using System.Text.RegularExpressions;

/// <summary>
/// 登录界面
/// </summary>
public class NewLogin : MonoBehaviour
{
    /// <summary>
    /// logo的texture
    /// </summary>
    public UITexture mLogo;
    /// <summary>
    /// 更换服务器按钮的transform
    /// </summary>
    public Transform ChangeServer;
    /// <summary>
    /// 向下 修正位置的transform
    /// </summary>
    public Transform DownFont;
    /// <summary>
    /// 右下角的 修正位置的transform
    /// </summary>
    public Transform RightDownFont;
    /// <summary>
    /// 帐号
    /// </summary>
    public UILabel mID;
    /// <summary>
    /// 当前服务器
    /// </summary>
    public UILabel CurServer;
    /// <summary>
    /// 版本
    /// </summary>
    public UILabel mVer;
    /// <summary>
    /// 提示标签
    /// </summary>
    public UILabel TipsLabel;
    /// <summary>
    /// 加载中的obj
    /// </summary>
    public GameObject mLoadingObj;
    /// <summary>
    /// 加载中的转圈小图
    /// </summary>
    public UISprite mLoading;       
    /// <summary>
    /// 进入游戏的panel
    /// </summary>
    public UIPanel EnterGame;
    /// <summary>
    /// id的input
    /// </summary>
    public UIInput IDInput;
    /// <summary>
    /// 开始游戏的collider
    /// </summary>
    public BoxCollider StartCollider;
    /// <summary>
    /// 提示的panel
    /// </summary>
    public GameObject TipsPanel;
    /// <summary>
    /// 开始按钮的button
    /// </summary>
    public UIButtonMessage mStartFunction;
    /// <summary>
    /// renderq
    /// </summary>
    public ParticleRenderQ mRD;
    /// <summary>
    /// 资源下载的脚本
    /// </summary>
    private Recieve m_Recieve;
    /// <summary>
    /// 版本号
    /// </summary>
    private string mVersionStr = string.Empty;
    /// <summary>
    /// 服务器数据
    /// </summary>
    private ServerData mServerData;
    /// <summary>
    /// 是否淡入
    /// </summary>
    private bool AlphaUp;
    /// <summary>
    /// 是否淡出
    /// </summary>
    private bool AlphaDown;
    /// <summary>
    /// Static property with a public getter and setter; nothing in this class reads or writes it.
    /// </summary>
    public static string ItunsUrl{set;get;}
    /// <summary>
    /// Sets up state that must exist before Start. It finds the Recieve component on the scene
    /// object named "AF_Recieve", shows the SDK version, and starts with the loading spinner
    /// hidden.
    /// </summary>
    void Awake()
    {
        mRD.SetRenderQ(3041,false);
        m_Recieve = GameObject.Find("AF_Recieve").GetComponent<Recieve>();
        mVersionStr = SDKApi.getVersion();
        mVer.text = "v  " + mVersionStr;
        hideloadingPanel();
        // processServerchange is called for message 32920, both from here and from
        // DealServerInfoFirst. The listener is removed in OnDestroy so a destroyed screen gets no
        // more callbacks.
        MsgDispatch.AddListener(32920, processServerchange);
    }

    void OnDestroy()
    {
        MsgDispatch.RemoveListener(32920, processServerchange);
    }

    /// <summary>
    /// InitPos runs before Init so the widgets are placed before any server reply can change their
    /// labels. The fade starts from alpha 0.
    /// </summary>
    void Start()
    {
        InitPos();

        EnterGame.alpha = 0;
        AlphaUp = true;
        Init();
    }

    /// <summary>
    /// Drives a pulsing loop. At 1.5 alpha per second, a fade takes about 0.67 s. Each flag is
    /// cleared as soon as its fade ends, so Invoke is scheduled only once per cycle: fade in, hold
    /// 2 s, fade out, hold 2 s, repeat.
    /// </summary>
    void Update()
    {
        if (AlphaUp)
        {
            EnterGame.alpha += Time.deltaTime * 1.5f;
            if (EnterGame.alpha >= 1)
            {
                AlphaUp = false;
                Invoke("StartHide", 2f);
            }
        }

        if (AlphaDown)
        {
            EnterGame.alpha -= Time.deltaTime * 1.5f;
            if (EnterGame.alpha <= 0)
            {
                AlphaDown = false;
                Invoke("StartShow", 2f);
            }
        }
    }

    /// <summary>
    /// Hides the enter-game panel and disables the start collider so the button cannot be pressed
    /// twice while a login is pending.
    /// </summary>
    private void showloadingPanel()
    {
        EnterGame.gameObject.SetActive(false);
        mLoadingObj.gameObject.SetActive(true);
        StartCollider.enabled = false;
        StartCoroutine("loadingAnimartion");
    }

    private void hideloadingPanel()
    {
        // The coroutine is stopped by its string name, which works because showloadingPanel
        // started it by that same name.
        StopCoroutine("loadingAnimartion");
        EnterGame.gameObject.SetActive(true);
        mLoadingObj.gameObject.SetActive(false);
        StartCollider.enabled = true;
    }

    /// <summary>
    /// Turns the spinner 16 degrees clockwise every frame until hideloadingPanel stops it.
    /// </summary>
    private IEnumerator loadingAnimartion()
    {
        while(true)
        {
            mLoading.transform.eulerAngles -= new Vector3(0, 0, 16);
            yield return null;
        }
    }

    /// <summary>
    /// Applies a chosen server to the globals. A null param leaves everything unchanged.
    /// </summary>
    void processServerchange(object param)
    {
        if (param == null)
        {
            return;
        }

        mServerData = (ServerData)param;
        DisplayMap.mServerId = mServerData.id;
        DisplayMap.mServerName = mServerData.name;
        CurServer.text = "当前所在  :  " + mServerData.name;
        DisplayMap.mGameArea = mServerData.gamearea;
        Global.server = mServerData.server;
        // An empty ip keeps the previous Global.serverIP. After Init that value is empty, so
        // EnterGameWhenChecked will reject it.
        if (!string.IsNullOrEmpty(mServerData.ip))
        {
            Global.serverIP = mServerData.ip;
        }
        // If the port text is not a number, TryParse sets Global.serverPort to 0.
        int.TryParse(mServerData.port, out Global.serverPort);
        InterSource.StaticData.MAINURL = Global.serverRes = mServerData.res;
        // server_id is copied to lastserver_id only when the player enters the game, and Init uses
        // lastserver_id to pick the server on the next launch.
        PlayerPrefs.SetString("server_id", mServerData.id);

        TipsPanel.SetActive(false);
        m_Recieve.OnChoosedServer();
    }

    private void StartShow()
    {
        AlphaUp = true;
    }

    private void StartHide()
    {
        AlphaDown = true;
    }

    /// <summary>
    /// Clears every server field that EnterGameWhenChecked checks, so entry is refused until a
    /// server reply has been applied. The start button is routed to SDKEnter_Game.
    /// </summary>
    public void Init()
    {
        TipsPanel.SetActive(false);
        IDInput.gameObject.SetActive(false);
        mStartFunction.functionName = "SDKEnter_Game";
        DisplayMap.mGameArea = string.Empty;
        Global.server = string.Empty;
        Global.serverIP = string.Empty;
        InterSource.StaticData.MAINURL = string.Empty;
        Global.serverRes = string.Empty;
        DisplayMap.mServerName = string.Empty;

        if (PlayerPrefs.HasKey("lastserver_id"))
        {
            Dictionary<string, string> paramMap = new Dictionary<string, string>();
            paramMap["zoneid"] = PlayerPrefs.GetString("lastserver_id");
            // With a saved zone, asks for that zone's info. Otherwise passes null parameters. Both
            // replies go to DealServerInfoFirst, and failures go to FirstServerInfoErrorProcess.
            StartCoroutine(LoginController.FindServerInfo("getServerInfo", paramMap, DealServerInfoFirst, FirstServerInfoErrorProcess));
        }
        else
        {
            StartCoroutine(LoginController.FindServerInfo("getServerInfo", null, DealServerInfoFirst, FirstServerInfoErrorProcess));
        }
    }

    /// <summary>
    /// 修改服务器
    /// </summary>
    public void Change_Server()
    {
        // Saves the typed account before opening the server menu, and passes the current server
        // data to that menu.
        PlayerPrefs.SetString("login_name", mID.text);
        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("选择服务器", null, mServerData));
    }

    /// <summary>
    /// Enters the game by validating the locally typed account, without the remote version check.
    /// </summary>
    private void PCEnter_Game()
    {

        showloadingPanel();
        EnterGameWhenChecked();
    }

    private void SDKEnter_Game()
    {
        showloadingPanel();
        StartCoroutine(CheckLogin());
    }

    /// <summary>
    /// Fetches a login-control JSON file from Global.GetBestIP(). A network error, or any exception
    /// while reading info/minVersion/description, leaves shouldLogin true, so login goes ahead.
    /// Login is blocked only when ShouldPrompt says the running version is below minVersion.
    /// </summary>
    private IEnumerator CheckLogin()
    {
        string GlobalNormalUrl = "http://" + Global.GetBestIP() + "/asset/csby/login_control/login_normal.json";

        string globalUrl = GlobalNormalUrl;
        WWW www = new WWW(globalUrl);
        yield return www;

        bool shouldLogin = true;
        string tips = string.Empty;
        if (WWWExt.HasNoError(www))
        {
            try
            {
                JsonData theJsonData = JsonMapper.ToObject(www.text.Trim());
                JsonData info = theJsonData["info"];

                string minVer = "0.0.0";
                minVer = (string)info["minVersion"];  

                string currentVer = SDKApi.getVersion();
                if (ShouldPrompt(minVer, currentVer))
                {
                    shouldLogin = false;
                    tips = (string)info["description"];
                }
            }
            catch
            {
                Debug.LogErrorFormat("!!! error parse json, url {0} text {1}", www.url, www.text);
            }
        }
        else
        {
            Debug.LogError(string.Format("!!! www error {0}, {1}", www.url, www.error));
        }

        if (shouldLogin)
        {
            OriginOtherEnterGame();
        }
        else
        {
            hideloadingPanel();

            UnusualTipParam param;
            param = new UnusualTipParam();
            // Sends type 103 with the server's own text when a description was given, and type 104
            // with the default "please update" text otherwise.
            if (!string.IsNullOrEmpty(tips))
            {
                param.Type = 103;
                param.Tips = tips;
            }
            else
            {
                param.Type = 104;
                param.Tips = "游戏版本过低，请更新后再进行游戏！";
            }
            MsgDispatch.SendMsg(32921, param);
        }
            
            
        
        yield return null;
    }

    /// <summary>
    /// Entry path that relies on DisplayMap.mLoginName already being set, instead of reading mID.
    /// Before entering, it requires Global.server to be filled.
    /// </summary>
    private void OriginOtherEnterGame()
    {

        //检测gateserver 如果不为null 直接发送请求  resourceserver
        if (string.IsNullOrEmpty(Global.server))
        {
            hideloadingPanel();

            UnusualTipParam param;
            param = new UnusualTipParam();
            param.Type = 105;
            param.Tips = "正在加载服务器,请稍后！";
            MsgDispatch.SendMsg(32921, param);
                    
            return;
        }

        if (PlayerPrefs.HasKey("server_id"))
        {
            string loginServer = PlayerPrefs.GetString("server_id");
            PlayerPrefs.SetString("lastserver_id", loginServer);
        }


        if (!string.IsNullOrEmpty(DisplayMap.mLoginName))
        {
            AFUIManager.GetInstance().Close("login");
            MsgDispatch.SendMsg(32840, null);
            m_Recieve.SetBuglyUserId(DisplayMap.mLoginName);
            MsgDispatch.SendMsg(32915, null);
            MsgDispatch.SendMsg(32847, null);
        }
        else
        {
            // This branch is reached when the name is null or empty. Only an exact empty string
            // gets the "empty" text; null gets the "illegal characters" text.
            if (DisplayMap.mLoginName == string.Empty)
            {
                this.TipsLabel.text = "账号不能为空\n\n请重新输入!";
            }
            else
            {
                this.TipsLabel.text = "账号不能包含非法字符\n\n请重新输入!";
            }

            hideloadingPanel();
            TipsPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Checks, in this order, the gate server, the five server fields that processServerchange
    /// fills, and the account text. Each failure hides the spinner and returns before anything is
    /// stored.
    /// </summary>
    private void EnterGameWhenChecked()
    {
        //检测gateserver 如果不为null 直接发送请求  resourceserver
        if (string.IsNullOrEmpty(Global.server))
        {
            hideloadingPanel();

            UnusualTipParam param;
            param = new UnusualTipParam();
            param.Type = 105;
            param.Tips = "正在加载服务器,请稍后！";
            MsgDispatch.SendMsg(32921, param);

            return;
        }

        if (string.IsNullOrEmpty(DisplayMap.mGameArea) || string.IsNullOrEmpty(Global.serverIP)
            || string.IsNullOrEmpty(DisplayMap.mServerName) || string.IsNullOrEmpty(Global.serverRes)
            || string.IsNullOrEmpty(InterSource.StaticData.MAINURL))
        {
            hideloadingPanel();

            UnusualTipParam param;
            param = new UnusualTipParam();
            param.Type = 106;
            param.Tips = "数据加载失败，请重新选择服务器！";
            MsgDispatch.SendMsg(32921, param);

            return;
        }

        // Rejects an empty account or one containing a space or any of \ / : * ? " < > |. For
        // example, "abc 1" fails because of its space.
        if (string.IsNullOrEmpty(mID.text) || mID.text.Contains(" ") || mID.text.Contains("\\")
                || mID.text.Contains("/") || mID.text.Contains(":") || mID.text.Contains("*")
                || mID.text.Contains("?") || mID.text.Contains("\"") || mID.text.Contains("<")
                || mID.text.Contains(">") || mID.text.Contains("|"))
        {
            if (mID.text == string.Empty)
            {
                this.TipsLabel.text = "账号不能为空\n\n请重新输入!";
            }
            else
            {
                this.TipsLabel.text = "账号不能包含非法字符\n\n请重新输入!";
            }

            hideloadingPanel();
            TipsPanel.SetActive(true);
            return;
        }

        PlayerPrefs.SetString("login_name", mID.text);
        DisplayMap.mLoginName = mID.text;

        if (PlayerPrefs.HasKey("server_id"))
        {
            string loginServer = PlayerPrefs.GetString("server_id");
            PlayerPrefs.SetString("lastserver_id", loginServer);
        }

        DisplayMap.mLoginName = mID.text;
        m_Recieve.SetBuglyUserId(DisplayMap.mLoginName);
        MsgDispatch.SendMsg(32915, null);
        MsgDispatch.SendMsg(32847, null);
    }

    /// <summary>
    /// Compares the versions numerically, part by part, and stops at the first part that differs.
    /// For min "1.2.10" and current "1.2.9": v0 and v1 are equal, then 9 &lt; 10, so it returns
    /// true. Because the dot is not escaped, it matches any character, so "1_2_10" parses too.
    /// </summary>
    private bool ShouldPrompt(string minVer, string currentVer)
    {
        // <version>_<subVersion>_<submmitCount>
        string pattern = @"(?<v0>\d+).(?<v1>\d+).(?<v2>\d+)";
        Regex rgx = new Regex(pattern);

        Match minVerMatch = rgx.Match(minVer);
        Match curVerMatch = rgx.Match(currentVer);

        // If either string has no three-number match, no prompt is shown and login continues.
        if (!minVerMatch.Success || !curVerMatch.Success)
        {
            return false;
        }

        for (int i = 0; i < 3; ++i)
        {
            string key = "v" + i;
            // A digit run too large for an int makes int.Parse throw. In CheckLogin that exception
            // is caught, so login proceeds.
            int minVal = int.Parse(minVerMatch.Groups[key].ToString());
            int curVal = int.Parse(curVerMatch.Groups[key].ToString());
            if (curVal < minVal)
            {
                return true;
            }
            if (curVal > minVal)
            {
                return false;
            }
        }

        // Equal versions are not below the minimum, so no prompt is shown.
        return false;
    }

    /// <summary>
    /// Returns true only when the reply succeeded and parsed into ServerData, which is then applied
    /// exactly as a server-menu choice would be.
    /// </summary>
    private bool DealServerInfoFirst(bool response, byte[] bytes)
    {
        if (response)
        {
            ServerData serverData = ParseServerData(bytes);
            if (serverData != null)
            {
                processServerchange(serverData);
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Decodes the bytes as UTF-8 JSON and maps each short key to a ServerData field. A missing key
    /// gives an empty string. A decode or parse failure, or a value that cannot be cast to string,
    /// is logged and returns null.
    /// </summary>
    private ServerData ParseServerData(byte[] bytes)
    {
        string datastr = null;

        try
        {
            datastr = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.Log("get server data failed:" + ex.Message);
            return null;
        }

        if (string.IsNullOrEmpty(datastr))
        {
            return null;
        }

        try
        {
            JsonData theJsonData = JsonMapper.ToObject(datastr);

            ServerData data = new ServerData();
            data.id = JsonDataGetString(theJsonData, "zoneid");
            data.name = JsonDataGetString(theJsonData, "name");
            data.recommend = JsonDataGetString(theJsonData, "tj");
            data.state = JsonDataGetString(theJsonData, "state");
            data.gamearea = JsonDataGetString(theJsonData, "area");
            data.server = JsonDataGetString(theJsonData, "server");
            data.ip = JsonDataGetString(theJsonData, "ip");
            data.res = JsonDataGetString(theJsonData, "res");
            data.area_id = JsonDataGetString(theJsonData, "areaid");
            data.playerstate = JsonDataGetString(theJsonData, "player_state");
            data.port = JsonDataGetString(theJsonData, "port");
            data.serverhost = JsonDataGetString(theJsonData, "host");
            data.errormsg = JsonDataGetString(theJsonData, "errormsg");
            return data;
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.Log("get server data failed:" + ex.Message);
            return null;
        }
    }
    
    /// <summary>
    /// Only code -1 gives feedback (tip type 102, network error). Codes 0 and -2, and any other
    /// code, leave the screen as it is.
    /// </summary>
    private void FirstServerInfoErrorProcess(int retCode)
    {
        switch (retCode)
        {
            case 0:
                break;
            case -1:                
                hideloadingPanel();

                UnusualTipParam param;
                param = new UnusualTipParam();
                param.Type = 102;
                param.Tips = "读取服务器失败，请检查网络！";
                MsgDispatch.SendMsg(32921, param);
                break;
            case -2:
                break;
        }
    }
    
    /// <summary>
    /// Like FirstServerInfoErrorProcess, except that code -2 also sends the two connect-failed
    /// messages.
    /// </summary>
    private void CheckServerInfoErrorProcess(int retCode)
    {
        switch (retCode)
        {
            case 0:
                break;
            case -1:

                hideloadingPanel();

                UnusualTipParam param;
                param = new UnusualTipParam();
                param.Type = 102;
                param.Tips = "读取服务器失败，请检查网络！";
                MsgDispatch.SendMsg(32921, param);
                break;
            case -2:
                SendConnectFailedMsg();
                break;
        }
    }

    static private void SendConnectFailedMsg()
    {
        MsgDispatch.SendMsg(32846, null);
        MsgDispatch.SendMsg(32872, null);
    }
    /// <summary>
    /// Checks the key through IDictionary.Contains before reading it, so an absent key gives
    /// string.Empty instead of a lookup error.
    /// </summary>
    private static string JsonDataGetString(JsonData data, string key)
    {
        string val = string.Empty;
        IDictionary dic = data;
        if (dic.Contains(key))
        {
            val = (string)data[key];
        }
        return val;
    }


    public void CloseTipPanel()
    {
        TipsPanel.SetActive(false);
    }

    public void ButtonSound()
    {
        Global.OpenCloseSound();
    }

    /// <summary>
    /// Positions widgets from the anchor's local position, mirroring it with negation for the
    /// opposite corners. With the anchor at (640, 360): the logo goes to (259, 380), EnterGame to
    /// (0, -260), and ChangeServer to (-640, -360).
    /// </summary>
    private void InitPos()
    {
        mLogo.MakePixelPerfect();

        mLogo.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
        mLogo.transform.localPosition = new Vector3(Global.mRTAnchor.transform.localPosition.x - 381, Global.mRTAnchor.transform.localPosition.y + 20); 

        mVer.transform.localPosition = new Vector3(Global.mRTAnchor.transform.localPosition.x - 5, Global.mRTAnchor.transform.localPosition.y -5);

        EnterGame.transform.localPosition = new Vector3(0, -Global.mRTAnchor.transform.localPosition.y + 100);

        // Matches the loading object to EnterGame in world space first, then moves it 33 units up
        // in local space.
        mLoadingObj.transform.position = new Vector3(EnterGame.transform.position.x, EnterGame.transform.position.y);
        mLoadingObj.transform.localPosition = new Vector3(mLoadingObj.transform.localPosition.x, mLoadingObj.transform.localPosition.y + 33);

        ChangeServer.localPosition = new Vector3(-Global.mRTAnchor.transform.localPosition.x, -Global.mRTAnchor.transform.localPosition.y);

        IDInput.transform.localPosition = new Vector3(-Global.mRTAnchor.transform.localPosition.x, -Global.mRTAnchor.transform.localPosition.y + 109);

        DownFont.localPosition = new Vector3(0, -Global.mRTAnchor.transform.localPosition.y + 8);

        RightDownFont.localPosition = new Vector3(Global.mRTAnchor.transform.localPosition.x - 10, -Global.mRTAnchor.transform.localPosition.y + 8);
    }
}
