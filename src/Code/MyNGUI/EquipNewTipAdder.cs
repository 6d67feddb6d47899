/*
 * Attaches a "new" badge sprite to an item widget and lets EquipUtil decide what it shows for a
 * given item. The badge is a child found by name, so repeated calls, such as EquipSpr's per-frame
 * ones, reuse one child instead of adding more.
 */
using InterMsg;
using UnityEngine;

public class EquipNewTipAdder : MonoBehaviour {
    private static string SPRITE_NEW_TIP_NAME = "SpriteNewTip(Clone)";

    public static void AddTag(UIWidget widget, InterItem it) {
        if (!widget)
            return;
        UISprite tag = GetNewTip(widget);
        EquipUtil.SetEquipNewTip(tag, it);
    }

    public static void ClearTag(UIWidget widget) {
        if (!widget)
            return;
        // Clearing a widget that never had a badge creates one first and then hides it.
        UISprite tag = GetNewTip(widget);
        tag.gameObject.SetActive(false);
    }

    private static UISprite GetNewTip(UIWidget widget) {
        foreach (Transform transform in widget.transform) {
            if (transform && transform.name.Equals(SPRITE_NEW_TIP_NAME)) {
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
            name = SPRITE_NEW_TIP_NAME 
        };
        return go;
    }

    private static void AddUISprite(GameObject obj, UIWidget widget) {
        UISprite sprite = obj.AddComponent<UISprite>();
        sprite.atlas = Global.uiMsgReceive.Res_ItemEffect;
        // Drawn three depths above the widget, left-pivoted at (-48, -20) from the widget's
        // origin.
        sprite.depth = widget.depth + 3;
        sprite.pivot = UIWidget.Pivot.Left;
        sprite.transform.localPosition = new Vector3(-48, -20);
    }
}
