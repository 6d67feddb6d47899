/*
 * A popup that is opened with an item position and type ID, looks up the matching item in the main
 * character's inventory, dispatches message 32798 with an ItemParam, and fills the name and combat
 * power once the item definition arrives. It then counts down and uses the item through BagUseItem
 * on its own. Every close path goes through CloseChange, which drops the position from the chat
 * message's ItemList, clears ChatMessage.isChangItem and calls ShowItemChangePanel.
 */
using System;
using System.Collections.Generic;
using AFEngine;
using InterMsg;
using UnityEngine;

public class ChangItemTips : AFUI
{
    //戰鬥力, item名稱,時間
    public UILabel ZHANDOULI, NAME, TIME;
    public ButtonEffect mEffect;
    public int position;
    public int typeID;

    /// <summary>
    /// Matching inventory item. It stays null when no match is found, and CloseChange resets it.
    /// </summary>
    private InterItem It;
    private bool StartCountTime;
    private float cTime;
    private int TimeCount;

    public struct ChangeItemTipMsg
    {
        public Int32 pos;
        public Int32 typeID;
    }

    public override void AFUIInit(object param)
    {
        // The param must be a boxed ChangeItemTipMsg, or the unboxing cast in AddChangItemTip
        // throws InvalidCastException.
        AddChangItemTip(param);
    }

    void Start()
    {


        // Places the popup at a fixed offset from the global RT anchor, mirroring the anchor's y
        // coordinate.
        this.transform.localPosition = new Vector3(Global.mRTAnchor.transform.localPosition.x - 304.5f, -Global.mRTAnchor.transform.localPosition.y + 161.5f, 0);
        // Stays true while the popup is open. CloseChange sets it back to false.
        ChatMessage.isChangItem = true;
        mEffect.SetActive(false);
    }

    void FixedUpdate()
    {
        if (StartCountTime)
        {
            // Inside FixedUpdate, Time.deltaTime gives the fixed step, so cTime builds up real
            // seconds.
            cTime += Time.deltaTime;
            // Each full second advances TimeCount by one. After 1, 2 and 3 seconds the label shows
            // 2, 1 and 0. At 4 seconds the countdown stops and the item is used.
            if (TimeCount < 4 && cTime >= 1)
            {
                cTime = 0;
                TimeCount++;
                switch (TimeCount)
                {
                    case 1:
                        TIME.text = "[00ff00]2[-] 秒后自动装备";
                        break;
                    case 2:
                        TIME.text = "[00ff00]1[-] 秒后自动装备";
                        break;
                    case 3:
                        TIME.text = "[00ff00]0[-] 秒后自动装备";
                        break;
                    case 4:
                        TIME.text = string.Empty;
                        // Resets the counter and clears the flag before ChangeItem_Click, so the
                        // item is used only once.
                        TimeCount = 0;
                        StartCountTime = false;
                        ChangeItem_Click();

                        break;
                }

            }
        }
    }

    public void AddChangItemTip(object msg)
    {
        ChangeItemTipMsg mmg = (ChangeItemTipMsg)msg;
        position = mmg.pos;
        typeID = mmg.typeID;
        if (Global.mInterClient != null && Global.mInterClient.mMainCharacter != null && Global.mInterClient.mMainCharacter.mItems != null)
        {
            // Locks the item dictionary while scanning it.
            lock (Global.mInterClient.mMainCharacter.mItems)
            {
                foreach (var it in Global.mInterClient.mMainCharacter.mItems.Values)
                {
                    InterItem _It = it as InterItem;
                    // Picks the first item that matches both the type ID and the bag position.
                    if (_It.mTypeID == typeID && _It.mPosition == position)
                    {
                        It = _It;
                        break;
                    }
                }
            }
        }

        ItemParam param = new ItemParam();
        param.mParent = transform;
        param.mLocalPos = new Vector3(-135, 0, 0);
        param.mTypeID = typeID;
        param.mPos = position;
        // If no item matched, the message goes out with only the type ID and position.
        if (It != null)
        {
            param.mItem = It;
        }

        MsgDispatch.SendMsg(32798, param, false);
        EquipUtil.GetDesp(typeID, SetDesp, null);
        // Starts the auto-equip countdown that FixedUpdate runs.
        StartCountTime = true;
    }

    private void SetDesp(InterItemDef itemDef, object param)
    {
        // A null definition leaves the labels unchanged.
        if (itemDef != null)
        {
            NAME.text = itemDef.mName;
            ZHANDOULI.text = "+" + itemDef.mComatEffectiveness;
            // Quality 1 to 5 each get their own name color. Any other value shows white.
            switch (itemDef.mQuality)
            {
                case 1:
                    NAME.color = new Color(0, 177 / 255f, 1);
                    break;
                case 2:
                    NAME.color = new Color(192 / 255f, 0, 1);
                    break;
                case 3:
                    NAME.color = new Color(1, 250 / 255f, 0);
                    break;
                case 4:
                    NAME.color = new Color(1, (132 / 255f), 0);
                    break;
                case 5:
                    NAME.color = new Color(1, 0, 0);
                    break;
                default:
                    NAME.color = new Color(1, 1, 1);
                    break;
            }
        }
    }

    public void ChangeItem_Click()
    {
        //向服务器发送换装备

        Global.mInterClient.BagUseItem(position, typeID, 1);
        //关闭
        CloseChange(true);
    }
    /// <summary>
    /// 关闭按钮
    /// </summary>
    public void Close()
    {
        CloseChange(true);
    }

    public void CloseChange(bool gc_clean = true)
    {
        AFUIManager.GetInstance().Close("changitemtipspanel");
        // Removes this position so ShowItemChangePanel does not show it again.
        if (Global.uiMsgReceive._ChatMessage.ItemList.ContainsKey(position))
        {
            Global.uiMsgReceive._ChatMessage.ItemList.Remove(position);
        }
        ChatMessage.isChangItem = false;
        Global.uiMsgReceive._ChatMessage.ShowItemChangePanel();
        It = null;
    }

    public void ButtonSound()
    {
        Global.OpenCloseSound();
    }
}
