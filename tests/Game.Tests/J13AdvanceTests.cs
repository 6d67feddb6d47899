/*
 * Exercises equipment advancement end to end against an in-process server and client. Each test
 * builds a GameSession, drives the UI by clicking object paths, waits for screen text or client
 * state to change, and then checks the server's item records. Enter sets the starting level and
 * items before logging in. WithSwords then buys swords through the forge tests' mall helper, and
 * ChooseMainEquipment opens the advance tab and picks a sword as the main item. ServerItems reads
 * the server-side character, while Carried and mMainCharacter read the client's copy, so tests
 * wait on the client before comparing the two.
 */
using System.Collections.Generic;
using System.Linq;
using AFEngine;
using InterMsg;
using UnityEngine;
using Xunit;

public class J13AdvanceTests
{
    /// <summary>
    /// Root under which full-screen menus are instantiated; the advance and wing panels are looked
    /// up beneath it.
    /// </summary>
    const string Content = "UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent";
    const string JinJie = Content + "/jinjie(Clone)";
    const string Wing = Content + "/mountandwing(Clone)";
    /// <summary>
    /// Message id whose payloads the tests collect as alert strings through MsgDispatch.
    /// </summary>
    const int Alert = 32834;

    /// <summary>
    /// typeIdPositions is read in pairs of type id then bag position, so it must have an even
    /// length; for example Enter(3, 20011, 0) starts at level 3 with one 20011 at position 0.
    /// </summary>
    static GameSession Enter(int level, params int[] typeIdPositions)
    {
        GameSession game = new GameSession();
        game.Server.State.World.start.level = level;
        for (int i = 0; i < typeIdPositions.Length; i += 2)
        {
            game.Server.State.World.start.items.Add(new GameServer.World.StartItem { typeId = typeIdPositions[i], position = typeIdPositions[i + 1] });
        }
        // Asserting the login here means every caller receives a session already inside the world.
        Assert.True(game.EnterWorld("进阶师"));
        return game;
    }

    static GameSession WithSwords(int swords)
    {
        GameSession game = Enter(1);
        // Type 20011 is the sword that ChooseMainEquipment later searches for in the advance tab.
        J13ForgeTests.Buy(game, 20011, swords);
        return game;
    }

    static List<InterItem> ServerItems(GameSession game, int typeId)
    {
        // Filters the server character's own item dictionary, so results do not depend on the
        // client having refreshed.
        return game.Server.State.FindCharacter("进阶师").mItems.Values.Cast<InterItem>().Where(it => it.mTypeID == typeId).ToList();
    }

    static void ChooseMainEquipment(GameSession game)
    {
        J13ForgeTests.OpenForgeTab(game, "进阶");
        SevenDayItem right = null;
        // The assignment inside the lambda keeps the found item for the click below; the wait is
        // needed because the right-hand list fills in after the tab opens.
        Assert.True(game.WaitFor(() => (right = GameObject.Find(JinJie + "/RightItemsTran")?.GetComponentsInChildren<SevenDayItem>().FirstOrDefault(it => it.TypeID == 20011)) != null));
        game.Player.Command("click " + J13ForgeTests.PathOf(right.transform));
        Assert.True(game.WaitForScreen("Name \"青铜剑\""));
    }

    static void OpenWindow(GameSession game, string button)
    {
        // Closes whatever full-screen menu is open first, so the bottom-bar button is clickable.
        game.Player.Command("click UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuBg/closeBtnSprite");
        game.Player.Command("click UI/GamePanel/DownController/buttons/" + button);
    }

