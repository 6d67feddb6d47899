using System.Collections.Generic;
using System.Linq;
using AFEngine;
using InterMsg;
using UnityEngine;
using Xunit;
using static GameSession;

/// <summary>
/// Scenario tests for the activity menus. Each test enters the world under its own name, and
/// changes server state only in that session, always under State.Lock.
/// </summary>
public class J16ActivityTests
{
    /// <summary>
    /// Root of the full-screen window. Menu, Content and every panel path below are built from it,
    /// so a change in that hierarchy is made here once.
    /// </summary>
    const string Window = "UI/AfWindowMgr/FullShield(Clone)/Whole";
    const string Menu = Window + "/AfMenuBg/items/";
    const string Content = Window + "/AfMenuContent";
    const string KaiFu = Content + "/kaifuhuodong(Clone)";
    internal const string Gifts = Content + "/sevenday(Clone)/ListItem";

    /// <summary>
    /// A path counts as shown unless Screen's text for it starts with "no object", so this can be
    /// polled for objects that do not exist yet.
    /// </summary>
    internal static bool Shown(GameSession game, string path)
    {
        return !game.Screen(path).StartsWith("no object");
    }

    /// <summary>
    /// The caller owns the returned session and must dispose it; every test does so with using.
    /// </summary>
    internal static GameSession InWorld(string name)
    {
        GameSession game = new GameSession();
        Assert.True(game.EnterWorld(name));
        return game;
    }

    /// <summary>
    /// The menu tab is waited for before it is clicked. The wait on the title label confirms the
    /// switch, so callers can read the panel straight after. Precondition: the activity button is
    /// on screen.
    /// </summary>
    internal static void OpenActivity(GameSession game, string menu)
    {
        game.Player.Command("click UI/littleMap/mActivityButton");
        Assert.True(game.WaitFor(() => Shown(game, Menu + menu)));
        game.Player.Command("click " + Menu + menu);
        Assert.True(game.WaitFor(() => game.Screen(Window + "/AfMenuBg").Contains("titleLbl \"" + menu + "\"")));
    }

    /// <summary>
    /// A gift is claimable only when its button collider is enabled and its background sprite is
    /// "lvanniu"; neither alone counts. The row must already exist, since a missing row makes Find
    /// return null and the next call throws. Callers therefore wait for the list first.
    /// </summary>
    static bool Claimable(string gift)
    {
        GameObject button = GameObject.Find(Gifts + "/" + gift + "/LQButton");
        return button.GetComponent<Collider>().enabled && button.transform.Find("LQButtonBG").GetComponent<UISprite>().spriteName == "lvanniu";
    }

    /// <summary>
    /// Claiming the level gift raises the character's level. Waiting for newLevel keeps later steps
    /// from running before the level-up arrives; for example, ("1", 2) takes level 1 to 2.
    /// </summary>
    internal static void ClaimLevelGift(GameSession game, string level, int newLevel)
    {
        OpenActivity(game, "等级礼包");
        Assert.True(game.WaitFor(() => GameObject.Find(Gifts + "/" + level) != null));
        game.Player.Command("click " + Gifts + "/" + level + "/LQButton");
        Assert.True(game.WaitFor(() => Global.mInterClient.mMainCharacter.mLevel == newLevel));
    }

