/*
 * Exercises the bag menu for the bagger character: stack counts, the item tip's use, split and
 * discard buttons, sorting, the new-equipment change tip, the dungeon potion recommendation, and
 * potions restoring HP and MP. OpenBag enters the world and opens the bag; the caller owns the
 * returned session and disposes it. ItemPath finds the bag slot holding a given type id, and InBag
 * only checks for one. Items and PositionOf read the client's own item records instead of the
 * screen. A negative position means the item is worn; a sword that has just been equipped sits at
 * -4.
 */
using System.Collections.Generic;
using System.Linq;
using AFEngine;
using InterMsg;
using UnityEngine;
using Xunit;

public class J11BagTests
{
    const string Bag = "UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent/equip(Clone)";
    const string Tip = "UI/ItemTipPanel";
    const string NumberPanel = Bag + "/otherPanelTran/SelectNumberPanel(Clone)";

    /// <summary>
    /// Waits until slot Item4 exists, so the item grid has been built before callers look up slots.
    /// </summary>
    static GameSession OpenBag()
    {
        GameSession game = new GameSession();
        Assert.True(game.EnterWorld("bagger"));
        game.Player.Command("click UI/GamePanel/DownController/buttons/BeiBao");
        Assert.True(game.WaitFor(() => GameObject.Find(Bag + "/ItemPanel/Item4") != null));
        return game;
    }

    internal static string ItemPath(int typeId)
    {
        // First throws when no slot in the bag shows that type id, so callers must be sure the
        // item is in the bag.
        EquipSpr item = GameObject.Find(Bag + "/ItemPanel").GetComponentsInChildren<EquipSpr>().First(spr => spr.it.mTypeID == typeId);
        return Bag + "/ItemPanel/" + item.name;
    }

    static bool InBag(int typeId)
    {
        return GameObject.Find(Bag + "/ItemPanel").GetComponentsInChildren<EquipSpr>().Any(spr => spr.it.mTypeID == typeId);
    }

    static List<InterItem> Items(int typeId)
    {
        // Includes worn items as well as bag items, ordered by position. Split stacks therefore
        // come back with the lower-position stack first.
        return Global.mInterClient.mMainCharacter.mItems.Values.Cast<InterItem>().Where(it => it.mTypeID == typeId).OrderBy(it => it.mPosition).ToList();
    }

    static int PositionOf(int typeId)
    {
        // Gives the lowest position, or int.MinValue when the character has no such item. For
        // example, it gives -4 once the sword is worn, and int.MinValue after the last stack is
        // discarded.
        return Items(typeId).Select(it => it.mPosition).DefaultIfEmpty(int.MinValue).First();
    }

    [Fact]
    public void BagMenuShowsTheItemsAndUsingOneFromItsTipChangesTheBag()
    {
        using (GameSession game = OpenBag())
        {
            string bag = game.Screen(Bag + "/ItemPanel");
            Assert.Contains("TheLabel \"5\"", bag);
            Assert.Contains("mEquipTitle [jiantou_shang]", bag);

            game.Player.Command("click " + ItemPath(10011));
            Assert.True(game.WaitForScreen("mLabel_Item_Name0 \"金创药(小)\""));
            string tip = game.Screen(Tip);
            Assert.Contains("\"数量: 5\"", tip);
            Assert.Contains("\"恢复少量生命\"", tip);

            game.Player.Command("click " + Tip + "/ButtonGrid/0_UseButton");
            // Using one potion from the tip lowers the stack from 5 to 4. Both the client record
            // and the slot label must follow.
            Assert.True(game.WaitFor(() => Items(10011)[0].mZipNum == 4));
            Assert.True(game.WaitFor(() => game.Screen(ItemPath(10011)).Contains("TheLabel \"4\"")));
        }
    }

    [Fact]
    public void SplittingAStackTakesACountThatTheNumberPanelKeepsWithinTheStack()
    {
        using (GameSession game = OpenBag())
        {
            game.Player.Command("click " + ItemPath(10012));
            game.Player.Command("click " + Tip + "/ButtonGrid/2_DivideButton");
            Assert.True(game.WaitFor(() => GameObject.Find(NumberPanel) != null));
            Assert.Contains("title \"拆分物品\"", game.Screen(NumberPanel));

            // The number panel starts at 1, and Cut cannot take it lower. Six Adds would reach 7,
            // but the panel stops at 4, one less than the stack. That keeps at least one item in
            // the original slot.
            game.Player.Command("click " + NumberPanel + "/CutButton");
            Assert.Contains("number \"1\"", game.Screen(NumberPanel));
            for (int i = 0; i < 6; i++)
            {
                game.Player.Command("click " + NumberPanel + "/AddButton");
            }
            Assert.Contains("number \"4\"", game.Screen(NumberPanel));

            game.Player.Command("click " + NumberPanel + "/EnterButton");
            Assert.True(game.WaitFor(() => Items(10012).Count == 2));
            // The split leaves 1 in the original slot and 4 in a new stack. Ordering by position
            // puts the original first.
            Assert.Equal(new[] { 1, 4 }, Items(10012).Select(it => it.mZipNum));
            Assert.Null(GameObject.Find(NumberPanel));
            Assert.True(game.WaitFor(() => game.Screen(Bag + "/ItemPanel").Contains("TheLabel \"4\"")));
        }
    }

