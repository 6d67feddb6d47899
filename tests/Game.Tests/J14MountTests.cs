/*
 * Exercises the mount panels of the main menu: feeding, grade-up, appearance switching and the
 * wing button. OpenMounts enters as a character that is already riding, opens the mount panel and
 * waits for it to render. Every test except the wing test starts there; the wing test uses the
 * activity helpers instead. Checks compare the screen dump with the server's character record. The
 * feeding test carries that record's gold, vcoin and level across its steps, so its assertions
 * depend on the order of clicks. OpenGradeUp and Gradeup are internal, so other test classes in
 * the assembly can reach the grade-up panel.
 */
using InterMsg;
using UnityEngine;
using Xunit;

public class J14MountTests
{
    const string Menu = "UI/AfWindowMgr/FullShield(Clone)/Whole";
    const string Mount = Menu + "/AfMenuContent/mountpanel(Clone)";
    const string Train = Menu + "/AfMenuContent/mounttrainpanel(Clone)";
    internal const string Gradeup = Menu + "/AfMenuContent/mountgradeuppanel(Clone)";
    const string Appearance = Menu + "/AfMenuContent/mountappearancepanel(Clone)";

    /// <summary>
    /// Waits for the ridden state before clicking, so the panel opens on a mounted character. The
    /// level label confirms that the panel has drawn.
    /// </summary>
    static GameSession OpenMounts()
    {
        GameSession game = new GameSession();
        Assert.True(game.EnterWorld("rider"));
        Assert.True(game.WaitFor(() => DisplayMap.mTarget.IsOnMount()));
        game.Player.Command("click UI/GamePanel/DownController/buttons/ZuoQi");
        Assert.True(game.WaitFor(() => game.Screen(Mount).Contains("levelGrade \"1\"")));
        return game;
    }

    /// <summary>
    /// Returns only after the right-hand name label shows the next mount, so callers can read the
    /// panel's costs and names at once.
    /// </summary>
    internal static void OpenGradeUp(GameSession game)
    {
        game.Player.Command("click " + Menu + "/AfMenuBg/items/坐骑进阶");
        Assert.True(game.WaitForScreen("labelNameRight \"赤兔\""));
    }

    static InterGhost ServerRider(GameSession game)
    {
        return game.Server.State.FindCharacter("rider");
    }

    /// <summary>
    /// Counts occurrences by splitting the chat text: n matches give n + 1 pieces, so Length - 1 is
    /// the count. Waiting for an exact count tells a second identical notice apart from the first.
    /// </summary>
    static bool Noticed(GameSession game, string text, int times)
    {
        return game.WaitFor(() => game.Screen("UI/_ChatMessage/MessPanel").Split(text).Length - 1 == times);
    }

    /// <summary>
    /// Checks both the label and the bar. For 200 the label must read "200/300" and fillAmount must
    /// equal 200 / 300f exactly, since the comparison is float equality.
    /// </summary>
    static void Fed(GameSession game, int exp)
    {
        Assert.True(game.WaitFor(() => GameObject.Find(Train) != null));
        MountTrainPanel panel = GameObject.Find(Train).GetComponent<MountTrainPanel>();
        Assert.True(game.WaitFor(() => panel.labelExp.text == exp + "/300" && panel.spriteExp.fillAmount == exp / 300f));
    }

    /// <summary>
    /// Clicks the grid child at the given index through UICamera, then gives the panel 0.2 seconds
    /// before the caller reads the screen.
    /// </summary>
    static void ClickAppearance(GameSession game, int index)
    {
        UICamera.Click(GameObject.Find(Appearance + "/itemGrid").transform.GetChild(index).gameObject);
        game.Player.Command("wait 0.2");
    }

    [Fact]
    public void MountMenuShowsTheRiddenMountAndItsButtonGetsOffAndOnThroughTheServer()
    {
        using (GameSession game = OpenMounts())
        {
            string panel = game.Screen(Mount);
            Assert.Contains("labelName \"白马\"", panel);
            Assert.Contains("labelInfo \"普通坐骑\"", panel);
            Assert.Contains("labelLevel \"1\"", panel);
            Assert.Contains("upHp \"60\"", panel);
            Assert.Contains("upMAC \"0-1\"", panel);
            // The operation sprite flips between xiama while riding and qicheng while off. Each
            // click below waits on both the character's flags and the sprite.
            Assert.True(game.WaitFor(() => game.Screen(Mount).Contains("spriteOperation [xiama]")));
            Assert.True(DisplayMap.mTarget.IsOnMount());

            game.Player.Command("click " + Mount + "/spriteOperation");
            Assert.True(game.WaitFor(() => !DisplayMap.mTarget.mSetectMount && !DisplayMap.mTarget.IsOnMount()));
            Assert.True(game.WaitFor(() => game.Screen(Mount).Contains("spriteOperation [qicheng]")));

            game.Player.Command("click " + Mount + "/spriteOperation");
            Assert.True(game.WaitFor(() => DisplayMap.mTarget.mSetectMount && DisplayMap.mTarget.IsOnMount()));
            Assert.True(game.WaitFor(() => game.Screen(Mount).Contains("spriteOperation [xiama]")));
        }
    }

