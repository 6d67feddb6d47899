/*
 * Drives one equipment bar entry: Init stores an EquipBarGemInfo and picks the bar's sprite and
 * title from two tables keyed by the end of mPosID. The getters read that stored info, and
 * EquipClick hands the bar to the XiangQian panel given earlier through SetPanel.
 */
using System.Collections.Generic;
using UnityEngine;
using InterMsg;

public class XQZhuangBei : MonoBehaviour
{
    public UISprite spriteEquipBarType;
    public UILabel labelEquipBarName;

    private XiangQian panel;

    /// <summary>
    /// Both tables use the same keys, and Init reads each with one key, so a key added to only one
    /// table makes Init throw.
    /// </summary>
    Dictionary<string, string> equipTypeSpriteDic = new Dictionary<string, string>() {
        { "04", "wuqi" },
        { "08", "toukui" }, 
        { "06", "yifu" },
        { "18", "yaodai" },
        { "20", "xiezi" },
        { "12", "huwan" },
        { "13", "huwan" },
        { "14", "xianglian" },
        { "22", "baoshi" },
        { "10", "jiezhi" },
        { "11", "jiezhi" }
    };

    Dictionary<string, string> equipTypeNameDic = new Dictionary<string, string>() {
        { "04", "武器·装备栏" },
        { "08", "头盔·装备栏" },
        { "06", "衣服·装备栏" },
        { "18", "腰带·装备栏" },
        { "20", "鞋子·装备栏" },
        { "12", "护腕(左)·装备栏" },
        { "13", "护腕(右)·装备栏" },
        { "14", "项链·装备栏" },
        { "22", "宝石·装备栏" },
        { "10", "戒指(左)·装备栏" },
        { "11", "戒指(右)·装备栏" }
    };

    private EquipBarGemInfo info;

    

    public EquipBarGemInfo GetInfo()
    {
        return this.info;
    }

    public int GetBarID()
    {
        return this.info.mPosID;
    }

    public int GetEquipPosition()
    {
        // Keeps the last two decimal digits of mPosID and negates them, so an mPosID of 10004
        // gives 4 and returns -4.
        return this.info.mPosID % 100 * -1;
    }

    /// <summary>
    /// Stored hole types are shifted down by one, and an index outside 0-3 returns 0, the same
    /// value a stored type of 1 gives.
    /// </summary>
    public int GetHoleType(int holeIndex)
    {
        switch (holeIndex)
        {
            case 0:
                return this.info.mHoldType1 - 1;
            case 1:
                return this.info.mHoldType2 - 1;
            case 2:
                return this.info.mHoldType3 - 1;
            case 3:
                return this.info.mHoldType4 - 1;
            default:
                return 0;
        }
    }

    public int GetHoleLevel(int holeIndex)
    {
        switch (holeIndex)
        {
            case 0:
                return this.info.mHoldLevel1;
            case 1:
                return this.info.mHoldLevel2;
            case 2:
                return this.info.mHoldLevel3;
            case 3:
                return this.info.mHoldLevel4;
            default:
                return 0;
        }
    }

    public void SetPanel(XiangQian panel)
    {
        this.panel = panel;
    }

    public void Init(EquipBarGemInfo info)
    {
        this.info = info;
        // Drops the first three characters of the decimal mPosID, so 10004 gives the key "04"; an
        // id shorter than three digits makes Substring throw.
        string type = info.mPosID.ToString().Substring(3);
        spriteEquipBarType.spriteName = equipTypeSpriteDic[type];
        labelEquipBarName.text = equipTypeNameDic[type];
    }

    public void EquipClick()
    {
        panel.SelectEquipBar(this);
    }

    public void PlaySound()
    {
        Global.OpenCloseSound();
    }
}
