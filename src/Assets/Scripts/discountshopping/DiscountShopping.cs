/*
 * Shows a panel of discounted rewards. Start shows a loading indicator and sends a request. The
 * reply comes back as an NPC-talk message that OnNpcTalkWindow routes by window id and talk id.
 * For window 64, talk 0 goes to showItems, which hides the indicator and builds eleven reward
 * items, and talk 1 opens another menu window. Buy sends a second request and closes the panel;
 * Close plays a sound and closes it.
 */
using System.Collections.Generic;
using UnityEngine;

public class DiscountShopping : MonoBehaviour {

	const float WIDTH = 82f;
	const float SECONDE_LINE_Y = -98;
	const int NPC_TALK_MSG = 13314;
	public Transform mContent;
	public RewardItem mDiscountShopingItem;
	public Transform mItemPanel;
	public Transform mHeiDi;

	void Awake()
	{
		// Paired with the removal in OnDestroy so that a destroyed panel stops getting talk
		// messages from the shared dispatcher.
		AFEngine.MsgDispatch.AddListener(NPC_TALK_MSG, OnNpcTalkWindow);
	}
	void OnDestroy()
	{
		AFEngine.MsgDispatch.RemoveListener(NPC_TALK_MSG, OnNpcTalkWindow);
	}
  
    void OnNpcTalkWindow(object param)
    {
        // The payload must be a dictionary holding windowid, talkid and msg; a missing key or a
        // value of another type throws here.
        Dictionary<object, object> dic = (Dictionary<object, object>)param;
        int wid = (int)dic["windowid"];
        int talkid = (int)dic["talkid"];
        string msg = (string)dic["msg"];
        msg =  msg.Split(new char[] { '?' }, System.StringSplitOptions.RemoveEmptyEntries)[0];
		switch(wid)
        {
			case 64:
				switch (talkid)
				{
					case 0://活动信息
					showItems(dic);
					break;
					case 1:
					AFUIManager.GetInstance().Open("afmenu",new FullShieldWindowMsg("开服活动",null, "充值"), null);
					break;
				}
				break;
        }
    }

    private UIMsgReceive _uiMsgRec;

	void Start()
	{
		mContent.localPosition = new Vector3(-57.58f, -17.16f,0);
		mHeiDi.localScale = new Vector3 (Screen.width * 2,Screen.height* 2,1f);

		// Cached here because showItems hides the same loading indicator once the reply arrives.
		_uiMsgRec = Global.mUIReceive.GetComponent<UIMsgReceive>();
		_uiMsgRec.JiaZai.SetActive (true);
		Global.mInterClient.IconTalk ("LowPriceGift",string.Empty,"100");
	}

	public void showItems(Dictionary<object, object> windowparam){
		_uiMsgRec.JiaZai.SetActive (false);
		string msg = (string)windowparam["msg"];
		string[] data = msg.Split(new char[] { '?' }, System.StringSplitOptions.RemoveEmptyEntries);
		string[] allitems = data[0].Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);

		// Items 0 to 5 form the first row and items 6 to 10 the second row, spaced 82 units apart;
		// for example, item 8 goes to (2 × 82, -98) = (164, -98).
		for (int i=0; i<11; i++) {			
			RewardItem item = (RewardItem)Object.Instantiate(mDiscountShopingItem);
			
			item.gameObject.transform.parent = mItemPanel;
			if (i < 6) {
				item.gameObject.transform.localPosition = new Vector3(i * WIDTH, 0, 0);
			} else {
				item.gameObject.transform.localPosition = new Vector3((i - 6) * WIDTH, SECONDE_LINE_Y, 0);
			}
			item.gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 1);
			
			
			// Only the first '?' section is used, split on '_'. Its first token is skipped, so the
			// message needs at least twelve tokens or this index goes out of range.
			int id =int.Parse(allitems[i+1]);
			
			item.AutoSetData(id,"1");
		}
	}

	public void Buy(){
		Global.UIOpenSound ();
		Global.mInterClient.IconTalk ("LowPriceGift",string.Empty,"101");
		ClosePanel ();
	}

	public void Close()
	{

		Global.OpenCloseSound();
		ClosePanel ();
	}

	void ClosePanel()
	{
		AFUIManager.GetInstance().Close ("discountshopping");
	}


}
