/*
 * Drives the chat UI end to end against a local test server. Each test enters the world with a
 * main player through GameSession, and most log in a second account with SecondPlayer so its chat
 * reaches the main player's screens. Send types into the open chat window's input and presses its
 * send button. Assertions read screen dumps by UI path, poll with WaitFor, or collect alert
 * strings from a MsgDispatch listener. Each test calls DestroyTheEnd on the second client inside
 * the using block, so the client is shut down before the session is disposed.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using AFEngine;
using InterMsg;
using UnityEngine;
using Xunit;

public class J09ChatTests
{
    /// <summary>
    /// Scene path of the chat window once it is open in the menu. Send and many assertions append
    /// child names to it, so those paths only resolve while the window exists.
    /// </summary>
    const string ChatWindow = "UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent/chat(Clone)";

    /// <summary>
    /// Logs a second account all the way into the game and returns the connected client. It first
    /// fetches a token from the web gateway and then walks the game login steps. Each step waits
    /// for a message id to arrive before sending the next request, because every request depends on
    /// the reply before it. If a reply never comes within WaitFor's limit, the Assert throws and
    /// the test fails at that step.
    /// </summary>
    static InterClient SecondPlayer(GameSession game, string name)
    {
        string user = "user-" + name;
        // The sign is the lowercase hex MD5 of the username, a fixed string and the running
        // server's configured key. Because it is built from that key, the form matches whatever
        // key this test server was started with.
        string sign = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(user + "melvero1" + game.Server.State.Settings.ServerKey))).ToLowerInvariant();
        FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string> { { "username", user }, { "unionid", "melvero" }, { "servernum", "1" }, { "sign", sign } });
        string token;
        using (HttpClient http = new HttpClient())
        {
            // .Result blocks until the post and the body read finish. The whole response body is
            // used as the token unchanged.
            token = http.PostAsync("http://127.0.0.1:" + game.Server.WebPort + "/gateway/login.php", form).Result.Content.ReadAsStringAsync().Result;
        }
        List<int> got = new List<int>();
        InterClient client = new InterClient();
        // Every dispatched id is recorded in got. The handler is attached before TheInit connects,
        // so ids that arrive straight after connecting are not missed.
        client.fdispatchmsg += (id, param) => got.Add(id);
        client.TheInit("127.0.0.1", game.Server.GamePort);
        Assert.True(game.WaitFor(() => got.Contains(12288)));
        client.Authenticate(101, token, 1999, 0);
        Assert.True(game.WaitFor(() => got.Contains(12289)));
        client.CreateCharacter(name, 100, 200, 1, "");
        Assert.True(game.WaitFor(() => got.Contains(12321)));
        client.EnterGame(name);
        Assert.True(game.WaitFor(() => got.Contains(12291)));
        return client;
    }

    /// <summary>
    /// Fills the chat input and then clicks send, even when text is empty. The empty-message test
    /// relies on the click still happening with no text.
    /// </summary>
    static void Send(GameSession game, string text)
    {
        game.Player.Command("input " + ChatWindow + "/input " + text);
        game.Player.Command("click " + ChatWindow + "/SendButton");
    }

    /// <summary>
    /// Checks three things: the little chat panel on the main UI, the full chat window's history
    /// with its channel prefixes, and the trumpet banner that shows both players' horn messages.
    /// </summary>
    [Fact]
    public void MainUiChatOpensTheChatWhereLinesTrumpetsAndOtherPlayersChatShow()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("张三丰"));
            InterClient other = SecondPlayer(game, "李四");
            other.NormalChat("你好", int.MaxValue);
            // The little panel renders the sender as a name link with colour markup ahead of the
            // text.
            Assert.True(game.WaitFor(() => game.Screen("UI/_ChatMessage/MessPanel").Contains("[url=event:local_name_李四][00FF00]李四[-][/url]: 你好")));
            other.NormalChat("再见", int.MaxValue);
            Assert.True(game.WaitFor(() => game.Screen("UI/_ChatMessage/MessPanel").Contains("李四[-][/url]: 再见")));
            // GetComponentsInChildren returns the lines in hierarchy order. The first line must
            // sit higher than the second, so the two lines are stacked rather than drawn over each
            // other.
            ChatText[] lines = GameObject.Find("UI/_ChatMessage/MessPanel").GetComponentsInChildren<ChatText>();
            Assert.True(lines[0].label.transform.localPosition.y > lines[1].label.transform.localPosition.y);

            game.Player.Command("click UI/_ChatMessage/ChatButton");
            // Opening the chat window replays the earlier line, wrapped in the normal-channel
            // prefix and colour tags.
            Assert.Contains("chatText \"[ffffff][普通][ffffff][url=event:local_name_李四][00FF00]李四[-][/url]: 你好[-]\"", game.Screen(ChatWindow));
            game.Player.Command("input " + ChatWindow + "/input 大家好");
            // Opens the face panel and picks its entry named 2 before sending. The expected line
            // ends with a full-width space after the text, and the window must then show "2 [2]".
            game.Player.Command("click " + ChatWindow + "/FaceButton");
            game.Player.Command("click " + ChatWindow + "/mFacePanel/2");
            game.Player.Command("click " + ChatWindow + "/SendButton");
            Assert.True(game.WaitForScreen("[url=event:local_name_张三丰][00FF00][ 张三丰 ][-][/url]  : 大家好　[-]"));
            Assert.True(game.WaitFor(() => game.Screen(ChatWindow).Contains("2 [2]")));

            // LowButton5 switches the send channel; the channel button's label must change to 传音
            // before sending.
            game.Player.Command("click " + ChatWindow + "/LowButton5");
            Assert.Contains("Label \"传  音\"", game.Screen(ChatWindow + "/ChanelButton"));
            Send(game, "喇叭喊话");
            // A message on this channel appears in the trumpet banner. The name and the text are
            // split across two labels, so each is checked separately.
            Assert.True(game.WaitFor(() => game.Screen("UI/_ChatMessage/trumpet").Contains("nameTrumpt \"[00FF00][ 张三丰 ][-]: \"")));
            Assert.True(game.WaitFor(() => game.Screen("UI/_ChatMessage/trumpet/chatText").Contains("chatText \"喇叭喊话\"")));

            // The second player's horn message must reach both the banner and the chat window
            // history, where it carries the 传音 prefix.
            other.HornChat("收木剑", int.MaxValue);
            Assert.True(game.WaitFor(() => game.Screen("UI/_ChatMessage/trumpet").Contains("nameTrumpt \"[00FF00][ 李四 ][-]: \"")));
            Assert.True(game.WaitFor(() => game.Screen("UI/_ChatMessage/trumpet/chatText").Contains("chatText \"收木剑\"")));
            Assert.Contains("[fa6104][传音][fa6104][url=event:local_name_李四][00FF00]李四[-][/url]: 收木剑[-]", game.Screen(ChatWindow));
            other.DestroyTheEnd();
        }
    }

    /// <summary>
    /// Covers the world channel: item tokens in the text, lines from other players still showing in
    /// the all view, and the cooldown between the player's own messages.
    /// </summary>
    [Fact]
    public void WorldChannelShowsItemLinksKeepsTheAllViewAndWaitsBetweenMessages()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("张三丰"));
            List<string> alerts = new List<string>();
            // Alerts with id 32834 are collected as strings. The cast assumes every payload for
            // this id is a string.
            MsgDispatch.AddListener(32834, p => alerts.Add((string)p));
            game.Player.Command("click UI/_ChatMessage/ChatButton");
            game.Player.Command("click " + ChatWindow + "/LowButton4");
            // The token between the ## marks is turned into a clickable item link. The expected
            // markup carries the item name, type id 20001 and count 1.
            Send(game, "看##2,木剑##");
            Assert.True(game.WaitFor(() => game.Screen(ChatWindow).Contains("  : 看[url=event:local_tipitm_木剑,20001,1][00b1ff]木剑[-][/url]")));

            InterClient other = SecondPlayer(game, "李四");
            other.NormalChat("你好", int.MaxValue);
            Assert.True(game.WaitFor(() => game.Screen(ChatWindow).Contains("李四[-][/url]: 你好")));

            // A second world message sent right away falls inside the cooldown. It raises an alert
            // whose text starts with the interval warning.
            Send(game, "再说一次");
            Assert.Contains(alerts, a => a.StartsWith("世界频道发言还需间隔"));
            // After half a second of frames, the refused text must not reach the scroll panel. It
            // must stay in the input so the player can send it again later.
            game.Player.Frames(0.5f);
            Assert.DoesNotContain("再说一次", game.Screen(ChatWindow + "/chatScrollPanel"));
            Assert.Contains("Label \"再说一次\"", game.Screen(ChatWindow + "/input"));
            other.DestroyTheEnd();
        }
    }

    /// <summary>
    /// Follows the links in chat lines. A little-panel line opens the chat window, a name opens its
    /// action menu whose button adds a friend, and an item shown from the bag becomes a link that
    /// opens the item tip.
    /// </summary>
    [Fact]
    public void ClickingALittleChatLineOpensTheChatWhereANameOpensItsMenuAndAShownItemItsTip()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("张三丰"));
            InterClient other = SecondPlayer(game, "李四");
            other.NormalChat("你好", int.MaxValue);
            Assert.True(game.WaitFor(() => game.Screen("UI/_ChatMessage/MessPanel").Contains("李四[-][/url]: 你好")));
            // A click command with trailing text clicks the part of the label that matches that
            // text. An empty return means the command found and clicked it.
            Assert.Equal("", game.Player.Command("click UI/_ChatMessage/MessPanel/ChatText(Clone) 你好"));
            string line = ChatWindow + "/chatScrollPanel/chatScrollView/chatItem(Clone)/chatText";
            Assert.True(game.WaitFor(() => GameObject.Find(line) != null));
            // Clicking the name in the line opens a buttonPanel. Its jwhy button is expected to
            // put that name into the client's friend list.
            game.Player.Command("click " + line + " 李四");
            game.Player.Command("click " + ChatWindow + "/buttonPanel(Clone)/jwhy");
            Assert.True(game.WaitFor(() => Global.mInterClient.mMainCharacter.mFriends.ContainsKey("李四")));

            game.Player.Command("click UI/GamePanel/DownController/buttons/BeiBao");
            game.Player.Command("click UI/AfWindowMgr/FullShield(Clone)/Whole/AfMenuContent/equip(Clone)/ItemPanel/Item2");
            // The tip's Show button copies the item's ## token into the chat input, so the next
            // Send carries the item link.
            game.Player.Command("click UI/ItemTipPanel/ButtonGrid/1_ShowButton");
            Assert.Contains("Label \"##2,木剑##\"", game.Screen(ChatWindow + "/input"));
            Send(game, "看##2,木剑##好东西");
            game.Player.Command("click " + ChatWindow + "/btnTopWorld");
            Assert.True(game.WaitFor(() => game.Screen(line).Contains("看[url=event:local_tipitm_木剑,20001,1][00b1ff]木剑[-][/url]好东西")));
            // Clicking the linked item name inside the chat line must open the item tip with that
            // item's name.
            game.Player.Command("click " + line + " 木剑");
            Assert.True(game.WaitForScreen("mLabel_Item_Name0 \"木剑\""));
            // The session's error log must hold no exception text from any of the clicks above.
            Assert.DoesNotContain("Exception", game.Errors.ToString());
            other.DestroyTheEnd();
        }
    }

    /// <summary>
    /// Covers two refusals: an empty send is answered inside the chat window, and a private message
    /// without a usable target is answered by an alert.
    /// </summary>
    [Fact]
    public void EmptyMessageWarnsAndPrivateChatWithoutTargetIsRefused()
    {
        using (GameSession game = new GameSession())
        {
            Assert.True(game.EnterWorld("张三丰"));
            List<string> alerts = new List<string>();
            MsgDispatch.AddListener(32834, p => alerts.Add((string)p));
            game.Player.Command("click UI/_ChatMessage/ChatButton");
            Send(game, "");
            // The empty-text warning is a label inside the chat window, not a MsgDispatch alert.
            Assert.Contains("Warning \"请输入任意文字！！\"", game.Screen(ChatWindow));

            // LowButton0 selects the private channel, and the text uses the "/name message" form.
            // The alert checked is the last one received, so indexing throws if no alert came at
            // all.
            game.Player.Command("click " + ChatWindow + "/LowButton0");
            Send(game, "/李四 你好");
            Assert.Equal("缺少私聊对象!!", alerts[alerts.Count - 1]);
            game.Player.Frames(0.5f);
            // After half a second no chat line may exist, so the refused message was never shown.
            Assert.DoesNotContain("chatItem(Clone)", game.Screen(ChatWindow));
        }
    }
}
