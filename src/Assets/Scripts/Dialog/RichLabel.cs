/*
 * Sets up an NGUI text label for a dialog entry and forwards clicks on it. init stores the layout
 * values and applies them at once, and OnClick passes the stored event link and this component to
 * the handler.
 */
using UnityEngine;

public class DialogLabel : UnityEngine.MonoBehaviour
{
    public UILabel Label;
    private string text;
    private int depth;
    private int width;
    private int height;
    private int align;
    public DialogEventHandler handler;
    private string event_link;
    private const int letftop = 11;
    private int mCollider = 0;

    public void init(string text, int depth, int width, int height, int align, DialogEventHandler handler, string event_link,int collider)
    {
        this.text = text;
        this.depth = depth;
        this.width = width;
        this.height = height;
        this.align = align;
        this.handler = handler;
        this.event_link = event_link;
        this.mCollider = collider;
        LabelInit();
    }

    private void LabelInit()
    {
        // Empty text leaves the label's current text in place.
        if (!string.IsNullOrEmpty(text))
        {
            Label.text = text;
        }
        // Only align value 11 changes the pivot, to top-left; other values keep the label's
        // existing pivot.
        if (align == letftop)
        {
            Label.pivot = UIWidget.Pivot.TopLeft;
        }
        Label.depth = depth;
        Label.width = width;
        Label.height = height;
        Label.gameObject.SetActive(true);
        Label.ResizeCollider();
        // A positive collider flag also enables the BoxCollider on this object and sizes it to the
        // label there.
        if (mCollider > 0)
        {
            UILabel l = this.gameObject.GetComponent<UILabel>();
            BoxCollider bc = this.gameObject.GetComponent<BoxCollider>();
            bc.enabled = true;
            l.ResizeCollider();
        }
    }

    public void OnClick()
    {
        handler.handle(this.event_link, this);
    }
}