    [Fact]
    public void TheActivityButtonOpensTheOpenServerGiftsWhoseClaimPutsTheItemsInTheBagOnceAndAMountGradeTierOnceReached()
    {
        using (GameSession game = InWorld("开服"))
        {
            // The activity button opens the open-server panel directly, so this waits on its top
            // claim label instead of using OpenActivity.
            game.Player.Command("click UI/littleMap/mActivityButton");
            Assert.True(game.WaitFor(() => game.Screen(KaiFu + "/mTop").Contains("LQButtonFont \"领取\"")));
            string menu = game.Screen(Window + "/AfMenuBg");
            Assert.Contains("titleLbl \"开服活动\"", menu);
            Assert.Contains("label \"七日豪礼\"", menu);
            string top = game.Screen(KaiFu + "/mTop");
            Assert.Contains("mParamTypeLabel \"坐骑等阶：\"", top);
            Assert.Contains("Num \"5\"", top);
            Assert.Contains("mParamLabel \"1\"", top);
            Assert.Contains("ButtonBG [zianniu]", game.Screen(KaiFu + "/mButtonGrid/坐骑进阶"));
            Assert.True(game.WaitFor(() => game.Screen(KaiFu + "/mObjGrid/01").Contains("LQButtonBG [huianniu]")));
            // Row 01 is not yet claimable at the starting grade. The click must be refused with
            // the grade message and must give nothing.
            game.Player.Command("click " + KaiFu + "/mObjGrid/01/LQButton");
            Assert.True(game.WaitForScreen("坐骑等阶不足，无法领取！"));

            game.Player.Command("click " + KaiFu + "/mTop/LQButton");
            Assert.True(game.WaitFor(() => Carried(19066) == 2 && Carried(19065) == 5));
            Assert.True(game.WaitFor(() => game.Screen(KaiFu + "/mTop").Contains("LQButtonFont \"已领取\"")));
            Assert.True(game.WaitFor(() => GameObject.Find(KaiFu + "/mObjGrid/00/YLQ") != null));
            Assert.Null(GameObject.Find(KaiFu + "/mObjGrid/00/LQButton"));

            // A repeat claim gets no reply to wait for. The test pauses one second and then checks
            // that the counts are unchanged.
            game.Player.Command("click " + KaiFu + "/mTop/LQButton");
            // A condition that is never true turns WaitFor into a fixed pause of its timeout.
            game.WaitFor(() => false, 1);
            Assert.Equal(2, Carried(19066));
            Assert.Equal(5, Carried(19065));
            Assert.Equal(0, Carried(10057));

            game.Player.Command("click UI/GamePanel/DownController/buttons/ZuoQi");
            Assert.True(game.WaitFor(() => Shown(game, Menu + "坐骑进阶")));
            // Raising the mount one grade is what makes tier 01 reachable below.
            J14MountTests.OpenGradeUp(game);
            game.Player.Command("click " + J14MountTests.Gradeup + "/buttonGradeUp");
            Assert.True(game.WaitForScreen("labelNameLeft \"赤兔\""));
            // Shifting the server start back a day moves the activity on by one day; the test
            // expects the countdown then to read 5 days.
            lock (game.Server.State.Lock) game.Server.State.Started -= System.TimeSpan.FromDays(1);
            // The panel is reopened so it reloads the new grade and day.
            OpenActivity(game, "开服活动");
            Assert.True(game.WaitFor(() => game.Screen(KaiFu + "/mTop").Contains("mParamLabel \"2\"")));
            Assert.True(game.WaitFor(() => game.Screen(KaiFu + "/mTop").Contains("mTimeCountLabel \"[i][00ff00]5[-][fecb41]天[-]")));
            Assert.True(game.WaitFor(() => game.Screen(KaiFu + "/mObjGrid/01").Contains("LQButtonBG [lvanniu]")));
            // At grade 2 only tier 01 opens; tier 02 stays unclaimable.
            Assert.Contains("LQButtonBG [huianniu]", game.Screen(KaiFu + "/mObjGrid/02"));
            game.Player.Command("click " + KaiFu + "/mObjGrid/01/LQButton");
            Assert.True(game.WaitFor(() => Carried(19066) == 6 && Carried(10057) == 1));
            Assert.True(game.WaitFor(() => GameObject.Find(KaiFu + "/mObjGrid/01/YLQ") != null));

            // A second player is needed for a ranking with two entries. It is disposed before the
            // session.
            using (J17SocialTests.Peer peer = new J17SocialTests.Peer(game, "乙", 201))
            {
                game.Player.Command("click " + KaiFu + "/mButtonGrid/冲级排行");
                Assert.True(game.WaitFor(() => game.Screen(KaiFu + "/mTop").Contains("mParamTypeLabel \"我的排名：\"")));
                Assert.Contains("mParamLabel \"2\"", game.Screen(KaiFu + "/mTop"));
                Assert.True(game.WaitFor(() => game.Screen(KaiFu + "/mObjGrid/00").Contains("LQButtonBG [huianniu]")));
                Assert.Contains("LQButtonBG [lvanniu]", game.Screen(KaiFu + "/mObjGrid/01"));
                Assert.Contains("LQButtonBG [huianniu]", game.Screen(KaiFu + "/mObjGrid/02"));
                // Only the row matching this player's rank pays out. Rank 1 is refused with the
                // rank message, while rank 2 (row 01) gives its items.
                game.Player.Command("click " + KaiFu + "/mObjGrid/00/LQButton");
                Assert.True(game.WaitForScreen("排名不符，无法领取！"));
                game.Player.Command("click " + KaiFu + "/mObjGrid/01/LQButton");
                Assert.True(game.WaitFor(() => Carried(10057) == 6));
                Assert.True(game.WaitFor(() => GameObject.Find(KaiFu + "/mObjGrid/01/YLQ") != null));
                // The rank-1 reward, checked on the peer below, must not reach this player.
                Assert.Equal(0, Carried(20002));

                InterGhost other = game.Server.State.FindCharacter("乙");
                // The peer's items live in server state, so they are read under the same lock.
                System.Func<int, bool> otherHas = typeId => { lock (game.Server.State.Lock) return other.mItems.Values.Cast<InterItem>().Any(i => i.mTypeID == typeId); };
                // The peer, ranked first, asks for rank 2 and then rank 1. Only the rank-1 items
                // may arrive, so rank 2's are checked absent.
                peer.Client.IconTalk("kfdj", string.Empty, "2");
                peer.Client.IconTalk("kfdj", string.Empty, "1");
                Assert.True(game.WaitFor(() => otherHas(20002) && otherHas(30012)));
                Assert.False(otherHas(10057) || otherHas(30002));
                Assert.True(game.WaitFor(() => peer.Talks.Exists(m => m.StartsWith("dengji_bj|20002x1_30012x1#"))));

                // After the level gift this player leads the ranking, and the rank-1 row turns
                // claimable.
                ClaimLevelGift(game, "1", 2);
                OpenActivity(game, "开服活动");
                game.Player.Command("click " + KaiFu + "/mButtonGrid/冲级排行");
                Assert.True(game.WaitFor(() => game.Screen(KaiFu + "/mTop").Contains("mParamLabel \"1\"")));
                Assert.True(game.WaitFor(() => game.Screen(KaiFu + "/mObjGrid/00").Contains("LQButtonBG [lvanniu]")));
                // For an out-of-range rank the test only checks that the reply ends with "#2?".
                peer.Client.IconTalk("kfdj", string.Empty, "100");
                Assert.True(game.WaitFor(() => peer.Talks.Exists(m => m.StartsWith("dengji_bj|") && m.EndsWith("#2?"))));
            }
        }
    }

