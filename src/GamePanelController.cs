/*
 * Drives two pieces of the in-game HUD. ExplanationBG lays out a resizable explanation frame: a
 * caller sets width and height and then calls Init, either directly or through ScaleHander once an
 * item texture arrives. Init sizes the background and places the corner, top, close-button and
 * icon children from the background's position, while Update spins a loading indicator until the
 * icon has a material and texture. GamePanelController decides and animates a red low-health
 * border each frame and refreshes a clock label about once a second. It also shows transaction,
 * JYL and mail icons in a shared grid, with 15-second auto-hide coroutines for the first two.
 */
using UnityEngine;
using AFEngine;
using InterMsg;
using System.Collections;

public class ExplanationBG : MonoBehaviour
{
    public UILabel Label;
    public int width;
    public int height;
    public UISprite BgSprite;
    public UISprite LTSprite;
    public UISprite RTSprite;
    public UISprite TSprite;
    public UISprite mBG;

    public Transform DownAnchor;
    public Transform RightAnchor;
    public GameObject DatePanel;
    public GameObject Panel;
    public GameObject mPanelObj;
    public UIPanel  MaskPanel;
    public GameObject littlePanel;

    public GameObject OutButton;

    public UITexture ItemIcon;
    public GameObject ItemLoading;
    public Shader Shader_ItemIcon;
    /// <summary>
    /// Accumulates time between spinner steps and is reset to zero each time the spinner advances.
    /// </summary>
    private float LoadingTime = 0;

    public int mTypeID = 0;

    public string IconUrl = string.Empty;

    public bool isPosHander = true;

    Vector3 v3;

    void Start()
    {
         
    }

