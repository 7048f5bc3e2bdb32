// Stand-in for the game's own HTTP server: the console start of GameServer.Server.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        /// <summary>
        /// GameServer [--port N] [--data DIR]; the port falls back to env GAME_SERVER_PORT, then
        /// 5080; the data folder to ./server-data. Runs until Ctrl+C or SIGTERM.
        /// </summary>
        public static int Main(string[] args)
        {
            string portText = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            string data = "server-data";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length) portText = args[++i];
                else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: GameServer [--port N] [--data DIR]");
                    return 2;
                }
            }
            int port = Server.DefaultPort;
            if (!string.IsNullOrEmpty(portText) && (!int.TryParse(portText, out port) || port < 0 || port > 65535))
            {
                Console.Error.WriteLine("bad port: " + portText);
                return 2;
            }

            using var server = new Server(data);
            server.Start(port);
            Console.WriteLine($"Game server on {server.Url}/ (data {System.IO.Path.GetFullPath(data)}); Ctrl+C stops it");

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
