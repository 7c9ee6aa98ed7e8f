/*
 * Runs a console server that answers commands over a named pipe, with all proxy work done on one
 * dedicated STA thread that runs a WPF dispatcher loop. Main starts that thread and serves one
 * client session on a pipe named from the first argument. It then clears shared objects and stops
 * the dispatcher. Each request becomes a CommandResult that runs on the dispatcher, and the reply
 * is a message string, an "object" or "null" marker, and the object written by DataWriter when
 * there is one.
 */
using System;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using System.Security.Principal;

namespace AriusDataServer
{
    public class PipeServer
    {
        private static Lazy<AriusSystemProxy> _proxy;
        private static Dispatcher _dispatcher;

        public static void Main(string[] args)
        {
            // The thread-safe lazy proxy is built by CreateProxy, which needs _dispatcher, so it
            // must not be read before CreateAriusThread has run.
            _proxy = new Lazy<AriusSystemProxy>(CreateProxy, true);
	        CreateAriusThread();

            Console.WriteLine("\n*** Arius Data Server v{0} ***\n", Assembly.GetExecutingAssembly().GetName().Version);
            Console.WriteLine("Waiting for client connection...\n");

            // With no argument, no pipe is opened and the program goes straight to shutdown.
            if (args.Length > 0)
                ProcessRequest(args[0]);

	        ShutDownAriusThread();
        }

	    private static void CreateAriusThread()
	    {
		    using (var evt = new ManualResetEvent(false))
		    {
			    var thread = new Thread(() =>
			    {
				    _dispatcher = Dispatcher.CurrentDispatcher;
				    // The event is set from the dispatcher's own queue, so WaitOne returns only
				    // once _dispatcher is assigned and the loop is running.
				    _dispatcher.BeginInvoke(new Action(() => evt.Set()));
				    Dispatcher.Run();
			    });
			    thread.SetApartmentState(ApartmentState.STA);
			    thread.Start();
			    evt.WaitOne();
			    if (_dispatcher != null)
			    {
				    // Exceptions from dispatcher work are reported as non-critical and marked
				    // handled, so the loop keeps serving later requests.
				    _dispatcher.UnhandledException += (s, e) =>
				    {
                        Belnevan.Client.Common.ErrorHandler.Report("API Error", e.Exception, Belnevan.Client.Common.ErrorHandler.ReportType.NonCritical);
					    e.Handled = true;
				    };
			    }
		    }
	    }

	    private static AriusSystemProxy CreateProxy()
	    {
		    AriusSystemProxy retval = null;

		    // Invoke blocks until the constructor has run, so the proxy is created on the
		    // dispatcher thread.
		    _dispatcher.Invoke(() =>
		    {
			    retval = new AriusSystemProxy();
		    });

		    return retval;
	    }

	    static bool ProcessRequest(string identity)
        {
            var pipeName = "AriusDataServerPipeLine_" + identity;
            Console.WriteLine("Preparing to open pipe: {0}", pipeName);
            using (var stream = new NamedPipeServerStream(pipeName, PipeDirection.InOut))           
            {
                var threadId = Thread.CurrentThread.ManagedThreadId;
                stream.WaitForConnection();

                Console.WriteLine("Client connected on thread[{0}].", threadId);
                try
                {
                    var ioStream = new StreamString(stream);
                    ioStream.WriteString("Arius Data Server Ready!");
                    while (stream.IsConnected)
                    {
                        var request = ioStream.ReadString();
                        // A null from ReadString (read failure or end of stream) or a blank
                        // request ends the session; every exit path returns false.
                        if (string.IsNullOrWhiteSpace(request))
                            return false;

                        var result = CommandResult.Retrieve(request, ioStream, stream, _proxy.Value);
                        if (result == null)
                            return false;

                        var dataWriter = new DataWriter(stream);
                        Console.WriteLine("Executing command: {0}", result);
                        string message;
	                    var output = GetObject(result, out message);

                        ioStream.WriteString(message);

                        if (output != null)
                        {
                            ioStream.WriteString("object");
                            dataWriter.Write(output);
                        }
                        else
                        {
                            ioStream.WriteString("null");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ERROR: {0}", ex.Message);
                }

                return false;
            }
        }
	    
		private static object GetObject(CommandResult result, out string message)
	    {
		    using (var evt = new ManualResetEvent(false))
		    {
			    var msg = string.Empty;
			    Object retVal = null;

			    _dispatcher.Invoke(new Action(() =>
			    {
				    retVal = result.GetObject(out msg);
			    }));
			    var timedOut = false;

			    // This idle-priority callback fires only after higher-priority queued work has
			    // drained, so the wait lets follow-up work from the command finish first. The flag
			    // keeps a late callback from setting the event after it is disposed.
			    _dispatcher.BeginInvoke(new Action(() =>
			    {
				    if (!timedOut)
					    evt.Set();
			    }), DispatcherPriority.ApplicationIdle);

			    // The WaitOne result is ignored, so after a timeout the command's output is still
			    // returned.
			    evt.WaitOne(result.Timeout);
			    timedOut = true;
			    message = msg;
			    return retVal;
		    }
	    }

	    private static void ShutDownAriusThread()
        {
			using (var evt = new ManualResetEvent(false))
			{
				_dispatcher.Invoke(new Action(() =>
				{
					Solrotec.LossReserving.UI.ViewModel.ObjectManager.Instance.ClearAll();
				}));

				var timedOut = false;

				_dispatcher.BeginInvoke(new Action(() =>
				{
					if (!timedOut)
						evt.Set();
				}), DispatcherPriority.ApplicationIdle);

				// The same idle wait, capped at 60000 ms, runs after ClearAll and before
				// InvokeShutdown stops the loop.
				evt.WaitOne(60000);
				timedOut = true;

				_dispatcher.InvokeShutdown();
			}
	        
        }
    }
}
