/*
 * Runs the teleport loading screen: side clouds sized from the screen height, a spinner turned
 * every frame, and a label cycling one to three dots. StartLoading stops the Out coroutine, resets
 * the clouds and logo to full alpha at the anchor's corners, then starts In. StopLoading stops In,
 * ends the camera effect and clears DisplayGround.mMapLodingEnterMap. Out fades the clouds with
 * that flag raised and clears it at the end. The coroutines are started and stopped by string
 * name, which is what lets StopCoroutine find them. GetCameraPos clamps a camera position to the
 * map's edges.
 */
using UnityEngine;
using System.Collections;
using AFEngine;


/// <summary>
/// 地图传送Loading界面
/// </summary>
public class MapLoading : MonoBehaviour
{
    /// <summary>
    /// Lodding...字体组件
    /// </summary>
    public UILabel LoadingFont;                 //Loding字体
    public BoxCollider box;
    public GameObject mLoadingObj;
    public UISprite mLoading;                   //转圈
    public UITexture mLogo;
    public UITexture mRightCloud;               //右边的云朵
    public UITexture mLeftCloud;                //左边的云朵
    public CameraEffect mCameraEffect;

    private float mStep;
    private float _time ;
    private int mCount;
    private DisplayGround mDisplayGround;
    private UnityEngine.Vector3 mCameraVector3 = new UnityEngine.Vector3(0, 0, 0);

    private int _num = 1;

    // Use this for initialization
    void Awake()
    {
        mLogo.gameObject.SetActive(false);      //初始的时候把跳动的logo隐藏起来只显示云
        LoadingFont.transform.localPosition = new Vector3(-65.0f, -25.0f, 0);
        // DisplayGround must be on the main camera when this awakes. Out, StopLoading and
        // GetCameraPos all use it.
        mDisplayGround = Camera.main.GetComponent<DisplayGround>();
    }
    void Start()
    {
        mLoadingObj.transform.localPosition = new Vector3(0, 50, 0);

        // Example: a height of 1080 gives 1.406 + 0.2, about 1.61. A height of 480 gives 0.825,
        // which is raised to 1.0, so the clouds never shrink below their base scale.
        float fAspectRatio = Screen.height / 768.0f + 0.2f;       //强制Lodding界面的云彩尺寸
        fAspectRatio = fAspectRatio < 1.0f ? 1.0f : fAspectRatio; //UI摄像机的视野为1.0

        // The collider spans twice the anchor's local offset on each axis. With the anchor at a
        // corner and the origin at the centre, that covers the whole area.
        box.size = new Vector3((int)(Global.mRTAnchor.transform.localPosition.x * 2), (int)(Global.mRTAnchor.transform.localPosition.y * 2), 0);

        mRightCloud.transform.localPosition = new Vector3(Global.mRTAnchor.transform.localPosition.x, 0, 0);
        mLeftCloud.transform.localPosition = new Vector3(-Global.mRTAnchor.transform.localPosition.x, 0, 0);

        mRightCloud.transform.localScale = new Vector3(fAspectRatio * UICamera.mainCamera.orthographicSize, fAspectRatio * UICamera.mainCamera.orthographicSize, 1);
        mLeftCloud.transform.localScale = mRightCloud.transform.localScale;

        // Sent once per instance, with a null payload.
        MsgDispatch.SendMsg((int)MsgID.MsgID_Loading, null, false);
    }

    // Update is called once per frame
    void Update()
    {
        // Rotates 16 degrees per frame, so the spin speed depends on frame rate.
        mLoading.transform.eulerAngles -= new Vector3(0, 0, 16);
        _time += Time.deltaTime / Time.timeScale;
        if (_time > 0.7f)
        {
            _time = 0;
            _num++;
            // Cycles 1→2→3→1, changing every 0.7 s of unscaled time. Example: _num 3 becomes 4 and
            // wraps back to 1.
            _num = _num > 3 ? 1 : _num;
            switch (_num)
            {
                case 1:
                    LoadingFont.text = "传送中.";
                    break;
                case 2:
                    LoadingFont.text = "传送中..";
                    break;
                case 3:
                    LoadingFont.text = "传送中...";
                    break;
            }
        }
    }

