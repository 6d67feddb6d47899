/*
 * Shows one broadcast banner: Init fills the sender name and VIP badge, removes numerically named
 * children left under the chat text, and builds the message text one frame later. FixedUpdate ages
 * the banner and steps an 18-frame sprite animation every 0.085 s. After six seconds it scrolls
 * the text left at 150 units per second, and after ten seconds it hides the banner. OnEnable
 * rescales the banner for screens narrower than 1280x720.
 */
using System.Collections;
using UnityEngine;

public class Trumpet : MonoBehaviour
{
    public ChatMessage message;
    public UIPanel innerPanel;
    public ChatText chatText;

    public UISprite BG;
    public UILabel nameTrumpt;
    public UISprite anim;
    public UISprite horn;
    public UISprite vip;

    int animCur = 0;
    float time = 0.0f;
    float aliveTime = 0.0f;

    float animTime = 0.085f;
    float aliveTimeLimit = 10.0f;
    float speed = 150.0f;

    int sleep = 6;

    /// <summary>
    /// Three passes through the same six frames; the animation stays on the last entry once animCur
    /// reaches the end.
    /// </summary>
    readonly string[] animNames = {
        "4", "5", "0", "1", "2", "3",
        "4", "5", "0", "1", "2", "3",
        "4", "5", "0", "1", "2", "3" };

    public void Init(string nameText, string text, bool isVIP)
    {
        gameObject.SetActive(true);

        nameTrumpt.text = nameText;
        vip.gameObject.SetActive(isVIP);

        chatText.label.text = string.Empty;
        // The text is laid out in a coroutine, so the ChatText setup happens on the next frame.
        StartCoroutine(DisplayText(nameText, text.Replace("vrl", "url")));

        Reset();
    }

    void Reset()
    {
        animCur = 0;
        aliveTime = 0.0f;

        gameObject.SetActive(true);

        int a;
        Transform tr = chatText.transform;
        GameObject delChild = null;
        for (int i = tr.childCount - 1; i >= 0; i--)
        {
            delChild = tr.GetChild(i).gameObject;
            // Children whose names parse as integers are destroyed; all other children are kept.
            if (int.TryParse(delChild.name, out a))
            {
                Destroy(delChild);
            }
        }
    }

    void OnEnable()
    {
        AdjustScreen();
    }

    void Update()
    {
        UpdateVipPosition();
    }

    void FixedUpdate()
    {
        // Past the limit the text is cleared and the object is deactivated, which ends further
        // ticks; the animation and scroll code below still run for this one tick.
        aliveTime += Time.fixedDeltaTime;

        //timeout
        if (aliveTime > aliveTimeLimit)
        {
            chatText.label.text = string.Empty;
            gameObject.SetActive(false);
            int a;
            for (int i = chatText.transform.childCount - 1; i >= 0; i--)
            {
                Transform tr = chatText.transform.GetChild(i);
                if (int.TryParse(tr.gameObject.name, out a))
                {
                    NGUITools.Destroy(tr.gameObject);
                }
            }
        }

        UpdateAnimation();

        if (aliveTime > sleep)
        {
            Vector3 pos = chatText.transform.localPosition;
            // Scrolls only while the label's right end (pos.x + width) lies past the clip region's
            // right edge (centre x plus half width), e.g. with clip x 0 and width 400, a 600-wide
            // label moves until pos.x reaches -400.
            if (chatText.label.width + pos.x > innerPanel.baseClipRegion.z * 0.5f +
                    innerPanel.baseClipRegion.x)
            {
                chatText.transform.localPosition = new Vector3(pos.x - speed * Time.fixedDeltaTime, pos.y, pos.z);
            }
        }
    }

    void UpdateVipPosition()
    {
        if (vip.gameObject.activeSelf)
        {
            //适应了名字的宽度
            vip.transform.localPosition = new Vector3(nameTrumpt.transform.localPosition.x + nameTrumpt.width - 10,
                0, 0);
            vip.transform.localScale = new Vector3(0.8f, 0.8f, 1);
        }
    }

    void UpdateAnimation()
    {
        if (animCur < animNames.Length)
        {
            time += Time.fixedDeltaTime;
            if (time > animTime)
            {
                anim.spriteName = animNames[animCur];
                time = 0.0f;
                ++animCur;
            }
        }
    }

    IEnumerator DisplayText(string nametext, string text)
    {
        yield return 0;

        chatText.gameObject.SetActive(true);
        chatText.init(message, 24, 435, 1, text, false);
        chatText.label.pivot = UIWidget.Pivot.Left;
        chatText.label.spacingY = 0;
        chatText.AttachPanel(innerPanel);
        chatText.transform.localPosition = new Vector3(BG.transform.localPosition.x - 58, BG.transform.localPosition.y, BG.transform.localPosition.z);
    }

    void AdjustScreen()
    {
        transform.localScale = DisplayMap.UICameraSize * Vector3.one;

        // On screens narrower than 16:9 the scale is multiplied by the actual width over the width
        // 16:9 would need, e.g. 1024x768 needs 1365.3, which gives 0.75.
        if ((float)Screen.width / Screen.height < (1280.0f / 720.0f))
        {
            float temp = ((float)Screen.height / 720) * 1280;
            float scale = (float)Screen.width / temp;
            transform.localScale = transform.localScale * scale;
        }
    }
}
