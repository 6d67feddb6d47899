/*
 * Checks main-UI behaviour once in the world: a level-gated hotkey tip, the experience bar after a
 * kill, the campfire toast panel, a guide tip on a recommended item, the little map sliding away,
 * help tips closing, and the portrait, switch, attack-mode and mail controls. Most facts enter
 * through InWorld with their own character name; the experience fact creates a fresh character
 * through the login screens instead. Assertions mix text searches in game.Screen dumps with direct
 * reads of static state such as DisplayMap, Global and LittleMap. Helpers from J10NpcTaskTests
 * bring a session to the NPC dialog or the dungeons panel.
 */
using System.Collections.Generic;
using System.Linq;
using AFEngine;
using InterMsg;
using UnityEngine;
using Xunit;

public class J19MainUiTests
{
    /// <summary>
    /// Tips appear under this chat-message root; the first fact searches its dump both for the
    /// alert and for TipPanel's disappearance.
    /// </summary>
    const string Tips = "UI/_ChatMessage";

    static GameSession InWorld(string name)
    {
        GameSession game = new GameSession();
        Assert.True(game.EnterWorld(name));
        return game;
    }

    [Fact]
    public void AHotkeyForAFunctionAboveThePlayersLevelShowsTheAlertAsATipThatFades()
    {
        using (GameSession game = InWorld("张三丰"))
        {
            game.Player.Command("key X");
            // The X hotkey opens a function that needs level 30, so the alert tip must show and
            // then leave the dump, within the given wait limits of 3 and 8.
            Assert.True(game.WaitFor(() => game.Screen(Tips).Contains("Label \"勋章功能 30 级开启，赶快去升级吧！\""), 3));
            Assert.True(game.WaitFor(() => !game.Screen(Tips).Contains("TipPanel"), 8));
        }
    }

