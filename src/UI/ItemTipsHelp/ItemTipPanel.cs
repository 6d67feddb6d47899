/*
 * Shows a single item tooltip with up to three columns side by side: the item asked for, plus up
 * to two comparison items that ItemTipPanelHelper supplies. Init works out a type ID from the
 * item, the ID or a name. When that definition is not yet in Global.mInterClient.mItemDesp2, Init
 * requests it and replays itself through the UpdataInterDef coroutine after half a second. Once
 * the definition is there, Init builds one tip dictionary per column, queues icon downloads in
 * UpdataIconQueue and fills gem sockets and upgrade crowns. SetDesp then turns each dictionary
 * into rows, Reposition stacks them, and InitPos places and clamps the columns before the panel
 * becomes visible. InitItemTipPanel must run once before InitButton or GetUseButtonTransform,
 * Update keeps icons, effects and the close area aligned every quarter second, and CloseTip hides
 * and resets everything between showings.
 */
using AFEngine;
using InterMsg;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemTipPanel : MonoBehaviour
{
    #region member
    public const float deleyTime = 0.25f;

    /// <summary>
    /// 更新势力属性描述的类
    /// </summary>
    private ItemTipPanelHelper helper = new ItemTipPanelHelper();

    /// <summary>
    /// Assigned in Awake; if more than one instance exists, the last one to wake wins.
    /// </summary>
    public static ItemTipPanel Instance;

    //对应的三条小提示栏物品名称
    public List<UILabel> mLabel_Item_Name = new List<UILabel>();               

    //对应的三条小提示栏势力属性
    public List<UILabel> mLabel_Item_Power = new List<UILabel>();              

    //对应的三条小提示栏势力属性提示板子
    public List<GameObject> mLabel_Item_PowerTips = new List<GameObject>();    

    /// <summary>
    /// Shift containers for each column, handed to SetDesp. An UpgradeCount row moves its column's
    /// offset to y -26, and CloseTip puts all three back at zero.
    /// </summary>
    public Transform offset1;
    public Transform offset2;
    public Transform offset3;

    /// <summary>
    /// 该类放置，如开格子，用、装备、强化、洗炼、摘除、进阶接收消息/
    /// </summary>
    public UIMsgReceive _UiMsgReceive;  

    #region UI面板渲染
    /// <summary>
    /// 我要制作灵动的界面板子
    /// </summary>
    public UIPanel mItemTipPanel;

    /// <summary>
    /// 大块制作灵动的界面板子children
    /// </summary>
    public GameObject Content;                    
    /// <summary>
    /// SetUpgradeCount writes "+N" into these labels for columns one to three, or empties a label
    /// when its item has no upgrades.
    /// </summary>
    public UILabel mLabelUpgradeCount_One;        
    public UILabel mLabelUpgradeCount_Two;        
    public UILabel mLabelUpgradeCount_Three;      

    /// <summary>
    /// 主物品特效
    /// </summary>
    public UISprite ItemEffect_One;              

    //小物品特效
    public UISprite ItemEffect_Two;              
    public UISprite ItemEffect_Three;            

    /// <summary>
    /// 主物品描述板子
    /// </summary>
    public Transform mLabelTipDataBG_One;        

    //小物品描述板子
    public Transform mLabelTipDataBG_Two;        
    public Transform mLabelTipDataBG_Three;      

    /// <summary>
    /// 主物品
    /// </summary>
    public ExplanationBG mTip_BG_One;            

    /// <summary>
    /// 小物品1
    /// </summary>
    public ExplanationBG mTip_BG_Two;            

    /// <summary>
    /// 小物品2
    /// </summary>
    public ExplanationBG mTip_BG_Three;          

    /// <summary>
    /// mTip_BG_One child
    /// </summary>
    public GameObject mTip_Obj_One;              

    /// <summary>
    /// mTip_BG_Two child
    /// </summary>
    public GameObject mTip_Obj_Two;              

    /// <summary>
    /// mTip_BG_Three child
    /// </summary>
    public GameObject mTip_Obj_Three;            

    /// <summary>
    /// 主物品UIPanel
    /// </summary>
    private UIPanel mTip_Panel_One;                
    /// <summary>
    /// Label panels of the three columns. SetPanelAlpha sets their alpha and reactivates them, so
    /// all three must be assigned.
    /// </summary>
    public UIPanel mTip_LabeL_Panel_One;           
    public UIPanel mTip_LabeL_Panel_Two;           
    public UIPanel mTip_LabeL_Panel_Three;         

    /// <summary>
    /// mTip_BG_One UIPanel
    /// </summary>
    private UIPanel mTip_BG_Panel_One;             

    /// <summary>
    /// mTip_BG_Two UIPanel
    /// </summary>
    private UIPanel mTip_BG_Panel_Two;             
    /// <summary>
    /// Shared window background that InitData hands to every ExplanationBG as its Panel.
    /// </summary>
    public GameObject Windows_BG;                  

    /// <summary>
    /// 方框
    /// </summary>
    public GameObject littlePanel;                 
    /// <summary>
    /// Quality effect switches and colors, one per column: index 0 is the main column and 1 and 2
    /// are the comparisons, all written by SetItemColor. Update shows or hides each effect sprite
    /// from its flag, and StartItemEffect applies the stored color.
    /// </summary>
    public bool ePanelOpenEffect = false;          
    public bool mPanel1OpenEffect = false;         
    public bool mPanel2OpenEffect = false;         
    public string ePanelEffectColor = string.Empty;         
    public string mPanelEffectColor = string.Empty;         
    public string mPanel2EffectColor = string.Empty; //2015年6月26日，新需求，添加第二列添加品质特效       

    /// <summary>
    /// Tip dictionaries from ItemTip for columns one and two (mTwoTips below is column three).
    /// InitStatus nulls them, and SetDesp removes each key it displays, so after layout they keep
    /// only Name, Power and any key outside the row order.
    /// </summary>
    public Dictionary<string, string> mMainTips;                                      
    public Dictionary<string, string> mOneTips;                                       

    //2015年6月26日，新需求，添加第二列添加品质特效
    public Dictionary<string, string> mTwoTips;                                       

    /// <summary>
    /// Shader for the material that LoadDone builds around each downloaded column icon; every
    /// successful load creates a new material.
    /// </summary>
    public Shader Item_Shader;                                                       
    /// <summary>
    /// Definitions shown in columns one to three, passed to EquipTagAdder by StartSpriteTag.
    /// </summary>
    private InterMsg.InterItemDef itemDef1 = null;                                             
    private InterMsg.InterItemDef itemDef2 = null;                                             
    private InterMsg.InterItemDef itemDef3 = null;                                             
    /// <summary>
    /// Binding markers for the three columns. InitStatus resets them to Res_Default, and
    /// SetBindingSprite picks Res_Binding or Res_UnBinding.
    /// </summary>
    public UITexture Binding_Sprite_Main;                                            
    public UITexture Binding_Sprite_One;                                             
    public UITexture Binding_Sprite_Two;                                             
    public Texture Res_Binding;                                                      
    public Texture Res_UnBinding;                                                    
    public Texture Res_Default;                                                      
    /// <summary>
    /// Maps a slot key such as "mTip_BG_One" or "mTip_Two_Stone_2" to the icon URL waiting for that
    /// slot. Dictionary.Add throws on a repeated key, so InitStatus must clear this before each
    /// Init queues icons again.
    /// </summary>
    private Dictionary<string, string> UpdataIconQueue = new Dictionary<string, string>(); 
    /// <summary>
    /// Buttons come from ButtonArr and are keyed in mButtonList by their object names at
    /// InitItemTipPanel time. InitButton later renames the objects, but the keys keep the first
    /// names.
    /// </summary>
    public UIGrid ButtonGrid;                                                        
    public List<ItemTipButtonMsg> ButtonArr = new List<ItemTipButtonMsg>();          
    private Dictionary<string, ItemTipButtonMsg> mButtonList = new Dictionary<string, ItemTipButtonMsg>();

    //三个tip的描述文本
    public List<UILabel> mLabelTipData_One = new List<UILabel>();
    public List<UILabel> mLabelTipData_Two = new List<UILabel>();
    public List<UILabel> mLabelTipData_Three = new List<UILabel>();

    //三个tip的横线
    public List<UISprite> mSeparated_One = new List<UISprite>();
    public List<UISprite> mSeparated_Two = new List<UISprite>();
    public List<UISprite> mSeparated_Three = new List<UISprite>();


    #region 英雄凹槽信息
    /// <summary>
    /// Gem socket roots for each column. InitStatus indexes 0 to 3 in all three lists, so each list
    /// needs at least four entries.
    /// </summary>
    public List<Transform> mStoneItemList_One = new List<Transform>();     
    public List<Transform> mStoneItemList_Two = new List<Transform>();     
    public List<Transform> mStoneItemList_Three = new List<Transform>();  

    /// <summary>
    /// 宝石光圈
    /// </summary>
    public List<UISprite> mStoneItemRingList_One = new List<UISprite>();    
    public List<UISprite> mStoneItemRingList_Two = new List<UISprite>();    
    public List<UISprite> mStoneItemRingList_Three = new List<UISprite>();  

    /// <summary>
    /// 英雄凹槽的icon
    /// </summary>
    public List<UITexture> mStoneItemTextureList_One = new List<UITexture>();   
    public List<UITexture> mStoneItemTextureList_Two = new List<UITexture>();   
    public List<UITexture> mStoneItemTextureList_Three = new List<UITexture>(); 
    #endregion

    /// <summary>
    /// Crown sprites, lit or darkened by SetUpgradeCount and placed by Reposition.
    /// </summary>
    public List<UISprite> mUpgradeCountList_One = new List<UISprite>();         
    public List<UISprite> mUpgradeCountList_Two = new List<UISprite>();         
    public List<UISprite> mUpgradeCountList_Three = new List<UISprite>();       

    /// <summary>
    /// 立方体包边
    /// </summary>
    public List<UISprite> mCubeBoxList = new List<UISprite>();                  
    /// <summary>
    /// Update's repositioning interval in seconds; mItemEffectTime accumulates toward it and is
    /// reset each time it is reached.
    /// </summary>
    private float mSpeed = 0.25f;                                             
    private string ImageFormat = ".png";                                               
    private float mItemEffectTime = 0f;                                        //时间  

    //紫色
    private Color mPurpleColor = new Color(0.95f, 0, 1);                           

    //橙色
    private Color mOrangeColor = new Color(1f, 0.52f, 0);                       

    //蓝色
    private Color mBlueColor = new Color(0f, 0.7f, 1);                          

    //黄色
    private Color mYellowColor = new Color(1, 0.98f, 0);                        

    /// <summary>
    /// External tip object tied to this panel. InitStatus and CloseTip hide and drop it, and
    /// UpdataInterDef saves and restores it across its retry.
    /// </summary>
    public GameObject mTargetTip = null;                                              
    /**是否可以关闭tip**/
    public bool readyClose = true;
    /// <summary>
    /// Close area that Update keeps counter-shifted against Content through AdjustClickClose.
    /// </summary>
    public Transform ClickClose;                                                        
    #endregion
    #endregion

    #region 初始化
    //这个函数只能 调用一次，
    public void InitItemTipPanel()
    {
        // Must run exactly once. InitData caches panels and wires the column backgrounds, and
        // mButtonList.Add throws ArgumentException on a name already present, so a second call, or
        // two buttons sharing a name, fails.
        InitData();
        for (int i = 0; i < ButtonArr.Count; i++)
        {
            ButtonArr[ i ].SetItemTipPanel(this);
            mButtonList.Add(ButtonArr[ i ].name, ButtonArr[ i ]);
        }
    }

    /// <summary>
    /// Hides the panel object at startup so nothing shows until Init activates it, while Content
    /// stays active so its children are ready once the panel turns on.
    /// </summary>
    void Awake()
    {
        Instance = this;
        this.gameObject.SetActive(false);
        Content.SetActive(true);
    }

    void Update()
    {
        // Dividing by timeScale turns scaled frame time back into roughly real time, so the
        // quarter-second cadence holds when the game runs faster or slower; for example, deltaTime
        // 0.008 at timeScale 0.5 counts as 0.016.
        mItemEffectTime += Time.deltaTime / Time.timeScale;
        if (mItemEffectTime >= mSpeed)
        {
            mItemEffectTime = 0f;
            // Each description background follows its column icon's x and y at z -3, and the
            // quality effect follows at z -4. Column one's background has no null check, so it
            // must be assigned.
            mLabelTipDataBG_One.localPosition = new Vector3(mTip_BG_One.ItemIcon.transform.localPosition.x, mTip_BG_One.ItemIcon.transform.localPosition.y, -3f);
            if (mLabelTipDataBG_Two != null)
                mLabelTipDataBG_Two.localPosition = new Vector3(mTip_BG_Two.ItemIcon.transform.localPosition.x, mTip_BG_Two.ItemIcon.transform.localPosition.y, -3f);
            if (mLabelTipDataBG_Three != null)
                mLabelTipDataBG_Three.localPosition = new Vector3(mTip_BG_Three.ItemIcon.transform.localPosition.x, mTip_BG_Three.ItemIcon.transform.localPosition.y, -3f);

            AdjustItemEffectPosition(ItemEffect_One, ePanelOpenEffect, mTip_BG_One);
            AdjustItemEffectPosition(ItemEffect_Two, mPanel1OpenEffect, mTip_BG_Two);
            AdjustItemEffectPosition(ItemEffect_Three, mPanel2OpenEffect, mTip_BG_Three);

            AdjustClickClose();
        }
    }

    /// <summary>
    /// Only screens narrower than 16:9 shrink the panel. For 1024x768, the 16:9 width for that
    /// height is 768/720*1280 = 1365.3, so the scale becomes 1024/1365.3 = 0.75. The factor
    /// multiplies the current scale, which Init resets to DisplayMap.UICameraSize beforehand, so
    /// repeated showings do not compound it.
    /// </summary>
    void AdjustScreen()
    {
        if ((float)Screen.width / (float)Screen.height < (16.0f / 9.0f))
        {
            float tHeight = ((float)Screen.height) / 720 * 1280;
            float tScale = (float)Screen.width / tHeight;
            transform.localScale = transform.localScale * tScale;
        }
    }
    #endregion

    #region 进阶特效
    //道具特效位置调整
    void AdjustItemEffectPosition(UISprite itemEffect, bool showEffect, ExplanationBG tipBG)
    {
        // A missing effect sprite is skipped, but tipBG must exist because its icon position is
        // read.
        if (itemEffect == null)
        { return; }
        itemEffect.transform.localPosition = new Vector3(tipBG.ItemIcon.transform.localPosition.x, tipBG.ItemIcon.transform.localPosition.y, -4f);
        itemEffect.gameObject.SetActive(showEffect);
    }

	/**
	* 下载图片
	**/
    void UpdateIcon(string url)
    {
        // Scans every queued slot rather than a single key, so each slot waiting for this URL gets
        // its own load request, and a URL queued earlier is requested again when a later call
        // names it. Slot keys not listed in the switch map to no texture, and nothing loads for
        // them.
        Dictionary<string, string> tQueue = UpdataIconQueue;
        string tUrl = string.Empty;
        int id = -1;
        UITexture bindingTexture = null;
        foreach (var key in tQueue.Keys)
        {
            tUrl = UpdataIconQueue[ key ];
            if (tUrl == url)
            {
                switch (key)
                {
                    case "mTip_BG_One":
                        bindingTexture = mTip_BG_One.ItemIcon;
                        break;

                    case "mTip_BG_Two":
                        bindingTexture = mTip_BG_Two.ItemIcon;
                        break;

                    case "mTip_BG_Three":
                        bindingTexture = mTip_BG_Three.ItemIcon;
                        break;
                    case "mTip_One_Stone_0":
                    case "mTip_One_Stone_1":
                    case "mTip_One_Stone_2":
                    case "mTip_One_Stone_3":
                        id = -1;
                        // The case labels guarantee a final digit from 0 to 3, so id is a valid
                        // socket index as long as the list has four entries.
                        int.TryParse(key.Substring(key.Length - 1), out id);
                        if (id >= 0)
                        {
                            bindingTexture = mStoneItemTextureList_One[ id ];
                        }
                        else
                        {
                            bindingTexture = null;
                        }
                        break;
                    case "mTip_Two_Stone_0":
                    case "mTip_Two_Stone_1":
                    case "mTip_Two_Stone_2":
                    case "mTip_Two_Stone_3":
                        id = -1;
                        int.TryParse(key.Substring(key.Length - 1), out id);
                        if (id >= 0)
                        {
                            bindingTexture = mStoneItemTextureList_Two[ id ];
                        }
                        else
                        {
                            bindingTexture = null;
                        }
                        break;
                    case "mTip_Three_Stone_0":
                    case "mTip_Three_Stone_1":
                    case "mTip_Three_Stone_2":
                    case "mTip_Three_Stone_3":
                        id = -1;
                        int.TryParse(key.Substring(key.Length - 1), out id);
                        if (id >= 0)
                        {
                            bindingTexture = mStoneItemTextureList_Three[ id ];
                        }
                        else
                        {
                            bindingTexture = null;
                        }
                        break;
                    default:
                        bindingTexture = null;
                        break;
                }
                if (bindingTexture != null)
                {
                    // The target UITexture rides along as the callback parameter, so LoadDone
                    // knows which icon receives the picture.
                    Global.netload.LoadData(tUrl, new LoadCallback(LoadDone), bindingTexture, false);
                }
            }
        }
    }

    /// <summary>
    /// Turns the downloaded bytes into a texture, wraps it in a fresh material on the queued icon,
    /// sizes the icon to 52x52 and activates it. When the bytes do not decode, the icon keeps the
    /// null material InitStatus gave it.
    /// </summary>
    void LoadDone(object retValue, object param)
    {
        byte[] tPhotoBuf = retValue as byte[];
        UITexture texture = param as UITexture;
        Texture2D tTexture = Global.byte2texture(tPhotoBuf);
        if (tTexture == null)
        {
            return;
        }
        Material m = new Material(Item_Shader);
        m.mainTexture = tTexture;
        texture.material = m;
        texture.SetDimensions(52, 52);
        texture.gameObject.SetActive(true);
    }
    #endregion

    #region 按钮逻辑
    /// <summary>
    /// 初始化按钮
    /// </summary>
    public void InitButton(Dictionary<string, ItemTipButtonMsg.ClickCallBack> buttonParam)
    {
        // A null map leaves the previous button set and grid position untouched.
        if (buttonParam == null)
        {
            return;
        }
        // The grid is hidden while the buttons change and starts at y -140. Each shown button
        // lifts it by 20, so three buttons end at y -80.
        ButtonGrid.gameObject.SetActive(false);
        ButtonGrid.transform.localPosition = new Vector3(366, -140, 0);
        foreach (ItemTipButtonMsg tButton in mButtonList.Values)
        {
            tButton.gameObject.SetActive(false);
        }
        /**当前显示的按钮数**/
        int tCurButton = 0;
        foreach (string key in buttonParam.Keys)
        {
            // Names without a matching button are skipped: they neither lift the grid nor take a
            // display index.
            if (!mButtonList.ContainsKey(key))
            {
                continue;
            }
            ButtonGrid.transform.localPosition += new Vector3(0, 20, 0);
            mButtonList[ key ].gameObject.SetActive(true);
            // Renames the object to display index plus key, for example "0_UseButton", while the
            // mButtonList key keeps the original name. The index follows the enumeration order of
            // buttonParam.
            mButtonList[ key ].name = tCurButton + "_" + key;
            mButtonList[ key ].SetCallBack(buttonParam[ key ]);
            tCurButton++;
        }
        ButtonGrid.gameObject.SetActive(true);
        ButtonGrid.Reposition();
    }

    /// <summary>
    /// Started at the end of Init; lays the button grid out again 0.2 s later.
    /// </summary>
    IEnumerator DelayButtonGridReposition()
    {
        yield return new WaitForSeconds(0.2f);
        ButtonGrid.Reposition();
    }
    #endregion

    #region 初始化
    /// <summary>
    /// 显示物品desp
    /// </summary>
	public void Init(InterItem interItem, int TypeID = 0, string ItemName = "", bool contrast = true, bool strong = true, int targetId = -1)
    {
        // The scale resets to the camera size before InitStatus clears state, and AdjustScreen at
        // the end multiplies this fresh value.
        this.transform.localScale = DisplayMap.UICameraSize * Vector3.one;
        InitStatus();
        // Type ID priority: a given item's mTypeID wins, then a positive TypeID, then a search of
        // the loaded definitions by exact name.
        if (interItem != null)
        {
            TypeID = interItem.mTypeID;
        }
        else
        {
            if (TypeID <= 0)
            {
                // With no item, no positive ID and an empty name there is nothing to look up, and
                // the panel stays as InitStatus left it, at alpha 0.
                if (ItemName == string.Empty)
                {
                    Debug.Log("所需参数不足");
                    return;
                }
                else
                {
                    bool isFind = false;
                    // Locked like the other cache reads in Init. The search takes the first
                    // definition whose name is exactly equal.
                    lock (Global.mInterClient.mItemDesp2)
                    {
                        foreach (var tItemDef in Global.mInterClient.mItemDesp2.Values)
                        {
                            if (tItemDef.mName == ItemName)
                            {
                                isFind = true;
                                TypeID = tItemDef.mTypeID;
                                break;
                            }
                        }
                        if (isFind == false)
                        {
                            // For an unknown name, Init asks for the definition by name, shows the
                            // panel object and replays the whole call after 0.5 s with the same
                            // arguments. The replay repeats until the name resolves, InitStatus
                            // stops it, or the panel object is deactivated.
                            Global.mInterClient.GetItemDesp(0, ItemName);
                            Dictionary<string, object> tData = new Dictionary<string, object>();
                            tData.Add("interItem", interItem);
                            tData.Add("TypeID", TypeID);
                            tData.Add("ItemName", ItemName);
                            tData.Add("contrast", contrast);
                            tData.Add("strong", strong);
                            tData.Add("targetId", targetId);
                            gameObject.SetActive(true);
                            // Started by name so that StopCoroutine with the same string in
                            // InitStatus can cancel it.
                            StartCoroutine("UpdataInterDef", tData);
                            return;
                        }
                    }
                }
            }
        }
        InterItemDef interItemDef = null;
        string item_IconPicName;
        string sprite_BG_Url;
        lock (Global.mInterClient.mItemDesp2)
        {
            // Same request-and-retry path when the definition for the ID is not loaded yet, this
            // time requested by ID.
            if (!Global.mInterClient.mItemDesp2.ContainsKey(TypeID))
            {
                Global.mInterClient.GetItemDesp(TypeID, string.Empty);
                Dictionary<string, object> tData = new Dictionary<string, object>();
                tData.Add("interItem", interItem);
                tData.Add("TypeID", TypeID);
                tData.Add("ItemName", ItemName);
                tData.Add("contrast", contrast);
                tData.Add("strong", strong);
                tData.Add("targetId", targetId);
                gameObject.SetActive(true);
                StartCoroutine("UpdataInterDef", tData);
                return;
            }
            interItemDef = Global.mInterClient.mItemDesp2[TypeID];
            itemDef1 = interItemDef;
            // Icon URLs are built as "data/i/" + the converted icon ID + ".png".
            item_IconPicName = ToolsID2String.tran(Global.mInterClient.mItemDesp2[ TypeID ].mIconID);
            sprite_BG_Url = "data/i/" + item_IconPicName + ImageFormat;
            mTip_BG_One.mTypeID = TypeID;

            SetItemColor(TypeID, 0);
            // Gem sockets: with a real item, the four socket contents come from its equip position
            // and targetId; without one, null makes SetStoneTexture show four empty sockets.
            if (EquipUtil.IsCanGemEquip(interItemDef.mTypeID))
            {
                if (interItem != null)
                {
                    InterMsg.EquipGemInfo tInfo = EquipUtil.GetEquipGemInfo(interItem.mPosition, targetId);
                    List<int> tStone = new List<int> { tInfo.mHoldItemId1, tInfo.mHoldItemId2, tInfo.mHoldItemId3, tInfo.mHoldItemId4 };
                    SetStoneTexture(tStone, "One", interItemDef);
                }
                else
                {
                    SetStoneTexture(null, "One", interItemDef);
                }
            }
        }
        InterItemDef interItemDef1 = null;
        InterItemDef interItemDef2 = null;
        InterItem interItem1 = null;
        InterItem interItem2 = null;

        // Comparison items are fetched only when contrast is set. Helper index 0 feeds column two
        // and index 1 feeds column three.
        if (contrast)
        {
            interItemDef1 = helper.GetItemDef(TypeID, 0, out interItem1);
            interItemDef2 = helper.GetItemDef(TypeID, 1, out interItem2);
        }
        //通常不常发生
        bool showStrong = false;
        // showStrong is true only when the first comparison exists and the second does not.
        if (interItemDef1 != null && interItemDef2 == null)
        {
            showStrong = true;
        }
        // The main column's tip is built against the first comparison, which may be null.
        mMainTips = Global.mInterClient.ItemTip(interItem, interItemDef, interItem1, interItemDef1, showStrong, false, strong, targetId);
        SetUpgradeCount(interItem, "One");
        // Queued under its slot key before UpdateIcon, so the scan finds the main icon.
        UpdataIconQueue.Add("mTip_BG_One", sprite_BG_Url);
        UpdateIcon(sprite_BG_Url);

        //对比
        if (interItemDef1 != null)
        {
            // Column two shows the first comparison, with its tip built against the main item;
            // column three, below, shows the second.
            itemDef2 = interItemDef1;
            mOneTips = Global.mInterClient.ItemTip(interItem1, interItemDef1, interItem, interItemDef, true, false, strong, -1);
            mTip_Obj_Two.SetActive(true);
            SetUpgradeCount(interItem1, "Two");
            // 显示角色名称/头像
            int roleId = helper.CheckRoleId(TypeID, 0);
            // Column two's icon and quality effect come from the definition of the id CheckRoleId
            // returns, not from interItemDef1. When that id is 0, neither is set here.
            if (roleId != 0)
            {
                lock (Global.mInterClient.mItemDesp2)
                {
                    // Indexing mItemDesp2 directly requires the role definition to be loaded
                    // already; a missing id throws KeyNotFoundException.
                    item_IconPicName = ToolsID2String.tran(Global.mInterClient.mItemDesp2[roleId].mIconID);
                    sprite_BG_Url = "data/i/" + item_IconPicName + ImageFormat;
                    SetItemColor(roleId, 1);
                }
                // Only one of the two branches that queue "mTip_BG_Two" runs per Init, so this Add
                // does not collide.
                UpdataIconQueue.Add("mTip_BG_Two", sprite_BG_Url);
                UpdateIcon(sprite_BG_Url);
                mTip_BG_Two.IconUrl = sprite_BG_Url;
                mTip_BG_Two.mTypeID = roleId;
            }
            if (EquipUtil.IsCanGemEquip(interItemDef1.mTypeID))
            {
                if (interItem1 != null)
                {
                    InterMsg.EquipGemInfo tInfo = EquipUtil.GetEquipGemInfo(interItem1.mPosition, targetId);
                    List<int> tStone = new List<int> { tInfo.mHoldItemId1, tInfo.mHoldItemId2, tInfo.mHoldItemId3, tInfo.mHoldItemId4 };
                    SetStoneTexture(tStone, "Two", interItemDef1);
                }
                else
                {
                    SetStoneTexture(null, "Two", interItemDef1);
                }
            }
            // Column three appears only when the first comparison also exists.
            if (interItemDef2 != null)
            {
                itemDef3 = interItemDef2;
                mTwoTips = Global.mInterClient.ItemTip(interItem2, interItemDef2, interItem, interItemDef, true, false, strong, -1);
                mTip_Obj_Three.SetActive(true);
                SetUpgradeCount(interItem2, "Three");

                roleId = helper.CheckRoleId(TypeID, 1);
                if (roleId != 0)
                {
                    lock (Global.mInterClient.mItemDesp2)
                    {
                        item_IconPicName = ToolsID2String.tran(Global.mInterClient.mItemDesp2[roleId].mIconID);
                        sprite_BG_Url = "data/i/" + item_IconPicName + ImageFormat;
                        SetItemColor(roleId, 2);
                    }
                    UpdataIconQueue.Add("mTip_BG_Three", sprite_BG_Url);
                    UpdateIcon(sprite_BG_Url);
                    mTip_BG_Three.IconUrl = sprite_BG_Url;
                    mTip_BG_Three.mTypeID = roleId;
                }
                if (EquipUtil.IsCanGemEquip(interItemDef2.mTypeID))
                {
                    if (interItem2 != null)
                    {
                        InterMsg.EquipGemInfo tInfo = EquipUtil.GetEquipGemInfo(interItem2.mPosition, targetId);
                        List<int> tStone = new List<int> { tInfo.mHoldItemId1, tInfo.mHoldItemId2, tInfo.mHoldItemId3, tInfo.mHoldItemId4 };
                        SetStoneTexture(tStone, "Three", interItemDef2);
                    }
                    else
                    {
                        SetStoneTexture(null, "Three", interItemDef2);
                    }
                }
            }
            else
            {
                mTip_Obj_Three.SetActive(false);
            }
        }
        else
        {
            mTip_Obj_Three.SetActive(false);
            if (interItemDef2 != null)
            {
                // Without a first comparison, the second one, if any, moves into column two, and
                // its name gets a green prefix in label color markup. This requires ItemTip's
                // result to hold a Name entry.
                mOneTips = Global.mInterClient.ItemTip(interItem2, interItemDef2, interItem, interItemDef, true, false, strong, -1);
                mOneTips[ "Name" ] = "[00ff00]" + PromptString.cItemTipEquiped + "[-]" + mOneTips[ "Name" ];
                mTip_Obj_Two.SetActive(true);
                SetUpgradeCount(interItem2, "Two");

                // The role is looked up with index 1 because this column holds the second
                // comparison.
                int tRoleId = helper.CheckRoleId(TypeID, 1);
                if (tRoleId != 0)
                {
                    lock (Global.mInterClient.mItemDesp2)
                    {
                        item_IconPicName = ToolsID2String.tran(Global.mInterClient.mItemDesp2[tRoleId].mIconID);
                        sprite_BG_Url = "data/i/" + item_IconPicName + ImageFormat;
                        SetItemColor(tRoleId, 1);
                    }
                    UpdataIconQueue.Add("mTip_BG_Two", sprite_BG_Url);
                    UpdateIcon(sprite_BG_Url);
                    mTip_BG_Two.IconUrl = sprite_BG_Url;
                    mTip_BG_Two.mTypeID = tRoleId;
                }
                if (EquipUtil.IsCanGemEquip(interItemDef2.mTypeID))
                {
                    if (interItem2 != null)
                    {
                        InterMsg.EquipGemInfo tInfo = EquipUtil.GetEquipGemInfo(interItem2.mPosition, targetId);
                        List<int> tStone = new List<int> { tInfo.mHoldItemId1, tInfo.mHoldItemId2, tInfo.mHoldItemId3, tInfo.mHoldItemId4 };
                        SetStoneTexture(tStone, "Two", interItemDef2);
                    }
                    else
                    {
                        SetStoneTexture(null, "Two", interItemDef2);
                    }
                }
            }
            else
            {
                mTip_Obj_Two.SetActive(false);
            }
        }
        // Calling Init while the panel is already visible marks the tip as not ready to close
        // instead of toggling its activation.
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }
        else
        {
            readyClose = false;
        }
        // Effects and tags use the colors and definitions stored above. CheckDesp receives null
        // textures, so InitPos later hands null to every ScaleHander.
        StartItemEffect();
        StartSpriteTag();
        CheckDesp(null, null, null, interItem, interItem1, interItem2);
        AdjustScreen();
        StartCoroutine(DelayButtonGridReposition());
    }

    /// <summary>
    /// 开始初始化面板，清空数据
    /// </summary>
    public void InitStatus()
    {
        // Cancels any pending UpdataInterDef retry, so only the newest Init request can finish.
        StopCoroutine("UpdataInterDef");
        // Comparison columns are parked at (-105, -62.8, -40) until InitPos lines them up beside
        // column one.
        mTip_Obj_One.transform.localPosition = Vector3.zero;
        mTip_Obj_Two.transform.localPosition = new Vector3(-105f, -62.8f, -40f);
        mTip_Obj_Three.transform.localPosition = new Vector3(-105f, -62.8f, -40f);
        this.transform.localPosition = new Vector3(0, 62, -200);
        // Null materials blank the icons until new downloads land, so a failed load never shows
        // the previous item's picture.
        mTip_BG_One.ItemIcon.material = null;
        mTip_BG_Two.ItemIcon.material = null;
        mTip_BG_Three.ItemIcon.material = null;
        mMainTips = null;
        mOneTips = null;
        mTwoTips = null;
        // Alpha 0 keeps the panel invisible while it is rebuilt; SetMainPanelAlpha sets it back to
        // 1 after layout.
        mItemTipPanel.alpha = 0f;

        Binding_Sprite_Main.mainTexture = Res_Default;
        Binding_Sprite_One.mainTexture = Res_Default;
        Binding_Sprite_Two.mainTexture = Res_Default;

        for (int i = 0; i < mLabelTipData_One.Count; i++)
        {
            mLabelTipData_One[ i ].text = string.Empty;
            mLabelTipData_One[ i ].gameObject.SetActive(false);
        }
        for (int i = 0; i < mLabelTipData_Two.Count; i++)
        {
            mLabelTipData_Two[ i ].text = string.Empty;
            mLabelTipData_Two[ i ].gameObject.SetActive(false);
        }
        for (int i = 0; i < mLabelTipData_Three.Count; i++)
        {
            mLabelTipData_Three[ i ].text = string.Empty;
            mLabelTipData_Three[ i ].gameObject.SetActive(false);
        }
        // Required before Init queues icons again, because UpdataIconQueue.Add throws on a
        // repeated slot key.
        UpdataIconQueue.Clear();
        for (int i = 0; i < mStoneItemTextureList_One.Count; i++)
        {
            mStoneItemTextureList_One[ i ].material = null;
            mStoneItemTextureList_Two[ i ].material = null;
            mStoneItemTextureList_Three[ i ].material = null;
        }
        // Exactly four sockets per column are hidden. SetDesp reactivates a column's sockets only
        // when its tip has a Stone row.
        for (int i = 0; i < 4; i++)
        {
            mStoneItemList_One[ i ].gameObject.SetActive(false);
            mStoneItemList_Two[ i ].gameObject.SetActive(false);
            mStoneItemList_Three[ i ].gameObject.SetActive(false);
        }
        if (mTargetTip != null)
        {
            if (mTargetTip.activeSelf)
            {
                mTargetTip.SetActive(false);
            }
            mTargetTip = null;
        }
    }

    void AdjustClickClose()
    {
        // Puts ClickClose at the negation of Content's x and y while keeping its own z; for
        // example, Content at (207, 232) gives (-207, -232).
        Vector3 basePos = ClickClose.localPosition;
        basePos.x = -Content.transform.localPosition.x;
        basePos.y = -Content.transform.localPosition.y;
        ClickClose.localPosition = basePos;
    }
    #endregion

    #region 设置镶嵌凹槽信息
    /// <param name="stoneID">穿戴中的物品的宝石id列表，这个是服务器给出的，存在角色面板的itemarr数组中</param>
    /// <param name="tag">区分tip是主控制tip还是副控制tip</param>
    /// <param name="interItemDef">凹槽类型，是用背包里的名为argsName的字段给出来的</param>
    private void SetStoneTexture(List<int> stoneID, string tag, InterMsg.InterItemDef interItemDef)
    {
        string mInterItem_IconPicName;
        string tDownUrl;
        List<UITexture> tList;
        // Only "One", "Two" and "Three" get past this switch, so the ring switch below always
        // finds the matching column.
        switch (tag)
        {
            case "One":
                tList = mStoneItemTextureList_One;
                break;

            case "Two":
                tList = mStoneItemTextureList_Two;
                break;

            case "Three":
                tList = mStoneItemTextureList_Three;
                break;
            default:
                return;
        }
        var tRingList = mStoneItemRingList_One;
        switch (tag)
        {
            case "One":
                tRingList = mStoneItemRingList_One;
                break;
            case "Two":
                tRingList = mStoneItemRingList_Two;
                break;
            case "Three":
                tRingList = mStoneItemRingList_Three;
                break;
        }
        int tDefaultSlotType;
        // stoneID holds the four socket contents from EquipGemInfo, where 0 means an empty socket.
        if (stoneID != null)
        {
            for (int i = 0; i < stoneID.Count; i++)
            {
                // 清空图片
                tList[i].mainTexture = null;
                if (stoneID[i] == 0)
                {
                    //结合interItemDef.mHoldType得出该格子是否可镶嵌
                    tDefaultSlotType = (interItemDef.mHoldType >> i * 8 & 0xFF) - 1;
                    // Byte i of mHoldType, minus one, is the socket type. Shift binds tighter than
                    // &, so with mHoldType 0x0201, socket 0 gives 0, socket 1 gives 1 and socket 2
                    // gives -1. A negative value leaves the ring untouched, and an available empty
                    // socket gets a clear ring.
                    if (tDefaultSlotType < 0)
                    {
                        continue;
                    }
                    tRingList[i].color = Color.clear;
                }
                else
                {
                    // The gem level comes from the stone id by integer division: 130205 gives 205
                    // / 100 = 2, a green ring. Levels outside 0 to 5 get a clear ring.
                    int lv = (stoneID[ i ] - 130000) / 100;
                    switch (lv)
                    {
                        case 0:
                            tRingList[ i ].color = mPurpleColor;
                            break;
                        case 1:
                            tRingList[ i ].color = mOrangeColor;
                            break;
                        case 2:
                            tRingList[ i ].color = Color.green;
                            break;
                        case 3:
                            tRingList[ i ].color = Color.red;
                            break;
                        case 4:
                            tRingList[ i ].color = mBlueColor;
                            break;
                        case 5:
                            tRingList[ i ].color = mYellowColor;
                            break;
                        default:
                            tRingList[ i ].color = Color.clear;
                            break;
                    }

                    // Stones with no loaded definition keep the blank texture and their current
                    // size.
                    if (Global.mInterClient.mItemDesp2.ContainsKey(stoneID[ i ]))
                    {
                        var interltem = Global.mInterClient.mItemDesp2[ stoneID[ i ] ];
                        mInterItem_IconPicName = ToolsID2String.tran(Global.mInterClient.mItemDesp2[ interltem.mTypeID ].mIconID);
                        tDownUrl = "data/i/" + mInterItem_IconPicName + ImageFormat;
                        Global.netload.LoadData(tDownUrl, new LoadCallback(LoadDone1), tList[ i ], false);
                        //设置宝石大小
                        string temp = interltem.mTypeID.ToString();
                        // Icon size grows with the last two digits of the stone's type id, capped
                        // at 10: an id ending in 07 gives 30 + 7*3 = 51 px square, and one ending
                        // in 15 is capped to 60.
                        int type = 0;
                        int.TryParse(temp.Substring(temp.Length - 2), out type);
                        type = type > 10 ? 10 : type;
                        tList[ i ].width = 30 + type * 3;
                        tList[ i ].height = 30 + type * 3;
                    }
                }
            }
        }
        else
        {
            // With no socket data, all four slots are blanked and their rings cleared.
            for (int i = 0; i < 4; i++)
            {
                // 清空图片
                tList[i].mainTexture = null;
                tDefaultSlotType = (interItemDef.mHoldType >> i * 8 & 0xFF) - 1;
                tRingList[i].color = Color.clear;
            }
        }
    }

    /// <summary>
    /// Unlike LoadDone, this sets the socket texture directly and keeps the socket's material and
    /// size; undecodable data leaves the slot blank.
    /// </summary>
    void LoadDone1(object retValue, object param)
    {
        byte[] tPhotoBuf = retValue as byte[];
        UITexture tTexture = param as UITexture;
        Texture2D t2dTexture = Global.byte2texture(tPhotoBuf);
        if (t2dTexture != null)
        {
            tTexture.mainTexture = t2dTexture;
        }
    }
    #endregion

    #region 设置强化信息
    private void SetUpgradeCount(InterMsg.InterItem interItem, string tag)
    {
        int UpgradeCount;
        List<UISprite> tList = null;
        UILabel tLabel = null;
        switch (tag)
        {
            case "One":
                tList = mUpgradeCountList_One;
                tLabel = mLabelUpgradeCount_One;
                break;

            case "Two":
                tList = mUpgradeCountList_Two;
                tLabel = mLabelUpgradeCount_Two;
                break;

            case "Three":
                tList = mUpgradeCountList_Three;
                tLabel = mLabelUpgradeCount_Three;
                break;
        }

        // Every crown and the label are reset first, so a null item or zero upgrades leaves the
        // column without crowns. tag must be "One", "Two" or "Three", since other values leave
        // tList null.
        for (int i = 0; i < tList.Count; i++)
        {
            tList[ i ].gameObject.SetActive(false);
        }
        tLabel.text = string.Empty;
        if (interItem == null || interItem.mUpgradeCount == 0)
        {
            return;
        }
        //强化等级
        UpgradeCount = interItem.mUpgradeCount;
        //强化等级显示
        tLabel.text = "+" + UpgradeCount;
        // The first UpgradeCount crowns are lit and the rest are dark: +3 with five crowns gives
        // three huangguan_a and two huangguan_b. Counts beyond the list length light every crown.
        for (int i = 0; i < tList.Count; i++)
        {
            if (UpgradeCount != 0)
            {
                tList[ i ].spriteName = "huangguan_a";
                UpgradeCount--;
            }
            else
            {
                tList[ i ].spriteName = "huangguan_b";	//暗的皇冠
            }
            tList[ i ].gameObject.SetActive(true);
        }
    }
    #endregion

    #region 拼接tip
    private void CheckDesp(Texture2D des, Texture2D des1, Texture2D des2, InterMsg.InterItem interItem_One, InterMsg.InterItem interItem_Two, InterMsg.InterItem interItem_Three)
    {
        // Column i draws on index i of mCubeBoxList and of the name, power and power-tip lists,
        // and on offset1 to offset3, so each of those lists needs three entries.
        if (mMainTips != null)
        {
            SetDesp(mMainTips, mLabelTipData_One, mSeparated_One, mStoneItemList_One, mUpgradeCountList_One, mCubeBoxList[ 0 ],
                    interItem_One, mLabel_Item_Name[ 0 ], mLabel_Item_Power[ 0 ],
                    mLabel_Item_PowerTips[ 0 ], offset1);
        }
        if (mOneTips != null)
        {
            SetDesp(mOneTips, mLabelTipData_Two, mSeparated_Two, mStoneItemList_Two, mUpgradeCountList_Two, mCubeBoxList[ 1 ],
                interItem_Two, mLabel_Item_Name[ 1 ], mLabel_Item_Power[ 1 ],
                    mLabel_Item_PowerTips[ 1 ], offset2);
        }
        if (mTwoTips != null)
        {
            SetDesp(mTwoTips, mLabelTipData_Three, mSeparated_Three, mStoneItemList_Three, mUpgradeCountList_Three, mCubeBoxList[ 2 ],
                interItem_Three, mLabel_Item_Name[ 2 ], mLabel_Item_Power[ 2 ],
                mLabel_Item_PowerTips[ 2 ], offset3);
        }
        // Layout is followed 0.05 s later by InitPos and another 0.05 s later by full panel alpha,
        // leaving about 0.1 s between layout and the panel becoming visible.
        StartCoroutine(wait(des, des1, des2));
    }

    /// <summary>
    /// 按顺序填充tip描述并排版
    /// </summary>
    private void SetDesp(Dictionary<string, string> param, List<UILabel> labelList, List<UISprite> separated, List<Transform> stoneItemList, List<UISprite> upgradeCountList, UISprite box, InterItem interItem, UILabel labelName, UILabel labelPower, GameObject powerTips, Transform allOffset)
    {
        // Running index into both labelList and separated. A Need row uses two labels and advances
        // it by 2; every other row advances it by 1.
        int labelCount = 0; //用labelList中label的计数
        int pass = 0;
        List<TipsItem> tips = new List<TipsItem>();

        // Rows appear in this fixed order. Missing or empty keys are skipped, and keys other than
        // these and Name or Power are never shown.
        string[] sequence = {
				"Need",
				"UpgradeCount",
				"Dissipative",
				"Attribute",
				"Suit",
				"ShenQi",
				"Strengthen",
				"Wash",
				"Stone",
				"SellPrice",
				"Desp"
			};
        #region 处理第一组，名称与势力属性
        //设置第一行的名字
        if (param.ContainsKey("Name"))
            labelName.text = TipStringHander(param[ "Name" ]);

        //设置第一行的势力属性
        if (param.ContainsKey("Power") && !param[ "Power" ].Equals(string.Empty))
        {
            // A non-empty Power value shows the header's power line and its tip board; otherwise
            // both are cleared and hidden.
            labelPower.text = param[ "Power" ];
            powerTips.SetActive(true);
        }
        else
        {
            labelPower.text = string.Empty;
            powerTips.SetActive(false);
        }
        #endregion

        for (int num = 0; num < sequence.Length; num++)
        {
            if (param.ContainsKey(sequence[ num ]) && param[ sequence[ num ] ] != string.Empty)
            {
                TipsItem tip = new TipsItem();
                if (sequence[ num ] == "Need")
                {
                    // TipStringNeedHander fills the two-label Need row from labelList; Reposition
                    // later places the second label beside or below the first.
                    tip = helper.TipStringNeedHander(tip, param[ sequence[ num ] ], labelList);
                    tip.mTipsType = TipsItem.TipsType.Need;
                    tips.Add(tip);

                    // The current key is still in param here, so this count includes it. A
                    // separator follows every row except UpgradeCount, and Reposition hides
                    // whichever separator ends up last.
                    if (param.Count > 0)
                    {
                        // 横线
                        if (separated.Count > labelCount)
                        {
                            tip = new TipsItem();
                            tip.mTipsType = TipsItem.TipsType.Separated;
                            tip.mSeparatedSprite = separated[ labelCount ];
                            tips.Add(tip);
                        }
                        else
                        {
                            // 复制横线
                            tip = new TipsItem();
                            // When the separator list runs short, the first separator is cloned
                            // under the same parent and the clone is kept for later showings.
                            UISprite tLabel = UnityEngine.Object.Instantiate(separated[ 0 ].gameObject).GetComponent<UISprite>();
                            tLabel.gameObject.transform.parent = separated[ 0 ].gameObject.transform.parent;
                            tLabel.gameObject.transform.localScale = Vector3.one;

                            tip.mTipsType = TipsItem.TipsType.Separated;
                            tip.mSeparatedSprite = tLabel;
                            separated.Add(tLabel);
                            tips.Add(tip);
                        }
                    }
                    labelCount += 2;
                    // Removing shown keys changes the caller's tip dictionary itself.
                    param.Remove(sequence[ num ]);
                    continue;
                }
                // Labels are reused by index, and a short list gets a clone of label 0 appended.
                if (labelList.Count > labelCount)
                {
                    labelList[ labelCount ].text = TipStringHander(param[ sequence[ num ] ]);
                }
                else
                {
                    // 复制文本
                    UILabel tLabel = UnityEngine.Object.Instantiate(labelList[ 0 ].gameObject).GetComponent<UILabel>();
                    tLabel.gameObject.transform.parent = labelList[ 0 ].gameObject.transform.parent;
                    tLabel.gameObject.transform.localScale = Vector3.one;
                    tLabel.text = TipStringHander(param[ sequence[ num ] ]);//这句话是重要是因为第一句话会让labellist[0]变成空，所以要再赋一次值
                    labelList.Add(tLabel);
                }
                // Reset on every row, since reused labels keep whatever size they had before.
                labelList[ labelCount ].fontSize = 22;
                tip.mDesp = labelList[ labelCount ];
                switch (sequence[ num ])
                {
                    // A Stone row turns on every socket root of its column so that Reposition can
                    // place them under the label.
                    case "Stone":
                        tip.mTipsType = TipsItem.TipsType.Stone;
                        tip.mStoneItemList = stoneItemList;
                        foreach (Transform _trans in stoneItemList)
                        {
                            _trans.gameObject.SetActive(true);
                        }
                        break;
                    case "Power":
                        labelList[ labelCount ].fontSize = 24;
                        break;
                    // An UpgradeCount row also shifts the whole column's offset to y -26, and
                    // Reposition pins this row at a fixed height.
                    case "UpgradeCount":
                        tip.mTipsType = TipsItem.TipsType.UpgradeCount;
                        tip.mUpgradeCountList = upgradeCountList;
                        //强化特殊设置偏移
                        TransformUtil.SetY(allOffset, -26);
                        break;

                }
                tips.Add(tip);
                // 横线
                if (param.Count > 0 && !sequence[ num ].Equals("UpgradeCount"))
                {
                    if (separated.Count > labelCount)
                    {
                        tip = new TipsItem();
                        tip.mTipsType = TipsItem.TipsType.Separated;
                        tip.mSeparatedSprite = separated[ labelCount ];
                        tips.Add(tip);
                    }
                    else
                    {
                        // 复制横线
                        tip = new TipsItem();
                        UISprite tLabel = UnityEngine.Object.Instantiate(separated[ 0 ].gameObject).GetComponent<UISprite>();
                        tLabel.gameObject.transform.parent = separated[ 0 ].gameObject.transform.parent;
                        tLabel.gameObject.transform.localScale = Vector3.one;

                        tip.mTipsType = TipsItem.TipsType.Separated;
                        tip.mSeparatedSprite = tLabel;
                        separated.Add(tLabel);
                        tips.Add(tip);
                    }
                }
                labelCount++;
                param.Remove(sequence[ num ]);
            }
            else
            {
                pass++;
            }
        }
        Reposition(tips, box);
    }

    /// <summary>
    /// 排版
    /// </summary>
    /// <param name="tips"></param>
    private void Reposition(List<TipsItem> tips, UISprite box)
    {
        //起始坐标
        float x = mTip_BG_One.BgSprite.transform.localPosition.x + 30;
        // Rows stack downward from y 77. Each row sits at -y, and y then grows by the row's
        // height, so a 40-high row at y 77 sits at -77 and the next row starts at 117. x is taken
        // from column one's background for every column.
        float y = 77;
        box.transform.localPosition = new Vector3(-70, 62, 0);
        int needCount_forStone = 0;
        for (int i = 0; i < tips.Count; i++)
        {
            switch (tips[ i ].mTipsType)
            {
                #region Normal
                case TipsItem.TipsType.Normal://正常
                    tips[ i ].mDesp.transform.localPosition = new Vector3(x, -y, 0);
                    y += tips[ i ].mDesp.height;
                    tips[ i ].mDesp.gameObject.SetActive(true);
                    break;
                #endregion
                #region Need
                case TipsItem.TipsType.Need://需求
                    tips[ i ].mDesp.transform.localPosition = new Vector3(x, -y, 0);
                    // The second Need label shares the line when its text contains 耐久 and drops 50
                    // lower otherwise. Either way, y advances only by the first label's height.
                    if (tips[ i ].mDesp1.text.Contains("耐久"))
                    {
                        tips[ i ].mDesp1.transform.localPosition = new Vector3(x + 175, -y, 0);
                    }
                    else
                    {
                        tips[ i ].mDesp1.transform.localPosition = new Vector3(x + 175, -y - 50, 0);
                    }
                    y += tips[ i ].mDesp.height;
                    tips[ i ].mDesp.gameObject.SetActive(true);
                    tips[ i ].mDesp1.gameObject.SetActive(true);
                    break;
                #endregion
                #region UpgradeCount
                case TipsItem.TipsType.UpgradeCount:
                    // The upgrade row ignores the running y: its label sits at y 74, its crowns at
                    // x 21 + 24j and y 65 (21, 45, 69, ...), and y does not advance.
                    tips[ i ].mDesp.transform.localPosition = new Vector3(x, 74, 0);
                    //Reposition 时重设前，设成前一次时的坐标
                    for (int j = 0; j < tips[ i ].mUpgradeCountList.Count; j++)
                    {
                        tips[ i ].mUpgradeCountList[ j ].transform.localPosition = new Vector3(21 + 24 * j, 65, 0);
                    }
                    tips[ i ].mDesp.gameObject.SetActive(true);
                    break;
                #endregion
                #region Stone
                case TipsItem.TipsType.Stone:
                    tips[ i ].mDesp.transform.localPosition = new Vector3(x, -y, 0);
                    // Sockets hang below the Stone label 48 apart by list index, starting 70 below
                    // it, or 83 below when the label contains 魔法上限. At y 200, socket 0 sits at
                    // -270 and socket 1 at -318. Inactive sockets are skipped but keep their index
                    // spacing.
                    for (int j = 0; j < tips[ i ].mStoneItemList.Count; j++)
                    {
                        if (!tips[ i ].mStoneItemList[ j ].gameObject.activeSelf)
                        {
                            continue;
                        }
                        if (tips[ i ].mDesp.text.Contains("魔法上限"))
                        {
                            tips[ i ].mStoneItemList[ j ].transform.localPosition = new Vector3(x + 35, (-y - 83) + (j - needCount_forStone) * -48, 0);

                        }
                        else
                        {
                            tips[ i ].mStoneItemList[ j ].transform.localPosition = new Vector3(x + 35, (-y - 70) + (j - needCount_forStone) * -48, 0);

                        }
                    }
                    y += tips[ i ].mDesp.height;
                    tips[ i ].mDesp.gameObject.SetActive(true);
                    break;
                #endregion
                #region Separated
                case TipsItem.TipsType.Separated://横线
                    // A separator that ends the list is hidden and zeroed. Others are centred in a
                    // 26-unit gap: at y 100 one sits at -113, and y becomes 126.
                    if (i == tips.Count - 1)
                    {
                        tips[ i ].mSeparatedSprite.transform.localPosition = Vector3.zero;
                        tips[ i ].mSeparatedSprite.gameObject.SetActive(false);
                    }
                    else
                    {
                        int separated_height = 26;
                        tips[ i ].mSeparatedSprite.transform.localPosition = new Vector3(-61, -y - separated_height * 0.5f, 0);
                        y += separated_height;
                        tips[ i ].mSeparatedSprite.gameObject.SetActive(true);
                    }
                    break;
                    #endregion
            }
        }

        box.width = 380;
        // Box height spans from -66 down to the final y: y 500 gives 566, which the minimum below
        // then raises to 643 times the camera's orthographic size.
        box.height = Mathf.Abs((-66) - (int)y);
        // 为了使得下面调用SpringPanel获取后UIPanel的分离度是固定的，而mask背景又是动态变换，可能出现高度过小情况，因此此处设置最小高度为 643
        if (box.height < 643)
        {
            box.height = (int)(643 * UICamera.mainCamera.orthographicSize);
        }
    }

    IEnumerator wait(Texture2D des, Texture2D des1, Texture2D des2)
    {
        yield return new WaitForSeconds(0.05f);
        InitPos(des, des1, des2);
        StartCoroutine(SetMainPanelAlpha());
    }

    IEnumerator SetMainPanelAlpha()
    {
        yield return new WaitForSeconds(0.05f);
        mItemTipPanel.alpha = 1f;
    }
    #endregion

    #region 设置绑定状态
    private void SetBindingSprite(InterMsg.InterItem item, UITexture TargetSprite)
    {
        //1：绑定标记，2：拥有者绑定标记
        if ((item.mItemFlags & 1) != 0
            || !InterItemDef.IsDissipative(item.mTypeID))
        {
            // Flag bit 1 always means bound. Bit 2 counts only for items that are not dissipative,
            // so a dissipative item with flags 2 shows unbound. item must not be null.
            if ((item.mItemFlags & 1) != 0)
            {
                TargetSprite.mainTexture = Res_Binding;
            }
            else if ((item.mItemFlags & 2) != 0)
            {
                TargetSprite.mainTexture = Res_Binding;
            }
            else
            {
                TargetSprite.mainTexture = Res_UnBinding;
            }
        }
        else
        {
            TargetSprite.mainTexture = Res_UnBinding;
        }
    }
    #endregion

    #region 主控制面板更新当前的物品信息
    IEnumerator UpdataInterDef(object p)
    {
        // Waits 0.5 s after the definition request, then replays Init with the saved arguments.
        // The casts need every key Init stored, with the same boxed types.
        yield return new WaitForSeconds(0.5f);
        Dictionary<string, object> tData = p as Dictionary<string, object>;
        // InitStatus inside Init drops mTargetTip, so it is saved here, then restored and shown
        // afterwards.
        GameObject Tips = mTargetTip;
        Init((InterItem)tData[ "interItem" ], (int)tData[ "TypeID" ], (string)tData[ "ItemName" ], (bool)tData[ "contrast" ], (bool)tData[ "strong" ], (int)tData[ "targetId" ]);
        mTargetTip = Tips;
        if (mTargetTip != null)
        {
            mTargetTip.SetActive(true);
        }
    }
    #endregion

    #region 提示语句处理
    /// <summary>
    /// 描述转换字符串
    /// </summary>
    /// <returns>The tip string hander.</returns>
    /// <param name="desp">Desp.</param>
    private string TipStringHander(string desp)
    {
        // Converts the HTML-like markup of tip texts into label markup. <br> and <br/> become
        // newlines, </br> and </font> vanish, and <font color='#ff0000'>Hot</font> becomes
        // [ff0000]Hot. Every "'>" turns into "]", not only those that close a font tag, and null
        // or empty text comes back unchanged.
        if (!string.IsNullOrEmpty(desp))
        {
            desp = desp.Replace("<br>", "\n");
            desp = desp.Replace("<br/>", "\n");
            desp = desp.Replace("</br>", string.Empty);
            desp = desp.Replace("<font color='#", "[");
            desp = desp.Replace("'>", "]");
            desp = desp.Replace("</font>", string.Empty);
        }
        return desp;
    }
    #endregion

    #region 炫光效果
    private void SetItemColor(int typeID, int num)
    {
        // typeID must be in mItemDesp2, or the indexer throws; Init calls this from inside its
        // lock.
        int tId = Global.mInterClient.mItemDesp2[ typeID ].mQuality;
        //品质颜色提示
        string tColor = EquipUtil.GetEffectColor(tId);
        // A quality with an effect color stores that color and turns the column's effect on.
        // Otherwise only the flag goes off, and the stored color is kept.
        if (!tColor.Equals(string.Empty))
        {
            switch (num)
            {
                case 0:
                    ePanelEffectColor = tColor;
                    ePanelOpenEffect = true;
                    break;
                case 1:
                    mPanelEffectColor = tColor;
                    mPanel1OpenEffect = true;
                    break;
                case 2:
                    mPanel2EffectColor = tColor;
                    mPanel2OpenEffect = true;
                    break;
            }
        }
        else
        {
            switch (num)
            {
                case 0:
                    ePanelOpenEffect = false;
                    break;
                case 1:
                    mPanel1OpenEffect = false;
                    break;
                case 2:
                    mPanel2OpenEffect = false;
                    break;
            }
        }
    }
    #endregion
    #region user logic

    private void InitData()
    {
        // Caches the panels whose alpha SetPanelAlpha sets; panels left null are skipped there.
        if (mTip_Obj_One != null)
        {
            mTip_Panel_One = mTip_Obj_One.GetComponent<UIPanel>();
        }
        if (mTip_BG_One != null)
        {
            mTip_BG_Panel_One = mTip_BG_One.gameObject.GetComponent<UIPanel>();
        }
        if (mTip_BG_Two != null)
        {
            mTip_BG_Panel_Two = mTip_BG_Two.gameObject.GetComponent<UIPanel>();
        }
        // All effect sprites share the atlas held by _UiMsgReceive, which must be set whenever any
        // effect sprite exists.
        if (ItemEffect_One != null)
        {
            ItemEffect_One.atlas = _UiMsgReceive.Res_ItemEffect;
        }
        if (ItemEffect_Two != null)
        {
            ItemEffect_Two.atlas = _UiMsgReceive.Res_ItemEffect;
        }
        if (ItemEffect_Three != null)
        {
            ItemEffect_Three.atlas = _UiMsgReceive.Res_ItemEffect;
        }
        // Each background receives the right anchor, this panel, the shared window and its own
        // column object. Column three is wired only when column two's background exists.
        if (mTip_BG_Two != null)
        {
            mTip_BG_Two.RightAnchor = Global.mRTAnchor.transform;
            mTip_BG_Two.DatePanel = this.gameObject;
            mTip_BG_Two.Panel = Windows_BG;
            mTip_BG_Two.mPanelObj = mTip_Obj_Two;

            if (mTip_BG_Three != null)
            {
                mTip_BG_Three.RightAnchor = Global.mRTAnchor.transform;
                mTip_BG_Three.DatePanel = this.gameObject;
                mTip_BG_Three.Panel = Windows_BG;
                mTip_BG_Three.mPanelObj = mTip_Obj_Three;
            }
        }
        if (mTip_BG_One != null)
        {
            mTip_BG_One.RightAnchor = Global.mRTAnchor.transform;
            mTip_BG_One.DatePanel = this.gameObject;
            mTip_BG_One.Panel = Windows_BG;
            mTip_BG_One.mPanelObj = mTip_Obj_One;
        }
    }

    public void SetLocalPositionX(float x)
    {
        // Moves Content sideways only; the next InitPos may clamp the x again.
        Vector3 pos = Content.transform.localPosition;
        pos.x = x;
        Content.transform.localPosition = pos;
    }

    /// <summary>
    /// 初始化tip面板位置，每个tip高度固定为785
    /// </summary>
    public void InitPos(Texture2D ePanelIcon, Texture2D mPanelIcon, Texture2D mPanelIcon2)
    {
        float maskPanelY = 0f;
        // Resets placement on every showing: the panel position InitStatus set is replaced by
        // zero, and Content always starts at y 232 with its x kept until the clamp below.
        this.gameObject.transform.localPosition = Vector3.zero;
        Content.transform.localPosition = new Vector3(Content.transform.localPosition.x, 232, Content.transform.localPosition.z);
        if (littlePanel != null)
        {
            littlePanel.transform.localPosition = Vector3.zero;
        }
        mTip_BG_One.MaskPanel.clipOffset = Vector2.zero;
        mTip_BG_Two.MaskPanel.clipOffset = Vector2.zero;
        mTip_BG_Three.MaskPanel.clipOffset = Vector2.zero;

        // Every column background is 785 high. Column one is also set 380 wide, which is the step
        // used to place column two to its left.
        int desHeight = 785;
        mTip_BG_One.height = desHeight;
        mTip_BG_One.width = 380;
        mTip_BG_One.ScaleHander(ePanelIcon);

        float itemSpriteHeight = -259f;

        // All three mask clip regions share y -259 while keeping their other components.
        maskPanelY = itemSpriteHeight;

        mTip_BG_One.MaskPanel.baseClipRegion = new Vector4(mTip_BG_One.MaskPanel.baseClipRegion.x, maskPanelY, mTip_BG_One.MaskPanel.baseClipRegion.z, mTip_BG_One.MaskPanel.baseClipRegion.w);
        mTip_BG_One.MaskPanel.transform.localPosition = Vector3.zero;

        // Re-targeting each SpringPanel to zero and enabling it pulls a scrolled mask back to its
        // start.
        SpringPanel spring1 = mTip_BG_One.MaskPanel.GetComponent<SpringPanel>();
        if (spring1 != null)
        {
            spring1.target = Vector3.zero;
            spring1.enabled = true;
        }
        if (this.mTip_Obj_Two != null)
        {
            if (this.mTip_Obj_Two.activeSelf)
            {
                // Column two sits one column-one width to the left of column one, so x 0 and width
                // 380 give -380. Column three steps left again by column two's width.
                if (mTip_Obj_Three.activeSelf)
                {
                    this.mTip_Obj_Two.transform.localPosition = new Vector3(mTip_Obj_One.transform.localPosition.x - mTip_BG_One.width, mTip_Obj_One.transform.localPosition.y, mTip_Obj_One.transform.localPosition.z);
                    mTip_BG_Two.height = desHeight;
                }
                else
                {
                    this.mTip_Obj_Two.transform.localPosition = new Vector3(mTip_Obj_One.transform.localPosition.x - mTip_BG_One.width, mTip_Obj_One.transform.localPosition.y, mTip_Obj_One.transform.localPosition.z);
                    mTip_BG_Two.height = desHeight;
                }
                mTip_BG_Two.ScaleHander(mPanelIcon);

                this.mTip_BG_Two.gameObject.SetActive(true);
                mTip_BG_Two.MaskPanel.baseClipRegion = new Vector4(mTip_BG_Two.MaskPanel.baseClipRegion.x, maskPanelY, mTip_BG_Two.MaskPanel.baseClipRegion.z, mTip_BG_Two.MaskPanel.baseClipRegion.w);
                mTip_BG_Two.MaskPanel.transform.localPosition = Vector3.zero;

                SpringPanel spring2 = mTip_BG_Two.MaskPanel.GetComponent<SpringPanel>();
                if (spring2 != null)
                {
                    spring2.target = Vector3.zero;
                    spring2.enabled = true;
                }
                if (this.mTip_Obj_Three != null)
                {
                    if (this.mTip_Obj_Three.activeSelf)
                    {
                        this.mTip_Obj_Three.transform.localPosition = new Vector3(mTip_Obj_Two.transform.localPosition.x - mTip_BG_Two.width, mTip_Obj_Two.transform.localPosition.y, mTip_Obj_Two.transform.localPosition.z);
                        mTip_BG_Three.height = desHeight;
                        this.mTip_BG_Three.gameObject.SetActive(true);
                        mTip_BG_Three.littlePanel = littlePanel;
                        mTip_BG_Three.ScaleHander(mPanelIcon2);

                        SpringPanel spring00 = mTip_BG_Two.MaskPanel.GetComponent<SpringPanel>(); 
                        if (spring00 != null)
                        {
                            spring00.target = Vector3.zero;
                            spring00.enabled = true;
                        }

                        mTip_BG_Three.MaskPanel.baseClipRegion = new Vector4(mTip_BG_Three.MaskPanel.baseClipRegion.x, maskPanelY, mTip_BG_Three.MaskPanel.baseClipRegion.z, mTip_BG_Three.MaskPanel.baseClipRegion.w);
                        mTip_BG_Three.MaskPanel.transform.localPosition = Vector3.zero;

                        SpringPanel spring3 = mTip_BG_Three.MaskPanel.GetComponent<SpringPanel>();
                        if (spring3 != null)
                        {
                            spring3.target = Vector3.zero;
                            spring3.enabled = true;
                        }
                    }
                }
            }
        }
        this.mTip_BG_One.gameObject.SetActive(true);
        // Sub-panel alphas go to full 0.2 s later, after SetMainPanelAlpha has already set the
        // main panel's alpha.
        StartCoroutine(WaitSetPanelAlpha());
        if (this.mTip_Obj_Two.activeSelf)
        {
            if (this.mTip_Obj_Three.activeSelf)
            {
                // With three columns, Content x is kept at least 207, the value assigned last.
                float start = 160 + (DisplayMap.UICameraSize - 0.8f) / 0.1f * 20;
                start = 207;
                if (Content.transform.localPosition.x < start)
                {
                    Content.transform.localPosition = new Vector3(start, Content.transform.localPosition.y, 0);
                }
            }
            else
            {
                // With two columns, Content x stays at least 641 to the right of the negated
                // anchor x: anchor x 640 gives a minimum of 1.
                if (Content.transform.localPosition.x - 641f < -Global.mRTAnchor.transform.localPosition.x)
                {
                    Content.transform.localPosition = new Vector3(-Global.mRTAnchor.transform.localPosition.x + 641f, Content.transform.localPosition.y, 0);
                }
            }
        }
        else
        {
            // With one column the margin is 210: anchor x 640 gives a minimum Content x of -430.
            if (Content.transform.localPosition.x - (200 + 10) < -Global.mRTAnchor.transform.localPosition.x)
            {
                Content.transform.localPosition = new Vector3(-Global.mRTAnchor.transform.localPosition.x + (200 + 10) , Content.transform.localPosition.y, 0);
            }
        }
    }

    IEnumerator WaitSetPanelAlpha()
    {
        yield return new WaitForSeconds(0.2f);
        SetPanelAlpha(true);
    }

    #region 加载点击tips面板协助
    public void Tip_Click()
    {
        // Marks the tip as not ready to close, as calling Init on an already visible panel does.
        readyClose = false;
    }
    #endregion

    //是否强制Panel显示状态
    public void SetPanelAlpha(bool FullAlpha)
    {
        // SetAlpha skips null cached panels, but the three label panels are reactivated afterwards
        // and must be assigned.
        float tValue = FullAlpha ? 1f : 0f;
        SetAlpha(mTip_Panel_One, tValue);
        SetAlpha(mTip_BG_Panel_One, tValue);
        SetAlpha(mTip_LabeL_Panel_One, tValue);
        // Set mTip_BG_Two Panel
        SetAlpha(mTip_BG_Panel_Two, tValue);
        SetAlpha(mTip_LabeL_Panel_Two, tValue);

        SetAlpha(mTip_LabeL_Panel_Two, tValue);
        SetAlpha(mTip_LabeL_Panel_Three, tValue);
        mTip_LabeL_Panel_One.gameObject.SetActive(true);
        mTip_LabeL_Panel_Two.gameObject.SetActive(true);
        mTip_LabeL_Panel_Three.gameObject.SetActive(true);
    }

    private void SetAlpha(UIPanel panel, float value)
    {
        if (panel != null)
        {
            panel.alpha = value;
        }
    }


    public void CloseTip()
    {
        // Reverses a showing: hides the target tip, the buttons and every separator including
        // clones, and sets alpha to 0. It then deactivates the backgrounds and the panel, which
        // ends its coroutines, and clears icon URLs, type IDs and any UpgradeCount offset.
        Global.OpenCloseSound();
        if (mTargetTip != null)
        {
            if (mTargetTip.activeSelf)
            {
                mTargetTip.SetActive(false);
            }
            mTargetTip = null;
        }
        for (int i = 0; i < ButtonArr.Count; i++)
        {
            ButtonArr[ i ].gameObject.SetActive(false);
        }
        for (int i = 0; i < mSeparated_One.Count; i++)
        {
            mSeparated_One[ i ].gameObject.SetActive(false);
        }
        for (int i = 0; i < mSeparated_Two.Count; i++)
        {
            mSeparated_Two[ i ].gameObject.SetActive(false);
        }
        for (int i = 0; i < mSeparated_Three.Count; i++)
        {
            mSeparated_Three[ i ].gameObject.SetActive(false);
        }

        SetPanelAlpha(false);
        mTip_BG_One.gameObject.SetActive(false);
        mTip_BG_Two.gameObject.SetActive(false);
        mTip_BG_Three.gameObject.SetActive(false);
        this.gameObject.SetActive(false);
        mTip_BG_One.IconUrl = string.Empty;
        mTip_BG_Two.IconUrl = string.Empty;
        mTip_BG_Three.IconUrl = string.Empty;
        mTip_BG_One.mTypeID = 0;
        mTip_BG_Two.mTypeID = 0;
        mTip_BG_Three.mTypeID = 0;
        offset1.transform.localPosition = Vector3.zero;
        offset2.transform.localPosition = Vector3.zero;
        offset3.transform.localPosition = Vector3.zero;
    }

    public Transform GetUseButtonTransform()
    {
        // Throws KeyNotFoundException unless a button named UseButton was registered by
        // InitItemTipPanel; renames done by InitButton do not change the key.
        return mButtonList[ "UseButton" ].gameObject.transform;
    }

    //玩家Item的边框
    void StartItemEffect()
    {
        // Applies the quality colors that SetItemColor stored for the three columns.
        EquipUtil.AddItemEffect(ItemEffect_One, ePanelEffectColor);
        EquipUtil.AddItemEffect(ItemEffect_Two, mPanelEffectColor);
        EquipUtil.AddItemEffect(ItemEffect_Three, mPanel2EffectColor);
    }

    void StartSpriteTag()
    {
        // Tags each column's icon with the definition last stored for that column.
        EquipTagAdder.AddTag(mTip_BG_One.ItemIcon, itemDef1);
        EquipTagAdder.AddTag(mTip_BG_Two.ItemIcon, itemDef2);
        EquipTagAdder.AddTag(mTip_BG_Three.ItemIcon, itemDef3);
    }
    #endregion
}
