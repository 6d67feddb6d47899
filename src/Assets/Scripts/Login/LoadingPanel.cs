/*
 * Drives the loading screen shown during login and reconnection: a spinning sprite, a fading
 * random tip and a progress bar that grows in fixed steps until it reaches full width.
 * StartLoadProcess must be called to arm it, and it sets things up according to mType. Update then
 * advances the bar and, at the end, either hides the panel or closes the "loading" window and
 * raises the unusual-tips message. In ConnectAgainTips mode, starting also sends
 * MsgID_connectServer to open a new connection. Awake publishes the component through the static
 * Instance.
 */
using AFEngine;
using UnityEngine;

public class LoadingPanel : MonoBehaviour 
{
    public enum MyType
    {
        LoadingPanel,
        ConnectAgainTips,
    }

    public static LoadingPanel Instance;

    public MyType mType = MyType.LoadingPanel;

    public Transform DownAnchor;
    public Transform RightAnchor;
    public Transform LeftTopAnchor;
    public UILabel Tips;
    public UILabel LoadingType;
    public GameObject mLoadingObj;
    public UISprite mLoading;
    public UITexture mLoadTexture;
    public UITexture mLogo;
    public UITexture ProcessBar;

    /// <summary>
    /// When the bar fills in LoadingPanel mode, the panel deactivates only if this is true. Because
    /// it is public it can be set after the load starts, and until then the full bar is re-checked
    /// every tick.
    /// </summary>
    public bool Hide = false;

    private int tipsRandom;
    /// <summary>
    /// Last tip shown, 1 to 12. It starts at 1 and repeats are rejected, so the first draw never
    /// picks tip 1.
    /// </summary>
    private int CurShowtips = 1;

    private int AddWidth = 0;
    private float LoadTime = 0;
    private bool IsChangeAlphe = false;
    private bool StartProcess = false;
	void Awake()
	{
		Instance = this;		
	}
	
	// Use this for initialization
	void Start () 
	{
			// 修正
		Tips.transform.localPosition = new Vector3(Tips.transform.localPosition.x, DownAnchor.transform.localPosition.y + 280 , 0);
		// Puts the spinner at the right-bottom corner. The next line then shifts it left and up by
		// half the sprite size times its scale, so the sprite sits inside the corner; the x scale
		// is used for both axes.
		mLoadingObj.transform.position = new Vector3(RightAnchor.position.x , DownAnchor.position.y, 0);
		mLoadingObj.transform.localPosition = new Vector3(mLoadingObj.transform.localPosition.x - mLoading.width / 2 * mLoadingObj.transform.localScale.x, mLoadingObj.transform.localPosition.y + mLoading.height / 2 * mLoadingObj.transform.localScale.x, 0);
        // logo图片的更新
        mLogo.MakePixelPerfect();
        mLogo.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        mLogo.transform.localPosition = new Vector3(Global.mRTAnchor.transform.localPosition.x - 485, Global.mRTAnchor.transform.localPosition.y + 20, 0);
	}

	void Update () 
    {
        //ole载入条逐渐出现的处理
        if (IsChangeAlphe)
        {
            // Fades the tip in over ten frames at 0.1 alpha each, then clamps to 1 and stops.
            this.Tips.alpha += 0.1f;
            if (this.Tips.alpha >= 1)
            {
                this.Tips.alpha = 1;
                IsChangeAlphe = false;
            }
        }

        if (this.gameObject.activeSelf)
            this.mLoading.transform.eulerAngles -= new Vector3(0, 0, 16);

        if (StartProcess)
        {
            // The bar advances once per 0.05 s, and resetting to 0 drops any overshoot. From width
            // 2 in steps of 4 it needs 247 steps to reach 990, then one clamp to 992: at least 248
            // ticks, about 12.4 s.
            LoadTime += Time.deltaTime;
            if (LoadTime >= 0.05f)
            {
                LoadTime = 0;

                if (ProcessBar.width + AddWidth <= 992)
                {
                    ProcessBar.width += AddWidth;
                }
                else
                {
                    ProcessBar.width = 992;
                    if (mType == MyType.LoadingPanel && Hide)
                    {
                        StartProcess = false;
                        this.gameObject.SetActive(false);						
                    }
                    else if (mType == MyType.ConnectAgainTips)
                    {
                        StartProcess = false;
                        AFUIManager.GetInstance().Close("loading");
                        MsgDispatch.SendMsg(MsgID.MsgID_ShowUnusualTipsPanel);
                    }
                }
            }
        }
	}

