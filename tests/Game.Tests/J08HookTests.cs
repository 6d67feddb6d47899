/*
 * Tests the auto-fight hook and two assistant panels. The hook button turns automatic pick-up and
 * fighting on and off. Hook settings are saved to PlayerPrefs and obeyed, including the HP
 * thresholds for teleport items. The combat-power panel scores the character and links each row to
 * a way to improve it. A listed consumable gets a countdown use button when it arrives. Heard here
 * keeps raw payloads, and HitMonster scans them for the player's own casts on ghosts 201 or 202.
 * The static using brings GameSession's Owned and Carried into scope unqualified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AFEngine;
using InterMsg;
using UnityEngine;
using Xunit;
using static GameSession;

public class J08HookTests
{
    const string Detect = "UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent/smallassistantpanel(Clone)/Detect";
    const string Shop = "UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent/mall(Clone)/NpcShopUI/NpcList/";
    const string Hook = "UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent/settingpanelcontroller(Clone)/mHookSettingPanel/";

    sealed class Heard : IDisposable
    {
        public readonly List<object> Items = new List<object>();
        readonly int mId;
        readonly Action<object> mListener;

        public Heard(int id)
        {
            mId = id;
            mListener = param => Items.Add(param);
            MsgDispatch.AddListener(id, mListener);
        }

        public void Dispose()
        {
            MsgDispatch.RemoveListener(mId, mListener);
        }
    }

    static bool HitMonster(Heard used)
    {
        uint me = Global.mInterClient.mMainCharacter.mID;
        // Cast throws if any collected payload is not this dictionary type, and the unboxing needs
        // uint values. A payload whose srcid is the player's id and whose paramID is 202 counts as
        // a hit.
        return used.Items.Cast<Dictionary<object, object>>().Any(u => (uint)u["srcid"] == me && ((uint)u["paramID"] == 201 || (uint)u["paramID"] == 202));
    }

    [Fact]
    public void HookButtonPicksUpAndFightsByItselfUntilPressedAgain()
    {
        using (GameSession game = new GameSession())
        using (Heard used = new Heard(12882))
        {
            Assert.True(game.EnterWorld("战士挂", 0));
            // The potion count is taken before the hook starts, because the hook must pick up
            // exactly one more.
            int potions = Owned(10011);
            Assert.DoesNotContain("zdzhandouz", game.Screen("UI/_AutoActTip"));

            Assert.Equal("", game.Player.Command("click Game/mHookButtonSP"));
            Assert.True(game.WaitFor(() => DisplayMap.mAutoFightState == 1, 2));
            Assert.True(game.WaitFor(() => game.Screen("UI/_AutoActTip").Contains("mActTips [zdzhandouz]"), 1));
            Assert.Contains("mHookingEffect", game.Screen("Game"));

            Assert.True(game.WaitFor(() => Owned(10011) == potions + 1));
            // Once the pickup has happened, ghost 301 must no longer be on the client map.
            Assert.False(Global.mInterClient.mMap.mGhosts.ContainsKey("301"));
            Assert.True(game.WaitFor(() => HitMonster(used)));

            Assert.Equal("", game.Player.Command("click Game/mHookButtonSP"));
            // Turning the hook off is checked without waiting, while the tip's removal is polled.
            Assert.Equal(0, DisplayMap.mAutoFightState);
            Assert.True(game.WaitFor(() => !game.Screen("UI/_AutoActTip").Contains("zdzhandouz"), 1));
            Assert.DoesNotContain("mHookingEffect", game.Screen("Game"));
        }
    }

    [Fact]
    public void HookPanelSwitchesAreKeptAndTurnedOffOnesStopPickingUpAndFinding()
    {
        using (GameSession game = new GameSession())
        using (Heard used = new Heard(12882))
        using (Heard alerts = new Heard(MsgID.S2C_COMM_MSG))
        {
            Assert.True(game.EnterWorld("战士设", 0));
            J10NpcTaskTests.FinishFirstTask(game);
            game.Player.Command("click UI/_dialogController/ListLabel 购买药品");
            Assert.True(game.WaitFor(() => GameObject.Find(Shop + "Item5") != null));
            Assert.Contains("mNameLabel \"随机传送石\"", game.Screen(Shop + "Item4"));
            // Item4 and Item5 are each bought with a confirm click, which adds one 10001 and one
            // 10002 to the bag. The hook spends these later.
            foreach (string good in new[] { "Item4", "Item5" })
            {
                game.Player.Command("click " + Shop + good + "/BuyButton");
                game.Player.Command("click UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent/mall(Clone)/BuyPanel/SureButton");
            }
            Assert.True(game.WaitFor(() => Carried(10001) == 1 && Carried(10002) == 1));
            game.Player.Command("click UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuBg/closeBtnSprite");

            Assert.Equal("", game.Player.Command("click UI/GamePanel/DownController/buttons/SheZhi"));
            Assert.True(game.WaitFor(() => GameObject.Find("UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent/settingpanelcontroller(Clone)/mBgList2") != null));
            Assert.Equal("", game.Player.Command("click UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent/settingpanelcontroller(Clone)/mBgList2"));
            // hook8 starts selected, and the random-teleport threshold starts at 60%.
            Assert.Contains("Select", game.Screen(Hook + "hook8"));
            Assert.Contains("[00ff00]60%[-] 时，使用 随机传送物品", game.Screen(Hook + "3_RandomProHP"));

            // The input value is a fraction that is shown and saved as a whole percent: 0.8
            // becomes 80% and 80, and 0.5 becomes 50% and 50.
            game.Player.Command("input " + Hook + "3_RandomProHP 0.8");
            game.Player.Command("input " + Hook + "3_EscapeHP 0.5");
            Assert.Contains("[00ff00]80%[-] 时，使用 随机传送物品", game.Screen(Hook + "3_RandomProHP"));
            Assert.Contains("[00ff00]50%[-] 时，使用 回城传送物品", game.Screen(Hook + "3_EscapeHP"));
            game.Player.Command("click " + Hook + "hook8");
            game.Player.Command("click " + Hook + "PickUp_White");
            game.Player.Command("click " + Hook + "SaveButton");
            // After saving, the switches clicked off are stored as 0, while the untouched hook9
            // stays 1.
            Assert.Equal(0, PlayerPrefs.GetInt("hook8"));
            Assert.Equal(0, PlayerPrefs.GetInt("pickUp_White"));
            Assert.Equal(1, PlayerPrefs.GetInt("hook9"));
            Assert.Equal(80, PlayerPrefs.GetInt("random_pro_hp"));
            Assert.Equal(50, PlayerPrefs.GetInt("escape_pro_hp"));

            game.Player.Command("click " + Hook + "SelectHPButton");
            Assert.True(game.WaitFor(() => GameObject.Find(Hook + "HPMPItemTran/10042_太阳水") != null));
            // Choosing an HP potion that is not carried must alert a shortage and leave
            // UseHPItemID at 0.
            game.Player.Command("click " + Hook + "HPMPItemTran/10042_太阳水");
            Assert.Contains("药品数量不足！", alerts.Items);
            Assert.Equal(0, GameObject.Find("Game").GetComponent<HookController>().UseHPItemID);

            game.Player.Command("click UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuBg/closeBtnSprite");
            game.Player.Command("click UI/GamePanel/DownController/buttons/SheZhi");
            Assert.True(game.WaitFor(() => GameObject.Find("UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent/settingpanelcontroller(Clone)/mBgList2") != null));
            game.Player.Command("click UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent/settingpanelcontroller(Clone)/mBgList2");
            // Reopening the panel must show the saved state, not the defaults.
            Assert.DoesNotContain("Select", game.Screen(Hook + "hook8"));
            Assert.Contains("Select", game.Screen(Hook + "hook9"));
            Assert.Contains("[00ff00]80%[-] 时，使用 随机传送物品", game.Screen(Hook + "3_RandomProHP"));
            game.Player.Command("click UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuBg/closeBtnSprite");

            int x = DisplayMap.mTarget.mLogicPositionX;
            game.Player.Command("click Game/mHookButtonSP");
            Assert.True(game.WaitFor(() => DisplayMap.mAutoFightState == 1, 2));
            // For four seconds the hook must neither hit a monster nor move the player, and ghost
            // 301 must stay unpicked, because those switches are off.
            Assert.False(game.WaitFor(() => HitMonster(used) || DisplayMap.mTarget.mLogicPositionX != x, 4));
            Assert.True(Global.mInterClient.mMap.mGhosts.ContainsKey("301"));

            game.Player.Command("click Game/mHookButtonSP");
            J10NpcTaskTests.ClickObtainWay(game, "Button_0_zhuangbei", "labelLeft \"比奇森林\"", "比奇森林");
            Assert.True(game.WaitForScreen("FlyButton"));
            game.Player.Command("click UI/Windows/FlyButton(Clone)");
            Assert.True(game.WaitFor(() => Global.mInterClient.mMap.mMap_ID == "bqsl"));
            // Attacking on bqsl lets the scarecrow wear HP down: at 80% the random teleport item
            // 10001 is spent, and at 50% the escape item 10002 is spent.
            game.Player.Command("click UI/Rotary/AttackButton");
            Assert.True(game.WaitFor(() => Carried(10001) == 0));
            // The random teleport must land more than 4 cells away, counting X and Y steps
            // together, from the 30,30 landing point. For example, landing at 33,32 gives 3 + 2 =
            // 5.
            Assert.True(game.WaitFor(() => Math.Abs(DisplayMap.mTarget.mLogicPositionX - 30) + Math.Abs(DisplayMap.mTarget.mLogicPositionY - 30) > 4, 1));
            Assert.Equal("bqsl", Global.mInterClient.mMap.mMap_ID);
            Assert.True(game.WaitFor(() => Carried(10002) == 0));
            // The escape item returns the player to bqc, landing at X 60.
            Assert.True(game.WaitFor(() => Global.mInterClient.mMap.mMap_ID == "bqc" && DisplayMap.mTarget != null && DisplayMap.mTarget.mLogicPositionX == 60));
        }
    }

    [Fact]
    public void CombatPowerAnalysisScoresTheCharacterAndARowsButtonLeadsToWhereItImproves()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("检测"));
            game.Player.Command("click UI/GamePanel/LeftTop/RolePanel/SmallAssistantButton");
            Assert.True(game.WaitForScreen("mEvent \"去升级\""));
            // A fresh character scores 0, and the rows offer actions such as 去获取 and 去强化.
            string detect = game.Screen(Detect);
            Assert.Contains("mPointLabel \"0\"", detect);
            Assert.Contains("NameLabel \"锻造\"", detect);
            Assert.Contains("mEvent \"去获取\"", detect);
            Assert.Contains("mEvent \"去强化\"", detect);

            // The first row's button leads to an NPC equipment dialog, which is given up to 30
            // seconds to show.
            game.Player.Command("click " + Detect + "/BasicTran/Obj(Clone)/mEvent");
            Assert.True(game.WaitForScreen("新来的少侠，挑一件趁手的装备吧。", 30));
            GameObject special = GameObject.Find("UI/_NewDialogControllerSpecial");
            // The checkbox labelled 木剑 and the dialog button are clicked through UICamera directly
            // rather than by a path command.
            UICamera.Click(special.GetComponentsInChildren<DialogCheckBox>().First(b => b.Label.text == "木剑").gameObject);
            UICamera.Click(special.GetComponentInChildren<NewDialogButton>().gameObject);
            Assert.True(game.WaitFor(() => GameObject.Find("UI/Windows/changitemtipspanel/ChangeButton") != null));
            game.Player.Command("click UI/Windows/changitemtipspanel/ChangeButton");
            game.Player.Command("click UI/GamePanel/LeftTop/RolePanel/SmallAssistantButton");
            // Equipping the weapon raises the score to 30 and marks a row 已完成.
            Assert.True(game.WaitForScreen("mPointLabel \"30\""));
            Assert.Contains("mEvent \"已完成\"", game.Screen(Detect));
        }
    }

    [Fact]
    public void AListedConsumableArrivingOffersItsUseAndUsesItWhenTheCountDownEnds()
    {
        using (GameSession game = new GameSession())
        {
            // The tip-item list on the server is set to "10012," before login, so item 10012 is
            // the listed consumable.
            game.Server.State.World.webFiles["/asset/csby/data/txt/tipitem/date.txt"] = "10012,";
            Assert.True(game.EnterWorld("提示"));
            J16ActivityTests.OpenActivity(game, "等级礼包");
            Assert.True(game.WaitFor(() => GameObject.Find(J16ActivityTests.Gifts + "/1") != null));
            game.Player.Command("click " + J16ActivityTests.Gifts + "/1/LQButton");
            // Claiming the level gift gives 10 of item 10012. Its arrival must bring up a use
            // button counting down from 5 seconds, and when the countdown ends one is used,
            // leaving fewer than 10.
            Assert.True(game.WaitFor(() => Carried(10012) == 10));
            Assert.True(game.WaitForScreen("ButtonFont \"使用 [00ff00](5S)[-]\""));
            Assert.True(game.WaitFor(() => game.Screen("UI/GamePanel/CheckSystem/ItemName").Contains("魔法药(小)")));
            Assert.True(game.WaitFor(() => Carried(10012) < 10));
        }
    }
}
