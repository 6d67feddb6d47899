/*
 * Drives the activity menu's gift panels end to end through a GameSession: clicks by scene path,
 * then checks the screen dump, the chat notice panel, bag counts and the main character's VCoin.
 * Each test enters the world under its own name and opens one activity. It then claims or buys,
 * and repeats the action to show that a second attempt changes nothing. The path constants build
 * on each other, so Window has to stay the prefix of Menu and Content.
 */
using System.Linq;
using InterMsg;
using UnityEngine;
using Xunit;
using static GameSession;
using static J16ActivityTests;

public class J16GiftTests
{
    const string Window = "UI/AfWindowMgr/FullShield(Clone)/Whole";
    const string Menu = Window + "/AfMenuBg/items/";
    const string Content = Window + "/AfMenuContent";

    /// <summary>
    /// Waits until the text shows up in the chat message panel dump and returns WaitFor's result,
    /// so callers wrap it in Assert.True.
    /// </summary>
    static bool Noticed(GameSession game, string text)
    {
        return game.WaitFor(() => game.Screen("UI/_ChatMessage/MessPanel").Contains(text));
    }

    [Fact]
    public void APackIsBoughtOnceWithVcoinAndRefusedAgainOrWhenTheVcoinIsShort()
    {
        using (GameSession game = InWorld("礼包"))
        {
            const string Pack = Content + "/libao(Clone)";
            OpenActivity(game, "升级必备");
            // Waiting on the first count lets the pack load, so the second count can be read
            // straight after without another wait.
            Assert.True(game.WaitFor(() => game.Screen(Pack + "/Item").Contains("Num \"5\"")));
            Assert.Contains("Num \"2\"", game.Screen(Pack + "/Item"));

            game.Player.Command("click " + Pack + "/LQButton");
            // Both counts are awaited together because the items arrive some time after the click;
            // the drop to 50 VCoin is then read directly.
            Assert.True(game.WaitFor(() => Carried(10057) == 2 && Carried(19066) == 5));
            Assert.Equal(50, Global.mInterClient.mMainCharacter.mVCoin);

            // A repeated purchase has to be refused with the already-claimed notice and leave both
            // the item count and the VCoin as they were.
            game.Player.Command("click " + Pack + "/LQButton");
            Assert.True(Noticed(game, "您已领取过该礼包"));
            Assert.Equal(2, Carried(10057));
            Assert.Equal(50, Global.mInterClient.mMainCharacter.mVCoin);

            // The new entry reuses the libao(Clone) content, so the wait on Num "1" shows the new
            // pack is drawn. With 50 VCoin left the buy is refused and nothing is given.
            game.Player.Command("click " + Menu + "神翼大礼包");
            Assert.True(game.WaitFor(() => game.Screen(Pack + "/Item").Contains("Num \"1\"")));
            game.Player.Command("click " + Pack + "/LQButton");
            Assert.True(Noticed(game, "您当前元宝不足，请充值！"));
            Assert.Equal(0, Carried(310001));
            Assert.Equal(50, Global.mInterClient.mMainCharacter.mVCoin);
        }
    }

    [Fact]
    public void TheArtifactGiftShowsBothArtifactsAndGivesThemOnce()
    {
        using (GameSession game = InWorld("神器"))
        {
            const string Gift = Content + "/chaozhihaoli(Clone)";
            OpenActivity(game, "神器");
            // Both artifact names come from the same gift dump; the wait on the right one also
            // covers the left.
            Assert.True(game.WaitFor(() => game.Screen(Gift).Contains("RightName \"裁决之杖\"")));
            Assert.Contains("LeftName \"天魔神甲\"", game.Screen(Gift));

            // One click has to give one of each artifact; the second click only raises the notice,
            // and the count stays 1.
            game.Player.Command("click " + Gift + "/LQButton");
            Assert.True(game.WaitFor(() => Carried(30002) == 1 && Carried(20002) == 1));
            game.Player.Command("click " + Gift + "/LQButton");
            Assert.True(Noticed(game, "您已领取过该礼包"));
            Assert.Equal(1, Carried(30002));
        }
    }

