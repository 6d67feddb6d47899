/*
 * Static wrappers over Android Java calls. Most target static methods of the support library
 * class, and two target methods of Unity's current activity. update reads the update URL from the
 * library and downloads its JSON in a coroutine on the caller's MonoBehaviour. It picks the
 * download URL whose -id equals fromId, and calls A_CheckUpdate only when version, URL and
 * description are all non-empty.
 */
using System;
using System.Collections;
using UnityEngine;

public sealed class SDKApi
{
	private const string SUPPORT_CLASS = "com.brivania.library.SupportClass";

	#region Android API Functions
	public static void update(MonoBehaviour obj, string fromId)
	{
        androidUpdate(obj, fromId);
	}

    static void androidUpdate(MonoBehaviour obj, string fromId) {
        string url = U3D_GetFromLibrary<string>("A_GetUpdateUrl");
        // The coroutine runs on the MonoBehaviour passed in, so it stops if that object is
        // destroyed or disabled.
        obj.StartCoroutine(tryUpdate(url, fromId));
    }

    /// <summary>
    /// Expected shape: info.version and info.description as strings, and info.url as an array or a
    /// single object of {"-id", "#text"}.
    /// </summary>
    static IEnumerator tryUpdate(String url, string fromId) {
        WWW www = new WWW(url);
        yield return www;
        string version = string.Empty;
        string download_url = string.Empty;
        string description = string.Empty;
        if (string.IsNullOrEmpty(www.error)) {
            try {
                JsonData jsons = JsonMapper.ToObject(www.text.Trim());
                JsonData info = jsons["info"];
                version = (string)info["version"];
                description = (string)info["description"];
                JsonData urls = info["url"];
                if (urls.IsArray) {
                    int length = urls.Count;
                    for (int i = 0; i < length; ++i) {
                        JsonData the_url = urls[i];
                        string the_id = (string)the_url["-id"];
                        // The first match wins. With fromId "1", the first entry whose -id is "1"
                        // supplies the download URL.
                        if (the_id == fromId) {
                            download_url = (string)the_url["#text"];
                            break;
                        }
                    }
                }else if (urls.IsObject) {
                    string the_id = (string)urls["-id"];
                    if (the_id == fromId) {
                        download_url = (string)urls["#text"];
                    }
                }
            }catch {}  
        }

        // If any of the three values is empty, no update prompt is sent.
        if (!string.IsNullOrEmpty(version) && !string.IsNullOrEmpty(download_url) && !string.IsNullOrEmpty(description)) {
                U3D_SendToLibrary("A_CheckUpdate", version, download_url, description);
        }
    }

	public static string getVersion()
	{
		return U3D_GetFromLibrary<string>("A_GetVersion");
	}
	
	public static float getBatteryPercent()
	{
		return U3D_GetFromLibrary<float>("A_GetBattery");
	}
	
	public static void setNotifyEnabled(bool enabled)
	{
		U3D_SendToLibrary("A_SetNotifyEnabled", enabled);
	}
	
	public static void addNotifyAt(int hour, int minute, string title, string content)
	{
		// Hour and minute are passed to the library unchanged, with no range check here.
		U3D_SendToLibrary("A_AddNotifyAt", hour, minute, title, content);
	}
	
	public static void addNotifyAfter(string title, string content, int minutesAfter)
	{
		U3D_SendToLibrary("A_AddNotifyAfter", title, content, minutesAfter);
	}

	public static void clearOnceTimeNotify()
	{
		U3D_SendToLibrary("A_ClearAfterNotify");
	}

	public static void showAllNotify()
	{
		U3D_SendToLibrary("A_ShowAllNotify");
	}
	#endregion

	#region Helper Funcitons
	public static T U3D_GetFromLibrary<T>(string method, params object[] args)
	{
		// Each call creates a new Java class handle, and using disposes it.
		using (AndroidJavaClass clazz = new AndroidJavaClass(SUPPORT_CLASS))
		{
			T returnValue = clazz.CallStatic<T>(method, args);
			return returnValue;
		}
	}
	
	public static void U3D_SendToLibrary(string method, params object[] args)
	{
		using (AndroidJavaClass clazz = new AndroidJavaClass(SUPPORT_CLASS))
		{
			clazz.CallStatic(method, args);
		}
	}
	
	public static void U3D_SendToAndroid(string method, params object[] args)
	{
		using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			// The current activity comes from UnityPlayer's static field, and the named method is
			// called on that instance.
			AndroidJavaObject jo = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
			jo.Call(method, args);
		}
	}
	
	public static T U3D_GetFromAndroid<T>(string method, params object[] args)
	{
		using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject jo = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
			T returnValue = jo.Call<T>(method, args);
			return returnValue;
		}
	}
	#endregion
}
