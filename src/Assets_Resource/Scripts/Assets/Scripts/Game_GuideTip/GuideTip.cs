/*
 * Runs a tutorial pointer: a panel placed over a target UI element, shown with a fade-in, three
 * looping ring pulses and a bobbing arrow. A click on its background hides it and forwards a
 * stored method name and optional argument to a target through SendMessage. InitType picks a guide
 * category; except for "more", it first points at the top-left avatar, whose callback
 * LeftTop_Click shows the bottom button bar and, 0.6 s later, SelectMainButton points at that
 * category's button. That button's callback checks the player's level, then opens a menu window or
 * calls CloseGuide, which reports the category to the server, clears the static Instance and
 * destroys the object. All animation runs on string-named Invoke timers and NGUI tweens, which
 * HideGuide cancels before each new step.
 */
using UnityEngine;
using System.Collections.Generic;
using AFEngine;
using InterMsg;

public class GuideTip : MonoBehaviour
{
    public UISprite BG;
    public GameObject mArrowTran;
    public GameObject mTipLabelObj;
    public UILabel mTipLabel;
    public UISprite mArrow;
    /// <summary>
    /// Set from InitType's param; when nonzero it is appended as "_id" to the name CloseGuide sends
    /// to the server and is passed as guideId when the bag opens.
    /// </summary>
    public int UseItemID = 0;
    /// <summary>
    /// Selects one of four arrow placements in SetArrowPos (0 to 3); any other value leaves the
    /// arrow where ReSetArrow put it.
    /// </summary>
    public int mArrowDirect = 0;

    /// <summary>
    /// Entries 0 to 2 are the looping pulse rings and entry 3 is the click-feedback ring, so the
    /// list needs at least four sprites or Awake throws.
    /// </summary>
    public List<UISprite> mAllRounds = new List<UISprite>();
    public static GuideTip Instance;

    private UIPanel SelfPanel;
    //箭头
    private float ArrowDistance = 55;
    /// <summary>
    /// Direction flags for MovemArrow's bob; they keep their values between guides, and between the
    /// bounds the last direction continues.
    /// </summary>
    private bool MoveUp = false;
    private bool MoveDown = false;
    /// <summary>
    /// When non-empty at CloseGuide, this is dispatched as a message payload after the guide object
    /// has been queued for destruction.
    /// </summary>
    public static string DelayNewFunctionParam = "";

    //点击以后调用的方法
    private GameObject mTarget;
    /// <summary>
    /// Stored with mTarget and CallBackParam by ShowGuide and used once by Kuang_Click; CloseGuide
    /// clears all three.
    /// </summary>
    private string CallBackMethod = "";
    private object CallBackParam = null;

    //新手引导分类
    public string mType = "";

    //圈圈动画
    private float Roundalphadrua0 = 1.1f;
    /// <summary>
    /// Tween durations in seconds for rings 0 to 2; the longest, 1.3, matches the delay
    /// PlayRoundAnim2 uses before restarting the ring cycle.
    /// </summary>
    private float Roundalphadrua1 = 1.2f;
    private float Roundalphadrua2 = 1.3f;
    private float Roundscaledrua0 = 1.1f;
    private float Roundscaledrua1 = 1.2f;
    private float Roundscaledrua2 = 1.3f;

    private static Dictionary<string, int> pm = null;

    void Awake()
    {
        // The static Instance stays set until CloseGuide nulls it, so other code can reach the
        // live guide.
        Instance = this;
        mTipLabelObj.SetActive(false);
        SelfPanel = this.GetComponent<UIPanel>();
        //宽高设定
        if (Global.mRTAnchor != null)
        {
            // The background is sized to four times the anchor's local offset, so an anchor at
            // (320, 180) gives a 1280 by 720 background.
            BG.width = (int)Global.mRTAnchor.transform.localPosition.x * 4;
            BG.height = (int)Global.mRTAnchor.transform.localPosition.y * 4;
        }
        // The click ring and the arrow get fixed depths, placing the arrow above the click ring.
        mAllRounds[3].depth = 5;
        mArrow.depth = 6;
    }

