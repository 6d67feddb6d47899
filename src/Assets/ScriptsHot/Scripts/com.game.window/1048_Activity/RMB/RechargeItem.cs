/*
 * Parses one reward entry of the form "typeId&amount" and passes the parsed type id and the amount
 * text to the inherited AutoSetData.
 */
using UnityEngine;
using LitJson;
using System;

public class RechargeItem : RewardItem
{
    public UIDragScrollView dragView;

    private string numberStr;

    public void Init(string content)
    {
        string[] theContent = content.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
        numberStr = theContent[1];
        HandleTypeId(theContent[0]);
    }

    public void SetDragView(UIScrollView view)
    {
        dragView.scrollView = view;
    }

    private void HandleTypeId(string typeIdStr)
    {
        int intTypeId = int.Parse(typeIdStr);
        AutoSetData(intTypeId, numberStr);
    }
}
