/*
 * Drives one equipment slot in the UI. It loads an item's icon asynchronously, animates a loading
 * spinner and a selection shine, shows quality and upgrade markers, and opens the item tip when
 * clicked. SetEquipInfo stores the item or type id and calls LoadIcon, which shows the spinner and
 * asks EquipUtil.GetDesp for the item definition. The definition callback builds an icon URL and
 * starts a network load, and LoadDone turns the bytes into a texture, hides the spinner and sets
 * the quality colour. Update reapplies the quality effect and the equipped marker every frame, and
 * Init returns the slot to its empty look.
 */
using System;
using System.Collections.Generic;

using System.IO.Compression;
using	InterMsg;
using UnityEngine;
using AFEngine;
public class EquipItem : MonoBehaviour
{
	
	public event Action<EquipItem> clickHandler;
	
	public EquipGemBar equipGemBar;
	
	public GameObject shine;
	
	public GameObject loading;
	
	public GameObject quality;
	
	public GameObject icon;
	
	public GameObject characterTip;
	
	public UILabel upgradeCount;
	
	/// <summary>
	/// Stays true until LoadIcon runs. While it is true, a click only raises clickHandler and opens
	/// no tip.
	/// </summary>
	private bool isEmpty = true;
	
	private float loadingTime = 0;
	
	private int shineIndex = 0;
	
	private float shineTime = 0;
	
	private int typeId = 0;
	
	private string EffectColor = string.Empty;
	
	/// <summary>
	/// Set by ShowXiexia. When true, a click adds a button to the item tip that undresses the item.
	/// </summary>
	private bool xiexia = false;
	
	/// <summary>
	/// Target id passed to the tip panel and the gem bar. It stays -1 until SetEquipInfo(item,
	/// targetID) sets it.
	/// </summary>
	private int targetID = -1;
	public InterMsg.InterItem interItem;
	
	public GameObject spriteX;
	
	private int mTypeId;
	
	public void Init ()
	{
		loading.SetActive (false);
		quality.SetActive (false);
		EffectColor = string.Empty;
		shine.SetActive (false);
		icon.SetActive (false);
		isEmpty = true;
		if (characterTip != null) {
			characterTip.SetActive (true);
		}
		if (upgradeCount != null) {
			upgradeCount.text = string.Empty;
		}
		
	}
	
	public void ShowXiexia ()
	{
		xiexia = true;
	}
	
	void Update ()
	{
		if (loading.activeSelf) {
			loadingTime += Time.deltaTime;
			// Rotates 8 degrees clockwise at most once per frame, after 0.01 s has built up, so
			// the spin speed follows the frame rate.
			if (loadingTime >= 0.01f) {
				loadingTime = 0f;
				loading.transform.Rotate (new Vector3 (0f, 0f, -8f));
			}
		}
		if (shine.activeSelf) {
			// Dividing by timeScale keeps the shine at real-time speed when the game is slowed or
			// sped up. For example, at timeScale 0.5 a 0.1 s frame counts as 0.2 s.
			shineTime += Time.deltaTime / Time.timeScale;
			if (shineTime >= 0.2f) {
				shineTime = 0f;
				shineIndex++;
				// The index cycles from 1 to 4, so the sprite name steps through "0001" to "0004",
				// one step every 0.2 s.
				if (shineIndex > 4) {
					shineIndex = 1;
				}
				shine.GetComponent<UISprite> ().spriteName = "000" + shineIndex;
			}
		}

		StartItemEffect ();
		
		EquipUtil.SetSpriteXActive (spriteX, interItem);
	}
	
	public void SetQuality (int quality)
	{
		this.quality.SetActive (true);
		EffectColor = EquipUtil.GetEffectColor (quality);
		// If this quality has no colour, the quality frame is hidden again.
		if (EffectColor.Equals (string.Empty)) {
			this.quality.SetActive (false);
		}
	}
	
