/*
 * Plays a short PK countdown from 5 to 0 as sprite digits. The widget starts just outside the left
 * edge and slides in, across and out through three chained tweens. Counting starts only after the
 * last tween calls onAnimationEnd. Then, once per real second, it shows the digit sprite for the
 * seconds left and shrinks it from 10x scale. At 0 it sizes the sprite and slides it out again,
 * and once the elapsed whole seconds pass the limit it closes the "pkcounttime" window.
 */
using UnityEngine;
using AFEngine;
using InterMsg;

public class PKCOUNTTIME : MonoBehaviour
{
    public UISprite Tex;
    private int limittime;
    private float counttime;
    private int lefttime;
    private float dealtime;
    private bool initflag;

    // Use this for initialization
    void Start()
    {
        // Places the widget 100 units beyond the left edge, assuming the right-top anchor mirrors
        // it.
        gameObject.transform.localPosition = new Vector3(-Global.mRTAnchor.transform.localPosition.x - 100, 0, 0);
        // The limit is fixed at six seconds. Because the first tick comes after about one second,
        // 5 is the first digit shown.
        setData(6);
    }

    public void setData(int time)
    {
        limittime = time;
        iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(-80, 0, gameObject.transform.localPosition.z),
                 "time", 0.5f, "EaseType", iTween.EaseType.linear, "islocal", true, "onComplete", "onAnimationHalf1", "onCompleteTarget", gameObject));
    }

    void OnDestroy()
    {
        // Stops pending tweens so their onComplete callbacks do not fire on a destroyed object.
        iTween.Stop(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (!initflag)
            return;

        // Divided by timeScale so the count follows real time whatever the game speed.
        counttime += Time.deltaTime / Time.timeScale;
        dealtime += Time.deltaTime / Time.timeScale;
        if (dealtime >= 1.0f)
        {
            dealtime = 0.0f;
            if (limittime >= (int)counttime)
            {
                lefttime = limittime - (int)counttime;
                // When 5 shows, the widget snaps to the centre, wherever the intro tweens left it.
                if (lefttime == 5)
                {
                    gameObject.transform.localPosition = new Vector3(0, 0, gameObject.transform.localPosition.z);
                }
                // Sprite names are the bare numbers of seconds left; MakePixelPerfect resizes the
                // sprite to its native size.
                Tex.spriteName = "" + lefttime;
                Tex.MakePixelPerfect();
                if (Tex.spriteName == "0")
                {
                    // The "0" sprite gets a fixed 126×68 size and then slides out to the right
                    // instead of pulsing.
                    Tex.gameObject.transform.localScale = Vector3.one;
                    Tex.width = 126;
                    Tex.height = 68;
                    iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(Global.mRTAnchor.transform.localPosition.x + 100, 0, gameObject.transform.localPosition.z),
                        "time", 0.7f, "EaseType", iTween.EaseType.linear, "islocal", true, "onComplete", "onAnimationEnd", "onCompleteTarget", gameObject));
                }
                else
                {
                    // Each other digit pops in at 10x scale and shrinks to normal over one second,
                    // matching the tick interval.
                    gameObject.transform.localScale = new Vector3(10, 10, 1);
                    iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1, 1, 1), "time", 1f, "easeType", iTween.EaseType.linear, "islocal", true));
                }
            }
            else
                AFUIManager.GetInstance().Close("pkcounttime");
        }
    }

    /// <summary>
    /// Second leg of the intro: from x -80 to 80 over one second.
    /// </summary>
    void onAnimationHalf1()
    {
        iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(80, 0, gameObject.transform.localPosition.z),
                 "time", 1f, "EaseType", iTween.EaseType.linear, "islocal", true, "onComplete", "onAnimationHalf2", "onCompleteTarget", gameObject));
    }

    void onAnimationHalf2()
    {
        iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(Global.mRTAnchor.transform.localPosition.x + 100, 0, gameObject.transform.localPosition.z),
                 "time", 0.5f, "EaseType", iTween.EaseType.linear, "islocal", true, "onComplete", "onAnimationEnd", "onCompleteTarget", gameObject));
    }

    /// <summary>
    /// Enables counting in Update. It is reached after the intro and again after the exit slide,
    /// when it has no further effect.
    /// </summary>
    void onAnimationEnd()
    {
        initflag = true;
    }
}