    [Fact]
    public void DiscardingAsksFirstAndTheBagIsNotSortedWhileItAsks()
    {
        using (GameSession game = OpenBag())
        {
            game.Player.Command("click " + ItemPath(20001));
            game.Player.Command("click " + Tip + "/ButtonGrid/0_EquipButton");
            // Equipping the sword first moves it out of the bag, so sorting later only moves items
            // that are still in the bag.
            Assert.True(game.WaitFor(() => PositionOf(20001) == -4));
            Assert.True(game.WaitFor(() => !InBag(20001)));

            game.Player.Command("click " + ItemPath(10012));
            game.Player.Command("click " + Tip + "/ButtonGrid/3_DiscardButton");
            Assert.True(game.WaitForScreen("Tips \"[FFFF00]是否丢弃物品？[-]\""));
            // While the discard confirmation is open, the sort button must do nothing, so item
            // 19067 stays at position 4.
            game.Player.Command("click " + Bag + "/ArrangeButton");
            game.Player.Command("wait 1");
            Assert.Equal(4, PositionOf(19067));

            game.Player.Command("click UI/ConfirmWindow/mContent/CancelButton");
            game.Player.Command("wait 1");
            // Cancel keeps the stack. A sort afterwards does run and moves 19067 to position 2.
            Assert.Single(Items(10012));
            game.Player.Command("click " + Bag + "/ArrangeButton");
            Assert.True(game.WaitFor(() => PositionOf(19067) == 2));

            game.Player.Command("click " + ItemPath(10012));
            game.Player.Command("click " + Tip + "/ButtonGrid/3_DiscardButton");
            // Confirming the discard removes the stack from the client records and from the bag
            // grid.
            game.Player.Command("click UI/ConfirmWindow/mContent/OKButton");
            Assert.True(game.WaitFor(() => Items(10012).Count == 0));
            Assert.True(game.WaitFor(() => !InBag(10012)));
        }
    }

    [Fact]
    public void ANewBetterEquipmentOpensTheChangeTipWhichWearsIt()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("bagger"));
            // Buying a sword through the client directly brings up the change tip, showing the +20
            // power it would give.
            Global.mInterClient.NpcBuy(1, 0, 2, 3, 20001, 1);
            Assert.True(game.WaitForScreen("NAME \"木剑\""));
            Assert.Contains("ZHANDOULI \"+20\"", game.Screen("UI/Windows/changitemtipspanel"));
            game.Player.Command("click UI/Windows/changitemtipspanel/PubItemPrefab(Clone)");
            Assert.True(game.WaitForScreen("mLabel_Item_Name0 \"木剑\""));

            // The change button wears the new sword at -4 and closes the tip.
            game.Player.Command("click UI/Windows/changitemtipspanel/ChangeButton");
            Assert.True(game.WaitFor(() => PositionOf(20001) == -4));
            Assert.Null(GameObject.Find("UI/Windows/changitemtipspanel"));

            Global.mInterClient.NpcBuy(1, 0, 2, 3, 20001, 1);
            // The count of 3 includes the worn sword, because Items reads every position. Buying
            // another sword when one is already worn must not open the tip again.
            Assert.True(game.WaitFor(() => Items(20001).Count == 3));
            game.Player.Command("wait 1");
            Assert.Null(GameObject.Find("UI/Windows/changitemtipspanel"));
        }
    }

    [Fact]
    public void EnteringTheDungeonRecommendsAPotionThatTheBagHoldsAndUsesIt()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("bagger"));
            J10NpcTaskTests.ToDungeonsPanel(game);
            int potions = GameSession.Owned(10011);
            // Entering the dungeon opens a recommendation for the small potion, with a use button.
            // Using it takes exactly one potion and closes the panel.
            game.Player.Command("click UI/Windows/dungeonspanel/mButton1");
            Assert.True(game.WaitForScreen("itemNameLeft \"金创药(小)\""));
            Assert.Contains("labelActionLeft \"使用\"", game.Screen("UI/Windows/itemrecommendpanel"));

            game.Player.Command("click UI/Windows/itemrecommendpanel/LeftButton");
            Assert.True(game.WaitFor(() => GameSession.Owned(10011) == potions - 1));
            Assert.Null(GameObject.Find("UI/Windows/itemrecommendpanel"));
        }
    }

    [Fact]
    public void PotionsFromTheBagGiveBackTheirMpAndHp()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("法师药", 1));
            // After this key, MP must drop to 90%. The attack that follows leaves HP at 97% and
            // kills the target.
            game.Player.Command("key Alpha0");
            Assert.True(game.WaitForScreen("labelMp \"90%\""));
            game.Player.Command("click UI/Rotary/AttackButton");
            Assert.True(game.WaitForScreen("labelHp \"97%\""));
            Assert.True(game.WaitForScreen("DieEffect(Clone)"));

            game.Player.Command("click UI/GamePanel/DownController/buttons/BeiBao");
            Assert.True(game.WaitFor(() => GameObject.Find(Bag + "/ItemPanel/Item4") != null));
            game.Player.Command("click " + ItemPath(10012));
            // Potion 10012 brings MP back to 100%, and potion 10011 then brings HP back to 100%.
            game.Player.Command("click " + Tip + "/ButtonGrid/0_UseButton");
            Assert.True(game.WaitForScreen("labelMp \"100%\""));
            game.Player.Command("click " + ItemPath(10011));
            game.Player.Command("click " + Tip + "/ButtonGrid/0_UseButton");
            Assert.True(game.WaitForScreen("labelHp \"100%\""));
            InterGhost served = game.Server.State.FindCharacter("法师药");
            // The server's record of the character must agree with the full bars, at 120 HP and 80
            // MP.
            Assert.Equal(new[] { 120, 80 }, new[] { served.mHp, served.mMp });
        }
    }
}
