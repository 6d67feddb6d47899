/*
 * Holds a link string and a label text for a dialog checkbox; the checkbox is resized and shown
 * only when the text is non-empty, and a click passes the link to the NewDialogButton set through
 * GetBtton.
 */
using UnityEngine;

public class DialogCheckBox : MonoBehaviour
{
    public DialogEventHandler handler;
    public GameObject CheckBox;
    public UILabel Label;
    private string event_link;
    private string text;
    private int width;
    private int height;

    public NewDialogButton Button;

    public void init(DialogEventHandler handler, string event_link, int width, int height, string text)
    {
        this.event_link = event_link;
        this.width = width;
        this.height = height;
        this.text = text;
        CheckBoxInit();
    }
    public void GetBtton(NewDialogButton Button)
    {
        this.Button = Button;
    }
    void CheckBoxInit()
    {
        if (!string.IsNullOrEmpty(text))
        {
            Label.text = text;
            UIWidget CheckBoxUIWidget = CheckBox.GetComponent<UIWidget>();
            CheckBoxUIWidget.width = width;
            CheckBoxUIWidget.height = height;
            CheckBox.SetActive(true);
        }

    }
    /// <summary>
    /// Button has to be set through GetBtton before a click, because init does not assign it.
    /// </summary>
    public void OnClick()
    {
        Button.receiveEvent(event_link);
    }
}
