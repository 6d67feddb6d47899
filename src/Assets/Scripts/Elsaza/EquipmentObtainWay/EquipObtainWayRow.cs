/*
 * Fills one row of an obtain-way list from a formatted content string. Two '_' fields go into
 * labels, and the text inside the trailing '<'…'>' pair is kept as the row's link. A click first
 * notifies the owning panel, then hands the link to XmlDataParse.ParseLinkText.
 */
using UnityEngine;
using System;

public class EquipObtainWayRow : MonoBehaviour
{
    public UILabel labelLeft;
    public UILabel labelMid;
    public UIDragScrollView dragView;

    private XmlDataParse xmlDataParse;
    private string eventText;
    private EquipObtainWayPanel panel;
    public void Init(string content)
    {
        xmlDataParse = XmlDataParse.mInstance;
        // content must contain '<'. The link is everything after the first '<' without its last
        // character; "a_b_<go>" gives "go".
        int index = content.IndexOf("<");
        string indexOfStr = content.Substring(index);
        eventText = indexOfStr.Substring(1, indexOfStr.Length - 2);

        // Empty fields are dropped, so "a__b_<go>" still gives "a" and "b" as the first two
        // fields. At least two fields are required.
        string[] contentArr = content.Split(new char[1] { '_' }, StringSplitOptions.RemoveEmptyEntries);
        string leftStr = contentArr[0];
        string midStr = contentArr[1];

        ShowLabel(leftStr, midStr);
    }
    public void SetDragView(UIScrollView view)
    {
        dragView.scrollView = view;
    }

    public void SetEquipObtainWayPanel(EquipObtainWayPanel panel)
    {
        this.panel = panel;
    }
    private void ShowLabel(string leftStr, string midStr)
    {
        labelLeft.text = leftStr;
        labelMid.text = midStr;
    }
    public void OnClick()
    {
        // SetEquipObtainWayPanel must have been called before a click. The panel is notified
        // before the link is parsed.
        panel.ClickRow();
        xmlDataParse.ParseLinkText(eventText);
       
    }
}
