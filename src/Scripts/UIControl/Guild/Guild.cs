/*
 * Drives a guild window with four tabs (own guild, member list, application list, guild list) and
 * a guild-creation dialog. ShowStat holds the current tab, and each tab click goes through the
 * same steps. The click checks membership, then ClosePanel destroys the old tab's panel, ShowStat
 * is set, and ChangeTopBg builds the new panel from a prefab and sends a server request. Server
 * replies come back through MsgDispatch listeners that refresh whichever panel objects exist,
 * while DUQUZHONG spins in FixedUpdate as long as it is active. Join, leave, creation and
 * auto-approval toggling are sent through Global.mInterClient, and the alerts appear immediately.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using InterMsg;

public class Guild : CustomBehavior
{
	public GameObject yijingshenqing;
	public GameObject chuangjiangonghui;
	public GameObject zidongpizhun;
	
	
	/// <summary>
	/// Current tab index, matching MYGUILD through GUILDLIST. Starting at 3 means Start builds the
	/// guild list panel, so a first GuildList_Click returns early.
	/// </summary>
	private int ShowStat = 3;

	/// <summary>
	/// Hides the bottom bar because this tab has no search row. ClosePanel must run while ShowStat
	/// still holds the old tab, since it destroys by that value; ChangeTopBg then builds for the
	/// new value.
	/// </summary>
	public void MyGuild_Click()
	{
		if (GuildUtil.IsInReqGuild())
		{
			Global.Alert("您还未加入任何公会");
			return;
		}
		
		if (ShowStat == 0)
			return;
		if (string.IsNullOrEmpty(Global.mInterClient.mMainCharacter.mGuildName))
		{
			Global.Alert("您还未加入任何公会");
			return;
		}
		HideButtomBG();
		ClosePanel();
		CancelCreatGuild();
		ShowStat = 0;
		ChangeTopBg();
		DUQUZHONG.SetActive(true);
	}
	/// <summary>
	/// The bottom bar is shown before any check, so it stays visible even when the click is
	/// rejected. A guild title below 200 is refused and reopens the menu window on the own-guild
	/// entry instead.
	/// </summary>
	public void ReqList_Click()
	{
		ShowBottomBG();
		if (GuildUtil.IsInReqGuild())
		{
			Global.Alert("您还未加入任何公会");
			return;
		}
		
		if (ShowStat == 2)
			return;
		if (string.IsNullOrEmpty(Global.mInterClient.mMainCharacter.mGuildName))
		{
			Global.Alert("您还未加入任何公会");
			return;
		}
		
		if (Global.mInterClient.mMainCharacter.mGuildTitle < 200)
		{
			Global.Alert("权限不够,无法查看此项");
			AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("我的公会", null, null), null);
			return;
		}

		
		ClosePanel();
		CancelCreatGuild();
		ShowStat = 2;
		ChangeTopBg();
		DUQUZHONG.SetActive(true);
	}

	/// <summary>
	/// Same steps as ReqList_Click without the title check.
	/// </summary>
	public void MemberList_Click()
	{
		ShowBottomBG();
		if (GuildUtil.IsInReqGuild())
		{
			Global.Alert("您还未加入任何公会");
			return;
		}
		
		if (ShowStat == 1)
			return;
		if (string.IsNullOrEmpty(Global.mInterClient.mMainCharacter.mGuildName))
		{
			Global.Alert("您还未加入任何公会");
			return;
		}
		ClosePanel();
		CancelCreatGuild();
		ShowStat = 1;
		ChangeTopBg();
		DUQUZHONG.SetActive(true);
	}
	
	/// <summary>
	/// Invoke calls MemberList_Click by its string name after sec seconds, so renaming that method
	/// breaks this without a compile error.
	/// </summary>
	public void DelayMemberList_Click(float sec)
	{
		Invoke("MemberList_Click",sec);
	}
	
	/// <summary>
	/// No membership check, because any character may browse the guild list.
	/// </summary>
	public void GuildList_Click()
	{
		ShowBottomBG();
		if (ShowStat == 3)
			return;

		ClosePanel();
		CancelCreatGuild();
		ShowStat = 3;
		ChangeTopBg();
		DUQUZHONG.SetActive(true);
	}

	/// <summary>
	/// The alert is shown right away; there is no wait for a server reply.
	/// </summary>
	public void Unapply(string guildName)
	{
		Global.mInterClient.UnapplyGuild(guildName);
		Global.Alert("申请已取消");
	}

	/// <summary>
	/// Rejects characters below level 12 unless reborn, and characters already in a guild.
	/// Otherwise it looks up the guild by exact name in the cached mGuildList and sends a join
	/// request. A name that is not cached sends nothing and shows no alert.
	/// </summary>
	public void CheckReq(string name)
	{
		string tmp = string.Empty;
		Regex reg = new Regex(@"【(.*?)区】");
        Match mat = reg.Match(tmp);

		if (Global.mInterClient.mMainCharacter.mLevel < 12 && Global.mInterClient.mMainCharacter.mRebornLevel == 0)
		{
			Global.Alert("11级以上才能申请加入行会");
			return;
		}
		if (!string.IsNullOrEmpty(Global.mInterClient.mMainCharacter.mGuildName))
        {
			Global.Alert("请先退出公会后再申请加入其它公会");
			return;
		}

		Dictionary<string, InterGuild> guildList = Global.mInterClient.mGuildList;
		foreach (InterGuild tmpGuild in guildList.Values)
		{
			if (!tmpGuild.mName.Equals(name))
				continue;
			Global.mInterClient.JoinGuild(name, 0);
			Global.Alert("申请已发送");
			// guild_set 0 only sends the request, while 1 also starts polling so the own-guild tab
			// opens once membership shows up.
			if (tmpGuild.guild_set == 0)
				break;
			if (tmpGuild.guild_set  == 1)
				StartCoroutine("CheckisInGuild");
			break;
		}
	}
	/// <summary>
	/// Checks every 0.1 seconds, restarting itself through StartCoroutine by name until mGuildName
	/// is non-empty, then switches to the own-guild tab.
	/// </summary>
	IEnumerator CheckisInGuild()
	{
		yield return new WaitForSeconds(0.1f);
		if (!string.IsNullOrEmpty(Global.mInterClient.mMainCharacter.mGuildName))
		{
			MyGuild_Click();
		}
		else
			StartCoroutine("CheckisInGuild");
	}

	public GameObject ReqJoinPanel;
	public UILabel ReqGuildName;
	/// <summary>
	/// Uses the same level gate as CheckReq, then opens ReqJoinPanel. The panel lists each name in
	/// applyGuildNameList inside an NGUI color tag, followed by the character's guild name.
	/// </summary>
	public void ReqCheck()
	{
		if (Global.mInterClient.mMainCharacter.mLevel < 12 && Global.mInterClient.mMainCharacter.mRebornLevel == 0)
		{
			Global.Alert("11级以上才能申请加入行会");
			return;
		}
		List<string> reqList = Global.mInterClient.applyGuildNameList;
		if (reqList.Count == 0)
		{
			Global.Alert("你未申请加入任何公会");
			return;
		}
		ReqJoinPanel.SetActive(true);

		string mGName = Global.mInterClient.mMainCharacter.mGuildName;
		Regex reg = new Regex(@"【(.*?)区】");
		Match mat = reg.Match(mGName);
		// When nothing matches, mat.Value is empty and the name is kept, so "【3区】Foo" becomes
		// "Foo" while "Foo" stays unchanged.
		if (mat != null && !string.IsNullOrEmpty(mat.Value))
			mGName = mGName.Replace(mat.Value, string.Empty);
		
		StringBuilder sb = new StringBuilder("你当前申请的公会有[61ADFF]");
		foreach (string name in reqList)
		{
			sb.Append(name+" ");
		}
		sb.Append(mGName);
		sb.Append("[-]");
		ReqGuildName.text = sb.ToString();
	}
	/// <summary>
	/// Only closes the panel and leaves the applications untouched.
	/// </summary>
	public void queding()
	{
		PlaySound();
		ReqJoinPanel.SetActive(false);
	}
	/// <summary>
	/// A character with a guild name that GuildUtil no longer reports as applying gets an alert and
	/// stays a member; any other case sends LeaveGuild. The panel closes in both cases.
	/// </summary>
	public void quxiao()
	{
		PlaySound();
		
		if (hasGuild() && !GuildUtil.IsInReqGuild())
		{
			Global.Alert("您已加入此公会");
		}
		else
		Global.mInterClient.LeaveGuild();
		
		ReqJoinPanel.SetActive(false);
	}

	/// <summary>
	/// Stops on a pending application, on an already open dialog, or on an existing guild.
	/// Otherwise it instantiates the 5_creatguild prefab under MyPanel and passes this gameObject
	/// to its init. DUQUZHONG is hidden because no request is pending yet.
	/// </summary>
	public void CreatGuild_Click()
	{
		if (GuildUtil.IsInReqGuild())
		{
			Global.Alert("您已申请加入其它公会,无法创建");
			return;
		}
		
		if (CreatGuild != null)
			return;
		if (!string.IsNullOrEmpty(Global.mInterClient.mMainCharacter.mGuildName))
		{
			Global.Alert("请先退出公会再创建");
			return;
		}
		if (CreatGuild == null)
		{
			GameObject prefab = Resources.Load("GameController/Prefab/Guild/5_creatguild", typeof(GameObject)) as GameObject;
			CreatGuild = Instantiate(prefab) as GameObject;
			CreatGuild.transform.parent = MyPanel.transform;
			CreatGuild.transform.localScale = Vector3.one;
			CreatGuild.transform.localPosition = new Vector3(0f, 0f, -5f);

			CreatGuild creatGuild = CreatGuild.GetComponent<CreatGuild>();
			creatGuild.init(gameObject);
			DUQUZHONG.SetActive(false);
		}
	}

	/// <summary>
	/// Expects list[0] as the name and list[1] as the announcement, and ignores any list with fewer
	/// than two entries. A non-empty name gets the area prefix: area 3 with "Foo" sends "【3区】Foo",
	/// which is the prefix ReqCheck strips. After one second, isinguild picks the tab.
	/// </summary>
	void CompleteCreat(List<string> list)
	{
		if (list.Count < 2)
			return;

		string name = list[0];
		string announce = list[1];
		CancelCreatGuild();
		if (!string.IsNullOrEmpty(name))
			name = "【" + DisplayMap.mGameArea + "区】" + name;
		Global.mInterClient.CreateGuild(name, 0);
		Global.mInterClient.SetGuildInfo(name, string.Empty, announce);
		Invoke("isinguild", 1f);
	}

	/// <summary>
	/// If creation has not produced a guild name yet, it falls back to the guild list.
	/// </summary>
	void isinguild()
	{
		if (Global.mInterClient.mMainCharacter.mGuildName != string.Empty)
			MyGuild_Click();
		else
			GuildList_Click();
	}
	
	public bool hasGuild()
	{
		return Global.mInterClient.mMainCharacter.mGuildName != string.Empty;
	}

	void CancelCreat()
	{
		CancelCreatGuild();
	}

	/// <summary>
	/// The field must be nulled because CreatGuild_Click refuses to build a new dialog while it is
	/// set.
	/// </summary>
	void CancelCreatGuild()
	{
		if (CreatGuild != null)
		{
			Destroy(CreatGuild);
			CreatGuild = null;
		}
	}

	/// <summary>
	/// Works on the current tab's panel only, and ShowStat 0 does nothing. The scroll bar is reset
	/// to the top first. Empty text or the "请输入" default that ChangeTopBg writes reloads the full
	/// data, and any other text is used as the search term.
	/// </summary>
	public void Search()
	{
		switch (ShowStat)
		{
			case 1:
				if (GuildMember != null)
				{
					GuildMember.GetComponent<GuildMember>().mScrollBar.value = 0;
					if (SearchLabel.text == "请输入" || SearchLabel.text == string.Empty)
						GuildMember.GetComponent<GuildMember>().SetMemberData(Global.mInterClient.mMainCharacter.mGuildName);
					else
						GuildMember.GetComponent<GuildMember>().MemberSearch(SearchLabel.text);
				}
				break;

			case 2:
				if (ReqGuildList != null)
				{
					ReqGuildList.GetComponent<ReqGuildList>().mScrollBar.value = 0;
					if (SearchLabel.text == "请输入" || SearchLabel.text == string.Empty)
						ReqGuildList.GetComponent<ReqGuildList>().ReqSetData(Global.mInterClient.mMainCharacter.mGuildName);
					else
						ReqGuildList.GetComponent<ReqGuildList>().ReqSearch(SearchLabel.text);
				}
				break;

			case 3:
				if (GuildList != null)
				{
					GuildList mGuildList = GuildList.GetComponent<GuildList>();
					mGuildList.mScrollBar.value = 0;
					if (SearchLabel.text.Equals("请输入") || string.IsNullOrEmpty(SearchLabel.text))
						mGuildList.SetGuildListData();
					else
						mGuildList.GuildSearch(SearchLabel.text);
				}
				break;
		}
	}
	
	
	public void SetGuildList()
	{
		if (GuildList != null)
		{
			GuildList mGuildList = GuildList.GetComponent<GuildList>();
			mGuildList.SetGuildListData();
		}
	}
	
	/// <summary>
	/// These handlers are registered in Awake. Each refreshes only panels that currently exist, so
	/// replies for a tab that is not built are ignored.
	/// </summary>
	void Process_GET_GUILD_INFO(object param)
	{
		SetMyGuild();
	}
	
	public void SetMyGuild()
	{
		
		if (MyGuild != null)
		{
			MyGuild mMyGuildt = MyGuild.GetComponent<MyGuild>();
			mMyGuildt.MyGuildSetData(Global.mInterClient.mMainCharacter.mGuildName);
		}
	}
	
	public void UpdateMyGuild()
	{
		if (MyGuild != null)
		{
			MyGuild mMyGuildt = MyGuild.GetComponent<MyGuild>();
			mMyGuildt.MyGuildResetData(Global.mInterClient.mMainCharacter.mGuildName);
		}
	}
	
	/// <summary>
	/// Also calls DisplayMap.SetGhostName for the current target, but only when a target exists.
	/// </summary>
	void Process_GUILD_INFO(object param)
	{
		UpdateMyGuild();
		if(DisplayMap.mTarget != null)
		{
			DisplayMap.SetGhostName(Global.mInterClient.mMainCharacter,DisplayMap.mTarget);
		}
	}

	void Process_LIST_GUILD_MEMBER(object param)
	{
		GuildMemeberAndReqList();
	}
	
	void Process_LIST_GUILD(object param)
	{
		SetGuildList();
	}
	
	/// <summary>
	/// Both panels are refreshed from one reply because ChangeTopBg requests both through
	/// ListGuildMember.
	/// </summary>
	public void GuildMemeberAndReqList()
	{
		if (GuildMember != null)
		{
			GuildMember mGuildMember = GuildMember.GetComponent<GuildMember>();
			mGuildMember.SetMemberData(Global.mInterClient.mMainCharacter.mGuildName);
		}
		if(ReqGuildList != null)
		{
			ReqGuildList mReqGuildList = ReqGuildList.GetComponent<ReqGuildList>();
			mReqGuildList.ReqSetData(Global.mInterClient.mMainCharacter.mGuildName);
		}
	}

	/// <summary>
	/// Live instances of each tab's prefab and of the creation dialog, where null means not built.
	/// ChangeTopBg and CreatGuild_Click create them, and ClosePanel and CancelCreatGuild destroy
	/// and null them.
	/// </summary>
	GameObject MyGuild = null;
	GameObject GuildMember = null;
	GameObject ReqGuildList = null;
	GameObject GuildList = null;
	GameObject CreatGuild = null;
	
	/// <summary>
	/// ShowStat values used by ClosePanel and ChangeTopBg; the click handlers compare against the
	/// same numbers written literally.
	/// </summary>
	public const int MYGUILD = 0;
	public const int MEMBERLIST = 1;
	public const int REQLIST = 2;
	public const int GUILDLIST = 3;
	
	public GameObject bottom;
	public GameObject MyPanel;
	public GameObject BottomPanel;
	public GameObject DUQUZHONG;
	public UISprite MyGuildButtonBG, ReqListButtonBG, MemberListButtonBG, GuildListButtonBG, CreatGuildButtonBG;
	


	/// <summary>
	/// Each listener is removed in OnDestroy with the same method, so a destroyed window stops
	/// receiving these messages.
	/// </summary>
	void Awake()
	{
		MsgDispatch.AddListener((int)Cmd.Cmd_GhostMsg.MSG_LIST_GUILD_MEMBER, Process_LIST_GUILD_MEMBER);
		MsgDispatch.AddListener((int)Cmd.Cmd_GhostMsg.MSG_GET_GUILD_INFO, Process_GET_GUILD_INFO);
		MsgDispatch.AddListener((int)Cmd.Cmd_GhostMsg.MSG_LIST_GUILD, Process_LIST_GUILD);
		MsgDispatch.AddListener((int)Cmd.Cmd_GhostMsg.MSG_GUILD_INFO, Process_GUILD_INFO);
	}

	void OnDestroy()
	{
		MsgDispatch.RemoveListener((int)Cmd.Cmd_GhostMsg.MSG_LIST_GUILD_MEMBER, Process_LIST_GUILD_MEMBER);
		MsgDispatch.RemoveListener((int)Cmd.Cmd_GhostMsg.MSG_GET_GUILD_INFO, Process_GET_GUILD_INFO);
		MsgDispatch.RemoveListener((int)Cmd.Cmd_GhostMsg.MSG_LIST_GUILD, Process_LIST_GUILD);
		MsgDispatch.RemoveListener((int)Cmd.Cmd_GhostMsg.MSG_GUILD_INFO, Process_GUILD_INFO);
	}
	
	/// <summary>
	/// Hides the bottom bar and the application dialog, then builds the tab for the initial
	/// ShowStat of 3.
	/// </summary>
	void Start()
	{
		BottomPanel.SetActive(false);
		ReqJoinPanel.SetActive(false);
		ChangeTopBg();
	}	

    /// <summary>
    /// Maps a menu entry name to a tab. The three member-only entries need GuildUtil.IsInGuild. If
    /// that fails, or the name is unknown, control falls through to the alert and the window
    /// reopens on the guild list.
    /// </summary>
    public override void Requestor(FullShieldWindowMsg menu)
    {
        switch (menu.menu)
        {
            case "我的公会" :
                if(GuildUtil.IsInGuild())
                {
                    MyGuild_Click();
                    return;
                }
                break;
            case "成员列表" :
                if(GuildUtil.IsInGuild())
                {
                    MemberList_Click();
                    return;   
                }
                break;
            case "申请列表" :
                if(GuildUtil.IsInGuild())
                {
                    ReqList_Click();
                    return;
                }
                break;
            case "公会列表" :
                GuildList_Click();
                return;
            default :
                break;
        }
        Global.Alert("您还未加入任何公会");
        Global.OpenAFMenuWindow("公会列表");
    }

	/// <summary>
	/// Acts only on the string "FromIH", which opens the member list after 0.2 seconds. A null or
	/// any other param keeps the initial tab.
	/// </summary>
	public override void Init(object param)
	{
		if (param == null)
			return;
		
		string key = param as string;
		if (key != null && key.Equals("FromIH"))
		{
			DelayMemberList_Click(0.2f);
			return;
		}
	}

	/// <summary>
	/// Dividing by timeScale counts unscaled time: at timeScale 0.5 a 0.02 step adds 0.04. Any step
	/// of at least 0.01 rotates 8 degrees once and resets the timer, so the spin speed follows the
	/// call rate.
	/// </summary>
	void FixedUpdate()
	{
		if (DUQUZHONG.activeSelf)
		{
			LoadingTime += Time.deltaTime / Time.timeScale;
			if (LoadingTime >= 0.01f )
			{
				
				LoadingTime = 0;
				DUQUZHONG.transform.Rotate(new Vector3 (0, 0, -8f));
			}
		}
	}
	
	private float LoadingTime = 0;
	
	/*对界面的操作*/
	void HideButtomBG()
	{
		bottom.SetActive(false);
	}
	
	void ShowBottomBG()
	{
		bottom.SetActive(true);
	}

	private void PlaySound()
	{
		Global.OpenCloseSound();
	}
	
	/// <summary>
	/// Refuses titles below 200. It flips mGuildSet between 0 and 1 on the server and restyles the
	/// toggle immediately, using the same pairs as ChangeTopBg: zuoan_hong with white text for 1,
	/// zuoan_hei with gray for 0. Other values change nothing.
	/// </summary>
	public void GuildSet_Click()
	{
		PlaySound();
		if (Global.mInterClient.mMainCharacter.mGuildTitle < 200)
		{
			Global.Alert("权限不够,无法更改此设置");
			return;
		}
		switch (Global.mInterClient.mMainCharacter.mGuildSet)
		{
			case 0:
			{
				Global.mInterClient.ChangeGuildSet(Global.mInterClient.mMainCharacter.mGuildName,1);
				
				zidongshengqingbg.spriteName = "zuoan_hong";
				zidongshengqingfont.color = Color.white;
				zidongshengqingbg.MakePixelPerfect();
				break;
			}
			case 1:
			{
				Global.mInterClient.ChangeGuildSet(Global.mInterClient.mMainCharacter.mGuildName,0);
				zidongshengqingbg.spriteName = "zuoan_hei";
				zidongshengqingfont.color = Color.gray;
				zidongshengqingbg.MakePixelPerfect();
				break;
			}
		}
	}
	
	void CloseGuild()
	{}

	/// <summary>
	/// Destroys only the panel named by the current ShowStat and leaves the other fields as they
	/// are.
	/// </summary>
	void ClosePanel()
	{
		switch (ShowStat)
		{
			case MYGUILD:
				Destroy(MyGuild);
				MyGuild = null;
				break;

			case MEMBERLIST:
				Destroy(GuildMember);
				GuildMember = null;
				break;
			
			case REQLIST:
				Destroy(ReqGuildList);
				ReqGuildList = null;
				break;

			case GUILDLIST:
				Destroy(GuildList);
				GuildList = null;
				break;
		}
	}

	public UISprite zidongshengqingbg;
	public UILabel zidongshengqingfont;
	/// <summary>
	/// Resets all four tab buttons, highlights the current one and sets which bottom controls show.
	/// The guild list shows yijingshenqing and chuangjiangonghui, and the application list shows
	/// zidongpizhun styled from mGuildSet. A missing panel is built from its numbered prefab under
	/// MyPanel, and its data request is answered through the matching Process_ handler.
	/// </summary>
	void ChangeTopBg()
	{
		UnSelectAllButton();
		switch (ShowStat)
		{
			case MYGUILD:
				BottomPanel.SetActive(false);
				SelectButtonSprite(MyGuildButtonBG);
				SearchLabel.text = string.Empty;
				if (MyGuild == null)
				{
					GameObject prefab = Resources.Load("GameController/Prefab/Guild/1_myguild", typeof(GameObject)) as GameObject;
					MyGuild = Instantiate(prefab) as GameObject;
					MyGuild mMyGuild = MyGuild.GetComponent<MyGuild>();
					mMyGuild.init(DUQUZHONG, this);
					MyGuild.transform.parent = MyPanel.transform;
					MyGuild.transform.localScale  = Vector3.one;
					MyGuild.transform.localPosition = Vector3.zero;
					Global.mInterClient.GetGuildInfo(Global.mInterClient.mMainCharacter.mGuildName,0);
				}
				break;

			case MEMBERLIST:
				BottomPanel.SetActive(true);
				yijingshenqing.SetActive(false);
				chuangjiangonghui.SetActive(false);
				zidongpizhun.SetActive(false);
				SelectButtonSprite(MemberListButtonBG);
				SearchLabel.text = "请输入";
				if (GuildMember == null)
				{
					GameObject prefab = Resources.Load("GameController/Prefab/Guild/2_member", typeof(GameObject)) as GameObject;
					GuildMember = Instantiate(prefab) as GameObject;
					GuildMember mGuildMember = GuildMember.GetComponent<GuildMember>();
					mGuildMember.Init(DUQUZHONG);
					GuildMember.transform.parent = MyPanel.transform;
					GuildMember.transform.localScale  = Vector3.one;
					GuildMember.transform.localPosition = Vector3.zero;
					Global.mInterClient.ListGuildMember(Global.mInterClient.mMainCharacter.mGuildName,101);
				}
				break;
			
			case REQLIST:
				BottomPanel.SetActive(true);
				yijingshenqing.SetActive(false);
				chuangjiangonghui.SetActive(false);
				
				switch (Global.mInterClient.mMainCharacter.mGuildSet)
				{
					case 0:
					{
						zidongpizhun.SetActive(true);
						zidongshengqingbg.spriteName = "zuoan_hei";
						zidongshengqingfont.color = Color.gray;
						zidongshengqingbg.MakePixelPerfect();
						break;
					}
					case 1:
					{
						zidongpizhun.SetActive(true);
						zidongshengqingbg.spriteName = "zuoan_hong";
						zidongshengqingfont.color = Color.white;
						zidongshengqingbg.MakePixelPerfect();
						break;
					}
				}
				SelectButtonSprite(ReqListButtonBG);
				SearchLabel.text = "请输入";
				if (ReqGuildList == null)
				{
					GameObject prefab = Resources.Load("GameController/Prefab/Guild/3_reqlist", typeof(GameObject)) as GameObject;
					ReqGuildList = Instantiate(prefab) as GameObject;
					ReqGuildList mReqGuildList = ReqGuildList.GetComponent<ReqGuildList>();
					mReqGuildList.Init(DUQUZHONG);
					ReqGuildList.transform.parent = MyPanel.transform;
					ReqGuildList.transform.localScale  = Vector3.one;
					ReqGuildList.transform.localPosition = Vector3.zero;
					Global.mInterClient.ListGuildMember(Global.mInterClient.mMainCharacter.mGuildName,100);
				}
				break;

			case GUILDLIST:
				BottomPanel.SetActive(true);
				yijingshenqing.SetActive(true);
				chuangjiangonghui.SetActive(true);
				zidongpizhun.SetActive(false);
				SelectButtonSprite(GuildListButtonBG);
				SearchLabel.text = "请输入";
				if (GuildList == null)
				{
					GameObject prefab = Resources.Load("GameController/Prefab/Guild/4_guildlist", typeof(GameObject)) as GameObject;
					GuildList = Instantiate(prefab) as GameObject;
					GuildList mGuildList = GuildList.GetComponent<GuildList>();
					mGuildList.Init(DUQUZHONG, this);
					mGuildList.isLastPage = true;
					GuildList.transform.parent = MyPanel.transform;
					GuildList.transform.localScale  = Vector3.one;
					GuildList.transform.localPosition = Vector3.zero;
					Global.mInterClient.ListGuild(0);
				}
				break;
		}
	}

	public UILabel SearchLabel;
	void UnSelectAllButton()
	{
		UnSelectButtonSprite(MyGuildButtonBG);
		UnSelectButtonSprite(ReqListButtonBG);
		UnSelectButtonSprite(MemberListButtonBG);
		UnSelectButtonSprite(GuildListButtonBG);
	}
	
	/// <summary>
	/// Unselected tabs get the 46-high sprite and the selected one gets 94, so the active tab
	/// stands taller.
	/// </summary>
	public static void UnSelectButtonSprite(UISprite sprite)
	{
		sprite.spriteName = "shangan_hei";
		sprite.height = 46;
	}
	
	public static void SelectButtonSprite(UISprite sprite)
	{
		sprite.spriteName = "shangan_hong";
		sprite.height = 94;
	}
}
