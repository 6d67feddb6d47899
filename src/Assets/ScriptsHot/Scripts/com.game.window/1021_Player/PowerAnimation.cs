/*
 * Animates a number counting from an old value to a new one, then fades the whole panel out and
 * destroys the object. Init resets state, picks a step size and tick interval from the size of the
 * change, and starts a repeating UpAnim or DownAnim depending on the sign. Each tick updates the
 * labels and calls SetPos to lay them out in a row. When the count reaches the target it schedules
 * AlphaDown, which fades the panel out and then destroys it.
 */
using UnityEngine;

public class PowerAnimation : MonoBehaviour
{
    public UIPanel mMyPanel;
    public UILabel Label1;
    public UILabel Label2;
    public Transform mOffset;
    public UISprite mZhan;
    public UISprite mArrow;
    private int mOldAllce;
    private int mNewAllce;
    private int mDifference;
    /// <summary>
    /// Amount added to or removed from the displayed value on each tick; Init sets it.
    /// </summary>
    private int mChangeDif = 1;

    void Awake()
    {
        // The arrow stays hidden until Init has chosen its sprite.
        mArrow.gameObject.SetActive(false);
    }

    public void Init(int oldAllce, int newAllce)
    {
        // Cancelling every pending invoke first keeps a second Init from running two counters or a
        // half-finished fade at once.
        ReSetAll();
        mOldAllce = oldAllce;
        mNewAllce = newAllce;

        mDifference = newAllce - oldAllce;

        float timeLag = 0.0f;
        // Large changes use bigger steps so the count takes about 100 ticks. For example 1000 to
        // 1500 gives a difference of 500, a step of 5 every 0.01s; 100 to 150 gives a step of 1
        // every 0.02s, about 50 ticks.
        if (Mathf.Abs(mDifference) > 200)
        {
            timeLag = 0.01f;
            mChangeDif = Mathf.Abs(mDifference) / 100;
        }
        else
        {
            timeLag = 0.02f;
            mChangeDif = 1;
        }

        Global.AFDebug(mChangeDif + " / " + timeLag);


        // A zero difference takes the down branch and finishes on its first tick.
        if (mDifference > 0)
        {
            mArrow.spriteName = "tisheng";
            CancelInvoke("UpAnim");
            InvokeRepeating("UpAnim", 0.0f, timeLag);
        }
        else
        {
            mArrow.spriteName = "xiajiang";
            CancelInvoke("DownAnim");
            InvokeRepeating("DownAnim", 0.0f, timeLag);
        }
        mArrow.gameObject.SetActive(true);
    }

    void UpAnim()
    {
        mOldAllce += mChangeDif;
        // The value stops only once it passes the target, then it is set back to the target and
        // the fade starts after 1 second.
        if (mOldAllce > mNewAllce)
        {
            CancelInvoke("UpAnim");
            mOldAllce = mNewAllce;
            CancelInvoke("AlphaDown");
            InvokeRepeating("AlphaDown", 1.0f, 0.01f);
        }

        Label1.text = Mathf.Abs(mOldAllce).ToString();
        Label2.text = "+" + Mathf.Abs(mDifference);
        SetPos();
    }

    void DownAnim()
    {
        mOldAllce -= mChangeDif;
        if (mOldAllce < mNewAllce)
        {
            CancelInvoke("DownAnim");
            mOldAllce = mNewAllce;
            CancelInvoke("AlphaDown");
            InvokeRepeating("AlphaDown", 1.0f, 0.01f);
        }

        Label1.text = Mathf.Abs(mOldAllce).ToString();
        Label2.text = "-" + Mathf.Abs(mDifference);

        SetPos();
    }

    void AlphaDown()
    {
        // At 0.05 per 0.01s tick the fade takes about 20 ticks.
        mMyPanel.alpha -= 0.05f;
        if (mMyPanel.alpha <= 0.0f)
        {
            mMyPanel.alpha = 0.0f;
            CancelInvoke("AlphaDown");
            Destroy(gameObject);
        }
    }

    void SetPos()
    {
        // Layout needs printed sizes, so it waits until both labels have bitmap fonts.
        if (Label1.bitmapFont == null || Label2.bitmapFont == null)
            return;
        float lab2Pos = Label1.transform.localPosition.x + Label1.printedSize.x + 20f;
        // Label2 and the arrow only ever move right, keeping gaps of 20 and 8 behind the text in
        // front of them.
        if (lab2Pos > Label2.transform.localPosition.x)
        {
            Label2.transform.SetX(lab2Pos);
        }

        float arropPos = Label2.transform.localPosition.x + Label2.printedSize.x + 8f;
        if (arropPos > mArrow.transform.localPosition.x)
        {
            mArrow.transform.SetX(arropPos);
        }

        // Centers the row: an arrow at x 180 and 40 wide gives 200, half is 100, so the offset is
        // set to -80.
        float proportionWidth = mArrow.transform.localPosition.x + mArrow.width / 2f;
        float half = proportionWidth / 2f;

        mOffset.SetX(20f - half);
    }

    void ReSetAll()
    {
        CancelInvoke("UpAnim");
        CancelInvoke("DownAnim");
        CancelInvoke("AlphaDown");
        mOldAllce = mNewAllce = mDifference = 0;
        Label1.text = Label2.text = string.Empty;
        mMyPanel.alpha = 1.0f;
    }

}
