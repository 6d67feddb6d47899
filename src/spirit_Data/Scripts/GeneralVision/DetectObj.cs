/*
 * Fills one row of a detection panel from a mLabelDate entry and a parameter string, and adds that
 * row's share to the target DetectSystem's toCount. In basic rows any value of 1 or more counts as
 * done and adds the whole Add[mKey]. In other rows the value is a percentage: a bar fills to it
 * step by step through AddCount, and the row adds that share of Add[mKey]. If the player has not
 * reached the function's level, the row shows the required level in red. Clicking the row hands
 * the entry's event string to the link-text parser.
 */
using UnityEngine;
using System.Collections.Generic;
using AFEngine;

public class DetectObj : MonoBehaviour
{
    public UILabel mTitle;
    public UILabel mText;
    public UILabel mTip;
    public UILabel mEvent;
    public UISprite AddSprite;
    public UISprite Slider;
    public GameObject mBar;
    public GameObject mLabel;
    /// <summary>
    /// Level requirement shown on locked rows. Values of 100 or more are split into OpenLevel/100
    /// and OpenLevel%100; for example, 215 gives "2转15级开启", and 35 gives "Lv.35开启".
    /// </summary>
    public int OpenLevel = 0;
    /// <summary>
    /// Index into target.mDetectDate.Add, giving this row's weight; it is used only when the list
    /// is long enough.
    /// </summary>
    public int mKey = 0;

    private string ClickEvent = string.Empty;
    /// <summary>
    /// mPercent is the bar's animated percent and toPercent is its target; AddCount moves the first
    /// towards the second.
    /// </summary>
    private int mPercent = 0;
    private int toPercent = 0;
    private bool isDown = false;

    private static Dictionary<string, int> pd;
    private static Dictionary<string, int> pe;

	/// <summary>
	/// Starts with an empty red bar and no pending fill animation.
	/// </summary>
	void Awake () 
	{
        ReSetBarSlider();
	}
	
