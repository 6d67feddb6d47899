/*
 * Plays out social features between the local player and extra characters driven over the network.
 * Peer logs a second account in through the gateway's HTTP login, then connects, authenticates,
 * creates and enters a character, and waits for each matching event before the next call;
 * disposing a Peer ends that client. TradeWith runs a full trade opened by the peer, with the
 * caller's moves in between. OpenMenu jumps straight to a menu page. Alert texts raised on the
 * Alert message id are caught through MsgDispatch listeners and checked as strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using AFEngine;
using InterMsg;
using UnityEngine;
using Xunit;
using static GameSession;

public class J17SocialTests
{
    /// <summary>
    /// Message id that the tests listen on through MsgDispatch to collect alert texts.
    /// </summary>
    const int Alert = 32834;
    const string Window = "UI/AfWindowMgr/FullShield(Clone)";
    const string Menu = Window + "/Whole/AfMenuBg/items/";
    const string Content = Window + "/Whole/AfMenuContent";
    const string Ranking = Content + "/ranking(Clone)";
    const string Guild = Content + "/guild(Clone)";
    const string Trade = Content + "/transaction(Clone)";
    const string Friends = Content + "/friends(Clone)";

    /// <summary>
    /// A second player on its own InterClient. mGot records every dispatched event id, so the
    /// constructor can wait for each login step, and Talks keeps the msg text of each NPC talk
    /// window event.
    /// </summary>
    internal class Peer : IDisposable
    {
        public readonly InterClient Client = new InterClient();
        readonly List<int> mGot = new List<int>();
        public readonly List<string> Talks = new List<string>();

        public Peer(GameSession game, string name, int gender = 200)
        {
            GameServer.Server server = game.Server;
            string user = "peer-" + name;
            // The sign is the lowercase hex MD5 of the user name, the unionid and servernum values
            // joined together, and the server key, matching the form fields posted with it; the
            // reply body is used as the token.
            string sign = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(user + "melvero1" + server.State.Settings.ServerKey))).ToLowerInvariant();
            FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string> { { "username", user }, { "unionid", "melvero" }, { "servernum", "1" }, { "sign", sign } });
            string token;
            using (HttpClient http = new HttpClient())
            {
                token = http.PostAsync("http://127.0.0.1:" + server.WebPort + "/gateway/login.php", form).Result.Content.ReadAsStringAsync().Result;
            }
            // Handlers are attached before TheInit so that the CONNECT event is seen.
            Client.fdispatchmsg += (id, p) => mGot.Add(id);
            Client.fdispatchmsg += (id, p) => { if (id == (int)InterRecEvent.NPC_TALK_WINDOW) Talks.Add((string)((Dictionary<object, object>)p)["msg"]); };
            Client.TheInit("127.0.0.1", server.GamePort);
            // Each call waits until its event id has been seen, so connect, authenticate, create
            // and enter run strictly in order.
            Assert.True(game.WaitFor(() => mGot.Contains((int)InterRecEvent.CONNECT)));
            Client.Authenticate(101, token, 1999, 0);
            Assert.True(game.WaitFor(() => mGot.Contains((int)InterRecEvent.GATEWAY_AUTH)));
            Client.CreateCharacter(name, 101, gender, 1, "");
            Assert.True(game.WaitFor(() => mGot.Contains((int)InterRecEvent.CREATE_CHARACTER)));
            Client.EnterGame(name);
            Assert.True(game.WaitFor(() => mGot.Contains((int)InterRecEvent.MAP_ENTER)));
        }

        public void Dispose()
        {
            Client.DestroyTheEnd();
        }
    }

    /// <summary>
    /// The peer invites the main character. The confirm text and the playerName check are fixed to
    /// a level 1 peer named 乙, so only such a peer fits here. deal runs while the trade window is
    /// open; after the main player confirms and a short pause, the peer submits and the window has
    /// to close.
    /// </summary>
    internal static void TradeWith(GameSession game, Peer peer, System.Action deal)
    {
        peer.Client.TradeInvite(Global.mInterClient.mMainCharacter.mName);
        Assert.True(game.WaitFor(() => GameObject.Find("UI/GamePanel/mTransactionIcon") != null));
        game.Player.Command("click UI/GamePanel/mTransactionIcon");
        Assert.Contains("乙[d4c400]向你申请交易[-]", game.Screen("UI/ConfirmWindow"));
        game.Player.Command("click UI/ConfirmWindow/mContent/OKButton");
        Assert.True(game.WaitForScreen("playerName \"乙(Lv1)\""));
        deal();
        game.Player.Command("click " + Trade + "/enterButton");
        game.WaitFor(() => false, 0.5f);
        peer.Client.TradeSubmit();
        Assert.True(game.WaitFor(() => GameObject.Find(Window) == null));
    }

    /// <summary>
    /// Any open full-shield window is closed through its button first. The afmenu window is then
    /// opened on the named page directly through AFUIManager instead of by clicks.
    /// </summary>
    static void OpenMenu(GameSession game, string menu)
    {
        if (GameObject.Find(Window) != null)
        {
            game.Player.Command("click " + Window + "/Whole/AfMenuBg/closeBtnSprite");
        }
        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg(menu));
    }

    [Fact]
    public void RankingsFriendsTeamMailGuildAndTradeWorkBetweenTwoPlayers()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("甲"));
            using (Peer peer = new Peer(game, "乙"))
            {
                // Opening chat first has to land on the friends panel, with its one-key add
                // button.
                game.Player.Command("click UI/GamePanel/DownController/buttons/LiaoTian");
                Assert.True(game.WaitFor(() => GameObject.Find(Friends + "/oneKeyAddButton") != null));

                OpenMenu(game, "战力榜");
                // Rows are named rank_name: 乙 ranks 1 and 甲 2, as MyPoint confirms. Selecting 乙's
                // row highlights only that row before 乙 is added as a friend.
                Assert.True(game.WaitFor(() => GameObject.Find(Ranking + "/grid/2_甲") != null));
                string chart = game.Screen(Ranking);
                Assert.Contains("playerName \"乙\"", chart);
                Assert.Contains("playerClasses \"法师\"", chart);
                Assert.Contains("MyPoint \"2\"", chart);
                game.Player.Command("click " + Ranking + "/grid/1_乙");
                Assert.NotNull(GameObject.Find(Ranking + "/grid/1_乙/BG1"));
                Assert.Null(GameObject.Find(Ranking + "/grid/2_甲/BG1"));
                game.Player.Command("click " + Ranking + "/OperatePanel/AddFriendButton");
                Assert.True(game.WaitFor(() => Global.mInterClient.mMainCharacter.mFriends.ContainsKey("乙")));

                // The friend list shows 乙 online. A search for an unknown name empties the grid, a
                // search for 乙 brings it back, and an empty search after a short pause lists the
                // friends again.
                OpenMenu(game, "好友");
                Assert.True(game.WaitForScreen("labelName \"乙\""));
                Assert.Contains("labelState \"[00ff00]在线[-]\"", game.Screen(Content + "/friends(Clone)/itemGrid"));
                game.Player.Command("input " + Friends + "/SearchInput 丁");
                game.Player.Command("click " + Friends + "/SearchButton");
                Assert.True(game.WaitFor(() => !game.Screen(Friends + "/itemGrid").Contains("labelName")));
                game.Player.Command("input " + Friends + "/SearchInput 乙");
                game.Player.Command("click " + Friends + "/SearchButton");
                Assert.True(game.WaitForScreen("labelName \"乙\""));
                game.Player.Command("input " + Friends + "/SearchInput");
                game.Player.Command("click " + Friends + "/SearchButton");
                game.WaitFor(() => false, 0.2f);
                Assert.Contains("labelName \"乙\"", game.Screen(Friends + "/itemGrid"));
                // A third player makes one-key add offer only 丙. Adding closes the panel and puts
                // 丙 next to 乙; with no candidate left, the next click opens no panel.
                using (new Peer(game, "丙"))
                {
                    game.Player.Command("click " + Friends + "/oneKeyAddButton");
                    Assert.True(game.WaitFor(() => GameObject.Find("UI/Windows/onekeyaddfriendspanel") != null));
                    Assert.Contains("labelNames \"丙\"", game.Screen("UI/Windows/onekeyaddfriendspanel"));
                    game.Player.Command("click UI/Windows/onekeyaddfriendspanel/一键添加");
                    Assert.Null(GameObject.Find("UI/Windows/onekeyaddfriendspanel"));
                    Assert.True(game.WaitForScreen("labelName \"丙\""));
                    Assert.Contains("labelName \"乙\"", game.Screen(Friends + "/itemGrid"));
                    game.Player.Command("click " + Friends + "/oneKeyAddButton");
                    game.WaitFor(() => false, 0.5f);
                    Assert.Null(GameObject.Find("UI/Windows/onekeyaddfriendspanel"));
                }

                // The peer's fast-team request arrives as an invite panel. Agreeing leaves two
                // group members, both listed on the team page.
                peer.Client.FastTeam("甲");
                Assert.True(game.WaitFor(() => GameObject.Find("UI/Windows/teaminvitepanel") != null));
                Assert.Contains("[00ff00]乙[-]", game.Screen("UI/Windows/teaminvitepanel"));
                game.Player.Command("click UI/Windows/teaminvitepanel/AgreeButton");
                Assert.True(game.WaitFor(() => Global.mInterClient.mMainCharacter.mGroupMembers.Count == 2));
                game.Player.Command("click " + Menu + "组队");
                Assert.True(game.WaitFor(() => game.Screen(Content + "/team(Clone)/itemGrid").Contains("labelName \"甲\"")));
                Assert.Contains("labelName \"乙\"", game.Screen(Content + "/team(Clone)/itemGrid"));

                // The welcome mail carries 10 of 10011. The owned count is taken first so that
                // only the increase is checked, and the claimed button then replaces the claim
                // button.
                game.Player.Command("click " + Menu + "邮件");
                Assert.True(game.WaitForScreen("mEmailContentLab \"欢迎来到本地一区。\""));
                Assert.Contains("mNameLabel \"金创药(小)\"", game.Screen(Content + "/emailcontroller(Clone)/mRewardTran"));
                int potions = Owned(10011);
                game.Player.Command("click " + Content + "/emailcontroller(Clone)/mLingquButton");
                Assert.True(game.WaitFor(() => Owned(10011) == potions + 10));
                Assert.True(game.WaitFor(() => GameObject.Find(Content + "/emailcontroller(Clone)/mYiLingquButton") != null));

                game.Player.Command("click " + Window + "/Whole/AfMenuBg/closeBtnSprite");
                // The pack bought here gives two 10057 and five 19066, which the guild form lists
                // as its items. Creating 龙门 makes 甲 the leader and uses up both item types,
                // leaving 0.
                J16ActivityTests.OpenActivity(game, "升级必备");
                game.Player.Command("click " + Content + "/libao(Clone)/LQButton");
                Assert.True(game.WaitFor(() => Carried(10057) == 2 && Carried(19066) == 5));
                OpenMenu(game, "公会列表");
                Assert.True(game.WaitFor(() => GameObject.Find(Guild + "/chuangjiangonghui") != null));
                game.Player.Command("click " + Guild + "/chuangjiangonghui");
                Assert.True(game.WaitFor(() => game.Screen(Guild + "/MyPanel/5_creatguild(Clone)").Contains("mNameLabel \"坐骑进阶丹\"")));
                Assert.Contains("mNameLabel \"万年雪霜\"", game.Screen(Guild + "/MyPanel/5_creatguild(Clone)"));
                game.Player.Command("input " + Guild + "/MyPanel/5_creatguild(Clone)/Name 龙门");
                game.Player.Command("click " + Guild + "/MyPanel/5_creatguild(Clone)/SureButton");
                Assert.True(game.WaitForScreen("mGuildName \"龙门\""));
                Assert.Contains("mGuildJob \"会长\"", game.Screen(Guild + "/MyPanel"));
                Assert.Contains("mGuildCommander \"甲\"", game.Screen(Guild + "/MyPanel"));
                Assert.Equal(0, Carried(10057) + Carried(19066));
                // The peer's application is given time to arrive and is then accepted from the
                // request list. The member list has to show both the leader and the member role,
                // and today's UTC date as yyyy/MM/dd.
                peer.Client.JoinGuild(Global.mInterClient.mMainCharacter.mGuildName, 0);
                game.WaitFor(() => false, 0.5f);
                game.Player.Command("click " + Menu + "申请列表");
                Assert.True(game.WaitForScreen("SHENQINGREN \"乙\""));
                game.Player.Command("click " + Guild + "/MyPanel/3_reqlist(Clone)/ReqList/ReqRow(Clone)");
                game.Player.Command("click " + Guild + "/MyPanel/3_reqlist(Clone)/ReqOperationPanel/AgreeButton");
                game.WaitFor(() => false, 0.5f);
                game.Player.Command("click " + Menu + "成员列表");
                Assert.True(game.WaitForScreen("MEMBERNAME \"乙\""));
                string members = game.Screen(Guild + "/MyPanel/2_member(Clone)/MemberList");
                Assert.Contains("MEMBERZHIWEI \"会长\"", members);
                Assert.Contains("MEMBERZHIWEI \"会员\"", members);
                Assert.Contains(System.DateTime.UtcNow.ToString("yyyy/MM/dd"), members);

                game.Player.Command("click " + Window + "/Whole/AfMenuBg/closeBtnSprite");
                // The main player puts in Item2 through the first active button whose name ends in
                // PutTransactionButton. It offers 500 and then 800 game money, which replaces the
                // first amount instead of adding to it, and 30 and then 50 VCoin, of which only 50
                // stays. The peer offers 300.
                TradeWith(game, peer, () =>
                {
                    game.Player.Command("click " + Trade + "/EquipItemPanel/Item2");
                    Transform put = GameObject.Find("UI/ItemTipPanel/ButtonGrid").transform.Cast<Transform>().First(b => b.gameObject.activeSelf && b.name.EndsWith("PutTransactionButton"));
                    game.Player.Command("click UI/ItemTipPanel/ButtonGrid/" + put.name);
                    game.Player.Command("click " + Trade + "/InputMoney");
                    game.Player.Command("input " + Trade + "/AddPanel/Input 500");
                    game.Player.Command("click " + Trade + "/AddPanel/EnterButton");
                    peer.Client.TradeAddGameMoney(300);
                    Assert.True(game.WaitForScreen("mPlayerGameMoney \"300\""));
                    Assert.True(game.WaitForScreen("mMainGameMoney \"500\""));
                    game.Player.Command("click " + Trade + "/InputMoney");
                    game.Player.Command("input " + Trade + "/AddPanel/Input 800");
                    game.Player.Command("click " + Trade + "/AddPanel/EnterButton");
                    Assert.True(game.WaitForScreen("mMainGameMoney \"800\""));
                    foreach (string ingots in new[] { "30", "50" })
                    {
                        game.Player.Command("click " + Trade + "/InputCoin");
                        game.Player.Command("input " + Trade + "/AddPanel/Input " + ingots);
                        game.Player.Command("click " + Trade + "/AddPanel/EnterButton");
                        Assert.True(game.WaitForScreen("mMainVCoin \"" + ingots + "\""));
                    }
                    Assert.NotNull(GameObject.Find(Trade + "/ItemPanel/Item2"));
                });
                // Game money ends at 2000 - 800 + 300 = 1500. VCoin ends at 100 - 50 - 50 = 0: 50
                // for the pack bought above, as the gift tests show a purchase leaving 50, and 50
                // for the trade. No 20001 is owned any more.
                Assert.Equal(2000 - 800 + 300, Global.mInterClient.mMainCharacter.mGameMoney);
                Assert.Equal(100 - 50 - 50, Global.mInterClient.mMainCharacter.mVCoin);
                Assert.Equal(0, Owned(20001));
            }
        }
    }

    [Fact]
    public void GuildChecksRefuseAnOverlongNameAGuildWithoutItsItemsAndAJoinBelowLevel12()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("甲"));
            List<string> alerts = new List<string>();
            // The listener gathers alert texts. The peer creates a guild whose list entry shows 铁血
            // without the 【1区】 prefix.
            MsgDispatch.AddListener(Alert, p => alerts.Add((string)p));
            using (Peer peer = new Peer(game, "乙"))
            {
                peer.Client.GetGift(1);
                peer.Client.CreateGuild("【1区】铁血", 0);
                OpenMenu(game, "公会列表");
                Assert.True(game.WaitForScreen("GUILDNAME \"铁血\""));

                game.Player.Command("click " + Guild + "/chuangjiangonghui");
                // 天下第一大公会啊 has 8 characters, one over the 7 allowed, and the alert is expected at
                // once without a wait. 青龙 passes the length check but is refused because the
                // player holds none of the required items.
                game.Player.Command("input " + Guild + "/MyPanel/5_creatguild(Clone)/Name 天下第一大公会啊");
                game.Player.Command("click " + Guild + "/MyPanel/5_creatguild(Clone)/SureButton");
                Assert.Contains("公会名限7字以内,请重新输入", alerts);
                game.Player.Command("input " + Guild + "/MyPanel/5_creatguild(Clone)/Name 青龙");
                game.Player.Command("click " + Guild + "/MyPanel/5_creatguild(Clone)/SureButton");
                Assert.True(game.WaitFor(() => game.Screen("UI/_ChatMessage/MessPanel").Contains("创建公会所需物品不足")));

                // A join below the level limit raises the level alert. After a pause the server
                // guild has no pending entrant, the peer's guild is still the only one, and the
                // button still reads 申请.
                game.Player.Command("click " + Guild + "/MyPanel/4_guildlist(Clone)/GuildListGrid/GuildRow(Clone)/JoinButton");
                Assert.Contains("11级以上才能申请加入行会", alerts);
                game.WaitFor(() => false, 0.5f);
                Assert.Empty(game.Server.State.Guilds["【1区】铁血"].mEnteringMembers);
                Assert.Equal(new[] { "【1区】铁血" }, game.Server.State.Guilds.Keys);
                Assert.Contains("Label \"申请\"", game.Screen(Guild + "/MyPanel/4_guildlist(Clone)/GuildListGrid"));
            }
        }
    }

    [Fact]
    public void ATeamLeaderAcceptsAJoinRequestFromTheRequestWindow()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("甲"));
            using (Peer member = new Peer(game, "乙"))
            using (Peer asker = new Peer(game, "丙"))
            {
                // After CheckFromRanking, the team button on the otherattribute panel invites the
                // peer; once the peer agrees, 甲 is the group leader.
                J12EquipTests.CheckFromRanking(game, "乙");
                game.Player.Command("click " + Content + "/otherattribute(Clone)/charaterOption/TeamButton");
                game.WaitFor(() => false, 0.5f);
                member.Client.AgreeInviteGroup("甲", 0);
                Assert.True(game.WaitFor(() => Global.mInterClient.mMainCharacter.mGroupLeader == "甲"));

                // 丙 asks to join 乙, yet the request window opens for the leader 甲; agreeing adds 丙
                // and closes the window.
                asker.Client.FastTeam("乙");
                Assert.True(game.WaitFor(() => GameObject.Find("UI/Windows/teamreqpanel") != null));
                Assert.Contains("[00ff00]丙[-] \\n[ff9600]申请加入你的队伍[-]", game.Screen("UI/Windows/teamreqpanel"));
                game.Player.Command("click UI/Windows/teamreqpanel/AgreeButton");
                Assert.True(game.WaitFor(() => Global.mInterClient.mMainCharacter.mGroupMembers.ContainsKey("丙")));
                Assert.Null(GameObject.Find("UI/Windows/teamreqpanel"));
            }
        }
    }

    [Fact]
    public void WithTeamingTurnedOffAnInviteIsRefusedWithoutAWindow()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("甲"));
            List<string> alerts = new List<string>();
            MsgDispatch.AddListener(Alert, p => alerts.Add((string)p));
            using (Peer peer = new Peer(game, "乙"))
            {
                OpenMenu(game, "组队");
                Assert.True(game.WaitFor(() => GameObject.Find(Content + "/team(Clone)/allowTeamToggle") != null));
                game.WaitFor(() => false, 0.2f);
                // Switching the toggle off stores 0 under group in PlayerPrefs.
                game.Player.Command("click " + Content + "/team(Clone)/allowTeamToggle");
                Assert.Equal(0, PlayerPrefs.GetInt("group"));

                // With teaming off, the peer's invite is refused with an alert naming 乙, no invite
                // window opens, and the group stays empty.
                peer.Client.FastTeam("甲");
                Assert.True(game.WaitFor(() => alerts.Contains("已拒绝加入乙 的队伍")));
                Assert.Null(GameObject.Find("UI/Windows/teaminvitepanel"));
                Assert.Empty(Global.mInterClient.mMainCharacter.mGroupMembers);
            }
        }
    }
}
