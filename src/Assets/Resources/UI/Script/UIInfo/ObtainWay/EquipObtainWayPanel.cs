/*
 * Fills an obtain-way window from an NPC talk message. Init stores a function name, and Start uses
 * it to choose a layout mode and a code sent through IconTalk with "getweapon". Init must
 * therefore run before Start, because Start looks up both dictionaries by that name. While
 * enabled, the panel listens for NPC_TALK_WINDOW messages and handles only those for the
 * get-weapon window. The text before '?' is split on '@' into sections, and each section is split
 * on '#' into entries that become item, star-item or row children.
 */
using System.Collections.Generic;
using UnityEngine;
using InterMsg;
using AFEngine;

public class EquipObtainWayPanel : CustomBehavior {

	public GameObject upTitleBg;
	public GameObject upTitle;
	public UILabel downTitle;
	public UIGrid starItemGrid;

	public Transform itemPanel;
	public Transform rowPanel;

	public UIGrid rowGrid;

	public EquipObtainWayStarItem starItemPrefab;
	public EquipObtainWayItem itemResource;
	public EquipObtainWayRow rowResource;

	public UIScrollBar rowScrollBar;

	/// <summary>
	/// Function name to the code passed as the third IconTalk argument. A name that is missing here
	/// makes Start throw.
	/// </summary>
	private Dictionary<string,string> iconTalkDictionary = new Dictionary<string, string>(){
		{"装备获取","100"},
		{"元神","200"},
		{"勋章","300"},
		{"锻造","400"},
		{"坐骑","500"},
		{"翅膀","600"},
		{"神器","700"}
	};
	//对应Model(1,2)
	private Dictionary<string,int> modelDictionary = new Dictionary<string, int>(){
		{"装备获取",1},
		{"勋章",2},
		{"元神",2},
		{"锻造",2},
		{"坐骑",2},
		{"翅膀",2},
		{"神器",2}
	};

	/// <summary>
	/// Set by Init and read in Start as the key for both dictionaries.
	/// </summary>
	private string functionName;

	public override void Init(object param){
		functionName = (string)param;
	}

	private bool isClickRow;
	public void ClickRow(){
		isClickRow = true;
	}

	void Start () {
		rowScrollBar.barSize = 0.17f;
 		rowScrollBar.Velvovan_IsChange = true;
		EnterModel(modelDictionary[functionName]);
		Global.mInterClient.IconTalk("getweapon","",iconTalkDictionary[functionName]);
	}

	/// <summary>
	/// The listener is added and removed in pairs, so a disabled panel ignores talk messages.
	/// </summary>
	void OnEnable(){
		MsgDispatch.AddListener((uint)KeyWord.NPC_TALK_WINDOW,OnNpcTalkWindow);
	}
	void OnDisable(){
		MsgDispatch.RemoveListener((uint)KeyWord.NPC_TALK_WINDOW,OnNpcTalkWindow);
	}

	void OnDestroy() {
	}


	/// <summary>
	/// 1: 装备获取
	/// 2：(装备弹窗) 勋章 元神 锻造 坐骑 翅膀 神器
	/// </summary>
	/// <param name="model">Model.</param>
	private void EnterModel(int model){
		// Mode 1 hides only the star grid. Mode 2 hides the top title and the item strip. Any
		// other value leaves the layout unchanged.
		switch (model) {
		case 1:
			starItemGrid.gameObject.SetActive(false);
			break;

		case 2:
			upTitleBg.SetActive(false);
			upTitle.SetActive(false);
			itemPanel.gameObject.SetActive(false);
			break;
		}
	}

