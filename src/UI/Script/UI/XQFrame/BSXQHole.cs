/*
 * Drives one gem socket in the inlay panel. Init reads the hole's type, its level requirement and
 * any socketed gem for the target equipment, then tints the background and shows either the
 * required level or the gem contents. Icons and stat text arrive through asynchronous callbacks:
 * SetTexture looks up the gem definition and then loads its icon over the network, while
 * InitAttributeAdd looks up the definition again to compute the bonus the gem adds to the worn
 * item. Clicking an empty hole opens the panel's gem popup, which later calls SelectGem. Clicking
 * dig-out opens a confirm window, and a yes answer sends a removal request.
 */
using UnityEngine;
using InterMsg;
using AFEngine;
 
public class BSXQHole : MonoBehaviour 
{
    /// <summary>
    /// Indexed by the hole type from GetHoleType; types outside 0-5 get white in Init.
    /// </summary>
    public static readonly Color[] HoleTypeColors = new Color[]
    {
        new Color(241/255f, 0/255f, 255/255f),
        new Color(255/255f, 132/255f, 0/255f),
        new Color(0/255f, 255/255f, 0/255f),
        new Color(255/255f, 0/255f, 0/255f),
        new Color(0/255f, 177/255f, 255/255f),
        new Color(255/255f, 250/255f, 0/255f)
    };

    public GameObject content;
    public UILabel labelNeedLevel;
    public UISprite ColorBG;
    public UITexture texture;
    public UISprite Effect;
    public UISprite inlay;
    public GameObject Loading;
    public GameObject digoutBtn;
    public Shader shader;
    public XiangQian XiangQianPanel;
    public GameObject buff;
    public UILabel gemName;
    public UILabel gemNum;
    public UISprite arrow;

    [HideInInspector]
    public int gemID = 0;// 0 no gems
    [HideInInspector]
    public int type = 0;
    
    public int HoleIndex { get { return mHoleIndex; } }

    /// <summary>
    /// Set by Init and cleared by InitEmpty; both click handlers alert and stop while it is null.
    /// </summary>
    private XQZhuangBei target = null;
    private int mHoleIndex;
    /// <summary>
    /// True when Init found a gem already socketed; InlayClick ignores clicks on such holes.
    /// </summary>
    bool isAlreadyHas = false;

	/// <summary>
	/// Runs each frame: it hides the loading indicator once the texture has a main texture, and it
	/// reapplies the gem effect sprite while the effect object is active.
	/// </summary>
	void Update () {

        if (texture.mainTexture != null)
        {
            Loading.SetActive(false);
        }

        if (Effect.gameObject.activeSelf)
        {
            EquipUtil.AddItemEffect(Effect, XiangQianPanel.buildEffectSpriteName(gemID));
        }
	}

    /// <summary>
    /// Blanks the hole and drops the target; gemID and isAlreadyHas keep their previous values.
    /// </summary>
    public void InitEmpty()
    {
        gemName.text = string.Empty;
        gemNum.text = string.Empty;

        this.digoutBtn.SetActive(false);
        this.arrow.gameObject.SetActive(false);
        this.texture.gameObject.SetActive(false);
        this.target = null;
        ColorBG.gameObject.SetActive(false);
    }

    private bool CheckLevelEnough(int needLevel)
    {
        // Any reborn level lifts the requirement entirely; otherwise the level must reach
        // needLevel, e.g. level 40 passes a Lv.40 hole.
        if (Global.mInterClient.mMainCharacter.mRebornLevel > 0)
        {
            return true;
        }
        else
        {
            return Global.mInterClient.mMainCharacter.mLevel >= needLevel;
        }
    }

    public void Init(XQZhuangBei target, int holeIndex)
    {
        this.target = target;
        this.mHoleIndex = holeIndex;
        // gemID is cleared first so a locked hole counts as empty; it must be set again before
        // SetTexture, which reads the field rather than its argument.
        gemID = 0;
        Effect.atlas = Global.uiMsgReceive.Res_ItemEffect;
        Effect.gameObject.SetActive(false);
        this.type = target.GetHoleType(holeIndex);
        int needLevel = target.GetHoleLevel(holeIndex);
        // A locked hole shows only its required level and returns early, leaving isAlreadyHas
        // unchanged.
        if (!CheckLevelEnough(needLevel))
        {
            labelNeedLevel.text = "Lv." + needLevel;
            labelNeedLevel.gameObject.SetActive(true);
            content.SetActive(false);
            return;
        }

        labelNeedLevel.gameObject.SetActive(false);
        content.SetActive(true);

        this.ColorBG.gameObject.SetActive(true);
        switch (this.type)
        {
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
                if (HoleTypeColors.Length > this.type)
                {
                    this.ColorBG.color = HoleTypeColors[this.type];
                }
                else
                {
                    this.ColorBG.color = Color.white;
                }
                break;
            default:
                this.ColorBG.color = Color.white;
                break;
        }

        // 0 means no gem is socketed in this hole.
        int gemTypeID = GetGemID(target, holeIndex);
        gemID = gemTypeID;

        if (gemTypeID > 0)
        {
            SetTexture(gemTypeID);

            digoutBtn.SetActive(true);
            isAlreadyHas = true;
            InitAttributeAdd();
        }
        else
        {
            texture.gameObject.SetActive(false);
            isAlreadyHas = false;
            digoutBtn.SetActive(false);

            InitAttributeAdd();
        }
    }

