// Stand-in for Unity's Application, Screen, SystemInfo and their enums: an Android phone whose files live under Host.DataPath (streaming assets: the game's shipped data/StreamingAssets).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string productName { get; set; } = "Game";
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.brivania.game";
        public static string bundleIdentifier { get => identifier; set => identifier = value; }
        public static bool quitRequested { get; set; }
        public static string lastOpenedUrl { get; private set; }

        /// <summary>
        /// These platform answers are fixed to an Android phone, whatever machine runs the code.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isMobilePlatform => true;
        public static bool isEditor => false;
        public static bool isPlaying => true;

        public static string persistentDataPath => Folder("persistent", true);
        public static string temporaryCachePath => Folder("cache", true);
        public static string dataPath => Folder("data", false);
        public static string streamingAssetsPath => Path.Combine(Path.GetDirectoryName(Resources.DataFolder.TrimEnd('/', '\\')), "StreamingAssets");

        /// <summary>
        /// Unlike Unity, Quit does not end the process here; it only sets quitRequested.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
        }

        /// <summary>
        /// No browser opens, unlike Unity: the URL is only kept in lastOpenedUrl and printed to
        /// stdout.
        /// </summary>
        public static void OpenURL(string url)
        {
            lastOpenedUrl = url;
            Console.Out.WriteLine("OpenURL: " + url);
        }

        private static string Folder(string name, bool create)
        {
            string path = Path.Combine(Host.DataPath, name);
            if (create) Directory.CreateDirectory(path);
            return path;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 320f;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "Brivania StandIn Phone";
        public static string deviceName { get; set; } = "standin";
        public static string operatingSystem { get; set; } = "Android OS 9 / API-28";
        public static int systemMemorySize { get; set; } = 4096;

        /// <summary>
        /// The id is a random GUID of 32 hex digits, stored in device-id.txt under Host.DataPath
        /// and reused while that file holds text, where Unity reads an id from the device.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Host.DataPath, "device-id.txt");
                if (File.Exists(file))
                {
                    string id = File.ReadAllText(file).Trim();
                    if (id.Length > 0) return id;
                }
                Directory.CreateDirectory(Host.DataPath);
                string made = Guid.NewGuid().ToString("N");
                File.WriteAllText(file, made);
                return made;
            }
        }
    }
}