    void Update()
    {
        // The spinner is handled only when both the icon and its loading object are assigned.
        // While the icon lacks a material or texture, every 0.01 s of accumulated time the spinner
        // is shown, turned by -8 degrees about z and moved onto the icon. Once both exist, it is
        // hidden.
        if (ItemIcon != null && ItemLoading != null)
        {
            if ((ItemIcon.material == null || ItemIcon.mainTexture == null))
            {
                // Time.deltaTime is divided by Time.timeScale so that the spin follows real frame
                // time rather than slowed or sped-up game time.
                LoadingTime += Time.deltaTime / Time.timeScale;
                if (LoadingTime >= 0.01f)
                {
                    if (!ItemLoading.activeSelf)
                    {
                        ItemLoading.SetActive(true);
                    }
                    LoadingTime = 0;
                    ItemLoading.transform.Rotate(new Vector3(0, 0, -8));
                    ItemLoading.transform.localPosition = ItemIcon.transform.localPosition; 
                }
            }
            else
            {
                ItemLoading.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Builds a fresh material from Shader_ItemIcon carrying the given texture and assigns it to
    /// the icon, which also stops the Update spinner. A null texture or a missing icon skips this,
    /// but Init runs in every case, so the frame layout is refreshed either way.
    /// </summary>
    public void ScaleHander(Texture2D des)
    {
        if (ItemIcon != null && des != null)
        {
            Material mat = new Material(Shader_ItemIcon);
            mat.mainTexture = (Texture)des;
            ItemIcon.material = mat;
            ItemIcon.gameObject.SetActive(true);
            ItemIcon.width = ItemIcon.height = 90;
        }
        Init();
    }

    public void Init()
	{
        // Everything is placed relative to BgSprite's local position, so that position, width and
        // height must be set before calling. Example with BgSprite at (0,0), width 400 and height
        // 300: mBG becomes 400x270, LTSprite sits at (0,0), RTSprite at (400,0), TSprite at
        // (200,0), the close button at (362,-38,-4) and the icon at (76,-131,-5).
        Transform mc = BgSprite.transform;
        BgSprite.width = width;
        BgSprite.height = height;
        mBG.width = width;
        mBG.height = (int)(height * 0.9f);

        LTSprite.transform.localPosition = new Vector3(mc.localPosition.x, mc.localPosition.y, 0);
        RTSprite.transform.localPosition = new Vector3(mc.localPosition.x + width, mc.localPosition.y, 0);
        TSprite.transform.localPosition = new Vector3(mc.localPosition.x + width / 2, mc.localPosition.y, 0);

        if (OutButton != null)
        {
            OutButton.transform.localPosition = new Vector3(RTSprite.transform.localPosition.x - 38, TSprite.transform.localPosition.y - 38, -4);
        }

        if (ItemIcon != null)
        {
            ItemIcon.transform.localPosition = new Vector3(LTSprite.transform.localPosition.x + 76, TSprite.transform.localPosition.y - 131, -5);
            ItemIcon.width = ItemIcon.height = 90;
        }

        if (MaskPanel != null)
        {
            // Only the clip height changes, to height * 0.85 - 45, so a 300-high frame clips to
            // 210; x, y and width keep their current values.
            MaskPanel.baseClipRegion = new Vector4(MaskPanel.baseClipRegion.x, MaskPanel.baseClipRegion.y, MaskPanel.baseClipRegion.z, height * 0.85f - 45);
        }

    }

    /// <summary>
    /// Horizontally, the frame's right edge is the sum of the parent offsets (mPanelObj when
    /// present, Panel and DatePanel), BgSprite.x, width and a fixed 183. Any overshoot past
    /// RightAnchor is subtracted from DatePanel.x, so that edge lands exactly on the anchor.
    /// </summary>
    void posHander()
    {
        //碰壁检查
        if (mPanelObj == null)
        {
            {
                if (BgSprite.transform.localPosition.x + width + Panel.transform.localPosition.x + DatePanel.transform.localPosition.x + 183 > RightAnchor.localPosition.x)
                {
                    float deltaX = BgSprite.transform.localPosition.x + width + Panel.transform.localPosition.x + DatePanel.transform.localPosition.x + 183 - RightAnchor.localPosition.x;

                    DatePanel.transform.localPosition = new Vector3(DatePanel.transform.localPosition.x - deltaX, DatePanel.transform.localPosition.y, DatePanel.transform.localPosition.z);
                }
            }
        }
        else
        {
            if (mPanelObj.transform.localPosition.x + BgSprite.transform.localPosition.x + width + Panel.transform.localPosition.x + DatePanel.transform.localPosition.x + 183 > RightAnchor.localPosition.x)
            {
                float deltaX = mPanelObj.transform.localPosition.x + BgSprite.transform.localPosition.x + width + Panel.transform.localPosition.x + DatePanel.transform.localPosition.x + 183 - RightAnchor.localPosition.x;

                DatePanel.transform.localPosition =
                    new Vector3(DatePanel.transform.localPosition.x - deltaX, DatePanel.transform.localPosition.y, DatePanel.transform.localPosition.z);
            }
        }

        if (littlePanel != null)
        {
            if ((BgSprite.transform.localPosition.y - height + littlePanel.transform.localPosition.y + Panel.transform.localPosition.y + DatePanel.transform.localPosition.y + mPanelObj.transform.localPosition.y < DownAnchor.localPosition.y))
            {
                // Vertically, the bottom edge is BgSprite.y minus height plus the parent offsets,
                // and the shift is measured against DownAnchor.y * 1.1. With a bottom edge of -500
                // and an anchor at -400, deltaY = -500 + 440 = -60, so the panel rises by 60 and
                // ends 40 above the anchor. The shift is applied to littlePanel if it exists,
                // otherwise to DatePanel.
                float deltaY = (BgSprite.transform.localPosition.y - height + Panel.transform.localPosition.y + littlePanel.transform.localPosition.y + DatePanel.transform.localPosition.y + mPanelObj.transform.localPosition.y - DownAnchor.localPosition.y * 1.1f);

                littlePanel.transform.localPosition =
                    new Vector3(littlePanel.transform.localPosition.x, littlePanel.transform.localPosition.y - deltaY, littlePanel.transform.localPosition.z);
            }
        }

        else if (mPanelObj != null)
        {
            if ((BgSprite.transform.localPosition.y - height + Panel.transform.localPosition.y + DatePanel.transform.localPosition.y + mPanelObj.transform.localPosition.y < DownAnchor.localPosition.y))
            {
                float deltaY = (BgSprite.transform.localPosition.y - height + Panel.transform.localPosition.y + DatePanel.transform.localPosition.y + mPanelObj.transform.localPosition.y - DownAnchor.localPosition.y * 1.1f);

                DatePanel.transform.localPosition =
                    new Vector3(DatePanel.transform.localPosition.x, DatePanel.transform.localPosition.y - deltaY, DatePanel.transform.localPosition.z);
            }
        }

        else if ((BgSprite.transform.localPosition.y - height + Panel.transform.localPosition.y + DatePanel.transform.localPosition.y < DownAnchor.localPosition.y))
        {
            float deltaY = (BgSprite.transform.localPosition.y - height + Panel.transform.localPosition.y + DatePanel.transform.localPosition.y - DownAnchor.localPosition.y * 1.1f);

            DatePanel.transform.localPosition =
                new Vector3(DatePanel.transform.localPosition.x, DatePanel.transform.localPosition.y - deltaY, DatePanel.transform.localPosition.z);
        }
    }
}
public class GamePanelController : MonoBehaviour
{
    public bool mIsShowTask = false;
    public GameObject Joystick;

    public AFAnchor rotaryAnchor;

    /// <summary>
    /// 经验界面
    /// </summary>
    public Transform expPanel;
    /// <summary>
    /// 转向按钮
    /// </summary>
    public RotaryContrillers _rotaryContrillers;
    public UIPanel mLessLifeWarnUIPanel = null;
    public UITexture mLessLifeWarnBgL, mLessLifeWarnBgR, mLessLifeWarnBgT, mLessLifeWarnBgB;
	public ExpController experiencePanel;

    public UILabel LocalTime;
    public UISprite batteryFull;
    public UISlider batteryBar;

    //交易Icon
    public GameObject mTransactionIcon;
    public GameObject mJYLIcon;
    public GameObject mEmailIcon;
    public UILabel mEmailCount;
    public UIGrid otherGrid;

    /// <summary>
    /// Direction of the warning fade: false while alpha rises toward 1, true while it falls toward
    /// 0.
    /// </summary>
    bool mChangeFlag = false;
    /// <summary>
    /// Fade rate in alpha per second, chosen by RedShine from the health ratio.
    /// </summary>
    float mSpeed = 0.0f;
    /// <summary>
    /// Seconds since the clock label was last refreshed.
    /// </summary>
    float timeTick = 0.0f;
    /// <summary>
    /// Static gate for the whole warning: RedShine does nothing while it is false. CloseRedShine
    /// clears it, and nothing in this class sets it to true.
    /// </summary>
    public static bool couldShow = false;

    [HideInInspector]
    public int lastHp = 0;
    private bool shine = false;
    /// <summary>
    /// Time the current warning has been animated. Once it passes shineTimeTotal (2 s), Update asks
    /// JudgeIfCouldShine again.
    /// </summary>
    private float shineTime = 0.0f;
    private float shineTimeTotal = 2.0f;
    /// <summary>
    /// True for 0.2 s after TellGetHurt. It lets a hit start the warning above the low-health
    /// threshold while a full-shield window is showing.
    /// </summary>
    private bool isGetHurt = false;

    /// <summary>
    /// Opens a 0.2-second hurt window that StopHurtState closes through Invoke. Calls that arrive
    /// while the window is open return early, so repeated hits do not extend it.
    /// </summary>
    public void TellGetHurt()
    {
        if (isGetHurt)
        {
            return;
        }

        isGetHurt = true;

        Invoke("StopHurtState",0.2f);
    }

    private void StopHurtState()
    {
        isGetHurt = false;
    }

    /// <summary>
    /// 在boss阶段结束后消失，不响应刷新
    /// </summary>
    public void CloseRedShine() 
    {
        // Resets every piece of warning state and hides it at once. Because shine becomes false,
        // Update re-evaluates on the next frame, but RedShine stays silent until couldShow is set
        // again.
        couldShow = false;//结束后恢复原状
        shineTime = 0.0f;
        shine = false;
        mLessLifeWarnUIPanel.alpha = 0.0f;
        mChangeFlag = false;
    }

    void Awake()
    {
        // Both normal login and successful country entry route to OnBackLogin, which closes the
        // JYL icon if it is showing.
        MsgDispatch.AddListener((uint)MSG.GAME_NORMAL_LOGIN, OnBackLogin);
        MsgDispatch.AddListener((uint)MSG.GAME_ENTER_COUNTRY_SUCESS, OnBackLogin);
    }

    /// <summary>
    /// 重登
    /// </summary>
    private void OnBackLogin(object param)
    {
        CloseJYLIcon();
    }

    /// <summary>
    /// Animates the border once JudgeIfCouldShine has set shine. The fade speeds up as health
    /// falls: at 15 of 100 HP the ratio is 0.15, so mSpeed is 1.5 and a full fade up or down takes
    /// about 0.67 s. When shine is false, the flag and alpha are reset so the next warning starts
    /// from transparent.
    /// </summary>
    void RedShine()
    {
        if (!couldShow)
        {
            return;
        }

        if (shine)//在时间范围内，一直显示
        {
            // shineTime advances only here, behind the couldShow gate, so Update's 2-second
            // re-check depends on this method running.
            shineTime += Time.deltaTime;

            if ((float)Global.mInterClient.mMainCharacter.mHp / (float)Global.mInterClient.mMainCharacter.mMaxHp <= 0.1f)
            {
                mSpeed = 2.0f;
            }
            else if ((float)Global.mInterClient.mMainCharacter.mHp / (float)Global.mInterClient.mMainCharacter.mMaxHp <= 0.2f)
            {
                mSpeed = 1.5f;
            }
            else
            {
                mSpeed = 1.0f;
            }

            // The four strips sit on the screen edges, using the right-top anchor as the
            // half-extent: left and right at plus or minus x, top and bottom at plus or minus y.
            // Left and right widths come from 2y+10 and top and bottom from 2x+10, so an anchor at
            // (640,360) gives 730 and 1290.
            mLessLifeWarnBgL.transform.localPosition = new Vector3(-(Global.mRTAnchor.transform.localPosition.x), 0, 0);
            mLessLifeWarnBgR.transform.localPosition = new Vector3((Global.mRTAnchor.transform.localPosition.x), 0, 0);

            mLessLifeWarnBgT.transform.localPosition = new Vector3(0, Global.mRTAnchor.transform.localPosition.y, 0);
            mLessLifeWarnBgB.transform.localPosition = new Vector3(0, -Global.mRTAnchor.transform.localPosition.y, 0);

            mLessLifeWarnBgR.width = mLessLifeWarnBgL.width = (int)((Global.mRTAnchor.transform.localPosition.y) * 2.0f) + 10;
            mLessLifeWarnBgB.width = mLessLifeWarnBgT.width = (int)((Global.mRTAnchor.transform.localPosition.x) * 2.0f) + 10;

            // Strip thickness scales with the UI camera's orthographic size, for example 125 at
            // size 1.
            mLessLifeWarnBgL.height = mLessLifeWarnBgB.height = mLessLifeWarnBgT.height = mLessLifeWarnBgR.height = (int)(125f * UICamera.mainCamera.orthographicSize);

            // Alpha ping-pongs: it climbs while mChangeFlag is false until it reaches 1, then
            // falls while the flag is true until it reaches 0, flipping the flag at each end.
            if (!mChangeFlag && mLessLifeWarnUIPanel.alpha < 1.0f)
            {
                mLessLifeWarnUIPanel.alpha += Time.deltaTime * mSpeed;
                if (mLessLifeWarnUIPanel.alpha >= 1.0f)
                {
                    mChangeFlag = true;
                }
            }
            else if (mChangeFlag && mLessLifeWarnUIPanel.alpha > 0.0f)
            {
                mLessLifeWarnUIPanel.alpha -= Time.deltaTime * mSpeed;
                if (mLessLifeWarnUIPanel.alpha <= 0.0f)
                {
                    mChangeFlag = false;
                }
            }
        }
        else
        {
            mChangeFlag = false;
            mLessLifeWarnUIPanel.alpha = 0.0f;
        }

    }

    

    /// <summary>
    /// Restores the warning panel's usual draw depth; JudgeIfCouldShine raises it to 200 whenever
    /// the warning starts.
    /// </summary>
    void OnDisable()
    {
        mLessLifeWarnUIPanel.depth = 40;
    }

    /// <summary>
    /// The warning starts when health is above zero and at most 30% of max (for example 30 of 100).
    /// Failing that, it starts when a full-shield window is showing, health dropped since the last
    /// call and TellGetHurt fired within the last 0.2 s; this second case also zeroes alpha. Both
    /// cases reset shineTime and lift the panel depth to 200, and in any other case shine is
    /// cleared. The panel object is then activated or deactivated to match.
    /// </summary>
    void JudgeIfCouldShine()
    {
        if ((Global.mInterClient != null) && (Global.mInterClient.mMainCharacter.mHp > 0)
            && (float)Global.mInterClient.mMainCharacter.mHp / (float)Global.mInterClient.mMainCharacter.mMaxHp <= 0.3f)
        {
            shineTime = 0.0f;
            mLessLifeWarnUIPanel.depth = 200;
            shine = true;
        }
        else if (Global.mInterClient != null && Global.mInterClient.mMainCharacter != null)
        {
            int lastHurt = lastHp - Global.mInterClient.mMainCharacter.mHp;

            if (AfWindowMgr.Instance.FullshieldShowing() && lastHurt > 0 && isGetHurt)
            {
                shineTime = 0.0f;
                mLessLifeWarnUIPanel.depth = 200;
                mLessLifeWarnUIPanel.alpha = 0.0f;
                shine = true;
            }
			else
			{
				shine = false;
			}
        }
        else 
        {
            shine = false;
        }

        // lastHp is refreshed on every call, so the next call measures damage taken since this
        // one.
        if (Global.mInterClient != null && Global.mInterClient.mMainCharacter != null)
        {
            lastHp = Global.mInterClient.mMainCharacter.mHp;
        }

        if (shine)
        {
            mLessLifeWarnUIPanel.gameObject.SetActive(true);
            return;
        }
        else
        {
            mLessLifeWarnUIPanel.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// While a warning runs, it is re-judged only after it has been animated for more than
    /// shineTimeTotal; with no warning, the check runs every frame.
    /// </summary>
    void Update()
    {
        if (shine)
        {
            if ( shineTime > shineTimeTotal)//在时间范围内，一直显示
            {
                JudgeIfCouldShine();
            }
        }
        else
        {
            JudgeIfCouldShine();
        }

        RedShine();

        timeTick += Time.deltaTime;
        // Refreshes the label roughly once per second as 12-hour time with a zero-padded minute:
        // 14:07 becomes "PM 2:07" and 9:03 becomes "AM 9:03".
        if (timeTick > 1.0f)
        {
            System.DateTime dt = System.DateTime.Now;
            string strMinute = dt.Minute > 9 ? dt.Minute.ToString() : "0" + dt.Minute;
            if (dt.Hour >= 12)
            {
                LocalTime.text = "PM " + (dt.Hour - 12) + ":" + strMinute;
            }
            else
            {
                LocalTime.text = "AM " + dt.Hour + ":" + strMinute;
            }
            timeTick = 0.0f;
        }
    }

    /// <summary>
    /// Sets the full-battery sprite and moves the bar to the given value, which the slider reads on
    /// a 0 to 1 scale.
    /// </summary>
    public void UpdateBattery(float battery)
    {
        batteryFull.spriteName = "dianliang";
        batteryBar.value = battery;
    }

    /// <summary>
    /// If the static JoyDir already matches the requested side, nothing happens. Otherwise
    /// ChangeJoyDir flips it, and isAnchorTran is cleared so UIJoystick re-reads its rest position
    /// on its next Update.
    /// </summary>
    public void ChangJoystaic(bool isJoyLeft)
    {
        if ((isJoyLeft==true&&RotaryContrillers.JoyDir == RotaryContrillers.Dir.Left) || 
            isJoyLeft==false&&RotaryContrillers.JoyDir == RotaryContrillers.Dir.Right)
            return;   
        _rotaryContrillers.ChangeJoyDir();
        Joystick.GetComponent<UIJoystick>().isAnchorTran = false;
    }

    /// <summary>
    /// 显示交易图标 15S后关闭
    /// </summary>
    public void ShowTransactionIcon()
    {
        mTransactionIcon.SetActive(true);
        otherGrid.Reposition();

        // Stopping the coroutine by name before starting it restarts the countdown, so showing the
        // icon again while it is visible gives it a fresh 15 s.
        StopCoroutine("DelayCloseTransactionIcon");
        StartCoroutine("DelayCloseTransactionIcon");
    }

    /// <summary>
    /// Waits 15 s, then hides the icon and re-lays out the grid.
    /// </summary>
    IEnumerator DelayCloseTransactionIcon()
    {
        yield return new WaitForSeconds(15f);

        mTransactionIcon.SetActive(false);
        otherGrid.Reposition();
    }

    /// <summary>
    /// 点击交易按钮
    /// </summary>
    public void OnTransactionClick()
    {
        // Accepting hands off to the trade-invite handler, then hides the icon and closes the gap
        // in the grid.
        Global.uiMsgReceive.OtherPlayerTradeInvite();
        mTransactionIcon.SetActive(false);
        otherGrid.Reposition();
    }

    /// <summary>
    /// 显示交易令Icon 15s后自动关闭
    /// </summary>
    public void ShowJYLIcon()
    {
        mJYLIcon.SetActive(true);
        otherGrid.Reposition();
        StopCoroutine("DelayCloseJYLIcon");
        StartCoroutine("DelayCloseJYLIcon");
    }

    /// <summary>
    /// If the icon is not clicked within 15 s, the fixed event link string is passed to
    /// ParseLinkText, JYLPanel's stored parameters are cleared and the icon is hidden.
    /// </summary>
    IEnumerator DelayCloseJYLIcon()
    {
        yield return new WaitForSeconds(15f);
        //发送不给邮件
        XmlDataParse.mInstance.ParseLinkText("event:clienttalk_cancel10112", string.Empty);
        
        JYLPanel.ClearParam();
        mJYLIcon.SetActive(false);
        otherGrid.Reposition();
    }

    /// <summary>
    /// Runs the same teardown as the timeout, triggered by the login messages. It is skipped when
    /// the icon is already hidden, so the link is not sent for an icon that is gone.
    /// </summary>
    private void CloseJYLIcon()
    {
        if (!mJYLIcon.activeSelf)
        {
            return;
        }

        //发送不给邮件
        XmlDataParse.mInstance.ParseLinkText("event:clienttalk_cancel10112", string.Empty);
        JYLPanel.ClearParam();
        mJYLIcon.SetActive(false);
    }
    /// <summary>
    /// 点击交易令
    /// </summary>
    public void OnJYLIconClick()
    {
        // Stopping the countdown first keeps the timeout from sending its link and clearing
        // JYLPanel's parameters after the panel has opened.
        StopCoroutine("DelayCloseJYLIcon");
        AFUIManager.GetInstance().Open("jylpanel");
        mJYLIcon.SetActive(false);
        otherGrid.Reposition();
    }

    /// <summary>
    /// 更新邮件tips
    /// </summary>
    public void UpdateEmailTips(int unreadEmailCount)
    {
        // The mail icon unlocks when the character has any reborn level, or otherwise when its
        // level is at least the value configured under this feature key; a missing key leaves it
        // locked. With a configured level of 20, level 19 without rebirth stays hidden, while
        // level 20 shows the icon when unreadEmailCount is above zero.
        bool isUnlock = false;
        if (DisplayGround.FunctionLevel.ContainsKey("邮件提示"))
        {
            int level = DisplayGround.FunctionLevel["邮件提示"];
            isUnlock = Global.mInterClient.mMainCharacter.mRebornLevel > 0 ? true : (Global.mInterClient.mMainCharacter.mLevel < level) ? false : true;
        }

        if (isUnlock && unreadEmailCount > 0)
        {
            mEmailIcon.SetActive(true);
        }
        else
        {
            mEmailIcon.SetActive(false);
        }
        // The count label is updated even when the icon is hidden.
        mEmailCount.text = unreadEmailCount.ToString();
        otherGrid.Reposition();
    }

    /// <summary>
    /// 打开邮件
    /// </summary>
    public void OpenEmail()
    {
        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("邮件", null, null));
    }

}
