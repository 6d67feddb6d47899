/*
 * Shows a read-only view of another player's talisman. Init stores the target name; Start then
 * shows a loading tip and requests that player's info. The PLAYER_INFO reply fills the stat
 * labels, job sprites and level digits before Container is shown. Init has to run before Start,
 * because Start sends the request only when a name is set.
 */
using UnityEngine;
using System.Collections.Generic;
using InterMsg;
using AFEngine;

/// <summary>
/// 查看好友的法宝
/// </summary>
public class FaBaoSF : CustomBehavior
{
	/// <summary>
	/// 属性标签
	/// </summary>
	public List<UILabel> Param;
	
	/// <summary>
	/// 法宝等级
	/// </summary>
	public List<UISprite> CurLevel;

	/// <summary>
	/// 职业头像
	/// </summary>
	public UISprite Icon;

	/// <summary>
	/// 职业名称
	/// </summary>
	public UISprite Name;

	/// <summary>
	/// 物攻，魔攻，道攻
	/// </summary>
	public UILabel  DCMCSC;
	
	/// <summary>
	/// 角色信息组件
	/// </summary>
	public OtherCharacterOption charaterOption;

	/// <summary>
	/// 要显示的面板，刷新完毕后才进行显示，避免还是上次的状态
	/// </summary>
	public GameObject Container;

	/// <summary>
	/// Null when Init was not called or got a non-string param; in that case Start only logs.
	/// </summary>
	private string targetName;
	
	void Start ()
	{
		if (targetName == null)
		{
			Debug.Log("empty character name");
		}

		else
		{
			Global.uiMsgReceive.ShowLoadingTip ( 100 );

			Global.mInterClient.InfoPlayer ( targetName );
		}
		
	}

	public override void Init(object param)
	{
		if(param == null)
		{
			targetName = OtherAttribute.lastCharacterName;
		}
		else
		{
			targetName = param as string;	
		}
		
	}

	void OnEnable()
	{
		MsgDispatch.AddListener(MSG_CODE.PLAYER_INFO, UpdatePlayerShow );
	}

	void OnDisable()
	{
		MsgDispatch.RemoveListener(MSG_CODE.PLAYER_INFO, UpdatePlayerShow );
	}

	/// <summary>
	/// 更新玩家信息
	/// </summary>
	public void UpdatePlayerShow(object param)
	{
		Dictionary<object, object> playerInfo = param as Dictionary<object, object>;
		
		if(playerInfo != null)
		{
			
			uint player_id = (uint)playerInfo[ "player_id" ];
			SetPlayerInfo(player_id);
		}
		
	}

	/// <summary>
	/// 更新玩家信息和法宝信息
	/// </summary>
	/// <param name="playerId">玩家id.</param>
	public void SetPlayerInfo (uint playerId)
	{
		InterGhost player = OtherAttribute.GetPlayer (playerId);
		
		// Without slot -100, the loading tip is closed and an alert shown, and Container stays
		// hidden.
		if (! player.mInfoItems.ContainsKey (-100))
		{
			Global.uiMsgReceive.HideLoadingTip ();
			Global.Alert("该玩家没有炼器");
			return;
		}
		
		//右边
		charaterOption.SetData (player);
		
		//更新法宝信息
		InterItem playerFaBao = (InterItem) player.mInfoItems [-100];
		
		int hp = playerFaBao.mTalisman_hp;
		// The slot layout differs from FaBao: here slot 1 holds the ac range, slot 3 the mac range
		// and slot 2 the job attack range.
		Param [0].text = hp.ToString ();

		int ac = playerFaBao.mTalisman_ac;
		
		int	acm = playerFaBao.mTalisman_acm;

		Param [1].text = ac + "-" + acm;
		
		int	mac = playerFaBao.mTalisman_mac;
		int	macm = playerFaBao.mTalisman_macm;

		Param [3].text = mac + "-" + macm;
		
		int	job = player.mGhostJob;

		// Jobs 100, 101 and 102 each set slot 2, the job icon, the name sprite and the attack
		// caption; other jobs leave them unchanged.
		switch (job)
			{
			case 100:
					
			int	dc = playerFaBao.mTalisman_dc;
			int dcm = playerFaBao.mTalisman_dcm;
				
				Param [2].text = dc + "-" + dcm;
					
			Icon.spriteName = "100";
			Name.spriteName = "pangu";
			DCMCSC.text = "物 攻";
			break;
				
			case 101:
				int mc = playerFaBao.mTalisman_mc;
				int mcm = playerFaBao.mTalisman_mcm;

			Param [2].text = mc + "-" + mcm;
			Icon.spriteName = "101";
			Name.spriteName = "kunlun";
			DCMCSC.text = "魔 攻";
			break;
				
			case 102:
				int	sc = playerFaBao.mTalisman_sc;
				int scm = playerFaBao.mTalisman_scm;

			Param [2].text = sc + "-" + scm;
			Icon.spriteName = "102";
			Name.spriteName = "xuanyuan";
			DCMCSC.text = "道 攻";
			break;
			}
			
		int	level = playerFaBao.mTalisman_level;
		// Capped at 100, the level that SetLevel draws with the "bai" sprite.
		if (level > 100) {
			level = 100;
			} 
		
		FaBaoUtil.SetLevel (CurLevel, level);
		
		Container.SetActive (true);
		Global.uiMsgReceive.HideLoadingTip ();
	}
}
