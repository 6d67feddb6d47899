/*
 * Tests the treasure draw opened from the activity window. OpenBaoZang enters a named character
 * and opens the draw panel. Draw clicks a draw button, waits for the result footer, then waits
 * until the effect object is gone. Drawn items land in the depot, which InDepot counts as items at
 * position 2000 or higher. The tests follow those items out to the bag, either through the item
 * tip or through recovering the depot.
 */
using System.Linq;
using InterMsg;
using UnityEngine;
using Xunit;
using static GameSession;
using static J16ActivityTests;

public class J16BaoZangTests
{
    const string BaoZang = "UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent/baozang(Clone)";

    /// <summary>
    /// Counts entries rather than stack sizes, so ten single items give 10.
    /// </summary>
    static int InDepot()
    {
        return Global.mInterClient.mMainCharacter.mItems.Values.Cast<InterItem>().Count(i => i.mPosition >= 2000);
    }

    static GameSession OpenBaoZang(string name)
    {
        GameSession game = new GameSession();
        Assert.True(game.EnterWorld(name));
        game.Player.Command("click UI/littleMap/mActivityButton");
        Assert.True(game.WaitForScreen("ButtonFont \"宝藏\""));
        game.Player.Command("click UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent/kaifuhuodong(Clone)/mButtonGrid/宝藏");
        Assert.True(game.WaitFor(() => game.Screen(BaoZang + "/mButtons").Contains("Coast \"90\"")));
        return game;
    }

    static void Draw(GameSession game, string button, string more)
    {
        game.Player.Command("click " + BaoZang + "/mButtons/Down/" + button);
        Assert.True(game.WaitFor(() => game.Screen(BaoZang + "/JieGuo/JieGuoDown").Contains("Label \"" + more + "\"")));
        // Returns only once the effect path reports no object, so the caller's next click meets
        // the panel itself.
        Assert.True(game.WaitFor(() => game.Screen(BaoZang + "/TeXiao").StartsWith("no object")));
    }

    [Fact]
    public void ADrawPutsTheTreasureInTheDepotWhoseTipTakesItIntoTheBag()
    {
        using (GameSession game = OpenBaoZang("寻宝"))
        {
            // The showcase holds five items with the dakuang background.
            Assert.Equal(5, game.Screen(BaoZang + "/mPanel/AllItems").Split('\n').Count(line => line.Contains("ItemBG [dakuang]")));
            Assert.Contains("MyVcoin \"100\"", game.Screen(BaoZang));

            // A single draw moves MyVcoin from 100 to 90 and puts one item in the depot.
            Draw(game, "寻宝1次", "再抽[e1a800]1[-]次");
            Assert.Contains("MyVcoin \"90\"", game.Screen(BaoZang));
            Assert.Contains("Num \"1\"", game.Screen(BaoZang + "/JieGuo/JieGuoObj/MyItems"));

            game.Player.Command("click " + BaoZang + "/JieGuo/JieGuoDown/确定");
            game.Player.Command("click " + BaoZang + "/宝藏仓库");
            Assert.True(game.WaitFor(() => game.Screen(BaoZang + "/CKPanel/DepotItems").Contains("Num \"1\"")));
            game.Player.Command("click " + BaoZang + "/CKPanel/DepotItems/Item(Clone)/ItemBG");
            Assert.True(game.WaitForScreen("mLabel_Item_Name0 \"裁决之杖\""));
            game.Player.Command("click UI/ItemTipPanel/ButtonGrid/0_PutToEquipButton");
            Assert.True(game.WaitFor(() => Carried(20002) == 1 && InDepot() == 0));
            Assert.True(game.WaitFor(() => !game.Screen(BaoZang + "/CKPanel/DepotItems").Contains("Num \"1\"")));
        }
    }

    [Fact]
    public void AfterATenDrawAnotherIsRefusedForYuanbaoAndRecoveringTheDepotGivesItsRewards()
    {
        using (GameSession game = OpenBaoZang("十连"))
        {
            // The ten-draw takes the 90 shown as Coast on opening, leaving 10 vcoin and ten depot
            // items.
            Draw(game, "寻宝10次", "再抽[e1a800]10[-]次");
            Assert.Equal(10, Global.mInterClient.mMainCharacter.mVCoin);
            Assert.Equal(10, InDepot());

            game.Player.Command("click " + BaoZang + "/JieGuo/JieGuoDown/MoreButton");
            // A second ten-draw needs more than the 10 left, so the chat shows the shortfall text.
            // The following wait on a condition that is never true just lets time pass, so that
            // any late change would show before vcoin and the depot are checked again.
            Assert.True(game.WaitFor(() => game.Screen("UI/_ChatMessage").Contains("元宝不足，快去充值吧！"), 3));
            game.WaitFor(() => false, 4);
            Assert.Equal(10, Global.mInterClient.mMainCharacter.mVCoin);
            Assert.Equal(10, InDepot());

            // Counts are taken beforehand because recovery adds to what the bag already holds: 10
            // of 18001 and 20 of 19065, as the rewards panel shows.
            int stones = Carried(18001);
            int pills = Carried(19065);
            game.Player.Command("click " + BaoZang + "/JieGuo/JieGuoDown/确定");
            game.Player.Command("click " + BaoZang + "/宝藏仓库");
            game.Player.Command("click " + BaoZang + "/CKButtons/回收");
            Assert.True(game.WaitFor(() => game.Screen(BaoZang + "/CyclePanel/Rewards").Contains("Num \"20\"")));
            Assert.Contains("Num \"10\"", game.Screen(BaoZang + "/CyclePanel/Rewards"));
            game.Player.Command("click " + BaoZang + "/CyclePanel/确定");
            Assert.True(game.WaitFor(() => InDepot() == 0 && Carried(18001) == stones + 10 && Carried(19065) == pills + 20));
            Assert.True(game.WaitFor(() => !game.Screen(BaoZang + "/CKPanel/DepotItems").Contains("Num \"1\"")));
        }
    }
}
