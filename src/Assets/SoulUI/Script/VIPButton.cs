/*
 * Keeps VIP time in step with two dispatched notifications. Both set the limit from the 'level'
 * entry and derive the remaining time from it. The change notification also refreshes the main
 * character's displayed name.
 */
using System;
using AFEngine;
using System.Collections.Generic;
using InterMsg;
using UnityEngine;

public class VIPButton : MonoBehaviour
{
	private const int NOTIFY_VIP_CHANGE = 13489;
	private const int NOTIFY_IF_VIP = 16266;

	void Awake()
	{
		MsgDispatch.AddListener((object)NOTIFY_VIP_CHANGE, new System.Action<object>(Process_NOTIFY_VIP_CHANGE));
		MsgDispatch.AddListener((object)NOTIFY_IF_VIP, new System.Action<object>(Process_NOTIFY_IF_VIP));
	}
    void OnDestroy()
    {
		MsgDispatch.RemoveListener((object)NOTIFY_VIP_CHANGE, new System.Action<object>(Process_NOTIFY_VIP_CHANGE));
		MsgDispatch.RemoveListener((object)NOTIFY_IF_VIP, new System.Action<object>(Process_NOTIFY_IF_VIP));
    }
	
    void Process_NOTIFY_IF_VIP(object param)
    {
        Dictionary<object, object> dictionary = (Dictionary<object, object>)param;

		long time=DateTime.Now.ToUniversalTime().Ticks;
        VIP.VIPTIMELIMIT = (int)dictionary[(object)"level"];
        // Ticks are 100 ns units, so dividing by 10,000,000 gives seconds since login. Example:
        // level 3600, 600 s since login and mLoadtime 0 give VIPTIME 3000.
        VIP.VIPTIME = VIP.VIPTIMELIMIT - (int)((time-Global.LoginTime) / 10000000)-Global.mInterClient.mMainCharacter.mLoadtime;
    }
	void Process_NOTIFY_VIP_CHANGE(object param)
	{
		
         Dictionary<object, object> dictionary = (Dictionary<object, object>)param;
		
		
		long time=DateTime.Now.ToUniversalTime().Ticks;
		
        VIP.VIPTIMELIMIT = (int)dictionary[(object)"level"];
        VIP.VIPTIME = VIP.VIPTIMELIMIT - (int)((time - Global.LoginTime) / 10000000)-Global.mInterClient.mMainCharacter.mLoadtime;
		
		
		DisplayMap.SetGhostName(Global.mInterClient.mMainCharacter,DisplayMap.mTarget);
	}
}
