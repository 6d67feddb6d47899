using System.Collections.Generic;
using System.Linq;
using AFEngine;
using InterMsg;
using UnityEngine;
using Xunit;

public class J16ActivityTests
{
    const string Window = "UI/AfWindowMgr/FullShield(Clone)/Whole";
    const string Content = Window + "/AfMenuContent";
    const string KaiFu = Content + "/kaifuhuodong(Clone)";

    static int Carried(int typeId)
    {
        return Global.mInterClient.mMainCharacter.mItems.Values.Cast<InterItem>().Where(i => i.mPosition >= 0 && i.mTypeID == typeId).Sum(i => i.mZipNum);
    }

    [Fact]
    public void TheActivityButtonOpensTheOpenServerGiftsWhoseClaimPutsTheItemsInTheBagOnce()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("开服"));
            game.Player.Command("click UI/littleMap/mActivityButton");
            Assert.True(game.WaitFor(() => game.Screen(KaiFu + "/mTop").Contains("LQButtonFont \"领取\"")));
            string menu = game.Screen(Window + "/AfMenuBg");
            Assert.Contains("titleLbl \"开服活动\"", menu);
            Assert.Contains("label \"七日豪礼\"", menu);
            string top = game.Screen(KaiFu + "/mTop");
            Assert.Contains("mParamTypeLabel \"坐骑等阶：\"", top);
            Assert.Contains("Num \"5\"", top);
            Assert.Contains("ButtonBG [zianniu]", game.Screen(KaiFu + "/mButtonGrid/坐骑进阶"));
            Assert.Contains("LQButtonBG [huianniu]", game.Screen(KaiFu + "/mObjGrid/01"));

            game.Player.Command("click " + KaiFu + "/mTop/LQButton");
            Assert.True(game.WaitFor(() => Carried(19066) == 2 && Carried(19065) == 5));
            Assert.True(game.WaitFor(() => game.Screen(KaiFu + "/mTop").Contains("LQButtonFont \"已领取\"")));
            Assert.True(game.WaitFor(() => GameObject.Find(KaiFu + "/mObjGrid/00/YLQ") != null));
            Assert.Null(GameObject.Find(KaiFu + "/mObjGrid/00/LQButton"));

            game.Player.Command("click " + KaiFu + "/mTop/LQButton");
            game.WaitFor(() => false, 1);
            Assert.Equal(2, Carried(19066));
            Assert.Equal(5, Carried(19065));
        }
    }
}
