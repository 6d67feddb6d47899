/*
 * Lists the shop's mount goods as selectable items and shows details for the selected one: name,
 * animation, power, attribute bonuses, and which buttons or how-to-get text apply. Start sends
 * talk 200 to the script side. The NPC_TALK_WINDOW reply for window 45 builds the list from cached
 * shop info under key 0, or sends talk 2000 when none is cached, and NOTIFY_MOUNT_SHOP_DATA
 * rebuilds the list from the info it carries. Selecting an item stores selectGood, which
 * OnClickGood, the switch and activate handlers, and the ACTIVATED_MOUNT handler all read.
 */
using System.Collections.Generic;
using UnityEngine;
using InterMsg;
using AFEngine;

public class MountAppearancePanel : MonoBehaviour
{
    //动画
    public GameObject objLoading;
    public MountInnerAnimation mountAnimation;
    public tk2dSprite sprite2D;

    //外形列表
    public MountAppearanceItem itemPrefab;
    public UIGrid itemGrid;
    public UIScrollView scrollView;
    public UIScrollBar scrollBar;

    //坐骑属性
    public UILabel labelName;
    public GameObject powerObj;
    public UILabel labelPower;
    public UILabel labelHp;
    public UILabel labelMp;
    public UILabel labelAC;
    public UILabel labelMAC;

    public UILabel labelGetWay;      //显示到直线左边获取途径文字
    public UILabel labelGetWayMid;   //居中显示获取方式
    public UILabel labelText2;       //激活进度
    public UILabel labelYuanBao;
    public UISprite spriteYuanBao;
    public UISprite spriteGetWay;
    public GameObject switchButton;
    public GameObject activateButton;
    public UILabel labelActiveteButton;

    /// <summary>
    /// Good of the selected item; it stays null until the first Init, which is why the button
    /// handlers check it.
    /// </summary>
    MountShopGood selectGood;
    /// <summary>
    /// Items built by the last Init, in grid order; the next Init destroys and replaces all of
    /// them.
    /// </summary>
    List<MountAppearanceItem> itemList = new List<MountAppearanceItem>();

    #region Mono
    void Awake()
    {
        MsgDispatch.AddListener((int)EventTypeID.NPC_TALK_WINDOW, OnNpcTalkWindow);
        MsgDispatch.AddListener((int)EventTypeID.NOTIFY_MOUNT_SHOP_DATA, OnNotifyMountShopData);
        MsgDispatch.AddListener((int)EventTypeID.ACTIVATED_MOUNT, OnNotifyActivatedMount);
    }

    void OnDestroy()
    {
        MsgDispatch.RemoveListener((int)EventTypeID.NPC_TALK_WINDOW, OnNpcTalkWindow);
        MsgDispatch.RemoveListener((int)EventTypeID.NOTIFY_MOUNT_SHOP_DATA, OnNotifyMountShopData);
        MsgDispatch.RemoveListener((int)EventTypeID.ACTIVATED_MOUNT, OnNotifyActivatedMount);
    }

    void Start()
    {
        MountUtil.TalkLua("200");

        this.scrollBar.barSize = 0.1f;
        scrollBar.Karl_IsChange = true;
    }

    void OnNpcTalkWindow(object param)
    {
        Dictionary<object, object> _args = (Dictionary<object, object>)param;

        int winID = (int)_args["windowid"];
        // Only replies for window 45 belong to this panel; talk replies for other windows are
        // ignored.
        if (winID != 45)
        {
            return;
        }
        int targetID = (int)_args["talkid"];

        switch (targetID)
        {
            case 200:
                {
                    // Cached shop info under key 0 is used when present; otherwise talk 2000 is
                    // sent instead of building the list.
                    if(Global.mInterClient.mMainCharacter.mMountShopInfoDic.ContainsKey(0))
                    {
                        Init(Global.mInterClient.mMainCharacter.mMountShopInfoDic[0]);
                    }
                    else
                    {
                        MountUtil.TalkLua("2000");
                    }
                }
                break;
        }
    }

    void OnNotifyActivatedMount(object param)
    {
        // Redraws the current selection's details so that its buttons and labels reflect the new
        // activation state.
        OnClickGood(selectGood);
    }

    #endregion

    #region Init

    void OnNotifyMountShopData(object param)
    {
        // The event parameter must be a MountShopInfo.
        MountShopInfo info = (MountShopInfo)param;
        Init(info);
    }

