/*
 * Receives chat, system, item, experience and skill events from the engine's message dispatcher
 * and turns them into on-screen chat rows, scrolling tips, activity notices and equip-swap
 * prompts. Chat handlers build a colored line with a clickable name link, add it to a capped
 * history and a pending queue, then add a ChatText row and lay out the newest few rows. System
 * messages are routed by the decimal digits of their channel value to the chat queue, the tip
 * queue, the activity queue, a notice panel or a per-character mail file. Update drains these
 * queues one entry per frame, most of them only once DisplayMap.mGround reports initflag 2.
 * Item-change events resolve the gained item's description, queue a "gained" tip and, for wearable
 * items that beat what is equipped, ask another panel to offer a swap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using InterMsg;
using InterSource;
using AFEngine;

/// <summary>
/// Listens to dispatcher flags only while enabled; button menus, chat rows and tip labels also call
/// back into this component by reference or by method name.
/// </summary>
public class ChatMessage : MonoBehaviour, ChatEventHandler
{
    /// <summary>
    /// Parallel to AllMessageType: entry i of one holds the channel code of entry i of the other.
    /// Before each add, while the chat panel is closed, both are trimmed to the newest 200, so they
    /// hold at most 201 after the add.
    /// </summary>
    public List<string> AllRecieveMessage = new List<string>();//所有消息
    public List<int> AllMessageType = new List<int>();

    /// <summary>
    /// ReedFromList keeps rows 0 to 4 of ChatTextList and destroys every row from index 5 on.
    /// </summary>
    private const int MAXCHATMESSAGE = 5;
    [HideInInspector]
    public GameObject TipPanel;

    /// <summary>
    /// Seconds accumulated by CheckAddTipMsg since the last tip label was created; compared against
    /// CheckMsgSp.
    /// </summary>
    private float CheckMsgTime;
    /// <summary>
    /// Set by InitTips when the newest tip label has not yet reached y = -17; while true, Update
    /// calls MoveTips every frame.
    /// </summary>
    private bool TipsMoveing = false;

    public GameObject TipsLabel;

    /// <summary>
    /// Pending chat queue, parallel to messageType; AddChatMessage always consumes index 0 of both
    /// lists together, so they must be added to in pairs.
    /// </summary>
    private List<string> RecieveMessage = new List<string>();//聊天消息
    private List<int> messageType = new List<int>();

    /// <summary>
    /// Bag position to item type id for gained wearable items awaiting comparison with equipped
    /// gear; a later item at the same position overwrites the earlier entry.
    /// </summary>
    public Dictionary<int, int> ItemList = new Dictionary<int, int>();


    /// <summary>
    /// Ordered newest first, because AddChatMessage inserts at index 0.
    /// </summary>
    private List<ChatText> ChatTextList = new List<ChatText>();
    public GameObject ChatText;

    /// <summary>
    /// Activity texts sent one per frame by Update, only while isShowingActTip is false.
    /// </summary>
    public List<string> activityMess = new List<string>();
    /// <summary>
    /// Tips waiting for the map to be ready; Update moves the head into AddTipMsg through AddTips.
    /// </summary>
    private List<MessageTip> tipMess = new List<MessageTip>();

    /// <summary>
    /// Live tip labels ordered oldest first; InitTips keeps at most five in the list.
    /// </summary>
    private List<TipsLabel> TipLabelArr = new List<TipsLabel>();

    /// <summary>
    /// Tips whose markup is already converted and which wait for a label; InitTips consumes index
    /// 0.
    /// </summary>
    private List<MessageTip> AddTipMsg = new List<MessageTip>();

    public UIPanel MessPanel;

    /// <summary>
    /// Seconds between new tip labels: 1 normally, 0.5 while more than five tips are waiting.
    /// </summary>
    private float CheckMsgSp = 1;

    public Trumpet trumpet;

    public GameObject ChatButton;

    public GameObject OpenChatButton;

    /// <summary>
    /// Cooldown for the item-gain sound: InitTips clears it after playing, and Update sets it again
    /// once SoundInterval reaches 5 seconds.
    /// </summary>
    private bool PlaySound = true;

    private GameObject ButtonPanelPref;
    /// <summary>
    /// Player-name action menu instantiated by ClickName from ButtonPanelPref; destroyed by
    /// CloseButtonPanel, by ClickName itself or by the second outside click in OnMouseEvent.
    /// </summary>
    private GameObject ButtonPanel;

    /// <summary>
    /// Name of the player whose link was clicked; the jwhy and yqzd button handlers send it, and
    /// CloseButtonPanel empties it.
    /// </summary>
    private string NameStr;

    /// <summary>
    /// Output of GetLevelInCharacter: the combat value of the item in the queried equipped slot.
    /// </summary>
    private int EquipPower;

	/// <summary>
	/// Output of GetLevelInCharacter: true when the queried slot is empty. Each comparison in
	/// ShowChangItemTip that succeeds clears it again.
	/// </summary>
	private bool isNoneEquip = false;

    /// <summary>
    /// Static, so it spans instances: true while a ShowChangItemTip comparison is pending or has
    /// produced a prompt. ShowItemChangePanel starts nothing while it is set, and ClearItemPoition
    /// releases it.
    /// </summary>
    public static bool isChangItem = false;

    /// <summary>
    /// While true, ReedFromList skips layout, history trimming is skipped, and Update ignores
    /// xdata's item and name flags.
    /// </summary>
    public bool isShowChatPanel = false;

    public GameObject ShowItemPanel;
    private XmlDataParse xdata;
    /// <summary>
    /// isShowItemPanel marks that a popup (the item panel or the name menu) is open; count tallies
    /// outside clicks of type 11 so the second one closes it.
    /// </summary>
    private bool isShowItemPanel = false;

    private int count = 0;
    
	/// <summary>
	/// World position of the last clicked chat row, set by HadleLink; ClickName places the name
	/// menu there.
	/// </summary>
	public Vector3 ShowItemPos;
	
	private float OriginY;

    private ShowPanel sp;

    public GetItemSound mGetItemSound;
    /// <summary>
    /// Skill ids queued by GetSkillActive. Update shows one at a time and sets IsShowSkillTip,
    /// which nothing in this class sets back to false.
    /// </summary>
    public List<int> SkillTips = new List<int>();

    private float SoundInterval;

    private UIAtlas faceAtlas;

    public GameObject newFunctionPanel;
    public bool isShowingActTip;
    public bool IsShowSkillTip;

	// Start
	void Start ()
    {
        // Requires a GameObject named "Game" carrying XmlDataParse; GameObject.Find returns null
        // otherwise, and GetComponent on that throws.
        xdata = GameObject.Find("Game").GetComponent<XmlDataParse>();

        ButtonPanelPref = Resources.Load("GameController/Prefab/Chat/buttonPanel", typeof(GameObject)) as GameObject;

        faceAtlas = Resources.Load("GameController/Prefab/Face/FaceAltas",typeof(UIAtlas)) as UIAtlas;

        // isChangItem is static, so it is reset here to stop state from an earlier instance
        // blocking ShowItemChangePanel.
        isChangItem = false;
		isNoneEquip = false;
        isShowChatPanel = false;
        isShowItemPanel = false;

        Global.saveLastWords= string.Empty;
        Global.saveLastName = string.Empty;
        Global.lastChatType = 1;
        // OriginY is taken from ChatButton's local y at start, so ChatButton must be assigned in
        // the scene.
        OriginY = ChatButton.transform.localPosition.y;
	}
	
	void OnEnable()
	{
        // Each AddListener here has a matching RemoveListener in OnDisable with the same delegate;
        // a new listener needs both, or a disabled or destroyed component keeps receiving events.
        AFEngine.MsgDispatch.AddListener((int)MsgFlag.MsgUIRefreshUIForMouse, OnMouseEvent);
        AFEngine.MsgDispatch.AddListener((int)MsgFlag.MessageSingleItemOperatedChange, HandleItemChange);
        AFEngine.MsgDispatch.AddListener((int)MsgFlag.MsgChatHorn, processHornChat);//MsgChatHorn
        AFEngine.MsgDispatch.AddListener((int)MsgFlag.MsgChatWorld, processWorldChat);
        AFEngine.MsgDispatch.AddListener((int)MsgFlag.MsgChatPrivateTalk, processPrivateChat);//MsgChatPrivateTalk
        AFEngine.MsgDispatch.AddListener((int)MsgFlag.MsgChatFaction, processGuildChat);//MsgChatFaction
        AFEngine.MsgDispatch.AddListener((int)MsgFlag.MessageGetSkillAtive, GetSkillActive);
        AFEngine.MsgDispatch.AddListener((int)MsgFlag.MessageGetExperienceValue, RecieveEXPMessage);
        AFEngine.MsgDispatch.AddListener((int)MsgFlag.MsgChatTeam, processTeamChat);
        AFEngine.MsgDispatch.AddListener((int)MsgFlag.MsgChatDefault, processNormalChat);
        AFEngine.MsgDispatch.AddListener((int)MsgFlag.MessageIsShowPaoShang, Showaa);
        AFEngine.MsgDispatch.AddListener((int)MsgFlag.CloseShowActivity, CloseActivityTips);
	}

    void OnDisable()
    {
        AFEngine.MsgDispatch.RemoveListener((int)MsgFlag.MsgUIRefreshUIForMouse, OnMouseEvent);
        AFEngine.MsgDispatch.RemoveListener((int)MsgFlag.MessageSingleItemOperatedChange, HandleItemChange);
        AFEngine.MsgDispatch.RemoveListener((int)MsgFlag.MsgChatHorn, processHornChat);
        AFEngine.MsgDispatch.RemoveListener((int)MsgFlag.MsgChatWorld, processWorldChat);
        AFEngine.MsgDispatch.RemoveListener((int)MsgFlag.MsgChatPrivateTalk, processPrivateChat);
        AFEngine.MsgDispatch.RemoveListener((int)MsgFlag.MsgChatFaction, processGuildChat);
        AFEngine.MsgDispatch.RemoveListener((int)MsgFlag.MessageGetSkillAtive, GetSkillActive);
        AFEngine.MsgDispatch.RemoveListener((int)MsgFlag.MessageGetExperienceValue, RecieveEXPMessage);
        AFEngine.MsgDispatch.RemoveListener((int)MsgFlag.MsgChatTeam, processTeamChat);
        AFEngine.MsgDispatch.RemoveListener((int)MsgFlag.MsgChatDefault, processNormalChat);
        AFEngine.MsgDispatch.RemoveListener((int)MsgFlag.MessageIsShowPaoShang, Showaa);
        AFEngine.MsgDispatch.RemoveListener((int)MsgFlag.CloseShowActivity, CloseActivityTips);
    }

    /// <summary>
    /// Clearing this flag lets Update send the next queued activity message.
    /// </summary>
    void CloseActivityTips(object param)
    {
        isShowingActTip = false;
    }

	/// <summary>
	/// Channel handlers only pick a type code for FreshRecieveMessage: private 0, default 1, team
	/// 2, guild 3, world 4, horn 5; system messages use 6 internally. The code indexes
	/// Chat.colorStr, chooses the separator text and sends horn lines to the trumpet.
	/// </summary>
	void processNormalChat(object param) 
	{ 
		FreshRecieveMessage(1, param); 
	}
	
	void processTeamChat(object param) 
	{ 
		FreshRecieveMessage(2, param); 
	}

    void processHornChat(object param)
    {
        FreshRecieveMessage(5, param);
    }
	
	void processWorldChat(object param) 
	{ 
		FreshRecieveMessage(4, param); 
	}
	
	void processPrivateChat(object param) 
	{ 
		FreshRecieveMessage(0, param); 
	}
	
	void processGuildChat(object param) 
	{ 
		FreshRecieveMessage(3, param); 
	}
    void HandleItemChange(object param)
    {
        GetEquipMessage(param); //处理装备信息
    }

    /// <summary>
    /// Only event type 11 counts toward closing. With the item panel open, sp.isClosePanel closes
    /// it at once. A type-11 event that did not land on the panel increments count and closes on
    /// the second. A click on the panel resets sp.isClickPanel for the next event. With only the
    /// name menu open, the second type-11 event destroys it.
    /// </summary>
    void OnMouseEvent(object param)
    {
        int type = (int)param;

        if (isShowItemPanel == true)
        {
            if (ShowItemPanel != null)
            {
                if (type == 11)
                {
                    if (sp.isClickPanel == false)
                    {
                        // Example: the first type-11 event after opening takes count to 1 and
                        // keeps the panel; the next non-panel one takes it to 2, which is over 1,
                        // so the panel is destroyed and count returns to 0.
                        count++;

                        if (count > 1)
                        {

                            count = 0;
                            if (ShowItemPanel != null)
                            {
                                Destroy(ShowItemPanel);
                                ShowItemPanel = null;
                                sp = null;
                            }
                            isShowItemPanel = false;
                            return;
                        }
                    }
                }

                if (sp.isClosePanel == true)
                {
                    if (ShowItemPanel != null)
                    {
                        if (count > 0)
                        {
                            count = 0;
                        }

                        Destroy(ShowItemPanel);
                        ShowItemPanel = null;
                        sp = null;
                    }
                    isShowItemPanel = false;
                    return;
                }

                if (sp.isClickPanel == true)
                {
                    sp.isClickPanel = false;
                }
            }
            else
            {
                // isShowItemPanel set with no ShowItemPanel means the open popup is the name menu
                // from ClickName.
                if (type == 11)
                {
                    count++;
                    if (count > 1)
                    {
                        count = 0;
                        isShowItemPanel = false;
                        if (ButtonPanel != null)
                        {
                            Destroy(ButtonPanel);
                            ButtonPanel = null;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Per frame: sound cooldown, tip movement and creation, xdata flags, then one activity, tip,
    /// chat row and skill tip at most each.
    /// </summary>
    void Update()
    {
        //播放音效CD
        if (PlaySound == false)
        {
            // SoundInterval is reset to 0 when the sound plays, so the next item-gain sound needs
            // at least 5 seconds.
            SoundInterval += Time.deltaTime;

            if (SoundInterval >= 5)
                PlaySound = true;
        }

		if(TipsMoveing == true)
        {
			MoveTips();
		}
		
		// Runs every frame, even while labels are moving; InitTips itself defers when the newest
		// label is not yet in place.
		CheckAddTipMsg();

        if (xdata != null)
        {
            // An item-show request raised while the chat panel is closed is simply discarded.
            if (xdata.isShowItem == true && isShowChatPanel == false)
            {
                xdata.isShowItem = false;
            }
        }

        if (xdata != null)
        {
            // A clicked name reported by xdata is consumed once, copied into NameStr, and opens
            // the action menu.
            if (xdata.isShowName == true && isShowChatPanel == false)
            {
                xdata.isShowName = false;
                NameStr = xdata.NameStr;
                ClickName();
            }
        }
        
        // Activity messages stay queued until the map is ready and no activity tip is showing;
        // each is sent without being added to chat.
        if(activityMess.Count > 0)
        {
            if(DisplayMap.mGround != null)
            {
                if(DisplayMap.mGround.initflag == 2)
                {
                    if(isShowingActTip == false)
                    {
                        AFEngine.MsgDispatch.SendMsg((int)MsgFlag.ShowActivityMessage,activityMess[0], false);

                        activityMess.RemoveAt(0);
                    }
                
                }
            }
        }


        // TipPanel is reactivated before a tip is handed on, because CheckNum deactivates it once
        // it has no children.
        if(tipMess.Count > 0)
        {
			if(DisplayMap.mGround != null)
            {
            if(DisplayMap.mGround.initflag == 2)
            {
                if(TipPanel.activeSelf == false)
                {
                    TipPanel.SetActive(true);
                }
                AddTips(tipMess[0]);
                tipMess.RemoveAt(0);
				}
			}
	    }

		

        // Drains rows not shown at once: system messages from ShowSystemMessage and horn lines,
        // which FreshRecieveMessage queues without displaying.
        if (RecieveMessage.Count > 0)
        {
			if(DisplayMap.mGround != null)
            {
				if(DisplayMap.mGround.initflag == 2)
					AddChatMessage(RecieveMessage[0]);
			}
        }

        HideMessage();



        // Skill tips are shown one at a time; the next waits until another component clears
        // IsShowSkillTip.
        if (IsShowSkillTip == false)
        {
            if (SkillTips.Count > 0)
            {
                AFEngine.MsgDispatch.SendMsg((int)MsgFlag.SHOW_ADDSKILLTIP, SkillTips[0], false);
                SkillTips.RemoveAt(0);

                IsShowSkillTip = true;
            }
        }
	}
	/// <summary>
	/// Picks the first key in the dictionary's enumeration order. ShowChangItemTip either prompts
	/// for it or removes it and calls back here, so entries are checked one after another.
	/// </summary>
	public void ShowItemChangePanel()
	{
		if(isChangItem == false)
        {
            if(ItemList.Count > 0)
            {
                isChangItem = true;
                List<int> keys = new List<int>(ItemList.Keys);
                StartCoroutine(ShowChangItemTip(keys[0]));
            }
        }
	}

    /// <summary>
    /// Closes any open menu or item panel first so that only one popup exists, then creates the
    /// name menu at ShowItemPos. Every UIButtonMessage in it is retargeted to this object, so its
    /// buttons call ckzb_Click, jwhy_Click, siliao_Click and yqzd_Click here by name.
    /// </summary>
    void ClickName()
    {
        if (ButtonPanel != null)
        {
            Destroy(ButtonPanel);
            ButtonPanel = null;
        }
        if (ShowItemPanel != null)
        {
            DisplayMap.mShowXunzhang = false;
            Destroy(ShowItemPanel);
            ShowItemPanel = null;
            sp = null;
            count = 0;
        }
        ButtonPanel = Instantiate(ButtonPanelPref) as GameObject;
        ButtonPanel.transform.parent = this.gameObject.transform;
        ButtonPanel.transform.position = ShowItemPos;
        // The world position is set first; the menu is then shifted 200 right and 200 up in local
        // space, with z -20.
        ButtonPanel.transform.localPosition = new Vector3(ButtonPanel.transform.localPosition.x + 200, ButtonPanel.transform.localPosition.y + 200, -20);
        ButtonPanel.transform.localScale = Vector3.one;
        UIButtonMessage[] messages = ButtonPanel.GetComponentsInChildren<UIButtonMessage>();
        for (int i = 0; i < messages.Length; i++)
        {
            messages[i].target = this.gameObject;
        }

        // Arms OnMouseEvent's name-menu branch, so the second outside click closes the menu.
        isShowItemPanel = true;
    }

    void CloseButtonPanel()
    {
        Destroy(ButtonPanel);
        ButtonPanel = null;
        NameStr = string.Empty;
    }

    // changeString for \n
    private string TipStringHander(string desp)
    {
        // Turns HTML-like tip markup into NGUI tags. Example: "<font
        // color='#ff0000'>Hi</font><br>" becomes "[ff0000]Hi\n". "<br>" becomes a newline, the
        // font opener becomes "[", "'>" becomes "]", and "</font>" is dropped rather than turned
        // into "[-]". Null or empty input is returned unchanged.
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

	// AddChatMessage
	void AddChatMessage(string text)
	{
        // The text must be RecieveMessage[0]: the type is read from messageType[0], and both heads
        // are removed afterwards. Calling it with empty queues throws.
        string msg = text;

        // Type 6 marks system messages queued by ShowSystemMessage; they get a red prefix.
        if (messageType[0] == 6)
        {
            msg = "[FF0000][系统][-]" + msg;
        }

		GameObject go = NGUITools.AddChild( MessPanel.gameObject , ChatText);
		ChatText con = go.GetComponent<ChatText>();
		con.init(this, 20, 380, messageType[0], msg, true);
        // Inserting at index 0 keeps the newest row first, which ReedFromList relies on for
        // trimming and layout.
        ChatTextList.Insert(0, con);
		RecieveMessage.RemoveAt(0);
		messageType.RemoveAt(0);
		ReedFromList();
	}
	
	IEnumerator DelayToCloseChatButton()
	{
		yield return new WaitForSeconds(5);
		ChatButton.SetActive(false);
		OpenChatButton.SetActive(true);
	}
	
	//ReadFromList
	void ReedFromList()
	{
		// Trims to MAXCHATMESSAGE rows and restacks them. The newest row attaches to the panel
		// with its height capped at the panel height, and any space left over goes above the
		// second row. Example: panel height 200 and newest row 60 give topSpace 140; a row of 250
		// is capped to 200 with topSpace 0.
		if(isShowChatPanel == true)
			return;
		
		if(ChatTextList.Count == 0)
			return;
		
		// Removal runs from the end so indices still to visit stay valid.
		if(ChatTextList.Count > MAXCHATMESSAGE)
		{
			for(int i = ChatTextList.Count - 1;i >= MAXCHATMESSAGE;i --)
			{
                // The bool casts use UnityEngine.Object's conversion, which is false for destroyed
                // objects, so rows destroyed elsewhere are only dropped from the list.
                if ((bool)ChatTextList[(int)i] && (bool)ChatTextList[(int)i].gameObject)
                {
                    Destroy(ChatTextList[(int)i].gameObject);
                }
				ChatTextList.RemoveAt(i);
			}
		}
		
		if(ChatTextList.Count == 0)
			return;
		
		float height = ChatTextList[0].RealHeight();
		float topSpace;
		float maxpha = MessPanel.height;
		if(height > maxpha)
		{
			height = maxpha;
			topSpace = 0;
		}
		else
		{
			topSpace = maxpha - height;
		}  
		
		ChatTextList[0].LittleAttachPanel(-33f, -78f, height);
		
		// Each older row attaches above the previous one; only the second row carries the free
		// space.
		for(int i = 1;i < ChatTextList.Count;i ++)
		{
			if(i == 1)
				ChatTextList[(int)i].LittleAttachTop(ChatTextList[(int)(i - 1)] , topSpace);
			else
				ChatTextList[(int)i].LittleAttachTop(ChatTextList[(int)(i - 1)] , 0);
		}
	}
	
	//not using
	void AddMessageToChatting()
	{
	}
	
	//not using
	void ShowMessageOutChatting(UILabel[] label , int chatType)
	{	
		if(chatType != 1 && chatType != 4)
		{
			ChatButton.transform.localPosition = new Vector3(ChatButton.transform.localPosition.x,OriginY,ChatButton.transform.localPosition.z);
		}
	}
	
	void HideMessage()
	{
	}

	// CountDown
	public void CountDown(object msg)
	{
	}
	
	// RecieveActivityFlag
	public void RecieveActivityFlag(object msg)
	{
	}
	
	// RecieveActivity
	public void RecieveActivity(object msg)
	{
	}
	
	
	// ShowSystemMessage
	public void ShowSystemMessage(object msg)
	{
		// Expects a dictionary with "msg" (string), "lv" and "flags" (int); a missing key or wrong
		// type throws. The text passes through ReplaceTag, BuildItem and BuildPlayerName in that
		// order, and then every destination whose test matches gets it, so one message can land in
		// several places.
		Dictionary<object,object> dic = (Dictionary<object,object>)msg;
		string message = (string)dic["msg"];

        message = ReplaceTag(message);

        //process item msg
        message = BuildItem(message);

        message = BuildPlayerName(message);

		// lv is read digit by digit, each decimal digit enabling a destination. Example: lv 10011
		// has units 1 (chat), tens 1 (scroll box), hundreds 0 and ten-thousands 1 (activity). The
		// exact values 20, 999 and 1000 leave every digit test at 0 or 2, so they reach only their
		// own branches.
		int show_pindao = (int)dic["lv"];
		int show_typ = (int)dic["flags"];
		// A units digit of 1 enqueues the message as a system chat row unless the units digit of
		// flags is also 1. The not-added-to-chat notice goes out only once the map is ready, but
		// the row is queued regardless.
		if ( ( show_pindao % 10 == 1  && show_typ % 10 != 1))//系统频道
		{
            if (DisplayMap.mGround != null)
            {
                if (DisplayMap.mGround.initflag == 2)
                {
                    AFEngine.MsgDispatch.SendMsg((int)MsgFlag.MessageCurrentMessageNotAddToChat, message, false);
                }
            }
            RecieveMessage.Add(message);
            messageType.Add(6);
            if(isShowChatPanel == false)
            {
                // Example: a history of 205 entries is cut to the newest 200, then the add below
                // brings it to 201.
                if (AllRecieveMessage.Count > 200)
                {
                    AllRecieveMessage.RemoveRange(0, AllRecieveMessage.Count - 200);
                    AllMessageType.RemoveRange(0, AllMessageType.Count - 200);
                }
            }
            AllRecieveMessage.Add(message);
            AllMessageType.Add(6);
            Chat.AddSystemMsg(message);
		}
		
		// The tens digit selects the scroll box. flags 4 only sends the not-added-to-chat notice;
		// any other flags value also queues the message as a system chat row.
		if ( show_pindao % 100 / 10 == 1 )//滚动框频道
		{
            if ( show_typ==4)//紧急公告
			{
                if(DisplayMap.mGround != null)
                {
                    if(DisplayMap.mGround.initflag == 2)
                    {
                        AFEngine.MsgDispatch.SendMsg((int)MsgFlag.MessageCurrentMessageNotAddToChat, message, false);
                    }
                }
			}
            else
            {
                RecieveMessage.Add(message);
                messageType.Add(6);
                if (isShowChatPanel == false)
                {
                    if (AllRecieveMessage.Count > 200)
                    {
                        AllRecieveMessage.RemoveRange(0, AllRecieveMessage.Count - 200);
                        AllMessageType.RemoveRange(0, AllMessageType.Count - 200);
                    }
                }
                AllRecieveMessage.Add(message);
                AllMessageType.Add(6);
                Chat.AddSystemMsg(message);
            }
		}

        // DontRequireReceiver makes the SendMessage call silent when no component on the panel has
        // AddNotice.
        if (show_pindao == 1000 && show_typ==0)//新功能预告
        {
            newFunctionPanel.SetActive(true);
            newFunctionPanel.SendMessage("AddNotice", message, SendMessageOptions.DontRequireReceiver);
        }

        // Tips are queued only if the map is ready; otherwise they are dropped, unlike chat rows.
        if (show_pindao % 1000 / 100 == 1)//跑马灯（提示框）
        {
            MessageTip tip = new MessageTip();
            tip.mType = MessageTip.MessageType.System;
			tip.mMessage = message;
            if(DisplayMap.mGround != null)
            {
			if(DisplayMap.mGround.initflag == 2)
				tipMess.Add(tip);
            }
        }
		
		// Activity messages are queued even before the map is ready; Update holds them until it
		// is.
		if(show_pindao % 100000 / 10000 == 1 && show_typ != 10)//活动
		{
				activityMess.Add(message);
		}
		
		// lv 999 with flags 0 becomes a "Get" tip, which plays the item sound when it is shown.
		if(show_pindao == 999 && show_typ==0)//获取道具
		{
            if(DisplayMap.mGround != null)
            {
                if (DisplayMap.mGround.initflag == 2)
                {
                    MessageTip tip = new MessageTip();
                    tip.mType = MessageTip.MessageType.Get;
                    tip.mMessage = message;
                    tipMess.Add(tip);
                }
            }
		}
		
        // lv 20 with flags 1 to 3 is appended as "0#"+text to the static mail list, which is first
        // trimmed when it has reached mMaxWarEmailNum. The whole list is then written out. flags 2
        // and 3 also bump EmailController.mEmailNum; flags 1 does not.
        if (show_pindao == 20)//星月传奇战场
        {
            if (show_typ == 1 || show_typ == 2 || show_typ==3)
            {
                if (UIMsgReceive.mLocalEmail.Count > 0 && UIMsgReceive.mLocalEmail.Count >= Global.mInterClient.mMaxWarEmailNum)
                {
                    UIMsgReceive.mLocalEmail.RemoveAt(0);
                    for (int i = 0; i < UIMsgReceive.mLocalEmail.Count; ++i)
                    {
                        if (i <= (UIMsgReceive.mLocalEmail.Count - Global.mInterClient.mMaxWarEmailNum))
                        {
                            UIMsgReceive.mLocalEmail.RemoveAt(i);
                        }
                    }
                }
                // Every entry is followed by '@' when saved, so the file ends with '@' and
                // splitting it on '@' leaves an empty last part.
                UIMsgReceive.mLocalEmail.Add("0#" + message);
                string value = string.Empty;
                for (int i = 0; i < UIMsgReceive.mLocalEmail.Count; ++i)
                {
                    value += UIMsgReceive.mLocalEmail[i] + "@";
                }
                // The file is named after the main character, which must be an InterGhost.
                string path = StaticData.SavePath + "/cache/data/email/" + (Global.mInterClient.mMainCharacter as InterGhost).mName + ".txt";
                Global.WriteBytes(path, Encoding.UTF8.GetBytes(value.ToCharArray(), 0, value.Length));
                if (show_typ != 1)
                {
                    EmailController.mEmailNum += 1;
                }
            }
        }
	}

    /// <summary>
    /// Replaces markers like "##Sword:3##" with an item link. The name may not contain '#' or tab,
    /// newline, vertical-tab or carriage-return characters, and the quality is a single digit.
    /// Example: "##Sword:3##" gives name "Sword" and color 3, producing
    /// "[url=event:local_tipitm_Sword][fffa00]Sword[-][/url]".
    /// </summary>
    private string BuildItem(string mess)
    {
        if (!mess.Contains("##"))
        {
            return mess;
        }

        Regex regex = new Regex(@"##[^#\n\t\r\v]+?:\d##");
        MatchCollection matches = regex.Matches(mess);
        foreach (Match mt in matches)
        {
            string content = mt.Value;
            // Strips the two leading and two trailing '#' characters.
            content = content.Substring(2, content.Length - 4);
            string[] values = content.Split(':');
            string name = values[0];
            int color = 0;
            int.TryParse(values[1], out color);
            string newColorString = buildItemColor(color);
            string colorName = "[url=event:local_tipitm_" + name + "]" + newColorString + name + "[-][/url]";
            // string.Replace swaps every copy of the match, so repeated identical markers are all
            // converted on the first pass.
            mess = mess.Replace(mt.Value, colorName);
        }

        return mess;
    }

    /// <summary>
    /// Turns "[vrl" and "[/vrl]" into "[url" and "[/url]". A message containing the greeting text,
    /// while Global.ReplaceWelcomeName is set, has everything after its first four characters
    /// replaced by the product name and "."; the flag is then cleared, so this happens once.
    /// </summary>
    public string ReplaceTag(string mess)
    {
        StringBuilder sb = new StringBuilder(mess);
        if (mess.Contains("欢迎来到") && Global.ReplaceWelcomeName)
        {
            string gameName = mess.Substring(4, mess.Length-4);
            sb.Replace(gameName, Application.productName + ".");
            Global.ReplaceWelcomeName = false;
        }

        sb.Replace("[/vrl]", "[/url]").Replace("[vrl", "[url");
        mess = sb.ToString();
        return mess;
    }

    IEnumerator GetData(object msg)
    {
        yield return new WaitForSeconds(0.1f);
        ShowSystemMessage(msg);
    }
	
	// RecieveChatMessage
	public void FreshRecieveMessage(int type, object msg)
	{
        if (msg == null)
        {
            return;
        }
		Dictionary<object,object> dic = (Dictionary<object,object>)msg;
		
		dic["msg"] = ItmeFilter(dic["msg"] as string);
        dic["msg"] = BuildPlayerName(dic["msg"] as string);

        
		
		//整合数据
        StringBuilder message = new StringBuilder();
        string name = (string)dic["name"];
        // type indexes Chat.colorStr directly, so it must be a valid index there.
        message.Append(Chat.colorStr[type]);
        message.Append("[url=event:local_name_" + name + "]");
        message.Append("[00FF00]");
		message.Append(name);
        message.Append("[-]");
        message.Append("[/url]");

        // The VIP tag is added only when "vipflag" prints as "1".
        if (dic.ContainsKey("vipflag") && dic["vipflag"].ToString() == "1")
        {
            message.Append(" [ff9900] [VIP][-]  ");
        }
		
		if(type == 0)//私聊
            message.Append(" 对你说: ");//whispered to you
		else
            message.Append(": ");

        // ReplaceTag is applied only to this copy; dic["msg"], which the trumpet receives, keeps
        // the original tags.
        string rcvContent = dic["msg"].ToString();
        rcvContent = ReplaceTag(rcvContent);
        message.Append(rcvContent);
        if(isShowChatPanel == false)
        {
            if(AllRecieveMessage.Count > 200)
            {
                AllRecieveMessage.RemoveRange(0, AllRecieveMessage.Count - 200);

                AllMessageType.RemoveRange(0,AllMessageType.Count - 200);
            }
        }

        string rcvString = message.ToString();
        // The history, Chat.AddQitaMsg and the pending queue all receive the line before the
        // closing "[-]" is appended.
        AllRecieveMessage.Add(rcvString);
        AllMessageType.Add(type);
        Chat.AddQitaMsg(type,rcvString);

        RecieveMessage.Add(rcvString);
        messageType.Add(type);

        message.Append("[-]");

        // Horn lines go to the trumpet only when "vipflag" is present, VIP senders getting two
        // ideographic spaces before the colon. They are not displayed here; Update shows the
        // queued row later.
        if (type == 5)
        {
            if (dic.ContainsKey("vipflag"))
            {
                if (dic["vipflag"].ToString() == "1")
                {
                    trumpet.Init("[00FF00][ " + name + " ][-]\u3000\u3000: ", dic["msg"]as string, true);
                }
                else
                {
                    trumpet.Init("[00FF00][ " + name + " ][-]: ", dic["msg"] as string, false);
                }
            }
        }
        else
        {
            // Every other channel shows the head of the queue at once, bypassing the map-ready
            // check in Update.
            AddChatMessage(RecieveMessage[0]);
        }
	}

    /// <summary>
    /// Acts only when the message has a "[url=event:local_tipitm_" link after position 0 and a
    /// "##digits,text##" marker. It takes the text from the last link start up to the last ']', and
    /// the third '_'-separated part supplies the name (up to its first comma) and the quality
    /// (after its last comma). The marker is replaced by that link with a colored name and
    /// "[/url]". Any exception is logged and the input returned.
    /// </summary>
    public static string ItmeFilter(string message)
    {
        if (message != null)
        {
            try
            {
                int link_index = message.LastIndexOf("[url=event:local_tipitm_");
                // A link found at index 0 is treated the same as no link.
                if (link_index <= 0)
                {
                    return message;
                }
                Regex p = new Regex(@"##\d+,\S+##");
                Match m = p.Match(message);
                if (m.Success && link_index > 0)
                {
                    string s = message.Substring(link_index, message.LastIndexOf(']') - link_index);
                    string[] ss = s.Split('_');
                    string showingName = ss[2].Substring(0, ss[2].IndexOf(','));
                    string quality = ss[2].Substring(ss[2].LastIndexOf(',') + 1);
                    int q;
                    if (int.TryParse(quality, out q))
                    {
                        string colorString = buildItemColor(q);
                        showingName = colorString + showingName + "[-]";
                    }

                    // The result is the text before the marker, the link text from link_index on,
                    // the colored name and "[/url]", then the text after the marker.
                    string result = message.Substring(0, m.Index) + message.Substring(link_index) + showingName + "[/url]" + message.Substring(m.Index + m.Value.Length);
                    return result;
                }

            }
            catch (Exception e)
            {
                // Only the stack trace is logged; execution falls through and the original message
                // is returned.
                Debug.Log(e.StackTrace);
            }
        }

        return message;
    }

    /// <summary>
    /// Quality 1 to 5 selects a color tag; any other value, including a failed parse that leaves 0,
    /// gives white.
    /// </summary>
    private static string buildItemColor(int q)
    {
        string colorString = "[ffffff]";
        switch (q)
        {
            case 1:
                colorString = "[00b1ff]";
                break;
            case 2:
                colorString = "[f100ff]";
                break;
            case 3:
                colorString = "[fffa00]";
                break;
            case 4:
                colorString = "[ff8400]";
                break;
            case 5:
                colorString = "[ff0000]";
                break;
        }

        return colorString;
    }

    /// <summary>
    /// Markup is converted when a tip is queued, so labels receive NGUI tags.
    /// </summary>
    void AddTips(MessageTip msgTip)
	{
        msgTip.mMessage = TipStringHander(msgTip.mMessage);
		AddTipMsg.Add(msgTip);
	}
	
	/// <summary>
	/// Removes destroyed labels, then waits if the newest label has not reached y = -17: it sets
	/// TipsMoveing and returns, leaving the tip at AddTipMsg[0]. Otherwise it plays the item sound
	/// for Get tips when off cooldown and creates a label at y = -57. Example: MoveTips lifts that
	/// label 5 per frame, so it reaches -17 after 8 frames, and the next tip can follow.
	/// </summary>
	void InitTips(MessageTip messageTip)
	{
        for (int i = TipLabelArr.Count - 1; i >= 0; i--)
        {
            if (TipLabelArr[(int)i] == null)
            {
                TipLabelArr.RemoveAt(i);
            }
        }
        if (TipLabelArr.Count > 0)
        {
            // Exact float comparison works because positions change only in whole steps of 5 from
            // -57.
            if (TipLabelArr[TipLabelArr.Count - 1].transform.localPosition.y != -17f)
            {
				TipsMoveing = true;
                return;
            }
        }

		// Only Get tips play the sound, and the 5-second cooldown starts again each time.
		if(PlaySound && messageTip.mType == MessageTip.MessageType.Get)
        {
            mGetItemSound.PlaySound(1);
            PlaySound = false;
            SoundInterval = 0;
        }

		GameObject tipsLabel = Instantiate(TipsLabel) as GameObject;

		tipsLabel.transform.parent = TipPanel.transform;
        tipsLabel.transform.localScale = Vector3.one;
        tipsLabel.transform.localPosition = new Vector3(0f, -57f, 0f);
	
		TipsLabel tipsLabelCs = tipsLabel.GetComponent<TipsLabel>();
        tipsLabelCs.msg = this;
        tipsLabelCs.Label.text = messageTip.mMessage;

        // A backlog of more than five waiting tips gives new labels a FadeInSp of 0.006 instead of
        // 0.01.
        if (AddTipMsg.Count > 5)
        {
            tipsLabelCs.FadeInSp = 0.006f;
        }
        else
            tipsLabelCs.FadeInSp = 0.01f;

        TipLabelArr.Add(tipsLabelCs);
        // Both callers pass AddTipMsg[0], so removing index 0 consumes the tip just shown.
        AddTipMsg.RemoveAt(0);

        //超过屏幕的Label直接移除
        if (TipLabelArr.Count > 5)
        {
            // The oldest label is switched to MoveOut and re-initialised, then dropped from the
            // list; this script does not destroy it.
            TipLabelArr[0].mStatus = global::TipsLabel.LabelStat.MoveOut;
            TipLabelArr[0].Init();

            TipLabelArr.RemoveAt(0);
        }
	}
	
    /// <summary>
    /// 检查TipsPanel子类，如果没有，把Panel设为false
    /// </summary>
	public void CheckTipsNum()
	{
        // Debounced: repeated calls within 0.1 seconds collapse into one CheckNum. Invoke works by
        // method name, so renaming CheckNum breaks it.
        CancelInvoke("CheckNum");
        Invoke("CheckNum", 0.1f);
	}

    /// <summary>
    /// 检查TipsPanel子类，如果没有，把Panel设为false
    /// </summary>
    private void CheckNum()
    {
        if (TipPanel.activeSelf == true)
        {
            if (TipPanel.transform.childCount == 0)
            {
                TipPanel.SetActive(false);
            }
        }
    }
	
	private void CheckAddTipMsg()
	{
        // Dividing by timeScale undoes its scaling of deltaTime, so the tip interval is measured
        // in real seconds.
        CheckMsgTime += Time.deltaTime / Time.timeScale;
        if (CheckMsgTime >= CheckMsgSp && AddTipMsg.Count > 0)
		{				
            CheckMsgTime = 0;
            InitTips(AddTipMsg[0]);
            // The next interval is chosen after each label: 0.5 s while more than five tips wait,
            // otherwise 1 s.
            if (AddTipMsg.Count > 5)
            {
                CheckMsgSp = 0.5f;
            }
            else
                CheckMsgSp = 1f;
		}
	}
	
	/// <summary>
	/// Drops destroyed labels and lifts the rest by 5, resetting their WaitTime. When the newest
	/// reaches y = -17, movement stops and the next waiting tip, if any, is created at once.
	/// </summary>
	private void MoveTips()
	{
		if(TipLabelArr.Count > 0)
        {
			for(int i = TipLabelArr.Count - 1;i >= 0;i --)
			{
                if (TipLabelArr[(int)i] == null)
                {
                    TipLabelArr.RemoveAt(i);
                }
				else
                {
                    TipLabelArr[(int)i].transform.localPosition = new Vector3(TipLabelArr[(int)i].transform.localPosition.x, TipLabelArr[(int)i].transform.localPosition.y + 5, TipLabelArr[(int)i].transform.localPosition.z);
					TipLabelArr[(int)i].WaitTime = 0;
				}
			}
			if(TipLabelArr.Count > 0)
			{
                if (TipLabelArr[TipLabelArr.Count - 1].transform.localPosition.y == -17f)
				{
					TipsMoveing = false;
					if(AddTipMsg.Count > 0)
						InitTips(AddTipMsg[0]);
				}
			}
		}
	}
	
	private void moveOver(TipsLabel li)
	{
	}
	
	private void moveOver2(TipsLabel li)
	{
	}
	
	public void Showaa(object msg)//MessageIsShowPaoShang
	{
	}
	
	/// <summary>
	/// Expects four int keys. Only the first non-zero change, checked in the order gm, gmb, vc,
	/// vcb, makes a tip; losses print the negative value as is, for example "-50". The tip is
	/// queued only if a message was set.
	/// </summary>
	public void GetMoneyMessage(object msg)
	{
		Dictionary<object,object> dic = (Dictionary<object,object>)msg;
		int gmchange =(int)dic["gm_change"];
		int vcchange =(int)dic["vc_change"];
		int gmbchange =(int)dic["gmb_change"];
		int vcbchange =(int)dic["vcb_change"];

        MessageTip tip = new MessageTip();
		if(gmchange > 0)
        {
			tip.mMessage = "获得金币" + gmchange.ToString();
            tip.mType = MessageTip.MessageType.Get;
        }
		else if(gmchange < 0)
        {
			tip.mMessage = "失去金币" + gmchange.ToString();
            tip.mType = MessageTip.MessageType.Lose;
        }
        else if (gmbchange > 0)
        {
            tip.mMessage = "获得绑定金币" + gmbchange.ToString();
            tip.mType = MessageTip.MessageType.Get;
        }
        else if (gmbchange < 0)
        {
            tip.mMessage = "失去绑定金币" + gmbchange.ToString();
            tip.mType = MessageTip.MessageType.Lose;
        }
        else if (vcchange > 0)
        {
            tip.mMessage = "获得元宝" + vcchange.ToString();
            tip.mType = MessageTip.MessageType.Get;
        }
        else if (vcchange < 0)
        {
            tip.mMessage = "失去元宝" + vcchange.ToString();
            tip.mType = MessageTip.MessageType.Lose;
        }
        else if (vcbchange > 0)
        {
            tip.mMessage = "获得绑定元宝" + vcbchange.ToString();
            tip.mType = MessageTip.MessageType.Get;
        }
        else if (vcbchange < 0)
        {
            tip.mMessage = "失去绑定元宝" + vcbchange.ToString();
            tip.mType = MessageTip.MessageType.Lose;
        }
        if (!string.IsNullOrEmpty(tip.mMessage))
        {
            tipMess.Add(tip);
        }
	}
	
	/// <summary>
	/// Only positive gains are applied, and only once the map is ready.
	/// </summary>
	public void RecieveEXPMessage(object msg)
	{
		//获取主角经验
		Dictionary<object,object> dic = (Dictionary<object,object>)msg;
        int addEXPCount = (int)dic["ExperienceChangeValue"];
        int multiple = (int)dic["Multiple"];

        // Integer division truncates: a Multiple of 2500 becomes 2 and 999 becomes 0.
        multiple = multiple / 1000;

        if (DisplayMap.mTarget != null && DisplayMap.mGround != null && addEXPCount > 0)
        {
            if(DisplayMap.mGround.initflag == 2)
                DisplayMap.mTarget.Add_Exp(addEXPCount,multiple);
        }
	}

    /// <summary>
    /// Only skills reported with skill_isactive 0, received once the map is ready, are queued for
    /// Update to show.
    /// </summary>
    public void GetSkillActive(object msg)
    {
        Dictionary<object, object> dic = (Dictionary<object, object>)msg;
        int i = (int)dic["skill_type"];
        int active = (int)dic["skill_isactive"];

        if (active == 0 && DisplayMap.mGround != null)
        {
            if (DisplayMap.mGround.initflag == 2)
            {
                SkillTips.Add(i);
            }
        }
    }

    /// <summary>
    /// While set, each GetEquipMessage call is skipped and schedules SetCancelTrans, by name, to
    /// clear the flag 0.5 s later.
    /// </summary>
    public static bool isCancelTrans = false;
    void SetCancelTrans()
    {
        isCancelTrans = false;
    }

    /// <summary>
    /// Three names map to fixed texts; any other name still queues a Get tip, with no message
    /// assigned here.
    /// </summary>
    public void GetNewFunctionItemMessage(string name)
    {
        MessageTip tip = new MessageTip();
        tip.mType = MessageTip.MessageType.Get;

        switch (name)
        {
            case "翅膀":
                tip.mMessage = "获得破魔之翼";
                break;
            case "勋章":
                tip.mMessage = "获得一级荣誉勋章";
                break;
            case "坐骑":
                tip.mMessage = "获得军马";
                break;
        }
        tipMess.Add(tip);
    }
	
	/// <summary>
	/// Expects a Dictionary&lt;string,int&gt; with "position" and "show_flags", the gained count.
	/// Every item at that position is resolved through EquipUtil.GetDesp, which receives
	/// ShowEquipCanEquipTips as its callback with the item and the event.
	/// </summary>
	public void GetEquipMessage(object msg)
	{
        if (isCancelTrans == true)
        {
            this.Invoke("SetCancelTrans", 0.5f);
        }
        else
        {
		Dictionary<string,int> dic = (Dictionary<string,int>)msg;

            int position = dic["position"];
            int itemCount = dic["show_flags"];

            // Locks the item table and then the description table; ShowChangItemTip and
            // GetLevelInCharacter take them in the same order, and keeping one order avoids
            // deadlock.
            lock (Global.mInterClient.mMainCharacter.mItems)
            {
                lock (Global.mInterClient.mItemDesp2)
                {
                    foreach (object de in Global.mInterClient.mMainCharacter.mItems.Values)
                    {
                        InterItem it = (InterItem)de;

                        // A count of 0 produces nothing.
                        if (it.mPosition == position && itemCount >= 1)
                        {
                if (!Global.mInterClient.mItemDesp2.ContainsKey(it.mTypeID))
                {
                    Debug.Log(it.mTypeID);
                }
                ItemChangeParam p;
                p = new ItemChangeParam();
                p.it = it;
                p.imsg = dic;
                EquipUtil.GetDesp(it.mTypeID, ShowEquipCanEquipTips, p);
            }
        }
					}
				}
			}
		}

    /// <summary>
    /// Always queues a "gained" tip, adding "x"+count when the count exceeds 1: a show_flags of 3
    /// gives the name followed by "x3". Wearable items the character can use by level and job,
    /// lying in bag positions 0 to 49 with durability above 0, are recorded in ItemList and trigger
    /// a comparison.
    /// </summary>
    void ShowEquipCanEquipTips(InterItemDef itemDef,object param)
    {
                ItemChangeParam p = (ItemChangeParam)param;
                InterItem it = p.it;
		//检测是属于那个类型的道具，出现不同的对话框
                MessageTip tip = new MessageTip();
                tip.mType = MessageTip.MessageType.Get;
                int itemCount = p.imsg["show_flags"];
                if (itemCount > 1)
                {
                    tip.mMessage = "获得" + Global.mInterClient.mItemDesp2[it.mTypeID].mName + "x" + itemCount.ToString();
                }
                else
                    tip.mMessage = "获得" + Global.mInterClient.mItemDesp2[it.mTypeID].mName;
                tipMess.Add(tip);

        // The category is typeID/10000 in integer division; for example 120005 gives 12.
        if (InterItemDef.IsEquipment(it.mTypeID) || 
                InterItemDef.IsWingEquip(it.mTypeID) ||
                (it.mTypeID / 10000) == 12 || InterItemDef.IsfashionCloth(it.mTypeID) || InterItemDef.IsfashionWeapon(it.mTypeID))
                    {
                    if(EquipUtil.IsEnoughLevelToEquip(Global.mInterClient.mItemDesp2[it.mTypeID]) == true)
                    {
                        // mNeedType 0 accepts any job.
                        if(Global.mInterClient.mItemDesp2[it.mTypeID].mNeedType == Global.mInterClient.mMainCharacter.mJob || Global.mInterClient.mItemDesp2[it.mTypeID].mNeedType == 0)
                        {
                            if (it.mPosition >= 0 && it.mPosition < 50 && it.mDuration > 0)
                            {
                                if (InterItemDef.IsCloth(it.mTypeID) || InterItemDef.IsfashionCloth(it.mTypeID))//，衣服按照性别进行检测
                                {
                                    // Clothing is split by resource id: for gender value 200 the
                                    // id must be from 1 to 999, otherwise it must be above 1000.
                                    // An id of exactly 1000 never qualifies.
                                    if (Global.mInterClient.mMainCharacter.mGender == 200)
                                    {
                                        if (Global.mInterClient.mItemDesp2[it.mTypeID].mResourceID != 0 && Global.mInterClient.mItemDesp2[it.mTypeID].mResourceID < 1000)
                                        {
                                            if (!ItemList.ContainsKey(it.mPosition))
                                            {
                                                ItemList.Add(it.mPosition, it.mTypeID);
                                            }
                                            else
                                            {
                                                ItemList[it.mPosition] = it.mTypeID;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (Global.mInterClient.mItemDesp2[it.mTypeID].mResourceID > 1000)
                                        {
                                            if (!ItemList.ContainsKey(it.mPosition))
                                            {
                                                ItemList.Add(it.mPosition, it.mTypeID);
                                            }
                                            else
                                            {
                                                ItemList[it.mPosition] = it.mTypeID;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (!ItemList.ContainsKey(it.mPosition))
                                    {
                                        ItemList.Add(it.mPosition, it.mTypeID);
                                    }
                                    else
                                    {
                                        ItemList[it.mPosition] = it.mTypeID;
                                    }
                                }

                                // Duplicate positions overwrite the earlier type id, and the
                                // comparison starts only if none is pending.
                                ShowItemChangePanel();
                            }
                        }
                    }						
                }
				}
				
	/// <summary>
	/// Looks for an item in the given equipped slot, passed as a negative position. If one is
	/// found, EquipPower takes its combat value; if not, EquipPower is left as it was and
	/// isNoneEquip is set, and since callers OR their comparison with isNoneEquip, the empty slot
	/// counts as an upgrade.
	/// </summary>
	public void GetLevelInCharacter(int position)
    {
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            foreach (object de in Global.mInterClient.mMainCharacter.mItems.Values)
            {
                InterItem it = (InterItem)de;
				
                if (it.mPosition == position)//身上已有装备
                {
                    lock (Global.mInterClient.mItemDesp2)
                    {
                        // The description lock re-enters freely when this is called from
                        // ShowChangItemTip, which already holds it; C# monitors are reentrant.
                        EquipPower = Global.mInterClient.mItemDesp2[it.mTypeID].mComatEffectiveness;
                    }
					return;
                }
            }
        }
		
		isNoneEquip = true;//出现tips
    }
    
	/// <summary>
	/// After 0.1 s, finds the usable bag item at Pos and compares it with the matching equipped
	/// slot chosen by type. If it is stronger or the slot is empty, MessageShowChangePanel is sent
	/// and isChangItem stays set. Otherwise the position is dropped, isChangItem is released, and
	/// the next entry in ItemList is tried.
	/// </summary>
	IEnumerator ShowChangItemTip(int Pos)
	{
		yield return new WaitForSeconds(0.1f);

        lock (Global.mInterClient.mMainCharacter.mItems)
	    {
		    lock (Global.mInterClient.mItemDesp2)
		    {
				bool find = false;
				foreach(object de in Global.mInterClient.mMainCharacter.mItems.Values)
				{
					InterItem it = (InterItem)de;
					
					// Only bag positions 0 to 49 with durability above 0 take part.
					if(it.mPosition < 0 || it.mPosition >= 50) continue;//背包才显示
                    if (it.mDuration <= 0)
                        continue;

					if(Pos == it.mPosition)
					{
                        if (InterItemDef.IsWingEquip(it.mTypeID))
                        {
                            GetLevelInCharacter(-62);//翅膀
                            if (Global.mInterClient.mItemDesp2[it.mTypeID].mComatEffectiveness > EquipPower || isNoneEquip == true)
                            {
                                isNoneEquip = false;
                                ChangItemTips.ChangeItemTipMsg msg = new ChangItemTips.ChangeItemTipMsg();
                                msg.pos = Pos;
                                msg.typeID = it.mTypeID;
                                AFEngine.MsgDispatch.SendMsg((int)MsgFlag.MessageShowChangePanel, msg, false);
                                find = true;
                            }
                        }
                        else if (InterItemDef.IsfashionWeapon(it.mTypeID))
                        {
                            GetLevelInCharacter(-84);//时装武器
                            if (Global.mInterClient.mItemDesp2[it.mTypeID].mComatEffectiveness > EquipPower || isNoneEquip == true)
                            {
                                isNoneEquip = false;
                                ChangItemTips.ChangeItemTipMsg msg = new ChangItemTips.ChangeItemTipMsg();
                                msg.pos = Pos;
                                msg.typeID = it.mTypeID;
                                AFEngine.MsgDispatch.SendMsg((int)MsgFlag.MessageShowChangePanel, msg, false);
                                find = true;
                            }
                        }
                        else if (InterItemDef.IsfashionCloth(it.mTypeID))
                        {
                            GetLevelInCharacter(-86);//时装衣服
                            if (Global.mInterClient.mItemDesp2[it.mTypeID].mComatEffectiveness > EquipPower || isNoneEquip == true)
                            {
                                isNoneEquip = false;
                                ChangItemTips.ChangeItemTipMsg msg = new ChangItemTips.ChangeItemTipMsg();
                                msg.pos = Pos;
                                msg.typeID = it.mTypeID;
                                AFEngine.MsgDispatch.SendMsg((int)MsgFlag.MessageShowChangePanel, msg, false);
                                find = true;
                            }
                        }
                        else
                        {
                        // Example: type 50123 gives 50123/10000 = 5, so slots -10 and then -11 are
                        // tried. Categories 5 and 6 test a second slot only when the first did not
                        // qualify.
                        switch(it.mTypeID/10000)
                        {
                            case 2://武器
                                GetLevelInCharacter(-4);
                                if (Global.mInterClient.mItemDesp2[it.mTypeID].mComatEffectiveness > EquipPower || isNoneEquip == true)
                                {
                                    find = true;
                                    isNoneEquip = false;
                                    ChangItemTips.ChangeItemTipMsg msg = new ChangItemTips.ChangeItemTipMsg();
                                    msg.pos = Pos;
                                    msg.typeID = it.mTypeID;
                                    AFEngine.MsgDispatch.SendMsg((int)MsgFlag.MessageShowChangePanel, msg, false);
                                }
                                break;
                            case 3:
                                    GetLevelInCharacter(-6);//项链
                                    if (Global.mInterClient.mItemDesp2[it.mTypeID].mComatEffectiveness > EquipPower || isNoneEquip == true)
                                    {
                                        find = true;
                                        isNoneEquip = false;
                                        ChangItemTips.ChangeItemTipMsg msg = new ChangItemTips.ChangeItemTipMsg();
                                        msg.pos = Pos;
                                        msg.typeID = it.mTypeID;
                                        AFEngine.MsgDispatch.SendMsg((int)MsgFlag.MessageShowChangePanel, msg, false);
                                    }

                                break;
                            case 4:
                                    GetLevelInCharacter(-8);//戒指
                                    if (Global.mInterClient.mItemDesp2[it.mTypeID].mComatEffectiveness > EquipPower || isNoneEquip == true)
                                    {
                                        find = true;
                                        isNoneEquip = false;
                                        ChangItemTips.ChangeItemTipMsg msg = new ChangItemTips.ChangeItemTipMsg();
                                        msg.pos = Pos;
                                        msg.typeID = it.mTypeID;
                                        AFEngine.MsgDispatch.SendMsg((int)MsgFlag.MessageShowChangePanel, msg, false);
                                    }

                                break;
                            case 5:
                                GetLevelInCharacter(-10);//手套
                                if (Global.mInterClient.mItemDesp2[it.mTypeID].mComatEffectiveness > EquipPower || isNoneEquip == true)
                                {
                                    find = true;
                                    isNoneEquip = false;
                                    ChangItemTips.ChangeItemTipMsg msg = new ChangItemTips.ChangeItemTipMsg();
                                    msg.pos = Pos;
                                    msg.typeID = it.mTypeID;
                                    AFEngine.MsgDispatch.SendMsg((int)MsgFlag.MessageShowChangePanel, msg, false);
                                }
                                if(find == false)
                                {
                                    GetLevelInCharacter(-11);
                                    if (Global.mInterClient.mItemDesp2[it.mTypeID].mComatEffectiveness > EquipPower || isNoneEquip == true)
                                    {
                                        find = true;
                                        isNoneEquip = false;
                                        ChangItemTips.ChangeItemTipMsg msg = new ChangItemTips.ChangeItemTipMsg();
                                        msg.pos = Pos;
                                        msg.typeID = it.mTypeID;
                                        AFEngine.MsgDispatch.SendMsg((int)MsgFlag.MessageShowChangePanel, msg, false);
                                    }
                                }

                                break;
                            case 6:
                                GetLevelInCharacter(-12);//鞋子
                                if (Global.mInterClient.mItemDesp2[it.mTypeID].mComatEffectiveness > EquipPower || isNoneEquip == true)
                                {
                                    find = true;
                                    isNoneEquip = false;
                                    ChangItemTips.ChangeItemTipMsg msg = new ChangItemTips.ChangeItemTipMsg();
                                    msg.pos = Pos;
                                    msg.typeID = it.mTypeID;
                                    AFEngine.MsgDispatch.SendMsg((int)MsgFlag.MessageShowChangePanel, msg, false);
                                }
                                if (find == false)
                                {
                                    GetLevelInCharacter(-13);
                                    if (Global.mInterClient.mItemDesp2[it.mTypeID].mComatEffectiveness > EquipPower || isNoneEquip == true)
                                    {
                                        find = true;
                                        isNoneEquip = false;
                                        ChangItemTips.ChangeItemTipMsg msg = new ChangItemTips.ChangeItemTipMsg();
                                        msg.pos = Pos;
                                        msg.typeID = it.mTypeID;
                                        AFEngine.MsgDispatch.SendMsg((int)MsgFlag.MessageShowChangePanel, msg, false);
                                    }
                                }

                                break;
                            case 7:
                                GetLevelInCharacter(-14);//披风
                                if (Global.mInterClient.mItemDesp2[it.mTypeID].mComatEffectiveness > EquipPower || isNoneEquip == true)
                                {
                                    find = true;
                                    isNoneEquip = false;
                                    ChangItemTips.ChangeItemTipMsg msg = new ChangItemTips.ChangeItemTipMsg();
                                    msg.pos = Pos;
                                    msg.typeID = it.mTypeID;
                                    AFEngine.MsgDispatch.SendMsg((int)MsgFlag.MessageShowChangePanel, msg, false);
                                }
                                break;
                            case 8:
                                GetLevelInCharacter(-16);//帽子
                                if (Global.mInterClient.mItemDesp2[it.mTypeID].mComatEffectiveness > EquipPower || isNoneEquip == true)
                                {
                                    find = true;
                                    isNoneEquip = false;
                                    ChangItemTips.ChangeItemTipMsg msg = new ChangItemTips.ChangeItemTipMsg();
                                    msg.pos = Pos;
                                    msg.typeID = it.mTypeID;
                                    AFEngine.MsgDispatch.SendMsg((int)MsgFlag.MessageShowChangePanel, msg, false);
                                }
                                break;
                            case 9:
                                GetLevelInCharacter(-18);//手镯
                                if (Global.mInterClient.mItemDesp2[it.mTypeID].mComatEffectiveness > EquipPower || isNoneEquip == true)
                                {
                                    find = true;
                                    isNoneEquip = false;
                                    ChangItemTips.ChangeItemTipMsg msg = new ChangItemTips.ChangeItemTipMsg();
                                    msg.pos = Pos;
                                    msg.typeID = it.mTypeID;
                                    AFEngine.MsgDispatch.SendMsg((int)MsgFlag.MessageShowChangePanel, msg, false);
                                }
                                break;
                            case 10:
                                GetLevelInCharacter(-20);//勋章
                                if (Global.mInterClient.mItemDesp2[it.mTypeID].mComatEffectiveness > EquipPower || isNoneEquip == true)
                                {
                                    find = true;
                                    isNoneEquip = false;
                                    ChangItemTips.ChangeItemTipMsg msg = new ChangItemTips.ChangeItemTipMsg();
                                    msg.pos = Pos;
                                    msg.typeID = it.mTypeID;
                                    AFEngine.MsgDispatch.SendMsg((int)MsgFlag.MessageShowChangePanel, msg, false);
                                }
                                break;
                            case 11:
                                GetLevelInCharacter(-22);//坐骑
                                if (Global.mInterClient.mItemDesp2[it.mTypeID].mComatEffectiveness > EquipPower || isNoneEquip == true)
                                {
                                    find = true;
                                    isNoneEquip = false;
                                    ChangItemTips.ChangeItemTipMsg msg = new ChangItemTips.ChangeItemTipMsg();
                                    msg.pos = Pos;
                                    msg.typeID = it.mTypeID;
                                    AFEngine.MsgDispatch.SendMsg((int)MsgFlag.MessageShowChangePanel, msg, false);
                                }
                                break;
                            case 12:
                                // Category 12 is skipped when the hook option at HOOK_JINENG is 1.
                                bool needtip = true;
                                if (xdata != null)
                                {
                                    HookController hook = xdata.GetComponent<HookController>();
                                    if (hook != null)
                                    {
                                        if (hook.mHookSelectedList[(int)HookController.HOOKSELECTED.HOOK_JINENG] == 1)
                                        {
                                            needtip = false;
                                        }
                                    }
                                }

                                if (needtip)
                                {
                                    GetLevelInCharacter(-24);//技能书
                                    // This category is prompted only when its slot is empty;
                                    // combat value is not compared.
                                    if (isNoneEquip == true)
                                    {
                                        find = true;
                                        isNoneEquip = false;
                                        ChangItemTips.ChangeItemTipMsg msg = new ChangItemTips.ChangeItemTipMsg();
                                        msg.pos = Pos;
                                        msg.typeID = it.mTypeID;
                                        AFEngine.MsgDispatch.SendMsg((int)MsgFlag.MessageShowChangePanel, msg, false);
                                    }
                                }

                                break;
                        }
                        }
				
				// Only the first item found at Pos is examined.
				break;
					}
				}
				
				// Chains to the next entry; each failed position is removed, so the chain ends
				// once ItemList is empty.
				if(find == false)
				{
					isChangItem = false;
					
					if(ItemList.ContainsKey(Pos))
					    ItemList.Remove(Pos);

				    ShowItemChangePanel();
				}
		    }
	    }
	}

    /// <summary>
    /// Button handlers are found by name through the UIButtonMessage targets set in ClickName, so
    /// their names must match the prefab's function names.
    /// </summary>
    void ckzb_Click()
    {
        CloseButtonPanel();
    }

    /// <summary>
    /// Sends the clicked name to request that player's details, then closes the menu.
    /// </summary>
    void jwhy_Click()
    {
        AFEngine.MsgDispatch.SendMsg((int)MsgFlag.MessageRequestCharacterDetails, NameStr, false);  //点击玩家名称，弹出选项框:加为好友
        CloseButtonPanel();
    }

    void siliao_Click()
    {
        CloseButtonPanel();
    }

    /// <summary>
    /// Targeting oneself shows an alert and returns, leaving the menu open; any other name is sent
    /// with the team request and the menu closes.
    /// </summary>
    void yqzd_Click()
    {
        if (NameStr == (Global.mInterClient.mMainCharacter as InterGhost).mName)
        {
            Global.Alert("不能邀请自己组队！");//Can't invite yourself join team
            return;
        }
        AFEngine.MsgDispatch.SendMsg((int)MsgFlag.MESSAGE_ADD_TEAM, NameStr, false);//点击玩家名称，弹出选项框
        CloseButtonPanel();
    }
	
	/// <summary>
	/// Opens the "afmenu" window, passing a FullShieldWindowMsg with title "聊天".
	/// </summary>
	public void ChatClick()
	{
        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("聊天", null, null), null); //Chat 
    }

    /// <summary>
    /// Empties histories, queues, pending comparisons, live tip labels and activity state. Existing
    /// chat rows and isChangItem are left alone; ClearItemPoition releases isChangItem.
    /// </summary>
    public void Clear()
    {
        AllRecieveMessage.Clear();
        AllMessageType.Clear();

        RecieveMessage.Clear();
        messageType.Clear();

        ItemList.Clear();

        ClearTipsLabel();//clear on repliced server

        tipMess.Clear();
        activityMess.Clear();
        isShowingActTip = false;
        activityMess.Clear();
    }

    /// <summary>
    /// Each label is removed from the list before its GameObject is destroyed, walking backwards so
    /// indices stay valid.
    /// </summary>
    void ClearTipsLabel()
    {
        for (int i = TipLabelArr.Count - 1; i >= 0; i--)
        {
            TipsLabel li = TipLabelArr[i];
            TipLabelArr.RemoveAt(i);
            if (li != null)
            {
                Destroy(li.gameObject); //destory all msg for replace server
            }
        }
    }

    /// <summary>
    /// Clearing isChangItem as well lets the next ShowItemChangePanel call start a comparison.
    /// </summary>
    public void ClearItemPoition()
    {
        ItemList.Clear();
        isChangItem = false;
    }

    void ButtonSound()
    {
        Global.OpenCloseSound();
    }

    /// <summary>
    /// Records where the clicked chat row sits, so a following ClickName can place the menu there,
    /// and passes a non-null link to xdata.
    /// </summary>
    public void HadleLink(string link, ChatText sender)
    {
        ShowItemPos = sender.transform.position;
        if (link != null && xdata != null)
        {
            xdata.GotoTheTarget(link);
        }
    }

    /// <summary>
    /// Null before Start runs, or when the resource is missing, because Resources.Load with the
    /// "as" cast yields null.
    /// </summary>
    public UIAtlas GetFaceAtlas()
    {
        return faceAtlas;
    }

    /// <summary>
    /// 服务器返回的消息已经做了链接处理
    /// </summary>
    private string BuildPlayerName(string mess)
    {
        // Replaces each "[name]X[/name]" pair with a green name link, one pair per recursive call,
        // until none is left. Example: "a[name]Hero[/name]b" becomes
        // "a[url=event:local_name_Hero][00FF00][Hero][-][/url]b".
        int index = mess.IndexOf("[name]");
        if (index < 0)
        {
            return mess;
        }
        int index1 = mess.IndexOf("[/name]");
        // A missing "[/name]" gives -1, and a closing tag placed before the opening tag also stops
        // the recursion with the text unchanged.
        if (index1 < index)
        {
            return mess;
        }
        string name = mess.Substring(index + 6, index1 - index - 6);
        // 6 and 7 are the lengths of "[name]" and "[/name]".
        mess = mess.Substring(0, index) + "[url=event:local_name_" + name + "][00FF00][" + name + "][-][/url]" + mess.Substring(index1+7);
        return BuildPlayerName(mess);
    }

    /// <summary>
    /// Carries the item and the original event dictionary through EquipUtil.GetDesp's object
    /// parameter to ShowEquipCanEquipTips; as a struct it is boxed on the way.
    /// </summary>
    public struct ItemChangeParam
    {
        public InterItem it;
        public Dictionary<string,int> imsg;
    }
}
