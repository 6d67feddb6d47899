// Stand-in for NGUI's panel classes: UIPanel (clipping, depth, render queue as state), UIDrawCall (clipping modes), UIAnchor.
using UnityEngine;

public class UIDrawCall
{
    public enum Clipping { None, SoftClip, ConstrainButDontClip, TextureMask }
}

public class UIPanel : UIRect
{
    public enum RenderQueue { Automatic, StartAt, Explicit }

    float mAlpha = 1f;
    public int depth;
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    public Vector4 baseClipRegion = new Vector4(0f, 0f, 300f, 200f);
    public Vector2 clipOffset = Vector2.zero;
    public Vector2 clipSoftness = new Vector2(4f, 4f);
    public RenderQueue renderQueue = RenderQueue.Automatic;
    public int startingRenderQueue = 3000;
    public int sortingOrder;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

    public Vector4 finalClipRegion
    {
        get
        {
            if (clipping == UIDrawCall.Clipping.None)
            {
                Vector2 s = GetViewSize();
                return new Vector4(0f, 0f, s.x, s.y);
            }
            return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w);
        }
    }

    public Vector2 GetViewSize()
    {
        if (clipping != UIDrawCall.Clipping.None) return new Vector2(baseClipRegion.z, baseClipRegion.w);
        // Without clipping, the view size is the raw screen size in pixels; NGUI's UIPanel also
        // scales it by the UIRoot's pixel size adjustment.
        return new Vector2(Screen.width, Screen.height);
    }

    public float height { get { return GetViewSize().y; } }
}

public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

    public Camera uiCamera;
    public Side side = Side.Center;
    public Vector2 relativeOffset = Vector2.zero;
    public bool runOnlyOnce = true;

    void Update()
    {
        Camera cam = uiCamera != null ? uiCamera : UICamera.mainCamera;
        if (cam == null) return;
        Vector3 v = new Vector3(SideX(side) + relativeOffset.x, SideY(side) + relativeOffset.y, 0f);
        Vector3 world = cam.ViewportToWorldPoint(v);
        Vector3 pos = transform.position;
        transform.position = new Vector3(world.x, world.y, pos.z);
        if (runOnlyOnce) enabled = false;
    }

    static float SideX(Side s)
    {
        if (s == Side.BottomLeft || s == Side.Left || s == Side.TopLeft) return 0f;
        if (s == Side.BottomRight || s == Side.Right || s == Side.TopRight) return 1f;
        return 0.5f;
    }

    static float SideY(Side s)
    {
        if (s == Side.BottomLeft || s == Side.Bottom || s == Side.BottomRight) return 0f;
        if (s == Side.TopLeft || s == Side.Top || s == Side.TopRight) return 1f;
        return 0.5f;
    }
}
