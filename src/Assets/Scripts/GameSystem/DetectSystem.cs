/*
 * Drives the detect score screen. On enable it fetches a version number for the main rules json
 * and compares it with the cached copy under LocalSavePath; it downloads and caches the json when
 * the server version is newer, otherwise it reads the cache. GetMainDate picks the rule row for
 * the character's level, and only then does the same version-and-cache flow run for the UI json.
 * That json fills the Title, Basic and Plug lists and asks the server for the score. The reply
 * arrives through the Msg_DetectSystem message, is cached in Global.DetectCacheParam, and is split
 * into mResultDate. It is then shown as top badges, left and right rows revealed one at a time by
 * coroutines, and a counter and bar that climb to toCount.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using LitJson;
using System;
using System.IO;
using System.Text;

public class DetectSystem : MonoBehaviour {
	
	public UILabel mPointLabel;
	public Transform mBarFont;
	public UISprite mRound;
	public UISprite mGuang;
	public Transform RoundRotaTran;

	public GameObject mRoundPrefab;
	public Transform RoundTran;
	public Transform BasicTran;
	public Transform PlugTran;

	public GameObject DragObj;

	/// <summary>
	/// Rule row chosen for the character's level. GetMainDate sets it to null before parsing, and
	/// it stays null if parsing fails or no row matches.
	/// </summary>
	public DetectParam mDetectDate = null;

	/// <summary>
	/// Target for the counter animation. ShowAllUI resets it to 0 before the rows are set up, and
	/// SetPrograssBar caps it at 100 and animates only when it is above 0.
	/// </summary>
	public int toCount = 0;

	private UIGrid RoundGrid;
	private UIGrid BaiscGrid;
	private UIPanel BaiscClip;
	private UIGrid PlugGrid;
	private UIPanel PlugClip;

	private UIScrollView mLScroll;
	private UIScrollView mRScroll;
	
	/// <summary>
	/// Current animated value, which AddCount steps from 0 up to toCount.
	/// </summary>
	private int mCount = 0;

	private int RoundCount = 0;
	private int GuangCount = 0;

	private List<mLabelDate> TitleDate = new List<mLabelDate>();
	private List<mLabelDate> BasicDate = new List<mLabelDate>();
	private List<mLabelDate> PlugDate = new List<mLabelDate>();

	/// <summary>
	/// Cache folder. Each json is stored next to a text file that holds its version number.
	/// </summary>
	private string LocalSavePath = config.APP_Path + "/cache/data/Detect/";
	private string MainVer = "mainver.txt";
	private string MainJson = "maindate.json";
	private string UIVer = "uiver.txt";
	private string UIJson = "uidate.json";

	private List<RoundType> AllRound = new List<RoundType>();

	private List<DetectObj> BasicParam = new List<DetectObj>();
	private List<DetectObj> PlugParam = new List<DetectObj>();

	/// <summary>
	/// Non-empty '_'-separated pieces of the last reply. Top badge i reads index i+4, while the
	/// left and right rows read the index given by their numeric key.
	/// </summary>
	private List<string> mResultDate = new List<string>();

	/// <summary>
	/// Starting z angle of the rotating marker, restored by HideAllObj.
	/// </summary>
	private float StartRota = 100f;

	void OnEnable()
	{
		//先获取网络标识号
		StartCoroutine(GetNetVer(MainVer));

		// Server replies for the score window come back through this message and are handled by
		// OnNpcTalkWindow.
		AFEngine.MsgDispatch.AddListener ((int)AFEngine.MsgType_AF.Msg_DetectSystem, OnNpcTalkWindow);
	}
	void OnDestroy()
	{
		AFEngine.MsgDispatch.RemoveListener ((int)AFEngine.MsgType_AF.Msg_DetectSystem, OnNpcTalkWindow);
	}

	void Start()
	{
		// The grids, panels and scroll views are looked up here, and HideAllObj and the reveal
		// coroutines use them afterwards.
		RoundGrid = RoundTran.GetComponent<UIGrid>();
		BaiscGrid = BasicTran.GetComponent<UIGrid>();
		BaiscClip = BasicTran.GetComponent<UIPanel>();
		PlugGrid = PlugTran.GetComponent<UIGrid>();
		PlugClip = PlugTran.GetComponent<UIPanel>();
		mLScroll = BasicTran.GetComponent<UIScrollView>();
		mRScroll = PlugTran.GetComponent<UIScrollView>();
		HideAllObj();		
		// The badge sprite cycles through four frames every 0.11 s for the life of the component.
		// The halo cycle every 0.19 s is stopped by HideAllObj and by the end of AddCount, and is
		// restarted by SetPrograssBar.
		InvokeRepeating("RoundChange",0f,0.11f);
		InvokeRepeating("GuangChange",0f,0.19f);
	}
	
	//开始加载并求值 并显示
	public void JianCe_Click()
	{
		HideAllObj();
		// A cached reply is reused without asking the server. Otherwise a request is sent and the
		// answer comes back through OnNpcTalkWindow.
		if(!string.IsNullOrEmpty(Global.DetectCacheParam))
		{
			GetNetDate(Global.DetectCacheParam);
		}
		else
		{
			Global.mInterClient.IconTalk("detectscore",string.Empty,"100");
		}
	}

	private void OnNpcTalkWindow(object param)
	{
		// The dictionary must hold windowid and talkid as int and msg as string; any other type
		// makes the cast throw.
		Dictionary<object,object> mDic = (Dictionary<object,object>)param;

		int windowid = (int)mDic["windowid"];
		int talkid = (int)mDic["talkid"];
		string msg =(string)mDic["msg"];
		if(windowid == (int)InterMsg.InterNPC.WindowId.Flat_DetectScore)
		{
			switch(talkid)
			{
			// Talk id 0 carries the score string. Any other id goes back through JianCe_Click,
			// which uses the cache if one exists.
			case 0:
				GetNetDate(msg);
				break;
			default:
				JianCe_Click();
				break;
			}
		}
	}

	private void GetNetDate(string msg)
	{
		// The whole message, including anything after '?', is cached for later clicks.
		if(Global.DetectCacheParam != msg)
		{
			Global.DetectCacheParam = msg;
		}
		// Only the text before the first '?' is used, and empty pieces are dropped, so later
		// indexes shift. For example, "a_b__c?x" gives ["a","b","c"].
		msg = msg.Split("?"[0])[0];
		if(!string.IsNullOrEmpty(msg))
		{
			mResultDate.Clear();
			string[] arr = msg.Split("_"[0]);
			foreach(string value in arr)
			{
				if(!string.IsNullOrEmpty(value))
				{
					mResultDate.Add(value);
				}
			}
			// Nothing is redrawn when the part before '?' is empty.
			ShowAllUI();
		}
	}

	//用适当的方式现实界面
	private void ShowAllUI()
	{
		// The total is reset before the rows are filled, so SetPrograssBar animates to whatever
		// value it holds once they are set.
		toCount = 0;

		//让顶部每个圆饼状态显示
		ShowTopQiu();
		//让左右栏每个按钮显示
		ShowLeftBasic();
		ShowRightPlug();
		//让总体和充值
		SetPrograssBar();
	}
	//设置进度条和数值显示
	private void SetPrograssBar()
	{
		mCount = 0;
		mPointLabel.text = "0";
		mBarFont.localScale = new Vector3(0.001f,1f,1f);
		mRound.fillAmount = 0f;
		// Cancelling any running count lets a repeated call restart the animation from 0.
		CancelInvoke("AddCount");
		if(toCount>0)
		{
			if(toCount>100)
			{toCount = 100;}
			RoundRotaTran.gameObject.SetActive(true);
			InvokeRepeating("GuangChange",0f,0.19f);
			// The counter advances one step every 0.015 s. A total of 80 takes 81 calls, about 1.2
			// s: 80 increments plus the final call.
			InvokeRepeating("AddCount",0f,0.015f);
		}
	}


	 
	//让数值逐渐增加,进度条逐渐变长
	private void AddCount()
	{
		// The final call snaps the label, bar and fill to the total, hides the marker, and stops
		// both this count and the halo cycle.
		if(mCount>=toCount)
		{
			mCount = toCount;
			mPointLabel.text = toCount.ToString();
			float t = toCount/100f;
			mBarFont.localScale = new Vector3(t,1f,1f);
			mRound.fillAmount = t;
			RoundRotaTran.gameObject.SetActive(false);
			CancelInvoke("GuangChange");
			CancelInvoke("AddCount");
		}
		else{
			mPointLabel.text = mCount.ToString();
			float t = mCount/100f;
			mBarFont.localScale = new Vector3(t,1f,1f);
			mRound.fillAmount = t;
			// The marker turns with the fill, one full turn over the whole range. At t = 0 it sits
			// at 130 degrees; at t = 0.5 it sits at -50.
			RoundRotaTran.localEulerAngles = new Vector3(0f,0f,(130f-t*360f));
			mCount++;
		}
	}

	//圆饼轮流显示
	private void RoundChange()
	{
		RoundCount ++;
		// The counter runs 1, 2, 3, 0 and repeats, so the sprites quan0 to quan3 are used in turn.
		if(RoundCount>3)
		{
			RoundCount = 0;
		}
		mRound.spriteName = "quan"+RoundCount.ToString();
	}
	//光环轮流显示
	private void GuangChange()
	{
		GuangCount ++;
		if(GuangCount>3)
		{
			GuangCount = 0;
		}
		mGuang.spriteName = "guang"+GuangCount.ToString();
	}

	//顶部圆饼显示
	private void ShowTopQiu()
	{
		for(int i=0;i<TitleDate.Count;i++)
		{
			// An item is created only when the list is shorter than the data, and it is kept for
			// reuse on later calls.
			if(AllRound.Count <= i)
			{
				//增加item
				GameObject mTargetObj = (GameObject)GameObject.Instantiate(mRoundPrefab);
				mTargetObj.transform.parent = RoundTran;
				mTargetObj.transform.localScale = Vector3.one;
				mTargetObj.transform.localPosition = Vector3.zero;
				RoundType mTargetParam = mTargetObj.GetComponent<RoundType>();
				AllRound.Add(mTargetParam);
				AllRound[i] = mTargetParam;
			}
			AllRound[i].gameObject.SetActive(false);
			// Badge i reads reply index i+4. If the reply is too short, SetState is skipped and
			// the badge keeps its previous look.
			if(mResultDate.Count>i+4)
			{
				AllRound[i].SetState(TitleDate[i],mResultDate[i+4]);
			}
		}
		RoundTran.localPosition = new Vector3(-304f,191f,0f);
		StartCoroutine(ShowTop(0,0f));
	}
	//左边底部显示
	public void ShowLeftBasic()
	{
		for(int i=0;i<BasicDate.Count;i++)
		{
			if(BasicParam.Count <= i)
			{
				//增加item
				GameObject mTargetObj = (GameObject)GameObject.Instantiate(DragObj);
				mTargetObj.transform.parent = BasicTran;
				mTargetObj.transform.localScale = Vector3.one;
				mTargetObj.transform.localPosition = Vector3.zero;
				DetectObj mTargetParam = mTargetObj.GetComponent<DetectObj>();
				BasicParam.Add(mTargetParam);
				BasicParam[i] = mTargetParam;
			}
			int key = 0;
			// A key that is not a number leaves key at 0, so the row reads mResultDate[0] and mKey
			// keeps its old value.
			if(int.TryParse(BasicDate[i].Key,out key))
			{
				BasicParam[i].mKey = key;
			}
			BasicParam[i].gameObject.SetActive(false);
			// A row whose key is past the end of the reply gets no SetDate call. The last argument
			// is true for left rows and false for right rows.
			if(mResultDate.Count>key)
			{
				BasicParam[i].SetDate(this,BasicDate[i],mResultDate[key],true);
			}
		}
		// The list position is reset before the reveal starts.
		BasicTran.localPosition = new Vector3(0f,103f,0f);
		StartCoroutine(ShowLeft(0,0f));
	}
	
	//底部右边显示
	public void ShowRightPlug()
	{
		for(int i=0;i<PlugDate.Count;i++)
		{
			if(PlugParam.Count <= i)
			{
				//增加item
				GameObject mTargetObj = (GameObject)GameObject.Instantiate(DragObj);
				mTargetObj.transform.parent = PlugTran;
				mTargetObj.transform.localScale = Vector3.one;
				mTargetObj.transform.localPosition = Vector3.zero;
				DetectObj mTargetParam = mTargetObj.GetComponent<DetectObj>();
				PlugParam.Add(mTargetParam);
				PlugParam[i] = mTargetParam;
			}

			int key = 0;
			if(int.TryParse(PlugDate[i].Key,out key))
			{
				PlugParam[i].mKey = key;
			}
			PlugParam[i].gameObject.SetActive(false);
			if(mResultDate.Count>key)
			{
				PlugParam[i].SetDate(this,PlugDate[i],mResultDate[key],false);
			}
		}
		PlugTran.localPosition = new Vector3(0f,103f,0f);
		StartCoroutine(ShowRight(0,0f));
	}

	private void ReGridRound()
	{
		RoundGrid.cellWidth = 86;
		RoundGrid.Reposition();
	}
	
	private void ReGridBasic()
	{
		// Called after each row is revealed, so the grid is re-laid and its clip offset and region
		// are reset every step.
		BaiscGrid.cellHeight = 86;
		BaiscGrid.Reposition();
		BaiscClip.clipOffset = new Vector2(0,0);
		BaiscClip.baseClipRegion = new Vector4(0f,-130f,600f,350f);
	}
	
	private void ReGridPlug()
	{
		PlugGrid.cellHeight = 86;
		PlugGrid.Reposition();
		PlugClip.clipOffset = new Vector2(0,0);
		PlugClip.baseClipRegion = new Vector4(0f,-130f,600f,350f);
	}

	private void HideAllObj()
	{
		foreach(RoundType value in AllRound)
		{
			value.gameObject.SetActive(false);
		}
		foreach(DetectObj value in BasicParam)
		{
			value.gameObject.SetActive(false);
		}
		foreach(DetectObj value in PlugParam)
		{
			value.gameObject.SetActive(false);
		}

		// Scrolling stays off until the reveal coroutine has shown every row.
		mLScroll.enabled = false;
		mRScroll.enabled = false;

		RoundRotaTran.localEulerAngles = new Vector3(0f,0f,StartRota);
		RoundRotaTran.gameObject.SetActive(false);

		// SpringPanel is looked up on the grid objects. Disabling it stops any spring motion left
		// over from an earlier scroll.
		SpringPanel sp;
		sp = BaiscGrid.GetComponent<SpringPanel>();
		if(sp!=null)
		{sp.enabled = false;}
		sp = PlugGrid.GetComponent<SpringPanel>();
		if(sp!=null)
		{sp.enabled = false;}

		CancelInvoke("GuangChange");
		StopCoroutine("ShowTop");
		StopCoroutine("ShowLeft");
		StopCoroutine("ShowRight");
	}

	//逐渐显示上方
	private IEnumerator ShowTop(int index = 0 , float wait = 0f)
	{
		// Each step waits, shows one entry, re-lays the grid, then starts a new coroutine for the
		// next index with a 0.2 s wait. The chain ends when index reaches the list count.
		yield return new WaitForSeconds(wait);
		if(AllRound.Count>index)
		{
			AllRound[index].gameObject.SetActive(true);
			ReGridRound();
			index ++;
			StartCoroutine(ShowTop(index,0.2f));
		}
		else
		{
			StopCoroutine("ShowTop");
		}
	}
	//逐渐显示左下角
	private IEnumerator ShowLeft(int index = 0 , float wait = 0f)
	{
		yield return new WaitForSeconds(wait);
		if(BasicParam.Count>index)
		{
			BasicParam[index].gameObject.SetActive(true);
			ReGridBasic();
			index ++;
			StartCoroutine(ShowLeft(index,0.2f));
		}
		else
		{
			StopCoroutine("ShowLeft");
			// Scrolling is turned on only after the last row is shown.
			mLScroll.enabled = true;
		}
	}
	//逐渐显示右下角
	private IEnumerator ShowRight(int index = 0 , float wait = 0f)
	{
		yield return new WaitForSeconds(wait);
		if(PlugParam.Count>index)
		{
			PlugParam[index].gameObject.SetActive(true);
			ReGridPlug();
			index ++;
			StartCoroutine(ShowRight(index,0.2f));
		}
		else
		{
			StopCoroutine("ShowRight");
			mRScroll.enabled = true;
		}
	}

	//获取数据文件：
	//获取网络版id
	private IEnumerator GetNetVer(string verfilename)
	{
		// The version file and its json are fetched from the same folder on the host returned by
		// Global.GetBestIP.
		string url = "http://" + Global.GetBestIP () + "/asset/csby/data/json/Detect/" + verfilename;
		WWW www = new WWW(url);
		yield return www;

		if(www.error != null)
		{
			Debug.Log(www.error + "\nURL = "+url);
		}
		else if(!string.IsNullOrEmpty(www.text))
		{
			int netver = 0;
			// A reply that is not a number is only logged, and the loading chain stops there.
			if(int.TryParse(www.text,out netver))
			{
				if(verfilename == MainVer)
				{
					// The cached version counts as 0 when either the version file or the json is
					// missing, so any server version above 0 triggers a download.
					if(netver>GetLocalVer(LocalSavePath+MainVer,LocalSavePath+MainJson))
					{
						//从网络获取json文件，获取成功后写入version
						StartCoroutine(GetNetJson(MainJson, MainVer, www.text));
				}
					else
					{
						//读取本地文件
						string text = GetLocalJson(LocalSavePath+MainJson);
						GetMainDate(text);
					}
				}
				else if(verfilename == UIVer)
				{
					if(netver>GetLocalVer(LocalSavePath+UIVer,LocalSavePath+UIJson))
					{
						//从网络获取json文件，获取成功后写入version
						StartCoroutine(GetNetJson(UIJson, UIVer, www.text));
					}
					else
					{
						//读取本地文件
						string text = GetLocalJson(LocalSavePath+UIJson);
						GetUIDate(text);
					}
				}
			}
			else
			{
				Debug.Log(www.text);
			}
		}
		else{
			Debug.Log("NetVerIsNullOrEmpty");
		}
	}
	//根据网络版id获取分数规则
	private IEnumerator GetNetJson(string filename, string verfilename, string netver)
	{
		string url = "http://" + Global.GetBestIP () + "/asset/csby/data/json/Detect/" + filename;
		WWW www = new WWW(url);
		yield return www;
		
		if(www.error != null)
		{
			Debug.Log(www.error + "\nURL = "+url);
		}
		else{
			// The json and its version are both saved before parsing, even when the body is empty.
			// Write errors are only logged inside SaveNetParam.
			SaveNetParam(LocalSavePath+filename,www.text);
			SaveNetParam(LocalSavePath+verfilename,netver);
			if(!string.IsNullOrEmpty(www.text))
			{
				if(filename == MainJson)
				{
					GetMainDate(www.text);
				}
				else if(filename == UIJson)
				{
					GetUIDate(www.text);
				}
			}
			else{
				Debug.Log("NetJsonIsNullOrEmpty");
			}
		}
	}

	//获取本地版本id
	private int GetLocalVer(string verpath,string parampath)
	{
		// Returns 0 when either file is missing, the read throws, or the text is not a number.
		int localver = 0;
		if(File.Exists(verpath)&&File.Exists(parampath))
		{
			try
			{
				byte[] bytes = Global.ReadBytes(verpath);
				string text = System.Text.Encoding.UTF8.GetString(bytes);
				int.TryParse(text,out localver);
			}
			catch(System.Exception label_mes)
			{
				Debug.Log(label_mes.Message);
			}
		}
		return localver;
	}
	//获取本地分数规则
	private string GetLocalJson(string path)
	{
		// Returns an empty string when the file is missing or the read throws.
		string text = string.Empty;
		if(File.Exists(path))
		{
			try
			{
				byte[] bytes = Global.ReadBytes(path);
				text = System.Text.Encoding.UTF8.GetString(bytes);
			}
			catch(System.Exception label_mes)
			{
				Debug.Log(label_mes.Message);
			}
		}
		return text;
	}
	
	//保存本免费系统数据文件的版本号 或者 规则
	private void SaveNetParam(string savepath,string savestring)
	{
		try
		{
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(savestring);
			Global.WriteBytes(savepath, bytes);
		}
		catch(System.Exception label_mes)
		{
			Debug.Log(label_mes.Message);
		}
	}

	//获取主分数json
	private void GetMainDate(string text)
	{
		// Clearing first means a failed parse, or a level that reaches no row, leaves no rule set,
		// and the UI json is then never requested.
		mDetectDate = null;
		List<DetectParam> mtempDate = new List<DetectParam>();
		try
		{		
			JsonData mjson = JsonMapper.ToObject(text.Trim());		
			if(LoginController.JsonDataContainsKey(mjson,"date"))
			{
				JsonData jd = mjson["date"];
				if(jd!=null)
				{
					for(int i=0;i<jd.Count;i++)
					{
						JsonData label_jd = jd[i];
						DetectParam label_param = new DetectParam();
						// Every field is read through a string cast. A missing key or a value that
						// is not a string throws, and the catch below drops all rows.
						string label_temp = (string)label_jd["PLv"];
						int.TryParse(label_temp,out label_param.PLv);
						label_temp = (string)label_jd["VIP"];
						int.TryParse(label_temp,out label_param.VIP);
						label_temp = (string)label_jd["zjjn"];
						int.TryParse(label_temp,out label_param.zjjn);
						label_temp = (string)label_jd["JJ"];
						int.TryParse(label_temp,out label_param.JJ);
						label_temp = (string)label_jd["SQLv"];
						int.TryParse(label_temp,out label_param.SQLv);
						label_temp = (string)label_jd["ELv"];
						// Only values containing '_' are split, so a single number such as "5"
						// adds nothing, while "3_7_" gives [3,7]. Pieces that are not numbers add
						// 0.
						if(!string.IsNullOrEmpty(label_temp) && label_temp.Contains("_"))
						{
							string[] yy = label_temp.Split('_');
							foreach(string y in yy)
							{
								if(!string.IsNullOrEmpty(y))
								{
									int t = 0;
									int.TryParse(y,out t);
									label_param.ELv.Add(t);
								}
							}
						}
						label_temp = (string)label_jd["WLv"];
						int.TryParse(label_temp,out label_param.WLv);
						label_temp = (string)label_jd["MtGr"];
						int.TryParse(label_temp,out label_param.MtGr);
						label_temp = (string)label_jd["MlLv"];
						int.TryParse(label_temp,out label_param.MlLv);
						label_temp = (string)label_jd["UpgLv"];
						int.TryParse(label_temp,out label_param.UpgLv);
						label_temp = (string)label_jd["GemLv"];
						int.TryParse(label_temp,out label_param.GemLv);
						label_temp = (string)label_jd["YSLv"];
						int.TryParse(label_temp,out label_param.YSLv);
						label_temp = (string)label_jd["PrStar"];
						int.TryParse(label_temp,out label_param.PrStar);	
						label_temp = (string)label_jd["Add"];
						if(!string.IsNullOrEmpty(label_temp) && label_temp.Contains("_"))
						{
							string[] yy = label_temp.Split('_');
							foreach(string y in yy)
							{
								if(!string.IsNullOrEmpty(y))
								{
									int t = 0;
									int.TryParse(y,out t);
									label_param.Add.Add(t);
								}
							}
						}
						mtempDate.Add(label_param);
					}
					if(Global.mInterClient != null && Global.mInterClient.mMainCharacter != null)
					{
						// Rows are scanned from the end, so the last row whose PLv the effective
						// level reaches is chosen. Each reborn level adds 100, so level 50 with
						// reborn 1 gives 150.
						for(int count = mtempDate.Count-1;count>=0;count -- )
						{
							if(Global.mInterClient.mMainCharacter.mLevel + Global.mInterClient.mMainCharacter.mRebornLevel*100>=mtempDate[count].PLv)
							{
								mDetectDate = mtempDate[count];
								// Only a matching row moves the flow on to the UI version check.
								StartCoroutine(GetNetVer(UIVer));
								break;
							}
						}
					}

				}
			}
		}
		catch(System.Exception label_mes)
		{
			Debug.Log(label_mes.Message);
		}
	}
	//获取UIjson
	private void GetUIDate(string text)
	{
		try
		{		
			JsonData mjson = JsonMapper.ToObject(text.Trim());			
			if(mjson!=null)
			{
				if(LoginController.JsonDataContainsKey(mjson,"Title"))
				{
					JsonData label_Title = mjson["Title"];
					if(label_Title!=null)
					{
						// Each list is cleared only when its section is present, so a missing
						// section keeps the previous entries.
						TitleDate.Clear();
						for(int i=0;i<label_Title.Count;i++)
						{
							JsonData labeljs = label_Title[i];
							mLabelDate label_mLabelDate = new mLabelDate();
							if(LoginController.JsonDataContainsKey(labeljs,"key"))
							{
								label_mLabelDate.Key = (string)labeljs["key"];
							}
							if(LoginController.JsonDataContainsKey(labeljs,"title"))
							{
								label_mLabelDate.Title = (string)labeljs["title"];
							}
							TitleDate.Add(label_mLabelDate);
						}
					}
				}
				
				if(LoginController.JsonDataContainsKey(mjson,"Basic"))
				{
					JsonData label_Basic = mjson["Basic"];
					if(label_Basic!=null)
					{
						BasicDate.Clear();
						for(int i=0;i<label_Basic.Count;i++)
						{
							JsonData labeljs = label_Basic[i];
							mLabelDate label_mLabelDate = new mLabelDate();
							if(LoginController.JsonDataContainsKey(labeljs,"key"))
							{
								label_mLabelDate.Key = (string)labeljs["key"];
							}
							if(LoginController.JsonDataContainsKey(labeljs,"title"))
							{
								label_mLabelDate.Title = (string)labeljs["title"];
							}
							if(LoginController.JsonDataContainsKey(labeljs,"titlesize"))
							{
								// Sizes arrive as strings. A bad number leaves the field at 0.
								int.TryParse((string)labeljs["titlesize"],out label_mLabelDate.TitleSize);
							}
							if(LoginController.JsonDataContainsKey(labeljs,"text"))
							{
								label_mLabelDate.Text = (string)labeljs["text"];
							}
							if(LoginController.JsonDataContainsKey(labeljs,"textsize"))
							{
								int.TryParse((string)labeljs["textsize"],out label_mLabelDate.TextSize);
							}
							if(LoginController.JsonDataContainsKey(labeljs,"tiptext"))
							{
								label_mLabelDate.Tip = (string)labeljs["tiptext"];
							}
							if(LoginController.JsonDataContainsKey(labeljs,"eventtext0"))
							{
								label_mLabelDate.EventText0 = (string)labeljs["eventtext0"];
							}
							if(LoginController.JsonDataContainsKey(labeljs,"eventtext1"))
							{
								label_mLabelDate.EventText1 = (string)labeljs["eventtext1"];
							}
							if(LoginController.JsonDataContainsKey(labeljs,"eventsize"))
							{
								int.TryParse((string)labeljs["eventsize"],out label_mLabelDate.EventSize);
							}
							if(LoginController.JsonDataContainsKey(labeljs,"event"))
							{
								label_mLabelDate.Event = (string)labeljs["event"];
							}
							BasicDate.Add(label_mLabelDate);
						}	
					}
				}
				
				if(LoginController.JsonDataContainsKey(mjson,"Plug"))
				{
					JsonData label_Plug = mjson["Plug"];
					if(label_Plug!=null)
					{
						PlugDate.Clear();
						for(int i=0;i<label_Plug.Count;i++)
						{
							JsonData labeljs = label_Plug[i];
							mLabelDate label_mLabelDate = new mLabelDate();
							if(LoginController.JsonDataContainsKey(labeljs,"key"))
							{
								label_mLabelDate.Key = (string)labeljs["key"];
							}
							if(LoginController.JsonDataContainsKey(labeljs,"title"))
							{
								label_mLabelDate.Title = (string)labeljs["title"];
							}
							if(LoginController.JsonDataContainsKey(labeljs,"titlesize"))
							{
								int.TryParse((string)labeljs["titlesize"],out label_mLabelDate.TitleSize);
							}
							if(LoginController.JsonDataContainsKey(labeljs,"text"))
							{
								label_mLabelDate.Text = (string)labeljs["text"];
							}
							if(LoginController.JsonDataContainsKey(labeljs,"textsize"))
							{
								int.TryParse((string)labeljs["textsize"],out label_mLabelDate.TextSize);
							}
							if(LoginController.JsonDataContainsKey(labeljs,"tiptext"))
							{
								label_mLabelDate.Tip = (string)labeljs["tiptext"];
							}
							if(LoginController.JsonDataContainsKey(labeljs,"eventtext0"))
							{
								label_mLabelDate.EventText0 = (string)labeljs["eventtext0"];
							}
							if(LoginController.JsonDataContainsKey(labeljs,"eventtext1"))
							{
								label_mLabelDate.EventText1 = (string)labeljs["eventtext1"];
							}
							if(LoginController.JsonDataContainsKey(labeljs,"eventsize"))
							{
								int.TryParse((string)labeljs["eventsize"],out label_mLabelDate.EventSize);
							}
							if(LoginController.JsonDataContainsKey(labeljs,"event"))
							{
								label_mLabelDate.Event = (string)labeljs["event"];
							}
							PlugDate.Add(label_mLabelDate);
						}	
					}
				}
				// With the three lists loaded, the score is requested from the server. This is the
				// same request JianCe_Click sends when nothing is cached.
				if(Global.mInterClient != null)
				{
					Global.mInterClient.IconTalk("detectscore",string.Empty,"100");
				}

			}
		}		
		catch(System.Exception label_mes)
		{
			Debug.Log(label_mes.Message);
		}
	}
	
	public void ButtonSound()
	{	
		Global.OpenCloseSound();
	}

}


/// <summary>
/// One row of the main rules json. GetMainDate parses the int fields from strings and fills the two
/// lists from '_'-separated values.
/// </summary>
public class DetectParam
{
	public int PLv = 0;			//等级
	public int VIP = 0;			//vip
	public int zjjn = 0;			//战斗技能
	public int JJ = 0;
	public int SQLv = 0;				//坐骑
	public List<int> ELv = new List<int>();		//经验副本
	public int WLv = 0;				//守护灵 
	public int MtGr = 0;
	public int MlLv = 0;			//培养
	public int UpgLv = 0;			//强化
	public int GemLv = 0;			//宝石	
	public int YSLv = 0;			//元神
	public int PrStar = 0;
	public List<int> Add = new List<int>();
}

/// <summary>
/// One entry of the UI json's Title, Basic or Plug list. Key selects the reply index for rows and
/// the feature for badges, and fields missing from the json keep these defaults.
/// </summary>
public class mLabelDate
{
	public string Key = string.Empty;
	public string Title = string.Empty;
	public int TitleSize = 0;
	public string Text = string.Empty;
	public int TextSize = 0;
	public string Tip = string.Empty;
	public string EventText0 = string.Empty;
	public string EventText1 = string.Empty;
	public int EventSize = 0;
	public string Event = string.Empty;
}
