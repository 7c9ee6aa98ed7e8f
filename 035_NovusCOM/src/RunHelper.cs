/*
 * Loads a project file, pauses briefly, runs one named service on a segment, then saves and closes
 * the project, reporting success as a bool. A low-priority helper thread signals a
 * ManualResetEvent after about two seconds, and that signal ends the pause. The file also declares
 * a bit-flag enum.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

#pragma warning disable SA1402 // File may only contain a single class
namespace NovusCOM
{
    public class RunHelper
    {
        public RunHelper()
        {
        }

        /// <summary>
        /// Returns false if loading, the service run or saving fails, or if any exception is
        /// thrown; returns true only after the project is saved and closed.
        /// </summary>
        public bool RunService(string filename, string segmentName, string service)
        {
            using (var mre = new ManualResetEvent(false))
            {
                try
                {
                    var thread = new Thread(ManualResetEventThread) { Priority = ThreadPriority.Lowest };
                    var projectController = new NCProjectController();

                    if (!projectController.LoadProject(filename))
                    {
                        return false;
                    }

#pragma warning disable CA1416 // This call site is reachable on all platforms. 'Thread.Start(obj)' is unsupported on: 'ios', 'maccatalyst', 'tvos'
                    thread.Start(mre);
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'Thread.Start(obj)' is unsupported on: 'ios', 'maccatalyst', 'tvos'

                    // The return value is ignored, so the code goes on after the helper's signal
                    // (about 2000 ms) or after the 300000 ms timeout, whichever comes first.
                    mre.WaitOne(300000);
                    // Blocks until the async service finishes, so its exceptions reach the catch
                    // below.
                    bool result = Task.Run(async () =>
                    {
                        return await projectController.RunService(segmentName, service);
                    }).GetAwaiter().GetResult();

                    if (!result)
                    {
                        return false;
                    }

                    if (!projectController.SaveProject(filename))
                    {
                        return false;
                    }

                    projectController.CloseProject();

                    return true;
                }
                catch
                {
                    // Any exception becomes a plain false, with no details kept.
                    return false;
                }
            }
        }

        private static void ManualResetEventThread(object obj)
        {
            Thread.Sleep(2000);

            (obj as ManualResetEvent)?.Set();
        }
    }

    /// <summary>
    /// Values can be combined bitwise; NoLicense is zero, meaning no bits are set.
    /// </summary>
    [Flags]
    public enum LFLAGS
    {
        NoLicense = 0,
        HayneMLE = 0x1,
        Mack = 0x2,
        OdpBootstrap = 0x4,
        Deterministic = 0x8,
    }
}

#pragma warning restore SA1402 // File may only contain a single class
