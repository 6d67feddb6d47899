/*
 * Static skill checks against the main character. IsMyJobSkill maps the character's job to a range
 * of skill IDs, and IsHasSkill looks the ID up in the character's skill dictionary. The
 * ultimate-skill helpers work from the fixed IDs 106, 414 and 514.
 */
using UnityEngine;

public class SkillUtil
{
    /// <summary>
    /// 是否是本职业的技能
    /// </summary>
    /// <param name="skillID"></param>
    /// <returns></returns>
    public static bool IsMyJobSkill(int skillID)
    {
        //普通攻击是所有职业都有的
        if (skillID == 100 || skillID == 800) return true;

        // The bounds are exclusive: job 100 accepts 101–199, job 101 accepts 401–499 and job 102
        // accepts 501–599; any other job gets false.
        switch (Global.mInterClient.mMainCharacter.mJob)
        {
            case 100:
                return skillID > 100 && skillID < 200;
            case 101:
                return skillID > 400 && skillID < 500;
            case 102:
                return skillID > 500 && skillID < 600;
            default:
                return false;
        }
    }

    /// <summary>
    /// 判断是否拥有该技能
    /// </summary>
    /// <param name="skillID"></param>
    /// <returns></returns>
    public static bool IsHasSkill(int skillID)
    {
        return Global.mInterClient.mMainCharacter.mSkills.ContainsKey(skillID);
    }

   
    /// <summary>
    /// 是否是终极技
    /// </summary>
    public static bool IsUtimateSkill(int skillID)
    {
        if (skillID == 106 ||
            skillID == 414 ||
            skillID == 514)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 是否拥有终极技
    /// </summary>
    /// <returns></returns>
    public static bool HaveUtimateSkill()
    {
        // True as soon as one of the three ultimate skills is owned.
        int[] utiSkillIDs = new int[3] { 106, 414, 514 };
        foreach(int skillID in utiSkillIDs)
        {
            if(IsHasSkill(skillID))
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// 第一次获得主动技能
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static bool IsFirstGetZhudongjineng(int id)
    {
        return id == 401 || id == 103 || id == 504;
    }
}
