/*
 * Drives the quick-slot bar: eight small buttons split into two pages of four, plus one big
 * button. The static nowPage (1 or 2) decides which four slots the direction names map to. Init
 * and ClearAndSet push nine icon entries into the buttons, re-initialising a button only when its
 * ID has changed. A skill reaches a slot in two ways: a dragged icon is dropped near a button
 * (TrySetSkill), or a button is clicked after something was chosen in the panel (OnIconClick).
 * Both end in Rotary.SetKuaijiejian with a slot from GetPosition, followed by a panel refresh.
 * OnSlider plays the page-swap animations and flips the page, and is locked for 0.3 seconds after
 * each swipe.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillSettingPage : MonoBehaviour {

    /// <summary>
    /// Static page number shared with SkillSettingPanel, which flips it in ChangePage and sets it
    /// back to 1 whenever it builds a page.
    /// </summary>
    public static int nowPage = 1;

    public SkillSettingButton button1;
    public SkillSettingButton button2;
    public SkillSettingButton button3;
    public SkillSettingButton button4;
    public SkillSettingButton button5;
    public SkillSettingButton button6;
    public SkillSettingButton button7;
    public SkillSettingButton button8;
    public SkillSettingButton buttonBig;

    public SkillSettingButtonParent smallPage1;
    public SkillSettingButtonParent smallPage2;
    public GameObject sliderTip;

    public UILabel labelPage;
    public Shader skillIconShader;
    public Texture2D maskTex;
    
    //------保存当前是什么技能
    private int saveID1;    
    /// <summary>
    /// saveID1 through saveIDBig hold the IDs last pushed into each button. They start at 0, so the
    /// first ClearAndSet initialises every button whose incoming ID is not 0.
    /// </summary>
    private int saveID2;    
    private int saveID3;    
    private int saveID4;    
    private int saveID5;    
    private int saveID6;    
    private int saveID7;    
    private int saveID8;    
    private int saveIDBig;    

    /// <summary>
    /// True for 0.3 seconds after a swipe (see DelayToResetSliding); swipes in that window are
    /// ignored.
    /// </summary>
    private bool isSliding;

	// 滑动的触摸
	private Vector2 startPos2;

    private SkillSettingPanel panel;

	private static Dictionary<string, int> mv;

    public void Init(List<SkillSettingIconData> dataList, SkillSettingPanel panel)
    {
        this.panel = panel;
        ClearAndSet(dataList);
    }

    //滑动翻页时调用
    public void OnSlider()
    {
        if(isSliding)
        {
            return;
        }
        StartCoroutine(DelayToResetSliding());
        if (nowPage == 1)
        {
            // nowPage is read here before ChangePage flips it. On page 1 the page-1 buttons slide
            // into big, and the callback then plays page 2's outward animation; on page 2 it is
            // the other way round.
            smallPage1.PlayButtonAnimation(() => smallPage2.PlayOutAnimation());
        }
        else
        {
            smallPage2.PlayButtonAnimation(() => smallPage1.PlayOutAnimation());
        }

        panel.ChangePage();
        // The label is set after ChangePage, so it shows the new page number.
        labelPage.text = nowPage.ToString();
    }

    public Transform GetGuideTransform()
    {
        return button1.transform;
    }

    public void TrySetSkill(Vector3 position, int selectSkillID)
    {
        // Buttons are tested in the order 1, 2, 3, 4, big. The first whose centre lies within 0.1
        // world units of the drop point takes the skill, with button1 as left, 2 as right, 3 as up
        // and 4 as down. A drop farther away changes nothing.
        if (CheckEnter(button1.transform, position))
        {
            OnSetSkill("left", selectSkillID);
            return;
        }
        else if (CheckEnter(button2.transform, position))
        {
            OnSetSkill("right", selectSkillID);
            return;
        }
        else if (CheckEnter(button3.transform, position))
        {
            OnSetSkill("up", selectSkillID);
            return;
        }
        else if (CheckEnter(button4.transform, position))
        {
            OnSetSkill("down", selectSkillID);
            return;
        }
        else if (CheckEnter(buttonBig.transform, position))
        {
            OnSetSkill("big", selectSkillID);
            return;
        }
    }

    private void ClearAndSet(List<SkillSettingIconData> dataList)
    {
        // The list needs at least nine entries, and index 8 is the big slot. Slots whose ID
        // matches the saved one skip InitData.
        if (dataList[0].id != saveID1)
        {
            saveID1 = dataList[0].id;
            button1.InitData(dataList[0]);
        }

        if (dataList[1].id != saveID2)
        {
            saveID2 = dataList[1].id;
            button2.InitData(dataList[1]);
        }

        if (dataList[2].id != saveID3)
        {
            saveID3 = dataList[2].id;
            button3.InitData(dataList[2]);
        }

        if (dataList[3].id != saveID4)
        {
            saveID4 = dataList[3].id;
            button4.InitData(dataList[3]);
        }

        if (dataList[4].id != saveID5)
        {
            saveID5 = dataList[4].id;
            button5.InitData(dataList[4]);
        }

        if (dataList[5].id != saveID6)
        {
            saveID6 = dataList[5].id;
            button6.InitData(dataList[5]);
        }

        if (dataList[6].id != saveID7)
        {
            saveID7 = dataList[6].id;
            button7.InitData(dataList[6]);
        }

        if (dataList[7].id != saveID8)
        {
            saveID8 = dataList[7].id;
            button8.InitData(dataList[7]);
        }

        if (dataList[8].id != saveIDBig)
        {
            saveIDBig = dataList[8].id;
            buttonBig.InitData(dataList[8]);
        }
    }

    private void OnSetSkill(string direction, int selectSkillID)
    {
        int pos = GetPosition(direction);
        // The skill goes to Rotary.SetKuaijiejian for the computed slot, and the panel then
        // re-reads RotaryDetailString so the buttons show the change.
        Global.uiMsgReceive.Rotary.SetKuaijiejian(selectSkillID, pos, 1, -1);
        panel.RefreshPageData();
    }

    private int GetPosition(string direction)
    {
        // Slot = page base + direction offset. For example, page 2 "up" gives (2-1)*4+2 = 6. "big"
        // is always 8 whatever the page, and an unknown direction returns the bare page base (0 or
        // 4).
        int position = (nowPage - 1) * 4;
        switch (direction)
        {
            case "left":
                position += 0;
                break;
            case "right":
                position += 1;
                break;
            case "up":
                position += 2;
                break;
            case "down":
                position += 3;
                break;
            case "big":
                position = 8;
                break;
        }
        return position;
    }

    public void SetSliderTipActive()
    {
        bool active = false;
        if (nowPage == 1)
        {
            // The tip shows only when all four buttons of the current page report a skill.
            active = (button1.IsHasSkill() && button2.IsHasSkill()
            && button3.IsHasSkill() && button4.IsHasSkill());
        }
        else
        {
            active = (button5.IsHasSkill() && button6.IsHasSkill()
            && button7.IsHasSkill() && button8.IsHasSkill());
        }
        sliderTip.SetActive(active);
    }
    
    private bool CheckEnter(Transform me, Vector3 position)
    {
        // A flat distance on x and y; z is ignored.
        float x = Mathf.Abs(me.position.x - position.x);
        x *= x;
        float y = Mathf.Abs(me.position.y - position.y);
        y *= y;
        float distance = Mathf.Sqrt(x + y);
        return distance < 0.1f;
    }

    /// <summary>
    /// 延迟重置滑动状态
    /// </summary>
    private System.Collections.IEnumerator DelayToResetSliding()
    {
        isSliding = true;
        yield return new WaitForSeconds(0.3f);
        isSliding = false;
    }

    public void OnIconClick(string direction)
    {
        if(panel == null)
        {
            Debug.Log("panel is null in OnIconClick");
            return;
        }
        //往技能条上添加道具
        SkillSettingPanel.SetQuickItemParam quickParam = panel.GetQuickItemParam();
        // A pending item placement wins over a selected skill. It is used once: the item ID, slot,
        // 0 and the item's earlier position are sent, and then the pending item is cleared.
        if (quickParam != null)
        {
            int position = GetPosition(direction);
            Global.uiMsgReceive.Rotary.SetKuaijiejian(quickParam.itemID, position, 0, quickParam.position);
            panel.ClearQuickItemParam();
            panel.RefreshPageData();
            return;
        }

        //往技能条上添加技能
        SkillSettingItem selectedItem = panel.GetSelectedItem();
        // With nothing selected, the click does nothing.
        if(selectedItem == null)
        {
            return;
        }
        SkillDetail selectDetail = selectedItem.GetDetail();
        OnSetSkill(direction, selectDetail.mSkillID);
        panel.ClearSelectedItem();
    }

}
