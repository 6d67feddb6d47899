/*
 * Exercises InterClient directly against an in-process server, with no UI. Every dispatched
 * message is recorded as an id and its parameters in two parallel lists, and Await ticks Host
 * until an id shows up. The test connects, authenticates with a token fetched from the server's
 * gateway endpoint, creates a character and checks the decoded character list.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using InterMsg;
using UnityEngine;
using Xunit;

public class InterClientTests : IDisposable
{
    readonly GameServer.Server mServer = GameServer.Server.Start(0, 0);
    readonly List<int> mGot = new List<int>();
    readonly List<object> mParams = new List<object>();

    public InterClientTests()
    {
        Host.Reset();
    }

    public void Dispose()
    {
        mServer.Stop();
    }

    string GatewayToken(string user)
    {
        // The signature is the lowercase hex MD5 of the user name, the literal that joins the
        // unionid and servernum fields, and the server's key.
        string sign = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(user + "melvero1" + mServer.State.Settings.ServerKey))).ToLowerInvariant();
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "username", user }, { "unionid", "melvero" }, { "servernum", "1" }, { "sign", sign } });
        using (var http = new HttpClient())
        {
            return http.PostAsync("http://127.0.0.1:" + mServer.WebPort + "/gateway/login.php", form).Result.Content.ReadAsStringAsync().Result;
        }
    }

    object Await(int id)
    {
        // Gives up after 300 ticks of 0.02 s, which is six seconds of game time.
        for (int i = 0; i < 300; i++)
        {
            Host.Tick(0.02f);
            int at = mGot.IndexOf(id);
            if (at >= 0) return mParams[at];
            Thread.Sleep(10);
        }
        throw new TimeoutException("no message " + id);
    }

    [Fact]
    public void ClientAuthenticatesAndReceivesItsCharactersDecoded()
    {
        InterClient client = new InterClient();
        client.fdispatchmsg += (id, p) => { mGot.Add(id); mParams.Add(p); };
        client.TheInit("127.0.0.1", mServer.GamePort);
        Await(12288);
        client.Authenticate(101, GatewayToken("alice"), 1999, 0);
        Await(12289);
        client.CreateCharacter("Hero", 100, 200, 1, "");
        Await(12321);
        // Cleared so the wait below only sees replies that arrive after ListCharacter.
        mGot.Clear();
        mParams.Clear();
        client.ListCharacter(1);
        Await(12305);
        InterChar hero = Assert.Single(client.mCharList);
        Assert.Equal("Hero", hero.mName);
        Assert.Equal(100, hero.mJob);
        client.DestroyTheEnd();
    }
}