    /// <summary>
    /// Fills the gem name and bonus labels; with no gem it clears them, otherwise OnGetDesp
    /// finishes the work asynchronously.
    /// </summary>
    private void InitAttributeAdd()
    {
        if (gemID == 0)
        {
            this.gemNum.text = string.Empty;
            this.gemName.text = string.Empty;
            this.arrow.gameObject.SetActive(false);
            return;
        }

        EquipUtil.GetDesp(gemID, OnGetDesp, null);
    }

    private void OnGetDesp(InterItemDef gemDef, object param)
    {
        // Looks up the item actually worn in the target's slot; if the slot is empty the bonus
        // shows as 0.
        int equipPos = target.GetEquipPosition();
        if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(equipPos))
        {
            InterItem it = (InterItem)Global.mInterClient.mMainCharacter.mItems[equipPos];// 取得装备物品实例
            InterItemDef itemDef = Global.mInterClient.mItemDesp2[it.mTypeID];          // 取得装备物品实例对应的ItemDef
            this.gemNum.text = CaculateAttribute(it, itemDef, gemDef);
        }
        else
        {
            this.gemNum.text = "0";
        }
        this.gemNum.color = Color.green;

        // The label is two characters of the gem name starting at index 2, followed by a colon.
        this.gemName.text = gemDef.mName.Substring(2,2) + ":";
        this.arrow.gameObject.SetActive(true);
    }

    string CaculateAttribute(InterItem it, InterItemDef itemDef, InterItemDef gemDef)
    {
        // mDurationMax minus one is read as a per-mille ratio, e.g. mDurationMax 51 gives 0.05.
        float buffData = (gemDef.mDurationMax-1) / 1000f;

        // HP gems show both the HP and MP bonus; every other known subtype scales a min-max stat
        // pair from the item definition.
        switch (gemDef.SubType)
        {
            case (int)EmType.Gem_Hp :
                return CaculateHpMPGem(itemDef.mMaxHp, itemDef.mMaxMp, buffData);
            case (int)EmType.Gem_Attack :
                return CaculateImpl(itemDef.mAC, itemDef.mACMax, buffData);
            case (int)EmType.Gem_Mac:
                return CaculateImpl(itemDef.mMAC, itemDef.mMACMax, buffData);
            case (int)EmType.Gem_Dc:
                return CaculateImpl(itemDef.mDC,itemDef.mDCMax, buffData);
            case (int)EmType.Gem_Mc :
                return CaculateImpl(itemDef.mMC, itemDef.mMCMax, buffData);
            case (int)EmType.Gem_Sc:
                return CaculateImpl(itemDef.mSC, itemDef.mSCMax, buffData);
            default:
                Debug.Log("宝石类型错误,typeID="+gemID);
                return string.Empty;
        }
    }

    string CaculateImpl(int baseDataDown, int baseDataUP, float buffData)
    {
        // The casts truncate toward zero: base 100-120 at 0.05 gives 5 and 6, shown as "5-6";
        // equal results collapse to one number such as "5".
        int Down = (int)(baseDataDown * buffData);
        int UP = (int)(baseDataUP * buffData);
        if (Down == UP)
        {
            return Down.ToString();
        }
        else
        {
            return Down+"-"+UP;
        }
    }

    string CaculateHpMPGem(int hp, int mp, float buffData)
    {
        // E.g. hp 200 and mp 80 at 0.05 give "10/4".
        int hpNum = (int)(hp * buffData);
        int mpNum = (int)(mp * buffData);
        return hpNum + "/" + mpNum;
    }

    int GetGemID(XQZhuangBei target, int HoleIndex)
    {
        // Gem contents come from the character's gem record for this bar; a missing record or a
        // hole index above 3 yields 0 (empty).
        var barid = target.GetBarID();
        EquipGemInfo res;
        if (!Global.mInterClient.mMainCharacter.mEquipGemInfoDic.TryGetValue(barid, out res))
        {
            return 0;
        }

        switch (HoleIndex)
        {
            case 0: return res.mHoldItemId1 ;
            case 1: return res.mHoldItemId2 ;
            case 2: return res.mHoldItemId3 ;
            case 3: return res.mHoldItemId4 ;
            default: return 0;
        }
    }

    public void SelectGem(int ItemTypeID)
    {
        // Called with the gem picked in the popup; gemID is set before SetTexture because
        // SetTexture builds the effect sprite name from the field.
        gemID = ItemTypeID;
        Effect.spriteName = XiangQianPanel.buildEffectSpriteName(gemID);
         Effect.gameObject.SetActive(Effect.spriteName != string.Empty);
        SetTexture(ItemTypeID);
        InitAttributeAdd();
    }

    void SetTexture(int gemTypeID)
    {
        Effect.spriteName = XiangQianPanel.buildEffectSpriteName(gemID);
        bool effectEnable = !string.IsNullOrEmpty(Effect.spriteName); 
        Effect.gameObject.SetActive(effectEnable);

        if (gemTypeID == 0)
        {
            texture.material = null;
            return;
        }

        // Icon loading takes two steps: the definition lookup here, then a network fetch in
        // OnGetDespCallBack.
        EquipUtil.GetDesp(gemTypeID, OnGetDespCallBack, null);
    }

    void OnGetDespCallBack(InterItemDef itemDef, object param)
    {
        string iconPath = ToolsID2String.tran(itemDef.mIconID);
        // The icon ID is converted to a string and placed under data/i/ as a PNG; the loading
        // indicator is turned on here, and LoadGemTextureDone turns it off once the icon is
        // applied.
        string url = "data/i/" + iconPath + ".png";
        Loading.SetActive(true);
        Global.netload.LoadData(url, LoadGemTextureDone, null, false);
    }

    void LoadGemTextureDone(object retValue, object param)
    {
        byte[] mItemBytes = (byte[])retValue;

        // Null bytes or an image that cannot be decoded leave the hole's current material as it
        // is.
        if (mItemBytes == null)
            return;
        Texture2D texItem = Global.byte2texture(mItemBytes);
        if (texItem == null)
            return;
        // Each loaded icon gets a new material that uses the shader assigned in the inspector.
        Material mat = new Material(shader);
        mat.mainTexture = texItem;
        texture.material = mat;
        texture.color = Color.white;

        texItem = null;
        mat = null;
        mItemBytes = null;
        this.texture.gameObject.SetActive(true);
        Loading.SetActive(false);
    }

    // 镶嵌
    public void InlayClick()
    {
        if (target == null)
        {
            Global.Alert("当前无可镶嵌的装备");
            return;
        }

        if (isAlreadyHas)
            return;

        XiangQianPanel.OtherClick();

        Vector3 pos = transform.localPosition;
        // Holes 1 and 3 align the popup to the top and holes 2 and 3 align it to the right, so
        // hole 0 uses neither; the popup is placed at this hole's local position.
        bool alignTop = (this.HoleIndex == 1 || this.HoleIndex == 3);
        bool alignRight = (this.HoleIndex == 2 || this.HoleIndex == 3);

        XiangQianPanel.ConfirmWindowCollider.SetActive(false); 
        XiangQianPanel.gemsPopup.Init(this, pos.x, pos.y, alignTop, alignRight);
    }

    // 摘除
    public void DigoutClick()
    {
        if (target == null)
        {
            Global.Alert("请先选择装备");
            return;
        }

        XiangQianPanel.OtherClick();

        //extract gem;
        ConfirmWindowParam param;
        param = new ConfirmWindowParam();
        param.text = "是否摘取宝石？";
        // The confirm window reports the player's choice to DigoutResult.
        param.clickbutton = DigoutResult;
        param.attach = XiangQianPanel.ConfirmWindowCollider;
        MsgDispatch.SendMsg(32879, param, false);
    }

    public void DigoutResult(bool result)
    {
        XiangQianPanel.PlaySound();

        if (result)
        {
            // The request uses a 1-based hole number, so hole index 0 is sent as 1; the panel
            // sound plays for either answer.
            Global.mInterClient.netReqDestroyStone(target.GetBarID(), this.HoleIndex + 1, int.MaxValue);
        }
    }
}
