/*
 * Drives one shared reward window that shows one of six reward menus, picked by the menu name
 * passed to Requestor. Requestor stores that name in mType, sets the header art and asks the
 * server for the list through IconTalk. The reply comes back as an NPC-talk message: talkid 0
 * rebuilds the whole list through SetData, and talkid 1 marks one entry claimed through ButtonSet.
 * SetData clears the old rows and calls the parser for mType. Each parser splits a delimited
 * string, clones one Item row per entry under ListItem, registers its SevenDayObj in mObjList and
 * sets its claim button. mType must be set before replies arrive, because SetData, ButtonSet and
 * SetDragPanel all branch on it.
 */
using System;
using System.Collections.Generic;
using InterMsg;
using AFEngine;
using UnityEngine;

public class SevenDay : CustomBehavior
{
    public UIPanel DragPanel;
    public UITexture TopBG;
    public UIGrid mGrid;
    public GameObject ListItem;
    //获取领取礼包物品

    public string mType = string.Empty;
    /// <summary>
    /// Rows built by the last SetData, in creation order; ButtonSet searches this list and
    /// ClearDate empties it before each rebuild.
    /// </summary>
    public List<SevenDayObj> mObjList = new List<SevenDayObj>();

    /// <summary>
    /// Row prefab, cloned once per parsed entry; each clone must carry a SevenDayObj component,
    /// since the parsers use it without a null check.
    /// </summary>
    public GameObject Item;
    public GameObject mLeiJi;
    /// <summary>
    /// Fund purchase block; it is hidden at Start and shown again only when JiJin reads the fund
    /// state "E".
    /// </summary>
    public GameObject mJJ;
    public UISprite TopFont;
    public UILabel mMoney;
    public UILabel JJCoast;
    public UILabel JJButtonFont;
    public UISprite JJButtonBG;
    public UIScrollBar mScrollBar;

    /// <summary>
    /// First '_' field of the fund header; BuyJJ sends it back to the server as the IconTalk
    /// argument.
    /// </summary>
    private string JJEvent = string.Empty;
    /// <summary>
    /// Paired with OnDestroy, so the dispatcher stops calling OnNpcTalkWindow once this window is
    /// destroyed.
    /// </summary>
    private void Awake()
    {
        AFEngine.MsgDispatch.AddListener((int)MessageTitle.MSG_NPCTALK_WINDOW, OnNpcTalkWindow);
    }

    void OnDestroy()
    {
        AFEngine.MsgDispatch.RemoveListener((int)MessageTitle.MSG_NPCTALK_WINDOW, OnNpcTalkWindow);
    }

    void Start()
    {
        mJJ.SetActive(false);
        mScrollBar.barSize = 0.15095f;
        mScrollBar.Karl_IsChange = true;
    }

    /// <summary>
    /// param must be a Dictionary&lt;object, object&gt; holding boxed ints under "windowid" and
    /// "talkid" and a string under "msg"; a missing key or another type throws. Replies are not
    /// checked against mType, so any of the six window ids updates whichever menu is currently
    /// open.
    /// </summary>
    private void OnNpcTalkWindow(object param)
    {
        Dictionary<object, object> dic = (Dictionary<object, object>)param;
        int windowid = (int)dic["windowid"];
        int talkid = (int)dic["talkid"];
        string msg = (string)dic["msg"];

        if (windowid == 21 || windowid == 22 ||
            windowid == 33 || windowid == 37
            || windowid == 56 || windowid == 68)
        {
            // talkid 0 carries the full list and talkid 1 a single claim confirmation; any other
            // talkid is ignored.
            switch (talkid)
            {
                case 0:
                    this.SetData(msg);
                    break;
                case 1:
                    this.ButtonSet(msg);
                    break;
            }
        }
    }

