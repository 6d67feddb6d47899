/*
 * Runs a quick-buy window for one item type. SetID parses the type ID, sends an ItemParam (parent
 * ItemTran) as message 32798, requests a shop list and starts SetName, which polls until the item
 * description arrives. When message 32924 brings the goods, SetData takes the matching good's
 * price, price type and limit. The typed field, the slider and the step buttons keep TotalNum
 * between 1 and BuyLimitCount, and they keep the count, the slider and the total price in step.
 * Buy_Click sends the purchase and closes the window.
 */
using UnityEngine;
using System.Collections;
using InterMsg;
using System.Collections.Generic;
using AFEngine;

public class BuyPlugs : MonoBehaviour {

	public int mType_ID;
	public int mGood_ID;
	public Transform ItemTran;
	public UILabel mNameLabel;
	public UILabel mPriceLabel;
	public UILabel mTotalPriceLabel;
	public UILabel TipsLabel;
	public UIInput CountInput;
	public UISlider mSlider;
    public UISprite mPriceTypeSprite;
	public GameObject LockSuo;
	
	private uint ShopID;
	/// <summary>
	/// This is the upper bound for TotalNum. SetData replaces it with the matching good's number.
	/// </summary>
	private int BuyLimitCount = 99;
	private int mPrice;
	private int mPriceType=2;
	private int mPos;
	private int TotalNum = 1;
	List<InterGoods> GoodArr=new List<InterGoods>();
	
	/// <summary>
	/// It is static, so the last bought type ID can still be read after this window is destroyed.
	/// </summary>
	public static int BuyItemID=0;
	private void Awake()
	{
		// The listener is added in Awake and removed in OnDestroy, so a destroyed window gets no
		// more shop lists.
		MsgDispatch.AddListener(32924, SetData);
	}
	
	private void OnDestroy()
	{
		MsgDispatch.RemoveListener(32924, SetData);
	}
	
	private void OnNpcTalkWindow(object param)
	{
		// The dictionary must hold windowid, talkid and msg, or the lookups and casts throw. Only
		// an item talk in the shop window reaches SetID.
		Dictionary<object, object> paramList = (Dictionary<object, object>)param;
		int windowId = (int)paramList["windowid"];
		int talkId = (int)paramList["talkid"];
		string msg = (string)paramList["msg"];
		switch(talkId)
		{
		case (int)AFEngine.TalkItem.ItemId:
			if (windowId == (int )Global.NpcWindowId.shop)
			{
				SetID(msg);
			}
			break;
		}
   }

	void Update()
	{
		// This runs only while the field has focus. An empty field, or one showing only "|",
		// becomes 1. Text that fails to parse sets TotalNum to 0, and the clamp raises it to 1.
		// With a limit of 99, typing 250 leaves 99 and sets the slider to 1.0.
		if (CountInput.isSelected) {
			if (CountInput.label.text == string.Empty || CountInput.label.text == "|")
			{
				CountInput.label.text = "1";
			}
			int.TryParse(CountInput.label.text, out TotalNum);
			
			if (TotalNum > BuyLimitCount)
			{
				TotalNum = BuyLimitCount;
			}else if(TotalNum < 1) {
				TotalNum = 1;
			}
			CountInput.label.text = TotalNum + "";
			if (BuyLimitCount == 0) {
				mSlider.value = 0;
			}else {
				mSlider.value = (float)TotalNum / (float)BuyLimitCount;
			}
			mTotalPriceLabel.text = (mPrice * TotalNum) + "";
		}
	}
	
	public void SetID(string msg)
	{
		// The type ID is the text before the first '?' and then before the first ','. For example,
		// "1234,5?x" gives 1234, and a non-number gives 0.
		msg = msg.Split(new char[] { '?' })[0];
		int.TryParse(msg.Split(new char[] { ',' })[0], out mType_ID);
		ItemParam itemParam = new ItemParam();
		itemParam.mParent = ItemTran;
		itemParam.mTypeID = mType_ID;
		MsgDispatch.SendMsg(32798, itemParam);
		Global.mInterClient.VcoinShopList(20,0);
		StartCoroutine(SetName());
	}
	
	public void SetData(object msg)
	{
		Dictionary<object, object> param = (Dictionary<object, object>)msg;
		if(param!=null)
		{
		// The cast needs srcid to be boxed as a uint.
		ShopID=(uint)param["srcid"];
		GoodArr=(List<InterGoods>)param["data"];
		// The first good with a matching type_id is used, and the count resets to 1. If no good
		// matches, or param is null, an alert is shown and the window closes.
		foreach(var good in GoodArr)
		{
			if(good.type_id==mType_ID)
			{
				mPriceType=good.price_type;
				SetPriceType();
				mGood_ID=good.good_id;
				mPrice=good.price;
				BuyLimitCount=good.number;
				mPriceLabel.text=mPrice.ToString();
				mPos=good.pos;
				mSlider.value=0;
				TotalNum = 1;
	            CountInput.label.text=TotalNum.ToString();
				mTotalPriceLabel.text=(mPrice*TotalNum).ToString();
				return;
			}
		}
		}
		Global.Alert("快捷购买列表没有物品"+mType_ID+",请联系管理员!");
		Close_Click();
	}
	