    [Fact]
    public void FeedingPaysTheBagOrVcoinAndRaisesTheLevelOnlyWhenPaid()
    {
        using (GameSession game = OpenMounts())
        {
            game.Player.Command("click " + Mount + "/喂养");
            Assert.True(game.WaitForScreen("labelCost10 \"20\""));
            Assert.Contains("labelCost1 \"[ff0000]0[-]/[ffffff]1[-]\"", game.Screen(Train));

            // With no pill in the bag, a single feed opens the buy panel instead of feeding, and
            // exp stays at 0. Buying one at price 10 leaves the server's gold at 1990.
            game.Player.Command("click " + Train + "/喂养1次");
            Assert.True(game.WaitForScreen("TipsLabel \"坐骑经验丹不足,在此可直接购买\""));
            Assert.True(game.WaitForScreen("mPriceLabel \"10\""));
            Assert.Contains("labelExp \"0/300\"", game.Screen(Train));
            game.Player.Command("click UI/Windows/BuyPanel(Clone)/BuyButton");
            Assert.True(game.WaitFor(() => GameSession.Carried(19065) == 1));
            Assert.Null(GameObject.Find("UI/Windows/BuyPanel(Clone)"));
            Assert.Equal(1990, ServerRider(game).mGameMoney);

            // Ten feeds are paid in vcoin, taking exp to 200/300 and the level to 2. The server's
            // vcoin then reads 80.
            game.Player.Command("click " + Train + "/喂养10次");
            Assert.True(game.WaitForScreen("labelExp \"200/300\""));
            string train = game.Screen(Train);
            Assert.Contains("labelLevel \"2\"", train);
            Assert.Contains("labelHpLeft \"20\"", train);
            Assert.Contains("labelHpRight \"30\"", train);
            Assert.Equal(80, ServerRider(game).mVCoin);
            Assert.Equal(2, ServerRider(game).mMountSystem.mLevel);

            game.Player.Command("click " + Menu + "/AfMenuBg/items/坐骑");
            Assert.True(game.WaitFor(() => game.Screen(Mount).Contains("labelLevel \"2\"")));
            Assert.Contains("upHp \"70\"", game.Screen(Mount));

            game.Player.Command("click " + Mount + "/喂养");
            Fed(game, 200);
            // Fifty feeds cost more vcoin than is left, so the server sends the shortage notice.
            // The 0.2 wait lets any late update arrive before exp and vcoin are checked as
            // unchanged.
            game.Player.Command("click " + Train + "/喂养50次");
            Assert.True(Noticed(game, "您当前元宝不足，请充值！", 1));
            game.Player.Command("wait 0.2");
            Assert.Contains("labelExp \"200/300\"", game.Screen(Train));
            Assert.Equal(80, ServerRider(game).mVCoin);
            // Each round of ten costs 20, matching labelCost10: 80 - 20 - 20 = 40. Exp goes from
            // 200 to 100 after a level-up and then to 300. The third round hits the level cap and
            // charges nothing, so vcoin stays at 40.
            game.Player.Command("click " + Train + "/喂养10次");
            Fed(game, 100);
            game.Player.Command("click " + Train + "/喂养10次");
            Fed(game, 300);
            game.Player.Command("click " + Train + "/喂养10次");
            Assert.True(Noticed(game, "坐骑已满级", 1));
            Assert.Contains("labelLevel \"5\"", game.Screen(Train));
            Assert.Contains("labelExp \"300/300\"", game.Screen(Train));
            Assert.Equal(40, ServerRider(game).mVCoin);

            OpenGradeUp(game);
            // With auto-cost on, one grade-up takes vcoin from 40 to 10. The next grade-up is
            // refused at 10, so the left name stays the same.
            game.Player.Command("click " + Gradeup + "/toggleAutoCost");
            game.Player.Command("click " + Gradeup + "/buttonGradeUp");
            Assert.True(game.WaitForScreen("labelNameLeft \"赤兔\""));
            game.Player.Command("click " + Gradeup + "/buttonGradeUp");
            Assert.True(Noticed(game, "您当前元宝不足，请充值！", 2));
            Assert.Contains("labelNameLeft \"赤兔\"", game.Screen(Gradeup));
            Assert.Equal(10, ServerRider(game).mVCoin);
        }
    }

