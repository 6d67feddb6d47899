/*
 * Drives the character attribute panel: it fills stat labels through AttributeHelper, shows
 * equipped items in slot buttons, animates the wing sprite and builds a row of status icons. Start
 * creates the helper, caches two fallback body textures and registers the slot buttons, then runs
 * UpdateAttribute, loadEquip and loadStat in that order. While the component is enabled,
 * dispatcher messages refresh the equipment or the attributes, and mouse messages close the stat
 * popup. loadEquip walks the main character's item dictionary under a lock, maps each slot
 * position to a button, starts asynchronous image loads, and then picks one body-image source each
 * for weapon and clothing by priority. Update advances the wing animation every frame and
 * refreshes HP and MP about once per second.
 */
using AFEngine;
using AttributeSpace;
using InterSource;
using System;
using System.Collections.Generic;
using UnityEngine;
using InterMsg;

public class Attribute : CustomBehavior
{
	public UILabel nameLbl=null;
    public UILabel Power = null;
    public UILabel Job = null;
    public UILabel Level = null;
    public UILabel Rebornlevel = null;
	public UILabel life=null;
	public UISlider lifeBar=null;
	public UILabel magic=null;
	public UISlider magicBar=null;
	public UILabel DC=null;
	public UILabel MC=null;
	public UILabel SC=null;
	public UILabel AC=null;
	public UILabel MAC=null;
    public UILabel ZhunQue = null;
    public UILabel ShanBi = null;
    public UILabel BaoJi = null;
    public UILabel Shenshi = null;
    public UILabel PK = null;
    public UILabel GongXun = null;
    public UILabel MeiLi = null;
    public List<UISprite> LUK = null;

    public GameObject xingyunTips = null;
	
	public AttributeButton LeftRing=null;
	public Transform mItemTip=null;
	public AttributeButton LeftGem=null;
	public AttributeButton LeftGloves=null;
	public AttributeButton RightRing =null;
	public AttributeButton RightGem=null;
	public AttributeButton RightGloves=null;
	public AttributeButton Medal=null;
	public AttributeButton Necklace=null;
	public AttributeButton Shoes=null;
	public AttributeButton Waistband=null;
	public AttributeButton Clothing=null;
	public AttributeButton ClothingIcon=null;
	public AttributeButton Weapon=null;
	public AttributeButton WeaponIcon=null;
	public AttributeButton HatIcon=null;
	public AttributeButton WingIcon=null;
	
	/// <summary>
	/// Shown only while an item sits at position -62; Start gives it a BoxCollider, and drawWing
	/// swaps its sprite frames.
	/// </summary>
	public tk2dSprite Wing;
	
	public EquipItem shenqi = null;
	public EquipItem shenjia = null;
	
	/// <summary>
	/// Both textures are loaded in Start, before loadEquip runs, because ShowNake falls back to one
	/// of them when neither clothing nor shenjia is equipped.
	/// </summary>
	private UnityEngine.Texture2D Clothing_Man = null;
	private UnityEngine.Texture2D Clothing_Woman = null;
	public UnityEngine.Shader Item_Shader;

	/// <summary>
	/// Lets a single mouse message 11 pass before the stat popup closes: StatClick clears it, the
	/// first 11 sets it, and the next 11 hides StatExPanel.
	/// </summary>
	private bool ShowPanelOver2 = false;
	public UnityEngine.GameObject StatPanel;
	public UnityEngine.GameObject StatExPanel;
	public UILabel StatLabel;

	/// <summary>
	/// Rebuilt by AddEquipButton with the 14 small slot buttons; the large Weapon and Clothing
	/// buttons are not in it, so the reset loop in loadEquip leaves them alone.
	/// </summary>
	private List<AttributeButton> EquipItem = new List<AttributeButton>();
	/// <summary>
	/// Maps slot position to the texture showing it; the wing entry maps to null because the wing
	/// is drawn by drawWing rather than by a texture.
	/// </summary>
	private Dictionary<int, UITexture> ItemArr = new Dictionary<int, UITexture>();
	/// <summary>
	/// Items currently shown; ShowPanel looks up a clicked button's item here by matching mPosition
	/// against buttonPos.
	/// </summary>
	private List<InterMsg.InterItem> ItemItArr = new List<InterMsg.InterItem>();
	/// <summary>
	/// Status icons in creation order; loadStat lays them over statBgList by index.
	/// </summary>
	private List<AttributeStatItem> statArr = new List<AttributeStatItem>();
	
    /*************翅膀旋转*************/
    private int WingmFrame = 1;
    /// <summary>
    /// Seconds per wing frame; drawWing moves mTick forward by this amount for each frame it
    /// advances.
    /// </summary>
    private float mGap = 0.11f;
    private InterSource.DisplayAnim WingAnim;
    private bool LoadWing = false;
    /// <summary>
    /// Set only when the equipped wing's icon ID differs from WingIconID, so drawWing loads a new
    /// animation only when the wing changes.
    /// </summary>
    private bool ReLoadWing = false;
    private int WingIconID = 0;
    /// <summary>
    /// Sp_time accumulates unscaled time and mTick is the time of the next frame step; drawWing
    /// steps until mTick catches up.
    /// </summary>
    float Sp_time = 0;
    float mTick = 0;

    public List<GameObject> statBgList = new List<GameObject>();

    /// <summary>
    /// These flags and IDs are reset at the start of each loadEquip and read by
    /// LoadWeaponInnerProcess and LoadClothInnerProcess to choose an image source.
    /// </summary>
    bool isHasWeapon = false;
    bool isHasClothing = false;

