/*
 * Runs a ranking panel with two sources: an all-server list fetched as JSON over HTTP, and a
 * single-server list that arrives as text from a server-side talk script. Start requests the setup
 * with talk 100, and replies come through MsgDispatch message 13314 for window 71. Talk 0 brings
 * the banner file and which lists are open, talk 1 the description and talk 2 the single-server
 * rows. nowPage records which list is shown. Each refresh coroutine sends its next request only
 * while its own page is still current. On the all-server page a glow passes through the top rows
 * in a loop.
 */
using System.Collections;
using System.Collections.Generic;
using AFEngine;
using LitJson;
using UnityEngine;
using System;

public class RMBRankingPanel : MonoBehaviour
{
    /// <summary>
    /// Message id for talk-window replies; only those with windowid 71 are handled.
    /// </summary>
    private const int NpcTalkWindowMsg = 13314;

    public GameObject content;
    public UITexture activityBar;
    public UISprite spriteSelectOne;
    public UISprite spriteSelectTwo;
    public UISprite spriteSelectLabelOne;
    public UISprite spriteSelectLabelTwo;
    public GameObject selectOne;
    public GameObject selectTwo;
    public RMBRankingItem itemPrefab;
    public UIGrid grid;
    public UILabel myRankLabel;
    public UIScrollBar itemScrollBar;

    private bool isAllServerOpen;
    private bool isSingleServerOpen;
    private string activityDesciption;
    private List<RMBRankingItem> itemList = new List<RMBRankingItem>();

    #region PHP server

    // --> 当前页面
    private string nowPage = string.Empty;
    // --> 充值榜接口
    private string URL_RANKING = "http://" + config.defaultIP + "/server/getjson.php?func=getTopList";

    // --> 发光中奖效果
    private int nowLightIndex = 4;

    /// <summary>
    /// Supplies the channel string that PHPRanking splits into operator and platform.
    /// </summary>
    private Recieve receive;

    #endregion

    private void Start()
    {
        // The Recieve component is looked up by object name, so an object named AF_Recieve must
        // exist when Start runs.
        receive = GameObject.Find("AF_Recieve").GetComponent<Recieve>();
        InitData();
        TalkLua("100");
    }

    private void OnEnable()
    {
        MsgDispatch.AddListener(NpcTalkWindowMsg, OnNpcTalkWindow);
    }

    private void OnDisable()
    {
        MsgDispatch.RemoveListener(NpcTalkWindowMsg, OnNpcTalkWindow);
    }

    private void InitData()
    {
        itemScrollBar.barSize = 0.15f;
        itemScrollBar.Velvovan_IsChange = true;
        isAllServerOpen = false;
        isSingleServerOpen = false;
        ShowSelectButton();
    }

    private void OnNpcTalkWindow(object param)
    {
        // Everything after the first '?' in the message is dropped before it is parsed.
        Dictionary<object, object> theData = (Dictionary<object, object>)param;
        int windowid = (int)theData["windowid"];
        int talkId = (int)theData["talkid"];
        string msg = (string)theData["msg"];

        msg = msg.Split(new char[] { '?' }, StringSplitOptions.RemoveEmptyEntries)[0];

        if (windowid != 71)
        {
            return;
        }

        switch (talkId)
        {
            case 0:
                HandleTalk0(msg);
                break;
            case 1:
                activityDesciption = msg;
                PubHelp.Instance.ShowHelp("活动详情", activityDesciption, 99, "Default", 792, 412);
                break;
            case 2:
                ServerRanking(msg);
                break;
        }
    }

    private void HandleTalk0(string msg)
    {
        // The message has the form "banner_flags". For example, "x_10" loads banner x; the last
        // flag character '0' closes the all-server list, and the one before it, '1', opens the
        // single-server list.
        string[] theMsg = msg.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
        LoadActivityBarTexture(theMsg[0]);
        isAllServerOpen = IsNumberPosValue(theMsg[1], 1);
        isSingleServerOpen = IsNumberPosValue(theMsg[1], 2);
        ShowSelectButton();// --> must before onselectone, bcz onselectone may be run later
        OnSelectOne();
    }

    #region Lua Active

    private void LoadActivityBarTexture(string fileName)
    {
        string url = "data/rmbranking/" + fileName + ".png";
        Global.netload.LoadData(url, new LoadCallback(LoadActivityBarTextureDone), null, false);
    }

