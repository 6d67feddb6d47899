/*
 * Tests the daily sign-in and seven-day goals panels through the activity menu. OpenSignIn and
 * OpenGoals each open their activity and wait until the content is filled, so later checks can
 * read the panel at once. Today is the first day's cell, named after its index and item type. The
 * tests click cells and boxes, then check the dump, marker objects such as Gou, ZheZhao and YLQ,
 * and bag counts. They repeat clicks to show that a reward is given once.
 */
using System.Linq;
using InterMsg;
using UnityEngine;
using Xunit;
using static GameSession;
using static J16ActivityTests;

public class J16SignInTests
{
    const string Window = "UI/AfWindowMgr/FullShield(Clone)/Whole";
    const string Menu = Window + "/AfMenuBg/items/";
    const string SignIn = Window + "/AfMenuContent/meiriqiandao(Clone)";
    const string Today = SignIn + "/mItemsTran/0_19066";
    const string Goals = Window + "/AfMenuContent/daygoals(Clone)";

    static void OpenSignIn(GameSession game)
    {
        OpenActivity(game, "每日签到");
        // The last day's cell 6_20002 and a percent label out of 7 show that all seven days are
        // laid out.
        Assert.True(game.WaitFor(() => GameObject.Find(SignIn + "/mItemsTran/6_20002") != null && game.Screen(SignIn + "/PercentLabel").Contains("/7")));
    }

    static void OpenGoals(GameSession game)
    {
        OpenActivity(game, "七日目标");
        // An unreached goal row and the 60 label on the box bar show that both the goal list and
        // the boxes are built.
        Assert.True(game.WaitFor(() => game.Screen(Goals + "/mDragTran").Contains("LQButtonFont \"未达成\"") && game.Screen(Goals + "/mBoxTran").Contains("mLabel \"60\"")));
    }

    [Fact]
    public void SigningInTodayFromTheActivityMenuTicksTheDayAndOpensTheTotalReward()
    {
        using (GameSession game = InWorld("签到"))
        {
            OpenSignIn(game);
            // Before signing there is no tick, the count is 0/7 and no total-reward button exists.
            Assert.Contains("Day \"第1天\"", game.Screen(Today));
            Assert.Null(GameObject.Find(Today + "/Gou"));
            Assert.Contains("PercentLabel \"0/7\"", game.Screen(SignIn));
            Assert.Null(GameObject.Find(SignIn + "/LQButtonBG"));

            // Clicking today's item signs in. The bag reaches 2, the count moves to 1/7, a tick
            // and a mask cover the cell, and the total-reward button appears reading 领取.
            game.Player.Command("click " + Today + "/ItemBG");
            Assert.True(game.WaitFor(() => Carried(19066) == 2));
            Assert.True(game.WaitFor(() => game.Screen(SignIn + "/PercentLabel").Contains("\"1/7\"")));
            Assert.NotNull(GameObject.Find(Today + "/Gou"));
            Assert.NotNull(GameObject.Find(Today + "/ZheZhao"));
            Assert.Contains("LQButtonFont \"领取\"", game.Screen(SignIn));

            // The total reward gives its items and the button is removed, so it cannot be claimed
            // twice.
            game.Player.Command("click " + SignIn + "/LQButtonBG");
            Assert.True(game.WaitFor(() => Carried(10057) == 2 && Carried(19066) == 3));
            Assert.True(game.WaitFor(() => GameObject.Find(SignIn + "/LQButtonBG") == null));
        }
    }

    [Fact]
    public void ASecondClickOnTodaysSignedDayShowsTheItemInsteadOfClaimingAgain()
    {
        using (GameSession game = InWorld("再签"))
        {
            OpenSignIn(game);
            game.Player.Command("click " + Today + "/ItemBG");
            Assert.True(game.WaitFor(() => GameObject.Find(Today + "/Gou") != null && Carried(19066) == 2));
            Assert.True(game.WaitFor(() => GameObject.Find(SignIn + "/LQButtonBG") != null));

            // Once the day is signed, clicking the same cell shows the item tip instead of signing
            // again.
            game.Player.Command("click " + Today + "/ItemBG");
            Assert.True(game.WaitFor(() => game.Screen("UI/ItemTipPanel").Contains("mLabel_Item_Name0 \"坐骑进阶丹\"")));

            // Closing and reopening rebuilds the panel. The 1/7 count and the tick have to survive
            // and no selection effect is left. A third click followed by a pause leaves the bag at
            // 2.
            game.Player.Command("click " + Window + "/AfMenuBg/closeBtnSprite");
            Assert.True(game.WaitFor(() => GameObject.Find(Window) == null));
            OpenSignIn(game);
            Assert.Contains("PercentLabel \"1/7\"", game.Screen(SignIn));
            Assert.NotNull(GameObject.Find(Today + "/Gou"));
            Assert.Null(GameObject.Find(SignIn + "/mItemsTran/SelectedEffect"));
            game.Player.Command("click " + Today + "/ItemBG");
            game.WaitFor(() => false, 1);
            Assert.Equal(2, Carried(19066));
        }
    }