    bool isHasShenQi = false;
    int shenqiTypeID = 0;
    bool isHasShenjia = false;
    int shenjiaTypeID = 0;

    bool isHasHuangChengZhiRen = false;
    int huangChengZhiRenInnerId = 0;

    bool hasHCHYWeapon = false;
    bool hasHCHYCloth = false;
    int HCHYWeaponId = 0;
    int HCHYClothId = 0;

    /// <summary>
    /// Item whose tip was opened last; Resurrection acts on its position.
    /// </summary>
    private InterMsg.InterItem TargetItem;
    private AttributeSpace.AttributeHelper helper;

    /// <summary>
    /// Extension appended to icon paths under data/i/; body images under data/in/ use a literal
    /// ".png".
    /// </summary>
    string ImageFormat = ".png";

    /// <summary>
    /// Paired with OnDisable so that a hidden panel gets no refreshes. The 16134 payload must be a
    /// Dictionary&lt;string, int&gt; holding "position", and the 32897 payload must be a boxed int.
    /// </summary>
    private void OnEnable()
    {
        MsgDispatch.AddListener(16134, RefreshPosition);
        MsgDispatch.AddListener(16137, UpdateAttribute);
        MsgDispatch.AddListener(32897, OnMouseEvent);
    }

    private void OnDisable()
    {
        MsgDispatch.RemoveListener(16134, RefreshPosition);
        MsgDispatch.RemoveListener(16137, UpdateAttribute);
        MsgDispatch.RemoveListener(32897, OnMouseEvent);
    }

	private void Start ()
    {
		// The helper must exist before UpdateAttribute and loadEquip, which both call into it.
		helper = new AttributeSpace.AttributeHelper(this);
		
		shenqi.ShowXiexia();	//显示神器的携侠
		shenjia.ShowXiexia();	//显示神甲的携侠
		
		Clothing_Man = Global.TextAssetToTexture("CommonTex/nan") as UnityEngine.Texture2D;
		Clothing_Woman = Global.TextAssetToTexture("CommonTex/nv") as UnityEngine.Texture2D;
		
		AddEquipButton();
		UpdateAttribute();

		loadEquip();
		loadStat();
		
		
		// Gives the wing sprite a collider of 2.2 by 1 local units centred on it; Wing is later
		// scaled by 120 to 140, and the collider scales with it.
		BoxCollider box = Wing.gameObject.AddComponent<BoxCollider>();
		box.center = Vector3.zero;
		box.size = new Vector3(2.2f, 1f, 0);
    }

	private void Update()
    {
        drawWing();	//画翅膀
        UpdateHpMp();
	}

    /// <summary>
    /// Non-negative positions are ignored. Position -24 refreshes only the LeftGem slot through
    /// UpdateMoxieshi, and any other negative position, for example -4, rebuilds all slots through
    /// loadEquip.
    /// </summary>
    private void RefreshPosition(object param)
    {
        Dictionary<string, int> data_Param = param as Dictionary<string, int>;
        int position = data_Param["position"];

        if (position >= 0)
            return;

        if (position == -24)
        {
            UpdateMoxieshi();
        }
        else
        {
            loadEquip();
        }
    }

	/// <summary>
	/// Fills StatLabel from AttributeUtil for the given id, then places StatExPanel at the matching
	/// icon's x plus 90, fixed y -200 and z -1; if no icon has that id, the panel keeps its last
	/// position.
	/// </summary>
	public void StatClick(int id)
	{
		AttributeUtil util = new AttributeUtil();
		StatLabel.text = util.GetStatTest(id, Global.mInterClient.mMainCharacter);
		foreach (AttributeStatItem item in statArr)
		{
			if (item.ButtonId == id)
			{
				UnityEngine.Vector3 pos = item.transform.localPosition;
				pos.x += 90;
				pos.y = -200;
				pos.z = -1;
				StatExPanel.transform.localPosition = pos;
				break;
			}
		}
		ShowPanelOver2 = false;
		StatExPanel.SetActive(true);
	}
	
	
	/// <summary>
	/// 显示装备tip
	/// </summary>
	/// <param name="button"></param>
	public void ShowPanel(AttributeButton button)
	{
		// Only the first item whose position equals buttonPos is shown. Buttons reset to buttonPos
		// 0 match nothing, because ItemItArr only receives items from negative slot positions.
		int pos = button.buttonPos;
		foreach (InterMsg.InterItem mItem in ItemItArr)
		{
			if (mItem.mPosition != pos)
				continue;
			TargetItem = mItem;
			Dictionary<string, ItemTipButtonMsg.ClickCallBack> buttonParam = new Dictionary<string, ItemTipButtonMsg.ClickCallBack>();
			SetItemTipPanelButton(buttonParam, mItem);
			ItemTipPanel.Instance.InitButton(buttonParam);
			ItemTipPanel.Instance.Init(mItem, 0, string.Empty, false, true, -1);
			// Re-parents the tip anchor under the clicked button and zeroes its offset so that the
			// tip appears at the button; that x is then passed to ItemTipPanel.
			mItemTip.transform.parent = button.transform;
			mItemTip.localPosition = UnityEngine.Vector3.zero;
			mItemTip.gameObject.SetActive(true);
			
			ItemTipPanel.Instance.SetLocalPositionX(mItemTip.localPosition.x);
			ItemTipPanel.Instance.mTargetTip = mItemTip.gameObject;
			break;
		}
	}

