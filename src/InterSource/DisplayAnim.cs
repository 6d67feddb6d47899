/*
 * Represents one animation. TheInit copies its frame metadata from the VDA table and asks
 * NetLoaderVDD for the matching VDD, which fills in frame geometry and the sprite collection
 * asynchronously. GetIndex turns a direction and a frame into a sprite index using that metadata,
 * while GetHeight and GetGameObject read the VDD once it is loaded. When mForceLoad is set, and
 * always in GetGameObject, a missing VDD is requested again through the loader. DestroyTheEnd
 * releases the VDD and drops all references.
 */
using System.Collections.Generic;
using InterMsg;
using AFEngine;

namespace InterSource
{
    public class DisplayAnim
    {
        public NetLoaderVDD mLoader;
        public string mUrl;
        public int mDirCount = 0;
        public int mKeyFrameCount = 0;
        public int mFrameCount = 0;
        public int[] mFrameData = null;
        public int[] mData = null;
        public bool mLoaded = false;
        public bool mRoateEnable = false;
        public float mRoate = 0f;
        public VDD mVDD;
        /// <summary>
        /// When true, MyHitTest and GetHeight request a missing VDD from the remote path
        /// themselves.
        /// </summary>
        public bool mForceLoad = false;


        public DisplayAnim()
        {

        }

        public void TheInit(NetLoaderVDD loader, string url, NetLoaderAnimVDA animvdaloader, bool islocal, bool addpre = false)
        {
            mLoader = loader;
            mUrl = url;

            // The VDA table is looked up by the same url used for the VDD. If no entry matches,
            // the counts stay zero and mFrameData stays null, so GetIndex returns -1.
            Dictionary<string, object> babydata = animvdaloader.getAnimVDA(mUrl);
            if(babydata!=null)
            {
                mDirCount = (int)babydata["direction"];
                mKeyFrameCount = (int)babydata["keyframe"];
                mFrameCount = (int)babydata["frametotal"];
                mFrameData = (int[])babydata["framedata"];
            }

            // islocal chooses the bundled asset path over the remote one. Either way the VDD
            // returned is cached in the loader and may still be loading.
            if (islocal)
            {
                mVDD = mLoader.LoadVDDLocal(mUrl, addpre);
            }
            else
            {
                mVDD = mLoader.LoadAF(mUrl, addpre);
            }
        }

        public void DestroyTheEnd()
        {
            if (mVDD != null)
            {
                mVDD.DestroyTheEnd();
                mVDD = null;
            }
            mLoader = null;
            mFrameData = null;
            mData = null;
            mUrl = null;
        }

        public bool MyHitTest(int dir, int frame, int x, int y)
        {
            if (mVDD == null && mForceLoad)
                mVDD = mLoader.LoadAF(mUrl, false);
            if (mVDD != null)
            {
                if (dir < 0) dir = 0;
                if (dir >= mDirCount)
                    dir = mDirCount - 1;
                if (frame < 0)
                    frame = 0;
                if (frame >= mFrameCount)
                    frame = mFrameCount - 1;
            }
            return false;
        }

        public int GetHeight()
        {
            if (mVDD == null && mForceLoad)
                mVDD = mLoader.LoadAF(mUrl, false);
            if (mVDD != null)
                return 16 - mVDD.getPy(0);
            else
                return -1;
        }

        public tk2dSpriteCollectionData GetGameObject()
        {
            if (mLoader == null)
                return null;
            // The first call only starts the load and returns null. Later calls return the sprite
            // collection, which itself stays null until the asset finishes loading.
            if (mVDD == null)
                mVDD = mLoader.LoadAF(mUrl, false);
            else
            {
                return mVDD.getAF();
            }
            return null;
        }

        public tk2dSpriteCollectionData GetGameObjectLocal()
        {
            if (mLoader == null)
                return null;
            if (mVDD == null)
                mVDD = mLoader.LoadVDDLocal(mUrl, false);
            else
            {
                return mVDD.getAF();
            }
            return null;
        }

        /// <summary>
        /// Clamps dir to [0, mDirCount-1] and frame to [0, mFrameCount-1], folds directions above 4
        /// onto their mirror (6 becomes 2, 7 becomes 1), then adds the frame's keyframe to ten
        /// slots per direction. Example: dir 6, frame 5 with mFrameData[5] = 1 gives 2 * 10 + 1 =
        /// 21.
        /// </summary>
        public int GetIndex(int dir, int frame)
        {
            if (dir >= mDirCount) dir = mDirCount - 1;
            if (dir < 0) dir = 0;
            if (dir > 4)
                dir = 8 - dir;
            if (frame >= mFrameCount)
                frame = mFrameCount - 1;
            if (frame < 0)
                frame = 0;

            if (mFrameData != null)
            {
                int newframe = dir * 10 + mFrameData[frame];
                return newframe; ;
            }
            return -1;
        }
    }
}
