/// <summary>
/// 传送界面控制器。
/// </summary>

using System;
using UnityEngine;

public class TransferController : CustomBehavior
{
	private XmlDataParse _xmlDataParse;
	/// <summary>
	/// Stays -1 until Init supplies 0 or 1. Any other value logs an error and builds a link with no
	/// prefix.
	/// </summary>
	private int mState = -1;
	
	void Start()
	{
		_xmlDataParse = GameObject.Find("Game").GetComponent<XmlDataParse>();
		
	}
    public override void Init(object param)
	{
	    mState = (int)param;
	}
	
	/// <summary>
	/// 响应传送按钮
	/// </summary>
	/// <param name="sender"></param>
	public void ClickToFly(GameObject sender)
	{
		if(sender != null)
		{
            Global.OpenCloseSound();
			// The part after the first '_' in the button's name is the destination. For example,
			// "btn_12" in state 0 gives "event:talk_12".
			string[] _arr = sender.name.Split(new char[]{'_'});
			if(_arr.Length>1)
			{
			    string _link = "event:";
				switch(mState)
				{
				case 0:
				    _link += "talk_";
					break;
				case 1:
					_link += "itemtalk_";
					break;
				default:
					Debug.Log("mTransferStateError!!!");
					break;
				}
				_link += _arr[1];
				if(sender.transform.parent!=null && sender.transform.parent.parent!=null)
				{
				    Transform _p = sender.transform.parent.parent;
					// The fly effect is skipped for buttons whose grandparent is named "3_FB".
					if(_p!=null && _p.name != "3_FB")
					{
				        _xmlDataParse.PlayFlyEffect();
					}
				}
			    _xmlDataParse.ParseLinkText(_link, string.Empty, false, 0, false);
                Close();
			}
		}
	}
	
	/// <summary>
	/// 关闭自己
	/// </summary>
	private void Close()
	{
		AFUIManager.GetInstance().Close("afmenu");
	}
}