	/// <summary>
	/// Wing and medal items get no extra button; every other item gets "ResurrectionButton", which
	/// calls Resurrection and so UndressItem on TargetItem's position.
	/// </summary>
	private void SetItemTipPanelButton(Dictionary<string, ItemTipButtonMsg.ClickCallBack> buttonParam, InterMsg.InterItem item)
	{
        if (InterItemDef.IsWingEquip(item.mTypeID))
        {
            return;
        }
        if (InterItemDef.IsMedalItems(item.mTypeID))
        {
            return;
        }
        buttonParam.Add("ResurrectionButton", new ItemTipButtonMsg.ClickCallBack(Resurrection));
	}
	
	/// <summary>
	/// Rebuilds every slot from scratch, so all the derived flags are cleared first; WingIconID is
	/// not cleared, so an unchanged wing is not reloaded.
	/// </summary>
	private void loadEquip()
	{
		shenqiTypeID = 0;
		shenjiaTypeID = 0;
        weaponParam = null;
        clothParam = null;
		
        isHasWeapon = false;
        isHasClothing = false;
        isHasHuangChengZhiRen = false;
        hasHCHYWeapon = false;
        hasHCHYCloth = false;
		LoadWing = false;
		
		string path;
		UITexture texture=null;
		AttributeButton mButton=null;
		ItemArr.Clear();
		ItemItArr.Clear();
		// Rebuilds the button list before the reset loop, so the loop always covers the current
		// button references.
		AddEquipButton();
		for (int i = 0; i < EquipItem.Count; i++)
		{
			EquipItem[i].ClearData();
			EquipItem[i].HideTexture();
			EquipItem[i].buttonPos = 0;
			EquipItem[i].BuiTexture.mainTexture = null;
			EquipItem[i].StartLoading = false;
			if (EquipItem[i].Loading != null)
			{
				EquipItem[i].Loading.SetActive(false);
			}
			EquipItem[i].Init();
		}
		Weapon.HideTexture();
		Wing.gameObject.SetActive(false);
		Clothing.gameObject.SetActive(true);

        // Holds the same lock on mItems that the other scans in this class use while it iterates
        // the dictionary.
        lock (Global.mInterClient.mMainCharacter.mItems)
		{
			foreach (InterMsg.InterItem mItem in Global.mInterClient.mMainCharacter.mItems.Values)
			{
				bool LoadBackTex = false;
				bool isCWHRole = false;

				switch (mItem.mPosition)
				{
                    // Positions -100004, -100002 and -100000 do not fill a button; when the type
                    // ID is nonzero they only record the description's inner ID for the priority
                    // checks run after the loop.
                    case -100004:
						if(mItem.mTypeID!=0){
							hasHCHYCloth=true;
							HCHYClothId=Global.mInterClient.mItemDesp2[mItem.mTypeID].mInnerID;
						}
						break;
						
					case -100002:
						if(mItem.mTypeID!=0){
							hasHCHYWeapon=true;
							HCHYWeaponId=Global.mInterClient.mItemDesp2[mItem.mTypeID].mInnerID;
						}
						break;
						
                    case -100000:
					    if(mItem.mTypeID!=0)
						 { 
							isHasHuangChengZhiRen=true;
					        huangChengZhiRenInnerId=Global.mInterClient.mItemDesp2[mItem.mTypeID].mInnerID;
						 }
					    break;
						
					// For the wing, the icon goes to WingIcon, ReLoadWing is raised only on an
					// icon-ID change, and ItemArr stores null for this position.
					case -62:
						LoadBackTex = true;
						texture = WingIcon.BuiTexture;
						mButton = WingIcon;
						mButton.buttonPos = mItem.mPosition;
						LoadWing = true;
						if (WingIconID != Global.mInterClient.mItemDesp2[mItem.mTypeID].mIconID)
						{
							ReLoadWing = true;
							WingIconID = Global.mInterClient.mItemDesp2[mItem.mTypeID].mIconID;
						}
						Wing.gameObject.SetActive(true);
						ItemItArr.Add(mItem);
                        ItemArr[mItem.mPosition] = null;
						break;

					// Here the large Weapon texture is the load target while WeaponIcon is the
					// clicked button; isCWHRole sends the load down the body-image path instead of
					// the icon path.
					case -4:
						LoadBackTex = true;
						texture = Weapon.BuiTexture;
						mButton = WeaponIcon;
						mButton.buttonPos = mItem.mPosition;
						isCWHRole = true;
						Weapon.buttonPos = mItem.mPosition;
                        isHasWeapon = true;
						break;

					case -6:
						LoadBackTex = true;
						texture = Clothing.BuiTexture;
						mButton = ClothingIcon;
						mButton.buttonPos = mItem.mPosition;
						isCWHRole = true;
						Clothing.buttonPos = mItem.mPosition;
                        isHasClothing = true;
						break;
						
					case -8:
						LoadBackTex = true;
						texture = HatIcon.BuiTexture;
						mButton = HatIcon;
						mButton.buttonPos = mItem.mPosition;
						break;
					
					case -10:
						LoadBackTex = true;
						texture = LeftRing.BuiTexture;
						mButton = LeftRing;
						mButton.buttonPos = mItem.mPosition;
						break;

					case -11:
						LoadBackTex = true;
						texture = RightRing.BuiTexture;
						mButton = RightRing;
						mButton.buttonPos = mItem.mPosition;
						break;
						
					case -12:
						LoadBackTex = true;
						texture = LeftGloves.BuiTexture;
						mButton = LeftGloves;
						mButton.buttonPos = mItem.mPosition;
						break;
						
					case -13:
						LoadBackTex = true;
						texture = RightGloves.BuiTexture;
						mButton = RightGloves;
						mButton.buttonPos = mItem.mPosition;
						break;
						
					case -14:
						LoadBackTex = true;
						texture = Necklace.BuiTexture;
						mButton = Necklace;
						mButton.buttonPos = mItem.mPosition;
						break;
						
					case -16:
						LoadBackTex = true;
						texture = Medal.BuiTexture;
						mButton = Medal;
						mButton.buttonPos = mItem.mPosition;
						break;
						
					case -18:
						LoadBackTex = true;
						texture = Waistband.BuiTexture;
						mButton = Waistband;
						mButton.buttonPos = mItem.mPosition;
						break;
						
					case -20:
						LoadBackTex = true;
						texture = Shoes.BuiTexture;
						mButton = Shoes;
						mButton.buttonPos = mItem.mPosition;
						break;
					
					case -24:
						LoadBackTex = true;
						texture = LeftGem.BuiTexture;
						mButton = LeftGem;
						mButton.buttonPos = mItem.mPosition;
						break;
					
					case -22:
						LoadBackTex = true;
						texture = RightGem.BuiTexture;
						mButton = RightGem;
						mButton.buttonPos = mItem.mPosition;
						break;
				}
				
				// For each slot item, the path first points to the small icon built from the
				// description's icon ID, then mButton is marked as loading and given the item.
				if (LoadBackTex)
				{
					
					lock (Global.mInterClient.mItemDesp2)
					{
						string temppath = ToolsID2String.tran(Global.mInterClient.mItemDesp2[mItem.mTypeID].mIconID);
						path = "data/i/" + temppath + ImageFormat;
						mButton.StartLoading = true;
					}
					mButton.SetItem(mItem);
					// For weapon and clothing, the small icon is loaded into the icon button
					// through LoadDone4, and the path is switched to the body image, for example
					// inner ID 12345 gives "data/in/12345.png".
					if (isCWHRole == true)
					{
						UITexture effect = null;
						switch (mItem.mPosition)
						{
							case -4:
								effect = WeaponIcon.BuiTexture;
								break;
							case -6:
								effect = ClothingIcon.BuiTexture;
								break;
							case -8:
								effect = HatIcon.BuiTexture;
								break;
						}
						
						if (effect != null)
						{
							Global.netload.LoadData(path, new AFEngine.LoadCallback(LoadDone4), effect, false);
							effect.gameObject.SetActive(true);
						}
						path = "data/in/" + Global.mInterClient.mItemDesp2[mItem.mTypeID].mInnerID+".png";
					}
					LoadParam5 lp5 = new LoadParam5();
                    lp5.isCWHRole = isCWHRole;
                    lp5.texture = texture;
					
					// Weapon and clothing body loads are parked in weaponParam and clothParam
					// because the inner-process methods decide later whether a higher-priority
					// image replaces them; all other slots load at once through LoadDone5.
					if(mItem.mPosition==-4){
						TempLoadParam param=new TempLoadParam();
						param.lp5=lp5;
						param.url=path;
						weaponParam=param;	
					}else if(mItem.mPosition==-6){
						TempLoadParam param=new TempLoadParam();
						param.lp5=lp5;
						param.url=path;
						clothParam=param;
					}else{
						Global.netload.LoadData(path, new AFEngine.LoadCallback(LoadDone5), lp5, false);
					}
                    
					if (texture != null)
					{
						texture.gameObject.SetActive(true);
					}
					
					ItemItArr.Add(mItem);
					// The indexer overwrites any earlier entry at the same position instead of
					// throwing.
					ItemArr[mItem.mPosition] = texture;
				}
			}
		}
		
		// These scans must run before the inner-process calls, because they set shenqiTypeID and
		// shenjiaTypeID, which the priority checks read.
		LoadShenqiIcon();
		LoadShenjiaIcon();
		
		helper.AdjustWeaponPosition();
		
		LoadWeaponInnerProcess();
		
		LoadClothInnerProcess();
	}
	
	
	/// <summary>
	/// Does nothing when no item sat at position -4 during the last loadEquip.
	/// </summary>
	private void TryLoadNormalWeapon(){
		if(weaponParam==null){
			return;
		}
		Global.netload.LoadData(weaponParam.url, new AFEngine.LoadCallback(LoadDone5), weaponParam.lp5, false);
	}
	
