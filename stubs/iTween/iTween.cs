// Stand-in for the iTween plug-in: a component added to the target that moves, scales, rotates or shakes it over frames, then sends oncomplete.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad,
        easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart,
        easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine,
        easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc,
        linear, spring,
        easeInBounce, easeOutBounce, easeInOutBounce,
        easeInBack, easeOutBack, easeInOutBack,
        easeInElastic, easeOutElastic, easeInOutElastic,
        punch
    }

    public enum LoopType { none, loop, pingPong }

    public string type;
    public string method;
    public float time = 1f;
    public float delay;
    public EaseType easeType = EaseType.easeOutExpo;
    public LoopType loopType = LoopType.none;
    public bool isLocal;
    public bool isRunning;

    private Dictionary<string, object> args;
    private Vector3 from;
    private Vector3 to;
    private float elapsed;
    private bool reverse;
    private bool disposed;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length - 1; i += 2) table.Add(args[i], args[i + 1]);
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, "move", "to");

    public static void MoveTo(GameObject target, Vector3 position, float time) => MoveTo(target, Hash("position", position, "time", time));

    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, args, "scale", "to");

    public static void ScaleTo(GameObject target, Vector3 scale, float time) => ScaleTo(target, Hash("scale", scale, "time", time));

    public static void RotateTo(GameObject target, Hashtable args) => Launch(target, args, "rotate", "to");

    public static void RotateAdd(GameObject target, Hashtable args) => Launch(target, args, "rotate", "add");

    public static void ShakePosition(GameObject target, Vector3 amount, float time) => ShakePosition(target, Hash("amount", amount, "time", time));

    public static void ShakePosition(GameObject target, Hashtable args) => Launch(target, args, "shake", "position");

    public static void ShakeRotation(GameObject target, Hashtable args) => Launch(target, args, "shake", "rotation");

    public static void Stop(GameObject target)
    {
        if (target == null) return;
        foreach (iTween tween in target.GetComponents<iTween>()) tween.Dispose();
    }

    public static void Stop(GameObject target, bool includechildren)
    {
        Stop(target);
        if (!includechildren || target == null) return;
        Transform t = target.transform;
        for (int i = 0; i < t.childCount; i++) Stop(t.GetChild(i).gameObject, true);
    }

    /// <summary>
    /// Only the keys read in this class have any effect, so arguments such as speed or path are
    /// ignored here; iTween works out the duration from speed when it is given and can follow a
    /// path.
    /// </summary>
    private static void Launch(GameObject target, Hashtable hash, string type, string method)
    {
        if (target == null || hash == null) return;
        foreach (iTween other in target.GetComponents<iTween>())
            if (other.type == type && other.method == method) other.Dispose();
        iTween tween = target.AddComponent<iTween>();
        tween.type = type;
        tween.method = method;
        tween.args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        foreach (DictionaryEntry e in hash) tween.args[e.Key.ToString()] = e.Value;
        tween.time = tween.Float("time", 1f);
        tween.delay = tween.Float("delay", 0f);
        tween.isLocal = tween.args.TryGetValue("islocal", out object local) && Convert.ToBoolean(local);
        if (tween.args.TryGetValue("easetype", out object ease)) tween.easeType = ease is EaseType et ? et : (EaseType)Enum.Parse(typeof(EaseType), ease.ToString(), true);
        if (tween.args.TryGetValue("looptype", out object loop)) tween.loopType = loop is LoopType lt ? lt : (LoopType)Enum.Parse(typeof(LoopType), loop.ToString(), true);
    }

    private void Update()
    {
        if (disposed || args == null) return;
        // Progress always advances by Time.deltaTime, so a tween stalls while Time.timeScale is
        // zero even if ignoretimescale is set; iTween can run on unscaled time when that key is
        // true.
        float dt = Time.deltaTime;
        if (!isRunning)
        {
            delay -= dt;
            if (delay > 0f) return;
            Begin();
            dt = -delay;
        }
        elapsed += dt;
        if (elapsed < time)
        {
            Apply(elapsed / time);
            Call("onupdate");
            return;
        }
        Apply(1f);
        Call("onupdate");
        if (loopType == LoopType.none)
        {
            Call("oncomplete");
            Dispose();
            return;
        }
        Call("oncomplete");
        elapsed = 0f;
        if (loopType == LoopType.pingPong) reverse = !reverse;
    }

    private void Begin()
    {
        isRunning = true;
        Transform t = transform;
        switch (type)
        {
            case "move":
                from = isLocal ? t.localPosition : t.position;
                to = Target("position", from);
                break;
            case "scale":
                from = t.localScale;
                to = Target("scale", from);
                break;
            case "rotate":
                from = isLocal ? t.localEulerAngles : t.eulerAngles;
                if (method == "add")
                    to = from + Vec("amount", Vector3.zero);
                else
                {
                    to = Target("rotation", from);
                    to = new Vector3(from.x + DeltaAngle(from.x, to.x), from.y + DeltaAngle(from.y, to.y), from.z + DeltaAngle(from.z, to.z));
                }
                break;
            default:
                from = method == "position" ? (isLocal ? t.localPosition : t.position) : t.localEulerAngles;
                to = Target("amount", Vector3.zero);
                break;
        }
        Call("onstart");
    }

    private void Apply(float percentage)
    {
        Transform t = transform;
        if (type == "shake")
        {
            Vector3 offset = Vector3.zero;
            if (percentage < 1f)
            {
                float fade = 1f - percentage;
                offset = new Vector3(UnityEngine.Random.Range(-to.x, to.x), UnityEngine.Random.Range(-to.y, to.y), UnityEngine.Random.Range(-to.z, to.z)) * fade;
            }
            if (method == "rotation") t.localEulerAngles = from + offset;
            else if (isLocal) t.localPosition = from + offset;
            else t.position = from + offset;
            return;
        }
        float e = Ease(easeType, reverse ? 1f - percentage : percentage);
        Vector3 value = from + (to - from) * e;
        switch (type)
        {
            case "move":
                if (isLocal) t.localPosition = value; else t.position = value;
                break;
            case "scale":
                t.localScale = value;
                break;
            default:
                if (isLocal) t.localEulerAngles = value; else t.eulerAngles = value;
                break;
        }
    }

    private void Dispose()
    {
        if (disposed) return;
        disposed = true;
        isRunning = false;
        Destroy(this);
    }

    private void Call(string key)
    {
        if (!args.TryGetValue(key, out object callback) || callback == null) return;
        GameObject receiver = args.TryGetValue(key + "target", out object target) && target is GameObject go ? go : gameObject;
        if (receiver == null) return;
        args.TryGetValue(key + "params", out object param);
        if (callback is Action<object> action) { action(param); return; }
        if (param == null) receiver.SendMessage(callback.ToString(), SendMessageOptions.DontRequireReceiver);
        else receiver.SendMessage(callback.ToString(), param, SendMessageOptions.DontRequireReceiver);
    }

    private Vector3 Target(string key, Vector3 start)
    {
        Vector3 v = start;
        if (args.TryGetValue(key, out object value))
        {
            if (value is Transform tr) v = key == "scale" ? tr.localScale : key == "rotation" ? tr.eulerAngles : tr.position;
            else if (value is Vector3 v3) v = v3;
        }
        if (args.ContainsKey("x")) v.x = Float("x", v.x);
        if (args.ContainsKey("y")) v.y = Float("y", v.y);
        if (args.ContainsKey("z")) v.z = Float("z", v.z);
        return v;
    }

    private Vector3 Vec(string key, Vector3 fallback) => args.TryGetValue(key, out object value) && value is Vector3 v ? v : fallback;

    private float Float(string key, float fallback) => args.TryGetValue(key, out object value) && value != null ? Convert.ToSingle(value) : fallback;

    private static float DeltaAngle(float current, float target)
    {
        float d = (target - current) % 360f;
        if (d > 180f) d -= 360f;
        if (d < -180f) d += 360f;
        return d;
    }

    private static float Ease(EaseType ease, float t)
    {
        const float back = 1.70158f;
        switch (ease)
        {
            case EaseType.linear: return t;
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return t * (2f - t);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutCubic: return 1f - Pow(1f - t, 3);
            case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Pow(2f - 2f * t, 3) / 2f;
            case EaseType.easeInQuart: return Pow(t, 4);
            case EaseType.easeOutQuart: return 1f - Pow(1f - t, 4);
            case EaseType.easeInOutQuart: return t < 0.5f ? 8f * Pow(t, 4) : 1f - Pow(2f - 2f * t, 4) / 2f;
            case EaseType.easeInQuint: return Pow(t, 5);
            case EaseType.easeOutQuint: return 1f - Pow(1f - t, 5);
            case EaseType.easeInOutQuint: return t < 0.5f ? 16f * Pow(t, 5) : 1f - Pow(2f - 2f * t, 5) / 2f;
            case EaseType.easeInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
            case EaseType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
            case EaseType.easeInOutSine: return (1f - (float)Math.Cos(t * Math.PI)) / 2f;
            case EaseType.easeInExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
            case EaseType.easeInOutExpo:
                if (t <= 0f || t >= 1f) return t;
                return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
            case EaseType.easeInCirc: return 1f - (float)Math.Sqrt(1f - t * t);
            case EaseType.easeOutCirc: return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
            case EaseType.easeInOutCirc:
                return t < 0.5f ? (1f - (float)Math.Sqrt(1f - 4f * t * t)) / 2f : ((float)Math.Sqrt(1f - Pow(2f - 2f * t, 2)) + 1f) / 2f;
            case EaseType.easeInBack: return t * t * ((back + 1f) * t - back);
            case EaseType.easeOutBack: return 1f + (back + 1f) * Pow(t - 1f, 3) + back * Pow(t - 1f, 2);
            case EaseType.easeInOutBack: return t < 0.5f ? Ease(EaseType.easeInBack, 2f * t) / 2f : 0.5f + Ease(EaseType.easeOutBack, 2f * t - 1f) / 2f;
            case EaseType.easeOutBounce: return Bounce(t);
            case EaseType.easeInBounce: return 1f - Bounce(1f - t);
            case EaseType.easeInOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) / 2f : (1f + Bounce(2f * t - 1f)) / 2f;
            case EaseType.easeOutElastic:
            // In this stub, spring uses the same curve as easeOutElastic; iTween gives spring its
            // own curve.
            case EaseType.spring:
                if (t <= 0f || t >= 1f) return t;
                return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
            case EaseType.easeInElastic: return 1f - Ease(EaseType.easeOutElastic, 1f - t);
            case EaseType.easeInOutElastic: return t < 0.5f ? Ease(EaseType.easeInElastic, 2f * t) / 2f : 0.5f + Ease(EaseType.easeOutElastic, 2f * t - 1f) / 2f;
            case EaseType.punch: return t >= 1f ? 0f : (float)(Math.Sin(t * Math.PI * 6) * (1f - t));
            default: return t;
        }
    }

    private static float Pow(float v, int n) => (float)Math.Pow(v, n);

    private static float Bounce(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1f / d) return n * t * t;
        if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }
}