    [Fact]
    public void GradeUpNeedsTheMaterialsOrTheVcoinOptionAndTheAppearanceSwitchesOnlyToOwnedMounts()
    {
        using (GameSession game = OpenMounts())
        {
            OpenGradeUp(game);
            Assert.Contains("labelCost \"[ff0000]0[-]/[ffffff]1[-]\"", game.Screen(Gradeup));

            // Without materials and without the auto-cost toggle, the server refuses and the
            // activated mount stays 1001.
            game.Player.Command("click " + Gradeup + "/buttonGradeUp");
            Assert.True(Noticed(game, "材料不足，无法升阶", 1));
            Assert.Contains("labelNameLeft \"白马\"", game.Screen(Gradeup));
            Assert.Equal(1001, Global.mInterClient.mMainCharacter.mMountSystem.mActivatedMount);

            // The same click with auto-cost on is paid in vcoin, which leaves 70, and moves the
            // activated mount to 1002.
            game.Player.Command("click " + Gradeup + "/toggleAutoCost");
            game.Player.Command("click " + Gradeup + "/buttonGradeUp");
            Assert.True(game.WaitForScreen("labelNameLeft \"赤兔\""));
            string gradeup = game.Screen(Gradeup);
            Assert.Contains("labelGradeLeft \"2\"", gradeup);
            Assert.Contains("labelNameRight \"乌骓\"", gradeup);
            Assert.Contains("labelCostYuanBao \"60[E1D2B0]提升[-]\"", gradeup);
            Assert.Equal(70, ServerRider(game).mVCoin);
            Assert.Equal(1002, Global.mInterClient.mMainCharacter.mMountSystem.mActivatedMount);
            // mMount reads 4 after the grade to 1002 and 1 after switching back to 1001, so it
            // differs from the mount id itself.
            Assert.True(game.WaitFor(() => Global.mInterClient.mMainCharacter.mMount == 4));

            game.Player.Command("click " + Menu + "/AfMenuBg/items/坐骑幻形");
            Assert.True(game.WaitFor(() => GameObject.Find(Appearance + "/itemGrid/item(Clone)") != null));
            // Splitting on the clone name leaves a header piece at index 0, so items[1] is grid
            // child 0, items[2] is child 1, and so on.
            string[] items = game.Screen(Appearance + "/itemGrid").Split("item(Clone)");
            Assert.Contains("[yijihuo]", items[1]);
            Assert.Contains("equiping", items[2]);
            Assert.Contains("[weijihuo]", items[3]);

            // Child 2 is items[3], the entry marked [weijihuo]. Its pane shows the unlock text and
            // has no switch button.
            ClickAppearance(game, 2);
            string locked = game.Screen(Appearance);
            Assert.Contains("labelName \"乌骓\"", locked);
            Assert.Contains("labelGetWay \"坐骑3阶可激活\"", locked);
            Assert.DoesNotContain("switchButton", locked);

            // Child 0 is items[1], marked [yijihuo]. Switching to it sets the server's activated
            // mount back to 1001, moves equiping to the first entry and hides the switch button.
            ClickAppearance(game, 0);
            game.Player.Command("click " + Appearance + "/switchButton");
            Assert.True(game.WaitFor(() => ServerRider(game).mMountSystem.mActivatedMount == 1001));
            Assert.True(game.WaitFor(() => !game.Screen(Appearance).Contains("switchButton")));
            items = game.Screen(Appearance + "/itemGrid").Split("item(Clone)");
            Assert.Contains("equiping", items[1]);
            Assert.DoesNotContain("equiping", items[2]);
            Assert.True(game.WaitFor(() => Global.mInterClient.mMainCharacter.mMount == 1));
        }
    }

    [Fact]
    public void TheWingButtonAlertsBelowItsLevelAndOpensTheWingWindowOnceTheLevelUpGivesTheWing()
    {
        const string Wing = "UI/GamePanel/DownController/buttons/ChiBang";
        using (GameSession game = J16ActivityTests.InWorld("飞翼"))
        {
            // The wing label shows Lv.3 in red while the character is below that level. A click
            // then only shows the level notice and opens no menu.
            Assert.True(game.WaitFor(() => game.Screen(Wing).Contains("\"[ff0000]Lv.3[-]\"")));
            game.Player.Command("click " + Wing);
            Assert.True(game.WaitForScreen("翅膀功能3级开启，赶快去升级吧!"));
            Assert.Null(GameObject.Find(Menu));

            // Two level-gift claims through the activity helpers, with the new-function tip
            // dismissed between them, raise the level so that the same click opens the wing
            // window.
            J16ActivityTests.ClaimLevelGift(game, "1", 2);
            game.Player.Command("click UI/Windows/newfunctiontipsspecial/mCollider");
            J16ActivityTests.ClaimLevelGift(game, "2", 3);
            game.Player.Command("click " + Menu + "/AfMenuBg/closeBtnSprite");
            game.Player.Command("click " + Wing);
            Assert.True(game.WaitFor(() => game.Screen(Menu + "/AfMenuContent/mountandwing(Clone)").Contains("title \"中级翅膀\"")));
        }
    }
}