	private void TryLoadNormalCloth(){
		if(clothParam==null){
			return;
		}
		Global.netload.LoadData(clothParam.url, new AFEngine.LoadCallback(LoadDone5), clothParam.lp5, false);
	}
	
	/// <summary>
	/// Weapon image priority runs from the -100002 item, to the -100000 item (only with a weapon or
	/// shenqi equipped), to the -84 shenqi, to the normal -4 weapon. For example, with a -4 weapon
	/// and a -84 shenqi but neither of the other two, the shenqi image loads and the normal one
	/// never does.
	/// </summary>
	private void LoadWeaponInnerProcess(){
		if(hasHCHYWeapon){
				TryLoadHCHYWeapon();	
			return;
		}else if(TryLoadHuangChengZhiRen()){
			return;
		}else if(shenqiTypeID!=0){
			StartAsyncLoadShenqi(shenqiTypeID);
		}else{
			TryLoadNormalWeapon();
		}
	}
	
	//衣服的优先级；皇城英雄套->神衣->衣服
	private void LoadClothInnerProcess(){
		if(hasHCHYCloth){
				TryLoadHCHYCloth();	
			return;
		}else if(shenjiaTypeID!=0){
			StartAsyncLoadShenjia(shenjiaTypeID);
		}else{
			TryLoadNormalCloth();
			// ShowNake checks isHasClothing and isHasShenjia itself, so it only puts up the gender
			// fallback when there is no clothing item to load.
			ShowNake();
		}
	}
	
