/*
 * Drives a wing upgrade window: it builds a scrollable list of wings, shows the selected wing's
 * stats, stat gains and upgrade materials, and sends the player's button actions to the server as
 * "chibang" IconTalk commands. Server replies arrive through the message listener registered in
 * Awake, which keeps only window 18 and routes by talk id. Talk 0 opens the window and builds the
 * list, talk 1 stores per-wing upgrade requirements, and talk 4 refreshes the view after an
 * upgrade. _mountDataMap (stats per wing level), _mountObjMap (list entries) and
 * wingLevelupParamDic (requirements) are filled by those replies and read by every click handler,
 * so a selection only shows materials once talk 1 has arrived.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AFEngine;
using InterMsg;
/// <summary>
/// MonoBehaviour-style window controller; the inspector fields below are wired in the scene, and
/// the dictionaries further down hold state rebuilt from server messages.
/// </summary>
public class MountAndWing : CustomBehavior
{
    #region __inspector_values
    /// <summary>
    /// Root of the upgrade requirement panel, hidden when the server reports the wing is at max
    /// level.
    /// </summary>
    public GameObject levelupWing;
    public UILabel labelWingLevelupDesc;
    /// <summary>
    /// Container of the three requirement slots; AdjustNeedContentPosition shifts its x so the
    /// visible slots stay centred.
    /// </summary>
    public Transform needContent;
    public EquipItem wingNeedItem1;
    public UILabel wingNeedNumber1;
    public UILabel wingNeedName1;
    public EquipItem wingNeedItem2;
    public UILabel wingNeedNumber2;
    public UILabel wingNeedName2;
    public EquipItem wingNeedItem3;
    public UILabel wingNeedNumber3;
    public UILabel wingNeedName3;
    /// <summary>
    /// Holds the min/max attack caption labels that SetAttackLabel rewrites per job.
    /// </summary>
    public FightDesp fdesp;
    /// <summary>
    /// Plus-definition need type that GetPlus matches against mNeedType.
    /// </summary>
    public const int PARAM = 201;
    public UIGrid scrollGrid;
    public GameObject mountItemPrefab;
    public UILabel title;
    public AttributeLabels attrLabels;
    /// <summary>
    /// Arrow icons toggled together with the stat gain labels in AttributeUpActive.
    /// </summary>
    public List<GameObject> attrUpIcons;
    /// <summary>
    /// Labels for stat differences between the equipped wing and the selected one.
    /// </summary>
    public AttributeUpLabels attrUpLabes;
    /// <summary>
    /// Sprite that DrawMount renders the selected wing's large image into.
    /// </summary>
    public tk2dSprite targetMount;
    /// <summary>
    /// Sprite whose name is the phase number, set by SetPhase.
    /// </summary>
    public UISprite level;
    /// <summary>
    /// Upgrade effect object shown for 1.5 seconds after a level-up reply.
    /// </summary>
    public GameObject TeXiao;
    /// <summary>
    /// Target highlighted by the guide tip when the window opens with a guide.
    /// </summary>
    public Transform LevelUpButton;
    #endregion

    #region private_members
    /// <summary>
    /// Renderer that StartDraw uses for the large preview of the selected wing.
    /// </summary>
    public DrawMount draw;
    /// <summary>
    /// Wing level of the current selection; also the key into wingLevelupParamDic used by
    /// WingLevelUp.
    /// </summary>
    int _selectMountID;
    /// <summary>
    /// Set only in MountItemClickWing; the attribute-gain and requirement callbacks read its
    /// mMountTypeId, so they depend on a click having gone through that path first.
    /// </summary>
    MountData _selectMountData;
    /// <summary>
    /// List entry that SelectNowMountOrWingData fills with the equipped wing's live stats.
    /// </summary>
    MountAndWingItem _selectItem;
    /// <summary>
    /// Wing stats keyed by mMountID (the item definition's resource ID in InitWings, the wing level
    /// in MakeWingData).
    /// </summary>
    Dictionary<int, MountData> _mountDataMap = new Dictionary<int, MountData>();
    /// <summary>
    /// Instantiated list entries keyed by the same ID as _mountDataMap; a key here means the entry
    /// already exists, so CreateMountItem skips it.
    /// </summary>
    Dictionary<int, GameObject> _mountObjMap = new Dictionary<int, GameObject>();
    /// <summary>
    /// Colours indexed by item quality in GetQuality, so qualities 0 to 5 map to white through red.
    /// </summary>
    public static Color[] colors = new Color[] { Color.white, new Color(0, 177.0f / 255.0f, 1), new Color(192.0f / 255.0f, 0, 1), new Color(1, 250.0f / 255.0f, 0), new Color(1, 132.0f / 255.0f, 0), Color.red };
    /// <summary>
    /// Highest star level per wing; at this value GetNextItemDef looks one type ID ahead.
    /// </summary>
    static int WingStarLevelMax = 2;
    /// <summary>
    /// Mirrors the currency toggle; every upgrade button picks the "vcoin" or "normal" command from
    /// it.
    /// </summary>
    bool _isVcoinup = false;
    /// <summary>
    /// True when the window was opened from the guide; WingLevelUp then chains a second guide step
    /// to the close button.
    /// </summary>
    bool HasGuide = false;
    #endregion


    #region monos

    /// <summary>
    /// Close request: tells the server the window closed with code "100", then hides it.
    /// </summary>
    public override void Requestor(FullShieldWindowMsg menu)
    {
        Global.mInterClient.IconTalk("chibang", string.Empty, "100");
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A non-null param must be a bool saying whether the guide is active; on true the guide points
    /// at the upgrade button.
    /// </summary>
    public override void Init(object param)
    {
        if (param != null)
        {
            HasGuide = (bool)param;
        }

        if(HasGuide&&GuideTip.Instance!=null)
        GuideTip.Instance.ShowGuide(LevelUpButton, "kuang", 194, 88, 2, gameObject, "WingLevelUp", null, "点击进阶", 99, 0,true);
    }

    /// <summary>
    /// Registering here and removing in OnDestroy keeps the listener tied to this object's
    /// lifetime, so a destroyed window receives no replies.
    /// </summary>
    void Awake()
    {
        MsgDispatch.AddListener(13314, OnNpcTalkWindow);
    }
    void OnDestroy()
    {
        MsgDispatch.RemoveListener(13314, OnNpcTalkWindow);
    }
    /// <summary>
    /// Replies are dictionaries with "windowid", "talkid" and "msg"; any window id other than 18 is
    /// ignored.
    /// </summary>
    void OnNpcTalkWindow(object param)
    {
        Dictionary<object, object> windowparam = (Dictionary<object, object>)param;
        int windowid = (int)windowparam["windowid"];
        if (windowid != 18)
            return;
        HandleWingParam(windowparam);
    }
    /// <summary>
    /// Only the part of msg before the first '?' is kept. Talk 0 reopens the window and answers
    /// "200" before building it, talk 1 stores requirements, talk 4 handles a finished upgrade, and
    /// other ids do nothing.
    /// </summary>
    void HandleWingParam(Dictionary<object, object> windowparam)
    {
        int talkid = (int)windowparam["talkid"];
        string msg = (string)windowparam["msg"];
        msg = Global.SplitString(msg, '?')[0];
        switch (talkid)
        {
            case 0:
                gameObject.SetActive(true);
                Global.mInterClient.IconTalk("chibang", string.Empty, "200");
                InitParam(msg);
                break;
            case 1:
                SaveWingLevelupParam(msg);
                break;
            case 4:
                MountLevelUp();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Builds the path "data/i/&lt;IconID&gt;.png"; for example IconID "123" loads
    /// "data/i/123.png".
    /// </summary>
    public static void SetICON(UITexture texture, string IconID, int loadType)
    {
        string url = "data/i/" + IconID + ".png";
        SetICON(texture, loadType, url);
    }

    public static void SetICON(UITexture texture, string IconID)
    {
        SetICON(texture, IconID, 0);
    }

    /// <summary>
    /// Loads asynchronously; LoadDone receives the texture back through the param argument, so
    /// several icons can load at once without shared state.
    /// </summary>
    public static void SetICON(UITexture texture, int loadType, string path)
    {
        Global.netload.LoadData(path, LoadDone, texture, false);
    }

    /// <summary>
    /// Converts the downloaded bytes into a Texture2D and assigns it to the UITexture that started
    /// the load.
    /// </summary>
    static void LoadDone(object retValue, object param)
    {
        byte[] bytes = (byte[])retValue;
        UITexture texture = (UITexture)param;
        Texture2D t = (Texture2D)Global.byte2texture(bytes);
        texture.mainTexture = (Texture)t;
    }

    /// <summary>
    /// The message is "typeid_phase" pairs joined by '_'. For "310001_1_310002_2?x", the text
    /// before '?' gives the pairs (310001,1) and (310002,2), and each pair goes to InitWings. A
    /// pair whose type ID parses to 0 is skipped.
    /// </summary>
    void MountTypeHander(string msg)
    {
        string[] temp = Global.SplitString(msg, '?');

        temp = Global.SplitString(temp[0], '_');
        int id = 0, phase = 0;
        for (int i = 0; i < temp.Length; i += 2)
        {
            int.TryParse(temp[i], out id);
            if (id == 0) continue;
            int.TryParse(temp[i + 1], out phase);
            InitWings(id, phase);
        }
    }

    /// <summary>
    /// A message starting with '_' carries no wing list and leaves the window untouched. Otherwise
    /// the order matters: data maps first, then the equipped entry's stats, list entries, grid
    /// layout, the deferred auto-selection, and finally the description request.
    /// </summary>
    void InitParam(string msg)
    {
        if (msg.StartsWith("_"))
        {
            return;
        }
        MountTypeHander(msg);
        SelectNowMountOrWingData();
        CreatWing();
        ResetClip();
        StartCoroutine(automatically());
        RefreshMountDesp();//获取翅膀描述
        SetMountState();
    }

    /// <summary>
    /// Builds live stats for the equipped wing and pushes them into both the main labels and
    /// _selectItem; with nothing equipped it returns without changing anything.
    /// </summary>
    void SelectNowMountOrWingData()
    {
        MountData mount = RefreshMainMountOrWingData();
        if (mount == null)
            return;
        SetMountOrWing(mount);
        ItemInit(_selectItem, mount);
    }

    /// <summary>
    /// Maps the wing ID to the current selected entry's object, replacing any existing mapping; a
    /// null selection is ignored.
    /// </summary>
    void AddToMountList(MountData mountData)
    {
        if (_selectItem == null) return;
        if (_mountObjMap.ContainsKey(mountData.mMountID))
        {
            _mountObjMap[mountData.mMountID] = _selectItem.gameObject;
        }
        else
        {
            _mountObjMap.Add(mountData.mMountID, _selectItem.gameObject);
        }
    }

    /// <summary>
    /// Binds a list entry to its data so the entry can call back into this controller; a null
    /// entry, such as CreateMountItem's duplicate result, is skipped.
    /// </summary>
    void ItemInit(MountAndWingItem item, MountData mountData)
    {
        if (item == null) return;
        item.controller = this;
        item.mMountID = mountData.mMountID;
        SetTexture(item.ItemTexture, mountData);
        item.SetData(mountData);
        // The small sprite name comes from the ID, for example ID 3 gives "wing_3".
        item.ItemSprite.spriteName = "wing_" + mountData.mMountID.ToString();
    }

    void SetTexture(UITexture itemTexture, MountData mountData)
    {
        // Icon ID comes from the item definition of the wing's type; the shader is swapped so the
        // texture draws with transparency.
        SetICON(itemTexture, ToolsID2String.tran(GetInterItemDef(mountData.mMountTypeId).mIconID), 32889);
        itemTexture.shader = Shader.Find("Unlit/Transparent Colored");
    }

    void SetMountOrWing(MountData mountData)
    {
        SetAttribute(mountData);
        title.text = mountData.Name;
    }

    /// <summary>
    /// Stat gain when plus bonuses are included: (next base minus current base) plus (next plus
    /// minus current plus). Without a current plus only the next plus is added. For example, base
    /// HP 400 to 450 with plus 20 to 30 gives "60". Only the attack pair for job 100, 101 or 102 is
    /// written; other jobs leave the attack labels unchanged.
    /// </summary>
    void SetAttributeUpLabels(InterItemDef now, InterItemDef next, InterItemPlusDef plus, InterItemPlusDef plusnext)
    {
        if (plus != null)
        {
            attrUpLabes.life.text = (next.mMaxHp - now.mMaxHp + plusnext.MaxHP - plus.MaxHP) + string.Empty;
            attrUpLabes.min_adefend.text = (next.mAC - now.mAC + plusnext.mAC - plus.mAC) + string.Empty;
            attrUpLabes.max_adefend.text = (next.mACMax - now.mACMax + plusnext.mACMax - plus.mACMax) + string.Empty;
            attrUpLabes.min_mdefend.text = (next.mMAC - now.mMAC + plusnext.mMAC - plus.mMAC) + string.Empty;
            attrUpLabes.max_mdefend.text = (next.mMACMax - now.mMACMax + plusnext.mMACMax - plus.mMACMax) + string.Empty;
            switch (Global.mInterClient.mMainCharacter.mJob)
            {
                case 100:
                    attrUpLabes.min_attack.text = (next.mDC - now.mDC + plusnext.mDC - plus.mDC) + string.Empty;
                    attrUpLabes.max_attack.text = (next.mDCMax - now.mDCMax + plusnext.mDCMax - plus.mDCMax) + string.Empty;
                    break;
                case 101:
                    attrUpLabes.min_attack.text = (next.mMC - now.mMC + plusnext.mMC - plus.mMC) + string.Empty;
                    attrUpLabes.max_attack.text = (next.mMCMax - now.mMCMax + plusnext.mMCMax - plus.mMCMax) + string.Empty;
                    break;
                case 102:
                    attrUpLabes.min_attack.text = (next.mSC - now.mSC + plusnext.mSC - plus.mSC) + string.Empty;
                    attrUpLabes.max_attack.text = (next.mSCMax - now.mSCMax + plusnext.mSCMax - plus.mSCMax) + string.Empty;
                    break;
            }
        }
        else
        {
            attrUpLabes.life.text = (next.mMaxHp - now.mMaxHp + plusnext.MaxHP) + string.Empty;
            attrUpLabes.min_adefend.text = (next.mAC - now.mAC + plusnext.mAC) + string.Empty;
            attrUpLabes.max_adefend.text = (next.mACMax - now.mACMax + plusnext.mACMax) + string.Empty;
            attrUpLabes.min_mdefend.text = (next.mMAC - now.mMAC + plusnext.mMAC) + string.Empty;
            attrUpLabes.max_mdefend.text = (next.mMACMax - now.mMACMax + plusnext.mMACMax) + string.Empty;
            switch (Global.mInterClient.mMainCharacter.mJob)
            {
                case 100:
                    attrUpLabes.min_attack.text = (next.mDC - now.mDC + plusnext.mDC) + string.Empty;
                    attrUpLabes.max_attack.text = (next.mDCMax - now.mDCMax + plusnext.mDCMax) + string.Empty;
                    break;
                case 101:
                    attrUpLabes.min_attack.text = (next.mMC - now.mMC + plusnext.mMC) + string.Empty;
                    attrUpLabes.max_attack.text = (next.mMCMax - now.mMCMax + plusnext.mMCMax) + string.Empty;
                    break;
                case 102:
                    attrUpLabes.min_attack.text = (next.mSC - now.mSC + plusnext.mSC) + string.Empty;
                    attrUpLabes.max_attack.text = (next.mSCMax - now.mSCMax + plusnext.mSCMax) + string.Empty;
                    break;
            }
        }
    }

    /// <summary>
    /// Inserts or overwrites, so a repeated wing ID keeps the latest data.
    /// </summary>
    void AddToMountData(MountData mountData)
    {
        if (_mountDataMap.ContainsKey(mountData.mMountID))
        {
            _mountDataMap[mountData.mMountID] = mountData;
        }
        else
        {
            _mountDataMap.Add(mountData.mMountID, mountData);
        }
    }

    void SelectLevelUpBar()
    { }

    static void SetMountState()
    { }

    void ResetClip()
    {
        scrollGrid.Reposition();
    }
    #endregion

    #region UI_Events

    /// <summary>
    /// Sends the server command stored for the selected wing in its requirement record; with no
    /// record for that wing, no command is sent.
    /// </summary>
    public void WingLevelUp()
    {
        if (wingLevelupParamDic.ContainsKey(_selectMountID))
        {
            string onTalk = wingLevelupParamDic[_selectMountID].onTalk;
            if (Global.mInterClient != null)
            {
                Global.mInterClient.IconTalk("chibang", string.Empty, onTalk);
            }
        }

        if (HasGuide && GuideTip.Instance != null && AfWindowMgr.Instance != null)
        {
            // The second guide step; "Close_Guide" names the handler below, which clears the guide
            // state.
            GuideTip.Instance.ShowGuide(AfWindowMgr.Instance.GetCloseTransform(), "yuan", 72, 72, 2, gameObject, "Close_Guide", null, "点击关闭", 99, 0, true);
        }
    }

    void Close_Guide()
    {
        HasGuide = false;

        if (GuideTip.Instance != null)
            GuideTip.Instance.CloseGuide(true);
    }



    /// <summary>
    /// Single experience step, paid with currency or normal materials according to the toggle.
    /// </summary>
    public void Up()
    {
        if (_isVcoinup)
        {
            Global.mInterClient.IconTalk("chibang", string.Empty, "vcoinExp");
        }
        else
        {
            Global.mInterClient.IconTalk("chibang", string.Empty, "normalExp");
        }
    }

    /// <summary>
    /// Same choice as Up, but asks for the one-key variant.
    /// </summary>
    public void OnkeyUp()
    {
        string msg = "oneKeyNormalExp";
        if (_isVcoinup) msg = "oneKeyVcoinExp";
        Global.mInterClient.IconTalk("chibang", string.Empty, msg);
    }

    /// <summary>
    /// Called from the toggle's change event to keep _isVcoinup in sync with the UI.
    /// </summary>
    public void SelectVcoin(UIToggle togg)
    {
        _isVcoinup = togg.value;
    }

    public void OnHelpClick()
    {
        string msg = "1、角色已穿戴的翅膀，可通过【升阶】按钮，消耗相应数量的材料进行升阶。\n2、滑动中下方的翅膀选框，可以查看各个等级的翅膀外形。";
        PubHelp.Instance.ShowHelp("升阶规则", msg, 104, "Default", 792, 412);
    }

    void MountOnekeyUp()
    {
        if (_isVcoinup)
        {
            Global.mInterClient.IconTalk("chibang", string.Empty, "vcoinfullExp");
        }
        else
        {
            Global.mInterClient.IconTalk("chibang", string.Empty, "normalfullExp");
        }

    }

    /// <summary>
    /// Upgrade request; the currency path goes through VcoinLevelUp.
    /// </summary>
    public void LevelUp()
    {
        if (_isVcoinup)
        {
            VcoinLevelUp();
        }
        else
        {
            Global.mInterClient.IconTalk("chibang", string.Empty, "normalUpgrade");
        }
    }

    public void VcoinLevelUp()
    {

        Global.mInterClient.IconTalk("chibang", string.Empty, "vcoinUpgrade");
    }

    /// <summary>
    /// Puts the equipped wing's entry first and makes it the selection, then adds the rest;
    /// CreateMountItem skips IDs that already have an entry.
    /// </summary>
    void CreatMount()
    {
        _selectItem = CreateMountItem(GetMainPlayerWingID());
        foreach (MountData mountData in _mountDataMap.Values)
        {
            CreateMountItem(mountData.mMountID);
        }
    }
    /// <summary>
    /// The first wing enumerated from _mountDataMap becomes _selectItem; the others are only
    /// created.
    /// </summary>
    void CreatWing()
    {
        bool selected = true;
        foreach (MountData mountData in _mountDataMap.Values)
        {
            if (selected)
            {
                _selectItem = CreateMountItem(mountData.mMountID);
                selected = false;
            }
            else
            {
                CreateMountItem(mountData.mMountID);
            }
        }
    }

    /// <summary>
    /// Returns null for ID 0 or for an ID that already has an entry, so calling it twice cannot
    /// duplicate list items. The new entry is parented under the grid with unit scale and zero
    /// position, and ResetClip later lays it out.
    /// </summary>
    MountAndWingItem CreateMountItem(int MountID)
    {
        if (MountID == 0) return null;
        if (_mountObjMap.ContainsKey(MountID)) return null;
        GameObject item = GameObject.Instantiate(mountItemPrefab) as GameObject;
        item.name = "MountItem " + MountID;
        item.transform.parent = scrollGrid.transform;
        item.transform.localScale = Vector3.one;
        item.transform.localPosition = Vector3.zero;
        MountAndWingItem comp = item.GetComponent<MountAndWingItem>();
        // An ID without data still gets an entry and is registered, but it stays uninitialised.
        if (_mountDataMap.ContainsKey(MountID))
        {
            ItemInit(comp, _mountDataMap[MountID]);
        }
        else { Debug.Log("!!!ContainsKey>>" + MountID); }
        _mountObjMap.Add(MountID, item);
        return comp;
    }

    /// <summary>
    /// Waits one frame so the grid and entries exist, then selects the next level up if it is
    /// listed, otherwise the equipped one. With level 3 equipped and an entry for 4, wing 4 is
    /// selected.
    /// </summary>
    IEnumerator automatically()//进来后自动选择
    {
        yield return 1;
        int id = GetMainPlayerWingID();//自动选择正在使用的翅膀
        if (id != 0)
        {
            if (_mountObjMap.ContainsKey(id + 1))
            {
                MountItem_Click(id + 1);
            }
            else
            {
                MountItem_Click(id);
            }
        }
    }

    /// <summary>
    /// MountItemClickWing runs first and may defer itself until requirements arrive. After it,
    /// choosing the equipped level hides the stat gain labels, since there is nothing to compare;
    /// any other level shows them.
    /// </summary>
    public void MountItem_Click(int mountID)//翅膀升阶界面
    {
        MountItemClickWing(mountID);
        if (_mountDataMap == null || _mountDataMap.Count == 0) return;
        if (_mountObjMap.ContainsKey(mountID))
        {
            scrollGrid.SendMessage("Select", _mountObjMap[mountID]);
        }
        MountData mountData = null;
        if (_mountDataMap.ContainsKey(mountID))
        {
            mountData = _mountDataMap[mountID];
        }
        if (mountID == GetMainPlayerWingID())
        {
            CurrentMountComponentActive(false);
        }
        else
        {
            CurrentMountComponentActive(true);
            if (mountData != null)
            {
                ResetExpProcess(mountData);
            }
        }
        _selectMountID = mountID;
        if (Global.uiMsgReceive != null)
        {
            Global.uiMsgReceive.ShowLoadingTip(120, new Vector3(-163, 43));
        }
        if (Global.mInterClient != null && Global.mInterClient.mMainCharacter != null)
        {
            SetAttackLabel(Global.mInterClient.mMainCharacter.mJob);
        }
        if (mountData != null)
        {
            title.text = mountData.Name;
            SetPhase(mountData.mMountPhase);
            string id = GetInnerURL(mountData);
            Vector3 offset = GetInnerOffset();
            draw.StartDraw(id, targetMount, _selectMountID, offset);
            SetMountOrWing(mountData);
        }
    }


    /// <summary>
    /// Polls every frame until the requirement record for mountID exists, then replays the click
    /// once and stops.
    /// </summary>
    IEnumerator DelayClick(int mountID)
    {
        while (true)
        {
            if (wingLevelupParamDic.ContainsKey(mountID))
            {
                MountItem_Click(mountID);
                break;
            }
            yield return 1;
        }
    }

    /// <summary>
    /// Without a requirement record, the click is deferred to DelayClick. The string forms of
    /// StopCoroutine and StartCoroutine are paired so a newer click cancels an older pending one.
    /// Once the record exists, the selection state is set before ZZShowWingAttributeUpLabels and
    /// SetWingLevelupParam, which read _selectMountData.
    /// </summary>
    void MountItemClickWing(int mountID)//翅膀方法
    {
        if (!_mountObjMap.ContainsKey(mountID))
        {
            return;
        }
        if (!wingLevelupParamDic.ContainsKey(mountID))
        {
            StopCoroutine("DelayClick");
            StartCoroutine("DelayClick", mountID);
            return;
        }
        scrollGrid.SendMessage("Select", _mountObjMap[mountID]);
        if (_mountDataMap.Count == 0) return;
        MountData mountData = _mountDataMap[mountID];
        title.text = mountData.Name;
        SetPhase(mountData.mMountPhase);
        _selectMountID = mountID;
        _selectMountData = mountData;
        ZZShowWingAttributeUpLabels();
        string id = GetInnerURL(mountData);
        Vector3 offset = GetInnerOffset();
        draw.StartDraw(id, targetMount, _selectMountID, offset);
        if (Global.uiMsgReceive != null)
        {
            Global.uiMsgReceive.ShowLoadingTip(120, new Vector3(-163, 43,0));
        }
        SetMountOrWing(mountData);
        if (Global.mInterClient != null && Global.mInterClient.mMainCharacter != null)
        {
            SetAttackLabel(Global.mInterClient.mMainCharacter.mJob);
        }
        SetWingLevelupParam(_selectMountID);
    }

    void ResetExpProcess(MountData mount)
    {
    }

    void CurrentMountComponentActive(bool active)
    {
        LevelUpRightActive(active);
        AttributeUpActive(active);
    }


    /// <summary>
    /// The phase number doubles as the sprite name, for example phase 4 uses sprite "4".
    /// </summary>
    void SetPhase(int phase)
    {
        level.spriteName = phase + string.Empty;
        level.gameObject.SetActive(true);
    }

    void LevelUpRightActive(bool active)
    {
    }

    /// <summary>
    /// Shows or hides all seven gain labels together with their arrow icons, so they never go out
    /// of step.
    /// </summary>
    void AttributeUpActive(bool active)
    {
        attrUpLabes.life.gameObject.SetActive(active);
        attrUpLabes.min_attack.gameObject.SetActive(active);
        attrUpLabes.max_attack.gameObject.SetActive(active);
        attrUpLabes.min_mdefend.gameObject.SetActive(active);
        attrUpLabes.max_mdefend.gameObject.SetActive(active);
        attrUpLabes.min_adefend.gameObject.SetActive(active);
        attrUpLabes.max_adefend.gameObject.SetActive(active);
        foreach (GameObject icon in attrUpIcons)
        {
            icon.SetActive(active);
        }
    }

    /// <summary>
    /// Copies the stored totals into the labels; attack already holds the job-specific pair chosen
    /// when the data was built.
    /// </summary>
    void SetAttribute(MountData mountData)
    {
        attrLabels.life.text = mountData.mMountLife.ToString();
        attrLabels.min_attack.text = mountData.mMountAttack.ToString();
        attrLabels.max_attack.text = mountData.mMountAttackMax.ToString();
        attrLabels.min_mdefend.text = mountData.mMountMagicDefense.ToString();
        attrLabels.max_mdefend.text = mountData.mMountMagicDefenseMax.ToString();
        attrLabels.min_adefend.text = mountData.mMountDefense.ToString();
        attrLabels.max_adefend.text = mountData.mMountDefenseMax.ToString();
    }

    /// <summary>
    /// Runs after a successful upgrade, when the equipped level is already the new one. If the next
    /// level is listed it is selected and the just-reached level's entry is hidden; then the grid
    /// is repacked to close the gap.
    /// </summary>
    void MountLevelUp()
    {
        int id = GetMainPlayerWingID();
        SelectNowMountOrWingData();
        if (_mountObjMap.ContainsKey(id + 1))
        {
            MountItem_Click(id + 1);
            _mountObjMap[id].gameObject.SetActive(false);
        }
        else
        {
            MountItem_Click(id);
        }
        scrollGrid.Reposition();
        // Turning the effect off first makes the activation take effect anew even while the
        // previous effect is still showing; HideTeXiao ends it after 1.5 seconds.
        if (TeXiao.activeSelf)
            TeXiao.SetActive(false);
        TeXiao.SetActive(true);
        Invoke("HideTeXiao", 1.5f);

    }

    void HideTeXiao()
    {
        TeXiao.SetActive(false);
    }

    /// <summary>
    /// Uses NGUI colour tags, white when enough and red otherwise; has 3, need 5 gives
    /// "[ff0000]3[-]/[ffffff]5[-]".
    /// </summary>
    void ShowItemNum(int hasNum, int NeedNum, UILabel label)
    {
        string color = hasNum >= NeedNum ? "ffffff" : "ff0000";
        label.text = "[" + color + "]" + hasNum + "[-]/[ffffff]" + NeedNum + "[-]";
    }

    #endregion


    #region data

    MountData RefreshMainMountOrWingData()
    {
        return RefreshMainWingData();
    }

    /// <summary>
    /// Requests the description for the equipped level offset by 1000, for example level 3 asks for
    /// 1003.
    /// </summary>
    void RefreshMountDesp()
    {
        int phase = GetMainPlayerWingID();
        Global.mInterClient.GetMountDesp(phase + 1000);
    }

    /// <summary>
    /// Quality indexes colors, so it must stay within 0 to 5; an unknown type ID gives white.
    /// </summary>
    public static Color GetQuality(int typeid)
    {
        lock (Global.mInterClient.mItemDesp2)
        {
            Dictionary<int, InterItemDef> mItemDesp2 = Global.mInterClient.mItemDesp2;
            if (mItemDesp2.ContainsKey(typeid))
            {
                return colors[mItemDesp2[typeid].mQuality];
            }
        }
        return Color.white;
    }

    /// <summary>
    /// Returns null for an unknown type ID, and callers such as SetTexture and GetInnerURL read it
    /// without a check.
    /// </summary>
    static InterItemDef GetInterItemDef(int typeid)
    {
        lock (Global.mInterClient.mItemDesp2.Values)
        {
            if (Global.mInterClient.mItemDesp2.ContainsKey(typeid))
            {
                InterItemDef id = Global.mInterClient.mItemDesp2[typeid];
                return id;
            }

            return null;
        }
    }

    /// <summary>
    /// Jobs 100, 101 and 102 pick the physical, magic or Taoist attack captions; other jobs keep
    /// the current text.
    /// </summary>
    void SetAttackLabel(int job)
    {
        switch (job)
        {
            case 100: fdesp.min.text = "最小物攻"; fdesp.max.text = "最大物攻"; break;
            case 101: fdesp.min.text = "最小魔攻"; fdesp.max.text = "最大魔攻"; break;
            case 102: fdesp.min.text = "最小道攻"; fdesp.max.text = "最大道攻"; break;
        }
    }

    string GetName(int typeid)
    {
        lock (Global.mInterClient.mItemDesp2)
        {
            Dictionary<int, InterItemDef> mItemDesp2 = Global.mInterClient.mItemDesp2;
            if (mItemDesp2.ContainsKey(typeid))
            {
                return mItemDesp2[typeid].mName;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Inventory is a map from slot position to item; a missing position gives null.
    /// </summary>
    InterItem GetItemByPos(int pos)
    {
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            Dictionary<object, object> mItems = Global.mInterClient.mMainCharacter.mItems;
            if (mItems.ContainsKey(pos))
            {
                return (InterItem)mItems[pos];
            }
            return null;
        }
    }

    bool isWingSystem()
    {
        return true;
    }

    Vector3 GetInnerOffset()
    {
        return new Vector3(-213, 97, -0.002f);
    }

    /// <summary>
    /// Adds the stack size (mZipNum) of every matching item in positions 0 to 48; items in other
    /// positions are not counted.
    /// </summary>
    int CountItemNumber(int typeId)
    {
        int count = 0;
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            Dictionary<object, object> mItems = Global.mInterClient.mMainCharacter.mItems;
            foreach (object o in mItems.Values)
            {
                InterItem it = (InterItem)o;
                if (it.mTypeID == typeId)
                    if (it.mPosition >= 0 && it.mPosition < 49)
                        count += it.mZipNum;
            }
        }
        return count;
    }

    /// <summary>
    /// Returns 0 when the slot read by GetNowWingItem is empty; otherwise the wing level, which
    /// throws for a type not listed in wing_ids.
    /// </summary>
    int GetMainPlayerWingID()
    {
        InterItem item = GetNowWingItem();
        if (item == null) return 0;
        return getWingLevelByType(item.mTypeID);
    }

    string GetInnerURL(MountData mount)
    {
        return "in/" + GetInterItemDef(mount.mMountTypeId).mIconID;
    }
    #endregion


    #region wingparam

    /// <summary>
    /// Upgrade requirements keyed by wing level, filled by talk 1 replies; a repeated level
    /// overwrites the earlier record.
    /// </summary>
    private Dictionary<int, WingLevelupParam> wingLevelupParamDic = new Dictionary<int, WingLevelupParam>();
    /// <summary>
    /// Required character level from the last shown record.
    /// </summary>
    int saveLevel;

    /// <summary>
    /// "maxlevel_A_B" hides the requirement panel and rebuilds the list from "A_B". Any other
    /// message holds records separated by '#', each parsed on its own.
    /// </summary>
    void SaveWingLevelupParam(string msg)
    {
        if (msg.StartsWith("maxlevel_"))
        {
            levelupWing.SetActive(false);
            string[] array = Global.SplitString(msg, '_');
            InitParam(array[1] + "_" + array[2]);
            return;
        }
        string[] roles = Global.SplitString(msg, '#');
        foreach (string role in roles)
        {
            HandleWingLevelupParam(role);
        }
    }

    /// <summary>
    /// Record format: the wing level, then the fields read by MakeWingLevelupParam, all joined by
    /// '_'. For "5_40_1001_2_0_0_0_0_up5", wing 5 needs level 40 and two of item 1001, and sends
    /// "up5" to the server.
    /// </summary>
    void HandleWingLevelupParam(string content)
    {
        string[] array = Global.SplitString(content, '_');

        int wingid = int.Parse(array[0]);

        WingLevelupParam w = MakeWingLevelupParam(array);

        wingLevelupParamDic[wingid] = w;

    }

    /// <summary>
    /// Expects at least nine fields; indexes 1 to 7 must be integers and index 8 is the command
    /// text.
    /// </summary>
    WingLevelupParam MakeWingLevelupParam(string[] array)
    {
        return new WingLevelupParam()
        {
            needLevel = int.Parse(array[1]),
            needItemID1 = int.Parse(array[2]),
            needItemNum1 = int.Parse(array[3]),
            needItemID2 = int.Parse(array[4]),
            needItemNum2 = int.Parse(array[5]),
            needItemID3 = int.Parse(array[6]),
            needItemNum3 = int.Parse(array[7]),
            onTalk = array[8],
        };
    }

    /// <summary>
    /// The equipped level is the last two digits of the type ID; for example 310203 gives 3. Counts
    /// are shown only when the selection is exactly the next level, 4 in that case.
    /// </summary>
    void SetWingLevelupParam(int selectID)
    {
        if (!wingLevelupParamDic.ContainsKey(selectID))
        {
            return;
        }
        int nowLevel = GetNowWingItem().mTypeID % 100;
        bool hideNumber = !(selectID == nowLevel + 1);
        SetWingLevelupParam(wingLevelupParamDic[selectID], hideNumber);
    }

    /// <summary>
    /// A requirement item ID of 0 means no item for that slot; SetWingNeedItemImpl hides its slot,
    /// and the centring step counts only the visible ones.
    /// </summary>
    void SetWingLevelupParam(WingLevelupParam p, bool hideNumber)
    {
        wingNeedNumber1.gameObject.SetActive(!hideNumber);
        wingNeedNumber2.gameObject.SetActive(!hideNumber);
        wingNeedNumber3.gameObject.SetActive(!hideNumber);



        saveLevel = p.needLevel;
        int itemTypeId1 = p.needItemID1;
        int needNumber1 = p.needItemNum1;
        int itemTypeId2 = p.needItemID2;
        int needNumber2 = p.needItemNum2;
        int itemTypeId3 = p.needItemID3;
        int needNumber3 = p.needItemNum3;

        // Fetches the selected wing's definition so the description callback can look up the
        // previous tier.
        EquipUtil.GetDesp(_selectMountData.mMountTypeId, OnGetSelectWingDespCallBack, null);
        SetWingNeedItemImpl(wingNeedItem1, itemTypeId1);
        SetWingNeedItemImpl(wingNeedItem2, itemTypeId2);
        SetWingNeedItemImpl(wingNeedItem3, itemTypeId3);

        if (itemTypeId1 == 0)
        {
            wingNeedItem1.gameObject.SetActive(false);
        }
        else
        {
            wingNeedItem2.gameObject.SetActive(true);
            int hasNumber1 = CountItemNumber(itemTypeId1);
            ShowItemNum(hasNumber1, needNumber1, wingNeedNumber1);
            OnWingNeedDespParam param1 = new OnWingNeedDespParam();
            param1.label = wingNeedName1;
            param1.hasNumber = hasNumber1;
            param1.needNumber = needNumber1;
            EquipUtil.GetDesp(itemTypeId1, OnWingNeedDesp, param1);
        }
        if (itemTypeId2 == 0)
        {
            wingNeedItem2.gameObject.SetActive(false);
        }
        else
        {
            wingNeedItem2.gameObject.SetActive(true);
            int hasNumber2 = CountItemNumber(itemTypeId2);
            ShowItemNum(hasNumber2, needNumber2, wingNeedNumber2);
            OnWingNeedDespParam param2 = new OnWingNeedDespParam();
            param2.label = wingNeedName2;
            param2.hasNumber = hasNumber2;
            param2.needNumber = needNumber2;
            EquipUtil.GetDesp(itemTypeId2, OnWingNeedDesp, param2);
        }
        if (itemTypeId3 == 0)
        {
            wingNeedItem3.gameObject.SetActive(false);
        }
        else
        {
            wingNeedItem3.gameObject.SetActive(true);
            int hasNumber3 = CountItemNumber(itemTypeId3);
            ShowItemNum(hasNumber3, needNumber3, wingNeedNumber3);
            OnWingNeedDespParam param3 = new OnWingNeedDespParam();
            param3.label = wingNeedName3;
            param3.hasNumber = hasNumber3;
            param3.needNumber = needNumber3;
            EquipUtil.GetDesp(itemTypeId3, OnWingNeedDesp, param3);
        }

        AdjustNeedContentPosition();
    }

    /// <summary>
    /// Centres the visible slots: one slot sets x 81, two set 36, three set 0; with none visible
    /// the position is left as it is.
    /// </summary>
    private void AdjustNeedContentPosition()
    {
        int count = 0;

        if (wingNeedItem1.gameObject.activeSelf) ++count;
        if (wingNeedItem2.gameObject.activeSelf) ++count;
        if (wingNeedItem3.gameObject.activeSelf) ++count;

        switch (count)
        {
            case 1: needContent.SetX(81f); break;
            case 2: needContent.SetX(36f); break;
            case 3: needContent.SetX(0f); break;
        }
    }

    /// <summary>
    /// The definition one type ID below the selection is the tier being upgraded from, for example
    /// 310104 looks up 310103.
    /// </summary>
    void OnGetSelectWingDespCallBack(InterItemDef selectWingDef, object param)
    {
        int nextTypeId = selectWingDef.mTypeID;
        int nowTypeId = nextTypeId - 1;
        EquipUtil.GetDesp(nowTypeId, OnGetNextWingDespCallBack1, selectWingDef);
    }

    void OnGetNextWingDespCallBack1(InterItemDef needWingDef, object param)
    {
        string upLabel = "消耗\n材料";
        labelWingLevelupDesc.text = upLabel;
    }

    bool HasWing(int typeID)
    {
        InterItem nowWing = GetNowWingItem();
        return nowWing.mTypeID == typeID;
    }

    bool IsEnoughLevel(int level)
    {
        return Global.mInterClient.mMainCharacter.mLevel >= level;
    }

    string GetEnoughColor(bool enough)
    {
        return enough ? "ffffff" : "ff0000";
    }

    /// <summary>
    /// Parameters carry the target label and counts so the text can be written once the definition
    /// arrives.
    /// </summary>
    void OnWingNeedDesp(InterItemDef itemDef, object param)
    {
        OnWingNeedDespParam p = (OnWingNeedDespParam)param;
        bool enoughItem = p.hasNumber >= p.needNumber;
        p.label.text = "[" + GetEnoughColor(enoughItem) + "]" + itemDef.mName + "x" + p.needNumber + "[-]";
        p.label.text = string.Empty;
    }

    /// <summary>
    /// Type 0 hides the slot; any other type shows it and fills its icon and info.
    /// </summary>
    void SetWingNeedItemImpl(EquipItem equipItem, int typeID)
    {
        if (typeID == 0)
        {
            equipItem.gameObject.SetActive(false);
            return;
        }
        equipItem.gameObject.SetActive(true);
        equipItem.SetEquipInfo(typeID);
    }

    /// <summary>
    /// Searches each job's row of type IDs and returns the level at that index. For example, 310105
    /// sits at index 4 of the second row, so the level is 5. An ID in no row throws, so callers
    /// must only pass wing type IDs.
    /// </summary>
    public static int getWingLevelByType(int typeid)
    {
        foreach (int[] id_array in wing_ids)
        {
            int result = FindId(typeid, id_array);
            if (result != -1)
            {
                return result;
            }
        }
        throw new Exception("UnKnow wing typeid : " + typeid);
    }

    /// <summary>
    /// Returns -1 when absent; the index found is looked up in wing_levels, so both arrays must
    /// have the same length.
    /// </summary>
    public static int FindId(int typeid, int[] id_array)
    {
        for (int i = 0; i < id_array.Length; i++)
        {
            if (id_array[i] == typeid)
            {
                return wing_levels[i];
            }
        }
        return -1;
    }

    /// <summary>
    /// Three rows of ten consecutive wing type IDs; position within a row gives the level.
    /// </summary>
    static int[][] wing_ids = new int[3][]
        { 
        new int[] 
                {
                310001,310002,310003,310004,310005,310006,310007,310008,310009,310010,
                },
                         
        new int[] 
                {
                310101,310102,310103,310104,310105,310106,310107,310108,310109,310110,
                },
                      
        new int[] 
                {
                310201,310202,310203,310204,310205,310206,310207,310208,310209,310210,     
                }
        };

    static int[] wing_levels = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

    /// <summary>
    /// Builds list data from the item definition and keys it by the definition's resource ID. The
    /// attack pair is chosen by job after the entry is stored, and for jobs outside 100 to 102 it
    /// stays unset. Unknown type IDs are skipped.
    /// </summary>
    void InitWings(int _typeid, int phase)
    {
        lock (Global.mInterClient.mItemDesp2)
        {
            if (Global.mInterClient.mItemDesp2.ContainsKey(_typeid))
            {
                InterItemDef id = Global.mInterClient.mItemDesp2[_typeid];
                MountData mountData = new MountData();
                mountData.mMountTypeId = _typeid;
                mountData.mMountID = id.mResourceID;
                mountData.mMountPhase = phase;
                mountData.mMountLife = id.mMaxHp;
                mountData.Name = id.mName;
                mountData.mMountDefenseMax = id.mACMax;
                mountData.mMountDefense = id.mAC;
                mountData.mMountMagicDefense = id.mMAC;
                mountData.mMountMagicDefenseMax = id.mMACMax;
                mountData.mMountStar = 0;
                mountData.mMountExp = 0;
                mountData.mMountExpMax = 0;
                AddToMountData(mountData);


                switch (Global.mInterClient.mMainCharacter.mJob)
                {
                    case 100:
                        mountData.mMountAttack = id.mDC;
                        mountData.mMountAttackMax = id.mDCMax;
                        break;
                    case 101:
                        mountData.mMountAttack = id.mMC;
                        mountData.mMountAttackMax = id.mMCMax;
                        break;
                    case 102:
                        mountData.mMountAttack = id.mSC;
                        mountData.mMountAttackMax = id.mSCMax;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Context passed through EquipUtil.GetDesp to OnWingNeedDesp for one requirement slot.
    /// </summary>
    struct OnWingNeedDespParam
    {
        public UILabel label;
        public int hasNumber;
        public int needNumber;
    }

    /// <summary>
    /// One upgrade requirement record as parsed from a talk 1 reply.
    /// </summary>
    struct WingLevelupParam
    {
        public int needLevel;
        public int needItemID1;
        public int needItemNum1;
        public int needItemID2;
        public int needItemNum2;
        public int needItemID3;
        public int needItemNum3;
        public string onTalk;
    }

    #endregion
    #region wingdata
    /// <summary>
    /// Builds live stats for the equipped wing; returns null when no wing is equipped.
    /// </summary>
    MountData RefreshMainWingData()
    {
        InterItem nowItem = GetNowWingItem();
        if (nowItem == null) return null;
        InterItemDef nowItemDef = Global.mInterClient.mItemDesp2[nowItem.mTypeID];
        if (nowItemDef == null) return null;
        MountData mountDataTemp = MakeWingData(nowItem, nowItemDef);
        if (mountDataTemp == null) return null;
        return mountDataTemp;
    }

    /// <summary>
    /// Each stat is the item's own bonus plus the definition's base. mMountID and mMountPhase are
    /// both the wing level, and mMountStar is the item level plus one. When a next definition
    /// exists, gains against it are shown; otherwise the gain labels are hidden.
    /// </summary>
    MountData MakeWingData(InterItem interItem, InterItemDef nowItem)
    {
        int nowWingLevel = getWingLevelByType(interItem.mTypeID);
        InterItemDef nextItem = GetNextItemDef(nowItem, nowWingLevel, interItem.mItemlevel);
        MountData mountDataTemp = new MountData();
        mountDataTemp.Name = nowItem.mName;
        mountDataTemp.mMountID = nowWingLevel;
        mountDataTemp.mMountExpMax = 0;
        mountDataTemp.mMountLife = interItem.mAddHp + nowItem.mMaxHp;
        mountDataTemp.mMountDefense = interItem.mAddAC + nowItem.mAC;
        mountDataTemp.mMountDefenseMax = interItem.mAddACMax + nowItem.mACMax;
        mountDataTemp.mMountMagicDefense = interItem.mAddMAC + nowItem.mMAC;
        mountDataTemp.mMountMagicDefenseMax = interItem.mAddMACMax + nowItem.mMACMax;
        switch (Global.mInterClient.mMainCharacter.mJob)
        {
            case 100:
                mountDataTemp.mMountAttack = interItem.mAddDC + nowItem.mDC;
                mountDataTemp.mMountAttackMax = interItem.mAddDCMax + nowItem.mDCMax;
                break;
            case 101:
                mountDataTemp.mMountAttack = interItem.mAddMC + nowItem.mMC;
                mountDataTemp.mMountAttackMax = interItem.mAddMCMax + nowItem.mMCMax;
                break;
            case 102:
                mountDataTemp.mMountAttack = interItem.mAddSC + nowItem.mSC;
                mountDataTemp.mMountAttackMax = interItem.mAddSCMax + nowItem.mSCMax;
                break;
        }
        mountDataTemp.mMountStar = interItem.mItemlevel + 1;
        mountDataTemp.mMountPhase = getWingLevelByType(nowItem.mTypeID);
        mountDataTemp.mMountExp = interItem.mItemexp;
        mountDataTemp.mMountTypeId = interItem.mTypeID;

        if (nextItem != null)
        {
            SetAttributeUpLabels(nowItem, nextItem);
        }
        else
        {
            AttributeUpActive(false);
        }
        return mountDataTemp;
    }

    /// <summary>
    /// Asks for the selected wing's definition; the callback then compares it with the equipped
    /// wing.
    /// </summary>
    void ZZShowWingAttributeUpLabels()
    {
        int selectMountTypeId = _selectMountData.mMountTypeId;
        EquipUtil.GetDesp(selectMountTypeId, ZZOnGetWingDesp, null);
    }

    /// <summary>
    /// Reads both definitions from the shared map by type ID, so both types must already be present
    /// there.
    /// </summary>
    void ZZOnGetWingDesp(InterItemDef itemDef, object param)
    {
        int myMountTypeId = GetNowWingItem().mTypeID;
        int selectMountTypeId = _selectMountData.mMountTypeId;
        InterItemDef myMountDef = Global.mInterClient.mItemDesp2[myMountTypeId];
        InterItemDef selectMountDef = Global.mInterClient.mItemDesp2[selectMountTypeId];
        SetAttributeUpLabels(myMountDef, selectMountDef);
    }

    /// <summary>
    /// Gain is selected base minus equipped base; for example HP 500 against 420 shows "80". A
    /// negative value appears when the selection is below the equipped wing.
    /// </summary>
    void SetAttributeUpLabels(InterItemDef myMountDef, InterItemDef selectMountDef)
    {
        attrUpLabes.life.text = (selectMountDef.mMaxHp - myMountDef.mMaxHp) + string.Empty;
        attrUpLabes.min_adefend.text = (selectMountDef.mAC - myMountDef.mAC) + string.Empty;
        attrUpLabes.max_adefend.text = (selectMountDef.mACMax - myMountDef.mACMax) + string.Empty;
        attrUpLabes.min_mdefend.text = (selectMountDef.mMAC - myMountDef.mMAC) + string.Empty;
        attrUpLabes.max_mdefend.text = (selectMountDef.mMACMax - myMountDef.mMACMax) + string.Empty;
        switch (Global.mInterClient.mMainCharacter.mJob)
        {
            case 100:
                attrUpLabes.min_attack.text = (selectMountDef.mDC - myMountDef.mDC) + string.Empty;
                attrUpLabes.max_attack.text = (selectMountDef.mDCMax - myMountDef.mDCMax) + string.Empty;
                break;
            case 101:
                attrUpLabes.min_attack.text = (selectMountDef.mMC - myMountDef.mMC) + string.Empty;
                attrUpLabes.max_attack.text = (selectMountDef.mMCMax - myMountDef.mMCMax) + string.Empty;
                break;
            case 102:
                attrUpLabes.min_attack.text = (selectMountDef.mSC - myMountDef.mSC) + string.Empty;
                attrUpLabes.max_attack.text = (selectMountDef.mSCMax - myMountDef.mSCMax) + string.Empty;
                break;
        }
    }

    /// <summary>
    /// Star levels above WingStarLevelMax fall back to 0, for example 3 becomes 0. Returns the plus
    /// entry whose need type is PARAM and whose first parameter equals that level, or null.
    /// </summary>
    InterItemPlusDef GetPlus(InterItemDef interItem, int level)
    {
        if (level > WingStarLevelMax) level = 0;
        if (interItem == null) return null;
        foreach (object o in interItem.mPlusA)
        {
            InterItemPlusDef plus = (InterItemPlusDef)o;
            if (plus.mNeedType == PARAM && plus.mNeedParam1 == level)
            {
                return plus;
            }
        }
        return null;
    }

    /// <summary>
    /// At exactly the top star level the next tier is the definition at type ID + 1, for example
    /// 310003 gives 310004; below it the same definition is returned.
    /// </summary>
    InterItemDef GetNextItemDef(InterItemDef interItemdef, int level, int mItemlevel)
    {
        if (mItemlevel == MountAndWing.WingStarLevelMax)
        {
            return GetInterItemDef(interItemdef.mTypeID + 1);
        }
        return interItemdef;
    }

    /// <summary>
    /// The equipped wing is read from inventory position -62.
    /// </summary>
    InterItem GetNowWingItem()
    {
        return GetItemByPos(-62);
    }
    #endregion
}
