/*
 * Runs a talisman refinement window driven by the server. Start asks the "TalismanSystem" script
 * for data, and replies arrive as NPC_TALK_WINDOW messages. OnNpcTalkWindow routes them by talk id
 * to FaBaoInit (level, experience, stats, cooldown), TipsData (confirmation prompt), TimeChange
 * (new cooldown) or CritData (crit popup). Buttons send fixed commands back through IconTalk.
 * CDTime holds the cooldown seconds, counted down by the BeginCD coroutine, which each update
 * restarts; the experience bar is a scaled sprite, and the last known values are kept between
 * updates to choose its animation.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using AFEngine;

public class FaBao : MonoBehaviour
{
	#region 成员变量
	/// <summary>
	/// Help text shown by HelpButtonClick; the figures in it are display text only and are not read
	/// by the code.
	/// </summary>
	const string HELP_TEXT = "1.可选择消耗金币进行普通祭炼,或花费元宝进行高级祭炼\n" +
			"2.祭炼基础经验为" + "[ff0000]" + " 50 " + "[-],有一定几率出现暴击,获得多倍法宝经验\n" +
			"(普通祭炼有几率出现" + "[ff0000]" + " 2 " + "[-]倍暴击)\n" +
			"(高级祭炼有几率出现" + "[ff0000]" + " 2 - 5 " + "[-]倍暴击)\n" +
			"3.每次祭炼增加一定冷却时间,当冷却时间超过" + "[ff0000]" + " 4 " + "[-]小时后,才进入疲惫状态\n" +
			"4.在疲惫状态时,无法祭炼,需要等待疲惫冷却时间归零后才可继续祭炼\n" +
			"5.可花费元宝重置冷却时间,当日消除冷却时间需要花费的元宝随重置次数\n" +
			"逐渐增加,每天最多重置" + "[ff0000]" + " 5 " + "[-]次冷却时间,优先扣除绑定元宝";

	public GameObject TipsPanel;
	public GameObject ExpTex;
	public UILabel ZDL;
	public UILabel Exp;
	public UILabel CritPoint;
	public UILabel TipsText;
	public UILabel CommonJLButtonDesc;
	public UILabel ProJLButtonDesc;
	public UILabel mLabelCoolTime;
	public GameObject mLoading;
	public GameObject mFaBao;

	public List< UILabel > CurParam = new List< UILabel >();
	public List< UILabel > NextParam = new List< UILabel >();


	public List<UISprite> FaBaoName = new List<UISprite>();
	public  List<UISprite> FaBaoTex = new List<UISprite>();

	public List<UISprite> CurLevel = new List<UISprite>();
	public List<UISprite> NextLevel = new List<UISprite>();

    public List<GameObject> JobAttack = new List<GameObject>();


	/// <summary>
	/// Command taken from the last prompt and sent by YesButton.
	/// </summary>
	private string ButtonMSG = string.Empty;

	private int CDTime; 
	/// <summary>
	/// Together with nextExpSave, holds the experience and required experience from the previous
	/// update; FaBaoInit compares them to tell an exp gain from a level change.
	/// </summary>
	private int mExpSave;
	private int nextExpSave;
	/// <summary>
	/// Shared between FaBaoInit and onAnimationHalf, which finishes a level-up animation using it.
	/// </summary>
	private float ExpPercent;

	#endregion
	
	#region 系统参数	
	/// <summary>
	/// Makes the first FaBaoInit set the bar directly, without animating.
	/// </summary>
	private bool FirstOpenFaBao = true;
	#endregion
	#region 回调函数

	private void Awake() {

		// Registered in Awake and removed in OnDestroy, so it stays registered while the object is
		// disabled.
		MsgDispatch.AddListener(MSG_CODE.NPC_TALK_WINDOW, OnNpcTalkWindow);
        
	}

	private void OnDestroy() {

		MsgDispatch.RemoveListener(MSG_CODE.NPC_TALK_WINDOW, OnNpcTalkWindow );
	}

	void Start () {
		
		Global.mInterClient.IconTalk("TalismanSystem" , string.Empty, "100");
		mLabelCoolTime.text = "冷却 [fcf476]00:00:00[-]";
		CheckHasFaBao();
	}
	#endregion
	#region 事件相应

	#region 其他方法

	/// <summary>
	/// 判断是否有炼器
	/// </summary>
	private void CheckHasFaBao()
	{
		// Slot -100 in the character's items holds the talisman; jobs 100, 101 and 102 each pick
		// their sprites and show only their own JobAttack entry, and other jobs leave them
		// unchanged.
		if (Global.mInterClient.mMainCharacter.mItems.ContainsKey( -100 )  && null != Global.mInterClient && null != Global.mInterClient.mMainCharacter)
		{
			switch ( Global.mInterClient.mMainCharacter.mJob )
			{
			case 100:
				FaBaoName[0].spriteName = FaBaoName[1].spriteName="100_0";
				FaBaoTex[0].spriteName = FaBaoTex[1].spriteName="100";

                JobAttack[0].SetActive(true);
                JobAttack[1].SetActive(false);
                JobAttack[2].SetActive(false);
				break;

			case 101:
				FaBaoName[0].spriteName = FaBaoName[1].spriteName="101_0";
				FaBaoTex[0].spriteName = FaBaoTex[1].spriteName="101";

                JobAttack[0].SetActive(false);
                JobAttack[1].SetActive(true);
                JobAttack[2].SetActive(false);
				break;

			case 102:
				FaBaoName[0].spriteName = FaBaoName[1].spriteName="102_0" ;
				FaBaoTex[0].spriteName = FaBaoTex[1].spriteName="102";

                JobAttack[0].SetActive(false);
                JobAttack[1].SetActive(false);
                JobAttack[2].SetActive(true);
				break;
			}

			FaBaoName[0].MakePixelPerfect ();
			FaBaoName[1].MakePixelPerfect ();
			FaBaoTex[0].MakePixelPerfect ();
			FaBaoTex[1].MakePixelPerfect ();
		}
	}

	public void FaBaoInit(string msg)
	{
		mLoading.SetActive(false);
		// This code is checked before mFaBao is shown, so the window stays hidden.
		if(msg == "-1?_||")
		{
			Global.Alert("炼器系统尚未开启");
			return;
		}
		
		mFaBao.SetActive(true);
		
		string default_msg = msg.Split('?')[0];
		
		// These codes are compared against the whole msg, so they match only when it has no '?'
		// suffix.
		if(msg == "-1")		//无炼器或未正确穿戴法宝
		{
			Global.Alert("无炼器或未正确穿戴炼器");
			return;
		}
		else if(msg == "-2")	//祭练等级有问题
		{
			Global.Alert("炼器等级出现错误");
			return;
		}
		else if(msg == "-3")	//无法获取法宝属性
		{
			Global.Alert("无法获取炼器的属性");
			return;
		}
		else if(msg == "0")	//法宝已满级
		{
			Global.Alert("您的炼器已满级");
			return;
		}
		
		// Before '#' come the '_' fields: level, current exp, exp needed, two button texts and
		// cooldown seconds. After '#' come the next-level stats, following '='.
		string jinglian_msg = default_msg.Split('#')[0];
		string nextjinglian_param_msg = default_msg.Split('#')[1];
		
		int cur_level = 0;
		int.TryParse(jinglian_msg.Split('_')[0],out cur_level);

        // Both levels are capped at 100, so level 99 shows 100 as next and level 100 shows 100 for
        // both.
        int next_level = cur_level + 1;

        //如果是满级
        if(cur_level > 100)
            cur_level = 100;
        if(next_level > 100)
            next_level = 100;
        FaBaoUtil.SetLevel(CurLevel, cur_level);
        FaBaoUtil.SetLevel(NextLevel, next_level);

		
		int	cur_exp = 0;
		int	next_exp = 0;
		int.TryParse(jinglian_msg.Split('_')[1], out cur_exp );
		int.TryParse(jinglian_msg.Split('_')[2], out next_exp );
		
		if (FirstOpenFaBao)  { ///first open
			// The bar is 117 units wide when full; the 0.001 floor keeps it from collapsing to
			// zero width.
			ExpPercent = (float)cur_exp/(float)next_exp;
			if (ExpPercent < 0.001f)
			{
				ExpPercent = 0.001f;
			}
			ExpTex.transform.localScale = new Vector3( 117* ExpPercent, 1f, 1f);
			
			mExpSave = cur_exp;
			nextExpSave = next_exp;
			
			FirstOpenFaBao = false;
		}else {
			// The same exp needed means the same level, so the bar tweens over 0.8 s to the new
			// fraction, but only if exp changed.
			if (nextExpSave == next_exp)
			{
				if (mExpSave != cur_exp)
				{
					ExpPercent = (float)cur_exp/(float)next_exp;
					Hashtable hash = new Hashtable ();
					hash.Add ("time", 0.8f);
					hash.Add ("scale", new Vector3 ( 117* ExpPercent, 1f, 1f));
					hash.Add ("oncompleteTarget", gameObject );
					hash.Add ("easeType", iTween.EaseType.linear);
					iTween.ScaleTo (ExpTex, hash);
					mExpSave = cur_exp;
				}
			}else {
				// On a level change the bar fills to full in 0.8 − ExpPercent seconds, then
				// onAnimationHalf restarts from empty and grows to the new fraction in ExpPercent
				// seconds. For example, 30 of 200 gives ExpPercent 0.15, so 0.65 s then 0.15 s.
				ExpPercent = (float)cur_exp/(float)next_exp;
				
				Hashtable hash = new Hashtable ();
				hash.Add ("time",0.8f- ExpPercent);
				hash.Add ("scale", new Vector3 ( 117f, 1f, 1f));
				hash.Add ("oncompleteTarget", gameObject );
				hash.Add ("oncomplete", "onAnimationHalf");
				hash.Add ("oncompleteparams", next_exp);
				hash.Add ("easeType", iTween.EaseType.linear);
				iTween.ScaleTo (ExpTex, hash);
			}
		}
		
		Exp.text = jinglian_msg.Split('_')[1] + " / "+ jinglian_msg.Split('_')[2];
		CommonJLButtonDesc.text = jinglian_msg.Split('_')[3];
		ProJLButtonDesc.text = jinglian_msg.Split('_')[4];
		int.TryParse( jinglian_msg.Split('_')[5], out CDTime);
		// Both calls use the string name, which lets StopCoroutine end the countdown from an
		// earlier update before a new one begins.
		StopCoroutine("BeginCD");
		StartCoroutine("BeginCD");
		
		SetCurParam();
		SetNextParam(nextjinglian_param_msg.Split('=')[1]);
		
		if(Global.mInterClient.mMainCharacter.mItems.ContainsKey( -100 )) {
			
			InterMsg.InterItem player_fabao = (InterMsg.InterItem)Global.mInterClient.mMainCharacter.mItems[-100];
			// The shown power is the item type's base value plus the item's own value.
			ZDL.text = ( Global.mInterClient.mItemDesp2[player_fabao.mTypeID].mComatEffectiveness + player_fabao.mComat_effectiveness).ToString();
		}
	}

	public void TipsData(string msg)
	{
		TipsText.text = msg.Split('?')[0];
		// Takes the second '_' field of the first '#' group after '?': "text?a_b#c" gives "b".
		ButtonMSG = msg.Split('?')[1].Split('#')[0].Split('_')[1];
		TipsPanel.SetActive(true);
	}
	
	public void TimeChange(string msg)
	{
		int.TryParse(msg.Split('?')[0].Split('_')[0], out CDTime);
		StopCoroutine("BeginCD");
		StartCoroutine("BeginCD");
	}

	public void CritData(string msg)
	{
		// Stops a running pop so a new crit restarts from scale 5.
		iTween.Stop (CritPoint.transform.parent.gameObject);
		CritPoint.text = msg.Split('?')[0];
		CritPoint.transform.parent.gameObject.transform.localScale = new Vector3( 5, 5, 1);
		CritPoint.transform.parent.gameObject.SetActive(true);
		iTween.ScaleTo( CritPoint.transform.parent.gameObject, iTween.Hash( "scale", Vector3.one, "islocal", true, "time", 0.3f, "EaseType", iTween.EaseType.linear  ));

		// Resets the 3 s hide timer on each crit, so the popup stays until 3 s after the last one.
		CancelInvoke("HideCritPanel");
		Invoke("HideCritPanel", 3);
	}

	void  HideCritPanel()
	{
		CritPoint.transform.parent.gameObject.SetActive(false);
	}
	
	private void onAnimationHalf(int nextexp)
	{
		// Starts from near-zero width, since the full-width tween from FaBaoInit has just ended.
		ExpTex.transform.localScale = new Vector3(0.01f, 1f, 1f);
		Hashtable hash = new Hashtable ();
		hash.Add ("time", ExpPercent);
		hash.Add ("scale", new Vector3 ( 117* ExpPercent, 1f, 1f));
		hash.Add ("oncompleteTarget", gameObject);
		hash.Add ("easeType", iTween.EaseType.linear);
		iTween.ScaleTo (ExpTex, hash);
		
		// Stored only after the level-up animation, so from here on nextExpSave matches the new
		// level.
		nextExpSave = nextexp;
	}

	private void SetCurParam()
	{
		// Locks the item descriptions first, then the character's items.
		lock (Global.mInterClient.mItemDesp2)
		{
			lock (Global.mInterClient.mMainCharacter.mItems)
			{
				if(Global.mInterClient.mMainCharacter.mItems.ContainsKey( -100 ))
				{
					InterMsg.InterItem player_fabao = (InterMsg.InterItem)Global.mInterClient.mMainCharacter.mItems[-100];
					
					// Slots 0, 2 and 3 are common to all jobs; slot 4, 5 or 6 is filled by job,
					// matching SetNextParam.
					CurParam[0].text = player_fabao.mTalisman_hp.ToString();
					CurParam[2].text = player_fabao.mTalisman_ac + "-" + player_fabao.mTalisman_acm;
					CurParam[3].text = player_fabao.mTalisman_mac + "-" + player_fabao.mTalisman_macm;
					
					switch ( Global.mInterClient.mMainCharacter.mJob )
					{
					case 100:
						CurParam[4].text = player_fabao.mTalisman_dc + "-" + player_fabao.mTalisman_dcm;
						break;
						
					case 101:
						CurParam[5].text= player_fabao.mTalisman_mc + "-" + player_fabao.mTalisman_mcm;
						break;
						
					case 102:
						CurParam[6].text = player_fabao.mTalisman_sc + "-" + player_fabao.mTalisman_scm;
						break;
					}
				}
			}
		}
	}
	
	private void SetNextParam(string param)
	{
		// Maps the '_' fields: 0 goes to slot 0, 1–2 form the job attack range, 3–4 go to slot 2
		// and 5–6 to slot 3.
		NextParam[0].text = param.Split('_')[0];
		NextParam[2].text = param.Split('_')[3] + "-" + param.Split('_')[4];
		NextParam[3].text = param.Split('_')[5] + "-" + param.Split('_')[6];
		
		switch ( Global.mInterClient.mMainCharacter.mJob )
		{
		case 100:
			NextParam[4].text = param.Split('_')[1] + "-" + param.Split('_')[2];
			break;
			
		case 101:
			NextParam[5].text= param.Split('_')[1] + "-" + param.Split('_')[2];
			break;
			
		case 102:
			NextParam[6].text = param.Split('_')[1] + "-" + param.Split('_')[2];
			break;
		}
	}
	
	private IEnumerator BeginCD()
	{
		while (true) {
			// Decrements before showing, so a received 5 shows 4 at once and reaches zero four
			// seconds later.
			CDTime--;
			if( CDTime > 0 )
			{
				SetCDTime();
				yield return new WaitForSeconds( 1 );
			}
			else
			{
				mLabelCoolTime.text = "冷却 [fcf476]00:00:00[-]";
				break;
			}
		}
	}
	
	private void SetCDTime()
	{
		// 3725 gives 01:02:05; hours of 100 or more print all their digits.
		int hour = CDTime / 3600;
		int min =  CDTime % 3600 / 60;
		int sec = CDTime % 60;
		
		string local_hour = hour < 10 ? "0" + hour : hour.ToString();
		string local_min = min < 10 ?  "0" + min : min.ToString();
		string local_sec = sec < 10 ? "0" + sec : sec.ToString();
		
		mLabelCoolTime.text = "冷却 [fcf476]" + local_hour + ":" + local_min + ":" + local_sec + "[-]";
	}
	#endregion
	#region 点击事件
	public void CoolTimeButtonClick()
	{
		Global.mInterClient.IconTalk("TalismanSystem" , string.Empty, "restcd");
	}
	
	public void CommonJLButtonClick()
	{
		Global.mInterClient.IconTalk("TalismanSystem" , string.Empty, "nup");
	}
	
	public void ProJLButtonClick()
	{
		Global.mInterClient.IconTalk("TalismanSystem" , string.Empty, "suppre");
	}
	
	public void YesButton()
	{		
		Global.mInterClient.IconTalk("TalismanSystem" , string.Empty, ButtonMSG);
		TipsPanel.SetActive(false);
	}
	
	public void NoButton()
	{
		TipsPanel.SetActive(false);		
	}
	
	public void HelpButtonClick()
	{
        PubHelp.Instance.ShowHelp("炼器说明", HELP_TEXT, 99, "Default",792,412);
	}

	public void ClickSound()
	{
		Global.OpenCloseSound();
	}
	#endregion
	#endregion

    /// <summary>
    /// 服务器进入执行互动脚本
    /// </summary>
    /// <param name="param"></param>
    private void OnNpcTalkWindow(object param)
    {

        Dictionary<object, object> windowparam = (Dictionary<object, object>)param;

        int windowid = (int)windowparam["windowid"];
        int talkid = (int)windowparam["talkid"];
        string msg = (string)windowparam["msg"];

        // The trimmed msg is not passed on; each handler gets the raw msg and splits on '?'
        // itself.
        msg = msg.Split(new char[] { '?' }, System.StringSplitOptions.RemoveEmptyEntries)[0];

        if (windowid != (int)WINDOW_ID.WINDOW_FABAO)
        {
            return;
        }        

        switch (talkid)                                               //talkid
        {
            case 0:
                FaBaoInit((string)windowparam["msg"]);
                break;
            case 1:
                TipsData((string)windowparam["msg"]);
                break;
            case 2:
                TimeChange((string)windowparam["msg"]);
                break;
            case 10:
                CritData((string)windowparam["msg"]);
                break;
        }

    }
}
