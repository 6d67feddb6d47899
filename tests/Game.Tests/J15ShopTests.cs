/*
 * Covers the buying and selling paths: the portable shop reached from the bag, an NPC shop reached
 * through dialogue, the mall opened with the M key, and a VIP flow that ties the mall, recharge
 * and a player trade together. Tests drive the UI through click commands and direct UICamera
 * clicks. They wait on the rendered screen text, then check the client character's money and,
 * through Carried, the bag. Listeners on S2C_COMM_MSG collect the server's alert text, so tests
 * can assert on refusals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AFEngine;
using InterMsg;
using UnityEngine;
using Xunit;
using static GameSession;

public class J15ShopTests
{
    const string Window = "UI/AfWindowMgr/FullShield(Clone)/Whole";
    const string Content = Window + "/AfMenuContent";
    const string Shop = Content + "/portableshop(Clone)";
    const string Mall = Content + "/mall(Clone)";

    /// <summary>
    /// Reads the client's main character, which only reflects an update once the client has it.
    /// Tests therefore wait on the screen before reading money from here.
    /// </summary>
    static InterGhost Me()
    {
        return Global.mInterClient.mMainCharacter;
    }

    /// <summary>
    /// Clicks the object that button picks from the first component of type T under the path for
    /// which which returns true. First throws if nothing matches, and a null from GameObject.Find
    /// throws on the component lookup.
    /// </summary>
    static void Click<T>(string under, Func<T, bool> which, Func<T, GameObject> button) where T : Component
    {
        UICamera.Click(button(GameObject.Find(under).GetComponentsInChildren<T>().First(which)));
    }

    [Fact]
    public void PortableShopFromTheBagSellsTheCheckedItemsAndBuysItsGoods()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("行商"));
            game.Player.Command("click UI/GamePanel/DownController/buttons/BeiBao");
            Assert.True(game.WaitFor(() => GameObject.Find(Content + "/equip(Clone)/PortableButton") != null));
            game.Player.Command("click " + Content + "/equip(Clone)/PortableButton");
            Assert.True(game.WaitFor(() => GameObject.Find(Shop + "/mSellPanel/ItemPanel/Item4") != null));
            Assert.Null(GameObject.Find(Shop + "/mLoadingPanel"));
            Assert.Contains("titleLbl \"随身商店\"", game.Screen(Window));

            // Checking both stacks shows their combined sell value of 30 before selling. The
            // one-key sell then brings gold to 2030 and removes both types from the bag.
            Click<EquipSpr>(Shop + "/mSellPanel/ItemPanel", s => s.it.mTypeID == 10011, s => s.gameObject);
            Click<EquipSpr>(Shop + "/mSellPanel/ItemPanel", s => s.it.mTypeID == 10012, s => s.gameObject);
            Assert.Contains("SellLabel \"30\"", game.Screen(Shop + "/mSellPanel"));
            game.Player.Command("click " + Shop + "/OneKeySellButton");
            Assert.True(game.WaitForScreen("mGameMoney \"2030\""));
            // Item3 vanishing shows that the sell list was rebuilt without the sold entries.
            Assert.True(game.WaitFor(() => GameObject.Find(Shop + "/mSellPanel/ItemPanel/Item3") == null));
            Assert.Equal(0, Carried(10011));
            Assert.Equal(0, Carried(10012));
            Assert.Equal(1, Carried(20001));

            game.Player.Command("click " + Shop + "/mBuyPanelButton");
            Assert.True(game.WaitForScreen("mItemName \"木剑\""));
            string goods = game.Screen(Shop + "/mBuyPanel");
            Assert.Contains("mItemName \"金创药(小)\"", goods);
            Assert.Contains("mItemPrice \"10\"", goods);
            Assert.Contains("mItemPrice \"5\"", goods);
            Assert.Null(GameObject.Find(Shop + "/mSellPanel"));

            // Add raises the quantity from 1 to 2, so the total is 2 x 10 = 20. Buying takes gold
            // from 2030 to 2010 and leaves two 10011 in the bag.
            Click<PortableShopBuyItem>(Shop + "/mBuyPanel", b => b.mItemName.text == "金创药(小)", b => b.transform.Find("BuyButton").gameObject);
            game.Player.Command("click " + Shop + "/mBuyNumPanel/AddButton");
            string number = game.Screen(Shop + "/mBuyNumPanel");
            Assert.Contains("Name \"金创药(小)\"", number);
            Assert.Contains("Num \"2\"", number);
            Assert.Contains("Total \"20\"", number);
            game.Player.Command("click " + Shop + "/mBuyNumPanel/BuyButton");
            Assert.True(game.WaitForScreen("mGameMoney \"2010\""));
            Assert.True(game.WaitFor(() => Carried(10011) == 2));
            Assert.Null(GameObject.Find(Shop + "/mBuyNumPanel"));
        }
    }

    [Fact]
    public void NpcShopOpensUnderTheNpcsNameAndRefusesWhatTheGoldCannotPay()
    {
        using (GameSession game = new GameSession())
        {
            List<string> alerts = new List<string>();
            Action<object> alert = text => alerts.Add((string)text);
            // The listener is removed in finally, so it does not outlive this session even when an
            // assertion fails.
            MsgDispatch.AddListener(MsgID.S2C_COMM_MSG, alert);
            try
            {
                Assert.True(game.EnterWorld("买药"));
                J10NpcTaskTests.FinishFirstTask(game);
                game.Player.Command("click UI/_dialogController/ListLabel 购买药品");
                Assert.True(game.WaitFor(() => GameObject.Find(Mall + "/NpcShopUI/NpcList/Item3") != null));
                // The second argument prints the window dump if the title check fails.
                Assert.True(game.Screen(Window).Contains("titleLbl \"药店老板\""), game.Screen(Window));
                string goods = game.Screen(Mall + "/NpcShopUI/NpcList");
                Assert.Contains("mNameLabel \"万年雪霜\"", goods);
                Assert.Contains("mSpriceLabel \"3000\"", goods);
                Assert.Null(GameObject.Find(Mall + "/MallUI"));

                // Item3 costs 3000, more than the gold on hand. Confirming raises the alert and
                // closes the buy panel without a purchase.
                game.Player.Command("click " + Mall + "/NpcShopUI/NpcList/Item3/BuyButton");
                Assert.Contains("Name \"万年雪霜\"", game.Screen(Mall + "/BuyPanel"));
                game.Player.Command("click " + Mall + "/BuyPanel/SureButton");
                Assert.Contains("金币不足，购买失败！", alerts);
                Assert.Null(GameObject.Find(Mall + "/BuyPanel"));

                // Plus makes the count 2 with a total of 120, gold lands at 1880, and the check on
                // 10057 confirms that only the chosen good was bought.
                game.Player.Command("click " + Mall + "/NpcShopUI/NpcList/Item2/BuyButton");
                game.Player.Command("click " + Mall + "/BuyPanel/PlusButton");
                Assert.Contains("Total \"120\"", game.Screen(Mall + "/BuyPanel"));
                game.Player.Command("click " + Mall + "/BuyPanel/SureButton");
                Assert.True(game.WaitForScreen("JinBi \"1880\""));
                Assert.True(game.WaitFor(() => Carried(10042) == 2));
                Assert.Equal(0, Carried(10057));
            }
            finally
            {
                MsgDispatch.RemoveListener(MsgID.S2C_COMM_MSG, alert);
            }
        }
    }

    [Fact]
    public void MallKeyListsTheVcoinShopAndPaysInVcoin()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("逛街"));
            game.Player.Command("key M");
            Assert.True(game.WaitFor(() => GameObject.Find(Mall + "/MallUI/MallList/Grid/Item2") != null));
            Assert.Contains("titleLbl \"商城\"", game.Screen(Window));
            string sword = game.Screen(Mall + "/MallUI/MallList/Grid/Item2");
            Assert.Contains("mNameLabel \"木剑\"", sword);
            Assert.Contains("mSpriceLabel \"5\"", sword);
            Assert.Contains("mPriceTypeSP [yuanbao]", sword);

            // Plus makes the count 2. After the buy the YuanBao display reads 90 while gold stays
            // at 2000, and the bag holds three 20001.
            game.Player.Command("click " + Mall + "/MallUI/MallList/Grid/Item2/BuyButton");
            game.Player.Command("click " + Mall + "/BuyPanel/PlusButton");
            game.Player.Command("click " + Mall + "/BuyPanel/SureButton");
            Assert.True(game.WaitForScreen("YuanBao \"90\""));
            Assert.True(game.WaitFor(() => Carried(20001) == 3));
            Assert.Equal(2000, Me().mGameMoney);

            // Switching tab replaces the list, so the sword from the first tab is gone.
            game.Player.Command("click " + Mall + "/MallUI/QiangHua");
            Assert.True(game.WaitFor(() => game.Screen(Mall + "/MallUI/MallList").Contains("mNameLabel \"一级强化石\"")));
            Assert.DoesNotContain("木剑", game.Screen(Mall + "/MallUI/MallList"));

            // Goods on the BangDing tab are paid from the BangYuan balance. One buy moves it from
            // 20 to 15, while mVCoin stays at 90.
            Assert.Contains("BangYuan \"20\"", game.Screen(Mall + "/Coins"));
            game.Player.Command("click " + Mall + "/MallUI/BangDing");
            Assert.True(game.WaitFor(() => game.Screen(Mall + "/MallUI/MallList/Grid/Item22").Contains("mNameLabel \"金创药(中)\"")));
            game.Player.Command("click " + Mall + "/MallUI/MallList/Grid/Item22/BuyButton");
            game.Player.Command("click " + Mall + "/BuyPanel/SureButton");
            Assert.True(game.WaitForScreen("BangYuan \"15\""));
            Assert.True(game.WaitFor(() => Carried(10045) == 1));
            Assert.Equal(90, Me().mVCoin);
        }
    }

    [Fact]
    public void VipStateComesFromTheServerTheMallRefusesItWithoutVcoinARechargeGivesNoneAndVcoinTradedByAPlayerBuysItTheGoodAndARenewal()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("贵宾"));
            // The VIP alert and the vip_h_me button sprite appear before anything is clicked.
            Assert.True(game.WaitFor(() => GameObject.Find("UI/Windows/vipalertpanel") != null));
            Assert.True(game.WaitForScreen("VipButtonBg [vip_h_me]"));

            // Face 21 in the chat face panel opens a buy-VIP prompt. The prompt's button replaces
            // it with the VIP page, which is closed before the mall opens.
            game.Player.Command("click UI/_ChatMessage/ChatButton");
            game.Player.Command("click " + Content + "/chat(Clone)/FaceButton");
            game.Player.Command("click " + Content + "/chat(Clone)/mFacePanel/21");
            Assert.True(game.WaitForScreen("Label \"立即购买\""));
            game.Player.Command("click UI/Windows/BuyVIP(Clone)/Button");
            Assert.True(game.WaitFor(() => GameObject.Find(Content + "/vip(Clone)/Page1") != null));
            Assert.Contains("titleLbl \"VIP福利\"", game.Screen(Window));
            Assert.Null(GameObject.Find("UI/Windows/BuyVIP(Clone)"));
            game.Player.Command("click " + Window + "/AfMenuBg/closeBtnSprite");

            List<string> alerts = new List<string>();
            MsgDispatch.AddListener(MsgID.S2C_COMM_MSG, p => alerts.Add((string)p));
            string vipGood = Mall + "/MallUI/MallList/Grid/Item13";
            game.Player.Command("key M");
            Assert.True(game.WaitFor(() => GameObject.Find(Mall + "/MallUI/MallList/Grid/Item2") != null));
            game.Player.Command("click " + Mall + "/MallUI/MiaoYao");
            Assert.True(game.WaitFor(() => game.Screen(vipGood).Contains("mNameLabel \"强效太阳水\"")));
            // This good shows only VipBuyButton. Confirming it without enough vcoin gives the
            // alert and opens the recharge page.
            Assert.Null(GameObject.Find(vipGood + "/BuyButton"));
            game.Player.Command("click " + vipGood + "/VipBuyButton");
            Assert.Contains("购买VIP", game.Screen("UI/ConfirmWindow"));
            game.Player.Command("click UI/ConfirmWindow/mContent/OKButton");
            Assert.True(game.WaitFor(() => alerts.Contains("元宝不足，请前往充值")));
            Assert.True(game.WaitFor(() => game.Screen(Window + "/AfMenuBg").Contains("titleLbl \"充值\"")));
            Assert.True(game.WaitForScreen("mMoneyLabel \"￥30.00\""));
            Assert.Contains("mYuanBaoLabel \"300\"", game.Screen(Content + "/chongzhi(Clone)/RightPanel/CZPrefab1"));
            game.Player.Command("wait 0.2");
            // Clicking the 300 tier sets the charge values read back through AFSDK. After a
            // one-second wait vcoin is still 100, so the recharge credits nothing here, and JiaZai
            // is not shown.
            game.Player.Command("click " + Content + "/chongzhi(Clone)/RightPanel/CZPrefab1");
            Assert.True(game.WaitFor(() => AFSDK.GetValue("Game_Charge_Cpid").Length > 0));
            Assert.Equal("300", AFSDK.GetValue("Game_Charge_CoinNum"));
            game.Player.Command("wait 1");
            Assert.Equal(100, Me().mVCoin);
            Assert.False(Global.uiMsgReceive.JiaZai.activeSelf);
            game.Player.Command("click " + Window + "/AfMenuBg/closeBtnSprite");

            // A second client trades 40 vcoin to this one. Once the peer is disposed, the balance
            // is 100 + 40 = 140.
            using (J17SocialTests.Peer peer = new J17SocialTests.Peer(game, "乙"))
            {
                J17SocialTests.TradeWith(game, peer, () =>
                {
                    peer.Client.TradeAddVcoin(40);
                    Assert.True(game.WaitForScreen("mPlayerVCoin \"40\""));
                });
            }
            Assert.Equal(140, Me().mVCoin);
            game.Player.Command("key M");
            Assert.True(game.WaitFor(() => GameObject.Find(Mall + "/MallUI/MallList/Grid/Item2") != null));
            game.Player.Command("click " + Mall + "/MallUI/MiaoYao");
            Assert.True(game.WaitFor(() => GameObject.Find(vipGood + "/VipBuyButton") != null));
            // Confirming VIP now charges 60 (140 to 80), switches the sprite to vip_l_me and swaps
            // VipBuyButton for BuyButton. The good then costs 20 (80 to 60).
            game.Player.Command("click " + vipGood + "/VipBuyButton");
            game.Player.Command("click UI/ConfirmWindow/mContent/OKButton");
            Assert.True(game.WaitForScreen("VipButtonBg [vip_l_me]"));
            Assert.Equal(80, Me().mVCoin);
            Assert.Null(GameObject.Find(vipGood + "/VipBuyButton"));
            game.Player.Command("click " + vipGood + "/BuyButton");
            game.Player.Command("click " + Mall + "/BuyPanel/SureButton");
            Assert.True(game.WaitFor(() => Carried(10056) == 1 && Me().mVCoin == 60));
            // VIPTIMELIMIT is read before the click so the renewal can be checked as doubling it.
            // The renewal spends the last 60 vcoin and closes the alert panel.
            int vip = VIP.VIPTIMELIMIT;
            game.Player.Command("click UI/Windows/vipalertpanel/XuFeiButton");
            Assert.True(game.WaitFor(() => Me().mVCoin == 0 && VIP.VIPTIMELIMIT == 2 * vip));
            Assert.Null(GameObject.Find("UI/Windows/vipalertpanel"));
        }
    }
}
