/*
 * Fills an abnormal-login prompt from an UnusualTipParam and wires its confirm button. A
 * server-URL switch closes the prompt and opens the server selection window. Any other type
 * switches account through the Recieve component found in Awake, then destroys the prompt. Awake
 * must run before a click, because that component is looked up there.
 */
using System;
using AF.Net.Message;
using LogicManager;
using UnityEngine;
using AFEngine;

public class LoginUnusualTips : MonoBehaviour
{
    public UILabel TipLabel;
    public UIButton mButton;
    public GameObject LeftButton;
    public GameObject RightButton;

    private Recieve m_Recieve;

    private void Awake()
    {
        m_Recieve = GameObject.Find("AF_Recieve").GetComponent<Recieve>();
    }

    public void SetData(object param)
    {
        if (param != null)
        {
            // A non-null param that is not an UnusualTipParam throws InvalidCastException here.
            UnusualTipParam data = (UnusualTipParam)param;
            TipLabel.text = data.Tips;
            EventDelegate btnEvent = null;
            // The switch case shows both buttons side by side at x -120 and 120. Every other type
            // centres the left button at x 0 and hides the right one.
            if (data.Type == (uint) UnusualTipType.SWITCH_SERVER_URL)
            {
                //重新切换服务器Url
                btnEvent = new EventDelegate(this, "ShowSelectServer");
                LeftButton.SetActive(true);
                RightButton.SetActive(true);
                LeftButton.transform.localPosition = new Vector3(-120f, -50f, 0f);
                RightButton.transform.localPosition = new Vector3(120f, -50f, 0f);
            }
            else
            {
                btnEvent = new EventDelegate(this, "Sure_Click");
                LeftButton.SetActive(true);
                RightButton.SetActive(false);
                LeftButton.transform.localPosition = new Vector3(0f, -50f, 0f);
            }

            // The handler is attached to mButton, not to LeftButton or RightButton, which are only
            // shown, hidden and placed.
            EventDelegate.Add(mButton.onClick, btnEvent);
        }
    }

    void ShowSelectServer()
    {
        Close_Click();
        AFUIManager.GetInstance().Open("selectserver", null, null);
    }

    void Sure_Click()
    {
        m_Recieve.SwitchAccount();
        Close_Click();
    }

    public void Close_Click()
    {
        Destroy(this.gameObject);
    }

    //点击确定按钮，播放声音
    public void ButtonSound()
    {
        Global.OpenCloseSound();
    }
}