    //统一初始化 type代表类型 param代表特殊参数
    public void InitType(string type, string param = "")
    {
        // Stops every timer and tween from an earlier guide before a new type starts.
        HideGuide();
        mType = type;
        if (!string.IsNullOrEmpty(param) )
        {
            // An unparsable param leaves UseItemID at 0; an empty one keeps the previous value.
            int.TryParse(param, out UseItemID);
        }
        if (!mType.Equals("more"))
        {
            // Arrow direction 1 places the arrow below the avatar; its callback is this
            // component's own LeftTop_Click.
            ShowGuide(LeftTopController.Instance.GuideBG, "kuang", 280, 100, 1, gameObject, "LeftTop_Click", null,"点击头像",99);
        }
        else
        {
            SelectMainButton();
        }
    }
    //直接显示引导信息
    public void ShowGuide(Transform parent, string spiritname, int width, int height, int arrowdirect, GameObject target = null, string method = "", object param = null,string tip = "", int depth = 99, int sortlayer = 0, bool needCollider = true)
    {
        // A missing target closes the guide as not completed, so the server hears of it only when
        // UseItemID is nonzero.
        if (parent == null)
        {
            Debug.Log("Null_Transform");
            CloseGuide();
            return;
        }
        this.transform.position = parent.position;
        ShowGuide(parent.position, spiritname, width, height, arrowdirect, target, method, param,tip, depth, sortlayer, needCollider);
    }
    //直接显示引导信息
    public void ShowGuide(Vector3 parentPosition, string spiritname, int width, int height, int arrowdirect, GameObject target = null, string method = "", object param = null, string tip = "",int depth = 99, int sortlayer = 0, bool needCollider = true)
    {
        this.transform.position = parentPosition;
        mTarget = target;
        CallBackMethod = method;
        CallBackParam = param;
        mArrowDirect = arrowdirect;
        SelfPanel.depth = depth;
        SelfPanel.sortingOrder = sortlayer;
        // With needCollider false the background's BoxCollider is off, so the background takes no
        // clicks.
        if (needCollider)
        {
            BG.GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            BG.GetComponent<BoxCollider>().enabled = false;
        }
        //显示提示文字
        if (tip.Contains("点击开始主线任务"))
        {
            mTipLabelObj.SetActive(true);
        }
        //新增需求  自动释放按钮加文字提示
        else if (tip.Contains("点击后开启自动释放"))
        {
            mTipLabel.text = tip;
            mTipLabelObj.SetActive(true);

            mTipLabelObj.transform.localPosition = new Vector3(-400, 4);
        }
        StartAllAnim();
    }