    public void StartLoading()
    {
        // Stopping Out first keeps a fade already in progress from lowering the cloud alpha again
        // after the reset below.
        StopCoroutine("Out");

        mRightCloud.alpha = 1;
        mLeftCloud.alpha = 1;
        mLogo.alpha = 1;

        mRightCloud.transform.localPosition = Global.mRTAnchor.transform.localPosition;
        mLeftCloud.transform.localPosition = -Global.mRTAnchor.transform.localPosition;
        StartCoroutine("In");
    }

    /// <summary>
    /// Raises the logo alpha by 0.05 per frame, so going from 0 takes 20 frames. It ends once alpha
    /// reaches 1, or at once if it is already full. Yielding false waits one frame.
    /// </summary>
    IEnumerator In()
    {
        bool loading = true;
        while (loading)
        {
            if (mLogo.alpha < 1)
            {
                mLogo.alpha += 0.05f;
                if (mLogo.alpha >= 1)
                {
                    mLogo.alpha = 1;
                    loading = false;
                }
            }
            else
            {
                loading = false;
            }
            yield return false;
        }
       
    } 
	/// <summary>
	/// 停止加载
	/// </summary>
    public void StopLoading()
    {
        StopCoroutine("In");
        mCameraEffect.Over();
        mDisplayGround.mMapLodingEnterMap = false;
    }

    IEnumerator Out()
    {
        bool loading = true;
        // The flag stays true for the whole fade and is cleared when it ends, the same as in
        // StopLoading.
        mDisplayGround.mMapLodingEnterMap = true;
        while (loading)
        {
            // Both clouds lose 0.05 per frame, but only the right cloud's alpha is tested.
            // Starting from 1, it takes about 13 frames to reach 0.35.
            if (mRightCloud.alpha > 0.35f)
            {
                mRightCloud.alpha -= 0.05f;
                mLeftCloud.alpha -= 0.05f;
            }
            else
            {
                mCameraEffect.Over();
                mDisplayGround.mMapLodingEnterMap = false;
                loading = false;
            }
            yield return false;
        }
    }

    /// <summary>
    /// Counts mCount down by one per call. While it is positive, the camera moves by
    /// mCameraVector3. At zero it snaps to the clamped position. Below zero, nothing happens.
    /// </summary>
    void SetCameraPos()
    {
        mCount--;
        if (mCount == 0)
        {
            Camera.main.transform.localPosition = GetCameraPos(DisplayMap.GameCameraSize);
            return;
        }

        if (mCount > 0)
        {
            Camera.main.transform.localPosition += mCameraVector3;
        }
    }

    /// <summary>
    /// Aims at the target's pixel position offset by (+6, -24), or at the origin if there is no
    /// target. The result is clamped so the half-view (map size × CameraSize) stays inside the map,
    /// and a map smaller than the view is centred. Example: half-width 400 and map width 2000 turn
    /// pointx 1906 into 1600 and 106 into 400. A map 600 wide gives 300.
    /// </summary>
    Vector3 GetCameraPos(float CameraSize)
    {
        Vector3 v3;
        int pointx;
        int pointy;
        if (DisplayMap.mTarget != null)
        {
            pointx = DisplayMap.mTarget.mPixelPositionX + 6;
            pointy = DisplayMap.mTarget.mPixelPositionY + -16 - 8;
        }
        else
        {
            pointx = 0;
            pointy = 0;
        }

        int x = (int)(DisplayMap.mWidth * CameraSize);
        int y = (int)(DisplayMap.mHeight * CameraSize);
        if (pointx < x) pointx = x;
        if (pointy < y) pointy = y;

        if (mDisplayGround.mMapRealWidth < x * 2)
        {
            pointx = mDisplayGround.mMapRealWidth / 2;
        }
        else if (pointx > (mDisplayGround.mMapRealWidth - x))
        {
            pointx = mDisplayGround.mMapRealWidth - x;
        }

        if (mDisplayGround.mMapRealHeight < y * 2)
        {
            pointy = mDisplayGround.mMapRealHeight / 2;
        }
        else if (pointy > (mDisplayGround.mMapRealHeight - y))
        {
            pointy = mDisplayGround.mMapRealHeight - y;
        }
        // The map's pixel Y is negated for the camera's Y, and the camera's current Z is kept.
        v3 = new Vector3(pointx, -pointy, Camera.main.transform.localPosition.z);
        return v3;
    }
}
