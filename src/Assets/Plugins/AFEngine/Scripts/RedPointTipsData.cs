/*
 * Tracks red-point flags by numeric id. Ids come in blocks of 100: a multiple of 100 is a module,
 * and its children sit at the next nine tens. Add and Remove change a flag and broadcast one
 * refresh message. Lookups by function name resolve the id first. A module then reports true if
 * any child flag is set.
 */
using UnityEngine;
using System.Collections.Generic;
using AFEngine;
public class RedPointTipsData
{
    /// <summary>
    /// Ids are laid out so each module's children lie between module+10 and module+90, which is the
    /// range CheckChildRedPoint scans.
    /// </summary>
    static Dictionary<string, int> functionToId;
    /// <summary>
    /// Flag per id. Reading an unknown id inserts false, so the dictionary grows as ids are
    /// checked.
    /// </summary>
    static Dictionary<int, bool> redPointOpenDic;

    static RedPointTipsData()
    {
        functionToId = new Dictionary<string, int>()
        {   {"角色Module",0},
            {"属性",10},
            {"元神",20},
            {"勋章",30},
            {"背包",40},
            {"技能Module",100},
            {"技能",110},
            {"快捷设置",120},
            {"翅膀Module",200},
            {"翅膀升阶",210},

            {"坐骑Module",300},
            {"坐骑",310},
            {"坐骑培养",320},
            {"坐骑进阶",330},
            {"坐骑幻形",340},

            {"锻造Module",400},
            {"强化",410},
            {"剥离",420},
            {"镶嵌",430},
            {"洗炼",440},
            {"合成",450},

            {"社交Module",500},
            {"好友",510},
            {"黑名单",520},
            {"仇人",530},
            {"邮件",540},

            {"公会Module",600},
            {"我的公会",610},
            {"成员列表",620},
            {"申请列表",630},
            {"公会列表",640},

            {"排行Module",700},
            {"战力榜",710},
            {"群英榜",720},
            {"战神榜",730},
            {"法神榜",740},
            {"道尊榜",750},
            {"通天榜",760},

            {"设置Module",800},
            {"基础设置",810},
            {"性能设置",820},
            {"挂机设置",830},
        };

        redPointOpenDic = new Dictionary<int, bool>();
    }


    /// <summary>
    /// Sets the flag even if it is already true, then sends the refresh message with no payload.
    /// </summary>
    public static void AddRedPoint(int id)
    {
        if (redPointOpenDic.ContainsKey(id))
            redPointOpenDic[id] = true;
        else
            redPointOpenDic.Add(id, true);


        MsgDispatch.SendMsg(32877, null, false);
    }
    /// <summary>
    /// Clears only ids already present, but still sends the refresh message.
    /// </summary>
    public static void RemoveRedPoint(int id)
    {
        if (redPointOpenDic.ContainsKey(id))
            redPointOpenDic[id] = false;

        MsgDispatch.SendMsg(32877, null, false);
    }

    /// <summary>
    /// An unknown name returns false without touching the flag dictionary.
    /// </summary>
    public static bool CheckRedPoint(string functionName)
    {
        if (functionToId.ContainsKey(functionName))
        {
            int id = functionToId[functionName];
            return CheckRedPoint(id);
        }
        return false;
    }

    /// <summary>
    /// Drops every flag without sending the refresh message.
    /// </summary>
    public static void Clear()
    {
        redPointOpenDic.Clear();
    }

    /// <summary>
    /// For "技能Module" (100), the children 110 to 190 are checked first, so a set flag on "技能" (110)
    /// returns true. Child ids are never multiples of 100, so the recursion stops after one level.
    /// </summary>
    static bool CheckRedPoint(int id)
    {
        if (id % 100 == 0 && CheckChildRedPoint(id))
        {
            return true;
        }
        if (redPointOpenDic.ContainsKey(id) == false)
            redPointOpenDic.Add(id, false);

        return redPointOpenDic[id];
    }

    /// <summary>
    /// Scans exactly nine ids (id+10 to id+90). Each check inserts false for ids not seen before.
    /// </summary>
    static bool CheckChildRedPoint(int id)
    {
        for (int i = id + 10; i < (id + 100); i += 10)
        {
            if (CheckRedPoint(i))
            {
                return true;
            }
        }
        return false;
    }


}
