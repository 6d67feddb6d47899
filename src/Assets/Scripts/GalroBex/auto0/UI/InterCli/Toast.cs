/*
 * Drives a panel fed by NPC talk messages whose talkid selects the action. Talkid 0 sets the
 * header (time, remaining count, page size) and the NPC id. Above 10000 it opens BuyPanel, and
 * above 1000 it updates one Wine row and decrements the remaining count. Any other talkid rebuilds
 * the grid of Wine rows for that page. Listeners added in Awake and removed in OnDestroy feed it
 * window-3 talk messages and refresh row counts on item changes. Header setup requests "101" from
 * the NPC, and when the countdown ends CountOver waits two seconds and requests "100".
 */
using System;
using System.Collections.Generic;
using AFEngine;
using InterMsg;
using UnityEngine;

/// <summary>
/// 烤火面板（新）
/// </summary>
public class NewToast : AFUI {
    public UILabel labelRemainCount;
    public UILabel labelTime;
    public UILabel labelTimeDesciption;
    public UIScrollBar mScroll;
    public GameObject winePrefab;
    public UIGrid wineGrid;
    public BuyPanel buyPanel;
    /// <summary>
    /// NPC source id taken from the talkid 0 message; it is given to BuyPanel and to every row, so
    /// it must arrive before buy or page messages.
    /// </summary>
    public int toastID = 0;

    private int _pageItemMaxNum = 0;
    /// <summary>
    /// Stays -1 until a page message arrives.
    /// </summary>
    private int _currentPage = -1;

    public override void AFUIInit(object param) {
        SetData((Dictionary<object, object>) param);
    }

    private void Awake() {
        mScroll.Karl_IsChange = true;
        mScroll.barSize = 0.125f;
        MsgDispatch.AddListener((int) UIMsgCmd.NpcTalkWindow, OnNpcTalkWindow);
        MsgDispatch.AddListener((int) DeclareMgrCmd.PLAYER_ITEM_CHANGE, OnItemChange);
    }

    private void OnDestroy() {
        MsgDispatch.RemoveListener((int) UIMsgCmd.NpcTalkWindow, OnNpcTalkWindow);
        MsgDispatch.RemoveListener((int) DeclareMgrCmd.PLAYER_ITEM_CHANGE, OnItemChange);
    }

    private void OnNpcTalkWindow(object param) {
        Dictionary<object, object> dictionary = (Dictionary<object, object>) param;
        int type = (int) dictionary["windowid"];
        // Only window id 3 belongs to this panel.
        if (type == 3) {
            SetData(dictionary);
        }
    }

    void OnItemChange(object param) {
        RefreshWineNums();
    }

    public void SetData(Dictionary<object, object> param) {
        int talkId = (int) param["talkid"];
        string msg = (string) param["msg"];
        // The order of the tests matters, because a talkid such as 10005 is also above 1000 and
        // must reach BuyWine first.
        if (talkId == 0) {
            // srcid arrives boxed as uint, so it is unboxed as uint and then converted; unboxing
            // it straight to int would throw.
            toastID = (int) (uint) param["srcid"];
            ParseTipMsg(msg);
        }
        else if (talkId > 10000) {
            BuyWine(talkId, msg);
        }
        else if (talkId > 1000) {
            RefreshDrinkButton(talkId, msg);
        }
        else {
            _currentPage = talkId;
            ClearItems();
            ParseItemsMsg(msg);
        }
    }

    private void BuyWine(int talkid, string msg) {
        // Fields come from the first '?' part, split by commas into name, money type and price,
        // e.g. "A,1,50?x" gives name "A", type 1 and price "50".
        string[] items = msg.Split(new char[] {'?'})[0].Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
        buyPanel.mname = items[0];
        int.TryParse(items[1], out buyPanel.moneyType);
        buyPanel.price = items[2];
        buyPanel.talkid = talkid;
        buyPanel.npcid = toastID;
        buyPanel.InitializeBuy();
    }

    public void RefreshWineNums() {
        foreach (Transform item in wineGrid.transform) {
            Wine wine = item.GetComponent<Wine>();
            if (wine != null) {
                wine.SetIconAndNumAndEffect();
            }
        }
    }

    private void RefreshDrinkButton(int talkId, string msg) {
        foreach (Transform child in wineGrid.transform) {
            Wine wine = child.gameObject.GetComponent<Wine>();
            // Each row whose item id equals talkId is updated, and each match decrements the
            // remaining count once.
            if (wine != null && wine.GetItemId() == talkId) {
                wine.SetButtonTextAndCountDown(msg);
                LeftDrink();
            }
        }
    }

    private void LeftDrink() {
        // The remaining count stops at 0.
        if (labelRemainCount.text == "0") {
            return;
        }
        int currentValue;
        int.TryParse(labelRemainCount.text, out currentValue);
        labelRemainCount.text = (currentValue - 1) + string.Empty;
    }

