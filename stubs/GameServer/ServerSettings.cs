// Stand-in for the game servers' settings: host and ports from data/Resources/config.json, overridden on the command line.
using System;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class ServerSettings
    {
        public string Host = "127.0.0.1";
        public int GamePort = 7000;
        public int WebPort = 8080;
        public string ServerKey = string.Empty;
        public string LuckWheelKey = "YOUR_SIGN_KEY";

        public static ServerSettings Load(string[] args)
        {
            ServerSettings settings = new ServerSettings();
            string configPath = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--config")
                {
                    configPath = args[i + 1];
                }
            }
            configPath = configPath ?? FindConfig();
            if (configPath != null && File.Exists(configPath))
            {
                JsonNode root = JsonNode.Parse(File.ReadAllText(configPath));
                settings.Host = Read(root, "webHost", settings.Host);
                settings.GamePort = int.Parse(Read(root, "gamePort", settings.GamePort.ToString()));
                settings.WebPort = int.Parse(Read(root, "webPort", settings.WebPort.ToString()));
                settings.ServerKey = Read(root, "serverkey", settings.ServerKey);
            }
            for (int i = 0; i + 1 < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--game-port":
                        settings.GamePort = int.Parse(args[i + 1]);
                        break;
                    case "--web-port":
                        settings.WebPort = int.Parse(args[i + 1]);
                        break;
                    case "--serverkey":
                        settings.ServerKey = args[i + 1];
                        break;
                }
            }
            return settings;
        }

        static string Read(JsonNode root, string key, string fallback)
        {
            JsonNode value = root == null ? null : root[key];
            return value == null ? fallback : value.ToString();
        }

        public static string FindConfig([System.Runtime.CompilerServices.CallerFilePath] string source = "")
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory, Path.GetDirectoryName(source) })
            {
                DirectoryInfo dir = new DirectoryInfo(start);
                while (dir != null)
                {
                    string candidate = Path.Combine(dir.FullName, "data", "Resources", "config.json");
                    if (File.Exists(candidate))
                    {
                        return candidate;
                    }
                    dir = dir.Parent;
                }
            }
            return null;
        }
    }
}
