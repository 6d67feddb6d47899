/*
 * Renders one content string as a text row of the task panel, in one of three modes: a plain
 * "name:value" line, a remaining-time line refreshed by FBTIMEPARAM messages, or a boss countdown
 * that Update ticks down each second and that sends a server script when clicked. SetData picks
 * the mode by marker substrings. The two timed modes set flags that UpdateFBTime and CutBossCD
 * check before touching the label.
 */
using UnityEngine;
using System.Text;
using AFEngine;

public class FBTaskLabel : FBTaskWidget {
	public UILabel label;

	/// <summary>
	/// Set by ForOverTime and not cleared anywhere in this class; UpdateFBTime does nothing until
	/// it is set.
	/// </summary>
	private bool isOverTimeModel = false;

	private bool isForBossCD = false;

	private string bossInfo;

	/// <summary>
	/// Remaining seconds of the countdown; CutBossCD lowers it by one per elapsed second and stops
	/// at 0.
	/// </summary>
	private int bossCD = 0;

	/// <summary>
	/// Fraction of a second accumulated since the last tick.
	/// </summary>
	private float bossCDAdd = 0f;

	private string bossCDClickEvent;

	public override void SetData( string content ) {

		if( content.Contains("local_undercity_cd") ) {

			ForOverTime();

			return;
		}

		if( content.Contains("local_boss_cd") ) {

			ForBossCD( content );

			return;
		}

		// The plain case expects at least one ':'; the part before it gets the NGUI color tag and
		// the part after stays uncolored.
		string[] datas = Global.SplitString( content, ':' );
		
		label.text = "[deb608]" + datas[0] + ":[-]" + datas[1];
	}

	void OnEnable() {

		MsgDispatch.AddListener(MSG_CODE.FBTIMEPARAM,UpdateFBTime);
	}

	void OnDisable() {

		MsgDispatch.RemoveListener(MSG_CODE.FBTIMEPARAM,UpdateFBTime);
	}

	void Update() {

		CutBossCD();
	}

	/////////////////////////////////////////////////////////////		time

	private void ForOverTime() {

		label.text = "[deb608]" + "剩余时间:" + "   [-]";

		isOverTimeModel = true;
	}

	private void UpdateFBTime( object param ) {

		if( !isOverTimeModel ) {
			return;
		}

		FBCOUNTTIME.FBTimeParam p = (FBCOUNTTIME.FBTimeParam)param;

		label.text = "[deb608]" + "剩余时间:" + "   [-]" + p.text;
	}

	/////////////////////////////////////////////////////////////		boss_cd

	private void ForBossCD( string content ) {

		// Left of '>' holds the click event and right of it "info,seconds"; for example
		// "local_boss_cd_7>Name,90" gives event "7", info "Name" and 90 seconds.
		string[] eventAndInfo = Global.SplitString( content, '>' );

		ParseBossClickEvent( eventAndInfo[ 0 ] );

		string[] infoAndCD = Global.SplitString( eventAndInfo[ 1 ], ',' );

		bossInfo = "[00ff00][u]" + ReplaceBossInfo( infoAndCD[ 0 ] ) + "[/u]" + "[-]";

		bossCD = int.Parse(  infoAndCD[ 1 ] );

		isForBossCD = true;

		// Draws at once so the label doesn't wait for the first tick.
		UpdateBossCD();
	}

	private void ParseBossClickEvent( string eventStr ) {

		string[] infos = Global.SplitString( eventStr, '_' );

		// With fewer than four '_' parts, the previous event value stays in place.
		if( infos.Length >= 4 ) {
			bossCDClickEvent = infos[ 3 ];
		}
	}

	/// <summary>
	/// Removes every digit 0–9, so "Boss12" becomes "Boss".
	/// </summary>
	private string ReplaceBossInfo( string info ) {
		
		info = info.Replace( "0", string.Empty );
		info = info.Replace( "1", string.Empty );
		info = info.Replace( "2", string.Empty );
		info = info.Replace( "3", string.Empty );
		info = info.Replace( "4", string.Empty );
		info = info.Replace( "5", string.Empty );
		info = info.Replace( "6", string.Empty );
		info = info.Replace( "7", string.Empty );
		info = info.Replace( "8", string.Empty );
		info = info.Replace( "9", string.Empty );

		return info;
	}

	private void CutBossCD() {

		if( !isForBossCD ) {
			return;
		}

		bossCDAdd += Time.deltaTime;

		if( bossCDAdd >= 1f ) {

			// Subtracting 1 instead of resetting keeps the leftover fraction, so ticks don't
			// drift; a frame longer than a second still yields one tick, and the rest carries into
			// later frames.
			bossCDAdd -= 1f;

			if( bossCD >= 1 ) {
				bossCD--;
			}

			UpdateBossCD();
		}
	}

	private void UpdateBossCD() {

		StringBuilder str = new StringBuilder();

		str.Append( bossInfo );
		str.Append( "   " );
		str.Append( BuildCDTime( bossCD ) );

		label.text = str.ToString();
	}

	private string BuildCDTime( int second ) {

		// Zero shows the refreshed text instead of 00:00:00.
		if( second == 0 ) {
			return "[00ff00]" + "已刷新" + "[-]";
		}

		StringBuilder str = new StringBuilder();

		int hour = 0;
		int min = 0;

		// 3725 seconds gives hour 1 with 125 left, then min 2 with 5 left, so "01:02:05"; the
		// "#00" format pads each part to two digits.
		hour = second / 3600;

		if( hour > 0 ) {
			second = second - hour * 3600;
		}

		min = second / 60;

		if( min > 0 ) {
			second = second - min * 60;
		}

		str.Append( hour.ToString( "#00" ) );
		str.Append( ":" );
		str.Append( min.ToString( "#00" ) );
		str.Append( ":" );
		str.Append( second.ToString( "#00" ) );

		return str.ToString();
	}

	public void OnLabelClick() {

		if( isForBossCD ) {

			// If no event was parsed, this sends just "gotomon".
			string eventStr = "gotomon" + bossCDClickEvent;

			Global.mInterClient.ServerScript( eventStr );
		}
	}
}
