/*
 * Shows another character's spirit levels and eight equipment slots. Init records the target name,
 * falling back to OtherAttribute.lastCharacterName. Start then asks the server for that player and
 * shows a loading tip. The reply arrives as message 12945, whose player_id UpdatePlayerShow passes
 * to SetPlayerEquip, which reads the InterGhost from OtherAttribute, fills the level labels, picks
 * job sprites, places each item by its position code and hides the loading tip.
 */
using System.Collections.Generic;
using AFEngine;
using InterMsg;

public class OtherSpirit : CustomBehavior
{
    /// <summary>
    /// Position codes used as keys in mInfoItems; GetPosEquip maps each one to an equip field, not
    /// in numeric order.
    /// </summary>
    public const int POS_Fa_Qi = -30;
    public const int POS_Pi_Feng = -32;
    public const int POS_Yu_Pei = -34;
    public const int POS_Mian_Ju = -36;
    public const int POS_Hu_Jian = -38;
    public const int POS_Ban_Zhi = -40;
    public const int POS_Nei_Jia = -42;
    public const int POS_Hu_Tui = -44;

    public EquipItem equip1;
    public EquipItem equip2;
    public EquipItem equip3;
    public EquipItem equip4;
    public EquipItem equip5;
    public EquipItem equip6;
    public EquipItem equip7;
    public EquipItem equip8;

    public OtherCharacterOption charaterOption;

    public UILabel labelAcLevel;           //攻击下限
    public UILabel labelAcMaxLevel;        //攻击上限
    public UILabel labelAllAttackLevel;    //全职业攻击
    public UILabel labelMacLevel;          //魔法下限
    public UILabel labelMacMaxLevel;       //魔法上限
    public UILabel labelAttackLevel;       //本职业攻击
    public UILabel labelHpLevel;            //生命
    public UILabel labelLevel;             //元神等级

    public UISprite gezhonggongSprite;
    public UISprite gezhonggongMaxSprite;

    /// <summary>
    /// Must be set by Init before Start runs; a null value stops the request.
    /// </summary>
    string targetName;

	void Start ()
    {
        if (targetName == null)
        {
            UnityEngine.Debug.Log("empty character name");
            return;
        }

        Global.uiMsgReceive.ShowLoadingTip(100);
        Global.mInterClient.InfoPlayer(targetName);
	}


    /// <summary>
    /// A null param means the last viewed character; a non-string param yields null, and Start then
    /// logs and skips the request.
    /// </summary>
    public override void  Init(object param)
    {
        if (param == null)
        {
            targetName = OtherAttribute.lastCharacterName;
            return;
        }
        targetName = param as string;
    }

    void OnEnable()
    {
        MsgDispatch.AddListener(12945, UpdatePlayerShow);
    }

    void OnDisable()
    {
        MsgDispatch.RemoveListener(12945, UpdatePlayerShow);
    }

    /// <summary>
    /// Ignores payloads that are not Dictionary&lt;object, object&gt;; player_id must be a boxed
    /// uint or the cast throws.
    /// </summary>
    public void UpdatePlayerShow(object param)
    {
        Dictionary<object, object> dic = param as Dictionary<object, object>;
        if (dic == null)
        {
            return;
        }

        uint player_id = (uint)dic["player_id"];
        SetPlayerEquip(player_id);
    }

    /// <summary>
    /// Returns null for any position without a slot, so callers can skip it.
    /// </summary>
    EquipItem GetPosEquip(int pos)
    {
        EquipItem GOItem = null;
        switch (pos)
        {
            case POS_Fa_Qi:
                GOItem = equip3;
                break;
            case POS_Pi_Feng:
                GOItem = equip4;
                break;
            case POS_Yu_Pei:
                GOItem = equip7;
                break;
            case POS_Mian_Ju:
                GOItem = equip1;
                break;
            case POS_Hu_Jian:
                GOItem = equip2;
                break;
            case POS_Ban_Zhi:
                GOItem = equip5;
                break;
            case POS_Nei_Jia:
                GOItem = equip6;
                break;
            case POS_Hu_Tui:
                GOItem = equip8;
                break;
        }
        return GOItem;
    }

    public void SetAllEquipEmpty()
    {
        equip1.Init();
        equip2.Init();
        equip3.Init();
        equip4.Init();
        equip5.Init();
        equip6.Init();
        equip7.Init();
        equip8.Init();
    }

    /// <summary>
    /// Slots are cleared first so positions missing from this player's mInfoItems do not keep items
    /// from an earlier view.
    /// </summary>
    public void SetPlayerEquip(uint playerId)
    {
        SetAllEquipEmpty();
        InterGhost player = OtherAttribute.GetPlayer(playerId);
        labelLevel.text = player.yuanshenlevel.ToString();
        labelHpLevel.text = player.yuanshenhplevel.ToString();
        labelAcLevel.text = player.yuanshenaclevel.ToString();
        labelAcMaxLevel.text = player.yuanshenacmaxlevel.ToString();
        labelMacLevel.text = player.yuanshenmaclevel.ToString();
        labelMacMaxLevel.text = player.yuanshenmacmaxlevel.ToString();
        labelAttackLevel.text = player.yuanshenpower1level.ToString();
        labelAllAttackLevel.text = player.yuanshenpower2level.ToString();
        // Jobs 100, 101 and 102 each pick a pair of attack-type sprites; any other value leaves
        // the previous sprites.
        switch (player.mGhostJob)
        {
			case 100:
                gezhonggongSprite.spriteName = "wugong";
                gezhonggongMaxSprite.spriteName = "wugong1";
                break;
			case 101:
                gezhonggongSprite.spriteName = "mogong";
                gezhonggongMaxSprite.spriteName = "mogong1";
                break;
			case 102:
                gezhonggongSprite.spriteName = "daogong";
                gezhonggongMaxSprite.spriteName = "daogong1";
                break;
        }

        Dictionary<object, object> infoItems = (Dictionary<object, object>)player.mInfoItems;
        foreach (object playerPos in infoItems.Keys)
        {
            int pos = (int)playerPos;
            InterItem item = infoItems[playerPos] as InterItem;
            EquipItem goItem = GetPosEquip(pos);
            // Items at positions with no slot are ignored.
            if (goItem != null)
                goItem.SetEquipInfo(item);
        }
        charaterOption.SetData(player);
        Global.uiMsgReceive.HideLoadingTip();
    }
}
