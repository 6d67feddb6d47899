/*
 * Keeps timed buff icons in an NGUI grid, keyed by buff id, and counts each one down every frame
 * until it expires and is removed. CreateBuffItem both adds new entries and updates existing ones.
 * RemoveBuffItem and RemoveAllBuffItem destroy icon objects and blank the tip label when it shows
 * a removed buff's text. OnBuffClick writes the clicked buff's description and remaining seconds
 * into that label. Instance creates a singleton on first use; Awake registers the first component
 * and OnDestroy releases it.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffController : MonoBehaviour
{
    private class BuffItem
    {
        public int id;
        public string desc;
        public float time;
        public UISprite icon;
    }

    private static BuffController mInstance;

    public UIGrid mGrid;
    public UILabel mTipLabel;

    private readonly Dictionary<int, BuffItem> mItems = new Dictionary<int, BuffItem>();
    /// <summary>
    /// Reused each frame to collect expired ids, because removing from mItems while enumerating its
    /// Values would invalidate the enumerator.
    /// </summary>
    private readonly List<int> mExpired = new List<int>();

    public static BuffController Instance
    {
        get
        {
            if (mInstance == null)
            {
                // The new component's Awake already sets mInstance to itself, so this assignment
                // stores the same object.
                mInstance = new GameObject("BuffController").AddComponent<BuffController>();
            }
            return mInstance;
        }
    }

    void Awake()
    {
        if (mInstance == null)
        {
            mInstance = this;
        }
    }

    void OnDestroy()
    {
        if (mInstance == this)
        {
            mInstance = null;
        }
    }

    void Update()
    {
        mExpired.Clear();
        foreach (BuffItem item in mItems.Values)
        {
            // A buff created with zero or negative time is skipped here, so it never expires by
            // itself and stays until it is removed explicitly.
            if (item.time <= 0f)
            {
                continue;
            }
            // For example, time 2.5 with a steady deltaTime of 0.1 reaches zero after 25 frames
            // and is removed in that same Update.
            item.time -= Time.deltaTime;
            if (item.time <= 0f)
            {
                mExpired.Add(item.id);
            }
        }
        foreach (int id in mExpired)
        {
            RemoveBuffItem(id);
        }
    }

    /// <summary>
    /// Empties the list and the tip label; InitOver lays the grid out again afterwards.
    /// </summary>
    public void Init()
    {
        RemoveAllBuffItem();
    }

    public void InitOver()
    {
        mGrid.Reposition();
    }

    public void CreateBuffItem(string icon, int id, string desc, float time)
    {
        BuffItem item;
        // A known id reuses its icon, so a duplicate id replaces the sprite, description and
        // remaining time instead of adding a second entry.
        if (!mItems.TryGetValue(id, out item))
        {
            item = new BuffItem();
            item.id = id;
            GameObject go = NGUITools.AddChild(mGrid.gameObject, null);
            go.name = "buff_" + id;
            item.icon = go.AddComponent<UISprite>();
            UIEventListener.Get(go).onClick = OnBuffClick;
            mItems[id] = item;
            // The grid is repositioned only when it gains a child; an update to an existing entry
            // leaves the layout as it is.
            mGrid.Reposition();
        }
        item.icon.spriteName = icon;
        item.desc = desc;
        item.time = time;
    }

    /// <summary>
    /// Takes the same path as creation, so changing an unknown id adds it.
    /// </summary>
    public void BuffItemChange(string icon, int id, string desc, float time)
    {
        CreateBuffItem(icon, id, desc, time);
    }

    public void RemoveBuffItem(int id)
    {
        BuffItem item;
        if (!mItems.TryGetValue(id, out item))
        {
            return;
        }
        mItems.Remove(id);
        // Unparenting before Destroy takes the icon out of the grid at once, because Destroy only
        // takes effect at the end of the frame and Reposition would still lay it out.
        item.icon.transform.parent = null;
        Destroy(item.icon.gameObject);
        // The tip is cleared only when it holds exactly this buff's description.
        if (mTipLabel.text == item.desc)
        {
            mTipLabel.text = string.Empty;
        }
        mGrid.Reposition();
    }

    public void RemoveAllBuffItem()
    {
        foreach (BuffItem item in mItems.Values)
        {
            item.icon.transform.parent = null;
            Destroy(item.icon.gameObject);
        }
        mItems.Clear();
        mTipLabel.text = string.Empty;
        mGrid.Reposition();
    }

    private void OnBuffClick(GameObject go)
    {
        // Linear search that matches the clicked GameObject against each entry's icon object.
        foreach (BuffItem item in mItems.Values)
        {
            if (item.icon.gameObject == go)
            {
                // CeilToInt rounds up, so 4.2 seconds left shows as 5 and any positive fraction
                // shows at least 1; with no time left only the description is shown.
                mTipLabel.text = item.time > 0f ? item.desc + "\n" + Mathf.CeilToInt(item.time) + "秒" : item.desc;
                return;
            }
        }
    }
}
