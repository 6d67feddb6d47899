using UnityEngine;
using InterMsg;

public class Spirit : MonoBehaviour
{
    public void OnEquipItemClick(int equipIdentifier, GameObject item)
    {
        foreach (SpiritEquipItem equip in GetComponentsInChildren<SpiritEquipItem>(true))
        {
            if (equip.particleSelected != null)
            {
                equip.particleSelected.gameObject.SetActive(equip.gameObject == item);
            }
        }
        InterItem worn = null;
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            object entry;
            if (Global.mInterClient.mMainCharacter.mItems.TryGetValue(equipIdentifier, out entry))
            {
                worn = entry as InterItem;
            }
        }
        if (worn != null && ItemTipPanel.Instance != null)
        {
            ItemTipPanel.Instance.Init(worn, worn.mTypeID, string.Empty);
        }
    }
}
