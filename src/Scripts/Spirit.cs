/*
 * Panel showing the main character's spirit levels and eight spirit equipment slots. Start binds
 * each slot widget to a negative equip position, stores a SpiritEquip record per position, then
 * fills the panel; while the panel is enabled, REFRESH_SPIRIT messages refill it. ShowSpirit
 * copies level values into labels, picks job-specific sprites and reads the item worn at each
 * position. SetEquip turns each worn item into an async chain: item definition, then icon bytes,
 * then the image shown with its upgrade count. Clicking a slot highlights it and opens the item
 * tip.
 */
using System.Collections.Generic;
using UnityEngine;
using InterMsg;
using AFEngine;

public class Spirit : MonoBehaviour
{
    public const int POS_Fa_Qi = -30;
    public const int POS_Pi_Feng = -32;
    public const int POS_Yu_Pei = -34;
    public const int POS_Mian_Ju = -36;
    public const int POS_Hu_Jian = -38;
    public const int POS_Ban_Zhi = -40;
    public const int POS_Nei_Jia = -42;
    public const int POS_Hu_Tui = -44;

    public SpiritEquipItem equip1;
    public SpiritEquipItem equip2;
    public SpiritEquipItem equip3;
    public SpiritEquipItem equip4;
    public SpiritEquipItem equip5;
    public SpiritEquipItem equip6;
    public SpiritEquipItem equip7;
    public SpiritEquipItem equip8;

    public UILabel labelAcLevel;
    public UILabel labelAcMaxLevel;
    public UILabel labelAllAttackLevel;
    public UILabel labelMacLevel;
    public UILabel labelMacMaxLevel;
    public UILabel labelAttackLevel;
    public UILabel labelHpLevel;
    public UILabel labelLevel;

    public UISprite gezhonggongSprite;
    public UISprite gezhonggongMaxSprite;

    /// <summary>
    /// Keyed by equip position and filled only in Start. OnEnable runs before Start, so a refresh
    /// that arrives between them updates only the labels.
    /// </summary>
    private Dictionary<int, SpiritEquip> mSpiritEquips = new Dictionary<int, SpiritEquip>();

    void Start()
    {
        // Widgets are bound in a different order from the constant declarations; each widget's
        // position is set here.
        SetEquipPos(equip1, POS_Mian_Ju);
        SetEquipPos(equip2, POS_Hu_Jian);
        SetEquipPos(equip3, POS_Fa_Qi);
        SetEquipPos(equip4, POS_Pi_Feng);
        SetEquipPos(equip5, POS_Ban_Zhi);
        SetEquipPos(equip6, POS_Nei_Jia);
        SetEquipPos(equip7, POS_Yu_Pei);
        SetEquipPos(equip8, POS_Hu_Tui);
        // The parameter is not read, so null is passed.
        ShowSpirit(null);
    }

    void OnEnable()
    {
        MsgDispatch.AddListener((uint)UIEvent.REFRESH_SPIRIT, ShowSpirit);
    }

    void OnDisable()
    {
        MsgDispatch.RemoveListener((uint)UIEvent.REFRESH_SPIRIT, ShowSpirit);
    }

    void SetEquipPos(SpiritEquipItem equip, int pos)
    {
        equip.equipIdentifier = pos;
        equip.spiritPanel = gameObject;
        // Each record starts with no item; SetEquip fills it later.
        SpiritEquip spiritEquip = new SpiritEquip(null, false, string.Empty);
        spiritEquip.equipItem = equip.gameObject;
        mSpiritEquips[pos] = spiritEquip;
    }

    public void ShowSpirit(object param)
    {
        InterGhost player = Global.mInterClient.mMainCharacter;
        labelLevel.text = player.yuanshenlevel.ToString();
        labelHpLevel.text = player.yuanshenhplevel.ToString();
        labelAcLevel.text = player.yuanshenaclevel.ToString();
        labelAcMaxLevel.text = player.yuanshenacmaxlevel.ToString();
        labelMacLevel.text = player.yuanshenmaclevel.ToString();
        labelMacMaxLevel.text = player.yuanshenmacmaxlevel.ToString();
        labelAttackLevel.text = player.yuanshenpower1level.ToString();
        labelAllAttackLevel.text = player.yuanshenpower2level.ToString();
        // Jobs 100, 101 and 102 choose a sprite pair; any other value leaves the previous sprite
        // names in place.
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
        foreach (KeyValuePair<int, SpiritEquip> pair in mSpiritEquips)
        {
            object worn;
            // The character's item table is locked during the read.
            lock (player.mItems)
            {
                player.mItems.TryGetValue(pair.Key, out worn);
            }
            // A missing entry, or one that is not an InterItem, becomes null and shows the slot as
            // empty.
            SetEquip(pair.Value, worn as InterItem);
        }
    }

    void SetEquip(SpiritEquip spiritEquip, InterItem item)
    {
        SpiritEquipItem equip = spiritEquip.equipItem.GetComponent<SpiritEquipItem>();
        spiritEquip.interItem = item;
        spiritEquip.inBody = item != null;
        // Reset so the record does not report an image from an earlier item.
        spiritEquip.isImageLoaded = false;
        equip.SetInterItem(item);
        if (item == null)
        {
            spiritEquip.name = string.Empty;
            equip.NoEquip();
            return;
        }
        equip.LoadingImage();
        // The record is passed as the callback parameter so the callback finds its slot.
        EquipUtil.GetDesp(item.mTypeID, OnGetDesp, spiritEquip);
    }

    void OnGetDesp(InterItemDef itemDef, object param)
    {
        SpiritEquip spiritEquip = (SpiritEquip)param;
        spiritEquip.name = itemDef.mName;
        spiritEquip.imagePath = "data/i/" + ToolsID2String.tran(itemDef.mIconID) + ".png";
        spiritEquip.equipItem.GetComponent<SpiritEquipItem>().SetQuality(itemDef.mQuality);
        Global.netload.LoadData(spiritEquip.imagePath, new LoadCallback(OnImageLoaded), spiritEquip, true);
    }

    void OnImageLoaded(object retVal, object param)
    {
        SpiritEquip spiritEquip = (SpiritEquip)param;
        // A slot emptied while its image was loading ignores the result.
        if (spiritEquip.interItem == null)
        {
            return;
        }
        spiritEquip.isImageLoaded = true;
        spiritEquip.equipItem.GetComponent<SpiritEquipItem>().ShowEquipImage(null, Global.byte2texture(retVal as byte[]), spiritEquip.interItem.mUpgradeCount);
    }

    public void OnEquipItemClick(int equipIdentifier, GameObject item)
    {
        // Includes inactive children, so every highlight except the clicked one is turned off.
        foreach (SpiritEquipItem equip in GetComponentsInChildren<SpiritEquipItem>(true))
        {
            if (equip.particleSelected != null)
            {
                equip.particleSelected.gameObject.SetActive(equip.gameObject == item);
            }
        }
        SpiritEquip spiritEquip;
        // The tip opens only for an occupied slot, and only when an ItemTipPanel instance exists.
        if (mSpiritEquips.TryGetValue(equipIdentifier, out spiritEquip) && spiritEquip.interItem != null && ItemTipPanel.Instance != null)
        {
            ItemTipPanel.Instance.Init(spiritEquip.interItem, spiritEquip.interItem.mTypeID, string.Empty);
        }
    }
}