    //点击黑色背景 会按照监听事件直接执行
    public void Kuang_Click()
    {
        // Hiding first stops the animations before the callback may open a window or destroy this
        // object.
        HideGuide();
        if (mTarget != null && !string.IsNullOrEmpty(CallBackMethod))
        {
            if (CallBackParam != null)
            {
                // SendMessage also reaches private methods, which is how the private Open* methods
                // and LeftTop_Click are called; DontRequireReceiver makes a missing method a
                // silent no-op.
                mTarget.SendMessage(CallBackMethod, CallBackParam, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                mTarget.SendMessage(CallBackMethod, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    #region Anim
    private void StartAllAnim()
    {
        MainPanelSlowShow();
        StartRoundAnim();
        // The arrow is positioned before its bob starts, so the bob begins from the new placement.
        SetArrowPos();
        StartArrowAnim();
    }

    //美好的loading界面
    private void MainPanelSlowShow()
    {
        CancelInvoke("ShowMainPanel");
        SelfPanel.alpha = 0.01f;
        // Alpha climbs 0.02 per tick from 0.01, so about 50 ticks reach 1.0, where the timer
        // cancels itself.
        InvokeRepeating("ShowMainPanel", 0.0f, 0.01f);
    }
    private void ShowMainPanel()
    {
        if (SelfPanel.alpha < 1.0f)
        {
            SelfPanel.alpha += 0.02f;
        }
        else
        {
            SelfPanel.alpha = 1.0f;
            CancelInvoke("ShowMainPanel");
        }
    }
    #endregion
    #region round
    private void StartRoundAnim()
    {
        CancelInvoke("ShowRound0");
        CancelInvoke("ShowRound1");
        CancelInvoke("ShowRound2");
        // The three rings start 0.01 s apart so their pulses are staggered.
        Invoke("ShowRound0", 0.0f);
        Invoke("ShowRound1", 0.01f);
        Invoke("ShowRound2", 0.02f);
    }
    private void ShowRound0()
    {

        mAllRounds[0].alpha = 0.0f;
        // Each ring starts invisible at its own small scale (0.2, 0.45, 0.75) before fading in and
        // then expanding.
        mAllRounds[0].transform.localScale = new Vector3(0.2f, 0.2f, 1.0f);
        mAllRounds[0].gameObject.SetActive(true);
        CancelInvoke("RoundAlphaUp0");
        InvokeRepeating("RoundAlphaUp0", 0.0f, 0.01f);
    }
    private void ShowRound1()
    {
        mAllRounds[1].alpha = 0.0f;
        mAllRounds[1].transform.localScale = new Vector3(0.45f, 0.45f, 1.0f);
        mAllRounds[1].gameObject.SetActive(true);
        CancelInvoke("RoundAlphaUp1");
        InvokeRepeating("RoundAlphaUp1", 0.0f, 0.01f);
    }
    private void ShowRound2()
    {
        mAllRounds[2].alpha = 0.0f;
        mAllRounds[2].transform.localScale = new Vector3(0.75f, 0.75f, 1.0f);
        mAllRounds[2].gameObject.SetActive(true);
        CancelInvoke("RoundAlphaUp2");
        InvokeRepeating("RoundAlphaUp2", 0.0f, 0.01f);
    }
    private void RoundAlphaUp0()
    {
        float alpha = 0.4f;
        // Ring 0 gains 0.04 alpha per tick, reaching 0.4 in about 10 ticks; ring 1 needs about 17
        // ticks to reach 0.5 and ring 2 about 50 to reach 1.0. The value is then clamped and the
        // fade-out/grow tween begins.
        if (mAllRounds[0].alpha < alpha)
        {
            mAllRounds[0].alpha += 0.04f;
        }
        else
        {
            mAllRounds[0].alpha = alpha;
            CancelInvoke("RoundAlphaUp0");
            PlayRoundAnim0(alpha);
        }
    }
    private void RoundAlphaUp1()
    {
        float alpha = 0.5f;
        if (mAllRounds[1].alpha < alpha)
        {
            mAllRounds[1].alpha += 0.03f;
        }
        else
        {
            mAllRounds[1].alpha = alpha;
            CancelInvoke("RoundAlphaUp1");
            PlayRoundAnim1(alpha);
        }
    }
    private void RoundAlphaUp2()
    {
        float alpha = 1.0f;
        if (mAllRounds[2].alpha < alpha)
        {
            mAllRounds[2].alpha += 0.02f;
        }
        else
        {
            mAllRounds[2].alpha = alpha;
            CancelInvoke("RoundAlphaUp2");
            PlayRoundAnim2(alpha);
        }
    }

    private void PlayRoundAnim0(float beginalpha)
    {
        mAllRounds[0].alpha = beginalpha;
        TweenAlpha tWeenAlpha = TweenAlpha.Begin(mAllRounds[0].gameObject, Roundalphadrua0, 0);
        // From is forced to the fade-in peak, so the tween runs from that peak down to 0 over the
        // ring's duration.
        tWeenAlpha.from = beginalpha;
        tWeenAlpha.to = 0;
        tWeenAlpha.style = UITweener.Style.Once;

        Vector3 endscale = new Vector3(0.95f, 0.95f, 1.0f);
        // Ring 0 grows from 0.2 to 0.95 while it fades, ring 1 from 0.45 to 1 and ring 2 from 0.75
        // to 1.05, so each ring expands outward as it vanishes.
        TweenScale tWeenScale = TweenScale.Begin(mAllRounds[0].gameObject, Roundscaledrua0, endscale);
        tWeenScale.from = new Vector3(0.2f, 0.2f, 1.0f);
        tWeenScale.to = endscale;
        tWeenScale.delay = 0;
        tWeenScale.style = UITweener.Style.Once;
    }
    private void PlayRoundAnim1(float beginalpha)
    {
        mAllRounds[1].alpha = beginalpha;
        TweenAlpha tWeenAlpha = TweenAlpha.Begin(mAllRounds[1].gameObject, Roundalphadrua1, 0);
        tWeenAlpha.from = beginalpha;
        tWeenAlpha.to = 0;
        tWeenAlpha.style = UITweener.Style.Once;

        Vector3 endscale = new Vector3(1, 1, 1.0f);
        TweenScale tWeenScale = TweenScale.Begin(mAllRounds[1].gameObject, Roundscaledrua1, endscale);
        tWeenScale.from = new Vector3(0.45f, 0.45f, 1.0f);
        tWeenScale.to = endscale;
        tWeenScale.delay = 0.01f;
        tWeenScale.style = UITweener.Style.Once;
    }
    private void PlayRoundAnim2(float beginalpha)
    {
        mAllRounds[2].alpha = beginalpha;
        TweenAlpha tWeenAlpha = TweenAlpha.Begin(mAllRounds[2].gameObject, Roundalphadrua2, 0);
        tWeenAlpha.from = beginalpha;
        tWeenAlpha.to = 0;
        tWeenAlpha.style = UITweener.Style.Once;

        Vector3 endscale = new Vector3(1.05f, 1.05f, 1.0f);
        TweenScale tWeenScale = TweenScale.Begin(mAllRounds[2].gameObject, Roundscaledrua2, endscale);
        tWeenScale.from = new Vector3(0.75f, 0.75f, 1.0f);
        tWeenScale.to = endscale;
        tWeenScale.delay = 0.02f;
        tWeenScale.style = UITweener.Style.Once;

        CancelInvoke("AllRoundAnimFinised");
        // Only ring 2 schedules the restart; 1.3 s after its fade-in ends the whole ring cycle
        // resets and runs again, looping until HideGuide.
        Invoke("AllRoundAnimFinised", 1.3f);
    }


    /// <summary>
    /// Click feedback: ring 3 appears at 2.4 times size, shrinks to 1 over 0.5 s, then Finish hides
    /// it.
    /// </summary>
    public void BG_Click()
    {
        mAllRounds[3].gameObject.SetActive(true);
        Vector3 beginscale = new Vector3(2.4f, 2.4f, 1.0f);
        Vector3 endscale = new Vector3(1, 1, 1.0f);
        mAllRounds[3].transform.localScale = beginscale;
        TweenScale tWeenScale = TweenScale.Begin(mAllRounds[3].gameObject, 0.5f, endscale);
        tWeenScale.from = beginscale;
        tWeenScale.to = endscale;
        tWeenScale.delay = 0.0f;
        tWeenScale.style = UITweener.Style.Once;
        EventDelegate ed = new EventDelegate(this, "Finish");
        EventDelegate.Add(tWeenScale.onFinished, ed);
    }

    private void Finish()
    {
        mAllRounds[3].gameObject.SetActive(false);
    }

    private void AllRoundAnimFinised()
    {
        ReSetAllRound();
        StartRoundAnim();
    }
    /// <summary>
    /// Cancels every pending ring timer and removes the rings' tween components so old tweens stop
    /// driving alpha and scale; only rings 0 to 2 are touched.
    /// </summary>
    private void ReSetAllRound()
    {
        CancelInvoke("ShowRound0");
        CancelInvoke("ShowRound1");
        CancelInvoke("ShowRound2");
        CancelInvoke("RoundAlphaUp0");
        CancelInvoke("RoundAlphaUp1");
        CancelInvoke("RoundAlphaUp2");
        CancelInvoke("AllRoundAnimFinised");
        for (int i = 0; i < 3; i++)
        {
            TweenAlpha tWeenAlpha = mAllRounds[i].GetComponent<TweenAlpha>();
            if (tWeenAlpha != null)
            {
                Destroy(tWeenAlpha);
            }
            TweenScale tweenScale = mAllRounds[i].GetComponent<TweenScale>();
            if (tweenScale != null)
            {
                Destroy(tweenScale);
            }
            mAllRounds[i].gameObject.SetActive(false);
        }
    }
    #endregion
    #region arrow
    private void SetArrowPos()
    {
        // Case 0 puts the arrow 55 units above the target, 1 below, 2 to the left and 3 to the
        // right, each with its own rotation; SelectMainButton mostly uses 3, giving (55, 0).
        switch (mArrowDirect)
        {
            case 0:
                mArrowTran.transform.eulerAngles = new Vector3(0, 0);
                mArrowTran.transform.localPosition = new Vector3(0, ArrowDistance);
                break;
            case 1:
                mArrowTran.transform.eulerAngles = new Vector3(0, 180, -180);
                mArrowTran.transform.localPosition = new Vector3(0, -ArrowDistance);
                break;
            case 2:
                mArrowTran.transform.eulerAngles = new Vector3(180, 0, 90);
                mArrowTran.transform.localPosition = new Vector3(-ArrowDistance, 0);
                break;
            case 3:
                mArrowTran.transform.eulerAngles = new Vector3(0, 0, -90);
                mArrowTran.transform.localPosition = new Vector3(ArrowDistance, 0);
                break;
        }
    }
    private void StartArrowAnim()
    {
        CancelInvoke("MovemArrow");
        InvokeRepeating("MovemArrow", 0, 0.01f);
    }
    private void MovemArrow()
    {
        // The arrow bobs between local y 0 and 30 at 0.75 per tick, so each leg takes 40 ticks.
        if (mArrow.transform.localPosition.y <= 0.0f)
        {
            MoveDown = false;
            MoveUp = true;
        }
        else if (mArrow.transform.localPosition.y >= 30.0f)
        {
            MoveUp = false;
            MoveDown = true;
        }

        if (MoveUp)
        {
            mArrow.transform.localPosition += new Vector3(0.0f, 0.75f);
        }
        if (MoveDown)
        {
            mArrow.transform.localPosition -= new Vector3(0.0f, 0.75f);
        }
    }
    private void ReSetArrow()
    {
        CancelInvoke("MovemArrow");
        // Restores the case-0 placement and turns the arrow sprite to 90 degrees on z.
        mArrowTran.transform.eulerAngles = new Vector3(0, 0);
        mArrowTran.transform.localPosition = new Vector3(0, ArrowDistance);
        mArrow.transform.eulerAngles = new Vector3(0, 0, 90);
    }
    #endregion


    //关闭引导
    private void HideGuide()
    {
        CancelInvoke("ShowMainPanel");
        CancelInvoke("MovemArrow");
        ReSetArrow();
        ReSetAllRound();
        // The panel is left almost fully transparent until the next ShowGuide fades it in again.
        SelfPanel.alpha = 0.01f;
    }

#region 指向 分类
    //点击根状态按钮
    private void LeftTop_Click()
    {
        HideGuide();
        float delaytime = 0.6f;
        DownController.Instance.ShowButtons();
        // Cancelling first keeps repeated clicks from queueing SelectMainButton twice; it runs 0.6
        // s after the bottom buttons are shown.
        CancelInvoke("SelectMainButton");
        Invoke("SelectMainButton", delaytime);
    }
    //分类指引
    private void SelectMainButton()
    {
        // Each type points at a fixed index of DownController's buttonList with its own Open*
        // callback; "usepotion" and "sell" share the bag button with the arrow on the left, and an
        // unknown type is logged and closed as not completed.
        switch (mType)
        {
            case "fusion":
                ShowGuide(DownController.Instance.buttonList[4].transform, "kuang", 90, 90, 3, gameObject, "OpenJinJie", null, "点击锻造", 101, 3);
                break;
            case "friend":
                ShowGuide(DownController.Instance.buttonList[5].transform, "kuang", 90, 90, 3, gameObject, "OpenFriend", null, "点击好友", 101, 3);
                break;
            case "skillbutton":
                ShowGuide(DownController.Instance.buttonList[1].transform, "kuang", 90, 90, 3, gameObject, "OpenSkill", null, "点击技能", 101, 3);
                break;
            case "mount":
                ShowGuide(DownController.Instance.buttonList[3].transform, "kuang", 90, 90, 3, gameObject, "OpenMount", null, "点击坐骑", 101, 3);
                break;
            case "mount1":
                ShowGuide(DownController.Instance.buttonList[3].transform, "kuang", 90, 90, 3, gameObject, "OpenMount1", null, "点击坐骑", 101, 3);
                break;
            case "wing":
                ShowGuide(DownController.Instance.buttonList[2].transform, "kuang", 90, 90, 3, gameObject, "OpenWing", null, "点击翅膀", 101, 3);
                break;
            case "usepotion":
            case "sell":
                ShowGuide(DownController.Instance.buttonList[8].transform, "kuang", 90, 90, 2, gameObject, "OpenEquip", null, "点击背包", 101, 3);
                break;
            case "guild":
                ShowGuide(DownController.Instance.buttonList[6].transform, "kuang", 90, 90, 3, gameObject, "OpenGuild", null, "点击公会", 101, 3);
                break;
            case "ryzt":
                ShowGuide(DownController.Instance.buttonList[0].transform, "kuang", 90, 90, 3, gameObject, "OpenSpirit", null, "点击角色", 101, 3);
                break;
            case "more":
                ShowGuide(MiniTaskController.Instance.mButtonMore, "kuang", 90, 90, 3, gameObject, "OpenTaskPanel", null, "打开人物", 101, 3);
                break;
            default:
                Debug.Log("暂未处理 " + mType + " 类型的指引");
                CloseGuide();
                break;
        }
    }
    //打开进阶界面
    private void OpenJinJie()
    {
        // A failed level check still counts as completed; on success only the window opens and
        // this guide stays hidden but not destroyed.
        if (CheckLevel("锻造"))
            OpenWindow("强化", null, true);
        else
            CloseGuide(true);
    }
    //打开好友界面
    private void OpenFriend()
    {
        if (CheckLevel("好友"))
            OpenWindow("好友", null, true);
        else
            CloseGuide(true);
    }
    //打开技能学习界面
    private void OpenSkill()
    {
        if (CheckLevel("技能"))
        {
            // The skill window gets an InitParam with type 1 and param true instead of a plain
            // flag.
            SkillSettingPanel.InitParam _value = new SkillSettingPanel.InitParam();
            _value.type = 1;
            _value.param = true;//快捷设置
            OpenWindow("快捷设置", null, _value);
        }
        else
            CloseGuide(true);
    }
    //打开坐骑培养界面
    private void OpenMount()
    {
        if (CheckLevel("坐骑"))
            OpenWindow("坐骑培养", null, true);
        else
            CloseGuide(true);
    }
    //打开坐骑进阶界面
    private void OpenMount1()
    {
        if (CheckLevel("坐骑"))
            OpenWindow("坐骑进阶", null, true);
        else
            CloseGuide(true);
    }
    //打开翅膀界面
    private void OpenWing()
    {
        if (CheckLevel("翅膀"))
            OpenWindow("翅膀升阶", null, true);
        else
            CloseGuide(true);
    }
    //打开公会界面
    private void OpenGuild()
    {
        // Unlike the others, the guild guide always closes as completed first, and the window
        // opens only if the level check passes.
        CloseGuide(true);
        if (CheckLevel("公会"))
            OpenWindow("我的公会", null, null);
    }
    //打开元神界面
    private void OpenSpirit()
    {
        if (CheckLevel("元神"))
            OpenWindow("元神", null, true);
        else
            CloseGuide(true);
    }
    //打开人物
    private void OpenTaskPanel()
    {
        MiniTaskController.Instance.More_Click();
        CloseGuide(true);
    }
    //打开背包
    private void OpenEquip()
    {
        Dictionary<string, string> _param = new Dictionary<string, string>();
        _param["mode"] = "背包";
        // "sell" sends guideId "-100"; "usepotion" sends the item ID parsed in InitType.
        if (mType.Equals("sell"))
        {
            _param["guideId"] = "-100";
        }
        else
        {
            _param["guideId"] = UseItemID.ToString();
        }
        OpenWindow("背包", null, _param);
    }
#endregion
    //打开window
    private void OpenWindow(string menu, string submenu, object param)
    {
        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg(menu, submenu, param));
    }
    //关闭引导
    public void CloseGuide(bool complete = false)
    {
        // Completed guides report mType, or for example "usepotion_1001" when UseItemID is 1001;
        // forced closes report only when UseItemID is nonzero. The object is then destroyed and
        // the static Instance cleared.
        AFUIManager.GetInstance().Close("afmenu");
        //完成
        if (complete)
        {
            if (UseItemID == 0)
            {
                Global.mInterClient.ServerScript(mType);
            }
            else
            {
                Global.mInterClient.ServerScript(mType + "_" + UseItemID.ToString());
            }
        }
        //强制关闭
        else
        {
            if (UseItemID != 0)
            {
                Global.mInterClient.ServerScript(mType + "_" + UseItemID.ToString());
            }  
        }

        mTarget = null;
        CallBackMethod = "";
        CallBackParam = null;
        Instance = null;
        GameObject.Destroy(this.gameObject);

        // Destroy takes effect at the end of the frame, so this dispatch still runs after the
        // destroy call.
        if (!string.IsNullOrEmpty(DelayNewFunctionParam))
        {            
            AFEngine.MsgDispatch.SendMsg(32892, DelayNewFunctionParam);
        }
    }

    //检查等级
    private bool CheckLevel(string typeName)
    {
        // A missing client or character means closed; any reborn level opens every function.
        // Otherwise the function needs an entry in FunctionLevel and a level at least that high,
        // so a required 30 with level 29 returns false.
        bool _bOpen = false;
        if (Global.mInterClient == null ||
            Global.mInterClient.mMainCharacter == null)
        {
            return _bOpen;
        }
        if (Global.mInterClient.mMainCharacter.mRebornLevel > 0)
        {
            _bOpen = true;
        }
        else
        {
            if (DisplayGround.FunctionLevel != null &&
                DisplayGround.FunctionLevel.ContainsKey(typeName ))
            {
                int _nLevel = Global.mInterClient.mMainCharacter.mLevel;
                int _nNeedLevel = DisplayGround.FunctionLevel[typeName];
                if (_nLevel >= _nNeedLevel )
                {
                    _bOpen = true;
                }
            }
        }
        return _bOpen;
    }

    #region 小功能
    public void PlaySound()
    {
        Global.OpenCloseSound();
    }
    #endregion
}
