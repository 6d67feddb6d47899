// Stand-in for running the game's servers: starts them on 127.0.0.1 with the ports from config.json or --game-port/--web-port (0 = a free port) and prints the bound ports.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ServerSettings settings = ServerSettings.Load(args);
            string world = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--world")
                {
                    world = args[i + 1];
                }
            }
            Server server = Server.Start(settings, world);
            Console.WriteLine("game port " + server.GamePort);
            Console.WriteLine("web port " + server.WebPort);
            ManualResetEvent done = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                done.Set();
            };
            done.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