	public void ClickHandler ()
	{
		if (this.clickHandler != null) {
			this.clickHandler (this);
		}
		
		if (!isEmpty) {
			shine.SetActive (true);
			if (interItem != null) {
				ItemTipPanel.Instance.Init (interItem, 0, string.Empty, false, true, targetID);
				
			} else {
				ItemTipPanel.Instance.Init (null, typeId, string.Empty, false, true, targetID);
				
			}
			// The tip panel keeps the shine object as its target tip.
			ItemTipPanel.Instance.mTargetTip = shine;
			if (xiexia) {
				Dictionary<string, ItemTipButtonMsg.ClickCallBack> dict = new Dictionary<string, ItemTipButtonMsg.ClickCallBack> ();
				dict.Add ("ResurrectionButton", Xiexiahandler);
				ItemTipPanel.Instance.InitButton (dict);
			}
		}
		
	}
	
	private void Xiexiahandler ()
	{
		if (interItem != null)
			Global.mInterClient.UndressItem (interItem.mPosition);
	}
	
	 
	
	private void ClearData ()
	{
		interItem = null;
		icon.GetComponent<UITexture> ().mainTexture = null;
		if (upgradeCount != null)
			upgradeCount.text = string.Empty;
		isEmpty = true;
		EffectColor = string.Empty;
	}
	
	 
	
	public void StartShine ()
	{
		
	}
	
	 
	
	public void StopShine ()
	{
		
	}
	
	public void SetEquipInfo (InterMsg.InterItem it, int targetID)
	{
		this.targetID = targetID;
		if (equipGemBar != null) {
			equipGemBar.SetTargetID (targetID);
		}
		SetEquipInfo (it);
	}
	
	public void SetEquipInfo (InterMsg.InterItem it)
	{
		// mTypeId is stored before loading so LoadDone can look up the quality for this item type.
		mTypeId = it.mTypeID;
		LoadIcon (it.mTypeID);
		interItem = it;
		LoadUpgradeCount ();
	}
	
	private void LoadUpgradeCount ()
	{
		if (upgradeCount == null) {
			return;
		}
		int upgradeCountNum = interItem.mUpgradeCount;
		if (upgradeCountNum == 0) {
			upgradeCount.text = string.Empty;
			return;
		}
		// An upgrade level of 3 shows as "+3", and a level of zero shows nothing.
		upgradeCount.text = "+" + upgradeCountNum.ToString ();
	}
	
	public void SetEquipInfo (int mTypeId)
	{
		this.mTypeId = mTypeId;
		LoadIcon (mTypeId);
	}
	
	public void LoadIcon (int iconId)
	{
		
		isEmpty = false;
		loading.SetActive (true);
		if (characterTip != null) {
			characterTip.SetActive (false);
		}
		StartAsyncLoad (iconId);
	}
	
	public void HideLoading ()
	{
		
		loading.gameObject.SetActive (false);
	}
	
	 
	
	void LoadDone (System.Object retVal, System.Object param)
	{
		byte[] bytes = retVal as byte[];
		
		Texture2D texIcon = Global.byte2texture (bytes);
		
		icon.SetActive (true);
		icon.GetComponent<UITexture> ().mainTexture = texIcon;
		loading.SetActive (false);
		
		// Quality is applied only when the type id is found in the client's item description
		// table.
		if (Global.mInterClient.mItemDesp2.ContainsKey (mTypeId)) {
			SetQuality (Global.mInterClient.mItemDesp2[mTypeId].mQuality);
		}
	}
	
	 
	
	private void StartAsyncLoad (int iconID)
	{
		typeId = iconID;
		EquipUtil.GetDesp (iconID, OnGetDespCallback, null);
	}
	
	private void OnGetDespCallback (InterMsg.InterItemDef itemDef, System.Object param)
	{
		string iconName = ToolsID2String.tran (itemDef.mIconID);
		string mIconUrl = "data/i" + "/" + iconName + ".png";
		// The icon URL is built from the definition's translated icon id, so a translated id "x"
		// gives "data/i/x.png".
		Global.netload.LoadData (mIconUrl, new LoadCallback (LoadDone), null, true);
	}
	
	void StartItemEffect ()
	{
		// Runs every frame from Update. It re-enables the quality sprite and reassigns the effect
		// atlas before applying the current colour.
		UISprite itemEffect = quality.GetComponent<UISprite> ();
		itemEffect.enabled = true;
		
		itemEffect.atlas = Global.uiMsgReceive.Res_ItemEffect;
		
		EquipUtil.AddItemEffect (itemEffect, EffectColor);
		
	}
}