	private IEnumerator SetName(float waittime = 0)
	{
		yield return new WaitForSeconds(waittime);
		// If the description is missing, SetName requests it and starts itself again 0.5 s later.
		// This repeats until the entry appears.
		lock(Global.mInterClient.mItemDesp2)
		{
		
		   if (!Global.mInterClient.mItemDesp2.ContainsKey(mType_ID))
		   {
			 Global.mInterClient.GetItemDesp(mType_ID, string.Empty);
		    	
			 StartCoroutine(SetName(0.5f));
		   }
		   else
		    {
		    	mNameLabel.text = Global.mInterClient.mItemDesp2[mType_ID].mName;
			    TipsLabel.text=Global.mInterClient.mItemDesp2[mType_ID].mName+"不足,在此可直接购买";
			// The name colour follows quality. For example, itemQuality_lanse gives RGB (0, 0.694,
			// 1), because 177/255 is about 0.694.
			switch (Global.mInterClient.mItemDesp2[mType_ID].mQuality)
			{
		    case (int)Global.itemQuality.itemQuality_lanse:
		    	mNameLabel.color = new Color( 0,177.0f/255.0f,1,1);
			    break;
			case (int)Global.itemQuality.itemQuality_zise:
				mNameLabel.color = new Color( 192.0f/255.0f,0,1,1);
				break;
		    case (int)Global.itemQuality.itemQuality_huangse:
		    	mNameLabel.color = new Color( 1,250.0f/255.0f,0,1);
			    break;
			case (int)Global.itemQuality.itemQuality_cheng:
				mNameLabel.color = new Color( 1,132.0f/255.0f,0,1);
				break;
		    case (int)Global.itemQuality.itemQuality_hong:
			mNameLabel.color = new Color( 1,0,0,1);
			    break;
			default:
			mNameLabel.color = Color.white;
				break;
			}
		    }
		}
	}
	
	public void OnSliderChange()
	{
		// The truncated value is raised by one only when the fraction is above 0.9. With a limit
		// of 10, a slider at 0.595 gives 5.95, which becomes 6, and the slider then snaps to 0.6.
		// A value of 5.7 stays 5.
		float sliderNum=mSlider.value*BuyLimitCount;
		TotalNum =(int) (mSlider.value * BuyLimitCount);
		if((sliderNum-TotalNum)>0.9f)
		{
			TotalNum++;
		}
        if (TotalNum < 1)
		{
			TotalNum = 1;
		}else if (TotalNum > BuyLimitCount)
		{
			TotalNum = BuyLimitCount;
		}
		if (BuyLimitCount == 0) {
			mSlider.value = 0;
		}else {
			mSlider.value = (float)TotalNum / (float)BuyLimitCount;
		}
		CountInput.label.text = TotalNum + "";
		mTotalPriceLabel.text = (mPrice * TotalNum) + "";
	}
	
	public void Jia_Click()
	{
		// The count stops at BuyLimitCount. The slider and the total are refreshed even when the
		// count does not change.
		if(TotalNum < BuyLimitCount){
		 TotalNum += 1;
		}
		
		if (BuyLimitCount == 0) {
			mSlider.value = 0;
		}else {
			mSlider.value = (float)TotalNum / (float)BuyLimitCount;
		}
		CountInput.label.text = TotalNum + "";
		mTotalPriceLabel.text = (mPrice * TotalNum) + "";
	}
	
	public void Jian_Click()
	{
		if (TotalNum > 1)
		{
			TotalNum -= 1;
		}
		if (BuyLimitCount == 0) {
			mSlider.value = 0;
		}else {
			mSlider.value = (float)TotalNum / (float)BuyLimitCount;
		}
		CountInput.label.text = TotalNum + "";
		mTotalPriceLabel.text = (mPrice * TotalNum) + "";
	}
	
	public void Buy_Click()
	{
		BuyItemID=mType_ID;
		 // The shop, slot and good all come from SetData. The window closes at once, without
		 // waiting for a reply.
		 Global.mInterClient.NpcBuy(ShopID, 20, mPos, mGood_ID, mType_ID, TotalNum);
		Close_Click();
	}

    private void SetPriceType()
    {
		// Only the price type modulo 100 picks the icon. Any other value keeps the earlier sprite
		// and lock state, but the icon is still shown.
		switch (mPriceType%100) { 
			case (int)Global.NpcBuyType.paytype_coin:
				 mPriceTypeSprite.spriteName="jinbi";
				 LockSuo.SetActive(false);
		         break;
			case (int)Global.NpcBuyType.paytype_vcoin:
				 mPriceTypeSprite.spriteName="yuanbao";
				 LockSuo.SetActive(false);
				 break;
			case (int)Global.NpcBuyType.paytype_vcoin_bind:
				 mPriceTypeSprite.spriteName="yuanbao";
				 LockSuo.SetActive(true);
				 break;
			case (int)Global.NpcBuyType.paytype_coin_bind:
				 mPriceTypeSprite.spriteName="jinbi";
				 LockSuo.SetActive(true);
				 break;
		}
		mPriceTypeSprite.gameObject.SetActive(true);
		mPriceTypeSprite.MakePixelPerfect();           
    }
	
	public void Close_Click()
	{
		Destroy(gameObject);
		Resources.UnloadUnusedAssets();
	}

    public void ButtonSound()
    {
        Global.OpenCloseSound();
    }
}
