/*
 * Holds the current NPC dialog state and the task map, turns event links into server talk requests
 * or local UI and pathfinding actions, and drives automatic item pickup. GetTalkData and
 * ShowItemTask fill the dialog fields and send OPEN_DIALOG_PANEL. Clicked links go through
 * ParseLinkText, which passes local_ links to GotoTheTarget and sends the rest to the server.
 * GetTaskData keeps mTaskMap in step with task updates. StartToDoTask runs a task at once, or
 * parks its id until the task's data arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AFEngine;
using InterMsg;

public class XmlDataParse : MonoBehaviour
{
	public const string LINK_HEAD = "event:";
	public const string URL_HEAD = "[url=";
	public const string NPC_SOUND_DATA = "XmlData/npcsound";
	/// <summary>
	/// Pickup reach in logic cells, measured as the larger of the x and y distances.
	/// </summary>
	public const int PICKUP_RANGE = 8;
	private const int ADD_SKILL_EFFECT = 32790;
	private const int FLY_SKILL = 406;

	/// <summary>
	/// Set by the first instance to wake, or replaced by one on an object named Game; only the
	/// instance that holds it clears it in OnDestroy.
	/// </summary>
	public static XmlDataParse mInstance;
	/// <summary>
	/// While this is true, Update retries auto pickup; it resets itself once no wanted item is in
	/// range.
	/// </summary>
	public static bool BeginPickUp = false;
	public static bool JoystickDown = false;
	public static bool mIsFirstOpenTask = true;

	public GameObject dialogPanel;
	public GameObject dialogPanelSpecial;
	public GameObject mNpcTalkSound;
	public List<UILabel> TaskLabels = new List<UILabel>();

	[HideInInspector]
	public Dictionary<int, TaskData> mTaskMap = new Dictionary<int, TaskData>();
	[HideInInspector]
	public List<string> mRewardImgUrlList = new List<string>();
	[HideInInspector]
	public uint mCurNpcID;
	[HideInInspector]
	public string mTalkNPCName = string.Empty;
	[HideInInspector]
	public string mDialogHtml = string.Empty;
	[HideInInspector]
	public string mDialogButtonText = string.Empty;
	[HideInInspector]
	public string mState = string.Empty;
	[HideInInspector]
	public string mTaskID = string.Empty;
	[HideInInspector]
	public string mTaskHtml = string.Empty;
	[HideInInspector]
	public string mTaskLinktext = string.Empty;
	[HideInInspector]
	public string mFinishText = string.Empty;
	[HideInInspector]
	public bool mIsSell;
	[HideInInspector]
	public bool isShowItem;
	[HideInInspector]
	public string ItemAttr = string.Empty;
	[HideInInspector]
	public bool isShowName;
	[HideInInspector]
	public string NameStr = string.Empty;

	/// <summary>
	/// Marks the open dialog as item-driven, so plain talk links go to PlayerTalk with mItemSeed
	/// instead of to an NPC.
	/// </summary>
	private bool mItemTalk;
	private int mItemSeed;
	/// <summary>
	/// Task requested before its data existed; GetTaskData runs it when the data arrives and resets
	/// this to 0.
	/// </summary>
	private int mPendingTaskID;
	private readonly Dictionary<string, string> mNpcSounds = new Dictionary<string, string>();
	private float mPickUpTime;

	void Awake()
	{
		if (mInstance == null || gameObject.name == "Game")
		{
			mInstance = this;
		}
		LoadNpcSounds();
		if (mNpcTalkSound.GetComponent<AudioSource>() == null)
		{
			mNpcTalkSound.AddComponent<AudioSource>();
		}
		if (mNpcTalkSound.GetComponent<NpcTalkSound>() == null)
		{
			mNpcTalkSound.AddComponent<NpcTalkSound>();
		}
	}

	void Start()
	{
		UIMsgReceive ui = Global.uiMsgReceive;
		if (ui != null && ui._dialogController != null)
		{
			dialogPanel = ui._dialogController.gameObject;
		}
		if (ui != null && ui._NewDialogControllerSpecial != null)
		{
			dialogPanelSpecial = ui._NewDialogControllerSpecial.gameObject;
		}
		if (TaskLabels.Count == 0 && MiniTaskController.Instance != null && MiniTaskController.Instance._TaskLabelData != null)
		{
			TaskLabels = MiniTaskController.Instance._TaskLabelData.tasklabels;
		}
	}

	void Update()
	{
		// Polling runs only while the player target exists and is stopped, so walking toward an
		// item pauses the timer.
		if (!BeginPickUp || DisplayMap.mTarget == null || DisplayMap.mTarget.mState != GameConst.StateStop)
		{
			return;
		}
		mPickUpTime += Time.deltaTime;
		if (mPickUpTime < 0.5f)
		{
			return;
		}
		mPickUpTime = 0f;
		// With checkOnly false, this call may pick up an item or start a walk; false means no
		// wanted item is in range, which ends auto pickup.
		if (!CanPickUpItem(false))
		{
			BeginPickUp = false;
		}
	}

	void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}

	private void LoadNpcSounds()
	{
		mNpcSounds.Clear();
		TextAsset data = Resources.Load<TextAsset>(NPC_SOUND_DATA);
		if (data == null)
		{
			return;
		}
		// Each line has the form key=value; blank lines, lines starting with #, and lines whose =
		// is missing or first are skipped, and a later duplicate key overwrites an earlier one.
		foreach (string line in data.text.Split('\n'))
		{
			string row = line.Trim();
			int eq = row.IndexOf('=');
			if (row.Length == 0 || row[0] == '#' || eq <= 0)
			{
				continue;
			}
			mNpcSounds[row.Substring(0, eq).Trim()] = row.Substring(eq + 1).Trim();
		}
	}

	public void CleanData()
	{
		mTaskMap.Clear();
		ResetDialog();
		mCurNpcID = 0;
		mTalkNPCName = string.Empty;
		mTaskHtml = string.Empty;
		mIsSell = false;
		isShowItem = false;
		isShowName = false;
		ItemAttr = string.Empty;
		NameStr = string.Empty;
		mItemTalk = false;
		mItemSeed = 0;
		mPendingTaskID = 0;
	}

	private void ResetDialog()
	{
		mDialogHtml = string.Empty;
		mDialogButtonText = string.Empty;
		mState = string.Empty;
		mTaskID = string.Empty;
		mTaskLinktext = string.Empty;
		mFinishText = string.Empty;
		// A new list is assigned rather than cleared, so a list handed out earlier keeps its
		// contents.
		mRewardImgUrlList = new List<string>();
	}

	public void GetTalkData(string talkType, string content, uint npcID)
	{
		mItemTalk = talkType == "itemtalk";
		mCurNpcID = npcID;
		mTalkNPCName = GhostName(npcID);
		ShowDialog(content);
	}

	public void ShowItemTask(string msg, int itemID, int seed)
	{
		mItemTalk = true;
		mItemSeed = seed;
		mCurNpcID = 0;
		InterItemDef def;
		lock (Global.mInterClient.mItemDesp2)
		{
			Global.mInterClient.mItemDesp2.TryGetValue(itemID, out def);
		}
		mTalkNPCName = def != null ? def.mName : string.Empty;
		ShowDialog(msg);
	}

	private void ShowDialog(string content)
	{
		// Old dialog fields are cleared first, so empty content leaves the dialog blank and sends
		// no open message.
		ResetDialog();
		if (string.IsNullOrEmpty(content))
		{
			return;
		}
		mDialogHtml = content;
		// Only JSON objects without taskroot or window are unpacked into content, link and finish;
		// any other text, and JSON that fails to parse, stays raw. The open message carries the
		// raw content in every case.
		if (content.TrimStart().StartsWith("{") && !content.Contains("taskroot") && !content.Contains("window"))
		{
			try
			{
				JsonData json = JsonMapper.ToObject(content);
				mDialogHtml = JsonText(json, "content", content);
				mTaskLinktext = JsonText(json, "link", string.Empty);
				mFinishText = JsonText(json, "finish", string.Empty);
			}
			catch (Exception)
			{
				mDialogHtml = content;
			}
		}
		MsgDispatch.SendMsg((uint)UIEvent.OPEN_DIALOG_PANEL, content);
	}

	private static string JsonText(JsonData json, string key, string fallback)
	{
		// Returns the fallback for a null or non-object node, a missing key or a null value.
		if (json == null || !json.IsObject || !LoginController.JsonDataContainsKey(json, key) || json[key] == null)
		{
			return fallback;
		}
		return (string)json[key];
	}

	private static string GhostName(uint id)
	{
		if (Global.mInterClient == null || Global.mInterClient.mMap == null)
		{
			return string.Empty;
		}
		lock (Global.mInterClient.mMap.mGhosts)
		{
			InterGhost ghost;
			if (!Global.mInterClient.mMap.mGhosts.TryGetValue(id.ToString(), out ghost))
			{
				return string.Empty;
			}
			return ShortName(ghost.mName);
		}
	}

	private static string ShortName(string name)
	{
		if (name == null)
		{
			return string.Empty;
		}
		// Keeps only the text after the first ||, so "A||Merchant" gives "Merchant"; a name
		// without || passes through unchanged.
		int label = name.IndexOf("||");
		return label == -1 ? name : name.Substring(label + 2);
	}

	private static uint GhostID(string name)
	{
		lock (Global.mInterClient.mMap.mGhosts)
		{
			// Returns the first ghost whose short name matches, or 0 when none matches; with
			// duplicate names, the result depends on dictionary order.
			foreach (InterGhost ghost in Global.mInterClient.mMap.mGhosts.Values)
			{
				if (ShortName(ghost.mName) == name)
				{
					return ghost.mID;
				}
			}
		}
		return 0;
	}

	public void ParseLinkText(string text, string npcName = "", bool itemTalk = false, int seed = 0, bool keepDialog = false)
	{
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		// The kind is the text before the first underscore, so event:talk_buy_1 gives kind talk
		// and message buy_1; a link with no underscore, or one that starts with an underscore, is
		// talked as a whole.
		string link = text.StartsWith(LINK_HEAD) ? text.Substring(LINK_HEAD.Length) : text;
		int cut = link.IndexOf('_');
		string kind = cut > 0 ? link.Substring(0, cut) : string.Empty;
		string msg = cut > 0 ? link.Substring(cut + 1) : link;
		switch (kind)
		{
			case "local":
				// Local links return before the quit message, so the dialog stays open.
				GotoTheTarget(text);
				return;
			case "clienttalk":
				Global.mInterClient.ServerScript(msg);
				break;
			case "itemtalk":
				Global.mInterClient.PlayerTalk(mItemSeed, msg);
				break;
			case "talk":
				Talk(msg, npcName, itemTalk, seed);
				break;
			default:
				Talk(link, npcName, itemTalk, seed);
				break;
		}
		if (!keepDialog)
		{
			MsgDispatch.SendMsg((uint)UIEvent.QUIT_DIALOG_PANEL, null);
		}
	}

	private void Talk(string msg, string npcName, bool itemTalk, int seed)
	{
		// The order matters: an explicit seed wins, then item talk, and only then an NPC, either
		// the named one or the current one.
		if (seed != 0)
		{
			Global.mInterClient.PlayerTalk(seed, msg);
			return;
		}
		if (itemTalk || (mItemTalk && mCurNpcID == 0))
		{
			Global.mInterClient.PlayerTalk(mItemSeed, msg);
			return;
		}
		// GhostID gives 0 for an unknown name; mIsSell records whether this message contains
		// "sell".
		uint npc = string.IsNullOrEmpty(npcName) ? mCurNpcID : GhostID(npcName);
		mIsSell = msg.Contains("sell");
		Global.mInterClient.NpcTalk((int)npc, msg);
	}

	public void GotoTheTarget(string link)
	{
		if (string.IsNullOrEmpty(link))
		{
			return;
		}
		string body = link.StartsWith(LINK_HEAD) ? link.Substring(LINK_HEAD.Length) : link;
		// Non-local links go to ParseLinkText, and that method sends only local_ links back here,
		// so the two methods never bounce the same link between them.
		if (!body.StartsWith("local_"))
		{
			ParseLinkText(link);
			return;
		}
		string local = body.Substring("local_".Length);
		if (local.StartsWith("name_"))
		{
			NameStr = local.Substring("name_".Length);
			isShowName = !Global.uiMsgReceive._ChatMessage.isShowChatPanel;
			MsgDispatch.SendMsg(32903, NameStr);
		}
		else if (local.StartsWith("tipitm_"))
		{
			ItemAttr = local.Substring("tipitm_".Length);
			isShowItem = true;
			MsgDispatch.SendMsg(32902, ItemAttr);
		}
		else if (local.StartsWith("GPS_"))
		{
			// The last two parts are x and y, and the parts in between are rejoined as the map
			// name: GPS_old_town_12_34 goes to map old_town at (12, 34).
			string[] parts = local.Split('_');
			int x, y;
			if (parts.Length >= 4 && int.TryParse(parts[parts.Length - 2], out x) && int.TryParse(parts[parts.Length - 1], out y))
			{
				string map = string.Join("_", parts, 1, parts.Length - 3);
				DisplayMap.mLastFindMap = map;
				DisplayMap.mLastFindMapX = x;
				DisplayMap.mLastFindMapY = y;
				DisplayMap.CrossAutoFindRoad(map, x, y, string.Empty, 1);
			}
		}
		else if (local.StartsWith("goto_"))
		{
			DisplayMap.mIsDoingTask = true;
			DisplayMap.DoGotoCommand(body.Split('_'));
		}
		else if (local.StartsWith("item_"))
		{
			ShowItemTips(local.Substring("item_".Length));
		}
		else if (local == "guide_more")
		{
			MsgDispatch.SendMsg((uint)UIEvent.OPEN_TASK_PANEL, null);
		}
	}

	public void GetTaskButton()
	{
		if (string.IsNullOrEmpty(mState) || string.IsNullOrEmpty(mTaskID))
		{
			return;
		}
		Global.mInterClient.NpcTalk((int)mCurNpcID, mState + "_" + mTaskID);
	}

	public void GetTaskData(string desp, string name, int id, int state, int param1, int param2, int param3, int param4, int flags)
	{
		// An empty description removes the task. After a removal, ids above 99 send that id, and
		// any other id sends 5 and then 4.
		if (string.IsNullOrEmpty(desp))
		{
			if (mTaskMap.Remove(id))
			{
				if (id > 99)
				{
					MsgDispatch.SendMsg((uint)UIEvent.MINI_TASK, id);
				}
				else
				{
					MsgDispatch.SendMsg((uint)UIEvent.MINI_TASK, 5);
					MsgDispatch.SendMsg((uint)UIEvent.MINI_TASK, 4);
				}
			}
			return;
		}
		TaskData task;
		if (!mTaskMap.TryGetValue(id, out task))
		{
			task = new TaskData();
			mTaskMap[id] = task;
		}
		task.SetTaskData(desp, name, id, state, param1, param2, param3, param4);
		// The shown task text changes only when none is set yet or when this is the task awaiting
		// its data.
		if (string.IsNullOrEmpty(mTaskHtml) || mPendingTaskID == id)
		{
			mTaskHtml = desp;
		}
		MiniTaskParam param = new MiniTaskParam();
		param.mTaskMap = mTaskMap;
		param.TaskID = id;
		param.TaskState = state;
		param.TaskDesp = desp;
		param.AutoDoTask = true;
		MsgDispatch.SendMsg((uint)UIEvent.MINI_TASK, param);
		if (mPendingTaskID == id)
		{
			// Cleared before starting, so a later update for the same id does not start the task
			// again.
			mPendingTaskID = 0;
			StartToGetTaskID(id);
		}
	}

	public void StartToDoTask(int taskID)
	{
		DisplayMap.mIsDoTask = true;
		if (mTaskMap.ContainsKey(taskID))
		{
			StartToGetTaskID(taskID);
		}
		else
		{
			mPendingTaskID = taskID;
		}
	}

	public void StartToGetTaskID(int taskID)
	{
		TaskData task;
		if (!mTaskMap.TryGetValue(taskID, out task))
		{
			Global.Alert("当前没有该任务");
			return;
		}
		StartToGetTask(TaskLabelText(task.mDesp));
	}

	public void StartToGetTask(string labelText)
	{
		mIsFirstOpenTask = false;
		// Empty text picks task 150 if it exists, or else the first entry in the map; otherwise it
		// picks the task whose label text matches once whitespace is removed.
		TaskData task = string.IsNullOrEmpty(labelText) ? FirstTask() : FindTask(labelText);
		string text = labelText;
		if (task != null)
		{
			mTaskHtml = task.mDesp;
			if (string.IsNullOrEmpty(text))
			{
				text = TaskLabelText(task.mDesp);
			}
		}
		string link = FirstLink(text);
		if (string.IsNullOrEmpty(link))
		{
			return;
		}
		DisplayMap.mIsDoingTask = true;
		GotoTheTarget(link);
	}

	private TaskData FirstTask()
	{
		TaskData task;
		if (mTaskMap.TryGetValue(150, out task))
		{
			return task;
		}
		foreach (TaskData first in mTaskMap.Values)
		{
			return first;
		}
		return null;
	}

	private TaskData FindTask(string labelText)
	{
		string wanted = Squeeze(labelText);
		foreach (TaskData task in mTaskMap.Values)
		{
			if (Squeeze(TaskLabelText(task.mDesp)) == wanted)
			{
				return task;
			}
		}
		return null;
	}

	public string FindTaskTargetName(string html)
	{
		string link = FirstLink(TaskLabelText(html));
		// Returns the last underscore part of a goto link, so event:local_goto_map_Guard gives
		// Guard; any other link, or none, gives empty text.
		if (string.IsNullOrEmpty(link) || !link.Contains("goto_"))
		{
			return string.Empty;
		}
		string[] parts = link.Split('_');
		return parts[parts.Length - 1];
	}

	public static string TaskLabelText(string desp)
	{
		// Plain text passes through. For JSON, this returns taskdesp.label.text, using the first
		// element when label is an array, and falls back to the whole text on a missing key or a
		// parse error.
		if (string.IsNullOrEmpty(desp) || !desp.TrimStart().StartsWith("{"))
		{
			return desp ?? string.Empty;
		}
		try
		{
			JsonData json = JsonMapper.ToObject(desp);
			if (!LoginController.JsonDataContainsKey(json, "taskdesp"))
			{
				return desp;
			}
			JsonData taskdesp = json["taskdesp"];
			if (!LoginController.JsonDataContainsKey(taskdesp, "label"))
			{
				return desp;
			}
			JsonData label = taskdesp["label"];
			if (label.IsArray)
			{
				label = label.Count > 0 ? label[0] : null;
			}
			return JsonText(label, "text", desp);
		}
		catch (Exception)
		{
			return desp;
		}
	}

	private static string FirstLink(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}
		// Returns the text between [url= and the next ], so "Go [url=event:local_goto_x]here"
		// gives event:local_goto_x. Without a tag, text is returned only when it is itself an
		// event link.
		int start = text.IndexOf(URL_HEAD);
		if (start < 0)
		{
			return text.StartsWith(LINK_HEAD) ? text : string.Empty;
		}
		start += URL_HEAD.Length;
		int end = text.IndexOf(']', start);
		return end > start ? text.Substring(start, end - start) : string.Empty;
	}

	private static string Squeeze(string text)
	{
		return (text ?? string.Empty).Replace(" ", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty);
	}

	public void ShowItemTips(string itemName)
	{
		if (string.IsNullOrEmpty(itemName) || ItemTipPanel.Instance == null)
		{
			return;
		}
		ItemTipPanel.Instance.gameObject.SetActive(true);
		ItemTipPanel.Instance.Init(null, 0, itemName);
	}

	public void PlayNpcSound(string npcName, Vector3 position)
	{
		string sound;
		// The lookup uses the short name, so a prefixed NPC name finds the same sound, and NPCs
		// with no entry stay silent.
		if (!mNpcSounds.TryGetValue(ShortName(npcName), out sound))
		{
			return;
		}
		mNpcTalkSound.transform.position = position;
		mNpcTalkSound.GetComponent<NpcTalkSound>().PlaySound(sound);
	}

	public void PlayFlyEffect()
	{
		if (DisplayMap.mTarget == null)
		{
			return;
		}
		Dictionary<object, object> eff = new Dictionary<object, object>();
		eff["skill_name"] = "skill" + FLY_SKILL;
		eff["skill_type"] = FLY_SKILL;
		eff["paramID"] = DisplayMap.mTarget.mParam;
		eff["resID"] = 0;
		eff["ownerID"] = DisplayMap.mTarget.mParam;
		eff["paramX"] = DisplayMap.mTarget.mPixelPositionX;
		eff["paramY"] = DisplayMap.mTarget.mPixelPositionY;
		eff["local"] = true;
		MsgDispatch.SendMsg(ADD_SKILL_EFFECT, eff);
	}

	public void ClearTargetSelect(bool keepAttackTarget)
	{
		// Clears the find, monster, pickup and NPC-talk targets; the attack target is kept only
		// when the caller asks for it.
		DisplayMap.mLastFindTargetID = 0;
		DisplayMap.mMonTarget = 0;
		DisplayMap.mPickUpItemID = 0;
		DisplayMap.mIsPickUpItem = false;
		DisplayMap.mNPCTalkTarget = string.Empty;
		if (!keepAttackTarget && DisplayMap.mTarget != null && DisplayMap.mTarget.AttackTarget != null)
		{
			DisplayMap.mTarget.AttackTarget = null;
		}
	}

	public void TryPickupItem(int x, int y)
	{
		if (Global.mInterClient == null || Global.mInterClient.mMap == null)
		{
			return;
		}
		InterGhost found = null;
		lock (Global.mInterClient.mMap.mGhosts)
		{
			foreach (InterGhost ghost in Global.mInterClient.mMap.mGhosts.Values)
			{
				// Takes the first wanted map item on exactly this cell; the pickup request is sent
				// after the ghost lock is released.
				if (ghost.mType == (int)ObjectType.OBJECT_MAPITEM && ghost.mX == x && ghost.mY == y && WantItem(ghost))
				{
					found = ghost;
					break;
				}
			}
		}
		if (found != null)
		{
			DisplayMap.mPickUpItemID = found.mID;
			Global.mInterClient.PickUp(found.mID);
		}
	}

	public bool CanPickUpItem(bool checkOnly)
	{
		if (DisplayMap.mTarget == null || Global.mInterClient == null || Global.mInterClient.mMap == null)
		{
			return false;
		}
		int px = DisplayMap.mTarget.mLogicPositionX;
		int py = DisplayMap.mTarget.mLogicPositionY;
		InterGhost nearest = null;
		int best = int.MaxValue;
		lock (Global.mInterClient.mMap.mGhosts)
		{
			foreach (InterGhost ghost in Global.mInterClient.mMap.mGhosts.Values)
			{
				// Chebyshev distance: an item 3 cells right and 5 cells down is at distance 5,
				// which is within range 8.
				int dist = Math.Max(Math.Abs(ghost.mX - px), Math.Abs(ghost.mY - py));
				if (ghost.mType == (int)ObjectType.OBJECT_MAPITEM && dist <= PICKUP_RANGE && dist < best && WantItem(ghost))
				{
					nearest = ghost;
					best = dist;
				}
			}
		}
		if (nearest == null)
		{
			return false;
		}
		if (checkOnly)
		{
			return true;
		}
		// Distance 0 means the player stands on the item, so it is picked up at once.
		if (best == 0)
		{
			DisplayMap.mPickUpItemID = nearest.mID;
			Global.mInterClient.PickUp(nearest.mID);
			return true;
		}
		// The player is already walking to this item, so the current trip continues instead of a
		// new Goto being issued on every poll.
		if (DisplayMap.mIsPickUpItem && DisplayMap.mLastFindTargetID == nearest.mID)
		{
			return true;
		}
		DisplayMap.mIsPickUpItem = true;
		DisplayMap.mLastFindTargetID = nearest.mID;
		DisplayMap.mLastFindTargetName = ShortName(nearest.mName);
		DisplayMap.mLastFindMap = Global.mInterClient.mMap.mMap_ID;
		DisplayMap.mLastFindMapX = nearest.mX;
		DisplayMap.mLastFindMapY = nearest.mY;
		DisplayMap.mTarget.Goto(nearest.mX, nearest.mY);
		return true;
	}

	private static bool WantItem(InterGhost ghost)
	{
		InterItemDef def;
		lock (Global.mInterClient.mItemDesp2)
		{
			Global.mInterClient.mItemDesp2.TryGetValue(ghost.mCloth, out def);
		}
		// Quality selects the pickup filter: 0 to 4 map to white through orange, and any other
		// value maps to red. An item with no definition counts as quality 0.
		switch (def != null ? def.mQuality : 0)
		{
			case 0:
				return DisplayMap.mPickUpWhite;
			case 1:
				return DisplayMap.mPickUpBlue;
			case 2:
				return DisplayMap.mPickUpPurple;
			case 3:
				return DisplayMap.mPickUpGolden;
			case 4:
				return DisplayMap.mPickUpOrange;
			default:
				return DisplayMap.mPickUpRed;
		}
	}
}
