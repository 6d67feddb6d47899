/*
 * Shows the guild list from the client's guild table and pages it in as the scrollbar reaches the
 * end. Update detects the scrollbar crossing 0.99 and requests the next page. SetGuildListData
 * rebuilds every row from the whole table, ranks the guilds with the Fanrong descending comparer,
 * and checks whether the table grew to decide if the last page was reached. Header methods switch
 * between ascending and descending sorts, and GuildSearch filters by displayed name. Init must
 * come first, because ReGrid uses the loading object.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using InterMsg;

public class GuildList : MonoBehaviour
{
	public UIGrid GuildListGrid;
	public guildData GuildListPref;
	public UIScrollBar mScrollBar;
	[HideInInspector]
	public bool isLastPage;
	private GameObject loading;
	private Guild mGuild;
	private List<GuildType> arr = new List<GuildType>();
	private int mPage;
	/// <summary>
	/// Starts true with mCountAtRequest 0, so if the first data set is empty it marks the last
	/// page.
	/// </summary>
	private bool mWaitPage = true;
	private int mCountAtRequest;
	/// <summary>
	/// Starting at 1 means a bar already at the end on the first frame does not count as reaching
	/// it.
	/// </summary>
	private float mLastScroll = 1f;
	/// <summary>
	/// Each flag starts at 1, so the first header click flips it to 0 and sorts ascending.
	/// </summary>
	private int namecom = 1;
	private int levelcom = 1;
	private int fanrongcom = 1;
	private int renshucom = 1;
	private int mastercom = 1;

	public void Init(GameObject target, Guild guild)
	{
		loading = target;
		mGuild = guild;
	}

	void Update()
	{
		float scroll = mScrollBar.value;
		// Only a move from below 0.99 to 0.99 or above counts, so holding the bar at the end
		// requests once.
		bool reachedEnd = scroll >= 0.99f && mLastScroll < 0.99f;
		mLastScroll = scroll;
		// No paging is requested while the list is empty.
		if (!isLastPage && arr.Count > 0 && reachedEnd)
		{
			// Setting isLastPage blocks further requests until the reply arrives and resets it.
			isLastPage = true;
			mWaitPage = true;
			mCountAtRequest = Global.mInterClient.mGuildList.Count;
			Global.mInterClient.ListGuild(++mPage);
		}
	}

	public void SetGuildListData()
	{
		Dictionary<string, InterGuild> guildList = Global.mInterClient.mGuildList;
		if (mWaitPage)
		{
			mWaitPage = false;
			// The last page is reached when the table did not grow; for example, 20 guilds at
			// request and 20 after keeps it true, while 30 clears it.
			isLastPage = guildList.Count <= mCountAtRequest;
		}
		arr.Clear();
		foreach (InterGuild guild in guildList.Values)
		{
			arr.Add(new GuildType(guild.mName, guild.mLevel, guild.mDonation, guild.mMemberNumber, guild.Member_Max, 0, guild.mMasterName, (uint)guild.guild_set));
		}
		// Ranks come from this descending Fanrong order and stay with each guild through later
		// sorts and searches.
		arr.Sort(new GuildComparerDown(GuildComparerDown.ComparerType.Fanrong));
		for (int i = 0; i < arr.Count; i++)
		{
			arr[i].Paiming = i + 1;
		}
		ClearGuildData();
		ReGrid(arr);
	}

	public void GuildSearch(string temp)
	{
		List<GuildType> tempArr = new List<GuildType>();
		foreach (GuildType type in arr)
		{
			// Contains is case-sensitive and ordinal, and an empty search text matches every
			// guild; the search runs over arr in its current sort order.
			if (ShowName(type.Name).Contains(temp))
			{
				tempArr.Add(type);
			}
		}
		ClearGuildData();
		ReGrid(tempArr);
	}

	void ReGrid(List<GuildType> list)
	{
		loading.SetActive(true);
		foreach (GuildType type in list)
		{
			guildData data = Instantiate(GuildListPref) as guildData;
			data.transform.parent = GuildListGrid.transform;
			data.transform.localScale = Vector3.one;
			data.transform.localPosition = new Vector3(data.transform.localPosition.x, data.transform.localPosition.y, -1);
			data.Init(gameObject);
			data.mGuildName = type.Name;
			data.PAIMING = type.Paiming;
			data.GUILDNAME.text = ShowName(type.Name);
			data.GUILDLEVEL.text = type.Level.ToString();
			data.GUILDFANRONG.text = type.Fanrong.ToString();
			data.GUILDNUMB.text = type.Renshu + "/" + type.MaxRenshu;
			data.GUILDHUIZHANG.text = ShowName(type.Mastername);
		}
		GuildListGrid.Reposition();
		loading.SetActive(false);
	}

	void ClearGuildData()
	{
		List<GameObject> cells = new List<GameObject>();
		foreach (Transform cell in GuildListGrid.transform)
		{
			cells.Add(cell.gameObject);
		}
		foreach (GameObject cell in cells)
		{
			cell.transform.parent = null;
			Destroy(cell);
		}
		GuildListGrid.Reposition();
	}

	static string ShowName(string name)
	{
		// The lazy pattern takes the first and shortest bracketed tag, and Replace removes every
		// copy of it; for example, "【12区】Name" becomes "Name".
		Match m = new Regex(@"【(.*?)区】").Match(name);
		return m.Value != string.Empty ? name.Replace(m.Value, string.Empty) : name;
	}

	void Sort(IComparer<GuildType> comparer)
	{
		arr.Sort(comparer);
		ClearGuildData();
		ReGrid(arr);
	}

	public void name_paixu()
	{
		// Toggles between 1 and 0, so each click reverses the order.
		namecom = 1 - namecom;
		Sort(namecom == 0 ? (IComparer<GuildType>)new GuildComparerUp(GuildComparerUp.ComparerType.Name) : new GuildComparerDown(GuildComparerDown.ComparerType.Name));
	}

	public void dengji_paixu()
	{
		levelcom = 1 - levelcom;
		Sort(levelcom == 0 ? (IComparer<GuildType>)new GuildComparerUp(GuildComparerUp.ComparerType.Level) : new GuildComparerDown(GuildComparerDown.ComparerType.Level));
	}

	public void fanrong_paixu()
	{
		fanrongcom = 1 - fanrongcom;
		Sort(fanrongcom == 0 ? (IComparer<GuildType>)new GuildComparerUp(GuildComparerUp.ComparerType.Fanrong) : new GuildComparerDown(GuildComparerDown.ComparerType.Fanrong));
	}

	public void renshu_paixu()
	{
		renshucom = 1 - renshucom;
		Sort(renshucom == 0 ? (IComparer<GuildType>)new GuildComparerUp(GuildComparerUp.ComparerType.Renshu) : new GuildComparerDown(GuildComparerDown.ComparerType.Renshu));
	}

	public void huizhang_paixu()
	{
		mastercom = 1 - mastercom;
		Sort(mastercom == 0 ? (IComparer<GuildType>)new GuildComparerUp(GuildComparerUp.ComparerType.Mastername) : new GuildComparerDown(GuildComparerDown.ComparerType.Mastername));
	}

	void JoinReq(string guildName)
	{
		// mGuild comes from Init, so the request is handed on to that panel.
		mGuild.CheckReq(guildName);
	}

	void Unapply(string guildName)
	{
		mGuild.Unapply(guildName);
	}

	void OtherClick()
	{
		//rows send OtherClick to close an operation panel; the guild list has none
	}
}