    [Fact]
    public void TheWingGivenAtLevelThreeAdvancesOnlyWithTheMaterialThatBreakingDownEquipmentGives()
    {
        using (GameSession game = J16ActivityTests.InWorld("进阶师"))
        {
            // The second gift lifts the character to level 3, which raises the new-function tip
            // for the wing; each tip is dismissed by clicking its collider.
            J16ActivityTests.ClaimLevelGift(game, "1", 2);
            game.Player.Command("click UI/Windows/newfunctiontipsspecial/mCollider");
            J16ActivityTests.ClaimLevelGift(game, "2", 3);
            Assert.True(game.WaitFor(() => game.Screen("UI/Windows/newfunctiontipsspecial").Contains("mName [chibang]")));
            game.Player.Command("click UI/Windows/newfunctiontipsspecial/mCollider");
            Assert.True(game.WaitFor(() => game.Screen("UI/_ChatMessage").Contains("Label \"获得破魔之翼\"")));

            OpenWindow(game, "ChiBang");
            // A red 0 over 1 means no advancement material is held yet.
            Assert.True(game.WaitFor(() => game.Screen(Wing).Contains("wingNeedNumber1 \"[ff0000]0[-]/[ffffff]1[-]\"")));
            Assert.Contains("title \"中级翅膀\"", game.Screen(Wing));
            game.Player.Command("click " + Wing + "/LevelUpButton");
            Assert.True(game.WaitFor(() => game.Screen("UI/_ChatMessage/MessPanel").Contains("材料不足，无法升阶")));
            // After the refused attempt, the server still holds the original wing at position -62.
            Assert.Equal(-62, ServerItems(game, 310001).Single().mPosition);

            OpenWindow(game, "BeiBao");
            Assert.True(game.WaitFor(() => GameObject.Find(Content + "/equip(Clone)/OneKeyBreakDownButton") != null));
            game.Player.Command("click " + Content + "/equip(Clone)/OneKeyBreakDownButton");
            Assert.True(game.WaitFor(() => GameObject.Find(Content + "/onekeybreakdownpanel(Clone)") != null));
            game.Player.Command("click " + Content + "/onekeybreakdownpanel(Clone)/allToggle");
            game.Player.Command("click " + Content + "/onekeybreakdownpanel(Clone)/breakDownBtnTran");
            game.Player.Command("click UI/ConfirmWindow/mContent/OKButton");
            // Breaking down every bag item is what produces 18001; the count is captured so the
            // later consumption can be checked exactly.
            Assert.True(game.WaitFor(() => GameSession.Carried(18001) > 0));
            int stones = GameSession.Carried(18001);

            OpenWindow(game, "ChiBang");
            Assert.True(game.WaitFor(() => game.Screen(Wing).Contains("wingNeedNumber1 \"[ffffff]" + stones + "[-]/[ffffff]1[-]\"")));
            game.Player.Command("click " + Wing + "/LevelUpButton");
            // The client's slot -62 switching type shows the wing is replaced in place rather than
            // added as a new item.
            Assert.True(game.WaitFor(() => ((InterItem)Global.mInterClient.mMainCharacter.mItems[-62]).mTypeID == 310002));
            Assert.Equal(-62, ServerItems(game, 310002).Single().mPosition);
            Assert.Empty(ServerItems(game, 310001));
            // Exactly one material is spent; with 3 stones held, 2 remain.
            Assert.True(game.WaitFor(() => GameSession.Carried(18001) == stones - 1));
        }
    }

    [Fact]
    public void FourIdenticalMaterialsAdvanceTheMainEquipmentToItsNextGrade()
    {
        using (GameSession game = WithSwords(5))
        {
            ChooseMainEquipment(game);
            // OneKeyButton fills the material slots from the bag: of 5 swords, one is the main
            // item and four are materials.
            game.Player.Command("click " + JinJie + "/OneKeyButton");
            Assert.True(game.WaitFor(() => game.Screen(JinJie + "/LeftItemsTran").Contains("Name \"精良青铜剑\"")));

            game.Player.Command("click " + JinJie + "/JinJieButton");
            GameObject effect = null;
            Assert.True(game.WaitFor(() => (effect = GameObject.Find(JinJie + "/TeXiao")) != null));
            // All five base swords are gone on the server, leaving a single advanced one.
            Assert.Single(ServerItems(game, 20012));
            Assert.Empty(ServerItems(game, 20011));
            Assert.True(game.WaitFor(() => !Global.mInterClient.mMainCharacter.mItems.Values.Cast<InterItem>().Any(it => it.mTypeID == 20011)));
            // The captured effect object is expected to switch itself off once the animation ends.
            Assert.True(game.WaitFor(() => !effect.activeSelf));
            Assert.DoesNotContain("青铜剑\"", game.Screen(JinJie + "/RightItemsTran"));

            game.Player.Command("click UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuBg/closeBtnSprite");
            // Wearing the advanced sword checks that the forge and wash tabs accept it.
            J13ForgeTests.Wear(game, 20012);
            game.Player.Command("click UI/GamePanel/DownController/buttons/DuanZao");
            Assert.True(game.WaitFor(() => GameObject.Find(J13ForgeTests.QiangHua) != null && J13ForgeTests.RightItem("精良青铜剑") != null));
            game.Player.Command("click UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuBg/items/洗炼");
            Assert.True(game.WaitForScreen("CanPrayLabel \"(各属性最高可洗炼至3星)\""));
        }
    }

    [Fact]
    public void ThreeMaterialsAreNotEnoughAndNothingIsSent()
    {
        // Four swords leave only three materials once one is chosen as the main item.
        using (GameSession game = WithSwords(4))
        {
            List<string> alerts = new List<string>();
            // The listener is registered before any click so alerts raised while filling slots are
            // captured.
            MsgDispatch.AddListener(Alert, p => alerts.Add((string)p));
            ChooseMainEquipment(game);
            game.Player.Command("click " + JinJie + "/OneKeyButton");
            Assert.Contains("材料不足", alerts);
            game.Player.Command("click " + JinJie + "/JinJieButton");
            Assert.Contains("材料不足，无法合成", alerts);
            // A wait that never succeeds acts as a fixed pause, giving any request time to reach
            // the server before the count is checked.
            game.WaitFor(() => false, 1);
            Assert.Equal(4, ServerItems(game, 20011).Count);
        }
    }
}
