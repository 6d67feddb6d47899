/*
 * Fills one round badge with its title and a state sprite. It first checks the player's level
 * against the level at which the badge's feature opens. If the player is too low, the badge shows
 * the required level in red with a locked sprite. Otherwise it shows a sprite chosen by comparing
 * a score taken from the param string with 100.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoundType : MonoBehaviour {	
	public UILabel mLevelLabel;
	public UILabel NameLabel;
	public UISprite StateSprite;

	static Dictionary<string ,int> pf;
	
	//设置圆饼
	public void SetState(mLabelDate date,string param)
	{
		NameLabel.text = date.Title;
		// When CheckLevel fails it has already drawn the locked look, so this branch only runs
		// once the feature is open. It clears the level label and sets the score sprite.
		if(CheckLevel(date))
		{
			mLevelLabel.text = string.Empty;
			if(!string.IsNullOrEmpty(param)){
				int num = 0;
				// Only the part before the first ';' is read. A value that is not a number leaves
				// num at 0, which picks the below-100 sprite; for example "120;5" gives 120, which
				// is above 100.
				if(param.Contains(";"))
				{
					int.TryParse(param.Split(';')[0],out num);
				}
				else
				{
					int.TryParse(param,out num);
				}
				if(num<100)
				{
					StateSprite.spriteName = "ruo";
				}
				else if(num>100)
				{
					StateSprite.spriteName = "chaoqiang";
				}
				else
				{
					StateSprite.spriteName = "qiang";
				}
				StateSprite.MakePixelPerfect();
			}
		}
		
	}		
	
	//检测是否已经达到对应功能开启等级
	private bool CheckLevel(mLabelDate date)
	{
		// Without a main character, nothing beyond the title is drawn. Any reborn level above 0
		// skips the level check entirely.
		if(Global.mInterClient == null || Global.mInterClient.mMainCharacter == null)
		{return false;}
		if(Global.mInterClient.mMainCharacter.mRebornLevel >0)
		{
			return true;
		}
		int mlevle = Global.mInterClient.mMainCharacter.mLevel ;
		int open = 0;
		// Keys outside "5" to "11", or feature names missing from FunctionLevel, leave open at 0,
		// so every level passes.
		switch(date.Key)
		{
		case "5":
			if(DisplayGround.FunctionLevel.ContainsKey("锻造"))
			{
				open = DisplayGround.FunctionLevel["锻造"];
			}
			break;
		case "6":
			if(DisplayGround.FunctionLevel.ContainsKey("翅膀"))
			{
				open = DisplayGround.FunctionLevel["翅膀"];
			}
			break;
		case "7":
			if(DisplayGround.FunctionLevel.ContainsKey("镶嵌"))
			{
				open = DisplayGround.FunctionLevel["镶嵌"];
			}
			break;
		case "8":
			if(DisplayGround.FunctionLevel.ContainsKey("坐骑"))
			{
				open = DisplayGround.FunctionLevel["坐骑"];
			}
			break;
		case "9":
			if(DisplayGround.FunctionLevel.ContainsKey("元神"))
			{
				open = DisplayGround.FunctionLevel["元神"];
			}
			break;
		case "10":
			if(DisplayGround.FunctionLevel.ContainsKey("勋章"))
			{
				open = DisplayGround.FunctionLevel["勋章"];
			}
			break;
		case "11":
			if(DisplayGround.FunctionLevel.ContainsKey("洗炼"))
			{
				open = DisplayGround.FunctionLevel["洗炼"];
			}
			break;
		}
		if(mlevle>=open)
		{
			return true;
		}
		else
		{
			mLevelLabel.text = "[ff0000]Lv."+open.ToString()+"[-]";
			StateSprite.spriteName = "lvyuan";
			StateSprite.MakePixelPerfect();
		}
		return false;
	}		
}
