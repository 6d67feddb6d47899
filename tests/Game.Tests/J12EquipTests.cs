using System;
using System.IO;
using System.Linq;
using AFEngine;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class J12EquipTests
{
    const string Window = "UI/AfWindowMgr/FullShield(Clone)/Whole";
    const string Content = Window + "/AfMenuContent";
    readonly ITestOutputHelper mOut;
    public J12EquipTests(ITestOutputHelper output) { mOut = output; }

    void Do(GameSession game, string cmd)
    {
        mOut.WriteLine("> " + cmd + " " + game.Player.Command(cmd));
        game.Player.Command("wait 0.5");
    }

    [Fact]
    public void Scratch()
    {
        StringWriter err = new StringWriter();
        Console.SetError(err);
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("tester"));
            Do(game, "click UI/GamePanel/DownController/buttons/JueSe");
            Do(game, "click " + Window + "/AfMenuBg/items/背包");
            string bag = Content + "/equip(Clone)/ItemPanel/";
            EquipSpr w = GameObject.Find(Content + "/equip(Clone)/ItemPanel").GetComponentsInChildren<EquipSpr>().First(s => s.it.mTypeID == 20001);
            Do(game, "click " + bag + w.name);
            Do(game, "click UI/ItemTipPanel/ButtonGrid/0_EquipButton");
            EquipSpr c = GameObject.Find(Content + "/equip(Clone)/ItemPanel").GetComponentsInChildren<EquipSpr>().First(s => s.it.mTypeID == 30001);
            Do(game, "click " + bag + c.name);
            Do(game, "click UI/ItemTipPanel/ButtonGrid/0_EquipButton");
            Do(game, "click " + Window + "/AfMenuBg/items/属性");
            mOut.WriteLine(game.Screen(Content));
            Do(game, "click " + Content + "/attribute(Clone)/WeaponIcon");
            mOut.WriteLine(game.Screen("UI/ItemTipPanel"));
            Do(game, "click UI/ItemTipPanel/ButtonGrid/0_ResurrectionButton");
            mOut.WriteLine(game.Screen(Content + "/attribute(Clone)/WeaponIcon"));
            foreach (var it in Global.mInterClient.mMainCharacter.mItems.Values) { var i = (InterMsg.InterItem)it; mOut.WriteLine(i.mPosition + " " + i.mTypeID); }
        }
        mOut.WriteLine(err.ToString());
    }
}
