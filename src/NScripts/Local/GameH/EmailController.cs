/*
 * Runs the mail window: Start shows a loading indicator and asks the server to open mail, and the
 * server's replies come back through MsgDispatch listeners registered in Awake. LoadEmail rebuilds
 * mEmailDataList from local mails (the '#'-separated strings in UIMsgReceive.mLocalEmail) and the
 * server list, orders it, and requests each title. GetEmailTitle turns each title into a list row
 * and selects the first row. ClickEmail shows a mail's content, fetching it from the server or
 * building it locally, and GetEmailContent fills in the text, the date and the reward icons. The
 * rows, the data list, the mItemIndex slot counter and the unread/total counters are shared by
 * every handler, and local mails (index 10001 + position) are written back to a per-character file
 * when read or acted on.
 */
using UnityEngine;
using AFEngine;
using InterMsg;
using InterSource;
using System.Collections.Generic;

public class EmailController : MonoBehaviour 
{
	/// <summary>
	/// Used as the vertical offset of the first row: a row in slot n sits at y = n * -120 + 206, so
	/// slot 0 is at 206 and slot 3 at -154.
	/// </summary>
	private const int EMAIL_ITEM_WIDTH = 206;
	/// <summary>
	/// Horizontal space that more than four reward icons are squeezed into (see GetEmailContent).
	/// </summary>
	private const int REWARD_PANEL_WIDTH = 486;
	public static int _mEmailNum = 0;
	/// <summary>
	/// Assigning through the property also pushes the count to the game panel's mail badge; writing
	/// _mEmailNum directly skips that update.
	/// </summary>
	public static int mEmailNum
	{
		get { return _mEmailNum; }
		set 
		{  
			_mEmailNum = value;
			Global.uiMsgReceive._GamePanelController.UpdateEmailTips(_mEmailNum);
		}
	}
	public GameObject mJiantou;
	public GameObject mLingquButton;
	public GameObject mScrollBg;
	public GameObject mEmailContentPanel;
	public GameObject mSelect;
	public GameObject OneKeyGet;
	public UISprite JiantouUp;
	public UISprite JiantouDown;
	public UISprite mYiLingquButton;
	public Transform mItemTip;
	public Transform mRewardTran;
	public Transform mEmailListTran;
	public UIPanel mEmailListUIPanel;
	public UIPanel mContentUIPanel;
	public UIScrollBar mScrollBar;
	public UIScrollView mEmailListDragPanl;
	public UIScrollView mContentDragPanel;
	public UILabel mEmailContentLab;
	public UILabel mEmailContentTitleLab;
	public UILabel mEmailContentTimeLab;
	public UILabel IndexCount;
	public UILabel LingQuFont;
	public BoxCollider mContentBoxCol;
	
	/// <summary>
	/// Maps a local mail index to the event script it carries. It is cleared on every ClickEmail
	/// and, while non-empty, makes Lingqu run the script instead of claiming items.
	/// </summary>
	Dictionary<int, string> mQianWangMsg = new Dictionary<int, string>();
	
	public EmailItem mItem;
	public RewardItem mEmailRewardItem;
	
	/// <summary>
	/// Number of rows placed so far. It gives each new row its slot (position and GameObject name);
	/// AddEmail increments it and removing a row in GetEmailContent decrements it.
	/// </summary>
	private int mItemIndex;
	/// <summary>
	/// Index of the mail selected by ClickEmail, which Lingqu claims.
	/// </summary>
	private int mIndex;
	public int mFromID = 0;
	/// <summary>
	/// Shown by SetCountLabel as unread / total.
	/// </summary>
	private int total;
	private int unread;
	/// <summary>
	/// Index of the last entry after ordering; once it is present, GetEmailTitle hides the loading
	/// indicator.
	/// </summary>
	private int lastindex;
	/// <summary>
	/// While true, Update keeps the loading indicator centred.
	/// </summary>
	public bool LeftLoading = true;
	
	List<EmailItem> mEmailItemList = new List<EmailItem>();
	List<EmailData> mEmailDataList = new List<EmailData>();
	List<Dictionary<string,int>> mRewardList = new List<Dictionary<string, int>>();
	
	public List<UISprite> mItemSprite = new List<UISprite>();    	
	
	/// <summary>
	/// Position the content panel is reset to whenever a mail is shown.
	/// </summary>
	Vector3 vectorEmailContent = new Vector3(47f, -343f, -2f);
	
	UIMsgReceive _uiMsgRec;
	
	/// <summary>
	/// Last list handed to LoadEmail, kept so OnEmailChangePack can patch states and reload; it
	/// stays null until LoadEmail has run.
	/// </summary>
	private List<Dictionary<string, int>> saveEmailDic = null;
	
	void Start()
	{
		// Awake has already registered the listeners, so the reply to OpenMail below reaches
		// LoadEmail.
		InitSpriteAtlas();
		InitEmptyPanel();
		_uiMsgRec = Global.mUIReceive.GetComponent<UIMsgReceive>();
		_uiMsgRec.JiaZai.SetActive(true);
		Global.mInterClient.OpenMail();
	}
	
