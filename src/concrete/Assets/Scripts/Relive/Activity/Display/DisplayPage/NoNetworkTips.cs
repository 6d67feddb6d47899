/*
 * Runs the no-network prompt over the login screen. Awake registers Close for the close message,
 * fetches the LoginController and polls CheckBG every 0.05 seconds from the first frame. Polling
 * stops once a static background texture exists and the background object is active. The two
 * buttons close the prompt first and then either retry entering the zone or drop back to account
 * login.
 */
using UnityEngine;
using AFEngine;

public class NoNetworkTips : MonoBehaviour
{
    public Transform mTips;
    public Transform LeftDownAnchor;
    public UITexture mLogo;

    private LoginController mLgoin;

    private void Awake()
    {
        MsgDispatch.AddListener((int)MSG_ID.MSG_CLOSENONETWORKTIPS, Close);

        mLgoin = Global.uiMsgReceive.Login.GetComponent<LoginController>();

        // A zero delay makes the first check run at once, before Start places the logo and tips.
        InvokeRepeating("CheckBG", 0, 0.05f);
    }

    void Start()
    {
        mLogo.MakePixelPerfect();
        mLogo.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        mLogo.transform.localPosition = new Vector3(Global.mRTAnchor.transform.localPosition.x - 485f, Global.mRTAnchor.transform.localPosition.y + 20f, 0);
        mTips.localPosition = new Vector3(LeftDownAnchor.localPosition.x + 30f, LeftDownAnchor.localPosition.y + 156f, 0);
    }

    private void CheckBG()
    {
        // Each tick resets the UI camera's orthographic size to 1 if anything changed it.
        if (UICamera.mainCamera.orthographicSize != 1)
        {
            UICamera.mainCamera.orthographicSize = 1;
        }
        // Keeps asking for the static background until both conditions hold. Only then does the
        // repeat cancel itself.
        if (mLgoin.StaticBG.mainTexture == null || mLgoin.mBg.activeSelf == false)
        {
            mLgoin.ShowStaticBG(null);
        }
        else
        {
            CancelInvoke("CheckBG");
        }
    }

    public void ClickToConnect()
    {
        Global.OpenCloseSound();
        Close(null);
        MsgDispatch.SendMsg((int)MSG_ID.MSG_CONNECTENTERZONE, null, false);
    }

    public void ClickToLogin()
    {
        Global.OpenCloseSound();
		// Turns off auto login before the account window opens, so login waits for the player.
		DisplayMap.mIsAutoLogin = false;
        Close(null);
        MsgDispatch.SendMsg((int)MSG_ID.MSG_OPENACCOUNTWIN, null, false);
        // If no AF_Recieve object exists, Find returns null and GetComponent throws before the
        // null check.
        var recieve = GameObject.Find("AF_Recieve").GetComponent<Recieve>();
        if (recieve != null)
        {
            recieve.SwitchAccount();
        }
    }

    /// <summary>
    /// Takes an object parameter to match the MsgDispatch listener; the value is ignored.
    /// </summary>
    void Close(object param)
    {
        AFUIManager.GetInstance().Close("nonetworktips");
    }
}
