/*
 * Covers the character attribute page, another player's detail page opened from the ranking, the
 * combat power analysis assistant with its obtain-way lists and level lock, and the equipment
 * quick-push window. EquipFromBag needs the bag menu open; it clicks the item, presses the tip's
 * equip button, and waits until the item is worn. GatewayToken fetches a login token the same way
 * as the chat tests but does not log the client in. CheckFromRanking opens the ranking, selects a
 * player by name and opens their detail page. Some tests set the server's state directly, for
 * example a player's money or the level that unlocks the assistant.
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

public class J12EquipTests
{
    const string Window = "UI/AfWindowMgr/FullShield(Clone)/Whole";
    const string Content = Window + "/AfMenuContent";
    const string Attribute = Content + "/attribute(Clone)";
    const string Other = Content + "/otherattribute(Clone)";
    const string Assistant = Content + "/smallassistantpanel(Clone)";
    const string ObtainWay = Content + "/equipobtainwaypanel(Clone)";
    const string Tip = "UI/ItemTipPanel";

    static string GatewayToken(GameSession game, string user)
    {
        string sign = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(user + "melvero1" + game.Server.State.Settings.ServerKey))).ToLowerInvariant();
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "username", user }, { "unionid", "melvero" }, { "servernum", "1" }, { "sign", sign } });
        using (var http = new HttpClient())
        {
            return http.PostAsync("http://127.0.0.1:" + game.Server.WebPort + "/gateway/login.php", form).Result.Content.ReadAsStringAsync().Result;
        }
    }

    internal static void CheckFromRanking(GameSession game, string name)
    {
        string ranking = Content + "/ranking(Clone)";
        game.Player.Command("click UI/GamePanel/DownController/buttons/PaiHang");
        Assert.True(game.WaitFor(() => GameObject.Find(ranking) != null && GameObject.Find(ranking).GetComponentsInChildren<RankData>().Any(r => r.playerName.text == name)));
        game.Player.Command("click " + ranking + "/grid/" + GameObject.Find(ranking).GetComponentsInChildren<RankData>().First(r => r.playerName.text == name).name);
        game.Player.Command("click " + ranking + "/OperatePanel/CheckButton");
        Assert.True(game.WaitForScreen("nameLbl \"" + name + "\""));
    }

    /// <summary>
    /// Unlike the bag tests' version, this takes the first match in the item dictionary's order
    /// without sorting. It gives int.MinValue when the type is missing and a negative value when
    /// the item is worn.
    /// </summary>
    internal static int PositionOf(int typeId)
    {
        return Global.mInterClient.mMainCharacter.mItems.Values.Cast<InterItem>().Where(it => it.mTypeID == typeId).Select(it => it.mPosition).DefaultIfEmpty(int.MinValue).First();
    }

    /// <summary>
    /// Waits for the bag grid to show the item before clicking it. A menu tab switch can take a
    /// moment to build the grid.
    /// </summary>
    internal static void EquipFromBag(GameSession game, int typeId)
    {
        string bag = Content + "/equip(Clone)/ItemPanel";
        Assert.True(game.WaitFor(() => GameObject.Find(bag) != null && GameObject.Find(bag).GetComponentsInChildren<EquipSpr>().Any(s => s.it.mTypeID == typeId)));
        EquipSpr item = GameObject.Find(bag).GetComponentsInChildren<EquipSpr>().First(s => s.it.mTypeID == typeId);
        game.Player.Command("click " + bag + "/" + item.name);
        game.Player.Command("click " + Tip + "/ButtonGrid/0_EquipButton");
        Assert.True(game.WaitFor(() => PositionOf(typeId) < 0));
    }

    [Fact]
    public void AttributeShowsTheCharacterAndTheEquipmentItWearsTakesOffAndPutsOn()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("甲"));
            game.Player.Command("click UI/GamePanel/DownController/buttons/JueSe");
            Assert.True(game.WaitFor(() => GameObject.Find(Attribute) != null));
            string screen = game.Screen(Attribute);
            Assert.Contains("nameLbl \"甲\"", screen);
            Assert.Contains("Level \"1\"", screen);
            Assert.Contains("life \"120/120\"", screen);
            Assert.Contains("DC \"1-3\"", screen);
            Assert.Contains("Power \"35\"", screen);
            // While a slot is empty, its icon shows the positionName placeholder. It disappears
            // once something is worn there.
            Assert.Contains("positionName", game.Screen(Attribute + "/WeaponIcon"));

            game.Player.Command("click " + Window + "/AfMenuBg/items/背包");
            EquipFromBag(game, 20001);
            EquipFromBag(game, 30001);
            game.Player.Command("click " + Window + "/AfMenuBg/items/属性");
            Assert.True(game.WaitFor(() => GameObject.Find(Attribute) != null));
            Assert.DoesNotContain("positionName", game.Screen(Attribute + "/WeaponIcon"));
            Assert.DoesNotContain("positionName", game.Screen(Attribute + "/ClothingIcon"));
            Assert.Contains("positionName", game.Screen(Attribute + "/HatIcon"));
            // Wearing the sword and the clothing raises DC from 1-3 to 3-8 and power from 35 to
            // 65.
            Assert.Contains("DC \"3-8\"", game.Screen(Attribute));
            Assert.Contains("Power \"65\"", game.Screen(Attribute));

            game.Player.Command("click " + Attribute + "/WeaponIcon");
            Assert.True(game.WaitForScreen("mLabel_Item_Name0 \"木剑\""));
            // The tip of a worn item offers this button, which takes the item off. The sword
            // returns to a bag position, the weapon placeholder comes back, and DC drops to 1-3,
            // while the clothing stays worn.
            game.Player.Command("click " + Tip + "/ButtonGrid/0_ResurrectionButton");
            Assert.True(game.WaitFor(() => PositionOf(20001) >= 0));
            Assert.True(game.WaitFor(() => game.Screen(Attribute + "/WeaponIcon").Contains("positionName")));
            Assert.DoesNotContain("positionName", game.Screen(Attribute + "/ClothingIcon"));
            Assert.True(game.WaitForScreen("DC \"1-3\""));
            // After the sword is removed, the server's mAllce value for this character must be 45.
            Assert.Equal(45, game.Server.State.FindCharacter("甲").mAllce);
        }
    }

    [Fact]
    public void AnotherPlayersDetailsShowTheirNameLevelAndWornEquipment()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("甲"));
            // This client sends each login request without waiting for replies. The test only
            // waits on the server's state, until slot -4 holds the sword used from the bag.
            InterClient other = new InterClient();
            other.TheInit("127.0.0.1", game.Server.GamePort);
            other.Authenticate(101, GatewayToken(game, "bob"), 1999, 0);
            other.CreateCharacter("李四", 100, 200, 1, "");
            other.EnterGame("李四");
            other.BagUseItem(2, 20001, 1);
            Assert.True(game.WaitFor(() => game.Server.State.FindCharacter("李四")?.mItems.ContainsKey(-4) == true));
            // Setting the money directly on the server makes the detail page show a wealth stat
            // whose tip reads 大富翁.
            game.Server.State.FindCharacter("李四").mGameMoney = 200000;

            CheckFromRanking(game, "李四");
            string screen = game.Screen(Other);
            Assert.Contains("level \"1级\"", screen);
            Assert.Contains("job \"战士\"", screen);
            Assert.Contains("power \"55\"", screen);
            // The weapon slot shows no characterTip because it is filled. The empty clothing slot
            // still shows one.
            Assert.DoesNotContain("characterTip", game.Screen(Other + "/wuqi"));
            Assert.Contains("characterTip", game.Screen(Other + "/yifu"));

            game.Player.Command("click " + Other + "/wuqi");
            Assert.True(game.WaitForScreen("mLabel_Item_Name0 \"木剑\""));

            Assert.Contains("[yuanbao3]", game.Screen(Other + "/statBgList0"));
            game.Player.Command("click " + Other + "/statBgList0/PropertyStatItem(Clone)");
            Assert.Contains("Label \"[f29e0c]大富翁[-]\"", game.Screen(Other + "/statTip"));

            // The 元神 sub-menu switches to the other player's spirit page under the same name.
            game.Player.Command("click " + Window + "/AfSubMenu/itemsParent/元神");
            Assert.True(game.WaitFor(() => game.Screen(Content + "/otherspirit(Clone)").Contains("nameLbl \"李四\"")));

            // Closing the menu and opening the details again from the ranking must show the weapon
            // slot filled again.
            game.Player.Command("click " + Window + "/AfMenuBg/closeBtnSprite");
            CheckFromRanking(game, "李四");
            Assert.True(game.WaitFor(() => !game.Screen(Other + "/wuqi").Contains("characterTip")));
            other.DestroyTheEnd();
        }
    }

    [Fact]
    public void CombatPowerAnalysisKeepsClosedFunctionsAndLeadsToWhereEquipmentIsObtained()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("甲"));
            List<object> alerts = new List<object>();
            MsgDispatch.AddListener(MsgID.S2C_COMM_MSG, alerts.Add);
            game.Player.Command("click UI/GamePanel/LeftTop/RolePanel/SmallAssistantButton");
            Assert.True(game.WaitFor(() => GameObject.Find(Assistant) != null));
            Assert.Contains("powerLabel \"35\"", game.Screen(Assistant));
            // The medal button shows its unlock level. Clicking it at level 1 gives exactly one
            // alert and leaves the assistant open.
            Assert.Contains("Level \"Lv.30\"", game.Screen(Assistant + "/Button_1_xunzhang"));

            game.Player.Command("click " + Assistant + "/Button_1_xunzhang");
            Assert.Equal(new object[] { "勋章功能30级开启，赶快去升级吧!" }, alerts);
            Assert.NotNull(GameObject.Find(Assistant));

            game.Player.Command("click " + Assistant + "/Button_0_zhuangbei");
            Assert.True(game.WaitForScreen("labelMid \"铁匠处购买\""));
            string screen = game.Screen(ObtainWay);
            Assert.Contains("downTitle \"装备获取途径\"", screen);
            Assert.Contains("labelUp \"木剑\"", screen);
            Assert.Contains("labelUp \"裁决之杖\"", screen);
            Assert.Contains("labelLeft \"比奇森林\"", screen);

            // The quick-push window appears on its own during this test, and it is closed before
            // the assistant is opened again.
            Assert.True(game.WaitFor(() => GameObject.Find("UI/Windows/equipquickpush") != null));
            game.Player.Command("click UI/Windows/equipquickpush/CloseButton");
            game.Player.Command("click " + Window + "/AfMenuBg/closeBtnSprite");
            game.Player.Command("click UI/GamePanel/LeftTop/RolePanel/SmallAssistantButton");
            Assert.True(game.WaitFor(() => GameObject.Find(Assistant) != null));
            game.Player.Command("click " + Assistant + "/Button_6_shenqi");
            Assert.True(game.WaitForScreen("labelMid \"领取神器神甲礼包\""));
            Assert.Contains("downTitle \"神器提升途径\"", game.Screen(ObtainWay));
            // The artifact row leads to the quick-push window showing the armour.
            game.Player.Command("click " + ObtainWay + "/rowPanel/rowGrid/Row(Clone)");
            Assert.True(game.WaitFor(() => game.Screen("UI/Windows/equipquickpush").Contains("mNameLabel \"天魔神甲\"")));
            MsgDispatch.RemoveListener(MsgID.S2C_COMM_MSG, alerts.Add);
        }
    }

    [Fact]
    public void CombatPowerAnalysisStaysClosedBelowTheLevelTheWebServerGives()
    {
        using (GameSession game = new GameSession())
        {
            // Set before entering the world. The number before # is expected to become the
            // client's private SALevel, and the text after it becomes the refusal alert. GetField
            // returns null if that private field is missing, and the wait then throws.
            game.Server.State.World.openLevel = "10#战斗力分析10级开启";
            Assert.True(game.EnterWorld("甲"));
            List<object> alerts = new List<object>();
            MsgDispatch.AddListener(MsgID.S2C_COMM_MSG, alerts.Add);
            System.Reflection.FieldInfo openLevel = typeof(LeftTopController).GetField("SALevel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Assert.True(game.WaitFor(() => (int)openLevel.GetValue(LeftTopController.Instance) == 10));
            game.Player.Command("click UI/GamePanel/LeftTop/RolePanel/SmallAssistantButton");
            game.Player.Command("wait 0.5");
            Assert.Equal(new object[] { "战斗力分析10级开启" }, alerts);
            // Below that level the assistant button gives only the alert and the panel never
            // opens.
            Assert.Null(GameObject.Find(Assistant));
            MsgDispatch.RemoveListener(MsgID.S2C_COMM_MSG, alerts.Add);
        }
    }

    [Fact]
    public void EquipQuickPushOffersTheArtifactsAndGetsThemIntoTheBag()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("甲"));
            // The quick-push window opens on entry and offers both the staff and the armour.
            Assert.True(game.WaitForScreen("mNameLabel \"裁决之杖\""));
            string screen = game.Screen("UI/Windows/equipquickpush");
            Assert.Contains("mNameLabel \"天魔神甲\"", screen);

            game.Player.Command("click UI/Windows/equipquickpush/buttonGet");
            // Getting them puts both items in bag positions and closes the window.
            Assert.True(game.WaitFor(() => PositionOf(20002) >= 0 && PositionOf(30002) >= 0));
            Assert.Null(GameObject.Find("UI/Windows/equipquickpush"));
        }
    }

    [Fact]
    public void AWomanIsGivenWomensClothesAndWearsThem()
    {
        using (GameSession game = new GameSession())
        {
            // With the third argument true, the armour offered is the women's version, type 30012.
            Assert.True(game.EnterWorld("乙女", 0, true));
            Assert.True(game.WaitForScreen("mNameLabel \"天魔神甲(女)\""));
            game.Player.Command("click UI/Windows/equipquickpush/buttonGet");
            Assert.True(game.WaitFor(() => PositionOf(30012) >= 0));
            game.Player.Command("click UI/GamePanel/DownController/buttons/BeiBao");
            Assert.True(game.WaitFor(() => game.Screen(Content + "/equip(Clone)/ItemPanel").Contains("mEquipTitle")));
            // The bag must show no item marked Notavailable, so every item given to this character
            // can be worn by it.
            Assert.DoesNotContain("Notavailable", game.Screen(Content + "/equip(Clone)/ItemPanel"));
            EquipFromBag(game, 30011);
            EquipFromBag(game, 30012);
            // The men's clothing types 30001 and 30002 must be absent altogether, which PositionOf
            // reports as int.MinValue.
            Assert.Equal(int.MinValue, PositionOf(30001));
            Assert.Equal(int.MinValue, PositionOf(30002));
        }
    }
}