	/// <summary>
	/// 更新魔血石资料
	/// </summary>
	private void UpdateMoxieshi()
	{
		// Shows the first item found at -24; when none is found, the LeftGem slot is cleared.
		bool flag = false;
		lock (Global.mInterClient.mMainCharacter.mItems)
		{
			foreach (InterMsg.InterItem mItem in Global.mInterClient.mMainCharacter.mItems.Values)
			{
				if (mItem.mPosition != -24)
					continue;
				flag = true;
				ShowMoXueShi(mItem);
				break;
			}
		}
		if (!flag)
		{
			ClearMoXueShi();
		}
	}
	
	/// <summary>
	/// Repeats the loadEquip path for a -24 item, but also activates the button and adds the item
	/// to ItemItArr only when it is not already listed.
	/// </summary>
	private void ShowMoXueShi(InterMsg.InterItem it)
	{
		UITexture texture=null;
		AttributeButton mButton=null;
		texture = LeftGem.BuiTexture;
		mButton = LeftGem;
		mButton.buttonPos = it.mPosition;
		string path;
		lock (Global.mInterClient.mItemDesp2)
		{
			string temppath = ToolsID2String.tran(Global.mInterClient.mItemDesp2[it.mTypeID].mIconID);
			path = "data/i/" + temppath+ImageFormat;
			mButton.StartLoading = true;
		}
		mButton.gameObject.SetActive(true);
		mButton.SetItem(it);
		LoadParam5 lp5 = new LoadParam5();
	    lp5.isCWHRole = false;
	    lp5.texture = texture;
	    Global.netload.LoadData(path, new AFEngine.LoadCallback(LoadDone5), lp5, false);
		texture.gameObject.SetActive(true);
		if (!ItemItArr.Contains(it))
		{
			ItemItArr.Add(it);
			ItemArr[it.mPosition] = texture;
		}	
	}
	
	/// <summary>
	/// Resets LeftGem the way loadEquip resets each button and also hides its ItemEffect. The
	/// search loop leaves i equal to Count when no -24 entry exists, and in that case nothing is
	/// removed.
	/// </summary>
	private void ClearMoXueShi()
	{
		LeftGem.ItemEffect.gameObject.SetActive(false);
		LeftGem.HideTexture();
		LeftGem.buttonPos = 0;
		LeftGem.BuiTexture.mainTexture = null;
		LeftGem.StartLoading = false;
		if (LeftGem.Loading != null)
		{
			LeftGem.Loading.SetActive(false);
		}
		LeftGem.Init();
		int i = 0;
		for (i = 0; i < ItemItArr.Count; i++) {
			if (ItemItArr[i].mPosition == -24) {
				break;
			}
		}
		if (i != ItemItArr.Count) {
			ItemItArr.RemoveAt(i);
		}
		if (ItemArr.ContainsKey(-24)) {
			ItemArr.Remove(-24);
		}
	}
	
	
	private bool CheckHasShenqi(){
		return CheckHasEquipImpl(-84);
	}
	
	private bool CheckHasShenjia(){
		return CheckHasEquipImpl(-86);
	}
	
	/// <summary>
	/// Returns true as soon as any item at the given position is found; an empty dictionary gives
	/// false.
	/// </summary>
	private bool CheckHasEquipImpl(int position){
		lock (Global.mInterClient.mMainCharacter.mItems)
		{
			foreach (InterMsg.InterItem mItem in Global.mInterClient.mMainCharacter.mItems.Values)
			{
				if (mItem.mPosition == position){
					return true;
				}
			}
		}
		return false;
	}
		
	//显示神器
	private void LoadShenqiIcon()
	{
		// If several items sat at -84, the last one iterated would set shenqiTypeID.
		// Weapon.buttonPos is also pointed at -84.
		isHasShenQi = false;
		shenqi.Init();
		lock (Global.mInterClient.mMainCharacter.mItems)
		{
			foreach (InterMsg.InterItem mItem in Global.mInterClient.mMainCharacter.mItems.Values)
			{
				int itemPos = mItem.mPosition;
				switch (itemPos)
				{
					case -84:
						isHasShenQi = true;
						shenqi.SetEquipInfo(mItem);
						Weapon.buttonPos = mItem.mPosition;
						shenqiTypeID = mItem.mTypeID;
						break;
				}
			}
		}
	}
	
	private void LoadShenjiaIcon()
	{
		isHasShenjia = false;
		shenjia.Init();
		lock (Global.mInterClient.mMainCharacter.mItems)
		{
			foreach (InterMsg.InterItem mItem in Global.mInterClient.mMainCharacter.mItems.Values)
			{
				int itemPos = mItem.mPosition;
				switch (itemPos)
				{
					case -86:
						isHasShenjia = true;
						shenjia.SetEquipInfo(mItem);
						Clothing.buttonPos = mItem.mPosition;
						shenjiaTypeID = mItem.mTypeID;
						break;
				}
			}
		}
	}
	
	/// <summary>
	/// The parameter receives a type ID. The description arrives asynchronously, and its callback
	/// builds the data/in path from the inner ID, after which LoadDone2 writes the result into the
	/// Weapon texture.
	/// </summary>
	private void StartAsyncLoadShenqi(int iconID){	
		EquipUtil.GetDesp(iconID, new EquipUtilHelper.GetDespCallBack(GetShenQiDespCallBack), null);
	}
	
