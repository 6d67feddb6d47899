/*
 * Shows another player's request to join the local player's team. The parameter is only the
 * requester's name. Agreeing sends AgreeJoinGroup with that name, and both answers close
 * "teamreqpanel".
 */
using AFEngine;

public class TeamReq : AFUI
{
    public UILabel NAME;
    private string charname = string.Empty;

    public override void AFUIInit(object param)
    {
        setData(param);
    }

    public void setData(object data)
    {
        charname  = (string) data;
        NAME.text = "[ff9600]玩家[-] [00ff00]" + charname + "[-] \n[ff9600]申请加入你的队伍[-]";
    }

    public void AgreeJoinGroup()
    {
        Global.mInterClient.AgreeJoinGroup(charname);
        AFUIManager.GetInstance().Close("teamreqpanel");
    }

    public void CancelJoinGroup()
    {
        AFUIManager.GetInstance().Close("teamreqpanel");
    }

    public void PlaySound()
    {
        Global.OpenCloseSound();
    }
}
