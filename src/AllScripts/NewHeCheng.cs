/*
 * Runs an item fusion screen. A list of drop-down menus on the right lets the player pick a target
 * item. Left-side slots in SelectedItems show that target, up to four material units and an
 * optional luck item, and a slider sets the quantity. Window-48 messages from MsgDispatch drive
 * it: talkid 0 delivers the luck item IDs and rebuilds the menus, and talkid 1 delivers a fusion
 * result and refreshes every count. Item definitions come from Global.mInterClient.mItemDesp2,
 * which coroutines poll every 0.5 s after requesting a missing entry. Inventory is read from
 * mMainCharacter.mItems under a lock. SelectedItems is indexed directly up to slot 5 and never
 * grown, so it must already hold at least six entries.
 */
using AFEngine;
using InterMsg;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewHeCheng : MonoBehaviour
{
	/// <summary>
	/// Text copy of TotalNum, rewritten after every quantity change.
	/// </summary>
	public UILabel CountInput;

	public UISlider mSlider;

	public UISprite SelectedEffect;

	public UISprite GemButtonBG;

	public UISprite OtherButtonBG;

	public UILabel GemButtonLabel;

	public UILabel OtherButtonLabel;

	public UILabel SuccessLabel;

	public UIScrollBar mScrollBar;

	public Transform LeftItemsTran;

	public Transform RightItemsTran;

	public Transform AllItemsTran;

	public GameObject AllLucksKuang;

	public GameObject RightItemPrefab;

	public GameObject LeftItemPrefab;

	public GameObject TeXiao;

	public ParticleRenderQ mrd;

	public TrailRenderer mtr;

	public AudioSource mAudioSource;

	/// <summary>
	/// Slot layout: 0 is the target, 1 to 4 are material units, and 5 is the luck item. Entries are
	/// instantiated from LeftItemPrefab on first use and then reused by toggling their active
	/// state.
	/// </summary>
	public List<SevenDayItem> SelectedItems = new List<SevenDayItem>();

	/// <summary>
	/// SetRenderer moves these renderers into the same render queue as the particle and trail
	/// effects. Null entries are skipped.
	/// </summary>
	public List<MeshRenderer> mr = new List<MeshRenderer>();

	/// <summary>
	/// Chosen quantity, kept between 1 and BuyLimitCount by the slider, the buttons and
	/// FreshSlider.
	/// </summary>
	public int TotalNum = 1;

	/// <summary>
	/// Upper bound for TotalNum. Item_Click takes it from the submenu's mOutPutNum, or uses 1 when
	/// that is not positive.
	/// </summary>
	public int BuyLimitCount = 1;

	/// <summary>
	/// Success percentage of the current selection, read from an item definition's mLuck. A luck
	/// item adds its own mLuck on top, capped at 100.
	/// </summary>
	public int BaseSuccess;

	/// <summary>
	/// Material slot count for the current target, chosen by type ID range in Item_Click.
	/// UpdateItemNum stops at slot 4, and CreatLeftItem ignores any slot above 4.
	/// </summary>
	private int maxhole;

	/// <summary>
	/// ClearAddItems and SetMainMenuDate build menus only while this is 0.
	/// </summary>
	private int RightPanelState;

	private int CellHeight = 58;

	private string Alert1;

	private UIGrid mGrid;

	private UIPanel RightItemPanel;

	private List<int> AllmLuck = new List<int>();

	/// <summary>
	/// Menus created by ClearAddItems. HideOtherMenu, ChangeMenuPos and ReFreshNum walk this list.
	/// </summary>
	private List<DropDownMenu> allMainMenu = new List<DropDownMenu>();

	private void Awake()
	{
		// OnDestroy removes both listeners using the same method groups.
		MsgDispatch.AddListener(13314, this.OnNpcTalkWindow);
		MsgDispatch.AddListener(32911, this.UpdateLuckNum);
		Global.mInterClient.IconTalk("FusionSystem", string.Empty, "100");
	}

	private void OnDestroy()
	{
		MsgDispatch.RemoveListener(13314, this.OnNpcTalkWindow);
		MsgDispatch.RemoveListener(32911, this.UpdateLuckNum);
	}

	/// <summary>
	/// param must be a dictionary holding int windowid, int talkid and string msg, otherwise the
	/// casts throw. Only window 48 is handled: talkid 0 loads the luck list and rebuilds the menus,
	/// talkid 1 handles a fusion result, and any other talkid is ignored.
	/// </summary>
	private void OnNpcTalkWindow(object param)
	{
		Dictionary<object, object> dictionary = (Dictionary<object, object>)param;
		int num = (int)dictionary["windowid"];
		int num2 = (int)dictionary["talkid"];
		string msg = (string)dictionary["msg"];
		if (num != 48)
		{
			return;
		}
		switch (num2)
		{
			case 0:
				this.AllLuckInit(msg);
				break;
			case 1:
				this.HeChengResult(msg);
				break;
		}
	}

	private void Start()
	{
		// ReSetDate and Reposition both use these cached components.
		this.RightItemPanel = this.RightItemsTran.GetComponent<UIPanel>();
		this.mGrid = this.RightItemsTran.GetComponent<UIGrid>();
		this.mScrollBar.barSize = 0.08027f;
		this.mScrollBar.Karl_IsChange = true;
		this.Alert1 = "请先选择你要合成的宝石";
		this.SetRenderer();
	}

	/// <summary>
	/// Sets the particle, trail and listed mesh renderers to the left panel's depth plus 3006, so
	/// all effects share one render queue tied to that panel. TeXiao is hidden here and is shown
	/// only after a successful fusion. Nothing changes if LeftItemsTran has no UIPanel.
	/// </summary>
	private void SetRenderer()
	{
		UIPanel component = this.LeftItemsTran.GetComponent<UIPanel>();
		if (component != null)
		{
			this.mrd.SetRenderQ(component.depth + 3006, false);
			this.mtr.material.renderQueue = component.depth + 3006;
			for (int i = 0; i < this.mr.Count; i++)
			{
				if (this.mr[i] != null)
				{
					this.mr[i].material.renderQueue = component.depth + 3006;
				}
			}
			this.TeXiao.SetActive(false);
		}
	}

	/// <summary>
	/// Turns the slider value into a quantity, rounding up only when the fraction exceeds 0.9, then
	/// snaps the slider back to the exact step. Example with BuyLimitCount 10: a value of 0.395
	/// gives 3.95, truncated to 3, and the 0.95 fraction raises it to 4 with the slider set to 0.4.
	/// A value of 0.02 gives 0, which is clamped to 1. When BuyLimitCount is 0, TotalNum stays 1
	/// and the slider is forced to 0.
	/// </summary>
	public void OnSliderChange()
	{
		float num = this.mSlider.value * (float)this.BuyLimitCount;
		this.TotalNum = (int)(this.mSlider.value * (float)this.BuyLimitCount);
		if (num - (float)this.TotalNum > 0.9f)
		{
			this.TotalNum++;
		}
		if (this.TotalNum < 1)
		{
			this.TotalNum = 1;
		}
		else if (this.TotalNum > this.BuyLimitCount)
		{
			this.TotalNum = this.BuyLimitCount;
		}
		if (this.BuyLimitCount == 0)
		{
			this.mSlider.value = 0f;
		}
		else
		{
			this.mSlider.value = (float)this.TotalNum / (float)this.BuyLimitCount;
		}
		this.CountInput.text = this.TotalNum.ToString();
	}

	/// <summary>
	/// Steps the quantity up by one, never past BuyLimitCount, and resyncs the slider and label.
	/// </summary>
	public void Add_Click()
	{
		if (this.TotalNum < this.BuyLimitCount)
		{
			this.TotalNum++;
		}
		if (this.BuyLimitCount == 0)
		{
			this.mSlider.value = 0f;
		}
		else
		{
			this.mSlider.value = (float)this.TotalNum / (float)this.BuyLimitCount;
		}
		this.CountInput.text = this.TotalNum.ToString();
	}

	/// <summary>
	/// Steps the quantity down by one, never below 1.
	/// </summary>
	public void Reduce_Click()
	{
		if (this.TotalNum > 1)
		{
			this.TotalNum--;
		}
		if (this.BuyLimitCount == 0)
		{
			this.mSlider.value = 0f;
		}
		else
		{
			this.mSlider.value = (float)this.TotalNum / (float)this.BuyLimitCount;
		}
		this.CountInput.text = this.TotalNum.ToString();
	}

	/// <summary>
	/// Material slot tips open only for slots that exist and are active. Fu2 to Fu4 follow the same
	/// pattern for slots 2 to 4.
	/// </summary>
	public void Fu1_Click()
	{
		if (this.SelectedItems[1] == null || !this.SelectedItems[1].gameObject.activeSelf)
		{
			return;
		}
		ItemTipPanel.Instance.Init(null, this.SelectedItems[1].TypeID, string.Empty, false, true, -1);
	}

	public void Fu2_Click()
	{
		if (this.SelectedItems[2] == null || !this.SelectedItems[2].gameObject.activeSelf)
		{
			return;
		}
		ItemTipPanel.Instance.Init(null, this.SelectedItems[2].TypeID, string.Empty, false, true, -1);
	}

	public void Fu3_Click()
	{
		if (this.SelectedItems[3] == null || !this.SelectedItems[3].gameObject.activeSelf)
		{
			return;
		}
		ItemTipPanel.Instance.Init(null, this.SelectedItems[3].TypeID, string.Empty, false, true, -1);
	}

	public void Fu4_Click()
	{
		if (this.SelectedItems[4] == null || !this.SelectedItems[4].gameObject.activeSelf)
		{
			return;
		}
		ItemTipPanel.Instance.Init(null, this.SelectedItems[4].TypeID, string.Empty, false, true, -1);
	}

	/// <summary>
	/// Unlike the material slots, the target slot is checked only for existence, not for being
	/// active.
	/// </summary>
	public void TargetItem_Click()
	{
		if (this.SelectedItems[0] == null)
		{
			return;
		}
		ItemTipPanel.Instance.Init(null, this.SelectedItems[0].TypeID, string.Empty, false, true, -1);
	}

	/// <summary>
	/// If a luck item is loaded, shows its tip. Otherwise toggles the luck picker open or closed.
	/// </summary>
	public void Luck_Click()
	{
		if (this.SelectedItems[5] != null && this.SelectedItems[5].gameObject.activeSelf)
		{
			ItemTipPanel.Instance.Init(null, this.SelectedItems[5].TypeID, string.Empty, false, true, -1);
			return;
		}
		if (!this.AllLucksKuang.activeSelf)
		{
			this.Jia_Click();
		}
		else
		{
			this.CloseAllShowLuck();
		}
	}

	/// <summary>
	/// SelectedItems[0] becomes non-null on the first Item_Click and is only deactivated
	/// afterwards, so this check passes once any target has ever been chosen.
	/// </summary>
	public void Jia_Click()
	{
		if (this.SelectedItems[0] == null)
		{
			Global.Alert(this.Alert1);
			return;
		}
		this.CreatAllLuck();
	}

	/// <summary>
	/// Hides the picker and the luck slot and shows the base success rate again without the luck
	/// bonus.
	/// </summary>
	public void UnLoadLuck()
	{
		this.AllLucksKuang.SetActive(false);
		if (this.SelectedItems[5] != null)
		{
			this.SelectedItems[5].gameObject.SetActive(false);
		}
		this.SuccessLabel.text = this.BaseSuccess.ToString() + "%";
	}

	public void Com_HC()
	{
		this.HeCheng_Click();
	}

	/// <summary>
	/// Builds the fusion request. Each material slot from 1 to 4 sends its inventory position if it
	/// is active and the player holds at least one of its type. Otherwise it sends int.MaxValue,
	/// the same value GetItemPos returns when no unit is found. Example: with maxhole 2 and both
	/// units held, the request is p1, p2, Max, Max. With no target active the type is 0, and with
	/// no luck item the position is Max and the type is 0.
	/// </summary>
	private void HeCheng_Click()
	{
		if (this.AllLucksKuang.activeSelf)
		{
			this.CloseAllShowLuck();
		}
		if (this.SelectedItems[0] == null)
		{
			Global.Alert(this.Alert1);
			return;
		}
		List<int> list = new List<int>();
		for (int i = 1; i < 5; i++)
		{
			if (this.SelectedItems[i] != null && this.SelectedItems[i].gameObject.activeSelf && this.GetItemNum(this.SelectedItems[i].TypeID) > 0)
			{
				list.Add(this.SelectedItems[i].Pos);
			}
			else
			{
				list.Add(2147483647);
			}
		}
		int typeID = 0;
		if (this.SelectedItems[0] != null && this.SelectedItems[0].gameObject.activeSelf)
		{
			typeID = this.SelectedItems[0].TypeID;
		}
		int pos = 2147483647;
		int typeID2 = 0;
		if (this.SelectedItems[5] != null && this.SelectedItems[5].gameObject.activeSelf)
		{
			pos = this.SelectedItems[5].Pos;
			typeID2 = this.SelectedItems[5].TypeID;
		}
		Global.mInterClient.DoGemStoneFusion(list[0], list[1], list[2], list[3], typeID, pos, typeID2, this.TotalNum);
		Global.AFDebug(string.Concat(new object[]
		{
			"合成参数: ",
			list[0],
			"_",
			list[1],
			"_",
			list[2],
			"_",
			list[3],
			"_",
			typeID,
			"_",
			pos,
			"_",
			typeID2,
			"_",
			this.TotalNum
		}));
	}

	public void HelpOrBack_Click()
	{
		string text = "1、于右侧列表中，选中待合成的道具后将自动放入相应材料，点击【合成】将合成当前所选道具。\n2、合成【成功率】低于100%时有几率合成失败，合成失败时所有材料将消失。可使用【幸运符】提供成功率。";
		PubHelp.Instance.ShowHelp("合成规则", text, 104, "Default", 792, 412);
	}

	/// <summary>
	/// Uses only the text before the first '?' and splits it on '_'. Empty parts are skipped, and
	/// parts that fail to parse are added as 0, because TryParse leaves the value at 0. Example:
	/// "201_202_?x" yields 201 and 202. Rebuilding the menus and recounting happen after the list
	/// is replaced.
	/// </summary>
	private void AllLuckInit(object msg)
	{
		string text = ((string)msg).Split(new char[]
		{
			'?'
		})[0];
		Global.AFDebug("可用幸运符: " + text);
		this.AllmLuck.Clear();
		this.RightPanelState = 0;
		string[] array = text.Split(new char[]
		{
			'_'
		});
		for (int i = 0; i < array.Length; i++)
		{
			if (!string.IsNullOrEmpty(array[i]))
			{
				int value = 0;
				int.TryParse(array[i], out value);
				this.AllmLuck.Add(value);
			}
		}
		this.ClearAddItems();
		this.CountNum();
	}

	/// <summary>
	/// Counts are refreshed for every result. Only "1" plays the sound and effect. The isPlaying
	/// check stops a second success from restarting them before CloseTeXiao runs 2.5 s later.
	/// </summary>
	private void HeChengResult(object msg)
	{
		string text = ((string)msg).Split(new char[]
		{
			'?'
		})[0];
		Global.AFDebug("合成结果: " + text);
		this.ReFreshNum();
		this.UpdateLuckNum(null);
		this.UpdateItemNum();
		switch (text)
		{
			case "1":
				if (!this.mAudioSource.isPlaying)
				{
					this.mAudioSource.Play();
					this.TeXiao.SetActive(true);
					base.Invoke("CloseTeXiao", 2.5f);
				}
				break;
		}
	}

	private void CloseTeXiao()
	{
		this.mAudioSource.Stop();
		this.TeXiao.SetActive(false);
	}

	/// <summary>
	/// Ignores null submenus and IDs not above 0. Re-clicking the target that is already active
	/// does nothing. Otherwise the highlight moves onto the submenu, quantity and luck are reset,
	/// and the success rate is fetched for mID - 1. That is the same type ID CreatLeftItem assigns
	/// to the material slots.
	/// </summary>
	private void Item_Click(DropDownSubMenu sub)
	{
		if (sub != null && sub.mID > 0)
		{
			this.CloseAllShowLuck();
			if (this.SelectedItems[0] != null && this.SelectedItems[0].TypeID == sub.mID && this.SelectedItems[0].gameObject.activeSelf)
			{
				return;
			}
			this.SelectedEffect.gameObject.SetActive(true);
			this.SelectedEffect.transform.parent = sub.transform;
			this.SelectedEffect.transform.localPosition = Vector3.zero;
			this.SelectedEffect.width = 326;
			this.SelectedEffect.height = 60;
			Global.AFDebug("Item_Click: " + sub.mID);
			this.BaseSuccess = 0;
			this.UnLoadLuck();
			this.TotalNum = 1;
			this.CountInput.text = "1";
			if (sub.mOutPutNum > 0)
			{
				this.BuyLimitCount = sub.mOutPutNum;
			}
			else
			{
				this.BuyLimitCount = 1;
			}
			this.mSlider.value = (float)this.TotalNum / (float)this.BuyLimitCount;
			this.SuccessLabel.text = string.Empty;
			base.StopCoroutine("GetBaseLuckPoint");
			base.StartCoroutine(this.GetBaseLuckPoint(sub.mID - 1, 0f));
			for (int i = 0; i < 5; i++)
			{
				if (this.SelectedItems[i] != null)
				{
					this.SelectedItems[i].gameObject.SetActive(false);
				}
			}
			this.maxhole = 0;
			if (Global.mInterClient != null)
			{
				// Picks the material count from the client field matching the ID range. IDs
				// outside all three ranges, including exactly 14000, leave maxhole at 0, so only
				// the target slot is built.
				if ((sub.mID > 13000 && sub.mID < 14000) || (sub.mID > 14000 && sub.mID < 15000))
				{
					this.maxhole = Global.mInterClient.mUpStoneFusionNum;
				}
				else if (sub.mID > 10845 && sub.mID < 10900)
				{
					this.maxhole = Global.mInterClient.mFeatherFusionNum;
				}
				else if (sub.mID >= 130000 && sub.mID <= 139000)
				{
					this.maxhole = Global.mInterClient.mGemStoneFusionNum;
				}
			}
			// Creates maxhole + 1 slots: index 0 is the target and indices 1 to maxhole are
			// materials.
			for (int j = 0; j < this.maxhole + 1; j++)
			{
				this.CreatLeftItem(j, sub.mID);
			}
		}
	}

	/// <summary>
	/// If the definition is not cached yet, requests it and starts a fresh copy of this coroutine
	/// that checks again after 0.5 s. This repeats until the entry exists, and then the success
	/// label is filled in.
	/// </summary>
	private IEnumerator GetBaseLuckPoint(int TypeID, float waitCount = 0f)
	{
		yield return new WaitForSeconds(waitCount);
		lock (Global.mInterClient.mItemDesp2)
		{
			if (!Global.mInterClient.mItemDesp2.ContainsKey(TypeID))
			{
				Global.mInterClient.GetItemDesp(TypeID, string.Empty);
				base.StartCoroutine(this.GetBaseLuckPoint(TypeID, 0.5f));
			}
			else
			{
				InterItemDef interItemDef = Global.mInterClient.mItemDesp2[TypeID];
				this.BaseSuccess = interItemDef.mLuck;
				this.SuccessLabel.text = this.BaseSuccess.ToString() + "%";
			}
		}
		yield break;
	}

	/// <summary>
	/// Indexes above 4 are ignored. Each slot has a fixed position. Slot 0 holds the target type.
	/// Slot i holds type TypeID - 1 and asks GetItemPos for the i-th unit, so two material slots of
	/// the same type point at different units when enough are held. An unfound unit shows gray with
	/// "0/1".
	/// </summary>
	private void CreatLeftItem(int Index, int TypeID)
	{
		if (Index > 4)
		{
			return;
		}
		if (this.SelectedItems[Index] == null)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.LeftItemPrefab);
			gameObject.transform.parent = this.LeftItemsTran;
			gameObject.transform.localScale = Vector3.one;
			switch (Index)
			{
				case 0:
					gameObject.transform.localPosition = new Vector3(-561f, 116f, 0f);
					break;
				case 1:
					gameObject.transform.localPosition = new Vector3(-558f, 304f, 0f);
					break;
				case 2:
					gameObject.transform.localPosition = new Vector3(-735f, 162f, 0f);
					break;
				case 3:
					gameObject.transform.localPosition = new Vector3(-385f, 162f, 0f);
					break;
				case 4:
					gameObject.transform.localPosition = new Vector3(-710f, -31f, 0f);
					break;
			}
			this.SelectedItems[Index] = gameObject.GetComponent<SevenDayItem>();
		}
		this.SelectedItems[Index].gameObject.SetActive(true);
		this.SelectedItems[Index].init(base.gameObject, int.MaxValue);
		if (Index == 0)
		{
			this.SelectedItems[Index].TypeID = TypeID;
		}
		else
		{
			this.SelectedItems[Index].TypeID = TypeID - 1;
			this.SelectedItems[Index].Pos = this.GetItemPos(this.SelectedItems[Index].TypeID, Index);
			if (this.SelectedItems[Index].Pos == 2147483647)
			{
				this.SelectedItems[Index].ItemEffect.enabled = false;
				this.SelectedItems[Index].ItemTex.color = Color.gray;
				this.SelectedItems[Index].Num.text = "0/1";
			}
			else
			{
				this.SelectedItems[Index].ItemEffect.enabled = true;
				this.SelectedItems[Index].ItemTex.color = Color.white;
				this.SelectedItems[Index].Num.text = "1/1";
			}
		}
		if (this.SelectedItems[Index].ItemBG != null)
		{
			this.SelectedItems[Index].ItemBG.gameObject.SetActive(false);
		}
		if (this.SelectedItems[Index].Tips != null)
		{
			this.SelectedItems[Index].Tips.gameObject.SetActive(false);
		}
		if (this.SelectedItems[Index].UpGradeCount != null)
		{
			this.SelectedItems[Index].UpGradeCount.gameObject.SetActive(false);
		}
		if (this.SelectedItems[Index].Name != null)
		{
			this.SelectedItems[Index].Name.gameObject.SetActive(false);
		}
		base.StartCoroutine(this.RefreshItem(this.SelectedItems[Index], 0f, false));
	}

	/// <summary>
	/// Lists one position per unit for inventory slots 0 to 48, repeating each stack's position
	/// mZipNum times. Units whose flag bit 1 is set come first, then the rest. index is 1-based
	/// across both lists. Example: a flagged stack at position 7 with 2 units and an unflagged one
	/// at 12 with 3 units give index 1 to 7, 3 to 12, and 6 to int.MaxValue. Callers pass index 1
	/// to 4.
	/// </summary>
	private int GetItemPos(int TypeID, int index)
	{
		List<int> list = new List<int>();
		List<int> list2 = new List<int>();
		lock (Global.mInterClient.mMainCharacter.mItems)
		{
			for (int i = 0; i < 49; i++)
			{
				if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(i))
				{
					InterItem interItem = (InterItem)Global.mInterClient.mMainCharacter.mItems[i];
					if (interItem.mTypeID == TypeID)
					{
						if ((interItem.mItemFlags & 1) != 0)
						{
							for (int j = 0; j < (int)interItem.mZipNum; j++)
							{
								list.Add(interItem.mPosition);
							}
						}
						else
						{
							for (int k = 0; k < (int)interItem.mZipNum; k++)
							{
								list2.Add(interItem.mPosition);
							}
						}
					}
				}
			}
		}
		if (list.Count >= index)
		{
			return list[index - 1];
		}
		if (list2.Count >= index - list.Count)
		{
			return list2[index - list.Count - 1];
		}
		return 2147483647;
	}

	/// <summary>
	/// Called with a picker entry and copies its TypeID and Pos into luck slot 5. The slot is
	/// created at a fixed position on first use and reactivated later. Its label shows the total
	/// held, and GetAddLuckPoint then recomputes the success rate.
	/// </summary>
	private void Selected_Click(GameObject obj)
	{
		SevenDayItem component = obj.GetComponent<SevenDayItem>();
		if (component != null)
		{
			Global.AFDebug(string.Concat(new object[]
			{
				"Selected_Click: ",
				component.TypeID,
				"_",
				component.Pos
			}));
			this.CloseAllShowLuck();
			if (this.SelectedItems[5] == null)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.LeftItemPrefab);
				gameObject.transform.parent = this.LeftItemsTran;
				gameObject.transform.localScale = Vector3.one;
				gameObject.transform.localPosition = new Vector3(-414f, -32f, 0f);
				gameObject.name = string.Concat(new object[]
				{
					"幸运符_",
					component.TypeID,
					"_",
					component.Pos
				});
				this.SelectedItems[5] = gameObject.GetComponent<SevenDayItem>();
			}
			else
			{
				this.SelectedItems[5].gameObject.SetActive(true);
			}
			this.SelectedItems[5].TypeID = component.TypeID;
			this.SelectedItems[5].Pos = component.Pos;
			if (this.SelectedItems[5].ItemBG != null)
			{
				this.SelectedItems[5].ItemBG.gameObject.SetActive(false);
			}
			this.SelectedItems[5].init(base.gameObject, component.Pos);
			if (this.SelectedItems[5].UpGradeCount != null)
			{
				this.SelectedItems[5].UpGradeCount.gameObject.SetActive(false);
			}
			if (this.SelectedItems[5].Tips != null)
			{
				this.SelectedItems[5].Tips.gameObject.SetActive(false);
			}
			if (this.SelectedItems[5].Name != null)
			{
				this.SelectedItems[5].Name.gameObject.SetActive(false);
			}
			this.SelectedItems[5].Num.text = this.GetItemNum(component.TypeID).ToString();
			base.StartCoroutine(this.RefreshItem(this.SelectedItems[5], 0f, false));
			base.StopCoroutine("GetAddLuckPoint");
			base.StartCoroutine(this.GetAddLuckPoint(this.SelectedItems[5].TypeID, 0f));
		}
	}

	/// <summary>
	/// Recomputes unit positions after inventory changes for active material slots up to maxhole,
	/// stopping at slot 4, and applies the same gray "0/1" or white "1/1" display as CreatLeftItem.
	/// </summary>
	private void UpdateItemNum()
	{
		for (int i = 1; i < this.maxhole + 1; i++)
		{
			if (i > 4)
			{
				return;
			}
			if (this.SelectedItems[i] != null && this.SelectedItems[i].gameObject.activeSelf)
			{
				this.SelectedItems[i].Pos = this.GetItemPos(this.SelectedItems[i].TypeID, i);
				if (this.SelectedItems[i].Pos == 2147483647)
				{
					this.SelectedItems[i].ItemEffect.enabled = false;
					this.SelectedItems[i].ItemTex.color = Color.gray;
					this.SelectedItems[i].Num.text = "0/1";
				}
				else
				{
					this.SelectedItems[i].ItemEffect.enabled = true;
					this.SelectedItems[i].ItemTex.color = Color.white;
					this.SelectedItems[i].Num.text = "1/1";
				}
			}
		}
	}

	/// <summary>
	/// Also the listener for message 32911, whose payload is ignored. With a luck item loaded it
	/// refreshes that item's count and the combined rate; otherwise it shows the base rate.
	/// </summary>
	private void UpdateLuckNum(object msg = null)
	{
		if (this.SelectedItems[5] != null && this.SelectedItems[5].gameObject.activeSelf)
		{
			this.SelectedItems[5].Num.text = this.GetItemNum(this.SelectedItems[5].TypeID).ToString();
			base.StopCoroutine("GetAddLuckPoint");
			base.StartCoroutine(this.GetAddLuckPoint(this.SelectedItems[5].TypeID, 0f));
		}
		else
		{
			this.SuccessLabel.text = this.BaseSuccess.ToString() + "%";
		}
	}

	/// <summary>
	/// Uses the same request-and-retry loop as GetBaseLuckPoint. BaseSuccess is read only once the
	/// definition arrives, so a rate that changed in the meantime is used. Example: base 60 and
	/// luck 50 give 110, shown as 100%.
	/// </summary>
	private IEnumerator GetAddLuckPoint(int TypeID, float waitCount = 0f)
	{
		yield return new WaitForSeconds(waitCount);
		lock (Global.mInterClient.mItemDesp2)
		{
			if (!Global.mInterClient.mItemDesp2.ContainsKey(TypeID))
			{
				Global.mInterClient.GetItemDesp(TypeID, string.Empty);
				base.StartCoroutine(this.GetAddLuckPoint(TypeID, 0.5f));
			}
			else
			{
				InterItemDef interItemDef = Global.mInterClient.mItemDesp2[TypeID];
				int num = interItemDef.mLuck;
				int num2 = this.BaseSuccess + num;
				if (num2 > 100)
				{
					num2 = 100;
				}
				this.SuccessLabel.text = num2.ToString() + "%";
			}
		}
		yield break;
	}

	/// <summary>
	/// Clears old picker entries except the child named "UnLoad", then builds entries for at most
	/// the first two IDs in AllmLuck, at x = -100 and 0. Each entry's Pos comes from CheckLuckPos
	/// and its label shows the luck percentage. The picker opens only if at least one entry was
	/// made.
	/// </summary>
	private void CreatAllLuck()
	{
		if (this.SelectedItems[0] == null)
		{
			return;
		}
		if (this.AllLucksKuang.activeSelf)
		{
			this.CloseAllShowLuck();
		}
		foreach (object obj in this.AllItemsTran)
		{
			Transform transform = (Transform)obj;
			if (transform.name != "UnLoad")
			{
				UnityEngine.Object.Destroy(transform.gameObject);
			}
		}
		int num = 0;
		foreach (int num2 in this.AllmLuck)
		{
			if (num < 2)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.LeftItemPrefab);
				gameObject.transform.parent = this.AllItemsTran;
				gameObject.transform.localScale = Vector3.one;
				int num3 = num % 4;
				gameObject.transform.localPosition = new Vector3((float)(-100 + 100 * num3), 0f, 0f);
				num++;
				SevenDayItem component = gameObject.GetComponent<SevenDayItem>();
				if (component != null)
				{
					if (component.ItemBG != null)
					{
						component.ItemBG.gameObject.SetActive(true);
					}
					component.init(base.gameObject, this.CheckLuckPos(num2));
					if (component.Name != null)
					{
						component.Name.gameObject.SetActive(false);
					}
					if (component.UpGradeCount != null)
					{
						component.UpGradeCount.gameObject.SetActive(false);
					}
					if (component.Tips != null)
					{
						component.Tips.gameObject.SetActive(false);
					}
					component.TypeID = num2;
					component.Pos = this.CheckLuckPos(num2);
					base.StartCoroutine(this.RefreshItem(component, 0f, true));
				}
			}
		}
		if (num == 0)
		{
			Global.AFDebug("mItemDesp!!!SubType201");
		}
		else
		{
			this.AllLucksKuang.SetActive(true);
		}
	}

	/// <summary>
	/// Returns the position of the first inventory slot from 0 to 48 holding this type, or
	/// int.MaxValue if none does.
	/// </summary>
	private int CheckLuckPos(int ID)
	{
		lock (Global.mInterClient.mMainCharacter.mItems)
		{
			for (int i = 0; i < 49; i++)
			{
				if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(i))
				{
					InterItem interItem = (InterItem)Global.mInterClient.mMainCharacter.mItems[i];
					if (interItem.mTypeID == ID)
					{
						return interItem.mPosition;
					}
				}
			}
		}
		return 2147483647;
	}

	/// <summary>
	/// The highlight is moved back under RightItemsTran before that list's children are destroyed.
	/// Item_Click parents it to a submenu, so it would otherwise go down with it. Object.Destroy
	/// takes effect at the end of the frame, so Reposition is delayed until after the old children
	/// are gone.
	/// </summary>
	private void ClearAddItems()
	{
		this.SelectedEffect.transform.parent = this.RightItemsTran;
		this.SelectedEffect.gameObject.SetActive(false);
		foreach (object obj in this.RightItemsTran)
		{
			Transform transform = (Transform)obj;
			if (transform.name != "Selected")
			{
				UnityEngine.Object.Destroy(transform.gameObject);
			}
		}
		this.ReSetDate();
		this.CloseAllShowLuck();
		this.allMainMenu.Clear();
		if (this.RightPanelState == 0)
		{
			for (int i = 0; i < 3; i++)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.RightItemPrefab);
				gameObject.transform.parent = this.RightItemsTran;
				gameObject.transform.localScale = Vector3.one;
				gameObject.transform.localPosition = Vector3.zero;
				DropDownMenu component = gameObject.GetComponent<DropDownMenu>();
				this.SetMainMenuDate(component, i);
				this.allMainMenu.Add(component);
			}
		}
		if (this.allMainMenu.Count > 0)
		{
			base.Invoke("Reposition", 0.05f);
		}
	}

	/// <summary>
	/// Menus 0 and 1 list consecutive IDs that end one short of the max-level sum. Example:
	/// mUpStoneMaxLevel 5 gives 14002 to 14005. Menu 2 gets only a name, and no "submenus" key is
	/// added when the list is empty.
	/// </summary>
	private void SetMainMenuDate(DropDownMenu main, int index)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		List<int> list = new List<int>();
		if (this.RightPanelState == 0)
		{
			int num;
			switch (index)
			{
				case 1:
					dictionary.Add("menuname", "羽毛");
					for (num = 10847; num < Global.mInterClient.mFeatherMaxLevel + 10846; num++)
					{
						list.Add(num);
					}
					break;
				case 0:
					dictionary.Add("menuname", "强化石");
					for (num = 14002; num < Global.mInterClient.mUpStoneMaxLevel + 14001; num++)
					{
						list.Add(num);
					}
					break;
				case 2:
					dictionary.Add("menuname", "宝石");
					break;
			}
		}
		if (list.Count > 0)
		{
			dictionary.Add("submenus", list);
		}
		main.SetMenuParam(dictionary, index, base.gameObject, false);
	}

	/// <summary>
	/// Sums how many fusions the held materials allow, using integer division by the fusion count.
	/// Example: 7 units with a count of 3 add 2. Gem targets are 129999 + i + 100 * j for levels
	/// from 2 upward, and materials are one ID lower, so level 2 of type 0 targets 130001 from
	/// 130000. The second label does the same over the feather and upgrade-stone submenu IDs.
	/// </summary>
	private void CountNum()
	{
		if (Global.mInterClient == null)
		{
			return;
		}
		int num = 0;
		for (int i = 2; i < Global.mInterClient.mGemStoneMaxLevel + 1; i++)
		{
			for (int j = 0; j < Global.mInterClient.mGemStoneTypeMax; j++)
			{
				int typeID = 129999 + i + 100 * j;
				num += this.GetItemNum(typeID - 1) / Global.mInterClient.mGemStoneFusionNum;
			}
		}
		this.GemButtonLabel.text = "宝石列表";
		if (num > 0)
		{
			this.GemButtonLabel.text = "宝石列表 (" + num + ")";
		}
		int num2 = 0;
		for (int k = 0; k < 2; k++)
		{
			int l;
			switch (k)
			{
				case 0:
					for (l = 10847; l < Global.mInterClient.mFeatherMaxLevel + 10846; l++)
					{
						num2 += this.GetItemNum(l - 1) / Global.mInterClient.mFeatherFusionNum;
					}
					break;
				case 1:
					for (l = 14002; l < Global.mInterClient.mUpStoneMaxLevel + 14001; l++)
					{
						num2 += this.GetItemNum(l - 1) / Global.mInterClient.mUpStoneFusionNum;
					}
					break;
			}
		}
		this.OtherButtonLabel.text = "材料列表";
		if (num2 > 0)
		{
			this.OtherButtonLabel.text = "材料列表 (" + num2 + ")";
		}
	}

	/// <summary>
	/// Collapses every other open menu through its own Click_Main, leaving only the clicked one
	/// expanded.
	/// </summary>
	private void HideOtherMenu(DropDownMenu clicked)
	{
		foreach (DropDownMenu dropDownMenu in this.allMainMenu)
		{
			if (dropDownMenu != clicked && dropDownMenu.CurIsShow)
			{
				dropDownMenu.Click_Main();
			}
		}
	}

	/// <summary>
	/// Reads clicked.CurIsShow as it is when called. Menus below the clicked one move down by the
	/// number of submenus times the cell height when it shows as open, and move back up otherwise.
	/// Example: 4 submenus at 60 shift them by 240.
	/// </summary>
	private void ChangeMenuPos(DropDownMenu clicked)
	{
		foreach (DropDownMenu dropDownMenu in this.allMainMenu)
		{
			if (dropDownMenu.mIndex > clicked.mIndex)
			{
				if (clicked.CurIsShow)
				{
					dropDownMenu.transform.localPosition -= new Vector3(0f, (float)clicked.SubMenuID.Count * clicked.SubMenuGrid.cellHeight, 0f);
				}
				else
				{
					dropDownMenu.transform.localPosition += new Vector3(0f, (float)clicked.SubMenuID.Count * clicked.SubMenuGrid.cellHeight, 0f);
				}
			}
		}
	}

	private void ReFreshNum()
	{
		Global.AFDebug("ReFreshNum");
		foreach (DropDownMenu dropDownMenu in this.allMainMenu)
		{
			dropDownMenu.FreshNum();
		}
	}

	/// <summary>
	/// A submenu allowing fewer than 2 locks the quantity to 1 with a full slider. If the current
	/// quantity is at or above the new limit, it is clamped to that limit. Otherwise the quantity
	/// is kept and the slider is rescaled: 3 of 8 gives 0.375.
	/// </summary>
	private void FreshSlider(DropDownSubMenu cursub)
	{
		if (cursub.mOutPutNum < 2)
		{
			this.CountInput.text = "1";
			this.BuyLimitCount = (this.TotalNum = 1);
			this.mSlider.value = 1f;
		}
		else if (this.TotalNum >= cursub.mOutPutNum)
		{
			this.TotalNum = (this.BuyLimitCount = cursub.mOutPutNum);
			this.CountInput.text = this.TotalNum.ToString();
			this.mSlider.value = 1f;
		}
		else
		{
			this.BuyLimitCount = cursub.mOutPutNum;
			this.CountInput.text = this.TotalNum.ToString();
			this.mSlider.value = (float)this.TotalNum / (float)this.BuyLimitCount;
		}
	}

	private void Reposition()
	{
		this.mGrid.cellHeight = (float)this.CellHeight;
		this.mGrid.Reposition();
	}

	/// <summary>
	/// Retries every 0.5 s until the definition is cached, then sets up the icon and effect, and
	/// loads the icon file with LoadDone as the callback and the item as its parameter. Names are
	/// colored by quality only when the Name label is active, and slots built here hide it. When
	/// showluck is set, as it is in the picker, Num shows the item's luck percentage.
	/// </summary>
	private IEnumerator RefreshItem(SevenDayItem mItem, float waitCount = 0f, bool showluck = false)
	{
		yield return new WaitForSeconds(waitCount);
		if (mItem != null)
		{
			lock (Global.mInterClient.mItemDesp2)
			{
				if (!Global.mInterClient.mItemDesp2.ContainsKey(mItem.TypeID))
				{
					Global.mInterClient.GetItemDesp(mItem.TypeID, string.Empty);
					base.StartCoroutine(this.RefreshItem(mItem, 0.5f, showluck));
				}
				else
				{
					string name = ToolsID2String.tran(Global.mInterClient.mItemDesp2[mItem.TypeID].mIconID);
					mItem.ItemEffect.atlas = Global.uiMsgReceive.Res_ItemEffect;
					mItem.ItemEffect.spriteName = string.Empty;
					mItem.OpenEffect = true;
					mItem.StartLoading = true;
					// Random.Range with int arguments excludes the upper bound, so this yields 0
					// to 3.
					mItem.mEffectID = UnityEngine.Random.Range(0, 4);
					int mQuality = Global.mInterClient.mItemDesp2[mItem.TypeID].mQuality;
					if (mItem.Name != null && mItem.Name.gameObject.activeSelf)
					{
						mItem.Name.text = Global.mInterClient.mItemDesp2[mItem.TypeID].mName;
						switch (mQuality)
						{
							case 1:
								mItem.Name.color = new Color(0f, 0.69411767f, 1f);
								break;
							case 2:
								mItem.Name.color = new Color(0.94509804f, 0f, 1f);
								break;
							case 3:
								mItem.Name.color = new Color(1f, 0.98039216f, 0f);
								break;
							case 4:
								mItem.Name.color = new Color(1f, 0.5176471f, 0f);
								break;
							case 5:
								mItem.Name.color = new Color(1f, 0f, 0f);
								break;
							default:
								mItem.Name.color = Color.white;
								break;
						}
					}
					mItem.EffectColor = EquipUtil.GetEffectColor(mQuality);
					if (mItem.EffectColor.Equals(string.Empty))
					{
						mItem.OpenEffect = false;
					}
					string srcFile = "data/i/" + name + ".png";
					Global.netload.LoadData(srcFile, new AFEngine.LoadCallback(this.LoadDone), mItem, false);
					if (showluck && mItem.Num != null)
					{
						int mLuck = Global.mInterClient.mItemDesp2[mItem.TypeID].mLuck;
						mItem.Num.text = mLuck.ToString() + "%";
					}
				}
			}
		}
		yield break;
	}

	/// <summary>
	/// param must be the SevenDayItem passed by RefreshItem. A null byte array or a failed
	/// conversion leaves the current texture in place.
	/// </summary>
	private void LoadDone(object retValue, object param)
	{
		byte[] array = (byte[])retValue;
		if (array != null)
		{
			Texture2D texture2D = Global.byte2texture(array);
			if (texture2D != null)
			{
				SevenDayItem sevenDayItem = (SevenDayItem)param;
				sevenDayItem.ItemTex.mainTexture = texture2D;
				texture2D = null;
			}
			array = null;
		}
	}

	/// <summary>
	/// Total units of this type across inventory slots 0 to 49. Returns 0 when the client or
	/// character is missing.
	/// </summary>
	private int GetItemNum(int TypeID)
	{
		int num = 0;
		if (Global.mInterClient != null && Global.mInterClient.mMainCharacter != null)
		{
			lock (Global.mInterClient.mMainCharacter.mItems)
			{
				for (int i = 0; i < 50; i++)
				{
					if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(i))
					{
						InterItem interItem = (InterItem)Global.mInterClient.mMainCharacter.mItems[i];
						if (interItem.mTypeID == TypeID)
						{
							num += (int)interItem.mZipNum;
						}
					}
				}
			}
		}
		return num;
	}

	/// <summary>
	/// Restores the right-hand list's position, clip region and scroll bar, hides all left slots,
	/// and resets success, luck and quantity to their defaults.
	/// </summary>
	private void ReSetDate()
	{
		this.ClearLeftItems();
		this.RightItemsTran.localPosition = new Vector3(453f, 214f);
		this.RightItemPanel.clipOffset = new Vector2(5f, -66f);
		this.RightItemPanel.baseClipRegion = new Vector4(0f, -187f, 328f, 590f);
		this.RightItemPanel.clipSoftness = new Vector2(1f, 1f);
		this.mScrollBar.value = 0f;
		this.BaseSuccess = 0;
		this.UnLoadLuck();
		this.TotalNum = (this.BuyLimitCount = 1);
		this.mSlider.value = 1f;
	}

	/// <summary>
	/// Hides only the picker; a loaded luck item in slot 5 stays.
	/// </summary>
	public void CloseAllShowLuck()
	{
		this.AllLucksKuang.SetActive(false);
	}

	/// <summary>
	/// Deactivates every slot, including the luck slot, but keeps the objects for reuse by
	/// CreatLeftItem and Selected_Click.
	/// </summary>
	private void ClearLeftItems()
	{
		for (int i = 0; i < this.SelectedItems.Count; i++)
		{
			if (this.SelectedItems[i] != null)
			{
				this.SelectedItems[i].gameObject.SetActive(false);
			}
		}
	}

	public void PlaySound()
	{
		Global.OpenCloseSound();
	}
}
