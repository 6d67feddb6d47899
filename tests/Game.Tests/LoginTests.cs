/*
 * Walks the login screens: a normal sign-in reaching the character panel, the tips for an empty
 * server address and a refused key, and the tip for a non-wifi network. Each fact starts a fresh
 * GameSession and waits for the server name before acting, then changes Global or Application
 * state directly to force each case.
 */
using AFEngine;
using UnityEngine;
using Xunit;

public class LoginTests
{
    [Fact]
    public void SdkSignInOpensLoginThenEnteringReachesTheCharacterPanel()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.WaitForScreen("本地一区"));
            // Command returns an empty string once the click is accepted.
            Assert.Equal("", game.Player.Command("click UI/Login/login/mStartFunction"));
            Assert.True(game.WaitForScreen("characterpanel"));
            Assert.NotNull(Global.mInterClient.mCharList);
        }
    }

    [Fact]
    public void EmptyServerAddressShowsNetworkErrorTip()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.WaitForScreen("本地一区"));
            // A blank server address followed by a direct connect message is expected to give the
            // network error tip.
            Global.serverIP = string.Empty;
            MsgDispatch.SendMsg(MsgID.MsgID_connectServer);
            Assert.True(game.WaitForScreen("网络异常！"));
        }
    }

    [Fact]
    public void RefusedGatewayLoginShowsVerificationFailedTip()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.WaitForScreen("本地一区"));
            // A key the server does not accept must give the verification tip and never open the
            // character panel.
            Global.serverkey = "not-the-server-key";
            game.Player.Command("click UI/Login/login/mStartFunction");
            Assert.True(game.WaitForScreen("验证失败！"));
            Assert.DoesNotContain("characterpanel", game.Screen());
        }
    }

    [Fact]
    public void OffWifiTheNetTipShowsAfterEnteringAndThenGoes()
    {
        using (GameSession game = new GameSession())
        {
            // Reachability is static, so the finally block puts LAN back even when an assertion
            // fails, leaving later facts on wifi.
            Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
            try
            {
                Assert.True(game.EnterWorld("流量"));
                Assert.True(game.WaitFor(() => game.Screen("UI/Login/NetStateTip(Clone)").Contains("你正在使用非wifi网络，继续游戏将产生流量费用")));
                Assert.True(game.WaitFor(() => GameObject.Find("UI/Login/NetStateTip(Clone)") == null));
            }
            finally
            {
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }
    }
}
