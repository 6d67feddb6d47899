// Stand-in for NGUI's widget classes: UIRect, UIWidget, UILabel, UISprite, UITexture, UIAtlas, UISpriteData, UIFont, UIWidgetContainer.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}

public abstract class UIWidgetContainer : MonoBehaviour
{
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
    public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

    protected Color mColor = Color.white;
    protected Pivot mPivot = Pivot.Center;
    protected int mWidth = 100;
    protected int mHeight = 100;
    protected int mDepth;
    AspectRatioSource mKeep = AspectRatioSource.Free;

    public bool autoResizeBoxCollider;
    float aspectRatio = 1f;

    public virtual Color color { get { return mColor; } set { mColor = value; } }

    public override float alpha
    {
        get { return color.a; }
        set { Color c = color; c.a = value; color = c; }
    }

    public int depth { get { return mDepth; } set { mDepth = value; } }

    public Pivot pivot
    {
        get { return mPivot; }
        set
        {
            if (mPivot == value) return;
            Vector2 before = GetPivotOffset(mPivot);
            Vector2 after = GetPivotOffset(value);
            int w = width, h = height;
            mPivot = value;
            OnChanged();
            Transform t = transform;
            Vector3 s = t.localScale;
            Vector3 p = t.localPosition;
            p.x += (after.x - before.x) * w * s.x;
            p.y += (after.y - before.y) * h * s.y;
            t.localPosition = p;
        }
    }

    public AspectRatioSource keepAspectRatio
    {
        get { return mKeep; }
        set
        {
            if (mKeep == value) return;
            mKeep = value;
            if (value != AspectRatioSource.Free && mHeight > 0) aspectRatio = (float)mWidth / mHeight;
        }
    }

    public virtual int width
    {
        get { return mWidth; }
        set { SetDimensions(value, mKeep == AspectRatioSource.BasedOnWidth ? Mathf.RoundToInt(value / aspectRatio) : mHeight); }
    }

    public virtual int height
    {
        get { return mHeight; }
        set { SetDimensions(mKeep == AspectRatioSource.BasedOnHeight ? Mathf.RoundToInt(value * aspectRatio) : mWidth, value); }
    }

    public Vector2 localSize { get { return new Vector2(width, height); } }

    public void SetDimensions(int w, int h)
    {
        w = Mathf.Max(w, 2);
        h = Mathf.Max(h, 2);
        if (w == mWidth && h == mHeight) return;
        mWidth = w;
        mHeight = h;
        OnChanged();
        if (autoResizeBoxCollider) ResizeCollider();
    }

    protected virtual void OnChanged() { }

    protected void SetNativeSize(int w, int h)
    {
        if (mKeep == AspectRatioSource.Free && h > 0) aspectRatio = (float)w / h;
        SetDimensions(w, h);
    }

    public virtual void MakePixelPerfect() { }

    public void ResizeCollider()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box == null) return;
        Vector2 po = GetPivotOffset(mPivot);
        int w = width, h = height;
        box.center = new Vector3((0.5f - po.x) * w, (0.5f - po.y) * h, box.center.z);
        box.size = new Vector3(w, h, box.size.z);
    }

    internal Rect localRect
    {
        get
        {
            Vector2 po = GetPivotOffset(mPivot);
            int w = width, h = height;
            return new Rect(-po.x * w, -po.y * h, w, h);
        }
    }

    internal static Vector2 GetPivotOffset(Pivot p)
    {
        float x = (p == Pivot.TopLeft || p == Pivot.Left || p == Pivot.BottomLeft) ? 0f :
                  (p == Pivot.TopRight || p == Pivot.Right || p == Pivot.BottomRight) ? 1f : 0.5f;
        float y = (p == Pivot.BottomLeft || p == Pivot.Bottom || p == Pivot.BottomRight) ? 0f :
                  (p == Pivot.TopLeft || p == Pivot.Top || p == Pivot.TopRight) ? 1f : 0.5f;
        return new Vector2(x, y);
    }
}

public class UISpriteData
{
    public string name = "Sprite";
    public int width, height;
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (UISpriteData sd in spriteList)
            if (sd != null && sd.name == name) return sd;
        return null;
    }
}

public class UIFont : MonoBehaviour
{
}

public class UISprite : UIWidget
{
    public string spriteName;
    public UIAtlas atlas;
    float mFill = 1f;

    public float fillAmount { get { return mFill; } set { mFill = Mathf.Clamp01(value); } }

    public UISpriteData GetAtlasSprite() { return atlas != null ? atlas.GetSprite(spriteName) : null; }

    public override void MakePixelPerfect()
    {
        UISpriteData sd = GetAtlasSprite();
        if (sd == null) return;
        SetNativeSize(sd.width, sd.height);
    }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
    public Material material;
    Shader mShader;

    public Shader shader { get { return mShader != null ? mShader : (material != null ? material.shader : null); } set { mShader = value; } }

    public override void MakePixelPerfect()
    {
        if (mainTexture == null) return;
        SetNativeSize(mainTexture.width, mainTexture.height);
    }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
    public enum Crispness { Never, OnDesktop, Always }

    string mText = "";
    string mProcessed = "";
    int mFontSize = 16;
    int mFinalFontSize = 16;
    Overflow mOverflow = Overflow.ShrinkContent;
    int mMaxLines;
    float mSpacingX, mSpacingY;
    UIFont mFont;
    Vector2 mPrinted;
    bool mDirty = true;

