// Stand-in for one client connection to the game server: reads InterClient's requests, hands each to its handler and sends the answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using InterMsg;

namespace GameServer
{
    public class Session
    {
        public readonly ServerState State;
        public Account Account;
        public InterGhost Character;
        public string TradeWith = string.Empty;
        public List<int> TradeItems = new List<int>();
        public bool TradeSubmitted;
        public readonly Dictionary<uint, Timer> Timers = new Dictionary<uint, Timer>();
        public string InvitedBy = string.Empty;
        public Timer Clock;

        private readonly TcpClient mTcp;
        private readonly Stream mStream;
        private readonly object mSendLock = new object();
        private readonly Handlers mHandlers;

        public Session(ServerState state, TcpClient tcp, Handlers handlers)
        {
            State = state;
            mTcp = tcp;
            mTcp.NoDelay = true;
            mStream = tcp.GetStream();
            mHandlers = handlers;
        }

        public void Run()
        {
            try
            {
                string frame;
                while ((frame = InterWire.ReadFrame(mStream)) != null)
                {
                    JsonNode request = JsonNode.Parse(frame);
                    int id = (int)request["id"];
                    List<object> args = new List<object>();
                    foreach (JsonNode arg in (JsonArray)request["args"])
                    {
                        args.Add(InterWire.Decode(arg));
                    }
                    lock (State.Lock)
                    {
                        mHandlers.Handle(this, (InterRequest)id, new Args(args));
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                lock (State.Lock)
                {
                    State.Sessions.Remove(this);
                    mHandlers.Leave(this);
                }
                Close();
            }
        }

        public void Send(InterRecEvent id, object data)
        {
            byte[] frame = InterWire.Frame(InterWire.Message((int)id, data));
            lock (mSendLock)
            {
                try
                {
                    mStream.Write(frame, 0, frame.Length);
                    mStream.Flush();
                }
                catch (IOException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        public bool Open
        {
            get { return mTcp.Client != null && mTcp.Connected; }
        }

        public void Close()
        {
            mTcp.Close();
        }
    }
}
