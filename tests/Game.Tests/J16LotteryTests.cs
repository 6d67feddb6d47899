/*
 * Drives the 聚宝八卦 lucky wheel from the activity menu and checks each draw against both the client
 * bag and the server's own state. Carried snapshots the bag as type-to-quantity totals, and Gained
 * diffs a snapshot against the current bag. PrizeCount reads a prize's configured amount straight
 * from the server world, so a test can check that exactly that quantity arrived. OpenWheel has to
 * run first: it enters the world, can set the server's remaining draws, and returns once the draw
 * button exists.
 */
using System.Collections.Generic;
using System.Linq;
using AFEngine;
using InterMsg;
using UnityEngine;
using Xunit;

public class J16LotteryTests
{
    const string Window = "UI/AfWindowMgr/FullShield(Clone)/Whole";
    const string Wheel = Window + "/AfMenuContent/choujiang(Clone)";
    const string DrawButton = Wheel + "/mContent/ChouJiangButton";

    /// <summary>
    /// Sums mZipNum per mTypeID over items whose mPosition is not negative, so items at a negative
    /// position are left out; for example, stacks of 3 and 2 of one type give 5.
    /// </summary>
    static Dictionary<int, int> Carried()
    {
        return Global.mInterClient.mMainCharacter.mItems.Values.Cast<InterItem>().Where(i => i.mPosition >= 0)
            .GroupBy(i => i.mTypeID).ToDictionary(g => g.Key, g => g.Sum(i => i.mZipNum));
    }

    /// <summary>
    /// TryGetValue leaves a count at 0 for a type that is not present. A type first carried after
    /// the snapshot therefore counts in full: absent before and 4 now gives 4.
    /// </summary>
    static int Gained(Dictionary<int, int> before, int typeId)
    {
        int had, has;
        before.TryGetValue(typeId, out had);
        Carried().TryGetValue(typeId, out has);
        return has - had;
    }

    static int PrizeCount(GameSession game, int typeId)
    {
        // The type has to be one of the wheel's configured prizes for Find to return an entry.
        return game.Server.State.World.luckWheel.prizes.Find(p => p.typeId == typeId).count;
    }

    /// <summary>
    /// The default draws of -1 leaves the server's count untouched. A value of 0 or more overwrites
    /// it under the server state lock before the menu opens, so the wheel shows that count from the
    /// start.
    /// </summary>
    static GameSession OpenWheel(string name, int draws = -1)
    {
        GameSession game = new GameSession();
        Assert.True(game.EnterWorld(name));
        if (draws >= 0)
        {
            lock (game.Server.State.Lock) game.Server.State.LuckWheel(name).draws = draws;
        }
        game.Player.Command("click UI/littleMap/mActivityButton");
        // Screen returns text starting with "no object" until the menu entry has been built.
        Assert.True(game.WaitFor(() => !game.Screen(Window + "/AfMenuBg/items/聚宝八卦").StartsWith("no object")));
        game.Player.Command("click " + Window + "/AfMenuBg/items/聚宝八卦");
        Assert.True(game.WaitFor(() => GameObject.Find(DrawButton) != null));
        return game;
    }

    [Fact]
    public void TheActivityMenusWheelDrawsAPrizeIntoTheBagAndChargesADraw()
    {
        using (GameSession game = OpenWheel("转盘"))
        {
            // The wheel starts at 2 draws; after one draw the prize has to land in full and the
            // counter has to drop to 1.
            Assert.True(game.WaitFor(() => game.Screen(Wheel + "/mCountText").Contains("\"2\"")));
            Dictionary<int, int> before = Carried();
            game.Player.Command("click " + DrawButton);
            Assert.True(game.WaitFor(() => GameObject.Find(Wheel + "/mJieGuo") != null));
            // The result's RewardItem supplies the drawn type, so the gain check needs no advance
            // knowledge of which prize came up.
            RewardItem prize = GameObject.Find(Wheel + "/mJieGuo/mItem").GetComponent<RewardItem>();
            Assert.True(game.WaitFor(() => prize.mNameLabel.text.Length > 0));
            Assert.True(game.WaitFor(() => Gained(before, prize.mTypeID) == PrizeCount(game, prize.mTypeID)));
            Assert.True(game.WaitFor(() => game.Screen(Wheel + "/mCountText").Contains("\"1\"")));
            Assert.Contains("抽中" + prize.mNameLabel.text, game.Screen(Wheel + "/mRightDownText"));
        }
    }

    [Fact]
    public void ClosingTheWheelWhileItTurnsStillGivesThePrize()
    {
        using (GameSession game = OpenWheel("关窗"))
        {
            Assert.True(game.WaitFor(() => game.Screen(Wheel + "/mCountText").Contains("\"2\"")));
            Dictionary<int, int> before = Carried();
            game.Player.Command("click " + DrawButton);
            // mWhite appearing marks the wheel mid-turn. The window is closed at that point, and
            // the test waits for any type to gain before comparing the gain with the configured
            // count.
            Assert.True(game.WaitFor(() => GameObject.Find(Wheel + "/mWhite") != null));
            game.Player.Command("click " + Window + "/AfMenuBg/closeBtnSprite");
            Assert.True(game.WaitFor(() => Carried().Keys.Any(t => Gained(before, t) > 0)));
            int typeId = Carried().Keys.First(t => Gained(before, t) > 0);
            Assert.Equal(PrizeCount(game, typeId), Gained(before, typeId));
        }
    }

    [Fact]
    public void WithNoDrawsLeftTheDrawIsRefusedAndTheWheelCanBeTriedAgain()
    {
        // Alerts are collected from S2C_COMM_MSG; the listener is removed in finally so that it
        // does not stay registered on MsgDispatch after the test.
        List<string> alerts = new List<string>();
        System.Action<object> onAlert = m => alerts.Add((string)m);
        using (GameSession game = OpenWheel("没次数", 0))
        {
            MsgDispatch.AddListener(MsgID.S2C_COMM_MSG, onAlert);
            try
            {
                Assert.True(game.WaitFor(() => game.Screen(Wheel + "/mCountText").Contains("\"0\"")));
                Dictionary<int, int> before = Carried();
                game.Player.Command("click " + DrawButton);
                // Each refused click has to raise exactly one alert; the second click shows the
                // wheel can still be tried after a refusal.
                Assert.True(game.WaitFor(() => alerts.Count == 1));
                game.Player.Command("click " + DrawButton);
                Assert.True(game.WaitFor(() => alerts.Count == 2));
                Assert.Equal(new[] { "抽奖次数不足，无法抽奖。", "抽奖次数不足，无法抽奖。" }, alerts);
                // A refused draw shows no result panel and adds nothing to any carried type.
                Assert.Null(GameObject.Find(Wheel + "/mJieGuo"));
                Assert.True(Carried().All(pair => Gained(before, pair.Key) == 0));
            }
            finally
            {
                MsgDispatch.RemoveListener(MsgID.S2C_COMM_MSG, onAlert);
            }
        }
    }
}
