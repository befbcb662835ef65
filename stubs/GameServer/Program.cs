// Stand-in for the game's REST server: the console host (dotnet run --project stubs/GameServer -- [port]).
using System;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Starts the server on the given port (default: a free one), prints its base URL and runs until
    /// Ctrl+C or until standard input closes.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            using var server = new Server();
            server.Start(args.Length > 0 ? int.Parse(args[0]) : 0);
            Console.WriteLine(server.BaseUrl);

            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                done.Set();
            };
            new Thread(() =>
            {
                while (Console.In.ReadLine() != null)
                {
                }

                done.Set();
            }) { IsBackground = true }.Start();
            done.Wait();
        }
    }
}