    public void StartLoadProcess(int Type = 0, bool hide = false)
    {
        this.gameObject.SetActive(true);    
        Hide = hide;
        switch (mType)
        {
            case MyType.LoadingPanel:
                this.LoadingType.gameObject.SetActive(false);
                this.Tips.gameObject.SetActive(true);
                this.ProcessBar.width = 2;
                AddWidth = 4;
                StartProcess = true;
                this.Tips.alpha = 0;
                UpdateTips();
                break;
            case MyType.ConnectAgainTips:
                this.LoadingType.gameObject.SetActive(true);
                this.Tips.gameObject.SetActive(false);
                this.LoadingType.text = "连接已断开,正在重新连接 ...";
                this.LoadingType.transform.localPosition = new Vector3(0, -80, 0);
                this.Tips.text = string.Empty;
                this.ProcessBar.width = 2;
                AddWidth = 4;
                StartProcess = true;
                // Handled by LoginController.connectServer, which opens a fresh gateway
                // connection.
                MsgDispatch.SendMsg(MsgID.MsgID_connectServer);
                break;
        }
    }

    public void UpdateTips()
    {
        SetCurShowtips();
        switch (CurShowtips)
        {
            case 1: this.Tips.text = "温馨提示：主线任务结束后，完成“降妖除魔”任务以及“经验试炼”副本升级最快哦！";
                break;
            case 2: this.Tips.text = "温馨提示：需要批量使用物品时,请将物品放入快捷栏，然后猛戳即可！";
                break;
            case 3: this.Tips.text = "温馨提示：主动技能、恢复药品可放置到右下角的快捷栏中，接下来就要看你的手速了。";
                break;
            case 4: this.Tips.text = "温馨提示：按住左下虚拟摇杆可以操控角色自由转动，除非撞到了墙上。";
                break;
            case 5: this.Tips.text = "温馨提示：装备破损后可以使用修复油修理。";
                break;
            case 6: this.Tips.text = "温馨提示：点击道士的宝宝是可以开启或关闭自动攻击模式的喔！";
                break;
            case 7: this.Tips.text = "温馨提示：亲，只有第一次加载地图资源才消耗流量的喔！";
                break;
            case 8: this.Tips.text = "温馨提示：人物和界面的缩放比例可以在设置里调整，四周一览无遗更有安全感。";
                break;
            case 9: this.Tips.text = "温馨提示：点击右下角的红色三角区域可锁定人物，蓝色三角区域可锁定怪物，向右上滑动是快捷栏翻页。";
                break;
            case 10: this.Tips.text = "温馨提示：为保障您流畅的游戏体验，请使用3G/WIFI网络";
                break;
            case 11: this.Tips.text = "温馨提示：点击“设置-性能设置”对同屏显示人数以及游戏性能进行调节，更贴合你的手机性能。";
                break;
            case 12: this.Tips.text = "温馨提示：进入游戏后将自动开启快捷键，WSAD控制移动，0~9施放技能";
                break;
        }
        if (Global.IsIpadScreen())
            this.Tips.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
        else
            this.Tips.transform.localScale = new Vector3(1f, 1f, 1.0f);
        IsChangeAlphe = true;
    }

    private void SetCurShowtips()
    {
        // Random.Range with ints excludes the upper bound, so this yields 1 to 12. A draw equal to
        // the current tip recurses until it differs, so the same tip never shows twice in a row.
        tipsRandom = Random.Range(1, 13);
        if (CurShowtips == tipsRandom)
            SetCurShowtips();
        else
            CurShowtips = tipsRandom;
    }
}
