/*
 * Drives the target portrait panel for another player or a selected creature. It shows name,
 * level, head image, VIP mark and HP/MP bars, and offers follow-up actions such as trade, team,
 * friend, chat and equipment view. loadMsg and CheckMonster fill the panel and call
 * OpenOtherPlayer, which only sets the ShowPlayer/ShowPlayerIn flags. Update then applies those
 * flags, refreshes the bars for saveId each frame, and closes the panel once the ghost or attack
 * target is gone. Ghost data is read from Global.mInterClient.mMap.mGhosts under a lock on that
 * dictionary, while name and HP come from the DisplayObjectPlayer found by the same id.
 */
using AFEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class OtherPlayerStatus : MonoBehaviour
{
	public UIMsgReceive uiMsgRec;

	public GameObject PortraitPanel;

	public GameObject Buttons;

	public GameObject OtherButtonPanel;

	public UISprite spriteHead;

	public UITexture monsterHead;

	public UILabel labelName;

	public UILabel labelLevel;

	public UISprite spriteHp;

	public UISprite spriteMp;

	public UILabel labelHp;

	public UILabel labelMp;

	public UISprite spriteVIP;

	/// <summary>
	/// Set by the first mouse event 11 after the operation panel opens; the next such event then
	/// closes the panel.
	/// </summary>
	private bool ModePanelOver;

	/// <summary>
	/// Id of the object shown in the panel, used both as the mGhosts string key and for
	/// find_object; 0 means nothing is shown and stops the per-frame bar refresh.
	/// </summary>
	private uint saveId;

	/// <summary>
	/// Name of the player whose trade request is on the confirm dialog; EnterRequest answers the
	/// invite with it.
	/// </summary>
	private string saveName = string.Empty;

	/// <summary>
	/// ShowPlayer marks a pending show or hide request and ShowPlayerIn says which one; Update
	/// consumes the request on the next frame.
	/// </summary>
	private bool ShowPlayer;

	private bool ShowPlayerIn;

	private string mWaitingTransaction = string.Empty;

	/// <summary>
	/// Head sprite names keyed by mGhostJob; SetHead uses this table for mGhostGender 200 and
	/// girlHeadDic for 201, and a job outside 100–102 throws KeyNotFoundException.
	/// </summary>
	private Dictionary<int, string> boyHeadDic = new Dictionary<int, string>
	{
		{
			100,
			"MaleSoldiers"
		},
		{
			101,
			"MaleMaster"
		},
		{
			102,
			"MalePriests"
		}
	};

	private Dictionary<int, string> girlHeadDic = new Dictionary<int, string>
	{
		{
			100,
			"FemaleSoldiers"
		},
		{
			101,
			"FemaleMaster"
		},
		{
			102,
			"FemalePriests"
		}
	};

	private void OnEnable()
	{
		MsgDispatch.AddListener(32897, OnMouseEvent);
	}

	private void OnDisable()
	{
		MsgDispatch.RemoveListener(32897, OnMouseEvent);
	}

	private void Update()
	{
		// While the panel is open, it closes itself once the shown ghost leaves mGhosts or the
		// local player has no attack target.
		if (PortraitPanel.activeSelf && ShowPlayerIn && DisplayMap.mTarget != null && Global.mInterClient != null && Global.mInterClient.mMap != null)
		{
			lock (Global.mInterClient.mMap.mGhosts)
			{
				if (!Global.mInterClient.mMap.mGhosts.ContainsKey(this.saveId.ToString()))
				{
					OpenOtherPlayer(false, true);
				}
				else if (DisplayMap.mTarget.AttackTarget == null)
				{
					OpenOtherPlayer(false, true);
				}
			}
		}
		// HP bar is 231 pixels wide when full; e.g. 150 of 300 HP gives 0.5, width 115 and "50%".
		// Negative ratios are clamped to 0, values above 1 are not.
		if (this.saveId != 0 && Global.mInterClient != null && Global.mInterClient.mMap != null && Global.mInterClient.mMap.mGhosts != null)
		{
			DisplayObjectPlayer displayObjectPlayer = (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object(this.saveId);
			lock (Global.mInterClient.mMap.mGhosts)
			{
				if ((UnityEngine.Object)displayObjectPlayer != (UnityEngine.Object)null && Global.mInterClient.mMap.mGhosts.ContainsKey(this.saveId.ToString()))
				{
					if (displayObjectPlayer.mMaxHp == 0)
					{
						spriteHp.width = 0;
						labelHp.text = "0%";
					}
					else
					{
						float num = (float)displayObjectPlayer.mCurHp / (float)displayObjectPlayer.mMaxHp;
						if (num < 0f)
						{
							num = 0f;
						}
						spriteHp.width = (int)(231f * num);
						labelHp.text = ((int)(num * 100f)).ToString() + "%";
					}
					// MP comes from the ghost record rather than the display object; the MP bar is
					// 249 pixels wide when full.
					int mp = Global.mInterClient.mMap.mGhosts[this.saveId.ToString()].mMp;
					int mMaxMp = Global.mInterClient.mMap.mGhosts[this.saveId.ToString()].mMaxMp;
					if (mMaxMp == 0)
					{
						spriteMp.width = 0;
						labelMp.text = "0%";
						// Objects of type 502 with no max MP show a full bar instead of an empty
						// one.
						if (displayObjectPlayer.mObjectType == 502)
						{
							spriteMp.width = 249;
							labelMp.text = "100%";
						}
					}
					else
					{
						float num2 = (float)mp / (float)mMaxMp;
						if (num2 < 0f)
						{
							num2 = 0f;
						}
						spriteMp.width = (int)(249f * num2);
						labelMp.text = ((int)(num2 * 100f)).ToString() + "%";
					}
				}
			}
		}
		// Applies the request left by OpenOtherPlayer. A hide request also calls OnInOutMapClick
		// when the little map's right-top view is off, mapEmergy is set and there is no attack
		// target, then restores ShowPlayerIn to true.
		if (ShowPlayer)
		{
			if (ShowPlayerIn)
			{
				PortraitPanel.SetActive(true);
				ShowPlayer = false;
			}
			else
			{
				PortraitPanel.SetActive(false);
				if (DisplayMap.mTarget != null && !uiMsgRec.littleMap.ShowRightTop && LittleMap.mapEmergy && DisplayMap.mTarget.AttackTarget == null)
				{
					uiMsgRec.littleMap.OnInOutMapClick();
				}
				ShowPlayer = false;
				ShowPlayerIn = true;
			}
		}
		// Attack targets of type 502 or 504 are checked every frame so the panel follows target
		// changes.
		if (DisplayMap.mTarget != null && DisplayMap.mTarget.AttackTarget != null && (DisplayMap.mTarget.AttackTarget.mObjectType == 502 || DisplayMap.mTarget.AttackTarget.mObjectType == 504))
		{
			CheckMonster();
		}
	}

	/// <summary>
	/// Does nothing when the same id is already shown in an open panel. Shows the portrait only if
	/// the lowest binary digit of mTeXiao is 1 (e.g. 5 is "101") or mSpecialMonster is set.
	/// Otherwise it closes an open panel and calls PickUpMapPanel(false) when the right-top map
	/// view is off.
	/// </summary>
	private void CheckMonster()
	{
		if (DisplayMap.mTarget != null && DisplayMap.mTarget.AttackTarget != null)
		{
			uint mParam = DisplayMap.mTarget.AttackTarget.mParam;
			if (this.saveId != mParam || !this.PortraitPanel.activeSelf)
			{
				if (Global.mInterClient != null && Global.mInterClient.mMap != null)
				{
					lock (Global.mInterClient.mMap.mGhosts)
					{
						if (Global.mInterClient.mMap.mGhosts.ContainsKey(mParam.ToString()))
						{
							InterMsg.InterGhost interGhost = Global.mInterClient.mMap.mGhosts[mParam.ToString()];
							if (interGhost != null)
							{
								string text = Convert.ToString(interGhost.mTeXiao, 2);
								if ((text.Length > 0 && text[text.Length - 1] == '1') || interGhost.mSpecialMonster)
								{
									this.saveId = mParam;
									// Ghost data goes in first (level, head, buttons hidden), then
									// the display object supplies name and HP.
									UpdateInfo(interGhost, true);
									if (DisplayMap.mLayerMid != null)
									{
										DisplayObjectPlayer displayObjectPlayer = (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object(mParam);
										if ((UnityEngine.Object)displayObjectPlayer != (UnityEngine.Object)null)
										{
											UpdateInfo(displayObjectPlayer);
										}
									}
									OpenOtherPlayer(true, true);
								}
								else if (this.PortraitPanel.activeSelf)
								{
									OpenOtherPlayer(false, true);
									if (!uiMsgRec.littleMap.ShowRightTop)
									{
										uiMsgRec.littleMap.PickUpMapPanel(false);
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Public entry for showing a player by id; returns without change when either the display
	/// object or the ghost record is missing, leaving saveId as it was.
	/// </summary>
	public void loadMsg(uint id)
	{
		DisplayObjectPlayer displayObjectPlayer = (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object(id);
		lock (Global.mInterClient.mMap.mGhosts)
		{
			if ((UnityEngine.Object)displayObjectPlayer == (UnityEngine.Object)null || !Global.mInterClient.mMap.mGhosts.ContainsKey(id.ToString()))
			{
				return;
			}
		}
		this.saveId = id;
		InterMsg.InterGhost ig = Global.mInterClient.mMap.mGhosts[id.ToString()];
		UpdateInfo(ig);
		UpdateInfo(displayObjectPlayer);
		OpenOtherPlayer(true, true);
	}

	private void UpdateInfo(DisplayObjectPlayer player)
	{
		string text = player.mName;
		// Names of type 502 go through Global.RemoveLastNum before display.
		if (player.mObjectType == 502)
		{
			text = Global.RemoveLastNum(text);
		}
		labelName.text = text;
		UpdateHp(player);
	}

	private void UpdateInfo(InterMsg.InterGhost ig, bool monster = false)
	{
		labelLevel.text = ig.mLevel.ToString();
		SetHead(ig, monster);
		RefreshVIPStatus(ig);
	}

	/// <summary>
	/// Only sets flags and the operation panel; the actual hide happens in Update on the next
	/// frame. On close, removeData false keeps saveId so the bars keep refreshing. Showing also
	/// collapses the little map when its right-top view is open.
	/// </summary>
	public void OpenOtherPlayer(bool status, bool removeData = true)
	{
		if (status)
		{
			PortraitPanel.SetActive(true);
			if (uiMsgRec.littleMap.ShowRightTop)
			{
				uiMsgRec.littleMap.PickUpMapPanel(false);
			}
			ShowPlayer = true;
			ShowPlayerIn = true;
		}
		else
		{
			SetOperationPanelActive(false);
			ShowPlayer = true;
			ShowPlayerIn = false;
			if (removeData)
			{
				saveId = 0u;
			}
		}
	}

	private void SetOperationPanelActive(bool isActive)
	{
		OtherButtonPanel.SetActive(isActive);
	}

	/// <summary>
	/// Holds the requester name until ShowConfirmPanel runs; a later call overwrites an unanswered
	/// one.
	/// </summary>
	public void SaveTransactionLis(string str_name)
	{
		mWaitingTransaction = str_name;
	}

	/// <summary>
	/// Does nothing when no request is waiting. Moves the name into saveName and clears the waiting
	/// slot, so each request opens the dialog once; RequestConfirm receives the user's choice.
	/// </summary>
	public void ShowConfirmPanel()
	{
		if (!string.IsNullOrEmpty(mWaitingTransaction))
		{
			ConfirmWindowParam confirmWindowParam = new ConfirmWindowParam();
			confirmWindowParam.text = mWaitingTransaction + "[d4c400]向你申请交易[-]";
			confirmWindowParam.clickbutton = RequestConfirm;
			confirmWindowParam.windowTitle = "交易请求";
			MsgDispatch.SendMsg(32879, confirmWindowParam);
			saveName = mWaitingTransaction;
			mWaitingTransaction = string.Empty;
		}
	}

	private void RequestConfirm(bool result)
	{
		if (result)
		{
			EnterRequest();
		}
		else
		{
			CancelRequest();
		}
	}

	private void EnterRequest()
	{
		Global.mInterClient.AgreeTradeInvite(saveName);
	}

	private void CancelRequest()
	{
		saveName = string.Empty;
	}

	public void OtherButton()
	{
		ModePanelOver = false;
		SetOperationPanelActive(true);
	}

	/// <summary>
	/// Besides hiding the panel, clears the attack target, the last target name and the auto-fight
	/// flag and state.
	/// </summary>
	public void CloseButton()
	{
		OpenOtherPlayer(false, true);
		DisplayMap.mTarget.AttackTarget = null;
		DisplayMap.mLastTarget = string.Empty;
		DisplayMap.mStartAutoFight = false;
		DisplayMap.mAutoFightState = 0;
	}

	public void CheckEquip()
	{
		FullShieldWindowMsg param = new FullShieldWindowMsg("角色信息", "属性", labelName.text);
		AFUIManager.GetInstance().Open("afmenu", param);
	}

	public void InFriend()
	{
		DisplayObjectPlayer displayObjectPlayer = (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object(saveId);
		MsgDispatch.SendMsg(32804, displayObjectPlayer.mName);
	}

	public void PrivateTask()
	{
		DisplayObjectPlayer displayObjectPlayer = (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object(saveId);
		if (!(displayObjectPlayer == null))
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary["way"] = "私聊";
			dictionary["name"] = labelName.text;
			FullShieldWindowMsg param = new FullShieldWindowMsg("聊天", (string)null, dictionary);
			AFUIManager.GetInstance().Open("afmenu", param);
		}
	}

	public void TransactionClick()
	{
		Global.mInterClient.TradeInvite(labelName.text);
	}

	/// <summary>
	/// A stored "group" value of 0 blocks the request with an alert; a missing key lets it through.
	/// </summary>
	public void Team()
	{
		if (PlayerPrefs.HasKey("group"))
		{
			int @int = PlayerPrefs.GetInt("group");
			if (@int == 0)
			{
				Global.Alert("已关闭组队,请前往队伍界面勾选允许组队");
				return;
			}
		}
		Global.mInterClient.FastTeam(labelName.text);
	}

	public void ClickSound()
	{
		Global.OpenCloseSound();
	}

	/// <summary>
	/// Only event code 11 is handled. OtherButton clears ModePanelOver, so after the operation
	/// panel opens, the first event 11 only arms the flag and the second closes the panel.
	/// </summary>
	private void OnMouseEvent(object param)
	{
		int num = (int)param;
		if (num == 11)
		{
			if (OtherButtonPanel.activeSelf && ModePanelOver)
			{
				SetOperationPanelActive(false);
				ModePanelOver = false;
			}
			else if (!ModePanelOver)
			{
				ModePanelOver = (num == 11);
			}
		}
	}

	private void UpdateHp(DisplayObjectPlayer player)
	{
		float num = (float)player.mCurHp / (float)player.mMaxHp;
		spriteHp.width = (int)(231f * num);
		labelHp.text = ((int)(num * 100f)).ToString() + "%";
	}

	/// <summary>
	/// Any mVip above 0 selects the "VIP_c" sprite, otherwise "vip_h".
	/// </summary>
	private void RefreshVIPStatus(InterMsg.InterGhost ig)
	{
		bool flag = ig.mVip > 0;
		spriteVIP.spriteName = ((!flag) ? "vip_h" : "VIP_c");
	}

	/// <summary>
	/// Players and special monsters get the job/gender head sprite, and a gender other than 200 or
	/// 201 leaves the sprite unchanged. Other monsters get a texture from the local cache or,
	/// failing that, a download. Buttons and the VIP mark are hidden for any monster.
	/// </summary>
	private void SetHead(InterMsg.InterGhost ig, bool monster = false)
	{
		if (!monster)
		{
			Buttons.SetActive(true);
			spriteVIP.gameObject.SetActive(true);
			monsterHead.gameObject.SetActive(false);
			spriteHead.gameObject.SetActive(true);
			if (ig.mGhostGender == 200)
			{
				spriteHead.spriteName = boyHeadDic[ig.mGhostJob];
			}
			else if (ig.mGhostGender == 201)
			{
				spriteHead.spriteName = girlHeadDic[ig.mGhostJob];
			}
		}
		else
		{
			this.Buttons.SetActive(false);
			spriteVIP.gameObject.SetActive(false);
			if (ig.mSpecialMonster)
			{
				monsterHead.gameObject.SetActive(false);
				spriteHead.gameObject.SetActive(true);
				if (ig.mGhostGender == 200)
				{
					spriteHead.spriteName = boyHeadDic[ig.mGhostJob];
				}
				else if (ig.mGhostGender == 201)
				{
					spriteHead.spriteName = girlHeadDic[ig.mGhostJob];
				}
			}
			else
			{
				spriteHead.gameObject.SetActive(false);
				monsterHead.gameObject.SetActive(true);
				// Cleared first so the previous portrait does not linger while a download runs.
				monsterHead.mainTexture = null;
				// Default portrait id; when the binary form of mTeXiao has more than two digits
				// and the second-to-last is '1', mCloth is used instead, e.g. 6 is "110".
				int num = 99999;
				string text = Convert.ToString(ig.mTeXiao, 2);
				if (text.Length > 2 && text[text.Length - 2] == '1')
				{
					num = ig.mCloth;
				}
				string text2 = InterSource.StaticData.SavePath + "/cache/data/boss/" + num.ToString() + ".png";
				if (File.Exists(text2))
				{
					monsterHead.mainTexture = Global.byte2texture(Global.ReadBytes(text2));
					monsterHead.MakePixelPerfect();
				}
				else
				{
					StartCoroutine(GetMonsterPortrait(num));
				}
			}
		}
	}

	/// <summary>
	/// On a download error it logs and stops, leaving the texture empty. On success it applies the
	/// image and writes it to the same cache path SetHead checks, so later views load it from disk.
	/// </summary>
	private IEnumerator GetMonsterPortrait(int id)
	{
		string url = InterSource.StaticData.MAINURL + "data/boss/" + id.ToString() + ".png";
		WWW www = new WWW(url);
		yield return www;
		if (www.error != null)
		{
			Debug.Log(www.error + "\n" + url);
			yield break;
		}
		monsterHead.mainTexture = Global.byte2texture(www.bytes);
		monsterHead.MakePixelPerfect();
		string savepath = InterSource.StaticData.SavePath + "/cache/data/boss/" + id.ToString() + ".png";
		Global.WriteBytes(savepath, www.bytes);
	}
}
