/*
 * Drives one tab button in the list owned by a KaiFuHuoDong. SetButton parses
 * 'label_event_message[_count]', shows a badge count and shows the button in its unselected look.
 * Button_Click marks this index as selected across both of the owner's button dictionaries, then
 * either switches a local view or sends the event to the server. RefreshNum lowers the badge by
 * one.
 */
using UnityEngine;
using System.Collections.Generic;

public class KaiFuButton : MonoBehaviour
{
    public UISprite ButtonBG;
    public UILabel ButtonFont;
    public UILabel NumLabel;
    public GameObject NumBG;

    public KaiFuHuoDong mTarget;

    /// <summary>
    /// Stays -1 until SetButton assigns the index that is compared with the owner's SelectButton.
    /// </summary>
    public int mIndex = -1;
    public string ButtonName = string.Empty, ButtonMSG = string.Empty;
    public int mNum;

    void Awake()
    {
        ButtonBG.gameObject.SetActive(false);
        NumBG.SetActive(false);
        NumLabel.text = string.Empty;
    }

    /// <summary>
    /// A message with fewer than three '_' parts leaves the text and count unchanged, but the
    /// button is still shown with the given index. For 'Local' buttons, the count comes from
    /// LittleMap.mActivityNum when the window ID is in the enabled window list. Other buttons take
    /// it from an optional fourth part. Example: 'Gifts_evt_7_3' shows a badge of 3.
    /// </summary>
    public void SetButton(int index, string msg)
    {
        if (msg.Contains("_") && msg.Split('_').Length > 2)
        {
            ButtonFont.text = msg.Split('_')[0];
            ButtonName = msg.Split('_')[1];
            ButtonMSG = msg.Split('_')[2];
            if (ButtonName == "Local")
            {
                int window = 0;
                int.TryParse(ButtonMSG, out window);

                lock (Global.mInterClient.mEnable_Window)
                {
                    if (Global.mInterClient.mEnable_Window.ContainsKey("windownid"))
                    {
                        List<int> wnids = Global.mInterClient.mEnable_Window["windownid"] as List<int>;
                        for (int i = 0; i < wnids.Count; i++)
                        {
                            if (window == wnids[i] && LittleMap.mActivityNum.ContainsKey(window))
                            {
                                mNum = LittleMap.mActivityNum[window];
                                break;
                            }
                        }
                    }
                }
            }
            else if (msg.Split('_').Length > 3)
            {
                int.TryParse(msg.Split('_')[3], out mNum);
            }

            if (mNum > 0)
            {
                NumBG.SetActive(true);
                NumLabel.text = mNum.ToString();
            }
            else
            {
                NumBG.SetActive(false);
                NumLabel.text = string.Empty;
            }
        }
        mIndex = index;
        ButtonBG.spriteName = "zuoan_hei";
        ButtonBG.gameObject.SetActive(true);
    }

    public void Button_Click()
    {
        // A click on the button that is already selected does nothing.
        if (mIndex == mTarget.SelectButton) return;
        mTarget.SelectButton = mIndex;

        foreach (KaiFuButton Button in mTarget.AllButtons.Values)
        {
            if (Button.mIndex == mIndex)
            {
                Button.ButtonBG.spriteName = "zianniu";
            }
            else
            {
                Button.ButtonBG.spriteName = "zuoan_hei";
            }
        }

        foreach (KaiFuButton Button in mTarget.AllLocalButtons.Values)
        {
            if (Button.mIndex == mIndex)
            {
                Button.ButtonBG.spriteName = "zianniu";
            }
            else
            {
                Button.ButtonBG.spriteName = "zuoan_hei";
            }
        }
        // Local buttons switch content inside the owner, keyed by the button's text. All other
        // buttons send their event and message to the server.
        if (ButtonName == "Local")
        {
            mTarget.LocalButton_Click(ButtonFont.text);
        }
        else
        {
            Global.mInterClient.IconTalk(ButtonName, string.Empty, ButtonMSG);
        }
    }

    //刷新数量
    public void RefreshNum()
    {
        // Each call lowers the badge by one, and at 0 or below the badge is hidden.
        mNum--;
        if (mNum > 0)
        {
            NumBG.SetActive(true);
            NumLabel.text = mNum.ToString();
        }
        else
        {
            NumBG.SetActive(false);
            NumLabel.text = string.Empty;
        }
    }

    public void ButtonSound()
    {
        Global.OpenCloseSound();
    }
}