    /// <summary>
    /// The first IconTalk argument names the requested menu; the list itself arrives later through
    /// OnNpcTalkWindow. An unknown menu name leaves path empty, sends no request and keeps the old
    /// header texture, but mType is still overwritten.
    /// </summary>
    public override void Requestor(FullShieldWindowMsg menu)
    {
        mType = menu.menu;
        string path = string.Empty;

        switch (mType)
        {
            case "七日豪礼":
                path = "LiBaoTexture/libao_bj1";
                TopFont.spriteName = "zi2";
                TopFont.gameObject.SetActive(true);
                Global.mInterClient.IconTalk("qrhl", string.Empty, "100");
                break;

            case "等级礼包":
                path = "LiBaoTexture/libao_dengji";
                TopFont.gameObject.SetActive(false);
                Global.mInterClient.IconTalk("djlb", string.Empty, "100");
                break;

            case "累充豪礼":
                path = "LiBaoTexture/libao_bj1";
                TopFont.spriteName = "zi";
                TopFont.gameObject.SetActive(true);
                Global.mInterClient.IconTalk("jfdh", string.Empty, "100");
                break;

            case "七日充值":
                path = "LiBaoTexture/libao_bj1";
                TopFont.spriteName = "qizi";
                TopFont.gameObject.SetActive(true);
                Global.mInterClient.IconTalk("qtcz", string.Empty, "100");
                break;

            case "在线奖励":
                path = "LiBaoTexture/libao_bj1";
                TopFont.spriteName = "zaixianzi";
                TopFont.gameObject.SetActive(true);
                Global.mInterClient.IconTalk("newcountdown", string.Empty, "100");
                break;

            case "成长基金":
                path = "LiBaoTexture/libao_jijin";
                TopFont.gameObject.SetActive(false);
                Global.mInterClient.IconTalk("foundation", string.Empty, "100");
                break;
        }

        // A null texture is only logged with its Resources path, so the header is left without a
        // texture.
        if (!string.IsNullOrEmpty(path))
        {
            TopBG.mainTexture = Global.TextAssetToTexture(path);
            if (TopBG.mainTexture == null)
            {
                Global.AFDebug("File Not Found\nAssets/Resources/" + path);
            }
        }

        // Runs even when TopFont was just hidden, so the sprite is resized to whichever sprite
        // name it holds.
        this.TopFont.MakePixelPerfect();

        SetDragPanel();
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    public void SetData(string mmsg)
    {
        // Every talkid 0 reply replaces the whole list; if mType matches no case, the list stays
        // empty.
        ClearDate();
        switch (mType)
        {
            case "七日豪礼":
                QiRiHaoLi(mmsg);
                break;

            case "等级礼包":
                DengJiLiBao(mmsg);
                break;

            case "累充豪礼":
                LeiChongHaoLi(mmsg);
                break;

            case "七日充值":
                QiRiChongZhi(mmsg);
                break;

            case "在线奖励":
                ZaiXianJiangLi(mmsg);
                break;

            case "成长基金":
                this.JiJin(mmsg);
                break;
        }

        // A full rebuild snaps into place; ButtonSet switches smoothing back on for single-row
        // changes.
        this.mGrid.animateSmoothly = false;
        mGrid.Reposition();

        // This also fires when mType matched no parser, or when every entry string was empty.
        if (this.mObjList.Count == 0)
        {
            Global.Alert("所有奖励均已领取！");
        }
    }

    /// <summary>
    /// Only the part of msg before '?' is used, as the key of the claimed row. Rows of the first
    /// four menus are matched on mParam and rows of the other two on BTMSG. Only the first match
    /// changes, and with no match the grid is still re-laid out.
    /// </summary>
    public void ButtonSet(string msg)
    {
        msg = msg.Split('?')[0];

        // For the fund menu, key "0" means the fund itself was bought, so the purchase block is
        // disabled and hidden; the row search below still runs with key "0".
        if (mType == "成长基金")
        {
            if (msg == "0")
            {
                JJButtonFont.text = "已购买";
                JJButtonFont.color = Color.gray;
                JJButtonBG.spriteName = "anniu_hui";
                mJJ.SetActive(false);
            }
        }

        switch (mType)
        {
            case "七日豪礼":
            case "等级礼包":
            case "七日充值":
            case "成长基金":
                for (int i = 0; i < this.mObjList.Count; i++)
                {
                    if (this.mObjList[i].mParam == msg)
                    {
                        this.mObjList[i].LQButtonFont.color = Color.gray;
                        this.mObjList[i].LQButtonFont.text = "已领取";
                        this.mObjList[i].LQButtonFont.spacingX = 8;
                        this.mObjList[i].LQButtonBG.spriteName = "huianniu";
                        // The row is deactivated, not destroyed, so it stays in mObjList until the
                        // next SetData.
                        mObjList[i].gameObject.SetActive(false);
                        mObjList[i].mEffect.SetActive(false);
                        break;
                    }
                }
                break;

            case "累充豪礼":
            case "在线奖励":
                for (int i = 0; i < this.mObjList.Count; i++)
                {
                    if (this.mObjList[i].BTMSG == msg)
                    {
                        this.mObjList[i].LQButtonFont.color = Color.gray;
                        this.mObjList[i].LQButtonFont.text = "已领取";
                        this.mObjList[i].LQButtonFont.spacingX = 8;
                        this.mObjList[i].LQButtonBG.spriteName = "huianniu";
                        mObjList[i].gameObject.SetActive(false);
                        mObjList[i].mEffect.SetActive(false);
                        break;
                    }
                }
                break;
        }

        // Unlike SetData, a single-row change animates the grid, then reapplies the panel layout
        // for mType.
        mGrid.animateSmoothly = true;
        mGrid.Reposition();
        SetDragPanel();
    }

    //七日豪礼
    private void QiRiHaoLi(string mmsg)
    {
        // Expects "start;items?has_canGet|...". Before '?' come the first day number and the
        // '#'-separated item lists. The first '|' field after '?' holds how many days are already
        // claimed and whether the next one can be claimed (1). For example, "5;a#b#c?2_1" makes
        // rows named 5, 6 and 7; the first two keep the prefab's button, and only the third turns
        // green.
        string[] m_param = mmsg.Split('?');
        int m_day_indx = 0;
        int.TryParse(m_param[0].Split(';')[0], out m_day_indx);
        string m_day_item = m_param[0].Split(';')[1];

        // If either field is empty, both stay -1: every row then passes i >= m_has and every
        // button goes grey.
        int m_has = -1;
        int m_can_get = -1;

        if (m_param[1].Split('|','|')[0].Split('_')[0] != string.Empty && m_param[1].Split('|', '|')[0].Split('_')[1] != string.Empty)
        {
            int.TryParse(m_param[1].Split('|', '|')[0].Split('_')[0], out m_has);
            int.TryParse(m_param[1].Split('|', '|')[0].Split('_')[1], out m_can_get);
        }

        // Empty segments are skipped but still advance i, so day numbers keep their place in the
        // string.
        string[] m_day_items = m_day_item.Split('#');

        for (int i = 0; i < m_day_items.Length; i++)
        {
            if (!string.IsNullOrEmpty(m_day_items[i]))
            {
                GameObject go = Instantiate(Item) as GameObject;

                go.transform.parent = ListItem.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;

                SevenDayObj sdo = go.GetComponent<SevenDayObj>();
                this.mObjList.Add(sdo);
                sdo.mType = this.mType;
                sdo.SetNeedParam(m_day_indx + i);
                go.name = (m_day_indx + i).ToString();

                // Every parser rewrites the item string the same way, '_' to ',' and 'x' to '*',
                // before it goes to SevenDayObj.SetData.
                sdo.SetData(m_day_item.Split('#')[i].Replace("_", ",").Replace("x", "*"));

                // Every row of this menu shares "1001"; ButtonSet matches this menu on mParam
                // instead.
                sdo.BTMSG = "1001";

                // Rows before m_has are not touched here, so their button keeps the prefab's
                // state.
                if (i >= m_has)
                {
                    if (i == m_has && m_can_get == 1)
                    {
                        sdo.LQButtonBG.spriteName = "lvanniu";
                        sdo.LQButtonFont.color = Color.white;
                        sdo.LQButton.GetComponent<Collider>().enabled = true;
                        sdo.mEffect.SetActive(true);
                    }
                    else
                    {
                        sdo.LQButtonBG.spriteName = "huianniu";
                        sdo.LQButtonFont.color = Color.gray;
                        sdo.LQButton.GetComponent<Collider>().enabled = false;
                        sdo.mEffect.SetActive(false);
                    }

                    sdo.LQButton.gameObject.SetActive(true);
                }
            }
        }
    }

    //等级礼包
    private void DengJiLiBao(string msg)
    {
        // Each '#' entry is "lv_reborn;items;index", read from the part before '?'. The need value
        // is reborn*100+lv, so "50_2;..." gives 250. Only the level and fund menus fill a row's
        // data and state in the switch below.
        msg = msg.Split('?')[0];

        string[] n_desc1 = msg.Split('#');

        for (int i = 0; i < n_desc1.Length; i++)
        {
            if (!string.IsNullOrEmpty(n_desc1[i]))
            {

                GameObject go = Instantiate(Item) as GameObject;

                go.transform.parent = ListItem.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;

                SevenDayObj sdo = go.GetComponent<SevenDayObj>();
                this.mObjList.Add(sdo);
                sdo.mType = this.mType;

                string[] msg1 = n_desc1[i].Split(';');
                if (msg1.Length > 0)
                {
                    switch (mType)
                    {
                        case "等级礼包":
                        case "成长基金":
                            int lv = 0;
                            int rebornlevel = 0;

                            string[] lvlStrArr = msg1[0].Split('_');

                            if (lvlStrArr.Length > 0)
                            {
                                int.TryParse(lvlStrArr[0], out lv);

                                if (lvlStrArr.Length > 1)
                                {
                                    int.TryParse(lvlStrArr[1], out rebornlevel);
                                }
                            }

                            // A missing reborn field leaves rebornlevel 0, so the need value
                            // equals lv.
                            sdo.SetNeedParam(rebornlevel * 100 + lv);

                            go.name = (rebornlevel * 100 + lv).ToString();

                            if (msg1.Length > 1)//获取内容
                            {
                                sdo.SetData(msg1[1].Replace("_", ",").Replace("x", "*"));

                                if (msg1.Length > 2)
                                {
                                    int indx = 0;
                                    int.TryParse(msg1[2], out indx);
                                    // For example, index 3 gives BTMSG "1003"; without a third
                                    // field, BTMSG is not set here.
                                    sdo.BTMSG = (1000 + indx).ToString();
                                }
                            }   

                            //根据等级控制领取状态
                            if (Global.mInterClient.mMainCharacter.mRebornLevel > rebornlevel)
                            {
                                // Reached when the character's reborn level is above the row's, so
                                // level is not compared and the button is enabled. A lower reborn
                                // level disables it, and only an equal one falls through to mLevel
                                // >= lv. For need 250, a character at reborn 2 and level 49 is
                                // grey, and at level 50 it is green.
                                sdo.LQButtonBG.spriteName = "lvanniu";
                                sdo.LQButtonFont.color = Color.white;
                                sdo.LQButton.GetComponent<Collider>().enabled = true;
                                sdo.LQButton.gameObject.SetActive(true);
                                sdo.mEffect.SetActive(true);
                            }
                            else if (Global.mInterClient.mMainCharacter.mRebornLevel < rebornlevel)
                            {
                                sdo.LQButtonBG.spriteName = "huianniu";
                                sdo.LQButtonFont.color = Color.gray;
                                sdo.LQButton.GetComponent<Collider>().enabled = false;
                                sdo.LQButton.gameObject.SetActive(true);
                                sdo.mEffect.SetActive(false);
                            }
                            else if (Global.mInterClient.mMainCharacter.mLevel >= lv)
                            {
                                sdo.LQButtonBG.spriteName = "lvanniu";
                                sdo.LQButtonFont.color = Color.white;
                                sdo.LQButton.GetComponent<Collider>().enabled = true;
                                sdo.LQButton.gameObject.SetActive(true);
                                sdo.mEffect.SetActive(true);
                            }
                            else
                            {
                                sdo.LQButtonBG.spriteName = "huianniu";
                                sdo.LQButtonFont.color = Color.gray;
                                sdo.LQButton.GetComponent<Collider>().enabled = false;
                                sdo.LQButton.gameObject.SetActive(true);
                                sdo.mEffect.SetActive(false);
                            }
                            break;
                    }
                }
            }
        }
    }

    //成长基金
    private void JiJin(string msg)
    {
        // The text before the first ';' is the fund header "event_price_state"; the rest is a
        // level-gift list. Fewer header fields skip the matching updates, so with no state field
        // the button keeps its previous look.
        string firstPara = msg.Split(';')[0];
        string[] paraArr = firstPara.Split('_');

        if (paraArr.Length > 0)
        {
            this.JJEvent = paraArr[0];
            if (paraArr.Length > 1)//价格
            {
                this.JJCoast.text = "花费" + paraArr[1] + "元宝";

                if (paraArr.Length > 2)//状态
                {
                    // E offers the purchase, D shows it greyed and O marks it bought; any other
                    // state leaves the button unchanged.
                    switch (paraArr[2])
                    {
                        case "E":
                            JJButtonFont.text = "购买基金";
                            JJButtonFont.color = Color.white;
                            JJButtonBG.spriteName = "anniu";
                            mJJ.SetActive(true);
                            break;

                        case "D":
                            JJButtonFont.text = "购买基金";
                            JJButtonFont.color = Color.gray;
                            JJButtonBG.spriteName = "anniu_hui";
                            mJJ.SetActive(false);
                            break;

                        case "O":
                            JJButtonFont.text = "已购买";
                            JJButtonFont.color = Color.gray;
                            JJButtonBG.spriteName = "anniu_hui";
                            mJJ.SetActive(false);
                            break;
                    }
                }
            }
        }

        // Removing the header and its ';' leaves the format DengJiLiBao parses; the rows get the
        // fund mType through that method's shared switch case.
        string lbMsg = msg.Replace(firstPara + ";", string.Empty);

        DengJiLiBao(lbMsg);
    }

    //累充豪礼
    private void LeiChongHaoLi(string msg)
    {
        // Expects "total_...:state_amount_key#items@...", taken from before '?'. The total is
        // shown divided by 10 in whole numbers, so 1999 shows as 199.
        msg = msg.Split('?')[0];

        int m_has = -1;

        int.TryParse(msg.Split(':')[0].Split('_')[0], out m_has);

        this.mMoney.text = (m_has / 10).ToString();

        // Only the second ':' segment is read for entries, and each '@' entry becomes one row.
        string[] m_param = msg.Split(':')[1].Split('@');

        for (int i = 0; i < m_param.Length; i++)
        {
            if (!string.IsNullOrEmpty(m_param[i]))
            {

                GameObject go = Instantiate(Item) as GameObject;

                go.transform.parent = ListItem.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;

                SevenDayObj sdo = go.GetComponent<SevenDayObj>();
                this.mObjList.Add(sdo);
                sdo.mType = this.mType;

                int nm_has = -1;
                int.TryParse(m_param[i].Split('#')[0].Split('_')[1], out nm_has);

                // The need value and row name are amount/10, truncated the same way as the total.
                sdo.SetNeedParam(nm_has / 10);

                go.name = (nm_has / 10).ToString();

                sdo.SetData(m_param[i].Split('#')[1].Replace("_", ",").Replace("x", "*"));

                // The third field is the claim key that ButtonSet matches for this menu.
                sdo.BTMSG = m_param[i].Split('#')[0].Split('_')[2];
                string s = m_param[i].Split('#')[0].Split('_')[0];
                // E enables the claim with its effect, D shows a grey disabled button, and O hides
                // the button; any other state keeps the prefab's look.
                switch (s)
                {
                    case "E":
                        sdo.LQButtonBG.spriteName = "lvanniu";
                        sdo.LQButtonFont.color = Color.white;
                        sdo.LQButton.GetComponent<Collider>().enabled = true;
                        sdo.LQButton.gameObject.SetActive(true);
                        sdo.mEffect.SetActive(true);
                        break;

                    case "D":
                        sdo.LQButtonBG.spriteName = "huianniu";
                        sdo.LQButtonFont.color = Color.gray;
                        sdo.LQButton.GetComponent<Collider>().enabled = false;
                        sdo.LQButton.gameObject.SetActive(true);
                        sdo.mEffect.SetActive(false);
                        break;

                    case "O":
                        sdo.LQButton.gameObject.SetActive(false);
                        sdo.mEffect.SetActive(false);
                        break;
                }
            }
        }
    }

    //七日充值
    private void QiRiChongZhi(string msg)
    {
        // Each '#' entry is "items_..._state_key": the last '_' field becomes BTMSG and the one
        // before it the state. Both are cut out before the items go to SetData. For example,
        // "101x2_102x1_4_k7" gives state "4" (claimable), key "k7" and items "101*2,102*1". Rows
        // are numbered i+1, so skipped empty entries still take a number.
        msg = msg.Split('?')[0];

        string[] n_desc1 = msg.Split('#');

         for (int i = 0; i < n_desc1.Length; i++)
        {
            if (!string.IsNullOrEmpty(n_desc1[i]))
            {
                GameObject go = Instantiate(Item) as GameObject;

                go.transform.parent = ListItem.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;

                SevenDayObj sdo = go.GetComponent<SevenDayObj>();
                this.mObjList.Add(sdo);
                sdo.mType = this.mType;
                sdo.SetNeedParam(i + 1);
                go.name = (i+1).ToString();

                string[] msg1 = n_desc1[i].Split('_');
                // An entry with fewer than three '_' fields still gets a row, but without data or
                // a button state.
                if (msg1.Length > 2)
                {
                    sdo.SetData(n_desc1[i].Replace("_" + msg1[msg1.Length -2 ] +"_"+ msg1[msg1.Length - 1], string.Empty).Replace("_", ",").Replace("x", "*"));
                    sdo.BTMSG = msg1[msg1.Length - 1];
                   

                    switch (msg1[msg1.Length -2])
                    {
                        //0或者没出现 充值次数不足
                        case "1":   //未开启
                            sdo.LQButtonBG.spriteName = "huianniu";
                            sdo.LQButtonFont.text = "未开启";
                            sdo.LQButtonFont.spacingX = 8;
                            sdo.LQButtonFont.color = Color.gray;
                            sdo.LQButton.GetComponent<Collider>().enabled = false;
                            sdo.LQButton.gameObject.SetActive(true);
                            sdo.mEffect.SetActive(false);
                            break;
                        case "2": //充值不足
                            sdo.LQButtonBG.spriteName = "huianniu";
                            sdo.LQButtonFont.color = Color.gray;
                            sdo.LQButton.GetComponent<Collider>().enabled = false;
                            sdo.LQButton.gameObject.SetActive(true);
                            sdo.mEffect.SetActive(false);
                            break;
                        case "3":   //已经领完奖
                            sdo.LQButtonBG.spriteName = "huianniu";
                            sdo.LQButtonFont.text = "已结束";
                            sdo.LQButtonFont.spacingX = 8;
                            sdo.LQButtonFont.color = Color.gray;
                            sdo.LQButton.GetComponent<Collider>().enabled = false;
                            sdo.LQButton.gameObject.SetActive(true);
                            sdo.mEffect.SetActive(false);
                            break;
                        case "4":  //可以领取
                            sdo.LQButtonBG.spriteName = "lvanniu"; ;
                            sdo.LQButtonFont.color = Color.white;
                            sdo.LQButton.GetComponent<Collider>().enabled = true;
                            sdo.LQButton.gameObject.SetActive(true);
                            sdo.mEffect.SetActive(true);
                            break;
                        case "5": //已经领取
                            sdo.LQButton.gameObject.SetActive(false);
                            sdo.mEffect.SetActive(false);
                            break;
                    }
                }
            }
        }
    }

    //在线奖励
    private void ZaiXianJiangLi(string msg)
    {
        // Each '#' entry is "seconds_state_key:items". The need value is whole minutes, so 1800
        // gives 30, while the row name keeps the raw seconds. Unlike LeiChongHaoLi, the state is
        // the second field here, not the first.
        string msg1 = msg.Split('?')[0];
        string[] n_desc1 = msg1.Split('#');

        for (int i = 0; i < n_desc1.Length; i++)
        {
            if (!string.IsNullOrEmpty(n_desc1[i]))
            {

                GameObject go = Instantiate(Item) as GameObject;

                go.transform.parent = ListItem.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;

                SevenDayObj sdo = go.GetComponent<SevenDayObj>();
                this.mObjList.Add(sdo);
                sdo.mType = this.mType;

                int time = 0;
                int.TryParse(n_desc1[i].Split(':')[0].Split('_')[0], out time);
                sdo.SetNeedParam(time / 60);

                go.name = time.ToString();

                sdo.SetData(n_desc1[i].Split(':')[1].Replace("_", ",").Replace("x", "*"));

                sdo.BTMSG = n_desc1[i].Split(':')[0].Split('_')[2];
                string s = n_desc1[i].Split(':')[0].Split('_')[1];
                // Same three states as LeiChongHaoLi; an unknown state keeps the prefab's look.
                switch (s)
                {
                    case "E":
                        sdo.LQButtonBG.spriteName = "lvanniu";
                        sdo.LQButtonFont.color = Color.white;
                        sdo.LQButton.GetComponent<Collider>().enabled = true;
                        sdo.LQButton.gameObject.SetActive(true);
                        sdo.mEffect.SetActive(true);
                        break;

                    case "D":
                        sdo.LQButtonBG.spriteName = "huianniu";
                        sdo.LQButtonFont.color = Color.gray;
                        sdo.LQButton.GetComponent<Collider>().enabled = false;
                        sdo.LQButton.gameObject.SetActive(true);
                        sdo.mEffect.SetActive(false);
                        break;

                    case "O":
                        sdo.LQButton.gameObject.SetActive(false);
                        sdo.mEffect.SetActive(false);
                        break;
                }
            }
        }
    }

    //清除数据
    private void ClearDate()
    {
        // Empties the list and destroys every row under ListItem, then resets the scroll bar to 0
        // for the new list.
        this.mObjList.Clear();
        foreach (Transform item in ListItem.transform)
        {
            Destroy(item.gameObject);
        }
        mScrollBar.value = 0;
    }

    private void SetDragPanel()
    {
        // Both clip regions share a top edge at y 76 (-94+340/2 and -124+400/2). For the
        // cumulative top-up menu, the region ends 60 units higher at the bottom, and the list
        // starts 60 units lower to leave room for the mLeiJi block.
        if (mType == "累充豪礼")
        {
            mLeiJi.SetActive(true);

            ListItem.transform.localPosition = new Vector3(99, -81, 0);
            DragPanel.clipOffset = new Vector2(0, 10);
            DragPanel.baseClipRegion = new Vector4(0, -94, 1040, 340);
            DragPanel.clipSoftness = new Vector2(1f, 1f);
        }
        else
        {
            mLeiJi.SetActive(false);

            ListItem.transform.localPosition = new Vector3(99, -21, 0);
            DragPanel.clipOffset = new Vector2(0, 10);
            DragPanel.baseClipRegion = new Vector4(0, -124, 1040, 400);
            DragPanel.clipSoftness = new Vector2(1f, 1f);
        }
    }

    //购买基金
    public void BuyJJ()
    {
        // Sends the event token from the last fund header read by JiJin. ButtonSet greys the
        // purchase button when a fund reply carries key "0".
        Global.mInterClient.IconTalk("foundation", string.Empty, this.JJEvent);
    }

    public void ButtonSound()
    {
        // Plays the shared UI sound through Global.
        Global.OpenCloseSound();
    }
}
