// Stand-in for the game's TCP server: accepts InterClient connections on 127.0.0.1 and runs one session per connection.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    public class GameService
    {
        private readonly ServerState mState;
        private readonly Handlers mHandlers;
        private TcpListener mListener;
        private Thread mThread;
        private readonly List<Session> mAll = new List<Session>();

        public GameService(ServerState state)
        {
            mState = state;
            mHandlers = new Handlers(state);
        }

        public int Port
        {
            get { return ((IPEndPoint)mListener.LocalEndpoint).Port; }
        }

        public void Start(int port)
        {
            mListener = new TcpListener(IPAddress.Loopback, port);
            mListener.Start();
            mThread = new Thread(Accept);
            mThread.IsBackground = true;
            mThread.Name = "GameService";
            mThread.Start();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient tcp;
                try
                {
                    tcp = mListener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                Session session = new Session(mState, tcp, mHandlers);
                lock (mAll)
                {
                    mAll.RemoveAll(x => !x.Open);
                    mAll.Add(session);
                }
                Thread thread = new Thread(session.Run);
                thread.IsBackground = true;
                thread.Name = "Session";
                thread.Start();
            }
        }

        public void Stop()
        {
            mListener.Stop();
            lock (mAll)
            {
                foreach (Session session in mAll)
                {
                    session.Close();
                }
                mAll.Clear();
            }
        }
    }
}