    public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
    /// <summary>
    /// Effect, gradient and crispness settings are only stored; nothing in this label reads them,
    /// whereas NGUI's UILabel applies them when it builds its geometry.
    /// </summary>
    public Effect effectStyle = Effect.None;
    public Color effectColor = Color.black;
    public Vector2 effectDistance = Vector2.one;
    public bool applyGradient;
    public Color gradientTop = Color.white;
    public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
    public Crispness keepCrispWhenShrunk = Crispness.OnDesktop;
    public bool useFloatSpacing;
    public bool supportEncoding = true;

    public string text
    {
        get { return mText; }
        set { string v = value ?? ""; if (v == mText) return; mText = v; OnChanged(); }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set { int v = Mathf.Max(value, 1); if (v == mFontSize) return; mFontSize = v; OnChanged(); }
    }

    /// <summary>
    /// The font is only stored: ProcessText measures with NGUIText's fixed glyph widths whatever
    /// font is set, unlike NGUI, which measures text with the label's font.
    /// </summary>
    public UIFont bitmapFont { get { return mFont; } set { if (mFont == value) return; mFont = value; OnChanged(); } }
    public Overflow overflowMethod { get { return mOverflow; } set { if (mOverflow == value) return; mOverflow = value; OnChanged(); } }
    public int maxLineCount { get { return mMaxLines; } set { if (mMaxLines == value) return; mMaxLines = value; OnChanged(); } }
    public float spacingX { get { return mSpacingX; } set { if (mSpacingX == value) return; mSpacingX = value; OnChanged(); } }
    public float spacingY { get { return mSpacingY; } set { if (mSpacingY == value) return; mSpacingY = value; OnChanged(); } }

    public override int width { get { ProcessText(); return mWidth; } set { base.width = value; } }
    public override int height { get { ProcessText(); return mHeight; } set { base.height = value; } }

    public Vector2 printedSize { get { ProcessText(); return mPrinted; } }
    public string processedText { get { ProcessText(); return mProcessed; } }

    protected override void OnChanged() { mDirty = true; }

    void ProcessText()
    {
        if (!mDirty) return;
        mDirty = false;
        bool freeW = mOverflow == Overflow.ResizeFreely;
        bool freeH = freeW || mOverflow == Overflow.ResizeHeight;
        int size = mFontSize;
        string wrapped;
        Vector2 printed;
        while (true)
        {
            Setup(size, freeW ? 1000000 : mWidth, freeH ? 1000000 : mHeight);
            bool fits = NGUIText.WrapText(mText, out wrapped);
            printed = NGUIText.CalculatePrintedSize(wrapped);
            if (fits || mOverflow != Overflow.ShrinkContent || size <= 1) break;
            size--;
        }
        mFinalFontSize = size;
        mProcessed = wrapped;
        mPrinted = printed;
        int oldW = mWidth, oldH = mHeight;
        if (freeW) mWidth = Mathf.Max(2, Mathf.CeilToInt(printed.x));
        if (freeH) mHeight = Mathf.Max(2, Mathf.CeilToInt(printed.y));
        if (autoResizeBoxCollider && (oldW != mWidth || oldH != mHeight)) ResizeCollider();
    }

    void Setup(int size, int rectW, int rectH)
    {
        NGUIText.fontSize = size;
        NGUIText.rectWidth = rectW;
        NGUIText.rectHeight = rectH;
        NGUIText.spacingX = mSpacingX;
        NGUIText.spacingY = mSpacingY;
        NGUIText.maxLines = mMaxLines;
        NGUIText.encoding = supportEncoding;
        NGUIText.alignment = alignment;
        if (alignment == NGUIText.Alignment.Automatic)
        {
            float px = GetPivotOffset(mPivot).x;
            NGUIText.alignment = px == 0f ? NGUIText.Alignment.Left : px == 1f ? NGUIText.Alignment.Right : NGUIText.Alignment.Center;
        }
    }

    public void UpdateNGUIText()
    {
        ProcessText();
        Setup(mFinalFontSize, mWidth, mHeight);
    }

    public int GetCharacterIndexAtPosition(Vector2 localPos)
    {
        UpdateNGUIText();
        Rect r = localRect;
        return NGUIText.GetExactCharacterIndex(mProcessed, new Vector2(localPos.x - r.xMin, localPos.y - r.yMax));
    }

    public string GetUrlAtPosition(Vector3 worldPos) { return GetUrlAtPosition((Vector2)transform.InverseTransformPoint(worldPos)); }

    public string GetUrlAtPosition(Vector2 localPos) { return GetUrlAtCharacterIndex(GetCharacterIndexAtPosition(localPos)); }

    public string GetUrlAtCharacterIndex(int index)
    {
        string s = processedText;
        if (index < 0 || index >= s.Length) return null;
        int open = s.LastIndexOf("[url=", index, System.StringComparison.Ordinal);
        if (open < 0) return null;
        int close = s.LastIndexOf("[/url]", index, System.StringComparison.Ordinal);
        if (close > open) return null;
        int start = open + 5;
        int end = s.IndexOf(']', start);
        if (end < 0 || end > index) return null;
        return s.Substring(start, end - start);
    }
}
