// Stand-in for the game's servers as one object: the web service and the TCP game service over shared state, started in-process or from Program.
namespace GameServer
{
    public class Server
    {
        public readonly ServerState State;
        private readonly GameService mGame;
        private readonly WebService mWeb;

        private Server(ServerState state)
        {
            State = state;
            mGame = new GameService(state);
            mWeb = new WebService(state);
        }

        public int GamePort
        {
            get { return mGame.Port; }
        }

        public int WebPort
        {
            get { return mWeb.Port; }
        }

        public static Server Start(int gamePort, int webPort)
        {
            ServerSettings settings = ServerSettings.Load(new string[0]);
            settings.GamePort = gamePort;
            settings.WebPort = webPort;
            return Start(settings, null);
        }

        public static Server Start(ServerSettings settings, string worldPath)
        {
            Server server = new Server(new ServerState(World.Load(worldPath), settings));
            server.mGame.Start(settings.GamePort);
            server.mWeb.Start(settings.WebPort, server.mGame.Port);
            return server;
        }

        public void Stop()
        {
            mWeb.Stop();
            mGame.Stop();
        }
    }
}
