/*
 * Fills one row of a ranking list and plays a short glow on it when asked. Rows are filled either
 * from a JSON object or from a colon-separated string, and both paths end in Init. Init also stops
 * any glow in progress and, when the row is active, moves the VIP icon behind the name once the
 * label's font is available. ShowLight runs the BeginLight coroutine, which fades the side lights
 * in and out and then calls the supplied callback. A caller can chain glows from row to row this
 * way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class RMBRankingItem : MonoBehaviour
{
    public UILabel labelRank;
    public UILabel labelName;
    public UILabel labelJob;
    public UILabel labelLevel;
    public UILabel labelCharge;

    public UISprite spriteRankIcon;
    public UISprite spriteVipIcon;

    public UISprite lightLeft;
    public UISprite lightRight;

    private LightCallBack callback;
    private static Dictionary<string, int> nu;

    private void Start()
    {
        // Also started from Init while active, because coroutines can't start on an inactive
        // object.
        StartCoroutine(AdjustVipIconPosition());
    }

    private void OnDisable()
    {
    }

    public void ShowLight(LightCallBack callback)
    {
        this.callback = callback;
        // On an inactive row nothing starts, so the callback never runs and a chain of glows stops
        // here.
        if (gameObject.activeInHierarchy)
        {
            // Started by name so that StopCoroutine by the same name, used here and in Init, can
            // cancel it.
            StopCoroutine("BeginLight");
            StartCoroutine("BeginLight");
        }
    }

    private IEnumerator BeginLight()
    {
        int nowFrame = 1;
        // Frames 1 to 15 raise alpha from 1/15 to 1, and frames 16 to 30 lower it from 14/15 to 0.
        // Each frame waits about 1/60s, about half a second in all.
        while (nowFrame <= 15f)
        {
            float theAlpha = nowFrame / 15f;
            lightLeft.alpha = theAlpha;
            lightRight.alpha = theAlpha;
            nowFrame += 1;
            yield return new WaitForSeconds(0.016666668f);
        }

        while (nowFrame <= 30f)
        {
            float theAlpha = 1f - (nowFrame - 15f) / 15f;
            lightLeft.alpha = theAlpha;
            lightRight.alpha = theAlpha;
            nowFrame += 1;
            yield return new WaitForSeconds(0.016666668f);
        }
        callback.Invoke();
    }

    public void InitWithJsonData(int rank, JsonData jData)
    {
        string theName = jData["chrname"].ToString();
        string theJob = jData["job"].ToString();
        string theLevel = jData["lv"].ToString();
        string theNumber = jData["num"].ToString();
        bool isVip = int.Parse(jData["vip"].ToString()) == 1;
        Init(rank, theName, theJob, theLevel, theNumber, isVip);
    }

    /// <summary>
    /// Field 0 is the name, 1 the job code, 3 the level, 4 the rebirth level, 5 the amount and 6
    /// the VIP flag; field 2 is not read. Because empty entries are removed, an empty field shifts
    /// every later index.
    /// </summary>
    public void InitWithStringData(int rank, string data)
    {
        string[] theData = data.Split(new char[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries);
        string theName = theData[0];
        string theJob = theData[1];
        string theLevel = theData[3];
        string theRebirthLevel = theData[4];
        string theNumber = theData[5];
        bool isVip = int.Parse(theData[6]) == 1;

        // A nonzero rebirth level is put in brackets before the level. For example, fields 50 and
        // 2 show as "[2转]50".
        if (!theRebirthLevel.Equals("0"))
        {
            theLevel = "[" + theRebirthLevel + "转]" + theLevel;
        }
        Init(rank, theName, theJob, theLevel, theNumber, isVip);
    }

    private void Init(int rank, string name, string job, string level, string number, bool isVip)
    {
        // A reused row may still be glowing from earlier data, so the glow is stopped and both
        // lights are cleared.
        StopCoroutine("BeginLight");
        lightLeft.alpha = 0f;
        lightRight.alpha = 0f;
        labelRank.text = rank.ToString();
        labelName.text = name;
        TranslateJob(job);
        labelLevel.text = level;
        labelCharge.text = number;
        spriteVipIcon.gameObject.SetActive(isVip);
        CheckShowRankIcon(rank);
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(AdjustVipIconPosition());
        }
    }

    private void TranslateJob(string job)
    {
        // Only codes 100, 101 and 102 set the text; any other code leaves the previous text.
        switch (job)
        {
            case "100":
                labelJob.text = "[ff0000]战士[-]";
                break;
            case "101":
                labelJob.text = "[00ff00]法师[-]";
                break;
            case "102":
                labelJob.text = "[00ffff]道士[-]";
                break;
        }
    }

    private void CheckShowRankIcon(int rank)
    {
        // Ranks 1 to 3 get a medal icon, and every other rank hides it.
        switch (rank)
        {
            case 1:
                spriteRankIcon.spriteName = "jin1";
                spriteRankIcon.gameObject.SetActive(true);
                break;
            case 2:
                spriteRankIcon.spriteName = "yin2";
                spriteRankIcon.gameObject.SetActive(true);
                break;
            case 3:
                spriteRankIcon.spriteName = "tong3";
                spriteRankIcon.gameObject.SetActive(true);
                break;
            default:
                spriteRankIcon.gameObject.SetActive(false);
                break;
        }
    }

    private IEnumerator AdjustVipIconPosition()
    {
        // Checks about once per frame until the name label has a bitmap font, then puts the VIP
        // icon at the label's x plus its width, and stops.
        while (true)
        {
            yield return new WaitForSeconds(0.016666668f);
            if (labelName.bitmapFont == null)
            {
                continue;
            }
            Vector3 pos = labelName.transform.localPosition;
            pos.x += labelName.width;
            spriteVipIcon.transform.localPosition = pos;
            break;
        }
    }

    public delegate void LightCallBack();
}
