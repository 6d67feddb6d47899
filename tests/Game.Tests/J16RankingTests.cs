/*
 * Checks two screens reached from the activity menu. The first is the recharge ranking opened from
 * the open-server activity, with its web tab and its this-server tab. The second is the
 * new-function notice raised by claiming the first level gift. Both tests match the text dump from
 * game.Screen, so each check pins a child name together with the value shown.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class J16RankingTests
{
    const string Content = "UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent";
    const string Ranking = Content + "/rmbranking(Clone)";
    const string Notices = "UI/_ChatMessage/newFunctionPanel";

    [Fact]
    public void TheOpenServerRankingButtonShowsTheWebRankingAndTheOtherTabThisServersRanking()
    {
        using (GameSession game = J16ActivityTests.InWorld("榜眼"))
        {
            J16ActivityTests.OpenActivity(game, "开服活动");
            // The 充值榜 button is clicked only once it shows. The wait on 逐鹿天下 then marks the
            // ranking as loaded, and one dump is reused for the other checks.
            Assert.True(game.WaitFor(() => J16ActivityTests.Shown(game, Content + "/kaifuhuodong(Clone)/mButtonGrid/充值榜")));
            game.Player.Command("click " + Content + "/kaifuhuodong(Clone)/mButtonGrid/充值榜");
            Assert.True(game.WaitFor(() => game.Screen(Ranking).Contains("labelName \"逐鹿天下\"")));
            string all = game.Screen(Ranking);
            // The window title is read from AfMenuBg, outside the ranking content.
            Assert.Contains("titleLbl \"充值榜\"", game.Screen("UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuBg"));
            Assert.Contains("labelCharge \"52000\"", all);
            Assert.Contains("spriteRankIcon [jin1]", all);
            Assert.Contains("myRankLabel \"未上榜\"", all);
            Assert.Contains("Title [benqupaihang]", all);

            // The second tab replaces the rows. The level label with its [1转] prefix marks it
            // loaded, three RMBRankingItem rows have to exist, and the tab background switches to
            // shangan_hong3.
            game.Player.Command("click " + Ranking + "/selectTwo");
            Assert.True(game.WaitFor(() => game.Screen(Ranking).Contains("labelLevel \"[1转]52\"")));
            Assert.Equal(3, GameObject.Find(Ranking).GetComponentsInChildren<RMBRankingItem>().Length);
            Assert.Contains("Background [shangan_hong3]", game.Screen(Ranking + "/selectTwo"));
        }
    }

    [Fact]
    public void ReachingLevelTwoShowsTheNewFunctionNoticeWhichClosesOnlyOnceItStopsMovingAndWhoseLinkShowsTheItem()
    {
        using (GameSession game = J16ActivityTests.InWorld("预告"))
        {
            J16ActivityTests.OpenActivity(game, "等级礼包");
            Assert.True(game.WaitFor(() => GameObject.Find(Content + "/sevenday(Clone)/ListItem/1") != null));
            // Claiming the first level row raises a notice whose label carries an
            // event:local_item_ link to 坐骑进阶丹.
            game.Player.Command("click " + Content + "/sevenday(Clone)/ListItem/1/LQButton");
            Assert.True(game.WaitFor(() => game.Screen(Notices).Contains("label \"28级可获得坐骑雪豹，进阶需[url=event:local_item_坐骑进阶丹]坐骑进阶丹[/url]\"")));
            Assert.Contains("icon [Mount]", game.Screen(Notices));

            // The notice is kept by reference so its iTween can be watched. A click while it still
            // moves has to leave it open. Once the iTween component is gone, a click on the label
            // closes the whole panel and opens the tip for the linked item.
            GameObject notice = GameObject.Find(Notices + "/NewFunctionNotice(Clone)");
            game.Player.Command("click " + Notices + "/NewFunctionNotice(Clone)");
            Assert.NotNull(GameObject.Find(Notices + "/NewFunctionNotice(Clone)"));
            Assert.True(game.WaitFor(() => notice.GetComponent<iTween>() == null));
            game.Player.Command("click " + Notices + "/NewFunctionNotice(Clone)/label");
            Assert.True(game.WaitFor(() => GameObject.Find(Notices) == null));
            Assert.True(game.WaitFor(() => game.Screen("UI/ItemTipPanel").Contains("坐骑进阶丹")));
        }
    }
}
