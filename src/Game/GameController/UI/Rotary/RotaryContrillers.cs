/*
 * Runs a two-page rotary quick-slot bar made of RotaryButton slots: a swipe switches between the
 * two button groups kept in locMap, and the page number on tip1Lbl pulses. A skill or item goes
 * into a slot in two steps. ReadyButtonSelect shows a preview texture over the target button and
 * loads its icon asynchronously, then EnterButtonSelect writes the choice into the button. Slot
 * changes made here end in SaveSet, which writes five semicolon-separated fields per button to a
 * cache file named after the main character; loadSet reads that file back. Role-property and
 * skill-cooldown messages are subscribed in Awake and passed on to the buttons whose ID matches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InterMsg;
using AFEngine;

/// <summary>
/// Rotary button 管理器,左右两个圆形按钮组
/// </summary>
public class RotaryContrillers : MonoBehaviour
{
	/// <summary>
	/// 遥感方向, 向左/向右
	/// </summary>
	public enum Dir
	{
		Left, 
		Right
	}

	/// <summary>
	/// Static so the setting is shared with RotarySlider, which reads it to decide which swipe
	/// angles switch pages; only ChangeJoyDir flips it.
	/// </summary>
	public static Dir JoyDir = Dir.Left;

	/// <summary>
	/// 初始化时 左右两边的按钮组
	/// </summary>
	public Transform ButtonRotary_1;
	public Transform ButtonRotary_2;

	/// <summary>
	/// 技能管理器里的9个按钮类
	/// </summary>
	public List<RotaryButton> ButtonTrans = new List<RotaryButton>();
	public List<RotaryButtonRing> mButtonRingList = new List<RotaryButtonRing>();

	public Shader button_shader;
	public Texture2D yuanMask;

	/// <summary>
	/// Skill ID that beginReadySkill casts.
	/// </summary>
	[HideInInspector]
	public int ReadyButtonID;
	/// <summary>
	/// 0 表示此次选择的是物品
	/// 1 表示此次选择的是技能
	/// </summary>
	[HideInInspector]
	public int ReadyFlagID;

	public GameObject ReadyEffect;
	public GameObject AttackButton;
	public Texture2D defaultTexture;
	public GameObject SkillTip;
	public GameObject SkillEffect;

	[HideInInspector]
	public int RotaryStatus = 1;
	
	public UIPanel RotaryPanel_UIPanel;
	public UILabel tip1Lbl;

	/// <summary>
	/// Last layout string written by SaveSet or read by loadSet, holding five fields per button in
	/// list order.
	/// </summary>
	public static string RotaryDetailString = string.Empty;
	/// <summary>
	/// Page index (0 or 1) to button-group root, filled in InitButtonPanel; curIndex is always used
	/// as the key.
	/// </summary>
	Dictionary<int, GameObject> locMap = new Dictionary<int, GameObject>();
	public static bool isAllTargetReady = false;

	#region LoadParam

	/// <summary>
	/// Carries slot, skill and fly-start position through the asynchronous icon download from
	/// SkillEffectWait to LoadDone1.
	/// </summary>
	class LoadParam1
	{
		public Vector3 desPos;
		public int ButtonPos = 0;
		public int SkillID;
	}

	#endregion

	/// <summary>
	/// True for 0.3 s after a page switch starts; SliderPanel ignores swipes while it is set.
	/// </summary>
	bool sliding = false;
	/// <summary>
	/// Current page. TryGetEmptyButton treats slots 0–3 as page 0 and 4–7 as page 1.
	/// </summary>
	int curIndex = 0;

	/// <summary>
	/// Bag item chosen by SetQuickItem(int); EnterButtonSelect stores its mPosition as the button
	/// position, or -1 when null.
	/// </summary>
	InterItem mQuickItem = null;
	///  选定的旧物品或技能
	int ReadyTargetID = 0;
	///	 选定的旧按键
	private RotaryButton ReadySkillSelectButton;
	/// <summary>
	/// Preview quad for a pending assignment. Its active state marks a pending selection:
	/// ReadyButtonSelect loads an icon only while it is hidden, and EnterButtonSelect commits only
	/// while it is shown.
	/// </summary>
	public GameObject ReadySkillTexture;

	#region UnityFunction

	void Awake()
	{
		// The same delegates are removed in OnDestroy, so the dispatcher holds no callbacks into a
		// destroyed object.
		MsgDispatch.AddListener((int)NETWORK_CMD.MESSAGE_SC_ROLE_PROP, UpdateRotary);
		MsgDispatch.AddListener((int)reportID.REPORTID_BEGIN_SKILLCD, OnBeginSkillCD);
	}

	void OnDestroy()
	{
		MsgDispatch.RemoveListener((int)NETWORK_CMD.MESSAGE_SC_ROLE_PROP, UpdateRotary);
		MsgDispatch.RemoveListener((int)reportID.REPORTID_BEGIN_SKILLCD, OnBeginSkillCD);
	}

	void Start()
	{
		// locMap must be filled before any swipe, because SliderPanel and SlideOver index it
		// directly.
		InitButtonPanel();
	}

	#endregion

	#region UIFunctionSet

	/// <summary>
	/// 玩家按键
	/// </summary>
	public void TabClickPlayer()
	{
		// Only reports the tab press to MsgDispatch listeners; no state of this class changes.
		Global.PlayTabSound();
		MsgDispatch.SendMsg((int)reportID.REPORTID_UIOPR, (int)REPORTOPR.SKILL_PLAYERTAB, false);
	}

	/// <summary>
	/// 小怪按键
	/// </summary>
	public void TabClickMonster()
	{
		Global.PlayTabSound();
		MsgDispatch.SendMsg((int)reportID.REPORTID_UIOPR, (int)REPORTOPR.SKILL_MONSTERRTAB, false);
	}

	/// <summary>
	/// 滑动播放完成，一定时间后重设滑动标记
	/// </summary>
	/// <returns>The to reset sliding.</returns>
	IEnumerator DelayToResetSliding()
	{
		sliding = true;
		yield return new WaitForSeconds(0.3f);
		sliding = false;
	}

	/// <summary>
	/// 设置滑动
	/// </summary>
	public void SliderPanel(bool playsound = true)
	{
		if(sliding)
			return ;

		// Sets the sliding lock first, so a second swipe in the next 0.3 s returns at the guard
		// above.
		StartCoroutine(DelayToResetSliding());

		if(playsound)
		Global.PlaySkillPageSound();

		int newIndex;

		// Pages toggle 0↔1, so every accepted swipe flips to the other group.
		if(curIndex == 0)
		{
			newIndex = 1;
		}
		else
		{
			newIndex = 0;
		}

		// Animates the outgoing group; curIndex is switched only after the animation starts, and
		// SlideOver reads curIndex when it is called.
		ButtonParent bp  = locMap[curIndex].GetComponent<ButtonParent>();
		bp.PlayButtonAnimation(SlideOver);

		curIndex = newIndex;

		// Runs after curIndex changes, so the label shows the new page (index 1 → "2").
		TipBecomeBig();
	}

	/// <summary>
	/// 初始化技能管理器
	/// 读取本地保存的按钮组信息
	/// </summary>
	public void Init()
	{
		// 重置按钮组状态
		if (curIndex == 1)
		{
			// Slides back to page 0 without sound; curIndex and the label are then forced to page
			// 0 whether or not the slide ran.
			SliderPanel(false);
		}

		curIndex = 0;
		tip1Lbl.text = "1";

		// The layout is loaded in a coroutine because the cache path needs the character name,
		// which may not be known yet.
		StartCoroutine(waitLoadSet());
	}

	/// <summary>
	/// 遥感方向取反
	/// </summary>
	public void ChangeJoyDir()
	{
		// Besides flipping JoyDir, this mirrors OperationPanel: Reversal(false) when switching to
		// Right and Reversal(true) when switching back to Left.
		if (JoyDir == Dir.Left)
		{
			JoyDir = Dir.Right;
			OperationPanel.Instance.Reversal(false);
		}
		else if (JoyDir == Dir.Right)
		{
			JoyDir = Dir.Left;
			OperationPanel.Instance.Reversal(true);
		}
	}

	/// <summary>
	/// 查找空按钮
	/// </summary>
	/// <param name="skillID">Skill I.</param>
	public int TryGetEmptyButton(int skillID)
	{
		// Ultimate skills always get slot 2, even if it is occupied.
		if (SkillUtil.IsUtimateSkill(skillID))
		{
			return 2;       //！ 大招的位置
		}
		// A slot is empty when its ButtonID is 0. The current page is searched first, then all of
		// 0–7. For example, with curIndex 1, slots 4–7 full and slot 1 empty, the result is 1. The
		// result is -1 when 0–7 are all full; slot 8 is never returned.
		int i = -1;
		switch (curIndex)
		{
			case 0:
				for (i = 0; i <= 3; i++)
				{
                    if (ButtonTrans[i].ButtonID == 0)
                        return i;
				}
				break;
			case 1:
				for (i = 4; i <= 7; i++)
				{
				    if (ButtonTrans[i].ButtonID == 0)
                        return i;
				}
				break;
		}
		for (i = 0; i <= 7; i++)
		{
			if (ButtonTrans[i].ButtonID == 0)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// 打开物品快捷设置界面
	/// </summary>
	/// <param name="itemID">Item I.</param>
	/// <param name="position">Position.</param>
	public void SetQuickItem(int itemID, int position)
	{
		// Opens the "afmenu" window in quick-setting mode (type 2) with the item and position
		// packed into its init parameter.
		SkillSettingPanel.SetQuickItemParam quickParam = new SkillSettingPanel.SetQuickItemParam();
		quickParam.itemID = itemID;
		quickParam.position = position;
		SkillSettingPanel.InitParam initParam = new SkillSettingPanel.InitParam();
		initParam.type = 2;
		initParam.param = quickParam;
		AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("快捷设置", null, initParam), null);
	}

	/// <summary>
	/// 设置快捷铁条
	/// </summary>
	/// <param name="targetid">Target I.</param>
	/// <param name="position">Button position.</param>
	/// <param name="flag">Flag.标识0：物品， 1：技能</param>
	/// <param name="itempos">Itempos.</param>
	public void SetKuaijiejian(int targetid, int position, int flag, int itempos = -1)
	{
		// Stores the pending target and kind, resolves the bag item for items, and then runs
		// select and commit back to back.
		ReadyFlagID = flag;
		ReadyTargetID = targetid;

		if (flag == 0)
		{
			SetQuickItem(itempos);
		}

		ReadyButtonSelect(ButtonTrans[position]);
		EnterButtonSelect();
	}

	/// <summary>
	/// 清除按钮
	/// </summary>
	/// <param name="position">Button position.</param>
	public void ClearButton(int position)
	{
		// The values (0, 0, 0, 0, -1) are the empty-slot pattern also used by
		// ResetAllRotaryButton, and the change is saved at once.
		ButtonTrans[position].SetButton(0, 0, 0, 0, -1);
		SaveSet();
	}

	/// <summary>
	/// 准备选择按键
	/// </summary>
	/// <param name="rotaryButton">Rotary button.</param>
	public void ReadyButtonSelect(RotaryButton rotaryButton)
	{
		// The icon is fetched only when no preview is already showing. The new material goes to
		// LoadIconDone, which fills its textures.
		if (!ReadySkillTexture.gameObject.activeSelf)
		{
			string url = string.Empty;
			Material mt = new Material(button_shader);

			if (ReadyFlagID == 0)
			{
				// 物品
				if (Global.mInterClient != null)
				{
					// A known item gets its icon path from its descriptor's icon ID. An unknown
					// item is looked up asynchronously, and GetDespOver re-enters this method with
					// the same button; url stays empty, so nothing loads now.
					if (Global.mInterClient.mItemDesp2.ContainsKey(ReadyTargetID))
					{
						InterItemDef itemDef = Global.mInterClient.mItemDesp2[ReadyTargetID];
						if (itemDef != null)
						{
							url = "data/i/" + ToolsID2String.tran(itemDef.mIconID) + ".png";
						}
					}
					else
					{
						EquipUtil.GetDesp(ReadyTargetID, GetDespOver, rotaryButton);
					}
				}
			}
			else
			{
				// 技能
				url = "data/s/skill" + ReadyTargetID + ".jpg";
			}
			if (!string.IsNullOrEmpty(url))
			{
				Global.netload.LoadData(url, LoadIconDone, mt);
			}
		}

		// Hides the mask background of the first button that already holds this target;
		// EnterButtonSelect shows it again.
		for (int i = 0; i < ButtonTrans.Count; i++)
		{
			if (ButtonTrans[i].ButtonID == ReadyTargetID)
			{
				ButtonTrans[i].Maskbg.gameObject.SetActive(false);
				break;
			}
		}

		ReadySkillSelectButton = rotaryButton;
		// The preview is parented under the target button and sized to it: 147 units for the big
		// button, 104 for the others, each with its own z offset.
		ReadySkillTexture.transform.parent = rotaryButton.gameObject.transform;
		if (ReadySkillSelectButton.isBigButton)
		{
            ReadySkillTexture.transform.localScale = new Vector3(147, 147, 0);
            ReadySkillTexture.transform.localPosition = new Vector3(0, 0, -1.1f);
        }
        else
		{
            ReadySkillTexture.transform.localScale = new Vector3(104, 104, 0);
            ReadySkillTexture.transform.localPosition = new Vector3(0, 0, -0.07f);
        }
		

		
		// Copies the rotation of the slot's mask so the preview lines up with the rotated button.
		ReadySkillTexture.transform.eulerAngles = ReadySkillSelectButton.Maskbg.transform.eulerAngles;
		ReadySkillTexture.gameObject.SetActive(true);

		if (ReadyFlagID == 0)
		{
			// Only item selections notify the network layer.
			MsgDispatch.SendMsg((int)NETWORK_CMD.MESSAGE_SERVER_READY_ITEM, null, false);
		}
    }

	/// <summary>
	/// 技能设置界面关闭后异步读数据回调
	/// </summary>
	/// <param name="itemDef"></param>
	/// <param name="param"></param>
	private void GetDespOver(InterItemDef itemDef, object param)
	{
		// Re-enters ReadyButtonSelect only when both the descriptor and the button came back.
		if (itemDef != null && param != null)
		{
			RotaryButton rb = (RotaryButton)param;
			if (rb != null)
				ReadyButtonSelect(rb);
		}
	}

	/// <summary>
	/// 判断释放位置是否准确
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="_id">_id.</param>
	/// <param name="type">Type.</param>
	/// <param name="pos">Position.</param>
	public bool CheckTrans(Vector3 position, int _id, int type, int pos)
	{
		// An ID of 0 returns false at once, without saving.
		bool ret = false;
		if (_id == 0)
			return ret;

		// Finds the first button whose world x/y lies within 0.1 of the drop point. For example, a
		// button at (1.00, 2.00) and a drop at (1.06, 2.05) give sqrt(0.0036 + 0.0025) ≈ 0.078, so
		// the ID is assigned there. A known item takes its icon ID from its descriptor; anything
		// else gets icon 0.
		for (int i = 0; i < ButtonTrans.Count; i++)
		{
			var a = Mathf.Abs(ButtonTrans[i].transform.position.x - position.x);
			a *= a;
			var b = Mathf.Abs(ButtonTrans[i].transform.position.y - position.y);
			b *= b;
			var dis = Mathf.Sqrt((a + b));
			if (dis < .1f)
			{
				if (Global.mInterClient.mItemDesp2.ContainsKey(_id))
				{
					// The descriptor dictionary is locked while the entry is read and applied.
					lock (Global.mInterClient.mItemDesp2)
					{
						InterItemDef item_desp2 = Global.mInterClient.mItemDesp2[_id];						
						ButtonTrans[i].SetButton(_id, type, pos, item_desp2.mIconID);
						ret = true;
					}
				}
				else
				{
					ButtonTrans[i].SetButton(_id, type, pos, 0);
					ret = true;
				}

				break;
			}

			// 普通攻击
			if ((_id == 103 || _id == 104) && i == ButtonTrans.Count - 1)
			{
				// 技能
				lock (Global.mInterClient.mMainCharacter.mSkills)
				{
					if (Global.mInterClient.mMainCharacter.mSkills.ContainsKey(_id))
					{
						InterSkill skill = (InterSkill)Global.mInterClient.mMainCharacter.mSkills[_id];
						if (skill != null && skill.mParam1 != 0)
						{
							int x = DisplayMap.mTarget.mLogicPositionX;
							int y = DisplayMap.mTarget.mLogicPositionY;
							uint target = DisplayMap.mTarget.mParam;
							DisplayMap.mOneAttack = true;
							// During auto-fight the skill is queued as mOneSkill in the waiting
							// phase instead of being cast at once.
							if (DisplayMap.mStartAutoFight)
							{
								DisplayMap.mOneSkill = _id;
								DisplayMap.mSkillState = (int)DisplayMap.SKILL_PHASE.SKILL_WAITTING;
							}
							else
							{
								Global.mInterClient.UseSkill(_id, x, y, target, 0);
							}
						}
					}
				}
			}
		}

		// Saves whether or not a slot matched.
		SaveSet();

		return ret;
	}

	/// <summary>
	/// 使用技能。后续判断函数。最后判断角色当前走动状态
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	public void beginReadySkill(int x, int y)
	{
		// Casts ReadyButtonID at the given coordinates on the current target, then clears the
		// ready state and hides ReadyEffect.
		uint target = DisplayMap.mTarget.mParam;
		DisplayMap.mOneAttack = true;
		Global.mInterClient.UseSkill(ReadyButtonID, x, y, target, 0);

		isAllTargetReady = false;
		ReadyEffect.SetActive(false);
	}

	/// <summary>
	/// 显示添加技能效果
	/// </summary>
	/// <param name="ButtonPos">Button position.</param>
	/// <param name="_SkillID">Skill I.</param>
	/// <param name="desPos">Des position.</param>
	public void ShowAddSkillEffect(int ButtonPos, int _SkillID, Vector3 desPos)
	{
		// The placement is delayed 1 s inside SkillEffectWait.
		StartCoroutine(SkillEffectWait(ButtonPos, _SkillID, desPos));
	}

    /// <summary>
    /// 技能冷却开启
    /// </summary>
    /// <param name="param">参数：skillType-技能类型 cdTime-cd时间</param>
    void OnBeginSkillCD(object param)
    {
        // skillType is passed as the ID to match; BeginSkillCD compares it against ButtonID on
        // every button.
        DisplayEffectFactory.SkillCDMsg msg = (DisplayEffectFactory.SkillCDMsg)param;
        BeginSkillCD(msg.skillType, msg.cdTime);
    }

	/// <summary>
	/// 请求主角属性回调。根据主角属性改变刷新技能管理器状态
	/// </summary>
	/// <param name="param">主角属性字典</param>
	void UpdateRotary(object param)
	{
		Dictionary<object, object> msg = (Dictionary<object, object>)param;
		// Expects an int under "skill_type"; only skill buttons with that ID re-check whether they
		// can be used.
		int skill_type = (int)msg["skill_type"];
		CheckActive(skill_type);
	}

	/// <summary>
	/// 滑动时页签指示器数字变大
	/// </summary>
	void TipBecomeBig()
	{
		int numberDisplay = curIndex + 1;
		tip1Lbl.text = numberDisplay.ToString();
		// The string form is used for both calls so a new swipe stops the running pulse instead of
		// stacking a second one.
		StopCoroutine("PlayLabelAnimation");
		StartCoroutine("PlayLabelAnimation");
	}

	/// <summary>
	/// Four steps of +0.4 take the scale from 1.0 to 2.6, then four steps of -0.4 bring it back, at
	/// about 1/60 s per step. The final reset to one clears any float drift.
	/// </summary>
	IEnumerator PlayLabelAnimation()
	{
		tip1Lbl.transform.localScale = Vector3.one;
		int count = 0;
		while (count <= 3)
		{
			count++;
			Vector3 scale = tip1Lbl.transform.localScale;
			scale.x += 0.4f;
			scale.y += 0.4f;
			tip1Lbl.transform.localScale = scale;
			yield return new WaitForSeconds(1f / 60f);
		}
		count = 0;
		while (count <= 3)
		{
			count++;
			Vector3 scale = tip1Lbl.transform.localScale;
			scale.x -= 0.4f;
			scale.y -= 0.4f;
			tip1Lbl.transform.localScale = scale;
			yield return new WaitForSeconds(1f / 60f);
		}
		tip1Lbl.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// 滑动完
	/// </summary>
	void SlideOver()
	{
		// ShowButtonsPanel reads locMap[curIndex] itself, so it acts on the page current when this
		// callback fires.
		ShowButtonsPanel(locMap[curIndex]);
	}

	/// <summary>
	/// 技能效果等待
	/// </summary>
	/// <returns>The effect wait.</returns>
	/// <param name="ButtonPos">Button position.</param>
	/// <param name="SkillID">Skill I.</param>
	/// <param name="desPos">Des position.</param>
	IEnumerator SkillEffectWait(int ButtonPos, int SkillID, Vector3 desPos)
	{
		// Every row of SkillParam.data whose first column equals SkillID starts its own icon
		// download.
		yield return new WaitForSeconds(1.0f);

		for (int i = 0; i < SkillParam.data.GetLength(0); i++)
		{
			int temp_skillid = SkillParam.data[i, 0];
			if (temp_skillid == SkillID)
			{
				string url = "data/s/skill" + temp_skillid.ToString() + ".jpg";
				LoadParam1 lp1 = new LoadParam1();
				lp1.ButtonPos = ButtonPos;
				lp1.desPos = desPos;
				lp1.SkillID = SkillID;
				Global.netload.LoadData(url, LoadDone1, lp1);
			}
		}
	}

	/// <summary>
	/// A null download ends the chain here, so the skill is never placed in its slot. Any non-null
	/// download goes on to FlyStarEffect.
	/// </summary>
	void LoadDone1(object retValue, object param)
	{
		byte[] bytes = (byte[])retValue;
		LoadParam1 lp = (LoadParam1)param;
		if (bytes == null)
		{
			return;
		}
		else
		{
			Texture2D texture = global::Global.byte2texture(bytes);

			if (texture != null)
			{
				FlyStarEffect(lp.desPos, lp.ButtonPos, lp.SkillID);
			}
			else
			{
				FlyStarEffect(lp.desPos, lp.ButtonPos, lp.SkillID);
			}
		}
	}

	/// <summary>
	/// 飞星效果
	/// </summary>
	/// <param name="StartPos">Start position.</param>
	/// <param name="ButtonPos">Button position.</param>
	/// <param name="SkillID">Skill I.</param>
	private void FlyStarEffect(Vector3 StartPos, int ButtonPos, int SkillID)
	{
		// For ultimates the "afmenu" window is closed and an effect prefab is spawned under
		// MainPanel at the start position, to be flown to the slot in FlyOver.
		if (SkillUtil.IsUtimateSkill(SkillID))
		{
			AFUIManager.GetInstance().Close("afmenu");
			SkillEffect = (GameObject)Instantiate(Resources.Load("GameController/Prefab/Rotary/SkillEffect"));
			SkillEffect.transform.parent = GameObject.Find("MainPanel").transform;
			SkillEffect.transform.position = StartPos;
		}

		int[] p = new int[] { SkillID, ButtonPos };
		FlyOver(p);
	}

	/// <summary>
	/// 飞星完成
	/// </summary>
	/// <param name="arr">Arr.</param>
	void FlyOver(int[] arr)
	{
		int arr1 = arr[0];
		int arr2 = arr[1];
		// Puts the skill into the slot with icon 0 and flag -1, then saves.
		ButtonTrans[arr2].SetButton(arr1, (int)RotaryItemType.SKILL, 0, 0, -1, true);
		SaveSet();
		if (SkillTip != null)
		{
			Destroy(SkillTip);
		}

		if (SkillUtil.IsUtimateSkill(arr1))
		{
			// Moves the effect to the slot over 2 s; OnSkillEffectOver then destroys it.
			iTween.MoveTo(SkillEffect, iTween.Hash("position", ButtonTrans[arr2].transform.position, "time", 2f, "oncomplete", "OnSkillEffectOver", "oncompletetarget", gameObject));
		}
	}

	/// <summary>
	/// 技能效果复位
	/// </summary>
	void OnSkillEffectOver()
	{
		if (SkillEffect != null)
		{
			Destroy(SkillEffect);
		}
	}

	/// <summary>
	/// 保存配置
	/// </summary>
	public void SaveSet()
	{
		// Each button adds "ID;Type;Pos;Icon;Flag;" in list order, so 9 buttons give 45 fields
		// plus a trailing separator. loadSet reads back this exact order.
		int i;
		string buttonsDetail = string.Empty;
		for (i = 0; i < ButtonTrans.Count; i++)
		{
			buttonsDetail += ButtonTrans[i].ButtonID + ";";
			buttonsDetail += ButtonTrans[i].ButtonType + ";";
			buttonsDetail += ButtonTrans[i].ButtonPos + ";";
			buttonsDetail += ButtonTrans[i].ButtonIcon + ";";
			buttonsDetail += ButtonTrans[i].ButtonFlag + ";";
		}

		// One file per character name under APP_Path/cache; ResetAllRotaryButton creates that
		// folder.
		string filePath = Global.APP_Path + "/cache/" + Global.mInterClient.mMainCharacter.mName + ".txt";
		byte[] nubs = System.Text.Encoding.UTF8.GetBytes(buttonsDetail.ToCharArray(), 0, buttonsDetail.Length);
		RotaryDetailString = buttonsDetail;
		Global.WriteBytes(filePath, nubs);
		nubs = null;
	}

	/// <summary>
	/// 等待加载技能配置
	/// </summary>
	/// <returns>The load set.</returns>
	IEnumerator waitLoadSet()
	{
		// Polls every frame until the character name exists, since the file path is built from it.
		while (Global.mInterClient.mMainCharacter.mName == null)
			yield return null;
		ReadyEffect.SetActive(false);
		loadSet();
		yield return null;
	}

	/// <summary>
	/// 加载技能配置
	/// </summary>
	void loadSet()
	{
		if (Global.mInterClient == null || Global.mInterClient.mMainCharacter == null)
		{
			return;
		}

		string filePath = Global.APP_Path + "/cache/" + Global.mInterClient.mMainCharacter.mName + ".txt";
		// With no cache file, defaults are written and used.
		if (!System.IO.File.Exists(filePath))
		{
			ResetAllRotaryButton();
			return;
		}

		byte[] btye = Global.ReadBytes(filePath);
		if (btye != null)
		{
			RotaryDetailString = System.Text.Encoding.UTF8.GetString(btye, 0, btye.Length);
			// RemoveEmptyEntries drops the empty piece after the trailing ';'. Each button
			// consumes five fields. Missing or unparsable fields become 0, including the flag,
			// which is not -1. A file written for 8 buttons leaves a 9th button all zeros.
			string[] arr = RotaryDetailString.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
			int index = 0;
			for (int i = 0; i < ButtonTrans.Count; i++)
			{
				int button_ID = 0;
				int button_Type = 0;
				int buttion_Position = 0;
				int buttion_Icon = 0;
				int buttion_Flag = 0;


				if (arr.Length > index)
					int.TryParse(arr[index], out button_ID);
				if (arr.Length > index + 1)
					int.TryParse(arr[index + 1], out button_Type);
				if (arr.Length > index + 2)
					int.TryParse(arr[index + 2], out buttion_Position);
				if (arr.Length > index + 3)
					int.TryParse(arr[index + 3], out buttion_Icon);
				if (arr.Length > index + 4)
					int.TryParse(arr[index + 4], out buttion_Flag);

				ButtonTrans[i].SetButton(button_ID, button_Type, buttion_Position, buttion_Icon, buttion_Flag);
				index += 5;
			}
		}
	}

	/// <summary>
	/// 重置快捷键技能配置
	/// </summary>
	void ResetAllRotaryButton()
    {
		// Clears slots 0–8, so the list must hold at least 9 buttons; slot 8 then receives skill
		// 100.
		for (int i = 0; i <= 8; i++)
		{
		    ButtonTrans[i].SetButton(0, 0, 0, 0, -1);
    	}
	    ButtonTrans[8].SetButton(100, (int)RotaryItemType.SKILL, 0, 0, -1);

		// The directory must exist before SaveSet writes into it.
		if (!System.IO.Directory.Exists(Global.APP_Path + "/cache"))
		{
			System.IO.Directory.CreateDirectory(Global.APP_Path + "/cache");
		}

		SaveSet();
	}

	#endregion

	#region GameFunction

    /// <summary>
    /// 遍历技能管理器配置的每一个技能按钮,检查是否被激活,即可使用    
    /// </summary>
    /// <param name="skilltype">Skilltype.</param>
    void CheckActive(int skilltype)
	{
		// Only SKILL-type buttons whose ID equals the skill type are re-checked.
		foreach (RotaryButton rb in ButtonTrans)
		{
			if (rb.ButtonType == (int)RotaryItemType.SKILL && rb.ButtonID == skilltype)
			{
				rb.CheckActive();
			}
		}
	}

	/// <summary>
	/// 设置快捷方式 物品
	/// </summary>
	/// <param name="Postiton">Postiton.</param>
	void SetQuickItem(int Postiton)
	{
		// A position of -1 means no bag slot. A missing key leaves the previous mQuickItem in
		// place.
		if (Postiton == -1)
			return;

		if (!Global.mInterClient.mMainCharacter.mItems.ContainsKey(Postiton))
			return ;

		mQuickItem = (InterItem)Global.mInterClient.mMainCharacter.mItems[Postiton];   
	}

	/// <summary>
	/// 加载技能图标资源.
	/// </summary>
	/// <param name="retValue">Ret value.</param>
	/// <param name="param">Parameter.</param>
	void LoadIconDone(object retValue, object param)
	{
		byte[] bytes = (byte[])retValue;
		Material mt = (Material)param;
		if (bytes == null)
		{
			return;
		}

		Texture2D icon = Global.byte2texture(bytes);

		if (icon == null)
		{
			return;
		}
		// The icon becomes _MainTex and yuanMask becomes _Mask before the material is put on the
		// preview.
		mt.SetTexture("_MainTex", icon);
		mt.SetTexture("_Mask", yuanMask);
		ReadySkillTexture.GetComponent<Renderer>().material = mt;
	}

	/// <summary>
	/// 确认选择按键
	/// </summary>
	void EnterButtonSelect()
	{
		// Commits only while the preview is showing. An item stores its bag position and
		// descriptor icon; a skill stores position -1 and uses its own ID as the icon.
		if (ReadySkillTexture.gameObject.activeSelf)
		{
			for (int i = 0; i < ButtonTrans.Count; i++)
			{
				if (ButtonTrans[i].ButtonID == ReadyTargetID)
				{
					ButtonTrans[i].Maskbg.gameObject.SetActive(true);
					break;
				}
			}
			if (ReadyFlagID == 0)
			{
				int itemPos = mQuickItem != null ? mQuickItem.mPosition : -1;
				int iconID = Global.mInterClient.mItemDesp2.ContainsKey(ReadyTargetID) ? Global.mInterClient.mItemDesp2[ReadyTargetID].mIconID : 0;
				ReadySkillSelectButton.SetButton(ReadyTargetID, (int)RotaryItemType.ITEM, itemPos, iconID);
            }
			else
			{
				ReadySkillSelectButton.SetButton(ReadyTargetID, (int)RotaryItemType.SKILL, -1, ReadyTargetID);
            }

			ReadySkillTexture.gameObject.SetActive(false);
		}

		// Saves even when nothing was committed.
		SaveSet();
	}

	/// <summary>
	/// 当滑动结束设置所有按钮播放动画
	/// </summary>
	/// <param name="go">Go.</param>
	void ShowButtonsPanel(GameObject go)
	{
		// Plays the out animation of the group for the current page.
		ButtonParent bp  = locMap[curIndex].GetComponent<ButtonParent>();
		bp.PlayOutAnimation();
	}

	/// <summary>
	/// 开始技能冷却
	/// </summary>
	/// <param name="skillID">Skill I.</param>
	/// <param name="CDTime">CD time.</param>
	void BeginSkillCD(int skillID, int CDTime)
	{
		// Starts the cooldown on every button with this ID, whatever its type.
		foreach (RotaryButton rb in ButtonTrans)
		{
			if (rb.ButtonID == skillID)
			{
				rb.BeginCD(CDTime);
			}
		}
	}

	/// <summary>
	/// 初始化按钮面板
	/// </summary>
	void InitButtonPanel()
	{
		locMap[0] = ButtonRotary_1.gameObject;
		locMap[1] = ButtonRotary_2.gameObject;
    }

    /// <summary>
    /// 显示开启技能的向导(修改指引状态:设置下一个目标和回调函数)
    /// </summary>
    public void ShowOpenSkillGuide()
    {
	    // Points at the first slot of the current page (0 or 4) and turns its light off. GuideTip
	    // calls ShowOpenSkillGuideOver on this object by name once the guide finishes.
	    var buttonIndex = curIndex == 0 ? 0 : 4;
        var btnPosition = ButtonTrans[buttonIndex].transform;
        ButtonTrans[buttonIndex].SetUsingLightActive(false);
        if (GuideTip.Instance != null)
	        GuideTip.Instance.ShowGuide(btnPosition, "yuan", 72, 72, 2, gameObject, "ShowOpenSkillGuideOver",
                null, "点击后开启自动释放");
    }

    private void ShowOpenSkillGuideOver()
    {
	    // The slot index is recomputed from curIndex at the time the guide closes.
	    var buttonIndex = curIndex == 0 ? 0 : 4;
        ButtonTrans[buttonIndex].SetUsingLightActive(true);
	    if (GuideTip.Instance != null)
	        GuideTip.Instance.CloseGuide();
    }

    #endregion
}
