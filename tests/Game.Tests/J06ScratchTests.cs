using System;
using System.Collections.Generic;
using System.IO;
using AFEngine;
using UnityEngine;
using Xunit;

public class J06ScratchTests
{
    [Fact]
    public void Scratch()
    {
        StringWriter err = new StringWriter();
        TextWriter old = Console.Error;
        Console.SetError(err);
        StringWriter log = new StringWriter();
        try
        {
            using (GameSession game = new GameSession())
            {
                Assert.True(game.WaitForScreen("本地一区"));
                game.Player.Command("click UI/Login/login/mStartFunction");
                Assert.True(game.WaitFor(() => GameObject.Find("UI/Login/characterpanel/CreatName") != null));
                game.Player.Command("click UI/Login/characterpanel/ShowJobButton1");
                game.Player.Command("input UI/Login/characterpanel/CreatName 甲");
                game.Player.Command("key Return");
                game.Player.Command("click UI/Login/characterpanel/EnterGameButton");
                Assert.True(game.WaitFor(() => DisplayMap.mTarget != null && DisplayMap.mTarget.mTextName.text.StartsWith("甲")));
                game.WaitFor(() => false, 1);
                err.WriteLine("=== 405");
                MsgDispatch.AddListener(32834, (object p) => log.WriteLine("ALERT " + p));
                MsgDispatch.SendMsg(33009, new Dictionary<string, int> { { "Type_Id", 405 }, { "Item_Pos", -1 }, { "Button_Type", 1 }, { "IconID", 405 }, { "Button_Pos", 1 }, { "Cover", 1 } }, false);
                game.WaitFor(() => false, 10);
                RotaryButton rb = Global.uiMsgReceive.Rotary.ButtonTrans[1];
                log.WriteLine("btn " + rb.name + " id " + rb.ButtonID + " type " + rb.ButtonType + " cd " + rb.mCDBegin + " nearest " + (DisplayMap.mTarget.FindNearestTarget() == null ? "null" : "found") + " mp " + Global.mInterClient.mMainCharacter.mMp);
                log.WriteLine(game.Player.Command("click UI/Rotary/ButtonRotary_1/left"));
                log.WriteLine("downing " + rb.Downing + " oneattack " + DisplayMap.mOneAttack + " active " + rb.gameObject.activeInHierarchy + " enabled " + rb.enabled);
                rb.ClickHander();
                log.WriteLine("direct: oneattack " + DisplayMap.mOneAttack + " tgt " + (DisplayMap.mTarget.AttackTarget == null ? "none" : "set"));
                log.WriteLine("after tgt " + (DisplayMap.mTarget.AttackTarget == null ? "none" : "set") + " one " + DisplayMap.mOneSkill);
                for (int i = 0; i < 80; i++)
                {
                    game.WaitFor(() => false, 0.3f);
                    log.WriteLine(i + " main " + DisplayMap.mTarget.mLogicPositionX + "," + DisplayMap.mTarget.mLogicPositionY + " st " + DisplayMap.mTarget.mState + " tgt " + (DisplayMap.mTarget.AttackTarget == null ? "none" : DisplayMap.mTarget.AttackTarget.mParam.ToString()) + " one " + DisplayMap.mOneSkill + " auto " + DisplayMap.mStartAutoFight);
                    foreach (string line in game.Screen("Game").Split('\n'))
                        if (line.Contains("RisingText") || line.Contains("Label \"") || line.Contains("HP \"") || line.Contains("DieEffect") || line.Contains("Effect") ) log.WriteLine(i + " " + line);
                }
            }
        }
        finally
        {
            Console.SetError(old);
            File.WriteAllText("/tmp/combat/err2.txt", err.ToString());
            File.WriteAllText("/tmp/combat/log2.txt", log.ToString());
        }
    }
}
