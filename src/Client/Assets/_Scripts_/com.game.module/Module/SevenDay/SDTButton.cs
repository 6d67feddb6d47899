/*
 * Drives one button of a panel owned by a SevenDayTarget, in one of three modes chosen by the type
 * string. "LB" and "TB" buttons pass clicks to the target, which keeps the selected index. "Box"
 * buttons show a box whose state string sets its sprite and an animated light. SetDate must run
 * first, since it stores the target, index and content that ChangeLTBState and Button_Click read
 * later. The owner calls ChangeLTBState after a selection changes so each button repaints against
 * LButtonState or TButtonState, and a separate counter badge is driven through GetNum and
 * FreshNum.
 */
using UnityEngine;

public class SDTButton : MonoBehaviour
{
    public UISprite mSprite;
    public UISprite mBoxLight; 
    public UILabel mLabel;
    public UILabel mNumLabel;

    public GameObject mLock;
    public GameObject mTimeObj;

    public int mIndex;
    public int mID;
    public int BoxPoint;

    /// <summary>
    /// Set by SetDate for "LB" and by SetBoxState for "Box"; Button_Click will not act on a locked
    /// "LB" button, and a locked box shows a tip instead of claiming.
    /// </summary>
    bool Locked = false;

    string mType = string.Empty;

    public string mContent = "";
    /// <summary>
    /// Expected as "E", "D", "O" or another value; only "E" on an unlocked box lets Button_Click
    /// send the claim request.
    /// </summary>
    string BoxState = "D";

    int mNum = 0;

    int BoxTypeID = 0;
    int BoxLightState = 0;

    SevenDayTarget mTarget = null;

    /// <summary>
    /// Without a target the method returns before touching any widget, so the sprite stays as it
    /// was and later clicks do nothing.
    /// </summary>
    public void SetDate(int index, SevenDayTarget target, string type, string content, string state = "0")
    {
        mIndex = index;
        mTarget = target;
        mType = type;
        mContent = content;

        if (mTarget == null)
        {
            Debug.Log("mTarget = Null");
            return;
        }
        switch (type)
        {
            case "Box":
                // Box content is comma separated: points, then the item type id (only the part
                // before the first ';'), then the id sent on claim. For "120,5001;2,7", BoxPoint
                // is 120, BoxTypeID is 5001 and mID is 7. A missing field leaves the earlier
                // value.
                string[] str_PointTypeId = mContent.Split(',');
                if (str_PointTypeId.Length > 0)
                {
                    mLabel.text = str_PointTypeId[0];
                    int.TryParse(str_PointTypeId[0], out BoxPoint);
                    if (str_PointTypeId.Length > 1)
                    {
                        int.TryParse(str_PointTypeId[1].Split(';')[0], out BoxTypeID);
                        if (str_PointTypeId.Length > 2)
                        {
                            int.TryParse(str_PointTypeId[2], out mID);
                        }
                    }
                }

                SetBoxState(state);
                break;
            case "LB":
                switch (state)
                {
                    case "0":
                        Locked = true;
                        mLock.SetActive(true);
                        mLabel.color = Color.gray;
                        break;
                    case "1":
                        Locked = false;
                        mLock.SetActive(false);
                        mLabel.color = new Color(253f / 255f, 201f / 255f, 63f / 255f);
                        break;
                }

                // The first comma field holds two texts split by '/'. For "Day 2/Locked,x", an
                // unlocked button shows "Day 2" and a locked one shows "Locked".
                if (!string.IsNullOrEmpty(mContent) && mContent.Contains(",") && mContent.Contains("/"))
                {
                    string[] str_labels = mContent.Split(',')[0].Split('/');
                    if (str_labels.Length > 1)
                    {
                        if (Locked)
                        {
                            mLabel.text = str_labels[1];
                        }
                        else
                        {
                            mLabel.text = str_labels[0];
                        }
                    }
                }

                // An unlocked first button selects itself at once by clicking, so the panel opens
                // on index 0; a locked first button stays unselected.
                if (mIndex == 0)
                {
                    if (!Locked)
                    {
                        mSprite.spriteName = "zuoan_huang";
                        Button_Click();
                    }
                    else
                    {
                        mSprite.spriteName = "zuoan_hei";
                    }
                }
                else
                {
                    mSprite.spriteName = "zuoan_hei";
                }
                break;
            case "TB":
                // Content is "label;id"; with no ';' neither the label text nor mID is changed.
                if (!string.IsNullOrEmpty(mContent) && mContent.Contains(";") && mContent.Split(';').Length > 0)
                {
                    mLabel.text = mContent.Split(';')[0];
                    if (mContent.Split(';').Length > 1)
                    {
                        int.TryParse(mContent.Split(';')[1], out mID);
                    }
                }

                if (mIndex == 0)
                {
                    mSprite.spriteName = "shangan_hong";
                    Button_Click();
                }
                else
                {
                    mSprite.spriteName = "shangan_hei";
                }

                break;
        }
        mSprite.MakePixelPerfect();
    }

