/*
 * Tracks per-function version numbers from two JSON tables and compares them to tell whether a
 * function has an update: one table is loaded from the local asset path at Start, the other is
 * fetched from the server by RequestNetVersion. Both tables are static and filled by load
 * callbacks, so the lookup methods work only after those callbacks have run and only for names
 * present in the tables. A version accepted with UpdateVersion is kept in PlayerPrefs under the
 * function name and then overrides the local table.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;
using AFEngine;
using AF.Net;
using AF.Foundation;
using StruggleData;
using LitJson;

public class FunctionVersion : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; RequestNetVersion calls through it, so it must not run before this component
    /// has awoken.
    /// </summary>
    public static FunctionVersion instance = null;
	static Dictionary<string, int> NewVerions;//新版本的方法版本
	static Dictionary<string, int> ApkVerions;//安装的APK方法版本

	string apkVersionXmlPath = string.Empty;//本地的方法版本xml路径
    string NewFunctionXmlURL = string.Empty;

    void Awake()
    {
        instance = this;        
    }
    void Start()
    {
		apkVersionXmlPath = config.ASSERT_PATH  + "xml/FunctionVersion.xml";
		Global.netload.LoadText(apkVersionXmlPath, LoadApkVersionXml, null, false);          
    }

    /// <summary>
    /// 加载APK版本
    /// </summary>
    /// <param name="retVal"></param>
    /// <param name="param"></param>
    void LoadApkVersionXml(object retVal, object param)
    {
        ApkVerions = loadVersionXml(retVal as string);     
    }

    //请求新的版本信息
    public static void RequestNetVersion()
    {       
        instance.GetNewVersion();
    }

    public void GetNewVersion()
    {
        NewFunctionXmlURL = "http://" + Global.GetBestIP() + "/asset/csby/data/xml/FunctionVersion.xml";
        Global.netload.LoadText(NewFunctionXmlURL, LoadNewVersionXml, null, false); 

    }
    void LoadNewVersionXml(object retVal, object param)
    {
        NewVerions = loadVersionXml(retVal as string);
    }

    //取本地版本
    public static int getCachedVersion(string functionName)
    {
        // A PlayerPrefs entry, written by UpdateVersion, takes priority over the version shipped
        // with the installed package.
        if (PlayerPrefs.HasKey(functionName))
            return PlayerPrefs.GetInt(functionName);
        return ApkVerions[functionName];
    }
    //取新版本
    public static int getNewVersion(string functionName)
    {
        return NewVerions[functionName];
    }
    //更新方法版本
    public static void UpdateVersion(string functionName)
    {
        PlayerPrefs.SetInt(functionName, NewVerions[functionName]);
    }
    //是否有新版本更新
    public static bool HasNew(string functionName)
    {
        // For example, a server version of 3 against a cached 2 gives true; after UpdateVersion
        // stores 3, the same call gives false.
        return (getNewVersion(functionName) > getCachedVersion(functionName));
    }

    //解析版本xml
    Dictionary<string, int> loadVersionXml(string xml)
    {
        // Parses a Root object holding a Ver array of entries with name and version fields; null
        // or empty input gives an empty table, and any exception is logged and returns the entries
        // read so far.
        Dictionary<string, int> res = new Dictionary<string, int>(50);

        // Declared outside the loop, so an entry missing a field reuses the value from the
        // previous entry.
        string funcName = string.Empty;
        int funcVersion = 0;

        if (!string.IsNullOrEmpty(xml))
        {
            try
            {
                JsonData jsonRoot = JsonMapper.ToObject(xml);

                if (jsonRoot != null && LoginController.JsonDataContainsKey(jsonRoot, "Root"))
                {
                    JsonData rootData = jsonRoot["Root"];
                    if (rootData != null && LoginController.JsonDataContainsKey(rootData, "Ver"))
                    {
                        JsonData verData = rootData["Ver"];
                        if (verData != null)
                        {
                            for (int i = 0; i < verData.Count; i++)
                            {
                                JsonData data = verData[i];

                                //解析出<name>
                                if (LoginController.JsonDataContainsKey(data, "name"))
                                {
                                    funcName = (string)data["name"];
                                }

                                //解析出<version>
                                if (LoginController.JsonDataContainsKey(data, "version"))
                                {
                                    // A version that fails to parse sets funcVersion to 0.
                                    Int32.TryParse((string)data["version"], out funcVersion);
                                }

                                // A duplicate name makes Add throw, which ends parsing at that
                                // entry.
                                res.Add(funcName, funcVersion);

                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Global.AFDebug(e.Message);
            }

        }

        return res;
    }

}
