// Stand-in for NGUI's event classes: UICamera (event state, Notify, host Click that reaches only an enabled collider), UIEventListener, UIButtonMessage, EventDelegate (an inspector parameter written as Method(value), or Method(path) for a component under the target).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ClickNotification { None, Always, BasedOnDelta }

    public class MouseOrTouch
    {
        public Vector2 pos;
        public ClickNotification clickNotification = ClickNotification.Always;
    }

    static readonly List<UICamera> list = new List<UICamera>();
    static readonly Dictionary<int, MouseOrTouch> touches = new Dictionary<int, MouseOrTouch>();
    static readonly MouseOrTouch mouse = new MouseOrTouch();
    static GameObject mSelected;

    public static MouseOrTouch currentTouch = mouse;
    public static int currentTouchID = -1;
    public static Vector2 lastTouchPosition;
    public static Vector3 lastWorldPosition;

    public LayerMask eventReceiverMask = -1;

    public static Vector2 lastEventPosition { get { return lastTouchPosition; } set { lastTouchPosition = value; } }

    public static Camera mainCamera
    {
        get
        {
            foreach (UICamera c in list)
                if (c != null && c.enabled)
                {
                    Camera cam = c.GetComponent<Camera>();
                    if (cam != null) return cam;
                }
            return null;
        }
    }

    /// <summary>
    /// This is always the first enabled UICamera's camera here; in NGUI it is the camera handling
    /// the current event.
    /// </summary>
    public static Camera currentCamera { get { return mainCamera; } }

    public static GameObject selectedObject
    {
        get { return mSelected; }
        set
        {
            if (mSelected == value) return;
            GameObject old = mSelected;
            mSelected = value;
            if (old != null) Notify(old, "OnSelect", false);
            if (value != null) Notify(value, "OnSelect", true);
        }
    }

    void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    void OnDisable() { list.Remove(this); }

    public static MouseOrTouch GetTouch(int id, bool createIfMissing = false)
    {
        // Every negative id gives the one shared mouse entry here, while NGUI keeps a separate
        // entry for each mouse button: -1, -2 and -3.
        if (id < 0) return mouse;
        MouseOrTouch t;
        if (!touches.TryGetValue(id, out t) && createIfMissing) { t = new MouseOrTouch(); touches[id] = t; }
        return t;
    }

    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
        else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    public static bool Click(GameObject go)
    {
        return go != null && Click(go, go.transform.position);
    }

    public static bool Click(GameObject go, Vector3 worldPos)
    {
        Collider collider = go != null ? go.GetComponent<Collider>() : null;
        if (go == null || (collider != null && !collider.enabled)) return false;
        currentTouchID = -1;
        currentTouch = mouse;
        mouse.clickNotification = ClickNotification.Always;
        lastWorldPosition = worldPos;
        Camera cam = mainCamera;
        if (cam != null) mouse.pos = lastTouchPosition = cam.WorldToScreenPoint(worldPos);
        selectedObject = go;
        Notify(go, "OnPress", true);
        Notify(go, "OnPress", false);
        if (mouse.clickNotification != ClickNotification.None) Notify(go, "OnClick", null);
        return true;
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    void OnClick()
    {
        if (onClick != null) onClick(gameObject);
    }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}

public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren;

    void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }
    void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Send(); }

    void OnPress(bool isPressed)
    {
        if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
    }

    void Send()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        if (target == null)
        {
            // With no target, this stub sends the message up through the parents and ignores
            // includeChildren; NGUI instead uses this object as the target and includes its
            // children when asked.
            gameObject.SendMessageUpwards(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
            return;
        }
        if (!includeChildren)
        {
            target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
            return;
        }
        foreach (Transform t in target.GetComponentsInChildren<Transform>())
            t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    MonoBehaviour mTarget;
    string mMethodName;
    Callback mCallback;
    public bool oneShot;

    public EventDelegate(Callback call) { mCallback = call; }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    public bool isValid
    {
        get { return mCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); }
    }

    public bool Execute()
    {
        Callback call = mCallback ?? Resolve();
        if (call == null) return false;
        call();
        return true;
    }

    Callback Resolve()
    {
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return null;
        int open = mMethodName.IndexOf('(');
        // A name such as SetLevel(3) is split here into the method SetLevel and the argument 3;
        // NGUI keeps arguments in a separate parameter list and looks the method up by its plain
        // name.
        if (open > 0 && mMethodName.EndsWith(")")) return ResolveWithParameter(mMethodName.Substring(0, open), mMethodName.Substring(open + 1, mMethodName.Length - open - 2));
        for (Type t = mTarget.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo mi = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (mi != null && mi.ReturnType == typeof(void)) return (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, mi);
        }
        Debug.LogError("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + "()");
        return null;
    }

    Callback ResolveWithParameter(string name, string parameter)
    {
        MonoBehaviour target = mTarget;
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (mi.Name != name || mi.GetParameters().Length != 1) continue;
                Type type = mi.GetParameters()[0].ParameterType;
                object value = typeof(Component).IsAssignableFrom(type) ? (object)target.transform.Find(parameter).GetComponent(type)
                    : Convert.ChangeType(parameter, type, System.Globalization.CultureInfo.InvariantCulture);
                return () => mi.Invoke(target, new[] { value });
            }
        }
        Debug.LogError("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName);
        return null;
    }

    bool SameAs(EventDelegate other)
    {
        if (mCallback != null) return other.mCallback != null && mCallback.Equals(other.mCallback);
        return other.mCallback == null && ReferenceEquals(mTarget, other.mTarget) && mMethodName == other.mMethodName;
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count;)
        {
            EventDelegate del = list[i];
            if (del != null)
            {
                // An exception from one delegate propagates out here and skips the rest of the
                // list; NGUI catches and logs it, then runs the remaining delegates.
                del.Execute();
                if (i >= list.Count) break;
                if (list[i] != del) continue;
                if (del.oneShot) { list.RemoveAt(i); continue; }
            }
            i++;
        }
    }

    public static bool IsValid(List<EventDelegate> list)
    {
        if (list == null) return false;
        foreach (EventDelegate del in list)
            if (del != null && del.isValid) return true;
        return false;
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        return Add(list, new EventDelegate(callback), false);
    }

    public static EventDelegate Add(List<EventDelegate> list, EventDelegate ev)
    {
        return ev == null ? null : Add(list, ev, ev.oneShot);
    }

    public static EventDelegate Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
    {
        if (list == null || ev == null) return null;
        foreach (EventDelegate d in list)
            if (d != null && d.SameAs(ev)) return d;
        EventDelegate copy = ev.mCallback != null ? new EventDelegate(ev.mCallback) : new EventDelegate(ev.mTarget, ev.mMethodName);
        copy.oneShot = oneShot;
        list.Add(copy);
        return copy;
    }
}
