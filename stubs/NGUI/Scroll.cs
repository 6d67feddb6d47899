// Stand-in for NGUI's scrolling classes: UIScrollView (moves its panel over the content bounds), UIDragScrollView, UIDragObject, SpringPanel.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
    public enum ShowCondition { Always, OnlyIfNeeded, WhenDragging }

    public Movement movement = Movement.Horizontal;
    public bool restrictWithinPanel = true;
    public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
    public UIScrollBar verticalScrollBar;
    bool mIgnoreCallbacks;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }
    bool canMoveHorizontally { get { return movement != Movement.Vertical; } }
    bool canMoveVertically { get { return movement != Movement.Horizontal; } }

    void Start()
    {
        if (verticalScrollBar != null) EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
    }

    void OnScrollBar()
    {
        if (mIgnoreCallbacks || verticalScrollBar == null) return;
        Apply(float.NaN, verticalScrollBar.value, false);
    }

    bool ContentBounds(out Vector4 b)
    {
        b = Vector4.zero;
        Transform pt = transform;
        bool any = false;
        foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
        {
            Rect r = w.localRect;
            Transform wt = w.transform;
            for (int i = 0; i < 4; i++)
            {
                Vector3 corner = new Vector3(i < 2 ? r.xMin : r.xMax, (i & 1) == 0 ? r.yMin : r.yMax, 0f);
                Vector3 p = pt.InverseTransformPoint(wt.TransformPoint(corner));
                if (!any) { b = new Vector4(p.x, p.y, p.x, p.y); any = true; }
                else b = new Vector4(Mathf.Min(b.x, p.x), Mathf.Min(b.y, p.y), Mathf.Max(b.z, p.x), Mathf.Max(b.w, p.y));
            }
        }
        if (any)
        {
            UIPanel p = panel;
            if (p != null && p.clipping == UIDrawCall.Clipping.SoftClip)
                b = new Vector4(b.x - p.clipSoftness.x, b.y - p.clipSoftness.y, b.z + p.clipSoftness.x, b.w + p.clipSoftness.y);
        }
        return any;
    }

    bool CenterRange(out Vector4 clip, out Vector4 range)
    {
        clip = Vector4.zero; range = Vector4.zero;
        UIPanel p = panel;
        Vector4 b;
        if (p == null || !ContentBounds(out b)) return false;
        clip = p.finalClipRegion;
        float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
        float left = b.x + hx, right = b.z - hx, top = b.w - hy, bottom = b.y + hy;
        if (right < left) right = left;
        if (bottom > top) bottom = top;
        range = new Vector4(left, bottom, right, top);
        return true;
    }

    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        Apply(x, y, updateScrollbars);
    }

    void Apply(float x, float y, bool updateScrollbars)
    {
        Vector4 clip, r;
        if (!CenterRange(out clip, out r)) return;
        float dx = canMoveHorizontally && !float.IsNaN(x) ? clip.x - Mathf.Lerp(r.x, r.z, x) : 0f;
        float dy = canMoveVertically && !float.IsNaN(y) ? clip.y - Mathf.Lerp(r.w, r.y, y) : 0f;
        MoveRelative(new Vector3(dx, dy, 0f), updateScrollbars);
    }

    public void MoveRelative(Vector3 relative) { MoveRelative(relative, true); }

    void MoveRelative(Vector3 relative, bool updateScrollbars)
    {
        UIPanel p = panel;
        transform.localPosition += relative;
        if (p != null) p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
        if (updateScrollbars) UpdateScrollbars();
    }

    public void ResetPosition()
    {
        SetDragAmount(0f, 0f, false);
        UpdateScrollbars();
    }

    public bool RestrictWithinBounds(bool instant)
    {
        Vector4 clip, r;
        if (!CenterRange(out clip, out r)) return false;
        float dx = canMoveHorizontally ? clip.x - Mathf.Clamp(clip.x, r.x, r.z) : 0f;
        float dy = canMoveVertically ? clip.y - Mathf.Clamp(clip.y, r.y, r.w) : 0f;
        if (Mathf.Abs(dx) < 0.001f && Mathf.Abs(dy) < 0.001f) return false;
        Vector3 rel = new Vector3(dx, dy, 0f);
        if (instant) MoveRelative(rel);
        else SpringPanel.Begin(gameObject, transform.localPosition + rel, 13f);
        return true;
    }

    /// <summary>
    /// Only the vertical scroll bar is driven here; NGUI's UIScrollView also updates a horizontal
    /// scroll bar.
    /// </summary>
    public void UpdateScrollbars()
    {
        UIScrollBar sb = verticalScrollBar;
        Vector4 clip, r;
        if (sb == null || !CenterRange(out clip, out r)) return;
        float span = r.w - r.y;
        float content = span + clip.w;
        mIgnoreCallbacks = true;
        sb.value = span > 0.001f ? (r.w - clip.y) / span : 0f;
        if (!sb.Karl_IsChange && !sb.Velvovan_IsChange) sb.barSize = content > 0f ? Mathf.Clamp01(clip.w / content) : 1f;
        mIgnoreCallbacks = false;
    }

    public void Press(bool pressed)
    {
        if (!pressed && restrictWithinPanel) RestrictWithinBounds(false);
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    /// <summary>
    /// Only presses are passed on. There is no OnDrag here and UIScrollView has no Drag, so
    /// dragging never moves the view, whereas NGUI's UIDragScrollView forwards drags to
    /// UIScrollView.Drag.
    /// </summary>
    public void OnPress(bool pressed)
    {
        if (scrollView == null) scrollView = GetComponentInParent<UIScrollView>();
        if (enabled && scrollView != null && scrollView.enabled) scrollView.Press(pressed);
    }
}

public class UIDragObject : MonoBehaviour
{
    public Transform target;
    public int mTouchID;
    public bool Velvovan_iSDiy = true;
    bool mPressed;
    Vector3 mLastPos;

    public void OnPress(bool pressed)
    {
        mPressed = pressed;
        if (!pressed) return;
        mTouchID = UICamera.currentTouchID;
        mLastPos = UICamera.lastWorldPosition;
    }

    void OnDrag(Vector2 delta)
    {
        if (!mPressed || target == null) return;
        Vector3 now = UICamera.lastWorldPosition;
        target.position += now - mLastPos;
        mLastPos = now;
    }
}

public class SpringPanel : MonoBehaviour
{
    public Vector3 target = Vector3.zero;
    public float strength = 10f;

    void Update()
    {
        Transform t = transform;
        Vector3 before = t.localPosition;
        Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * Time.unscaledDeltaTime));
        bool done = (after - target).sqrMagnitude < 0.01f;
        if (done) after = target;
        Vector3 off = after - before;
        t.localPosition = after;
        UIPanel p = GetComponent<UIPanel>();
        if (p != null) p.clipOffset = new Vector2(p.clipOffset.x - off.x, p.clipOffset.y - off.y);
        UIScrollView sv = GetComponent<UIScrollView>();
        if (sv != null) sv.UpdateScrollbars();
        if (done) enabled = false;
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }
}
