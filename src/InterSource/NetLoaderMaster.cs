/*
 * Builds the loaders and runs the start-up load chain. TheInit creates the VDD, animation and VDA
 * loaders, then loads the local "mapcon/0" VDD. When that VDD's sprite asset is ready, the
 * callback starts five VDA table loads and the UI bundle preload. Each finished table increments
 * mCur, and the fifth sends message 32769.
 */
using System;
using System.Linq;

using AFEngine;

namespace InterSource
{
    /// <summary>
    /// 网络资源加载器
    /// </summary>
    public class NetLoaderMaster
    {
        public VDD mMapconnVDD;

        int mCur = 0;

        internal NetLoaderVDD mVDDLoader = null;
        public NetLoaderAnimation mAnimLoader = null;




        internal NetLoaderAnimVDA mAnimVDALoader = null;

        public int[,] mMapMaskData;



        public NetLoaderMaster()
        {
        }

        public void TheInit()
        {
            mVDDLoader = new NetLoaderVDD();
            mVDDLoader.TheInit(null);
            
            mAnimLoader = new NetLoaderAnimation();
            // Passing this gives the animation loader access to mAnimVDALoader, which is created
            // next and must exist before any animation is loaded.
            mAnimLoader.TheInit(mVDDLoader, null,this);

            mAnimVDALoader = new NetLoaderAnimVDA();
            SetMapConn();
        }

        //------ 马赛克数据 ------
        private void processMapComplete(object retVal, object param)
        {
            BeginLoadAnimBin();
        }
        public void SetMapConn()
        {
            mCur = 0;
            // processMapComplete runs only after both the data.inf and the sprite asset have
            // loaded, because VDD invokes its loadComplete at the end of the asset load.
            mMapconnVDD = mVDDLoader.LoadVDDLocal("mapcon/0", true, processMapComplete);
        }

        //------ 每个动作bin文件 ------
        private void BeginLoadAnimBin()
        {
            mCur = 0;
            // Five tables are requested, matching the threshold of 5 in loadok. A table whose
            // parse fails never calls loadok.
            mAnimVDALoader.LoadVDA("h", loadok);
            mAnimVDALoader.LoadVDA("w", loadok);
            mAnimVDALoader.LoadVDA("e", loadok);
            mAnimVDALoader.LoadVDA("wing", loadok);
            mAnimVDALoader.LoadVDA("m", loadok);
            LoadUIPre();
        }

        private void loadok()
        {
            mCur += 1;
            if (mCur >= 5)
            {
                MsgDispatch.SendMsg(32769, null, false);
                mCur = 0;
            }
        }

        private void LoadUIPre()
        {
            UnityEngine.TextAsset data = UnityEngine.Resources.Load("AfMenu/preload_menu", typeof(UnityEngine.TextAsset)) as UnityEngine.TextAsset;
            if (data != null)
            {
                string text = data.text.Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty).Replace(" ", string.Empty);
                // Entries are separated by ';' after all whitespace is removed, and text with no
                // ';' at all, even a single name, loads nothing. Each non-empty name becomes
                // config.ASSERT_PATH + name + ".assetbundle".
                if (text.Contains(";"))
                {
                    string[] tmpList = text.Split(';');
                    for (int i = 0; i < tmpList.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(tmpList[i]))
                            Global.netload.LoadResourcePre(config.ASSERT_PATH + tmpList[i] + ".assetbundle");
                    }
                }
            }
        }

    }
}