    void Init(MountShopInfo info)
    {
        foreach (var old in itemList)
        {
            // Unparented before Destroy because Unity removes destroyed objects only at the end of
            // the frame; without this, Reposition below would still lay out the old items.
            old.transform.parent = null;
            Destroy(old.gameObject);
        }
        itemList.Clear();

        foreach (var good in info.goodList)
        {
            MountAppearanceItem item = MakeItem(good);
            itemList.Add(item);
        }

        itemGrid.Reposition();
        // Moves the list back to its start, so the first item is in view after a rebuild.
        scrollBar.value = 0.001f;//回复到开始

        // Selects the first good, so goodList must hold at least one entry.
        ClickItem(itemList[0]);
    }
    #endregion

    MountAppearanceItem MakeItem(MountShopGood good)
    {
        MountAppearanceItem item = Instantiate<MountAppearanceItem>(itemPrefab);
        itemGrid.AddChild(item.transform);
        // Reset after reparenting so the item keeps its prefab size under the grid.
        item.transform.localScale = Vector3.one;

        // Gives the item its good and this panel, which the item's click handler calls back into.
        item.Init(good, this);

        return item;
    }

    #region 点击操作
    public void ClickItem(MountAppearanceItem item)
    {
        // Every light is cleared before the clicked one is lit, so only the clicked item stays
        // highlighted.
        foreach (var val in itemList)
        {
            val.SetLightActive(false);
        }

        item.SetLightActive(true);
        selectGood = item.GetGood();

        OnClickGood(selectGood);
    }

    void OnClickGood(MountShopGood good)
    {
        InterMountDef def = Global.mInterClient.mMountDesp[good.mMountDefID];
        labelName.text = def.mName;

        // A resource id of zero or below skips the animation and leaves the previous one drawing.
        LoadAnimation(def.mResource_id);

        SetPower(good);

        SetAttribute(good);

        ShowSwitchButton(good);
    }

    private void SetPower(MountShopGood good)
    {
        InterMountDef def = Global.mInterClient.mMountDesp[good.mMountDefID];

        // The power row is hidden when all six flat bonuses are zero, even if the mount has
        // percentage bonuses.
        if (def.mAdd_hp == 0 && def.mAdd_mp == 0 && def.mAdd_ac == 0 && def.mAdd_acmax == 0 && def.mAdd_mac == 0 && def.mAdd_macmax == 0)
        {
            powerObj.SetActive(false);
            labelPower.gameObject.SetActive(false);
            return;
        }

        powerObj.SetActive(true);
        labelPower.gameObject.SetActive(true);

        // Shows the combat value stored on the definition, not a sum computed here.
        labelPower.text = def.mAdd_comat_effectiveness.ToString();
    }

    private void SetAttribute(MountShopGood good)
    {
        InterMountDef def = Global.mInterClient.mMountDesp[good.mMountDefID];

        // A positive flat value wins; otherwise the percentage field is shown divided by ten, so
        // mAdd_hp 0 with mAdd_hp_pres 150 shows 15%.
        labelHp.text = def.mAdd_hp > 0 ? def.mAdd_hp.ToString() : (def.mAdd_hp_pres / 10) + "%";
        labelMp.text = def.mAdd_mp > 0 ? def.mAdd_mp.ToString() : (def.mAdd_mp_pres / 10) + "%";

        if (def.mAdd_ac > 0)
        {
            // AC shows as a min-max range such as 5-12; the percentage form is used only when
            // mAdd_ac is zero or below. MAC follows the same rule.
            labelAC.text = def.mAdd_ac + "-" + def.mAdd_acmax;
        }
        else
        {
            labelAC.text = (def.mAdd_ac_pres / 10) + "%";
        }

        if (def.mAdd_mac > 0)
        {
            labelMAC.text = def.mAdd_mac + "-" + def.mAdd_macmax;
        }
        else
        {
            labelMAC.text = (def.mAdd_mac_pres / 10) + "%";
        }
    }

