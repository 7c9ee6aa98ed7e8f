using Solrotec.LossReserving.ML.Worker.PipeChannel;
using Belnevan.Client.MIL.Services;
using System.Linq;
using System.Threading.Tasks;

namespace Solrotec.LossReserving.ML.Worker
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            // Unattended mode suppresses the console prompts so a failure exits without waiting
            // for input.
            var unattended = true;

            // The first arguments passed in is the name of the named pipe to use
            // prefer to get it from the arguments over the configuration file
            var pipeName = args.FirstOrDefault();

            // With no pipe name argument the worker assumes an interactive run, pauses so a
            // debugger can attach, and uses a fixed pipe name.
            if (pipeName == null)
            {
                unattended = false;
                System.Console.WriteLine("Press Enter to continue");
                System.Console.ReadLine();
                pipeName = "AriusMatlab";
            }

            // Initalize the MATLAB environment.
            // We need to load properties and other things on the console we are running on top of.
            var mlVersion = InitializeMatlabRuntime();

            // Create the pipe client to communicate back to the server
            var channel = InitializeChannel(pipeName, mlVersion);

            var router = new OperationRouter();
            var processor = new Processor(channel, router);

            // Start processing messages
            Task.Run(() => processor.Run()).ContinueWith(t =>
            {
                // Something happened
                if (t.IsFaulted)
                {
                    // Output the exception information to the console so the user has some idea what happened.
                    if (t.Exception != null && !unattended)
                    {
                        System.Console.WriteLine(t.Exception.ToString());
                        System.Console.WriteLine();
                        System.Console.WriteLine("Press Enter to exit");
                        System.Console.ReadLine();
                    }
                    System.Environment.Exit(1);
                }
                System.Environment.Exit(0);
            });

            // Ready!
            System.Console.WriteLine("Ready");
            // Keeps Main alive while the processor runs; pressing Enter ends the process even
            // mid-request.
            System.Console.ReadLine();
        }

        private static string InitializeMatlabRuntime()
        {
            var tcs = new TaskCompletionSource<bool>();
            var task = tcs.Task;

            // The runtime initializes asynchronously and signals through the callback; the result
            // flag is not checked.
            Services.InitializeMatlabRuntime(rc =>
            {
                tcs.SetResult(rc);
            });

            // Blocks until the callback fires, so a callback that never fires hangs startup.
            Task.WaitAll(task);

            return Services.GetRuntimeVersion();
        }

        private static IOperationRequestSource InitializeChannel(string pipeName, string mlVersion)
        {
            var factory = new LocalPipeChannelFactory(pipeName);
            return factory.Create(mlVersion);
        }
    }
}
