// Stand-in for NGUI's control classes: UIProgressBar, UISlider, UIScrollBar, UIToggle, UIInput, UIButton.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
    public delegate void OnDragFinished();

    public List<EventDelegate> onChange = new List<EventDelegate>();
    public OnDragFinished onDragFinished;
    public int numberOfSteps;
    protected float mValue = 1f;
    UIWidget mFG;
    bool mNotifying;

    public UIWidget foregroundWidget
    {
        // Looks up a child widget named Foreground when unset; NGUI's getter only returns the
        // stored widget.
        get { if (mFG == null) mFG = NGUITools.ChildWidget<UIWidget, UISprite>(gameObject, "Foreground"); return mFG; }
        set { mFG = value; }
    }

    public float value
    {
        get { return numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue; }
        set
        {
            float before = this.value;
            mValue = Mathf.Clamp01(value);
            if (before == this.value) return;
            ForceUpdate();
            if (mNotifying) return;
            mNotifying = true;
            EventDelegate.Execute(onChange);
            mNotifying = false;
        }
    }

    public virtual void ForceUpdate()
    {
        if (mFG == null) mFG = NGUITools.FindChildWidget<UIWidget>(gameObject);
        // Only a UISprite's fillAmount is set here; NGUI's ForceUpdate also trims the drawn region
        // of non-filled widgets by fill direction and moves the thumb.
        UISprite fg = mFG as UISprite;
        if (fg != null) fg.fillAmount = value;
    }

    protected void OnPress(bool pressed)
    {
        if (!pressed && onDragFinished != null) onDragFinished();
    }
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
    float mSize = 1f;
    public bool Karl_IsChange;
    public bool Velvovan_IsChange;

    public float barSize { get { return mSize; } set { mSize = Mathf.Clamp01(value); } }

    /// <summary>
    /// Does nothing here, while NGUI's scroll bar resizes and places its foreground from value and
    /// barSize.
    /// </summary>
    public override void ForceUpdate() { }
}

public class UIToggle : UIWidgetContainer
{
    static readonly List<UIToggle> all = new List<UIToggle>();

    public int group;
    public UIWidget activeSprite;
    public bool startsActive;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    bool mIsActive = true;
    bool mStarted;
    bool mNotifying;

    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted) startsActive = value;
            else if (group == 0 || value) Set(value);
        }
    }

    void OnEnable() { all.Add(this); }
    void OnDisable() { all.Remove(this); }

    void Start()
    {
        mStarted = true;
        mIsActive = !startsActive;
        Set(startsActive, false);
    }

    void OnClick()
    {
        if (enabled) value = !value;
    }

    public void Set(bool state, bool notify = true)
    {
        if (!mStarted) { startsActive = state; Show(state); return; }
        if (mIsActive == state) return;
        if (group != 0 && state)
            foreach (UIToggle t in all.ToArray())
                if (t != this && t != null && t.group == group) t.Set(false);
        mIsActive = state;
        Show(state);
        if (!notify || mNotifying) return;
        mNotifying = true;
        EventDelegate.Execute(onChange);
        mNotifying = false;
    }

    void Show(bool state)
    {
        if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
    }
}

public class UIInput : MonoBehaviour
{
    static UIInput selection;

    UILabel mLabel;
    public bool selectAllTextOnFocus = true;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    string mValue = "";
    string mDefaultText;
    bool mNotifying;

    public string value
    {
        get { return mValue; }
        set
        {
            Init();
            string v = value ?? "";
            bool changed = v != mValue;
            mValue = v;
            UpdateLabel();
            if (!changed || mNotifying) return;
            mNotifying = true;
            EventDelegate.Execute(onChange);
            mNotifying = false;
        }
    }

    public bool isSelected
    {
        get { return selection == this; }
        set
        {
            if (value) selection = this;
            else if (selection == this) selection = null;
            UpdateLabel();
        }
    }

    public UILabel label
    {
        get { if (mLabel == null) mLabel = NGUITools.ChildWidget<UILabel, UILabel>(gameObject, "Label"); return mLabel; }
        set { mLabel = value; }
    }

    void Init()
    {
        if (mDefaultText == null) mDefaultText = label.text;
    }

    void Start()
    {
        Init();
        UpdateLabel();
    }

    void Update()
    {
        if (isSelected && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))) Submit();
    }

    void OnSelect(bool selected) { isSelected = selected; }

    void UpdateLabel()
    {
        Init();
        label.text = mValue.Length == 0 && !isSelected ? mDefaultText : mValue;
    }

    public void Submit()
    {
        if (mNotifying) return;
        mNotifying = true;
        EventDelegate.Execute(onSubmit);
        mNotifying = false;
    }
}

public class UIButton : UIWidgetContainer
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnClick()
    {
        // Checks only enabled; NGUI also requires an enabled collider and sets UIButton.current
        // while the delegates run.
        if (enabled) EventDelegate.Execute(onClick);
    }
}
