/*
 * Caches DisplayAnim objects by url on top of a NetLoaderVDD, with an optional preloader cache
 * that LoadAnim and DestroyedAnim also consult. TheInit must supply the NetLoaderMaster, because
 * new animations read its VDA loader. DestroyedAnim removes an animation from whichever cache
 * holds it and unloads its VDD by the same key.
 */
using System.Collections.Generic;

namespace InterSource
{
    /// <summary>
    /// 加载数据流
    /// </summary>
    public class NetLoaderAnimation
    {
        public NetLoaderVDD mLoader = null;
        public NetLoaderAnimation mPreLoader = null;
        public NetLoaderMaster mPreL = null;
        private Dictionary<string, DisplayAnim> mLoaderMap = new Dictionary<string, DisplayAnim>();

        public NetLoaderAnimation()
        {
        }


        public void TheInit(NetLoaderVDD loader, NetLoaderAnimation preload, NetLoaderMaster prel)
        {
            mLoader = loader;
            mPreLoader = preload;
            mPreL = prel;
        }


        public void DestroyTheEnd()
        {
            mLoaderMap.Clear();
            mLoaderMap = null;
            mLoader = null;
            mPreL = null;
            mPreLoader = null;

        }

        public DisplayAnim LoadAnim(string url, bool islocal = false, bool addpre = false)
        {
            if (mLoaderMap == null)
            {
                mLoaderMap = new Dictionary<string, DisplayAnim>();
            }
            // A new entry is made in this cache even when the preloader already holds the url; the
            // preloader's entry is still the one returned below.
            if (!mLoaderMap.ContainsKey(url))
            {
                DisplayAnim disp = new DisplayAnim();
                // mPreL must be set, since its mAnimVDALoader supplies the frame metadata.
                disp.TheInit(mLoader, url,this.mPreL.mAnimVDALoader,islocal, addpre);
                mLoaderMap.Add(url, disp);
            }
            if (mPreLoader != null && mPreLoader.mLoaderMap != null && mPreLoader.mLoaderMap.ContainsKey(url))
                return mPreLoader.mLoaderMap[url];
            else if (mLoaderMap.ContainsKey(url))
                return mLoaderMap[url];
            else
                return null;
        }

        public void DestroyedAnim(string key)
        {
            DisplayAnim mp = null;
            // Without a VDD loader nothing is removed.
            if (mLoader == null) return;
            if (mLoaderMap.ContainsKey(key))
            {
                mp = mLoaderMap[key];
                if (mp != null)
                {
                    if(mp.mVDD!=null)
                        mLoader.UnloadVDD(key);
                }
                mLoaderMap.Remove(key);
            }
            else if (mPreLoader != null && mPreLoader.mLoaderMap.ContainsKey(key))
            {
                mp = mPreLoader.mLoaderMap[key];
                if (mp != null)
                {
                    if (mp.mVDD != null)
                        mLoader.UnloadVDD(key);
                }
                mPreLoader.mLoaderMap.Remove(key); 
            }


        }
    }
}
