/*
 * Maps an effect's skill_type to a DisplayEffect subclass, runs that subclass's setup method and
 * TheInit, and returns it; unlisted types get null. For some skill types whose ownerID equals
 * DisplayMap.mTarget.mParam, it also broadcasts a cooldown message built from SkillParam.data.
 */
using UnityEngine;

public class DisplayEffectFactory
{
    /// <summary>
    /// Payload of message 32815: the skill type and its cooldown, read from SkillParam.data.
    /// </summary>
    public struct SkillCDMsg
    {
        public int skillType;
        public int cdTime;
    }

    public static DisplayEffect BuildEffect(Eff param)
    {
        // Eff is a reference type, so this fallback is written into the caller's object. For
        // example, resID 0 with skill_type 409 becomes resID 409.
        if (param.resID <= 0)
        {
            param.resID = param.skill_type;
        }
        switch (param.skill_type)
        {
            case 402:
            case 406:
            case 410:
            case 411:
            case 506:
            case 103:
            case 104:
            case 106:
            case 107:
            case 901:
                {
                    DisplayEffectOwner effect = new DisplayEffectOwner();
                    effect.Display_EffectOwner(param);
                    effect.TheInit();

                    // The cooldown is sent only for non-local effects whose owner is
                    // DisplayMap.mTarget.mParam and whose type CheckSkillNeedToCD accepts. Among
                    // this case's types, that means 106, 107 and 402.
                    if (!param.local && CheckSkillNeedToCD(param.skill_type) && param.ownerID == DisplayMap.mTarget.mParam)
                    {
                        SendSkillCDMsg(param.skill_type);
                    }

                    return effect;
                }
            //升级
            case 602:
                {
                    DisplayEffectLevelUp effect = new DisplayEffectLevelUp();
                    effect.Display_EffectLevelUp(param, 1);
                    effect.TheInit();
                    return effect;
                }
            // 上坐骑
            case 10000:
                {
                    DisplayEffectLaunchedMount effect = new DisplayEffectLaunchedMount();
                    effect.Display_EffectLaunchedMount(param, 0);
                    effect.TheInit();
                    return effect;
                }
            case 412:
                {
                    DisplayEffectMoFaDun effect = new DisplayEffectMoFaDun();
                    effect.Display_EffectMoFaDun(param, 1);
                    effect.TheInit();
                    break;
                }
            case 105:
                {
                    DisplayEffectYeManChongZhuang effect = new DisplayEffectYeManChongZhuang();
                    effect.Display_EffectYeManChongZhuang(param);
                    effect.TheInit();
                    // Same cooldown rule as the owner cases, applied here to type 105.
                    if (!param.local && CheckSkillNeedToCD(param.skill_type) && param.ownerID == DisplayMap.mTarget.mParam)
                    {
                        SendSkillCDMsg(param.skill_type);
                    }
                    break;
                }
            case 401:
            case 504:
                {
                    DisplayEffectFlyTarget effect = new DisplayEffectFlyTarget();
                    effect.Display_EffectOwnerFlyTarget(param);
                    effect.TheInit();
                    return effect;
                }
            case 407:
                {
                    DisplayEffectOwnerFlyTarget effect = new DisplayEffectOwnerFlyTarget();
                    effect.Display_EffectOwnerFlyTarget(param);
                    effect.TheInit();
                    return effect;
                }
            case 409:
                {
                    DisplayEffectFireWall effect = new DisplayEffectFireWall();
                    effect.Display_EffectFireWall(param);
                    effect.TheInit();
                    return effect;
                }
            case 403:
            case 414:
            case 501:
            case 507:
            case 508:
            case 509:
            case 510:
            case 512:
                {
                    DisplayEffectOwnerPosition effect = new DisplayEffectOwnerPosition();
                    effect.Display_EffectOwnerPosition(param);
                    effect.TheInit();
                    return effect;
                }
            case 408:
            case 514:
                {
                    DisplayEffectTarget effect = new DisplayEffectTarget();
                    effect.Display_EffectTarget(param);
                    effect.TheInit();
                    return effect;
                }
            case 405:
                {
                    DisplayEffectTargetTarget effect = new DisplayEffectTargetTarget();
                    effect.Display_EffectTargetTarget(param);
                    effect.TheInit();
                    return effect;
                }
            case 503:
                {
                    DisplayEffectOwnerTarget effect = new DisplayEffectOwnerTarget();
                    effect.Display_EffectOwnerTarget(param);
                    effect.TheInit();
                    return effect;
                }
            case 600:
                {
                    // A positive paramID selects DisplayEffectWaitFlyT; zero or a negative value
                    // selects DisplayEffectWaitFlyP.
                    if (param.paramID > 0)
                    {
                        DisplayEffectWaitFlyT effect = new DisplayEffectWaitFlyT();
                        effect.Display_EffectWaitFlyT(param);
                        effect.TheInit();
                        return effect;
                    }
                    else
                    {
                        DisplayEffectWaitFlyP effect = new DisplayEffectWaitFlyP();
                        effect.Display_EffectWaitFlyP(param);
                        effect.TheInit();
                        return effect;
                    }
                }
            default:
                break;
        }

        return null;
    }

    /// <summary>
    /// Only these four types make BuildEffect send a cooldown message, and then only under its
    /// owner and locality checks.
    /// </summary>
    private static bool CheckSkillNeedToCD(int skillType)
    {
        switch (skillType)
        {
            case 105:
            case 106:
            case 107:
            case 402:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Scans the rows of SkillParam.data for one whose column 0 equals skillType and sends column 2
    /// as the cooldown with message 32815. Only the first matching row is used; with no match,
    /// nothing is sent.
    /// </summary>
    public static void SendSkillCDMsg(int skillType)
    {
        for (int i = 0; i < SkillParam.data.GetLength(0); i++)
        {
            if (SkillParam.data[i, 0] == skillType)
            {
                int cdTime = SkillParam.data[i, 2];
                SkillCDMsg msgParam = new SkillCDMsg();
                msgParam.skillType = skillType;
                msgParam.cdTime = cdTime;
                AFEngine.MsgDispatch.SendMsg(32815, msgParam);
                break;
            }
        }
    }
}
