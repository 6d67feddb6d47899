/*
 * Builds and runs the skill-setting window. Start creates the page and fills a scrolling grid with
 * one item for each skill that suits the player's job, is listed for the panel and is owned (skill
 * 800 is listed even when not owned). It then parses RotaryContrillers.RotaryDetailString into
 * nine slot entries for the page and may start a three-step guide. The panel holds the selection
 * state the page reads: the clicked list item and a pending item placement passed in through Init.
 * The page clears that state when a slot is clicked. Every slot change or clear ends in
 * RefreshPageData, which parses the detail string again.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillSettingPanel : CustomBehavior
{
    public SkillSettingItem itemPrefab;
    public UIGrid itemGrid;
    public UIScrollView scrollView;


    public UISprite spritePageBig;
    public UISprite spritePageSmall;

    public SkillSettingPage pagePrefab;
    public Transform pageParent;

    public Shader skillIconShader;
    public Texture2D maskTex;

    public GameObject maskPanel;

    private bool hasGuide;
    private SkillSettingPage page;
    
    private List<SkillSettingItem> itemList = new List<SkillSettingItem>();

    private SkillSettingItem selectedItem;
    private SetQuickItemParam quickItemParam;


    public override void Init(object param)
    {
        // Type 1 carries a bool that turns on the guide. Type 2 carries a SetQuickItemParam and
        // shows the mask panel until ClearQuickItemParam hides it. Other types are ignored.
        if (param == null) return;

        InitParam initParam = (InitParam)param;

        switch (initParam.type)
        {
            case 1:
                hasGuide = (bool)initParam.param;
                break;
            case 2:
                quickItemParam = (SetQuickItemParam)initParam.param;
                maskPanel.SetActive(true);
                break;
        }
    }

    public void TrySetSkill(Vector3 position, int selectSkillID)
    {
        page.TrySetSkill(position, selectSkillID);
    }

    public void ClickSkill(SkillSettingItem item)
    {
        selectedItem = item;
        // Every highlight is turned off first, so only the clicked item stays lit.
        foreach (SkillSettingItem ssi in itemList)
        {
            ssi.SetSelectedLightActive(false);
        }
        selectedItem.SetSelectedLightActive(true);
    }

    public SkillSettingItem GetSelectedItem()
    {
        return selectedItem;
    }

    public SetQuickItemParam GetQuickItemParam()
    {
        return quickItemParam;
    }

    public void ClearQuickItemParam()
    {
        quickItemParam = null;
        maskPanel.SetActive(false);
    }

    public void ClearSelectedItem()
    {
        // Assumes a current selection; the page calls this only after checking that
        // GetSelectedItem returned an item.
        selectedItem.SetSelectedLightActive(false);
        selectedItem = null;
    }

    void Start()
    {
        // The order matters: the page must exist before InitPageData calls page.Init, and the list
        // must be filled before TryGuide points at itemList[0].
        InitSkillPage();
        StartSkill();
        string detailDes = RotaryContrillers.RotaryDetailString;
        InitPageData(detailDes, SkillSettingPage.nowPage);
        TryGuide();
    }

    public void ChangePage()
    {
        if (SkillSettingPage.nowPage == 1)
        {
            SkillSettingPage.nowPage = 2;
            spritePageBig.spriteName = "lan2";
        }
        else
        {
            SkillSettingPage.nowPage = 1;
            spritePageBig.spriteName = "cheng1";
        }
    }

    public void RefreshPageData()
    {
        InitPageData(RotaryContrillers.RotaryDetailString, SkillSettingPage.nowPage);
    }

    /// <summary>
    /// 展示技能
    /// </summary>
    private void StartSkill()
    {
        // Each row of SkillParam.data has the skill ID in column 0 and a type in column 1; rows of
        // type 1 are skipped.
        int count = SkillParam.data.GetLength(0);
        for (int i = 0; i < count; i++)
        {
          	int skillID = SkillParam.data[i, 0];
            if (!SkillUtil.IsMyJobSkill(skillID)) continue;

            // 过滤掉没有摆在面板上的技能
            int skillType = SkillParam.data[i, 1];
            if (skillType == 1) continue;

            if (SkillUtil.IsHasSkill(skillID)||skillID == 800)
            {
                SkillDetail detail = new SkillDetail();
                detail.mSkillID = skillID;
                detail.mSkillName = SkillParam.SkillName[skillID.ToString()];

                SkillSettingItem item = MakeItem(detail);
                itemList.Add(item);
            }
        }
        itemGrid.Reposition();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void InitSkillPage()
    {
        // nowPage goes back to 1 each time the panel builds its page, whatever was shown before.
        SkillSettingPage.nowPage = 1;
        page = (SkillSettingPage)Instantiate(pagePrefab);
        page.transform.parent = pageParent;
        page.transform.localScale = Vector3.one;
        page.transform.localPosition = new Vector3(400f, -77f, 0);
    }

    /// <summary>
    /// 初始化展示技能
    /// </summary>
    /// <param name="detail"></param>
    /// <param name="nowPage"></param>
    private void InitPageData(string detail, int nowPage)
    {
        if (string.IsNullOrEmpty(detail)) return;
        try
        {
            if (detail.Contains(";"))
            {
                List<SkillSettingIconData> dataList = new List<SkillSettingIconData>();
                // The string splits on ';' into groups of five fields per slot: field 0 is the
                // skill ID, field 1 the type and field 3 the icon ID. For example, slot 2 reads
                // d[10], d[11] and d[13]. A missing or non-numeric field leaves its value at the
                // default, and a string without ';' leaves the page as it was.
                string[] d = detail.Split(';');
                for (int i = 0; i <= 8; i++)
                {
                    SkillSettingIconData data;
                    data = new SkillSettingIconData();
                    int skillid = 0, skilltype = 0, iconid = 0;
                    if (d.Length > 5 * i && int.TryParse(d[5 * i], out skillid))
                        data.id = skillid;
                    if (d.Length > 5 * i + 1 && int.TryParse(d[5 * i + 1], out skilltype))
                        data.type = skilltype;
                    if (d.Length > 5 * i + 3 && int.TryParse(d[5 * i + 3], out iconid))
                        data.iconid = iconid;

                    dataList.Add(data);
                }
                page.Init(dataList, this);
            }

        }
        catch (System.Exception e)
        {
            // Any exception from parsing or page.Init is logged and not rethrown.
            Debug.Log("equip skill failed:" + e.Message);
        }

    }

    /// <summary>
    /// 设置单个技能
    /// </summary>
    /// <param name="skillTexture"></param>
    /// <param name="id"></param>
    /// <param name="type"></param>
    /// <param name="iconid"></param>
    private void SetOneSkill(UITexture skillTexture, int id, int type, int iconid,Texture maskTex)
    {
        LoadParam param;
        param = new LoadParam();
        param.texture = skillTexture;
        param.maskTexture = maskTex;

        // Type 32807 loads by skill ID from data/s, and type 32805 loads by icon ID, converted
        // through ToolsID2String.tran, from data/i; any other type loads nothing.
        if (type == 32807)
        {
            int skillID = id;
            string url = "data/s/skill" + skillID + ".jpg";
            Global.netload.LoadData(url, LoadDone, param, false);
        }
        else if (type == 32805)
        {
            string url = "data/i/" + ToolsID2String.tran(iconid) + ".png";
            Global.netload.LoadData(url, LoadDone, param, false);
        }
    }

    //------显示技能的ICON
    private void LoadDone(object retValue, object param)
    {
        byte[] val = (byte[])retValue;
        // param is the LoadParam given to LoadData, carrying the target UITexture and mask through
        // the asynchronous load.
        LoadParam p = (LoadParam)param;

        if (val != null)
        {
            Texture icon = Global.byte2texture(val);
            if (icon != null)
                SetSkillTexture(p.texture, icon, p.maskTexture);
        }

    }

    /// <summary>
    /// 设置技能材质
    /// </summary>
    /// <param name="uiTexture"></param>
    /// <param name="icon"></param>
    private void SetSkillTexture(UITexture uiTexture, Texture icon,Texture maskTexture)
    {
        Material nodeMat = new Material(skillIconShader);

        nodeMat.mainTexture = icon;
        nodeMat.SetTexture("_Mask", maskTexture);
        uiTexture.material = nodeMat;
    }

    /// <summary>
    /// 生成技能条目
    /// </summary>
    /// <param name="detail"></param>
    private SkillSettingItem MakeItem(SkillDetail detail)
    {
        var item = (SkillSettingItem)Instantiate(itemPrefab);
        itemGrid.AddChild(item.transform);
        item.transform.localScale = Vector3.one;
        item.Init(detail, this);
        item.SetScrollView(scrollView);
        return item;
    }

    public void OnClear()
    {
        if (SkillSettingPage.nowPage == 1)
        {
            // Page 1 clears slots 0–3 and page 2 clears slots 4–7; slot 8, the big button, is
            // cleared on either page.
            Global.uiMsgReceive.Rotary.ClearButton(0);
            Global.uiMsgReceive.Rotary.ClearButton(1);
            Global.uiMsgReceive.Rotary.ClearButton(2);
            Global.uiMsgReceive.Rotary.ClearButton(3);
        }
        else if (SkillSettingPage.nowPage == 2)
        {
            Global.uiMsgReceive.Rotary.ClearButton(4);
            Global.uiMsgReceive.Rotary.ClearButton(5);
            Global.uiMsgReceive.Rotary.ClearButton(6);
            Global.uiMsgReceive.Rotary.ClearButton(7);
        }
        Global.uiMsgReceive.Rotary.ClearButton(8);
        RefreshPageData();
    }

    private void TryGuide()
    {
        // With an empty skill list there is nothing to point the guide at.
        if (itemList.Count < 1) return;
        
        Transform tran = itemList[0].transform;
        // The guide steps chain through GuideTip callbacks on this object. OnGuide1 selects the
        // first item and points at button1, OnGuide2 places that skill and points at the window's
        // close button, and OnGuide3 ends the guide.
        if (hasGuide && GuideTip.Instance != null)
        {
            GuideTip.Instance.ShowGuide(tran, "yuan", 72, 72, 2,
                gameObject, "OnGuide1", null, "点击技能", 99, 0, true);
        }
    }

    private void OnGuide1()
    {
        ClickSkill(itemList[0]);
        Transform tran = page.GetGuideTransform();
        GuideTip.Instance.ShowGuide(tran, "yuan", 72, 72, 2,
        gameObject, "OnGuide2", null, "点击放入", 102, 0, true);
    }

    private void OnGuide2()
    {
        // "left" is slot 0 on page 1, the page InitSkillPage starts on.
        page.OnIconClick("left");

        if (hasGuide && GuideTip.Instance != null)
        {
            GuideTip.Instance.ShowGuide(AfWindowMgr.Instance.GetCloseTransform(), "yuan", 72, 72, 2,
                gameObject, "OnGuide3", null, "点击关闭", 99, 0, true);
        }
    }

    private void OnGuide3()
    {
        hasGuide = false;
        // For job 100 the menu is closed and Rotary shows its skill guide; for other jobs only the
        // guide tip is closed.
        if (Global.mInterClient.mMainCharacter.mJob == 100)
        {
            AFUIManager.GetInstance().Close("afmenu");
            Global.uiMsgReceive.Rotary.ShowOpenSkillGuide();
        }
        else
        {
            if (GuideTip.Instance != null)
            {
                GuideTip.Instance.CloseGuide(true);
            }
        }
    }

    /// <summary>
    /// 显示技能的ICON用作缓存
    /// </summary>
    private struct LoadParam
    {
        public UITexture texture;
        public Texture maskTexture;
    }

    public class InitParam
    {
        public int type;
        public object param;
    }

    public class SetQuickItemParam
    {
        public int itemID;
        public int position;
    }
}