	void Awake()
	{
		MsgDispatch.AddListener(MsgCode.INTER_NOTIFY_MAIL_DATA, new System.Action<object>(GetEmailTitle));
		MsgDispatch.AddListener(MsgCode.INTER_NOTIFY_MAIL_CONTENT, new System.Action<object>(GetEmailContent));
		MsgDispatch.AddListener(MsgCode.INTER_NOTIFY_MAIL_ITEMRESULT, new System.Action<object>(SuccessLingqu));
		MsgDispatch.AddListener(MsgCode.INTER_NOTIFY_MAIL_REMOVE, new System.Action<object>(DeleteEmail));	
		MsgDispatch.AddListener(MsgCode.INTER_NOTIFY_MAIL, new System.Action<object>(Process_INTER_NOTIFY_MAIL));
		
		MsgDispatch.AddListener(MsgCode.INTER_NOTIFY_NEW_EMAIL, new System.Action<object>(Process_INTER_NOTIFY_NEW_EMAIL));
		
		MsgDispatch.AddListener(MsgCode.INTER_EMAIL_CHANGE_PACK, new System.Action<object>(OnEmailChangePack));
	
 	}
	
	void OnDestroy()
	{
		// The new delegates wrap the same method and target as those added in Awake, so they
		// compare equal for removal.
		MsgDispatch.RemoveListener(MsgCode.INTER_NOTIFY_MAIL_DATA, new System.Action<object>(GetEmailTitle));
		MsgDispatch.RemoveListener(MsgCode.INTER_NOTIFY_MAIL_CONTENT, new System.Action<object>(GetEmailContent));
		MsgDispatch.RemoveListener(MsgCode.INTER_NOTIFY_MAIL_ITEMRESULT, new System.Action<object>(SuccessLingqu));
		MsgDispatch.RemoveListener(MsgCode.INTER_NOTIFY_MAIL_REMOVE, new System.Action<object>(DeleteEmail));	
		MsgDispatch.RemoveListener(MsgCode.INTER_NOTIFY_MAIL, new System.Action<object>(Process_INTER_NOTIFY_MAIL));
		
		MsgDispatch.RemoveListener(MsgCode.INTER_NOTIFY_NEW_EMAIL, new System.Action<object>(Process_INTER_NOTIFY_NEW_EMAIL));
		
		MsgDispatch.RemoveListener(MsgCode.INTER_EMAIL_CHANGE_PACK, new System.Action<object>(OnEmailChangePack));
	}
	
	void Update()
	{
		if(LeftLoading && _uiMsgRec.JiaZai.activeSelf)
		{
			_uiMsgRec.JiaZai.transform.localPosition = new Vector3(0f,0f,0f);
		}
	}
	
	private void Process_INTER_NOTIFY_NEW_EMAIL(object param)
	{
		AddEmail(param);
	}
	
	private void Process_INTER_NOTIFY_MAIL(object param)
	{
		LoadEmail(param);
	}
	
	void OnEmailChangePack(object param)
	{
		// Maps mail index to new istate. An empty map returns without rebuilding, and keys not
		// found in saveEmailDic are ignored.
		Dictionary<int, int> emailPackChange = (Dictionary<int, int>)param;
		
		if(emailPackChange.Count == 0)
		{
			return;
		}
		
		foreach(KeyValuePair<int, int> val in emailPackChange)
		{
			foreach(Dictionary<string, int> dic in saveEmailDic)
			{
				if(dic["index"] == val.Key)
				{
					// Only the first entry with that index is patched.
					dic["istate"] = val.Value;
					break;
				}
			}
		}
		
		LoadEmail(saveEmailDic);
	}
	
