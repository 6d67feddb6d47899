/*
 * Runs the gem inlay screen. Start asks the server for gemstone data, and the GEMSTONE_POSDEF_DATA
 * reply builds one XQZhuangBei bar per entry; one frame later the first bar is selected. Selecting
 * a bar moves the highlight, re-initialises the BSXQHole slots in Gems and empties InlayTask.
 * InlayTask records the gem type chosen for each of four holes through SelectGemToHole.
 * InlayButtonClick turns those types into bag positions with FindPos and sends the inlay request,
 * and the server's talk window reply for inlay or dig-out reselects the current bar so the holes
 * redraw.
 */
using InterMsg;

using AFEngine;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class XiangQian : MonoBehaviour
{
    // ---------------------------------------------------------------------

    public List<BSXQHole> Gems = new List<BSXQHole>();

    public GameObject leftContent;
    public UISprite spriteLevelState; // the spriteName e.g. status2
    public GameObject equipWhole;
    public UISprite spriteSelectBar;

    public Shader Item_Shader;
    public UIGrid itemGrid;
    public GameObject rightSelectLight;
    public XQZhuangBei equipBarPrefab;
    public UIScrollBar rightScrollBar;
    [HideInInspector]
    public int[] InlayTask;

    public GameObject ConfirmWindowCollider;

    public GemsPopup gemsPopup;

    public GameObject SuccessEffect;

    public XiangQianDisplayPanel displayPanelPrefab;
    public Transform displayPanelTransform;

    XQZhuangBei mXQTarget;

    XiangQianDisplayPanel displayPanel;

    // -------------------------------------------------------

    public class TextureTask
    {
        public string url;
        public int id;
        public UITexture texture;
        public TextureTask(UITexture texture, int id, string url)
        {
            this.url = url;
            this.texture = texture;
            this.id = id;
        }
    }

    public Dictionary<string, List<TextureTask>> textureTasks 
        = new Dictionary<string, List<TextureTask>>();
    public Dictionary<int, string> textureTasksConfirm = new Dictionary<int, string>();

    public List<UISprite> itemSprites = new List<UISprite>();

    // -----------------------------------------------------
    // ------------------------------Event------------------
    // -----------------------------------------------------

    void Awake()
    {
        MsgDispatch.AddListener((int)MsgID.NPCTALK_WINDOW, OnNpcTalkWindow);
        MsgDispatch.AddListener((int)MsgID.GEMSTONE_POSDEF_DATA, OnGemStonePosDefData);
    }

    void OnDestroy()
    {
        MsgDispatch.RemoveListener((int)MsgID.NPCTALK_WINDOW, OnNpcTalkWindow);
        MsgDispatch.RemoveListener((int)MsgID.GEMSTONE_POSDEF_DATA, OnGemStonePosDefData);
    }

    List<InterMsg.EquipBarGemInfo> infoList;

    void Start()
    {
        foreach (UISprite sprite in itemSprites)
        {
            if (sprite != null)
            {
                // Only non-null entries get the shared item atlas.
                sprite.atlas = Global.ItemAtlas;
            }
        }
        rightScrollBar.barSize = 0.13f;
        rightScrollBar.Karl_IsChange = true;
        rightScrollBar.foregroundWidget.transform.localScale = Vector3.one;
        ClearInlayTask();
        // The reply arrives as GEMSTONE_POSDEF_DATA. The left side stays hidden until
        // DelayToSetScrollBar selects the first bar.
        Global.mInterClient.IconTalk("gemstoneInlay", string.Empty, "100");
        leftContent.SetActive(false);
    }

    void OnGemStonePosDefData(object param)
    {
        // -------------------------------------------
        // 这是首先需要收到的消息, 收到之后才可以进行
        // 图片的配置信息
        // ------------------------------------------
        infoList = param as List<InterMsg.EquipBarGemInfo>;
        InitRightEquipBar(infoList);
    }

    // ------------------------------------------------
    // ----------------------Notify--------------------
    // ------------------------------------------------

    void OnNpcTalkWindow(object param)
    {
        // dict must hold windowid, talkid and msg. Messages for other windows are ignored.
        Dictionary<object, object> dict = param as Dictionary<object, object>;
        int windowid = (int)dict["windowid"];
        int talkid = (int)dict["talkid"];
        string text = (string)dict["msg"];

        if (windowid != (int)NpcTalkWindowRange.GEMSTONE_WINDOW)
            return;

        switch (talkid)
        {
            case (int)NpcTalkWindowIDs.GEMSTONE_WINDOW_INLAY:
                HandleInlaySuccess(text);
                break;
            case (int)NpcTalkWindowIDs.GEMSTONE_WINDOW_DIGOUT:
                HandleDigoutSuccess(text);
                break;
            default:
                break;
        }
    }

    // ----------------------------------------------------------------
    // ------------------------Functions-------------------------------
    // ----------------------------------------------------------------

    public XQZhuangBei selectedBar
    {
        get
        {
            return mXQTarget;
        }
        set
        {
            // A non-null bar stops any running tween on the highlight and slides it to the bar's
            // local y over 0.3 s, then the holes and level sprite are refreshed.
            if (value != null)
            {
                mXQTarget = value;
                iTween.Stop(rightSelectLight);
                iTween.MoveTo(
                    rightSelectLight,
                    iTween.Hash(
                    "y", value.transform.localPosition.y,
                    "time", 0.3f,
                    "islocal", true,
                    "easetype", "easeOutCubic"));
                rightSelectLight.SetActive(true);
                RefreshHoles();
                UpdateLevelStatus();

                equipWhole.SetActive(true);
                spriteSelectBar.spriteName = mXQTarget.spriteEquipBarType.spriteName;
            }
            else
            {
                // With null, every hole is shown empty and the equipment view is hidden, but
                // mXQTarget keeps the earlier bar, so the getter still returns it.
                for (int i = 0; i < Gems.Count; ++i)
                {
                    Gems[i].gameObject.SetActive(true);
                    Gems[i].InitEmpty();
                }
                equipWhole.SetActive(false);
            }
        }
    }

    public void SelectGemToHole(int HoleIndex, int GemTypeID)
    {
        // HoleIndex must be 0 to 3, the size of InlayTask.
        InlayTask[HoleIndex] = GemTypeID;
        Gems[HoleIndex].SelectGem(GemTypeID);
    }


    void RefreshHoles()
    {
        for (int i = 0; i < Gems.Count; ++i)
        {
            RefreshOneHole(i);
        }
        // RefreshOneHole has already zeroed each slot, and replacing the array also resets any
        // slot beyond Gems.Count.
        ClearInlayTask();
    }

    public void RefreshOneHole(int HoleIndex)
    {
        Gems[HoleIndex].Init(selectedBar, HoleIndex);
        InlayTask[HoleIndex] = 0;
    }

    void ClearInlayTask()
    {
        InlayTask = new int[4];
    }

    void UpdateLevelStatus()
    {
        int gemStone = (Global.mInterClient.mMainCharacter as InterGhost).mGemStone;
        // Gem level 3, for example, shows sprite status3.
        spriteLevelState.spriteName = "status" + gemStone;
    }

    public void SelectEquipBar(XQZhuangBei zb)
    {
        // Setting the property refreshes the holes and clears InlayTask. The later clear runs
        // after OtherClick has closed the popups.
        selectedBar = zb;
        OtherClick();
        ClearInlayTask();
    }

    /// <summary>
    /// Copy of the bag fields FindPos needs, so its stack count can be used up without changing the
    /// real item.
    /// </summary>
    class SimpleInterItem
    {
        public int pos;
        public int itemTypeID;
        public int zipNum;

        public SimpleInterItem(int pos, int itemTypeID, int zipNum)
        {
            this.pos = pos;
            this.itemTypeID = itemTypeID;
            this.zipNum = zipNum;
        }

        public SimpleInterItem(InterItem item)
            : this(item.mPosition, item.mTypeID, item.mZipNum)
        { }
    }

    /// <summary>
    /// 在背包中找匹配 Inlaytask里面的宝石个数
    /// </summary>
    int[] FindPos()
    {
        // Works on a snapshot of only those bag items that EquipUtil.IsItemInBag accepts.
        List<SimpleInterItem> lst = new List<SimpleInterItem>(Global.mInterClient.mMainCharacter.mItems.Count);
        // int.MaxValue marks a hole with nothing to inlay, either because no gem was chosen or
        // because the bag has none of that type left.
        int[] res = new int[] { int.MaxValue, int.MaxValue, int.MaxValue, int.MaxValue };

        foreach (object o in Global.mInterClient.mMainCharacter.mItems.Values)
        {
            InterItem v = o as InterItem;
            if (v == null) continue;
            
            if (EquipUtil.IsItemInBag(v))
            {
                lst.Add(new SimpleInterItem(v));
            }
        }

        SimpleInterItem item;
        for (int j = 0; j < 4; ++j)
        {
            if (InlayTask[j] == 0)
                continue;
            // The search runs from the end of the list, and each match uses up one gem of the
            // stack. If two holes want the same type and one stack at position 7 holds 2, both get
            // 7; with a stack of 1, the second hole gets int.MaxValue.
            for (int i = lst.Count-1; i >= 0; --i)
            {
                item = lst[i];
                if (item.itemTypeID == InlayTask[j])
                {
                    res[j] = System.Convert.ToInt32(item.pos);
                    if (item.zipNum > 1)
                    {
                        item.zipNum--;
                    }
                    else lst.RemoveAt(i);
                    break;
                }
            }
        }
        return res;
    }

    void InitRightEquipBar(List<EquipBarGemInfo> infoList)
    {
        ClearEquipBar();

        XQZhuangBei first = null;
        for(int i=0;i<infoList.Count;++i)
        {
            XQZhuangBei b = MakeEquipBar(infoList[i]);
            if (i == 0)
            {
                first = b;
            }
        }
        itemGrid.Reposition();

        // If infoList is empty, first stays null, and the delayed SelectEquipBar(null) shows empty
        // holes with the equipment view hidden.
        StartCoroutine(DelayToSetScrollBar(first));
    }

    IEnumerator DelayToSetScrollBar(XQZhuangBei firstBar)
    {
        // Waiting a frame lets the destroyed bars go and the grid settle before the scroll value
        // and selection are set.
        yield return 1; // wait for one frame!
        rightScrollBar.value = 0.001f;
        SelectEquipBar(firstBar);
        leftContent.SetActive(true);
    }

    XQZhuangBei MakeEquipBar(EquipBarGemInfo info)
    {
        XQZhuangBei bar = Instantiate(equipBarPrefab) as XQZhuangBei;
        itemGrid.AddChild(bar.transform);
        bar.transform.localScale = Vector3.one;
        // The bar gets this panel before Init runs.
        bar.SetPanel(this); // self reference
        bar.Init(info);
        return bar;
    }


    // --------------------------------------------------
    // ---------------Event Trigger----------------------
    // --------------------------------------------------

    public void ClickStatus()
    {
        // Toggles the status panel. An open panel is destroyed; otherwise a new one is created at
        // a fixed spot under displayPanelTransform.
        if (displayPanel != null)
        {
            Destroy(displayPanel.gameObject);
            displayPanel = null;
            return;
        }
        // otherwise is null and instantated

        displayPanel =
            Instantiate(displayPanelPrefab) as XiangQianDisplayPanel;

        displayPanel.transform.parent = displayPanelTransform;
        displayPanel.transform.localScale = Vector3.one;
        displayPanel.transform.localPosition = new Vector3(145, -149, 0);
    }

    public void InlayButtonClick()
    {
        // close any open popups
        OtherClick();

        int[] inlayTaskClone = FindPos();

        // All four entries at int.MaxValue mean no chosen gem was found in the bag, so nothing is
        // sent.
        if (inlayTaskClone[0] == int.MaxValue && 
            inlayTaskClone[1] == int.MaxValue && 
            inlayTaskClone[2] == int.MaxValue && 
            inlayTaskClone[3] == int.MaxValue)
        {
            Global.Alert("请先正确放入宝石");
            return;
        }

        // Holes with no match are sent as int.MaxValue alongside the matched positions. mXQTarget
        // must be set by this point.
        Global.mInterClient.DoGemStoneInlay(inlayTaskClone[0],
            inlayTaskClone[1],
            inlayTaskClone[2],
            inlayTaskClone[3],
            mXQTarget.GetBarID());
    }

    // ---------------second level panel-------------------
    // read all words in class field
    public void HelpButton()
    {
        PubHelp.Instance.ShowHelp("镶嵌规则", HELP_DESC, 99, 
                "Layer 2", 740, 300);
    }

    const string
        HELP_DESC =
            "1.将宝石放置在对应孔中，点击镶嵌按钮可镶嵌宝石。\n" +
            "2.点击已放置宝石的镶嵌孔旁边的小锤图标可以无损取下已镶嵌的宝石。\n" +
            "3.装备栏的镶嵌孔的数量随角色等级提升而增加。\n" +
            "4.宝石镶嵌后绑定在装备栏，宝石增加的属性与当前该部位的装备属性相关。\n" +
            "5.宝石不可丢弃、不会掉落。\n" +
            "6.固定颜色的宝石孔只能镶嵌对应颜色的宝石，白色宝石孔可镶嵌多种宝石。\n" +
            "7.全身装备镶满宝石且所有宝石达到五级或以上时，可获得宝石称号奖励。\n";

    /// <summary>
    /// Closes the gem popup, hides the confirm collider and destroys any status panel. It runs
    /// before each bar selection and each inlay.
    /// </summary>
    public void OtherClick()
    {
        gemsPopup.ClosePopup();
        ConfirmWindowCollider.SetActive(false);

        if (displayPanel != null)
        {
            Destroy(displayPanel.gameObject);
            displayPanel = null;
        }
    }

    public void PlaySound()
    {
        Global.OpenCloseSound();
    }

    void ClearEquipBar()
    {
        foreach (Transform t in itemGrid.transform)
        {
            Destroy(t.gameObject);
        }
    }

    /// <summary>
    /// text must contain a question mark, because otherwise IndexOf returns -1 and Substring
    /// throws; for 10?abc the code kept is 10. The bar is reselected whatever the result, so the
    /// holes redraw, but only 10 plays the effect, sound and alert.
    /// </summary>
    void HandleInlaySuccess(string text)
    {
        //只拿“？”之前数字
        text = text.Substring(0, text.IndexOf("?"));

        SelectEquipBar(selectedBar);
        if (text.Equals("10"))
        {
            PlayAmin();
            PlaySuccessSound();
            Global.Alert("镶嵌宝石成功");
        }
    }

    void PlaySuccessSound()
    {
        // Needs an AudioSource on this object, and a disabled one stays silent.
        AudioSource aud = GetComponent<AudioSource>();
        if (aud.enabled)
        {
            aud.Play();
        }
    }

    void PlayAmin()
    {
        GameObject amin = Instantiate(SuccessEffect) as GameObject;
        amin.transform.parent =transform;
        amin.transform.localPosition = new Vector3(-103f, -26f, -1f);
        // The effect is drawn 10 queues above the panel's starting render queue, so it renders
        // after the panel's widgets.
        int renderQueue = GetComponent<UIPanel>().startingRenderQueue;
        amin.GetComponent<RotaryButtonRing>().SetRenderQueue(renderQueue + 10);
    }

    void HandleDigoutSuccess(string text)
    {
        //只拿“？”之前数字
        text = text.Substring(0, text.IndexOf("?"));
        // Parses the text and reselects the bar the same way as HandleInlaySuccess.
        SelectEquipBar(selectedBar);
        // 只有 10 才代表摘取成功
        if (text.Equals("10"))
        {
            Global.Alert("摘取宝石成功");
        }
    }

    internal string buildEffectSpriteName(int typeID)
    {
        InterItemDef itemDef;

        // Unknown type ids give an empty string, and known ones give the effect colour for the
        // item's quality.
        if (Global.mInterClient.mItemDesp2.TryGetValue(typeID, out itemDef))
        {
            return EquipUtil.GetEffectColor(itemDef.mQuality);
        }
        return string.Empty;
    }
}
