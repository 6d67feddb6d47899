/*
 * Runs a panel for advancing equipment to a higher level. A scrolling list on the right shows the
 * player's qualifying items. The left side shows the chosen item, its advanced form and the
 * material it needs, above a horizontal carousel of higher-level targets. Choosing a row sets
 * MainItem and fills the "before" labels; CreatAllPreview then builds the carousel, and SendMsg
 * sends the centred target. Replies on message 13314 with window 59 create the target and material
 * slots and the "after" labels. Item definitions in Global.mInterClient.mItemDesp2 load lazily, so
 * several coroutines poll every 0.5 seconds until they appear.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AFEngine;
using InterMsg;

public class JingLian : MonoBehaviour
{
    /// <summary>
    /// This is the 1-based mIndex of the carousel entry currently in the centre. MoveLeft raises it
    /// and MoveRight lowers it. SendMsg reads it to choose which target TypeID to send, and
    /// CreatAllPreview resets it to 1 on every rebuild.
    /// </summary>
    public int CurShowIndex = 1;                                    //当前位于中间的预览套装下标
    public UIPanel SQSJPanel;
    public Transform LeftItemsTran;
    public Transform RightItemsTran;
    public Transform SQSJTran;
    public UIScrollBar mScrollBar;                                  //右侧拖拽列表

    public UISprite HelpButton;                                     //说明按钮
    public UISprite SQButtonBG;
    public UISprite SJButtonBG;
    public UILabel HelpDespLabel;
    public UILabel SQButtonLabel;
    public UILabel SJButtonLabel;

    public GameObject MainShow;                                     //展示主界面
    public GameObject HelpDesp;                                     //展示说明界面
    public GameObject RightItemPrefab;                              //右侧道具栏预设
    public GameObject LeftItemPrefab;                               //主道具框预设
    public GameObject SQSJPrefab;                                   //套装预览
    public GameObject SelectedEffect;                               //选中物品特效

    public List<UILabel> DespType = new List<UILabel>();            //物品类型
    public List<UILabel> BeforeParam = new List<UILabel>();         //原有属性
    public List<UILabel> AfterParam = new List<UILabel>();          //进阶后属性
    public List<GameObject> Arrows = new List<GameObject>();        //属性增加箭头

    public GameObject LeftParams;
    public GameObject LeftArrow;                                    //左右两个箭头
    public GameObject RightArrow;

    public Shader Item_Shader;

    /// <summary>
    /// There are three fixed slots, used by index: 0 is the chosen item, 1 the advanced target and
    /// 2 the required material. The list must already hold at least three entries from the
    /// inspector. The code reads and assigns SelectedItems[0], [1] and [2], and ClearLeftItems only
    /// nulls entries without changing the count.
    /// </summary>
    public List<SevenDayItem> SelectedItems = new List<SevenDayItem>();
    /// <summary>
    /// Holds the inventory positions of the rows listed on the right. ClearAddItems fills it and
    /// PaiXu reorders it. Item_Click matches a clicked row's Pos against it to load MainItem.
    /// </summary>
    List<int> AllmItems = new List<int>();
    /// <summary>
    /// Holds the target TypeIDs shown in the carousel, in ascending "level" order after SQSJPaiXu.
    /// Entry k (0-based) belongs to the SQSJ whose mIndex is k+1.
    /// </summary>
    public List<int> AllmPreview = new List<int>();
    /// <summary>
    /// Caches icon materials by IconID and is shared by all the icon load callbacks. Each icon gets
    /// one Material built with Item_Shader. Later loads of the same icon reuse that Material and
    /// drop their own decoded texture.
    /// </summary>
    Dictionary<string, Material> ItemMat = new Dictionary<string, Material>();
    /// <summary>
    /// Holds the SQSJ components created for AllmPreview. The arrow handlers and SendMsg search it
    /// by mIndex.
    /// </summary>
    List<SQSJ> AllmSQSJ = new List<SQSJ>();

    /// <summary>
    /// MoveTime sets both the carousel slide and the scale change. ShakeX and ShakeTime drive the
    /// bump played when an arrow is pressed at either end. mScale is the size of entries that are
    /// not centred.
    /// </summary>
    float MoveTime = 0.3f;
    float ShakeX = 0.1f;
    float ShakeTime = 0.3f;
    float mScale = 0.8f;
    List<SevenDayItem> Items = new List<SevenDayItem>();
    /// <summary>
    /// Carries the icon key and the target texture widget through Global.netload.LoadData. The
    /// callback needs both, to cache the Material and to apply it to the right widget.
    /// </summary>
    class LoadParam
    {
        public string IconID;
        public UITexture ItemTex;
    }
    /// <summary>
    /// Set while the carousel tween runs; cleared by MoveLeft, MoveRight or ClearLeftItems. Arrow
    /// clicks are ignored meanwhile, so CurShowIndex changes only once per slide.
    /// </summary>
    bool isMoveing = false;
    /// <summary>
    /// True when CreatAllPreview finds no higher-level target; JingLian_Click then sends nothing.
    /// </summary>
    bool isMaxLevel = false;        //是否已达到顶级
    /// <summary>
    /// In state 0 the list shows items that pass IsfashionWeapon; in state 1, items that pass
    /// IsfashionCloth. The state also decides which shenqi entries CreatAllPreview accepts.
    /// </summary>
    int RightPanelState = 0;        //右侧列表选择状态 0神器 1神甲
    /// <summary>
    /// The inventory item chosen on the right. SendMsg sends its mPosition, and its definition
    /// fills the BeforeParam labels.
    /// </summary>
    InterMsg.InterItem MainItem = null;                             //主物品
    /// <summary>
    /// A client-built copy of MainItem carrying the target TypeID, made by GetTargetItemDesp and
    /// used for the target tooltip.
    /// </summary>
    InterMsg.InterItem PreViewItem = null;                          //预览物品
    /// <summary>
    /// The material TypeID and its required count (NeededStone), both parsed from the latest
    /// preview reply by CreatPreViewItem.
    /// </summary>
    int StoneID = 0;

    public int NeededStone = 0;

    /// <summary>
    /// Horizontal spacing of carousel entries. Entry n sits at x = Distance*(n-1), and the strip
    /// moves to x = -Distance*(n-1) to centre it. For example, entry 3 sits at 476 and is centred
    /// when the strip is at -476.
    /// </summary>
    float Distance = 238;                    //精炼套装左右间距
    UIMsgReceive _UIMsgReceive;

    void Awake()
    {
        // Registered in Awake and removed in OnDestroy, so the handler lives exactly as long as
        // this component.
        MsgDispatch.AddListener(13314, OnNpcTalkWindow);
    }
    void OnDestroy()
    {
        MsgDispatch.RemoveListener(13314, OnNpcTalkWindow);
    }
    /// <summary>
    /// Routes message 13314 payloads, handling only windowid 59. talkid 200 goes to JLResult and
    /// 201 or 202 to CreatPreViewItem, each receiving the raw msg string. The payload must be a
    /// Dictionary&lt;object, object&gt; with boxed int windowid and talkid and a string msg, or the
    /// casts throw.
    /// </summary>
    void OnNpcTalkWindow(object param)
    {
        Dictionary<object, object> msgParam = (Dictionary<object, object>)param;
        int i = (int)msgParam["windowid"];
        int talkid = (int)msgParam["talkid"];
        string str_msg = (string)msgParam["msg"];
        if (i == 59)
        {
            switch (talkid)
            {
                case 200:
                    JLResult(str_msg);
                    break;
                case 201:
                case 202:
                    CreatPreViewItem(str_msg);
                    break;
                default:
                    break;
            }
        }
    }

    void Start()
    {
        // _UIMsgReceive supplies the effect atlas for every item slot, so it must be fetched
        // before ClearAddItems builds any row.
        _UIMsgReceive = Global.mUIReceive.GetComponent<UIMsgReceive>();
        mScrollBar.barSize = 0.09176f;
        mScrollBar.Karl_IsChange = true;
        SetHelpLabel();
        // ReSetRightDragPanel reads RightItemPanel inside ClearAddItems, so it has to be assigned
        // before the first ClearAddItems call below.
        RightItemPanel = RightItemsTran.GetComponent<UIPanel>();
        ClearAddItems();
    }

    UIPanel RightItemPanel;
    /// <summary>
    /// 切换右侧列表为神器或神甲
    /// </summary>
    public void SQ_Click()
    {
        // Already showing this list; returning avoids rebuilding the whole panel on a repeated
        // click.
        if (RightPanelState == 0)
        {
            return;
        }
        SQButtonBG.spriteName = "xuanzhong";
        SJButtonBG.spriteName = "weixuanzhong";
        SQButtonBG.MakePixelPerfect();
        SJButtonBG.MakePixelPerfect();

        SQButtonLabel.color = new Color(1, 1, 1);
        SJButtonLabel.color = new Color(160f / 255f, 134f / 255f, 112f / 255f);

        // The state must change before ClearAddItems, because ClearAddItems filters the inventory
        // and the carousel targets by RightPanelState.
        RightPanelState = 0;
        ClearAddItems();
    }
    public void SJ_Click()
    {
        if (RightPanelState == 1)
        {
            return;
        }
        SQButtonBG.spriteName = "weixuanzhong";
        SJButtonBG.spriteName = "xuanzhong";
        SQButtonBG.MakePixelPerfect();
        SJButtonBG.MakePixelPerfect();
        SQButtonLabel.color = new Color(160f / 255f, 134f / 255f, 112f / 255f);
        SJButtonLabel.color = new Color(1, 1, 1);

        // Same order as SQ_Click: set the state first, then rebuild both lists for it.
        RightPanelState = 1;
        ClearAddItems();
    }

    /// <summary>
    /// 精炼套装展示
    /// </summary>
    public void Left_Click()
    {
        if (isMoveing)
        {
            return;
        }
        // Left moves towards a higher mIndex. With CurShowIndex 1 and three previews, the strip
        // slides to x = -238 and centres entry 2; MoveLeft then raises CurShowIndex to 2. At the
        // last entry the strip only shakes.
        if (CurShowIndex < AllmPreview.Count)
        {
            Vector3 mV3 = new Vector3(-Distance * (CurShowIndex), 0, 0);
            isMoveing = true;
            // iTween looks up the oncomplete callback by the string "MoveLeft" on this GameObject.
            // Renaming that method silently stops the index update and leaves isMoveing set.
            iTween.MoveTo(SQSJTran.gameObject, iTween.Hash("position", mV3, "islocal", true, "time", MoveTime, "EaseType", iTween.EaseType.linear, "oncomplete", "MoveLeft", "oncompletetarget", this.gameObject));
            // Only the entry about to be centred grows to full size; every other entry shrinks to
            // mScale over the same MoveTime.
            foreach (SQSJ mSQSJ in AllmSQSJ)
            {
                if (mSQSJ.mIndex == (CurShowIndex + 1))
                {
                    mSQSJ.ScaleUp(1.0f, MoveTime);
                }
                else
                {
                    mSQSJ.ScaleDown(mScale, MoveTime);
                }
            }            
        }
        else
        {
            iTween.ShakePosition(SQSJTran.gameObject, new Vector3(ShakeX, 0, 0), ShakeTime);
        }
    }
    /// <summary>
    /// 精炼套装展示
    /// </summary>
    public void Right_Click()
    {
        if (isMoveing)
        {
            return;
        }
        // Mirrors Left_Click. From CurShowIndex 3 the target x is -Distance*(3-2) = -238, which
        // centres entry 2, and MoveRight then lowers the index to 2. At entry 1 the strip only
        // shakes.
        if (CurShowIndex > 1)
        {
            Vector3 mV3 = new Vector3(-Distance * (CurShowIndex - 2), 0, 0);
            isMoveing = true;
            iTween.MoveTo(SQSJTran.gameObject, iTween.Hash("position", mV3, "islocal", true, "time", MoveTime, "EaseType", iTween.EaseType.linear, "oncomplete", "MoveRight", "oncompletetarget", this.gameObject));
            foreach (SQSJ mSQSJ in AllmSQSJ)
            {
                if (mSQSJ.mIndex == (CurShowIndex - 1))
                {
                    mSQSJ.ScaleUp(1.0f, MoveTime);
                }
                else
                {
                    mSQSJ.ScaleDown(mScale, MoveTime);
                }
            }
        }
        else
        {
            iTween.ShakePosition(SQSJTran.gameObject, new Vector3(ShakeX, 0, 0), ShakeTime);
        }
    }

    /// <summary>
    /// 点击原有物品给予tip提示
    /// </summary>
    public void mItem_Click()
    {
        // Before a server item is known, the tooltip falls back to the slot's TypeID. Otherwise
        // the full InterItem is passed, so its enhancements show.
        if (MainItem == null && SelectedItems[0] == null)
        {
            return;
        }
        if (MainItem == null)
        {
            ItemTipPanel.Instance.Init(null, SelectedItems[0].TypeID, string.Empty, false, true);
        }
        else
        {
            ItemTipPanel.Instance.Init(MainItem, 0, string.Empty, false, true);
        }
    }
    /// <summary>
    /// 点击显示结果物品给予tip提示
    /// </summary>
    public void TargetItem_Click()
    {
        // PreViewItem carries MainItem's per-instance values under the target TypeID, so the
        // tooltip shows the item as it would be after advancing. Without PreViewItem, only slot
        // 1's TypeID is used.
        if (PreViewItem == null && SelectedItems[1] == null)
        {
            return;
        }
        if (PreViewItem == null)
        {
            ItemTipPanel.Instance.Init(null, SelectedItems[1].TypeID, string.Empty, true, true);
        }
        else
        {
            ItemTipPanel.Instance.Init(PreViewItem, 0, string.Empty, true, true);
        }
    }
    /// <summary>
    /// 点击碎片弹出物品tips
    /// </summary>
    public void Stone_Click()
    {
        // Slot 2 is filled only after a preview reply, so clicking earlier does nothing.
        if (SelectedItems[2] == null)
        {
            return;
        }
        ItemTipPanel.Instance.Init(null, SelectedItems[2].TypeID, string.Empty, false, true);
    }
    /// <summary>
    /// 发送消息精炼升级
    /// </summary>
    public void JingLian_Click()
    {
        // With no higher-level target there is nothing to send.
        if (isMaxLevel)
        {
            return;
        }
        // Type 1 makes SendMsg send the centred target's TypeID as a positive value. The preview
        // requests from the carousel send it negated.
        SendMsg(1);
    }

    /// <summary>
    /// 显示说明
    /// </summary>
    public void HelpOrBack_Click()
    {
        // The body text is the one SetHelpLabel placed in HelpDespLabel during Start.
        PubHelp.Instance.ShowHelp("精炼规则", HelpDespLabel.text, 102, "Default", 792, 412);
    }
    /// <summary>
    /// Compares numbers read back from the before and after labels and lights each arrow whose
    /// value rose. Type 2 compares labels [2], [7] and [11] (minimum attack, mAccuracy, mCritRate),
    /// stripping the "+ " prefix. Other types compare [3], [6] and [10] (mMaxHp, mAC, mMAC). Text
    /// that does not parse, such as "" or "-", counts as 0. For example, "+ 5" before and "+ 8"
    /// after in [7] turns on Arrows[1].
    /// </summary>
    void SetArrows(int Type)
    {

        int before = 0, expBef = 0, hpBef = 0, after = 0, expAft = 0, hpAft = 0;
        switch (Type)
        {
            case 2:
                int.TryParse(BeforeParam[2].text, out before);
                int.TryParse(BeforeParam[7].text.Replace("+ ", ""), out expBef);
                int.TryParse(BeforeParam[11].text.Replace("+ ", ""), out hpBef);
                int.TryParse(AfterParam[2].text, out after);
                int.TryParse(AfterParam[7].text.Replace("+ ", ""), out expAft);
                int.TryParse(AfterParam[11].text.Replace("+ ", ""), out hpAft);
                break;
            default:
                int.TryParse(BeforeParam[3].text.Replace("+ ", ""), out before);
                int.TryParse(BeforeParam[6].text, out expBef);
                int.TryParse(BeforeParam[10].text, out hpBef);
                int.TryParse(AfterParam[3].text.Replace("+ ", ""), out after);
                int.TryParse(AfterParam[6].text, out expAft);
                int.TryParse(AfterParam[10].text, out hpAft);
                break;
        }
        // Arrows are only switched on here; ClearRightLabels is what switches them off before a
        // new comparison.
        if (after > before)
        {
            Arrows[0].SetActive(true);
        }
        if (expAft > expBef)
        {
            Arrows[1].SetActive(true);
        }
        if (hpAft > hpBef)
        {
            Arrows[2].SetActive(true);
        }
    }
    /// <summary>
    /// 原有精炼武器的详细信息
    /// </summary>
    void SetBeforeParam()
    {
        if (MainItem == null)
        {
            return;
        }
        if (!Global.mInterClient.mItemDesp2.ContainsKey(MainItem.mTypeID))
        {
            return;
        }
        InterMsg.InterItemDef mItem = Global.mInterClient.mItemDesp2[MainItem.mTypeID];
        if (InterMsg.InterItemDef.shenqi.ContainsKey(MainItem.mTypeID))
        {
            Dictionary<string, int> tmp = InterMsg.InterItemDef.shenqi[MainItem.mTypeID];
            if (tmp.ContainsKey("type"))
            {
                BeforeParam[0].text = "+" + mItem.mComatEffectiveness.ToString();
                // type % 100 picks the layout and the hundreds band picks the stat family. For
                // example, type 102 leaves remainder 2 and lies in 100-199, so the row shows mMC
                // to mMCMax. Type 201 leaves remainder 1 and falls to the default mMaxHp/mAC/mMAC
                // layout.
                switch (tmp["type"] % 100)
                {
                    case 2:
                        // A remainder-2 type outside 0-299 matches none of these ranges, so [1],
                        // [2] and [4] keep their previous text.
                        if (tmp["type"] >= 0 && tmp["type"] < 100)
                        {
                            BeforeParam[1].text = "物攻";
                            BeforeParam[2].text = mItem.mDC.ToString();
                            BeforeParam[4].text = mItem.mDCMax.ToString();
                        }
                        else if (tmp["type"] > 99 && tmp["type"] < 200)
                        {
                            BeforeParam[1].text = "魔攻";
                            BeforeParam[2].text = mItem.mMC.ToString();
                            BeforeParam[4].text = mItem.mMCMax.ToString();
                        }
                        else if (tmp["type"] > 199 && tmp["type"] < 300)
                        {
                            BeforeParam[1].text = "道攻";
                            BeforeParam[2].text = mItem.mSC.ToString();
                            BeforeParam[4].text = mItem.mSCMax.ToString();
                        }
                        BeforeParam[3].text = "-";
                        BeforeParam[5].text = "精准";
                        BeforeParam[6].text = BeforeParam[8].text = "";
                        BeforeParam[7].text = "+ " + mItem.mAccuracy.ToString();
                        BeforeParam[9].text = "暴击";
                        BeforeParam[10].text = BeforeParam[12].text = "";
                        BeforeParam[11].text = "+ " + mItem.mCritRate.ToString();
                        break;
                    default:
                        BeforeParam[1].text = "血量";
                        BeforeParam[2].text = BeforeParam[4].text = "";
                        BeforeParam[3].text = "+ " + mItem.mMaxHp.ToString();
                        BeforeParam[5].text = "物防";
                        BeforeParam[6].text = mItem.mAC.ToString();
                        BeforeParam[7].text = "-";
                        BeforeParam[8].text = mItem.mACMax.ToString();
                        BeforeParam[9].text = "魔防";
                        BeforeParam[10].text = mItem.mMAC.ToString();
                        BeforeParam[11].text = "-";
                        BeforeParam[12].text = mItem.mMACMax.ToString();
                        break;
                }

                // The caption depends on which bracketed tag mDesp2 contains. The tags and <br>
                // are then stripped so only the text goes into [13]. If neither tag is present,
                // the caption keeps its previous text.
                if (!string.IsNullOrEmpty(mItem.mDesp2))
                {
                    if (mItem.mDesp2.Contains("神器属性"))
                    {
                        DespType[0].text = "神器特性 :";
                    }
                    else if (mItem.mDesp2.Contains("神甲属性"))
                    {
                        DespType[0].text = "神甲特性 :";
                    }
                    BeforeParam[13].text = mItem.mDesp2.Replace("<br>", "").Replace("[神器属性]", "").Replace("[神甲属性]", "");
                }
                else
                {
                    DespType[0].text = BeforeParam[13].text = "";
                }
            }
        }
    }
    /// <summary>
    /// Uses the same layout as SetBeforeParam, but reads the target TypeID's definition into
    /// AfterParam and DespType[1], then lights the arrows. CreatLeftItem calls it for slot 1, right
    /// after GetTargetItemDesp has built PreViewItem, so the guard below passes.
    /// </summary>
    void SetAfterParam(int TypeID,int Comat)
    {
        if (PreViewItem == null && SelectedItems[1] == null)
        {
            return;
        }
        if (!Global.mInterClient.mItemDesp2.ContainsKey(TypeID))
        {
            return;
        }
        InterMsg.InterItemDef mItem = Global.mInterClient.mItemDesp2[TypeID];
        if (InterMsg.InterItemDef.shenqi.ContainsKey(TypeID))
        {
            Dictionary<string, int> tmp = InterMsg.InterItemDef.shenqi[TypeID];
            if (tmp.ContainsKey("type"))
            {
                AfterParam[0].text = "+" + mItem.mComatEffectiveness.ToString();
                switch (tmp["type"] % 100)
                {
                    case 2:
                        if (tmp["type"] >= 0 && tmp["type"] < 100)
                        {
                            AfterParam[1].text = "物攻";
                            AfterParam[2].text = mItem.mDC.ToString();
                            AfterParam[4].text = mItem.mDCMax.ToString();
                        }
                        else if (tmp["type"] > 99 && tmp["type"] < 200)
                        {
                            AfterParam[1].text = "魔攻";
                            AfterParam[2].text = mItem.mMC.ToString();
                            AfterParam[4].text = mItem.mMCMax.ToString();
                        }
                        else if (tmp["type"] > 199 && tmp["type"] < 300)
                        {
                            AfterParam[1].text = "道攻";
                            AfterParam[2].text = mItem.mSC.ToString();
                            AfterParam[4].text = mItem.mSCMax.ToString();
                        }
                        AfterParam[3].text = "-";
                        AfterParam[5].text = "精准";
                        AfterParam[6].text = AfterParam[8].text = "";
                        AfterParam[7].text = "+ " + mItem.mAccuracy.ToString();
                        AfterParam[9].text = "暴击";
                        AfterParam[10].text = AfterParam[12].text = "";
                        AfterParam[11].text = "+ " + mItem.mCritRate.ToString();
                        break;
                    default:
                        AfterParam[1].text = "血量";
                        AfterParam[2].text = AfterParam[4].text = "";
                        AfterParam[3].text = "+ " + mItem.mMaxHp.ToString();
                        AfterParam[5].text = "物防";
                        AfterParam[6].text = mItem.mAC.ToString();
                        AfterParam[7].text = "-";
                        AfterParam[8].text = mItem.mACMax.ToString();
                        AfterParam[9].text = "魔防";
                        AfterParam[10].text = mItem.mMAC.ToString();
                        AfterParam[11].text = "-";
                        AfterParam[12].text = mItem.mMACMax.ToString();
                        break;
                }

                if (!string.IsNullOrEmpty(mItem.mDesp2))
                {
                    if (mItem.mDesp2.Contains("神器属性"))
                    {
                        DespType[1].text = "神器特性 :";
                    }
                    else if (mItem.mDesp2.Contains("神甲属性"))
                    {
                        DespType[1].text = "神甲特性 :";
                    }
                    AfterParam[13].text = mItem.mDesp2.Replace("<br>", "").Replace("[神器属性]", "").Replace("[神甲属性]", "");
                }
                else
                {
                    DespType[1].text = AfterParam[13].text = "";
                }
                // The arrows need both label sets filled, so this comes last. The before set was
                // written when the item was chosen in Item_Click.
                SetArrows(tmp["type"] % 100);
            }
        }
    }
    /// <summary>
    /// 获取进阶后的预览物品
    /// </summary>
    /// <param name="TypeID"></param>
    /// <param name="Comat"></param>
    void GetTargetItemDesp(int TypeID,int Comat)
    {
        if (MainItem == null)
        {
            return;
        }
        PreViewItem = new InterMsg.InterItem();
        PreViewItem.mTypeID = TypeID;
        PreViewItem.mLuck = MainItem.mLuck;
        PreViewItem.mDuraMax = MainItem.mDuraMax;
        PreViewItem.mDuration = MainItem.mDuration;
        PreViewItem.mItemFlags = MainItem.mItemFlags;
        PreViewItem.mAddAC = MainItem.mAddAC;
        PreViewItem.mAddMAC = MainItem.mAddMAC;
        PreViewItem.mAddDC = MainItem.mAddDC;
        PreViewItem.mAddMC = MainItem.mAddMC;
        PreViewItem.mAddSC = MainItem.mAddSC;
        PreViewItem.mProtect = MainItem.mProtect;
        PreViewItem.mAddHp = MainItem.mAddHp;
        PreViewItem.mAddMp = MainItem.mAddMp;
        PreViewItem.mUpgradeCount = MainItem.mUpgradeCount;
        PreViewItem.mStrongHp = MainItem.mStrongHp;
        PreViewItem.mStrongMp = MainItem.mStrongMp;
        PreViewItem.mStrongAc = MainItem.mStrongAc;
        PreViewItem.mStrongAcMax = MainItem.mStrongAcMax;
        PreViewItem.mStrongMac = MainItem.mStrongMac;
        PreViewItem.mStrongMacMax = MainItem.mStrongMacMax;
        PreViewItem.mStrongDc = MainItem.mStrongDc;
        PreViewItem.mStrongDcMax = MainItem.mStrongDcMax;
        PreViewItem.mStrongMc = MainItem.mStrongMc;
        PreViewItem.mStrongMcMax = MainItem.mStrongMcMax;
        PreViewItem.mStrongSc = MainItem.mStrongSc;
        PreViewItem.mStrongScMax = MainItem.mStrongScMax;

        // The crit rate comes from the target definition through a coroutine. StartCoroutine runs
        // only until the first yield, so mCritRate is set on a later frame, after the copies below
        // have run.
        StartCoroutine(GetCritRate(TypeID, 0));

        PreViewItem.mWashPrayAdd1 = MainItem.mWashPrayAdd1;
        PreViewItem.mWashPrayAdd2 = MainItem.mWashPrayAdd2;
        PreViewItem.mWashPrayAdd3 = MainItem.mWashPrayAdd3;
        PreViewItem.mWashPrayAdd4 = MainItem.mWashPrayAdd4;

        PreViewItem.mWashPrayflags1 = MainItem.mWashPrayflags1;
        PreViewItem.mWashPrayflags2 = MainItem.mWashPrayflags2;
        PreViewItem.mWashPrayflags3 = MainItem.mWashPrayflags3;
        PreViewItem.mWashPrayflags4 = MainItem.mWashPrayflags4;
        PreViewItem.mComat_effectiveness = Comat;
    }

    /// <summary>
    /// Sets PreViewItem.mCritRate from the target definition. While that definition is missing, it
    /// uses MainItem's crit rate in the meantime and tries again every 0.5 seconds. It stops once
    /// the definition is found or PreViewItem has been cleared. It never requests the definition
    /// itself.
    /// </summary>
    IEnumerator GetCritRate(int TypeID, float wait = 0)
    {
        yield return new WaitForSeconds(wait);
        if (PreViewItem != null)
        {
            lock (Global.mInterClient.mItemDesp2)
            {
                if (Global.mInterClient.mItemDesp2.ContainsKey(TypeID))
                {
                    PreViewItem.mCritRate = Global.mInterClient.mItemDesp2[TypeID].mCritRate;
                }
                else
                {
                    if (MainItem != null)
                    {
                        PreViewItem.mCritRate = MainItem.mCritRate;
                    }
                    StartCoroutine(GetCritRate(TypeID, 0.5f));
                }
            }
        }       
    }

    /// <summary>
    /// 创建显示进阶后物品
    /// </summary>
    void CreatPreViewItem(object date)
    {
        string mStr = ((string)date).Split('?')[0];
        if (!mStr.Contains(","))
        {
            return;
        }
        int mTypeID = 0, mComat = 0;
        switch (mStr.Split(',').Length)
        {
            case 3:
                int.TryParse(mStr.Split(',')[0], out mTypeID);
                // These fields are parsed directly, so they keep the latest reply's values, and a
                // field that does not parse becomes 0.
                int.TryParse(mStr.Split(',')[1], out StoneID);
                int.TryParse(mStr.Split(',')[2], out NeededStone);
                break;
            case 4:
                int.TryParse(mStr.Split(',')[0], out mTypeID);
                int.TryParse(mStr.Split(',')[1], out mComat);
                int.TryParse(mStr.Split(',')[2], out StoneID);
                int.TryParse(mStr.Split(',')[3], out NeededStone);
                break;
            default:
                return;
        }
        StartCoroutine(TransformItemTip(mTypeID, mComat, StoneID, NeededStone));
    }
    /// <summary>
    /// Waits until both the target and material definitions are in mItemDesp2, requesting them and
    /// retrying every 0.5 seconds, then fills slot 1 and slot 2. When the reply had no combat value
    /// (Comat 0), the target definition's mComatEffectiveness is used instead.
    /// </summary>
    IEnumerator TransformItemTip(int TypeID, int Comat, int StoneID, int NeededStone, float waitCount = 0)
    {
        yield return new WaitForSeconds(waitCount);
        lock (Global.mInterClient.mItemDesp2)
        {
            if (!Global.mInterClient.mItemDesp2.ContainsKey(TypeID) || !Global.mInterClient.mItemDesp2.ContainsKey(StoneID))
            {
                Global.mInterClient.GetItemDesp(TypeID);
                Global.mInterClient.GetItemDesp(StoneID);
                StartCoroutine(TransformItemTip(TypeID, Comat, StoneID, NeededStone, 0.5f));
            }
            else
            {
                if (Comat == 0)
                {
                    Comat = Global.mInterClient.mItemDesp2[TypeID].mComatEffectiveness;
                }
                CreatLeftItem(1, TypeID, Comat);
                CreatLeftItem(2, StoneID, NeededStone);
            }
        }
    }
    /// <summary>
    /// Fills left slot Index (1 for the target, 2 for the material) with TypeID, creating the
    /// widget at a fixed position on first use. Date is the combat value for slot 1 and the needed
    /// count for slot 2. The definition for TypeID is read without a check, so callers must make
    /// sure it is already in mItemDesp2.
    /// </summary>
    void CreatLeftItem(int Index, int TypeID, int Date)
    {
        if (SelectedItems[Index] == null)
        {
            GameObject temItem = Instantiate(LeftItemPrefab) as GameObject;

            temItem.transform.parent = LeftItemsTran;
            temItem.transform.localScale = Vector3.one;
            switch (Index)
            {
                case 1:

                    temItem.transform.localPosition = new Vector3(-427 , 12, 0);
                    break;
                case 2:
                    temItem.transform.localPosition = new Vector3(-520, -184, 0);
                    break;
                default:
                    break;
            }
            SelectedItems[Index] = temItem.GetComponent<SevenDayItem>();
        }

        // A Pos of int.MaxValue marks the slot as not tied to any inventory position.
        SelectedItems[Index].init(this.gameObject, int.MaxValue);
        SelectedItems[Index].TypeID = TypeID;
        SelectedItems[Index].Pos = int.MaxValue;

        if (SelectedItems[Index].ItemBG != null)
        {
            SelectedItems[Index].ItemBG.gameObject.SetActive(false);
        }
        if (SelectedItems[Index].UpGradeCount != null)
        {
            SelectedItems[Index].UpGradeCount.text = "";
        }
        if (SelectedItems[Index].Tips != null)
        {
            SelectedItems[Index].Tips.gameObject.SetActive(false);
        }
        // Shows owned/needed, with the owned count from GetItemNum. Owning 3 with 5 needed gives
        // "[ff0000]3[-]/5" in red; owning 5 or more keeps it white.
        if (SelectedItems[Index].Num != null && Index == 2)
        {
            int mNum = GetItemNum(TypeID);
            string mColor = "[ffffff]";
            if (mNum >= Date)
            {
                mColor = "[ffffff]";
            }
            else
            {
                mColor = "[ff0000]";
            }
            SelectedItems[Index].Num.text = mColor + mNum.ToString() + "[-]/" + Date.ToString();
        }
        Items.Add(SelectedItems[Index]);
        // Only the target slot rebuilds PreViewItem and the after labels. GetTargetItemDesp must
        // run first so that SetAfterParam's guard sees PreViewItem.
        if (Index == 1)
        {
            GetTargetItemDesp(TypeID, Date);
            SetAfterParam(TypeID, Date);
        }
        string IconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[TypeID].mIconID);
        SelectedItems[Index].ItemEffect.atlas = _UIMsgReceive.Res_ItemEffect;
        SelectedItems[Index].OpenEffect = true;
        SelectedItems[Index].StartLoading = true;
        // Picks effect 0-3 at random; Random.Range with int arguments excludes the upper bound 4.
        SelectedItems[Index].mEffectID = UnityEngine.Random.Range(0, 4);
        if (SelectedItems[Index].Name != null)
        {
            SelectedItems[Index].Name.text = Global.mInterClient.mItemDesp2[TypeID].mName;
            SelectedItems[Index].Name.gameObject.SetActive(false);
        }
        int mQuality = Global.mInterClient.mItemDesp2[TypeID].mQuality;
        SelectedItems[Index].EffectColor =  EquipUtil.GetEffectColor(mQuality);
        // No effect colour for this quality means no effect is shown.
        if (SelectedItems[Index].EffectColor.Equals(""))
        {
            SelectedItems[Index].OpenEffect = false;
        }
        // Quality 1-5 map to fixed name colours and any other value to white. The same mapping is
        // repeated in Item_Click, ClearAddItems, GetItemDef and RefreshItemDef, so a change must
        // be made in all of them.
        switch (mQuality)
        {
            case 1:
                if (SelectedItems[Index].Name != null)
                {
                    SelectedItems[Index].Name.color = new Color(0, 177f / 255f, 1);
                }
                break;
            case 2:
                if (SelectedItems[Index].Name != null)
                {
                    SelectedItems[Index].Name.color = new Color(241f / 255f, 0, 1);
                }
                break;
            case 3:
                if (SelectedItems[Index].Name != null)
                {
                    SelectedItems[Index].Name.color = new Color(1, 250f / 255f, 0);
                }
                break;
            case 4:
                if (SelectedItems[Index].Name != null)
                {
                    SelectedItems[Index].Name.color = new Color(1, 132f / 255f, 0);
                }
                break;
            case 5:
                if (SelectedItems[Index].Name != null)
                {
                    SelectedItems[Index].Name.color = new Color(1, 0, 0);
                }
                break;
            default:
                if (SelectedItems[Index].Name != null)
                {
                    SelectedItems[Index].Name.color = Color.white;
                }
                break;
        }
        string dataURL = "data/i/" + IconID + ".png";
        LoadParam mParam = new LoadParam();
        mParam.IconID = IconID;
        mParam.ItemTex = SelectedItems[Index].ItemTex;
        // The icon arrives asynchronously; LoadDone applies it to the texture widget captured in
        // mParam.
        Global.netload.LoadData(dataURL, LoadDone, mParam);
    }
    /// <summary>
    /// Decodes the downloaded bytes and applies the cached Material for this IconID, creating and
    /// caching one with Item_Shader on first use. A null download or a failed decode leaves the
    /// widget unchanged.
    /// </summary>
    void LoadDone(object retValue, object param)
    {
        byte[] getData = (byte[])retValue;
        LoadParam mParam = (LoadParam)param;
        if (getData != null)
        {
            Texture2D iconTexture = Global.byte2texture(getData);

            if (iconTexture != null)
            {

                if (ItemMat.ContainsKey(mParam.IconID))
                {
                    mParam.ItemTex.material = ItemMat[mParam.IconID];
                }
                else
                {
                    Material mat = new Material(Item_Shader);
                    mat.mainTexture = iconTexture;
                    mParam.ItemTex.material = mat;
                    ItemMat[mParam.IconID] = mat;
                }
                iconTexture = null;
            }
            getData = null;
        }
    }
    /// <summary>
    /// 进阶洗练反馈结果
    /// </summary>
    /// <param name="msg"></param>
    void JLResult(object msg)
    {
        string mStr = ((string)msg).Split('?')[0];
        switch (mStr)
        {
            case "0":
                break;
            case "1":
                ClearAddItems();
                break;
            default:
                break;
        }
    }

    #region Create_RigthItems
    SevenDayItem SelectedItem;
    /// <summary>
    /// Handles a click on a right-hand row. It moves the highlight to that row, then returns if the
    /// same item (same TypeID and Pos) is already chosen. Otherwise it clears the left side and
    /// rebuilds it for the new item. MainItem is looked up from the player's items by the row's
    /// Pos, and that lookup also drives SetBeforeParam and the carousel.
    /// </summary>
    void Item_Click(GameObject obj)
    {
        SevenDayItem mItem = obj.GetComponent<SevenDayItem>();
        if (mItem != null)
        {
            SelectedEffect.transform.parent = obj.transform.parent;
            // Only y follows the clicked row; the highlight keeps its own x and z.
            SelectedEffect.transform.localPosition = new Vector3(SelectedEffect.transform.localPosition.x, obj.transform.localPosition.y, SelectedEffect.transform.localPosition.z);
            SelectedEffect.SetActive(true);
            if (MainItem != null)
            {
                if (MainItem.mTypeID == mItem.TypeID && MainItem.mPosition == mItem.Pos)
                {
                    return;
                }
            }
            // ClearLeftItems nulls MainItem and all three slots, so everything below re-creates
            // slot 0 and re-reads MainItem.
            ClearLeftItems();
            ClearLeftLabels();
            ClearRightLabels();

            if (SelectedItems[0] == null)
            {
                GameObject temItem = Instantiate(LeftItemPrefab) as GameObject;

                temItem.transform.parent = LeftItemsTran;
                temItem.transform.localScale = Vector3.one;
                temItem.transform.localPosition = new Vector3(-852, 12, 0);
                SelectedItems[0] = temItem.GetComponent<SevenDayItem>();
            }
            SelectedItems[0].TypeID = mItem.TypeID;
            SelectedItems[0].Pos = mItem.Pos;
            int mTypeID = mItem.TypeID;
            int mPos = mItem.Pos;
            // MainItem is set only when the row's Pos is in AllmItems. A Pos not in the current
            // list leaves MainItem null, so neither the before labels nor the carousel are built.
            foreach (int i in AllmItems)
            {
                if (i == mPos)
                {
                    MainItem = Global.mInterClient.mMainCharacter.mItems[i] as InterMsg.InterItem;
                    SetBeforeParam();
                    // CreatAllPreview reads MainItem's level, so it must follow the assignment
                    // above. It also sends the first preview request.
                    CreatAllPreview();
                    break;
                }
            }
            if (SelectedItems[0].ItemBG != null)
            {
                SelectedItems[0].ItemBG.gameObject.SetActive(false);
            }
            // Here init receives the real inventory position, unlike slots 1 and 2, which use
            // int.MaxValue.
            SelectedItems[0].init(this.gameObject, mPos);
            if (SelectedItems[0].UpGradeCount != null)
            {
                SelectedItems[0].UpGradeCount.text = "";
            }
            if (SelectedItems[0].Tips != null)
            {
                SelectedItems[0].Tips.gameObject.SetActive(false);
            }

            bool isinterdef = false;
            lock (Global.mInterClient.mItemDesp2)
            {
                if (Global.mInterClient.mItemDesp2.ContainsKey(mTypeID))
                {
                    isinterdef = true;
                    Items.Add(SelectedItems[0]);
                    string IconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[mTypeID].mIconID);

                    SelectedItems[0].ItemEffect.atlas = _UIMsgReceive.Res_ItemEffect;
                    SelectedItems[0].OpenEffect = true;
                    SelectedItems[0].StartLoading = true;
                    SelectedItems[0].mEffectID = UnityEngine.Random.Range(0, 4);
                    if (SelectedItems[0].Name != null)
                    {
                        SelectedItems[0].Name.text = Global.mInterClient.mItemDesp2[mTypeID].mName;
                        SelectedItems[0].Name.gameObject.SetActive(false);
                    }
                    int mQuality = Global.mInterClient.mItemDesp2[mTypeID].mQuality;
                    SelectedItems[0].EffectColor =  EquipUtil.GetEffectColor(mQuality);
                    if (SelectedItems[0].EffectColor.Equals(""))
                    {
                        SelectedItems[0].OpenEffect = false;
                    }
                    switch (mQuality)
                    {
                        case 1:
                            if (SelectedItems[0].Name != null)
                            {
                                SelectedItems[0].Name.color = new Color(0, 177f / 255f, 1);
                            }
                            break;
                        case 2:
                            if (SelectedItems[0].Name != null)
                            {
                                SelectedItems[0].Name.color = new Color(241f / 255f, 0, 1);
                            }
                            break;
                        case 3:
                            if (SelectedItems[0].Name != null)
                            {
                                SelectedItems[0].Name.color = new Color(1, 250f / 255f, 0);
                            }
                            break;
                        case 4:
                            if (SelectedItems[0].Name != null)
                            {
                                SelectedItems[0].Name.color = new Color(1, 132f / 255f, 0);
                            }
                            break;
                        case 5:
                            if (SelectedItems[0].Name != null)
                            {
                                SelectedItems[0].Name.color = new Color(1, 0, 0);
                            }
                            break;
                        default:
                            if (SelectedItems[0].Name != null)
                            {
                                SelectedItems[0].Name.color = Color.white;
                            }
                            break;
                    }
                    string dataURL = "data/i/" + IconID + ".png";
                    // LoadDone2 receives only the IconID and applies the Material to whatever is
                    // in SelectedItems[0] when the download finishes.
                    Global.netload.LoadData(dataURL, LoadDone2, IconID);
                }
                // When the definition is not loaded yet, it is requested, and UpdataInterDef fills
                // the slot once it arrives.
                if (!isinterdef)
                {
                    Global.mInterClient.GetItemDesp(mTypeID);
                    Dictionary<string, object> tmp = new Dictionary<string, object>();

                    tmp.Add("typeid", SelectedItems[0].TypeID);
                    tmp.Add("pos", SelectedItems[0].Pos);
                    tmp.Add("mItem", SelectedItems[0]);
                    // The coroutine is started by name so the dictionary can travel as an object.
                    // Renaming UpdataInterDef breaks this without any compile error.
                    StartCoroutine("UpdataInterDef", tmp);
                }
            }
        }
    }
    void LoadDone2(object retValue, object param)
    {
        byte[] getData = (byte[])retValue;
        string mKey = (string)param;
        if (getData != null)
        {
            Texture2D iconTexture = Global.byte2texture(getData);

            if (iconTexture != null)
            {

                if (ItemMat.ContainsKey(mKey))
                {
                    SelectedItems[0].ItemTex.material = ItemMat[mKey];
                }
                else
                {
                    Material mat = new Material(Item_Shader);
                    mat.mainTexture = iconTexture;
                    SelectedItems[0].ItemTex.material = mat;
                    ItemMat[mKey] = mat;
                }
                iconTexture = null;
            }
            getData = null;
        }
    }
    /// <summary>
    /// 清空左右两侧所有物品及描述
    /// </summary>
    void ClearAddItems()
    {
        foreach (Transform child in RightItemsTran)
        {
            if (child.name != "Selected")
            {
                // Unity's Destroy takes effect at the end of the frame, so the old rows still
                // exist while the new ones are created below.
                Destroy(child.gameObject);
            }
        }
        SelectedEffect.SetActive(false);
        ClearLeftItems();
        ClearLeftLabels();
        ClearRightLabels();

        AllmItems.Clear();
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            lock (Global.mInterClient.mItemDesp2)
            {
                foreach (InterMsg.InterItem i in Global.mInterClient.mMainCharacter.mItems.Values)
                {
                    // The condition reduces to mPosition < 49: positions 0-48 and negative
                    // positions are listed, and anything from 49 up is skipped.
                    if ((i.mPosition >= 0 && i.mPosition < 49) || i.mPosition < 0)
                    {
                        switch (RightPanelState)
                        {
                            case 0:
                                // An item qualifies only if its definition is already loaded and
                                // its mCanFusion is 5. Items with a missing definition are left
                                // out until the next rebuild.
                                if (InterMsg.InterItemDef.IsfashionWeapon(i.mTypeID) && Global.mInterClient.mItemDesp2.ContainsKey(i.mTypeID) && Global.mInterClient.mItemDesp2[i.mTypeID].mCanFusion == 5)
                                {
                                    AllmItems.Add(i.mPosition);
                                }
                                break;
                            case 1:
                                if (InterMsg.InterItemDef.IsfashionCloth(i.mTypeID) && Global.mInterClient.mItemDesp2.ContainsKey(i.mTypeID) && Global.mInterClient.mItemDesp2[i.mTypeID].mCanFusion == 5)
                                {
                                    AllmItems.Add(i.mPosition);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
        // PaiXu reorders AllmItems in place before the rows are laid out, so row order matches
        // sort order.
        PaiXu();
        int NewIndex = 0;
        foreach (int mPos in AllmItems)
        {
            GameObject temItem = Instantiate(RightItemPrefab) as GameObject;

            temItem.transform.parent = RightItemsTran;
            temItem.transform.localScale = Vector3.one;
            // Rows stack downward 125 units apart; the third row (NewIndex 2) sits at y = -250.
            temItem.transform.localPosition = new Vector3(-20, -125f * NewIndex, 0);
            NewIndex++;
            SevenDayItem mItem = temItem.GetComponent<SevenDayItem>();
            if (mItem != null)
            {
                mItem.init(this.gameObject, mPos);
                InterMsg.InterItem i = (InterMsg.InterItem)Global.mInterClient.mMainCharacter.mItems[mPos];
                // The upgrade count shows as "+n" only when it is above 0.
                if (i.mUpgradeCount > 0 && mItem.UpGradeCount != null)
                {
                    mItem.UpGradeCount.fontSize = 26;
                    mItem.UpGradeCount.text = "+" + i.mUpgradeCount.ToString();
                }
                if(mItem.Tips != null)
                {
                    // The Tips sprite tells positions 0-48 apart from negative positions.
                    if (i.mPosition >= 0 && i.mPosition < 49)
                    {
                        mItem.Tips.spriteName = "beibao";
                    }
                    else
                    {
                        mItem.Tips.spriteName = "shenshang";
                    }
                    mItem.Tips.MakePixelPerfect();
                }
                bool isinterdef = false;
                lock (Global.mInterClient.mItemDesp2)
                {
                    if (Global.mInterClient.mItemDesp2.ContainsKey(i.mTypeID))
                    {
                        isinterdef = true;
                        mItem.TypeID = i.mTypeID;
                        mItem.Pos = i.mPosition;
                        Items.Add(mItem);
                        string IconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[i.mTypeID].mIconID);

                        mItem.ItemEffect.atlas = _UIMsgReceive.Res_ItemEffect;
                        mItem.OpenEffect = true;
                        mItem.StartLoading = true;
                        mItem.mEffectID = UnityEngine.Random.Range(0, 4);
                        if (mItem.Name != null)
                        {
                            mItem.Name.text = Global.mInterClient.mItemDesp2[i.mTypeID].mName;
                            mItem.Name.gameObject.SetActive(true);
                        }
                        int mQuality = Global.mInterClient.mItemDesp2[i.mTypeID].mQuality;
                        mItem.EffectColor = EquipUtil.GetEffectColor(mQuality);
                        if (mItem.EffectColor.Equals(""))
                        {
                            mItem.OpenEffect = false;
                        }
                        switch (mQuality)
                        {
                            case 1:
                                if (mItem.Name != null)
                                {
                                    mItem.Name.color = new Color(0, 177f / 255f, 1);
                                }
                                break;
                            case 2:
                                if (mItem.Name != null)
                                {
                                    mItem.Name.color = new Color(241f / 255f, 0, 1);
                                }
                                break;
                            case 3:
                                if (mItem.Name != null)
                                {
                                    mItem.Name.color = new Color(1, 250f / 255f, 0);
                                }
                                break;
                            case 4:
                                if (mItem.Name != null)
                                {
                                    mItem.Name.color = new Color(1, 132f / 255f, 0);
                                }
                                break;
                            case 5:
                                if (mItem.Name != null)
                                {
                                    mItem.Name.color = new Color(1, 0, 0);
                                }
                                break;
                            default:
                                if (mItem.Name != null)
                                {
                                    mItem.Name.color = Color.white;
                                }
                                break;
                        }
                        string dataURL = "data/i/" + IconID + ".png";
                        LoadParam mParam = new LoadParam();
                        mParam.IconID = IconID;
                        mParam.ItemTex = mItem.ItemTex;
                        Global.netload.LoadData(dataURL, LoadDone3, mParam);
                        
                    }
                    if (!isinterdef)
                    {
                        Global.mInterClient.GetItemDesp(i.mTypeID);
                        Dictionary<string, object> tmp = new Dictionary<string, object>();
                        tmp.Add("typeid", i.mTypeID);
                        tmp.Add("pos", i.mPosition);
                        tmp.Add("mItem", mItem);
                        StartCoroutine("UpdataInterDef", tmp);
                    }
                }
                // NewIndex has already been incremented, so this is the first row. It is selected
                // at once, which fills the left side while later rows are still being created.
                if (NewIndex == 1)
                {
                    Item_Click(temItem);
                }
            }
        }
        // Pads to five visible rows, then returns the scroll region and bar to the top.
        NoneEquipInstantiate(NewIndex);
        ReSetRightDragPanel();
        // With no rows, Item_Click never ran, so the carousel is built here with MainItem null and
        // CreatAllPreview treats the current level as 1.
        if (NewIndex == 0)
        {
            CreatAllPreview();
        }
    }
    /// <summary>
    /// Same material caching as LoadDone, applied to the rows created in ClearAddItems.
    /// </summary>
    void LoadDone3(object retValue, object param)
    {
        byte[] getData = (byte[])retValue;
        LoadParam mParam = (LoadParam)param;
        if (getData != null)
        {
            Texture2D iconTexture = Global.byte2texture(getData);

            if (iconTexture != null)
            {

                if (ItemMat.ContainsKey(mParam.IconID))
                {
                    mParam.ItemTex.material = ItemMat[mParam.IconID];
                }
                else
                {
                    Material mat = new Material(Item_Shader);
                    mat.mainTexture = iconTexture;
                    mParam.ItemTex.material = mat;
                    ItemMat[mParam.IconID] = mat;
                }
                iconTexture = null;
            }
            getData = null;
        }
    }
    #endregion
    #region SQSJ预览
    /// <summary>
    /// Collects every shenqi entry above MainItem's level (1 when there is none) that fits the list
    /// mode and the character. It sorts them by level and lays them out as the carousel with entry
    /// 1 centred. Mode 0 needs type remainder 2; in mode 1, mGender 200 needs remainder 0 and 201
    /// needs remainder 1. mJob 100, 101 and 102 accept types 0-99, 100-199 and 200-299. Example: at
    /// level 3, matching entries at levels 2, 5 and 4 keep 4 then 5.
    /// </summary>
    void CreatAllPreview()
    {
        AllmPreview.Clear();
        AllmSQSJ.Clear();
        CurShowIndex = 1;
        int index = 1;
        if (MainItem != null)
        {
            if (InterMsg.InterItemDef.shenqi.ContainsKey(MainItem.mTypeID))
            {
                Dictionary<string, int> tmp = InterMsg.InterItemDef.shenqi[MainItem.mTypeID];
                if (tmp.ContainsKey("level"))
                {
                    index = tmp["level"];
                }
            }
        }
        foreach (int mKey in InterMsg.InterItemDef.shenqi.Keys)
        {
            Dictionary<string, int> tmp = InterMsg.InterItemDef.shenqi[mKey];
            if (tmp.ContainsKey("type") && tmp.ContainsKey("level"))
            {
                // The comparison is strictly greater, so the item's own level and anything below
                // it are never offered.
                if (tmp["level"] <= index)
                {
                    continue;
                }
                switch (RightPanelState)
                {
                    case 0:
                        if (tmp["type"] % 100 == 2)
                        {
                            switch (Global.mInterClient.mMainCharacter.mJob)
                            {
                                case 100:
                                    if (tmp["type"] >= 0 && tmp["type"] < 100)
                                    {
                                        AllmPreview.Add(mKey);
                                    }
                                    break;
                                case 101:
                                    if (tmp["type"] > 99 && tmp["type"] < 200)
                                    {
                                        AllmPreview.Add(mKey);
                                    }
                                    break;
                                case 102:
                                    if (tmp["type"] > 199 && tmp["type"] < 300)
                                    {
                                        AllmPreview.Add(mKey);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    case 1:
                        switch (Global.mInterClient.mMainCharacter.mGender)
                        {
                            case 200:
                                if (tmp["type"] % 100 == 0)
                                {
                                    switch (Global.mInterClient.mMainCharacter.mJob)
                                    {
                                        case 100:
                                            if (tmp["type"] >= 0 && tmp["type"] < 100)
                                            {
                                                AllmPreview.Add(mKey);
                                            }
                                            break;
                                        case 101:
                                            if (tmp["type"] > 99 && tmp["type"] < 200)
                                            {
                                                AllmPreview.Add(mKey);
                                            }
                                            break;
                                        case 102:
                                            if (tmp["type"] > 199 && tmp["type"] < 300)
                                            {
                                                AllmPreview.Add(mKey);
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                break;
                            case 201:
                                if (tmp["type"] % 100 == 1)
                                {
                                    switch (Global.mInterClient.mMainCharacter.mJob)
                                    {
                                        case 100:
                                            if (tmp["type"] >= 0 && tmp["type"] < 100)
                                            {
                                                AllmPreview.Add(mKey);
                                            }
                                            break;
                                        case 101:
                                            if (tmp["type"] > 99 && tmp["type"] < 200)
                                            {
                                                AllmPreview.Add(mKey);
                                            }
                                            break;
                                        case 102:
                                            if (tmp["type"] > 199 && tmp["type"] < 300)
                                            {
                                                AllmPreview.Add(mKey);
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        // The arrows depend only on the entry count and CurShowIndex, which is already 1, so
        // setting them before sorting gives the same result.
        SetClickArrow();
        SQSJPaiXu();

        int NewIndex = 0;
        foreach (int i in AllmPreview)
        {
            GameObject mTem = Instantiate(SQSJPrefab) as GameObject;
            mTem.transform.parent = SQSJTran;
            mTem.transform.localScale = Vector3.one;
            // Entry n (1-based) sits at x = Distance*(n-1), matching the offsets Left_Click and
            // Right_Click move to.
            mTem.transform.localPosition = new Vector3(Distance * NewIndex, 0, 0);
            NewIndex++;
            SQSJ mItem = mTem.GetComponent<SQSJ>();
            if (mItem != null)
            {
                mItem.mTarget = this.gameObject;
                mItem.TypeID = i;
                // mIndex is 1-based because NewIndex was incremented first.
                mItem.mIndex = NewIndex;
                AllmSQSJ.Add(mItem);
                StartCoroutine(GetItemDef(mItem, NewIndex));

                // Only the first entry starts at full size, with its background shown and its
                // panel at depth 99. The rest start at 0.8 scale, equal to mScale.
                if (NewIndex == 1)
                {
                    mItem.mTexture.transform.localScale = Vector3.one;
                    mItem.mBG.gameObject.SetActive(true);
                    mItem.mBG.MakePixelPerfect();
                    mItem.mPanel.depth = 99;
                }
                else
                {
                    mItem.mTexture.transform.localScale = new Vector3(0.8f, 0.8f, 1);
                }
            }
        }
        ReSetSQSJDragPanel();
        // A non-empty carousel sends a request for entry 1 straight away. An empty one marks the
        // item as having no higher target.
        if (AllmPreview.Count > 0)
        {
            isMaxLevel = false;
            SendMsg(0);
        }
        else
        {
            isMaxLevel = true;
        }
    }
    /// <summary>
    /// Fills one carousel entry once its definition is loaded, requesting it and retrying every 0.5
    /// seconds until then. The GameObject is renamed TypeID_InnerID, the name gets its quality
    /// colour, and GetTexturn loads the picture. The null check uses Unity's overloaded comparison,
    /// so an entry destroyed by ClearLeftItems in the meantime is skipped.
    /// </summary>
    IEnumerator GetItemDef(SQSJ mItem,int index, float waitCount = 0)
    {
        yield return new WaitForSeconds(waitCount);
        if(mItem != null)
        {
            lock(Global.mInterClient.mItemDesp2)
            {
                if (!Global.mInterClient.mItemDesp2.ContainsKey(mItem.TypeID))
                {
                    Global.mInterClient.GetItemDesp(mItem.TypeID);
                    StartCoroutine(GetItemDef(mItem, index , 0.5f));
                }
                else
                {
                    mItem.name = mItem.TypeID.ToString() + "_" + Global.mInterClient.mItemDesp2[mItem.TypeID].mInnerID.ToString();
                    if (mItem.mName != null)
                    {
                        mItem.mName.text = Global.mInterClient.mItemDesp2[mItem.TypeID].mName;
                        switch (Global.mInterClient.mItemDesp2[mItem.TypeID].mQuality)
                        {
                            case 1:
                                mItem.mName.color = new Color(0, 177f / 255f, 1);
                                break;
                            case 2:
                                mItem.mName.color = new Color(241f / 255f, 0, 1);
                                break;
                            case 3:
                                mItem.mName.color = new Color(1, 250f / 255f, 0);
                                break;
                            case 4:
                                mItem.mName.color = new Color(1, 132f / 255f, 0);
                                break;
                            case 5:
                                mItem.mName.color = new Color(1, 0, 0);
                                break;
                            default:
                                mItem.mName.color = Color.white;
                                break;
                        }
                        // Only the initially centred entry shows its name fully opaque; the others
                        // use 0.7 alpha.
                        if (index == 1)
                        {
                            mItem.mName.alpha = 1;
                        }
                        else
                        {
                            mItem.mName.alpha = 0.7f;
                        }
                    }
                    if (mItem.mTexture != null)
                    {
                        bool IsLocal = false;
                        bool IsCache = false;
                        string LocalPath = Global.ASSERT_PATH.Replace("file://", "") + "sqsj/" +
                                                        Global.mInterClient.mItemDesp2[mItem.TypeID].mInnerID.ToString() + ".png";
                        string CachePath = Global.APP_Path + "/cache/data/sqsj/" +
                                                        Global.mInterClient.mItemDesp2[mItem.TypeID].mInnerID.ToString() + ".png";
                        if (System.IO.File.Exists(LocalPath))
                        {
                            IsLocal = true;
                            
                        }
                        if (System.IO.File.Exists(CachePath))
                        {
                            IsCache = true;
                        }
                        StartCoroutine(GetTexturn(mItem, IsLocal, IsCache));
                    }
                }
            }
        }   
    }
    /// <summary>
    /// Chooses the picture source: the cache copy when present, else the bundled asset, else the
    /// remote MAINURL. A picture present in both places therefore loads from the cache. A failed
    /// request is only logged. A remote download is written to the cache path, so the next lookup
    /// finds it there.
    /// </summary>
    IEnumerator GetTexturn(SQSJ mItem, bool IsLocal, bool IsCache)
    {
        string Path;
        if (!IsLocal && !IsCache)
        {
            Path = InterSource.StaticData.MAINURL + "data/sqsj/" +
                                            Global.mInterClient.mItemDesp2[mItem.TypeID].mInnerID.ToString() + ".png";
        }
        else if (IsCache)
        {
            Path = "file://" + Global.APP_Path + "/cache/data/sqsj/" +
                                        Global.mInterClient.mItemDesp2[mItem.TypeID].mInnerID.ToString() + ".png";
        }
        else
        {
            Path = Global.ASSERT_PATH + "sqsj/" + Global.mInterClient.mItemDesp2[mItem.TypeID].mInnerID.ToString() + ".png";
        }
        WWW getData = new WWW(Path);
        // Yielding the WWW suspends the coroutine until the request completes or fails.
        yield return getData;
        if (getData.error != null)
        {
            UnityEngine.Debug.Log("WWWError: " + Path + "_Info: " + getData.error);
        }
        else
        {
            if (mItem != null)
            {
                mItem.mTexture.shader = Item_Shader;
                mItem.mTexture.mainTexture = Global.byte2texture(getData.bytes);
                mItem.SetTexture();
            }
            if(!IsLocal && !IsCache)
            {
                string SavePath = Global.APP_Path + "/cache/data/sqsj/" +
                                            Global.mInterClient.mItemDesp2[mItem.TypeID].mInnerID.ToString() + ".png";
                Global.WriteBytes(SavePath, getData.bytes);
            }
        }
    }
    #endregion
    #region SortItemLogic
    /// <summary>
    /// 不足五个时用空栏补满右侧列表
    /// </summary>
    void NoneEquipInstantiate(int index)
    {
        if (index < 5)
        {
            int mCount = 5 - index;
            float mY = -125f * index;
            for (int i = 0; i < mCount; i++)
            {
                GameObject temItem = Instantiate(RightItemPrefab) as GameObject;
                temItem.transform.parent = RightItemsTran;
                temItem.transform.localScale = Vector3.one;

                temItem.transform.localPosition = new Vector3(-20, mY - 125f * i, 0);
                SevenDayItem mItem = temItem.GetComponent<SevenDayItem>();
                if (mItem != null)
                {
                    mItem.init(null);
                    mItem.StartLoading = false;
                    mItem.Loading.gameObject.SetActive(false);
                    if (mItem.DianJiLabel != null)
                    {
                        mItem.DianJiLabel.SetActive(false);
                    }
                    if (mItem.Tips != null)
                    {
                        mItem.Tips.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
    /// <summary>
    /// 右侧列表排序，身上在前，按评分（装备综合战斗力）由高往低
    /// </summary>
    void PaiXu()
    {
        List<int> PosServer = new List<int>();
        List<int> PosBag = new List<int>();
        foreach (int i in AllmItems)
        {
            if (i >= 0 && i < 49)
            {
                PosServer.Add(i);
            }
            else
            {
                PosBag.Add(i);
            }
        }
        for (int i = 0; i < PosServer.Count; i++)
        {
            // Compares slot i with every later slot and swaps whenever the later value is higher,
            // so after pass i the highest remaining value sits at i.
            for (int j = i; j < PosServer.Count; j++)
            {
                InterMsg.InterItem i1 = Global.mInterClient.mMainCharacter.mItems[PosServer[i]] as InterMsg.InterItem;
                InterMsg.InterItem i2 = Global.mInterClient.mMainCharacter.mItems[PosServer[j]] as InterMsg.InterItem;
                if (i1.mComat_effectiveness < i2.mComat_effectiveness)
                {
                    int mTem = PosServer[i];
                    PosServer[i] = PosServer[j];
                    PosServer[j] = mTem;
                }
            }
        }
        for (int i = 0; i < PosBag.Count; i++)
        {
            for (int j = i; j < PosBag.Count; j++)
            {
                InterMsg.InterItem i1 = Global.mInterClient.mMainCharacter.mItems[PosBag[i]] as InterMsg.InterItem;
                InterMsg.InterItem i2 = Global.mInterClient.mMainCharacter.mItems[PosBag[j]] as InterMsg.InterItem;
                if (i1.mComat_effectiveness < i2.mComat_effectiveness)
                {
                    int mTem = PosBag[i];
                    PosBag[i] = PosBag[j];
                    PosBag[j] = mTem;
                }
            }
        }
        // The negative-position group is written first, then positions 0-48.
        AllmItems.Clear();
        foreach(int i in PosBag)
        {
            AllmItems.Add(i);
        }
        foreach(int i in PosServer)
        {
            AllmItems.Add(i);
        }
        PosServer.Clear();
        PosBag.Clear();
    }
    /// <summary>
    /// 按装备等级排列预览套装
    /// </summary>
    void SQSJPaiXu()
    {
        for (int i = 0; i < AllmPreview.Count; i++)
        {
            for (int j = i; j < AllmPreview.Count; j++)
            {
                if (InterMsg.InterItemDef.shenqi.ContainsKey(AllmPreview[i]) && InterMsg.InterItemDef.shenqi.ContainsKey(AllmPreview[j]))
                {
                    Dictionary<string, int> mTem_i = InterMsg.InterItemDef.shenqi[AllmPreview[i]];
                    Dictionary<string, int> mTem_j = InterMsg.InterItemDef.shenqi[AllmPreview[j]];
                    if (mTem_i.ContainsKey("level") && mTem_j.ContainsKey("level"))
                    {
                        if (mTem_i["level"] > mTem_j["level"])
                        {
                            int mIndex = AllmPreview[i];
                            AllmPreview[i] = AllmPreview[j];
                            AllmPreview[j] = mIndex;
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region Common
    /// <summary>
    /// 得到背包中指定道具数量
    /// </summary>
    /// <param name="TypeID"></param>
    /// <returns></returns>
    int GetItemNum(int TypeID)
    {
        int mZipNum = 0;
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            for (int i = 0; i < 49; i++)
            {
                if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(i))
                {
                    InterMsg.InterItem mInter = Global.mInterClient.mMainCharacter.mItems[i] as InterMsg.InterItem;
                    if (mInter.mTypeID == TypeID)
                    {
                        mZipNum += mInter.mZipNum;
                    }
                }
            }
        }
        return mZipNum;
    }
    /// <summary>
    /// 重新定位右侧列表，并将拖拽范围复原
    /// </summary>
    void ReSetRightDragPanel()
    {
        RightItemsTran.localPosition = new Vector3(297, 126, 0);

        RightItemPanel.clipOffset = new Vector2(0, 16f);
        RightItemPanel.baseClipRegion = new Vector4(127f, -204f, 366f, 546f);
        RightItemPanel.clipSoftness = new Vector2(11, 11f);

        mScrollBar.value = 0.0f;
    }
    /// <summary>
    /// Returns the carousel panel and strip to their starting offsets, so entry 1 at x 0 is centred
    /// again.
    /// </summary>
    void ReSetSQSJDragPanel()
    {
        SQSJPanel.transform.localPosition = new Vector3(-185, 143, 0);
        SQSJTran.localPosition = Vector3.zero;
        SQSJPanel.clipOffset = new Vector2(0, 0);
        SQSJPanel.baseClipRegion = new Vector4(0f, 0f, 724f, 200f);
    }
    /// <summary>
    /// 清空左侧所有物品
    /// </summary>
    void ClearLeftItems()
    {
        foreach (Transform child in LeftItemsTran)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in SQSJTran)
        {
            Destroy(child.gameObject);
        }
        for (int i = 0; i < SelectedItems.Count; i++)
        {
            SelectedItems[i] = null;
        }
        MainItem = PreViewItem = null;
        // Once the tween stops, MoveLeft and MoveRight are never called, so isMoveing is reset
        // here; otherwise the arrows would stay blocked.
        iTween.Stop(SQSJTran.gameObject);
        isMoveing = false;
    }
    /// <summary>
    /// 清空左侧所有描述
    /// </summary>
    void ClearLeftLabels()
    {
        foreach (UILabel mLabel in BeforeParam)
        {
            if (mLabel != null)
            {
                mLabel.text = "";
            }
        }
        // DespType[0] is the caption of the before description; DespType[1] belongs to the after
        // side.
        DespType[0].text = "";
    }
    /// <summary>
    /// 清空右侧所有描述
    /// </summary>
    void ClearRightLabels()
    {
        foreach (UILabel mLabel in AfterParam)
        {
            if (mLabel != null)
            {
                mLabel.text = "";
            }
        }
        DespType[1].text = "";
        foreach (GameObject mObj in Arrows)
        {
            if (mObj != null)
            {
                mObj.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Calls SuperEquipComposite with MainItem's position (int.MaxValue when none), five
    /// int.MaxValue values and the centred entry's TypeID. With no carousel entry, that TypeID is
    /// 0.
    /// </summary>
    void SendMsg(int Type = 0)
    {
        int mPos = int.MaxValue;
        //物品
        if (MainItem != null)
        {
            mPos = MainItem.mPosition;
        }
        int mCount = 0;
        foreach(SQSJ mSQSJ in AllmSQSJ)
        {
            if(mSQSJ.mIndex == CurShowIndex)
            {
                mCount = mSQSJ.TypeID;
                break;
            }
        }
        if(Type == 0)
        {
            // Type 0, sent on every carousel change, negates the TypeID, so a centred 4005 goes
            // out as -4005. Type 1, from JingLian_Click, sends it positive.
            mCount = -mCount;
        }
        int mSendIndex = int.MaxValue;
        Global.mInterClient.SuperEquipComposite(mPos, mSendIndex, mSendIndex, mSendIndex, mSendIndex, mSendIndex, mCount);
    }
    /// <summary>
    /// Tween completion callback for Left_Click. It clears isMoveing and advances CurShowIndex
    /// unless already at the last entry. Then it refreshes the arrows and sends a request for the
    /// newly centred target.
    /// </summary>
    void MoveLeft()
    {
        isMoveing = false;
        if (CurShowIndex >= AllmPreview.Count)
        {
            return;
        }
        CurShowIndex++;
        SetClickArrow();
        SendMsg(0);
    }
    /// <summary>
    /// Tween completion callback for Right_Click. It mirrors MoveLeft but steps CurShowIndex down,
    /// stopping at 1.
    /// </summary>
    void MoveRight()
    {
        isMoveing = false;
        if (CurShowIndex <= 1)
        {
            return;
        }
        CurShowIndex--;
        SetClickArrow();
        SendMsg(0);
    }
    /// <summary>
    /// 视当前显示情况打开关闭左右箭头状态
    /// </summary>
    void SetClickArrow()
    {
        if(AllmPreview.Count < 2)
        {
            LeftArrow.SetActive(false);
            RightArrow.SetActive(false);
        }
        else if(CurShowIndex <= 1)
        {
            LeftArrow.SetActive(true);
            RightArrow.SetActive(false);
        }
        else if(CurShowIndex >= AllmPreview.Count)
        {
            LeftArrow.SetActive(false);
            RightArrow.SetActive(true); 
        }
        else
        {
            LeftArrow.SetActive(true);
            RightArrow.SetActive(true); 
        }
    }
    void SetHelpLabel()
    {
        HelpDespLabel.text = "1、于右侧列表中，选中待进阶的【神器】或【神甲】后，消耗相应数量的【神装碎片】，即可进阶获得高阶神装。";
    }
    /// <summary>
    /// Waits 0.5 seconds, then tries to fill the row. RefreshItemDef restarts this coroutine by
    /// name while the definition is still missing, so polling continues until it arrives.
    /// </summary>
    IEnumerator UpdataInterDef(object param)
    {
        yield return new WaitForSeconds(0.5f);
        RefreshItemDef(param);
    }
    /// <summary>
    /// Fills a row or slot whose definition was missing when it was created, using the
    /// typeid/pos/mItem dictionary built by Item_Click or ClearAddItems. Unlike the first pass, it
    /// does not request the definition again and does not change the name label's visibility.
    /// </summary>
    void RefreshItemDef(object tmp)
    {
        Dictionary<string, object> dic = (Dictionary<string, object>)tmp;
        int mTypeID = (int)dic["typeid"];
        int mPos = (int)dic["pos"];
        SevenDayItem mItem = (SevenDayItem)dic["mItem"];

        bool isinterdef = false;
        lock (Global.mInterClient.mItemDesp2)
        {
            if (Global.mInterClient.mItemDesp2.ContainsKey(mTypeID))
            {
                isinterdef = true;
                mItem.TypeID = mTypeID;
                mItem.Pos = mPos;
                Items.Add(mItem);
                string IconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[mTypeID].mIconID);

                mItem.ItemEffect.atlas = _UIMsgReceive.Res_ItemEffect;
                mItem.OpenEffect = true;
                mItem.StartLoading = true;
                mItem.mEffectID = UnityEngine.Random.Range(0, 4);
                if (mItem.Name != null)
                {
                    mItem.Name.text = Global.mInterClient.mItemDesp2[mTypeID].mName;
                }
                int mQuality = Global.mInterClient.mItemDesp2[mTypeID].mQuality;
                mItem.EffectColor = EquipUtil.GetEffectColor(mQuality);
                if (mItem.EffectColor.Equals(""))
                {
                    mItem.OpenEffect = false;
                }
                switch (mQuality)
                {
                    case 1:
                        if (mItem.Name != null)
                        {
                            mItem.Name.color = new Color(0, 177f / 255f, 1);
                        }
                        break;
                    case 2:
                        if (mItem.Name != null)
                        {
                            mItem.Name.color = new Color(241f / 255f, 0, 1);
                        }
                        break;
                    case 3:
                        if (mItem.Name != null)
                        {
                            mItem.Name.color = new Color(1, 250f / 255f, 0);
                        }
                        break;
                    case 4:
                        if (mItem.Name != null)
                        {
                            mItem.Name.color = new Color(1, 132f / 255f, 0);
                        }
                        break;
                    case 5:
                        if (mItem.Name != null)
                        {
                            mItem.Name.color = new Color(1, 0, 0);
                        }
                        break;
                    default:
                        if (mItem.Name != null)
                        {
                            mItem.Name.color = Color.white;
                        }
                        break;
                }
                string dataURL = "data/i/" + IconID + ".png";
                LoadParam mParam = new LoadParam();
                mParam.IconID = IconID;
                mParam.ItemTex = mItem.ItemTex;
                Global.netload.LoadData(dataURL, LoadDone5, mParam);

            }
            if (!isinterdef)
            {
                dic = new Dictionary<string, object>();
                dic.Add("typeid", mTypeID);
                dic.Add("pos", mPos);
                dic.Add("mItem", mItem);
                StartCoroutine("UpdataInterDef", dic);
            }
        }
    }
    /// <summary>
    /// Same material caching as LoadDone, applied to rows and slots filled late by RefreshItemDef.
    /// </summary>
    void LoadDone5(object retValue, object param)
    {
        byte[] getData = (byte[])retValue;
        LoadParam mParam = (LoadParam)param;
        if (getData != null)
        {
            Texture2D iconTexture = Global.byte2texture(getData);

            if (iconTexture != null)
            {

                if (ItemMat.ContainsKey(mParam.IconID))
                {
                    mParam.ItemTex.material = ItemMat[mParam.IconID];
                }
                else
                {
                    Material mat = new Material(Item_Shader);
                    mat.mainTexture = iconTexture;
                    mParam.ItemTex.material = mat;
                    ItemMat[mParam.IconID] = mat;
                }
                iconTexture = null;
            }
            getData = null;
        }
    }
    public void PlaySound()
    {
        Global.OpenCloseSound();
    }
    #endregion
}
