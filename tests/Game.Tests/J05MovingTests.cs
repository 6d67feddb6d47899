/*
 * Drives a live game session through each way of moving: joystick drags, task position links, link
 * parsing with no route, fly shoes, the teleporter window and walking onto a map gate. Each test
 * checks that the client's player sprite, the server's record of the character and the little map
 * agree. Each test opens its own GameSession in a using block, enters the world, issues player
 * commands and polls with WaitFor until the client settles. EnterWorld and Standing are the shared
 * synchronisation points. Alerts subscribes a list to the alert message and hands back the
 * listener so the test can unsubscribe it before asserting.
 */
using System;
using System.Collections.Generic;
using AFEngine;
using InterMsg;
using UnityEngine;
using Xunit;

public class J05MovingTests
{
    /// <summary>
    /// Message id under which alert text is dispatched; Alerts subscribes to it and the tests
    /// remove the same listener from it.
    /// </summary>
    const int Alert = 32834;

    /// <summary>
    /// Asserts that login succeeded, then waits for DisplayMap.mBlockData, which the path test
    /// indexes into. Returns the server-side ghost so tests can compare the client with the server.
    /// </summary>
    static InterGhost EnterWorld(GameSession game, string name)
    {
        Assert.True(game.EnterWorld(name));
        Assert.True(game.WaitFor(() => DisplayMap.mBlockData != null));
        return game.Server.State.FindCharacter(name);
    }

    /// <summary>
    /// The sprite is read once and the lambda keeps polling that object. It waits up to 15 seconds
    /// for a stopped state, auto-find switched off and a logic cell equal to the server's mX/mY.
    /// The result is false on timeout, and every caller asserts it.
    /// </summary>
    static bool Standing(GameSession game, InterGhost onServer)
    {
        DisplayGameObjectMain me = DisplayMap.mTarget;
        return game.WaitFor(() => me.mState == GameConst.StateStop && !me.mShowAutoFind
            && onServer.mX == me.mLogicPositionX && onServer.mY == me.mLogicPositionY, 15f);
    }

    static bool LittleMapShows(GameSession game, string mapName)
    {
        // The label is found once and only its text is polled.
        UILabel label = GameObject.Find("UI/littleMap/Label_MapName").GetComponent<UILabel>();
        return game.WaitFor(() => label.text == mapName);
    }

    static Action<object> Alerts(List<string> alerts)
    {
        // The alert payload is cast to string, so anything else sent on this id would throw inside
        // the listener.
        Action<object> listener = text => alerts.Add((string)text);
        MsgDispatch.AddListener(Alert, listener);
        return listener;
    }

    [Fact]
    public void DraggingTheJoystickWalksThePlayerWhereTheServerPutsItAndTheLittleMapFollows()
    {
        using (GameSession game = new GameSession())
        {
            InterGhost onServer = EnterWorld(game, "行者");
            GameObject self = GameObject.Find("Game/littleMapCamera/self");
            // An empty reply means the command found its target; a missing object replies with "no
            // object" and the path, as the skills tests show. A drag with a negative Y offset
            // moves the player so that its logic Y grows.
            Assert.Equal("", game.Player.Command("drag UI/Joystick 0 -100 1"));

            Assert.True(Standing(game, onServer));
            // The start cell is 60,60 (the no-route test checks it). One second of dragging down
            // raises Y above 60 and leaves X at 60.
            Assert.True(DisplayMap.mTarget.mLogicPositionY > 60);
            Assert.Equal(60, DisplayMap.mTarget.mLogicPositionX);
            Assert.Equal((int)Direction.DOWN, onServer.mDir);
            // After the drag is released the player must stay put; the same Y half a second later
            // shows it has not drifted.
            int stopped = DisplayMap.mTarget.mLogicPositionY;
            game.Player.Command("wait 0.5");
            Assert.Equal(stopped, DisplayMap.mTarget.mLogicPositionY);
            // The little-map marker must track the sprite's world position to two decimal places.
            Assert.Equal(DisplayMap.mTarget.transform.position.x, self.transform.position.x, 2);
            Assert.Equal(DisplayMap.mTarget.transform.position.y, self.transform.position.y, 2);

            // Each row holds drag X, drag Y, the expected sign of the X change and the expected
            // sign of the Y change. For example {0,100,0,-1} drags up, leaves X unchanged and
            // lowers Y. The rows run right, up, then left.
            foreach (int[] drag in new[] { new[] { 100, 0, 1, 0 }, new[] { 0, 100, 0, -1 }, new[] { -100, 0, -1, 0 } })
            {
                int x = DisplayMap.mTarget.mLogicPositionX, y = DisplayMap.mTarget.mLogicPositionY;
                game.Player.Command("drag UI/Joystick " + drag[0] + " " + drag[1] + " 0.5");
                Assert.True(Standing(game, onServer));
                // Math.Sign reduces the change to -1, 0 or 1, so only the direction is compared
                // and the distance walked is ignored.
                Assert.Equal(Math.Sign(DisplayMap.mTarget.mLogicPositionX - x), drag[2]);
                Assert.Equal(Math.Sign(DisplayMap.mTarget.mLogicPositionY - y), drag[3]);
            }
        }
    }

