/*
 * Drives one bottom-bar function button. Init stores a function name, and UpdateView compares the
 * level that DisplayGround.FunctionLevel requires for that name with the main character's level,
 * then refreshes the red-point badge from RedPointTipsData using the name plus "Module". While the
 * button is enabled, level-up messages and NPC talk messages for the MOUNT_UP window re-run
 * UpdateView, and red-point messages re-check only the badge. OnDisable removes the same three
 * listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AFEngine;
using InterMsg;

public class DownCenterButton : MonoBehaviour
{
    public UISprite sprite;
    public UILabel label;
    public GameObject redPoint;

    /// <summary>
    /// Null until Init runs. In that state HandleFunction returns early, and the red-point key
    /// becomes just "Module".
    /// </summary>
    private string functionName;

    public void Init(string functionName)
    {
        this.functionName = functionName;
        UpdateView();
    }

    void OnEnable()
    {

        MsgDispatch.AddListener((int)eMsgOperate.MSG_UPDATE_LEVEL, UpdateView);
        MsgDispatch.AddListener((int)eMsgOperate.eUpdateRedPointTip, OnUpdateRedPointTip);
        MsgDispatch.AddListener((int)eMsgOperate.eMsgNpcTalk, OnNpcTalkWindow);
    }
    void OnDisable()
    {
        MsgDispatch.RemoveListener((int)eMsgOperate.MSG_UPDATE_LEVEL, UpdateView);
        MsgDispatch.RemoveListener((int)eMsgOperate.eUpdateRedPointTip, OnUpdateRedPointTip);
        MsgDispatch.RemoveListener((int)eMsgOperate.eMsgNpcTalk, OnNpcTalkWindow);
    }

    void OnNpcTalkWindow(object param)
    {
        Dictionary<object, object> msg = (Dictionary<object, object>)param;
        int windowid = (int)msg["windowid"];
        string str = (string)msg["msg"];

        string[] strArray = str.Split(new char[] { '?' }, StringSplitOptions.RemoveEmptyEntries);
        str = strArray[0];

        // Only the MOUNT_UP talk window triggers a refresh; other talk windows leave the button as
        // it is.
        if (windowid != (int)eNPCTalkWinID.MOUNT_UP)
        {
            return;
        }

        UpdateView();
    }

    void UpdateView(object param = null)
    {
        HandleFunction();
        OnUpdateRedPointTip();
    }

    void HandleFunction()
    {
        if (functionName == null)
        {
            return;
        }

        if (!DisplayGround.FunctionLevel.ContainsKey(functionName))
        {
            return;
        }
        int level = DisplayGround.FunctionLevel[functionName]; // 功能要求等级

        // A character with any reborn level keeps whatever lock state the button already shows,
        // because the method returns before touching the label or sprite.
        if (Global.mInterClient.mMainCharacter.mRebornLevel > 0)
        {
            return;
        }
        int characterLevel = Global.mInterClient.mMainCharacter.mLevel; // 玩家当前等级

        // Example: a requirement of 30 at level 25 shows a red "Lv.30" and tints the sprite red.
        // At level 30 the label hides and the sprite returns to white.
        if (characterLevel < level)
        {
            label.text = "[ff0000]" + "Lv." + level + "[-]";
            label.gameObject.SetActive(true);
            sprite.color = new Color(1, 0, 0);
        }
        else
        {
            label.gameObject.SetActive(false);
            sprite.color = new Color(1, 1, 1);
        }
    }

    void OnUpdateRedPointTip(object param = null)
    {
        bool needTip = RedPointTipsData.CheckRedPoint(functionName + "Module");
        redPoint.SetActive(needTip);
    }
}
