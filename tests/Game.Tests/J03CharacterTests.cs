/*
 * Covers character-panel flows, each in its own GameSession: creating a character, entering a
 * listed one, deleting one behind a verification code, rejecting a taken name and opening the
 * bulletins. Characters are planted on the server by writing accounts straight into
 * Server.State.Accounts before the panel is opened, so the client receives them when it lists
 * characters. Assertions match the text dump from Screen, where a widget appears as its name
 * followed by its quoted text.
 */
using GameServer;
using UnityEngine;
using Xunit;

public class J03CharacterTests
{
    /// <summary>
    /// Waits for the login screen so the Recieve component exists, then registers an empty account
    /// under its uid, replacing any account held under that key. Characters added to the result
    /// must be in place before the start button is clicked.
    /// </summary>
    static Account SignedUpAccount(GameSession game)
    {
        Assert.True(game.WaitForScreen("本地一区"));
        string login = GameObject.Find("AF_Recieve").GetComponent<Recieve>().uid;
        Account account = new Account { Name = login };
        game.Server.State.Accounts[login] = account;
        return account;
    }

    [Fact]
    public void CreatingACharacterOnThePanelEntersTheGameWithIt()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("张三丰"));
            // The new character must appear both in the listed characters and as the one in the
            // world.
            Assert.Contains(Global.mInterClient.mCharList, c => c.mName == "张三丰");
            Assert.Equal("张三丰", Global.mInterClient.mMainCharacter.mName);
            Assert.DoesNotContain("characterpanel", game.Screen());
        }
    }

    [Fact]
    public void ListedCharacterIsSelectedAndEntered()
    {
        using (GameSession game = new GameSession())
        {
            SignedUpAccount(game).Characters.Add(game.Server.State.NewCharacter("李逍遥", 101, 200));
            game.Player.Command("click UI/Login/login/mStartFunction");
            Assert.True(game.WaitForScreen("CharName \"李逍遥\""));
            string panel = game.Screen("UI/Login/characterpanel");
            Assert.Contains("EnterButtonText \"进入游戏\"", panel);
            Assert.Contains("CharLevel \"Lv.1\"", panel);
            game.Player.Command("click UI/Login/characterpanel/EnterGameButton");
            Assert.True(game.WaitFor(() => DisplayMap.mTarget != null));
            // The text has no closing quote, so the label may carry more after the name.
            Assert.True(game.WaitForScreen("mTextName \"李逍遥"));
        }
    }

    [Fact]
    public void DeletingTheOnlyCharacterNeedsTheCodeAndReturnsToCreation()
    {
        using (GameSession game = new GameSession())
        {
            Account account = SignedUpAccount(game);
            account.Characters.Add(game.Server.State.NewCharacter("李逍遥", 101, 200));
            game.Player.Command("click UI/Login/login/mStartFunction");
            Assert.True(game.WaitForScreen("CharName \"李逍遥\""));
            // Clicking mChars1 turns the panel to creation mode and hides SelectObj. BackButton
            // brings the listing back before the delete.
            game.Player.Command("click UI/Login/characterpanel/SelectObj/mChars1");
            Assert.True(game.WaitForScreen("EnterButtonText \"创建人物\""));
            Assert.DoesNotContain("SelectObj", game.Screen("UI/Login/characterpanel"));
            game.Player.Command("click UI/Login/characterpanel/RTAnchor/BackButton");
            Assert.True(game.WaitForScreen("CharName \"李逍遥\""));
            game.Player.Command("click UI/Login/characterpanel/SelectObj/DeleCharButton");
            // This is read straight after the click with no wait, so the code label must already
            // be filled when the click returns.
            string code = GameObject.Find("UI/Login/characterpanel/mTipPanel/mCodePanel/mCodeLabel").GetComponent<UILabel>().text;
            Assert.Contains("请输入验证码以确认删除角色", game.Screen());
            game.Player.Command("input UI/Login/characterpanel/mTipPanel/mCodePanel/mCodeInput " + code);
            game.Player.Command("click UI/Login/characterpanel/mTipPanel/SureButton");
            // After the confirm, the panel falls back to creation mode, and both the server's
            // account and the client's list must be empty.
            Assert.True(game.WaitForScreen("EnterButtonText \"创建人物\""));
            Assert.Empty(account.Characters);
            Assert.Empty(Global.mInterClient.mCharList);
        }
    }

    [Fact]
    public void TakenNameShowsTheClientsMessageAndStaysOnThePanel()
    {
        using (GameSession game = new GameSession())
        {
            // The name belongs to a different account, planted before the login screen is awaited.
            Account other = new Account { Name = "someone-else" };
            other.Characters.Add(game.Server.State.NewCharacter("张三丰", 100, 200));
            game.Server.State.Accounts[other.Name] = other;
            Assert.True(game.WaitForScreen("本地一区"));
            game.Player.Command("click UI/Login/login/mStartFunction");
            Assert.True(game.WaitForScreen("CreatName"));
            game.Player.Command("input UI/Login/characterpanel/CreatName 张三丰");
            game.Player.Command("key Return");
            game.Player.Command("click UI/Login/characterpanel/EnterGameButton");
            Assert.True(game.WaitForScreen("你输入的名字已被占用，请重新输入！"));
            // The tip has no code panel, so the message shown is not the delete confirmation.
            Assert.DoesNotContain("mCodePanel", game.Screen("UI/Login/characterpanel/mTipPanel"));
            Assert.Null(DisplayMap.mTarget);
            Assert.Contains("characterpanel", game.Screen());
        }
    }

    [Fact]
    public void BulletinButtonShowsTheStandInsBulletinsAndTheMenuCloseClosesThem()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.WaitForScreen("本地一区"));
            game.Player.Command("click UI/Login/login/mStartFunction");
            Assert.True(game.WaitForScreen("CreatName"));
            game.Player.Command("click UI/Login/characterpanel/RTAnchor/BullentinButton");
            Assert.True(game.WaitForScreen("labelContent \"欢迎来到本地一区"));
            Assert.Contains("本地一区的游戏说明", game.Screen("UI/AfWindowMgr"));
            game.Player.Command("click UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuBg/closeBtnSprite");
            Assert.DoesNotContain("noticepanel", game.Screen());
            // Errors holds what Console.Error received during the session.
            Assert.DoesNotContain("Exception", game.Errors.ToString());
        }
    }
}