    [Fact]
    public void ClaimingADayGoalFillsTheBarUpToTheFirstBoxWhichThenGivesItsItemOnce()
    {
        using (GameSession game = InWorld("目标"))
        {
            OpenGoals(game);
            Assert.Contains("mTitleLabel \"七日目标\"", game.Screen(Goals));
            Assert.Contains("mSprite [zuoan_huang]", game.Screen(Goals + "/mLButtonTran/第1天"));
            Assert.Contains("mNumLabel \"10\"", game.Screen(Goals + "/mTButtonTran/冲级"));
            Assert.Contains("Label2 \"10\"", game.Screen(Goals + "/mDragTran/1"));
            // Progress starts at 0 of 60 in red. The first row is worth 10, so claiming it moves
            // the bar to 10 of 60 and reaches the box at 10.
            Assert.Contains("mProGressLabel \"[ff0000]0[-] / 60\"", game.Screen(Goals));
            // The starting potion count is recorded so that only the +5 from the claim is checked.
            int potions = Carried(10011);

            game.Player.Command("click " + Goals + "/mDragTran/1/LQButton");
            Assert.True(game.WaitFor(() => game.Screen(Goals).Contains("mProGressLabel \"[ff0000]10[-] / 60\"")));
            Assert.True(game.WaitFor(() => Carried(10011) == potions + 5));
            // After the claim, the row's claim button is swapped for the YLQ marker.
            Assert.NotNull(GameObject.Find(Goals + "/mDragTran/1/YLQ"));
            Assert.Null(GameObject.Find(Goals + "/mDragTran/1/LQButton"));
            Assert.True(game.WaitFor(() => game.Screen(Goals + "/mBoxTran/10").Contains("mBoxLight")));

            // The first click on the lit box opens it (sprite baoxiang_a) and gives one 10057. The
            // second click only shows the tip for the box item, and the count stays 1.
            game.Player.Command("click " + Goals + "/mBoxTran/10");
            Assert.True(game.WaitFor(() => game.Screen(Goals + "/mBoxTran/10").Contains("mSprite [baoxiang_a]")));
            Assert.True(game.WaitFor(() => Carried(10057) == 1));
            game.Player.Command("click " + Goals + "/mBoxTran/10");
            Assert.True(game.WaitFor(() => game.Screen("UI/ItemTipPanel").Contains("mLabel_Item_Name0 \"万年雪霜\"")));
            Assert.Equal(1, Carried(10057));
        }
    }

    [Fact]
    public void ALockedDayDoesNotOpenAndABoxNotYetReachedOnlyShowsItsItem()
    {
        using (GameSession game = InWorld("未达"))
        {
            OpenGoals(game);
            // Clicking the locked day tab changes nothing: after a pause the top tabs still show
            // 冲级, and the tab keeps its zuoan_hei sprite.
            game.Player.Command("click " + Goals + "/mLButtonTran/未开启");
            game.WaitFor(() => false, 1);
            Assert.Contains("mLabel \"冲级\"", game.Screen(Goals + "/mTButtonTran"));
            Assert.Contains("mSprite [zuoan_hei]", game.Screen(Goals + "/mLButtonTran/未开启"));

            // Box 30 lies beyond the 0 progress, so clicking it only shows its item tip; the box
            // keeps baoxiang_b and nothing is given.
            game.Player.Command("click " + Goals + "/mBoxTran/30");
            Assert.True(game.WaitFor(() => game.Screen("UI/ItemTipPanel").Contains("mLabel_Item_Name0 \"裁决之杖\"")));
            Assert.Contains("mSprite [baoxiang_b]", game.Screen(Goals + "/mBoxTran/30"));
            Assert.Equal(0, Carried(20002));
        }
    }
}
