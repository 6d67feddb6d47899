// Stand-in for NGUI's static helpers NGUITools and NGUIText (symbol parsing, wrapping, printed size, character positions).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject("GameObject");
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    internal static T FindChildWidget<T>(GameObject go) where T : UIWidget
    {
        foreach (T w in go.GetComponentsInChildren<T>(true))
            if (w.gameObject != go) return w;
        return null;
    }

    internal static T ChildWidget<T, TMake>(GameObject go, string name) where T : UIWidget where TMake : T
    {
        T found = FindChildWidget<T>(go);
        if (found != null) return found;
        GameObject child = AddChild(go, null);
        child.name = name;
        return child.AddComponent<TMake>();
    }

    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        // Always destroys with Object.Destroy, even outside play mode, whereas NGUITools.Destroy
        // in NGUI uses DestroyImmediate when the application is not playing.
        Object.Destroy(obj);
    }
}

public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }

    const int Unbounded = 1000000;

    internal static int fontSize = 16;
    internal static int rectWidth = Unbounded;
    internal static int rectHeight = Unbounded;
    internal static float spacingX;
    internal static float spacingY;
    internal static int maxLines;
    internal static bool encoding = true;
    internal static Alignment alignment = Alignment.Left;

    struct Glyph { public int index, line; public float x, w; }

    static bool IsHex(char c) { return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'); }

    static bool IsHexRun(string s, int start, int count)
    {
        for (int i = start; i < start + count; i++) if (!IsHex(s[i])) return false;
        return true;
    }

    static int ParseSymbol(string text, int index)
    {
        if (text == null || index >= text.Length || text[index] != '[') return 0;
        int close = text.IndexOf(']', index);
        if (close < 0) return 0;
        int len = close - index + 1;
        string inner = text.Substring(index + 1, len - 2);
        switch (inner)
        {
            case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s":
            case "c": case "/c": case "sub": case "/sub": case "sup": case "/sup": case "/url":
                return len;
        }
        if (inner.StartsWith("url=", System.StringComparison.Ordinal)) return len;
        if ((inner.Length == 2 || inner.Length == 6 || inner.Length == 8) && IsHexRun(inner, 0, inner.Length)) return len;
        return 0;
    }

    public static string StripSymbols(string text)
    {
        if (string.IsNullOrEmpty(text)) return text;
        StringBuilder sb = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length; i++)
        {
            int n = ParseSymbol(text, i);
            if (n > 0) { i += n - 1; continue; }
            sb.Append(text[i]);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Every character gets a fixed width from the font size alone: half the size below U+1100 and
    /// the full size from there up. With size 16 and no spacing, "Hi" measures 8 + 8 = 16 units.
    /// NGUIText in NGUI measures each glyph from the bitmap or dynamic font in use.
    /// </summary>
    static float GlyphWidth(char c) { return c < '\u1100' ? fontSize * 0.5f : fontSize; }

    static float lineHeight { get { return fontSize + spacingY; } }

    static bool Process(string text, bool limitLines, StringBuilder sb, List<Glyph> glyphs, List<float> lineWidths)
    {
        text = text ?? "";
        int limit = int.MaxValue;
        if (limitLines)
        {
            if (rectHeight < Unbounded) limit = Mathf.Max(1, Mathf.FloorToInt((rectHeight + spacingY) / lineHeight + 0.001f));
            if (maxLines > 0) limit = Mathf.Min(limit, maxLines);
        }
        int line = 0, lineStart = 0, lastSpace = -1, lastSpaceGlyph = -1;
        float x = 0f, lastSpaceX = 0f;
        bool fits = true;
        for (int i = 0; i < text.Length; i++)
        {
            if (encoding)
            {
                int n = ParseSymbol(text, i);
                if (n > 0) { sb.Append(text, i, n); i += n - 1; continue; }
            }
            char c = text[i];
            if (c == '\r') continue;
            if (c == '\n')
            {
                if (line + 1 >= limit) { fits = false; break; }
                lineWidths.Add(x); sb.Append('\n'); line++; x = 0f; lineStart = sb.Length; lastSpace = -1;
                continue;
            }
            float w = GlyphWidth(c);
            if (x > 0f && x + w > rectWidth)
            {
                if (line + 1 >= limit) { fits = false; break; }
                if (c == ' ')
                {
                    glyphs.Add(new Glyph { index = i, line = line, x = x, w = w });
                    lineWidths.Add(x); sb.Append('\n'); line++; x = 0f; lineStart = sb.Length; lastSpace = -1;
                    continue;
                }
                if (c < '\u1100' && lastSpace > lineStart)
                {
                    float shift = lastSpaceX + glyphs[lastSpaceGlyph].w + spacingX;
                    for (int g = lastSpaceGlyph + 1; g < glyphs.Count; g++)
                    {
                        Glyph gl = glyphs[g]; gl.line++; gl.x -= shift; glyphs[g] = gl;
                    }
                    sb[lastSpace] = '\n';
                    lineWidths.Add(lastSpaceX); line++; x -= shift; lineStart = lastSpace + 1; lastSpace = -1;
                }
                if (x > 0f && x + w > rectWidth)
                {
                    if (line + 1 >= limit) { fits = false; break; }
                    lineWidths.Add(x); sb.Append('\n'); line++; x = 0f; lineStart = sb.Length; lastSpace = -1;
                }
            }
            if (c == ' ') { lastSpace = sb.Length; lastSpaceX = x; lastSpaceGlyph = glyphs.Count; }
            else if (c >= '\u1100') lastSpace = -1;
            glyphs.Add(new Glyph { index = i, line = line, x = x, w = w });
            sb.Append(c);
            x += w + spacingX;
        }
        lineWidths.Add(x);
        for (int l = 0; l < lineWidths.Count; l++) lineWidths[l] = lineWidths[l] > 0f ? lineWidths[l] - spacingX : 0f;
        return fits;
    }

    static float AlignOffset(float lineWidth, float maxWidth)
    {
        float region = rectWidth < Unbounded ? rectWidth : maxWidth;
        if (alignment == Alignment.Center) return (region - lineWidth) * 0.5f;
        if (alignment == Alignment.Right) return region - lineWidth;
        return 0f;
    }

    internal static bool WrapText(string text, out string finalText)
    {
        StringBuilder sb = new StringBuilder();
        bool fits = Process(text, true, sb, new List<Glyph>(), new List<float>());
        finalText = sb.ToString();
        return fits;
    }

    internal static Vector2 CalculatePrintedSize(string text)
    {
        if (string.IsNullOrEmpty(text)) return Vector2.zero;
        List<float> widths = new List<float>();
        Process(text, false, new StringBuilder(), new List<Glyph>(), widths);
        float w = 0f;
        foreach (float lw in widths) w = Mathf.Max(w, lw);
        return new Vector2(w, widths.Count * fontSize + (widths.Count - 1) * spacingY);
    }

    static List<Glyph> Layout(string text, List<float> widths, out float maxWidth)
    {
        List<Glyph> glyphs = new List<Glyph>();
        Process(text, false, new StringBuilder(), glyphs, widths);
        maxWidth = 0f;
        foreach (float lw in widths) maxWidth = Mathf.Max(maxWidth, lw);
        return glyphs;
    }

    public static void PrintExactCharacterPositions(string text, BetterList<Vector3> verts, BetterList<int> indices)
    {
        if (string.IsNullOrEmpty(text)) return;
        List<float> widths = new List<float>();
        float maxWidth;
        foreach (Glyph g in Layout(text, widths, out maxWidth))
        {
            float x = AlignOffset(widths[g.line], maxWidth) + g.x;
            float top = -g.line * lineHeight;
            verts.Add(new Vector3(x, top - fontSize));
            verts.Add(new Vector3(x + g.w, top));
            if (indices != null) indices.Add(g.index);
        }
    }

    internal static int GetExactCharacterIndex(string text, Vector2 pos)
    {
        if (string.IsNullOrEmpty(text)) return -1;
        List<float> widths = new List<float>();
        float maxWidth;
        foreach (Glyph g in Layout(text, widths, out maxWidth))
        {
            float x = AlignOffset(widths[g.line], maxWidth) + g.x;
            float top = -g.line * lineHeight;
            if (pos.x >= x && pos.x < x + g.w + spacingX && pos.y <= top && pos.y > top - lineHeight) return g.index;
        }
        return -1;
    }
}
