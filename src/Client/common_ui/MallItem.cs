/*
 * Displays one shop entry. Init fills in the name, price, currency icon, lock, hot-sell tag and
 * guild or normal layout, and gets the icon texture either directly or later through setItem. Init
 * then looks up the item's quality by name in a shared item table; when the item is not there, it
 * requests it and reruns Init after 0.2 s, up to ten times. Update spins the loading indicator,
 * keeps the limit label in sync and hides the buy button for guild items that have run out. While
 * the entry is enabled, message 13489 reruns RefreshButton to swap between the normal and VIP buy
 * buttons.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using InterMsg;
using AFEngine;

public class MallItem : MonoBehaviour
{
	public UILabel mNameLabel;
	public UILabel mSpriceLabel;
	public UITexture tex;
	public GameObject mHotSellGo;
	public GameObject mLock;
	public GameObject mGuildItem;
	public GameObject left;
	public UILabel mLimitNumLab;
	public UISprite mPriceTypeSP;
	public BackGround bg;
	public PriceDetail pdetail;
	public GameObject mBuyButton;
	public GameObject mVipBuyButton;
	public GameObject mSpriceGo;
	public UISprite mEffectSP;
	public GameObject mLoading;
	
	[HideInInspector]
	public InterGoods Ig;
	[HideInInspector]
	public string Name = string.Empty;
	[HideInInspector]
	public int mLimitNum;
	
	/// <summary>
	/// Retry count for the quality lookup. It is never reset, so an instance makes at most ten
	/// requests.
	/// </summary>
	private int mIndex;
	private int priceType;
	private float mLoadingTime;
	private string EffectColor;
	
	private UIMsgReceive _uiMsgRec;

	void OnEnable()
	{
		// The listener lives only while the entry is enabled and is removed in OnDisable.
		MsgDispatch.AddListener(13489, RefreshButton);
	}
	
	void OnDisable()
	{
		MsgDispatch.RemoveListener(13489, RefreshButton);
	}

	void Start()
	{
		if(_uiMsgRec == null)
		{
			_uiMsgRec = Global.uiMsgReceive;
		}
		
		UIButtonMessage uiBtn = GetComponent<UIButtonMessage>();
		if(uiBtn != null && uiBtn.target != null)
		{
			// Gives every UIButtonMessage on the buy button the same target as this entry's own
			// button, so clicks reach the same receiver.
			UIButtonMessage[] btns = mBuyButton.GetComponents<UIButtonMessage>();
			if(btns.Length > 0)
			{
				foreach(UIButtonMessage btn in btns)
				{
					btn.target = uiBtn.target;
				}
			}
		}
		
		InitEffectSprite();
	}
	
	void Update()
	{
		if(mLoading.activeSelf)
		{
			// Time is measured unscaled, so the spin keeps its pace under time scaling. At 60 fps
			// each frame exceeds 0.01 s, giving 8° per frame.
			mLoadingTime += Time.deltaTime / Time.timeScale;
			if (mLoadingTime >= 0.01f)
			{
				mLoadingTime = 0;
				mLoading.transform.Rotate(new Vector3(0,0,-8));
			}
		}
		
		mLimitNumLab.text = mLimitNum.ToString();
		
        if (mGuildItem.activeSelf && mLimitNum == 0)
        {
            mBuyButton.SetActive(false);
        }
		
		// Applied every frame; EffectColor stays unset until Init finds the quality.
		EquipUtil.AddItemEffect(mEffectSP, EffectColor);
	}
	
	private void InitEffectSprite()
	{
		Vector3 pos = mEffectSP.transform.localPosition;
		pos.y = 55f;
		mEffectSP.transform.localPosition = pos;
		mEffectSP.atlas = _uiMsgRec.Res_ItemEffect;
	}
	
	public string getEffectColor()
	{
		return EffectColor;
	}
	
	void setItem(object retVal, object param)
	{
		byte[] imageData = retVal as byte[];
		// The data is ignored when a texture is already assigned, for example when Init already
		// decoded a direct return from LoadData.
		if (imageData != null && tex.mainTexture == null)
		{
			Texture2D dd = Global.byte2texture(imageData);
			if (dd != null)
			{
				tex.mainTexture = dd;
				mLoading.SetActive(false);
			}
		}
	}

	public void Init(string name, int price, int priceType, string url, bool is_hotsell, bool is_guild, int guild_limitnum = 0, InterGoods ig = null)
	{
		this.priceType = priceType;
		this.Ig = ig; 
		if(_uiMsgRec == null)
		{
			// Fallback for when Init runs before Start has set the receiver.
			_uiMsgRec = GameObject.Find("UI").GetComponent<UIMsgReceive>();
		}
		if (is_guild)
		{
			mLimitNum = guild_limitnum;
			mLimitNumLab.text = guild_limitnum.ToString();
			Mall.TransformLocalAdd(mSpriceGo.transform, new Vector3(0,0,0));
			// Guild layout: the money icon moves 13 units right, the left background widens to 233
			// and the price font shrinks by one.
			Mall.TransformLocalAdd(pdetail.moneyIcon.transform, new Vector3(13,0,0));
			this.bg.leftBg.width = 233;
			pdetail.label.fontSize--;
		}
		else
		{
			mGuildItem.SetActive(false);
			this.bg.leftBg.width = 189;
			Mall.TransformLocalAdd(left.gameObject.transform, new Vector3(42,0,0));
		}
		if (tex.mainTexture == null)
		{
			mLoading.SetActive(true);
			// When LoadData returns data directly, it is decoded below; otherwise setItem receives
			// it later and hides the loading spinner.
			object imageData = Global.netload.LoadData(url, setItem, null, true);
			
			if (imageData != null)
			{
				Texture2D dd = Global.byte2texture(imageData as byte[]);
				if (dd != null)
				{
					tex.mainTexture = dd;
					mLoading.SetActive(false);
				}
			}
		}
        else
        {
            mLoading.SetActive(false);
        }

		if (is_hotsell)
		{
			mHotSellGo.SetActive(true);
		}
		else
		{
			mHotSellGo.SetActive(false);
		}

        Name = name;
        mNameLabel.text = Name.Replace(".", string.Empty);
		// Code 0 or 1 shows the guild sprite for guild items and a currency sprite otherwise, with
		// no lock. Codes 2 and 3 show the lock. Any other code leaves the sprite unchanged.
		if (Mall.HandlePriceType(priceType,1) == 1)
		{
			if (is_guild)
			{
				mPriceTypeSP.spriteName = "gongxiandu";
				mLock.SetActive(false);
			}
			else
			{
				mPriceTypeSP.spriteName = "yuanbao";
                mLock.SetActive(false);
			}
		}
		else if (Mall.HandlePriceType(priceType,1) == 2)
		{
			mPriceTypeSP.spriteName = "yuanbao";
            mLock.SetActive(true);
		}
		else if (Mall.HandlePriceType(priceType,1) == 0)
		{
            if (is_guild)
            {
                mPriceTypeSP.spriteName = "gongxiandu";
                mLock.SetActive(false);
            }
            else
            {
                mPriceTypeSP.spriteName = "jinbi";
                mLock.SetActive(false);
            }
		}
		else if (Mall.HandlePriceType(priceType,1) == 3)
		{
			mPriceTypeSP.spriteName = "jinbi";
            mLock.SetActive(true);
		}
        RefreshButton();
        
		mPriceTypeSP.MakePixelPerfect();
		mSpriceLabel.text = price.ToString();
		
		int quality = 0;
		bool find = false;
		// Scans the shared table under its lock. The first entry whose name matches wins, and
		// quality stays 0 when none matches.
		lock (Global.mInterClient.mItemDesp2)
			foreach (InterItemDef item in Global.mInterClient.mItemDesp2.Values)
			{
				if (item.mName == name)
				{
					quality = item.mQuality;
					find = true;
					break;
				}
			}
		// Item not known yet: it is requested from the server and Init runs again 0.2 s later.
		// After ten tries the else branch runs with quality 0.
		if (!find && mIndex < 10)
		{
			mIndex++;
			Global.mInterClient.GetItemDesp(0, name);
			StopCoroutine("UpdateData");
			StartCoroutine(UpdateData(name,price,priceType,url,is_hotsell,is_guild,guild_limitnum));
		}
		else
		{
			EffectColor = EquipUtil.GetEffectColor(quality);
			// The quality indexes the colour table directly.
			mNameLabel.color = MountAndWing.colors[quality];
            if (is_guild && mLimitNum == 0)
            {
                mBuyButton.SetActive(false);
            }
		}
	}
	
	IEnumerator UpdateData(string name,int sprice,int sprice_type,string url,bool is_hotsell,bool is_guild,int guild_limitnum = 0)
	{
		yield return new WaitForSeconds(0.2f);
		Init(name,sprice,sprice_type,url, is_hotsell,is_guild,guild_limitnum);
	}

	private void RefreshButton(object param = null)
	{
		// VIP goods show the VIP buy button until VIP time is positive.
		if(IsVipGoods(priceType) && VIP.VIPTIME <= 0)
		{
			mVipBuyButton.SetActive(true);
			mBuyButton.SetActive(false);
		}
		else
		{
			mVipBuyButton.SetActive(false);
			mBuyButton.SetActive(true);
		}
	}

	public void deleteTexture()
	{
		// Destroys the loaded texture and the UITexture component itself, leaving tex null.
		if (tex.material != null)
			Destroy(tex.material.mainTexture);
		tex.material = null;
		Destroy(tex);
		tex = null;
	}
	
	public void Playsound()
	{
		Global.OpenCloseSound();
	}

	public void VipBuyClick()
	{
		ConfirmWindowParam msg = new ConfirmWindowParam();
		msg.text = string.Format("是否花费[00ff00]{0}[-]元购买VIP",68);
		msg.clickbutton = OnBuyVip;
		MsgDispatch.SendMsg(32879, msg, false);
	}

	private void OnBuyVip(bool result)
	{
		// Nothing happens unless the player confirmed.
		if(result == false)
			return;

		// With at least 120 VCoin the VIP purchase is requested; otherwise the recharge window
		// opens and an alert is shown.
		if (Global.mInterClient.mMainCharacter.mVCoin >=120)
            Global.mInterClient.ReqToBuyVip(0);
	    else
	    {
	        AFUIManager.GetInstance().Open("afmenu",
                new FullShieldWindowMsg("开服活动",null,"充值"), null);
	        Global.Alert("元宝不足，请前往充值");
	    }
	}

	public bool IsVipGoods(int priceType)
	{
		// Flag code 5 from the price type marks VIP goods.
		return Mall.HandlePriceType(priceType,5) == 1;
	}

    public void ChangeItemTransformForNPCShop()
    {
        ChangeBgForNPCShop();

        Mall.TransformLocalAdd(left.transform,new Vector3(0,0,0));
        Mall.TransformLocalAdd(mBuyButton.transform,new Vector3(0,0,0));
    }

    private void ChangeBgForNPCShop()
    {
        // Both background halves get width 218, and the right half moves one unit left.
        bg.leftBg.width = 218;
        bg.rightBg.width = 218;

        Vector3 rightPos = bg.rightBg.transform.localPosition;
        bg.rightBg.transform.localPosition = new Vector3(rightPos.x - 1,rightPos.y,rightPos.z);
    }

}
