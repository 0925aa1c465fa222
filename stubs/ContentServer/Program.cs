// Stand-in for the museum's content server: `dotnet run --project stubs/ContentServer [dataFolder] [port]`.
using System;
using System.Threading;

namespace ContentServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new Server();
            var port = server.Start(args.Length > 0 ? args[0] : null, args.Length > 1 ? int.Parse(args[1]) : 5080);
            Console.WriteLine($"Content server on http://127.0.0.1:{port}/ serving {(args.Length > 0 ? args[0] : Server.DefaultDataFolder())}");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
            server.Stop();
        }
    }
}
