/*
 * Shows a one-off network warning that slides down from the top anchor, stays 10 s, slides back
 * and destroys its object. On a local-area connection it destroys itself at once. Start sets the
 * text, SetBGSize fits the background to it, and timed Invokes run ShowTipAnim, HideTipAnim and
 * StopAnim in turn.
 */
using UnityEngine;

public class checkNetSta : MonoBehaviour
{
    public UILabel NetStateLabel;
    public UISprite NetStateBG;

    float animtime = 0.3f;
    float showtime = 10;
    void Start()
    {
        if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            NetStateLabel.fontSize = 24;
            NetStateLabel.spacingX = 1;
            NetStateLabel.spacingY = 6;
            NetStateLabel.color = Color.red;
            // NotReachable gets the disconnected text; any other non-LAN state gets the
            // mobile-data text.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                NetStateLabel.text = "网络已断开，请检查网络状态";
            }
            else
            {
                NetStateLabel.text = "你正在使用非wifi网络，继续游戏将产生流量费用";
            }

           // Waits 0.1 s before measuring the label's printed size.
           Invoke("SetBGSize", 0.1f);
        }
        else
        {
            StopAnim();
        }
    }

    void SetBGSize()
    {
        if (NetStateLabel.bitmapFont == null)
        {
            NetStateLabel.bitmapFont = Global.mFont14;
        }
        NetStateLabel.UpdateNGUIText();
        // Pads the printed text by 10 on each axis: a 300 x 40 label gives a 310 x 50 background,
        // so the tip slides down 50 units.
        NetStateBG.width = (int)NetStateLabel.printedSize.x + 10;
        NetStateBG.height = (int)NetStateLabel.printedSize.y + 10;
        BoxCollider bc = NetStateBG.GetComponent<BoxCollider>();
        if (bc != null)
        {
            bc.size = new Vector3(NetStateBG.width, 160, 0);
            bc.center = new Vector3(0, -45, 0);
        }
        ShowTipAnim();
    }

    void ShowTipAnim()
    {
        this.gameObject.transform.localPosition = 
            new Vector3(0, Global.mRTAnchor.transform.localPosition.y, 0);
        iTween.MoveTo(this.gameObject, iTween.Hash("position",
            new Vector3(0, Global.mRTAnchor.transform.localPosition.y - NetStateBG.height, 0),
             "time", animtime, "EaseType", iTween.EaseType.linear, "islocal", true));
        // Hiding starts after the slide plus the display time, 0.3 + 10 = 10.3 s.
        Invoke("HideTipAnim", animtime + showtime);
    }

    void HideTipAnim()
    { 
        iTween.MoveTo(this.gameObject, iTween.Hash("position", 
            new Vector3(0, Global.mRTAnchor.transform.localPosition.y, 0), 
            "time", animtime, "EaseType", iTween.EaseType.linear, "islocal", true));
        Invoke("StopAnim", animtime);
    }

    void StopAnim()
    {
        Destroy(this.gameObject);
    }

    void OnDestroy()
    {
        // Stops tweens on this object when it is destroyed, including early destruction mid-slide.
        iTween.Stop(this.gameObject);
    }
}
