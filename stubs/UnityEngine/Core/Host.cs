// Stand-in for what Unity's player loop does: Host.Tick runs one frame (Start, FixedUpdate, Update, Invokes, coroutines, LateUpdate, deferred Destroy); also Reset, Focus, the host map for URLs, assets outside the scene and the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> s_roots = new List<GameObject>();
        internal static readonly List<GameObject> s_assets = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> s_invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<Object, float>> s_pendingDestroys = new List<KeyValuePair<Object, float>>();

        public static Dictionary<string, string> HostMap { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static string DataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "rundata");

        static readonly HashSet<string> s_reported = new HashSet<string>();

        /// <summary>
        /// Each exception is printed only once per pair of type name and first stack line, until
        /// Reset clears the set; Unity logs every exception thrown.
        /// </summary>
        internal static void Report(Exception e)
        {
            if (s_reported.Add(e.GetType().Name + (e.StackTrace ?? "").Split('\n')[0])) Console.Error.WriteLine(e.ToString());
        }

        public static void Tick(float seconds)
        {
            DestroyDue();
            Time.Advance(seconds);
            s_behaviours.RemoveAll(b => b.m_destroyed);
            MonoBehaviour[] all = s_behaviours.ToArray();
            foreach (MonoBehaviour b in all)
                if (!b.m_started && b.Running) b.RunStart();
            Time.s_inFixedUpdate = true;
            try
            {
                // Exactly one FixedUpdate pass runs per Tick, whatever seconds is; Unity runs
                // FixedUpdate zero or more times per frame to keep pace with its fixed time step.
                foreach (MonoBehaviour b in all)
                    if (b.m_started && b.Running) b.CallLife(b.Life.FixedUpdate);
            }
            finally
            {
                Time.s_inFixedUpdate = false;
            }
            RunCoroutines(Coroutine.Phase.Fixed);
            foreach (MonoBehaviour b in all)
                if (b.m_started && b.Running) b.CallLife(b.Life.Update);
            foreach (Invocation i in s_invokes.ToArray().OrderBy(x => x.Due))
                if (!i.Cancelled && i.Due <= Time.time && i.Frame < Time.frameCount) i.Run();
            s_invokes.RemoveAll(i => i.Cancelled);
            RunCoroutines(Coroutine.Phase.AfterUpdate);
            foreach (MonoBehaviour b in all)
                if (b.m_started && b.Running) b.CallLife(b.Life.LateUpdate);
            RunCoroutines(Coroutine.Phase.EndOfFrame);
            DestroyDue();
            Input.EndFrame();
        }

        // A Destroy made between frames (a host command) ends with the frame it belongs to, before the next frame's Update.
        static void DestroyDue()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                var due = s_pendingDestroys.Where(p => p.Value <= Time.time).ToList();
                if (due.Count == 0) break;
                s_pendingDestroys.RemoveAll(p => p.Value <= Time.time);
                foreach (KeyValuePair<Object, float> p in due)
                    if (!p.Key.m_destroyed) p.Key.DestroyNow();
            }
        }

        static void RunCoroutines(Coroutine.Phase phase)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
                if (co.Ready(phase)) co.Step();
            s_coroutines.RemoveAll(co => co.m_done);
        }

        public static void Focus(bool focus)
        {
            foreach (MonoBehaviour b in s_behaviours.ToArray())
                if (b.Running && b.Life.OnApplicationFocus != null) Messages.Call(b.Life.OnApplicationFocus, b, focus);
        }

        public static void Reset()
        {
            foreach (GameObject root in s_roots.Concat(s_assets).ToArray())
                foreach (GameObject go in root.Walk(true).ToArray())
                {
                    foreach (Component c in go.m_components) c.m_destroyed = true;
                    go.m_destroyed = true;
                    go.m_live = false;
                }
            foreach (MonoBehaviour b in s_behaviours) b.m_destroyed = true;
            foreach (Coroutine co in s_coroutines) co.m_done = true;
            s_roots.Clear();
            s_assets.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_reported.Clear();
            s_pendingDestroys.Clear();
            Time.Reset();
            Input.Clear();
        }

        public static GameObject CreateAsset(string name) => new GameObject(name, true);

        public static string MapUrl(string url)
        {
            if (string.IsNullOrEmpty(url) || HostMap == null || HostMap.Count == 0) return url;
            int start = url.IndexOf("://", StringComparison.Ordinal);
            if (start < 0) return url;
            start += 3;
            int end = url.IndexOfAny(new[] { '/', '?', '#' }, start);
            if (end < 0) end = url.Length;
            string authority = url.Substring(start, end - start);
            int at = authority.LastIndexOf('@');
            string user = at >= 0 ? authority.Substring(0, at + 1) : "";
            string hostPort = authority.Substring(at + 1);
            int colon = hostPort.LastIndexOf(':');
            string host = colon >= 0 ? hostPort.Substring(0, colon) : hostPort;
            string port = colon >= 0 ? hostPort.Substring(colon) : "";
            string target;
            if (HostMap.TryGetValue(hostPort, out target)) { }
            else if (HostMap.TryGetValue(host, out target))
            {
                if (target.IndexOf(':') < 0) target += port;
            }
            else return url;
            return url.Substring(0, start) + user + target + url.Substring(end);
        }
    }
}
