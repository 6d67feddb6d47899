// Stand-in for the game's web servers on 127.0.0.1: address.json, check.html, the login switch, server info and list, bulletins, the gateway login that returns a token, the update check, the lottery wheel's draw, records and latest wins, the open level of the combat power analysis, the recharge ranking and cpid for charging.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using InterMsg;

namespace GameServer
{
    public class WebService
    {
        public const string GatewayPath = "/gateway/login.php";

        private readonly ServerState mState;
        private HttpListener mListener;
        private Thread mThread;
        private int mPort;
        private int mGamePort;

        public WebService(ServerState state)
        {
            mState = state;
        }

        public int Port
        {
            get { return mPort; }
        }

        public void Start(int port, int gamePort)
        {
            mGamePort = gamePort;
            for (int attempt = 0; ; attempt++)
            {
                mPort = port != 0 ? port : FreePort();
                mListener = new HttpListener();
                mListener.Prefixes.Add("http://127.0.0.1:" + mPort + "/");
                try
                {
                    mListener.Start();
                    break;
                }
                catch (HttpListenerException)
                {
                    mListener.Close();
                    if (port != 0 || attempt > 10)
                    {
                        throw;
                    }
                }
            }
            mThread = new Thread(Serve);
            mThread.IsBackground = true;
            mThread.Name = "WebService";
            mThread.Start();
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Stop()
        {
            mListener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = mListener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (InvalidOperationException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            try
            {
                Dictionary<string, string> fields = Fields(context.Request);
                byte[] body = Route(context.Request.Url.AbsolutePath, fields);
                if (body == null)
                {
                    context.Response.StatusCode = 404;
                    body = Encoding.UTF8.GetBytes("not found");
                }
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                Console.Error.WriteLine("web: " + e);
            }
            finally
            {
                context.Response.Close();
            }
        }

        private byte[] Route(string path, Dictionary<string, string> fields)
        {
            string func;
            string operation;
            if (fields.TryGetValue("operation", out operation) && operation == "GET_CPID")
            {
                return Json(new JsonObject { { "cpid", Guid.NewGuid().ToString("N") } });
            }
            if (fields.TryGetValue("func", out func))
            {
                switch (func)
                {
                    case "getServerInfo":
                        return Json(ServerInfo(Zone(Get(fields, "zoneid"))));
                    case "getServerList":
                        return ByteArray.ZInput(Encoding.UTF8.GetBytes(ServerList().ToJsonString()), false);
                    case "getNoticeList":
                        return Json(Bulletins());
                    case "getTopList":
                        lock (mState.Lock)
                        {
                            return Json(TopList(Get(fields, "account")));
                        }
                    default:
                        return Json(new JsonArray());
                }
            }
            if (path.EndsWith("/check.html"))
            {
                return Encoding.UTF8.GetBytes("ok");
            }
            if (path.EndsWith("/xml/address.json"))
            {
                return Json(new JsonObject { { "info", new JsonObject { { "ip", new JsonObject { { "#text", mState.Settings.Host }, { "-port", mPort.ToString() } } } } } });
            }
            if (path.EndsWith("/login_control/login_normal.json"))
            {
                return Json(new JsonObject { { "info", new JsonObject { { "minVersion", "0.0.0" }, { "description", string.Empty } } } });
            }
            if (path == GatewayPath)
            {
                return Encoding.UTF8.GetBytes(Gateway(fields));
            }
            if (path.StartsWith("/choujiang/"))
            {
                lock (mState.Lock)
                {
                    return LuckWheel(path, fields);
                }
            }
            if (path.EndsWith("/Detect/openlevel.txt"))
            {
                return Encoding.UTF8.GetBytes(mState.World.openLevel);
            }
            string webFile;
            if (mState.World.webFiles.TryGetValue(path, out webFile))
            {
                return Encoding.UTF8.GetBytes(webFile);
            }
            if (path.Contains("update"))
            {
                return Json(new JsonObject { { "info", new JsonObject { { "version", mState.World.version }, { "description", string.Empty }, { "url", new JsonArray() } } } });
            }
            return null;
        }

        private byte[] LuckWheel(string path, Dictionary<string, string> fields)
        {
            if (path == "/choujiang/new.txt")
            {
                return Encoding.UTF8.GetBytes(string.Join("\n", mState.LuckWheelWins));
            }
            string name = Get(fields, "playername");
            Account account;
            bool known = mState.Accounts.TryGetValue(Get(fields, "account"), out account) && account.Characters.Exists(c => c.mName == name);
            if (path == "/choujiang/my.php")
            {
                JsonArray records = new JsonArray();
                foreach (KeyValuePair<string, string> record in known ? mState.LuckWheel(name).records : new List<KeyValuePair<string, string>>())
                {
                    records.Add(new JsonObject { { "time", record.Key }, { "msg", record.Value } });
                }
                return Json(new JsonObject { { "record", records } });
            }
            if (path != "/choujiang/cj.php")
            {
                return null;
            }
            string sign = Md5Hex(Get(fields, "account") + name + Get(fields, "zoneid") + Get(fields, "tstamp") + mState.Settings.LuckWheelKey).ToUpperInvariant();
            if (!known || sign != Get(fields, "sign"))
            {
                return Json(new JsonObject { { "code", 0 } });
            }
            LuckWheelState wheel = mState.LuckWheel(name);
            if (wheel.draws <= 0)
            {
                return Json(new JsonObject { { "code", 1 } });
            }
            List<World.StartItem> prizes = mState.World.luckWheel.prizes;
            int id = Random.Shared.Next(prizes.Count) + 1;
            World.StartItem prize = prizes[id - 1];
            wheel.draws--;
            wheel.pending.Add(prize);
            string won = "抽中" + mState.World.Item(prize.typeId).mName + "x" + prize.count;
            wheel.records.Insert(0, new KeyValuePair<string, string>(DateTime.Now.ToString("MM-dd HH:mm "), won));
            mState.LuckWheelWins.Insert(0, name + won);
            return Json(new JsonObject { { "code", 2 }, { "id", id } });
        }

        private string Gateway(Dictionary<string, string> fields)
        {
            string user = Get(fields, "username");
            string sign = Md5Hex(user + Get(fields, "unionid") + Get(fields, "servernum") + mState.Settings.ServerKey);
            if (user.Length == 0 || sign != Get(fields, "sign"))
            {
                return "-1";
            }
            return mState.IssueToken(user);
        }

        private Dictionary<string, string> Zone(string zoneid)
        {
            foreach (Dictionary<string, string> zone in mState.World.zones)
            {
                if (zone.ContainsKey("zoneid") && zone["zoneid"] == zoneid)
                {
                    return zone;
                }
            }
            return mState.World.zone;
        }

        private JsonObject ServerList()
        {
            JsonArray nav = new JsonArray();
            JsonObject list = new JsonObject();
            List<string> names = new List<string>();
            foreach (Dictionary<string, string> zone in mState.World.zones)
            {
                string name = zone.ContainsKey("nav") ? zone["nav"] : string.Empty;
                if (!names.Contains(name))
                {
                    names.Add(name);
                    nav.Add(name);
                    list["sublist" + (names.Count - 1)] = new JsonArray();
                }
                list["sublist" + names.IndexOf(name)].AsArray().Add(ServerInfo(zone));
            }
            return new JsonObject { { "nav", nav }, { "list", list } };
        }

        private JsonObject ServerInfo(Dictionary<string, string> zone)
        {
            string web = "http://" + mState.Settings.Host + ":" + mPort;
            JsonObject info = new JsonObject();
            foreach (KeyValuePair<string, string> pair in zone)
            {
                if (pair.Key != "nav")
                {
                    info[pair.Key] = pair.Value;
                }
            }
            info["server"] = web + GatewayPath;
            info["ip"] = "127.0.0.1";
            info["port"] = mGamePort.ToString();
            info["res"] = web + "/res/";
            info["host"] = mState.Settings.Host;
            info["errormsg"] = string.Empty;
            return info;
        }

        private JsonObject TopList(string login)
        {
            Account account;
            mState.Accounts.TryGetValue(login, out account);
            JsonArray data = new JsonArray();
            string myRank = "未上榜";
            foreach (Dictionary<string, string> entry in mState.World.topList)
            {
                JsonObject row = new JsonObject();
                foreach (KeyValuePair<string, string> pair in entry)
                {
                    row[pair.Key] = pair.Value;
                }
                data.Add(row);
                if (account != null && account.Characters.Exists(c => c.mName == entry["chrname"]))
                {
                    myRank = data.Count.ToString();
                }
            }
            return new JsonObject { { "status", 1 }, { "next_refresh", mState.World.topListRefresh }, { "my_rank", myRank }, { "data", data } };
        }

        private JsonArray Bulletins()
        {
            JsonArray list = new JsonArray();
            string start = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss");
            string end = DateTime.Now.AddDays(30).ToString("yyyy-MM-dd HH:mm:ss");
            foreach (World.Bulletin bulletin in mState.World.bulletins)
            {
                list.Add(new JsonObject
                {
                    { "type", bulletin.type }, { "ggid", bulletin.ggid }, { "title", bulletin.title }, { "url", bulletin.url },
                    { "ver", bulletin.ver }, { "starttime", start }, { "endtime", end }
                });
            }
            return list;
        }

        private static string Get(Dictionary<string, string> fields, string key)
        {
            string value;
            return fields.TryGetValue(key, out value) ? value : string.Empty;
        }

        private static byte[] Json(JsonNode node)
        {
            return Encoding.UTF8.GetBytes(node.ToJsonString(new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }

        public static string Md5Hex(string text)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
            StringBuilder hex = new StringBuilder();
            foreach (byte b in hash)
            {
                hex.Append(b.ToString("x2"));
            }
            return hex.ToString();
        }

        private static Dictionary<string, string> Fields(HttpListenerRequest request)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string key in request.QueryString.AllKeys)
            {
                if (key != null)
                {
                    fields[key] = request.QueryString[key];
                }
            }
            if (!request.HasEntityBody)
            {
                return fields;
            }
            byte[] body;
            using (MemoryStream buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
            string type = request.ContentType ?? string.Empty;
            int boundaryAt = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && boundaryAt >= 0)
            {
                string boundary = "--" + type.Substring(boundaryAt + 9).Trim('"');
                foreach (string part in Encoding.UTF8.GetString(body).Split(boundary))
                {
                    int nameAt = part.IndexOf("name=\"", StringComparison.Ordinal);
                    int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    if (nameAt < 0 || split < 0)
                    {
                        continue;
                    }
                    string name = part.Substring(nameAt + 6, part.IndexOf('"', nameAt + 6) - nameAt - 6);
                    string value = part.Substring(split + 4);
                    fields[name] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
                }
                return fields;
            }
            foreach (string pair in Encoding.UTF8.GetString(body).Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                fields[key] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return fields;
        }
    }
}
