/*
 * Click handler for an item tip button: plays a sound, then runs any registered callback after
 * flagging the panel ready to close, and closes the panel if it is flagged; SetItemTipPanel must
 * be called before any click.
 */
using UnityEngine;
using InterMsg;
using AFEngine;

public class ItemTipButtonMsg : MonoBehaviour
{
	private ItemTipPanel tipPanel;
	
	public delegate void ClickCallBack();
	private ClickCallBack callBack;

	public void SetItemTipPanel(ItemTipPanel tipPanel)
	{
		this.tipPanel = tipPanel;
	}
	
	public void SetCallBack(ClickCallBack callBack)
	{
		this.callBack = callBack;
	}
	
	void OnClick()
	{
		Global.OpenCloseSound();
		if(callBack != null)
		{
			tipPanel.readyClose = true;
			callBack();
		}
		if(tipPanel.readyClose)
			tipPanel.CloseTip();
	}
}