	public void LoadEmail(object param)
	{
		// Clears rows, data and the slot counter before rebuilding, so repeated loads do not stack
		// rows.
		EmailItem[] itemList = mEmailListTran.GetComponentsInChildren<EmailItem>(); 
		foreach(EmailItem item in itemList)
		{
			Destroy(item.gameObject);
		}
		mEmailItemList.Clear();
		mEmailDataList.Clear();
		mItemIndex = 0 ;
		// Local mails go into the data list first, and MakeEmailData creates their rows right away
		// through GetEmailTitle.
		GetLocalEmailList();
		// Each server entry must hold int values under index, mailtime, content_type and istate.
		List<Dictionary<string,int>> recList = (List<Dictionary<string,int>>)param;
		saveEmailDic = recList; 
		for (int i = 0 ; i < recList.Count ; i ++)
		{
			EmailData data = new EmailData();
			data.Index = recList[i]["index"];
			data.Time = recList[i]["mailtime"];
			data.Type = recList[i]["content_type"];
			data.State = recList[i]["istate"];
			mEmailDataList.Add(data);
		}
		
		// Uses EmailData's own ordering.
		mEmailDataList.Sort();
		
		EmailData temp = null;
		total = mEmailDataList.Count;
		unread = 0;
		
		for(int i = 0; i < mEmailDataList.Count; i++)
		{
			//获取未读邮件数量 
			if(mEmailDataList[i].State == 0)
			{
				unread ++;
			}
			
			for(int j = i + 1; j < mEmailDataList.Count; j++) 
			{
				temp = mEmailDataList[j];
				
				if(mEmailDataList[j].State == 0 && mEmailDataList[i].State != 0)
				{
					mEmailDataList[j] = mEmailDataList[j - 1];
					mEmailDataList[j - 1] = temp;
					if(j - 1 == i) unread ++;
				}
			}
		}

		SetCountLabel();
		// Titles are requested for every entry, local ones included; they arrive asynchronously in
		// GetEmailTitle.
		foreach(EmailData data in mEmailDataList)
		{
			Global.mInterClient.GetMailTitle(data.Index);
		}
		// With zero or one entry, lastindex keeps its previous value.
		if(mEmailDataList.Count > 1)
		{
			lastindex = mEmailDataList[mEmailDataList.Count -1 ].Index;
		}
		// Only server entries count toward the more-than-four rows that turn on dragging.
		mEmailListDragPanl.enabled = recList.Count > 4;
		
		// When there are no server entries beyond the local ones, no title is awaited, so the
		// indicator is hidden now; the alert shows only when there are no local mails either.
		if(mEmailDataList.Count == 0 || mEmailDataList.Count <= UIMsgReceive.mLocalEmail.Count)
		{
			_uiMsgRec.JiaZai.transform.localPosition = Vector3.zero;
			_uiMsgRec.JiaZai.SetActive(false);
			LeftLoading = false;
			if(UIMsgReceive.mLocalEmail.Count <= 0)
			{
				Global.Alert("当前没有邮件");
			}
		}
	}
	
	void GetLocalEmailList()
	{
		// Invalid entries are skipped but i still advances, so index 10001 + i always matches the
		// entry's position in mLocalEmail, which ClickEmail and Lingqu rely on.
		for(int i = 0; i < UIMsgReceive.mLocalEmail.Count; i++)
		{
			string msg = UIMsgReceive.mLocalEmail[i];
			if(!IsLocalEmailValid(msg))
			{
				continue;
			}
			
			MakeEmailData(msg, i);
		}
	}
	
	void MakeEmailData(string msg, int i)
	{
		// Format is state#time#title#content, optionally followed by #event:client_talk#script.
		// Example: "1#0#Hi#Body" at position 2 gives index 10003, state 1, time 0, title Hi,
		// content Body. A failed TryParse leaves the value at 0.
		string istate = msg.Split('#')[0];
		string mailtime = msg.Split('#')[1];
		string strtitle = msg.Split('#')[2];
		string strcontent = msg.Split('#')[3];
		
		int state = 0;
		int.TryParse(istate, out state);
		int timer = 0;
		int.TryParse(mailtime, out timer);
		
		EmailData data = new EmailData();
		data.Index =  10001 + i; //用壹万以上的序号区分本地邮件
		data.Type =  0 ;
		data.State = state;
		data.Time = timer;
		data.Title = strtitle;
		data.Content = strcontent;
		
		// The script is kept only when there are more than five fields and the fifth is exactly
		// event:client_talk.
		if(msg.Split('#').Length > 5 && msg.Split('#')[4] == "event:client_talk")
		{
			string clientMsg = msg.Split('#')[5];
			data.Event = clientMsg;
		}
		
		mEmailDataList.Add(data);
		
		Dictionary<string,object> nextwnd = new Dictionary<string, object>();
		nextwnd.Add("istate", state);
			nextwnd.Add("index", data.Index);
		nextwnd.Add("strTitle", strtitle);
		// Feeds the title handler the same keys a server reply has, so local rows are built by the
		// same code.
		GetEmailTitle(nextwnd);
	}
	
	bool IsLocalEmailValid(string msg)
	{
		// A string needs at least four '#'-separated fields, otherwise MakeEmailData's indexing
		// would fail.
		if(string.IsNullOrEmpty(msg) || !msg.Contains("#") || msg.Split('#').Length < 4)
		{
			return false;
		}
		return true;
	}
	
