/*
 * Builds a browsing window from a JSON layout: a row of top tabs, a left list filtered by the
 * chosen tab's Type, and one right-hand image with an optional action button. In Start,
 * ShenQiShenJia fetches a version number from the server, then either downloads and caches a newer
 * JSON or reads the cached copy. It parses the JSON into three Widget lists chosen by the player's
 * job and sex. Each on-screen entry is an SQSJWidget that loads its image from bundled assets, the
 * disk cache or NetAssetsPath, and reports clicks back to its owner. OpenState's tens digit picks
 * the first top tab and its units digit the first left entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using AFEngine;
using LitJson;

/// <summary>
/// Plain record for one entry of the layout; Type groups entries across the three lists and Key
/// tells entries of one Type apart, so a left entry and its right image share both values.
/// </summary>
public class Widget
{
	public string Type;
	public string Name;
	public string Key;
	public string URL;
	public string ButtonFont;
	public string ButtonEvent;
}

/// <summary>
/// One displayed entry whose layout depends on mPos, which is "T", "L" or "R" and is set by
/// SetDate; it needs mTarget for clicks, the loading indicator and remote image paths.
/// </summary>
public class SQSJWidget : MonoBehaviour
{
	public string mPos = string.Empty;
	public UILabel mLabel;
	public UISprite mButtonBG;
	public UITexture mTexture;

	public Widget mWidget;
	public string mType;
	public string mName;
	public string mKey;
	public string mURL;
	public string mButtonFont;
	public string mButtonEvent;
	
	private string LocalSavePath;
	private string LocalFilePath;
	private ShenQiShenJia mTarget;
	
	void Awake()
	{
		// Downloaded images are cached under the app path, while URLs marked "local:" are read
		// from the bundled asset path instead.
		LocalSavePath = Global.APP_Path + "/cache/data/sqsj/";
		LocalFilePath = Global.ASSERT_PATH + "sqsj/";
	}
	
	/// <summary>
	/// Copies the Widget fields and immediately rebuilds the visuals, so the owner calls it right
	/// after instantiating a prefab, and again on the same right-hand widget each time a left entry
	/// is chosen.
	/// </summary>
	public void SetDate(Widget widget ,string pos ,ShenQiShenJia target)
	{
		mWidget = widget;
		mType = widget.Type;
		mName = widget.Name;
		mKey = widget.Key;
		mURL = widget.URL;
		mButtonFont = widget.ButtonFont;
		mButtonEvent = widget.ButtonEvent;
		mPos = pos;
		mTarget = target;
		SetLabelButtonTexture ();
	}
	
	public void Button_Click()
	{
		if (mTarget != null)
		{
			mTarget.Button_Click (this,true);
		}
	}
	
	private void SetLabelButtonTexture()
	{
		// Any mPos other than these three leaves the label, sprite and texture unchanged.
		switch(mPos)
		{
		case "T":
		{
			mLabel.text = mName;
			mButtonBG.spriteName = "shangan_hei";
			mButtonBG.MakePixelPerfect();
			break;
		}
		case "L":
		{
			mLabel.text = string.Empty;
			GetTexture();
			break;
		}
		case "R":
		{
			// Right images use ButtonFont as the label and show the button only when a ButtonEvent
			// exists, since clicking it sends that event.
			if (!string.IsNullOrEmpty(mButtonFont)){
				mLabel.text = mButtonFont;
			}else{
				mLabel.text = string.Empty;
			}
			
			if (!string.IsNullOrEmpty(mButtonEvent)){
				mButtonBG.gameObject.SetActive(true);
			}else{
				mButtonBG.gameObject.SetActive(false);
			}
			// Fixed local coordinates place the button and label together at the image's lower
			// right, with the label two units below the button.
			mButtonBG.transform.localPosition = new Vector3(680, -450);
			mLabel.transform.localPosition = new Vector3(680, -452);
			GetTexture();
			break;
		}
		}
	}
	
	/// <summary>
	/// Picks one of three sources: a "local:" URL is loaded from LocalFilePath with the marker
	/// removed; otherwise a cached file from GetSavePath is used when present; otherwise the image
	/// is fetched from the owner's NetAssetsPath plus the URL and cached only if a cache path
	/// resolved. The loading indicator is shown first in every case.
	/// </summary>
	private void GetTexture()
	{
		ShowLoading ();
		if (mURL.Contains("local:"))
		{
			string path = LocalFilePath + mURL.Replace("local:",string.Empty);
			StartCoroutine (SetTexture (path));
		}
		else
		{
			string path = GetSavePath();
			if (path != null && File.Exists(path)){
				GetCacheTexture(path);
			}else{
				bool save = path != null;
				path = mTarget.NetAssetsPath + mURL;
				StartCoroutine (SetTexture (path,save));
			}
		}
	}
	
	/// <summary>
	/// Resolves mURL inside the cache folder and returns null when it lands outside it or cannot be
	/// resolved; e.g. "icons/a.png" gives ".../cache/data/sqsj/icons/a.png", while "../a.png"
	/// resolves to ".../cache/data/a.png", which lacks the base prefix, so null.
	/// </summary>
	private string GetSavePath()
	{
		try{
			string basePath = Path.GetFullPath(LocalSavePath);
			string separator = Path.DirectorySeparatorChar.ToString();
			// The trailing separator keeps the prefix test from accepting a sibling folder whose
			// name merely begins with the same letters.
			if (!basePath.EndsWith(separator)){
				basePath += separator;
			}
			string fullPath = Path.GetFullPath(Path.Combine(basePath, mURL));
			if (!fullPath.StartsWith(basePath, StringComparison.Ordinal)){
				return null;
			}
			return fullPath;
		}catch (Exception e)
		{
			Debug.Log(e.Message);
			return null;
		}
	}
	
	/// <summary>
	/// Any read or decode failure clears the texture and leaves the loading indicator shown, since
	/// only a successful decode hides it.
	/// </summary>
	private void GetCacheTexture(string path)
	{
		if (File.Exists(path)){
			try{
				byte[] bytes = Global.ReadBytes(path);
				mTexture.mainTexture = Global.byte2texture(bytes);
				mTexture.MakePixelPerfect();
				HideLoading();
			}catch (Exception e)
			{
				mTexture.mainTexture = null;
				Debug.Log(e.Message);
			}
		}else{
			mTexture.mainTexture = null;
			Debug.Log(path);
		}
	}
	
	/// <summary>
	/// Loads through WWW, so both file and http paths work; without an owner it does nothing, and
	/// an error is only logged with the indicator still visible. Saving uses the same downloaded
	/// bytes after the texture is applied.
	/// </summary>
	private IEnumerator SetTexture(string path ,bool save = false)
	{
		if (mTarget != null)
		{
			WWW www = new WWW (path);
			yield return www;
			if (www.error != null)
			{
				Debug.Log(www.error + "\nURL = " + path);
			}
			else
			{
				mTexture.mainTexture = Global.byte2texture (www.bytes);
				mTexture.MakePixelPerfect();
				HideLoading ();
				if (save)
				{
					SaveTexture(www.bytes);
				}
			}
		}
		yield return null;
	}
	
	private void ShowLoading()
	{
		if (mTarget != null)
		{
			mTarget.mLoading.gameObject.SetActive(true);
		}
	}
	
	private void HideLoading()
	{
		if (mTarget != null)
		{
			mTarget.mLoading.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Recomputes the cache path from mURL; a null path or a write error skips caching without
	/// affecting the displayed image.
	/// </summary>
	private void SaveTexture(byte[] bytes)
	{
		try{
			string path = GetSavePath();
			if (path == null){
				return;
			}
			Global.WriteBytes(path,bytes);
		}catch (Exception e)
		{
			Debug.Log(e.Message);
		}
	}
	
	public void ButtonSound()
	{
		Global.OpenCloseSound();
	}
}

/// <summary>
/// Owns the window: loads the layout, keeps the parsed Widget lists, spawns SQSJWidget prefabs for
/// them and handles their clicks, the buy confirmation and incoming state messages.
/// </summary>
public class ShenQiShenJia : CustomBehavior
{
	public Transform mLoading;
	public GameObject mLButtonPrefab;
	public GameObject mTButtonPrefab;
	public GameObject mTexturePrefab;
	public Transform mTButtonTran;
	public Transform mLButtonTran;
	public Transform RightTextureTran;
	public Transform SelectedEffect;
	public List<SQSJWidget> AllLButtons = new List<SQSJWidget>();
	public List<SQSJWidget> AllTButtons = new List<SQSJWidget>();
	public SQSJWidget mRightTexture = new SQSJWidget();
	
	private UIPanel mLButtonClip;
	/// <summary>
	/// Tens digit is the top key, units digit the left key; 11 selects key "1" in both, and e.g. 23
	/// selects top key "2" and left key "3".
	/// </summary>
	private int OpenState = 11;
	private string mJob = string.Empty;
	private string mSex = string.Empty;
	private string mBuyMsg = string.Empty;
	/// <summary>
	/// The version and JSON are fetched from "/asset/" on Global.GetBestIP() and cached under
	/// LocalSavePath as VerFileName and JsonFileName.
	/// </summary>
	private string NetVerFile = "hjwqver.txt";
	private string LocalSavePath;
	private string VerFileName = "version.txt";
	private string JsonFileName = "hjwq.json";
	/// <summary>
	/// Both come from the JSON's "window" object: NetAssetsPath prefixes remote image URLs, and
	/// ButtonLUA is passed to IconTalk for right-button and purchase events.
	/// </summary>
	public string NetAssetsPath;
	public string ButtonLUA;
	private SQSJWidget CurTopButton;
	private SQSJWidget CurLeftButton;
	private List<Widget> TopButtons = new List<Widget>();
	private List<Widget> LeftButtons = new List<Widget>();
	private List<Widget> RightTextures = new List<Widget>();
	
	/// <summary>
	/// A non-null param must be a boxed int; it replaces the default OpenState before Start loads
	/// the layout.
	/// </summary>
	public override void Init (object param)
	{
		if (param != null) {
			OpenState = (int) param;
		}
	}

	/// <summary>
	/// Rebuilds the top tabs without sending a request, so the left list for the matching tab is
	/// built directly.
	/// </summary>
	void UpdateState(object msg)
	{
		if(msg != null)
		{
			OpenState = (int)msg;
			CreatTopButton(false);
		}
	}
	/// <summary>
	/// Listeners are added here and removed in OnDisable, so messages are handled only while the
	/// window is enabled.
	/// </summary>
	void OnEnable ()
	{
		MsgDispatch.AddListener ((int)MsgID.NPC_Talk, OnNpcTalkWindow);
		MsgDispatch.AddListener ((int)MsgID.UIUpdateBuffState, UpdateState);
	}
	
	void OnDisable()
	{
		MsgDispatch.RemoveListener ((int)MsgID.NPC_Talk, OnNpcTalkWindow);
		MsgDispatch.RemoveListener ((int)MsgID.UIUpdateBuffState, UpdateState);
	}
	
	void Awake()
	{
		LocalSavePath = Global.APP_Path + "/cache/data/sqsj/";
	}
	
	// Use this for initialization
	void Start () 
	{
		// Job and sex must be set before parsing, because they choose which left and right
		// sections and URL keys are read.
		GetJobSex ();
		mLButtonClip = mLButtonTran.GetComponent<UIPanel>();
		SelectedEffect.gameObject.SetActive (false);
		StartCoroutine (DownLoadVer ());
		// Spins the loading indicator every 0.01 seconds for the window's lifetime, visible or
		// not.
		InvokeRepeating ("SetLoading", 0, 0.01f);
	}

	void OnNpcTalkWindow (object param) 
	{
		// The payload must be a dictionary with int "windowid" and "talkid" and a string "msg";
		// only the buy-window talk of window 75 is acted on.
		Dictionary<object, object> dic = (Dictionary<object, object>)param;
		var windowid = (int)dic["windowid"];
		var talkid = (int)dic["talkid"];
		var msg = (string)dic["msg"];
		switch (windowid) 
		{
		case 75:
		{
			switch (talkid) 
			{
			case (int)NPC_WINDOWS.SHENQISHENJIA_BUYWINDOW :
			{
				ShowConfirmWindow(msg);
				break;
			}
				
			}
			break;
		}
		}
	}
	
	/// <summary>
	/// Keeps the text before the first '?' and splits it on '#', needing at least three parts; e.g.
	/// "T#B#R?x" shows title "T" and body "B" and stores "R" for the purchase. Fewer parts show
	/// nothing.
	/// </summary>
	private void ShowConfirmWindow(string msg)
	{
		msg = msg.Split ('?') [0];
		string[] tmsg = msg.Split ('#');
		if (tmsg.Length > 2) {
			ConfirmWindowParam param;
			param = new ConfirmWindowParam ();
			param.windowTitle = tmsg [0];
			param.text = tmsg [1];
			mBuyMsg = tmsg [2];
			param.enterTitle = "确 认";
			param.closeTitle = "取 消";
			param.clickbutton = new ConfirmWindow.OKorCancle (SureBuySQSJ);
			MsgDispatch.SendMsg ((int)MsgID.UICommonConfirmWindow, param, false);
		}
	}
	
	/// <summary>
	/// On confirm, sends the stored reply through ButtonLUA and clears it; on cancel it stays until
	/// the next confirm window overwrites it.
	/// </summary>
	private void SureBuySQSJ(bool result)
	{
		if (result)
		{
			Global.mInterClient.IconTalk(ButtonLUA,string.Empty,mBuyMsg);
			mBuyMsg = string.Empty;
		}
	}
	
	/// <summary>
	/// For "T" and "L", a click on the widget that is already current is ignored.
	/// </summary>
	public void Button_Click(SQSJWidget widget , bool sendmsg = true)
	{
		switch (widget.mPos)
		{
		case "T":
		{
			if(CurTopButton != widget)
			{
				// Highlights every top tab carrying the clicked key and resets the rest.
				foreach(SQSJWidget s in AllTButtons)
				{
					if (s.mKey == widget.mKey)
					{
						s.mButtonBG.spriteName = "shangan_hong";
					}
					else
					{
						s.mButtonBG.spriteName = "shangan_hei";
					}
					s.mButtonBG.MakePixelPerfect();
				}
				// With sendmsg the tab only sends "open" plus its Type and leaves the left list as
				// it is; without it the left list is rebuilt here.
				if (sendmsg)
				{
					Global.mInterClient.IconTalk("hjwq",string.Empty,"open" + widget.mType);
				}
				else
				{
					CreatLeftButton(widget);
				}
				CurTopButton = widget;
			}
			break;
		}
		case "L":
		{
			if(CurLeftButton != widget)
			{
				SelectedEffect.gameObject.SetActive(true);
				// Places the selection marker 25 units right of and 5 below the clicked button.
				SelectedEffect.localPosition = new UnityEngine.Vector3(widget.transform.localPosition.x + 25,widget.transform.localPosition.y - 5);
				ShowRightTexture (widget);
				CurLeftButton = widget;
			}
			break;
		}
		case "R":
		{
			// mButtonEvent is sent unchanged through ButtonLUA.
			Global.mInterClient.IconTalk(ButtonLUA,string.Empty,widget.mButtonEvent);
			break;
		}
		}
	}
	
	/// <summary>
	/// Replaces all top tabs, 170 units apart, then clicks each whose key equals OpenState / 10;
	/// e.g. 11 selects "1". The new widgets never equal CurTopButton, so the match always counts as
	/// a fresh click.
	/// </summary>
	private void CreatTopButton(bool sendmsg = true)
	{
		ClearTopButton ();
		for (int i = 0;i < TopButtons.Count;i++)
		{
			GameObject go = Instantiate(mTButtonPrefab) as GameObject;
			go.transform.parent = mTButtonTran;
			go.transform.localScale = new Vector3(1,1,1);
			go.transform.localPosition = new Vector3(170 * i,0);
			SQSJWidget temp = go.GetComponent<SQSJWidget>();
			AllTButtons.Add(temp);
			temp.SetDate(TopButtons[i],"T",this);
		}
		
		foreach(SQSJWidget s in AllTButtons)
		{
			if(s.mKey == ((int)(OpenState / 10)).ToString())
			{
				Button_Click(s, sendmsg);
			}
		}
	}
	
	/// <summary>
	/// Builds left buttons only for entries of the clicked tab's Type, stacked 146 units apart,
	/// then clicks the one keyed by OpenState's units digit, or "1" at 11. A non-default state
	/// resets to 11 once used, so 23 selects "3" only this time.
	/// </summary>
	private void CreatLeftButton(SQSJWidget clickedtop)
	{
		ClearLeftButton ();
		for (int i = 0;i < LeftButtons.Count;i++)
		{
			if(LeftButtons[i].Type == clickedtop.mWidget.Type)
			{
				GameObject go = Instantiate(mLButtonPrefab) as GameObject;
				go.transform.parent = mLButtonTran;
				go.transform.localScale = new Vector3(1,1,1);
				go.transform.localPosition = new Vector3(0,-146 * AllLButtons.Count);
				SQSJWidget temp = go.GetComponent<SQSJWidget>();
				AllLButtons.Add(temp);
				temp.SetDate(LeftButtons[i],"L",this);
			}
		}
		
		SetLeftButtonsClip ();
		
		string key = "1";
		if(OpenState != 11)
		{
			key = (OpenState % 10).ToString();
			OpenState = 11;
		}
		

		foreach(SQSJWidget s in AllLButtons)
		{
			if(s.mKey == key)
			{
				Button_Click(s);
			}
		}
	}
	
	/// <summary>
	/// Loads the entry matching the left button's Type and Key into the single right-hand widget,
	/// creating it from the prefab when mRightTexture is null; if several match, the last stays
	/// displayed.
	/// </summary>
	private void ShowRightTexture(SQSJWidget clickedleft)
	{
		for (int i = 0;i < RightTextures.Count;i++)
		{
			if (RightTextures[i].Type ==clickedleft.mWidget.Type && RightTextures[i].Key == clickedleft.mWidget.Key)
			{
				if(mRightTexture == null)
				{
					GameObject go = Instantiate(mTexturePrefab) as GameObject;
					go.transform.parent = RightTextureTran;
					go.transform.localScale = new Vector3(1,1,1);
					go.transform.localPosition = new Vector3(50,-50,0);
					mRightTexture = go.GetComponent<SQSJWidget>();
				}
				mRightTexture.SetDate(RightTextures[i],"R",this);
			}
		}
	}
	
	/// <summary>
	/// Destroy is deferred to the end of the frame, so destroying children while iterating the
	/// transform works; clearing AllTButtons means only new widgets are matched afterwards.
	/// </summary>
	private void ClearTopButton()
	{
		foreach (Transform item in mTButtonTran)
		{
			Destroy(item.gameObject);
		}

		AllTButtons.Clear();
	}
	
	/// <summary>
	/// A child named "Select" is kept but hidden rather than destroyed.
	/// </summary>
	private void ClearLeftButton()
	{
		foreach (Transform item in mLButtonTran)
		{
			if(item.name != "Select")
			{
				Destroy(item.gameObject);
			}
			else
			{
				item.gameObject.SetActive(false);
			}
		}

		AllLButtons.Clear();
	}
	
	/// <summary>
	/// Resets the list panel's position and clip region on each rebuild, so every new list starts
	/// from the same view.
	/// </summary>
	private void SetLeftButtonsClip()
	{
		mLButtonTran.localPosition = new Vector3 (170,-85,0);
		mLButtonClip.clipOffset   = new Vector2 (0f, 4f);
		mLButtonClip.baseClipRegion = new Vector4 (0f, -196, 342, 546);
		mLButtonClip.clipSoftness = new Vector2(1, 1);
	}
	
	/// <summary>
	/// The server version decides in GetVerUrl whether to download the JSON or use the cache; a
	/// request error is only logged and no buttons are built.
	/// </summary>
	private IEnumerator DownLoadVer()
	{
		string url = "http://" + Global.GetBestIP () + "/asset/" + NetVerFile;
		WWW www = new WWW (url);
		yield return www;
		if (www.error != null) {
			Debug.Log (www.error + "\nURL = " + url);
		} else {
			GetVerUrl (www.text);
		}
	}
	
	/// <summary>
	/// A non-numeric server version shows an alert and loads nothing. Server "6" against cached "5"
	/// downloads; equal or lower reads the cache, and a missing cache counts as 0.
	/// </summary>
	private void GetVerUrl (string msg)
	{
		msg = msg.Trim ();
		int netver = 0;
		if (int.TryParse (msg, out netver)) {
			
			int localver = GetLocalVer ();

			if (netver > localver) {
				// The trimmed text is what is written to the version file after the JSON download.
				byte[] netverbytes = Encoding.UTF8.GetBytes(msg);
				StartCoroutine(GetNetJson(netverbytes));//本地数据版本低，下载网络配置数据
			} else {
				string jsontext = GetLocalJson();//读取本地配置数据
				GetJsonDate(jsontext);
			}
		} else {
			Global.Alert("服务器异常，请联系管理员！");
		}
	}
	
	/// <summary>
	/// Empties and refills the three lists from "window", skipping missing keys; malformed JSON or
	/// a non-string value throws, is logged with the text, and leaves the lists as far as they got,
	/// with no tabs built.
	/// </summary>
	private void GetJsonDate(string text)
	{
		TopButtons.Clear();
		LeftButtons.Clear();
		RightTextures.Clear();
		
		try
		{
			JsonData json = JsonMapper.ToObject(text.Trim());
			if(json != null)
			{
				if (LoginController.JsonDataContainsKey (json, "window")) 
				{
					JsonData def = json ["window"];
					if (def != null) 
					{
						if (LoginController.JsonDataContainsKey (def, "urltitle")) {
							NetAssetsPath = (string)def ["urltitle"];
						}
						
						if (LoginController.JsonDataContainsKey (def, "script")) {
							ButtonLUA = (string)def ["script"];
						}
						
						if (LoginController.JsonDataContainsKey (def, "top")) 
						{
							JsonData top = def ["top"];
							if (top != null) 
							{
								if (LoginController.JsonDataContainsKey (top, "button")) 
								{
									JsonData button = top ["button"];
									if (button != null) 
									{
										for (int i = 0; i < button.Count; i++) 
										{
											JsonData data = button [i];
											if (data != null) 
											{
												Widget mdata = new Widget ();

												if (LoginController.JsonDataContainsKey (data, "name")) {
													mdata.Name = (string)data ["name"];
												}

												if (LoginController.JsonDataContainsKey (data, "type")) {
													mdata.Type = (string)data ["type"];
												}

												if (LoginController.JsonDataContainsKey (data, "key")) {
													mdata.Key = (string)data ["key"];
												}

												TopButtons.Add (mdata);
											}
										}
									}
								}
							}
						}

						if (LoginController.JsonDataContainsKey (def, "left")) 
						{
							JsonData left = def ["left"];
							if (left != null) 
							{
								// Entries from the mJob section come first, then the "shenjie"
								// entries shared by every job, both in one list.
								if (LoginController.JsonDataContainsKey (left, mJob)) 
								{
									JsonData job = left [mJob];
									if (job != null) 
									{
										if (LoginController.JsonDataContainsKey (job, "button")) 
										{
											JsonData button = job ["button"];
											if (button != null) 
											{
												for (int i = 0; i < button.Count; i++) 
												{
													JsonData data = button [i];
													if (data != null) 
													{
														Widget mdata = new Widget ();
														if (LoginController.JsonDataContainsKey (data, "name")) {
															mdata.Name = (string)data ["name"];
														}

														if (LoginController.JsonDataContainsKey (data, "type")) {
															mdata.Type = (string)data ["type"];
														}

														if (LoginController.JsonDataContainsKey (data, "key")) {
															mdata.Key = (string)data ["key"];
														}

														// The URL key includes the sex, e.g. "leftmaleurl",
														// while "shenjie" entries use "lefturl" for both.
														if (LoginController.JsonDataContainsKey (data, "left" + mSex + "url")) {
															mdata.URL = (string)data ["left" + mSex + "url"];
														}

														LeftButtons.Add (mdata);
													}
												}
											}
										}
									}
								}

								if (LoginController.JsonDataContainsKey (left, "shenjie")) 
								{
									JsonData shenjie = left ["shenjie"];
									if (shenjie != null) 
									{
										if (LoginController.JsonDataContainsKey (shenjie, "button")) 
										{
											JsonData button = shenjie ["button"];
											if (button != null) 
											{
												for (int i = 0; i < button.Count; i++) 
												{
													JsonData data = button [i];
													if (data != null) 
													{
														Widget mdata = new Widget ();
														if (LoginController.JsonDataContainsKey (data, "name")) {
															mdata.Name = (string)data ["name"];
														}
														
														if (LoginController.JsonDataContainsKey (data, "type")) {
															mdata.Type = (string)data ["type"];
														}
														
														if (LoginController.JsonDataContainsKey (data, "key")) {
															mdata.Key = (string)data ["key"];
														}
														
														if (LoginController.JsonDataContainsKey (data, "lefturl")) {
															mdata.URL = (string)data ["lefturl"];
														}
														
														LeftButtons.Add (mdata);
													}
												}
											}
										}
									}
								}
							}
						}

						if (LoginController.JsonDataContainsKey (def, "right")) 
						{
							JsonData right = def ["right"];
							if (right != null) 
							{
								if (LoginController.JsonDataContainsKey (right, mJob))
								{
									JsonData job = right [mJob];
									if (job != null) 
									{
										if (LoginController.JsonDataContainsKey (job, "label")) 
										{
											JsonData label = job ["label"];
											if (label != null) 
											{
												for (int i = 0; i < label.Count; i++) 
												{
													JsonData data = label [i];
													if (data != null) 
													{
														Widget mdata = new Widget ();
														
														if (LoginController.JsonDataContainsKey (data, "name")) {
															mdata.Name = (string)data ["name"];
														}
														
														if (LoginController.JsonDataContainsKey (data, "type")) {
															mdata.Type = (string)data ["type"];
														}
														
														if (LoginController.JsonDataContainsKey (data, "key")) {
															mdata.Key = (string)data ["key"];
														}
														
														// As on the left, the URL key depends on sex, e.g.
														// "rightfemaleurl"; right entries also carry button
														// text and the event it sends.
														if (LoginController.JsonDataContainsKey (data, "right" + mSex + "url")) {
															mdata.URL = (string)data ["right" + mSex + "url"];
														}

														if (LoginController.JsonDataContainsKey (data, "button")) {
															mdata.ButtonFont = (string)data ["button"];
														}

														if (LoginController.JsonDataContainsKey (data, "buttonevent")) {
															mdata.ButtonEvent = (string)data ["buttonevent"];
														}

														RightTextures.Add (mdata);
													}
												}
											}
										}
									}
								}

								if (LoginController.JsonDataContainsKey (right, "shenjie")) 
								{
									JsonData shenjie = right ["shenjie"];
									if (shenjie != null) 
									{
										if (LoginController.JsonDataContainsKey (shenjie, "label")) 
										{
											JsonData label = shenjie ["label"];
											if (label != null) 
											{
												for (int i = 0; i < label.Count; i++) 
												{
													JsonData data = label [i];
													if (data != null) 
													{
														Widget mdata = new Widget ();
														
														if (LoginController.JsonDataContainsKey (data, "name")) {
															mdata.Name = (string)data ["name"];
														}
														
														if (LoginController.JsonDataContainsKey (data, "type")) {
															mdata.Type = (string)data ["type"];
														}
														
														if (LoginController.JsonDataContainsKey (data, "key")) {
															mdata.Key = (string)data ["key"];
														}
														
														if (LoginController.JsonDataContainsKey (data, "righturl")) {
															mdata.URL = (string)data ["righturl"];
														}
														
														if (LoginController.JsonDataContainsKey (data, "button")) {
															mdata.ButtonFont = (string)data ["button"];
														}
														
														if (LoginController.JsonDataContainsKey (data, "buttonevent")) {
															mdata.ButtonEvent = (string)data ["buttonevent"];
														}
														
														RightTextures.Add (mdata);
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			
			// Tabs are built only when at least one top entry was parsed, and the selected tab
			// sends its open request.
			if (TopButtons.Count > 0)
			{
				CreatTopButton(true);
			}
		}
		catch (Exception e)
		{
			Debug.Log(e.Message + "\n" + text);
		}
	}
	
	/// <summary>
	/// Writes the version and JSON to the cache before parsing, whatever their content; an empty
	/// body is only logged.
	/// </summary>
	private IEnumerator GetNetJson(byte[] netverbytes)
	{
		string url = "http://" + Global.GetBestIP () + "/asset/" + JsonFileName;
		WWW www = new WWW (url);
		yield return www;
		if (www.error != null) {
			Debug.Log (www.error + "\nURL = " + url);
		} else {
			SaveNetParam(netverbytes,www.bytes);
			string jsonbytestext = Encoding.UTF8.GetString(www.bytes);//转换为JSON文本
			if(!string.IsNullOrEmpty(jsonbytestext))
			{
				GetJsonDate(jsonbytestext);
			}
			else
			{
				Debug.Log("NetJsonIsNullOrEmpty");
			}
		}
	}
	
	/// <summary>
	/// Returns 0 unless both cached files exist and the version parses, so a lone version file
	/// still forces a download.
	/// </summary>
	private int GetLocalVer()
	{
		int localver = 0;
		if(File.Exists(LocalSavePath + VerFileName) && File.Exists(LocalSavePath + JsonFileName))//本地存储版本 && 本地存储配置文件
		{
			try
			{
				byte[] localverbytes = Global.ReadBytes(LocalSavePath + VerFileName);
				string localvertext = Encoding.UTF8.GetString(localverbytes);//转换为文本
				int.TryParse(localvertext,out localver);
			}
			catch (Exception e)
			{
				Debug.Log(e.Message);
			}
		}
		return localver;
	}
	
	/// <summary>
	/// Returns an empty string when the file is missing or unreadable, which leads GetJsonDate to
	/// build no tabs.
	/// </summary>
	private string GetLocalJson()
	{
		string jsonbytestext = string.Empty;
		if(File.Exists(LocalSavePath + JsonFileName))
		{
			try
			{
				byte[] jsonbytes = Global.ReadBytes(LocalSavePath + JsonFileName);
				jsonbytestext = Encoding.UTF8.GetString(jsonbytes);//转换为JSON文本
			}
			catch (Exception e)
			{
				Debug.Log(e.Message);
			}
		}
		return jsonbytestext;
	}
	
	/// <summary>
	/// Write failures are only logged; the downloaded data is still parsed for this session.
	/// </summary>
	private void SaveNetParam(byte[] netverbytes,byte[] netjsonbytes)
	{
		try
		{
			Global.WriteBytes(LocalSavePath + VerFileName, netverbytes);
			Global.WriteBytes(LocalSavePath + JsonFileName,netjsonbytes);
		}
		catch (Exception e)
		{
			Debug.Log(e.Message);
		}
	}
	
	/// <summary>
	/// Defaults to "warrior" and "male"; job 101 gives "wizard", 102 "taoist", gender 201 "female".
	/// These strings are JSON section names and URL key parts.
	/// </summary>
	private void GetJobSex ()
	{
		mJob = "warrior";
		mSex = "male";
		
		if (Global.mInterClient != null && Global.mInterClient.mMainCharacter != null) 
		{
			switch (Global.mInterClient.mMainCharacter.mJob)
			{
			case 101:
				mJob = "wizard";
				break;
			case 102:
				mJob = "taoist";
				break;
			}
			
			switch (Global.mInterClient.mMainCharacter.mGender)
			{
			case 201:
				mSex = "female";
				break;
			}
		}
	}
	
	/// <summary>
	/// Each call rotates by -8 degrees about z.
	/// </summary>
	private void SetLoading () 
	{
		mLoading.localEulerAngles += new Vector3 (0,0,-8f);
	}
}
