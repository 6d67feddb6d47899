/*
 * Drives the settings menu through a GameSession and checks that display and performance choices
 * reach the camera, the UI scale, the audio sources and the DisplayMap flags, and that they
 * survive a new session. OpenSettings enters the world as "setter", presses the settings button
 * and waits for the display tab's slider, so every fact starts on that tab. Toggle reads a
 * SettingsToggle under the performance tab and works only once that tab has been opened.
 * Persistence is checked by copying the PlayerPrefs file into a temp folder and passing that
 * folder as the data path of a second session.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class J18SettingsTests
{
    /// <summary>
    /// Root of the settings panel in the scene hierarchy; both tab paths below are built from it,
    /// so a change in the hierarchy is made here once.
    /// </summary>
    const string Panel = "UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent/settingpanelcontroller(Clone)";
    const string Display = Panel + "/mUISettingPanel";
    const string Effects = Panel + "/mPerformanceSettingPanel";

    /// <summary>
    /// With the default null the session gets no data path; the restart check passes the folder
    /// holding the copied prefs. A failed world entry or a slider that never appears fails the
    /// calling fact here.
    /// </summary>
    static GameSession OpenSettings(string dataPath = null)
    {
        GameSession game = new GameSession(dataPath);
        Assert.True(game.EnterWorld("setter"));
        game.Player.Command("click UI/GamePanel/DownController/buttons/SheZhi");
        Assert.True(game.WaitFor(() => GameObject.Find(Display + "/GameSlider") != null));
        return game;
    }

    /// <summary>
    /// GameObject.Find returns null while the performance tab is closed, and GetComponent on that
    /// null throws, so every caller first waits for GameMusic/2_Close to exist.
    /// </summary>
    static SettingsToggle Toggle(string path)
    {
        return GameObject.Find(Effects + "/" + path).GetComponent<SettingsToggle>();
    }

    [Fact]
    public void SettingsMenuChangesCamerasHandSoundAndEffectsAndTheyOutliveARestart()
    {
        // A Guid in "N" format (32 hex digits, no dashes) gives each run its own folder; the
        // folder is created only when the prefs are copied.
        string kept = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        using (GameSession game = OpenSettings())
        {
            // The hand button starts with the left-hand label, so the single click below flips it;
            // the right-hand label and a Rotary turned to 180 degrees on y confirm the switch.
            Assert.Contains("Label \"切换左手习惯\"", game.Screen(Display));
            game.Player.Command("input " + Display + "/游戏视野 0.8");
            game.Player.Command("input " + Display + "/界面大小 0.8");
            game.Player.Command("click " + Display + "/切换左手习惯");
            game.Player.Command("wait 0.2");
            // The 0.8 slider inputs are expected to give camera size 0.6 and panel scale 1.2; the
            // second session expects the same two values, the scale then read from
            // DisplayMap.UICameraSize.
            Assert.Equal(0.6f, Camera.main.orthographicSize, 3);
            Assert.Equal(1.2f, GameObject.Find("UI/AfWindowMgr/FullShield(Clone)").transform.localScale.x, 3);
            Assert.Contains("Label \"切换右手习惯\"", game.Screen(Display));
            Assert.Equal(180f, GameObject.Find("UI/Rotary").transform.localEulerAngles.y, 1);

            game.Player.Command("click " + Panel + "/性能设置");
            Assert.True(game.WaitFor(() => GameObject.Find(Effects + "/GameMusic/2_Close") != null));
            // Buttons are clicked by label here, while the second session reads them by toggle
            // name: the music-off label is expected to leave GameMusic/2_Close on, and the
            // hide-players label PeopleNum/3_Low with mShowPlayerNum at 0.
            game.Player.Command("click " + Effects + "/GameMusic/关闭");
            game.Player.Command("click " + Effects + "/蓝色特效");
            game.Player.Command("click " + Effects + "/PeopleNum/不显示");
            Assert.False(Global.uiMsgReceive.mDengLuSound.enabled);
            Assert.False(DisplayMap.mBlueEffectFlag);
            Assert.Equal(0, DisplayMap.mShowPlayerNum);
            // With the blue effect off, its entry's screen dump no longer contains "Select".
            Assert.DoesNotContain("Select", game.Screen(Effects + "/Blue"));
            Directory.CreateDirectory(kept);
            // The copy is made inside the using block, before the first session is disposed.
            File.Copy(PlayerPrefs.FilePath, Path.Combine(kept, "PlayerPrefs.json"));
        }
        // The second session loads the copied prefs, so each value set above is expected again
        // without touching any control.
        using (GameSession game = OpenSettings(kept))
        {
            Assert.Equal(0.6f, Camera.main.orthographicSize, 3);
            Assert.Equal(1.2f, DisplayMap.UICameraSize, 3);
            Assert.Equal(180f, GameObject.Find("UI/Rotary").transform.localEulerAngles.y, 1);
            Assert.False(Global.uiMsgReceive.mDengLuSound.enabled);
            Assert.False(DisplayMap.mBlueEffectFlag);
            Assert.Equal(0, DisplayMap.mShowPlayerNum);
            Assert.Contains("Label \"切换右手习惯\"", game.Screen(Display));
            game.Player.Command("click " + Panel + "/性能设置");
            Assert.True(game.WaitFor(() => GameObject.Find(Effects + "/GameMusic/2_Close") != null));
            // After reopening the performance tab, the toggles show the stored choices rather than
            // their defaults.
            Assert.True(Toggle("GameMusic/2_Close").Get());
            Assert.True(Toggle("PeopleNum/3_Low").Get());
            Assert.DoesNotContain("Select", game.Screen(Effects + "/Blue"));
        }
    }

    [Fact]
    public void SwitchingCharacterReturnsToTheListAndSwitchingAccountSignsInAgain()
    {
        using (GameSession game = OpenSettings())
        {
            // Changing role returns to the character list, which must still list "setter" before a
            // second character is made.
            game.Player.Command("click " + Panel + "/ChangeRoleButton");
            Assert.True(game.WaitFor(() => game.Screen("UI/Login/characterpanel").Contains("CharName \"setter\"")));
            game.Player.Command("click UI/Login/characterpanel/SelectObj/mChars1");
            game.Player.Command("input UI/Login/characterpanel/CreatName other");
            game.Player.Command("key Return");
            game.Player.Command("click UI/Login/characterpanel/EnterGameButton");
            // Entry is confirmed when DisplayMap.mTarget exists and its name label starts with
            // "other".
            Assert.True(game.WaitFor(() => DisplayMap.mTarget != null && DisplayMap.mTarget.mTextName.text.StartsWith("other")));

            game.Player.Command("click UI/GamePanel/DownController/buttons/SheZhi");
            Assert.True(game.WaitFor(() => GameObject.Find(Panel + "/ChangeAccountButton") != null));
            game.Player.Command("click " + Panel + "/ChangeAccountButton");
            // Changing account goes back to the server screen, recognised by the server name;
            // signing in again must list "other".
            Assert.True(game.WaitForScreen("本地一区"));
            game.Player.Command("click UI/Login/login/mStartFunction");
            Assert.True(game.WaitFor(() => game.Screen("UI/Login/characterpanel").Contains("CharName \"other\"")));
            game.Player.Command("click UI/Login/characterpanel/EnterGameButton");
            Assert.True(game.WaitFor(() => DisplayMap.mTarget != null && GameObject.Find("UI/Login/characterpanel") == null));
        }
    }

    [Fact]
    public void MusicTogglesAreExclusivePairsAndBothOffSilenceEverything()
    {
        using (GameSession game = OpenSettings())
        {
            // mBgList1 opens the performance tab as "性能设置" does; incidental music starts switched
            // on.
            game.Player.Command("click " + Panel + "/mBgList1");
            Assert.True(game.WaitFor(() => GameObject.Find(Effects + "/GameMusic/2_Close") != null));
            Assert.True(Toggle("IncidentalMusic/1_Open").Get());

            // Turning only the incidental music off disables IncidentalMusic[0] but leaves the
            // listener volume at 1.
            game.Player.Command("click " + Effects + "/IncidentalMusic/2_Close");
            Assert.False(Toggle("IncidentalMusic/1_Open").Get());
            Assert.False(Global.uiMsgReceive.IncidentalMusic[0].enabled);
            Assert.Equal(1f, AudioListener.volume);

            // With incidental music already off, closing game music as well sets isAllMusicOff to
            // 1 and mutes the AudioListener.
            game.Player.Command("click " + Effects + "/GameMusic/2_Close");
            Assert.Equal(1, PlayerPrefs.GetInt("isAllMusicOff"));
            Assert.Equal(0f, AudioListener.volume);

            // A second click on the same close button leaves everything muted; the open button
            // undoes it all, restores the login sound and clears 2_Close, so each open/close pair
            // is exclusive.
            game.Player.Command("click " + Effects + "/GameMusic/2_Close");
            Assert.Equal(0f, AudioListener.volume);
            game.Player.Command("click " + Effects + "/GameMusic/1_Open");
            Assert.Equal(0, PlayerPrefs.GetInt("isAllMusicOff"));
            Assert.Equal(1f, AudioListener.volume);
            Assert.True(Global.uiMsgReceive.mDengLuSound.enabled);
            Assert.False(Toggle("GameMusic/2_Close").Get());
        }
    }

    [Fact]
    public void RestoreDefaultsResetsTheShownTabOnly()
    {
        using (GameSession game = OpenSettings())
        {
            // The starting camera size is kept to check the display tab's reset later.
            float gameCamera = Camera.main.orthographicSize;
            game.Player.Command("input " + Display + "/GameSlider 1");
            // Slider value 1 gives camera size 0.7.
            Assert.Equal(0.7f, Camera.main.orthographicSize, 3);

            game.Player.Command("click " + Panel + "/mBgList1");
            Assert.True(game.WaitFor(() => GameObject.Find(Effects + "/GameMusic/2_Close") != null));
            game.Player.Command("click " + Effects + "/Red");
            game.Player.Command("click " + Effects + "/Performance/1_High");
            // Choosing high performance stores Performance_flag 0 and sets mLevelFlag.
            Assert.Equal(0, PlayerPrefs.GetInt("Performance_flag"));
            Assert.True(DisplayMap.mLevelFlag);

            // Restoring defaults on the performance tab brings back the red effect, low
            // performance (flag 1, 2_Low on) and mLevelFlag off, while the camera keeps the 0.7
            // set on the other tab.
            game.Player.Command("click " + Panel + "/ComebackButton");
            Assert.True(DisplayMap.mRedEffectFlag);
            Assert.False(DisplayMap.mLevelFlag);
            Assert.Equal(1, PlayerPrefs.GetInt("Performance_flag"));
            Assert.True(Toggle("Performance/2_Low").Get());
            Assert.Contains("Select", game.Screen(Effects + "/Red"));
            Assert.Equal(0.7f, Camera.main.orthographicSize, 3);

            // Restoring from the display tab (mBgList0) puts the camera back to its starting size
            // and UICameraSize to 1.1.
            game.Player.Command("click " + Panel + "/mBgList0");
            game.Player.Command("click " + Panel + "/ComebackButton");
            game.Player.Command("wait 0.2");
            Assert.Equal(gameCamera, Camera.main.orthographicSize, 3);
            Assert.Equal(1.1f, DisplayMap.UICameraSize, 3);
        }
    }
}
