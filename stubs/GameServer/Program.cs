// Stand-in for the game server: the command line, `dotnet run --project stubs/GameServer -- [port]` (8642 by default).
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8642;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: GameServer [port]");
                return 2;
            }

            var server = new Server();
            port = server.Start(port);
            Console.WriteLine("Game server stand-in on http://127.0.0.1:" + port + "/ (platform/, game/, assets/); Ctrl+C stops it.");

            var stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stopped.Set();
            stopped.Wait();
            server.Stop();
            return 0;
        }
    }
}