    [Fact]
    public void APositionLinkWalksTheAStarPathRoundTheWall()
    {
        using (GameSession game = new GameSession())
        {
            InterGhost onServer = EnterWorld(game, "行者");
            // Finishing the first task leaves a dialog whose content button adds the tracker link
            // checked next, which targets cell 66,62 on bqc.
            J10NpcTaskTests.FinishFirstTask(game);
            game.Player.Command("click UI/_dialogController/mButtonContent");
            Assert.True(game.WaitForScreen("Task0 \"[url=event:local_goto_bqc_66_62_副本使者]找副本使者[/url]\""));
            // Waiting to stand first makes the server cell a reliable starting point for the path.
            Assert.True(Standing(game, onServer));
            Vector2 start = new Vector2(onServer.mX, onServer.mY);
            game.Player.Command("click UI/_MiniTaskController/_TaskLabelData/Task0");
            Assert.True(game.WaitFor(() => DisplayMap.mTarget.mAStarArray.Count > 0));
            // The path is copied so that the later checks run against a snapshot taken when
            // pathfinding produced it.
            List<Vector2> path = new List<Vector2>(DisplayMap.mTarget.mAStarArray);

            Assert.Equal(start, path[0]);
            Assert.Equal(new Vector2(66, 62), path[path.Count - 1]);
            // Every cell on the path must be open in mBlockData, which is indexed [x, y].
            Assert.DoesNotContain(path, cell => DisplayMap.mBlockData[(int)cell.x, (int)cell.y]);
            Assert.True(path.Count > 7);
            Assert.True(Standing(game, onServer));
            // Arriving within one cell of 66,62 on each axis counts as reaching the target.
            Assert.True(Mathf.Abs(66 - onServer.mX) <= 1 && Mathf.Abs(62 - onServer.mY) <= 1);
        }
    }

    [Fact]
    public void NoWayToTheTargetShowsTheFindRoadTipsAndTheTargetStaysPut()
    {
        using (GameSession game = new GameSession())
        {
            InterGhost onServer = EnterWorld(game, "行者");
            List<string> alerts = new List<string>();
            Action<object> listener = Alerts(alerts);

            // The link strings are parsed directly rather than clicked. Contains ignores order, so
            // the two tips may arrive in either order.
            XmlDataParse.mInstance.ParseLinkText("event:local_GPS_bqc_85_85");
            XmlDataParse.mInstance.ParseLinkText("event:local_GPS_mmsl_10_10");
            game.Player.Command("wait 0.5");
            // The listener is removed before the assertions, so later alerts cannot reach the
            // list.
            MsgDispatch.RemoveListener(Alert, listener);

            Assert.Contains(Global.FindRoadTips3, alerts);
            Assert.Contains(Global.FindRoadTips2, alerts);
            // Neither link may move the player: the client stays at 60,60 and the server X stays
            // at 60.
            Assert.Equal(60, DisplayMap.mTarget.mLogicPositionX);
            Assert.Equal(60, DisplayMap.mTarget.mLogicPositionY);
            Assert.Equal(60, onServer.mX);
        }
    }

