/*
 * Shows queued tip messages one at a time on a fading panel, then destroys itself. Each message
 * stays fully visible for AliveTime seconds and then fades over disappearTime. Update then shows
 * the next queued message, or calls CloseActivity, which destroys the object and sends a close
 * message. Server text is turned from HTML-like tags into coloured label markup before it is
 * shown.
 */
using System.Collections.Generic;
using UnityEngine;
using AFEngine;

public class ActivityTips : MonoBehaviour
{
    public UIPanel panel;
    public UILabel label;
    public UITexture BG;

    float time = 0f;
    public float AliveTime;
    public float disappearTime = 0.5f;

    Queue<string> messages;

    void Start()
    {
        messages = new Queue<string>();
        panel.transform.localPosition = new Vector3(0, 210, 0);
    }

    void Update()
    {
        // time counts the seconds since the current message was shown; ShowAcitivityTips resets it
        // to zero.
        time += Time.deltaTime;
        if (time > AliveTime)
        {
            // Alpha drops by 1/disappearTime per second, so with the default 0.5 it reaches zero
            // after half a second.
            panel.alpha -= 1.0f / disappearTime * Time.deltaTime;
            if (time > AliveTime + disappearTime)
            {
                if (messages.Count > 0)
                {
                    panel.alpha = 1f;
                    ShowAcitivityTips(messages.Dequeue());
                }
                else
                {
                    CloseActivity();
                }
            }
        }
    }

    /// <summary>
    /// With isFirst the message is shown at once, replacing the current text and restarting its
    /// timer; otherwise it waits its turn in the queue.
    /// </summary>
    public void AddAcitivityTips(string msg, bool isFirst = false)
    {
        if (isFirst)
        {
            ShowAcitivityTips(msg);
        }
        else
        {
            messages.Enqueue(msg);
        }
    }

    public void ShowAcitivityTips(string msg)
    {
        label.text = TipStringFilter(msg);
        // Labels taller than 25 units are left-aligned; shorter ones are centred.
        if (label.height > 25)
        {
            label.alignment = NGUIText.Alignment.Left;
        }
        else
        {
            label.alignment = NGUIText.Alignment.Center;
        }
        time = 0f;
    }

    public void CloseActivity(bool gc_clean = true)
    {
        Destroy(gameObject);
        MsgDispatch.SendMsg((int)EMsgId.EMSG_TIPS_CLOSED_BY_SELF, gc_clean);
    }

    /// <summary>
    /// 根据服务器消息转义人物描述客户端信息
    /// </summary>
    /// <returns>客户端格式描述消息</returns>
    /// <param name="desp">服务器端描述信息</param>
    private string TipStringFilter(string desp)
    {

        // For example, "a<br><font color='#ff0000'>b</font>" becomes "a\n[ff0000]b[-]". Null or
        // empty input yields only the outer colour tags.
        if (!string.IsNullOrEmpty(desp))
        {

            desp = desp.Replace("<br>", "\n");
            desp = desp.Replace("</br>", string.Empty);

            desp = desp.Replace("<font color='#", "[");
            desp = desp.Replace("'>", "]");
            desp = desp.Replace("' >", "]");
            desp = desp.Replace("</font>", "[-]");
        }
        // The whole text is wrapped in a default colour; an inner colour tag overrides it up to
        // its own [-].
        return "[f9ee1c]" + desp + "[-]";
    }
}
