/*
 * Loads text animation tables through the shared Loader, parses them into per-file maps, and
 * answers lookups from those maps. LoadVDA builds the asset URL and queues a load. Its callback,
 * processComplete, decodes the bytes as UTF-8 and passes the text to loadvda. loadvda turns
 * comma-separated lines into entries keyed "id_dircount" and stores them in mVDAMap under the file
 * name's last path segment. getAnimVDA reads that map, so it returns null for a file until its
 * load has completed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AFEngine;

namespace InterSource
{
    public class NetLoaderAnimVDA
    {
        private struct VDA_Cbdata
        {
            public string file;
            public StaticData.loaderOK loadok;
        }

        /// <summary>
        /// Keys are file names after their last '/'. Values are dictionaries from "id_dircount" to
        /// that entry's fields.
        /// </summary>
        private Dictionary<string, Object> mVDAMap = new Dictionary<string, Object>();
        public NetLoaderAnimVDA()
        {
        }

        public void LoadVDA(string file, StaticData.loaderOK loadok)
        {
            string url = StaticData.ASSET_PATH + "vda/" + file + ".vda";

            VDA_Cbdata cbdata;
            cbdata.file = file;
            cbdata.loadok = loadok;
            
            LoadInfo info = new LoadInfo(url, WWWEnum.WWW, (int)StaticData.SourceLoderType.SYSSTREAM);
            info.Callback = processComplete;
            info.Param = cbdata;
            Loader.Instance.Load(info);
        }

        /// <summary>
        /// Decode or parse errors are only logged with the file name. loadok is still called
        /// afterwards, whether or not parsing succeeded.
        /// </summary>
        private void processComplete(object retVal, object param)
        {
            VDA_Cbdata cbdata = (VDA_Cbdata)param;
            try
            {
                byte[] data=retVal as byte[];
                string file = cbdata.file;
                loadvda(file, Encoding.UTF8.GetString(data, 0, data.Length));
            }
            catch (Exception ef)
            {
                UnityEngine.Debug.Log(ef.Message + "\n" + cbdata.file);
            }

            if (cbdata.loadok != null)
                cbdata.loadok();
        }

        /// <summary>
        /// url is expected as "file/id/dircount". The exact "id_dircount" key is tried first, then
        /// the id rounded down to a multiple of 1000, so "hero/1234/8" falls back to "1000_8". It
        /// returns null for an empty url or an unloaded file. It also returns null when a segment
        /// is missing or the id is not numeric, because the catch swallows those exceptions.
        /// </summary>
        public Dictionary<string,object> getAnimVDA(string url)
        {
            if (url.Length > 0)
            {
                string[] values = url.Split('/');
                Dictionary<string, Dictionary<string, object>> vda = null;
                if (mVDAMap.ContainsKey(values[0]))
                {
                    vda = (Dictionary<string, Dictionary<string, object>>)mVDAMap[values[0]];
                }
                if (vda != null)
                {
                    try
                    {
                        if (vda.ContainsKey(values[1] + "_" + values[2]))
                        {
                            return (Dictionary<string, object>)vda[values[1] + "_" + values[2]];
                        }
                        else
                        {
                            int frameint = Convert.ToInt32(values[1]) / 1000;
                            frameint=frameint*1000;
                            string key = frameint.ToString() + "_" + values[2];
                            if (vda.ContainsKey(key))
                            {
                                return (Dictionary<string, object>)vda[key];
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }
            return null;
        }

        private void loadvda(string vda,string str)
        {
            Dictionary<string, Dictionary<string, object>> babydic = new Dictionary<string, Dictionary<string, object>>();

            string[] ss = new string[0];
            if (!string.IsNullOrEmpty(str))
            {
                // Records are split on CRLF or on '|'.
                ss = str.Replace("\r\n","|").Split('|');
            }
            string strLine;

            string[] filearr = vda.Split('/');
            string file = filearr[filearr.Length - 1];
            for (int o = 0; o < ss.Length; o++)
            {
                strLine = ss[o];
                // Lines starting with '#' are comments and are skipped.
                if (strLine.IndexOf("#") == 0) continue;

                // The fields are id, dircount, direction and keyframe count, followed by one frame
                // count per keyframe. Lines with fewer than four fields are ignored.
                string[] datas = strLine.Split(',');
                if (datas.Length >= 4)
                {
                    int id = Convert.ToInt32(datas[0]);
                    int dircount = Convert.ToInt32(datas[1]);
                    int direction = Convert.ToInt32(datas[2]);
                    int keyframe = Convert.ToInt32(datas[3]);
                    string key = id.ToString() + "_" + dircount.ToString();
                    if (!babydic.ContainsKey(key))
                    {
                        babydic[key] = new Dictionary<string, object>();
                    }

                    babydic[key]["direction"] = direction;
                    babydic[key]["keyframe"] = keyframe;
                    int[] tmp_framedata = new int[128];
                    int frametotalcount = 0;
                    int count = 0;
                    int curindex = 4;
                    // Each frame index is filled with the keyframe it belongs to, so counts 2 and
                    // 3 give framedata 0,0,1,1,1 and frametotal 5. Only 128 slots exist.
                    for (int k = 0; k < keyframe; k++)
                    {
                        count = Convert.ToInt32(datas[curindex]);
                        count = frametotalcount + count;
                        for (; frametotalcount < count; frametotalcount++)
                        {
                            tmp_framedata[frametotalcount] = k;
                        }
                        curindex++;
                    }
                    babydic[key]["frametotal"] = frametotalcount;
                    babydic[key]["framedata"] = tmp_framedata;
                }
            }

            // Any earlier table loaded under the same name is replaced.
            mVDAMap[file]=babydic;
        }
    }
}
