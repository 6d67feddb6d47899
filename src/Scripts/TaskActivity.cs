/*
 * Loads an activity list, parses it as a JSON array even though the file is named .xml, and shows
 * it as cards. Requestor prefers a cached copy under the save path and otherwise uses the asset
 * path, then starts a WWW coroutine. The coroutine parses entries into ActivityInfo and calls
 * Show. Show lays cards out in a row, each one third of the page width, and builds one indicator
 * point per page. Clicking a point moves the highlight; clicking a card builds a '#'-separated
 * message from its fields and sends it to open the HDTS panel.
 */
using System.Collections;
using System.Collections.Generic;
using AFEngine;
using UnityEngine;

public class TaskActivity : CustomBehavior
{
	public const int PAGE_SIZE = 3;

	public UIPanel ObjPanel;
	public Transform ObjTran;
	public GameObject ObjPrefab;
	public TaskActivityPoint PointPrefab;
	public Transform PointTran;
	public List<TaskActivityPoint> DownPoints = new List<TaskActivityPoint>();
	public int Page = 0;
	public int CurPage = 0;

	private class ActivityInfo
	{
		public string ID = string.Empty;
		public string Time = string.Empty;
		public string GoPos = string.Empty;
		public string Level = string.Empty;
		public string Drop = string.Empty;
		public string Desp = string.Empty;
	}

	private readonly List<ActivityInfo> mActivities = new List<ActivityInfo>();
	private readonly Dictionary<GameObject, ActivityInfo> mCards = new Dictionary<GameObject, ActivityInfo>();

	public override void Requestor(FullShieldWindowMsg menu)
	{
		string path = InterSource.StaticData.SavePath + "/cache/data/xml/TesewanfaXml/rchd.xml";
		if (System.IO.File.Exists(path))
		{
			path = "file://" + path;
		}
		else
		{
			// Keeps the path from "TesewanfaXml/" onward, giving ASSERT_PATH plus
			// "TesewanfaXml/rchd.xml".
			path = Global.ASSERT_PATH + path.Substring(path.LastIndexOf("TesewanfaXml/"));
		}
		// Stopping earlier loads keeps a slower older request from rebuilding the cards after a
		// newer one.
		StopAllCoroutines();
		StartCoroutine(LoadActivities(path));
	}

	private IEnumerator LoadActivities(string path)
	{
		WWW www = new WWW(path);
		yield return www;
		// Cleared after the wait, so on an error the list is empty and Show removes all cards.
		mActivities.Clear();
		if (www.error != null)
		{
			Global.AFDebug(www.error);
		}
		else if (!string.IsNullOrEmpty(www.text))
		{
			// Any parse error is logged, and entries read before the error stay in the list.
			try
			{
				JsonData list = JsonMapper.ToObject(www.text);
				for (int i = 0; list != null && i < list.Count; i++)
				{
					JsonData json = list[i];
					ActivityInfo info = new ActivityInfo();
					info.ID = Read(json, "hdtsid");
					info.Time = Read(json, "hdtstime");
					info.GoPos = Read(json, "position");
					info.Level = Read(json, "level");
					info.Drop = Read(json, "reward");
					info.Desp = Read(json, "desp");
					mActivities.Add(info);
				}
			}
			catch (System.Exception ex)
			{
				Debug.Log(ex.Message);
			}
		}
		Show();
	}

	private static string Read(JsonData json, string key)
	{
		// A missing key gives an empty string; a non-string value throws, which the caller's try
		// block catches.
		return LoginController.JsonDataContainsKey(json, key) ? (string)json[key] : string.Empty;
	}

	private float PageWidth()
	{
		// For example, a clip width of 600 with softness 20 gives 640, so each card cell is about
		// 213.3 wide.
		return ObjPanel.baseClipRegion.z + ObjPanel.clipSoftness.x * 2;
	}

	private void Show()
	{
		Clear();
		float cell = PageWidth() / PAGE_SIZE;
		for (int i = 0; i < mActivities.Count; i++)
		{
			ActivityInfo info = mActivities[i];
			GameObject card = Instantiate(ObjPrefab) as GameObject;
			card.name = i.ToString("D2");
			card.transform.parent = ObjTran;
			card.transform.localScale = Vector3.one;
			// Cards never wrap; card i sits at i times the cell width, so later pages continue to
			// the right.
			card.transform.localPosition = new Vector3(i * cell, 0, 0);
			card.SetActive(true);
			UILabel label = card.GetComponentInChildren<UILabel>();
			if (label != null)
			{
				label.text = info.Desp + "\n" + info.Time + "\n" + info.Level;
			}
			UIEventListener.Get(card).onClick = OnCardClick;
			mCards[card] = info;
		}

		// Ceiling division with a minimum of one: 7 activities give (7+2)/3 = 3 pages, and 0
		// activities give 1.
		Page = Mathf.Max(1, (mActivities.Count + PAGE_SIZE - 1) / PAGE_SIZE);
		CurPage = 0;
		for (int p = 0; p < Page; p++)
		{
			TaskActivityPoint point = Instantiate(PointPrefab) as TaskActivityPoint;
			point.name = p.ToString("D2");
			point.transform.parent = PointTran;
			point.transform.localScale = Vector3.one;
			// Centres the points 30 apart; with 3 pages the offsets are -30, 0 and 30.
			point.transform.localPosition = new Vector3((p - (Page - 1) / 2f) * 30f, 0, 0);
			point.Index = p;
			point.Num.text = (p + 1).ToString();
			UIEventListener.Get(point.gameObject).onClick = OnPointClick;
			DownPoints.Add(point);
		}
		RefreshPoints();
	}

	private void RefreshPoints()
	{
		for (int i = 0; i < DownPoints.Count; i++)
		{
			DownPoints[i].BG.spriteName = DownPoints[i].Index == CurPage ? "quan_b" : "quan_a";
		}
	}

	private void OnPointClick(GameObject go)
	{
		TaskActivityPoint point = go.GetComponent<TaskActivityPoint>();
		if (point != null)
		{
			// Only CurPage and the point sprites change here.
			CurPage = point.Index;
			RefreshPoints();
		}
	}

	private void OnCardClick(GameObject go)
	{
		ActivityInfo info;
		if (!mCards.TryGetValue(go, out info))
		{
			return;
		}
		// GoPos needs at least three '_' parts; with fewer, the description is shown as an alert
		// instead.
		string[] pos = info.GoPos.Split('_');
		if (pos.Length < 3)
		{
			Global.Alert(info.Desp);
			return;
		}
		// pos[3] is not used, and a missing pos[4] becomes "none"; for example, "a_b_c" gives
		// "#a#b#c#none#".
		string msg = info.ID + "#" + pos[0] + "#" + pos[1] + "#" + pos[2] + "#" + (pos.Length > 4 ? pos[4] : "none") + "#"
			+ info.Desp + "#local:" + info.ID + ".png" + "#" + info.Drop + "?||Local_Msg";
		HDTS.HDTSSeed = -1;
		MsgDispatch.SendMsg((uint)UIEvent.OPEN_HDTS_PANEL, msg, false);
	}

	/// <summary>
	/// Destroys only the cards and points recorded by Show; other children of ObjTran stay.
	/// </summary>
	private void Clear()
	{
		foreach (GameObject card in mCards.Keys)
		{
			Destroy(card);
		}
		mCards.Clear();
		foreach (TaskActivityPoint point in DownPoints)
		{
			Destroy(point.gameObject);
		}
		DownPoints.Clear();
	}

	public void ButtonSound()
	{
		Global.OpenCloseSound();
	}
}