    [Fact]
    public void ALevelGiftOpensAtItsLevelAndReachingALevelShowsTheNewFunctionAndTheMedal()
    {
        using (GameSession game = InWorld("等级"))
        {
            game.Player.Command("click UI/GamePanel/DownController/buttons/JueSe");
            Assert.True(game.WaitFor(() => Shown(game, Menu + "勋章")));
            game.Player.Command("click " + Menu + "勋章");
            Assert.True(game.WaitFor(() => GameObject.Find(Content + "/medal(Clone)") != null));
            // The half-second pause lets a late panel appear, so its absence before level 2 means
            // something.
            game.WaitFor(() => false, 0.5f);
            Assert.Null(GameObject.Find(Content + "/medal(Clone)/mMedalPanel"));

            OpenActivity(game, "等级礼包");
            Assert.True(game.WaitFor(() => GameObject.Find(Gifts + "/10") != null));
            Assert.True(Claimable("1"));
            Assert.False(Claimable("2"));
            Assert.False(Claimable("10"));
            // A disabled button is not clicked; Command returns "disabled " and the path instead.
            Assert.Equal("disabled " + Gifts + "/2/LQButton", game.Player.Command("click " + Gifts + "/2/LQButton"));
            game.Player.Command("click " + Gifts + "/1/LQButton");
            Assert.True(game.WaitFor(() => Global.mInterClient.mMainCharacter.mLevel == 2));
            Assert.True(game.WaitFor(() => Carried(10011) == 10));
            Assert.True(game.WaitFor(() => GameObject.Find(Gifts + "/1") == null));
            Assert.True(game.WaitForScreen("labelLevel \"2\""));
            Assert.True(game.WaitFor(() => game.Screen("UI/Windows").Contains("NameLabel \"普通攻击\"")));
            Assert.Contains("mName [xunzhang]", game.Screen("UI/Windows/newfunctiontipsspecial"));
            // The medal chat message only follows once the new-function tip is dismissed.
            game.Player.Command("click UI/Windows/newfunctiontipsspecial/mCollider");
            Assert.True(game.WaitFor(() => game.Screen("UI/_ChatMessage").Contains("Label \"获得一级荣誉勋章\"")));
            Assert.True(game.WaitFor(() => game.Screen("UI/_ChatMessage").Contains("iconText [Mount_zi]")));

            OpenActivity(game, "等级礼包");
            Assert.True(game.WaitFor(() => GameObject.Find(Gifts + "/10") != null));
            Assert.Null(GameObject.Find(Gifts + "/1"));
            Assert.True(Claimable("2"));
            Assert.False(Claimable("10"));

            game.Player.Command("click UI/GamePanel/DownController/buttons/JueSe");
            Assert.True(game.WaitFor(() => Shown(game, Menu + "勋章")));
            game.Player.Command("click " + Menu + "勋章");
            Assert.True(game.WaitFor(() => GameObject.Find(Content + "/medal(Clone)/mMedalPanel") != null));
            string medal = game.Screen(Content + "/medal(Clone)");
            Assert.Contains("mLabel_CurMedalName \"[00b1ff]一级荣誉勋章[-]\"", medal);
            Assert.Contains("mLabel_NextMedalHPUp \"(+50)\"", medal);
            Assert.Contains("labelDesc \"[ffc700]升级条件:功勋100[-]\"", medal);
        }
    }

