using System.Collections.Generic;
using System.Linq;
using AFEngine;
using InterMsg;
using UnityEngine;
using Xunit;

public class J16Scratch
{
    const string Window = "UI/AfWindowMgr/FullShield(Clone)/Whole";
    const string Content = Window + "/AfMenuContent";

    [Fact]
    public void Scratch()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("活动"));
            var log = new System.Text.StringBuilder();
            game.Player.Command("click UI/littleMap/mActivityButton");
            game.WaitFor(() => false, 1);
            game.Player.Command("click " + Window + "/AfMenuBg/items/等级礼包");
            game.WaitFor(() => false, 1);
            log.AppendLine(game.Screen(Content));
            game.Player.Command("click " + Content + "/sevenday(Clone)/ListItem/1/LQButton");
            game.WaitFor(() => false, 3);
            log.AppendLine("=== after claim lv1: level " + Global.mInterClient.mMainCharacter.mLevel);
            log.AppendLine(game.Screen("UI"));
            System.IO.File.WriteAllText("/tmp/j16-screen.txt", log.ToString());
        }
    }
}