    private void LoadActivityBarTextureDone(object retValue, object param)
    {
        // If loading or decoding fails, content is left as it was; it is only switched on once the
        // banner is shown.
        byte[] fileByte = (byte[])retValue;
        if (fileByte == null)
        {
            return;
        }
        Texture2D tex2d = Global.byte2texture(fileByte);
        if (tex2d == null)
        {
            return;
        }
        activityBar.mainTexture = tex2d;
        activityBar.MakePixelPerfect();
        content.SetActive(true);
    }

    private void ServerRanking(string msg)
    {
        // The message has the form "rows#delay", where rows are joined by '@' and each row is a
        // colon-separated string. Rows equal to "0" mean no list is drawn and the current rows
        // stay.
        string[] theContent = msg.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
        bool isShowSingle = !theContent[0].Equals("0");

        if (isShowSingle)
        {
            ShowSingleServer(theContent[0]);
        }

        int delay = int.Parse(theContent[1]);
        // Changing the page to "single" stops the all-server refresh and the glow chain at their
        // next step.
        nowPage = "single";
        StartCoroutine(delayToRefreshServer(delay));

        // When both lists are open the single-server list sits on button two, so that button is
        // highlighted; otherwise it is on button one.
        if (isAllServerOpen)
        {
            SetButtonSprite("shangan_hei3", "shangan_hong3");
        }
        else
        {
            SetButtonSprite("shangan_hong3", "shangan_hei3");
        }
    }