    [Fact]
    public void WhenEveryOnlineGiftIsClaimedTheListSaysSo()
    {
        using (GameSession game = InWorld("在线"))
        {
            OpenActivity(game, "在线奖励");
            Assert.True(game.WaitFor(() => GameObject.Find(Gifts + "/60") != null));
            Assert.Contains("Font2 \"1\"", game.Screen(Gifts + "/60"));
            Assert.False(Claimable("60"));
            // Row 0 is claimable at once, while row 60 is not.
            game.Player.Command("click " + Gifts + "/0/LQButton");
            Assert.True(game.WaitFor(() => GameObject.Find(Gifts + "/0") == null));

            // Moving this player's entry time back one minute makes the 60 row due.
            lock (game.Server.State.Lock) game.Server.State.Entered["在线"] -= System.TimeSpan.FromMinutes(1);
            // The online list is reloaded by switching to another tab and back.
            game.Player.Command("click " + Menu + "开服活动");
            Assert.True(game.WaitFor(() => GameObject.Find(KaiFu) != null));
            game.Player.Command("click " + Menu + "在线奖励");
            Assert.True(game.WaitFor(() => GameObject.Find(Gifts + "/60") != null && Claimable("60")));
            game.Player.Command("click " + Gifts + "/60/LQButton");
            Assert.True(game.WaitFor(() => GameObject.Find(Gifts + "/60") == null));
            Assert.True(game.WaitFor(() => Carried(10042) == 2));

            // The "all claimed" notice arrives as an S2C_COMM_MSG payload. The listener is added
            // before the list is reopened so the notice is not missed.
            List<string> alerts = new List<string>();
            MsgDispatch.AddListener(MsgID.S2C_COMM_MSG, p => alerts.Add((string)p));
            game.Player.Command("click " + Menu + "开服活动");
            Assert.True(game.WaitFor(() => GameObject.Find(KaiFu) != null));
            game.Player.Command("click " + Menu + "在线奖励");
            Assert.True(game.WaitFor(() => alerts.Contains("所有奖励均已领取！")));
            // With everything claimed the list has no rows, and the bag keeps its count.
            Assert.Empty(GameObject.Find(Gifts).GetComponentsInChildren<SevenDayObj>());
            Assert.Equal(2, Carried(10042));
        }
    }

