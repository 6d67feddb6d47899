/*
 * Holds shared path settings, the loader category enum and the loaderOK delegate. Assigning
 * SavePath also reinitializes the shared Loader with a cache folder under that path.
 */
using InterMsg;
using AFEngine;


namespace InterSource
{
    public class StaticData
    {
        public enum SourceLoderType
        {
            SYSSTREAM, STREAM, ASSET, AFASSET, MAP, TEXT, LOCALSTREAM, AFLOCALASSET    
        }

        public delegate void loaderOK();

        public static string LOAD_AF_PATH = string.Empty;
        public static string MAINURL = string.Empty;

        public static string _SavePath = string.Empty;
        public static string ASSET_PATH = string.Empty;


        public StaticData()
        {

        }

        public static string SavePath
        {
            set
            {
                _SavePath = value;
                // Runs on every assignment; for example "/data" gives the cache folder
                // "/data/cache/".
                Loader.Instance.Init(_SavePath + "/cache/");
            }
            get
            {
                return _SavePath;
            }
        }
    }
}
