/*
 * Radio-style toggle for NGUI. Enabled toggles are kept in a static list, and Set on one switches
 * off every other toggle sharing its non-zero group, then runs the onChange delegates. The active
 * sprite fades in or out over 0.15 seconds to show the state. Group 0 leaves a toggle independent.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("NGUI/Interaction/Guide Toggle")]
public class SettingsToggle : UIWidgetContainer
{
    /// <summary>
    /// 所属组
    /// </summary>
    public int group = 0;


    /// <summary>
    /// 开始打开
    /// </summary>
    public bool startsActive = false;

    /// <summary>
    /// 决定显示隐藏的控件
    /// </summary>
    public UIWidget activeSprite;


    /// <summary>
    /// 改变事件
    /// </summary>
    public List<EventDelegate> onChange = new List
        <EventDelegate>();

    bool value = false;

    public static BetterList<SettingsToggle> list = new BetterList<SettingsToggle>();

    void OnEnable() { list.Add(this); }
    void OnDisable() { list.Remove(this); }

    void Start()
    {
        // The initial state is applied without a tween. When startsActive is false, value stays
        // false.
        activeSprite.alpha = startsActive ? 1f : 0f;

        if (startsActive)
        {
            value = true;
        }
    }

    /// <summary>
    /// Used on group members being switched off: it fades the sprite but fires no onChange.
    /// </summary>
    public void toggleValue(bool val)
    {
        value = val;
        SetHander();
    }

    /// <summary>
    /// 手动重设开关状态
    /// </summary>
    public void Set(bool val)
    {
        value = val;
        SetHander(true);
    }

    /// <summary>
    /// 获取开关状态
    /// </summary>
    public bool Get()
    {
        return value;
    }

    void OnClick()
    {
        // Clicking a toggle that is already on does nothing, so clicks cannot leave a group empty.
        if (value) return; //点击的时候如果已是开的则不进行任何操作
        Set(true);

    }

    void SetHander(bool changeAll = false)
    {
        if (value)
        {
            TweenAlpha.Begin(activeSprite.gameObject, 0.15f, 1);
            
        }
        else
        {
            TweenAlpha.Begin(activeSprite.gameObject, 0.15f, 0);//使指定遮罩逐渐消失

            
        }

       

        // onChange fires for Set(false) as well as for Set(true).
        if (changeAll)
        {
            SettingsToggle cb;
            for (int i = 0; i < SettingsToggle.list.size; ++i)
            {
                cb = SettingsToggle.list[i];

                if (cb.group != 0 && cb.group == group && cb != this)
                    cb.toggleValue(false);
            }

            if (EventDelegate.IsValid(onChange))
            {
                EventDelegate.Execute(onChange);
            }
        }
    }


   
}