	private void OnNpcTalkWindow(object param){
		Dictionary<object,object> dictionary = (Dictionary<object,object>)param;
		// Both ids are unboxed before the window check, so every NPC_TALK_WINDOW payload must
		// carry both keys.
		int windowId = (int)dictionary["windowid"];
		int talkId = (int)dictionary["talkid"];
		if(windowId != (int)NPCWINDOWID.TALK_WINDOW_GETWEAPON){
			return;
		}
		string msg = (string)dictionary["msg"];
		// Keeps the text before the first '?'. Because empty entries are removed, a message that
		// starts with '?' keeps the text after it instead.
		msg = msg.Split(new char[]{'?'},System.StringSplitOptions.RemoveEmptyEntries)[0];
		switch(talkId){
		case 0:
			//装备获取
			HandleTalkId0(msg);
			break;
		case 1:
			//功能获取
			HandleTalkId1(msg);
			break;
		}
	}

	/// <summary>
	/// Talk 0 layout: "items@rows", under fixed titles.
	/// </summary>
	private void HandleTalkId0(string msg){
		string[] splits = msg.Split(new char[]{'@'},System.StringSplitOptions.RemoveEmptyEntries);
		SetWindosName("装备获取");
		SetDownTitle("装备获取途径");
		HandleItem(splits[0]);
		HandleRow(splits[1]);
	}
	/// <summary>
	/// Talk 1 layout: "windowTitle@stars@lowerTitle@rows".
	/// </summary>
	private void HandleTalkId1(string msg){
		string[] splits = msg.Split(new char[]{'@'},System.StringSplitOptions.RemoveEmptyEntries);
		SetWindosName(splits[0]);
		HandleStarItem(splits[1]);
		SetDownTitle(splits[2]);
		HandleRow(splits[3]);
	}
	private void HandleItem(string content){
		List<EquipObtainWayItem> itemList = new List<EquipObtainWayItem>();
		string[] strs = content.Split(new char[]{'#'},System.StringSplitOptions.RemoveEmptyEntries);
		foreach(string str in strs){
			EquipObtainWayItem tmpItem = GameObject.Instantiate(itemResource);
			tmpItem.transform.parent = itemPanel;
			tmpItem.transform.localScale = Vector3.one;
			tmpItem.Init(str);
			tmpItem.SetDragView(itemPanel.GetComponent<UIScrollView>());
			itemList.Add(tmpItem);
		}
		AdjustItemsPosition(itemList);
	}

	private void AdjustItemsPosition(List<EquipObtainWayItem> itemList){
		for(int i = 0; i < itemList.Count; i++){
			EquipObtainWayItem itemTmp = itemList[i];
			// Items are placed by hand 305 units apart from x = -504. Three items sit at -504,
			// -199 and 106, and the last one hides its arrow.
			itemTmp.transform.localPosition = new Vector3(-504 + 305*i ,38,0);
		}
		if(itemList.Count > 0){
			itemList[itemList.Count - 1].HideArrow();
		}
	}

	private void HandleStarItem(string content){
		string[] strs = content.Split(new char[]{'#'},System.StringSplitOptions.RemoveEmptyEntries);
		for(int i = 0;i < strs.Length;i++){
			EquipObtainWayStarItem starTmp = GameObject.Instantiate(starItemPrefab);
			starTmp.transform.parent = starItemGrid.transform;
			starTmp.transform.localScale = Vector3.one;
			starTmp.Init(strs[i]);
		}
		// Repositions once, after every star has been parented to the grid.
		starItemGrid.Reposition();
	}



	private void HandleRow(string content){
		string[] strs = content.Split(new char[]{'#'},System.StringSplitOptions.RemoveEmptyEntries);
		foreach(string str in strs){
			EquipObtainWayRow rowTmp = GameObject.Instantiate(rowResource);
			rowTmp.transform.parent = rowGrid.transform;
			rowTmp.transform.localScale = Vector3.one;
			rowTmp.Init(str);
			rowTmp.SetDragView(rowPanel.GetComponent<UIScrollView>());
			// Each row gets a reference back to this panel.
			rowTmp.SetEquipObtainWayPanel(this);
		}
		rowGrid.Reposition();
	}

	private void SetDownTitle(string title){
		downTitle.text = title;
		downTitle.gameObject.SetActive(true);
	}

	private void SetWindosName(string name){
		AfMenuController.InstanceSetTitle(name); 
	}
}
