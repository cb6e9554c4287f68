// Stand-in for the servers the client reaches: the game server (GameServer, TCP) and the
// operator's web server (WebServer: update check, iOS pay callback, bug reports, avatars).
// Neither runs a game; see README.
using System;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int gamePort = 7000;
            int webPort = 8080;
            string script = null;
            int upstate = 0;
            string des = string.Empty;
            string avatars = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--game-port": gamePort = int.Parse(args[i + 1]); break;
                    case "--web-port": webPort = int.Parse(args[i + 1]); break;
                    case "--script": script = args[i + 1]; break;
                    case "--upstate": upstate = int.Parse(args[i + 1]); break;
                    case "--des": des = args[i + 1]; break;
                    case "--avatars": avatars = args[i + 1]; break;
                }
            }
            GameServer game = new GameServer(gamePort, script);
            game.Start();
            WebServer web = new WebServer(webPort, upstate, des, avatars);
            web.Start();
            Console.WriteLine("game server on 127.0.0.1:{0}, web server on 127.0.0.1:{1}", game.Port, web.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