    /// <summary>
    /// Resets the row's own state first, so a row can be filled again. target.toCount is never
    /// reset here; each call adds to it.
    /// </summary>
    public void SetDate(DetectSystem target, mLabelDate date, string param, bool basic = true)
    {
        mPercent = 0;
        toPercent = 0;
        ReSetBarSlider();

        mTitle.fontSize = date.TitleSize;
        mTitle.text = date.Title;
        mText.fontSize = date.TextSize;
        mText.text = date.Text;
        mEvent.fontSize = date.EventSize;
        ClickEvent = date.Event;
        
        
        if (!basic)
        {
            // OpenLevel is looked up only for non-basic rows. Keys outside "5"–"11" keep the
            // previous value.
            SetOpenLevel(date);
        }
        // With an empty param, only the title, text and event size are set; there is no event
        // text, bar or contribution.
        if (!string.IsNullOrEmpty(param))
        {
            int value = 0;
            if (param.Contains(";"))
            {
                // Format is "value;n1;n2;…". A value that fails to parse is left at 0.
                int.TryParse(param.Split(';')[0], out value);
                //提示文字
                if (!string.IsNullOrEmpty(date.Tip))
                {
                    // Pairs each number after the first ';' with the same-position entry of
                    // date.Tip and keeps only positive numbers. Example: param "40;3;0;5" and Tip
                    // "A;B;C" give "A[00ff00] 3[-] C[00ff00] 5[-] ", where the numbers use NGUI's
                    // green colour markup.
                    int index = param.IndexOf(";");
                    string tipParam = param.Substring(index + 1, param.Length - index - 1);
                    if (!string.IsNullOrEmpty(tipParam))
                    {
                        string[] tipTitle = tipParam.Split(';');
                        string[] tipContent = date.Tip.Split(';');
                        string str = string.Empty;
                        for (int i = 0; i < tipTitle.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(tipTitle[i]))
                            {
                                int p = 0;
                                int.TryParse(tipTitle[i], out p);
                                if (p > 0 && tipContent.Length > i && !string.IsNullOrEmpty(tipContent[i]))
                                    str += tipContent[i] + "[00ff00] " + tipTitle[i] + "[-] ";
                            }
                        }
                        // mTip is written only when there is tip text and tip numbers; otherwise
                        // it keeps its previous text.
                        mTip.text = str;
                    }
                }
            }
            else
                int.TryParse(param, out value);
            
            if (basic)
            {
                if (value < 1)
                {
                    mEvent.text = date.EventText0;
                    isDown = false;
                }
                else 
                {
                    mEvent.text = date.EventText1;
                    isDown = true;
                    // Basic rows that count as done add their full weight.
                    if (target.mDetectDate.Add.Count > mKey)
                    {
                        target.toCount += target.mDetectDate.Add[mKey];
                    }
                }
                // Basic rows hide the bar and centre the text vertically.
                AddSprite.spriteName = "huangjia";
                mBar.SetActive(false);
                mLabel.transform.localPosition = new Vector3(-248f, 0, 0);
            }
            else
            {
                // The bar turns green only at 100 or more; anything less stays red.
                if (CheckLevel(date))
                {
                    if (value < 100)
                    {
                        mEvent.text = date.EventText0;
                        isDown = false;
                        Slider.spriteName = "hongtiao";
                    }
                    else
                    {
                        mEvent.text = date.EventText1;
                        isDown = true;
                        Slider.spriteName = "lvtiao";
                    }
                }
                else
                {
                    mEvent.color = Color.red;
                    int x = OpenLevel / 100;
                    int z = OpenLevel % 100;
                    if(x > 0)
                        mEvent.text = x + "转"+z+"级开启";
                    else
                        mEvent.text = "Lv." + z + "开启";
                }

                toPercent = value;
                // With the level met, the target is capped at 100 and the bar fills by one percent
                // per AddCount call, nominally every 0.01 s.
                if (toPercent > 0 && CheckLevel(date))
                {
                    if (toPercent > 100)
					{
                        toPercent = 100;
					}
                    InvokeRepeating("AddCount", 0f, 0.01f);
                }
                if(target.mDetectDate.Add.Count > mKey)
                {
                    // Integer division truncates: Add 30 at 45 percent adds 1350/100 = 13.
                    target.toCount += (target.mDetectDate.Add[mKey] * toPercent) / 100;
                }
                
                AddSprite.spriteName = "hongjia";
                mLabel.transform.localPosition = new Vector3(-248f, 24f, 0);
                mBar.SetActive(true);
            }
            // Resizes the plus sprite to match whichever sprite was just chosen.
            AddSprite.MakePixelPerfect();
        }
    }

    public void Click_Button()
    {
        Global.uiMsgReceive._xmlDataParse.ParseLinkText(ClickEvent, string.Empty, false, 0, true);
    }

    /// <summary>
    /// Scales the fill's x from 0 to 1 as the percent goes from 0 to 100. When the target is
    /// reached, it sets the exact final scale and stops repeating.
    /// </summary>
    void AddCount()
    {
        if (mPercent >= toPercent)
        {
            mPercent = toPercent;
            float f = ((float)toPercent) / 100;
            Slider.transform.localScale = new Vector3(f, 1, 1);
			
            CancelInvoke("AddCount");
        }
        else
        {
            float f = ((float)mPercent) / 100;
            Slider.transform.localScale = new Vector3(f, 1, 1);
            mPercent++;
        }
    }

    void ReSetBarSlider()
    {
        // Cancels any fill still running from an earlier SetDate before the bar is cleared.
        CancelInvoke("AddCount");
        Slider.spriteName = "hongtiao";
        // A near-zero x scale hides the fill.
        Slider.transform.localScale = new Vector3(0.0001f, 1, 1);
    }

    public void ButtonSound()
    {
        Global.OpenCloseSound();
    }

    /// <summary>
    /// Maps entry keys "5" to "11" to function names in DisplayGround.FunctionLevel. A name missing
    /// from that table leaves OpenLevel unchanged.
    /// </summary>
    void SetOpenLevel(mLabelDate date)
    {
        switch (date.Key)
        {
            case "5":
                if (DisplayGround.FunctionLevel.ContainsKey("锻造"))
                {
                    OpenLevel = DisplayGround.FunctionLevel["锻造"];
                }
                break;
            case "6":
                if (DisplayGround.FunctionLevel.ContainsKey("翅膀"))
                {
                    OpenLevel = DisplayGround.FunctionLevel["翅膀"];
                }
                break;
            case "7":
                if (DisplayGround.FunctionLevel.ContainsKey("镶嵌"))
                {
                    OpenLevel = DisplayGround.FunctionLevel["镶嵌"];
                }
                break;
            case "8":
                if (DisplayGround.FunctionLevel.ContainsKey("坐骑"))
                {
                    OpenLevel = DisplayGround.FunctionLevel["坐骑"];
                }
                break;
            case "9":
                if (DisplayGround.FunctionLevel.ContainsKey("元神"))
                {
                    OpenLevel = DisplayGround.FunctionLevel["元神"];
                }
                break;
            case "10":
                if (DisplayGround.FunctionLevel.ContainsKey("勋章"))
                {
                    OpenLevel = DisplayGround.FunctionLevel["勋章"];
                }
                break;
            case "11":
                if (DisplayGround.FunctionLevel.ContainsKey("洗炼"))
                {
                    OpenLevel = DisplayGround.FunctionLevel["洗炼"];
                }
                break;
        }
    }
	
	bool CheckLevel(mLabelDate date)
	{
		// With no client or main character, the row is treated as locked.
		if (Global.mInterClient == null || Global.mInterClient.mMainCharacter == null)
			return false;
		
		// Any reborn level above 0 passes, whatever the function.
		if(Global.mInterClient.mMainCharacter.mRebornLevel > 0)
		{
			return true;
		}
        
        // Compares the plain level with the function's level. Keys outside "5"–"11", or names
        // missing from the table, leave m at 0, so any level passes.
        int p = Global.mInterClient.mMainCharacter.mLevel;
        int m = 0;
        switch (date.Key)
        {
            case "5":
                if (DisplayGround.FunctionLevel.ContainsKey("锻造"))
                {
                    m = DisplayGround.FunctionLevel["锻造"];
                }
                break;
            case "6":
                if (DisplayGround.FunctionLevel.ContainsKey("翅膀"))
                {
                    m = DisplayGround.FunctionLevel["翅膀"];
                }
                break;
            case "7":
                if (DisplayGround.FunctionLevel.ContainsKey("镶嵌"))
                {
                    m = DisplayGround.FunctionLevel["镶嵌"];
                }
                break;
            case "8":
                if (DisplayGround.FunctionLevel.ContainsKey("坐骑"))
                {
                    m = DisplayGround.FunctionLevel["坐骑"];
                }
                break;
            case "9":
                if (DisplayGround.FunctionLevel.ContainsKey("元神"))
                {
                    m = DisplayGround.FunctionLevel["元神"];
                }
                break;
            case "10":
                if (DisplayGround.FunctionLevel.ContainsKey("勋章"))
                {
                    m = DisplayGround.FunctionLevel["勋章"];
                }
                break;
            case "11":
                if (DisplayGround.FunctionLevel.ContainsKey("洗炼"))
                {
                    m = DisplayGround.FunctionLevel["洗炼"];
                }
                break;
        }
        if (p >= m)
        {
            return true;
        }
        return false;
	}
}
