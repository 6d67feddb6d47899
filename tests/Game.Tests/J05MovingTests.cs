using System;
using System.Collections.Generic;
using AFEngine;
using InterMsg;
using UnityEngine;
using Xunit;

public class J05MovingTests
{
    const int Alert = 32834;

    static InterGhost EnterWorld(GameSession game, string name)
    {
        Assert.True(game.EnterWorld(name));
        Assert.True(game.WaitFor(() => DisplayMap.mBlockData != null));
        return game.Server.State.FindCharacter(name);
    }

    static bool Standing(GameSession game, InterGhost onServer)
    {
        DisplayGameObjectMain me = DisplayMap.mTarget;
        return game.WaitFor(() => me.mState == GameConst.StateStop && !me.mShowAutoFind
            && onServer.mX == me.mLogicPositionX && onServer.mY == me.mLogicPositionY, 15f);
    }

    static bool LittleMapShows(GameSession game, string mapName)
    {
        UILabel label = GameObject.Find("UI/littleMap/Label_MapName").GetComponent<UILabel>();
        return game.WaitFor(() => label.text == mapName);
    }

    static Action<object> Alerts(List<string> alerts)
    {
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
            Assert.Equal("", game.Player.Command("drag UI/Joystick 0 -100 1"));

            Assert.True(Standing(game, onServer));
            Assert.True(DisplayMap.mTarget.mLogicPositionY > 60);
            Assert.Equal(60, DisplayMap.mTarget.mLogicPositionX);
            Assert.Equal((int)Direction.DOWN, onServer.mDir);
            int stopped = DisplayMap.mTarget.mLogicPositionY;
            game.Player.Command("wait 0.5");
            Assert.Equal(stopped, DisplayMap.mTarget.mLogicPositionY);
            Assert.Equal(DisplayMap.mTarget.transform.position.x, self.transform.position.x, 2);
            Assert.Equal(DisplayMap.mTarget.transform.position.y, self.transform.position.y, 2);
        }
    }

    [Fact]
    public void APositionLinkWalksTheAStarPathRoundTheWall()
    {
        using (GameSession game = new GameSession())
        {
            InterGhost onServer = EnterWorld(game, "行者");
            XmlDataParse.mInstance.ParseLinkText("event:local_GPS_bqc_66_60");
            Assert.True(game.WaitFor(() => DisplayMap.mTarget.mAStarArray.Count > 0));
            List<Vector2> path = new List<Vector2>(DisplayMap.mTarget.mAStarArray);

            Assert.Equal(new Vector2(60, 60), path[0]);
            Assert.Equal(new Vector2(66, 60), path[path.Count - 1]);
            Assert.DoesNotContain(path, cell => DisplayMap.mBlockData[(int)cell.x, (int)cell.y]);
            Assert.True(path.Count > 7);
            Assert.True(Standing(game, onServer));
            Assert.True(Mathf.Abs(66 - onServer.mX) <= 1 && Mathf.Abs(60 - onServer.mY) <= 1);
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

            XmlDataParse.mInstance.ParseLinkText("event:local_GPS_bqc_85_85");
            XmlDataParse.mInstance.ParseLinkText("event:local_GPS_mmsl_10_10");
            game.Player.Command("wait 0.5");
            MsgDispatch.RemoveListener(Alert, listener);

            Assert.Contains(Global.FindRoadTips3, alerts);
            Assert.Contains(Global.FindRoadTips2, alerts);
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

            XmlDataParse.mInstance.ParseLinkText("event:local_goto_bqc_80_60_x");
            Assert.True(game.WaitForScreen("mFlyShoeNum \"x5\""));
            game.Player.Command("wait 0.2");
            game.Player.Command("click UI/Windows/FlyButton(Clone)");
            MsgDispatch.RemoveListener(Alert, listener);
            Assert.Contains("路程太短没必要使用飞鞋!", alerts);
            Assert.DoesNotContain("FlyButton", game.Screen());

            XmlDataParse.mInstance.ParseLinkText("event:local_GPS_bqsl_30_25");
            Assert.True(game.WaitForScreen("FlyButton"));
            game.Player.Command("click UI/Windows/FlyButton(Clone)");
            Assert.True(game.WaitFor(() => Global.mInterClient.mMap.mMap_ID == "bqsl" && DisplayMap.mTarget != null
                && DisplayMap.mTarget.mLogicPositionX == 30 && DisplayMap.mTarget.mLogicPositionY == 25));
            Assert.Equal(30, onServer.mX);
            Assert.True(LittleMapShows(game, "比奇森林"));
            Assert.Equal(4, ((InterItem)Global.mInterClient.mMainCharacter.mItems[4]).mZipNum);
            Assert.DoesNotContain("Exception", game.Errors.ToString());
        }
    }

    [Fact]
    public void TheTeleportersWindowMovesThePlayerToTheChosenMap()
    {
        using (GameSession game = new GameSession())
        {
            InterGhost onServer = EnterWorld(game, "行者");
            XmlDataParse.mInstance.ParseLinkText("event:local_goto_bqc_58_63_传送员");
            Assert.True(game.WaitForScreen("2_bqsl"));
            Assert.Contains("titleLbl \"传送\"", game.Screen());
            game.Player.Command("wait 0.1");

            game.Player.Command("click UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent/transfercontroller(Clone)/1_Town/2_bqsl");

            Assert.True(game.WaitFor(() => Global.mInterClient.mMap.mMap_ID == "bqsl" && DisplayMap.mTarget != null
                && DisplayMap.mTarget.mLogicPositionX == 22 && DisplayMap.mTarget.mLogicPositionY == 22));
            Assert.Equal(22, onServer.mY);
            Assert.True(LittleMapShows(game, "比奇森林"));
            Assert.DoesNotContain("transfercontroller", game.Screen());
        }
    }
}
