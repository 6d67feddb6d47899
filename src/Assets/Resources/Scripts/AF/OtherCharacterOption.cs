/*
 * Fills the name, level, job, guild and portrait area for another player and holds the buttons
 * that act on that player. SetData must run first: it stores characterName, which the friend,
 * whisper, team and trade handlers send, and until then the name is empty. The portrait sprite is
 * chosen from the player's gender and job, and unmatched values leave the previous sprite.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using InterMsg;
using AFEngine;

public class OtherCharacterOption : MonoBehaviour {

    public UILabel nameLbl;
    public UILabel level;
    public UILabel job;
    public UILabel guildName;
    public UISprite touxiang;
    public string characterName = string.Empty;
    public void SetPortrait(InterGhost interGhost)
    {
        SetGuildName(interGhost);
        int job = interGhost.mGhostJob;
        touxiang.gameObject.SetActive(true);
        // The atlas is always set, but the sprite name only changes for one of the three listed
        // jobs under a matching gender.
        touxiang.atlas = Global.gameUI2;
        int gender = interGhost.mGhostGender;
        if (gender == InterMsg.Ghost.MALE)
        {
            switch (job)
            {
                case InterMsg.Ghost.FIGHTER:
                    touxiang.spriteName = "MaleSoldiers";
                    break;
                case InterMsg.Ghost.MAGICOR:
                    touxiang.spriteName = "MaleMaster";
                    break;
                case InterMsg.Ghost.CLERGY:
                    touxiang.spriteName = "MalePriests";
                    break;
            }
        }
        else if (gender == InterMsg.Ghost.FEMALE)
        {
            switch (job)
            {
                case InterMsg.Ghost.FIGHTER:
                    touxiang.spriteName = "FemaleSoldiers";
                    break;
                case InterMsg.Ghost.MAGICOR:
                    touxiang.spriteName = "FemaleMaster";
                    break;
                case InterMsg.Ghost.CLERGY:
                    touxiang.spriteName = "FemalePriests";
                    break;
            }
        }
    }



    public void SetData(InterGhost interGhost){
		characterName = interGhost.mName;
		
		nameLbl.text = interGhost.mName;
		
		// Level 80 with reborn level 2 reads "[2转]80级"; with no rebirth only "80级" is shown.
		string content = interGhost.mLevel + "级";
		if(interGhost.mRebornLevel > 0){
				content = "[" + interGhost.mRebornLevel + "转]" + content;
		}
		level.text = content;
		
		int job = interGhost.mGhostJob;
		switch(job){
		case InterMsg.Ghost.FIGHTER:{
			this.job.text = "战士";
			this.job.color = new Color(1,0,0,1);
		}
			break;
		case InterMsg.Ghost.MAGICOR:{
			this.job.text = "法师";
			this.job.color = new Color(0,1,1,1);
		}
			break;
		case InterMsg.Ghost.CLERGY:{
			this.job.text = "道士";
			this.job.color = new Color(0,1,0,1);
		}
			break;
		// An unknown job leaves the label's previous text and colour.
		default:
			break;
		}
		SetPortrait(interGhost);
	}
	
	private void SetGuildName(InterGhost interGhost){
		// An empty guild name is replaced by the placeholder "无".
		guildName.text = interGhost.mGuildName.Equals(string.Empty)?"无":interGhost.mGuildName;
	}
	
	
	public void InFriend(GameObject obj){
		MsgDispatch.SendMsg((int)MsgDispatch.EngineMsg.ADDFRIEND , characterName);
	}
	public void PrivateTask(GameObject obj){
		Whisper(characterName);
	}
	
	public void Team(GameObject obj){
		//检查队伍是否允许组队
		if(PlayerPrefs.HasKey("group") && PlayerPrefs.GetInt("group") == 0){
			Global.Alert ("已关闭组队,请前往队伍界面勾选允许组队");
		}else{
			Global.mInterClient.FastTeam(characterName);
		}
	}
	
	public void TransactionClick(GameObject obj){		
		Global.mInterClient.TradeInvite(characterName);
	}

    /// <summary>
    /// Static so other screens can open a private chat by name; opens the "afmenu" window with a
    /// chat message and a dictionary holding the way and the target name.
    /// </summary>
    public static void Whisper(string name)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict["way"] = "私聊";
        dict["name"] = name;
		AFUIManager.GetInstance().Open("afmenu", 
            new FullShieldWindowMsg("聊天", null, dict), null);
    }
}
