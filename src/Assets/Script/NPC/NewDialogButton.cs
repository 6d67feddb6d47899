/*
 * Dialog button that passes an event link to its handler when clicked. A link set through
 * receiveEvent overrides the link from init until init clears it, and an empty selection falls
 * back to the init link.
 */
using UnityEngine;

public class NewDialogButton : MonoBehaviour
{
	public UILabel Label;

	private DialogEventHandler handler;
	private string event_link = string.Empty;
	private string selected_link = string.Empty;

	public void init(DialogEventHandler handler, string event_link, string text)
	{
		this.handler = handler;
		this.event_link = event_link ?? string.Empty;
		selected_link = string.Empty;
		Label.text = text ?? string.Empty;
	}

	public void receiveEvent(string event_link)
	{
		selected_link = event_link ?? string.Empty;
	}

	public void OnClick()
	{
		if (handler != null)
		{
			handler.handle(string.IsNullOrEmpty(selected_link) ? event_link : selected_link, this);
		}
	}
}
