/*
 * Shows a welcome panel with the main character's name and loops a six-frame shine sprite. After
 * StartGame it fades the panel out, then dispatches message 32878 once the alpha reaches zero.
 */
using UnityEngine;
using AFEngine;

public class NewPlayerTips : MonoBehaviour {
	public UILabel mNameLabel;
	public UILabel mDesp;
	public UILabel mTips;
	public UITexture mLogo;
	public BoxCollider mBgBoxCollider;
	public Transform mHeiDi;
	public Transform mContent;
	public UISprite XiaoGuo;
	private float mTime;
	private int ShinePicState = 0;
	bool mIsQuit = false;
	UIPanel mUiPanel = null;

	void Awake(){
		mUiPanel = GetComponent<UIPanel>();
		// These sizes exceed the screen, so the collider and the dark backdrop cover it at any
		// resolution.
		mBgBoxCollider.size = new Vector3(Screen.width*4, Screen.height*4, 1);
		mHeiDi.localScale = new Vector3(Screen.width*2, Screen.height*2, 1);
		mNameLabel.text = Global.mInterClient.mMainCharacter.mName;
		mDesp.text = "群魔乱舞，末世烽烟！\n千年恩怨，一朝决断！"+"\n\n如果是你的话，定能冲破迷雾，力挽狂澜！";
		mTips.text =  "点击按钮 - 开始游戏\n";
		mContent.localPosition = new Vector3(-57.58f, -46f, 0f);

	}
	// Use this for initialization
	void Start () {
		mLogo.MakePixelPerfect ();
		mLogo.transform.localScale = new Vector3(0.65f, 0.65f, 1f);
		mLogo.transform.localPosition = new Vector3(169f, 203f, 0f);
	}

	// Update is called once per frame
	void Update () {
		// Dividing by timeScale keeps the frame rate steady when game time is scaled.
		mTime += Time.deltaTime/Time.timeScale;
		if (mTime >= 0.14f) {
			mTime = 0f;
			ShinePicState++;
			if(ShinePicState>5)
				ShinePicState=0;
			if(null!=XiaoGuo)
				XiaoGuo.spriteName = "0"+ShinePicState.ToString();
		}

		if (mIsQuit && null != mUiPanel) {
			// Alpha falls by deltaTime each frame, so a fully opaque panel fades out in about one
			// second.
			mUiPanel.alpha -= Time.deltaTime;
			if (mUiPanel.alpha <= 0.0f) {
				mUiPanel.alpha = 0.0f;
				mIsQuit = false;
				MsgDispatch.SendMsg (32878, null, false);
			}
		}
	}

	public void StartGame(){
		mIsQuit = true;
	}
}
