/*
 * Queues feature-tip names and shows them one at a time as instantiated NewFunPreNotice prefabs.
 * Init queues a name only if it is recognised and neither playing nor already queued. Update first
 * requests the top-right area from LittleMapAnimation, and once HaveGotTopRight grants it, plays
 * the oldest queued name. PlayCompleted destroys the notice and hands the area back when nothing
 * is left.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class NewFunctionTip : MonoBehaviour
{
	public delegate void GetTopRight();
	
	public GameObject preNotice;
	public bool isPlaying=false;
	public List<string> buffer=new List<string>();
	/// <summary>
	/// Set only by the HaveGotTopRight callback, so playback waits until the area is granted.
	/// </summary>
	private bool getTopRight=false;
	/// <summary>
	/// Stops a second GET_TOP_RIGHT request while one is pending.
	/// </summary>
	private bool tryingGetTopRight=false;

	// Update is called once per frame
	void Update ()
	{
		if(isPlaying==false)
		{
			if(buffer.Count>0)
			{
				if(getTopRight==false)
				{
					TryGetTopRight();
				}
				else
				{
					// Remove deletes the first matching entry, which is the one just started
					// because queued names are unique.
					var items=buffer.ToArray();
					isPlaying=true;
					PlayFuntionTip(items[0]);
					buffer.Remove(items[0]);
				}
			}
		}
		else if(buffer.Count>0 && preNotice!=null)
		{
			// Speeds up the current notice while more tips are waiting.
			preNotice.GetComponent<NewFunPreNotice>().animType=NewFunPreNotice.AnimationType.FAST;
		}
	}

	private void TryGetTopRight()
	{
		if(tryingGetTopRight)
		{
			return;
		}
		tryingGetTopRight=true;
		LittleMapAnimation.SendMsg((int)LittleMapAnimation.TaskType.GET_TOP_RIGHT,new LittleMapAnimation.MoveCompleted(HaveGotTopRight));
	}
	
	private void ReleaseTopRight()
	{
		getTopRight=false;
		LittleMapAnimation.SendMsg((int)LittleMapAnimation.TaskType.RELEASE_TOP_RIGHT,null);
	}

	private void PlayFuntionTip(string Icon)
	{
		// The VIP entry sets no level, so SetLevel receives null for it.
		string level=null;
		string tex_path=null;
		string generic=null;
		switch(Icon)
		{
		case "技能系统":
			tex_path="jinengxitong";
			level="6";
			generic=Icon;
			break;
		case "装备强化":
			tex_path="zhuangbeiqianghua";
			level="10";
			generic=Icon;
			break;
		case "元神系统":
			tex_path="yuanshenxitong";
			level="41";
			generic=Icon;
			break;
		case "翅膀系统":
			tex_path="chibanxitong";
			level="42";
			generic=Icon;
			break;
		case "勋章系统":
			tex_path="xunzhangxitong";
			level="44";
			generic=Icon;
			break;
		case "九重云霄":
			tex_path="jiucongyunxiao";
			level="50";
			generic=Icon;
			break;
		case "神识之塔":
			tex_path="shenshizhita";
			level="41";
			generic=Icon;
			break;
		case "VIP功能":
			tex_path="vipgongneng";
			generic=Icon;
			break;
		case "降妖除魔":
			tex_path="xiangyaofumo";
			level="29";
			generic=Icon;
			break;
		case "篝火系统":
			tex_path="gouhuoxitong";
			level="10";
			generic=Icon;
			break;
		case "BOSS挑战":
			tex_path="bosszhijia";
			level="38";
			generic=Icon;
			break;
		case "经验副本":
			tex_path="jingyanfuben";
			level="33";
			generic=Icon;
			break;
		case "三足鼎立":
			tex_path="sanzhudingli";
			level="42";
			generic=Icon;
			break;
		case "坐骑系统":
			tex_path="zuoqixitong";
			level="29";
			generic=Icon;
			break;
		case "屠魔战场":
			tex_path="tumozhanchang";
			level="39";
			generic=Icon;
			break;
		case "五行轮回":
			tex_path="wuxinglunhui";
			level="40";
			generic=Icon;
			break;
		}
		var obj=Resources.Load("NewFunction/NewFunPreNotice");
		preNotice=UnityEngine.Object.Instantiate(obj) as GameObject;
		preNotice.transform.parent=this.transform;
		preNotice.transform.localScale=Vector3.one;
		preNotice.transform.localPosition=new Vector3(-112,260,0);
		var script=preNotice.GetComponent<NewFunPreNotice>();
		script.SetLevel(level,tex_path,generic);
		// PlayCompleted clears isPlaying, which lets Update start the next entry.
		script.PlayEmergy(PlayCompleted);
	}

	public void Init(string Icon,string msg,string msgDetail)
	{
		if(Contains(Icon)&&IsValidIcon(Icon))
		{
			buffer.Add(Icon);
		}
	}

	public void OutTip()
	{
		
	}

	/// <summary>
	/// Drops queued and playing tips, clears every flag and sends RESET rather than
	/// RELEASE_TOP_RIGHT.
	/// </summary>
	private void CloseAll()
	{
		DestoryPreNotice();
		buffer.Clear();
		isPlaying=false;
		tryingGetTopRight=false;
		getTopRight=false;
		LittleMapAnimation.SendMsg((int)LittleMapAnimation.TaskType.RESET,null);
	}
	
	private void DestoryPreNotice()
	{
		if(preNotice!=null)
		{
			Destroy(preNotice);
			preNotice=null;
		}
		// Runs on every call, even when there was no notice to destroy.
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	private bool IsValidIcon(string icon)
	{
		switch(icon)
		{
		case "技能系统":
		case "装备强化":
		case "元神系统":
		case "翅膀系统":
		case "勋章系统":
		case "九重云霄":
		case "神识之塔":
		case "VIP功能":
		case "降妖除魔":
		case "篝火系统":
		case "BOSS挑战":
		case "经验副本":
		case "三足鼎立":
		case "坐骑系统":
		case "屠魔战场":
		case "五行轮回":
			return true;
		default:
			return false;
		}
	}

	private bool Contains(string Icon)
	{
		// Returns false for a duplicate, so true means the name is new to both the current notice
		// and the queue.
		if(isPlaying&&preNotice!=null&&preNotice.GetComponent<NewFunPreNotice>().function==Icon)
		{
			return false;
		}
		if(buffer.Count>0)
		{
			var items=buffer.ToArray();
			for(var i=0;i<items.Length;)
			{
				if(items[i]==Icon)
				{
					return false;
				}
				i++;
			}
		}
		return true;
	}

	private void PlayCompleted()
	{
		DestoryPreNotice();
		isPlaying=false;
		// getTopRight stays true while entries remain, so the next tip starts without a new
		// request.
		if(buffer.Count==0)
		{
			ReleaseTopRight();
		}
	}

	private void HaveGotTopRight()
	{
		getTopRight=true;
		tryingGetTopRight=false;
	}
}
