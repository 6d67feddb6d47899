/*
 * Starts a game server and boots a Player against its web port, with a fresh temporary data
 * directory and Console.Error captured in a buffer. The helpers drive the UI through Player
 * commands and poll conditions while ticking Host with simulated frame time. EnterWorld chains
 * these waits through login, character creation and map load. Dispose undoes the setup in reverse:
 * it ends the client, stops the server, resets Host, restores stderr, replays captured errors and
 * deletes the data directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using InterMsg;
using UnityEngine;

public class GameSession : IDisposable
{
    public readonly GameServer.Server Server = GameServer.Server.Start(0, 0);
    public readonly Player Player;
    public readonly StringWriter Errors = new StringWriter();
    /// <summary>
    /// Kept so Dispose can restore the original stderr after the constructor redirects it.
    /// </summary>
    readonly TextWriter mError = Console.Error;

    public GameSession(string dataPath = null, string root = null)
    {
        Player = new Player(root ?? Player.FindRoot());
        Host.Reset();
        // The synchronized wrapper serializes writes to the buffer across threads.
        Console.SetError(TextWriter.Synchronized(Errors));
        // A fresh unique directory unless one is passed; Dispose deletes it recursively either
        // way, including a caller-supplied path.
        Player.DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Player.Boot(Server.WebPort);
    }

    public static int Carried(int typeId)
    {
        return Owned(typeId, true);
    }

    public static int Owned(int typeId, bool inBagOnly = false)
    {
        // Sums stack counts (mZipNum) of matching items, so two stacks of 5 give 10; inBagOnly
        // drops items with negative mPosition; no match gives 0.
        return Global.mInterClient.mMainCharacter.mItems.Values.Cast<InterItem>().Where(i => i.mTypeID == typeId && (!inBagOnly || i.mPosition >= 0)).Sum(i => i.mZipNum);
    }

    public string Screen(string path = null)
    {
        return Player.Show(path);
    }

    public bool WaitFor(Func<bool> done, float seconds = 20f)
    {
        // Budget counts simulated frames, not wall time: with a FrameTime of 0.05, 20 seconds
        // means 400 ticks.
        for (float t = 0; t < seconds; t += Player.FrameTime)
        {
            if (done()) return true;
            Host.Tick(Player.FrameTime);
            Thread.Sleep(10);
        }
        // A final check lets a condition that turned true on the last tick still pass.
        return done();
    }

    public bool WaitForScreen(string text, float seconds = 20f)
    {
        return WaitFor(() => Screen().Contains(text), seconds);
    }

    public bool EnterWorld(string name, int job = -1, bool female = false)
    {
        if (!WaitForScreen("本地一区")) return false;
        Player.Command("click UI/Login/login/mStartFunction");
        // The name field only exists once the character panel has loaded, so typing before this
        // would fail.
        if (!WaitFor(() => GameObject.Find("UI/Login/characterpanel/CreatName") != null)) return false;
        if (job >= 0) Player.Command("click UI/Login/characterpanel/ShowJobButton" + job);
        Player.Command("click UI/Login/characterpanel/" + (female ? "SexNv" : "SexNan"));
        Player.Command("input UI/Login/characterpanel/CreatName " + name);
        Player.Command("key Return");
        Player.Command("click UI/Login/characterpanel/EnterGameButton");
        // Entry needs the own avatar named with this prefix and ground init state 2; a chosen job
        // additionally waits for the rotary button check.
        return WaitFor(() => DisplayMap.mTarget != null && DisplayMap.mTarget.mTextName.text.StartsWith(name) && DisplayMap.mGround.initflag == 2)
            && (job < 0 || WaitFor(() => Global.uiMsgReceive.Rotary.ButtonTrans[8].ButtonID == 100));
    }

    public void Dispose()
    {
        // The client is torn down before the server stops; Host is reset only after both.
        if (Global.mInterClient != null) Global.mInterClient.DestroyTheEnd();
        Server.Stop();
        Host.Reset();
        Console.SetError(mError);
        // Replays everything captured during the session to the real stderr.
        mError.Write(Errors);
        Directory.Delete(Player.DataPath, true);
    }
}
