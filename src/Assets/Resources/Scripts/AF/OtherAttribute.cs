/*
 * Shows another player's equipment, combat power and status badges in a character sheet. Init
 * stores the target name, Start asks the client for that player's info, and the sheet is filled
 * when a GET_SHOW_CHARACTER message carrying a player_id arrives while the component is enabled.
 * SetPlayerEquip looks the player up in the map's ghost table, clears every slot, fills the slots
 * whose item position is in equipDic, and then refreshes the portrait, the option panel and the
 * badge row. The last player looked up is kept so a later StatClick can build tooltip text from
 * it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using InterMsg;
using AFEngine;



public class OtherAttribute : CustomBehavior {
	public EquipItem toukui;//头盔 
	public EquipItem xianglian; //向链
	public EquipItem wuqi;  //武器
	public EquipItem xunzhang;//勋章
	
	public EquipItem huwanZuo;//左护腕 手环
	public EquipItem huwanYou;
	public EquipItem jiezhiZuo;//左戒
	public EquipItem jiezhiYou;
	
	public EquipItem moxieshi;// 魔血石
	public EquipItem yifu;//衣服
	public EquipItem yaodai;//腰带 
	public EquipItem chibang;//翅膀
	
	
	public EquipItem xiezi;//鞋子  
	public EquipItem baoshi;//宝石
	public EquipItem shenqi;//神器
	
	public EquipItem shenjia;//神甲
	public CharacterShow characterShow;
	public OtherCharacterOption charaterOption;
	public UILabel power;
	
	private string targetName;
	
	private List<AttributeStatItem> statArr = new List<AttributeStatItem>();
	public GameObject statTip;
	public UILabel statTipLabel;
	public List<GameObject> statBgList = new List<GameObject>();
	public GameObject itemPanel;
	float hideAfter = -1;
	private InterGhost interGhost;
	public static string lastCharacterName = string.Empty;
	
	/// <summary>
	/// Maps an item position key from mInfoItems to the slot that shows it; positions not listed
	/// here are ignored.
	/// </summary>
	Dictionary<int,EquipItem> equipDic = new Dictionary<int, EquipItem>();
	
	
	/// <summary>
	/// Built in Awake so the map exists before any message can reach SetPlayerEquip; Add throws if
	/// a key is repeated.
	/// </summary>
	private void Awake(){
		equipDic.Add(-4, wuqi);
		equipDic.Add(-6, yifu);
		equipDic.Add(-8, toukui);
		equipDic.Add(-10, jiezhiZuo);
		equipDic.Add(-11, jiezhiYou);
		equipDic.Add(-12, huwanZuo);
		equipDic.Add(-13, huwanYou);
		equipDic.Add(-14, xianglian);
		equipDic.Add(-16, xunzhang);
		equipDic.Add(-18, yaodai);
		equipDic.Add(-20, xiezi);
		equipDic.Add(-22, baoshi);
		equipDic.Add(-24, moxieshi);
		equipDic.Add(-62, chibang);
		equipDic.Add(-84, shenqi);
		equipDic.Add(-86, shenjia);
		
	}
	
	private void Start () {
		// Init must run first; a missing name, or a non-string param turned into null by the cast,
		// ends here without a request.
		if(targetName == null){
			Debug.Log("empty character name");
			return;
		}
		Global.mInterClient.InfoPlayer(targetName);	
	}
	
	private void Update(){
		// A value of -1 means no tooltip is timed; StatClick sets 2, so after about two seconds of
		// frames the value drops below zero and the tip hides once.
		if(hideAfter >= 0){
			hideAfter -= Time.deltaTime;
			
			if(hideAfter < 0){
				statTip.SetActive(false);
			}
		}
	}
	
	public override void Init (object param)
	{
		if(param == null){
			// A null param reopens the last viewed character; the static field is shared with
			// OtherMount.
			targetName = lastCharacterName;
		}else{
			targetName = param as string;
			lastCharacterName = targetName;
		}
	}
	
	private void OnEnable(){
		// The handler is attached only while enabled, so messages that arrive while the sheet is
		// hidden are missed.
		MsgDispatch.AddListener((int)MsgDispatch.EngineMsg.GET_SHOW_CHARACTER, UpdatePlayerShow);
	}
	
	private void OnDisable(){
		MsgDispatch.RemoveListener((int)MsgDispatch.EngineMsg.GET_SHOW_CHARACTER, UpdatePlayerShow);
	}
	
	public void UpdatePlayerShow(object param){
		Dictionary<object, object> dic = param as Dictionary<object,object>;
		if(dic != null){
			// Unboxing needs a boxed uint under "player_id"; any other boxed type throws
			// InvalidCastException.
			uint playerId= (uint)dic["player_id"];
			SetPlayerEquip(playerId);
		}
	}
	
	
	/// <summary>
	/// Resets all 16 slots so nothing from a previously shown player stays visible.
	/// </summary>
	public void SetAllEquipEmpty(){
		toukui.Init();
		xianglian.Init();
		wuqi.Init();
		xunzhang.Init();
		huwanZuo.Init();
		huwanYou.Init();
		jiezhiZuo.Init();
		jiezhiYou.Init();
		moxieshi.Init();
		yifu.Init();
		yaodai.Init();
		chibang.Init();
		xiezi.Init();
		baoshi.Init();
		shenqi.Init();
		shenjia.Init();
	}
	
	public void SetEquipInfo(EquipItem equipItem, InterItem it,int targetID){
		equipItem.SetEquipInfo(it,targetID);
	}
	

	
	public void SetPlayerEquip(uint playerId){
		
		// Cleared before the lookup, so an unknown id leaves an empty sheet instead of stale
		// items.
		SetAllEquipEmpty();
		
		InterGhost interGhost = GetPlayer(playerId);
		if(interGhost == null){
			return;
		}
		
		power.text = interGhost.mAllce.ToString();
		foreach(object item_id in interGhost.mInfoItems.Keys){
			
			// Keys come boxed as object and must be boxed ints for this unboxing to succeed.
			int item_pos = (int) item_id;
			InterItem ii = interGhost.mInfoItems[item_id] as InterItem;
			
			EquipItem equipIt = TryGetEquip(item_pos);
			if(equipIt != null){
				SetEquipInfo(equipIt, ii, (int)interGhost.mID);
			}
		}
		
		characterShow.LoadCharacter(interGhost);
		charaterOption.SetData(interGhost);
		LoadStat(interGhost);
		// Kept for StatClick, which builds tooltip text from this player.
		this.interGhost = interGhost;
	}
	
	
	
	/// <summary>
	/// Static so OtherMount can use the same lookup. Returns null if the map, its ghost table or
	/// the id is missing; the table is locked while it is read.
	/// </summary>
	public static InterGhost GetPlayer(uint targetID)
	{
		if(Global.mInterClient.mMap == null || Global.mInterClient.mMap.mMiniGhosts == null)
			return null;
		
		lock(Global.mInterClient.mMap.mMiniGhosts) {
			
			if(!Global.mInterClient.mMap.mMiniGhosts.ContainsKey(targetID)){
				return null;
			}else{
				return Global.mInterClient.mMap.mMiniGhosts[targetID];
			}
			
		}
	
		
	}
	
	private void CreateStat(string str, int id){
		GameObject porper = (GameObject)Instantiate(Resources.Load("OtherPlayerStatus/Prefab/PropertyStatItem"));
		BoxCollider boxcollider = porper.GetComponent<BoxCollider>();
		// Only x and y become 90, keeping the prefab's depth so the click area matches the 90x90
		// icon set in LoadStat.
		boxcollider.size = new Vector3(90, 90, boxcollider.size.z);
		AttributeStatItem _itemBuild = porper.GetComponent<AttributeStatItem>();
		_itemBuild._Target = this.gameObject;
		_itemBuild.ItemBg.spriteName = str;
		_itemBuild.ButtonId = id;
		// Position in this list decides which statBgList slot the icon is placed in.
		statArr.Add(_itemBuild);
	}
	
	public void StatClick(int id)
	{
		AttributeUtil au = new AttributeUtil();
		statTipLabel.text = au.GetStatTest(id, this.interGhost);
		// Every entry with a matching id moves the tip, so with duplicate ids the last match wins.
		for(int i = 0;i<statArr.Count;i++){
			if(statArr[i].ButtonId == id){
				Vector3 worldPos = statArr[i].transform.position;
				// The tip is a child of itemPanel, so the icon's world position is converted into
				// that panel's local space.
				Vector3 localPos = itemPanel.transform.InverseTransformPoint(worldPos);
				statTip.SetActive(true);
				hideAfter = 2;
				statTip.transform.localPosition = localPos;
			}
		}
	}
	
	private void LoadStat(InterGhost ig)
	{
		// Icons from the previous player are destroyed before new ones are built.
		for(int i = 0;i<statArr.Count;i++){
			if(statArr[i] != null){
				Destroy(statArr[i].gameObject);
			}
		}
		statArr.Clear();
		if(ig.yuanshenlevel > 0) {
			CreateStat("yuanshenb", 1);
		}
		if (ig.mVip > 0) {
			CreateStat("huangguan", 2);
		}
		if (ig.mGuildTitle == 1000) {
			CreateStat("maozi", 3);
		}
		// The money tiers are exclusive: 2,500,000 falls in the second branch and gives "yuanbao2"
		// with id 5, and anything under 100,000 gives no icon.
		if (ig.mGameMoney >= 100000 && ig.mGameMoney < 1000000) {
			CreateStat("yuanbao3",4);
		} else if (ig.mGameMoney >= 1000000 && ig.mGameMoney < 10000000) {
			CreateStat("yuanbao2",5);
		} else if (ig.mGameMoney >= 10000000){
			CreateStat("yuanbao1",6);
		}
		int star = ig.mGemStone;
		// The star count itself is the sprite name, and its id comes from
		// AttributeUtil.starLevelDictionary.
		if(5 <= star && star <= 10){
			string iconName = star.ToString();
			int starIndex = AttributeUtil.starLevelDictionary[star];
			CreateStat(iconName,starIndex);
		}
		Dictionary<int,int> ringDic = new Dictionary<int, int>();
		ringDic.Add(1,50103);
		ringDic.Add(2,50104);
		ringDic.Add(3,50105);
		ringDic.Add(5,50107);
		ringDic.Add(6,50108);
		ringDic.Add(7,50109);
		ringDic.Add(8,50110);
		ringDic.Add(9,50111);
		// mEquipEffect is passed as a base-2 string, for example 5 becomes "101", and each ring
		// key is tested against it.
		string effect = Convert.ToString(ig.mEquipEffect,2);
		foreach(var pair in ringDic){
			if(new AttributeUtil().hasRingEffect(effect, pair.Key)){
				// The mapped number is used both as the sprite name and as the button id.
				CreateStat (pair.Value.ToString (),pair.Value);
			}
		}
		if(ig.mUpgradeCount >= 6) {
            CreateStat("qianghua", 100);
        }
		
		// At most 14 icons can be made, so statBgList needs that many entries or indexing throws.
		for(int i = 0;i<statArr.Count;i++){
			statArr[i].transform.parent = statBgList[i].transform;
			statArr[i].transform.localPosition = Vector3.zero;
			statArr[i].transform.localScale = Vector3.one;
				statArr[i].ItemBg.depth = 12;
				statArr[i].ItemBg.width = 90;
				statArr[i].ItemBg.height = 90;
			
		}
	}
	
	private EquipItem TryGetEquip(int pos){
		if(equipDic.ContainsKey(pos)){
			return equipDic[pos];	
		}
		return null;
	}
	
}
