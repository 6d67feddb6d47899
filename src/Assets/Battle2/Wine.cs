/*
 * Shows one wine entry. setDetail fills the labels, cube button, icon, quality effect and bag
 * count, then may start a once-per-second countdown on the drink button. The countdown is a static
 * coroutine run on the caller's behaviour, and the label text is its only state; CountOver
 * replaces that text when it reaches zero. Button clicks send the NPC a numeric code built from
 * the entry's page position.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using System;
using InterMsg;



//酒
public class Wine : MonoBehaviour
{
	public WineUIDetail wine;
	private WineDetail detail;
	public UIDragScrollView dragsc;



	public void setDetail(WineDetail detail)
	{
		this.detail = detail;
		SetLabels();
		SetCubeActive();
		SetIconAndNumAndEffect();

		// Stops any countdown from an earlier detail so two coroutines never tick the same label.
		StopAllCoroutines();
		RefreshButtonText(wine.drinkButtonText,detail.btn_drink_state,this,CountOver);
	}

	public static  void RefreshButtonText(UILabel label,int state,MonoBehaviour behaviour,CountOverHandle countOver)
	{
		// Only state 1 counts down; otherwise the label keeps its text.
		if (state != 1)
		{
		    return;
		}

		int time=0;
		// The label must hold a raw second count here, and non-numbers give 0. Example: '-3725'
		// becomes 3725, shown as '1:2:5' because fields are not zero-padded.
		int.TryParse(label.text,out time);
		time =Mathf.Abs(time);
		label.text=SecondToHHMMSS(time);


		behaviour.StartCoroutine( countDownBtn(label,countOver));	

	}

	public void SetButtonTextAndCountDown(string msg)
	{
		// The message has the form 'text,state?...'; the text goes to both the label and detail,
		// so a later setDetail reuses it.
		string[] all = msg.Split(new char[] { '?' })[0].Split(new char[] { ',' });


		wine.drinkButtonText.text=detail.btn_drink_text=all[0];
		int.TryParse(all[1],out detail.btn_drink_state);

		SetIconAndNumAndEffect();

		StopAllCoroutines();
		RefreshButtonText(wine.drinkButtonText,detail.btn_drink_state,this,CountOver);
	}

	void CountOver()
	{
		wine.drinkButtonText.text = "喝！";
	}

	public void SetScrollView(UIScrollView sc)
	{
		dragsc.scrollView = sc;
	}

	public void CubeButtonClick()
	{
		// Example: page 2, 6 items per page and order 3 give 4009; DrinkButtonClick uses base 3000
		// (3009) and GetItemId base 1000 (1009).
		string str = (4000 + (detail.pgDetail.page - 1) * detail.pgDetail.pageItemMaxNum + detail.pgDetail.order) + string.Empty;
		Global.mInterClient.NpcTalk(detail.pgDetail.npcID, str);
	}

	public void DrinkButtonClick()
	{
		string str = (3000 + (detail.pgDetail.page - 1) * detail.pgDetail.pageItemMaxNum + detail.pgDetail.order) + string.Empty;
		Global.mInterClient.NpcTalk(detail.pgDetail.npcID, str);
	}
	public void SetIconAndNumAndEffect()
	{
		InterMsg.InterItemDef def = GetItemDef(detail.name);
		EquipUtil.AddItemEffect(wine.ItemEffect, def.mQuality);
		SetIcon(def.mIconID);
		wine.haveNum.text= GetItemNumInBag(def.mTypeID).ToString();
	}
	public int GetItemId()
	{
		return 1000 + (detail.pgDetail.page - 1) * detail.pgDetail.pageItemMaxNum + detail.pgDetail.order;
	}

	#region private

	static  int HHMMSSTOSecend( string text)
	{
		string[] all = text.Split(new char[] { ':' });
		int hour = 0;
		int minute = 0;
		int second = 0;
		// Accepts 'm:s' or 'h:m:s'; any other shape yields 0.
		if (all.Length == 2)
		{
			int.TryParse(all[0], out minute);
			int.TryParse(all[1], out second);
		}
		else
		{
			if (all.Length == 3)
			{
				int.TryParse(all[0], out hour);
				int.TryParse(all[1], out minute);
				int.TryParse(all[2], out second);
			}
		}
		return (hour*3600+minute*60+second);
	}

	static  string SecondToHHMMSS(int time)
	{
		int second =time%60;
		int minute = time/60%60;

		string check;
		int hour;
		// Under an hour the hour field is left out, and HHMMSSTOSecend reads either form back.
		if (time >= 3600)
		{
			hour=time/3600;
			check = hour+":"+minute+":"+second;
			return check;
		}
		check=minute+":"+second;
		return check;

	}

	static  IEnumerator countDownBtn(UILabel label,CountOverHandle handle)
	{
		// Decrements once per second until zero, then calls the handler; if the label held 0, it
		// ends after the first tick.
		int time = HHMMSSTOSecend(label.text);
		while (true)
		{
			yield return new WaitForSeconds(1);
			time--;
			label.text = Wine.SecondToHHMMSS(time);
			if (time <= 0)
			{
				if(handle!=null)
				{
					handle();
				}
				yield break;
			}
		}
	}

	public delegate void CountOverHandle();

	static InterItemDef GetItemDef(string name)
	{
		// Linear search by name while holding the dictionary's lock; it throws when no item
		// matches, so names must match item definitions exactly.
		lock (Global.mInterClient.mItemDesp2)
		{
			System.Collections.Generic.Dictionary<int, InterItemDef> collection = Global.mInterClient.mItemDesp2;
			foreach (int key in collection.Keys)
			{
				if ((collection[key].mName == name))
				{
					return collection[key];
				}
			}
		}
		throw new System.Exception(("Item Not Found " + name));
	}

	static int GetItemNumInBag(int typeid)
	{
		int num = 0;
		// Sums the stack counts (mZipNum) of every bag-position item with this type id; items
		// outside the bag are skipped.
		lock (Global.mInterClient.mMainCharacter.mItems)
		{
			System.Collections.Generic.Dictionary<object, object> mItems = Global.mInterClient.mMainCharacter.mItems;
			foreach (object key in mItems.Keys)
			{
				if (InterItemDef.IsPosInBag((int)key))
				{
					InterItem item = (InterItem)mItems[key];
					if (item.mTypeID == typeid)
					{
						num += item.mZipNum;
					}
				}
			}
		}
		return num;
	}
	private void SetLabels()
	{
		wine.descript.text = detail.descript;
		wine.name.text = detail.name;
		wine.exp.text = ("+" + detail.exp) + " 经验";
		wine.drinkButtonText.text = detail.btn_drink_text;
	}
	private void SetIcon(int mIconID)
	{
		MountAndWing.SetICON(wine.itemIcon, ToolsID2String.tran((uint)mIconID));
	}
	private void SetCubeActive()
	{
		// The cube button is shown whenever btn_cube_text is non-null, even if it is empty.
		bool a = !(detail.btn_cube_text == null);
		wine.cube.SetActive(a);
	}
	
	#endregion
}
