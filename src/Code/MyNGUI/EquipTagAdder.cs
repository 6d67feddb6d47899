/*
 * Adds a tag sprite to an item widget, with EquipUtil choosing the tag from an item, an item
 * definition or a type ID. The type ID overload first requests the item description and applies
 * the tag in OnGetDespDone. As with the "new" badge, the tag is a child found by name, so it is
 * created once and then reused.
 */
using UnityEngine;
using InterMsg;

public class EquipTagAdder : MonoBehaviour {
    private static string SPRITE_TAG_NAME = "SpriteTag(Clone)";

    public static void AddTag(UIWidget widget, InterItem it) {
        if (!widget)
            return;
        UISprite tag = GetTag(widget);
        EquipUtil.SetEquipTag(tag, it);
    }

    public static void AddTag(UIWidget widget, int typeID) {
        if (!widget)
            return;
        // The widget itself is passed as the callback parameter.
        EquipUtil.GetDesp(typeID, OnGetDespDone, widget);
    }

    public static void AddTag(UIWidget widget, InterItemDef itemDef) {
        if (!widget)
            return;
        UISprite tag = GetTag(widget);
        EquipUtil.SetEquipTag(tag, itemDef);
    }

    public static void ClearTag(UIWidget widget) {
        if (!widget)
            return;
        // Creates the tag first if the widget has none, then hides it.
        UISprite tag = GetTag(widget);
        tag.gameObject.SetActive(false);
    }

    private static void OnGetDespDone(InterItemDef itemDef, object param) {
        UIWidget widget = (UIWidget)param;
        // Skips a widget destroyed before the callback runs, since Unity's bool check is false for
        // destroyed objects.
        if (!widget) {
            return;
        }
        AddTag(widget, itemDef);
    }

    private static UISprite GetTag(UIWidget widget) {
        foreach (Transform transform in widget.transform) {
            if (transform && transform.name.Equals(SPRITE_TAG_NAME)) {
                return transform.GetComponent<UISprite>();
            }
        }
        GameObject go = NewGameObject(widget);
        AddUISprite(go, widget);
        return go.GetComponent<UISprite>();
    }

    private static GameObject NewGameObject(UIWidget widget) {
        GameObject go = new GameObject {
            transform = {
                parent = widget.transform,
                localScale = Vector3.one
            },
            layer = widget.gameObject.layer,
            name = SPRITE_TAG_NAME
        };
        return go;
    }

    private static void AddUISprite(GameObject obj, UIWidget widget) {
        UISprite sprite = obj.AddComponent<UISprite>();
        sprite.atlas = Global.uiMsgReceive.Res_ItemEffect;
        // One depth above the widget, left-pivoted at (-44, 34); the "new" badge at depth +3 draws
        // over it.
        sprite.depth = widget.depth + 1;
        sprite.pivot = UIWidget.Pivot.Left;
        sprite.transform.localPosition = new Vector3(-44, 34);
    }
}
