/*
 * Drives the refine tab end to end. Each test enters the world as one character, buys the listed
 * items through the forge helpers and opens the tab. It then clicks the refine button and checks
 * three things: the rendered screen text, the server's copy of the character and the client's bag.
 * OpenRefine must run before the click, because the listener it registers is what captures the
 * talk-window answer that the shortfall test reads.
 */
using System.Collections.Generic;
using System.Linq;
using AFEngine;
using InterMsg;
using Xunit;

public class J13RefineTests
{
    const string Window = "UI/AfWindowMgr/FullShield(Clone)/Whole";
    const string JingLian = Window + "/AfMenuContent/jinglian(Clone)";
    const int Stone = 19100;

    /// <summary>
    /// Takes type id and count in pairs, so Enter(430101, 1, Stone, 3) buys one 430101 and then
    /// three stones. An odd-length array would index past its end on the last pair.
    /// </summary>
    static GameSession Enter(params int[] typeIdCount)
    {
        GameSession game = new GameSession();
        Assert.True(game.EnterWorld("精炼师", 1, true));
        for (int i = 0; i < typeIdCount.Length; i += 2)
        {
            J13ForgeTests.Buy(game, typeIdCount[i], typeIdCount[i + 1]);
        }
        return game;
    }

    /// <summary>
    /// Returns the list that the listener fills as matching talk messages arrive, so callers must
    /// wait before reading it. Only messages with window 59 and talk 200 are kept.
    /// </summary>
    static List<string> OpenRefine(GameSession game)
    {
        List<string> answers = new List<string>();
        MsgDispatch.AddListener((int)MsgID.MsgID_NpcTalk_Window, p =>
        {
            Dictionary<object, object> msg = (Dictionary<object, object>)p;
            if ((int)msg["windowid"] == 59 && (int)msg["talkid"] == 200)
            {
                answers.Add((string)msg["msg"]);
            }
        });
        J13ForgeTests.OpenForgeTab(game, "精炼");
        return answers;
    }

    /// <summary>
    /// Reads the server's state rather than the client's. Single throws unless exactly one carried
    /// item has category 43, so every test that calls this must carry one such item.
    /// </summary>
    static int ServerType(GameSession game)
    {
        return game.Server.State.FindCharacter("精炼师").mItems.Values.Cast<InterItem>().Single(it => InterItemDef.Category(it.mTypeID) == 43).mTypeID;
    }

    /// <summary>
    /// Sums stack sizes instead of counting entries, so one stack of three counts as 3.
    /// </summary>
    static int Stones()
    {
        return Global.mInterClient.mMainCharacter.mItems.Values.Cast<InterItem>().Where(it => it.mTypeID == Stone).Sum(it => it.mZipNum);
    }

    [Fact]
    public void RefiningTheArtifactSpendsTheShardsAndShowsTheNextLevel()
    {
        using (GameSession game = Enter(430101, 1, Stone, 3))
        {
            OpenRefine(game);
            // The count reads stock/cost in white while the stock covers the cost of 2, here 3/2.
            // After one refine spends 2, the remaining 1 turns red in the next wait.
            Assert.True(game.WaitFor(() => game.Screen(JingLian).Contains("Num \"[ffffff]3[-]/2\"")));
            string screen = game.Screen(JingLian);
            Assert.Contains("Name \"法神之杖·一阶\"", screen);
            Assert.Contains("mName \"法神之杖·二阶\"", screen);
            Assert.Contains("BeforeParam1 \"魔攻\"", screen);
            Assert.Contains("BeforeParam2 \"20\"", screen);
            Assert.Contains("AfterParam2 \"30\"", screen);

            game.Player.Command("click " + JingLian + "/JingLianButton");
            Assert.True(game.WaitFor(() => game.Screen(JingLian).Contains("Num \"[ff0000]1[-]/2\"")));
            screen = game.Screen(JingLian);
            Assert.Contains("Name \"法神之杖·二阶\"", screen);
            Assert.Contains("BeforeParam2 \"30\"", screen);
            Assert.Contains("mName \"法神之杖·三阶\"", screen);
            // Refining moves the server's item from 430101 to 430102 and leaves 3 - 2 = 1 stone.
            Assert.Equal(430102, ServerType(game));
            Assert.Equal(1, Stones());
        }
    }

    [Fact]
    public void TooFewShardsLeaveTheArtifactAsItWas()
    {
        using (GameSession game = Enter(430101, 1, Stone, 1))
        {
            List<string> answers = OpenRefine(game);
            Assert.True(game.WaitFor(() => game.Screen(JingLian).Contains("Num \"[ff0000]1[-]/2\"")));
            game.Player.Command("click " + JingLian + "/JingLianButton");
            Assert.True(game.WaitFor(() => answers.Count > 0));
            // One stone against a cost of 2 makes the server answer with this talk text, and it
            // changes neither the item nor the stone count.
            Assert.Equal("0?", answers[0]);
            Assert.Contains("Name \"法神之杖·一阶\"", game.Screen(JingLian));
            Assert.Equal(430101, ServerType(game));
            Assert.Equal(1, Stones());
        }
    }

    [Fact]
    public void TheArmourTabListsTheArmourInsteadOfTheArtifact()
    {
        using (GameSession game = Enter(430101, 1, 420111, 1))
        {
            OpenRefine(game);
            // Waits for the item list to fill first, so the DoesNotContain check runs against a
            // drawn list rather than an empty one.
            Assert.True(game.WaitFor(() => game.Screen(JingLian + "/RightItemsTran").Contains("Name \"法神之杖·一阶\"")));
            Assert.DoesNotContain("法神霓裳", game.Screen(JingLian + "/RightItemsTran"));

            game.Player.Command("click " + JingLian + "/SJButtonBG");
            Assert.True(game.WaitFor(() => game.Screen(JingLian + "/RightItemsTran").Contains("Name \"法神霓裳·一阶\"") && game.Screen(JingLian).Contains("mName \"法神霓裳·二阶\"")));
            string screen = game.Screen(JingLian);
            Assert.DoesNotContain("法神之杖", screen);
            Assert.Contains("SJButtonBG [xuanzhong]", screen);
            Assert.Contains("BeforeParam1 \"血量\"", screen);
            Assert.Contains("mName \"法神霓裳·二阶\"", screen);
        }
    }
}
