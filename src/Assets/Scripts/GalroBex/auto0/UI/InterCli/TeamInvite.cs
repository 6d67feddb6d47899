/*
 * Shows an incoming team invitation. The dictionary passed in supplies the leader's name and group
 * id. The name is shown in colour-tagged text, and both values are kept so that agreeing can send
 * AgreeInviteGroup. Either answer closes "teaminvitepanel".
 */
using System.Collections.Generic;
using AFEngine;
using UnityEngine;

public class TeamInvite : AFUI
{
    public UILabel NAME;
    private int    InviteId;
    private string charname = string.Empty;

    public override void AFUIInit(object param)
    {
        setData(param);
    }

    public void setData(object data)
    {
        // A missing key throws KeyNotFoundException, and a value of another type throws
        // InvalidCastException.
        var fromData = (Dictionary<object, object>)data;

        charname       = (string)fromData["leader_name"];
        NAME.text      = "[ff9600]玩家[-] [00ff00]" + charname + "[-] \n[ff9600]邀请你加入队伍[-]";
        InviteId = (int) fromData["group_id"];
    }

    public void AgreeJoinGroup()
    {
        Global.mInterClient.AgreeInviteGroup(charname, InviteId);
        AFUIManager.GetInstance().Close("teaminvitepanel");
    }

    public void CancelJoinGroup()
    {
        AFUIManager.GetInstance().Close("teaminvitepanel");
    }

    public void PlaySound()
    {
        Global.OpenCloseSound();
    }
}
