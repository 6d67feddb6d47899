/*
 * Shows a panel that recommends two items, each with a use or buy-and-use button. AFUIInit parses
 * the message, and asynchronous description callbacks then set hasLeft/hasRight from the bag
 * counts. For a missing item they request shop page 20, and the shop list reply fills in its
 * price. Buying records waitForUseID and opens quick-buy, and a later goods-changed message uses
 * that item and closes the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using InterMsg;
using AFEngine;

public class ItemRecommendPanel : AFUI
{
	public UILabel labelTitle;
	public UILabel labelText;
	public UILabel itemNameLeft;
	public UILabel itemNameRight;
	public RewardItem itemLeft;
	public RewardItem itemRight;
	public UILabel labelActionLeft;
	public UILabel labelActionRight;
	public GameObject objCostLeft;
	public GameObject objCostRight;
	public UILabel labelCostLeft;
	public UILabel labelCostRight;
	
	private int itemIDLeft;
	private int itemIDRight;
	private bool guildLeft;
	private bool guildRight;
	
	/// <summary>
	/// -1 means no purchase is pending; otherwise it holds the type id bought through quick-buy,
	/// which waits to be used.
	/// </summary>
	private int waitForUseID = -1;
	private bool hasLeft;
	private bool hasRight;
	
	private bool mHasGuide = false;
	
	public static void HandleParam(Dictionary<object, object> windowparam)
	{
		// Only the text before the first '?' becomes the init parameter, e.g.
		// "T#Txt#101_guide,102_x?more" passes "T#Txt#101_guide,102_x".
		int talkid = (int)windowparam["talkid"];
		string msg = (string)windowparam["msg"];	
		AFUIManager.GetInstance().Open("itemrecommendpanel", Global.SplitString(msg, '?')[0], null);
	}
	
	void Awake()
	{
		// The listeners are added here and removed in OnDestroy, so shop and bag replies reach
		// only a live panel.
		MsgDispatch.AddListener((int)GameMsgs.SSC_SHOPLIST, OnGetPage20Over);
		MsgDispatch.AddListener((int)GameMsgs.SSC_GOODSCHANGED, OnItemChange);
	}
	
	void Start()
	{
		if(guildLeft || guildRight)
		{
			LoadGuide();
		}
	}

	void OnDestroy()
	{
		MsgDispatch.RemoveListener((int)GameMsgs.SSC_SHOPLIST, OnGetPage20Over);
		MsgDispatch.RemoveListener((int)GameMsgs.SSC_GOODSCHANGED, OnItemChange);
		CloseGuide();
	}
	
	void OnItemChange(object param)
	{
		// Goods changes are ignored unless a purchase is pending. The payload's contents are never
		// read, only its type.
		if(waitForUseID == -1)
		{
			return;
		}
		
		if(param == null)
		{
			return;
		}
		
		Dictionary<string, int> dict = param as Dictionary<string, int>;
		if(dict == null)
		{
			return;
		}
		
		// The panel closes only if the awaited item is found in the bag; otherwise it keeps
		// waiting for the next change.
		if(TryUseItem(waitForUseID))
		{
			AFUIManager.GetInstance().Close("itemrecommendpanel");
		}
	}
	
	void OnGetPage20Over(object param)
	{
		Dictionary<object, object> cache = (Dictionary<object, object>)param;
		if(cache == null)
		{
			return;
		}
		List<InterGoods> goods = (List<InterGoods>)cache["data"];
		
		// Prices are shown only for items the player lacks; an id that is absent from the list
		// shows 0.
		if(!hasLeft)
		{
			int priceLeft = GetPrice(goods, itemIDLeft);
			labelCostLeft.text = priceLeft.ToString();
			objCostLeft.SetActive(true);
		}
		
		if(!hasRight)
		{
			int priceRight = GetPrice(goods, itemIDRight);
			labelCostRight.text = priceRight.ToString();
			objCostRight.SetActive(true);
		}
	}
	
	int GetPrice(List<InterGoods> goods, int typeID)
	{
		// Linear scan that returns the first matching price.
		foreach(InterGoods item in goods)
		{
			if(item.type_id == typeID)
			{
				return item.price;
			}
		}
		return 0;
	}
	
	public override void AFUIInit(object param)
	{
		string msg = (string)param;
		// Example: "Title#Text#101_guide,102_none" gives left id 101 with a guide and right id 102
		// without one. Every entry needs both '_' parts, or the indexing throws.
		string[] strs = Global.SplitString(msg, '#');
		labelTitle.text = strs[0];
		labelText.text = strs[1];
		
		string[] split = Global.SplitString(strs[2], ',');
		itemIDLeft = int.Parse(Global.SplitString(split[0], '_')[0]);
		guildLeft = Global.SplitString(split[0], '_')[1].Equals("guide");
		itemIDRight = int.Parse(Global.SplitString(split[1], '_')[0]);
		guildRight = Global.SplitString(split[1], '_')[1].Equals("guide");
		
		EquipUtil.GetDesp(itemIDLeft, OnGetLeftDesp, null);		
		EquipUtil.GetDesp(itemIDRight, OnGetRightDesp, null);
	}
	
	void OnGetLeftDesp(InterItemDef itemDef, object param)
	{
		itemNameLeft.text = itemDef.mName;
		// A count above zero offers direct use; zero offers buy-and-use and asks for shop page 20
		// so its price can be filled in.
		int number = ItemUtil.CountItemNumber(itemDef.mTypeID);
		itemLeft.AutoSetData(itemDef.mTypeID, number.ToString());
		if(number > 0)
		{
			labelActionLeft.text = "使用";
			hasLeft = true;
		}
		else
		{
			labelActionLeft.text = "购买并使用";
			hasLeft = false;
			Global.mInterClient.VcoinShopList(20, 0);
		}
	}
	
	void OnGetRightDesp(InterItemDef itemDef, object param)
	{
		itemNameRight.text = itemDef.mName;
		int number = ItemUtil.CountItemNumber(itemDef.mTypeID);
		itemRight.AutoSetData(itemDef.mTypeID, number.ToString());
		if(number > 0)
		{
			labelActionRight.text = "使用";
			hasRight = true;
		}
		else
		{
			labelActionRight.text = "购买并使用";
			hasRight = false;
			Global.mInterClient.VcoinShopList(20, 0);
		}
	}
	
	public void OnClose()
	{
		AFUIManager.GetInstance().Close("itemrecommendpanel");
	}
	
	public void OnLeftAction()
	{
		// Owned items are used at once. Otherwise the id is remembered and quick-buy opens, while
		// this panel stays open.
		if(hasLeft)
		{
			TryUseItem(itemIDLeft);
			AFUIManager.GetInstance().Close("itemrecommendpanel");
		}
		else
		{
			waitForUseID = itemIDLeft;
			ShowQuickBuy(waitForUseID);
		}
	}
	
	public void OnRightAction()
	{
		if(hasRight)
		{
			TryUseItem(itemIDRight);
			AFUIManager.GetInstance().Close("itemrecommendpanel");
		}
		else
		{
			waitForUseID = itemIDRight;
			ShowQuickBuy(waitForUseID);
		}
	}
	
	void ShowQuickBuy(int itemID)
	{
		Dictionary<object, object> param = new Dictionary<object, object>();
		param.Add("windowid", (int)AFUIManagerEnum.AFUI_SHOP_QUICK_BUY);
		param.Add("talkid", 0);
		// Built in the same talkid/msg shape that HandleParam-style handlers read.
		param.Add("msg", itemID + ",1?||ItemRecommendPanel.cs");
		MsgDispatch.SendMsg((int)GameMsgs.CSC_SHOWUIPANEL, param, false);
	}
	
	bool TryUseItem(int typeID)
	{
		if(Global.mInterClient != null && Global.mInterClient.mMainCharacter != null)
		{
			lock(Global.mInterClient.mMainCharacter.mItems)
			{
				// Scans bag slots 0 to 48 in order while holding the lock on the item map. It uses
				// one unit from the first slot whose type matches, and returns false if there is
				// no client, no character or no match.
				for(int i = 0; i < 49; ++i)
				{
					if(Global.mInterClient.mMainCharacter.mItems.ContainsKey(i))
					{
						InterItem item = (InterItem)Global.mInterClient.mMainCharacter.mItems[i];
						if(item.mTypeID == typeID)
						{
							Global.mInterClient.BagUseItem(item.mPosition, item.mTypeID, 1);
							return true;
						}
					}
				}
			}
		}
		return false;
	}
	
	void LoadGuide()
	{
		// Marks that this panel showed a guide, so CloseGuide only closes a guide this panel
		// opened.
		mHasGuide = true;
		if(GuideTip.Instance == null)
        {
            InitGuide();
        }
		
		// Only one guide is shown, and the left one wins when both are flagged. The guide calls
		// OnLeftAction/OnRightAction by name, so renaming them breaks it.
		if(guildLeft)
		{
			GuideTip.Instance.ShowGuide(labelActionLeft.transform, "yuan", 200, 200, 2, gameObject, "OnLeftAction", null, "点击选择", 14, 0, true);
		}
		else if(guildRight)
		{
			GuideTip.Instance.ShowGuide(labelActionRight.transform, "yuan", 200, 200, 2, gameObject, "OnRightAction", null, "点击选择", 14, 0, true);
		}
	}
	
	void InitGuide()
	{
		GameObject guide = Resources.Load("GuideTips/GuideTips", typeof(GameObject)) as GameObject;
        GameObject guideObj = (GameObject)GameObject.Instantiate(guide);
		guideObj.transform.parent = AfWindowMgr.Instance.transform;
        // The prefab is parented under the window manager and scaled by the UI camera's
        // orthographic size.
        TransformUtil.SetScale(guideObj.transform, UICamera.mainCamera.orthographicSize);
		guideObj.transform.localPosition = Vector3.zero;
	}
	
	void CloseGuide()
	{
		if(mHasGuide)
		{
			mHasGuide = false;
			if(GuideTip.Instance != null)
			{
				GuideTip.Instance.CloseGuide(false);
			}
		}
	}
}
