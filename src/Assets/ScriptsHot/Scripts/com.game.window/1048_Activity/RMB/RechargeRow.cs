/*
 * Builds one reward row from text of the form "label*item|item|...". Each item is placed from x
 * -252 in 110-unit steps at y 44, so the third one sits at x -32.
 */
using UnityEngine;
using System;

public class RechargeRow : MonoBehaviour
{
    public UILabel labelText;
    public Transform itemPanel;
    public RechargeItem itemResource;

    public void Init(string content, UIScrollView view)
    {
        string[] theContent = content.Split(new char[] { '*' }, StringSplitOptions.RemoveEmptyEntries);
        labelText.text = theContent[0];
        HandleItemContent(theContent[1], view);
    }

    private void HandleItemContent(string content, UIScrollView view)
    {
        string[] theContent = content.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < theContent.Length; i++)
        {
            RechargeItem theRow = Instantiate(itemResource);
            theRow.transform.parent = itemPanel;
            theRow.transform.localScale = Vector3.one;
            theRow.transform.localPosition = new Vector3(-252 + i * 110, 44, 0f);
            theRow.Init(theContent[i]);
            // Linking the scroll view lets a drag on any item scroll the panel.
            theRow.SetDragView(view);
        }
    }
}
