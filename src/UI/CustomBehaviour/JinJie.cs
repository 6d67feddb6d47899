/*
 * Runs an equipment-advancement window with three parts: a right-hand list of eligible items
 * filtered by tab, a left area with a main-item slot, four material slots and a result preview,
 * and a popup grid for picking materials. Start and the tab buttons rebuild the list through
 * ClearAddItems. Item_Click fills the main slot, the FuZhu and OneKey handlers fill the grid
 * through CreatAllShowItems, and Selected_Click places materials. When the main item and all four
 * materials are set, SendMsg(0) issues a composite request; a message 13314 for window 59 with
 * talk id 100 then builds the preview, and talk id 0 plays the success effect and resets. Item
 * descriptors and icons load asynchronously, so several paths retry every half second and share
 * one material cache keyed by icon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AFEngine;
using InterMsg;
using UnityEngine;

public class JinJie : CustomBehavior
{
	public Transform LeftItemsTran;

	public Transform RightItemsTran;

	public Transform AllItemsTran;

	public Transform OneKeyButton;

	public Transform JinJieButton;

	public UIScrollBar mScrollBar;

	public UIScrollBar AllShowScrollBar;

	public UISprite HelpButton;

	public UISprite RoleButtonBG;

	public UISprite SpiritButtonBG;

	public UISprite RiderButtonBG;

	public UILabel HelpDespLabel;

	public UILabel RoleButtonLabel;

	public UILabel SpiritButtonLabel;

	public UILabel RiderButtonLabel;

	public GameObject MainShow;

	public GameObject HelpDesp;

	public GameObject AllItemsKuang;

	public GameObject RightItemPrefab;

	public GameObject LeftItemPrefab;

	public GameObject SelectedEffect;

	public GameObject TeXiao;

	public Shader Item_Shader;

	public int MaxQuality;

	/// <summary>
	/// Particle renderer whose render queue SetRenderer ties to the left panel's depth.
	/// </summary>
	public ParticleRenderQ mrd;

	public TrailRenderer mtr;

	public AudioSource mAudioSource;

	/// <summary>
	/// True from Success until AnimAllStop runs 2.5 seconds later; JinJie_Click refuses to send
	/// while it is set.
	/// </summary>
	private bool AnimStart;

	/// <summary>
	/// Guide mode flag set by Init; when true, most handlers point GuideTip at the next control to
	/// press and auto-selection of the first list entry is skipped.
	/// </summary>
	private bool HasGuide;

	/// <summary>
	/// Slot list indexed directly up to 5: slot 0 is the main item, slots 1 to 4 are materials,
	/// slot 5 is the preview, so it must hold at least six entries before any handler runs.
	/// </summary>
	public List<SevenDayItem> SelectedItems = new List<SevenDayItem>();

	/// <summary>
	/// Active tab chosen by Role_Click (0), Spirit_Click (1) or Rider_Click (2); it selects which
	/// filter ClearAddItems applies.
	/// </summary>
	private int RightPanelState;

	/// <summary>
	/// Item positions shown in the right-hand list, in the order PaiXu leaves them; Item_Click and
	/// Selected_Click look positions up here.
	/// </summary>
	private List<int> AllmItems = new List<int>();

	/// <summary>
	/// Positions that passed the material filter in the last CreatAllShowItems run.
	/// </summary>
	private List<int> AllShowItems = new List<int>();

	/// <summary>
	/// Material slot (1 to 4) that the popup grid fills; 0 builds the grid without positioning or
	/// showing it, which OneKey_Click relies on.
	/// </summary>
	private int AllItemsPanelState;

	/// <summary>
	/// Grid components in creation order, so index j matches the j-th entry of AllShowItems that
	/// produced a component.
	/// </summary>
	private List<SevenDayItem> AllUsedItems = new List<SevenDayItem>();

	public List<MeshRenderer> mr = new List<MeshRenderer>();

	private List<SevenDayItem> Items = new List<SevenDayItem>();

	/// <summary>
	/// Materials built from loaded icons, keyed by icon ID, so repeated icons reuse one material
	/// instead of creating another.
	/// </summary>
	private Dictionary<string, Material> ItemMat = new Dictionary<string, Material>();

	private string Alert1;

	private string Alert2;

	private string Alert3;

	/// <summary>
	/// Inventory item behind slot 0, found by position in AllmItems; SendMsg and GetTargetItemDesp
	/// read it, so it must be set before either runs.
	/// </summary>
	private InterItem MainItem;

	/// <summary>
	/// Item built by GetTargetItemDesp from the main item's stats and the preview type;
	/// TargetItem_Click shows its tip.
	/// </summary>
	private InterItem PreViewItem;

	private UIMsgReceive _UIMsgReceive;

	private UIPanel RightItemPanel;

	private UIPanel KuangDragPanel;

	/// <summary>
	/// A non-null param is cast to bool and enables guide mode; any other type throws here.
	/// </summary>
	public override void Init(object param)
	{
		if (param != null)
		{
			HasGuide = (bool)param;
		}
	}

	/// <summary>
	/// Listener is added in Awake and removed in OnDestroy so the handler lives exactly as long as
	/// this object.
	/// </summary>
	private void Awake()
	{
		MsgDispatch.AddListener(13314, OnNpcTalkWindow);
	}

	private void OnDestroy()
	{
		MsgDispatch.RemoveListener(13314, OnNpcTalkWindow);
	}

	/// <summary>
	/// The payload is a dictionary with int keys windowid and talkid and a string msg; casts throw
	/// if any key is missing or has another type.
	/// </summary>
	private void OnNpcTalkWindow(object param)
	{
		Dictionary<object, object> dictionary = (Dictionary<object, object>)param;
		int num = (int)dictionary["windowid"];
		int num2 = (int)dictionary["talkid"];
		string text = (string)dictionary["msg"];
		// Only window 59 is handled; every other window id is ignored.
		if (num != 59)
		{
			return;
		}
		// Talk id 0 runs the success effect, 1 goes to the empty Default, 100 passes msg to
		// CreatPreViewItem; other ids do nothing.
		switch (num2)
		{
		case 0:
			Success(text);
			break;
		case 1:
			Default(text);
			break;
		case 100:
			CreatPreViewItem(text);
			break;
		}
	}

	/// <summary>
	/// Order matters here: _UIMsgReceive and both panels must be fetched before ClearAddItems,
	/// because the list build assigns effect atlases and ReSetRightDragPanel writes to
	/// RightItemPanel.
	/// </summary>
	private void Start()
	{
		SetRenderer();
		_UIMsgReceive = Global.mUIReceive.GetComponent<UIMsgReceive>();
		Alert1 = "请先选择你要合成的主装备";
		Alert2 = "材料不足，无法合成";
		Alert3 = "材料不足";
		mScrollBar.barSize = 0.09176f;
		mScrollBar.Velvovan_IsChange = true;
		AllShowScrollBar.barSize = 0.25f;
		AllShowScrollBar.Velvovan_IsChange = true;
		SetHelpLabel();
		// Cached for ReSetRightDragPanel and ReSetKuangDragPanel, which reset clipping after each
		// rebuild.
		RightItemPanel = RightItemsTran.GetComponent<UIPanel>();
		KuangDragPanel = AllItemsTran.GetComponent<UIPanel>();
		// Builds the initial list for tab 0 with refresh false, so guide prompts may appear.
		ClearAddItems();
	}

	/// <summary>
	/// Puts the particle, trail and every assigned mesh on one render queue derived from the left
	/// panel's depth; for a depth of 10 all of them get 3016. Nothing changes if the left transform
	/// has no UIPanel.
	/// </summary>
	private void SetRenderer()
	{
		UIPanel component = LeftItemsTran.GetComponent<UIPanel>();
		if (component != null)
		{
			mrd.SetRenderQ(component.depth + 3006);
			mtr.material.renderQueue = component.depth + 3006;
			for (int i = 0; i < mr.Count; i++)
			{
				if (mr[i] != null)
				{
					mr[i].material.renderQueue = component.depth + 3006;
				}
			}
			// The success effect starts hidden and is shown only by Success.
			TeXiao.SetActive(value: false);
		}
	}

	private void Default(object msg)
	{
	}

	/// <summary>
	/// Restarts the sound from the beginning even if it is still playing, shows the effect, blocks
	/// further sends and schedules AnimAllStop by name after 2.5 seconds.
	/// </summary>
	private void Success(object msg)
	{
		if (mAudioSource.isPlaying)
		{
			mAudioSource.Stop();
		}
		mAudioSource.Play();
		TeXiao.SetActive(value: true);
		AnimStart = true;
		Invoke("AnimAllStop", 2.5f);
	}

	/// <summary>
	/// Clearing MainItem before the rebuild leaves the window with no main item until the list's
	/// first entry is auto-selected or clicked.
	/// </summary>
	private void AnimAllStop()
	{
		TeXiao.SetActive(value: false);
		AnimStart = false;
		MainItem = null;
		// refresh true suppresses the guide prompts that ClearAddItems would otherwise show on the
		// first entry or an empty list.
		ClearAddItems(refresh: true);
	}

	/// <summary>
	/// Invoked by name through GuideTip when the close prompt is pressed; it ends guide mode for
	/// the rest of this window's life.
	/// </summary>
	private void Close_Guide()
	{
		HasGuide = false;
		GuideTip.Instance.CloseGuide(true);
	}

	/// <summary>
	/// Pressing the tab that is already active does nothing; switching restyles the three buttons
	/// and rebuilds the list, which also clears every selected slot.
	/// </summary>
	public void Role_Click()
	{
		if (RightPanelState != 0)
		{
			RoleButtonBG.spriteName = "xuanzhong";
			SpiritButtonBG.spriteName = "weixuanzhong";
			RiderButtonBG.spriteName = "weixuanzhong";
			RoleButtonBG.MakePixelPerfect();
			SpiritButtonBG.MakePixelPerfect();
			RiderButtonBG.MakePixelPerfect();
			RoleButtonLabel.color = new Color(1f, 1f, 1f);
			SpiritButtonLabel.color = new Color(0.627451f, 0.5254902f, 0.4392157f);
			RiderButtonLabel.color = new Color(0.627451f, 0.5254902f, 0.4392157f);
			RightPanelState = 0;
			ClearAddItems();
		}
	}

	public void Spirit_Click()
	{
		if (RightPanelState != 1)
		{
			RoleButtonBG.spriteName = "weixuanzhong";
			SpiritButtonBG.spriteName = "xuanzhong";
			RiderButtonBG.spriteName = "weixuanzhong";
			RoleButtonBG.MakePixelPerfect();
			SpiritButtonBG.MakePixelPerfect();
			RiderButtonBG.MakePixelPerfect();
			RoleButtonLabel.color = new Color(0.627451f, 0.5254902f, 0.4392157f);
			SpiritButtonLabel.color = new Color(1f, 1f, 1f);
			RiderButtonLabel.color = new Color(0.627451f, 0.5254902f, 0.4392157f);
			RightPanelState = 1;
			ClearAddItems();
		}
	}

	public void Rider_Click()
	{
		if (RightPanelState != 2)
		{
			RoleButtonBG.spriteName = "weixuanzhong";
			SpiritButtonBG.spriteName = "weixuanzhong";
			RiderButtonBG.spriteName = "xuanzhong";
			RoleButtonBG.MakePixelPerfect();
			SpiritButtonBG.MakePixelPerfect();
			RiderButtonBG.MakePixelPerfect();
			RoleButtonLabel.color = new Color(0.627451f, 0.5254902f, 0.4392157f);
			SpiritButtonLabel.color = new Color(0.627451f, 0.5254902f, 0.4392157f);
			RiderButtonLabel.color = new Color(1f, 1f, 1f);
			RightPanelState = 2;
			ClearAddItems();
		}
	}

	/// <summary>
	/// Shows the tip for the main item, or alerts with Alert1 when none is chosen.
	/// </summary>
	public void Zhu_Click()
	{
		if (MainItem != null)
		{
			ItemTipPanel.Instance.Init(MainItem, 0, string.Empty, false, true, -1);
		}
		else
		{
			Global.Alert(Alert1);
		}
	}

	/// <summary>
	/// A filled material slot shows the tip for its type; an empty slot opens the picker for slot
	/// 1, or closes the picker if it is already open. Fu2 to Fu4 below follow the same pattern for
	/// their slots.
	/// </summary>
	public void Fu1_Click()
	{
		if (SelectedItems[1] != null)
		{
			ItemTipPanel.Instance.Init(null, SelectedItems[1].TypeID, string.Empty, false, true, -1);
		}
		else if (!AllItemsKuang.activeSelf)
		{
			FuZhu1_Click();
		}
		else
		{
			CloseAllShowEquip();
		}
	}

	public void Fu2_Click()
	{
		if (SelectedItems[2] != null)
		{
			ItemTipPanel.Instance.Init(null, SelectedItems[2].TypeID, string.Empty, false, true, -1);
		}
		else if (!AllItemsKuang.activeSelf)
		{
			FuZhu2_Click();
		}
		else
		{
			CloseAllShowEquip();
		}
	}

	public void Fu3_Click()
	{
		if (SelectedItems[3] != null)
		{
			ItemTipPanel.Instance.Init(null, SelectedItems[3].TypeID, string.Empty, false, true, -1);
		}
		else if (!AllItemsKuang.activeSelf)
		{
			FuZhu3_Click();
		}
		else
		{
			CloseAllShowEquip();
		}
	}

	public void Fu4_Click()
	{
		if (SelectedItems[4] != null)
		{
			ItemTipPanel.Instance.Init(null, SelectedItems[4].TypeID, string.Empty, false, true, -1);
		}
		else if (!AllItemsKuang.activeSelf)
		{
			FuZhu4_Click();
		}
		else
		{
			CloseAllShowEquip();
		}
	}

	/// <summary>
	/// Shows the preview item's tip; with no preview yet it gives the same alert as a missing main
	/// item.
	/// </summary>
	public void TargetItem_Click()
	{
		if (PreViewItem != null)
		{
			ItemTipPanel.Instance.Init(PreViewItem, 0, string.Empty, true, true, -1);
		}
		else
		{
			Global.Alert(Alert1);
		}
	}

	/// <summary>
	/// Materials can be picked only after a main item is in slot 0; the slot number is stored
	/// before building the grid so Selected_Click knows where to place the choice.
	/// </summary>
	public void FuZhu1_Click()
	{
		if (SelectedItems[0] == null)
		{
			Global.Alert(Alert1);
			return;
		}
		AllItemsPanelState = 1;
		CreatAllShowItems();
	}

	public void FuZhu2_Click()
	{
		if (SelectedItems[0] == null)
		{
			Global.Alert(Alert1);
			return;
		}
		AllItemsPanelState = 2;
		CreatAllShowItems();
	}

	public void FuZhu3_Click()
	{
		if (SelectedItems[0] == null)
		{
			Global.Alert(Alert1);
			return;
		}
		AllItemsPanelState = 3;
		CreatAllShowItems();
	}

	public void FuZhu4_Click()
	{
		if (SelectedItems[0] == null)
		{
			Global.Alert(Alert1);
			return;
		}
		AllItemsPanelState = 4;
		CreatAllShowItems();
	}

	/// <summary>
	/// Collects candidate materials from AllmItems and lays them out in the popup grid. A candidate
	/// must sit at positions 0 to 48, share the main item's quality, not already occupy slot 0 to
	/// 4, and pass the rule for the main item's mNeedType.
	/// </summary>
	private void CreatAllShowItems()
	{
		// Both the slot and MainItem are required because the filter reads the descriptors of
		// both.
		if (SelectedItems[0] == null || MainItem == null)
		{
			return;
		}
		// Hides any open popup first; it is shown again at the end only when AllItemsPanelState is
		// nonzero.
		if (AllItemsKuang.activeSelf)
		{
			CloseAllShowEquip();
		}
		// Old grid entries are destroyed, and AllUsedItems is cleared so it describes only the
		// grid built below.
		foreach (Transform child in AllItemsTran)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		AllShowItems.Clear();
		AllUsedItems.Clear();
		// The main item's descriptor must already be in mItemDesp2; a missing type id throws here.
		int mNeedType = Global.mInterClient.mItemDesp2[SelectedItems[0].TypeID].mNeedType;
		foreach (int allmItem in AllmItems)
		{
			if (allmItem < 0 || allmItem >= 49)
			{
				continue;
			}
			InterItem interItem = (InterItem)Global.mInterClient.mMainCharacter.mItems[allmItem];
			// Any candidate whose quality differs from the main item's, or whose position equals a
			// filled slot's position, is skipped, so one item cannot fill two slots.
			if (Global.mInterClient.mItemDesp2[interItem.mTypeID].mQuality != Global.mInterClient.mItemDesp2[MainItem.mTypeID].mQuality || interItem.mPosition == SelectedItems[0].Pos || (SelectedItems[1] != null && interItem.mPosition == SelectedItems[1].Pos) || (SelectedItems[2] != null && interItem.mPosition == SelectedItems[2].Pos) || (SelectedItems[3] != null && interItem.mPosition == SelectedItems[3].Pos) || (SelectedItems[4] != null && interItem.mPosition == SelectedItems[4].Pos))
			{
				continue;
			}
			switch (mNeedType)
			{
			case 0:
				if (Global.mInterClient.mItemDesp2[interItem.mTypeID].mNeedType == 0)
				{
					// A fusion value of 3 on the main item allows only exact copies of the main
					// type; other values allow any item whose need type is also 0.
					if (Global.mInterClient.mItemDesp2[MainItem.mTypeID].mCanFusion == 3)
					{
						if (interItem.mTypeID == SelectedItems[0].TypeID)
						{
							AllShowItems.Add(allmItem);
						}
					}
					else
					{
						AllShowItems.Add(allmItem);
					}
				}
				break;
			// Types are compared by their last three digits: for a main type ending in 345, need
			// type 100 accepts 345, 346 and 347, 101 accepts 344 to 346, and 102 accepts 343 to
			// 345. Other need types produce no candidates.
			case 100:
				if (interItem.mTypeID % 1000 == SelectedItems[0].TypeID % 1000 || interItem.mTypeID % 1000 == SelectedItems[0].TypeID % 1000 + 1 || interItem.mTypeID % 1000 == SelectedItems[0].TypeID % 1000 + 2)
				{
					AllShowItems.Add(allmItem);
				}
				break;
			case 101:
				if (interItem.mTypeID % 1000 == SelectedItems[0].TypeID % 1000 || interItem.mTypeID % 1000 == SelectedItems[0].TypeID % 1000 - 1 || interItem.mTypeID % 1000 == SelectedItems[0].TypeID % 1000 + 1)
				{
					AllShowItems.Add(allmItem);
				}
				break;
			case 102:
				if (interItem.mTypeID % 1000 == SelectedItems[0].TypeID % 1000 || interItem.mTypeID % 1000 == SelectedItems[0].TypeID % 1000 - 1 || interItem.mTypeID % 1000 == SelectedItems[0].TypeID % 1000 - 2)
				{
					AllShowItems.Add(allmItem);
				}
				break;
			}
		}
		// An empty result alerts with Alert3 and leaves the popup hidden with an empty grid.
		if (AllShowItems.Count == 0)
		{
			Global.Alert(Alert3);
			return;
		}
		int num = 0;
		foreach (int allShowItem in AllShowItems)
		{
			InterItem interItem2 = (InterItem)Global.mInterClient.mMainCharacter.mItems[allShowItem];
			GameObject gameObject = UnityEngine.Object.Instantiate(LeftItemPrefab);
			gameObject.transform.parent = AllItemsTran;
			gameObject.transform.localScale = Vector3.one;
			// Four entries per row, 100 units apart: entry 5 lands in row 1, column 1, at (-60,
			// -50).
			int num2 = num / 4;
			int num3 = num % 4;
			gameObject.transform.localPosition = new Vector3(-160 + 100 * num3, 50 - 100 * num2);
			num++;
			SevenDayItem component = gameObject.GetComponent<SevenDayItem>();
			if (component != null)
			{
				AllUsedItems.Add(component);
				if (component.ItemBG != null)
				{
					component.ItemBG.gameObject.SetActive(value: true);
				}
				if (component.HideSelect != null)
				{
					component.HideSelect.SetActive(value: false);
				}
				component.init(base.gameObject, allShowItem);
				if (interItem2.mUpgradeCount > 0 && component.UpGradeCount != null)
				{
					component.UpGradeCount.fontSize = 26;
					component.UpGradeCount.text = "+" + interItem2.mUpgradeCount;
				}
				if (component.Tips != null)
				{
					component.Tips.gameObject.SetActive(value: false);
				}
				// Under the descriptor lock, a known type is shown at once; an unknown type is
				// requested and UpdataInterDef keeps retrying every half second until it arrives.
				bool flag = false;
				lock (Global.mInterClient.mItemDesp2)
				{
					if (Global.mInterClient.mItemDesp2.ContainsKey(interItem2.mTypeID))
					{
						flag = true;
						component.TypeID = interItem2.mTypeID;
						component.Pos = interItem2.mPosition;
						Items.Add(component);
						string text = ToolsID2String.tran(Global.mInterClient.mItemDesp2[interItem2.mTypeID].mIconID);
						component.ItemEffect.atlas = _UIMsgReceive.Res_ItemEffect;
						component.OpenEffect = true;
						component.StartLoading = true;
						// Random.Range with int bounds excludes the upper bound, so the effect id
						// is 0 to 3.
						component.mEffectID = UnityEngine.Random.Range(0, 4);
						if (component.Name != null)
						{
							component.Name.text = Global.mInterClient.mItemDesp2[interItem2.mTypeID].mName;
							component.Name.gameObject.SetActive(value: false);
						}
						int mQuality = Global.mInterClient.mItemDesp2[interItem2.mTypeID].mQuality;
						component.EffectColor = EquipUtil.GetEffectColor(mQuality);
						if (component.EffectColor.Equals(string.Empty))
						{
							component.OpenEffect = false;
						}
						// Name colour follows quality 1 to 5, with white for any other value; the
						// same mapping is repeated for every slot type below.
						switch (mQuality)
						{
						case 1:
							if (component.Name != null)
							{
								component.Name.color = new Color(0f, 0.69411767f, 1f);
							}
							break;
						case 2:
							if (component.Name != null)
							{
								component.Name.color = new Color(0.94509804f, 0f, 1f);
							}
							break;
						case 3:
							if (component.Name != null)
							{
								component.Name.color = new Color(1f, 0.98039216f, 0f);
							}
							break;
						case 4:
							if (component.Name != null)
							{
								component.Name.color = new Color(1f, 0.5176471f, 0f);
							}
							break;
						case 5:
							if (component.Name != null)
							{
								component.Name.color = new Color(1f, 0f, 0f);
							}
							break;
						default:
							if (component.Name != null)
							{
								component.Name.color = Color.white;
							}
							break;
						}
						// Icons load from data/i/<icon>.png; LoadDone receives the icon id and
						// target texture through LoadParam.
						string loadPath = "data/i/" + text + ".png";
						LoadParam lp = new LoadParam
						{
							IconID = text,
							ItemTex = component.ItemTex
						};
						Global.netload.LoadData(loadPath, LoadDone, lp);
					}
					if (!flag)
					{
						Global.mInterClient.GetItemDesp(interItem2.mTypeID, string.Empty);
						Dictionary<string, object> dictionary = new Dictionary<string, object>();
						dictionary.Add("typeid", interItem2.mTypeID);
						dictionary.Add("pos", interItem2.mPosition);
						dictionary.Add("mItem", component);
						StartCoroutine("UpdataInterDef", dictionary);
					}
				}
			}
		}
		// Each material slot gets its own popup position near that slot; the scroll view is reset
		// before showing so the first row is visible.
		if (AllItemsPanelState != 0)
		{
			switch (AllItemsPanelState)
			{
			case 1:
				AllItemsKuang.transform.localPosition = new Vector3(-30f, -110f);
				break;
			case 2:
				AllItemsKuang.transform.localPosition = new Vector3(317f, -110f);
				break;
			case 3:
				AllItemsKuang.transform.localPosition = new Vector3(-4f, -240f);
				break;
			case 4:
				AllItemsKuang.transform.localPosition = new Vector3(290f, -240f);
				break;
			}
			ReSetKuangDragPanel();
			AllItemsKuang.SetActive(value: true);
		}
	}

	/// <summary>
	/// Applies a loaded icon: if ItemMat already has a material for the icon id, that material is
	/// reused and the new texture is dropped; otherwise a material is built with Item_Shader and
	/// cached. A null result or failed conversion leaves the texture unchanged.
	/// </summary>
	private void LoadDone(object retValue, object param)
	{
		byte[] array = (byte[])retValue;
		LoadParam loadParam = (LoadParam)param;
		if (array != null)
		{
			Texture2D texture2D = Global.byte2texture(array);
			if (texture2D != null)
			{
				if (ItemMat.ContainsKey(loadParam.IconID))
				{
					loadParam.ItemTex.material = ItemMat[loadParam.IconID];
				}
				else
				{
					Material material = new Material(Item_Shader)
					{
						mainTexture = texture2D
					};
					loadParam.ItemTex.material = material;
					ItemMat[loadParam.IconID] = material;
				}
				texture2D = null;
			}
			array = null;
		}
	}

	public void CloseAllShowEquip()
	{
		AllItemsKuang.SetActive(value: false);
	}

	/// <summary>
	/// Clears materials 1 to 4 and fills them with the first four grid candidates, one
	/// Selected_Click per slot.
	/// </summary>
	public void OneKey_Click()
	{
		if (AllItemsKuang.activeSelf)
		{
			CloseAllShowEquip();
		}
		// Without a main item there is nothing to fill; in guide mode the prompt moves to the
		// close button.
		if (SelectedItems[0] == null)
		{
			Global.Alert(Alert1);
			if (HasGuide && GuideTip.Instance != null)
			{
				GuideTip.Instance.ShowGuide(AfWindowMgr.Instance.GetCloseTransform(), "yuan", 72, 72, 2, base.gameObject, "Close_Guide", null, "点击关闭");
			}
			return;
		}
		// Old materials are destroyed first so their positions stop being excluded and can be
		// offered again.
		for (int i = 1; i < 5; i++)
		{
			if (SelectedItems[i] != null)
			{
				UnityEngine.Object.Destroy(SelectedItems[i].gameObject);
				SelectedItems[i] = null;
			}
		}
		// State 0 makes CreatAllShowItems build AllUsedItems without opening the popup.
		AllItemsPanelState = 0;
		CreatAllShowItems();
		// Fewer than four candidates leaves all four slots empty and alerts with Alert3.
		if (AllShowItems.Count < 4 || AllUsedItems.Count < 4)
		{
			Global.Alert(Alert3);
			if (HasGuide && GuideTip.Instance != null)
			{
				GuideTip.Instance.ShowGuide(AfWindowMgr.Instance.GetCloseTransform(), "yuan", 72, 72, 2, base.gameObject, "Close_Guide", null, "点击关闭");
			}
		}
		else
		{
			// Each pass sets the target slot j+1 before Selected_Click, so candidate 0 goes to
			// slot 1 and candidate 3 goes to slot 4; the fourth call completes the set and starts
			// SendMsg(0).
			int allItemsPanelState = AllItemsPanelState;
			for (int j = 0; j < 4; j++)
			{
				AllItemsPanelState = j + 1;
				Selected_Click(AllUsedItems[j].gameObject);
			}
			// Restores the saved state, which is 0 here because it was set to 0 above.
			AllItemsPanelState = allItemsPanelState;
			if (HasGuide && GuideTip.Instance != null)
			{
				GuideTip.Instance.ShowGuide(JinJieButton, "kuang", 194, 88, 2, base.gameObject, "JinJie_Click", null, "点击进阶");
			}
		}
	}

	/// <summary>
	/// Checks run in order: main item, then all four materials, then whether the success animation
	/// is still running; only when all pass is SendMsg(1) started.
	/// </summary>
	public void JinJie_Click()
	{
		if (AllItemsKuang.activeSelf)
		{
			CloseAllShowEquip();
		}
		if (SelectedItems[0] == null || MainItem == null)
		{
			Global.Alert(Alert1);
			if (HasGuide && GuideTip.Instance != null)
			{
				GuideTip.Instance.ShowGuide(AfWindowMgr.Instance.GetCloseTransform(), "yuan", 72, 72, 2, base.gameObject, "Close_Guide", null, "点击关闭");
			}
		}
		else if (SelectedItems[1] == null || SelectedItems[2] == null || SelectedItems[3] == null || SelectedItems[4] == null)
		{
			Global.Alert(Alert2);
			if (HasGuide && GuideTip.Instance != null)
			{
				GuideTip.Instance.ShowGuide(AfWindowMgr.Instance.GetCloseTransform(), "yuan", 72, 72, 2, base.gameObject, "Close_Guide", null, "点击关闭");
			}
		}
		else if (AnimStart)
		{
			Global.Alert("进阶中,请稍候!");
		}
		else
		{
			// SendMsg(1) sends the main item's full fusion value rather than the value minus one
			// used for the preview.
			StopCoroutine("SendMsg");
			StartCoroutine(SendMsg(1));
		}
	}

	/// <summary>
	/// The popup text is whatever SetHelpLabel wrote into HelpDespLabel.
	/// </summary>
	public void HelpOrBack_Click()
	{
		PubHelp.Instance.ShowHelp("进阶规则", HelpDespLabel.text, 98, "Default", 792, 412);
	}

	/// <summary>
	/// Writes the rules text once at Start; HelpOrBack_Click reads it back from the label.
	/// </summary>
	private void SetHelpLabel()
	{
		HelpDespLabel.text = "1、【角色装备】、【坐骑装备】、【元神装备】均可通过合成进阶，获得装备品级的提升。\n2、于右侧列表中，选中并放入需要进阶的【主装备】后，可通过【一键放入材料】按钮，自动填充四件相同类型（前缀及后缀相同）的装备，随即进阶提升主装备品级，放入的材料可自由更换。\n3、已达到【完美】品级的装备无法再进行合成进阶。\n4、装备进阶【成功率】为100%，进阶不会失败。\n5、装备进阶过程中，【仅保留】当前【主装备】的洗炼属性、强化等级、宝石，请谨慎操作。";
	}

	/// <summary>
	/// Destroys and nulls the slots up to Count-1 and forgets the main item; with six slots that
	/// covers indices 0 to 4.
	/// </summary>
	private void ClearLeftItems()
	{
		for (int i = 0; i < SelectedItems.Count - 1; i++)
		{
			if (SelectedItems[i] != null)
			{
				UnityEngine.Object.Destroy(SelectedItems[i].gameObject);
			}
		}
		for (int j = 0; j < SelectedItems.Count - 1; j++)
		{
			SelectedItems[j] = null;
		}
		MainItem = null;
	}

	/// <summary>
	/// Rebuilds the right-hand list for the current tab: it destroys old entries, clears the left
	/// slots, gathers matching positions, sorts them, creates one entry per position, pads to five
	/// rows and resets scrolling.
	/// </summary>
	private void ClearAddItems(bool refresh = false)
	{
		foreach (Transform transform in RightItemsTran)
		{
			// The child named Selected survives so the highlight object is not destroyed with the
			// rows.
			if (transform.name != "Selected")
			{
				UnityEngine.Object.Destroy(transform.gameObject);
			}
		}
		SelectedEffect.SetActive(value: false);
		CloseAllShowEquip();
		ClearLeftItems();
		AllmItems.Clear();
		// Both dictionaries are locked, items first and then descriptors, while the inventory is
		// scanned.
		lock (Global.mInterClient.mMainCharacter.mItems)
		{
			lock (Global.mInterClient.mItemDesp2)
			{
				foreach (InterItem value in Global.mInterClient.mMainCharacter.mItems.Values)
				{
					// Skips only positions 49 and above; negative positions and positions 0 to 48
					// are both scanned.
					if (value.mPosition >= 0 && (value.mPosition < 0 || value.mPosition >= 49))
					{
						continue;
					}
					switch (RightPanelState)
					{
					case 0:
						// Tab 0 keeps equipment that matches none of the listed special categories
						// and has fusion value 1 or 3; tab 1 keeps one category with value 7, and
						// tab 2 keeps mount equipment with value 9. Every scanned type needs a
						// descriptor entry or the lookup throws.
						if (InterItemDef.IsEquipment(value.mTypeID) && !InterItemDef.IsMagicEquipment(value.mTypeID) && !InterItemDef.IsGemStone(value.mTypeID) && !InterItemDef.IsYuanShenEquip(value.mTypeID) && !InterItemDef.IsWingEquip(value.mTypeID) && !InterItemDef.Isshenqi(value.mTypeID) && !InterItemDef.IsMedalItems(value.mTypeID) && (Global.mInterClient.mItemDesp2[value.mTypeID].mCanFusion == 1 || Global.mInterClient.mItemDesp2[value.mTypeID].mCanFusion == 3))
						{
							AllmItems.Add(value.mPosition);
						}
						break;
					case 1:
						if (InterItemDef.IsYuanShenEquip(value.mTypeID) && Global.mInterClient.mItemDesp2[value.mTypeID].mCanFusion == 7)
						{
							AllmItems.Add(value.mPosition);
						}
						break;
					case 2:
						if (InterItemDef.IsMountEquip(value.mTypeID) && Global.mInterClient.mItemDesp2[value.mTypeID].mCanFusion == 9)
						{
							AllmItems.Add(value.mPosition);
						}
						break;
					}
				}
			}
		}
		PaiXu();
		int num = 0;
		foreach (int allmItem in AllmItems)
		{
			InterItem interItem = (InterItem)Global.mInterClient.mMainCharacter.mItems[allmItem];
			GameObject gameObject = UnityEngine.Object.Instantiate(RightItemPrefab);
			gameObject.transform.parent = RightItemsTran;
			gameObject.transform.localScale = Vector3.one;
			// Rows stack 125 units apart: row 0 at y 0, row 3 at y -375.
			gameObject.transform.localPosition = new Vector3(0f, -125 * num);
			num++;
			SevenDayItem component = gameObject.GetComponent<SevenDayItem>();
			if (component != null)
			{
				component.init(base.gameObject, allmItem);
				if (interItem.mUpgradeCount > 0 && component.UpGradeCount != null)
				{
					component.UpGradeCount.fontSize = 26;
					component.UpGradeCount.text = "+" + interItem.mUpgradeCount;
				}
				if (component.Tips != null)
				{
					// Positions 0 to 48 get the beibao badge and all others get shenshang.
					if (interItem.mPosition >= 0 && interItem.mPosition < 49)
					{
						component.Tips.spriteName = "beibao";
					}
					else
					{
						component.Tips.spriteName = "shenshang";
					}
					component.Tips.MakePixelPerfect();
				}
				bool flag = false;
				lock (Global.mInterClient.mItemDesp2)
				{
					if (Global.mInterClient.mItemDesp2.ContainsKey(interItem.mTypeID))
					{
						flag = true;
						component.TypeID = interItem.mTypeID;
						component.Pos = interItem.mPosition;
						Items.Add(component);
						string text = ToolsID2String.tran(Global.mInterClient.mItemDesp2[interItem.mTypeID].mIconID);
						component.ItemEffect.atlas = _UIMsgReceive.Res_ItemEffect;
						component.OpenEffect = true;
						component.StartLoading = true;
						component.mEffectID = UnityEngine.Random.Range(0, 4);
						if (component.Name != null)
						{
							component.Name.text = Global.mInterClient.mItemDesp2[interItem.mTypeID].mName;
							component.Name.gameObject.SetActive(value: true);
						}
						int mQuality = Global.mInterClient.mItemDesp2[interItem.mTypeID].mQuality;
						component.EffectColor = EquipUtil.GetEffectColor(mQuality);
						if (component.EffectColor.Equals(string.Empty))
						{
							component.OpenEffect = false;
						}
						switch (mQuality)
						{
						case 1:
							if (component.Name != null)
							{
								component.Name.color = new Color(0f, 0.69411767f, 1f);
							}
							break;
						case 2:
							if (component.Name != null)
							{
								component.Name.color = new Color(0.94509804f, 0f, 1f);
							}
							break;
						case 3:
							if (component.Name != null)
							{
								component.Name.color = new Color(1f, 0.98039216f, 0f);
							}
							break;
						case 4:
							if (component.Name != null)
							{
								component.Name.color = new Color(1f, 0.5176471f, 0f);
							}
							break;
						case 5:
							if (component.Name != null)
							{
								component.Name.color = new Color(1f, 0f, 0f);
							}
							break;
						default:
							if (component.Name != null)
							{
								component.Name.color = Color.white;
							}
							break;
						}
						string loadPath = "data/i/" + text + ".png";
						LoadParam lp = new LoadParam
						{
							IconID = text,
							ItemTex = component.ItemTex
						};
						Global.netload.LoadData(loadPath, LoadDone1, lp);
					}
					if (!flag)
					{
						Global.mInterClient.GetItemDesp(interItem.mTypeID, string.Empty);
						Dictionary<string, object> dictionary = new Dictionary<string, object>();
						dictionary.Add("typeid", interItem.mTypeID);
						dictionary.Add("pos", interItem.mPosition);
						dictionary.Add("mItem", component);
						StartCoroutine("UpdataInterDef", dictionary);
					}
				}
				// Outside guide mode the first row is auto-selected as the main item, which is
				// what fills slot 0 after each rebuild.
				if (num == 1 && !HasGuide)
				{
					Item_Click(gameObject);
				}
				// In guide mode the first row is pointed at instead, and GuideTip calls Item_Click
				// on it when pressed.
				if (!refresh && num == 1 && HasGuide && GuideTip.Instance != null)
				{
					GuideTip.Instance.ShowGuide(component.HideSelect.transform, "kuang", 300, 120, 2, base.gameObject, "Item_Click", gameObject, "选择装备");
				}
			}
		}
		// An empty list in guide mode points straight to the close button.
		if (!refresh && num == 0 && HasGuide && GuideTip.Instance != null)
		{
			GuideTip.Instance.ShowGuide(AfWindowMgr.Instance.GetCloseTransform(), "yuan", 72, 72, 2, base.gameObject, "Close_Guide", null, "点击关闭");
		}
		// num is the number of real rows created, so padding continues directly below them.
		NoneEquipInstantiate(num);
		ReSetRightDragPanel();
	}

	/// <summary>
	/// Same caching as LoadDone; used by the list rows and by Selected_Click.
	/// </summary>
	private void LoadDone1(object retValue, object param)
	{
		byte[] array = (byte[])retValue;
		LoadParam loadParam = (LoadParam)param;
		if (array != null)
		{
			Texture2D texture2D = Global.byte2texture(array);
			if (texture2D != null)
			{
				if (ItemMat.ContainsKey(loadParam.IconID))
				{
					loadParam.ItemTex.material = ItemMat[loadParam.IconID];
				}
				else
				{
					Material material = new Material(Item_Shader)
					{
						mainTexture = texture2D
					};
					loadParam.ItemTex.material = material;
					ItemMat[loadParam.IconID] = material;
				}
				texture2D = null;
			}
			array = null;
		}
	}

	/// <summary>
	/// Pads the list to five rows with empty entries; for two real rows, three placeholders go at y
	/// -250, -375 and -500, and five or more rows add none.
	/// </summary>
	private void NoneEquipInstantiate(int index)
	{
		if (index >= 5)
		{
			return;
		}
		int num = 5 - index;
		float num2 = -125 * index;
		for (int i = 0; i < num; i++)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(RightItemPrefab);
			gameObject.transform.parent = RightItemsTran;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = new Vector3(0f, num2 - 125 * i);
			SevenDayItem component = gameObject.GetComponent<SevenDayItem>();
			if (component != null)
			{
				// Placeholders keep TypeID 0, which Item_Click treats as a non-selection.
				component.init(null);
				component.StartLoading = false;
				component.Loading.SetActive(value: false);
				if (component.DianJiLabel != null)
				{
					component.DianJiLabel.SetActive(value: false);
				}
				if (component.Tips != null)
				{
					component.Tips.gameObject.SetActive(value: false);
				}
			}
		}
	}

	/// <summary>
	/// Parses the preview payload: the text before the first '?' is either 0, meaning no preview,
	/// or TypeID_Comat. For "12346_880?x" the preview gets type 12346 and value 880.
	/// </summary>
	private void CreatPreViewItem(object date)
	{
		string text = ((string)date).Split('?')[0];
		// Requires the main item and all four materials still in place, so a late reply after the
		// slots change is ignored.
		if (text == "0" || SelectedItems[0] == null || SelectedItems[1] == null || SelectedItems[2] == null || SelectedItems[3] == null || SelectedItems[4] == null)
		{
			return;
		}
		// The preview slot object is reused when present and only reactivated.
		if (SelectedItems[5] == null)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(LeftItemPrefab);
			gameObject.transform.parent = LeftItemsTran;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = new Vector3(-556f, 85f);
			SelectedItems[5] = gameObject.GetComponent<SevenDayItem>();
		}
		else
		{
			SelectedItems[5].gameObject.SetActive(value: true);
		}
		// A payload without an underscore leaves the slot visible but not filled.
		if (SelectedItems[5] == null || !text.Contains("_") || text.Split('_').Length < 2)
		{
			return;
		}
		// Failed parses leave 0 in the result.
		int.TryParse(text.Split('_')[0], out var result);
		int.TryParse(text.Split('_')[1], out var result2);
		SelectedItems[5].TypeID = result;
		if (SelectedItems[5].ItemBG != null)
		{
			SelectedItems[5].ItemBG.gameObject.SetActive(value: false);
		}
		SelectedItems[5].init(base.gameObject);
		if (SelectedItems[5].UpGradeCount != null)
		{
			if (MainItem != null && MainItem.mUpgradeCount > 0)
			{
				SelectedItems[5].UpGradeCount.fontSize = 26;
				SelectedItems[5].UpGradeCount.text = "+" + MainItem.mUpgradeCount;
			}
			else
			{
				SelectedItems[5].UpGradeCount.text = string.Empty;
			}
		}
		if (SelectedItems[5].Tips != null)
		{
			SelectedItems[5].Tips.gameObject.SetActive(value: false);
		}
		// Filling is deferred to a coroutine because the preview type's descriptor may not be
		// loaded yet.
		StartCoroutine(TransformItemTip(result, result2, SelectedItems[5]));
	}

	/// <summary>
	/// Fills the preview slot once the type's descriptor is known, requesting it and retrying every
	/// 0.5 seconds until then; it stops quietly if the slot was destroyed in the meantime.
	/// </summary>
	private IEnumerator TransformItemTip(int TypeID, int Comat, SevenDayItem Target, float waitCount = 0f)
	{
		yield return new WaitForSeconds(waitCount);
		if (Target == null)
		{
			yield break;
		}
		lock (Global.mInterClient.mItemDesp2)
		{
			if (!Global.mInterClient.mItemDesp2.ContainsKey(TypeID))
			{
				Global.mInterClient.GetItemDesp(TypeID, string.Empty);
				StartCoroutine(TransformItemTip(TypeID, Comat, Target, 0.5f));
				yield break;
			}
			Items.Add(Target);
			// Also builds PreViewItem from the current main item before the icon is requested.
			GetTargetItemDesp(TypeID, Comat);
			string IconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[TypeID].mIconID);
			Target.ItemEffect.atlas = _UIMsgReceive.Res_ItemEffect;
			Target.OpenEffect = true;
			Target.StartLoading = true;
			Target.mEffectID = UnityEngine.Random.Range(0, 4);
			if (Target.Name != null)
			{
				Target.Name.text = Global.mInterClient.mItemDesp2[TypeID].mName;
				Target.Name.gameObject.SetActive(value: true);
			}
			int mQuality = Global.mInterClient.mItemDesp2[TypeID].mQuality;
			Target.EffectColor = EquipUtil.GetEffectColor(mQuality);
			if (Target.EffectColor.Equals(string.Empty))
			{
				Target.OpenEffect = false;
			}
			switch (mQuality)
			{
			case 1:
				if (Target.Name != null)
				{
					Target.Name.color = new Color(0f, 0.69411767f, 1f);
				}
				break;
			case 2:
				if (Target.Name != null)
				{
					Target.Name.color = new Color(0.94509804f, 0f, 1f);
				}
				break;
			case 3:
				if (Target.Name != null)
				{
					Target.Name.color = new Color(1f, 0.98039216f, 0f);
				}
				break;
			case 4:
				if (Target.Name != null)
				{
					Target.Name.color = new Color(1f, 0.5176471f, 0f);
				}
				break;
			case 5:
				if (Target.Name != null)
				{
					Target.Name.color = new Color(1f, 0f, 0f);
				}
				break;
			default:
				if (Target.Name != null)
				{
					Target.Name.color = Color.white;
				}
				break;
			}
			string loadPath = "data/i/" + IconID + ".png";
			LoadParam lp = new LoadParam
			{
				IconID = IconID,
				ItemTex = Target.ItemTex
			};
			Global.netload.LoadData(loadPath, LoadDone2, lp);
		}
	}

	/// <summary>
	/// Same caching as LoadDone; used for the preview slot.
	/// </summary>
	private void LoadDone2(object retValue, object param)
	{
		byte[] array = (byte[])retValue;
		LoadParam loadParam = (LoadParam)param;
		if (array != null)
		{
			Texture2D texture2D = Global.byte2texture(array);
			if (texture2D != null)
			{
				if (ItemMat.ContainsKey(loadParam.IconID))
				{
					loadParam.ItemTex.material = ItemMat[loadParam.IconID];
				}
				else
				{
					Material material = new Material(Item_Shader)
					{
						mainTexture = texture2D
					};
					loadParam.ItemTex.material = material;
					ItemMat[loadParam.IconID] = material;
				}
				texture2D = null;
			}
			array = null;
		}
	}

	/// <summary>
	/// Builds PreViewItem as a copy of the main item's durability, flags, added and strengthened
	/// stats, upgrade count and wash values under the new type id, with the combat value taken from
	/// the payload. Nothing happens without a main item.
	/// </summary>
	private void GetTargetItemDesp(int TypeID, int Comat)
	{
		if (MainItem == null)
		{
			return;
		}
		PreViewItem = new InterItem();
		PreViewItem.mTypeID = TypeID;
		PreViewItem.mLuck = MainItem.mLuck;
		PreViewItem.mDuraMax = MainItem.mDuraMax;
		PreViewItem.mDuration = MainItem.mDuration;
		PreViewItem.mItemFlags = MainItem.mItemFlags;
		PreViewItem.mAddAC = MainItem.mAddAC;
		PreViewItem.mAddMAC = MainItem.mAddMAC;
		PreViewItem.mAddDC = MainItem.mAddDC;
		PreViewItem.mAddMC = MainItem.mAddMC;
		PreViewItem.mAddSC = MainItem.mAddSC;
		PreViewItem.mProtect = MainItem.mProtect;
		PreViewItem.mAddHp = MainItem.mAddHp;
		PreViewItem.mAddMp = MainItem.mAddMp;
		PreViewItem.mUpgradeCount = MainItem.mUpgradeCount;
		PreViewItem.mStrongHp = MainItem.mStrongHp;
		PreViewItem.mStrongMp = MainItem.mStrongMp;
		PreViewItem.mStrongAc = MainItem.mStrongAc;
		PreViewItem.mStrongAcMax = MainItem.mStrongAcMax;
		PreViewItem.mStrongMac = MainItem.mStrongMac;
		PreViewItem.mStrongMacMax = MainItem.mStrongMacMax;
		PreViewItem.mStrongDc = MainItem.mStrongDc;
		PreViewItem.mStrongDcMax = MainItem.mStrongDcMax;
		PreViewItem.mStrongMc = MainItem.mStrongMc;
		PreViewItem.mStrongMcMax = MainItem.mStrongMcMax;
		PreViewItem.mStrongSc = MainItem.mStrongSc;
		PreViewItem.mStrongScMax = MainItem.mStrongScMax;
		// Crit rate comes from the new type's descriptor and may arrive later than the other
		// fields.
		StartCoroutine(GetCritRate(TypeID));
		PreViewItem.mWashPrayAdd1 = MainItem.mWashPrayAdd1;
		PreViewItem.mWashPrayAdd2 = MainItem.mWashPrayAdd2;
		PreViewItem.mWashPrayAdd3 = MainItem.mWashPrayAdd3;
		PreViewItem.mWashPrayAdd4 = MainItem.mWashPrayAdd4;
		PreViewItem.mWashPrayflags1 = MainItem.mWashPrayflags1;
		PreViewItem.mWashPrayflags2 = MainItem.mWashPrayflags2;
		PreViewItem.mWashPrayflags3 = MainItem.mWashPrayflags3;
		PreViewItem.mWashPrayflags4 = MainItem.mWashPrayflags4;
		PreViewItem.mComat_effectiveness = Comat;
	}

	/// <summary>
	/// Sets the preview crit rate from the new type's descriptor; until that arrives it uses the
	/// main item's rate and retries every 0.5 seconds, stopping once PreViewItem is cleared.
	/// </summary>
	private IEnumerator GetCritRate(int TypeID, float wait = 0f)
	{
		yield return new WaitForSeconds(wait);
		if (PreViewItem != null)
		{
			lock (Global.mInterClient.mItemDesp2)
			{
				if (Global.mInterClient.mItemDesp2.ContainsKey(TypeID))
				{
					PreViewItem.mCritRate = Global.mInterClient.mItemDesp2[TypeID].mCritRate;
				}
				else
				{
					if (MainItem != null)
					{
						PreViewItem.mCritRate = MainItem.mCritRate;
					}
					StartCoroutine(GetCritRate(TypeID, 0.5f));
				}
			}
		}
	}

	/// <summary>
	/// Reorders AllmItems: positions outside 0 to 48 come first, then positions 0 to 48, each group
	/// sorted by combat value from high to low. For example [3, -5, 10, -2] with values 100, 50,
	/// 300, 80 becomes [-2, -5, 10, 3].
	/// </summary>
	private void PaiXu()
	{
		List<int> list = new List<int>();
		List<int> list2 = new List<int>();
		foreach (int allmItem in AllmItems)
		{
			if (allmItem >= 0 && allmItem < 49)
			{
				list.Add(allmItem);
			}
			else
			{
				list2.Add(allmItem);
			}
		}
		// For each i, every later entry with a higher value is swapped in, so position i ends up
		// holding the maximum of the remaining entries.
		for (int i = 0; i < list.Count; i++)
		{
			for (int j = i; j < list.Count; j++)
			{
				InterItem interItem = (InterItem)Global.mInterClient.mMainCharacter.mItems[list[i]];
				InterItem interItem2 = (InterItem)Global.mInterClient.mMainCharacter.mItems[list[j]];
				if (interItem.mComat_effectiveness < interItem2.mComat_effectiveness)
				{
					int value = list[i];
					list[i] = list[j];
					list[j] = value;
				}
			}
		}
		for (int k = 0; k < list2.Count; k++)
		{
			for (int l = k; l < list2.Count; l++)
			{
				InterItem interItem3 = (InterItem)Global.mInterClient.mMainCharacter.mItems[list2[k]];
				InterItem interItem4 = (InterItem)Global.mInterClient.mMainCharacter.mItems[list2[l]];
				if (interItem3.mComat_effectiveness < interItem4.mComat_effectiveness)
				{
					int value2 = list2[k];
					list2[k] = list2[l];
					list2[l] = value2;
				}
			}
		}
		AllmItems.Clear();
		foreach (int item in list2)
		{
			AllmItems.Add(item);
		}
		foreach (int item2 in list)
		{
			AllmItems.Add(item2);
		}
		list.Clear();
		list2.Clear();
	}

	/// <summary>
	/// Scrolls the list back to the top and restores its clip region after a rebuild.
	/// </summary>
	private void ReSetRightDragPanel()
	{
		RightItemsTran.localPosition = new Vector3(297f, 128f);
		RightItemPanel.clipOffset = new Vector2(0f, 14f);
		RightItemPanel.baseClipRegion = new Vector4(148f, -204f, 328f, 546f);
		RightItemPanel.clipSoftness = new Vector2(11f, 11f);
		mScrollBar.value = 0f;
	}

	/// <summary>
	/// Puts the grid back at its origin with a fixed clip region and the scrollbar at the start.
	/// </summary>
	private void ReSetKuangDragPanel()
	{
		AllItemsTran.localPosition = Vector3.zero;
		KuangDragPanel.clipOffset = Vector2.zero;
		KuangDragPanel.baseClipRegion = new Vector4(0f, 0f, 440f, 200f);
		AllShowScrollBar.value = 0f;
	}

	/// <summary>
	/// Makes the clicked row the main item. The highlight always moves to the row, but placeholders
	/// (TypeID 0) and the current main item stop there; otherwise the preview and materials are
	/// dropped and slot 0 is refilled.
	/// </summary>
	private void Item_Click(GameObject obj)
	{
		SevenDayItem component = obj.GetComponent<SevenDayItem>();
		if (!(component != null))
		{
			return;
		}
		CloseAllShowEquip();
		SelectedEffect.transform.parent = obj.transform.parent;
		SelectedEffect.transform.localPosition = new Vector3(SelectedEffect.transform.localPosition.x, obj.transform.localPosition.y, SelectedEffect.transform.localPosition.z);
		SelectedEffect.SetActive(value: true);
		if (component.TypeID == 0 || (MainItem != null && MainItem.mTypeID == component.TypeID && MainItem.mPosition == component.Pos))
		{
			if (HasGuide && GuideTip.Instance != null)
			{
				GuideTip.Instance.ShowGuide(AfWindowMgr.Instance.GetCloseTransform(), "yuan", 72, 72, 2, base.gameObject, "Close_Guide", null, "点击关闭");
			}
			return;
		}
		// In guide mode the next prompt points at the one-key button, which calls OneKey_Click.
		if (HasGuide && GuideTip.Instance != null)
		{
			GuideTip.Instance.ShowGuide(OneKeyButton, "kuang", 194, 88, 3, base.gameObject, "OneKey_Click", null, "一键放入材料");
		}
		// Any preview belongs to the previous main item, so it is destroyed and PreViewItem is
		// cleared.
		if (SelectedItems[5] != null)
		{
			UnityEngine.Object.Destroy(SelectedItems[5].gameObject);
			SelectedItems[5] = null;
		}
		if (PreViewItem != null)
		{
			PreViewItem = null;
		}
		// Materials are destroyed because they were matched to the old main item; slot 0 is only
		// hidden so its object can be reused below.
		if (MainItem != null)
		{
			for (int i = 0; i < SelectedItems.Count; i++)
			{
				if (SelectedItems[i] != null)
				{
					if (i == 0 || i == 5)
					{
						SelectedItems[i].gameObject.SetActive(value: false);
					}
					else
					{
						UnityEngine.Object.Destroy(SelectedItems[i].gameObject);
						SelectedItems[i] = null;
					}
				}
			}
		}
		if (SelectedItems[0] == null)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(LeftItemPrefab);
			gameObject.transform.parent = LeftItemsTran;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = new Vector3(-556f, 273f);
			SelectedItems[0] = gameObject.GetComponent<SevenDayItem>();
		}
		else
		{
			SelectedItems[0].gameObject.SetActive(value: true);
		}
		SelectedItems[0].TypeID = component.TypeID;
		SelectedItems[0].Pos = component.Pos;
		int typeID = component.TypeID;
		int pos = component.Pos;
		// MainItem is looked up by position in AllmItems; a position not in the list leaves
		// MainItem unchanged.
		foreach (int allmItem in AllmItems)
		{
			if (allmItem == pos)
			{
				MainItem = (InterItem)Global.mInterClient.mMainCharacter.mItems[allmItem];
				break;
			}
		}
		if (SelectedItems[0].ItemBG != null)
		{
			SelectedItems[0].ItemBG.gameObject.SetActive(value: false);
		}
		SelectedItems[0].init(base.gameObject, component.Pos);
		if (SelectedItems[0].UpGradeCount != null)
		{
			if (MainItem != null && MainItem.mUpgradeCount > 0)
			{
				SelectedItems[0].UpGradeCount.fontSize = 26;
				SelectedItems[0].UpGradeCount.text = "+" + MainItem.mUpgradeCount;
			}
			else
			{
				SelectedItems[0].UpGradeCount.text = string.Empty;
			}
		}
		if (SelectedItems[0].Tips != null)
		{
			SelectedItems[0].Tips.gameObject.SetActive(value: false);
		}
		bool flag = false;
		lock (Global.mInterClient.mItemDesp2)
		{
			if (Global.mInterClient.mItemDesp2.ContainsKey(typeID))
			{
				flag = true;
				Items.Add(SelectedItems[0]);
				string IconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[typeID].mIconID);
				SelectedItems[0].ItemEffect.atlas = _UIMsgReceive.Res_ItemEffect;
				SelectedItems[0].OpenEffect = true;
				SelectedItems[0].StartLoading = true;
				SelectedItems[0].mEffectID = UnityEngine.Random.Range(0, 4);
				if (SelectedItems[0].Name != null)
				{
					SelectedItems[0].Name.text = Global.mInterClient.mItemDesp2[typeID].mName;
					SelectedItems[0].Name.gameObject.SetActive(value: true);
				}
				int mQuality = Global.mInterClient.mItemDesp2[typeID].mQuality;
				SelectedItems[0].EffectColor = EquipUtil.GetEffectColor(mQuality);
				if (SelectedItems[0].EffectColor.Equals(string.Empty))
				{
					SelectedItems[0].OpenEffect = false;
				}
				switch (mQuality)
				{
				case 1:
					if (SelectedItems[0].Name != null)
					{
						SelectedItems[0].Name.color = new Color(0f, 0.69411767f, 1f);
					}
					break;
				case 2:
					if (SelectedItems[0].Name != null)
					{
						SelectedItems[0].Name.color = new Color(0.94509804f, 0f, 1f);
					}
					break;
				case 3:
					if (SelectedItems[0].Name != null)
					{
						SelectedItems[0].Name.color = new Color(1f, 0.98039216f, 0f);
					}
					break;
				case 4:
					if (SelectedItems[0].Name != null)
					{
						SelectedItems[0].Name.color = new Color(1f, 0.5176471f, 0f);
					}
					break;
				case 5:
					if (SelectedItems[0].Name != null)
					{
						SelectedItems[0].Name.color = new Color(1f, 0f, 0f);
					}
					break;
				default:
					if (SelectedItems[0].Name != null)
					{
						SelectedItems[0].Name.color = Color.white;
					}
					break;
				}
				string loadPath = "data/i/" + IconID + ".png";
				// LoadDone3 gets only the icon id and writes to whichever object fills slot 0 when
				// the load finishes.
				Global.netload.LoadData(loadPath, LoadDone3, IconID);
			}
			if (!flag)
			{
				Global.mInterClient.GetItemDesp(typeID, string.Empty);
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("typeid", SelectedItems[0].TypeID);
				dictionary.Add("pos", SelectedItems[0].Pos);
				dictionary.Add("mItem", SelectedItems[0]);
				StartCoroutine("UpdataInterDef", dictionary);
			}
		}
	}

	/// <summary>
	/// Same caching as LoadDone, but the target is always slot 0's texture at callback time.
	/// </summary>
	private void LoadDone3(object retValue, object param)
	{
		byte[] array = (byte[])retValue;
		string key = (string)param;
		if (array != null)
		{
			Texture2D texture2D = Global.byte2texture(array);
			if (texture2D != null)
			{
				if (ItemMat.ContainsKey(key))
				{
					SelectedItems[0].ItemTex.material = ItemMat[key];
				}
				else
				{
					Material material = new Material(Item_Shader)
					{
						mainTexture = texture2D
					};
					SelectedItems[0].ItemTex.material = material;
					ItemMat[key] = material;
				}
				texture2D = null;
			}
			array = null;
		}
	}

	/// <summary>
	/// Places the clicked grid entry into slot AllItemsPanelState, creating that slot's object at a
	/// fixed position when it is empty; clicking the component that already fills the slot does
	/// nothing.
	/// </summary>
	private void Selected_Click(GameObject obj)
	{
		CloseAllShowEquip();
		SevenDayItem component = obj.GetComponent<SevenDayItem>();
		if (component != null)
		{
			if (SelectedItems[AllItemsPanelState] != null && SelectedItems[AllItemsPanelState] == component)
			{
				return;
			}
			if (SelectedItems[AllItemsPanelState] == null)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(LeftItemPrefab);
				gameObject.transform.parent = LeftItemsTran;
				gameObject.transform.localScale = Vector3.one;
				switch (AllItemsPanelState)
				{
				case 1:
					gameObject.transform.localPosition = new Vector3(-730f, 131f);
					break;
				case 2:
					gameObject.transform.localPosition = new Vector3(-382f, 131f);
					break;
				case 3:
					gameObject.transform.localPosition = new Vector3(-705f, -62f);
					break;
				case 4:
					gameObject.transform.localPosition = new Vector3(-409f, -62f);
					break;
				}
				SelectedItems[AllItemsPanelState] = gameObject.GetComponent<SevenDayItem>();
			}
			SelectedItems[AllItemsPanelState].TypeID = component.TypeID;
			SelectedItems[AllItemsPanelState].Pos = component.Pos;
			int typeID = component.TypeID;
			int pos = component.Pos;
			InterItem interItem = null;
			// The inventory item is found through AllmItems only to show its upgrade count; if it
			// is not found, the count label is cleared.
			foreach (int allmItem in AllmItems)
			{
				if (allmItem == pos)
				{
					interItem = (InterItem)Global.mInterClient.mMainCharacter.mItems[allmItem];
					break;
				}
			}
			if (SelectedItems[AllItemsPanelState].ItemBG != null)
			{
				SelectedItems[AllItemsPanelState].ItemBG.gameObject.SetActive(value: false);
			}
			SelectedItems[AllItemsPanelState].init(base.gameObject, pos);
			if (SelectedItems[AllItemsPanelState].UpGradeCount != null)
			{
				if (interItem != null && interItem.mUpgradeCount > 0)
				{
					SelectedItems[AllItemsPanelState].UpGradeCount.fontSize = 26;
					SelectedItems[AllItemsPanelState].UpGradeCount.text = "+" + interItem.mUpgradeCount;
				}
				else
				{
					SelectedItems[AllItemsPanelState].UpGradeCount.text = string.Empty;
				}
			}
			if (SelectedItems[AllItemsPanelState].Tips != null)
			{
				SelectedItems[AllItemsPanelState].Tips.gameObject.SetActive(value: false);
			}
			bool flag = false;
			lock (Global.mInterClient.mItemDesp2)
			{
				if (Global.mInterClient.mItemDesp2.ContainsKey(typeID))
				{
					flag = true;
					Items.Add(SelectedItems[AllItemsPanelState]);
					string IconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[typeID].mIconID);
					SelectedItems[AllItemsPanelState].ItemEffect.atlas = _UIMsgReceive.Res_ItemEffect;
					SelectedItems[AllItemsPanelState].OpenEffect = true;
					SelectedItems[AllItemsPanelState].StartLoading = true;
					SelectedItems[AllItemsPanelState].mEffectID = UnityEngine.Random.Range(0, 4);
					if (SelectedItems[AllItemsPanelState].Name != null)
					{
						SelectedItems[AllItemsPanelState].Name.text = Global.mInterClient.mItemDesp2[typeID].mName;
						SelectedItems[AllItemsPanelState].Name.gameObject.SetActive(value: true);
					}
					int mQuality = Global.mInterClient.mItemDesp2[typeID].mQuality;
					SelectedItems[AllItemsPanelState].EffectColor = EquipUtil.GetEffectColor(mQuality);
					if (SelectedItems[AllItemsPanelState].EffectColor.Equals(string.Empty))
					{
						SelectedItems[AllItemsPanelState].OpenEffect = false;
					}
					switch (mQuality)
					{
					case 1:
						if (SelectedItems[AllItemsPanelState].Name != null)
						{
							SelectedItems[AllItemsPanelState].Name.color = new Color(0f, 0.69411767f, 1f);
						}
						break;
					case 2:
						if (SelectedItems[AllItemsPanelState].Name != null)
						{
							SelectedItems[AllItemsPanelState].Name.color = new Color(0.94509804f, 0f, 1f);
						}
						break;
					case 3:
						if (SelectedItems[AllItemsPanelState].Name != null)
						{
							SelectedItems[AllItemsPanelState].Name.color = new Color(1f, 0.98039216f, 0f);
						}
						break;
					case 4:
						if (SelectedItems[AllItemsPanelState].Name != null)
						{
							SelectedItems[AllItemsPanelState].Name.color = new Color(1f, 0.5176471f, 0f);
						}
						break;
					case 5:
						if (SelectedItems[AllItemsPanelState].Name != null)
						{
							SelectedItems[AllItemsPanelState].Name.color = new Color(1f, 0f, 0f);
						}
						break;
					default:
						if (SelectedItems[AllItemsPanelState].Name != null)
						{
							SelectedItems[AllItemsPanelState].Name.color = Color.white;
						}
						break;
					}
					string loadPath = "data/i/" + IconID + ".png";
					Global.netload.LoadData(loadPath, LoadDone1, new LoadParam
					{
						IconID = IconID,
						ItemTex = SelectedItems[AllItemsPanelState].ItemTex
					});
				}
				if (!flag)
				{
					Global.mInterClient.GetItemDesp(typeID, string.Empty);
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					dictionary.Add("typeid", SelectedItems[AllItemsPanelState].TypeID);
					dictionary.Add("pos", SelectedItems[AllItemsPanelState].Pos);
					dictionary.Add("mItem", SelectedItems[AllItemsPanelState]);
					StartCoroutine("UpdataInterDef", dictionary);
				}
			}
		}
		// Runs whether or not the clicked object had a component: with a main item and all four
		// materials present, a preview request is sent.
		if (MainItem != null && SelectedItems[1] != null && SelectedItems[2] != null && SelectedItems[3] != null && SelectedItems[4] != null)
		{
			StopCoroutine("SendMsg");
			StartCoroutine(SendMsg(0));
		}
	}

	/// <summary>
	/// Sends the composite request with the positions of slots 0 to 4. It waits for the main item's
	/// descriptor, requesting it and retrying every 0.5 seconds, because the fusion value comes
	/// from there. MainItem and all five slots must be non-null when it runs.
	/// </summary>
	private IEnumerator SendMsg(int Type, float waitCount = 0f)
	{
		yield return new WaitForSeconds(waitCount);
		lock (Global.mInterClient.mItemDesp2)
		{
			if (!Global.mInterClient.mItemDesp2.ContainsKey(MainItem.mTypeID))
			{
				Global.mInterClient.GetItemDesp(MainItem.mTypeID, string.Empty);
				StartCoroutine(SendMsg(Type, 0.5f));
			}
			else
			{
				InterItemDef interItemDef = Global.mInterClient.mItemDesp2[MainItem.mTypeID];
				int num = interItemDef.mCanFusion;
				switch (Type)
				{
				case 0:
					// Type 0 passes the fusion value minus one, so a main item with value 3 sends
					// 2; Type 1 passes the value unchanged.
					Global.mInterClient.SuperEquipComposite(SelectedItems[0].Pos, SelectedItems[1].Pos, SelectedItems[2].Pos, SelectedItems[3].Pos, SelectedItems[4].Pos, int.MaxValue, num - 1);
					break;
				case 1:
					if (HasGuide && GuideTip.Instance != null)
					{
						GuideTip.Instance.ShowGuide(AfWindowMgr.Instance.GetCloseTransform(), "yuan", 72, 72, 2, base.gameObject, "Close_Guide", null, "点击关闭");
					}
					Global.mInterClient.SuperEquipComposite(SelectedItems[0].Pos, SelectedItems[1].Pos, SelectedItems[2].Pos, SelectedItems[3].Pos, SelectedItems[4].Pos, int.MaxValue, num);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Waits half a second before retrying the row refresh; the name-based start is what the other
	/// handlers use to queue it.
	/// </summary>
	private IEnumerator UpdataInterDef(object param)
	{
		yield return new WaitForSeconds(0.5f);
		RefreshItemDef(param);
	}

	/// <summary>
	/// Fills a row once its descriptor exists and reschedules itself every half second otherwise.
	/// It does not request the descriptor again, so it relies on the request made by the caller.
	/// </summary>
	private void RefreshItemDef(object tmp)
	{
		Dictionary<string, object> dictionary = (Dictionary<string, object>)tmp;
		int num = (int)dictionary["typeid"];
		int pos = (int)dictionary["pos"];
		SevenDayItem sevenDayItem = (SevenDayItem)dictionary["mItem"];
		bool flag = false;
		lock (Global.mInterClient.mItemDesp2)
		{
			if (Global.mInterClient.mItemDesp2.ContainsKey(num))
			{
				flag = true;
				sevenDayItem.TypeID = num;
				sevenDayItem.Pos = pos;
				Items.Add(sevenDayItem);
				string text = ToolsID2String.tran(Global.mInterClient.mItemDesp2[num].mIconID);
				sevenDayItem.ItemEffect.atlas = _UIMsgReceive.Res_ItemEffect;
				sevenDayItem.OpenEffect = true;
				sevenDayItem.StartLoading = true;
				sevenDayItem.mEffectID = UnityEngine.Random.Range(0, 4);
				if (sevenDayItem.Name != null)
				{
					sevenDayItem.Name.text = Global.mInterClient.mItemDesp2[num].mName;
				}
				int mQuality = Global.mInterClient.mItemDesp2[num].mQuality;
				sevenDayItem.EffectColor = EquipUtil.GetEffectColor(mQuality);
				if (sevenDayItem.EffectColor.Equals(string.Empty))
				{
					sevenDayItem.OpenEffect = false;
				}
				switch (mQuality)
				{
				case 1:
					if (sevenDayItem.Name != null)
					{
						sevenDayItem.Name.color = new Color(0f, 0.69411767f, 1f);
					}
					break;
				case 2:
					if (sevenDayItem.Name != null)
					{
						sevenDayItem.Name.color = new Color(0.94509804f, 0f, 1f);
					}
					break;
				case 3:
					if (sevenDayItem.Name != null)
					{
						sevenDayItem.Name.color = new Color(1f, 0.98039216f, 0f);
					}
					break;
				case 4:
					if (sevenDayItem.Name != null)
					{
						sevenDayItem.Name.color = new Color(1f, 0.5176471f, 0f);
					}
					break;
				case 5:
					if (sevenDayItem.Name != null)
					{
						sevenDayItem.Name.color = new Color(1f, 0f, 0f);
					}
					break;
				default:
					if (sevenDayItem.Name != null)
					{
						sevenDayItem.Name.color = Color.white;
					}
					break;
				}
				string loadPath = "data/i/" + text + ".png";
				LoadParam lp = new LoadParam
				{
					IconID = text,
					ItemTex = sevenDayItem.ItemTex
				};
				Global.netload.LoadData(loadPath, LoadDone6, lp);
			}
			if (!flag)
			{
				Dictionary<string, object> dictionary2 = new Dictionary<string, object>();
				dictionary2.Add("typeid", num);
				dictionary2.Add("pos", pos);
				dictionary2.Add("mItem", sevenDayItem);
				StartCoroutine("UpdataInterDef", dictionary2);
			}
		}
	}

	/// <summary>
	/// Same caching as LoadDone; used by rows refreshed through RefreshItemDef.
	/// </summary>
	private void LoadDone6(object retValue, object param)
	{
		byte[] array = (byte[])retValue;
		LoadParam loadParam = (LoadParam)param;
		if (array != null)
		{
			Texture2D texture2D = Global.byte2texture(array);
			if (texture2D != null)
			{
				if (ItemMat.ContainsKey(loadParam.IconID))
				{
					loadParam.ItemTex.material = ItemMat[loadParam.IconID];
				}
				else
				{
					Material material = new Material(Item_Shader)
					{
						mainTexture = texture2D
					};
					loadParam.ItemTex.material = material;
					ItemMat[loadParam.IconID] = material;
				}
				texture2D = null;
			}
			array = null;
		}
	}

	public void PlaySound()
	{
		Global.OpenCloseSound();
	}

	/// <summary>
	/// Carries the icon id, used as the cache key, and the target texture from a load request to
	/// its completion callback.
	/// </summary>
	private class LoadParam
	{
		public string IconID;

		public UITexture ItemTex;
	}
}
