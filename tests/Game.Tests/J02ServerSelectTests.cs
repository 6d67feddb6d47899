/*
 * Tests server selection on the login screen, end to end. Picking the second server from the list
 * shows it as current, closes the list and points DisplayMap and Global at it. A stopped server
 * makes the list fail with the network tip instead.
 */
using AFEngine;
using Xunit;

public class J02ServerSelectTests
{
    const string List = "UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent/selectlistpanel(Clone)";

    [Fact]
    public void ChoosingAServerFromTheListShowsItOnTheLoginScreen()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.WaitForScreen("当前所在  :  本地一区"));
            game.Player.Command("click UI/Login/login/ChangeServer");
            Assert.True(game.WaitForScreen("本地二区"));
            Assert.Contains("1-10区", game.Screen(List));
            game.Player.Command("click " + List + "/本地二区");
            Assert.True(game.WaitForScreen("当前所在  :  本地二区"));
            Assert.DoesNotContain("selectlistpanel", game.Screen());
            Assert.Equal("2", DisplayMap.mServerId);
            // The second entry leads to this same in-process server's game port.
            Assert.Equal(game.Server.GamePort, Global.serverPort);
        }
    }

    [Fact]
    public void UnreachableServerListShowsTheNetworkTip()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.WaitForScreen("当前所在  :  本地一区"));
            // Stopping the server first makes the list request fail.
            game.Server.Stop();
            game.Player.Command("click UI/Login/login/ChangeServer");
            Assert.True(game.WaitForScreen("读取服务器失败，请检查网络！"));
            Assert.DoesNotContain("本地二区", game.Screen());
        }
    }
}
