/*
 * Holds one animation's frame geometry and its sprite collection. TheInitAF parses the
 * little-endian data.inf bytes into per-entry pivot and size arrays, then queues the matching
 * sprite asset from the bundled or remote path. processComplete stores the
 * tk2dSpriteCollectionData and invokes loadComplete. The getters return 0 until data is parsed or
 * when an id is past the end. DestroyTheEnd unloads textures, destroys materials and clears the
 * arrays.
 */
using System;
using InterMsg;
using AFEngine;

namespace InterSource
{
    public class VDD
    {
        public string url = string.Empty;
        private int[] widthArray;
        private int[] heightArray;
        private int[] pxArray;
        private int[] pyArray;
        private int maxWidth=0;
        private int maxHeight=0;
        private int mDirCount=0;
        private int mKeyFrameCount=0;
        public bool addpre;
        public bool local;
        private tk2dSpriteCollectionData afdata;

        public LoadCallback loadComplete;

        public VDD()
        {
        }

        public void TheInitAF(ByteArray data,string url)
        {
            try
            {
                data.endian = Endian.LITTLE_ENDIAN;
                // Twelve bytes is the minimum for the header ints: count, max width and max
                // height. Shorter data leaves the VDD empty.
                if (data.length < 12)
                {
                    return;
                }
                int length = data.readInt();

                // Counts above 32767 are rejected and the VDD stays empty. Other read errors land
                // in the catch, which logs the message and url.
                if (length > 32767)
                {
                    // data structure bad error!
                    return;
                }

                maxWidth = data.readInt();
                maxHeight = data.readInt();

                pxArray = new int[length];
                pyArray = new int[length];
                widthArray = new int[length];
                heightArray = new int[length];
                // Each entry is 12 bytes: x and y pivot as 16-bit values, then width and height as
                // 32-bit ints.
                for (int i = 0; i < length; i++)
                {
                    pxArray[i] = data.readShort();
                    pyArray[i] = data.readShort();
                    widthArray[i] = data.readInt();
                    heightArray[i] = data.readInt();
                    // A direction is counted at entries 0, 10, 20 and so on, matching ten entries
                    // per direction, so 25 entries give 3.
                    if (i % 10 == 0)
                        mDirCount++;

                }

                // Example: url "h/1203/8" names the asset "h_1203_8_data.af" inside the "h/1203/8"
                // folder.
                string loadurl = url.Replace('/', '_') + "_data.af";
                // local selects the bundled path and the AFLOCALASSET category. The remote branch
                // uses the main url with AFASSET and also saves the file.
                if (local)
                {
                    string localurl = StaticData.ASSET_PATH + "af/" + url + "/" + loadurl;
                    LoadInfo info = new LoadInfo(localurl, WWWEnum.WWW_UNITY, (int)StaticData.SourceLoderType.AFLOCALASSET);
                    if (addpre)
                    {
                        info.ClearStillCallback = true;
                    }
                    info.Callback = processComplete;
                    info.NeedDecode = true;
                    Loader.Instance.Load(info);
                }
                else
                {
                    string mainurl = StaticData.MAINURL + "data" + StaticData.LOAD_AF_PATH + url + "/" + loadurl;
                    LoadInfo info = new LoadInfo(mainurl, WWWEnum.WWW_UNITY, (int)StaticData.SourceLoderType.AFASSET);
                    if (addpre)
                    {
                        info.ClearStillCallback = true;
                    }
                    info.Callback = processComplete;
                    info.IsSaveFile = true;
                    info.NeedDecode = true;
                    Loader.Instance.Load(info);
                }
                data = null;

               
            }
            catch (Exception ef)
            {
                UnityEngine.Debug.Log(ef.Message+"\n"+url);
            }

        }

        public void processComplete(object retVal, object param)
        {
            if (retVal != null)
            {
                // retVal must be a GameObject carrying a tk2dSpriteCollectionData. loadComplete
                // receives that GameObject, not the collection.
                afdata =(retVal as UnityEngine.GameObject).GetComponent<tk2dSpriteCollectionData>();
                if (loadComplete != null)
                    loadComplete(retVal, null);
            }
        }

        public tk2dSpriteCollectionData getAF()
        {
            return afdata;
        }

        public void DestroyTheEnd()
        {
            if (afdata != null)
            {
                afdata.UnloadTextures();
                // Materials are destroyed with asset destruction allowed, then replaced by an
                // empty array so the collection keeps no destroyed references.
                foreach (UnityEngine.Material delmat in afdata.materials)
                {
                    UnityEngine.Object.DestroyImmediate(delmat,true);
                }
                afdata.materials = new UnityEngine.Material[] { };
                afdata = null;
            }
            widthArray = null;
            heightArray = null;
            pxArray = null;
            pyArray = null;


            loadComplete=null;
        }

        /// <summary>
        /// Returns 0 before parsing, after DestroyTheEnd, or for an id at or past the entry count;
        /// the other per-entry getters behave the same.
        /// </summary>
        public int getWidth(int id)
        {
            if (widthArray != null && id < widthArray.Length)
                return widthArray[id];
            else
                return 0;
        }

        public int getHeight(int id)
        {
            if (heightArray != null && id < heightArray.Length)
                return heightArray[id];
            else
                return 0;
        }

        public int getmaxWidth()
        {
            return maxWidth;
        }

        public int getmaxHeight()
        {
            return maxHeight;
        }

        public int getPX(int id)
        {
            if (pxArray != null && id < pxArray.Length)
                return pxArray[id];
            else
                return 0;
        }

        public int getPy(int id)
        {
            if (pyArray != null && id < pyArray.Length)
                return pyArray[id];
            else
                return 0;
        }

        public int getDirCount()
        {
            return mDirCount;
        }

        public int getFrameCount()
        {
            return mKeyFrameCount;
        }
    }
}
