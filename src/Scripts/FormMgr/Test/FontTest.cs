/*
 * On Start, puts shared fonts from Global on listed labels: mLabelList gets Global.mFont14 and
 * mZDLLabel gets Global.ZDLFont. Two context-menu commands are included: Replace clears the font
 * on labels of this object and its children that use the font named "A750-14" and records them in
 * mLabelList, and Recover puts fontForRecover back on every recorded label.
 */
using UnityEngine;
using System.Collections.Generic;

public class FontTest : MonoBehaviour
{
    public UIFont fontForRecover;
    public List<UILabel> mLabelList = new List<UILabel>();
    public List<UILabel> mZDLLabel = new List<UILabel>();
    void Start()
    {
        if (mLabelList.Count > 0)
        {
            foreach (UILabel d in mLabelList)
            {
                // Null entries and labels already using the font are skipped.
                if (d != null && d.bitmapFont != Global.mFont14)
                {
                    d.bitmapFont = Global.mFont14;
                }
            }
        }

        if (mZDLLabel.Count > 0)
        {
            foreach (UILabel d in mZDLLabel)
            {
                if (d != null && d.bitmapFont != Global.ZDLFont)
                {
                    d.bitmapFont = Global.ZDLFont;
                }
            }
        }
    }

    void SetEmpty(UILabel[] lbls)
    {
        if (lbls != null)
        {
            for (int i = 0; i < lbls.Length; i++)
            {
                if (lbls[i] != null && lbls[i].bitmapFont != null && lbls[i].bitmapFont.name == "A750-14")
                {
                    lbls[i].bitmapFont = null;
                    // Contains stops a label from being recorded twice when Replace runs more than
                    // once.
                    if (!mLabelList.Contains(lbls[i]))
                    {
                        mLabelList.Add(lbls[i]);
                    }
                }
            }
        }
    }

    [ContextMenu("Replace")]
    void Replace()
    {
        UILabel lbl = GetComponent<UILabel>();

        List<UILabel> labels = new List<UILabel>();
        // Passing true includes inactive children, so hidden labels are cleared too.
        GetComponentsInChildren<UILabel>(true, labels);

        if (lbl != null)
        {
            labels.Add(lbl);
        }
        SetEmpty(labels.ToArray());
    }

    [ContextMenu("Recover")]
    void Recover()
    {
        if (fontForRecover != null)
        {
            for (int i = 0; i < mLabelList.Count; i++)
            {
                if (mLabelList[i] != null)
                {
                    mLabelList[i].bitmapFont = fontForRecover;
                }
            }
        }
    }

}
