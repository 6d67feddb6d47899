/*
 * xUnit tests that each open a GameSession, enter the world and check rendered screen text, map
 * data and logical positions of shown objects. Shown finds a display object by its label prefix.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class J04WorldTests
{
    static DisplayPixesObject Shown(string name)
    {
        // Prefix match, so a bare name finds labels carrying a level suffix; returns null when
        // nothing matches.
        return UnityEngine.Object.FindObjectsOfType<DisplayPixesObject>().FirstOrDefault(d => d.mTextName.text.StartsWith(name));
    }

    [Fact]
    public void EnteringShowsTheMapItsNpcsMonstersThePlayerAndTheMainUi()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("张三丰"));
            // These labels appear after entry, so they are awaited before the single screen
            // snapshot below.
            Assert.True(game.WaitForScreen("mTextName \"鹿 Lv2\""));
            Assert.True(game.WaitForScreen("labelName \"张三丰\""));
            string screen = game.Screen();
            Assert.Contains("mTextName \"张三丰 Lv.1\"", screen);
            Assert.Contains("mTextName \"药店老板\"", screen);
            Assert.Contains("mTextName \"铁匠\"", screen);
            Assert.Contains("mTextName \"鸡 Lv1\"", screen);
            Assert.Contains("mTextName \"比奇森林\"", screen);
            Assert.Contains("Label_MapName \"比奇城\"", screen);
            string ui = game.Screen("UI/GamePanel/LeftTop");
            Assert.Contains("labelName \"张三丰\"", ui);
            Assert.Contains("labelLevel \"1\"", ui);
            Assert.True(game.WaitForScreen("lblJinbi \"2000\""));
            Assert.Contains("lblYuanbao \"100\"", game.Screen("UI/GamePanel/LeftTop"));
            Assert.True(game.WaitFor(() => DisplayMap.mBlockData != null));
            Assert.Equal(128, DisplayMap.mLogicWidth);
            // The map is 128 cells wide and cell (60, 60) is not blocked.
            Assert.False(DisplayMap.mBlockData[60, 60]);
        }
    }

    [Fact]
    public void AMalformedLineInTheAnimationDataStillLetsThePlayerEnter()
    {
        string source = Player.FindRoot();
        string root = Path.Combine(Path.GetTempPath(), "game-root-" + Guid.NewGuid().ToString("N"));
        // Copies the whole data tree into a throwaway root so the appended line never touches the
        // shared files.
        foreach (string file in Directory.GetFiles(Path.Combine(source, "data"), "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(root, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        File.AppendAllText(Path.Combine(root, "data", "StreamingAssets", "android", "vda", "h.vda"), "1000,0,8,2,4\r\n");
        try
        {
            // The session reads from the copied root, so it loads the altered animation file.
            using (GameSession game = new GameSession(root: root))
            {
                Assert.True(game.EnterWorld("李四"));
            }
        }
        finally
        {
            // Runs even when assertions fail, so the temporary copy is always removed.
            Directory.Delete(root, true);
        }
    }

    [Fact]
    public void ChangingMapsClearsTheOldMapsObjectsAndShowsTheNewOnes()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("张三丰"));
            Assert.True(game.WaitForScreen("mTextName \"金创药(小)\""));
            // Moves the own character to another map at cell (20, 20).
            Global.mInterClient.Fly("bqsl", 20, 20, 0, string.Empty, 0);
            Assert.True(game.WaitForScreen("mTextName \"稻草人 Lv3\""));
            Assert.True(game.WaitForScreen("Label_MapName \"比奇森林\""));
            string screen = game.Screen();
            Assert.DoesNotContain("mTextName \"药店老板\"", screen);
            Assert.DoesNotContain("mTextName \"金创药(小)\"", screen);
            // Exactly one main game object must remain after the map change.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<DisplayGameObjectMain>());
        }
    }

    [Fact]
    public void AnotherPlayersWalkMovesHimOnTheScreenAndLeavesTheNpcsWhereTheyStand()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("甲"));
            using (J17SocialTests.Peer peer = new J17SocialTests.Peer(game, "乙"))
            {
                Assert.True(game.WaitFor(() => Shown("乙") != null));
                peer.Client.Walk(0, 60, 59);
                peer.Client.Walk(0, 60, 58);
                // A skill use is interleaved with the walks; the assertions below check that the
                // object at (70, 66) stays put.
                peer.Client.UseSkill(100, 70, 66, 201);
                for (int y = 57; y >= 50; y--)
                {
                    peer.Client.Walk(0, 60, y);
                }
                DisplayPixesObject other = Shown("乙");
                // The reference is captured once and polled until it reaches (60, 50), the last
                // walk step.
                Assert.True(game.WaitFor(() => other.mLogicPositionX == 60 && other.mLogicPositionY == 50));
                Assert.Equal(new[] { 70, 66 }, new[] { Shown("鸡").mLogicPositionX, Shown("鸡").mLogicPositionY });
                Assert.Equal(new[] { 64, 56 }, new[] { Shown("铁匠").mLogicPositionX, Shown("铁匠").mLogicPositionY });
                // The own avatar must still stand at (60, 60) after the other player moves.
                Assert.Equal(new[] { 60, 60 }, new[] { DisplayMap.mTarget.mLogicPositionX, DisplayMap.mTarget.mLogicPositionY });
            }
        }
    }
}