    public void SetBoxState(string state)
    {
        BoxState = state;
        // Cancelling first keeps a single repeating light animation even when "E" is set again.
        CancelInvoke("ShowBoxLight");
        switch (BoxState)
        {
            case "E":
                Locked = false;
                mSprite.spriteName = "baoxiang_b";
                mBoxLight.gameObject.SetActive(true);

                // At 0.15 seconds per frame, the six light frames make one cycle in about 0.9
                // seconds.
                InvokeRepeating("ShowBoxLight", 0f, 0.15f);
                break;
            case "D":
                Locked = true;
                mSprite.spriteName = "baoxiang_b";
                mBoxLight.gameObject.SetActive(false);
                break;
            case "O":
                Locked = true;
                mSprite.spriteName = "baoxiang_a";
                mBoxLight.gameObject.SetActive(false);
                break;
            // An unknown state hides the box sprite; the other cases do not show it again.
            default:
                Locked = true;
                mBoxLight.gameObject.SetActive(false);
                mSprite.gameObject.SetActive(false);
                break;
        }
        mSprite.MakePixelPerfect();
    }

    void ShowBoxLight()
    {
        // Frames run box1 to box5 and then box0, because the counter is raised before it wraps.
        BoxLightState++;
        if (BoxLightState > 5)
            BoxLightState = 0;
        mBoxLight.spriteName = "box" + BoxLightState.ToString();
    }

    public void ChangeLTBState()
    {
        if (mTarget != null)
        {
            switch (mType)
            {
                case "LB":
                    // Only the button whose index equals the target's current selection is
                    // highlighted; the others are dimmed.
                    if (mIndex == mTarget.LButtonState)
                    {
                        mSprite.spriteName = "zuoan_huang";
                    }
                    else
                    {
                        mSprite.spriteName = "zuoan_hei";
                    }
                    break;
                case "TB":
                    if (mIndex == mTarget.TButtonState)
                    {
                        mSprite.spriteName = "shangan_hong";
                    }
                    else
                    {
                        mSprite.spriteName = "shangan_hei";
                    }
                    break;
            }
            mSprite.MakePixelPerfect();
        }
    }

    public void GetNum(int num)
    {
        mNum = num;
        SetNumObj();
    }

    /// <summary>
    /// Lowers the badge count by the given amount, and the badge hides once the count reaches zero
    /// or below.
    /// </summary>
    public void FreshNum(int reduce)
    {
        mNum -= reduce;
        SetNumObj();
    }

    public void SetNumObj()
    {
        if (mNum > 0)
        {
            mTimeObj.SetActive(true);
            mNumLabel.text = mNum.ToString();
        }
        else
        {
            mNumLabel.text = string.Empty;
            mTimeObj.SetActive(false);
        }
    }

    public void Button_Click()
    {
        if (mTarget != null)
        {
            switch (mType)
            {
                case "LB":
                    if (!Locked)
                    {
                        mTarget.Click_LButton(this);
                    }
                    break;
                case "TB":
                    mTarget.Click_TButton(this);
                    break;
                // An unlocked box in state "E" sends its claim request with mID; any other box
                // shows a tip for its item type instead.
                case "Box":
                    if (!Locked && BoxState == "E")
                    {
                        Global.mInterClient.IconTalk("daygoals", "", mID.ToString());
                    }
                    else
                    {
                        ItemTipPanel.Instance.Init(null, BoxTypeID, "", true);
                    }
                    break;
            }
        }
    }

    public void ButtonSound()
    {
        Global.OpenCloseSound();
    }
}
