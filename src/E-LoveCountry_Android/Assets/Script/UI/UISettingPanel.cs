/*
 * Handles the UI tab: the left/right-hand joystick layout and two sliders that size the UI camera
 * and the game camera. Slider callbacks only raise a flag and make the window translucent. Update
 * applies the new size once per frame, stores it in PlayerPrefs and DisplayMap, and clears the
 * flag. Drag-finished restores full opacity. InitSlider maps stored sizes back onto slider
 * positions, with change callbacks suppressed while it does so.
 */
using UnityEngine;
using AFEngine;

public class UISettingPanel : MonoBehaviour
{
    /// <summary>
    /// Used both as the smallest game camera size and as the window transparency while a slider
    /// moves.
    /// </summary>
    private const float DIAPHANEITY = 0.2f;
    public int SettingsPanelStatus;
    public static bool isCheckJoystatic;
    public Transform dirPanel;
    bool isChangDir;
    private GamePanelController gameController;
    public UISlider GameSlider;
    public UISlider UISlider;
    /// <summary>
    /// The UI camera size runs from 0.8 at slider 0 to 1.3 at slider 1.
    /// </summary>
    public static float mUICameraMaxSize = 1.3f;
    public static float mUICameraMinSize = 0.8f;
    
    bool GameSliderFirstChange = true;
    bool UISliderFirstChange = true;
    /// <summary>
    /// Stored under the key "isLeftDir" with the opposite sense: 1 means right hand, while 0 or a
    /// missing key means left hand.
    /// </summary>
    public static bool isLeftDir=true;

    public UILabel mLeftOrRightSP;

	void Start ()
	{
        gameController = FindObjectOfType(typeof(GamePanelController)) as GamePanelController;
        isChangDir = false;
        isCheckJoystatic = false;
        InitSlider();
        
        if (PlayerPrefs.GetInt("isLeftDir") == 1)
        {
            isLeftDir = false;
            TransformUtil.SetEulerAnglesY(dirPanel, 0);
            mLeftOrRightSP.text = "切换右手习惯";
        }
        else
        {
            isLeftDir = true;
            TransformUtil.SetEulerAnglesY(dirPanel, 180);
            mLeftOrRightSP.text = "切换左手习惯";
        }
        GameSlider.onDragFinished += onSliderDragFinished;
        UISlider.onDragFinished += onSliderDragFinished;
    }
    bool initializingSlider = false;
    bool isDragUI = false;
    bool isDragGame = false;
    void onSliderDragFinished()
    {
        isDragUI = isDragGame = false;
        AfWindowMgr.Instance.ChangeTransparent(1);
    }
    void OnDestroy()
    {
        isDragUI = isDragGame = false;
        GameSlider.onDragFinished -= onSliderDragFinished;
        UISlider.onDragFinished -= onSliderDragFinished;
        MsgDispatch.SendMsg(32794, null, false);
    }
	void Update () 
	{
        // A direction change requested by ChangDirButton_Click is applied here on the next frame:
        // the pref, dirPanel's Y rotation (0 for right, 180 for left) and the label.
        if (isChangDir)
        {
            if (!isLeftDir)
            {
                PlayerPrefs.SetInt("isLeftDir",1);
                TransformUtil.SetEulerAnglesY(dirPanel, 0);
                mLeftOrRightSP.text = "切换右手习惯";
            }
            else
            {
                PlayerPrefs.SetInt("isLeftDir",0);
                TransformUtil.SetEulerAnglesY(dirPanel, 180);
                mLeftOrRightSP.text = "切换左手习惯";
            }
            isChangDir = false;
        }

        if (isDragUI)
        {
            // size = value / 2 + 0.8; for example, slider 0.6 gives 1.1.
            UICamera.mainCamera.orthographicSize = this.UISlider.value / 2 + mUICameraMinSize;
            
            PlayerPrefs.SetFloat("UICameraSize", this.UISlider.value / 2 + mUICameraMinSize);
            DisplayMap.ChangeCameraParam = PlayerPrefs.GetFloat("UICameraSize");
            DisplayMap.UICameraSize = DisplayMap.ChangeCameraParam;
            AfWindowMgr.Instance.SetScaleSize(DisplayMap.UICameraSize);

            isDragUI = false;
        }
        if(isDragGame)
        {
            // size = value * 0.5 + 0.2; for example, slider 0.5 gives 0.45. The minimap camera
            // gets twice that, 0.9.
            Camera.main.orthographicSize = GameSlider.value * 10 * 0.05f + DIAPHANEITY;
            DisplayMap.GameCameraSize = Camera.main.orthographicSize;
            Global.mGameReceive.GetComponent<GameMsgReceive>().littleMapCamera.GetComponent<Camera> ().orthographicSize = DisplayMap.GameCameraSize * 2;
            PlayerPrefs.SetFloat("GameCameraSize", GameSlider.value * 10 * 0.05f + DIAPHANEITY);
            isDragGame = false;
        }
	}

