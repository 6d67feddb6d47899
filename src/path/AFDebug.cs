/*
 * Shows debug messages in a label that fades out. DebugLog appends a line and restarts a 3-second
 * timer, after which HideLabel lowers the alpha every 0.1 seconds until the text is cleared;
 * InitPos places the object relative to Global.mRTAnchor.
 */
using UnityEngine;
using AFEngine;

public class AFDebug : MonoBehaviour {
    public UILabel DebugLabel;

    void OnEnable() {
        gameObject.SetActive(false);
    }

    void OnDisable() {
        MsgDispatch.RemoveListener((int)MsgID.MsgID_Error, DebugLog);
        MsgDispatch.RemoveListener((int)MsgID.MsgID_SLoginGameReady, InitPos);
    }

    void DebugLog(object debug) {
        DebugLabel.alpha = 1;
        if (string.IsNullOrEmpty(DebugLabel.text)) {
            DebugLabel.text += "Debug : " + (string)debug;
        } else {
            // Once the text passes 500 characters it is wiped before the new line is added, which
            // keeps the label's length bounded.
            if (DebugLabel.text.Length > 500) {
                DebugLabel.text = string.Empty;
            }
            DebugLabel.text += ("\n" + "Debug : " + (string)debug);
        }
        CancelInvoke("HideLabel");
        // Cancelling first makes each new message restart the 3-second delay instead of stacking
        // fades; from alpha 1, seven 0.15 steps reach -0.05 and the eighth tick clears.
        InvokeRepeating("HideLabel", 3, 0.1f);
    }

    void HideLabel() {
        if (DebugLabel.alpha > 0) {
            DebugLabel.alpha -= 0.15f;
        } else {
            CancelInvoke("HideLabel");
            DebugLabel.alpha = 0;
            DebugLabel.text = string.Empty;
        }
    }

    void InitPos(object param = null) {
        transform.localPosition = new Vector3(15 - Global.mRTAnchor.transform.localPosition.x, 15 - Global.mRTAnchor.transform.localPosition.y, 0);
    }
}
