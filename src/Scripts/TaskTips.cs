/*
 * Shows a task tip: converts simple HTML markup in the message to NGUI text, fades the panel in
 * over 0.25 s, and closes "tasktipspanel" after it has stayed fully visible for 2.5 s. When
 * UIMsgReceive reports IsDie, the object moves to layer 12.
 */
using System;
using AF.Text;
using InterMsg;
using UnityEngine;

public class TaskTips : AFEngine.AFUI
{
    public UILabel TaskLabel;
    float time;
    public UIPanel mUIPanel;

    public override void AFUIInit(object param)
    {
        UIMsgReceive tUIMsgReceive = GameObject.Find("UI").GetComponent<UIMsgReceive>();
        if (tUIMsgReceive != null && tUIMsgReceive.IsDie)
        {
            base.gameObject.layer = 12;
        }

        if (Global.mRTAnchor != null)
        {
            // Sits 186 units above the anchor's mirrored y, e.g. anchor y 320 gives -134.
            base.gameObject.transform.localPosition = new Vector3(0, -Global.mRTAnchor.transform.localPosition.y + (115 + 35 + 36), 0);
        }
        AddTaskTips(param);

    }

    void Update()
    {
        // The timer only runs while alpha is exactly 1, after the fade completes; AddTaskTips
        // resets it to 0.
        if (mUIPanel.alpha == 1)
        {
            time += Time.deltaTime;
            if (time > 2.5f)
            {
                CloseTaskTipStart();
            }
        }
    }

    public void AddTaskTips(object msg)
    {
        string param = (string)msg;
        TaskLabel.text = TipStringHander(param);
        TweenAlpha tweener = UITweener.Begin<TweenAlpha>(base.gameObject, 0.25f);
        tweener.from = 0;
        tweener.to = 1f;
        time = 0;
    }

    /// <summary>
    /// Example: "&lt;font color='#ff0000'&gt;Go&lt;/font&gt;&lt;br&gt;" becomes "[ff0000]Go"
    /// followed by a newline.
    /// </summary>
    private string TipStringHander(string desp)
    {
        if (!string.IsNullOrEmpty(desp))
        {
            desp = desp.Replace("<br>", "\n");
            desp = desp.Replace("<br/>", "\n");
            desp = desp.Replace("</br>", string.Empty);
            desp = desp.Replace("<font color='#", "[");
            desp = desp.Replace("'>", "]");
            desp = desp.Replace("</font>", string.Empty);
        }

        return desp;
    }

    void OnDestroy()
    {
        iTween.Stop(this.gameObject);
    }

    private void CloseTaskTipStart(bool gc_clean = true)
    {
        AFUIManager.GetInstance().Close("tasktipspanel");
    }

}