    [Fact]
    public void OpenServerButtonsOpenTheActivitiesTheServerPushes()
    {
        using (GameSession game = InWorld("限时"))
        {
            OpenActivity(game, "开服活动");
            // These buttons exist only once the server pushes the activity, so each is awaited
            // before the click.
            Assert.True(game.WaitFor(() => Shown(game, KaiFu + "/mButtonGrid/限时活动")));
            game.Player.Command("click " + KaiFu + "/mButtonGrid/限时活动");
            string recharge = Content + "/rechargeactivity(Clone)";
            Assert.True(game.WaitFor(() => game.Screen(recharge).Contains("labelText \"单笔充值300元\"")));
            Assert.Contains("titleLbl \"限时活动\"", game.Screen(Window + "/AfMenuBg"));
            Assert.True(game.WaitFor(() => game.Screen(recharge + "/rechargeRowTran").Contains("mNameLabel \"裁决之杖\"")));
            game.Player.Command("click " + recharge + "/rechargeButtonItemTran/累计充值");
            Assert.True(game.WaitFor(() => game.Screen(recharge).Contains("labelText \"累计充值500元\"")));
            Assert.Contains("spriteBg [zianniu]", game.Screen(recharge + "/rechargeButtonItemTran/累计充值"));

            OpenActivity(game, "开服活动");
            Assert.True(game.WaitFor(() => Shown(game, KaiFu + "/mButtonGrid/七日充值")));
            game.Player.Command("click " + KaiFu + "/mButtonGrid/七日充值");
            Assert.True(game.WaitFor(() => game.Screen(Window + "/AfMenuBg").Contains("titleLbl \"七日充值\"")));
            Assert.True(game.WaitFor(() => game.Screen(Gifts).Contains("LQButtonFont \"未开启\"")));
            Assert.Null(GameObject.Find(Window + "/AfMenuBg/listBorader"));
        }
    }

    [Fact]
    public void TheBossPushOpensTheBossListWhoseTabsFilterAndWhoseStateShowsRefreshedOrTheCountDown()
    {
        using (GameSession game = InWorld("首领"))
        {
            OpenActivity(game, "开服活动");
            Assert.True(game.WaitFor(() => Shown(game, KaiFu + "/mButtonGrid/BOSS挑战")));
            game.Player.Command("click " + KaiFu + "/mButtonGrid/BOSS挑战");
            // The BOSS button shows a prompt first; its get button is what opens the boss list.
            Assert.True(game.WaitFor(() => game.Screen("UI/Windows").Contains("Label \"去试试看\"")));
            game.Player.Command("click UI/Windows/equipquickpush/buttonGet");
            string boss = Content + "/boss(Clone)";
            Assert.True(game.WaitFor(() => GameObject.Find(boss) != null));
            Assert.Contains("titleLbl \"BOSS\"", game.Screen(Window + "/AfMenuBg"));

            // The JYButton tab lists only its own bosses; 七煞魔君 belongs under SJButton.
            game.Player.Command("click " + boss + "/JYButton");
            Assert.True(game.WaitFor(() => game.Screen(boss).Contains("mBossTime \"已刷新\"")));
            string elite = game.Screen(boss);
            Assert.Contains("BossName \"稻草人\"", elite);
            Assert.Contains("BossName \"鹿王\"", elite);
            Assert.DoesNotContain("七煞魔君", elite);
            Assert.Contains("JYButton [zuoan_hong]", elite);
            // After the start is shifted back ten minutes, the test expects the first boss to show
            // a countdown from "00:49:" instead of "已刷新".
            lock (game.Server.State.Lock) game.Server.State.Started -= System.TimeSpan.FromMinutes(10);
            game.Player.Command("click " + boss + "/BossItemTran/1");
            Assert.True(game.WaitFor(() => game.Screen(boss).Contains("mBossTime \"00:49:")));

            game.Player.Command("click " + boss + "/SJButton");
            Assert.True(game.WaitFor(() => game.Screen(boss).Contains("mBossName \"七煞魔君\"")));
            Assert.Contains("mBossTime \"每日20:00\"", game.Screen(boss));
            // Go closes the window and sets "bqc" as the map to find.
            game.Player.Command("click " + boss + "/GoButton");
            Assert.True(game.WaitFor(() => GameObject.Find(Window) == null));
            Assert.Equal("bqc", DisplayMap.mLastFindMap);
        }
    }

