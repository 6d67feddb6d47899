/*
 * Drives an NPC panel with three tabs, a start/stop button and a countdown. setData parses a
 * server message into the point, exp and time labels, records the NPC id and decides whether the
 * countdown runs. FixedUpdate then ticks that countdown and, independently, polls the NPC every
 * ten seconds. Click handlers send NpcTalk commands with the stored NPC id, and the tab handlers
 * share ShowStat to switch sprites and panels through ChangeTopBg.
 */
using UnityEngine;
using System.Collections.Generic;

public class Toast : MonoBehaviour
{
	public const int KAOHUO = 0;
	public const int JIATAN = 1;
	public const int POSHUI = 2;
	/// <summary>
	/// Selected tab; it defaults to 0, so KAOHUO counts as selected before any click, matching
	/// Start hiding only the other two panels.
	/// </summary>
	private int ShowStat;
	
	private string mtoastdata;
	/// <summary>
	/// NPC id copied from setData's srcid; it is 0 until setData runs.
	/// </summary>
	private int mtoast;
	
	public UILabel POINT;
	public UILabel EXP;
	public UILabel TIME;
	
	private int limittime;
	private bool initflag = false;
	private float counttime = 0;
	private float dealtime = 0;
	private float refreshtime = 0;
	private int lefttime;
	
	public UISprite KAOHUOButtonBG;
	public UISprite JIATANButtonBG;
	public UISprite POSHUIButtonBG;
	public UISprite STARTButtonBG;
	public GameObject KAOHUOPanel;
	public GameObject JIATANPanel;
	public GameObject POSHUIPanel;
	private static Dictionary<string, int> qr;
	// Use this for initialization
	void Start ()
	{
		JIATANPanel.SetActive(false);
		POSHUIPanel.SetActive(false);	
	}
	void FixedUpdate(){
		
		// Dividing by timeScale keeps the count in real seconds when game time is scaled; the poll
		// fires every 10 s whether or not the countdown is running.
		refreshtime += Time.deltaTime/Time.timeScale;
		if (refreshtime >= 10)
		{
			refreshtime = 0;
			Global.mInterClient.NpcTalk(mtoast, "101");
			
		}
		
		// The countdown only runs after setData has enabled it with a positive limit.
		if (!initflag)
			return;
		
		counttime += Time.deltaTime/Time.timeScale;
		dealtime += Time.deltaTime/Time.timeScale;
		
		// The label updates once per elapsed second. Example: limittime 30 and counttime 12.4 give
		// lefttime 18; once counttime reaches 31 the countdown stops and the label keeps its last
		// value, 0.
		if (dealtime >= 1)
		{
			dealtime = 0;
			if ((int)counttime>limittime)
			{
				initflag = false;
				return;
			}
			lefttime = limittime - (int)counttime;
			if (lefttime < 0)
				lefttime = 0;
			
			TIME.text = lefttime.ToString();
			
		}
		
	}
	
	public void setData(string msg,uint srcid)
	{
		// The message has the form 'point_time_exp?flags_...'; with fewer fields or no '?' the
		// indexing throws. Example: '120_35_800?...' gives POINT 120, limittime 35 and EXP 800.
		mtoastdata = msg.Split(new char[] { '?' })[0];
		string[] all = mtoastdata.Split(new char[] { '_' });
		// A non-numeric time leaves limittime at 0, which keeps the countdown off.
		int.TryParse(all[1], out limittime);
		
		string status = msg.Split(new char[] { '?' })[1];
		
		string buttonnum = status.Split(new char[] { '_' })[0];
		
		List<int> statuslist = Global.ControlList(buttonnum);
		// A result of 1 shows the first sprite name and, given a positive limit, restarts the
		// countdown from zero; any other value shows the second sprite and stops it.
		int starttoast = Global.getControlList(statuslist,10,1);
		if (starttoast==1)
		{
			STARTButtonBG.spriteName = "guanbikaohuo";
			STARTButtonBG.gameObject.transform.localScale = Vector3.one;
			if (limittime > 0)
			{
				counttime = 0;
		        dealtime = 0;
		        initflag = true;
			}
			else
			{
				initflag = false;	
			}
			
		}
		else
		{
			STARTButtonBG.spriteName = "kaishikaohuo";
			STARTButtonBG.gameObject.transform.localScale = Vector3.one;
			initflag = false;
		}
		// Resizes the button to the new sprite's native size after the swap.
		STARTButtonBG.MakePixelPerfect();
		
		
		POINT.text = all[0];		
		EXP.text = all[2];
		TIME.text = all[1];
	

		mtoast = (int)srcid;

	}
	