    public void ChangDirButton_Click()
    {
        isChangDir = true;
        // isLeftDir flips at once and the game controller receives the new value. The visible
        // change waits for Update.
        isLeftDir = !isLeftDir;
        gameController.SendMessage("ChangJoystaic",isLeftDir);
    }

    public void comeback_Click()
    {
        if (!isLeftDir)
        {
            this.ChangDirButton_Click();
        }

        // iPad screens get the UI maximum of 1.3 (slider 1); other screens get 1.1 (slider 0.6).
        if (Global.IsIpadScreen())
        {
            DisplayMap.ChangeCameraParam = 1.3f;
            DisplayMap.UICameraSize = 1.3f;
            PlayerPrefs.SetFloat("UICameraSize", DisplayMap.ChangeCameraParam);
        }
        else
        {
            DisplayMap.ChangeCameraParam = 1.1f;
            DisplayMap.UICameraSize = 1.1f;
            PlayerPrefs.SetFloat("UICameraSize", DisplayMap.ChangeCameraParam);
        }


        // 0.6 / (h / 560) equals 336 / h, clamped to 0.3–0.7. A 720 px screen gives about 0.47,
        // 1080 px gives about 0.31, and 400 px gives 0.84, which is clamped to 0.7.
        DisplayMap.GameCameraSize = 0.6f / (Screen.height / 7f / 80f);
        DisplayMap.GameCameraSize = DisplayMap.GameCameraSize > 0.7f ? 0.7f : DisplayMap.GameCameraSize;
        DisplayMap.GameCameraSize = DisplayMap.GameCameraSize < 0.3f ? 0.3f : DisplayMap.GameCameraSize;
        PlayerPrefs.SetFloat("GameCameraSize", DisplayMap.GameCameraSize);

        // The sliders are repositioned from the new stored sizes, and both flags are raised so the
        // next Update pushes these sizes to the cameras. For example, 0.47 becomes slider 0.53,
        // which maps back to 0.47.
        InitSlider();
        isDragUI = isDragGame = true;
    }
    public void ButtonSound()
    {
        Global.OpenCloseSound();
    }
    public void OnGameSliderValueChange()
    {
        if (initializingSlider) return;
        // The first change callback from each slider is skipped, so its initial report does not
        // count as a drag.
        if (GameSliderFirstChange)
        {
            GameSliderFirstChange = false;
            return;
        }
        isDragGame = true;
        AfWindowMgr.Instance.ChangeTransparent(DIAPHANEITY);
    }
    public void OnUISliderValueChange()
    {
        if (initializingSlider) return;
        if (UISliderFirstChange)
        {
            UISliderFirstChange = false;
            return;
        }
        
        isDragUI = true;
        AfWindowMgr.Instance.ChangeTransparent(DIAPHANEITY);
    }
    void InitSlider()
    {
        initializingSlider = true;
       
        // GetFloat returns 0 for a missing key, which is below 0.2, so a fresh install falls back
        // to DisplayMap.GameCameraSize and stores it. The slider position is (size - 0.2) / 0.5,
        // the inverse of Update's formula.
        if (PlayerPrefs.GetFloat("GameCameraSize") > 0.7f || PlayerPrefs.GetFloat("GameCameraSize") < DIAPHANEITY)
        {
            PlayerPrefs.SetFloat("GameCameraSize", DisplayMap.GameCameraSize);
            GameSlider.value = (DisplayMap.GameCameraSize - DIAPHANEITY ) / 0.05f / 10f;
        }
        else
        {
            GameSlider.value = (PlayerPrefs.GetFloat("GameCameraSize") - DIAPHANEITY) / 0.05f / 10f;
        }

        // Stored UI sizes outside 0.8–1.3 fall back to DisplayMap.UICameraSize. The slider
        // position is (size - 0.8) * 2, the inverse of Update's formula.
        if (PlayerPrefs.GetFloat("UICameraSize") > mUICameraMaxSize || PlayerPrefs.GetFloat("UICameraSize") < mUICameraMinSize)
        {
            PlayerPrefs.SetFloat("UICameraSize", DisplayMap.UICameraSize);
            UISlider.value = (DisplayMap.UICameraSize - mUICameraMinSize) * 2;
        }
        else
        {
            UISlider.value = (PlayerPrefs.GetFloat("UICameraSize") - mUICameraMinSize) * 2;
        }
        initializingSlider = false;
    }
}