	private void GetShenQiDespCallBack(InterItemDef itemDef, object param)
	{
		string innerId= itemDef.mInnerID.ToString();
		string path = "data/in/" + innerId + ".png";
    	Global.netload.LoadData(path, new AFEngine.LoadCallback(LoadDone2), null, false);
		
	}
	
	/// <summary>
	/// A null download leaves the current image in place, and so does a null Weapon button.
	/// </summary>
	private void LoadDone2(object retValue, object param)
	{
		byte[] data = (byte[])retValue;
		if(data==null){
			return;
		}
		
		UnityEngine.Texture2D texture = Global.byte2texture(data);
		if(Weapon==null){
			return;
		}
		Weapon.BuiTexture.mainTexture = texture;
		Weapon.BuiTexture.MakePixelPerfect();
		Weapon.BuiTexture.gameObject.SetActive(true);
	}
	
	private void StartAsyncLoadShenjia(int typeID){
		EquipUtil.GetDesp(typeID, new EquipUtilHelper.GetDespCallBack(GetShenJiaDespCallBack), null);
	}
	
	private void GetShenJiaDespCallBack(InterItemDef itemDef, object param)
	{
		string innerId= itemDef.mInnerID.ToString();
		string path = "data/in/" + innerId + ".png";
    	Global.netload.LoadData(path, new AFEngine.LoadCallback(LoadDone3), null, false);
	}
	
