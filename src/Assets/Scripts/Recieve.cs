/*
 * Connects the game to an Android SDK Java class through static calls, and the U3D_ methods take
 * its results. Start initialises the SDK and then chooses a server address. It uses the cached
 * address in PlayerPrefs if that passes a probe, and otherwise probes the entries of a remote
 * address list. The chosen host replaces the host in the SDK's Client_Url and Update_Url. Bugly
 * setup and AF_Init follow. U3D_InitResult starts login, and a non-empty login result enters the
 * game. A charge first asks the server for a cpid and calls AF_Charge only after it gets one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InterMsg;
using AFEngine;
using System;

public class Recieve : MonoBehaviour
{
    /// <summary>
    /// Every SDK call in this class goes to static methods of this Java class.
    /// </summary>
    private const string AF_SDK_CLASS = "com.brivania.library.AFSDK";
    private const string BuglyAppIDForAndroid = "YOUR_BUGLY_APP_ID";

    public string uid = string.Empty;
    public string mServer = "PC_BrivaniaTest";
    public bool EnterInnerNet = false;
    private int mCoinNum = 0;

    private bool mHasBestIpSet = false;

    #region MonoBehaviour Functions
    /// <summary>
    /// Stays true until a login returns a uid. WaitAndTryLogin uses it to choose between Login and
    /// SwitchAccount.
    /// </summary>
    private bool isFirstLogin = true;
    /// <summary>
    /// One cached wait object, reused on every focus gain.
    /// </summary>
    private WaitForSeconds WaitTryLoginTime = new WaitForSeconds(5f);

    IEnumerator Start(){  
        CallSDKFun("globalInit", "unity3d", 0);
        // Start waits for address setup before Bugly and AF_Init. On the JSON path, however,
        // probes are started but not awaited, so AF_Init can run before any probe has rewritten
        // the URLs.
        yield return StartCoroutine(DoSetupBestIP());
        InitBugly();
        CallSDKFun("AF_Init");
	}

    string GetBuglyChannel() {
        // For example, Sdk "a" and SDK_LOGIN_EXTRA "b" give the channel "a_b".
        return GetSDKValue("Sdk") + "_" + GetSDKValue("SDK_LOGIN_EXTRA");
    }

    public void SetBuglyUserId(string userId) {
        BuglyAgent.SetUserId(userId);
    }

    void InitBugly() {
        BuglyAgent.ConfigDebugMode(false);
        BuglyAgent.ConfigDefault(GetBuglyChannel(), null, string.Empty, 0);
        BuglyAgent.InitWithAppId(BuglyAppIDForAndroid);
        BuglyAgent.EnableExceptionHandler();
    }

    IEnumerator DoSetupBestIP() {
        // These keys are written only by ProcessJsonData after a successful probe.
        string ip = PlayerPrefs.GetString("the_best_ip");
        string port = PlayerPrefs.GetString("the_best_port");
        // If either value is missing, both keys are cleared so that a half-saved pair is never
        // used.
        if (string.IsNullOrEmpty(ip) || string.IsNullOrEmpty(port)) {
            PlayerPrefs.DeleteKey("the_best_ip");
            PlayerPrefs.DeleteKey("the_best_port");
            yield return StartCoroutine(TrySetupFromJson());
        } else {
            string url = "http://" + ip + ":" + port + "/check.html";
            Coroutine<bool> routine = this.StartCoroutine<bool>(CheckUrlValid(url));
            yield return routine.coroutine;
            bool isOk = false;
            try
            {
                // Any exception while reading the probe result is logged and leaves isOk false,
                // which sends control to the fallback below.
                bool the_result = routine.Value;
                isOk = the_result;
            }
            catch 
            {
                Debug.LogErrorFormat("!!! DoSetupBestIP url error:{0}", url);
            }
            
            // A cached address that fails its probe is forgotten, and the remote list is tried
            // instead.
            if (!isOk) {
                PlayerPrefs.DeleteKey("the_best_ip");
                PlayerPrefs.DeleteKey("the_best_port");
                yield return StartCoroutine(TrySetupFromJson());
            } else {
                SetupClientURL(ip, port);
                mHasBestIpSet = true;
            }
        }
    }

    IEnumerator TrySetupFromJson() {
        // Expected shape: info.ip is either an array or a single object, each with "#text" as the
        // host and "-port" as the port, both strings.
        using (WWW www = new WWW("http://config.example/xml/address.json")) {
            yield return www;
            if (string.IsNullOrEmpty(www.error)) {
                string jsonText = www.text.Trim();
                try
                {
                    JsonData theJson = JsonMapper.ToObject(jsonText);
                    JsonData info = theJson["info"];
                    JsonData ips = info["ip"];
                    if (ips.IsArray) {
                        int length = ips.Count;
                        for (int i = 0; i < length; ++i) {
                            if (!mHasBestIpSet) {
                                JsonData ip = ips[i];
                                string _ip   = (string)ip["#text"];
                                string _port = (string)ip["-port"];
                                // Probes are started here without waiting. Each one that succeeds
                                // saves and applies its address in ProcessJsonData, so a later
                                // success replaces an earlier one.
                                StartCoroutine(ProcessJsonData(_ip, _port));
                            }
                        }
                    }else if (ips.IsObject) {
                        string _ip = (string)ips["#text"];
                        string _port = (string)ips["-port"];
                        StartCoroutine(ProcessJsonData(_ip, _port));
                    }    
                }
                catch 
                {
                    Debug.Log("!!! error parse json text = " + jsonText);
                } 
            }
        }
    }

    IEnumerator ProcessJsonData(string _ip, string _port) {
        // An address counts as reachable when /check.html on it loads without error.
        string url = "http://" + _ip + ":" + _port + "/check.html";
        Coroutine<bool> routine = this.StartCoroutine<bool>(CheckUrlValid(url));
        yield return routine.coroutine;
        bool the_result = routine.Value;
        if(the_result) {
            PlayerPrefs.SetString("the_best_ip", _ip);
            PlayerPrefs.SetString("the_best_port", _port);
            SetupClientURL(_ip, _port);
            mHasBestIpSet = true;
        }
    }

    //逻辑服URL
    void SetupClientURL(string ip, string port) {
        SetupAndroidURL("Client_Url", ip, port);
        SetupAndroidURL("Update_Url", ip, port);
    }

    void SetupAndroidURL(string key, string ip, string port) {
        string value = GetSDKValue(key);
        if (!value.StartsWith("http")) {
            Debug.Log("!!! SetupAndroidURL key = " + key + ", value = " + value + " not start with http");
            return;
        }
        int index = value.IndexOf('/', 7);
        string tail = value.Substring(index);
        string newValue = "http://" + ip + ":" + port + tail;
        SetSDKValue(key, newValue);
    }
    //检测URL是否有效
    IEnumerator CheckUrlValid(string url) {
        using (WWW www = new WWW(url)) {
            yield return www;
            if (!string.IsNullOrEmpty(www.error)) {
                yield return false;
            } else {
                yield return true;
            }
        }
    }
    #endregion

    #region Interface from Android
    /// <summary>
    /// Any init result, whatever its param, starts login.
    /// </summary>
    void U3D_InitResult(string param) {
        Login();
    }
    #endregion

    #region Android Callback Functions

    void Update() {
        // On Android the back button arrives as Escape, and it opens the SDK quit dialog.
        if (Input.GetKeyDown(KeyCode.Escape)){
            CallSDKFun("AF_QuitDialog");
        }
    }

    public void Login() {
        CallSDKFun("AF_Login");
    }

    void U3D_LoginResult(string param) {
        Debug.Log("!!! U3D_LoginResult param = " + param);
        // An empty result is ignored, and uid stays empty so that WaitAndTryLogin retries on the
        // next focus gain.
        if (!string.IsNullOrEmpty(param)) {
            uid = param;
            isFirstLogin = false;
            Enter_Game();
        }
    }

    void Enter_Game() {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic["uid"] = uid;
        dic["sessionId"] = string.Empty;
        dic["pid"] = string.Empty;
        MsgDispatch.SendMsg((int)KeyWord.ENTERGAME, dic);
        // The update check uses From_Id, or "1" when the SDK has none.
        string fromId = GetSDKValue("From_Id");
        if (string.IsNullOrEmpty(fromId)) {
            fromId = "1";
        }
        SDKApi.update(this, fromId);
    }

    public void SwitchAccount() {
        uid = string.Empty;
        CallSDKFun("AF_SwitchAccount");
    }

    public void OpenAccountsManager() {
        CallSDKFun("AF_EnterUserCenter");
    }

    public void isSessionValid() {
        CallSDKFun("AF_CheckSessionValid");
    }

    private void backtologin() {
        MsgDispatch.SendMsg((int)KeyWord.BACKTOLOGIN, false);
    }

    void U3D_BackToLogin(string param) {
        uid = string.Empty;
        // Inside a map, BACKTOLOGIN is sent after 0.2 s through Invoke by name. Otherwise any open
        // login panels are closed.
        if (DisplayMap.mTarget != null) {
            Invoke("backtologin", 0.2f);
        } else {
            UIMsgReceive receive = Global.mUIReceive.GetComponent<UIMsgReceive>();
            if (receive != null) {
                receive.CloseAllLoginPanel();
            }
        }
    }

    public string getChannel() {
        return GetSDKValue("Channel");
    }

    public void ChargeCoin(int coinNum) {

        string testCoinNum = GetSDKValue("Test_Game_Charge_CoinNum");
        // A non-empty Test_Game_Charge_CoinNum overrides the requested amount. If it is not
        // numeric, the error is logged and the requested amount is kept.
        try {
            if (!string.IsNullOrEmpty(testCoinNum)) {
                int newCoinNum = Convert.ToInt32(testCoinNum);
                coinNum = newCoinNum;
            }
        }
        catch
        {
            Debug.LogErrorFormat("!!! ChargeCoin cannot convert string {0} to int", testCoinNum);
        }

        mCoinNum = coinNum;
        // The money sent is ten times the coin count, so 60 coins become "600".
        string chargeMoney = (coinNum * 10).ToString();
        SetSDKValue("Game_Charge_Money", chargeMoney);
        SetSDKValue("Game_Charge_CoinNum", coinNum.ToString());
        StartCoroutine(DoGetCpidAndPay());
    }

    IEnumerator DoGetCpidAndPay() {
        
        string zoneId = DisplayMap.mServerId;
        string username = string.Empty;
        // The character name stays empty when there is no client, no main character or no name.
        if (Global.mInterClient != null 
                && Global.mInterClient.mMainCharacter != null 
                && !string.IsNullOrEmpty((((InterGhost)Global.mInterClient.mMainCharacter).mName))) {
            username = ((InterGhost)Global.mInterClient.mMainCharacter).mName;
        }
        string extra = GetSDKValue("Game_Charge_Extra_Info");
        if (string.IsNullOrEmpty(extra)) {
            extra = string.Empty;
        }
        UnityEngine.WWWForm sdkForm = new UnityEngine.WWWForm();
        sdkForm.AddField("operation", "GET_CPID");
        sdkForm.AddField("zoneId", zoneId);
        sdkForm.AddField("paytouser", uid);
        sdkForm.AddField("chrname", username);
        sdkForm.AddField("coinNum", mCoinNum);
        sdkForm.AddField("extra", extra);

        string url = GetSDKValue("Client_Url");
        WWW www = new WWW(url, sdkForm);
        yield return www;
        // The loading indicator is hidden once the request ends, whether it succeeded or not.
        Global.mUIReceive.GetComponent<UIMsgReceive>().JiaZai.SetActive(false);

        bool isServerOk = false;
        if (string.IsNullOrEmpty(www.error))
        {
            try
            {
                Debug.Log("!!! GetCpidOK text = " + www.text.Trim());
                // The reply must be JSON with a string "cpid". Only a non-empty cpid leads to
                // AF_Charge.
                string cpid = (string)JsonMapper.ToObject(www.text.Trim())["cpid"];
                if (!string.IsNullOrEmpty(cpid))
                {
                    isServerOk = true;
                    SetSDKValue("Game_Charge_Cpid", cpid);
                    CallSDKFun("AF_Charge");
                }
            }
            catch
            {
                Debug.LogErrorFormat("!!! DoGetCpidAndPay parse error: {0}", www.text);
            }
        }
        // A network error, a parse error or an empty cpid all end in the same alert.
        if (!isServerOk) {
            Global.Alert("充值暂时不可用，请稍后再试。");
        }
    }

    void U3D_PayResult(string param) {
        // Any pay result, whatever its param, clears the stored cpid and money.
        SetSDKValue("Game_Charge_Cpid", string.Empty);
        SetSDKValue("Game_Charge_Money", string.Empty);
    }

    void U3D_SessionResult(string param) {
        //true:need to login  false:no need to login
        bool isBackToLogin = (param == "true") ? true : false;
        Global.mUIReceive.SendMessage("IsBackToLogin", isBackToLogin);
    }
    #endregion

    #region SDK API
    public void OnRoleCreate(string roleName) {
        string key = roleName + "_CreateTime";
        // Milliseconds since the Unix epoch start, taken from local DateTime.Now, so the value
        // includes the local offset. It is saved under the role name so that OnEnterGame can
        // report it later, and "-1000" means there has been no level-up yet.
        string val = (DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds.ToString();
        PlayerPrefs.SetString(key, val);
        SetSDKValue("Game_Role_Create_Time", val);
        SetSDKValue("Game_Role_Previous_Level_Time", "-1000");
        SetSDKValue("Game_Server_Id", DisplayMap.mServerId);
        SetSDKValue("Game_Server_Name", DisplayMap.mServerName);
        SetSDKValue("Game_Role_Name", roleName);
        CallSDKFun("AF_OnRoleCreate");
    }

    public void OnChoosedServer() {
        SetSDKValue("Game_Server_Id", DisplayMap.mServerId);
        SetSDKValue("Game_Server_Name", DisplayMap.mServerName);
        CallSDKFun("AF_OnChoosedServer");
    }

    public void OnEnterGame() {
        string key = ((InterGhost)Global.mInterClient.mMainCharacter).mName + "_CreateTime";
        // Any role without a saved creation time or level-up time is reported as "-1000".
        string val = PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : "-1000";
        SetSDKValue("Game_Role_Create_Time", val);
        string uLKey = ((InterGhost)Global.mInterClient.mMainCharacter).mName + "_PreviousLevelTimeLevel";
        string uLVal = PlayerPrefs.HasKey(uLKey) ? PlayerPrefs.GetString(uLKey) : "-1000";
        SetSDKValue("Game_Role_Previous_Level_Time", uLVal);
        SetupGameMiniData();
        CallSDKFun("AF_OnEnterGame");
    }

    void SetupGameMiniData() {
        SetSDKValue("Game_Server_Id", DisplayMap.mServerId);
        SetSDKValue("Game_Server_Name", DisplayMap.mServerName);
        SetSDKValue("Game_Role_Name", ((InterGhost)Global.mInterClient.mMainCharacter).mName);
        SetSDKValue("Game_Role_Level", ((InterGhost)Global.mInterClient.mMainCharacter).mLevel.ToString());
        SetSDKValue("Game_Role_Guild_Name", ((InterGhost)Global.mInterClient.mMainCharacter).mGuildName);
        // The VIP level is reported as "1" whenever VIPTIME is positive and "0" otherwise.
        SetSDKValue("Game_Role_Vip_Level", (VIP.VIPTIME > 0) ? "1" : "0");
        SetSDKValue("Game_Role_Money", Global.mInterClient.mMainCharacter.mVCoin.ToString());
    }

    public void OnRoleLevelUp() {
        SetupGameMiniData();
        CallSDKFun("AF_OnRoleLevelUp");
        string key = ((InterGhost)Global.mInterClient.mMainCharacter).mName + "_PreviousLevelTimeLevel";
        // The level-up time is saved after the SDK call, so the next OnEnterGame reports this
        // level-up as the previous one.
        PlayerPrefs.SetString(key, (DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds.ToString());
    }

    void OnApplicationFocus(bool isFocus) {
        if (isFocus) {
            // The coroutine is started by name so StopCoroutine can cancel it by name. After focus
            // returns, login is retried 5 s later if there is still no uid.
            StartCoroutine("WaitAndTryLogin");
        } else {
            StopCoroutine("WaitAndTryLogin");
        }
    }

    IEnumerator WaitAndTryLogin() {
        yield return WaitTryLoginTime;
        if (string.IsNullOrEmpty(uid)) {
            if (isFirstLogin) {
                Login();
            } else {
                SwitchAccount();
            }
        }
    }
    #endregion

    #region Helper Funcitons
    static void CallSDKFun(string method, params object[] args) {
        // A new class handle is created and disposed by using on every call.
        using (AndroidJavaClass clazz = new AndroidJavaClass(AF_SDK_CLASS)) 
        {
            clazz.CallStatic(method, args);
        }
    }

    static T GetFromSDK<T>(string method, params object[] args) {
        using (AndroidJavaClass clazz = new AndroidJavaClass(AF_SDK_CLASS)) {
            T returnValue = clazz.CallStatic<T>(method, args);
            return returnValue;
        }
    }

    public static void SetSDKValue(string key, string value) {
        // Every SDK setting goes through the single key/value pair of globalSetValue and
        // globalGetValue.
        CallSDKFun("globalSetValue", key, value);
    }

    public static string GetSDKValue(string key) {
        return GetFromSDK<string>("globalGetValue", key);
    }
    #endregion
}