	public void GetEmailTitle (object param) 
	{	
		// Expects int istate and index values and a string strTitle.
		Dictionary<string,object> emailtitle = (Dictionary<string,object>)param;
		if(emailtitle == null)
		{
			return ;			
		}
		// An istate of 100 produces no row.
		if ((int)emailtitle["istate"] == 100)
		{
			return ;
		}

		// Only the first data entry with the received index gets a row.
		foreach ( EmailData data in mEmailDataList)
		{
			if(data.Index != (int)emailtitle["index"])
			{
				continue ;
			}
			EmailItem item = GameObject.Instantiate(mItem) as EmailItem;
			
			if(item == null) continue;
			
			item.name = mItemIndex.ToString();
			
			item.transform.parent = mEmailListTran;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = new Vector3(-257, mItemIndex * -120 + EMAIL_ITEM_WIDTH , -1 );
			UIButtonMessage message = item.GetComponent<UIButtonMessage>();
			// Row clicks are sent to this object, which is how ClickEmail receives the row as
			// sender.
			if( message != null)
			{
				message.target = gameObject;
			}
			
			data.Title = (string)emailtitle["strTitle"];			
			
			item.SetData(data.Time,data.Title, data.Index, data.Type, data.State, false);
			
			mEmailItemList.Add(item);
			mItemIndex ++;
			break;
		}

		// This looks for lastindex anywhere in the data list, not only at the title just received.
		foreach(EmailData data in mEmailDataList)
		{
			if(data.Index == lastindex)
			{
				_uiMsgRec.JiaZai.transform.localPosition = Vector3.zero;
				_uiMsgRec.JiaZai.SetActive(false);
				LeftLoading = false;
				break;
			}
		}
		// The first row is reselected after every title that arrives.
		if(mEmailItemList.Count > 0)
		{
			ClickEmail(mEmailItemList[0].gameObject);
		}
	}
	public void GetEmailContent(object param)
	{
		// Expects index, istate, strContent and recivetime, plus an optional items list of
		// type_id/num maps. The matching row is looked up by its stored mail index.
		mContentUIPanel.GetComponent<UIScrollView>().restrictWithinPanel = true;
		mRewardList.Clear();
		Dictionary<string,object> receiveMailContentMessage = (Dictionary<string,object>)param;
		if( receiveMailContentMessage != null)
		{
			float y = 0f;
			bool isFound = false;
			foreach(Transform tran in mEmailListTran)
			{
				EmailItem item = tran.GetComponent<EmailItem>();
				if( item != null)
				{
					if(item.mIndex == (int)receiveMailContentMessage["index"])
					{
						// istate 100 removes the row, frees its slot, hides the content and shows
						// an alert instead of content.
						if((int)receiveMailContentMessage["istate"] == 100)
						{
							mItemIndex --;
							Vector3 temPose = tran.localPosition;
							y = temPose.y; 
							isFound = true;
							
							mEmailContentPanel.SetActive(false);	
							mEmailItemList.Remove(item);
							Destroy(tran.gameObject);
							mSelect.SetActive(false);
							Global.Alert("该邮件不存在，打开失败！");
							break;
						}
						string strContent = (string)receiveMailContentMessage["strContent"];
						strContent = HandleEmailContent(strContent);
						mEmailContentLab.text = strContent;
						// recivetime is seconds since 1970; the unspecified-kind epoch is treated
						// as UTC by ToLocalTime, so the shown date is local. For example, 86400
						// shows the date one day after the local epoch.
						System.DateTime startTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
						System.DateTime DateTime_1970 = startTime.ToLocalTime();
														
						System.DateTime time = DateTime_1970.AddSeconds((int)receiveMailContentMessage["recivetime"]);
						mEmailContentTimeLab.text = "[ebdcb8]" + "时间：" + "[-]" + "[fe9c08]" + time.Year + " / " + time.Month + " / " + time.Day + "[-]";
						
						// Marks this row selected with the new state, then deselects the first
						// other row still marked selected.
						item.SetData(item.mTime, item.mTitle, item.mIndex, item.mType, (int)receiveMailContentMessage["istate"], true);
						foreach(EmailItem olditem in mEmailItemList)
						{
							if(olditem.mIsSelected && (olditem.mIndex != item.mIndex))
							{
								olditem.SetData(olditem.mTime,olditem.mTitle, olditem.mIndex , olditem.mType, olditem.mState, false);	
								break;
							}
						}
						if(receiveMailContentMessage.ContainsKey("items"))
						{
							var temp = (List<Dictionary<string, int>>)receiveMailContentMessage["items"];
							if(temp != null)
							{
								// An empty or null item list hides both claim buttons and returns
								// early, so the indicator is hidden and the delayed refresh is
								// scheduled here.
								if (temp.Count == 0) 
								{
									mLingquButton.SetActive(false);
									mYiLingquButton.gameObject.SetActive(false);
									_uiMsgRec.JiaZai.SetActive(false);
		CancelInvoke("SetContentClick");
		Invoke("SetContentClick", 0.5f);
									return;
								}
								mRewardList = temp;
								// Integer division is used. Example: for 6 items, (618 - 486) / 6
								// = 22, so scale = (96 - 22) / 96 ≈ 0.77 and spacing = 486 / 6 =
								// 81. For four or fewer items, fixed 103 spacing and 0.9 scale are
								// used instead.
								float scale = (96 - (103 * temp.Count - REWARD_PANEL_WIDTH) / temp.Count) / 96f;
								float rewardpos = REWARD_PANEL_WIDTH / temp.Count;
								for(int k = 0; k < temp.Count; k++)
								{
									// At most 21 icons are placed (k = 0 to 20).
									if(k > 20)
									{
										break;
									}
									RewardItem rewaritem = GameObject.Instantiate(mEmailRewardItem) as RewardItem;
									if(rewaritem != null)
									{
										rewaritem.transform.parent = mRewardTran;
										if (temp.Count <= 4)
										{
											rewaritem.transform.localPosition = new Vector3(103 * k, 0, -1);
											rewaritem.transform.localScale = new Vector3(0.9f, 0.9f, 1);
										}
										else
										{
											rewaritem.transform.localPosition = new Vector3(rewardpos * k, 0, -1);
											rewaritem.transform.localScale = new Vector3(scale, scale, 1);
										}
										UIButtonMessage message = rewaritem.GetComponent<UIButtonMessage>();
										if( message != null)
										{
											message.target = gameObject;
										}
										
										int type_id = (int)temp[k]["type_id"];
										int num = (int)temp[k]["num"];
										rewaritem.AutoSetData(type_id, num.ToString());
									}
								}
							}
							else
							{
								mLingquButton.SetActive(false);
								mYiLingquButton.gameObject.SetActive(false);
								_uiMsgRec.JiaZai.SetActive(false);
						CancelInvoke("SetContentClick");
						Invoke("SetContentClick", 0.5f);
								return;
							}
						}
						break;
					}
					
					if(isFound)
					{
						Vector3 temPose1 = tran.localPosition;
						if(temPose1.y < y)
						{
							tran.localPosition += new Vector3(0,65f,0);
						}
					}
				}
			}
			_uiMsgRec.JiaZai.SetActive(false);
		}
		// Cancelling first leaves only one pending refresh, 0.5 s after the latest content.
		CancelInvoke("SetContentClick");
		Invoke("SetContentClick", 0.5f);
	}
	
