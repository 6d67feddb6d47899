/*
 * A list entry for a mount or wing. A click forwards mMountID to the MountAndWing controller, and
 * frame is turned on and off to show selection. Quality is looked up from the mount's type id and
 * turned into an effect colour on ItemEffect. MountData holds one mount's name, ids and stats.
 */
using UnityEngine;

public class MountAndWingItem : MonoBehaviour
{
    public MountAndWing controller;
    public int mMountID;

    public UITexture ItemTexture;
    public UISprite ItemSprite;
    public GameObject frame;
    public UISprite ItemEffect;

    private string EffectColor = string.Empty;

    void OnClick()
    {
        if (controller != null)
            controller.MountItem_Click(mMountID);
    }

    /// <summary>
    /// 选中
    /// </summary>
    void Select()
    {
        frame.SetActive(true);
    }

    /// <summary>
    /// 未选中
    /// </summary>
    void UnSelect()
    {
        frame.SetActive(false);
    }

    /// <summary>
    /// Quality comes from Global.mInterClient.mItemDesp2 indexed by mMountTypeId; the rest of data
    /// is not used here.
    /// </summary>
    public void SetData(MountData data)
    {
        int quality = Global.mInterClient.mItemDesp2[data.mMountTypeId].mQuality;
        SetQuality(quality);
    }

    public void SetQuality(int quality)
    {
        EffectColor = EquipUtil.GetEffectColor(quality);
        EquipUtil.AddItemEffect(ItemEffect, EffectColor);
    }
}

public class MountData
{
    public string Name;

    public int mMountTypeId;
    public int mMountID;
    public int mMountLife;
    public int mMountDefense;
    public int mMountDefenseMax;
    public int mMountMagicDefense;
    public int mMountMagicDefenseMax;
    public int mMountAttack;
    public int mMountAttackMax;
    public int mMountSpeed;
    public int mMountPower;
    public int mMountStar;
    public int mMountPhase;

    public float mMountExp;
    public float mMountExpMax;
}
