/*
 * Each click handler sends one GameConst attack mode to Global.mInterClient and then closes
 * "othermodelpanel" through AFUIManager, which destroys the window. Peace_Click sends ATTACK_NONE,
 * the same 101 as ATTACK_MODE.MODE_PEACE.
 */
using AFEngine;

//攻击模式选择
public class OtherModelPanel : AFUI
{
    public void Peace_Click()
    {
        ChangeMode(GameConst.ATTACK_NONE);
    }

    public void All_Click()
    {
        ChangeMode(GameConst.ATTACK_ALL);
    }

    public void Group_Click()
    {
        ChangeMode(GameConst.ATTACK_GROUP);
    }

    public void Guild_Click()
    {
        ChangeMode(GameConst.ATTACK_GUILD);
    }

    public void PK_Click()
    {
        ChangeMode(GameConst.ATTACK_PK);
    }

    public void Team_Click()
    {
        ChangeMode(GameConst.ATTACK_TEAM);
    }

    private void ChangeMode(int mode)
    {
        Global.mInterClient.ChangeAttackMode(mode);
        AFUIManager.GetInstance().Close("othermodelpanel");
    }
}
