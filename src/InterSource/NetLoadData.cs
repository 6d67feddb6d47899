/*
 * Loads a resource by first trying the bundled Unity Resources copy and, only if that is absent,
 * queuing a download through the shared Loader. A local hit calls the callback synchronously
 * before returning; a download hands the callback to the LoadInfo and returns whatever Loader.Load
 * returns. The three Load methods differ in request type, in category and in what they pass to the
 * callback. LoadResourcePre queues a tagged, persistent asset bundle load with no callback.
 */
using System;
using AFEngine;
using UnityEngine;

namespace InterSource
{
    public class NetLoadData
    {
        public NetLoadData()
        {
        }

        private string ReplaceSuffix(string url)
        {
            // Removes every occurrence of ".png" and ".jpg", not only a trailing one, so
            // "ui/bg.png" becomes "ui/bg", the extensionless path Resources.Load expects.
            return url.Replace(".png", string.Empty).Replace(".jpg", string.Empty);
        }

        public object LoadData(string url, LoadCallback loadCompleted, object param = null, bool IsSaveFile = false)
        {
           
            TextAsset data = Resources.Load(ReplaceSuffix(url), typeof(TextAsset))as TextAsset;
            if (data != null)
            {
                if (loadCompleted != null)
                {
                    // The callback gets the raw bytes here, unlike LoadText, which passes the
                    // TextAsset itself.
                    loadCompleted(data.bytes, param);
                }
                return data.bytes;
            }

            // Only this method prefixes MAINURL; LoadText and LoadResource pass url to the Loader
            // unchanged.
            string savePath = StaticData.MAINURL + url;

            LoadInfo info = new LoadInfo(savePath, WWWEnum.WWW, (int)StaticData.SourceLoderType.STREAM);
            info.Callback = loadCompleted;
            info.IsSaveFile = IsSaveFile;
            info.Param = param;
            return Loader.Instance.Load(info);
           
        }

        public object LoadText(string url, LoadCallback loadCompleted, object param, bool IsSaveFile = false)
        {
           
            TextAsset data = Resources.Load(ReplaceSuffix(url), typeof(TextAsset)) as TextAsset;
            if (data != null)
            {
                if (loadCompleted != null)
                {
                    loadCompleted(data, param);
                }
                return data.bytes;
            }


            LoadInfo info = new LoadInfo(url, WWWEnum.WWW_TEXT, (int)StaticData.SourceLoderType.TEXT);
            info.Callback = loadCompleted;
            info.IsSaveFile = IsSaveFile;
            info.Param = param;
            return Loader.Instance.Load(info);
           
        }

        public object LoadResource(string url, LoadCallback loadCompleted, object param, bool IsSaveFile = false)
        {
           

            UnityEngine.Object obj = Resources.Load(ReplaceSuffix(url));
            if (obj != null)
            {
                if (loadCompleted != null)
                {
                    loadCompleted(obj, param);
                }
                // A local hit returns null, so the loaded object reaches the caller only through
                // the callback.
                return null;
            }

            LoadInfo info = new LoadInfo(url, WWWEnum.WWW_UNITY, (int)StaticData.SourceLoderType.ASSET);
            info.Callback = loadCompleted;
            info.IsSaveFile = IsSaveFile;
            info.Param = param;
            info.NeedDecode = true;
            return Loader.Instance.Load(info);
           
        }

        public object LoadResourcePre(string url)
        {
            LoadInfo info = new LoadInfo(url, WWWEnum.WWW_UNITY, (int)StaticData.SourceLoderType.ASSET);
            info.IsSaveFile = false;
            info.NeedDecode = true;
            info.ManageTag = url;
            // No callback is set, so the only result is whatever Load returns.
            info.DontDestroy = true;

            return Loader.Instance.Load(info);

        }

    }
}