    void ShowSwitchButton(MountShopGood good)     //显示左右两侧按钮
    {
        // Everything is reset first, so each case below turns on only what it needs.
        InitAllButton();

        // Equipped mount: no switch or activate controls appear, and KING_GUILD goods still show
        // the second part of mDesp as activation progress, moved to y -270.
        if (MountUtil.IsEquipingMount(good.mMountDefID))
        {
            if (good.mNeedType == (int)NeedType.KING_GUILD)
            {
                // mDesp for KING_GUILD goods holds two parts separated by ';': the how-to-get text
                // first, then the progress text.
                string[] ret = Global.SplitString(good.mDesp, ';');
                labelText2.text = ret[1];

                TransformUtil.SetY(labelText2.transform, -270);
                labelText2.gameObject.SetActive(true);
            }

            return;
        }

        // Activated but not equipped: the switch button is offered, plus the same progress text
        // for KING_GUILD goods.
        if (Global.mInterClient.mMainCharacter.IsMountActivated(good.mMountDefID))
        {
            switchButton.SetActive(true);

            if (good.mNeedType == (int)NeedType.KING_GUILD)
            {
                string[] ret2 = Global.SplitString(good.mDesp, ';');
                labelText2.text = ret2[1];

                TransformUtil.SetY(labelText2.transform, -270);
                labelText2.gameObject.SetActive(true);
            }

            return;
        }

        // Not yet activated: the need type picks the how-to-get display.
        switch (good.mNeedType)
        {
            case (int)NeedType.LEVEL_GRADE:
                // mParam2 is the mount grade that unlocks this good; a value of 5, for example,
                // gives 坐骑5阶可激活.
                labelGetWay.text = "坐骑" + good.mParam2 + "阶可激活";
                labelGetWay.gameObject.SetActive(true);
                break;
            case (int)NeedType.LIMIT_TIME:
                {
                    labelGetWay.text = "获得途径：商城限时抢购";
                    labelGetWay.gameObject.SetActive(true);
                    spriteGetWay.gameObject.SetActive(true);
                }
                break;
            case (int)NeedType.SET:
                labelGetWayMid.text = good.mDesp;
                labelGetWayMid.gameObject.SetActive(true);
                break;
            case (int)NeedType.KING_GUILD:
                {
                    string[] ret2 = Global.SplitString(good.mDesp, ';');
                    // A king-guild member outside a king war sees the yuanbao price from mParam1
                    // and the activate button. Everyone else sees the first part of mDesp, shifted
                    // to (493, -276).
                    if (!MountUtil.IsInKingWar() && MountUtil.IsMainCharacterInKingGuild())
                    {
                       labelYuanBao.text = good.mParam1.ToString();
                        labelYuanBao.gameObject.SetActive(true);
                        spriteYuanBao.gameObject.SetActive(true);
                        labelActiveteButton.text = "激活";
                        activateButton.SetActive(true);
                    }
                    else
                    {
                        labelGetWay.text = ret2[0];
                        labelGetWay.transform.localPosition = new Vector3(493, -276, 0);
                        labelGetWay.gameObject.SetActive(true);
                    }


                    // In this case the progress text is shown only when mDesp has a second part.
                    if(ret2.Length >= 2)
                    {
                        labelText2.text = ret2[1];
                        labelText2.gameObject.SetActive(true);
                    }
                }
                break;
        }
    }

    private void InitAllButton()
    {
        switchButton.SetActive(false);

        labelGetWay.gameObject.SetActive(false);
        // Restores the default position that the KING_GUILD case moves.
        labelGetWay.transform.localPosition = new Vector3(484, -270, 0);

        labelGetWayMid.gameObject.SetActive(false);

        labelText2.gameObject.SetActive(false);
        labelYuanBao.gameObject.SetActive(false);
        // Restores the default height; the equipped and activated cases move it to -270.
        TransformUtil.SetY(labelText2.transform, -240);

        spriteGetWay.gameObject.SetActive(false);
        spriteYuanBao.gameObject.SetActive(false);

        activateButton.SetActive(false);
    }
    #endregion

    void LoadAnimation(int ID)
    {
        // A resource id of zero or below is treated as having no animation.
        if (ID <= 0)
        {
            return;
        }

        mountAnimation.StartDraw(ID, sprite2D, objLoading);
    }

    #region 切换与激活
    public void OnSwitchButton()
    {
        if (selectGood == null)
        {
            return;
        }

        // Sends the selected mount's def id with SWITCH_EQUIP_STATE.
        Global.mInterClient.OperatorMount((int)MountOperation.SWITCH_EQUIP_STATE, selectGood.mMountDefID);

    }

    public void OnActivateButton()
    {
        if (selectGood == null)
        {
            return;
        }


        // The selected good's mParam2 is sent as the talk id for activation.
        MountUtil.TalkLua(selectGood.mParam2.ToString());
    }

    public void OnQianWang()
    {
        Global.mInterClient.VcoinShopList(0, 0);
    }

    #endregion

    public void ClickSound()
    {
        Global.OpenCloseSound();
    }

}
