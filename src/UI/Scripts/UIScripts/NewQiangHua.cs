/*
 * Drives an equipment upgrade window: it lists the character's upgradable items on the right,
 * shows the chosen item, its next-level preview, the stone, gold and optional luck-item slots on
 * the left, and sends upgrade requests. Data arrives as NPC-talk messages routed by
 * OnNpcTalkWindow: the stone-ID message rebuilds the whole window through ClearAddItems, and
 * selecting an item triggers requests whose replies fill the before/after stat labels and material
 * slots through SetAfterParam and SetBeforeParam. MainItem, the SelectedItems slots and the
 * AllmStone/AllmLuck ID lists are shared state that most handlers read. The QHResult reply either
 * reselects the same item for another level or rebuilds the list once it is maxed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AssemblyCSharp;
using AF.RichText;
using AF;
using AFEngine;
using Client;

public class NewQiangHua : CustomBehavior
{
	public Transform LeftItemsTran;
	public Transform RightItemsTran;
	
	public Transform AllItemsTran;
	public Transform AllStonesTran;
	
	public Transform QiangHuaButton;
	
	public UIScrollBar mScrollBar;

	public UISprite HelpButton;
	
	public UISprite NeedYB;

	public UISprite StarsBG;
	public UISprite AllStoneBG;

	public UILabel SuccessLabel;
	public UILabel AutoBuyStoneLabel;
	public UILabel AutoBuyStoneLabel1;
	public UILabel NeedGoldLabel;

	public GameObject Gou;
	
	public GameObject MainShow;
	
	public List<UILabel> AtkType = new List<UILabel>();
	
	public List<UILabel> BeforeParam = new List<UILabel>();
	
	public List<UILabel> AfterParam = new List<UILabel>();
	
	public List<GameObject> Arrows = new List<GameObject>();
	
	public GameObject HelpDesp;

	public GameObject AllLucksKuang;
	public GameObject RightItemPrefab;
	public GameObject LeftItemPrefab;
	public GameObject SelectedEffect;
	public GameObject LeftParams;
	public GameObject TeXiao;
	public GameObject AllStones;
	public GameObject AutoBuyStoneGou;
	public GameObject AutoBuyStoneObj;

	public GameObject StarPrefab;
	public UIGrid StarGrid;

	public UIPanel LeftItemsPanel;

	public ParticleRenderQ mRenderQ;

	public List<UISprite> AllStars = new List<UISprite>();
	/// <summary>
	/// Slots 0 to 4 are fixed: current item, next-level preview, stone, second material, luck item;
	/// index 5 onward holds the stone picker entries. Slots 0 to 4 are indexed directly and never
	/// added, so the list must already hold at least five entries.
	/// </summary>
	public List<SevenDayItem> SelectedItems = new List<SevenDayItem>();
	public List<ParticleSystem> Shoots = new List<ParticleSystem>();

	public int BaseSuccess = 0;
	public int NeededLevel;
	/// <summary>
	/// Both come from the server's after-upgrade reply and drive the red/white colouring of the
	/// stone and gold counters.
	/// </summary>
	public int NeededStone , NeededGold;
	/// <summary>
	/// Set when a stone other than AllmStone[0] is picked; it switches the mode value
	/// QiangHua_Click sends for the upgrade request.
	/// </summary>
	public bool UseProStone = false;

	public AudioSource mAudioSource;

	/// <summary>
	/// Item positions (the mItems dictionary keys) of the items offered for upgrade, in the order
	/// PaiXu leaves them.
	/// </summary>
	List<int> AllmItems = new List<int>();
	
	/// <summary>
	/// Set only while QHResult re-runs Item_Click, so the early return for clicking the
	/// already-selected item is skipped and fresh data is requested.
	/// </summary>
	bool Refresh = false;
	
	/// <summary>
	/// Luck item type IDs from the window 48 message; CreatAllLuck shows at most the first two.
	/// </summary>
	List<int> AllmLuck = new List<int>();
	
	bool AutoBuyLuck = false;
	
	/// <summary>
	/// Toggled independently of its checkmark object, unlike AutoBuyLuck, which follows Gou's
	/// active state.
	/// </summary>
	bool AutoBuyStone = false;

	/// <summary>
	/// Index 0 is the common stone for the item's current level; any further entries are premium
	/// stones the player holds, one per remaining level.
	/// </summary>
	List<int> AllmStone = new List<int>();
	List<SevenDayItem> RightEquips = new List<SevenDayItem>();

	bool HasGuide = false;

	/// <summary>
	/// Chooses the item filter in ClearAddItems: 0 for the general equipment filter, 1 and 2 for
	/// the two single-category filters.
	/// </summary>
	int RightPanelState = 0;
	int StoneID;
	int Com1StoneID;
	int Pro1StoneID;
	/// <summary>
	/// Target level of the last preview; QHResult writes it onto the upgraded row's label.
	/// </summary>
	int SucLevel;

	InterMsg.InterItem MainItem = null;

	UIMsgReceive _UIMsgReceive;
	UIPanel RightItemPanel;
	
	/// <summary>
	/// A non-null param must be a boolean; any other type makes the unboxing cast throw.
	/// </summary>
	public override void Init(object param)
	{
		if (param != null)
		{
			this.HasGuide = (bool)param;
		}
	}

	/// <summary>
	/// Listeners registered here must be removed in OnDestroy, or the dispatcher keeps calling into
	/// a destroyed window.
	/// </summary>
	void Awake()
	{
		MsgDispatch.AddListener((int)MsgID.MsgID_NpcTalk_Window, OnNpcTalkWindow);
		MsgDispatch.AddListener((int)MsgID.MsgID_Created_Char, UpdateLuckNum);
		AutoBuyStoneObj.SetActive (false);
		Global.mInterClient.IconTalk("UpgradeSystem", string.Empty, "100");
		//打开合成
		Global.mInterClient.IconTalk("FusionSystem", string.Empty, "100");
		// Places the particle renderer's queue relative to the left panel's depth so effects layer
		// consistently with that panel.
		mRenderQ.SetRenderQ (LeftItemsPanel.depth + 3005, false);
	}

	void OnDestroy()
	{
		MsgDispatch.RemoveListener((int)MsgID.MsgID_NpcTalk_Window, OnNpcTalkWindow);
		MsgDispatch.RemoveListener((int)MsgID.MsgID_Created_Char, UpdateLuckNum);
	}

	/// <summary>
	/// Expects a dictionary holding "windowid", "talkid" and "msg"; a missing key or a wrong value
	/// type throws. Window 50 talk IDs route to stat, result and stone-list handlers; window 48
	/// talk 0 fills the luck list; anything else is ignored.
	/// </summary>
	void OnNpcTalkWindow(object param)
	{
		Dictionary<object, object> objs = (Dictionary<object, object>)param;
		
		int WindowID = (int)objs["windowid"];
		int mTalkID = (int)objs["talkid"];
		string msg = (string)objs["msg"];

		if (WindowID == 50)
		{
			switch (mTalkID)
			{
			case 0:
				SetAfterParam(msg);
				break;
			case 1:
				QHResult(msg);
				break;
			case 2:
				//全部屏幕矿石
				AllStoneInit(msg);
				break;
			case 10:
				SetBeforeParam(msg);
				break;
			}
		}
		//吉运
		else if (WindowID == 48)
		{
			switch (mTalkID)
			{
			case 0:
				AllLuckInit(msg);
				break;
			default:
				break;
			}
		}
	}
	
	void Start()
	{
		SuccessLabel.gameObject.SetActive(false);
		NeedGoldLabel.text = string.Empty;
		_UIMsgReceive = Global.uiMsgReceive;
		// Picks one label text per job code 100, 101 or 102; any other job leaves both attack-type
		// labels unchanged.
		switch (Global.mInterClient.mMainCharacter.mJob)
		{
		case 100:
			AtkType [ 0 ].text = AtkType[1].text = "物攻";
			break;
		case 101:
			AtkType [ 0 ].text = AtkType[1].text = "魔攻";
			break;
		case 102:
			AtkType [ 0 ].text = AtkType[1].text = "道攻";
			break;
		}
		Alert1 = "请先选择你要强化的装备";
		
		// The scrollbar is reset to its top again by ReSetRightDragPanel whenever the list is
		// rebuilt.
		mScrollBar.barSize = 0.081633f;
		mScrollBar.Karl_IsChange = true;
		RightItemPanel = RightItemsTran.GetComponent<UIPanel>();
	}

	/// <summary>
	/// All stone init.
	/// </summary>
	/// <param name="msg">Message.</param>
	void AllStoneInit(object msg)
	{
		//【通用强化石ID】|【极品强化石ID】
		//57001_57002
		string[] itemstr = ((string)msg).Split ('?');
		// Only the part before the first '?' is used; it is split on '_' and the first two
		// non-empty fields set the common and premium base IDs, so extra fields are ignored.
		string itemstrs = itemstr [0];
		string[] stones = itemstrs.Split ('_');

		for (int i = 0 ; i<stones.Length ; i++)
		{
			if (!string.IsNullOrEmpty (stones[i]))
			{
				int kuangID = 0;
				// A field that isn't a number stores 0 as the base ID, since TryParse writes 0 on
				// failure.
				int.TryParse (stones [i] , out kuangID);
				if (i == 0)
				{
					Com1StoneID = kuangID;
				}
				else if (i == 1 )
				{
					Pro1StoneID = kuangID;
				}
			}
		}

		// Arriving stone IDs rebuild the whole window, which also reselects the first listed item
		// and so rebuilds AllmStone with the new IDs.
		ClearAddItems ();
	}

	/// <summary>
	/// Rebuilds AllmStone for MainItem. Example: common base 1000, premium base 2000, current level
	/// 3, max 5 gives [1003] plus 2003 and 2004 when the player holds at least one of each. A maxed
	/// item or a null MainItem leaves the list empty.
	/// </summary>
	void SetAllStone()
	{
		AllmStone.Clear ();
		if (MainItem != null)
		{

			int mMaxLevel = MaxUpgradeLevel (MainItem.mTypeID);

			if (mMaxLevel > MainItem.mUpgradeCount)
			{
				AllmStone .Add (Com1StoneID + MainItem.mUpgradeCount);
				for (int i = MainItem.mUpgradeCount ;i < mMaxLevel; i++)
				{

					if (GetItemNum (Pro1StoneID + i) > 0)
					{
						AllmStone.Add (Pro1StoneID + i);
					}
				}
			}
		}
		// Joins AllmStone with '_' separators into a local string.
		string ssss = string.Empty;
		for (int i = 0; i<AllmStone.Count; i++)
		{
			if (i != AllmStone.Count - 1)
			{
				ssss += AllmStone[i].ToString() + "_";
			}
			else
			{
				ssss += AllmStone[i].ToString();
			}
		}
	}

	/// <summary>
	/// All luck init.
	/// </summary>
	/// <param name="msg">Message.</param>
	void AllLuckInit(object msg)
	{
		// Replaces AllmLuck with every non-empty '_' field before the first '?'; unparsable fields
		// are stored as 0.
		string[] itemstr = ((string)msg).Split ('?');
		string itemstrs = itemstr [0];
		
		AllmLuck.Clear ();
		string[] Stones = itemstrs.Split ('_');
		for (int i = 0 ; i < Stones.Length; i++)
		{
			if (!string.IsNullOrEmpty (Stones[i]))
			{
				int kuangID = 0;
				int.TryParse (Stones [i] , out kuangID);
				AllmLuck.Add (kuangID);
			}
		}
	}

	/// <summary>
	/// Toggles auto buying of stones.
	/// </summary>
	public void AutoBuyStone_Click()
	{
		if (AutoBuyStone)
		{
			AutoBuyStone = false;
			AutoBuyStoneGou.SetActive (false);
		}
		else
		{
			AutoBuyStone = true;
			AutoBuyStoneGou.SetActive (true);
		}
	}

	/// <summary>
	/// Retries every half second until the item description is cached, requesting it on each miss,
	/// then writes the "not enough, buy for cost" prompt with the name coloured by quality tier 1
	/// to 5 and white otherwise.
	/// </summary>
	IEnumerator GetItemName(int TypeID, string Cost, float waitCount = 0)
	{
		yield return new WaitForSeconds(waitCount);
		lock (Global.mInterClient.mItemDesp2)
		{
			if (!Global.mInterClient.mItemDesp2.ContainsKey(TypeID))
			{
				Global.mInterClient.GetItemDesp(TypeID, string.Empty);
				StartCoroutine(GetItemName(TypeID, Cost, 0.5f));
			}
			else
			{
				
				string name = Global.mInterClient.mItemDesp2[TypeID].mName;
				int quality = Global.mInterClient.mItemDesp2[TypeID].mQuality;
				string color = "[ffffff]";
				switch (quality)
				{
				case 1:
					color = "[00b1ff]";	break;
				case 2:
					color = "[f100ff]";	break;
				case 3:
					color = "[fffa00]"; break;
				case 4:
					color = "[ff8400]"; break;
				case 5:
					color = "[ff0000]";	break;
				default:
					color = "[ffffff]";	break;
				}

				name = color + name + "[-]";
				AutoBuyStoneLabel.text = name + "[ebdcb8]不足，消耗[-]";
				AutoBuyStoneLabel1.text = Cost + " [ebdcb8]购买[-]";

				// The label width used below is only current after NGUI rebuilds the text, so that
				// update must run before the positions are computed.
				if (AutoBuyStoneLabel.bitmapFont != null)
				{
					AutoBuyStoneLabel.UpdateNGUIText();
				}

				// Places the currency icon 3 units past the right edge of a centred label: x +
				// width/2 + 3. Example: label at x 0, width 200, icon x = 103; the second label
				// then starts at 103 plus the icon's width.
				NeedYB.transform.localPosition = new Vector3(AutoBuyStoneLabel.transform.localPosition.x + AutoBuyStoneLabel.width/2 + 3, NeedYB.transform.localPosition.y, NeedYB.transform.localPosition.z);

				
				AutoBuyStoneLabel1.transform.localPosition = new Vector3(NeedYB.transform.localPosition.x + NeedYB.width, AutoBuyStoneLabel1.transform.localPosition.y, AutoBuyStoneLabel1.transform.localPosition.z);
				
			}
		}
	}

	public void mItem_Click()
	{
		if (MainItem == null)
		{
			return;
		}
		//物品详细信息。
		ItemTipPanel.Instance.Init(MainItem,0);
	}
	
	public void TargetItem_Click()
	{
		if (PreViewItem == null)
		{
			return;
		}
		
		ItemTipPanel.Instance.Init(PreViewItem,0,string.Empty,true);

	}

	/// <summary>
	/// Shows the tip for the stone shown in slot 2 by type ID only, since that slot holds no real
	/// inventory item.
	/// </summary>
	public void Stone_Click()
	{
		if (SelectedItems[2] == null)
		{
			return;
		}
		ItemTipPanel.Instance.Init(null,SelectedItems[2].TypeID);
	}

	public void Gold_Click()
	{
		if (SelectedItems[3] == null)
		{
			return;
		}
		ItemTipPanel.Instance.Init(null,SelectedItems[3].TypeID);
	}

	/// <summary>
	/// An occupied luck slot shows its tip; an empty one toggles the luck picker instead.
	/// </summary>
	public void Luck_Click()
	{
		if (SelectedItems[4] != null && SelectedItems[4].gameObject.activeSelf)
		{
			ItemTipPanel.Instance.Init(null, SelectedItems[4].TypeID);
		}
		else
		{
			if (!AllLucksKuang.activeSelf)
			{
				Jia_Click();
			}
			else
			{
				CloseAllShowLuck();
			}
		}
	}

	/// <summary>
	/// 选中物品，显示全部强化石材.
	/// </summary>
	public void SelectStoneClick()
	{
		if (MainItem == null)
		{
            Global.Alert(Alert1);
			return;
		}
		CreatAllStones();
	}

/// <summary>
/// 选中物品，显示全部吉运石材.
/// </summary>
	public void Jia_Click()
	{
		if (MainItem == null)
		{
            Global.Alert(Alert1);
			return;
		}
		CreatAllLuck();
	}
	
	/// <summary>
	/// 点击卸载吉运石.
	/// </summary>
	public void UnLoadLuck()
	{
		if (AutoBuyLuck)
		{
			this.CheckBox_Click();
		}
		AllLucksKuang.SetActive(false);
		if (SelectedItems[4] != null)
		{
			SelectedItems[4].gameObject.SetActive(false);
		}
		SuccessLabel.text = BaseSuccess.ToString() + "%";
	}
	
	/// <summary>
	/// AutoBuyLuck follows the checkmark's visible state, so the two cannot drift apart through
	/// this handler.
	/// </summary>
	public void CheckBox_Click()
	{
		if (Gou.activeSelf)
		{
			AutoBuyLuck = false;
			Gou.SetActive(false);
		}
		else
		{
			AutoBuyLuck = true;
			Gou.SetActive(true);
		}
	}

	private string Alert1;

	/// <summary>
	/// Closes any open picker, then sends one upgrade request whose second argument is the luck
	/// item's type ID when the luck slot is showing, otherwise StoneID. With automatic luck buying
	/// on, a luck item not found in the inventory (Pos int.MaxValue) is sent as a negated type ID;
	/// the mode is 3 with a premium stone, else 1. With it off, the mode is 3 for a premium stone,
	/// 5 with automatic stone buying, else 1.
	/// </summary>
	public void QiangHua_Click()
	{
		if (HasGuide && GuideTip.Instance != null)
		{
			GuideTip.Instance.ShowGuide(AfWindowMgr.Instance.GetCloseTransform(), "yuan", 72, 72, 2, this.gameObject, "Close_Guide", null, "点击关闭", 99);
		}
		if (AllLucksKuang.activeSelf)
		{
			CloseAllShowLuck();
		}
		if (AllStones.activeSelf)
		{
			CloseAllShowStone();
		}
		if (MainItem == null)
		{
			Global.Alert(Alert1);
			return;
		}

		if (AutoBuyLuck)
		{
			if (SelectedItems[4] != null && SelectedItems[4].gameObject.activeSelf)
			{
				if (SelectedItems[4].Pos == int.MaxValue)
				{
					if (UseProStone)
					{
						Global.mInterClient.UpgradeEquip (MainItem.mPosition, - SelectedItems[4].TypeID, 3);
					}
					else
					{
						Global.mInterClient.UpgradeEquip (MainItem.mPosition, - SelectedItems[4].TypeID, 1);
					}
				}
				else
				{
					if (UseProStone)
					{
						Global.mInterClient.UpgradeEquip (MainItem.mPosition, SelectedItems[4].TypeID, 3);
					}
					else
					{
						Global.mInterClient.UpgradeEquip (MainItem.mPosition, SelectedItems[4].TypeID, 1);
					}
				}
			}
			else
			{
				if (UseProStone)
				{
					Global.mInterClient.UpgradeEquip (MainItem.mPosition, StoneID, 3);
				}
			else
				{
					Global.mInterClient.UpgradeEquip (MainItem.mPosition, StoneID, 1);
				}
			}
		}
		else
		{
			if (SelectedItems[4] != null && SelectedItems[4].gameObject.activeSelf)
			{
				if (UseProStone)
				{
					Global.mInterClient.UpgradeEquip (MainItem.mPosition, SelectedItems[4].TypeID, 3);
				}
				else
				{
					if (AutoBuyStone)
					{
						Global.mInterClient.UpgradeEquip (MainItem.mPosition, SelectedItems[4].TypeID, 5);
					}
					else
					{
						Global.mInterClient.UpgradeEquip (MainItem.mPosition, SelectedItems[4].TypeID, 1);
					}
				}
			}
			else
			{
				if (UseProStone)
				{
					Global.mInterClient.UpgradeEquip (MainItem.mPosition, StoneID, 3);
				}
				else
				{
					if (AutoBuyStone)
					{
						Global.mInterClient.UpgradeEquip (MainItem.mPosition, StoneID, 5);
					}
					else
					{
						Global.mInterClient.UpgradeEquip (MainItem.mPosition, StoneID, 1);
					}
				}
				
			}
		}
	}

	/// <summary>
	/// Selects a row: moves the highlight onto it, re-requests data (modes 2 and 0 with
	/// int.MaxValue), creates slots 0 and 1 on first use, and resolves MainItem from AllmItems.
	/// Clicking the already-selected item only re-shows the guide, unless Refresh is set. The
	/// server's replies later fill the stat labels and material slots.
	/// </summary>
	void Item_Click(GameObject obj)
	{
		SevenDayItem SItem = obj.GetComponent<SevenDayItem>();
		if (SItem != null)
		{
			CloseAllShowLuck();
			SelectedEffect.transform.parent = obj.transform.parent;
			SelectedEffect.transform.localPosition = new Vector3(SelectedEffect.transform.localPosition.x, obj.transform.localPosition.y, SelectedEffect.transform.localPosition.z);
			SelectedEffect.SetActive(true);

			if (Refresh == false)
			{
				if (MainItem != null)
				{
					if (MainItem.mTypeID == SItem.TypeID && MainItem.mPosition == SItem.Pos)
					{
						if (HasGuide && GuideTip.Instance != null)
						{
							GuideTip.Instance.ShowGuide(AfWindowMgr.Instance.GetCloseTransform(), "yuan", 72, 72, 2, this.gameObject, "Close_Guide", null, "点击关闭", 99);
						}
						return;
					}
				}
			}
			if (HasGuide && GuideTip.Instance != null)
			{
				GuideTip.Instance.ShowGuide(QiangHuaButton, "kuang", 194, 88, 3, this.gameObject, "QiangHua_Click", null, "点击强化", 99);
			}

			if (AutoBuyLuck)
			{
				this.CheckBox_Click();
			}

			// Each new selection starts from the common stone; a premium stone must be picked
			// again.
			UseProStone = false;

			Global.mInterClient.UpgradeEquip (SItem.Pos, int.MaxValue, 2);
			Global.mInterClient.UpgradeEquip (SItem.Pos, int.MaxValue, 0);

			if (SelectedItems[0] == null)
			{
				GameObject obj1 = Instantiate (LeftItemPrefab) as GameObject;
				obj1.transform.parent = LeftItemsTran;
				obj1.transform.localScale = Vector3.one;
				obj1.transform.localPosition = new Vector3 (-761f , 220f);
				SelectedItems[0] = obj1.GetComponent<SevenDayItem>();
			}

			if (SelectedItems[1] == null)
			{
				GameObject obj2 = Instantiate (LeftItemPrefab) as GameObject;
				obj2.transform.parent = LeftItemsTran;
				obj2.transform.localScale = Vector3.one;
				obj2.transform.localPosition = new Vector3 (-356f , 220f);
				SelectedItems[1] = obj2.GetComponent<SevenDayItem>();
			}
			
			SelectedItems[0].TypeID = SelectedItems[1].TypeID = SItem.TypeID;
			SelectedItems[0].Pos = SelectedItems[1].Pos = SItem.Pos;

			int mRealPos = SItem.Pos;//搜索id对应item
			// MainItem is only replaced when the clicked position is in AllmItems; otherwise the
			// previous MainItem stays.
			foreach (int itemid in AllmItems)
			{
				if (itemid == mRealPos)
				{
					MainItem = (InterMsg.InterItem)((Dictionary<object, object>)Global.mInterClient.mMainCharacter.mItems)[itemid];
					SetAllStone ();
					break;
				}
			}



			if (SelectedItems[0].ItemBG != null)
			{
				SelectedItems[0].ItemBG.gameObject.SetActive(false);
			}
			
			if (SelectedItems[1].ItemBG != null)
			{
				SelectedItems[1].ItemBG.gameObject.SetActive(false);
			}

			SelectedItems[0].init(this.gameObject, SItem.Pos);
			SelectedItems[1].init(this.gameObject, SItem.Pos);

			if (SelectedItems[0].UpGradeCount != null)
			{
				if (MainItem != null && MainItem.mUpgradeCount > 0)
				{
					SItem.UpGradeCount.fontSize = SelectedItems[0].UpGradeCount.fontSize = 26;
					SItem.UpGradeCount.text = SelectedItems[0].UpGradeCount.text = "+" + MainItem.mUpgradeCount.ToString();
				}
				else
				{
					SItem.UpGradeCount.text = SelectedItems[0].UpGradeCount.text =  string.Empty;
				}
			}
			
			// Slot 1 previews the next level, one above the current count, e.g. +4 → +5; a premium
			// stone pick in Selected_Click may raise it further.
			if (SelectedItems[1].UpGradeCount != null && MainItem != null)
			{
				SelectedItems[1].UpGradeCount.fontSize = 26;
				SelectedItems[1].UpGradeCount.text = "+" + (MainItem.mUpgradeCount + 1).ToString();
			}

			if (MainItem != null)
			{
				SetStar (MainItem.mUpgradeCount , MainItem.mTypeID);
			}
			
			if (SelectedItems[0].Tips != null)
			{
				SelectedItems[0].Tips.gameObject.SetActive(false);
			}

			if (SelectedItems[1].Tips != null)
			{
				SelectedItems[1].Tips.gameObject.SetActive(false);
			}
			
			if (SelectedItems[0].Name != null)
			{
				SelectedItems[0].Name.gameObject.SetActive(false);
			}
			
			if (SelectedItems[1].Name != null)
			{
				SelectedItems[1].Name.gameObject.SetActive(false);
			}

			StartCoroutine(RefreshItem(SelectedItems[0]));
			StartCoroutine(RefreshItem(SelectedItems[1]));
		}
	}

	/// <summary>
	/// Retries every half second until the type's description is cached, then sets the effect
	/// atlas, a random effect index from 0 to 3, the quality colour and effect, and loads the icon
	/// file asynchronously; LoadDone later puts the texture onto this same item.
	/// </summary>
	private IEnumerator RefreshItem(SevenDayItem mItem ,float waitCount = 0)
	{
		yield return new WaitForSeconds(waitCount);
		if (mItem != null)
		{
			lock (Global.mInterClient.mItemDesp2)
			{
				if (!Global.mInterClient.mItemDesp2.ContainsKey(mItem.TypeID))
				{
					Global.mInterClient.GetItemDesp(mItem.TypeID, string.Empty);
					StartCoroutine(RefreshItem(mItem, 0.5f));
				}
				else
				{
					// The icon file path is built from the description's icon ID converted by
					// ToolsID2String.
					string IconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[mItem.TypeID].mIconID);
					
					mItem.ItemEffect.atlas = _UIMsgReceive.Res_ItemEffect;
					mItem.ItemEffect.spriteName = string.Empty;
					mItem.OpenEffect = true;
					
					mItem.StartLoading = true;
					mItem.mEffectID = UnityEngine.Random.Range(0, 4);
					int quality = Global.mInterClient.mItemDesp2[mItem.TypeID].mQuality;
					if (mItem.Name != null && mItem.Name.gameObject.activeSelf)
					{
                        
						mItem.Name.text = Global.mInterClient.mItemDesp2[mItem.TypeID].mName;
						switch (quality)
						{
						case 1:
							mItem.Name.color = new Color(0f, 177f / 255f, 1f);
							break;
						case 2:
							mItem.Name.color = new Color(241f / 255f, 0f, 1f);
							break;
						case 3:
							mItem.Name.color = new Color(1f, 250f / 255f, 0f);
							break;
						case 4:
							mItem.Name.color = new Color(1f, 132f / 255f, 0f);
							break;
						case 5:
							mItem.Name.color = new Color(1f, 0f, 0f);
							break;
						default:
							mItem.Name.color = Color.white;
							break;
						}
                    }
					
					mItem.EffectColor = EquipUtil.GetEffectColor(quality);
					// Quality tiers with no effect colour turn the item's effect off.
					if (mItem.EffectColor.Equals(string.Empty))
					{
						mItem.OpenEffect = false;
					}
					string path = "data/i/" + IconID + ".png";

					Global.netload.LoadData(path, LoadDone, mItem);
				}
			}
		}
	}

	/// <summary>
	/// param is the SevenDayItem passed to LoadData; null data or a failed texture conversion
	/// leaves the old texture in place.
	/// </summary>
	void LoadDone(object retValue, object param)
	{
		byte[] wwwData = (byte[])retValue;
		if (wwwData != null)
		{
			Texture2D pTexture = Global.byte2texture(wwwData);
			
			if (pTexture != null)
			{
				SevenDayItem _it = (SevenDayItem)param;
				
				_it.ItemTex.mainTexture = pTexture;
				pTexture = null;
			}
			wwwData =  null;
		}
	}

	/// <summary>
	/// While the luck picker is open, a click fills slot 4 with that luck item and recomputes the
	/// success rate; clicking the item already in slot 4 only closes the picker. While the stone
	/// picker is open, AllmStone[0] selects the common stone (mode 0) and any other listed ID
	/// selects a premium stone (mode 4), both requesting a new preview.
	/// </summary>
	void Selected_Click(GameObject obj)
	{
		SevenDayItem SItem = obj.GetComponent<SevenDayItem>();
		if (SItem != null)
		{
			if (AllLucksKuang.activeSelf)
			{
				CloseAllShowLuck();
				if ( SelectedItems[4] != null && SelectedItems[4] == SItem)
				{
					return;
				}
				if (SelectedItems[4] == null)
				{
					GameObject obj1 = Instantiate (LeftItemPrefab) as GameObject;
					obj1.transform.parent = LeftItemsTran;
					obj1.transform.localScale = Vector3.one;
					obj1.transform.localPosition = new Vector3 (-457f , -111f);
					SelectedItems[4] = obj1.GetComponent<SevenDayItem>();
				}
				else
				{
					SelectedItems[4].gameObject.SetActive(true);
				}
				
				SelectedItems[4].TypeID = SItem.TypeID;
				SelectedItems[4].Pos = SItem.Pos;
				
				if (SelectedItems[4].ItemBG != null)
				{
					SelectedItems[4].ItemBG.gameObject.SetActive(false);
				}
				SelectedItems[4].init(this.gameObject, SItem.Pos);
				
				if (SelectedItems[4].UpGradeCount != null)
				{
					SelectedItems[4].UpGradeCount.text = string.Empty;
				}
				
				if (SelectedItems[4].Tips != null)
				{
					SelectedItems[4].Tips.gameObject.SetActive(false);
				}
				
				if (SelectedItems[4].Name != null)
				{
					SelectedItems[4].Name.gameObject.SetActive(false);
				}
				
				// The count shown is the total held in inventory positions 0 to 48, not a required
				// amount.
				SelectedItems[4].Num.text = GetItemNum (SItem.TypeID).ToString();

				StartCoroutine(RefreshItem(SelectedItems[4]));

				StopCoroutine ("GetAddLuckPoint");
				StartCoroutine (GetAddLuckPoint (SelectedItems[4].TypeID));
			}
			else if (AllStones.activeSelf)
			{
                if (AllmStone == null || AllmStone.Count == 0)
                {
                    Debug.Log("!!!AllmStone");
                    return;
                }
                // An ID matching AllmStone[0] is the common stone for the current level; every
                // other entry is a premium stone.
                if (SItem.TypeID == AllmStone[0])
                {
                    UseProStone = false;
                    if (SelectedItems[1] != null && SelectedItems[1].UpGradeCount != null && MainItem != null)
                    {
                        SelectedItems[1].UpGradeCount.fontSize = 26;
                        SelectedItems[1].UpGradeCount.text = "+" + (MainItem.mUpgradeCount + 1).ToString();
                    }
                    if (MainItem != null)
                    {
                        Global.mInterClient.UpgradeEquip(MainItem.mPosition, SItem.TypeID, 0);
                    }
                }
                else
                {
                    UseProStone = true;
                    foreach (int mID in AllmStone)
                    {
                        if (SItem.TypeID == mID)
                        {
                            if (SelectedItems[1] != null && SelectedItems[1].UpGradeCount != null && MainItem != null)
                            {
                                SelectedItems[1].UpGradeCount.fontSize = 26;
                                // The preview level is read from the premium stone's offset plus
                                // one. Example: premium base 2000 and stone 2004 gives +5.
                                SelectedItems[1].UpGradeCount.text = "+" + ((mID - Pro1StoneID) + 1).ToString();
                            }
                            if (MainItem != null)
                            {
                                Global.mInterClient.UpgradeEquip(MainItem.mPosition, SItem.TypeID, 4);
                            }
                            break;
                        }
                    }
                }
                CloseAllShowStone();
			}
		}
	}

	/// <summary>
	/// The message is a type ID; only the luck slot's count is refreshed, and only while it is
	/// showing.
	/// </summary>
	void UpdateLuckNum(object msg)
	{
		if (SelectedItems[4] != null && SelectedItems[4].gameObject.activeSelf)
		{
			SelectedItems[4].Num.text = GetItemNum ((int)msg).ToString();
		}
	}

	/// <summary>
	/// Adds the luck item's mLuck to BaseSuccess and caps the shown rate at 100. Example: base 60
	/// and luck 50 give 110, shown as 100%.
	/// </summary>
	IEnumerator GetAddLuckPoint(int TypeID, float waitCount = 0)
	{
		yield return new WaitForSeconds(waitCount);
		lock (Global.mInterClient.mItemDesp2)
		{
			if (!Global.mInterClient.mItemDesp2.ContainsKey(TypeID))
			{
				Global.mInterClient.GetItemDesp(TypeID, string.Empty);
				StartCoroutine(GetAddLuckPoint(TypeID, 0.5f));
			}
			else
			{
				//吉运记录获取
				InterMsg.InterItemDef luck = Global.mInterClient.mItemDesp2[TypeID];
				int add;
				int now;
				
				add = luck.mLuck;
				now = BaseSuccess + add;
				if (now > 100)
				{
					now = 100;
				}
				SuccessLabel.text = now .ToString() + "%";
			}
		}
	}

	/// <summary>
	/// Shows one star per possible level, the first Level in "xing1" and the rest in "xing2",
	/// reusing pooled stars and creating only missing ones. Example: max 10, level 3 gives a
	/// background width of 20 + 30*10 = 320. mTypeID 0 only clears the stars.
	/// </summary>
	void SetStar (int Level , int mTypeID = 0)
	{
		ClearStars ();

		if (mTypeID > 0)
		{
			int mMaxLevel = MaxUpgradeLevel (mTypeID);
			
			StarsBG.width = 20 + 30 * mMaxLevel;
			
			StarsBG.gameObject.SetActive(true);
			
			for (int i = 0; i < mMaxLevel; i++)
			{
				UISprite spr = null;
				if (AllStars.Count > i)
				{
					spr = AllStars[i];
				}
				else
				{
					GameObject obj1 = Instantiate (StarPrefab) as GameObject;
					obj1.transform.parent = StarGrid.transform;
					obj1.transform.localScale = Vector3.one;
					obj1.transform.localPosition = Vector3.zero;
					spr = obj1.GetComponent<UISprite>();
					AllStars.Add (spr);
				}
				
				if (i < Level)
				{
					spr.spriteName = "xing1";
				}
				else
				{
					spr.spriteName = "xing2";
				}
				spr.gameObject.SetActive(true);
			}
			
			// The grid skips hidden stars, so stars left over from an item with a higher maximum
			// do not take space.
			StarGrid.hideInactive = true;
			StarGrid.Reposition();
		}
	}

	void ClearStars()
	{
		foreach (var item in AllStars)
		{
			item.gameObject.SetActive(false);
		}
		StarsBG.gameObject.SetActive(false);
	}

	/// <summary>
	/// Built by GetTargetItemDesp as a copy of MainItem with the server's next-level stats;
	/// TargetItem_Click shows it.
	/// </summary>
	InterMsg.InterItem PreViewItem = null;

	/// <summary>
	/// nextparam is the comma list from the after-upgrade reply: field 0 the combat value, 1 HP,
	/// 2-3 and 4-5 two min/max pairs, 6-7 the job's attack pair. Fields the reply does not set are
	/// copied from MainItem, and fewer than eight fields throws.
	/// </summary>
	void GetTargetItemDesp(string nextparam)
	{
		if (MainItem == null)
		{
			return;
		}
		
		PreViewItem = new InterMsg.InterItem();
		PreViewItem.mTypeID = MainItem.mTypeID;
		PreViewItem.mLuck = MainItem.mLuck;
		PreViewItem.mDuraMax = MainItem.mDuraMax;
		PreViewItem.mDuration = MainItem.mDuration;
		PreViewItem.mItemFlags = MainItem.mItemFlags;//掉落专属
		PreViewItem.mAddAC = MainItem.mAddAC;
		PreViewItem.mAddMAC = MainItem.mAddMAC;
		PreViewItem.mAddDC = MainItem.mAddDC;
		PreViewItem.mAddMC = MainItem.mAddMC;
		PreViewItem.mAddSC = MainItem.mAddSC;
		PreViewItem.mProtect = MainItem.mProtect;
		PreViewItem.mAddHp = MainItem.mAddHp;
		PreViewItem.mAddMp = MainItem.mAddMp;
		
		SucLevel = MainItem.mUpgradeCount + 1;
		if (SelectedItems[1] != null && SelectedItems[1].UpGradeCount != null)
		{
			// The target level is taken from slot 1's label, so a premium stone pick is respected;
			// a non-numeric label makes TryParse store 0 rather than keep the default above.
			int.TryParse (SelectedItems[1].UpGradeCount.text.Replace("+" , string.Empty) , out SucLevel);
		}
		
		PreViewItem.mUpgradeCount = SucLevel;// 强化+1
		int.TryParse(nextparam.Split(',')[1], out PreViewItem.mStrongHp);
		PreViewItem.mStrongMp = MainItem.mStrongMp;
		int.TryParse(nextparam.Split(',')[2], out PreViewItem.mStrongAc);//接受属性
		int.TryParse(nextparam.Split(',')[3], out PreViewItem.mStrongAcMax);
		int.TryParse(nextparam.Split(',')[4], out PreViewItem.mStrongMac);
		int.TryParse(nextparam.Split(',')[5], out PreViewItem.mStrongMacMax);
		
		// Only the attack pair matching the job takes the reply's fields 6 and 7; the other two
		// are copied. Jobs other than 100 to 102 leave all three pairs at their defaults.
		switch (Global.mInterClient.mMainCharacter.mJob)
		{
		case 100:
			int.TryParse(nextparam.Split(',')[6], out PreViewItem.mStrongDc);
			int.TryParse(nextparam.Split(',')[7], out PreViewItem.mStrongDcMax);
			
			PreViewItem.mStrongMc = MainItem.mStrongMc;
			PreViewItem.mStrongMcMax = MainItem.mStrongMcMax;
			
			PreViewItem.mStrongSc = MainItem.mStrongSc;
			PreViewItem.mStrongScMax = MainItem.mStrongScMax;
			
			break;
		case 101:
			PreViewItem.mStrongDc = MainItem.mStrongDc;
			PreViewItem.mStrongDcMax = MainItem.mStrongDcMax;
			
			int.TryParse(nextparam.Split(',')[6], out PreViewItem.mStrongMc);
			int.TryParse(nextparam.Split(',')[7], out PreViewItem.mStrongMcMax);
			
			PreViewItem.mStrongSc = MainItem.mStrongSc;
			PreViewItem.mStrongScMax = MainItem.mStrongScMax;
			
			break;
		case 102:
			PreViewItem.mStrongDc = MainItem.mStrongDc;
			PreViewItem.mStrongDcMax = MainItem.mStrongDcMax;
			
			PreViewItem.mStrongMc = MainItem.mStrongMc;
			PreViewItem.mStrongMcMax = MainItem.mStrongMcMax;
			
			int.TryParse(nextparam.Split(',')[6], out PreViewItem.mStrongSc);
			int.TryParse(nextparam.Split(',')[7], out PreViewItem.mStrongScMax);
			break;
		}
		
		PreViewItem.mCritRate = MainItem.mCritRate;
		PreViewItem.mWashPrayAdd1 = MainItem.mWashPrayAdd1;//追加属性
		PreViewItem.mWashPrayAdd2 = MainItem.mWashPrayAdd2;
		PreViewItem.mWashPrayAdd3 = MainItem.mWashPrayAdd3;
		PreViewItem.mWashPrayAdd4 = MainItem.mWashPrayAdd4;
		PreViewItem.mWashPrayflags1 = MainItem.mWashPrayflags1;
		PreViewItem.mWashPrayflags2 = MainItem.mWashPrayflags2;
		PreViewItem.mWashPrayflags3 = MainItem.mWashPrayflags3;
		PreViewItem.mWashPrayflags4 = MainItem.mWashPrayflags4;
		
		int.TryParse(nextparam.Split(',')[0], out PreViewItem.mComat_effectiveness);
		
	}

	/// <summary>
	/// Parses label indexes 1, 2, 4 and 6 of both columns and shows an arrow only where the new
	/// value is strictly greater; a non-numeric label counts as 0.
	/// </summary>
	void SetArrows()
	{
		int mOldAtk;//原来属性
		int mNewAtk;//新属性
		
		int mOldMAtk;
		int mNewMAtk;
		
		int mOldSAtk;
		int mNewSAtk;
		
		int mOldDef;
		int mNewDef;
		
		int.TryParse(BeforeParam[1].text, out mOldAtk);
		int.TryParse(BeforeParam[2].text, out mOldMAtk);
		int.TryParse(BeforeParam[4].text, out mOldSAtk);
		int.TryParse(BeforeParam[6].text, out mOldDef);
		
		int.TryParse(AfterParam[1].text, out mNewAtk);
		int.TryParse(AfterParam[2].text, out mNewMAtk);
		int.TryParse(AfterParam[4].text, out mNewSAtk);
		int.TryParse(AfterParam[6].text, out mNewDef);
		
		if (mNewAtk > mOldAtk)
		{
			Arrows[0].SetActive(true);
		}
		else
		{
			Arrows[0].SetActive(false);
		}
		
		if (mNewMAtk > mOldMAtk)
		{
			Arrows[1].SetActive(true);
		}
		else
		{
			Arrows[1].SetActive(false);
		}
		
		if (mNewSAtk > mOldSAtk)
		{
			Arrows[2].SetActive(true);
		}
		else
		{
			Arrows[2].SetActive(false);
		}
		
		if (mNewDef > mOldDef)
		{
			Arrows[3].SetActive(true);
		}
		else
		{
			Arrows[3].SetActive(false);
		}
	}

	/// <summary>
	/// Fills the "before" column from the comma list before the first '?': field 0 prefixed with
	/// "+", fields 1 to 7 as given, and labels 8 to 10 set to "-". Fewer than eight fields throws.
	/// </summary>
	void SetBeforeParam(object msg)
	{
		string param = (string)msg;
		string[] str = param.Split ('?');
		
		BeforeParam[0].text = "+" + str[0].Split (',')[0];
		BeforeParam[1].text = str[0].Split(',')[1];
		BeforeParam[2].text = str[0].Split(',')[2];
		BeforeParam[3].text = str[0].Split(',')[3];
		BeforeParam[4].text = str[0].Split(',')[4];
		BeforeParam[5].text = str[0].Split(',')[5];
		BeforeParam[6].text = str[0].Split(',')[6];
		BeforeParam[7].text = str[0].Split(',')[7];
		BeforeParam[8].text = BeforeParam[9].text = BeforeParam[10].text = "-";
	}
	
	/// <summary>
	/// Besides the "after" column, reads field 8 as the stone ID, 9 the stone count needed, 10 the
	/// second material's ID, 11 the gold needed, 12 the level needed, optional 13 the base success
	/// rate and optional 14 the cost text for the buy prompt; fewer than thirteen fields throws.
	/// </summary>
	void SetAfterParam(object msg)
	{
		string param = (string)msg;
		string[] str = param.Split('?');
		AfterParam[0].text = "+" + str[0].Split(',')[0];
		AfterParam[1].text = str[0].Split(',')[1];
		AfterParam[2].text = str[0].Split(',')[2];
		AfterParam[3].text = str[0].Split(',')[3];
		AfterParam[4].text = str[0].Split(',')[4];
		AfterParam[5].text = str[0].Split(',')[5];
		AfterParam[6].text = str[0].Split(',')[6];
		AfterParam[7].text = str[0].Split(',')[7];
		AfterParam[8].text = AfterParam[9].text = AfterParam[10].text = "-";

		GetTargetItemDesp(str[0]);

		int.TryParse (str[0].Split(',')[8] , out StoneID);
		int.TryParse (str[0].Split(',')[9] , out NeededStone);
		int mat2 = 0;
		int.TryParse (str[0].Split(',')[10] , out mat2);
		int.TryParse (str[0].Split(',')[11] , out NeededGold);

		int.TryParse (str[0].Split(',')[12] , out NeededLevel);
		
		if (str[0].Split(',').Length > 13)
		{
			int.TryParse (str[0].Split(',')[13] , out BaseSuccess);
			// When a luck item is in slot 4, the rate is recomputed with its bonus instead of
			// showing the plain base rate.
			if (SelectedItems[4] == null || !SelectedItems[4].gameObject.activeSelf)
			{
				SuccessLabel.text = BaseSuccess.ToString() + "%";
			}
			else
			{
				//吉运记录获取
				SelectedItems[4].Num.text = GetItemNum (SelectedItems[4].TypeID).ToString();
				StopCoroutine ("GetAddLuckPoint");
				StartCoroutine (GetAddLuckPoint (SelectedItems[4].TypeID));
			}
		}
		
		SetArrows ();//设置箭头
		
		if (AllStones.activeSelf)
		{
			CloseAllShowStone();
		}

		#region 强化左5物品

		// Slots 2 and 3 hold no real inventory item, so their Pos is int.MaxValue.
		if (SelectedItems[2] == null)
		{
			GameObject obj3 = Instantiate (LeftItemPrefab) as GameObject;
			obj3.transform.parent = LeftItemsTran;
			obj3.transform.localScale = Vector3.one;
			obj3.transform.localPosition = new Vector3 (-767.5f , -157.5f);
			SelectedItems[2] = obj3.GetComponent<SevenDayItem>();
		}
		SelectedItems[2].TypeID = StoneID;
		SelectedItems[2].Pos = int.MaxValue;
		if (SelectedItems[2].ItemBG != null)
		{
			SelectedItems[2].ItemBG.gameObject.SetActive(false);
		}
		SelectedItems[2].init(this.gameObject, int.MaxValue);
		if (SelectedItems[2].Num != null)
		{
			int HasEquipNum = GetItemNum (StoneID);
			string color = "[ffffff]";
			// Red marks a shortfall. Example: holding 3 of 5 stones shows a red 3 and then "/5".
			if (HasEquipNum >= NeededStone)
			{
				color = "[ffffff]";
			}
			else
			{
				color = "[ff0000]";
			}
			SelectedItems[2].Num.text = color + HasEquipNum.ToString() + "[-]/" + NeededStone.ToString();
			// The buy prompt appears only when the reply carries field 14 and AllmStone is
			// non-empty, and it names the common stone.
			if (str[0].Split(',').Length > 14)
			{
				if (AllmStone != null && AllmStone.Count > 0)
				{
					AutoBuyStoneObj.SetActive(true);
					//菱形图标
					string CostType = str[0].Split(',')[14];
					StartCoroutine(GetItemName(AllmStone[0], CostType));
				}
			}
		}
		//清空名字.
		if (SelectedItems[2].Name != null)
		{
			SelectedItems[2].Name.gameObject.SetActive(false);
		}
		//清空精炼.
		if (SelectedItems[2].UpGradeCount != null)
		{
			SelectedItems[2].UpGradeCount.text = string.Empty;
		}
		//清空tip
		if (SelectedItems[2].Tips != null)
		{
			SelectedItems[2].Tips.gameObject.SetActive(false);
		}
		StartCoroutine(RefreshItem(SelectedItems[2]));

		if (SelectedItems[3] == null)
		{
			GameObject obj4 = Instantiate (LeftItemPrefab) as GameObject;
			obj4.transform.parent = LeftItemsTran;
			obj4.transform.localScale = Vector3.one;
			obj4.transform.localPosition = new Vector3 (-652.5f , -157.5f);
			SelectedItems[3] = obj4.GetComponent<SevenDayItem>();
		}
		SelectedItems[3].TypeID = mat2;
		SelectedItems[3].Pos = int.MaxValue;
		if (SelectedItems[3].ItemBG != null)
		{
			SelectedItems[3].ItemBG.gameObject.SetActive(false);
		}
		SelectedItems[3].init(this.gameObject, int.MaxValue);
		if (SelectedItems[3].Num != null)
		{
			// The gold counter sums both money fields. Example: 12000 plus 3500 gives 15500, shown
			// as "1w5k" via GetShortNum.
			int HasEquipNum =  Global.mInterClient.mMainCharacter.mGameMoney + Global.mInterClient.mMainCharacter.mGameMoneyBind;
			string color = "[ffffff]";
			if (HasEquipNum >= NeededGold)
			{
				color = "[ffffff]";
			}
			else
			{
				color = "[ff0000]";
			}
			SelectedItems[3].Num.text = color + GetShortNum(HasEquipNum) + "[-]/" + GetShortNum(NeededGold);
		}
		//清空名字.
		if (SelectedItems[3].Name != null)
		{
			SelectedItems[3].Name.gameObject.SetActive(false);
		}
		//清空精炼.
		if (SelectedItems[3].UpGradeCount != null)
		{
			SelectedItems[3].UpGradeCount.text = string.Empty;
		}
		//清空tip
		if (SelectedItems[3].Tips != null)
		{
			SelectedItems[3].Tips.gameObject.SetActive(false);
		}
		StartCoroutine(RefreshItem(SelectedItems[3]));
		#endregion
	}

	/// <summary>
	/// The first '?' field "1" plays the effect and sound; any other value plays nothing. Any
	/// result clears the guide flag, then the upgraded row gets its new level label and is
	/// reselected if it can still go higher; otherwise the luck item is dropped and the list is
	/// rebuilt without it.
	/// </summary>
	void QHResult(object msg)//强化结果
	{
		string param = (string)msg;
		string[] str = param.Split('?');
		
		HasGuide = false;

		bool show = false;
		switch (str[0])
		{
		case "0":
			show = false;
			break;
		case "1":
			show = true;
			break;
		}
		// Skipped while the effect is still showing; otherwise the sound restarts, and cancelling
		// any pending end call keeps one 1.3-second timer.
		if (show && !TeXiao.activeSelf)
		{

			TeXiao.SetActive(true);
			if (mAudioSource.isPlaying)
			{
				mAudioSource.Stop();
			}
			mAudioSource.Play();
			CancelInvoke("TeXiaoEnd");
			Invoke("TeXiaoEnd", 1.3f);
		}

		//刷新右侧物品
		if (MainItem != null)
		{
			foreach (var item in RightEquips)
			{
				if (item != null && item.Pos == MainItem.mPosition)
				{
					if (SucLevel > 0 && item.UpGradeCount != null)
					{
						item.UpGradeCount.fontSize = 26;
						item.UpGradeCount.text = "+" + SucLevel.ToString();
					}
					if (MainItem.mUpgradeCount < MaxUpgradeLevel(MainItem.mTypeID))
					{
						// Refresh bypasses Item_Click's same-item early return, so the new level's
						// stats and materials are requested.
						Refresh = true;
						Item_Click(item.gameObject);
						Refresh = false;
					}
					else
					{
						UnLoadLuck();
						UseProStone = false;
						ClearAddItems ();
					}
					break;
				}
			}
		}
	}

	void TeXiaoEnd()
	{
		TeXiao.SetActive(false);
	}

	/// <summary>
	/// SetStar with type ID 0 only hides the stars; success and stat labels are emptied and all
	/// arrows hidden.
	/// </summary>
	void ClearParamLabels()
	{
		SetStar (0 , 0);
		foreach (var item in BeforeParam)
		{
			if (item != null)
			{
				item.text = string.Empty;
			}
		}
		foreach (var item in AfterParam)
		{
			if (item != null)
			{
				item.text = string.Empty;
			}
		}
		foreach (var item in Arrows)
		{
			if (item != null)
			{
				item.SetActive(false);
			}
		}

		BaseSuccess = 0;
		SuccessLabel.text = string.Empty;
	}
	
	public void HelpOrBack_Click()
	{
		string gz="1、角色已穿戴并且强化等级未满的【角色装备】可通过【强化】按钮提升强化等级。\n" +
			"2、于右侧列表中，选中需要强化的【角色装备】后，点击【强化】按钮，并且消耗相应数量的材料，即可强化装备。\n" +
				"3、强化【成功率】为100%，可选择对应等级的【强化石】提升装备的强化等级。\n" +
				"4、如果背包里拥有【极品强化石】，可点击+按钮选择使用【极品强化石】直接强化装备至对应的等级。";
		PubHelp.Instance.ShowHelp("强化规则", gz, 98, "Default",792,412);
	}

	/// <summary>
	/// 清空背包所有信息.
	/// </summary>
	void ClearAddItems()
	{
		foreach (Transform child in RightItemsTran)
		{
			if (child.name != "Selected")
			{
				Destroy(child.gameObject);
			}
		}

		SelectedEffect.SetActive(false);

		CloseAllShowLuck ();

		ClearLeftItems ();
		ClearParamLabels ();
		
		AllmItems.Clear();
		RightEquips.Clear ();

		// Both dictionaries are locked for the scan, since MaxUpgradeLevel reads mItemDesp2 inside
		// the loop.
		lock (Global.mInterClient.mMainCharacter.mItems)
		{
			lock (Global.mInterClient.mItemDesp2)
			{
				foreach (var item  in ((Dictionary<object, object>)Global.mInterClient.mMainCharacter.mItems).Values)
				{
					InterMsg.InterItem itemlist = (InterMsg.InterItem)item;
					if (itemlist.mPosition < 0 && itemlist.mUpgradeCount < MaxUpgradeLevel(itemlist.mTypeID))
					{
						switch (RightPanelState)
						{
						case 0:
							if (InterMsg.InterItemDef.IsEquipment(itemlist.mTypeID)
							    && !InterMsg.InterItemDef.IsMagicEquipment(itemlist.mTypeID)
							    && !InterMsg.InterItemDef.IsGemStone(itemlist.mTypeID)
							    && !InterMsg.InterItemDef.IsYuanShenEquip(itemlist.mTypeID)
							    && !InterMsg.InterItemDef.IsWingEquip(itemlist.mTypeID)
							    && !InterMsg.InterItemDef.IsMedalItems(itemlist.mTypeID)
							    && !InterMsg.InterItemDef.IsFaBao(itemlist.mTypeID)
							    && !InterMsg.InterItemDef.IsMountEquip(itemlist.mTypeID)
							    && !InterMsg.InterItemDef.IsfashionCloth(itemlist.mTypeID)
							    && !InterMsg.InterItemDef.IsfashionWeapon(itemlist.mTypeID)
							    )
							{
								AllmItems.Add(itemlist.mPosition);
							}
							break;

						case 1:
							if (InterMsg.InterItemDef.IsYuanShenEquip (itemlist.mTypeID))
							{
								AllmItems.Add(itemlist.mPosition);
							}
							break;
						case 2:
							if (InterMsg.InterItemDef.IsMountEquip (itemlist.mTypeID))
							{
								AllmItems.Add(itemlist.mPosition);
							}
							break;
						default:
							break;
						}
					}
				}
			}
		}

		//按照等级装备位排序
		PaiXu ();
		
		int index = 0;
		SevenDayItem HasGuideItem = null;
		foreach (int id in AllmItems)
		{
			GameObject obj1 = Instantiate (RightItemPrefab) as GameObject;
			obj1.transform.parent = RightItemsTran;
			obj1.transform.localScale = Vector3.one;
			obj1.transform.localPosition = new Vector3 (0f , - 125f * (index));
			index++;

			SevenDayItem mItem = obj1.GetComponent<SevenDayItem>();
			if (mItem != null)
			{
				RightEquips.Add (mItem);
				
				InterMsg.InterItem itemlist = (InterMsg.InterItem)((Dictionary<object, object>)Global.mInterClient.mMainCharacter.mItems)[id];
				mItem.TypeID = itemlist.mTypeID;
				mItem.Pos = itemlist.mPosition;
				mItem.init(this.gameObject, id);

				if (itemlist.mUpgradeCount > 0 && mItem.UpGradeCount != null)
				{
					mItem.UpGradeCount.fontSize = 26;
					mItem.UpGradeCount.text = "+" + itemlist.mUpgradeCount.ToString();
				}
				
				if (mItem.Tips != null)
				{
					// Positions 0 to 48 get the "beibao" marker; all others get "shenshang" with
					// the marker hidden.
					if (itemlist.mPosition >= 0 && itemlist.mPosition < 49)
					{
						mItem.Tips.spriteName = "beibao";
					}
					else
					{
						mItem.Tips.spriteName = "shenshang";
						mItem.Tips.gameObject.SetActive(false);
					}
					mItem.Tips.MakePixelPerfect();
				}

				if (mItem.Name != null)
				{
					mItem.Name.gameObject.SetActive(true);
				}

				StartCoroutine(RefreshItem(mItem));

				// index is already incremented here, so 1 means the first row.
				if (index == 1)
				{
					if (HasGuide && GuideTip.Instance != null)
					{
						HasGuideItem = mItem;
					}
					else
					{
						Item_Click(obj1);
					}
				}
			}
		}
        //没装备界面
        NoneEquipInstantiate (index);
		//上下拖拽界面
		ReSetRightDragPanel ();
        // The guide is shown after layout and scroll reset, so it points at the row's final
        // position.
        if (HasGuideItem != null)
        {
            GuideTip.Instance.ShowGuide(HasGuideItem.HideSelect.transform, "kuang", 300, 120, 2, this.gameObject, "Item_Click", HasGuideItem.gameObject, "选择装备", 99);
        }
	}
	
	/// <summary>
	/// Returns the smaller of the global stone limit and the item's mHoldType; an uncached
	/// description falls back to the global limit. Example: limit 10, mHoldType 7 gives 7.
	/// </summary>
	int MaxUpgradeLevel(int mTypeID)
	{
		int mMaxLevel = Global.mInterClient.mUpStoneMaxLevel;
		if (Global.mInterClient.mItemDesp2.ContainsKey(mTypeID) && Global.mInterClient.mItemDesp2[mTypeID].mHoldType < mMaxLevel)
		{
			return Global.mInterClient.mItemDesp2[mTypeID].mHoldType;
		}
		return mMaxLevel;
	}

	/// <summary>
	/// Pads the list to five rows with inert rows. Example: two real rows add three at y -250, -375
	/// and -500; five or more add none.
	/// </summary>
	void NoneEquipInstantiate(int index)
	{
		if (index < 5)
		{
			int num = 5 - index;
			float height = -125f * index;
			for (int i = 0; i < num; i++)
			{
				GameObject obj1 = Instantiate (RightItemPrefab) as GameObject;
				obj1.transform.parent = RightItemsTran;
				obj1.transform.localScale = Vector3.one;
				obj1.transform.localPosition = new Vector3 (0f , height - 125f * (i));
				SevenDayItem mItem = obj1.GetComponent<SevenDayItem>();
				if (mItem != null)
				{
					mItem.init (null , int.MaxValue);
					mItem.StartLoading = false;
					mItem.Loading.SetActive(false);
					if (mItem.DianJiLabel != null)
					{
						mItem.DianJiLabel.SetActive(false);
					}
					if (mItem.Tips != null)
					{
						mItem.Tips.gameObject.SetActive(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// 生成全部强化石列表.
	/// </summary>
	void CreatAllStones()
	{
		if (MainItem == null)
		{
			return;
		}

		if (AllStones.activeSelf)
		{
			CloseAllShowStone();
		}

		foreach (Transform child in AllStonesTran)
		{
			child.gameObject.SetActive (false);
		}
		int index = 0;
		for (int i = 5; i < AllmStone.Count + 5 ; i++)
		{
			if (SelectedItems.Count < i + 1)
			{
				GameObject obj1 = Instantiate (LeftItemPrefab) as GameObject;
				obj1.transform.parent = AllStonesTran;
				obj1.transform.localScale = Vector3.one;
				obj1.transform.localPosition = Vector3.zero;

				SevenDayItem mItem = obj1.GetComponent<SevenDayItem>();
				SelectedItems.Add (mItem);
				SelectedItems[i] = mItem;

				index++;
			}
			else
			{
				SelectedItems[i].gameObject.SetActive(true);
				index++;
			}

			AllStoneBG.pivot = UIWidget.Pivot.Left;
			AllStoneBG.transform.localPosition = new Vector3(- 110 , 0);
			AllStoneBG.width = 100 * (index-1) + 120;
			if (SelectedItems[i] != null && SelectedItems[i].gameObject.activeSelf)
			{
				SelectedItems[i].transform.localPosition = new Vector3(100 * (index-1) -50 , 0);
				if (SelectedItems[i].ItemBG != null)
				{
					SelectedItems[i].ItemBG.gameObject.SetActive(true);
				}
				if (SelectedItems[i].Name != null)
				{
					SelectedItems[i].Name.gameObject.SetActive(false);
				}

                int StoneTypeID = 0;
                if (AllmStone == null || AllmStone.Count == 0)
                {
                    Debug.Log("!!!AllmStone");
                }
                else
                {
                    StoneTypeID = AllmStone[i - 5];
                }
                if (SelectedItems[i].Num != null)
                {
                    SelectedItems[i].Num.text = GetItemNum(StoneTypeID).ToString();
                }

                if (SelectedItems[i].UpGradeCount != null)
				{
					SelectedItems[i].UpGradeCount.text = string.Empty;
				}

				if (SelectedItems[i].Tips != null)
				{
					SelectedItems[i].Tips.gameObject.SetActive(false);
				}

				if (SelectedItems[i].Name != null)
				{
					SelectedItems[i].Name.gameObject.SetActive(false);
				}

				SelectedItems[i].init (this.gameObject, GetItemPos(StoneTypeID));
				
				SelectedItems[i].TypeID = StoneTypeID;
				SelectedItems[i].Pos = GetItemPos(StoneTypeID);

				StartCoroutine(RefreshItem(SelectedItems[i]));
			}
		}
		AllStones.SetActive(true);
		CloseAllShowLuck ();
	}

	/// <summary>
	/// Shows entries for the first two luck IDs only, at x -100 and 0, each with its held position.
	/// With no luck IDs the picker stays closed.
	/// </summary>
	void CreatAllLuck()
	{
		if (MainItem == null)
		{
			return;
		}
		if (AllLucksKuang.activeSelf)
		{
			CloseAllShowLuck();
		}
		foreach (Transform child in AllItemsTran)
		{
			if (child.name != "UnLoad")
			{
				Destroy(child.gameObject);
			}
		}
		int index = 0;
		foreach (int id in AllmLuck)
		{
			if (index < 2)
			{
				GameObject obj1 = Instantiate (LeftItemPrefab) as GameObject;
				obj1.transform.parent = AllItemsTran;
				obj1.transform.localScale = Vector3.one;
				int yIndex = index % 4;
				obj1.transform.localPosition = new Vector3 (-100f + 100 * yIndex , 0);
				index++;

				SevenDayItem mItem = obj1.GetComponent<SevenDayItem>();
				if (mItem != null)
				{
					if (mItem.ItemBG != null)
					{
						mItem.ItemBG.gameObject.SetActive(true);
					}
					
					mItem.init (this.gameObject, GetItemPos(id));
					
					if (mItem.Name != null)
					{
						mItem.Name.gameObject.SetActive(false);
					}
					//清空强化级别
					if (mItem.UpGradeCount != null)
					{
						mItem.UpGradeCount.text = string.Empty;
					}
					
					//清空New;
					if (mItem.Tips != null)
					{
						mItem.Tips.gameObject.SetActive(false);
					}
					
					mItem.TypeID = id;
					mItem.Pos = GetItemPos(id);
					
					StartCoroutine(RefreshItem(mItem));
				}
			}
		}
		if (index == 0)
		{
			Debug.Log("mItemDesp!!!SubType201");
			return;
		}
		AllLucksKuang.SetActive(true);
		CloseAllShowStone ();
	}

    /// <summary>
    /// Returns the first position in 0 to 48 holding this type, or int.MaxValue when none does;
    /// QiangHua_Click treats int.MaxValue as not held.
    /// </summary>
    private int GetItemPos(int ID)
	{
		lock (Global.mInterClient.mMainCharacter.mItems)
		{
			for (int i = 0; i < 49; i++)
			{
				if (((Dictionary<object, object>)Global.mInterClient.mMainCharacter.mItems).ContainsKey(i))
				{
					InterMsg.InterItem itemlist = (InterMsg.InterItem)((Dictionary<object, object>)Global.mInterClient.mMainCharacter.mItems)[i];
					if (itemlist.mTypeID == ID)
					{
						return itemlist.mPosition;
					}
				}
			}
		}
		return int.MaxValue;
	}

	/// <summary>
	/// Splits AllmItems into positions 0 to 48 and all others, rearranges each group by pairwise
	/// swaps, then puts the other positions first and positions 0 to 48 after them.
	/// </summary>
	void PaiXu()
	{
		List<int> mBag = new List<int>();
		List<int> mEquip = new List<int>();

		foreach (var item in AllmItems)
		{
			if (item >= 0 && item < 49)
			{
				mBag.Add (item);
			}
			else
			{
				mEquip.Add (item);
			}
		}
		InterMsg.InterItem bag1;
		InterMsg.InterItem bag2;
		for (int i = 0; i < mBag.Count; i++)
		{
			// For each pair i ≤ j, j's entry moves forward when it has a higher upgrade count, or
			// else higher quality, or else a higher combat value.
			for (int j = i; j < mBag.Count; j++)
			{
				bag1 = (InterMsg.InterItem)((Dictionary<object, object>)Global.mInterClient.mMainCharacter.mItems)[mBag[i]];
				bag2 = (InterMsg.InterItem)((Dictionary<object, object>)Global.mInterClient.mMainCharacter.mItems)[mBag[j]];
				if (bag1.mUpgradeCount < bag2.mUpgradeCount)
				{
					int temp = mBag[i];
					mBag[i] = mBag[j];
					mBag[j] = temp;
				}
				else if (bag1.mQuality < bag2.mQuality)
				{
					int temp = mBag[i];
					mBag[i] = mBag[j];
					mBag[j] = temp;
				}
				else if (bag1.mComat_effectiveness < bag2.mComat_effectiveness)
				{
					int temp = mBag[i];
					mBag[i] = mBag[j];
					mBag[j] = temp;
				}
			}
		}
		
		InterMsg.InterItem eq1;
		InterMsg.InterItem eq2;
		for (int i = 0; i < mEquip.Count; i++)
		{
			for (int j = i; j < mEquip.Count; j++)
			{
				eq1 = (InterMsg.InterItem)((Dictionary<object, object>)Global.mInterClient.mMainCharacter.mItems)[mEquip[i]];
				eq2 = (InterMsg.InterItem)((Dictionary<object, object>)Global.mInterClient.mMainCharacter.mItems)[mEquip[j]];
				if (eq1.mUpgradeCount < eq2.mUpgradeCount)
				{
					int temp = mEquip[i];
					mEquip[i] = mEquip[j];
					mEquip[j] = temp;
				}
				else if (eq1.mQuality < eq2.mQuality)
				{
					int temp = mEquip[i];
					mEquip[i] = mEquip[j];
					mEquip[j] = temp;
				}
				else if (eq1.mComat_effectiveness < eq2.mComat_effectiveness)
				{
					int temp = mEquip[i];
					mEquip[i] = mEquip[j];
					mEquip[j] = temp;
				}
			}
		}

		AllmItems.Clear ();
		
		foreach (var equip in mEquip)
		{
			AllmItems.Add (equip);
		}

		foreach (var item in mBag)
		{
			AllmItems.Add (item);
		}

		mBag.Clear ();
		mEquip.Clear ();
	}

	/// <summary>
	/// 清空左边物品.
	/// </summary>
	void ClearLeftItems()
	{
		foreach (Transform child in LeftItemsTran)
		{
			Destroy(child.gameObject);
		}
		
		for (int i = 0; i < 5; i++)
		{
			SelectedItems[i] = null;
		}
		
		UseProStone = false;
		
		//记录模型
		MainItem = PreViewItem = null;
	}

	void ReSetRightDragPanel()
	{
		// Returns the list to its top with fixed clip values so a rebuilt list does not keep the
		// previous scroll offset.
		RightItemsTran.localPosition = new Vector3(306 , 180);
		RightItemPanel.clipOffset = new Vector2(0 , 12);
		RightItemPanel.baseClipRegion = new Vector4(148 , -232 , 328 , 590);
		RightItemPanel.clipSoftness = new Vector2(1,1);
		mScrollBar.value = 0;
	}

	public void CloseAllShowStone()
	{
		AllStones.SetActive(false);
	}

	public void CloseAllShowLuck()
	{
		AllLucksKuang.SetActive(false);
	}

	/// <summary>
	/// Sums mZipNum over every matching item in positions 0 to 48. Example: stacks of 5 and 3 give
	/// 8; none gives 0.
	/// </summary>
	int GetItemNum(int TypeID)
	{
		int ItemCount = 0;
		lock (Global.mInterClient.mMainCharacter.mItems)
		{
			for (int i = 0; i < 49; i++)
			{
				if (((Dictionary<object, object>)Global.mInterClient.mMainCharacter.mItems).ContainsKey(i))
				{
					InterMsg.InterItem itemlist = (InterMsg.InterItem)((Dictionary<object, object>)Global.mInterClient.mMainCharacter.mItems)[i];
					if (itemlist.mTypeID == TypeID)
					{
						ItemCount += itemlist.mZipNum;
					}
				}
			}
		}
		return ItemCount;
	}

	/// <summary>
	/// Abbreviates with "e" for 10^8, "w" for 10^4 and "k" for 1000, dropping lower digits.
	/// Example: 123456789 gives 1e2345w6k; 56789 gives 5w6k; 1500 gives 1k; values up to 999 print
	/// as they are.
	/// </summary>
	string GetShortNum(int num)
	{
		int a = 0;
		int b = 0;
		int c = 0;
		if (num > 99999999)
		{
			a = num / 100000000;
			num -= a * 100000000;
			b = num / 10000;
			num -= b * 10000;
			c = num / 1000;
			return (a + "e" + b + "w" + c + "k");
		}
		else
		{
			if (num > 9999)
			{
				b = num / 10000;
				num -= b * 10000;
				c = num / 1000;
				return (b + "w" + c + "k");
			}
			else
			{
				if (num > 999)
				{
					c = num / 1000;
					return (c + "k");
				}
			}
		}
		return num.ToString();
	}
	
	
	
	/// <summary>
	/// Its name is the callback string passed to GuideTip.ShowGuide from the item and upgrade
	/// handlers.
	/// </summary>
	void Close_Guide()
	{
		HasGuide = false;
		if (GuideTip.Instance != null)
		{
			GuideTip.Instance.CloseGuide(true);
		}
	}

	public void PlaySound()
	{
		Global.OpenCloseSound();
	}
}
