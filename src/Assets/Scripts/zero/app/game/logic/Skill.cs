/*
 * Builds and runs the skill list panel for the player's job. StartSkill walks the static
 * SkillParam table and keeps only this job's rows. For each row it fills a SkillDetail, from the
 * learned skill data when the skill is learned and from table defaults otherwise. ItemHander then
 * takes a pooled or new list item, places it in the grid and loads its icon asynchronously.
 * ClickSkill fills the shared detail labels for one item and highlights it, and defaultClick
 * selects the first item shortly after the list is built. Tip text arrives later through message
 * 16386, where UpdateSkillTips parses it and may play a damage-bonus count-up that Init arms.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using AFEngine;
using InterMsg;
using UnityEngine;

public class Skill : CustomBehavior {
    public GameObject skillItem;
    public UIGrid itemGrid;
    public UIScrollView scrollView;
    public Shader Item_Shader;
    public Texture2D maskTex;
    public UILabel mCurSkillNeedLevel;
    public UILabel mCurSkillNeedLevelTip;
    public UILabel mCurSkillNeedMagic;
    public UILabel mCurSkillCDTime;
    public UILabel mCurSkillTips;
    public UILabel mCurSkillState;
    public UILabel mCurSkillStateTip;
    public GameObject mCurSkillBuyButton;
    public GameObject mNextSkillParamPanel;
    public UILabel mNextSkillNeedLevel;
    public UILabel mNextSkillNeedLevelTip;
    public UILabel mNextSkillNeedMagic;
    public UILabel mNextSkillNeedCDTime;
    public UILabel mNextSkillState;
    public UILabel mNextSkillTips;
    public UIPanel mGrayPanel;
    public UILabel labelSkillType;
    public UILabel labelPowerAdd;
    public UILabel labelPowerAddNumberForAnimation;
    public GameObject skillStar;
    public GameObject expWhole;
    public UILabel expLabel;
    public UISprite expFront;
    public UILabel labelTip;
    public List<GameObject> mCurSkillStar = new List<GameObject>();
    public GameObject tuijianzhishu;
    public GameObject arrowUp;
    public GameObject arrowDown;
    public UISlider slider;
    /// <summary>
    /// Items currently shown in the grid, in creation order; UpdateSkillTips and ChangeBg search
    /// it, and defaultClick selects its first entry.
    /// </summary>
    private List<skillItem> ItemArr = new List<skillItem>();
    /// <summary>
    /// Deactivated item objects kept for reuse; StartSkill moves every shown item here, and
    /// ItemHander takes from the front before instantiating new ones.
    /// </summary>
    private List<GameObject> ItemPool = new List<GameObject>();
    private int genItemIndex = 0;
    private ShortcutGrayPanel shortGrayPanel;
    private int mCurSkillID;
    private UIMsgReceive uiMsgReceive;
    /// <summary>
    /// Armed by Init with param 1 and consumed by the first TryPlayPowerAddAnimation call, so the
    /// bonus count-up plays at most once per arming.
    /// </summary>
    private bool needToAnimation = false;

    /// <summary>
    /// A null param changes nothing; only the int value 1 closes the item tip and arms the
    /// damage-bonus animation, and other ints do nothing. A non-null param that is not a boxed int
    /// throws on the cast.
    /// </summary>
    public override void Init(object param) {
        if (param == null) {
            return;
        }

        int index = (int) param;

        if (index == 1) {
            ItemTipPanel.Instance.CloseTip();
            needToAnimation = true;
        }
    }

    private void Awake() {
        uiMsgReceive = Global.uiMsgReceive;
        // Registered here and removed in OnDestroy, so tip replies stop reaching this component
        // once it is destroyed.
        MsgDispatch.AddListener(16386, OnResSkillDesp);
    }

    void OnDestroy() {
        MsgDispatch.RemoveListener(16386, OnResSkillDesp);
    }

    private void Start() {
        StartSkill();
    }

    /// <summary>
    /// The message payload must be a Dictionary&lt;string, object&gt; holding the keys that
    /// UpdateSkillTips reads.
    /// </summary>
    void OnResSkillDesp(object param) {
        UpdateSkillTips((System.Collections.Generic.Dictionary<string, object>) param);
    }

    void StartSkill() {
        // Recycling the existing items first lets StartSkill run again without duplicating
        // entries; the pool is refilled in list order.
        foreach (skillItem skillItem in ItemArr) {
            skillItem.gameObject.SetActive(false);
            ItemPool.Add(skillItem.gameObject);
        }

        ItemArr.Clear();

        // Each row of SkillParam.data holds: column 0 the ID, 1 the type, 2 the CD, 3 the table
        // level, 4 the star count, and 5 and 6 the magic terms.
        int count = SkillParam.data.GetLength(0);

        for (int i = 0; i < count; i++) {
            int skillID = SkillParam.data[i, 0];

            // Rows for other jobs are skipped, so only the current job's skills become items.
            if (!SkillUtil.IsMyJobSkill(skillID)) {
                continue;
            }

            int skillType = SkillParam.data[i, 1];

            // Defaults are the required level from the table and no magic. CD and exp start at -1,
            // so the exp bar stays hidden unless a learned skill overrides them.
            SkillDetail skillDetail = new SkillDetail();
            skillDetail.mCurLevel = SkillParam.data[i, 3];
            skillDetail.mCurMagic = 0;
            skillDetail.mCurCD = -1;
            skillDetail.mCurExp = -1;
            skillDetail.mTip = string.Empty;
            skillDetail.mNextTip = string.Empty;

            skillDetail.mSkillStar = SkillParam.data[i, 4];
            skillDetail.mSkillType = skillType;

            if (SkillUtil.IsHasSkill(skillID)) {
                InterSkill interSkill = (InterSkill) Global.mInterClient.mMainCharacter.mSkills[skillID];

                lock (Global.mInterClient.mSkillDesp) {
                    if (Global.mInterClient.mSkillDesp.ContainsKey(skillID)) {
                        InterSkillDef sInfor = Global.mInterClient.mSkillDesp[skillID] as InterSkillDef;
                        // Magic cost rises with level in integer arithmetic, multiplying before
                        // dividing by 4. With spell_def 10, spell 20 and level 1, the cost is 10 +
                        // 20*2/4 = 20.
                        skillDetail.mCurMagic = sInfor.spell_def + sInfor.spell*(interSkill.mLevel + 1)/4;

                        // Next-level cost is set only below level 3, so at the cap mNextMagic
                        // keeps its default of -1. With the same numbers at level 1, it is 10 +
                        // 20*3/4 = 25.
                        if (interSkill.mLevel < 3)
                        {
                            skillDetail.mNextMagic = sInfor.spell_def + sInfor.spell * (interSkill.mLevel + 2) / 4;
                        }
                    }
                }
                
                skillDetail.mSkillID = interSkill.mTypeID;
                skillDetail.mSkillLevel = interSkill.mLevel;
                skillDetail.mCurExp = interSkill.mExp;
                skillDetail.mPowerAdd = interSkill.power_add;
                skillDetail.mIsActive = true;

                // Learned skills take their CD from the table row, while level, exp and power
                // bonus come from the character's skill entry.
                skillDetail.mCurCD = SkillParam.data[i, 2];
                
                // This is the exp needed for the next level. It is -1 at level 3 or when there is
                // no definition, which hides the exp bar.
                skillDetail.mMaxExp = get_skill_max_Exp(skillDetail.mSkillID, skillDetail.mSkillLevel);

                // From level 2 up, the required level shown comes from the definition for the
                // current level instead of table column 3.
                if (interSkill.mLevel > 1)
                {
                    skillDetail.mCurLevel = get_skill_need_level(skillDetail.mSkillID, skillDetail.mSkillLevel);
                }
            }
            else {
                // Unlearned skills show level 1 and no exp, which hides the exp bar.
                skillDetail.mSkillID = skillID;
                skillDetail.mSkillLevel = 1;
                skillDetail.mCurExp = -1;

                // Skill 800 is shown as active with no CD and no magic cost even when not learned.
                if (skillID == 800) {
                    skillDetail.mIsActive = true;
                    skillDetail.mCurCD = 0;
                    skillDetail.mCurMagic = 0;
                }
                else {
                    skillDetail.mIsActive = false;
                    skillDetail.mCurCD = SkillParam.data[i, 2];
                    // For an unlearned skill the table gives the cost as column 6 + column 5 * 2 /
                    // 4; for row 106 that is 5 + 20*2/4 = 15.
                    skillDetail.mCurMagic = SkillParam.data[i, 6] + SkillParam.data[i, 5] * 2 / 4;
                }
            }

            ItemHander(skillDetail);
        }

        // Invoke finds the method by its string name, so renaming defaultClick also requires
        // changing this string.
        Invoke("defaultClick", 0.1f);
    }
    
    /// <summary>
    /// Relies on StartSkill having added at least one item; ItemArr[0] comes from the first
    /// matching table row.
    /// </summary>
    void defaultClick() {
        ItemArr[0].OnClick();
    }

    /// <summary>
    /// Builds one list entry: it reuses the oldest pooled object or clones the skillItem prefab,
    /// fills the shared exp bar from this detail, and attaches the item through SetItem. It then
    /// requests the icon asynchronously.
    /// </summary>
    void ItemHander(SkillDetail skillDetail) {
        GameObject closeItem = null;

        if (ItemPool.Count > 0) {
            closeItem = ItemPool[0];
            ItemPool.RemoveAt(0);
        }
        else {
            closeItem = Instantiate(skillItem) as GameObject;
        }

        skillItem skillItemS = closeItem.GetComponent<skillItem>();
        // Requires SkillParam.Init to have run and the ID to be in SkillName, because a missing
        // key throws KeyNotFoundException.
        skillDetail.mSkillName = SkillParam.SkillName[skillDetail.mSkillID.ToString()];
        // These exp widgets are shared, so each new item overwrites them; ClickSkill sets them
        // again for the selected skill.
        expLabel.text = skillDetail.mCurExp+"/"+skillDetail.mMaxExp;
        float front = get_skill_Exp(skillDetail.mSkillID, skillDetail.mSkillLevel, skillDetail.mCurExp);
        expFront.fillAmount = front;

        // The -1 sentinels from StartSkill or get_skill_max_Exp hide the bar.
        if (skillDetail.mCurExp == -1 || skillDetail.mMaxExp == -1) {
            expWhole.SetActive(false);
        }
        else {
            expWhole.SetActive(true);
        }

        SetItem(closeItem, skillDetail);
        string url = "data/s/skill" + skillDetail.mSkillID + ".jpg";
        // The item component is passed as the callback state, so LoadDone1 knows which icon to
        // fill.
        Global.netload.LoadData(url, LoadDone1, skillItemS, false);
    }

    /// <summary>
    /// Runs when the icon download finishes; missing data or a failed decode leaves the item
    /// without an icon.
    /// </summary>
    private void LoadDone1(object retValue, object param) {
        byte[] data = (byte[]) retValue;
        skillItem info = (skillItem) param;

        if (data == null) {
            return;
        }

        Texture2D tex = Global.byte2texture(data);

        if (tex == null) {
            return;
        }

        // Each icon gets its own material built from Item_Shader, with maskTex bound to _Mask.
        Material mtl = new Material(Item_Shader);
        mtl.mainTexture = tex;
        mtl.SetTexture("_Mask", maskTex);
        info.skillIcon.material = mtl;
        tex = null;
    }

    /// <summary>
    /// Parents the item under the grid, resets its scale, lays the grid out again, and resets the
    /// slider to 0.
    /// </summary>
    void SetItem(GameObject item, SkillDetail skillDetail) {
        skillItem SkillItem = item.GetComponent<skillItem>();
        itemGrid.AddChild(SkillItem.transform);
        item.transform.localScale = Vector3.one;
        itemGrid.Reposition();
        slider.value = 0;
        genItemIndex++;
        SkillItem.skill = this;
        SkillItem.Init(skillDetail);
        SkillItem.SetDragView(scrollView);
        ItemArr.Add(SkillItem);
        // Names start with the list position; the third item is named 3_Item followed by the skill
        // name.
        item.name = ItemArr.Count + "_Item" + skillDetail.mSkillName;
    }

    /// <summary>
    /// Returns the exp needed to reach the next level, read one level ahead: level 0 reads
    /// L1_train, 1 reads L2_train and 2 reads L3_train. Level 3, any other level, or an ID without
    /// a definition gives -1.
    /// </summary>
    int get_skill_max_Exp(int skill_id, int level) {
        int ex = -1;

        lock (Global.mInterClient.mMainCharacter.mSkills) {
            foreach (int key in Global.mInterClient.mSkillDesp.Keys) {
                if (key == skill_id) {
                    InterSkillDef skillInfo = (InterSkillDef) Global.mInterClient.mSkillDesp[key];

                    if (level == 0) {
                        ex = skillInfo.L1_train;
                    }

                    if (level == 1) {
                        ex = skillInfo.L2_train;
                    }

                    if (level == 2) {
                        ex = skillInfo.L3_train;
                    }

                    if (level == 3) {
                        ex = -1;
                    }

                    break;
                }
            }
        }

        return ex;
    }

    /// <summary>
    /// Returns the required character level: levels 1 to 3 read L1_need to L3_need, and any other
    /// level gives 0. An ID without a definition gives -1. ClickSkill passes level + 1, so a
    /// level-3 skill shows 0 for the next level.
    /// </summary>
    int get_skill_need_level(int skill_id, int level) {
        int ex = -1;

        lock (Global.mInterClient.mMainCharacter.mSkills) {
            foreach (int key in Global.mInterClient.mSkillDesp.Keys) {
                if (key == skill_id) {
                    InterSkillDef skillInfo = (InterSkillDef) Global.mInterClient.mSkillDesp[key];

                    switch (level) {
                        case 1:
                            ex = skillInfo.L1_need;
                            break;
                        case 2:
                            ex = skillInfo.L2_need;
                            break;
                        case 3:
                            ex = skillInfo.L3_need;
                            break;
                        default:
                            ex = 0;
                            break;
                    }
                    break;
                }
            }
        }

        return ex;
    }

    /// <summary>
    /// Returns the exp bar fill, which is current exp over the next-level threshold. Level 1 with
    /// 30 exp and L2_train 120 gives 0.25, and level 3 gives 1. An unknown ID or level gives -1.
    /// </summary>
    public float get_skill_Exp(int skill_id, int level, int exp) {
        float ex = -1;

        lock (Global.mInterClient.mMainCharacter.mSkills) {
            foreach (int key in Global.mInterClient.mSkillDesp.Keys) {
                if (key == skill_id) {
                    InterSkillDef skillInfo = (InterSkillDef) Global.mInterClient.mSkillDesp[key];

                    if (level == 0) {
                        return ex = (float) exp / skillInfo.L1_train;
                    }

                    if (level == 1) {
                        return ex = (float) exp / skillInfo.L2_train;
                    }

                    if (level == 2) {
                        return ex = (float) exp / skillInfo.L3_train;
                    }

                    if (level == 3) {
                        return ex = 1;
                    }
                }
            }
        }

        return ex;
    }

    /// <summary>
    /// All four keys must be present with the matching types, or the casts throw. Version -1 means
    /// no data and is ignored. Only the first item with the ID is updated, and its tips then
    /// refresh the shared current and next description labels.
    /// </summary>
    public void UpdateSkillTips(System.Collections.Generic.Dictionary<string, object> param) {
        int version = (int) param["iVersion"];
        int skillId = (int) param["iSkillId"];
        string skillDesp1 = (string) param["strSkillDesp1"];
        string skillDesp2 = (string) param["strSkillDesp2"];

        if (version == -1) {
            return;
        }

        for (int i = 0; i < ItemArr.Count; i++) {
            if (ItemArr[i].mSkillDetail.mSkillID == skillId) {
                ItemArr[i].mSkillDetail.mTip = skillDesp1;
                ItemArr[i].mSkillDetail.mNextTip = skillDesp2;

                HandleSkillPowerAddCur(ItemArr[i].mSkillDetail);
                HandleSkillPowerAddNext(ItemArr[i].mSkillDetail);
                break;
            }
        }
    }

    /// <summary>
    /// The tip is split on '#': part 0 is the description, part 1 the damage bonus value and part 2
    /// an extra note. For 'desc#12%#note' all three show. With only 'desc' the bonus line is
    /// hidden, and the star row and exp bar move up into its space.
    /// </summary>
    private void HandleSkillPowerAddCur(SkillDetail skillDetail) {
        string[] array = Global.SplitString(skillDetail.mTip, '#');

        if (array.Length == 0) {
            return;
        }

        mCurSkillTips.text = array[0];

        if (array.Length >= 2) {
            // The bonus line shows the tip value followed by the learned power_add in green; the
            // animation rebuilds this same text in pieces.
            labelPowerAdd.text = "[D5B267]伤害加成：" + array[1] + "([00ff00]+" + skillDetail.mPowerAdd + "[-])[-]";
            labelPowerAdd.gameObject.SetActive(true);
            TransformUtil.SetY(skillStar.transform, 189f);
            TransformUtil.SetY(expWhole.transform, -1.4f);
            // This branch runs only when a bonus part exists, which TryPlayPowerAddAnimation
            // relies on when it reads array[1].
            TryPlayPowerAddAnimation(skillDetail);
        }
        else {
            labelPowerAdd.gameObject.SetActive(false);
            TransformUtil.SetY(skillStar.transform, 225.5f);
            TransformUtil.SetY(expWhole.transform, 35f);
        }

        if (array.Length >= 3) {
            labelTip.text = array[2];
            labelTip.gameObject.SetActive(true);
        }
        else {
            labelTip.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 尝试播放评分变化动画
    /// </summary>
    private void TryPlayPowerAddAnimation(SkillDetail skillDetail) {
        if (!needToAnimation) {
            return;
        }

        // Cleared before the zero check, so a zero bonus also uses up the armed animation.
        needToAnimation = false;

        int target = skillDetail.mPowerAdd;

        if (target == 0) {
            return;
        }

        string[] array = Global.SplitString(skillDetail.mTip, '#');
        // Uses the same prefix and suffix that HandleSkillPowerAddCur builds, with the number left
        // out so it can be drawn separately.
        string begin = "[D5B267]伤害加成：" + array[1] + "([00ff00]";
        string end = "[-])[-]";

        StartCoroutine(PowerAddAnimationImpl(begin, end, target));
    }

    /// <summary>
    /// Each yield of 2 resumes on the next frame. The number label grows from scale 1 to 3 in four
    /// steps, then counts from 0 to target inclusive, one value per frame. After a one-second pause
    /// it shrinks by 0.5 per frame until the scale drops below 1, ending at 0.5. It is then hidden,
    /// and the main label takes the final +target text.
    /// </summary>
    private IEnumerator PowerAddAnimationImpl(string begin, string end, int target) {
        int now = 0;
        float scale = 1.0f;

        while (scale < 3.0f) {
            scale += 0.5f;
            scale = scale > 3.0f ? 3.0f : scale;
            TransformUtil.SetScale(labelPowerAddNumberForAnimation.transform, scale);
            yield return 2;
        }

        // Counting to a target of 5 takes six frames, showing 0 through 5.
        while (now <= target) {
            labelPowerAdd.text = BuildPowerAddText(begin, end, string.Empty);
            labelPowerAddNumberForAnimation.text = "[00ff00]+" + now.ToString() + "[-]";
            // Keeps the floating number just to the right of the main label, whose width changes
            // as its text is rebuilt.
            TransformUtil.SetX(labelPowerAddNumberForAnimation.transform, labelPowerAdd.transform.localPosition.x + labelPowerAdd.width);
            yield return 2;
            now++;
        }

        yield return new WaitForSeconds(1.0f);

        while (scale >= 1.0f) {
            scale -= 0.5f;
            TransformUtil.SetScale(labelPowerAddNumberForAnimation.transform, scale);
            yield return 2;
        }

        labelPowerAddNumberForAnimation.gameObject.SetActive(false);
        labelPowerAdd.text = BuildPowerAddText(begin, end, "+" + target.ToString());
    }

    private string BuildPowerAddText(string begin, string end, string now) {
        StringBuilder builder = new StringBuilder();
        builder.Append(begin);
        builder.Append(now);
        builder.Append(end);
        return builder.ToString();
    }

    /// <summary>
    /// Only part 0 of the next-level tip is used; any bonus or note parts are ignored.
    /// </summary>
    private void HandleSkillPowerAddNext(SkillDetail skillDetail) {
        string[] array = Global.SplitString(skillDetail.mNextTip, '#');

        if (array.Length >= 1) {
            mNextSkillTips.text = array[0];
        }
    }

    /// <summary>
    /// Tip labels are cleared first and then refilled from whatever tips the detail already holds;
    /// later replies fill them through UpdateSkillTips.
    /// </summary>
    public void ClickSkill(Transform skillItem, SkillDetail skillDetail) {
        mCurSkillTips.text = string.Empty;
        mNextSkillTips.text = string.Empty;
        mCurSkillID = skillDetail.mSkillID;
        labelSkillType.text = GetSkillTypeText(skillDetail);
        // Table levels of -1 or 0 are shown as 1, and non-positive magic is shown as 0.
        mCurSkillNeedLevel.text = skillDetail.mCurLevel > 0 ? skillDetail.mCurLevel.ToString() : "1";
        mCurSkillNeedMagic.text = skillDetail.mCurMagic > 0 ? skillDetail.mCurMagic.ToString() : "0";
        mCurSkillCDTime.text = skillDetail.mCurCD.ToString();
        HandleSkillPowerAddCur(skillDetail);

        // The next-level CD reuses the current CD.
        mNextSkillNeedCDTime.text = skillDetail.mCurCD.ToString();

        mNextSkillNeedLevel.text = get_skill_need_level(skillDetail.mSkillID, skillDetail.mSkillLevel + 1).ToString();
        mNextSkillNeedMagic.text = skillDetail.mNextMagic.ToString();
        mNextSkillState.text = (skillDetail.mSkillLevel + 1).ToString();

        HandleSkillPowerAddNext(skillDetail);

        // Turns on the first mSkillStar star objects and hides the rest, so 3 stars with 5 objects
        // shows the first three. With 0 stars the star objects keep their previous state and the
        // rating marker is hidden.
        int num = skillDetail.mSkillStar;

        if (num > 0) {
            for (int i = 0; i < mCurSkillStar.Count; i++) {
                mCurSkillStar[i].SetActive(false);

                if (num > 0) {
                    mCurSkillStar[i].SetActive(true);
                    num--;
                }
            }

            tuijianzhishu.SetActive(true);
        }
        else {
            tuijianzhishu.SetActive(false);
        }

        if (skillDetail.mIsActive) {
            mCurSkillState.text = skillDetail.mSkillLevel.ToString();
            mCurSkillStateTip.text = "当前效果";
            mCurSkillNeedLevel.text = mCurSkillNeedLevel.text;
            mCurSkillNeedLevelTip.text = "需要等级：";
        }
        else {
            mCurSkillState.text = "[ff0000]未激活[-]";
            mCurSkillStateTip.text = "[ff0000]当前效果[-]";
            mCurSkillNeedLevelTip.text = "需要等级：";
        }

        mCurSkillBuyButton.SetActive(false);

        // The buy button shows only for skills 514, 414 and 106 while they are inactive; these are
        // the table rows with level -1.
        if (skillDetail.mSkillID == 514 || skillDetail.mSkillID == 414 || skillDetail.mSkillID == 106)
        {
            if (!skillDetail.mIsActive)
            {
                mCurSkillBuyButton.SetActive(true);
            }
        }

        // The next-level panel is hidden for skills 100 and 800, at the level 3 cap, and for
        // inactive skills.
        if (skillDetail.mSkillID == 100 || skillDetail.mSkillID == 800 || skillDetail.mSkillLevel == 3 || !skillDetail.mIsActive) {
            mNextSkillParamPanel.SetActive(false);
        }
        else {
            mNextSkillParamPanel.SetActive(true);
        }

        expLabel.text = skillDetail.mCurExp+"/"+skillDetail.mMaxExp;
        float front = get_skill_Exp(skillDetail.mSkillID, skillDetail.mSkillLevel, skillDetail.mCurExp);
        expFront.fillAmount = front;

        if (skillDetail.mCurExp == -1 || skillDetail.mMaxExp == -1) {
            expWhole.SetActive(false);
        }
        else {
            expWhole.SetActive(true);
        }

        // Skill 108 hides the next-level panel and the exp bar whatever the earlier checks chose,
        // so this check must stay after them.
        if (skillDetail.mSkillID == 108) {
            mNextSkillParamPanel.SetActive(false);
            expWhole.SetActive(false);
        }

        ChangeBg(skillItem.gameObject);
    }

    /// <summary>
    /// Afterwards exactly one item's selectLight is on if selectItem is in the list, and none
    /// otherwise.
    /// </summary>
    private void ChangeBg(GameObject selectItem) {
        for (int i = 0; i < ItemArr.Count; i++) {
            skillItem item = ItemArr[i];

            if (item.gameObject == selectItem) {
                item.selectLight.SetActive(true);
            }
            else {
                item.selectLight.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Opens the menu window only when the named menu is valid in the enabled-window list;
    /// otherwise it shows an alert.
    /// </summary>
    public void BuySkill() {
        List<int> activly = Global.mInterClient.mEnable_Window["windownid"] as List<int>;

        if (AfWindowMgr.CheckActivityMenuValid("终极技能", activly)) {
            AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("终极技能", null, null, "menu_others"));
        }
        else {
            Global.Alert("终极技能4级后可以购买");
        }
    }

    /// <summary>
    /// The up arrow shows once the list is scrolled at least 0.1 and the down arrow while it is at
    /// most 0.9, so both show in the middle range.
    /// </summary>
    public void OnSliderChanged() {
        arrowUp.SetActive(slider.value >= 0.1f);
        arrowDown.SetActive(slider.value <= 0.9f);
    }

    public void ClickSound() {
        Global.OpenCloseSound();
    }
    
    /// <summary>
    /// The ultimate check comes first, so it overrides the type column; otherwise type 0 reads as
    /// active and any other value as passive.
    /// </summary>
    string GetSkillTypeText(SkillDetail detail) {
        if (SkillUtil.IsUtimateSkill(detail.mSkillID)) {
            return "[ff0000]终极技能[-]";
        }

        if (detail.mSkillType == 0) {
            return "[00ff00]主动技能[-]";
        }
        else {
            return "[ff0000]被动技能[-]";
        }
    }
}

/// <summary>
/// Per-item display data built by StartSkill. A -1 in the level, magic, CD or exp fields means no
/// value, and the exp bar hides when mCurExp or mMaxExp is -1.
/// </summary>
public class SkillDetail  {
    public int mSkillID;
    public string mSkillName;
    public int mSkillLevel;
    /// <summary>
    /// Required character level shown in the panel, taken from table column 3 or from the skill
    /// definition.
    /// </summary>
    public int mCurLevel = -1;
    public int mCurMagic = -1;
    public int mNextMagic = -1;
    public int mCurCD = -1;
    public int mSkillType;
    public int mSkillStar;
    public int mCurExp = -1;
    public int mMaxExp = -1;
    public bool mIsActive;
    public string mTip = string.Empty;
    public string mNextTip = string.Empty;
    public int mPowerAdd;
}