	/// <summary>
	/// Same as LoadDone2, but the target is the Clothing texture, for the shenjia image.
	/// </summary>
	private void LoadDone3(object retValue, object param)
	{
		byte[] data = (byte[])retValue;
		if(data==null){
			return;
		}
		
		UnityEngine.Texture2D texture = Global.byte2texture(data);
		if(Clothing==null){
			return;
		}
		Clothing.BuiTexture.mainTexture = texture;
		Clothing.BuiTexture.MakePixelPerfect();
		Clothing.BuiTexture.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// 现身
	/// </summary>
	private void ShowNake()
	{
		// Gender code 201 selects Clothing_Woman and any other value selects Clothing_Man.
		if (!isHasClothing && !isHasShenjia)
		{
			if (DisplayMap.mTarget.mGender == 201)//女
			{
				Clothing.BuiTexture.mainTexture = Clothing_Woman;
			}
			else//男
			{
				Clothing.BuiTexture.mainTexture = Clothing_Man;
			}
			Clothing.BuiTexture.MakePixelPerfect();
			Clothing.BuiTexture.gameObject.SetActive(true);
		}
	}
	
	// 皇成自定义英雄逻辑
	private bool TryLoadHuangChengZhiRen()
	{
		// Rescans for a -84 item instead of trusting isHasShenQi. It returns true only after
		// starting the -100000 image load, which stops the lower-priority weapon branches.
		isHasShenQi = CheckHasShenqi();
		if (isHasWeapon || isHasShenQi)
		{
			if (isHasHuangChengZhiRen)
			{
				string path = "data/in/" + huangChengZhiRenInnerId + ".png";
				Global.netload.LoadData(path, new AFEngine.LoadCallback(LoadHuangChengEquip), Weapon.BuiTexture, false);
				return true;
			}
		}
		return false;
	}
	
	private void TryLoadHCHYWeapon()
	{
		string path= "data/in/" + HCHYWeaponId + ".png";
		Global.netload.LoadData(path, new AFEngine.LoadCallback(LoadHuangChengEquip), Weapon.BuiTexture, false);
	}
	
	private void TryLoadHCHYCloth(){
		string path= "data/in/" + HCHYClothId + ".png";
		Global.netload.LoadData(path, new AFEngine.LoadCallback(LoadHuangChengEquip), Clothing.BuiTexture, false);
	}
	
	/// <summary>
	/// param is the target UITexture; the image is set directly as mainTexture and resized, and a
	/// null download or decode leaves the target unchanged.
	/// </summary>
	private void LoadHuangChengEquip(object retValue, object param)
	{
		UITexture Texture=(UITexture)param;
		byte[] data = (byte[])retValue;
		if(data==null){
			return;
		}
		UnityEngine.Texture2D texture = Global.byte2texture(data);
		if(texture==null){
			return;
		}
		Texture.mainTexture = texture;
		Texture.MakePixelPerfect();
		Texture.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Each call builds a new Item_Shader material for the small weapon or clothing icon.
	/// </summary>
	private void LoadDone4(object retValue, object param)
	{
		byte[] data = (byte[])retValue;
		UITexture uiTexture = (UITexture)param;
		if(data==null){
			return;
		}
		UnityEngine.Texture2D texture = Global.byte2texture(data);
		if(texture==null){
			return;
		}
		UnityEngine.Material material = new UnityEngine.Material(Item_Shader);
		material.mainTexture = texture;
		uiTexture.material = material;
	}
	
	/// <summary>
	/// Body images (isCWHRole) replace mainTexture and are resized pixel-perfect, while slot icons
	/// get a new Item_Shader material; a missing target, download or decoded texture skips all
	/// changes.
	/// </summary>
	private void LoadDone5(object retValue, object param)
	{
		byte[] data = (byte[])retValue;
		LoadParam5 lp5 = (LoadParam5)param;
		if (lp5.texture == null)
		{
			return;
		}
		if(data==null){
			return;
		}
		UnityEngine.Texture2D texture = Global.byte2texture(data);
		if(texture==null){
			return;
		}
		if (lp5.isCWHRole)
		{
			lp5.texture.mainTexture = texture;
		}
		else
		{
			UnityEngine.Material material = new UnityEngine.Material(Item_Shader);
			material.mainTexture = texture;
			lp5.texture.material = material;
		}
		if (lp5.isCWHRole)
		{
			lp5.texture.MakePixelPerfect();
		}
	}

    private void UpdateAttribute(object param = null)
    {
		helper.UpdateAttribute();
	}
	
	/***************末尾状态****************/
	private void loadStat()
    {
		// Icons are added in a fixed order, which becomes their order on the background slots. The
		// money tiers are exclusive, so 2,500,000 gives only "yuanbao2" with id 5, and less than
		// 100000 gives none.
		if (Global.mInterClient.mMainCharacter.yuanshenlevel > 0)
		{
			CreateStat("yuanshenb", 1);
		}
		if (VIP.VIPTIME > 0)
		{
			CreateStat("huangguan", 2);
		}
		if (Global.mInterClient.mMainCharacter.mGuildTitle == 1000)
		{
			CreateStat("maozi", 3);
		}
		if (Global.mInterClient.mMainCharacter.mGameMoney >= 100000 && Global.mInterClient.mMainCharacter.mGameMoney < 1000000)
		{
			CreateStat("yuanbao3", 4);
		}
		else if (Global.mInterClient.mMainCharacter.mGameMoney >= 1000000 && Global.mInterClient.mMainCharacter.mGameMoney < 10000000)
		{
			CreateStat("yuanbao2", 5);
		}
		else if (Global.mInterClient.mMainCharacter.mGameMoney >= 10000000)
		{
			CreateStat("yuanbao1", 6);
		}
		
		int gemstoneLv =Global.mInterClient.mMainCharacter.mGemStone;
		// Only levels 5 to 10 show an icon, named by the level itself, so level 7 uses sprite "7",
		// with its id taken from starLevelDictionary.
		if (5 <= gemstoneLv && gemstoneLv <= 10) {
			string iconSpriteName = gemstoneLv.ToString();
			int statId =  AttributeUtil.starLevelDictionary[gemstoneLv];
			CreateStat(iconSpriteName, statId);
		}
		
		// Key 4 has no entry. Each value serves both as sprite name and as stat id, and presence
		// is decided by AttributeUtil.hasRingEffect on the base-2 text of mEquipEffect, where for
		// example 5 becomes "101".
		Dictionary<int,int> xinwenEffectDictionary = new Dictionary<int, int>();
		xinwenEffectDictionary.Add(1, 50103);
		xinwenEffectDictionary.Add(2, 50104);
		xinwenEffectDictionary.Add(3, 50105);
		xinwenEffectDictionary.Add(5, 50107);
		xinwenEffectDictionary.Add(6, 50108);
		xinwenEffectDictionary.Add(7, 50109);
		xinwenEffectDictionary.Add(8, 50110);
		xinwenEffectDictionary.Add(9, 50111);
		
		AttributeUtil util = new AttributeUtil();
		string effectStr = Convert.ToString(Global.mInterClient.mMainCharacter.mEquipEffect,2);
		
		foreach (KeyValuePair<int, int> r in xinwenEffectDictionary) {
			if (util.hasRingEffect(effectStr,r.Key)) {
				CreateStat(r.Value.ToString(), r.Value);
			}
		}
		
		if (Global.mInterClient.mMainCharacter.mUpgradeCount>=6) {
			CreateStat("qianghua",100);
		}
		
		// Only as many icons as there are background slots are positioned; any further icons keep
		// the prefab's position.
		int len=statArr.Count;
		if(len>statBgList.Count){
			len=statBgList.Count;
		}
		for(int i=0;i<len;i++){
			statArr[i].transform.localPosition = statBgList[i].transform.localPosition;
		}
	}
	
	private void CreateStat(string str, int id)
	{
		// Loads the prefab from Resources on each call, parents it to StatPanel, and sizes both
		// the collider and the sprite to 38 by 38 at depth 200.
		UnityEngine.GameObject obj = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("OtherPlayerStatus/Prefab/PropertyStatItem"));
		obj.transform.parent = StatPanel.transform;
		obj.transform.localScale = Vector3.one;
		BoxCollider box = obj.GetComponent<BoxCollider>();
		box.size = new Vector3(38, 38, box.size.z);
       	AttributeStatItem item = obj.GetComponent<AttributeStatItem>();
       	item._Target = gameObject;
		item.ItemBg.spriteName = str;
		item.ItemBg.width = 38;
		item.ItemBg.height = 38;
		item.ItemBg.depth = 200;
		item.ButtonId = id;
		statArr.Add(item);
	}
	
	/// <summary>
    /// 画翅膀
    /// </summary>
	private void drawWing()
    {
        if (!LoadWing)
            return;
        // Dividing by timeScale cancels game-time scaling. Each loop pass is one frame step, so
        // 0.25 s after mTick 0 the loop runs at 0.00, 0.11 and 0.22, and mTick ends at 0.33.
        Sp_time += Time.deltaTime / Time.timeScale;
        while (mTick < Sp_time)
        {
            //加载翅膀
            if (ReLoadWing)
            {
                string name = "in/" + WingIconID;
                ReLoadWing = false;
                WingAnim = DisplayMap.mAnimLoader.LoadAnim(name, false, false);
                // Scale and position depend on the wing's icon ID. IDs without a position case
                // keep the current position, and 310008 and 310009 add an offset to the current
                // position instead of setting one.
                switch (WingIconID)
                { 
                    case 310001: Wing.transform.localScale = new Vector3(140, 140, 1);
                        break;
                    case 310002: Wing.transform.localScale = new Vector3(140, 140, 1);
                        break;
                    case 310003: Wing.transform.localScale = new Vector3(130, 130, 1);
                        break;
                    case 310004: Wing.transform.localScale = new Vector3(130, 130, 1);
                        break;
                    case 310006: Wing.transform.localScale = new Vector3(130, 130, 1);
                        break;
                    default: Wing.transform.localScale = new Vector3(120, 120, 1);
                        break;
                }

                if (WingIconID == 310001)
                {
                    Wing.transform.localPosition = new Vector3(-61, 281, 0);
                }
                else if (WingIconID == 310002)
                {
                    Wing.transform.localPosition = new Vector3(-65, 252, 0);
                }
                else if (WingIconID == 310003)
                {
                    Wing.transform.localPosition = new Vector3(-61, 285, 0);
                }
                else if (WingIconID == 310005)
                {
                    Wing.transform.localPosition = new Vector3(-61, 281, 0);
                }
                else if (WingIconID == 310006)
                {
                    Wing.transform.localPosition = new Vector3(-72, 222, 0);
                }
                else if (WingIconID == 310008)
                {
                    Wing.transform.localPosition += new Vector3(15, -60, 0);
                }
                else if (WingIconID == 310009)
                {
                    Wing.transform.localPosition += new Vector3(0, -60, 0);
                }
                 
            }
			if (WingAnim != null)
			{
                // The frame number doubles as the sprite name and cycles 1, 2, 3, 0, 1 and so on;
                // a missing animation or collection skips the sprite change, but time still
                // advances.
                tk2dSpriteCollectionData data = WingAnim.GetGameObject();
				tk2dSprite mSprite = Wing.GetComponent<tk2dSprite>();
                if (data != null)
                {
                    mSprite.SetSprite(data, WingmFrame.ToString());
                    WingmFrame++;
                    if (WingmFrame > 3)
                    {
                        WingmFrame = 0;
                    }
                }
			}
			mTick += mGap;
		}
	}
	
	/// <summary>
	/// Clears the list first so that repeated calls from loadEquip never add buttons twice.
	/// </summary>
	private void AddEquipButton()
	{
		EquipItem.Clear();
		EquipItem.Add(LeftRing);
		EquipItem.Add(LeftGem);
		EquipItem.Add(LeftGloves);
		EquipItem.Add(RightRing);
		EquipItem.Add(RightGem);
		EquipItem.Add(RightGloves);
		EquipItem.Add(Medal);
		EquipItem.Add(Necklace);
		EquipItem.Add(Shoes);
		EquipItem.Add(Waistband);
		EquipItem.Add(ClothingIcon);
		EquipItem.Add(WeaponIcon);
		EquipItem.Add(HatIcon);
		EquipItem.Add(WingIcon);
	}

	//更新主角生命值和魔法值
	private float updateTime = 0;
	private void UpdateHpMp()
    {
		// Accumulates frame time and updates only once at least one second has built up. For
		// example, 350 of 500 HP sets the bar to 0.7.
		updateTime += Time.deltaTime;
		if (updateTime < 1)
			return;
		updateTime = 0;
		if (Global.mInterClient == null)
			return;
		if (Global.mInterClient.mMainCharacter == null)
			return;
		life.text = Global.mInterClient.mMainCharacter.mHp.ToString() + "/" + Global.mInterClient.mMainCharacter.mMaxHp.ToString();
		lifeBar.value = Global.mInterClient.mMainCharacter.mHp / (float)Global.mInterClient.mMainCharacter.mMaxHp;
		magic.text = Global.mInterClient.mMainCharacter.mMp.ToString() + "/" + Global.mInterClient.mMainCharacter.mMaxMp.ToString();
		magicBar.value = Global.mInterClient.mMainCharacter.mMp / (float)Global.mInterClient.mMainCharacter.mMaxMp;
	}
	
	private void OnMouseEvent(object param)
	{
		// Reacts only while StatExPanel is open; a message other than 11 keeps the armed state as
		// it is.
		int msg = (int)param;
		if (StatExPanel.activeSelf)
		{
			if (msg == 11 && ShowPanelOver2)
			{
				StatExPanel.SetActive(false);
				ShowPanelOver2 = false;
			}
			else if (!ShowPanelOver2)
			{
				ShowPanelOver2 = msg == 11;
			}
		}
	}
	
	private void Resurrection()
	{
		Global.mInterClient.UndressItem(TargetItem.mPosition);
	}

	void UpGradeWing()
	{
		// Opens the "afmenu" UI with a full-screen window message carrying that title.
		AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("翅膀升阶", null, null));
	}

	void UpGradeMedal()
	{
		AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("勋章", null, null));
	}

	public void ClickSound()
	{
		Global.OpenCloseSound();
	}
	
	public void OnSwitchXingYunTips()
	{
		xingyunTips.SetActive(!xingyunTips.activeSelf);
	}

    #region  临时属性数据
    /// <summary>
    /// Holds a deferred body-image request (target and URL) until the priority check decides
    /// whether it should run.
    /// </summary>
    private class TempLoadParam
    {
        public LoadParam5 lp5;
        public string url;
    }

    /// <summary>
    /// Tells LoadDone5 which texture to fill and whether to treat the image as a body image or a
    /// slot icon.
    /// </summary>
    private class LoadParam5
    {
        public UITexture texture;
        public bool isCWHRole;
    }

    /// <summary>
    /// Remains null when no -4 (or -6, for clothParam) item was found in the last loadEquip.
    /// </summary>
    private TempLoadParam weaponParam = null;

    private TempLoadParam clothParam = null;


    #endregion

}
