/*
 * Checks the skills window and the shortcut wheel. The list shows learned and locked skills,
 * selecting a skill shows its tips, and a skill assigned in the shortcut settings lands on a
 * rotary button that casts it once its cooldown ends. Heard wraps a MsgDispatch subscription in
 * IDisposable so using blocks unsubscribe it, turning each payload into a string with a supplied
 * function. UsedSkill renders skill-use payloads as "caster:skill", so a test can pick out its own
 * character's casts.
 */
using System;
using System.Collections.Generic;
using AFEngine;
using UnityEngine;
using Xunit;

public class J07SkillsTests
{
    const string Menu = "UI/AfWindowMgr/FullShield(Clone)/Whole/";

    /// <summary>
    /// The listener is added in the constructor and removed in Dispose. The using blocks dispose in
    /// reverse order: the listeners go first, then the game session.
    /// </summary>
    sealed class Heard : IDisposable
    {
        public readonly List<string> Items = new List<string>();
        readonly int mId;
        readonly Action<object> mListener;

        public Heard(int id, Func<object, string> text)
        {
            mId = id;
            mListener = param => Items.Add(text(param));
            MsgDispatch.AddListener(id, mListener);
        }

        public void Dispose()
        {
            MsgDispatch.RemoveListener(mId, mListener);
        }
    }

    /// <summary>
    /// The values are concatenated through ToString; for example srcid 7 and skill_type 405 give
    /// "7:405".
    /// </summary>
    static string UsedSkill(object param)
    {
        Dictionary<object, object> use = (Dictionary<object, object>)param;
        return use["srcid"] + ":" + use["skill_type"];
    }

    [Fact]
    public void SkillsWindowListsTheSkillsAndAShortcutSetInTheSettingsUsesTheSkill()
    {
        using (GameSession game = new GameSession())
        using (Heard used = new Heard(12882, UsedSkill))
        using (Heard alerts = new Heard(MsgID.S2C_COMM_MSG, text => (string)text))
        {
            Assert.True(game.EnterWorld("法师技", 1));
            // The id with a colon is completed with the skill id to match the exact string that
            // UsedSkill produces for the player's own cast.
            string me = Global.mInterClient.mMainCharacter.mID + ":";

            Assert.Equal("", game.Player.Command("click UI/GamePanel/DownController/buttons/JiNeng"));
            Assert.True(game.WaitForScreen("4_Item怒雷天噬"));
            string list = game.Screen(Menu + "AfMenuContent/skill(Clone)/itemGrid");
            // Carriage returns are stripped so the "\n" in the expected text matches any line
            // ending. The four-space indent marks the labels as children of the item.
            Assert.Contains("4_Item怒雷天噬\n    labelName \"怒雷天噬\"\n    labelLevel \"[ddc69c]Lv.[-][ff9d08]1[-]\"", list.Replace("\r", ""));
            Assert.Contains("labelName \"小炎球术\"\n    labelLevel \"[ff0000]3级可学习[-]\"", list.Replace("\r", ""));

            // The test waits until no selection highlight is left on the item before clicking it.
            Assert.True(game.WaitFor(() => !game.Screen(Menu + "AfMenuContent/skill(Clone)/itemGrid/4_Item怒雷天噬").Contains("selectLight")));
            Assert.Equal("", game.Player.Command("click " + Menu + "AfMenuContent/skill(Clone)/itemGrid/4_Item怒雷天噬"));
            Assert.True(game.WaitForScreen("mCurSkillTips \"发出火球攻击目标\""));
            Assert.Contains("mCurSkillState \"1\"", game.Screen(Menu + "AfMenuContent"));

            Assert.Equal("", game.Player.Command("click " + Menu + "AfMenuBg/items/快捷设置"));
            string settings = Menu + "AfMenuContent/skillsettingpanel(Clone)/";
            Assert.True(game.WaitFor(() => GameObject.Find(settings + "pageParent/page(Clone)/smallPage1/left") != null));
            Assert.Equal("", game.Player.Command("click " + settings + "itemGrid/怒雷天噬"));
            Assert.Equal("", game.Player.Command("click " + settings + "pageParent/page(Clone)/smallPage1/left"));
            RotaryButton shortcut = Global.uiMsgReceive.Rotary.ButtonTrans[0];
            Assert.Equal(405, shortcut.ButtonID);
            // The stored shortcut string must begin with the skill id assigned to the slot.
            Assert.StartsWith("405;32807;", RotaryContrillers.RotaryDetailString);

            string path = "UI/Rotary/ButtonRotary_1/left";
            // Clicking while the window is still open and the slot is cooling down must give the
            // cooldown message and no cast.
            game.Player.Command("click " + path);
            Assert.Contains("技能冷却中", alerts.Items);
            Assert.DoesNotContain(me + "405", used.Items);

            Assert.Equal("", game.Player.Command("click " + Menu + "AfMenuBg/closeBtnSprite"));
            // The cast is only expected after the window is closed and the cooldown has ended, and
            // it must be seen within 5 seconds.
            Assert.True(game.WaitFor(() => !shortcut.mCDBegin));
            Assert.Equal("", game.Player.Command("click " + path));
            Assert.True(game.WaitFor(() => used.Items.Contains(me + "405"), 5));
        }
    }

    [Fact]
    public void SecondShortcutPageIsSetAndUsedAfterASwipe()
    {
        using (GameSession game = new GameSession())
        using (Heard used = new Heard(12882, UsedSkill))
        {
            Assert.True(game.EnterWorld("法师页", 1));
            game.Player.Command("click UI/GamePanel/DownController/buttons/JiNeng");
            Assert.True(game.WaitForScreen("4_Item怒雷天噬"));
            Assert.Equal("", game.Player.Command("click " + Menu + "AfMenuBg/items/快捷设置"));
            string page = Menu + "AfMenuContent/skillsettingpanel(Clone)/pageParent/page(Clone)/";
            Assert.True(game.WaitFor(() => GameObject.Find(page + "Slider") != null));
            // Dragging the page slider moves the settings to page 2, as the page label then shows.
            Assert.Equal("", game.Player.Command("drag " + page + "Slider -60 -60 0.2"));
            Assert.True(game.WaitForScreen("labelPage \"2\""));
            game.Player.Command("click " + Menu + "AfMenuContent/skillsettingpanel(Clone)/itemGrid/怒雷天噬");
            Assert.Equal("", game.Player.Command("click " + page + "smallPage2/left"));
            // Page two's left slot maps to ButtonTrans[4], unlike page one's ButtonTrans[0].
            Assert.Equal(405, Global.uiMsgReceive.Rotary.ButtonTrans[4].ButtonID);

            game.Player.Command("click " + Menu + "AfMenuBg/closeBtnSprite");
            // The second rotary group does not exist until the wheel is swiped, so the click
            // replies "no object" with the path.
            Assert.Equal("no object UI/Rotary/ButtonRotary_2/left", game.Player.Command("click UI/Rotary/ButtonRotary_2/left"));
            Assert.Equal("", game.Player.Command("drag UI/Rotary/Slider -150 -150 0.2"));
            // The test waits both for the group to appear and for the slot's cooldown to end
            // before clicking.
            Assert.True(game.WaitFor(() => GameObject.Find("UI/Rotary/ButtonRotary_2/left") != null && !Global.uiMsgReceive.Rotary.ButtonTrans[4].mCDBegin));
            Assert.Equal("", game.Player.Command("click UI/Rotary/ButtonRotary_2/left"));
            Assert.True(game.WaitFor(() => used.Items.Contains(Global.mInterClient.mMainCharacter.mID + ":405"), 5));
        }
    }
}