    [Fact]
    public void KillingAMonsterFillsTheExperienceBar()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.WaitForScreen("本地一区"));
            game.Player.Command("click UI/Login/login/mStartFunction");
            // A freshly created character has no experience, so the bar's dump holds no percent
            // sign yet.
            Assert.True(game.WaitFor(() => GameObject.Find("UI/Login/characterpanel/CreatName") != null));
            game.Player.Command("click UI/Login/characterpanel/ShowJobButton1");
            game.Player.Command("input UI/Login/characterpanel/CreatName 法师丙");
            game.Player.Command("key Return");
            game.Player.Command("click UI/Login/characterpanel/EnterGameButton");
            Assert.True(game.WaitFor(() => DisplayMap.mGround != null && DisplayMap.mGround.initflag == 2));
            Assert.DoesNotContain("%", game.Screen("UI/GamePanel/experiencePanel"));

            // Up to 8 attack clicks, stopping once mExperience is nonzero; each WaitFor result is
            // ignored, so a click that earns nothing just leads to another.
            for (int i = 0; i < 8 && Global.mInterClient.mMainCharacter.mExperience == 0; i++)
            {
                game.Player.Command("click UI/Rotary/AttackButton");
                game.WaitFor(() => Global.mInterClient.mMainCharacter.mExperience > 0, 2);
            }
            // The kill is expected to give 30 experience, shown as "30%" on the bar and matched by
            // the server's own record of the character.
            Assert.True(game.WaitFor(() => game.Screen("UI/GamePanel/experiencePanel").Contains("tip \"30%\"")));
            Assert.Equal(30, game.Server.State.Online("法师丙").Character.mExperience);
        }
    }

    [Fact]
    public void TheCampfireOpensTheToastPanelWithItsWinesAndDrinkingStartsTheWinesCountDown()
    {
        using (GameSession game = InWorld("烤火"))
        {
            // GiftDialog opens the NPC dialog, whose campfire entry opens the toast panel; its
            // wine row lists 5 remaining, the item, +120 experience and 12 held.
            J10NpcTaskTests.GiftDialog(game);
            game.Player.Command("click UI/_dialogController/ListLabel 篝火");
            Assert.True(game.WaitFor(() => GameObject.Find("UI/Windows/toastpanel/wineGrid/Wine(Clone)") != null));
            string panel = game.Screen("UI/Windows/toastpanel");
            Assert.Contains("labelRemainCount \"5\"", panel);
            Assert.Contains("name \"金创药(小)\"", panel);
            Assert.Contains("exp \"+120 经验\"", panel);
            Assert.Contains("haveNum \"12\"", panel);

            game.Player.Command("click UI/Windows/toastpanel/wineGrid/Wine(Clone)/DrinkButton");
            // After drinking, one button counts down from 0:59 while another in the grid still
            // offers a drink.
            Assert.True(game.WaitFor(() => game.Screen("UI/Windows/toastpanel/wineGrid").Contains("drinkButtonText \"0:59\""), 3));
            Assert.Contains("drinkButtonText \"喝！\"", game.Screen("UI/Windows/toastpanel/wineGrid"));

            game.Player.Command("click UI/Windows/toastpanel/CloseButton");
            Assert.Null(GameObject.Find("UI/Windows/toastpanel"));
        }
    }

    [Fact]
    public void TheGuideOfARecommendedItemClosesWithTheActionItPointsAt()
    {
        using (GameSession game = InWorld("向导"))
        {
            J10NpcTaskTests.ToDungeonsPanel(game);
            // Item 10011 is counted before, so the guide's action can be checked as using exactly
            // one.
            int potions = GameSession.Owned(10011);
            game.Player.Command("click UI/Windows/dungeonspanel/mButton1");
            Assert.True(game.WaitFor(() => GameObject.Find("UI/AfWindowMgr/GuideTips(Clone)/mArrowTran/mArrow") != null));
            // The guide tip is placed exactly on the recommended panel's left action label.
            Assert.Equal(GameObject.Find("UI/Windows/itemrecommendpanel/labelActionLeft").transform.position, GuideTip.Instance.transform.position);

            // Clicking the guide performs that action: one item is used and both the panel and the
            // guide close.
            game.Player.Command("click UI/AfWindowMgr/GuideTips(Clone)/BG");
            Assert.True(game.WaitFor(() => GameSession.Owned(10011) == potions - 1));
            Assert.Null(GameObject.Find("UI/Windows/itemrecommendpanel"));
            Assert.Null(GameObject.Find("UI/AfWindowMgr/GuideTips(Clone)"));
        }
    }

    [Fact]
    public void TheLittleMapButtonPutsTheMapPanelAwayAndBack()
    {
        using (GameSession game = InWorld("地图"))
        {
            Assert.Contains("Label_MapName \"比奇城\"", game.Screen("UI/littleMap"));
            Transform shop = GameObject.Find("UI/littleMap/shop").transform;
            // The shop's starting x is the reference for both slides, with a tolerance of 0.01.
            float home = shop.localPosition.x;

            game.Player.Command("click UI/littleMap/InOutButton");
            // Sliding out moves the shop 350 to the right and clears LittleMap.mapEmergy; sliding
            // back restores both.
            Assert.True(game.WaitFor(() => Mathf.Abs(shop.localPosition.x - home - 350f) < 0.01f, 2));
            Assert.False(LittleMap.mapEmergy);

            game.Player.Command("click UI/littleMap/InOutButton");
            Assert.True(game.WaitFor(() => Mathf.Abs(shop.localPosition.x - home) < 0.01f, 2));
            Assert.True(LittleMap.mapEmergy);
        }
    }

    [Fact]
    public void AHelpTipClosesOnTheNextClick()
    {
        using (GameSession game = InWorld("帮助"))
        {
            const string Menu = "UI/AfWindowMgr/FullShield(Clone)/Whole/";
            game.Player.Command("click UI/GamePanel/DownController/buttons/JueSe");
            // The click is retried until Command returns an empty string, i.e. until the medal
            // item is there to click.
            Assert.True(game.WaitFor(() => game.Player.Command("click " + Menu + "AfMenuBg/items/勋章") == ""));
            Assert.True(game.WaitFor(() => GameObject.Find(Menu + "AfMenuContent/medal(Clone)/HelpButton") != null));
            game.Player.Command("click " + Menu + "AfMenuContent/medal(Clone)/HelpButton");
            Assert.Contains("mTitle \"勋章升级\"", game.Screen("UI/PubHelp"));

            // Clicking another menu item counts as the next click and removes the help content.
            game.Player.Command("click " + Menu + "AfMenuBg/items/属性");
            Assert.Null(GameObject.Find("UI/PubHelp/mContent"));
        }
    }

    [Fact]
    public void PortraitAndSwitchButtonFoldTheFunctionButtonsTheAttackModeWindowChangesThePeaceModeAndTheMailIconOpensTheMailWhoseRewardTipHasNoButtons()
    {
        using (GameSession game = InWorld("信使"))
        {
            // The transform is captured once; the portrait folds the buttons to y 34 and hides
            // bagW, the switch button brings bagW back with y at -110.
            Transform buttons = DownController.Instance.buttons.transform;
            game.Player.Command("click UI/GamePanel/LeftTop/Portrait");
            Assert.Null(GameObject.Find("UI/GamePanel/DownController/bagW"));
            Assert.True(game.WaitFor(() => Mathf.Abs(buttons.localPosition.y - 34) < 0.01f, 2));
            game.Player.Command("click UI/GamePanel/DownController/switchBtn");
            Assert.True(game.WaitFor(() => GameObject.Find("UI/GamePanel/DownController/bagW") != null && Mathf.Abs(buttons.localPosition.y + 110) < 0.01f, 2));

            // Peace mode ("heping") is the starting sprite; picking "全体" closes the mode window,
            // shows "quanti" and sets ATTACK_ALL on the main character.
            UISprite mode = LeftTopController.Instance.AttackMode;
            Assert.True(game.WaitFor(() => mode.spriteName == "heping"));
            game.Player.Command("click UI/GamePanel/LeftTop/AttackMode");
            game.Player.Command("click UI/GamePanel/LeftTop/othermodelpanel/全体");
            Assert.Null(GameObject.Find("UI/GamePanel/LeftTop/othermodelpanel"));
            Assert.True(game.WaitFor(() => mode.spriteName == "quanti"));
            Assert.Equal(GameConst.ATTACK_ALL, Global.mInterClient.mMainCharacter.mAttackMode);

            game.Player.Command("click UI/GamePanel/mEmailIcon");
            Assert.True(game.WaitForScreen("mEmailContentLab \"欢迎来到本地一区。\""));
            game.Player.Command("click UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent/emailcontroller(Clone)/mRewardTran/RewardItem(Clone)");
            Assert.True(game.WaitForScreen("mLabel_Item_Name0 \"金创药(小)\""));
            // The trimmed dump holds only the grid's own name, so the reward item's tip lists no
            // buttons.
            Assert.Equal("ButtonGrid", game.Screen("UI/ItemTipPanel/ButtonGrid").Trim());
        }
    }
}