    private void ShowSingleServer(string content)
    {
        string[] theContent = content.Split(new char[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
        PrepareItems(theContent.Length);
        for (int i = 0; i < theContent.Length; i++)
        {
            itemList[i].InitWithStringData(i + 1, theContent[i]);
        }
    }

    private IEnumerator delayToRefreshServer(int second)
    {
        // Each reply starts another delay, so the list is polled for as long as the single page
        // stays current.
        yield return new WaitForSeconds(second);
        if (nowPage.Equals("single"))
            TalkLua("102");
    }

    #endregion


    #region PHP Active

    private void PHPRanking()
    {
        string theChannel = receive.getChannel();
        string theOPerator = string.Empty;
        string thePlat = string.Empty;
        if (!string.IsNullOrEmpty(theChannel))
        {
            // Operator and platform are set only when the channel has at least two '_' parts;
            // otherwise both are sent empty.
            string[] theSubString = theChannel.Split(new char[] { '_' });
            if (theSubString.Length > 1)
            {
                theOPerator = theSubString[0];
                thePlat = theSubString[1];
            }
        }

        string theVersion = SDKApi.getVersion();
        string thePlayerName = DisplayMap.mLoginName;
        string theURL = URL_RANKING + "&operatiog=" + theOPerator + "&platform=" + thePlat + "&account=" + thePlayerName + "&version=" + theVersion;
        Global.netload.LoadText(theURL, new LoadCallback(PHPRankingDone), null, false);
    }

    private void PHPRankingDone(object retVal, object param)
    {
        // Set before the status check, so even a failed reply stops the single-server refresh.
        nowPage = "all";
        JsonData jData = JsonMapper.ToObject((string)retVal);

        if (jData["status"].ToString() != "1")
        {
            // A failed reply hides every row.
            PrepareItems(0);
            return;
        }

        int delay = int.Parse(jData["next_refresh"].ToString());
        StartCoroutine(delayToRefreshPHP(delay));

        string myRank = jData["my_rank"].ToString();
        myRankLabel.text = myRank;

        ShowAllServer(jData["data"]);
        SetButtonSprite("shangan_hong3", "shangan_hei3");
    }

    private IEnumerator delayToRefreshPHP(int second)
    {
        yield return new WaitForSeconds(second);
        if (nowPage.Equals("all"))
            PHPRanking();
    }

    private void ShowAllServer(JsonData jData)
    {
        // Redrawing the buttons resets their sprites, and TryLight starts a glow pass over the new
        // rows.
        PrepareItems(jData.Count);
        for (int i = 0; i < jData.Count; i++)
        {
            itemList[i].InitWithJsonData(i + 1, jData[i]);
        }

        ShowSelectButton();
        TryLight();
    }

    private void PrepareItems(int number)
    {
        // The pool only grows. With 10 pooled rows and 4 entries, rows 0 to 3 are shown and 4 to 9
        // hidden; with 12 entries, 2 new rows are made first.
        if (itemList.Count < number)
        {
            int difference = number - itemList.Count;
            MakeItems(difference);
        }

        for (int i = 0; i < itemList.Count; i++)
        {
            bool showOut = i < number;
            itemList[i].gameObject.SetActive(showOut);
        }

        grid.Reposition();
        // Each refill scrolls back to the top.
        itemScrollBar.value = 0f;
    }

    private void TryLight()
    {
        NextLight();
    }

    private void NextLight()
    {
        if (nowPage.Equals("single"))
        {
            return;
        }
        // The index goes 3, 2, 1 and then wraps to 3, so the glow cycles through ranks 3, 2 and 1.
        // Each row calls this method again when its glow ends, which keeps the loop going.
        nowLightIndex--;
        if (nowLightIndex == 0)
        {
            nowLightIndex = 3;
        }
        if (itemList.Count == 0)
        {
            return;
        }
        // Clamped to the pool size; with 2 pooled rows, an index of 3 becomes 2.
        while (nowLightIndex > itemList.Count)
        {
            nowLightIndex--;
        }
        itemList[nowLightIndex - 1].ShowLight(NextLight);
    }

    private void MakeItems(int number)
    {
        for (int i = 0; i < number; i++)
        {
            RMBRankingItem theNewItem = Instantiate(itemPrefab);
            // Scale is reset after reparenting so the row keeps its prefab size under the grid.
            theNewItem.transform.parent = grid.transform;
            theNewItem.transform.localScale = Vector3.one;
            itemList.Add(theNewItem);
        }
    }

    private void ShowSelectButton()
    {
        // With both lists open there are two buttons, all-server first. With one list open there
        // is a single button labelled for it. With neither, both buttons stay hidden.
        selectOne.gameObject.SetActive(false);
        selectTwo.gameObject.SetActive(false);
        if (isAllServerOpen && isSingleServerOpen)
        {
            selectOne.gameObject.SetActive(true);
            selectTwo.gameObject.SetActive(true);
            spriteSelectOne.spriteName = "shangan_hong3";
            spriteSelectTwo.spriteName = "shangan_hei3";
            spriteSelectLabelOne.spriteName = "quanqupaihang";
            spriteSelectLabelTwo.spriteName = "benqupaihang";
        }
        else if (isAllServerOpen)
        {
            selectOne.gameObject.SetActive(true);
            spriteSelectOne.spriteName = "shangan_hong3";
            spriteSelectLabelOne.spriteName = "quanqupaihang";
        }
        else if (isSingleServerOpen)
        {
            selectOne.gameObject.SetActive(true);
            spriteSelectOne.spriteName = "shangan_hong3";
            spriteSelectLabelOne.spriteName = "benqupaihang";
        }
        spriteSelectOne.MakePixelPerfect();
        spriteSelectTwo.MakePixelPerfect();
    }

    #endregion

    /// <summary>
    /// Button one means the all-server list when that is open, otherwise the single-server list. A
    /// request is sent only if that page isn't already shown.
    /// </summary>
    public void OnSelectOne()
    {
        SetButtonSprite("shangan_hong3", "shangan_hei3");
        if (isAllServerOpen)
        {
            if (!nowPage.Equals("all"))
                PHPRanking();
            return;
        }
        if (isSingleServerOpen)
        {
            if (!nowPage.Equals("single"))
                TalkLua("102");
        }
    }

    public void OnSelectTwo()
    {
        SetButtonSprite("shangan_hei3", "shangan_hong3");
        if (isSingleServerOpen)
        {
            if (!nowPage.Equals("single"))
                TalkLua("102");
        }
    }

    public void OnHelp()
    {
        if (activityDesciption != null)
        {
            PubHelp.Instance.ShowHelp("活动详情", activityDesciption, 99, "Default", 792, 412);
        }
        else
        {
            // The talk 1 reply stores the description and shows it, so later clicks use the stored
            // text.
            TalkLua("101");
        }
    }

    private void SetButtonSprite(string oneSpriteName, string twoSpriteName)
    {
        spriteSelectOne.spriteName = oneSpriteName;
        spriteSelectTwo.spriteName = twoSpriteName;
        spriteSelectOne.MakePixelPerfect();
        spriteSelectTwo.MakePixelPerfect();
    }

    private void TalkLua(string talkId)
    {
        Global.mInterClient.IconTalk("RMBRanking", string.Empty, talkId);
    }

    private bool IsNumberPosValue(string flags, int rightPosition)
    {
        if (rightPosition > 2)
        {
            return false;
        }
        // Positions count from the right end, and only 1 and 2 are valid. For "01", position 1 is
        // '1' (true) and position 2 is '0' (false); strings shorter than the position give false.
        return flags.Length >= rightPosition && flags[flags.Length - rightPosition].Equals('1');
    }
}
