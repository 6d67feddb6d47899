/*
 * On start, loads the login background texture into mLoadBg and scales BlackBG to twice the local
 * x and y of Global.mRTAnchor.
 */
using UnityEngine;

public class ConnectAgainTips : MonoBehaviour
{
    public UITexture mLoadBg;
    public GameObject BlackBG;

    void Start()
    {
        mLoadBg.mainTexture = Global.TextAssetToTexture("Login/login_bj");
        BlackBG.transform.localScale = new Vector3(Global.mRTAnchor.transform.localPosition.x + Global.mRTAnchor.transform.localPosition.x,
            Global.mRTAnchor.transform.localPosition.y + Global.mRTAnchor.transform.localPosition.y, 1);
    }
}
