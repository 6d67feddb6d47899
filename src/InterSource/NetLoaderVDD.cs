/*
 * Caches VDD objects by their short url and starts their loads, with an optional preloader whose
 * cache is checked first and which receives add_pre requests. LoadAF and LoadVDDLocal only build
 * the remote or bundled data.inf path and defer to LoadVDD. LoadVDD returns a cached VDD or
 * creates, registers and queues a new one. processComplete either parses the downloaded data into
 * the VDD or, on empty data, removes that VDD from the caches.
 */
using System.Collections.Generic;
using InterMsg;
using AFEngine;


namespace InterSource
{
    public class NetLoaderVDD
    {
        public Dictionary<string, VDD> mVDDMap;
        public NetLoaderVDD mPreLoader;

        public NetLoaderVDD()
        {
        }

        public void TheInit(NetLoaderVDD preload)
        {
            mPreLoader = preload;
            mVDDMap = new Dictionary<string, VDD>();
        }

        /// <summary>
        /// Destroys every VDD in this cache before dropping the map; the preloader's VDDs are not
        /// touched.
        /// </summary>
        public void DestroyTheEnd()
        {
            foreach (VDD vd in mVDDMap.Values)
            {
                vd.DestroyTheEnd();
            }
            mVDDMap.Clear();
            mVDDMap = null;
            mPreLoader = null;
            mVDDMap = null;
        }

        public VDD LoadAF(string url, bool add_pre, LoadCallback loadComplete = null)
        {
            // Example: url "h/1203/8" loads MAINURL + "data" + LOAD_AF_PATH + "h/1203/8/data.inf".
            // The cache key stays "h/1203/8", which the local variant shares.
            string loadurl = StaticData.MAINURL + "data" + StaticData.LOAD_AF_PATH + url + "/data.inf";

            return LoadVDD(loadurl, url, add_pre, false, loadComplete);
        }

        public VDD LoadVDDLocal(string url, bool add_pre, LoadCallback loadComplete = null)
        {
            string loadurl = StaticData.ASSET_PATH + "af/" + url + "/data.inf";

            return LoadVDD(loadurl, url, add_pre, true, loadComplete);
        }

        private VDD LoadVDD(string pathurl,string keyurl, bool add_pre,bool local, LoadCallback loadComplete = null)
        {

            if (mVDDMap == null) return null;
            VDD vd;

            string loadurl = pathurl;
            string key = keyurl;
            // The preloader's cache is checked first, then this cache. An add_pre request reuses
            // this cache only when there is no preloader, so with a preloader it always gets a
            // fresh VDD stored in the preloader's cache.
            if (mPreLoader != null && mPreLoader.mVDDMap.ContainsKey(key))
            {
                vd = mPreLoader.mVDDMap[key];
                return vd;
            }
            else
            {
                if (add_pre)
                {
                    if (mPreLoader == null && mVDDMap.ContainsKey(key))
                    {
                        vd = mVDDMap[key];
                        return vd;
                    }
                }
                else if (mVDDMap.ContainsKey(key))
                {
                    vd = mVDDMap[key];
                    return vd;
                }
            }
           
                // The VDD is registered before its data arrives, so repeated calls for the key
                // return this same object while it is still loading.
                vd = new VDD();
                vd.url = key;
                vd.addpre = add_pre;
                // addpre and local are set here because TheInitAF reads them later to choose the
                // sprite asset request.
                vd.local = local;
                vd.loadComplete = loadComplete;

                LoadInfo info = new LoadInfo(loadurl, WWWEnum.WWW, (int)StaticData.SourceLoderType.STREAM);
                if (add_pre && mPreLoader != null)
                {
                    mPreLoader.mVDDMap[key] = vd;
                    info.ClearStillCallback = true;
                }
                else
                {
                    mVDDMap[key] = vd;
                }

                if (local)
                {
                    info.Category = (int)StaticData.SourceLoderType.LOCALSTREAM;
                }
                info.Callback = processComplete;
                info.Param = vd;
                info.IsSaveFile = true;
                Loader.Instance.Load(info);

            return vd;
        }

        private void processComplete(object retVal, object param)
        {
            VDD vd = (VDD)param;

            byte[] vdddata =retVal as byte[];

            if (vdddata == null || vdddata.Length == 0)
            {
                VDD cached;
                // Removes the entry only if it is still this same VDD, so a newer VDD cached under
                // the key is left alone.
                if (mVDDMap != null && mVDDMap.TryGetValue(vd.url, out cached) && cached == vd)
                    mVDDMap.Remove(vd.url);
                if (mPreLoader != null && mPreLoader.mVDDMap != null && mPreLoader.mVDDMap.TryGetValue(vd.url, out cached) && cached == vd)
                    mPreLoader.mVDDMap.Remove(vd.url);
                return;
            }

            // Parsing continues in TheInitAF, which queues the sprite asset load.
            vd.TheInitAF((ByteArray)vdddata,vd.url);
          
        }


        /// <summary>
        /// Destroys and removes the VDD for key from this cache and, separately, from the
        /// preloader's cache.
        /// </summary>
        public void UnloadVDD(string key)
        {
            if (mVDDMap.ContainsKey(key))
            {
                if (mVDDMap[key] != null)
                {
                    mVDDMap[key].DestroyTheEnd();
                    mVDDMap[key] = null;
                }
                mVDDMap.Remove(key);
            }
            if (mPreLoader != null && mPreLoader.mVDDMap.ContainsKey(key))
            {
                if (mPreLoader.mVDDMap[key] != null)
                {
                    mPreLoader.mVDDMap[key].DestroyTheEnd();
                    mPreLoader.mVDDMap[key] = null;
                }
                mPreLoader.mVDDMap.Remove(key);
            }
        }
    }
}
