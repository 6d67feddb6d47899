/*
 * Shows one activity button, parsed from "name|id", and reports clicks to its RechargeActivity
 * unless it is already lit. Names of 8 or more characters are left-aligned at x -100 and scroll
 * left as a marquee until their right edge fits inside the panel clip. After that they pause, jump
 * back and repeat.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RechargeActivityButton : MonoBehaviour
{
    public UISprite spriteBg;
    public UILabel labelName;
    public UIPanel panel;

    private int btnId;
    private bool isLight;
    private RechargeActivity activityPanel;

    public void newInit(string content, RechargeActivity activityPanel)
    {
        string[] theContent = content.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
        Init(theContent[0], int.Parse(theContent[1]));
        this.activityPanel = activityPanel;
    }

    public int GetId()
    {
        return btnId;
    }

    private void Init(string name, int btnId)
    {
        labelName.text = name.Trim();
        this.btnId = btnId;
        AdjustLabel();
    }

    private void AdjustLabel()
    {
        if (labelName.text.Length < 8)
        {
            return;
        }
        labelName.pivot = UIWidget.Pivot.Left;
        Vector3 pos = labelName.transform.localPosition;
        pos.x = -100f;
        labelName.transform.localPosition = pos;
        StartCoroutine(DelayToMove());
    }
    private IEnumerator DelayToMove()
    {
        yield return new WaitForSeconds(1f);
        while (true)
        {
            yield return new WaitForSeconds(0.016666668f);
            Vector3 pos = labelName.transform.localPosition;
            // The right edge of the label is compared with the right edge of the clip region, its
            // center x plus half its width. With a clip at 0 and 200 wide, a 260-wide label at
            // -100 moves left 60 units, about one second at one unit per frame.
            if (labelName.width + pos.x > panel.baseClipRegion.z * 0.5f + panel.baseClipRegion.x)
            {
                pos.x--;
                labelName.transform.localPosition = pos;
            }
            else
            {
                // Once the label fits, it waits 1 second, returns to -100, waits again and starts
                // over; the loop runs for as long as the object is active.
                yield return new WaitForSeconds(1f);
                pos.x = -100f;
                labelName.transform.localPosition = pos;
                yield return new WaitForSeconds(1f);
            }
        }
    }

    public void SetScrollView(UIScrollView view)
    {
        spriteBg.GetComponent<UIDragScrollView>().scrollView = view;
    }

    public void SetButtonLight(bool isLight)
    {
        this.isLight = isLight;
        spriteBg.spriteName = isLight ? "zianniu" : "zuoan_hei";
    }

    public void OnClick()
    {
        // A lit button sends nothing, so clicking the current activity again doesn't request it
        // again.
        if (isLight)
        {
            return;
        }
        activityPanel.OnButtonClick(btnId);
    }
}
