/*
 * Fills one row of a player target list and stores its id and type. Rows of type
 * NEW_GHOST_PET_KIND get a fixed name color (1, 153, 34 out of 255) and have their name passed
 * through Global.RemoveLastNum.
 */
using UnityEngine;

public class PlayerTargetItem : MonoBehaviour 
{
    const int NEW_GHOST_PET_KIND = 502;

    public UILabel mLevelLab;
    public UILabel mHPLab;
    public UILabel mNameLab;
    public uint mID;
    public int mType;
    public void SetData(string level,string hp,string name, uint id,int type)
    {
		if (type == NEW_GHOST_PET_KIND)
		{
			mNameLab.color = new Color((float)1 / 255, (float)153 / 255, (float)34 / 255);
		}
		
        mLevelLab.text = level;
        mHPLab.text = hp;
		if(type == NEW_GHOST_PET_KIND)
		{
			mNameLab.text = Global.RemoveLastNum(name);
		}
		else
		{
			mNameLab.text = name;
		}
        mID = id;
        mType = type;
    }
}
