/*
 * Builds the current map's direction arrows from data fetched per map. The map-change message
 * calls Init with the new map name, and the war-state message rebuilds arrows when on the map
 * "huangcheng". Arrows load only for that map while mWarState is 1. GetNetParam fetches a remote
 * version, then either downloads and caches the JSON when that version beats the cached one, or
 * reads the cache. GetMainDate parses the entries into ArrowDate, and CreatArrows instantiates one
 * MapArrow per entry under this transform.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 地图箭头控制器
/// </summary>
public class MapArrowController : MonoBehaviour 
{
    // 箭头预制件
    private GameObject ArrowObj;

    // 主版本号配置文件名
    private static string MainVer = "ver.txt";

    // 地图箭头信息配置文件名
    private static string MainJson = "date.json";

    // 当前使用地图资源名称
    public string mMapFile = string.Empty;

    // 本地缓存地址
    private static string LocalSavePath = config.APP_Path + "/cache/data/maparrow/";

    // 地图箭头集合
    private List<MapArrow> AllArrows = new List<MapArrow>();

    // 被解析的地图箭头数据
    private List<mArrowDate> ArrowDate = new List<mArrowDate>();

    void OnEnable()
    {
        // Added here and removed in OnDisable with the same message IDs and handlers, so a
        // disabled controller stops reacting.
        AFEngine.MsgDispatch.AddListener(16211, new Action<object>(WarStateChange));    // 战争状态消息
        AFEngine.MsgDispatch.AddListener(32862, new Action<object>(Init));    // 地图迁移消息
    }

    void OnDisable()
    {
        AFEngine.MsgDispatch.RemoveListener(16211, new Action<object>(WarStateChange));    // 战争状态消息
        AFEngine.MsgDispatch.RemoveListener(32862, new Action<object>(Init));    // 地图迁移消息
    }

    // Use this for initialization
    void Start()
    {
        ArrowObj = Resources.Load("MapArrow/ArrowObj", typeof(GameObject)) as GameObject;
    }

    /// <summary>
    /// Acts only on "huangcheng": arrows are removed whenever the war state changes there and are
    /// rebuilt only when it becomes 1.
    /// </summary>
    private void WarStateChange(object msg)
    {
        if (Global.mInterClient == null || Global.mInterClient.mMap == null)
        {
            return;
        }

        if (Global.mInterClient.mMap.mMapFile == "huangcheng")
        {
            ClearArrows();
            if (Global.mInterClient.mWarState == 1)
            {
                Init(Global.mInterClient.mMap.mMapFile);
            }
        }
    }

    /// <summary>
    /// 初始化参数（只有特定地图会加载参数）
    /// </summary>
    /// <param name="msg"></param>
    private void Init(object msg)
    {
        // 如果没有地图迁移地图名为 null  ,清空当前箭头
        if (msg == null)
        {
            ClearArrows();
            return;
        }

        // ClearArrows resets mMapFile to empty, so the name must be stored after it; in the other
        // order GetMainDate would compare against an empty name.
        ClearArrows();
        mMapFile = (string)msg;
        bool needLoad = false;
        if (mMapFile == "huangcheng")
        {
            if (Global.mInterClient != null && Global.mInterClient.mWarState == 1)
            {
                needLoad = true;
            }
        }

        if (needLoad)
        {
            StartCoroutine(GetNetParam(mMapFile, MainVer));
        }
    }

    /// <summary>
    /// Two stages through one method: the URL joins the host from Global.GetBestIP, the map name
    /// and the file name. A call for the version file may start a second call for the JSON, passing
    /// the version text on as netverText so it is cached with the JSON. Network errors and empty
    /// responses are only logged.
    /// </summary>
    private IEnumerator GetNetParam(string mapfile , string filename, string netverText = null)
    {
        string url = "http://" + Global.GetBestIP() + "/asset/csby/data/json/MapArrow/" + mapfile + "/" + filename;
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error + "\n" + url);
        }
        else
        {
            if (!string.IsNullOrEmpty(www.text))
            {
                if (filename == MainVer)
                {
                    // 获取版本号
                    int netver = 0;
                    if (int.TryParse(www.text, out netver))
                    {
                        // GetLocalVer returns 0 when either cached file is missing, so any
                        // positive remote version forces a download. Cached 3 with remote 4
                        // downloads; remote 3 reuses the cache.
                        if (netver > GetLocalVer(LocalSavePath + mapfile + @"/" + MainVer, LocalSavePath + mapfile + @"/" + MainJson))
                        {
                            // 更新 Json 数据，成功后保存最新版本号
                            StartCoroutine(GetNetParam(mapfile, MainJson, www.text));
                        }
                        else
                        {
                            // 使用本地Json数据
                            string json = GetLocalJson(LocalSavePath + mapfile + @"/" + MainJson);
                            if (!string.IsNullOrEmpty(json))
                            {
                                GetMainDate(json);
                            }
                        }
                    }
                    else
                    {
                        Debug.Log(www.text);
                    }
                }
                else
                {
                    // 保存 Json 数据
                    SaveNetParam(LocalSavePath + mapfile + @"/" + MainJson, www.text);
                    // The version is saved after the JSON, using the text fetched in the first
                    // stage.
                    SaveNetParam(LocalSavePath + mapfile + @"/" + MainVer, netverText);

                    // 解析 Json 数据
                    if (!string.IsNullOrEmpty(www.text))
                    {
                        GetMainDate(www.text);
                    }
                }
            }
            else
            {
                Debug.Log("NetVerIsNullOrEmpty");
            }
        }
    }

    /// <summary>
    /// Expects a top-level "date" array whose items hold "x", "y" and "dir" as strings. ArrowDate
    /// is replaced only when that key exists. Arrows are built only if the current map still
    /// matches mMapFile, so data that arrives after a map change is stored but not shown. Any
    /// exception is logged and stops parsing.
    /// </summary>
    private void GetMainDate(string text)
    {
        try
        {
            JsonData jd = JsonMapper.ToObject(text.Trim());

            if (LoginController.JsonDataContainsKey(jd, "date"))
            {
                JsonData ji = jd["date"];
                if (ji != null)
                {
                    ArrowDate.Clear();
                    for (int i = 0; i < ji.Count; i++)
                    {
                        JsonData ji2 = ji[i];
                        mArrowDate aritem = new mArrowDate();

                        // 获取箭头生物 x 坐标
                        string jix = (string)ji2["x"];
                        // A value that is not an integer leaves the field at 0, because TryParse
                        // writes 0 on failure.
                        int.TryParse(jix, out aritem.Pos_X);

                        // 获取箭头生物 y 坐标
                        string jiy = (string)ji2["y"];
                        int.TryParse(jiy, out aritem.Pos_Y);

                        // 获取箭头生物方向
                        string jin = (string)ji2["dir"];
                        int.TryParse(jin, out aritem.Dir);

                        ArrowDate.Add(aritem);
                    }

                    // 如果已经进入地图 且 进入的是建立箭头的地图，立即建立箭头
                    if (ArrowDate.Count > 0 && Global.mInterClient != null && Global.mInterClient.mMap != null && Global.mInterClient.mMap.mMapFile == mMapFile)
                    {
                        CreatArrows();
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    /// <summary>
    /// 创建地图箭头
    /// </summary>
    private void CreatArrows()
    {
        // The prefab is normally loaded in Start; loading it here covers data that arrives before
        // Start has run, or a Start that left it null.
        if (ArrowObj == null)
        {
            ArrowObj = Resources.Load("MapArrow/ArrowObj", typeof(GameObject)) as GameObject;
        }
        if (ArrowObj != null)
        {
            for (int i = 0; i < ArrowDate.Count; i++)
            {
                GameObject ItemObj = GameObject.Instantiate(ArrowObj) as GameObject;
                ItemObj.transform.parent = this.transform;
                ItemObj.transform.localScale = Vector3.one;
                MapArrow mapArrow = ItemObj.GetComponent<MapArrow>();
                if (mapArrow != null)
                {
                    mapArrow.SetArrow(ArrowDate[i].Pos_X, ArrowDate[i].Pos_Y, ArrowDate[i].Dir);
                    AllArrows.Add(mapArrow);
                }
            }
        }
    }

    /// <summary>
    /// Destroys every tracked arrow, empties the list and also clears mMapFile.
    /// </summary>
    private void ClearArrows()
    {
        for (int i = 0; i < AllArrows.Count; i++)
        {
            Destroy(AllArrows[i].gameObject);
        }
        AllArrows.Clear();
        mMapFile = string.Empty;
    }

    /// <summary>
    /// 获取本地版本号
    /// </summary>
    /// <param name="verpath"></param>
    /// <param name="parampath"></param>
    /// <returns></returns>
    private int GetLocalVer(string verpath , string parampath)
    {
        // Reads the cached version only when both the version file and the JSON file exist;
        // otherwise, or on a read error or unparsable text, it returns 0.
        int ver = 0;
        if (File.Exists(verpath) && File.Exists(parampath))
        {
            try
            {
                byte[] readbuf = Global.ReadBytes(verpath);
                string text = UTF8Encoding.UTF8.GetString(readbuf);
                int.TryParse(text, out ver);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
        return ver;
    }

    /// <summary>
    /// 存储网络数据
    /// </summary>
    /// <param name="savepath"></param>
    /// <param name="savestring"></param>
    private void SaveNetParam(string savepath, string savestring)
    {
        // Write failures are logged, not thrown, so the coroutine goes on to parse the downloaded
        // JSON anyway.
        try
        {
            byte[] savebuf = UTF8Encoding.UTF8.GetBytes(savestring);
            Global.WriteBytes(savepath, savebuf);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    private string GetLocalJson(string path)
    {
        // Returns empty when the file is missing or unreadable, and the caller then skips parsing.
        string text = string.Empty;
        if (File.Exists(path))
        {
            try
            {
                byte[] readbuf = Global.ReadBytes(path);
                text = UTF8Encoding.UTF8.GetString(readbuf);
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
        return text;
    }
}

public class mArrowDate
{
    public int Pos_X;
    public int Pos_Y;
    public int Dir;
}