    [Fact]
    public void ASingleRechargeRewardIsClaimedOnceAndItsButtonGreysOut()
    {
        using (GameSession game = InWorld("单笔"))
        {
            OpenActivity(game, "充值豪礼");
            // FindObjectOfType is called again inside the check, so a panel that is not built yet
            // yields false instead of a null dereference; the wait ends once both rows exist.
            Assert.True(game.WaitFor(() => Object.FindObjectOfType<DBTH>() != null && Object.FindObjectOfType<DBTH>().AllDrags.Count == 2));
            DBTHObj first = Object.FindObjectOfType<DBTH>().AllDrags[0];
            DBTHObj second = Object.FindObjectOfType<DBTH>().AllDrags[1];
            // The 60 row starts with the lvanniu sprite and a count of 1. The 300 row already
            // shows huianniu, the sprite the first row takes once it is claimed.
            Assert.Equal("60", first.centerZiLbl.text);
            Assert.Equal("lvanniu", first.LQButtonBG.spriteName);
            Assert.Equal("1", first.NumLabel.text);
            Assert.Equal("300", second.centerZiLbl.text);
            Assert.Equal("huianniu", second.LQButtonBG.spriteName);

            // Both rows share the name Obj(Clone); the following check on first shows that this
            // path reaches the first row.
            game.Player.Command("click " + Content + "/dbth(Clone)/DragPanel/Obj(Clone)/LQButton");
            // After the claim the bag reaches 2, the first row greys to huianniu, and its count
            // label is emptied.
            Assert.True(game.WaitFor(() => Carried(19066) == 2 && first.LQButtonBG.spriteName == "huianniu"));
            Assert.Equal(string.Empty, first.NumLabel.text);
            game.Player.Command("click " + Content + "/dbth(Clone)/DragPanel/Obj(Clone)/LQButton");
            // A predicate that never holds turns WaitFor into a fixed pause, giving a refused
            // claim time to land before the count is checked unchanged at 2.
            game.WaitFor(() => false, 1);
            Assert.Equal(2, Carried(19066));
        }
    }

    [Fact]
    public void TheUltimateSkillPackNamesItsBookAndIsRefusedWhenTheVcoinIsShort()
    {
        using (GameSession game = InWorld("技能"))
        {
            const string Pack = Content + "/zjjn(Clone)";
            OpenActivity(game, "终极技能");
            Assert.True(game.WaitFor(() => game.Screen(Pack).Contains("Name \"终极技能书\"")));
            Assert.Contains("Money \"200\"", game.Screen(Pack));

            // The character holds 100 VCoin, under the pack's price of 200, so the buy is refused,
            // no book is given and the balance stays 100.
            game.Player.Command("click " + Pack + "/LQButton");
            Assert.True(Noticed(game, "您当前元宝不足，请充值！"));
            Assert.Equal(0, Carried(19201));
            Assert.Equal(100, Global.mInterClient.mMainCharacter.mVCoin);
        }
    }

    [Fact]
    public void TheSupremeMemberPackShowsItsItemsAndStaysUnpaid()
    {
        using (GameSession game = InWorld("会员"))
        {
            const string Pack = Content + "/zzhy(Clone)";
            OpenActivity(game, "至尊会员");
            Assert.True(game.WaitFor(() => game.Screen(Pack + "/Item").Contains("Num \"10\"")));
            Assert.Contains("Num \"5\"", game.Screen(Pack + "/Item"));

            // After a pause, neither of the two checked items is in the bag.
            game.Player.Command("click " + Pack + "/LQButton");
            game.WaitFor(() => false, 1);
            Assert.Equal(0, Carried(310002));
            Assert.Equal(0, Carried(10057));
        }
    }
}
