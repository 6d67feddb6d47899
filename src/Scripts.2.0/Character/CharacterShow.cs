/*
 * Builds a character's appearance from a ghost's equipped items. It looks up the item definitions
 * in the cloth, hat and weapon slots to get their inner-image ids and the wing slot's icon id. It
 * packs these with the job and gender into an InnerResource, which loads them onto the four
 * display objects. Slots are read by negative position keys in the ghost's item table. A missing
 * slot, item or definition yields id 0.
 */
using UnityEngine;
using InterMsg;

public class CharacterShow : MonoBehaviour
{
    private const int POS_WEAPON = -4;
    private const int POS_CLOTH = -6;
    private const int POS_HAT = -8;
    private const int POS_WING = -62;

    public UITexture cloth;
    public UITexture weapon;
    public UITexture hat;
    public tk2dSprite wing;

    /// <summary>
    /// For example, innerid 1234 gives "data/in/1234.png".
    /// </summary>
    public static string ConstructInnerPath(int innerid)
    {
        return "data/in/" + innerid + ".png";
    }

    public void LoadCharacter(InterGhost ghost)
    {
        if (ghost == null)
        {
            return;
        }
        InnerResource res = new InnerResource(InnerID(ghost, POS_CLOTH), InnerID(ghost, POS_HAT), InnerID(ghost, POS_WEAPON), ghost.mGhostJob, ghost.mGhostGender);
        // The wing uses the definition's icon id, while the other three slots use the inner id.
        res.wingID = IconID(ghost, POS_WING);
        LoadInner(res);
    }

    public void LoadInner(InnerResource res)
    {
        // Reuses a DrawMount already on this object or adds one, so repeated loads do not stack
        // components.
        if (res.draw == null)
        {
            res.draw = GetComponent<DrawMount>();
            if (res.draw == null)
            {
                res.draw = gameObject.AddComponent<DrawMount>();
            }
        }
        res.LoadInner(cloth.gameObject, weapon.gameObject, hat.gameObject, wing.gameObject);
    }

    private static InterItemDef EquipDef(InterGhost ghost, int pos)
    {
        object entry;
        if (!ghost.mInfoItems.TryGetValue(pos, out entry))
        {
            return null;
        }
        InterItem item = entry as InterItem;
        // Entries that are not InterItem, and items with a type id of 0 or less, count as empty
        // slots.
        if (item == null || item.mTypeID <= 0)
        {
            return null;
        }
        InterItemDef def;
        // The definition table is locked around the lookup; an unknown type id leaves def null,
        // which callers turn into 0.
        lock (Global.mInterClient.mItemDesp2)
        {
            Global.mInterClient.mItemDesp2.TryGetValue(item.mTypeID, out def);
        }
        return def;
    }

    private static int InnerID(InterGhost ghost, int pos)
    {
        InterItemDef def = EquipDef(ghost, pos);
        return def != null ? def.mInnerID : 0;
    }

    private static int IconID(InterGhost ghost, int pos)
    {
        InterItemDef def = EquipDef(ghost, pos);
        return def != null ? def.mIconID : 0;
    }
}