    private void ClearItems() {
        foreach (Transform child in wineGrid.transform) {
            GameObject.Destroy(child.gameObject);
        }
        // Destroy only takes effect at the end of the frame, so the children are detached at once
        // to keep Reposition and later loops from seeing them.
        wineGrid.transform.DetachChildren();
    }

    void ParseItemsMsg(string msg) {
        string[] items;
        // Needs at least two non-empty '?' parts; rows in the first part are separated by ':' and
        // their fields by ','.
        if (!isSplitLengthRight(msg, out items)) {
            return;
        }
        string[] itemCollection = items[0].Split(new char[] {':'}, StringSplitOptions.RemoveEmptyEntries);
        WineDetail detail;
        for (int i = 0; i < itemCollection.Length; i++) {
            string[] item = itemCollection[i].Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
            ConstructItemDetail(out detail, item);
            AddPageInfoToItemDetail(i, ref detail);
            SetItem(detail);
        }
        wineGrid.Reposition();
    }

    void AddPageInfoToItemDetail(int i, ref WineDetail detail) {
        detail.pgDetail.page = _currentPage;
        // Order is 1-based within the page.
        detail.pgDetail.order = i + 1;
        detail.pgDetail.npcID = toastID;
        detail.pgDetail.pageItemMaxNum = _pageItemMaxNum;
    }

    void SetItem(WineDetail detail) {
        GameObject go = Instantiate(winePrefab, Vector3.one, Quaternion.identity) as GameObject;
        // The scale is reset after reparenting so the row keeps unit scale under the grid.
        go.transform.parent = wineGrid.transform;
        go.transform.localScale = Vector3.one;
        Wine w = go.GetComponent<Wine>();
        w.setDetail(detail);
        w.SetScrollView(wineGrid.GetComponentInParent<UIScrollView>());
    }

    /// <summary>
    /// Field layout is name, button count, drink text, drink state, then cube text and cube state
    /// only when the count is 2, then exp and description. That makes 6 or 8 fields, and fewer
    /// throws IndexOutOfRangeException.
    /// </summary>
    private static void ConstructItemDetail(out WineDetail detail, string[] item) {
        detail = new WineDetail();
        int index = 0;
        detail.name = item[index++];
        int.TryParse(item[index++], out detail.btn_num);
        detail.btn_drink_text = item[index++];
        int.TryParse(item[index++], out detail.btn_drink_state);
        if (detail.btn_num == 2) {
            detail.btn_cube_text = item[index++];
            int.TryParse(item[index++], out detail.btn_cube_state);
        }
        int.TryParse(item[index++], out detail.exp);
        detail.descript = item[index++];
    }

    void ParseTipMsg(string msg) {
        string[] items;
        if (!isSplitLengthRight(msg, out items)) {
            return;
        }
        string[] datails = items[0].Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
        // The header needs four fields: time, remaining count, an unread third field and page
        // size.
        if (datails.Length < 4) {
            return;
        }
        SetTopTips(datails);
    }

    private bool isSplitLengthRight(string msg, out string[] items) {
        items = msg.Split(new char[] { '?' }, StringSplitOptions.RemoveEmptyEntries);
        return items.Length >= 2;
    }

    void SetTopTips(string[] splits) {
        labelTime.text = splits[0];
        labelRemainCount.text = splits[1];
        int.TryParse(splits[3], out _pageItemMaxNum);

        Global.mInterClient.NpcTalk(toastID, "101");
        UpTipsSet();
        Wine.RefreshButtonText(labelTime, 1, this, CountOver);
    }

    private void UpTipsSet() {
        // A "-" in the time text selects the wording for an event in progress; otherwise the
        // wording counts down to the next event.
        if (labelTime.text.Contains("-")) {
            labelTimeDesciption.text = "烤火经验翻倍进行中！距离本次活动结束还有：";
            labelTimeDesciption.transform.localPosition = new Vector3(188f, 185f, 0f);
            labelTime.transform.localPosition = new Vector3(209f, 185f, 0f);
        }
        else {
            labelTimeDesciption.text = "每天12:30-13:30烤火经验翻倍，距离下次活动开启还有：";
            labelTimeDesciption.transform.localPosition = new Vector3(238f, 185f, 0f);
            labelTime.transform.localPosition = new Vector3(288f, 185f, 0f);
        }
    }

    public void CountOver() {
        labelTime.text = "准备中...";
        // Invoke finds RefreshPanel by name, so renaming that method silently stops the refresh.
        Invoke("RefreshPanel", 2.0f);
    }

    void RefreshPanel() {
        Global.mInterClient.NpcTalk(toastID, "100");
    }

    public void Close() {
        AFUIManager.GetInstance().Close("toastpanel");
    }
}
