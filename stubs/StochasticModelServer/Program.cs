// Stand-in for the remote stochastic-model web service:
// StochasticModelServer.exe <port> [<seconds a job waits in the queue>] serves
// http://127.0.0.1:<port>/api until the process is stopped (Ctrl+C).
using System;
using System.Threading;

namespace StochasticModelServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            double queueSeconds = 0;
            if (args.Length < 1 || args.Length > 2 || !int.TryParse(args[0], out port)
                || (args.Length == 2 && !double.TryParse(args[1], out queueSeconds)))
            {
                Console.Error.WriteLine("usage: StochasticModelServer.exe <port> [<seconds a job waits in the queue>]");
                return 2;
            }

            using (var server = new StochasticModelService(port, TimeSpan.FromSeconds(queueSeconds)))
            {
                server.Start();
                Console.WriteLine("Stochastic-model service stand-in at {0}. Ctrl+C stops it.", server.BaseUrl);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
