/*
 * Runs a recharge-activity panel with activity buttons on the left and rows of reward items on the
 * right, built from text replies. Replies come through Init and through MsgDispatch message 13314
 * for window 40. Talk 0 builds the left buttons and clicks the first one. A click sends that
 * button's id with IconTalk "czhd" and highlights it. The talk 1 reply then clears the old rows
 * and rebuilds the right side from the new text.
 */
using System.Collections.Generic;
using AFEngine;
using UnityEngine;
using System;

public class RechargeActivity : CustomBehavior
{
    private const int NpcTalkWindowMsg = 13314;

    public UIMsgReceive uiMsgReceive;
    public Transform rechargeButtonItemTran;
    public Transform rechargeRowTran;
    public UILabel labelText;

    public UIScrollBar mScrollRightUp;
    public UIScrollBar mScrollRight;
    public UIScrollBar mScrollLeft;

    public RechargeActivityButton buttonResource;
    public RechargeRow rowResource;

    private List<RechargeActivityButton> buttonList = new List<RechargeActivityButton>();

    private void OnEnable()
    {
        MsgDispatch.AddListener(NpcTalkWindowMsg, OnNpcTalkWindow);
    }

    private void OnDisable()
    {
        MsgDispatch.RemoveListener(NpcTalkWindowMsg, OnNpcTalkWindow);
    }

    // --> Event
    private void OnNpcTalkWindow(object param)
    {
        Dictionary<object, object> theData = (Dictionary<object, object>)param;
        int windowid = (int)theData["windowid"];
        int talkId = (int)theData["talkid"];
        string msg = (string)theData["msg"];

        msg = msg.Split(new char[] { '?' }, StringSplitOptions.RemoveEmptyEntries)[0];

        if (windowid != 40)
        {
            return;
        }
        switch (talkId)
        {
            case 1:
                // The whole original dictionary is passed on, so the right-side parser strips the
                // '?' suffix again itself.
                Init(param);
                break;
        }
    }

    public override void Init(object msgP)
    {
        uiMsgReceive = UIMsgReceive.instance;
        // Expects a dictionary holding "talkid" and "msg".
        Dictionary<object, object> theData = (Dictionary<object, object>)msgP;
        HandleMsg((int)theData["talkid"], (string)theData["msg"]);
    }

    private void Start()
    {
        mScrollLeft.Velvovan_IsChange = true;
        mScrollRightUp.barSize = 0.387f;
        mScrollRightUp.Velvovan_IsChange = true;
        mScrollRight.Velvovan_IsChange = true;
    }

    #region handle msg

    private void HandleMsg(int talkid, string msg)
    {
        switch (talkid)
        {
            case 0:
                HandleLeftContent(msg);
                break;
            case 1:
                ResetPanel();
                HandleRightContent(msg);
                break;
        }
    }

    private void HandleLeftContent(string msg)
    {
        // The text before the first '?' has the form "description$name|id#name|id...". A bare "$"
        // is logged and ignored.
        string[] theContent = msg.Split(new char[] { '?' }, StringSplitOptions.RemoveEmptyEntries);
        if (theContent[0].Equals("$"))
        {
            Debug.Log("限时活动的msg不合法：" + msg);
            return;
        }
        theContent = theContent[0].Split(new char[] { '$' }, StringSplitOptions.RemoveEmptyEntries);
        // --> id = 0 description
        theContent = theContent[1].Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < theContent.Length; i++)
        {
            RechargeActivityButton theNewButton = Instantiate(buttonResource);
            theNewButton.transform.parent = rechargeButtonItemTran;
            theNewButton.transform.localScale = Vector3.one;
            // Buttons are stacked 82 units apart starting at y 247; the third button, i = 2, sits
            // at y 83.
            theNewButton.transform.localPosition = new Vector3(-1, 247 - i * 82, 0f);
            theNewButton.newInit(theContent[i], this);
            theNewButton.SetScrollView(rechargeButtonItemTran.GetComponent<UIScrollView>());
            buttonList.Add(theNewButton);
        }
        if (buttonList.Count > 0)
        {
            // Clicking the first button requests its content straight away, so the right side
            // fills without user input.
            buttonList[0].OnClick();
        }
    }

    private void ResetPanel()
    {
        // The old rows are collected before any new rows exist, so only old rows are destroyed.
        RechargeRow[] theRows = rechargeRowTran.GetComponentsInChildren<RechargeRow>();
        foreach (RechargeRow row in theRows)
        {
            Destroy(row.gameObject);
        }
        mScrollRightUp.value = 0f;
        mScrollRight.value = 0f;
    }

    private void HandleRightContent(string msg)
    {
        string[] theContent = msg.Split(new char[] { '?' }, StringSplitOptions.RemoveEmptyEntries);
        // The text before '?' has the form "label$rows", and the rows are passed on unsplit.
        theContent = theContent[0].Split(new char[] { '$' }, StringSplitOptions.RemoveEmptyEntries);
        labelText.text = theContent[0];
        HandleRowContent(theContent[1]);
    }

    private void HandleRowContent(string content)
    {
        string[] theContent = content.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < theContent.Length; i++)
        {
            RechargeRow theNewRow = Instantiate(rowResource);
            theNewRow.transform.parent = rechargeRowTran;
            theNewRow.transform.localScale = Vector3.one;
            // Rows are placed 135 units apart from y 40; the second row, i = 1, sits at y -95.
            theNewRow.transform.localPosition = new Vector3(-100, 40 - i * 135, 0f);

            theNewRow.Init(theContent[i], rechargeRowTran.GetComponent<UIScrollView>());
        }
    }

    #endregion

    #region UI event

    public void OnButtonClick(int id)
    {
        Global.OpenCloseSound();
        Global.mInterClient.IconTalk("czhd", string.Empty, id.ToString());
        // Exactly the button with the clicked id is lit, and all others are darkened.
        foreach (RechargeActivityButton btn in buttonList)
        {
            bool isLight = btn.GetId() == id;
            btn.SetButtonLight(isLight);
        }
    }

    public void OnRechargeClick()
    {
        Global.OpenCloseSound();
        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("开服活动", null, "充值"), null);
    }

    public void OnMallClick()
    {
        Global.OpenCloseSound();
        Global.mInterClient.VcoinShopList(0, 0);
    }
    #endregion

}
