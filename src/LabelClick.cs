/*
 * Turns clicks on a URL-tagged label into XmlDataParse.ParseLinkText calls. It either asks the
 * label which URL lies under the last touch, or pulls the first [url=...] value out of the label
 * text.
 */
using UnityEngine;

public class LabelClick : MonoBehaviour
{
    public const string URL_TITLE = "[url=";
    public const string URL_TAIL = "]";

    void UrlLabelClick()
    {
        UILabel oLabel = GetComponent<UILabel>();
        string Label = oLabel.GetUrlAtPosition(UICamera.lastWorldPosition);
        XmlDataParse.mInstance.ParseLinkText(Label, string.Empty);
    }

    private void UrlLabelParse(GameObject sender)
    {
        UILabel oLabel = GetComponent<UILabel>();
        string oLabelText = oLabel.text;
        int urlStart=oLabelText.IndexOf(URL_TITLE);
        if (urlStart < 0) return;
        
        // An enclosing NewFunctionNotice is closed only when the text actually contains a link.
        NewFunctionNoticeClose(sender);
        string tmpString = oLabelText.Substring(urlStart);
        int urlEnd = tmpString.IndexOf("]");
        // For "Go [url=abc]here[/url]", the substring starts at "[url=", its first "]" is at index
        // 8, and characters 5 to 7 give "abc".
        string Label = tmpString.Substring(URL_TITLE.Length, urlEnd - URL_TITLE.Length);


        XmlDataParse.mInstance.ParseLinkText(Label, string.Empty);
    }

    private static void NewFunctionNoticeClose(GameObject sender)
    {
        NewFunctionNotice notice = sender.GetComponentInParent<NewFunctionNotice>();
        if (notice)
        {
            notice.Close();
        }
    }
}
