/*
 * Static checks on the local character's guild state, read from the shared client. They test
 * whether a guild name is set, whether the title equals the request code, and whether a name is in
 * the pending-application list.
 */
using UnityEngine;
using System;

public class GuildUtil
{
    /// <summary>
    /// 是否在公会中
    /// </summary>
    /// <returns></returns>
    public static bool IsInGuild()
    {
        if (string.IsNullOrEmpty(Global.mInterClient.mMainCharacter.mGuildName))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// 是否请求公会中
    /// </summary>
    /// <returns></returns>
    public static bool IsInReqGuild()
    {
        if (Global.mInterClient.mMainCharacter.mGuildTitle == (int)PlayerTitle.Request)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 是否已经申请公会
    /// </summary>
    /// <returns></returns>
    public static bool IsApplyingGuild(string guildName)
    {
        return Global.mInterClient.applyGuildNameList.Contains(guildName);
    }


}
