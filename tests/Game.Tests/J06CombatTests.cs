/*
 * Exercises combat in a live session: the attack button pursuing and killing the nearest monster,
 * the cooldown and no-target messages, skills placed on rotary buttons, MP running out, and a
 * player dying and reviving. Each test enters the world with a character and a second EnterWorld
 * argument, then compares client display objects, the dumped screen text and the server's ghost
 * records. Listeners added to MsgDispatch are removed in finally blocks, so a failing assert does
 * not leave them subscribed. PutSkillOnButton is the shared setup: it assigns a skill to the first
 * rotary slot and returns the click command for that slot.
 */
using System;
using System.Collections.Generic;
using AFEngine;
using InterMsg;
using UnityEngine;
using Xunit;

public class J06CombatTests
{
    /// <summary>
    /// The button is looked up on every call, so WaitFor lambdas always read the current component.
    /// </summary>
    static RotaryButton AttackButton()
    {
        return GameObject.Find("UI/Rotary/AttackButton").GetComponent<RotaryButton>();
    }

    /// <summary>
    /// The client's ghost table is keyed by the id written as a decimal string.
    /// </summary>
    static InterGhost Ghost(uint id)
    {
        return Global.mInterClient.mMap.mGhosts[id.ToString()];
    }

    [Fact]
    public void AttackButtonWalksToTheNearestMonsterHitsItAndItDies()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("法师甲", 1));
            // The test waits for the cooldown to end first, because a click during cooldown only
            // produces the cooldown message, as the next test shows.
            Assert.True(game.WaitFor(() => !AttackButton().mCDBegin));
            Assert.Equal("", game.Player.Command("click UI/Rotary/AttackButton"));

            // The click sets AttackTarget. It is cast to DisplayObjectPlayer because the test
            // reads the monster's name, HP and state.
            DisplayObjectPlayer monster = (DisplayObjectPlayer)DisplayMap.mTarget.AttackTarget;
            Assert.Equal(502, monster.mObjectType);
            // The exact screen-dump line for the monster's name label is reused later to detect
            // when the monster is removed from the scene.
            string name = "mTextName \"" + monster.mTextName.text + "\"";
            Assert.Contains(name, game.Screen("Game/otherPlayerParent"));
            // Max HP is read before the hit so the expected text can be derived. For example, a
            // max HP of 30 with the -12 hit gives "HP \"18/30\"".
            int maxHp = Ghost(monster.mParam).mMaxHp;
            Assert.True(game.WaitForScreen("Label \"-12\""));
            Assert.Contains("HP \"" + (maxHp - 12) + "/" + maxHp + "\"", game.Screen());
            Assert.Equal(maxHp - 12, monster.mCurHp);

            Assert.True(game.WaitForScreen("DieEffect(Clone)"));
            Assert.Equal(DisplayObjectPlayer.STATE_DIE, monster.mState);
            Assert.Equal(1, Ghost(monster.mParam).mDead);
            // After death the monster's name must leave the otherPlayerParent subtree within one
            // second.
            Assert.True(game.WaitFor(() => !game.Screen("Game/otherPlayerParent").Contains(name), 1));
            // monster.mParam is the id that links the display object to the server's ghost on bqc.
            InterGhost served = game.Server.State.World.ghosts["bqc"].Find(g => g.mID == monster.mParam);
            Assert.Equal(0, served.mHp);
            // The attack walked the player to within one cell of the monster in X.
            Assert.True(Math.Abs(DisplayMap.mTarget.mLogicPositionX - monster.mLogicPositionX) <= 1);
        }
    }

    [Fact]
    public void AttackingWhileCoolingDownOrTabbingWithNoMonsterInRangeGivesTheCodesMessages()
    {
        using (GameSession game = new GameSession())
        {
            List<string> alerts = new List<string>();
            Action<object> alert = text => alerts.Add((string)text);
            MsgDispatch.AddListener(MsgID.S2C_COMM_MSG, alert);
            try
            {
                Assert.True(game.EnterWorld("法师乙", 1));
                game.Player.Command("drag UI/Joystick -100 0 1");
                // The attack button is already cooling down right after entering and walking, so
                // the click below must produce the cooldown message.
                Assert.True(AttackButton().mCDBegin);
                game.Player.Command("click UI/Rotary/AttackButton");
                // The message is checked without waiting, so the click must dispatch it before the
                // command returns.
                Assert.Contains("技能冷却中", alerts);

                // TabMonster cycles through targets; none is in range after walking left, which
                // yields the no-target text.
                game.Player.Command("click UI/Rotary/AttackButton/TabMonster");
                Assert.Contains("当前没有可选目标", alerts);
            }
            finally
            {
                MsgDispatch.RemoveListener(MsgID.S2C_COMM_MSG, alert);
            }
        }
    }

    static string PutSkillOnButton(GameSession game, string skill)
    {
        const string Menu = "UI/AfWindowMgr/FullShield(Clone)/Whole/";
        game.Player.Command("click UI/GamePanel/DownController/buttons/JiNeng");
        // The skill entry appearing shows that the skills window has loaded.
        Assert.True(game.WaitForScreen("4_Item怒雷天噬"));
        game.Player.Command("click " + Menu + "AfMenuBg/items/快捷设置");
        string settings = Menu + "AfMenuContent/skillsettingpanel(Clone)/";
        // The settings panel is built after the click, so the test waits for its first page's left
        // slot to exist.
        Assert.True(game.WaitFor(() => GameObject.Find(settings + "pageParent/page(Clone)/smallPage1/left") != null));
        game.Player.Command("click " + settings + "itemGrid/" + skill);
        // The skill is selected first and the slot clicked second; the empty reply asserts that
        // the slot was found.
        Assert.Equal("", game.Player.Command("click " + settings + "pageParent/page(Clone)/smallPage1/left"));
        game.Player.Command("click " + Menu + "AfMenuBg/closeBtnSprite");
        // ButtonTrans[0] is the rotary button behind page one's left slot. The command is built
        // from its parent's name and its own, giving for example "click
        // UI/Rotary/ButtonRotary_1/left". The helper waits out its cooldown so the returned click
        // casts.
        RotaryButton button = Global.uiMsgReceive.Rotary.ButtonTrans[0];
        Assert.True(game.WaitFor(() => !button.mCDBegin));
        return "click UI/Rotary/" + button.transform.parent.name + "/" + button.name;
    }

    [Fact]
    public void FireSkillButtonFliesItsEffectAndHitsForTheSkillsDamage()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("法师丁", 1));
            // The returned click casts the skill. The effect, a -25 hit and a death must follow on
            // screen.
            game.Player.Command(PutSkillOnButton(game, "怒雷天噬"));

            Assert.True(game.WaitForScreen("AttactEffect(Clone)"));
            Assert.True(game.WaitForScreen("Label \"-25\""));
            Assert.True(game.WaitForScreen("DieEffect(Clone)"));
        }
    }

    [Fact]
    public void MagicShieldFromASkillButtonShowsItsBuffIcon()
    {
        using (GameSession game = new GameSession())
        {
            List<uint> shieldTargets = new List<uint>();
            Action<object> used = message =>
            {
                Dictionary<object, object> use = (Dictionary<object, object>)message;
                // The unboxing casts need skill_type stored as int and paramID as uint. Only uses
                // of skill type 412 are recorded, by target id.
                if ((int)use["skill_type"] == 412) shieldTargets.Add((uint)use["paramID"]);
            };
            MsgDispatch.AddListener((int)InterRecEvent.USE_SKILL, used);
            try
            {
                Assert.True(game.EnterWorld("法师丙", 1));
                game.Player.Command(PutSkillOnButton(game, "灵力护盾"));
                // The target is read after the cast, and the shield event must name this same id.
                uint aimed = DisplayMap.mTarget.AttackTarget.mParam;
                Assert.True(game.WaitFor(() => shieldTargets.Contains(aimed)));
            }
            finally
            {
                MsgDispatch.RemoveListener((int)InterRecEvent.USE_SKILL, used);
            }

            Assert.True(game.WaitForScreen("buff_0 [buff0]"));
            Assert.True(DisplayMap.mTarget.mMofadun);
            InterStatus status = (InterStatus)Global.mInterClient.mMainCharacter.mStatus[0];
            // The first status entry of the main character must have a duration of 60.
            Assert.Equal(60, status.dura);
        }
    }

    [Fact]
    public void SkillsSpendTheirMpUntilTheHotkeySaysThereIsNotEnough()
    {
        using (GameSession game = new GameSession())
        {
            List<string> alerts = new List<string>();
            Action<object> alert = text => alerts.Add((string)text);
            MsgDispatch.AddListener(MsgID.S2C_COMM_MSG, alert);
            try
            {
                Assert.True(game.EnterWorld("法师戊", 1));
                // The Alpha0 hotkey casts the skill; the first cast must show MP at 90%.
                game.Player.Command("key Alpha0");
                Assert.True(game.WaitForScreen("labelMp \"90%\""));
                // Eleven presses are made in all. If each cast costs the 10% seen after the first,
                // nine more casts reach 0% and the last press only yields the low-MP message.
                // Assert.Equal on the array then requires that message and nothing else, so no
                // press may hit cooldown.
                for (int i = 0; i < 10; i++)
                {
                    game.Player.Command("wait 1.5");
                    game.Player.Command("key Alpha0");
                }
                Assert.Equal(new[] { "您的魔法值不足。" }, alerts);
                Assert.Contains("labelMp \"0%\"", game.Screen());
                Assert.Equal(0, game.Server.State.FindCharacter("法师戊").mMp);
            }
            finally
            {
                MsgDispatch.RemoveListener(MsgID.S2C_COMM_MSG, alert);
            }
        }
    }

    [Fact]
    public void TheScarecrowStrikesBackTheHookDrinksAPotionAndThePlayerDiesAndRevives()
    {
        using (GameSession game = new GameSession())
        {
            List<string> alerts = new List<string>();
            Action<object> alert = text => alerts.Add((string)text);
            MsgDispatch.AddListener(MsgID.S2C_COMM_MSG, alert);
            try
            {
                Assert.True(game.EnterWorld("战士死", 0));
                J10NpcTaskTests.ClickObtainWay(game, "Button_0_zhuangbei", "labelLeft \"比奇森林\"", "比奇森林");
                Assert.True(game.WaitForScreen("FlyButton"));
                // Flying to bqsl puts the warrior in reach of the scarecrow, whose -40 hits kill
                // the player.
                game.Player.Command("click UI/Windows/FlyButton(Clone)");

                Assert.True(game.WaitForScreen("Label \"-40\""));
                Assert.True(game.WaitFor(() => DisplayMap.mTarget.mState == DisplayObjectPlayer.STATE_DIE));
                Assert.Contains("labelHp \"0%\"", game.Screen());
                Assert.Contains("即将自动复活", alerts);
                InterGhost scarecrow = game.Server.State.World.ghosts["bqsl"].Find(g => g.mName == "稻草人");
                // The scarecrow's HP and the potion count are recorded while the player is dead,
                // so the actions below can be shown to change nothing.
                int scarecrowHp = scarecrow.mHp;
                int potions = GameSession.Owned(10011);
                // Two attacks are tried while dead, each after waiting for the button's cooldown.
                for (int i = 0; i < 2; i++)
                {
                    Assert.True(game.WaitFor(() => !AttackButton().mCDBegin));
                    game.Player.Command("click UI/Rotary/AttackButton");
                }
                game.Player.Command("click UI/GamePanel/DownController/buttons/BeiBao");
                Assert.True(game.WaitFor(() => GameObject.Find("UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent/equip(Clone)/ItemPanel/Item4") != null));
                // J11BagTests.ItemPath gives the bag path of item 10011, the potion whose tip must
                // then show.
                game.Player.Command("click " + J11BagTests.ItemPath(10011));
                Assert.True(game.WaitForScreen("mLabel_Item_Name0 \"金创药(小)\""));
                game.Player.Command("click UI/ItemTipPanel/ButtonGrid/0_UseButton");
                game.Player.Command("wait 0.5");
                // While dead, the attacks did no damage, the potion was not consumed, HP stays at
                // 0% and the server marks the character dead.
                Assert.Equal(scarecrowHp, scarecrow.mHp);
                Assert.Equal(potions, GameSession.Owned(10011));
                Assert.Contains("labelHp \"0%\"", game.Screen());
                Assert.Equal(1, game.Server.State.FindCharacter("战士死").mDead);
                // Auto-revive must restore full HP, leave the dead state and clear the server's
                // dead flag.
                Assert.True(game.WaitForScreen("labelHp \"100%\""));
                Assert.NotEqual(DisplayObjectPlayer.STATE_DIE, DisplayMap.mTarget.mState);
                Assert.Equal(0, game.Server.State.FindCharacter("战士死").mDead);
                Assert.DoesNotContain("Exception", game.Errors.ToString());
            }
            finally
            {
                MsgDispatch.RemoveListener(MsgID.S2C_COMM_MSG, alert);
            }
        }
    }
}