    [Fact]
    public void TalkingToTheRebirthEnvoyOpensTheRebirthMenu()
    {
        using (GameSession game = InWorld("转生使"))
        {
            J10NpcTaskTests.GiftDialog(game);
            game.Player.Command("click UI/_dialogController/ListLabel 转生使者");
            Assert.True(game.WaitFor(() => game.Screen(Window + "/AfMenuBg").Contains("titleLbl \"转生使者\"")));
            Assert.NotNull(GameObject.Find(Content + "/zhuanshengpanel(Clone)"));
        }
    }

    [Fact]
    public void AtLevelThreeTheActivityNoticeAndTheInvitationsComeAndTheRebirthInvitationRebirths()
    {
        using (GameSession game = InWorld("转生"))
        {
            // The activity notice comes at level 3, so two level gifts are claimed in order. The
            // notice is given up to 5 seconds.
            ClaimLevelGift(game, "1", 2);
            ClaimLevelGift(game, "2", 3);
            Assert.True(game.WaitFor(() => GameObject.Find("UI/Windows/hdtspanel") != null, 5));
            string notice = game.Screen("UI/Windows/hdtspanel");
            Assert.Contains("mTitle \"双倍烤火！\"", notice);
            Assert.Contains("Content \"比奇城双倍烤火开始了，速去篝火旁取暖！\"", notice);
            Assert.NotNull(GameObject.Find("UI/Windows/hdtspanel/Items/mGrid/19066"));
            game.Player.Command("click UI/Windows/hdtspanel/立即前往");
            Assert.True(game.WaitFor(() => GameObject.Find("UI/Windows/hdtspanel") == null));
            Assert.Equal("bqc", DisplayMap.mLastFindMap);
            Assert.Equal(60, DisplayMap.mLastFindMapX);

            game.Player.Command("click UI/GamePanel/mJYLIcon");
            Assert.True(game.WaitFor(() => GameObject.Find("UI/Windows/jylpanel") != null));
            string invites = game.Screen("UI/Windows/jylpanel");
            Assert.Contains("labelNumber \"[ff0000]2[-]/10\"", invites);
            Assert.Contains("labelDesc \"邀请你参加皇城争霸\"", invites);
            // The rebirth invitation is picked by its name label, since row order is not asserted.
            UICamera.Click(GameObject.FindObjectsOfType<JYLItem>().First(i => i.labelName.text.StartsWith("转生使者")).gameObject);
            Assert.True(game.WaitFor(() => GameObject.Find("UI/Windows/zhuanshengsuccessprefab") != null));
            Assert.Null(GameObject.Find("UI/Windows/jylpanel"));
            // The rebirth level is already 1 when the success panel shows; the panel then closes
            // by itself within 6 seconds.
            Assert.Equal(1, Global.mInterClient.mMainCharacter.mRebornLevel);
            Assert.True(game.WaitFor(() => GameObject.Find("UI/Windows/zhuanshengsuccessprefab") == null, 6));
        }
    }
}
