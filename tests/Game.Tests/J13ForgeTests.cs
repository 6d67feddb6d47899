/*
 * Tests the forge menu tabs and the spirit features by driving the client UI and comparing screen
 * text, client state and server item records. Enter logs in, buys items through the mall and can
 * equip the starter sword. Buy, Wear and OpenForgeTab are internal because the advance tests reuse
 * them. Alert texts are gathered by a MsgDispatch listener that appends to a list, so assertions
 * can run after the clicks that raise them. ServerItem looks items up by equipment position on the
 * server-side character.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AFEngine;
using InterMsg;
using UnityEngine;
using Xunit;
using static GameSession;

public class J13ForgeTests
{
    const string Window = "UI/AfWindowMgr/FullShield(Clone)/Whole";
    const string Content = Window + "/AfMenuContent";
    /// <summary>
    /// Internal so other test classes can wait for the enhance panel.
    /// </summary>
    internal const string QiangHua = Content + "/newqianghua(Clone)";
    const string XiangQian = Content + "/xiangqian(Clone)";
    const string BreakDown = Content + "/onekeybreakdownpanel(Clone)";
    const string FaBao = Content + "/fabao(Clone)";
    const string BoLi = Content + "/boli(Clone)";
    const string XiLian = Content + "/newxilian(Clone)";
    const string HeCheng = Content + "/newhecheng(Clone)";
    const int Alert = 32834;

    const string Mall = Content + "/mall(Clone)";
    /// <summary>
    /// The order must match the server's mallTabs list, because Buy picks a tab name by the index
    /// of the server tab containing the type id.
    /// </summary>
    internal static readonly string[] MallTabs = { "ReXiao", "QiangHua", "JingYan", "GongNeng", "MiaoYao", "BangDing" };

    /// <summary>
    /// typeIdCount is read in pairs of type id then count, and each pair is bought through the
    /// mall; wearSword equips 20001 only after all purchases are made.
    /// </summary>
    static GameSession Enter(bool wearSword, params int[] typeIdCount)
    {
        GameSession game = new GameSession();
        Assert.True(game.EnterWorld("铸剑师"));
        for (int i = 0; i < typeIdCount.Length; i += 2)
        {
            Buy(game, typeIdCount[i], typeIdCount[i + 1]);
        }
        if (wearSword)
        {
            Wear(game, 20001);
        }
        return game;
    }

    internal static void Buy(GameSession game, int typeId, int count)
    {
        // The starting count is recorded so the wait below checks for an exact increase.
        int had = Owned(typeId);
        string name = game.Server.State.World.Item(typeId).mName;
        game.Player.Command("key M");
        Assert.True(game.WaitFor(() => GameObject.Find(Mall)?.GetComponentInChildren<MallItem>() != null));
        // If no server tab contains the type, FindIndex returns -1 and the array index throws.
        game.Player.Command("click " + Mall + "/MallUI/" + MallTabs[game.Server.State.World.mallTabs.FindIndex(t => t.Contains(typeId))]);
        MallItem goods = null;
        // Goods are matched by the display name taken from the server's item table, which is why
        // the name is read first.
        Assert.True(game.WaitFor(() => (goods = GameObject.Find(Mall)?.GetComponentsInChildren<MallItem>().FirstOrDefault(m => m.mNameLabel.text == name)) != null));
        game.Player.Command("click " + PathOf(goods.transform) + "/BuyButton");
        // The buy panel starts at one, so count 3 means two Plus clicks before Sure.
        for (int i = 1; i < count; i++)
        {
            game.Player.Command("click " + Mall + "/BuyPanel/PlusButton");
        }
        game.Player.Command("click " + Mall + "/BuyPanel/SureButton");
        Assert.True(game.WaitFor(() => Owned(typeId) == had + count));
        // Closing the mall leaves the plain game panel for the caller's next click.
        game.Player.Command("click " + Window + "/AfMenuBg/closeBtnSprite");
    }

    /// <summary>
    /// Opens the bag, equips through the equip tests' helper, and closes the menu again.
    /// </summary>
    internal static void Wear(GameSession game, int typeId)
    {
        game.Player.Command("click UI/GamePanel/DownController/buttons/BeiBao");
        J12EquipTests.EquipFromBag(game, typeId);
        game.Player.Command("click " + Window + "/AfMenuBg/closeBtnSprite");
    }

    internal static void OpenForgeTab(GameSession game, string tab)
    {
        bool enhanceAnswered = false;
        // The flag turns true once an NpcTalk window message with windowid 48 arrives; |= keeps it
        // true even if later messages differ.
        MsgDispatch.AddListener((int)MsgID.MsgID_NpcTalk_Window, p => enhanceAnswered |= (int)((Dictionary<object, object>)p)["windowid"] == 48);
        StringWriter errors = game.Errors;
        game.Player.Command("click UI/GamePanel/DownController/buttons/DuanZao");
        Assert.True(game.WaitFor(() => enhanceAnswered));
        // The error log is checked after the forge window answers and before the tab is switched.
        Assert.DoesNotContain("IndexOutOfRange", errors.ToString());
        game.Player.Command("click " + Window + "/AfMenuBg/items/" + tab);
    }

    /// <summary>
    /// Returns a live list; entries are appended whenever the alert message is dispatched after
    /// this call.
    /// </summary>
    static List<string> Alerts()
    {
        List<string> alerts = new List<string>();
        MsgDispatch.AddListener(Alert, p => alerts.Add((string)p));
        return alerts;
    }

    static InterItem ServerItem(GameSession game, int position)
    {
        object item;
        // Returns null when the position is empty instead of throwing.
        return game.Server.State.FindCharacter("铸剑师").mItems.TryGetValue(position, out item) ? (InterItem)item : null;
    }

    internal static SevenDayItem RightItem(string name)
    {
        // Entries without a Name label are skipped so the text comparison cannot fail on null.
        return GameObject.Find(QiangHua + "/RightItemsTran").GetComponentsInChildren<SevenDayItem>().FirstOrDefault(it => it.Name != null && it.Name.text == name);
    }

    [Fact]
    public void EnhancingAWornWeaponRaisesItsLevelAndAttributesOnScreen()
    {
        // Starts with the sword worn and 3 first-level stones.
        using (GameSession game = Enter(true, 18001, 3))
        {
            game.Player.Command("click UI/GamePanel/DownController/buttons/DuanZao");
            Assert.True(game.WaitFor(() => GameObject.Find(QiangHua) != null && RightItem("木剑") != null));
            Assert.True(game.WaitForScreen("AfterParam6 \"1\""));
            string screen = game.Screen(QiangHua);
            Assert.Contains("BeforeParam0 \"+20\"", screen);
            Assert.Contains("BeforeParam6 \"0\"", screen);
            Assert.Contains("AfterParam0 \"+30\"", screen);
            // Stones held over stones needed, then money held over cost, where 2k stands for 2000.
            Assert.Contains("Num \"[ffffff]3[-]/1\"", screen);
            Assert.Contains("Num \"[ffffff]2k[-]/100\"", screen);

            game.Player.Command("click " + QiangHua + "/QiangHuaButton");
            Assert.True(game.WaitFor(() => RightItem("木剑").UpGradeCount.text == "+1"));
            Assert.True(game.WaitForScreen("AfterParam6 \"2\""));
            screen = game.Screen(QiangHua);
            Assert.Contains("BeforeParam6 \"1\"", screen);
            Assert.Contains("Star(Clone) [xing1]", screen);
            // Position -4 holds the worn weapon on the server.
            Assert.Equal(1, ServerItem(game, -4).mUpgradeCount);
            Assert.Equal(2, Carried(18001));
            // 2000 less the 100 cost shown above leaves 1900.
            Assert.Equal(1900, Global.mInterClient.mMainCharacter.mGameMoney);
        }
    }

    [Fact]
    public void WithoutTheStoneTheCodeOffersToBuyItAndOnlyBuyingEnhances()
    {
        // With no stones bought, the panel offers an auto-buy price instead.
        using (GameSession game = Enter(true))
        {
            game.Player.Command("click UI/GamePanel/DownController/buttons/DuanZao");
            Assert.True(game.WaitForScreen("AutoBuyStoneLabel1 \"20 [ebdcb8]购买[-]\""));
            string screen = game.Screen(QiangHua);
            Assert.Contains("AutoBuyStoneLabel \"[00b1ff]一级强化石[-][ebdcb8]不足，消耗[-]\"", screen);
            Assert.Contains("Num \"[ff0000]0[-]/1\"", screen);

            game.Player.Command("click " + QiangHua + "/QiangHuaButton");
            // After a fixed pause, neither the server nor the client shows an upgrade, proving the
            // click sent nothing.
            game.WaitFor(() => false, 1);
            Assert.Equal(0, ServerItem(game, -4).mUpgradeCount);
            Assert.Equal(string.Empty, RightItem("木剑").UpGradeCount.text);

            // Auto-buy must be switched on before enhancing; afterwards mVCoin is 80, which is 20
            // below 100.
            game.Player.Command("click " + QiangHua + "/AutoBuyStoneObj/AutoBuyStoneButton");
            game.Player.Command("click " + QiangHua + "/QiangHuaButton");
            Assert.True(game.WaitFor(() => RightItem("木剑").UpGradeCount.text == "+1"));
            Assert.Equal(80, Global.mInterClient.mMainCharacter.mVCoin);
        }
    }

    [Fact]
    public void AGemPutInTheWeaponBarsHoleShowsThereAndComesOutAgain()
    {
        // Two gems are bought so the count can be seen dropping to 1 and returning to 2.
        using (GameSession game = Enter(true, 130003, 2))
        {
            List<string> alerts = Alerts();
            OpenForgeTab(game, "镶嵌");
            Assert.True(game.WaitForScreen("labelEquipBarName \"武器·装备栏\""));
            Assert.True(game.WaitFor(() => game.Screen(XiangQian + "/Gems3").Contains("labelNeedLevel \"Lv.40\"")));
            game.Player.Command("click " + XiangQian + "/StatusButton");
            string titles = game.Screen(XiangQian + "/displayPanelTransform");
            Assert.Contains("label \"当前进度     无称号\"", titles);
            Assert.Contains("label \"全身10\"", titles);

            game.Player.Command("click " + XiangQian + "/InlayButton");
            // Inlaying before a gem is chosen only raises an alert.
            Assert.Contains("请先正确放入宝石", alerts);

            game.Player.Command("click " + XiangQian + "/Gems1");
            // The popup lists the held gem with its count of 2.
            Assert.True(game.WaitForScreen("label \"一级攻击宝石 x2\""));
            game.Player.Command("click " + XiangQian + "/gemsPopup/grid/130003");
            game.Player.Command("click " + XiangQian + "/InlayButton");
            Assert.True(game.WaitFor(() => alerts.Contains("镶嵌宝石成功")));
            string hole = game.Screen(XiangQian + "/Gems1");
            Assert.Contains("gemName \"攻击:\"", hole);
            Assert.Contains("gemNum \"1-2\"", hole);
            Assert.Contains("digoutBtn", hole);
            Assert.Equal(1, Carried(130003));
            // The client's gem record for key 10004 stores the inlaid type in mHoldItemId2.
            Assert.Equal(130003, Global.mInterClient.mMainCharacter.mEquipGemInfoDic[10004].mHoldItemId2);

            game.Player.Command("click " + XiangQian + "/Gems1/digoutBtn");
            // Digging out asks for confirmation before anything is sent.
            game.Player.Command("click UI/ConfirmWindow/mContent/OKButton");
            Assert.True(game.WaitFor(() => alerts.Contains("摘取宝石成功")));
            Assert.DoesNotContain("gemName \"攻击:\"", game.Screen(XiangQian + "/Gems1"));
            Assert.Equal(2, Carried(130003));
        }
    }

    [Fact]
    public void BreakingDownTheSelectedEquipmentTakesItFromTheBagAndGivesStones()
    {
        // No purchases; the breakdown list is expected to show two starting items.
        using (GameSession game = Enter(false))
        {
            List<string> alerts = Alerts();
            game.Player.Command("click UI/GamePanel/DownController/buttons/BeiBao");
            Assert.True(game.WaitFor(() => GameObject.Find(Content + "/equip(Clone)/OneKeyBreakDownButton") != null));
            game.Player.Command("click " + Content + "/equip(Clone)/OneKeyBreakDownButton");
            Assert.True(game.WaitFor(() => GameObject.Find(BreakDown) != null));
            Assert.Equal(2, GameObject.Find(BreakDown + "/itemTransform").GetComponentsInChildren<OneKeyBreakDownItem>().Count(it => it.GetInterItem() != null));

            game.Player.Command("click " + BreakDown + "/breakDownBtnTran");
            // Breaking down with nothing selected only raises an alert.
            Assert.Contains("你未选中装备，无法分解", alerts);

            game.Player.Command("click " + BreakDown + "/allToggle");
            game.Player.Command("click " + BreakDown + "/breakDownBtnTran");
            Assert.Contains("Tips \"确定分解选中的物品吗？\"", game.Screen("UI/ConfirmWindow"));
            game.Player.Command("click UI/ConfirmWindow/mContent/OKButton");
            // Both items leave the bag and each yields one 18001, giving 2.
            Assert.True(game.WaitFor(() => Carried(20001) == 0 && Carried(30001) == 0 && Carried(18001) == 2));
            // Every slot's item becomes null and no icon remains, so the list is redrawn empty.
            Assert.True(game.WaitFor(() => GameObject.Find(BreakDown + "/itemTransform").GetComponentsInChildren<OneKeyBreakDownItem>().All(it => it.GetInterItem() == null)));
            Assert.DoesNotContain("icon", game.Screen(BreakDown + "/itemTransform"));
        }
    }

    [Fact]
    public void RefiningTheWornArtifactRaisesItsLevel()
    {
        using (GameSession game = Enter(false, 500001, 1))
        {
            Wear(game, 500001);
            OpenForgeTab(game, "炼器");
            // Experience starts at 0 of 100, and the next level's first value is 10.
            Assert.True(game.WaitForScreen("Exp \"0 / 100\""));
            Assert.Contains("NextParam0 \"10\"", game.Screen(FaBao));
            game.Player.Command("click " + FaBao + "/CommonJLButton");
            // Each common refine adds 50, so two clicks reach 100 and level up.
            Assert.True(game.WaitForScreen("Exp \"50 / 100\""));
            game.Player.Command("click " + FaBao + "/CommonJLButton");
            Assert.True(game.WaitForScreen("CurParam0 \"10\""));
            string screen = game.Screen(FaBao);
            // Levelling resets experience to 0, and the old next value of 10 becomes current.
            Assert.Contains("Exp \"0 / 100\"", screen);
            Assert.Contains("NextLevel2 [2]", screen);
            // Position -100 holds the worn artifact on the server.
            Assert.Equal(1, ServerItem(game, -100).mTalisman_level);
        }
    }

    [Fact]
    public void WithoutAWornArtifactTheArtifactMenuSaysSo()
    {
        using (GameSession game = Enter(false))
        {
            List<string> alerts = Alerts();
            OpenForgeTab(game, "炼器");
            // With no artifact worn, the tab raises an alert and shows no experience bar.
            Assert.True(game.WaitFor(() => alerts.Contains("无炼器或未正确穿戴炼器")));
            Assert.DoesNotContain("Exp \"", game.Screen(FaBao));
        }
    }
    [Fact]
    public void StrippingAnEnhancedWeaponResetsItAndGivesItsStone()
    {
        using (GameSession game = Enter(true))
        {
            game.Player.Command("click UI/GamePanel/DownController/buttons/DuanZao");
            Assert.True(game.WaitForScreen("AutoBuyStoneLabel1 \"20 [ebdcb8]购买[-]\""));
            // Auto-buy covers each enhance's stone, since none were bought.
            game.Player.Command("click " + QiangHua + "/AutoBuyStoneObj/AutoBuyStoneButton");
            for (int level = 1; level <= 5; level++)
            {
                game.Player.Command("click " + QiangHua + "/QiangHuaButton");
                // Each level waits for the server, so the five clicks are not merged into one.
                Assert.True(game.WaitFor(() => ServerItem(game, -4).mUpgradeCount == level));
            }
            game.Player.Command("click UI/GamePanel/DownController/buttons/JueSe");
            game.Player.Command("click " + Content + "/attribute(Clone)/WeaponIcon");
            // Takes the weapon off through the character tab's item tip; the wait confirms it
            // reached a bag position.
            game.Player.Command("click UI/ItemTipPanel/ButtonGrid/0_ResurrectionButton");
            Assert.True(game.WaitFor(() => J12EquipTests.PositionOf(20001) >= 0));
            OpenForgeTab(game, "剥离");
            Assert.True(game.WaitForScreen("SuccessLabel \"100%\""));
            Assert.True(game.WaitFor(() => game.Screen(BoLi + "/LeftItemsTran").Contains("UpGradeCount \"+5\"")));
            // Money held over the strip cost, where 1k stands for the 1000-range balance; after
            // stripping, exactly 1000 remains.
            Assert.Contains("Num \"[ffffff]1k[-] / 500\"", game.Screen(BoLi + "/LeftItemsTran"));

            game.Player.Command("click " + BoLi + "/BoLiButton");
            // Stripping returns one 18105 and resets the item's upgrade count to 0.
            Assert.True(game.WaitFor(() => Carried(18105) == 1));
            Assert.True(game.WaitFor(() => !game.Screen(BoLi + "/RightItemsTran").Contains("木剑")));
            Assert.Equal(0, ServerItem(game, J12EquipTests.PositionOf(20001)).mUpgradeCount);
            Assert.Equal(1000, Global.mInterClient.mMainCharacter.mGameMoney);
        }
    }

    [Fact]
    public void AWashKeepsTheLockedAttributeAndChargesTheLock()
    {
        // Two stones, one for each wash.
        using (GameSession game = Enter(true, 18001, 2))
        {
            OpenForgeTab(game, "洗炼");
            Assert.True(game.WaitForScreen("CanPrayLabel \"(各属性最高可洗炼至3星)\""));
            StringWriter errors = game.Errors;
            game.Player.Command("click " + XiLian + "/XiLianButton");
            Assert.True(game.WaitFor(() => game.Screen(XiLian + "/ParamTran").Contains("mTypeLabel \"血量\"")));
            // The first wash gives four attributes at + 1, with a health line among them.
            Assert.Equal(4, Regex.Matches(game.Screen(XiLian + "/ParamTran"), "mPointLabel \"\\+ 1\"").Count);

            // The path finds the first Param(Clone), so that attribute is the one locked.
            game.Player.Command("click " + XiLian + "/ParamTran/Param(Clone)/LockButton");
            Assert.True(game.WaitForScreen("NeedYuanBao \"10\""));
            game.Player.Command("click " + XiLian + "/XiLianButton");
            // The second wash raises the three unlocked attributes to + 2, while the locked one
            // stays at + 1.
            Assert.True(game.WaitFor(() => Regex.Matches(game.Screen(XiLian + "/ParamTran"), "mPointLabel \"\\+ 2\"").Count == 3));
            Assert.Single(Regex.Matches(game.Screen(XiLian + "/ParamTran"), "mPointLabel \"\\+ 1\""));
            Assert.Equal(101, ServerItem(game, -4).mWashPrayflags1);
            Assert.Equal(50, Global.mInterClient.mMainCharacter.mVCoin);
            // Both stones are used, and the lock charge is taken from mVCoin.
            Assert.Equal(0, Carried(18001));
            Assert.DoesNotContain("IndexOutOfRange", errors.ToString());
        }
    }

    /// <summary>
    /// Recurses up the parents to build the slash path that GameObject.Find and click commands use;
    /// a BuyButton under Mall under UI yields UI/Mall/BuyButton.
    /// </summary>
    internal static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    [Fact]
    public void FusingThreeLowerStonesGivesTheHigherStone()
    {
        // Three 14001 stones are exactly enough for one fusion.
        using (GameSession game = Enter(false, 14001, 3))
        {
            OpenForgeTab(game, "合成");
            Assert.True(game.WaitForScreen("OtherButtonLabel \"材料列表 (1)\""));
            DropDownMenu stones = null;
            Assert.True(game.WaitFor(() => (stones = GameObject.Find(HeCheng + "/RightItemsTran").GetComponentsInChildren<DropDownMenu>().FirstOrDefault(m => m.mMainMenuLabel.text.StartsWith("强化石"))) != null));
            // The green count shows how many fusions the held stones allow.
            Assert.Equal("强化石 [00ff00](1)[-]", stones.mMainMenuLabel.text);
            List<string> alerts = Alerts();
            game.Player.Command("click " + HeCheng + "/HeChengButton");
            // Fusing before choosing a target only raises an alert.
            Assert.True(game.WaitFor(() => alerts.Contains("请先选择你要合成的宝石")));

            game.Player.Command("click " + PathOf(stones.transform) + "/MainButton");
            DropDownSubMenu sub = stones.GetComponentsInChildren<DropDownSubMenu>().First(it => it.mID == 14002);
            // The submenu label for 14002 shows one possible fusion before it is selected.
            Assert.True(game.WaitFor(() => sub.mSubMenuLabel.text == "[f100ff]二级合成强化石[-] [00ff00](1)[-]"));
            game.Player.Command("click " + PathOf(sub.transform));
            Assert.True(game.WaitForScreen("SuccessLabel \"100%\""));

            game.Player.Command("click " + HeCheng + "/HeChengButton");
            // Three lower stones become one higher stone.
            Assert.True(game.WaitFor(() => Carried(14002) == 1 && Carried(14001) == 0));
            // The count vanishes once no more fusions are possible.
            Assert.True(game.WaitFor(() => sub.mSubMenuLabel.text == "[f100ff]二级合成强化石[-]"));
            Assert.Equal(3, Regex.Matches(game.Screen(HeCheng), "Num \"0/1\"").Count);
        }
    }

    [Fact]
    public void TheDungeonsRewardRaisesTheSpiritWhosePanelShowsItsLevelsAndEquipment()
    {
        using (GameSession game = Enter(false))
        {
            // Each double-claim dungeon reward raises the spirit level by one, so two runs reach
            // 2.
            J10NpcTaskTests.ToDungeonsPanel(game);
            game.Player.Command("click UI/Windows/dungeonspanel/mButton4");
            Assert.True(game.WaitForScreen("ButtonFont \"双倍领取\""));
            game.Player.Command("click UI/Windows/fbstatistics/Button1");
            Assert.True(game.WaitFor(() => Global.mInterClient.mMainCharacter.yuanshenlevel == 1));
            J10NpcTaskTests.GoToTheDungeonEnvoy(game);
            game.Player.Command("click UI/Windows/dungeonspanel/mButton4");
            Assert.True(game.WaitForScreen("ButtonFont \"双倍领取\""));
            game.Player.Command("click UI/Windows/fbstatistics/Button1");
            Assert.True(game.WaitFor(() => Global.mInterClient.mMainCharacter.yuanshenlevel == 2));

            game.Player.Command("click UI/GamePanel/DownController/buttons/JueSe");
            // A short pause gives the character menu time to open before its tab is clicked.
            game.Player.Command("wait 1");
            game.Player.Command("click " + Window + "/AfMenuBg/items/元神");
            Assert.True(game.WaitForScreen("labelLevel \"2\""));
            Assert.True(game.WaitForScreen("ItemEffect [Yellow0]"));
            string screen = game.Screen(Content + "/spirit(Clone)");
            Assert.Contains("labelHpLevel \"2\"", screen);
            // The spirit's third equipment slot is filled while the first stays empty.
            Assert.False(GameObject.Find(Content + "/spirit(Clone)/equip3").transform.Find("empty").gameObject.activeSelf);
            Assert.True(GameObject.Find(Content + "/spirit(Clone)/equip1").transform.Find("empty").gameObject.activeSelf);
        }
    }

    /// <summary>
    /// Reaches the tower panel through the spirit obtain-way button and waits for its enter button.
    /// </summary>
    static void ToTheSpiritHall(GameSession game)
    {
        J10NpcTaskTests.ClickObtainWay(game, "Button_2_yuanshen", "labelMid \"挑战元神塔\"", "元神殿堂");
        Assert.True(game.WaitFor(() => GameObject.Find(Content + "/spritetower(Clone)/EnterButton") != null));
    }

    [Fact]
    public void TheSpiritHallsButtonEntersTheTowerOnlyNearItsNpcAndTheClearedFloorShowsNextTime()
    {
        using (GameSession game = Enter(false))
        {
            List<string> alerts = Alerts();
            ToTheSpiritHall(game);
            Assert.Contains("mTongguanLabel \"0\"", game.Screen(Content + "/spritetower(Clone)"));
            // Drags the joystick to walk away from the tower's entry NPC.
            game.Player.Command("drag UI/Joystick 0 -100 3");
            game.Player.Command("click " + Content + "/spritetower(Clone)/进入元神塔");
            Assert.Contains("少侠，您离入口NPC太远了！", alerts);
            // The refused entry leaves the client on map bqc.
            Assert.Equal("bqc", Global.mInterClient.mMap.mMap_ID);

            ToTheSpiritHall(game);
            game.Player.Command("click " + Content + "/spritetower(Clone)/EnterButton");
            Assert.True(game.WaitForScreen("Label_MapName \"元神塔\""));
            Assert.True(game.WaitForScreen("mTime \"元神塔本层已通关！"));
            // Clearing a floor sends the player back to the city, allowing up to 30 for the
            // return.
            Assert.True(game.WaitForScreen("Label_MapName \"比奇城\"", 30));
            ToTheSpiritHall(game);
            // Reopening the panel shows one cleared floor.
            Assert.True(game.WaitForScreen("mTongguanLabel \"1\""));
            Assert.DoesNotContain("Exception", game.Errors.ToString());
        }
    }
}