	void PlaySound()
	{
		Global.OpenCloseSound();

	}

	void CloseToast()
	{
		AFUIManager.GetInstance().Close("toastpanel");
	}
	
	void kaohuo_click()
	{
		// Repeat clicks on the tab already open are ignored, as in the two handlers below.
		if (ShowStat == KAOHUO)
			return;
		ShowStat = KAOHUO;
		ChangeTopBg();
	}
	void jiatan_click()
	{
		if (ShowStat == JIATAN)
			return;
		ShowStat = JIATAN;
		ChangeTopBg();
	}
	void poshui_click()
	{
		if (ShowStat == POSHUI)
			return;
		ShowStat = POSHUI;
		ChangeTopBg();
	}
	void store_click()
	{
		Global.mInterClient.NpcShop((uint)mtoast, 0);
	}
	void OtherClick()
	{
		
	}
	
	void start_click()
	{
		// The current sprite name decides which command goes to the NPC; the sprite stays as it is
		// here, and setData is what changes it.
		switch (STARTButtonBG.spriteName)
		{
		case "kaishikaohuo":
			Global.mInterClient.NpcTalk(mtoast, "kaishi");
			STARTButtonBG.spriteName = "kaishikaohuo";
		    STARTButtonBG.gameObject.transform.localScale = Vector3.one;
			break;
		case "guanbikaohuo":
			Global.mInterClient.NpcTalk(mtoast, "guanbi");
			STARTButtonBG.spriteName = "guanbikaohuo";
		    STARTButtonBG.gameObject.transform.localScale = Vector3.one;
			break;
		}
		STARTButtonBG.MakePixelPerfect();
	}
	void sc_click()
	{
	    // Each of these six handlers sends its own fixed command string to the stored NPC id.
	    Global.mInterClient.NpcTalk(mtoast, "jiaxt");
	
	}
	void mc_click()
	{
	    Global.mInterClient.NpcTalk(mtoast, "jiazt");
	
	}
	void lc_click()
	{
	    Global.mInterClient.NpcTalk(mtoast, "jiadt");
	
	}
	void sb_click()
	{
	    Global.mInterClient.NpcTalk(mtoast, "jiaoxs");
	
	}
	void mb_click()
	{
	    Global.mInterClient.NpcTalk(mtoast, "jiaozs");
	
	}
	void lb_click()
	{
	    Global.mInterClient.NpcTalk(mtoast, "jiaods");
	
	}
	
	void ChangeTopBg()
	{
		// Exactly one tab gets the 'a' sprite and has its panel shown; the others get 'b' and are
		// hidden. Any other ShowStat value changes nothing but the resize below.
		switch (ShowStat)
		{
		case KAOHUO:
			KAOHUOButtonBG.spriteName = "biapqian_a";
			KAOHUOButtonBG.gameObject.transform.localScale = Vector3.one;
			JIATANButtonBG.spriteName = "biapqian_b";
			JIATANButtonBG.gameObject.transform.localScale = Vector3.one;
			POSHUIButtonBG.spriteName = "biapqian_b";
			POSHUIButtonBG.gameObject.transform.localScale = Vector3.one;
			KAOHUOPanel.SetActive(true);
			JIATANPanel.SetActive(false);
			POSHUIPanel.SetActive(false);
			break;
		case JIATAN:
			KAOHUOButtonBG.spriteName = "biapqian_b";
			KAOHUOButtonBG.gameObject.transform.localScale = Vector3.one;
			JIATANButtonBG.spriteName = "biapqian_a";
			JIATANButtonBG.gameObject.transform.localScale = Vector3.one;
			POSHUIButtonBG.spriteName = "biapqian_b";
			POSHUIButtonBG.gameObject.transform.localScale = Vector3.one;
			KAOHUOPanel.SetActive(false);
			JIATANPanel.SetActive(true);
			POSHUIPanel.SetActive(false);
			break;
		case POSHUI:
			KAOHUOButtonBG.spriteName = "biapqian_b";
			KAOHUOButtonBG.gameObject.transform.localScale = Vector3.one;
			JIATANButtonBG.spriteName = "biapqian_b";
			JIATANButtonBG.gameObject.transform.localScale = Vector3.one;
			POSHUIButtonBG.spriteName = "biapqian_a";
			POSHUIButtonBG.gameObject.transform.localScale = Vector3.one;
			KAOHUOPanel.SetActive(false);
			JIATANPanel.SetActive(false);
			POSHUIPanel.SetActive(true);
			break;
		}
		
		KAOHUOButtonBG.MakePixelPerfect();
		JIATANButtonBG.MakePixelPerfect();
		POSHUIButtonBG.MakePixelPerfect();
		
	}
}