	void SetContentClick()
	{
		// Turns the label off and back on in the same call and shows the content scrollbar.
		mEmailContentLab.gameObject.SetActive(false);
		mContentDragPanel.verticalScrollBar.gameObject.SetActive(true);
		mEmailContentLab.gameObject.SetActive(true);
	}
	
	//通过显示邮件内容函数，新建邮件项存储数据并添加在邮件列表
	public void AddEmail(object param)
	{
		// Expects index, content_type and strTitle. New mails are always unread, go to the front
		// of the data list, and push existing rows down 65 to make room at the top.
		Dictionary<string,object> addemailmsg = (Dictionary<string,object>)param;
		if(addemailmsg == null)
		{
			return ;
		}
		
		EmailData data = new EmailData();
		data.Index = (int)addemailmsg["index"];
		data.Type = (int)addemailmsg["content_type"];
		data.Title = (string)addemailmsg["strTitle"];
		data.State = 0;	
		mEmailDataList.Insert(0,data);
		
		foreach (Transform tran in mEmailListTran)
		{
			tran.transform.localPosition -= new Vector3(0, 65f, 0);
		}

		EmailItem item = GameObject.Instantiate(mItem) as EmailItem;
		
		if(item != null)
		{
			item.transform.parent = mEmailListTran;		
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = new Vector3(0,0,-1);
			UIButtonMessage message = item.GetComponent<UIButtonMessage>();
			if( message != null)
			{
				message.target = gameObject;
			}
			data.Title = (string)addemailmsg["strTitle"];			
			item.SetData(data.Time, data.Title, data.Index, data.Type, data.State, false);
			if(data.State == 0)
			{
				unread ++;
			}
			total ++;
			
			SetCountLabel();
			mEmailItemList.Add(item);		
			mItemIndex ++;
		}
	}
	
	//按下删除按钮删除选中的邮件项，调用服务器删除邮件并删除邮件项摆放空位
	public void DeleteEmail(object param)
	{
		// index must be a List<int>. Each id removes its row, updates the counters and moves the
		// rows visited afterwards that sit lower up by 120, one slot.
		Dictionary<string,object> delemailmsg = (Dictionary<string,object>)param;
		if(delemailmsg == null)
		{
			return ;
		}

		List<int> indexList = (List<int>)delemailmsg["index"];
		if(indexList != null && indexList.Count > 0)
		{
			for(int i = 0; i < indexList.Count; i ++)
			{
				bool isFound = false;
				float y = 0;
				foreach (Transform tran in mEmailListTran)
				{
					EmailItem item = tran.GetComponent<EmailItem>();
					if(item != null && item.mIndex == indexList[i])
					{
						if(item.mState == 0)
						{
							ReduceUnRead();
							if(_uiMsgRec != null)
							{
								// Lowering mEmailNum through the property refreshes the badge; the
								// tip message carries EMail = true while any unread remain.
								int num = mEmailNum;
								if(num > 0)
								{
									num --;
									mEmailNum = num;
									_uiMsgRec.littleMap.SetActivityParam();
									Dictionary<string,bool> EmailTipsMsg = new Dictionary<string, bool>();							
									if(num == 0)
									EmailTipsMsg.Add("EMail", false);
									else
									EmailTipsMsg.Add("EMail",true);
									MsgDispatch.SendMsg(MsgCode.INTER_UPDATE_TIPS,EmailTipsMsg,false);
								}
							}
							
						}
						if(total >= 1)
						total --;
						else
						total = 0;
						SetCountLabel();
						mEmailItemList.Remove(item);
						
						y = tran.transform.localPosition.y;
						isFound = true;
						// Destroy is deferred, so the loop keeps walking the remaining siblings
						// normally.
						Destroy(tran.gameObject);
					}
					else if(isFound)
					{
						if(tran.transform.localPosition.y < y)
						{
							tran.transform.localPosition += new Vector3(0, 120f, 0);
						}
					}
				}
			}
		}
	}
	
