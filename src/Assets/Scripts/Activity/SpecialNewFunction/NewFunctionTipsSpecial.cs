/*
 * Full-screen tip shown when the wings, medal or mount feature is opened; the name arrives through
 * AFUIInit. Init sets the title sprite, starts loading a frame animation or shows the medal, sizes
 * the collider to twice the screen in each axis and makes mTips pulse in size. Update fades the
 * panel in, spins the loading indicator and bobs the medal, while a coroutine steps the animation
 * frames every 0.12 s. DestroyTheEnd releases both animations, closes the UI through AFUIManager
 * and posts a chat message. Entering a map destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewFunctionTipsSpecial : AFEngine.AFUI
{
    public static NewFunctionTipsSpecial Instance;
    public UISprite mName;
    public tk2dSprite mMountSprite;
    public tk2dSprite mWing2D;
    public UISprite mMedal;
    public GameObject mTips;
    public BoxCollider mCollider;
    public Transform mLoading;
    public UISprite[] mWingSprites;

    private UIPanel mPanel;
    private bool isBeginToShow = false;
    private string mTargetName;
    private UIMsgReceive mUiMsgReceive;
    private InterSource.NetLoaderAnimation mLoader;
    private InterSource.DisplayAnim mAnim;

    /// <summary>
    /// mFrame starts at 1, so the first cycle begins on frame 1; after the wrap it runs from 0 (0–3
    /// for wings, 0–5 for mount).
    /// </summary>
    private int mFrame = 1;
    private float mGap = 0.12f;
    private const int SHAKE_OFFSET = 10;
    private const float SHAKE_SPEED = 0.5f;
    /// <summary>
    /// mSp_time is the elapsed time with timeScale divided out and mTick is the time of the next
    /// frame step; both start at 0.
    /// </summary>
    private float mSp_time;
    private float mTick;

    public override void AFUIInit(object param)
    {
        Init((string)param);      
    }

    void OnEnable()
    {
        AFEngine.MsgDispatch.AddListener(AFEngine.MsgID.ID_S2C_MapEnterBegin, OnMapEnter);
    }

    void OnDisable()
    {
        AFEngine.MsgDispatch.RemoveListener(AFEngine.MsgID.ID_S2C_MapEnterBegin, OnMapEnter);
    }

    void OnMapEnter(object param)
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// The pulsing tween started in Init is stopped explicitly here.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
        iTween.Stop(mTips);
    }

    private float mOldY;
    private bool isUp;
    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The panel starts fully transparent; Update raises alpha by deltaTime each frame once
    /// isBeginToShow is set, giving about a one-second fade in.
    /// </summary>
    void Start()
    {
        mPanel = this.GetComponent<UIPanel>();
        mPanel.alpha = 0;
        isUp = true;
    }

    /// <summary>
    /// If the "UI" object has no UIMsgReceive, the method returns before isBeginToShow is set, so
    /// the panel stays at alpha 0 and never fades in. An active dialog controller triggers the
    /// NewDialogSpecialMouseUpBegin message before the tip is shown.
    /// </summary>
    public void Init(string _name)
    {
        mTargetName = _name;
        mLoader = DisplayMap.mAnimLoader;
        mCollider.size = new Vector3(Screen.width * 2, Screen.height * 2, 1);
        SetTargetName();
        SetTargetImage();
        mUiMsgReceive = GameObject.Find("UI").GetComponent<UIMsgReceive>();
        if (mUiMsgReceive == null)
        {
            return;
        }
        if (mUiMsgReceive._dialogController.gameObject.activeSelf    ||    mUiMsgReceive._NewDialogControllerSpecial.gameObject.activeSelf)
        {
            AFEngine.MsgDispatch.SendMsg(AFEngine.MsgID.ID_C2S_NewDialogSpecialMouseUpBegin);
        }
        isBeginToShow = true;
        iTween.ScaleTo(mTips, iTween.Hash("scale", new Vector3(1.1f,1.1f, 1), "time", 0.5f, "islocal", true, "EaseType", iTween.EaseType.linear, "LoopType", iTween.LoopType.pingPong));
    }

    /// <summary>
    /// Both animations are released whichever one was loaded. If a task is in progress, fetching
    /// the task starts again before the UI closes.
    /// </summary>
    public void DestroyTheEnd()
    {
        if (DisplayMap.mIsDoingTask)
        {
            mUiMsgReceive._xmlDataParse.StartToGetTask("");
        }
        mLoader.DestroyedAnim("mount/" + 1);
        mLoader.DestroyedAnim("in/" + 310001);
        AFUIManager.GetInstance().Close("newfunctiontipsspecial");
        mUiMsgReceive._ChatMessage.GetNewFunctionItemMessage(mTargetName);
        DisplayEffectLaunchedMount.PlayMountEffect(Global.mInterClient.mMainCharacter.mID);
    }

    void Update()
    {
        if (mLoading.gameObject.activeSelf)
        {
            mLoading.Rotate(new Vector3(0, 0, -8));
        }

        if (isBeginToShow && mPanel.alpha < 1)
        {
            mPanel.alpha += Time.deltaTime;
        }

        // Only the medal moves every frame; the wing and mount images are driven by their
        // coroutines.
        switch (mTargetName)
        {
            case "勋章":
                Vector3 pos = mMedal.gameObject.transform.localPosition;
                pos = ChangePos(pos);
                mMedal.gameObject.transform.localPosition = pos;
                break;
        }
    }

    /// <summary>
    /// Moves 0.5 units per frame between mOldY − 10 and mOldY + 10, reversing at each limit. The
    /// speed is tied to frame rate rather than to time.
    /// </summary>
    Vector3 ChangePos(Vector3 pos)
    {
        if (isUp)
        {
            pos.y += 0.5f;
            if (pos.y >= mOldY + SHAKE_OFFSET)
            {
                isUp = false;
            }

        }
        else
        {
            pos.y -= 0.5f;
            if (pos.y <= mOldY - SHAKE_OFFSET)
            {
                isUp = true;
            }
        }
        return pos;
    }

    void SetTargetName()
    {
        switch (mTargetName)
        {
            case "翅膀":
                mName.spriteName = "chibang";
                break;
            case "勋章":
                mName.spriteName = "xunzhang";
                break;
            case "坐骑":
                mName.spriteName = "zuoqi";
                break;
            
        }
        mName.MakePixelPerfect();
    }
    /// <summary>
    /// The wing and mount cases show the loading spinner until the first frame of the loaded
    /// animation is drawn; the medal case records its start y for ChangePos.
    /// </summary>
    void SetTargetImage()
    {
        switch (mTargetName)
        {
            case "翅膀":
                mLoading.gameObject.SetActive(true);
                string action2 = "in/" + 310001;
                mAnim = mLoader.LoadAnim(action2, false, false);
                mWing2D.transform.localScale = new Vector3(120f, 120, 1);
                StartCoroutine(UpdateWing());
                break;
            case "勋章":
                mMedal.gameObject.SetActive(true);
                mOldY = mMedal.gameObject.transform.localPosition.y;
                break;
            case "坐骑":
                mLoading.gameObject.SetActive(true);
                string action1 = "mount/" + 1;
                mAnim = mLoader.LoadAnim(action1, false, false);
                mMountSprite.transform.localScale = new Vector3(120f, 120, 1);
                StartCoroutine(UpdateMount());
                break;
        }
    }

    /// <summary>
    /// Both coroutines loop until this object is destroyed, which also stops them.
    /// </summary>
    IEnumerator UpdateMount()
    {
        while (true)
        {
            drawMount();
            yield return null;
        }
    }

    IEnumerator UpdateWing()
    {
        while (true)
        {
            DrawWing();
            yield return null;
        }
    }
    /// <summary>
    /// The while loop catches up on skipped steps: a 0.3 s frame advances two or three animation
    /// frames at the 0.12 s gap. The spinner is hidden when the sprite's collection first differs
    /// from the loaded data, which happens once the animation becomes available.
    /// </summary>
    void DrawWing()
    {
        mSp_time += Time.deltaTime / Time.timeScale;
        while (mTick < mSp_time)
        {
            if (mAnim != null)
            {
                tk2dSpriteCollectionData spriteData = mAnim.GetGameObject();
                if (spriteData != null)
                {
                    if (mWing2D.Collection != spriteData)
                    {
                        mLoading.gameObject.SetActive(false);
                    }
                    mWing2D.SetSprite(spriteData, mFrame.ToString());
                    mWing2D.gameObject.transform.localPosition = new Vector3(55, -57, -0.002f);
                    mFrame++;
                    if (mFrame > 3)
                    {
                        mFrame = 0;
                    }
                }
                spriteData = null;
            }
            mTick += mGap;
        }
    }

    void drawMount()
    {
        mSp_time += Time.deltaTime / Time.timeScale;
        while (mTick < mSp_time)
        {
            if (mAnim != null)
            {
                tk2dSpriteCollectionData spriteData = mAnim.GetGameObject();
                if (spriteData != null)
                {
                    if (mMountSprite.Collection != spriteData)
                    {
                        mLoading.gameObject.SetActive(false);
                    }
                    mMountSprite.SetSprite(spriteData, mFrame.ToString());
                    // The offset expression reduces to _px and _py, so each frame is placed at (55
                    // + px, −57 + py) using its own per-frame offset.
                    int _px = mAnim.mVDD.getPX(mFrame);
                    int _py = mAnim.mVDD.getPy(mFrame);
                    int x = 24 - (24 - _px);
                    int y = 16 - (16 - _py);
                    mMountSprite.gameObject.transform.localPosition = new Vector3 ((55 + x), (-57 + y), -0.002f);
                    mFrame++;
                    if (mFrame > 5)
                    {
                        mFrame = 0;
                    }
                }
                spriteData = null;
            }
            mTick += mGap;
        }
    }
}
