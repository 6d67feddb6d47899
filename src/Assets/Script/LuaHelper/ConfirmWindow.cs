/*
 * Shows one modal confirmation box with a message, a title and two buttons, opened either directly
 * through Init or by a NOTIFY_HIGH_FOCUS message whose text packs every field between '#'
 * separators. Init stores an optional bool callback, an optional attached object and two link-text
 * events. PressOK and PressCancle each call the callback with true or false, pass their own event
 * to the message receiver's link parser, then hide the attachment and the content. Instance is
 * assigned in Awake, so other code can only reach the window after it has woken.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using InterMsg;

public class ConfirmWindow : MonoBehaviour
{
    public static ConfirmWindow Instance;
    public delegate void OKorCancle(bool result);
    //根节点UI组件
    public GameObject mContent;
    public UILabel mTipsLabel;
    public UILabel mWindowTitleLabel;
    public UILabel mEnterTitleLabel;
    public UILabel mCloseTitleLabel;

    public BoxCollider BGCollider;
    public UIMsgReceive mUiMsgReceive;

    OKorCancle ClickButton;
    GameObject Attach;
    string ButtonEvent1;
    string ButtonEvent2 = string.Empty;

    /// <summary>
    /// Only mContent is hidden here; the component's object stays active so Start can register the
    /// message listener.
    /// </summary>
    void Awake()
    {
        gameObject.SetActive(true);
        mContent.SetActive(false);
        Instance = this;
    }

    void Start()
    {
        AFEngine.MsgDispatch.AddListener((int)MSGID.NOTIFY_HIGH_FOCUS, Process_NOTIFY_HIGH_FOCUS);
        //添加碰撞体范围
        BGCollider.size = new Vector3((Global.mRTAnchor.transform.localPosition.x + Global.mRTAnchor.transform.localPosition.x) * 3, (Global.mRTAnchor.transform.localPosition.y + Global.mRTAnchor.transform.localPosition.y) * 3, 1);
    }

    void OnDestroy()
    {
        AFEngine.MsgDispatch.RemoveListener((int)MSGID.NOTIFY_HIGH_FOCUS, Process_NOTIFY_HIGH_FOCUS);
    }

    void Process_NOTIFY_HIGH_FOCUS(object param)
    {
        Dictionary<object, object> dict = (Dictionary<object, object>)param;
        int windowType = (int)dict["window"];
        string text = (string)dict["txt"];

        // Only window type 10000 with at least five '#' fields is handled; e.g.
        // "T#Body#Go#No#evt1" gives title T, body Body, buttons Go and No, OK event evt1 and an
        // empty cancel event, and a sixth field, if present, becomes the cancel event.
        if (windowType == 10000 && (!string.IsNullOrEmpty(text)) && text.Contains("#") && text.Split('#').Length > 4)
        {
            //链接格式{“打坐#创游戏角色-打坐#打坐#拒绝#_{“idx”:{2}”,“event_param_1”:{21}”}##._}”
            string windowTitle = text.Split('#')[0];
            string texts = text.Split('#')[1];
            string enterTitle = text.Split('#')[2];
            string closeTitle = text.Split('#')[3];
            string buttonevent1 = text.Split('#')[4];
            string buttonevent2 = text.Split('#').Length > 5 ? text.Split('#')[5] : string.Empty;
            // Break tags become newlines and font tags become bracket markup; each Replace works
            // on the output of the one before it.
            texts = texts.Replace("<br>", "\n");
            texts = texts.Replace("<br/>", "\n");
            texts = texts.Replace("</br>", "");
            texts = texts.Replace("<font color='#", "[");
            texts = texts.Replace("'>", "]");
            texts = texts.Replace("</font>", "");
            Init(texts, null, null, windowTitle, enterTitle, closeTitle, buttonevent1, buttonevent2);
        }
    }

    /// <summary>
    /// Every call first resets all four labels to their defaults, so an empty argument shows the
    /// default text rather than the previous popup's; the callback, attachment and both events are
    /// also overwritten, so a second Init before a button press replaces the first popup's
    /// handlers.
    /// </summary>
    public void Init(string text, OKorCancle clickbutton, GameObject attach, string windowTitle, string enterTitle, string closeTitle, string buttonevent1, string buttonevent2)
    {
        mTipsLabel.text = string.Empty;
        mWindowTitleLabel.text = "确认提示";
        mEnterTitleLabel.text = "确定";
        mCloseTitleLabel.text = "取消";
        if (!string.IsNullOrEmpty(text))
        {
            mTipsLabel.text = text;
        }
        if (!string.IsNullOrEmpty(windowTitle))
        {
            mWindowTitleLabel.text = windowTitle;
        }
        if (!string.IsNullOrEmpty(enterTitle))
        {
            mEnterTitleLabel.text = enterTitle;
        }
        if (!string.IsNullOrEmpty(closeTitle))
        {
            mCloseTitleLabel.text = closeTitle;
        }
        ClickButton = clickbutton;
        Attach = attach;
        ButtonEvent1 = buttonevent1;
        ButtonEvent2 = buttonevent2;
        mContent.SetActive(true);
        if (Attach != null)
        {
            Attach.SetActive(true);
        }
    }

    /// <summary>
    /// The callback runs before the link event and before anything is hidden; PressCancle follows
    /// the same order with false and ButtonEvent2.
    /// </summary>
    public void PressOK()
    {
        if (ClickButton != null)
        {
            ClickButton(true);
        }
        if (!string.IsNullOrEmpty(ButtonEvent1))
        {
            mUiMsgReceive._xmlDataParse.ParseLinkText(ButtonEvent1, string.Empty, false, 0, false);
        }
        if (Attach != null)
        {
            Attach.SetActive(false);
        }
        mContent.SetActive(false);
    }

    public void PressCancle()
    {
        if (ClickButton != null)
        {
            ClickButton(false);
        }
        if (!string.IsNullOrEmpty(ButtonEvent2))
        {
            mUiMsgReceive._xmlDataParse.ParseLinkText(ButtonEvent2, string.Empty, false, 0, false);
        }
        if (Attach != null)
        {
            Attach.SetActive(false);
        }
        mContent.SetActive(false);
    }

    /// <summary>
    /// Clearing the reference here keeps a later popup's buttons from toggling an attachment that
    /// belonged to an earlier one.
    /// </summary>
    void OnDisable()
    {
        if (Attach != null)
        {
            Attach.SetActive(false);
            Attach = null;
        }

    }
}
