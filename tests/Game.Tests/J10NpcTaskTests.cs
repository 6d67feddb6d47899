/*
 * Walks the first story tasks and the dungeon flow through NPC dialogs, the mini task list, the
 * task panel and the dungeon envoy's panel. The helpers build on each other: FinishFirstTask
 * completes the first task from the mini task label, GiftDialog and ToDungeonsPanel continue from
 * its final dialog, and the bag tests reuse ToDungeonsPanel. Owned comes from the static import of
 * GameSession and counts items by type id. Some tests change or read the test server's state
 * directly, shortening the dungeon countdown or checking whether a task is done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AFEngine;
using InterMsg;
using UnityEngine;
using Xunit;
using static GameSession;

public class J10NpcTaskTests
{
    /// <summary>
    /// Expects a fresh character whose first task is still open. It returns with the NPC dialog
    /// showing the next task's accept button. It does not press that button, so callers can pick a
    /// dialog link instead or accept the task.
    /// </summary>
    internal static void FinishFirstTask(GameSession game)
    {
        Assert.True(game.WaitForScreen("拜访药店老板"));
        game.Player.Command("click UI/_MiniTaskController/_TaskLabelData/Task0");
        Assert.True(game.WaitForScreen("Label \"完成奖励\""));
        game.Player.Command("click UI/_dialogController/mButtonContent");
        Assert.True(game.WaitForScreen("Label \"领取任务\""));
    }

    /// <summary>
    /// Clicks the gift link in the dialog left open by FinishFirstTask and waits for the NPC's
    /// reply.
    /// </summary>
    internal static void GiftDialog(GameSession game)
    {
        FinishFirstTask(game);
        Assert.Equal("", game.Player.Command("click UI/_dialogController/ListLabel 领取新手药品"));
        Assert.True(game.WaitForScreen("拿好了，路上小心。"));
    }

    /// <summary>
    /// Accepts the second task, follows its mini task link to the envoy, and continues that dialog
    /// until the dungeon panel opens. The button is pressed twice because each dialog is answered
    /// separately.
    /// </summary>
    internal static void ToDungeonsPanel(GameSession game)
    {
        FinishFirstTask(game);
        game.Player.Command("click UI/_dialogController/mButtonContent");
        Assert.True(game.WaitForScreen("找副本使者[/url]"));
        game.Player.Command("click UI/_MiniTaskController/_TaskLabelData/Task0");
        Assert.True(game.WaitForScreen("地宫就在此处"));
        game.Player.Command("click UI/_dialogController/mButtonContent");
        Assert.True(game.WaitForScreen("mNpcName \"副本使者\""));
    }

    [Fact]
    public void TaskNpcFinishesAndGivesTasksThatTheTaskListAndTaskPanelFollow()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("甲"));
            // The mini task label holds a goto link with a map id, coordinates and the NPC name.
            // Clicking it routes the player to that NPC.
            Assert.True(game.WaitForScreen("Task0 \"[url=event:local_goto_bqc_55_58_药店老板]拜访药店老板[/url]\""));
            game.Player.Command("click UI/_MiniTaskController/_TaskLabelData/Task0");
            Assert.True(game.WaitForScreen("Label \"完成奖励\""));
            string dialog = game.Screen("UI/_dialogController");
            Assert.Contains("mNpcNameLabel \"药店老板\"", dialog);
            Assert.Contains("mTaskNameLab \"主线·拜访药店老板\"", dialog);
            Assert.Contains("你就是新来的少侠吧", dialog);
            Assert.Contains("mNameLabel \"金创药(小)\"", dialog);

            game.Player.Command("click UI/_dialogController/mButtonContent");
            Assert.True(game.WaitForScreen("TaskLabel \"完成任务：主线·拜访药店老板\""));
            Assert.True(game.WaitForScreen("Label \"领取任务\""));
            Assert.Contains("城东的副本使者正在招募勇士", game.Screen("UI/_dialogController"));
            // The completion reward brings the small potion, type 10011, to exactly 10.
            Assert.Equal(10, Owned(10011));

            game.Player.Command("click UI/_dialogController/mButtonContent");
            Assert.True(game.WaitForScreen("TaskLabel \"接受任务：主线·地宫历练\""));
            Assert.True(game.WaitForScreen("Task0 \"[url=event:local_goto_bqc_66_62_副本使者]找副本使者[/url]\""));
            // Accepting the new task closes the dialog completely.
            Assert.Null(GameObject.Find("UI/_dialogController"));

            game.Player.Command("click UI/_MiniTaskController/mButtonMore");
            Assert.True(game.WaitForScreen("taskpanel"));
            string panel = game.Screen("UI/Windows/taskpanel");
            Assert.Contains("mNameLabel \"主线·地宫历练\"", panel);
            Assert.Contains("mDespLabel \"[url=event:local_goto_bqc_66_62_副本使者]找副本使者[/url]\"", panel);
            game.Player.Command("click UI/Windows/taskpanel/GoButton");
            Assert.True(game.WaitForScreen("地宫就在此处"));
            // The Go button closes the task panel while the player is sent to the NPC.
            Assert.DoesNotContain("taskpanel", game.Screen("UI/Windows"));
            game.Player.Command("click UI/_dialogController/mButtonContent");
            Assert.True(game.WaitForScreen("mNpcName \"副本使者\""));
            Assert.Contains("mButton1 \"进入副本\"", game.Screen("UI/Windows/dungeonspanel"));
            // After the envoy's panel opens, the first mini task label is expected to become
            // empty.
            Assert.True(game.WaitFor(() => GameObject.Find("UI/_MiniTaskController/_TaskLabelData/Task0").GetComponent<UILabel>().text == string.Empty));
        }
    }

    [Fact]
    public void DialogLinksAndTheCheckedChoiceSendTheirTalkAndTheAnswerShows()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("乙"));
            FinishFirstTask(game);
            int potions = Owned(10011);
            Assert.Equal("", game.Player.Command("click UI/_dialogController/ListLabel 领取新手药品"));
            Assert.True(game.WaitForScreen("拿好了，路上小心。"));
            // The gift link must add exactly two small potions to the count taken before the
            // click.
            Assert.True(game.WaitFor(() => Owned(10011) == potions + 2));

            Assert.Equal("", game.Player.Command("click UI/_dialogController/ListLabel 铁匠"));
            Assert.True(game.WaitForScreen("mTitleLabel \"铁匠铺\""));
            GameObject special = GameObject.Find("UI/_NewDialogControllerSpecial");
            // The special dialog's check boxes and its button are clicked through UICamera on
            // their components, found by label text and by type, instead of by scene path.
            UICamera.Click(special.GetComponentsInChildren<DialogCheckBox>().First(b => b.Label.text == "布衣").gameObject);
            UICamera.Click(special.GetComponentInChildren<NewDialogButton>().gameObject);
            Assert.True(game.WaitForScreen("布衣拿好，穿上挡挡风寒。"));
            Assert.Null(GameObject.Find("UI/_NewDialogControllerSpecial"));
            // The chosen clothing, type 30001, must reach a count of 2, while the sword count
            // stays at 1. The new equipment also raises a gain tip.
            Assert.True(game.WaitFor(() => Owned(30001) == 2));
            Assert.Equal(1, Owned(20001));
            Assert.True(game.WaitForScreen("EquipTipLabel \"获得新装备：布衣\""));
        }
    }

    [Fact]
    public void TheGiftAnswersLinkToTheSpiritHall()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("丁"));
            GiftDialog(game);
            Assert.Equal("", game.Player.Command("click UI/_dialogController/ListLabel 元神殿堂"));
            Assert.True(game.WaitForScreen("titleLbl \"元神殿堂\""));
            // The spirit hall opened from the gift dialog must show a clear count of 0 for this
            // new character.
            Assert.Contains("mTongguanLabel \"0\"", game.Screen("UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent/spritetower(Clone)"));
        }
    }

    /// <summary>
    /// Opens the small assistant from the role panel, presses one of its buttons, waits for text in
    /// the resulting obtain-way list, and clicks a row. Find returns a single object for the path,
    /// so a repeated row name reaches only one of the matching rows.
    /// </summary>
    internal static void ClickObtainWay(GameSession game, string button, string shown, string row)
    {
        const string Content = "UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent";
        game.Player.Command("click UI/GamePanel/LeftTop/RolePanel/SmallAssistantButton");
        Assert.True(game.WaitFor(() => GameObject.Find(Content + "/smallassistantpanel(Clone)") != null));
        game.Player.Command("click " + Content + "/smallassistantpanel(Clone)/" + button);
        Assert.True(game.WaitForScreen(shown));
        game.Player.Command("click " + Content + "/equipobtainwaypanel(Clone)/rowPanel/rowGrid/" + row);
    }

    /// <summary>
    /// Reaches the envoy through the assistant's obtain-way row instead of the task chain. This
    /// works after the story task has moved on, and the test relies on that.
    /// </summary>
    internal static void GoToTheDungeonEnvoy(GameSession game)
    {
        ClickObtainWay(game, "Button_2_yuanshen", "labelMid \"副本使者处挑战\"", "Row(Clone)");
        Assert.True(game.WaitForScreen("mNpcName \"副本使者\""));
    }

    [Fact]
    public void DungeonPanelSweepsAndEntersTheDungeonMapUntilTheDailyCountIsSpent()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("丙"));
            // Kept so the index error check after the sweep reads the same log.
            StringWriter errors = game.Errors;
            ToDungeonsPanel(game);
            string panel = game.Screen("UI/Windows/dungeonspanel");
            Assert.Contains("mDungeonsInfo \"地宫深处妖物横行，少侠可敢一探？\"", panel);
            // A new character starts with three dungeon runs for the day.
            Assert.Contains("mDungeonsCountInfo \"今日剩余次数：3\"", panel);
            Assert.Contains("mNameLabel \"木剑\"", panel);
            Assert.Contains("mButton4 \"扫荡\"", panel);

            int potions = Owned(10011);
            // Sweeping adds one potion straight away. The statistics window's Button1 then closes
            // it and brings the total to potions + 3, so that click adds two more.
            game.Player.Command("click UI/Windows/dungeonspanel/mButton4");
            Assert.True(game.WaitForScreen("ButtonFont \"双倍领取\""));
            Assert.Contains("NeedVcoin \"20\"", game.Screen("UI/Windows/fbstatistics"));
            Assert.True(game.WaitFor(() => Owned(10011) == potions + 1));
            game.Player.Command("click UI/Windows/fbstatistics/Button1");
            Assert.True(game.WaitFor(() => GameObject.Find("UI/Windows/fbstatistics") == null));
            Assert.True(game.WaitFor(() => Owned(10011) == potions + 3));
            Assert.DoesNotContain("IndexOutOfRange", errors.ToString());

            // Entering closes the panel, starts a countdown at 04:59, and moves the player to the
            // dungeon map. The mini task list is gone while inside.
            game.Player.Command("click UI/Windows/dungeonspanel/mButton1");
            Assert.True(game.WaitForScreen("time \"04:59\""));
            Assert.Null(GameObject.Find("UI/Windows/dungeonspanel"));
            Assert.True(game.WaitForScreen("Label_MapName \"地宫\""));
            Assert.True(game.WaitForScreen("mText \"地宫妖物已现身，击败它们！\""));
            Assert.True(game.WaitForScreen("mTime \"04:57\""));
            string fbTask = game.Screen("UI/GamePanel/FBTaskPanel/content");
            Assert.Contains("labelDesc \"[deb608]击败地宫守卫[-]\"", fbTask);
            Assert.Contains("labelProgress \"[00ff00]0/[-]10\"", fbTask);
            Assert.Contains("labelTitle \"[deb608]通关奖励:[-]\"", fbTask);
            Assert.Contains("label \"[deb608]剩余时间:   [-]04:5", fbTask);
            Assert.Null(GameObject.Find("UI/_MiniTaskController"));
            // The first guard kill can take a while, so this wait allows 60.
            Assert.True(game.WaitForScreen("mKillCount \"击败地宫守卫：1/10\"", 60));

            // Leaving shows no countdown. The count read afterwards is 1, because the sweep and
            // the first entry each used a run: 3 → 2 → 1.
            game.Player.Command("click UI/littleMap/mLeaveButton");
            Assert.True(game.WaitForScreen("Label_MapName \"比奇城\""));
            Assert.DoesNotContain("mTime", game.Screen());
            GoToTheDungeonEnvoy(game);
            Assert.True(game.WaitForScreen("mDungeonsCountInfo \"今日剩余次数：1\""));
            game.Player.Command("click UI/Windows/dungeonspanel/mButton1");
            Assert.True(game.WaitForScreen("Label_MapName \"地宫\""));
            game.Player.Command("click UI/littleMap/mLeaveButton");
            Assert.True(game.WaitForScreen("Label_MapName \"比奇城\""));
            GoToTheDungeonEnvoy(game);
            Assert.True(game.WaitForScreen("mDungeonsCountInfo \"今日剩余次数：0\""));
            // With no runs left, entering is refused with a notice, and the player's map id stays
            // bqc.
            game.Player.Command("click UI/Windows/dungeonspanel/mButton1");
            Assert.True(game.WaitForScreen("今日副本次数已用完"));
            Assert.Equal("bqc", Global.mInterClient.mMap.mMap_ID);
        }
    }

    /// <summary>
    /// Covers both dungeon endings: timing out, which gives a fail tip and a way out with no
    /// reward, and clearing all ten guards, which gives the reward and a return to the city.
    /// </summary>
    [Fact]
    public void DungeonGuardsKilledCountUpToTheClearTipAndRewardAndTheTimeOutGivesTheFailTipsWayOut()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("戊"));
            ToDungeonsPanel(game);
            // Takes the envoy's server-side answer that carries a countdown and shortens it to 2
            // seconds, so the first run times out quickly. The same object is set back to 300
            // later, which changes the next entry too.
            GameServer.NpcAnswer clock = game.Server.State.World.talks["副本使者"]["enterfb"].Find(a => a.countdown != null);
            clock.countdown = 2;
            game.Player.Command("click UI/Windows/dungeonspanel/mButton1");
            Assert.True(game.WaitForScreen("Label \"离开地宫\""));
            Assert.Contains("Label \"再次挑战\"", game.Screen("UI/Windows/universalfbtip1"));
            Assert.DoesNotContain("10/[-]10", game.Screen("UI/GamePanel/FBTaskPanel/content"));
            game.Player.Command("click UI/Windows/universalfbtip1/mCheckTip/LeftButton");
            Assert.True(game.WaitForScreen("Label_MapName \"比奇城\""));
            // The timed-out run gives no sword, so the count stays at 1.
            Assert.Equal(1, Owned(20001));

            clock.countdown = 300;
            GoToTheDungeonEnvoy(game);
            game.Player.Command("click UI/Windows/dungeonspanel/mButton1");
            Assert.True(game.WaitForScreen("Label_MapName \"地宫\""));
            Assert.True(game.WaitForScreen("mKillCount \"击败地宫守卫：1/10\""));
            // Ten kills must clear the dungeon. The sword and the clothing each reach a count of
            // 2, and the player is then sent back to the city automatically.
            Assert.True(game.WaitForScreen("labelProgress \"[00ff00]10/[-]10\"", 60));
            Assert.True(game.WaitForScreen("mTime \"地宫已通关，奖励已放入背包！"));
            Assert.True(game.WaitFor(() => Owned(20001) == 2 && Owned(30001) == 2));
            Assert.True(game.WaitForScreen("Label_MapName \"比奇城\"", 60));
            Assert.DoesNotContain("Exception", game.Errors.ToString());
        }
    }

    /// <summary>
    /// Completing a task from its dialog is refused if the player has walked away from the NPC. The
    /// refusal leaves the task open on both the client and the server.
    /// </summary>
    [Fact]
    public void TaskButtonPressedFarFromTheNpcIsRefused()
    {
        using (GameSession game = new GameSession())
        {
            List<object> alerts = new List<object>();
            Action<object> alert = alerts.Add;
            // The listener is attached before entering the world, so no alert sent during entry is
            // missed. It is removed at the end of the test.
            MsgDispatch.AddListener(MsgID.S2C_COMM_MSG, alert);
            Assert.True(game.EnterWorld("丁"));
            Assert.True(game.WaitForScreen("拜访药店老板"));
            game.Player.Command("click UI/_MiniTaskController/_TaskLabelData/Task0");
            Assert.True(game.WaitForScreen("Label \"完成奖励\""));
            // Dragging the joystick moves the player until its logical Y passes 64, far enough
            // from the NPC for the check to fail.
            game.Player.Command("drag UI/Joystick 0 -100 3");
            Assert.True(game.WaitFor(() => DisplayMap.mTarget.mLogicPositionY > 64));
            game.Player.Command("click UI/_dialogController/mButtonContent");
            Assert.Contains("距离太远了！", alerts);
            Assert.Null(GameObject.Find("UI/_dialogController"));
            game.Player.Command("wait 1");
            Assert.Contains("拜访药店老板", game.Screen("UI/_MiniTaskController/_TaskLabelData"));
            // The server's task record for this character must still show task 101 as not done.
            Assert.False(game.Server.State.Tasks["丁"][101]);
            MsgDispatch.RemoveListener(MsgID.S2C_COMM_MSG, alert);
        }
    }
}
