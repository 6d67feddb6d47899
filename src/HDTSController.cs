/*
 * Keeps a list of timed events loaded from two JSON lists, checks once a minute whether the
 * player's clock time falls inside one of their daily windows, and if so shows a button with a
 * countdown that sends a teleport message when clicked. Awake starts two coroutines that refresh
 * each list from the server when its version number rises, then read the cached copy or the
 * bundled one and append entries to the shared mObjs. InitStart does anything only once those
 * loads have added entries; it schedules CheckServerTime, which leaves CountMin, NeededLevel and
 * HDTS_MSG for HDTSButton_Click and the per-second label timer to use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using InterMsg;
using AFEngine;
using System;

public class HDTSController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other code can reach the live controller without a scene lookup.
    /// </summary>
    public static HDTSController Instance;
    public UIMsgReceive _UIMsgReceive;
    public LittleMap _LittleMap;

    public GameObject HDTSButton;
    public UILabel TimeCountLabel;

    /// <summary>
    /// One event entry. Every field keeps the raw string from the JSON, and a key that is absent
    /// leaves its field null.
    /// </summary>
    struct TaskActivityParam
    {
        public string Type;
        public string GoPos;
        public string Level;
        public string Drop;
        public string Desp;
        public string HDTSID;
        public string HDTSTime;
    }

    /// <summary>
    /// Filled by both loadXml and loadXml1. Their entries land in whichever order the two downloads
    /// finish, and CheckServerTime picks the first entry in list order whose window is open.
    /// </summary>
    private List<TaskActivityParam> mObjs = new List<TaskActivityParam>();
    private string HDTS_MSG = string.Empty;            //表达限时活动信息
    /// <summary>
    /// The player's current time, rebuilt by each CheckServerTime before SetCountMin reads its Hour
    /// and Minute.
    /// </summary>
    private DateTime SystemNow;
    /// <summary>
    /// Minutes left in the open window, or 0 when no window is open. HDTSButton_Click and
    /// CheckServerTime both treat 0 as "nothing to join".
    /// </summary>
    private int CountMin = 0;
    /// <summary>
    /// ShowMin and ShowSec are the running values of the one-minute countdown, seeded by
    /// SetTimeCountLabel and stepped down by ShowTimeLabel.
    /// </summary>
    private int ShowMin = 0;
    private int ShowSec = 0;
    private int NeededLevel = 0;  //参加限时活动需要的等级

    /// <summary>
    /// Restarts the minute check with no delay so repeated calls never stack timers. The click that
    /// follows uses whatever CountMin and HDTS_MSG the last check left.
    /// </summary>
    public void InitStart()
    {
        if (mObjs.Count > 0)
        {
            CancelInvoke("CheckServerTime");
            InvokeRepeating("CheckServerTime", 0f, 60f);
            HDTSButton_Click();
        }
    }

    /// <summary>
    /// Resets the countdown state and hides the button. The repeating invokes are left as they are,
    /// so a later CheckServerTime can show the button again.
    /// </summary>
    public void ClearClose()
    {
        CountMin = ShowMin = ShowSec = 0;
        HDTS_MSG = string.Empty;
        TimeCountLabel.text = string.Empty;
        HDTSButton.SetActive(false);
    }

    /// <summary>
    /// Clearing mObjs before both loaders start means the list holds only entries from this load.
    /// </summary>
    void Awake()
    {
        Instance = this;

        mObjs.Clear();
        StartCoroutine("GetActivityVersion");
        StartCoroutine("GetBossVersion");
    }

    /// <summary>
    /// Runs GetData whether or not the version check or the download failed, so the list is still
    /// built from a cached or bundled copy.
    /// </summary>
    private IEnumerator GetActivityVersion()
    {
        WWW getVersion = new WWW("http://" + Global.GetBestIP() + "/asset/csby"+"/data/xml/TesewanfaXml/activityversion.inf");
        yield return getVersion;
        if (getVersion.error != null)
        {
            Global.AFDebug(getVersion.error);
        }
        else
        {
            string version = getVersion.text;
            int newVersion = 0;
            // The stored version defaults to 4 when nothing is saved. A server version must be
            // strictly greater to trigger a download, and a non-numeric reply skips it.
            int oldVersion = PlayerPrefs.GetInt("ActivityVersion", 4);
            if (int.TryParse(version, out newVersion))
            {
                string serverpath = InterSource.StaticData.SavePath + "/cache/data/xml/TesewanfaXml/";
                if (newVersion > oldVersion)                  //下载指定活动配置表
                {
                    System.IO.Directory.CreateDirectory(serverpath);      //创建目录

                    WWW rchd = new WWW("http://" + Global.GetBestIP() + "/asset/csby" + "/data/xml/TesewanfaXml/rchd.xml");
                    yield return rchd;
                    if (rchd.error != null)
                    {
                        Global.AFDebug(rchd.error);
                    }
                    else
                    {
                        // The new version is saved only after the file has been written, so a
                        // failed download is tried again on the next launch.
                        Global.WriteBytes(InterSource.StaticData.SavePath + "/cache/data/xml/TesewanfaXml/rchd.xml", rchd.bytes);

                        PlayerPrefs.SetInt("ActivityVersion", newVersion);
                    }
                }
            }
        }

        GetData();
    }

    /// <summary>
    /// Same flow as GetActivityVersion for the boss list, with its own version key defaulting to
    /// 10, and it ends by calling GetData1.
    /// </summary>
    private IEnumerator GetBossVersion()
    {
        WWW getVersion = new WWW("http://" + Global.GetBestIP() + "/asset/csby" + "/data/xml/BossXml/version.inf");
        yield return getVersion;
        if (getVersion.error != null)
        {
            Global.AFDebug(getVersion.error);
        }
        else
        {
            string version = getVersion.text;
            int newVersion = 0;
            int oldVersion = PlayerPrefs.GetInt("BossVersion", 10);
            if (int.TryParse(version, out newVersion))
            {
                string serverpath = InterSource.StaticData.SavePath + "/cache/data/xml/BossXml/";
                if (newVersion > oldVersion)                  //下载指定活动配置表
                {
                    System.IO.Directory.CreateDirectory(serverpath);      //创建目录

                    WWW boss = new WWW("http://" + Global.GetBestIP() + "/asset/csby" + "/data/xml/BossXml/boss.xml");
                    yield return boss;
                    if (boss.error != null)
                    {
                        Global.AFDebug(boss.error);
                    }
                    else
                    {
                        Global.WriteBytes(InterSource.StaticData.SavePath + "/cache/data/xml/BossXml/boss.xml", boss.bytes);

                        PlayerPrefs.SetInt("BossVersion", newVersion);
                    }
                }
            }
        }

        GetData1();
    }

    private void GetData()
    {
        //读服务器上XML列表
        string pathRch = InterSource.StaticData.SavePath + "/cache/data/xml/TesewanfaXml/rchd.xml";
        // A downloaded copy in the cache takes priority. Otherwise the path is rebuilt from the
        // bundled asset root plus the part starting at the folder name.
        if (System.IO.File.Exists(pathRch))
        {
            pathRch = "file://" + pathRch;
        }
        else
        {
            //打开包里副本
            pathRch = Global.ASSERT_PATH + pathRch.Substring(pathRch.LastIndexOf("TesewanfaXml/"));
        }
        
        StartCoroutine(loadXml(pathRch));
    }

    /// <summary>
    /// Same choice between cached and bundled file as GetData, for the boss list.
    /// </summary>
    private void GetData1()
    {
        //读服务器上XML列表
        string pathFB = InterSource.StaticData.SavePath + "/cache/data/xml/BossXml/boss.xml";
        if (System.IO.File.Exists(pathFB))
        {
            pathFB = "file://" + pathFB;
        }
        else
        {
            //打开包里副本
            pathFB = Global.ASSERT_PATH + pathFB.Substring(pathFB.LastIndexOf("BossXml/"));
        }

        StartCoroutine(loadXml1(pathFB));
    }

    /// <summary>
    /// Reads the file as a JSON array despite its .xml name. Each element becomes one entry whose
    /// Type is the first of the two fixed labels, and the entry is added even when every key is
    /// missing.
    /// </summary>
    private IEnumerator loadXml(string Path)
    {
        //读服务器上XML列表
        WWW getData = new WWW(Path);
        yield return getData;
        if (getData.error != null)
        {
            Global.AFDebug(getData.error);
        }
        else if (!string.IsNullOrEmpty(getData.text))
        {
            try
            {
                // A parse error or a non-string value in a cast lands in the catch. Entries added
                // before the failure stay in mObjs.
                JsonData jsons = JsonMapper.ToObject(getData.text);

                if (jsons != null)
                {
                    for (int i = 0; i < jsons.Count; ++i)
                    {
                        JsonData json = jsons[i];
                        TaskActivityParam mObj = new TaskActivityParam();
                        mObj.Type = "定时活动";

                        if (LoginController.JsonDataContainsKey(json, "hdtsid"))
                        {
                            mObj.HDTSID = (string)json["hdtsid"];
                        }

                        if (LoginController.JsonDataContainsKey(json, "hdtstime"))
                        {
                            mObj.HDTSTime = (string)json["hdtstime"];
                        }

                        if (LoginController.JsonDataContainsKey(json, "position"))
                        {
                            mObj.GoPos = (string)json["position"];
                        }

                        if (LoginController.JsonDataContainsKey(json, "level"))
                        {
                            mObj.Level = (string)json["level"];
                        }

                        if (LoginController.JsonDataContainsKey(json, "reward"))
                        {
                            mObj.Drop = (string)json["reward"];
                        }

                        if (LoginController.JsonDataContainsKey(json, "desp"))
                        {
                            mObj.Desp = (string)json["desp"];
                        }

                        mObjs.Add(mObj);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }//end
    }

    /// <summary>
    /// Unlike loadXml, an element is kept only when it has an "hdtsid" key, and it reads the
    /// boss-specific key names for position, level, drop and description.
    /// </summary>
    private IEnumerator loadXml1(string Path)
    {
        //读服务器上XML列表
        WWW getData = new WWW(Path);
        yield return getData;
        if (getData.error != null)
        {
            Global.AFDebug(getData.error);
        }
        else if (!string.IsNullOrEmpty(getData.text))
        {
            try
            {
                JsonData jsons = JsonMapper.ToObject(getData.text);

                if (jsons != null)
                {
                    for (int i = 0; i < jsons.Count; ++i)
                    {
                        JsonData json = jsons[i];
                        if (LoginController.JsonDataContainsKey(json, "hdtsid"))
                        {
                            TaskActivityParam mObj = new TaskActivityParam();
                            mObj.Type = "世界BOSS";
                            mObj.HDTSID = (string)json["hdtsid"];

                            if (LoginController.JsonDataContainsKey(json, "hdtstime"))
                            {
                                mObj.HDTSTime = (string)json["hdtstime"];
                            }

                            if (LoginController.JsonDataContainsKey(json, "gopos1"))
                            {
                                mObj.GoPos = (string)json["gopos1"];
                            }

                            if (LoginController.JsonDataContainsKey(json, "hdtslevel"))
                            {
                                mObj.Level = (string)json["hdtslevel"];
                            }

                            if (LoginController.JsonDataContainsKey(json, "drop"))
                            {
                                mObj.Drop = (string)json["drop"];
                            }

                            if (LoginController.JsonDataContainsKey(json, "hdtsdesp"))
                            {
                                mObj.Desp = (string)json["hdtsdesp"];
                            }

                            mObjs.Add(mObj);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }//end
    }

    /// <summary>
    /// Sends the prepared message only while a window is open and the player meets the level rule.
    /// Any reborn level counts as meeting it, whatever mLevel is.
    /// </summary>
    public void HDTSButton_Click()             //开始参与限时活动(2014-3-4需求2525)
    {
        if(CountMin>0)
        {
            if (Global.mInterClient.mMainCharacter.mLevel >= NeededLevel || Global.mInterClient.mMainCharacter.mRebornLevel > 0)
            {
                if (!string.IsNullOrEmpty(HDTS_MSG))
                {
                    // HDTS.HDTSSeed is set to -1 each time, just before the message is sent.
                    HDTS.HDTSSeed = -1;
                    MsgDispatch.SendMsg(32838, HDTS_MSG, false);  //32838为限时活动传送触发编号
                }
            }
        }
    }

    //检查下一个限时活动时间
    private void CheckServerTime()
    {
        // Leaves all state untouched until a client and main character exist. The next scheduled
        // call tries again.
        if (Global.mInterClient == null || Global.mInterClient.mMainCharacter == null)
            return;

        CountMin = ShowMin = ShowSec = 0;
        HDTS_MSG = string.Empty;

        long mLongTime = System.DateTime.Now.ToUniversalTime().Ticks;
        // Elapsed ticks since login divided by 10,000,000 gives seconds, and these are added to
        // the character's loaded timestamp to give the current time in seconds.
        long NowTime = (mLongTime - Global.LoginTime) / 10000000 + Global.mInterClient.mMainCharacter.mLoadtime;
        SystemNow = StampToDateTime(NowTime.ToString());
        Global.AFDebug("TimeNow: " + SystemNow.Hour + ":" + SystemNow.Minute);

        NeededLevel = 0;

        foreach (TaskActivityParam mObj in mObjs)
        {
            //已有下次参加的限时活动则退出循环
            if (!string.IsNullOrEmpty(mObj.HDTSTime) && CountMin == 0)
            {
                //含有“/”则表示一天内有多个时间段(例如：限时活动3分别在1100-1120/1500-1520)
                if (mObj.HDTSTime.Contains("/"))
                {
                    string[] times = mObj.HDTSTime.Split(new char[] { '/' }); //截出多个时间段
                    for (int k = 0; k < times.Length; k++)
                    {
                        if (!string.IsNullOrEmpty(times[k]) && times[k].Contains("-")
                            && times[k].Split(new char[] { '-' }).Length > 1)
                        {
                            // Each "start-end" piece is tried in turn. For example
                            // "1100-1120/1500-1520" at 15:05 skips the first piece and sets
                            // CountMin to 15 on the second.
                            SetCountMin(times[k].Split(new char[] { '-' })[0], times[k].Split(new char[] { '-' })[1]);

                            if (CountMin > 0) //找到下次限时活动
                            {
                                // "Lv. 30" becomes "30". A value that doesn't parse leaves
                                // NeededLevel at 0, so any level passes.
                                int.TryParse(mObj.Level.Replace("Lv.", string.Empty).Replace(" ", string.Empty), out NeededLevel);

                                // The message needs at least three underscore-separated parts.
                                // With fewer, HDTS_MSG stays empty and the button stays hidden
                                // even though CountMin is set.
                                if (!string.IsNullOrEmpty(mObj.GoPos) && mObj.GoPos.Contains("_")
                                    && mObj.GoPos.Split(new char[] { '_' }).Length > 2)
                                {
                                    // With five or more parts the fifth part fills the extra slot,
                                    // otherwise "none" does. For example "a_b_c_d_e" gives
                                    // "#a#b#c#e#" and "a_b_c" gives "#a#b#c#none#". The fourth
                                    // part is never used.
                                    if (mObj.GoPos.Split(new char[] { '_' }).Length > 4)
                                    {
                                        HDTS_MSG = mObj.HDTSID + "#" + mObj.GoPos.Split(new char[] { '_' })[0] + "#"
                                            + mObj.GoPos.Split(new char[] { '_' })[1] + "#"
                                            + mObj.GoPos.Split(new char[] { '_' })[2] + "#" 
                                            + mObj.GoPos.Split(new char[] { '_' })[4] + "#"
                                            + mObj.Desp + "#local:" + mObj.HDTSID + ".png" + "#" + mObj.Drop + "?||Local_Msg";
                                    }
                                    else
                                    {
                                        HDTS_MSG = mObj.HDTSID + "#" + mObj.GoPos.Split(new char[] { '_' })[0] + "#"
                                            + mObj.GoPos.Split(new char[] { '_' })[1] + "#"
                                            + mObj.GoPos.Split(new char[] { '_' })[2] + "#none#"
                                            + mObj.Desp + "#local:" + mObj.HDTSID + ".png" + "#" + mObj.Drop + "?||Local_Msg";
                                    }
                                }
                                // Only ends the slot loop. The outer loop moves on, but its
                                // CountMin check stops any other entry from overwriting this one.
                                break;
                            }
                        }
                    }
                }
                else if (mObj.HDTSTime.Contains("-") && mObj.HDTSTime.Split(new char[] { '-' }).Length > 1)
                {
                    // A single window per day. This branch, unlike the multi-slot one, also
                    // applies the per-ID checks below.
                    SetCountMin(mObj.HDTSTime.Split(new char[] { '-' })[0], mObj.HDTSTime.Split(new char[] { '-' })[1]);

                    if (CountMin > 0)
                    {
                        int.TryParse(mObj.Level.Replace("Lv.", string.Empty).Replace(" ", string.Empty), out NeededLevel);

                        if (!string.IsNullOrEmpty(mObj.GoPos) && mObj.GoPos.Contains("_") && mObj.GoPos.Split(new char[] { '_' }).Length > 2)
                        {
                            if (mObj.GoPos.Split(new char[] { '_' }).Length > 4)
                            {
                                HDTS_MSG = mObj.HDTSID + "#" + mObj.GoPos.Split(new char[] { '_' })[0] + "#"
                                    + mObj.GoPos.Split(new char[] { '_' })[1] + "#" + mObj.GoPos.Split(new char[] { '_' })[2] 
                                    + "#" + mObj.GoPos.Split(new char[] { '_' })[4] + "#"
                                    + mObj.Desp + "#local:" + mObj.HDTSID + ".png" + "#" + mObj.Drop + "?||Local_Msg";
                            }
                            else
                            {
                                HDTS_MSG = mObj.HDTSID + "#" + mObj.GoPos.Split(new char[] { '_' })[0] + "#"
                                    + mObj.GoPos.Split(new char[] { '_' })[1] + "#" + mObj.GoPos.Split(new char[] { '_' })[2]
                                    + "#none#"
                                    + mObj.Desp + "#local:" + mObj.HDTSID + ".png" + "#" + mObj.Drop + "?||Local_Msg";
                            }

                            // IDs 3 and 19 count only when the map and war-state checks pass.
                            // Otherwise the match is undone and the search goes on to the next
                            // entry.
                            if (mObj.HDTSID == "3")
                            {
                                if (Global.mInterClient == null || Global.mInterClient.mWarState != 1 || DisplayMap.HCorZYZ != 200)
                                {
                                    HDTS_MSG = string.Empty;
                                    CountMin = 0;
                                    continue;
                                }
                            }
                            else if (mObj.HDTSID == "19")
                            {
                                if (DisplayMap.HCorZYZ != 201)
                                {
                                    HDTS_MSG = string.Empty;
                                    CountMin = 0;
                                    continue;
                                }
                            }
                        }

                        // Reached only when the window matched and no ID check rejected it.
                        break;
                    }
                }
            }
        }

        if (CountMin > 0)
        {
            // The same level rule as HDTSButton_Click, so the button is shown only when a click
            // would send.
            if (Global.mInterClient.mMainCharacter.mLevel >= NeededLevel || Global.mInterClient.mMainCharacter.mRebornLevel > 0)
            {
                if (!string.IsNullOrEmpty(HDTS_MSG))
                {
                    if (!HDTSButton.activeSelf)
                    {
                        HDTSButton.SetActive(true);
                        // The minimap icon positions are updated only when the button's visibility
                        // actually changes.
                        _LittleMap.SetIconPos();
                    }

                    SetTimeCountLabel();  //显示限时活动倒数时间
                    return;
                }
            }
        }

        // Any path without an open, sendable window clears the label and hides the button.
        TimeCountLabel.text = string.Empty;

        if (HDTSButton.activeSelf)
        {
            HDTSButton.SetActive(false);
            _LittleMap.SetIconPos();
        }
    }

    //设置倒数時間
    private void SetTimeCountLabel()
    {
        // Shows whole minutes first, for example CountMin 5 gives "05:00".
        if (CountMin < 10)
        {
            TimeCountLabel.text = "0" + CountMin.ToString() + ":00";
        }
        else
        {
            TimeCountLabel.text = CountMin.ToString() + ":00";
        }

        // The per-second timer then counts through one minute only: 5 gives "04:59" down to
        // "04:01", then stops. The next CheckServerTime, a minute later, recomputes CountMin and
        // restarts it.
        ShowMin = CountMin - 1;
        ShowSec = 60;
        TimeCountLabel.transform.parent.gameObject.SetActive(true);

        // Cancelling first keeps a single per-second timer even when this runs every minute.
        CancelInvoke("ShowTimeLabel");
        InvokeRepeating("ShowTimeLabel", 0f, 1f);
    }

    //每秒减少倒数時間
    private void ShowTimeLabel()
    {
        ShowSec--;
        // At zero the timer stops without writing the label, which keeps the last value shown
        // until the next minute check.
        if (ShowSec <= 0)
        {
            ShowSec = 0;
            CancelInvoke("ShowTimeLabel");  //停止倒数秒钟
            return;
        }
        else
        {
            if (ShowMin < 10)
            {
                if (ShowSec < 10)
                    TimeCountLabel.text = "0" + ShowMin.ToString() + ":0" + ShowSec.ToString();
                else
                    TimeCountLabel.text = "0" + ShowMin.ToString() + ":" + ShowSec.ToString();
            }
            else
            {
                if (ShowSec < 10)
                    TimeCountLabel.text = ShowMin.ToString() + ":0" + ShowSec.ToString();
                else
                    TimeCountLabel.text = ShowMin.ToString() + ":" + ShowSec.ToString();
            }
        }
    }

    /// <summary>
    /// Times are "HHMM": the first two characters are the hour and the rest the minutes. A piece
    /// shorter than 4 characters or failing to parse counts as 0. Only an open window writes
    /// CountMin, so the caller must reset it first.
    /// </summary>
    private void SetCountMin(string starttime, string endtime)
    {
        if (starttime.Length < 4 || endtime.Length < 4)
        {
            return;
        }

        int startHour = 0;
        int.TryParse(starttime.Substring(0, 2), out startHour);
        int startMinute = 0;
        int.TryParse(starttime.Substring(2), out startMinute);

        int endHour = 0;
        int.TryParse(endtime.Substring(0, 2), out endHour);
        int endMinute = 0;
        int.TryParse(endtime.Substring(2), out endMinute);

        // Windows must end later than they start on the same day. A window that runs past midnight
        // or has zero length is ignored.
        if (endHour < startHour)
        {
            //时间不对
            return;
        }
        else if (endHour == startHour && endMinute <= startMinute)
        {
            //时间不对
            return;
        }

        //判断当前时间
        if (SystemNow.Hour >= startHour && SystemNow.Hour <= endHour)
        {
            if (endHour == startHour)
            {
                // Within one hour, for example "1100"-"1120" at 11:05 gives 20 - 5 = 15. The start
                // minute itself and the end minute don't count.
                if (SystemNow.Hour == startHour && SystemNow.Minute > startMinute && SystemNow.Minute < endMinute)
                    CountMin = endMinute - SystemNow.Minute;
            }
            else
            {
                if (SystemNow.Hour == startHour)
                {
                    // In the start hour, for example "1100"-"1230" at 11:40 gives (12-11)*60 - 40
                    // + 30 = 50.
                    if (SystemNow.Minute > startMinute)
                        CountMin = (endHour - SystemNow.Hour) * 60 - SystemNow.Minute + endMinute;
                }
                else if (SystemNow.Hour == endHour)
                {
                    // In the end hour of the same window, 12:10 gives 30 - 10 = 20.
                    if (SystemNow.Minute < endMinute)
                        CountMin = endMinute - SystemNow.Minute;
                }
                else
                {
                    // In an hour strictly between start and end, minutes are counted the same way
                    // as in the start hour.
                    CountMin = (endHour - SystemNow.Hour) * 60 - SystemNow.Minute + endMinute;
                }
            }
        }
    }
    /// <summary>
    /// 时间戳转为C#格式时间
    /// </summary>
    /// <param name="timeStamp"></param>
    /// <returns></returns>
    private DateTime StampToDateTime(string timeStamp)
    {
        // The epoch is shifted to local time, so the result's Hour and Minute are local clock
        // values.
        DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // Appending seven zeros multiplies seconds by 10,000,000, giving ticks. For example "3600"
        // becomes 36,000,000,000 ticks, which is one hour.
        long lTime = long.Parse(timeStamp + "0000000");
        TimeSpan toNow = new TimeSpan(lTime);
        return dateTimeStart.Add(toNow);
    }
}
