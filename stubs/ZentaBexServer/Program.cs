// Stand-in for the ZentaBex ("Enterprise") web API, which can't be had: a console program that
// serves the routes of 007's IZentaBexWebApi.CurrentRoutes.cs that 008's jobs use, on 127.0.0.1, with its
// state in memory, seeded from a JSON file (seed.json beside the program by default).
//   mono ZentaBexServer.exe PORT [seed.json]
// The SDK reaches it with SiteUrl http://127.0.0.1:PORT/api and a token named in the seed.
using System;
using System.IO;
using System.Threading;

namespace ZentaBexServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: ZentaBexServer.exe PORT [seed.json]");
                return 2;
            }

            var seedPath = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json");
            var server = new Server(Store.Load(seedPath));
            server.Start(port);
            Console.WriteLine("ZentaBexServer listening on " + server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
