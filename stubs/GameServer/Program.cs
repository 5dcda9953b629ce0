// Stand-in for the game's server: the console program that runs GameServer.Server.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// dotnet run --project stubs/GameServer
    /// Listens on 127.0.0.1 at the port of GAME_SERVER ("host:port", default 7777; the host part is
    /// ignored) and keeps its state in the GAME_SERVER_DATA folder (default ./server-data).
    /// GAME_MIN_CLIENT_VERSION sets the oldest client version accepted. Runs until killed or until
    /// standard input closes.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string host;
            int port;
            NetworkManager.ParseAddress(Environment.GetEnvironmentVariable("GAME_SERVER"), out host, out port);
            string data_dir = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
            if (string.IsNullOrEmpty(data_dir))
            {
                data_dir = Path.Combine(Directory.GetCurrentDirectory(), "server-data");
            }

            Server server = new Server(port, data_dir);
            int min_version;
            if (int.TryParse(Environment.GetEnvironmentVariable("GAME_MIN_CLIENT_VERSION"), out min_version))
            {
                server.MinClientVersion = min_version;
            }
            server.Start();
            Console.WriteLine("Game server stand-in listening on 127.0.0.1:" + server.Port + ", data in " + data_dir);

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += delegate (object sender, ConsoleCancelEventArgs e)
            {
                e.Cancel = true;
                stop.Set();
            };
            AppDomain.CurrentDomain.ProcessExit += delegate { stop.Set(); };
            Thread input = new Thread(() =>
            {
                try
                {
                    // Reads until standard input closes (a pipe's end); with no console input at all
                    // ReadLine returns null at once, so that case keeps running until killed.
                    bool any = false;
                    while (Console.In.ReadLine() != null)
                    {
                        any = true;
                    }
                    if (any || !Console.IsInputRedirected)
                    {
                        stop.Set();
                    }
                }
                catch (Exception)
                {
                }
            });
            input.IsBackground = true;
            input.Start();

            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