    [Fact]
    public void FlyShoesFlyToTheOtherMapButNotAlongTheSameMap()
    {
        using (GameSession game = new GameSession())
        {
            InterGhost onServer = EnterWorld(game, "行者");
            List<string> alerts = new List<string>();
            Action<object> listener = Alerts(alerts);

            J10NpcTaskTests.GiftDialog(game);
            game.Player.Command("click UI/_dialogController/ListLabel 铁匠");
            // The smith's option must show a fly-shoe count of x5 before the fly button is tried.
            Assert.True(game.WaitForScreen("mFlyShoeNum \"x5\""));
            game.Player.Command("wait 0.2");
            // This first flight targets the current map, so it must only raise the short-distance
            // alert and close the button.
            game.Player.Command("click UI/Windows/FlyButton(Clone)");
            MsgDispatch.RemoveListener(Alert, listener);
            Assert.Contains("路程太短没必要使用飞鞋!", alerts);
            Assert.DoesNotContain("FlyButton", game.Screen());

            // Choosing the 比奇森林 entry from the obtain-way list brings the fly button back, this
            // time for another map.
            J10NpcTaskTests.ClickObtainWay(game, "Button_0_zhuangbei", "labelLeft \"比奇森林\"", "比奇森林");
            Assert.True(game.WaitForScreen("FlyButton"));
            game.Player.Command("click UI/Windows/FlyButton(Clone)");
            // Both conditions are needed: the map id changes before a new player sprite exists.
            Assert.True(game.WaitFor(() => Global.mInterClient.mMap.mMap_ID == "bqsl" && DisplayMap.mTarget != null));
            Assert.Equal(30, DisplayMap.mLastFindMapX);
            Assert.True(LittleMapShows(game, "比奇森林"));
            // Slot 4 must now count 4, one below the x5 shown earlier, so only the cross-map
            // flight spent a shoe.
            Assert.Equal(4, ((InterItem)Global.mInterClient.mMainCharacter.mItems[4]).mZipNum);
            // game.Errors collects logged error text; no exception may have been logged during the
            // flights.
            Assert.DoesNotContain("Exception", game.Errors.ToString());
        }
    }

    [Fact]
    public void TheTeleportersWindowMovesThePlayerToTheChosenMap()
    {
        using (GameSession game = new GameSession())
        {
            InterGhost onServer = EnterWorld(game, "行者");
            J10NpcTaskTests.GiftDialog(game);
            game.Player.Command("click UI/_dialogController/ListLabel 传送员");
            // The 2_bqsl entry appearing is the sign that the teleporter window has been built.
            Assert.True(game.WaitForScreen("2_bqsl"));
            Assert.Contains("titleLbl \"传送\"", game.Screen());
            game.Player.Command("wait 0.1");

            game.Player.Command("click UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent/transfercontroller(Clone)/1_Town/2_bqsl");

            // The player must land on cell 22,22 of bqsl, and the server must agree on Y.
            Assert.True(game.WaitFor(() => Global.mInterClient.mMap.mMap_ID == "bqsl" && DisplayMap.mTarget != null
                && DisplayMap.mTarget.mLogicPositionX == 22 && DisplayMap.mTarget.mLogicPositionY == 22));
            Assert.Equal(22, onServer.mY);
            Assert.True(LittleMapShows(game, "比奇森林"));
            // Choosing a destination must also close the teleporter window.
            Assert.DoesNotContain("transfercontroller", game.Screen());
        }
    }

    [Fact]
    public void WalkingOntoAGateTakesThePlayerToItsOtherEnd()
    {
        using (GameSession game = new GameSession())
        {
            InterGhost onServer = EnterWorld(game, "行者");
            // Here a positive Y offset lowers logic Y. 6.7 seconds of walking brings the player
            // from 60 to about 40, and one cell of slack allows for stop timing.
            game.Player.Command("drag UI/Joystick 0 100 6.7");
            Assert.True(Standing(game, onServer));
            Assert.True(Mathf.Abs(onServer.mY - 40) <= 1);

            // Walking right for 14 seconds crosses the gate, so the map changes during this drag.
            game.Player.Command("drag UI/Joystick 100 0 14");
            Assert.True(LittleMapShows(game, "比奇森林"));
            Assert.True(Standing(game, onServer));
            Assert.Equal("bqsl", Global.mInterClient.mMap.mMap_ID);
            // The server's map table must also show the character on bqsl, landed near 20,20.
            Assert.Equal("bqsl", game.Server.State.MapOf["行者"]);
            Assert.True(Mathf.Abs(onServer.mX - 20) <= 1 && onServer.mY == 20);
        }
    }
}