	public void SuccessLingqu(object param)
	{
		// Expects openstate, index and mailnewstate. Only openstate 100 changes anything, and only
		// the selected row swaps the claim button for the claimed one.
		Dictionary<string,int> receEmailSucLingqu = (Dictionary<string,int>)param;	
		
		if(receEmailSucLingqu != null)
		{
			//打开状态，是否领取了物品
			if(receEmailSucLingqu["openstate"] == 100)
			{
				foreach(Transform tran in mEmailListTran)
				{
					EmailItem item = tran.GetComponent<EmailItem>();
					if(item != null && item.mIndex == receEmailSucLingqu["index"])
					{
						item.SetData(item.mTime, item.mTitle, item.mIndex, item.mType, receEmailSucLingqu["mailnewstate"],item.mIsSelected);
						if(item.mIsSelected)
						{
							mLingquButton.SetActive(false);
							mYiLingquButton.gameObject.SetActive(true);
							mYiLingquButton.transform.localScale = new Vector3(mYiLingquButton.transform.localScale.x,mYiLingquButton.transform.localScale.y,1f);
							break;
						}
					}
				}
			}
			
		}
	}
	
	//按下邮件列表的保存项后，保存体刷新
	void ClickEmail(GameObject sender)
	{		
		// Resets shared view state first. The item tip is moved back under this object before the
		// reward icons are destroyed, so it is not destroyed with them. A null sender stops after
		// this reset.
		mItemTip.gameObject.SetActive(false);
		mItemTip.parent = this.transform;
		mContentUIPanel.GetComponent<UIScrollView>().restrictWithinPanel = false;
		SpringPanel sp = mContentUIPanel.GetComponent<SpringPanel>();
		if(sp != null)
		{
			Destroy(sp);
		}
		
		mYiLingquButton.MakePixelPerfect();
		
		iTween.Stop(mEmailContentTitleLab.gameObject);
		for(int i = 0; i < mEmailItemList.Count; i ++)
		{
			mEmailItemList[i].SetItemBg();
		}
		mQianWangMsg.Clear();
		if(sender == null)
		{
			return;
		}
		
		foreach(Transform tran in mRewardTran)
		{
			Destroy(tran.gameObject);
		}
		// Places the loading indicator over the content label, shifted by 240 and -200 locally.
		_uiMsgRec.JiaZai.transform.position = mEmailContentLab.transform.position;
		
		_uiMsgRec.JiaZai.transform.localPosition = new Vector3(_uiMsgRec.JiaZai.transform.localPosition.x + 240, 
		                                                       _uiMsgRec.JiaZai.transform.localPosition.y - 200, 0f);
		_uiMsgRec.JiaZai.SetActive(true);
		mContentUIPanel.transform.localPosition = vectorEmailContent;
		
		mContentUIPanel.clipOffset = new Vector2(0, 55);
		
		mSelect.SetActive(true);
		mEmailContentPanel.SetActive(true);
		mSelect.transform.localPosition = new Vector3(0f, sender.transform.localPosition.y, -7f);
		EmailItem item = sender.GetComponent<EmailItem>();
		
		if(item == null)
		{
			return;
		}
		
		LingQuFont.text = "领取附件";
		OneKeyGet.SetActive(true);
		
		LingQuFont.transform.parent.localPosition = new Vector3(163f,-594f,0);
		
		mIndex = item.mIndex;
		
		// Type 1 mails get a claim button while state is 0 or 1, and the claimed marker otherwise.
		if( item.mType == 1)
		{
			if (item.mState == 0 || item.mState == 1)
			{
				mLingquButton.SetActive(true);
				mYiLingquButton.gameObject.SetActive(false);
			}
			else
			{
				mLingquButton.SetActive(false);
				mYiLingquButton.gameObject.SetActive(true);
			}
		}
		else
		{
			mLingquButton.SetActive(false);
			mYiLingquButton.gameObject.SetActive(false);
			
			// Local mails with an event and not yet acted on (state 2) get the action button with
			// its own label and position; the event is queued for Lingqu.
			if(item.mIndex > 10000)
			{
				foreach(EmailData data in mEmailDataList)
				{
					if(data.Index != item.mIndex)
					{
						continue;
					}

					if(!string.IsNullOrEmpty(data.Event) && item.mState != 2)
					{
						mQianWangMsg.Add(data.Index, data.Event);
						
						LingQuFont.text = "我要复仇";
						OneKeyGet.SetActive(false);
						
						mLingquButton.SetActive(true);
						LingQuFont.transform.parent.localPosition = new Vector3(278 , -594  , 0);
					}
					else
					{
						mLingquButton.SetActive(false);
						OneKeyGet.SetActive(false);
					}
					break;					
				}
			}
		}
		
		// An unread mail lowers the unread count and the badge whether it is local or from the
		// server; only local ones are rewritten to storage.
		if(item.mState == 0)
		{
			ReduceUnRead();
			
			for(int i = 0; i < UIMsgReceive.mLocalEmail.Count; i++)
			{
				if(item.mIndex == 10001 + i)
				{
					string msg = UIMsgReceive.mLocalEmail[i];
					string istate = msg.Split('#')[0];
					if(istate == "0")//判断本地的邮件是未读的
					{
						// Replaces the state field and re-appends each remaining field with a
						// trailing '#'. Example: "0#5#T#C" becomes "1#5#T#C#", which still passes
						// IsLocalEmailValid.
						string saveMsg = "1#";
						for(int j = 1; j < UIMsgReceive.mLocalEmail[i].Split('#').Length; j++)
						{
							saveMsg += UIMsgReceive.mLocalEmail[i].Split('#')[j] + '#';
						}
						
						UIMsgReceive.mLocalEmail[i] = saveMsg;
						
						string saveMsg1 = string.Empty;
						//写入数据到文件
						for(int j = 0; j < UIMsgReceive.mLocalEmail.Count; j ++)
						{
							// Every entry is written, each followed by '@', to a file named after
							// the main character.
							saveMsg1 = saveMsg1 + UIMsgReceive.mLocalEmail[j] + '@'; 
						}									
						string filePath = StaticData.SavePath + "/cache/data/email/" + ((InterGhost)Global.mInterClient.mMainCharacter).mName + ".txt";
						Global.WriteBytes(filePath, System.Text.Encoding.UTF8.GetBytes(saveMsg1.ToCharArray()));
						item.mState = 1;//已读状态
						foreach(EmailData data in mEmailDataList)
						{
							if(data.Index == item.mIndex)
							{
								data.State = 1;
								break;
							}
						}
						break;
					}
				}
			}
			
			
			SetCountLabel();			
			if(_uiMsgRec != null )
			{
				int num = mEmailNum;
				if(num > 0)
				{
					num --;
					mEmailNum = num;
					_uiMsgRec.littleMap.SetActivityParam();
					Dictionary<string,bool> EmailTipsMsg = new Dictionary<string, bool>();							
					
					if(num == 0)
						EmailTipsMsg.Add("EMail", false);
					else
						EmailTipsMsg.Add("EMail", true);
					
					MsgDispatch.SendMsg(MsgCode.INTER_UPDATE_TIPS,EmailTipsMsg,false);
				}
			}
		}
		
		
		mEmailContentTitleLab.text = "[ebdcb8]主题：[-]" + "[fe9c08]" + item.mTitle + "[-]";
		// Server mails fetch content, which arrives in GetEmailContent. Local mails build the same
		// keys and call it directly; with no items key, the reward branch is skipped.
		if(item.mIndex < 10001)
		{
			Global.mInterClient.GetMailData(item.mIndex);
		}
		else
		{
			foreach(EmailData data in mEmailDataList)
			{
				if(data.Index == item.mIndex)
				{
					Dictionary<string,object> nextwnd = new Dictionary<string, object>();
					nextwnd.Add("index", data.Index);
					nextwnd.Add("istate", data.State);
					nextwnd.Add("strContent", data.Content);
					nextwnd.Add("recivetime", data.Time);
					GetEmailContent(nextwnd);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Titles wider than 500 scroll left linearly at 20 px/s over width - 500 + 56. Example: width
	/// 700 moves 256 px in 12.8 s, then MoveOver restarts it from zero after 3 s. Narrower titles
	/// are centred: width 300 gives x = 100.
	/// </summary>
	void MoveTitle()
	{
		UIFont atlas = mEmailContentTitleLab.bitmapFont;
		if(atlas == null)
		{
			atlas = Resources.Load("GameController/Font/A750-14", typeof(UIFont)) as UIFont;
		}
		if(atlas != null)
		{
			int titlewidth = mEmailContentTitleLab.width;
			if(titlewidth > 500)
			{
				
				mEmailContentTitleLab.transform.localPosition = Vector3.zero;
				
				int moveWidth = titlewidth - 500 + 56;//需要移动的距离
				float time = moveWidth / 20f;//持续时间,20像素每秒
				
				iTween.MoveTo(mEmailContentTitleLab.gameObject, iTween.Hash("position", new Vector3(-moveWidth, 0, 0), "time", time, 
				                                                            "islocal", true, "EaseType", iTween.EaseType.linear, "oncomplete", "MoveOver",
				                                                            "oncompletetarget", this.gameObject));
				
			}
			else
			{
				int moveHalfWidth = 500 - titlewidth;
				mEmailContentTitleLab.transform.localPosition = new Vector3(moveHalfWidth / 2, 0, 0);
			}
		}
	}
	
	void MoveOver()
	{
		CancelInvoke("MoveTitle");
		Invoke("MoveTitle", 3f);
	}
	
	//查看邮件内物品的tips
	public void ShowItemTips(GameObject sender)
	{
		// Only reward icons with a non-empty mName open the tip, which is parented to the icon at
		// (48, -48).
		if( sender != null)
		{					
			RewardItem item = sender.GetComponent<RewardItem>();
			if(item != null && !string.IsNullOrEmpty(item.mName))
			{				
				ItemTipPanel.Instance.Init(null, item.mTypeID, string.Empty, true , true, -1);
				mItemTip.transform.parent = item.transform;
				mItemTip.localPosition = new Vector3(48,-48,0);
				ItemTipPanel.Instance.mTargetTip = mItemTip.gameObject;
				mItemTip.gameObject.SetActive(true);
			}
		}
	}
	
	void SetCountLabel()
	{
		// Example output: 3 unread of 10 shows green "3" / 10.
		IndexCount.text = "[00ff00]" + unread.ToString() + "[-] / " + total.ToString();
	}
	
	void ReduceUnRead()
	{
		// Keeps unread from going below zero.
		if(unread >= 1)
		{
			unread --;
		}
		else
		{
			unread = 0;
		}
	}
	
	void InitSpriteAtlas()
	{
		foreach(UISprite sprite in mItemSprite)
		{
			if(sprite != null)
			{
				sprite.atlas =  Global.ItemAtlas;
			}
		}
	}
	
	void InitEmptyPanel()
	{		
		// Fills the reward row with five empty placeholders (spacing 97, scale ≈ 0.948);
		// ClickEmail destroys them once a mail is shown.
		mEmailContentPanel.SetActive(true);
		mLingquButton.SetActive(false);
		mEmailContentTitleLab.text = "[ebdcb8]主题：[-]" +"[fe9c08]" + "无" + "[-]";
		mEmailContentTimeLab.text = "[ebdcb8]时间：[-]" +"[fe9c08]" + "无" + "[-]";
		float scale = 0.9479167f;
		float pos = 97;
		for(int k = 0; k < 5; k ++)
		{
			RewardItem rewaritem = GameObject.Instantiate(mEmailRewardItem) as RewardItem;
			rewaritem.transform.parent = mRewardTran;
			rewaritem.transform.localPosition = new Vector3(pos * k, 0, -1);
			rewaritem.transform.localScale = new Vector3(scale, scale, 1);
			rewaritem.setEmpty();
		}
		mSelect.SetActive(false);
		mContentUIPanel.transform.localPosition = vectorEmailContent;
	}
	
	public void Lingqu()
	{
		// Acts only while the button is visible. With no queued event it claims the selected
		// server mail's items.
		if (mLingquButton.activeSelf)
		{
			if(mQianWangMsg.Count == 0)
			{
				Global.mInterClient.GetMailItem(mIndex);
			}
			else
			{
				// Only the first queued event runs. A local mail stored with state "1" is
				// rewritten to "2" and saved, and the row and data become state 2, so ClickEmail
				// no longer offers the action.
				foreach(int key in mQianWangMsg.Keys)
				{
					Global.mInterClient.ServerScript(mQianWangMsg[key]);
					
					foreach(EmailItem item in mEmailItemList)
					{
						if(key == item.mIndex)
						{
							for(int i = 0; i < UIMsgReceive.mLocalEmail.Count; i++)
							{
								if(item.mIndex == 10001 + i)
								{
									string msg = UIMsgReceive.mLocalEmail[i];
									string istate = msg.Split('#')[0];
									if(istate == "1")
									{
										string saveMsg = "2#";
										for(int j = 1; j < UIMsgReceive.mLocalEmail[i].Split('#').Length; j++)
										{
											saveMsg += UIMsgReceive.mLocalEmail[i].Split('#')[j] + '#';
										}
										
										UIMsgReceive.mLocalEmail[i] = saveMsg;
										
										string saveMsg1 = string.Empty;
										//写入数据到文件
										for(int j = 0; j < UIMsgReceive.mLocalEmail.Count; j ++)
										{
											saveMsg1 = saveMsg1 + UIMsgReceive.mLocalEmail[j] + '@'; 
										}									
										string filePath = StaticData.SavePath + "/cache/data/email/" + ((InterGhost)Global.mInterClient.mMainCharacter).mName + ".txt";
										Global.WriteBytes(filePath, System.Text.Encoding.UTF8.GetBytes(saveMsg1.ToCharArray()));
										break;
									}
								}
							}
							
							item.mState = 2;
							foreach(EmailData data in mEmailDataList)
							{
								if(data.Index == item.mIndex)
								{
									data.State = 2;
									break;
								}
							}


							break;
						}
					}
					break;
				}
				
				mLingquButton.SetActive(false);
			}
			
		}
	}
	
	public void OnGetAll()
	{
		// -1 is passed as the index for claiming from all mails.
		Global.mInterClient.GetMailItem(-1);
	}
	
	public void ButtonSound()
	{
		Global.OpenCloseSound();
	}
	
	string HandleEmailContent(string content)
	{
		// Turns the [br] and [spc] markers into a newline and a space.
		content = content.Replace("[br]","\n");
		content = content.Replace("[spc]"," ");
		return content;
	}
}
