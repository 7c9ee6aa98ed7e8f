/*
 * Runs jobs end to end through the client request path and checks what comes back. Each test
 * builds a data bag and an operation name for Run, which awaits ExecuteJob with a new job id and a
 * StatusLog callback. The test then checks the final status, the messages and the result bag. The
 * Hayne tests also search only the text this run added to the application log file. The
 * compilation tests write two CSV files to a temporary directory that finally deletes, and the
 * last test starts the worker executable as a separate process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Belnevan.Client.MIL.ServiceExecutionLayer;
using Belnevan.Client.MIL.ServiceRequestLayer;
using RVMService;
using Solrotec.LossReserving.UI.ViewModel;
using Xunit;

namespace Belnevan.Client.MIL.Tests
{
    /// <summary>
    /// Jobs of the local worker requested as the view model requests them:
    /// ServiceRequests.ExecuteJob, then 038's request server, 025's worker loop and 013's LocalComm
    /// over the engine stand-ins.
    /// </summary>
    [Collection("local worker")]
    public class LocalJobTests
    {
        /// <summary>
        /// Rows are origin periods and columns are development ages; NaN marks cells not yet
        /// observed, so the known cells form a triangle. The chain-ladder factors from it are (180
        /// + 204) / (100 + 120) = 384/220 from column 0 to 1, and 198/180 = 1.1 from column 1 to 2,
        /// which is what the Mack test expects.
        /// </summary>
        private static readonly double[][] Triangle =
        {
            new[] { 100.0, 180.0, 198.0 },
            new[] { 120.0, 204.0, double.NaN },
            new[] { 130.0, double.NaN, double.NaN },
        };

        /// <summary>
        /// xUnit supplies this through the "local worker" collection, so the tests of that
        /// collection share one worker and don't run in parallel with each other.
        /// </summary>
        private readonly LocalWorker _worker;

        public LocalJobTests(LocalWorker worker) => _worker = worker;

        private static async Task<StatusLog> Run(string operation, IDataBag args)
        {
            var log = new StatusLog();
            // ExecuteJob must report success. The job id is a new GUID in "N" form (32 hex digits,
            // no hyphens), so two runs never share an id.
            Assert.True(await ServiceRequests.Instance.ExecuteJob(CancellationToken.None, operation, args, Guid.NewGuid().ToString("N"), log.Callback));
            return log;
        }

        private static DataBag FitArguments()
        {
            // Data and parameters come from the same triangle; the Hayne test adds more entries to
            // the bag this returns.
            var args = new DataBag();
            args.AddObject("Data", new SegmentData(Triangle));
            args.AddObject("Parameters", new Parameterization(Triangle, "Mack"));
            return args;
        }

        [Fact]
        public async Task MackFitComesBackWithTheChainLadderFactorsAndTheirGraphs()
        {
            var log = await Run("MackFit", FitArguments());

            Assert.Equal(ModelStatusType.Completed, log.End());
            Assert.Contains(ModelStatusType.RUNNING, log.Statuses);
            var fit = log.Results.GetObject<ParameterResults>("Parameters");
            // The third argument is the precision, 12 decimal places.
            Assert.Equal(384.0 / 220.0, fit.A2A[0], 12);
            Assert.Equal(1.1, fit.A2A[1], 12);
            Assert.Equal(2, log.Results.GetObject<NormPlotData>("NormPlot").N);
            // There is one label per development column, and Triangle has three columns.
            Assert.Equal(new[] { 12.0, 24.0, 36.0 }, log.Results.GetObject<HeaderDates>("Labels").DevDate);
        }

        /// <summary>
        /// The Hayne models reach the engine stand-in, whose error the engine layer reports to the
        /// log, and both fail without exhibits.
        /// </summary>
        [Theory]
        [InlineData("HayneFit", "MleFit", ModelStatusType.Failed)]
        [InlineData("HayneSim", "MleSimulate", ModelStatusType.Failed)]
        public async Task TheHayneModelsEndInTheEngineStandInsError(string operation, string function, ModelStatusType end)
        {
            // The fit arguments are extended with fit results and simulation options before the
            // Hayne operations run.
            var args = FitArguments();
            args.AddObject("FitResults", new ParameterResults());
            args.AddObject("Options", new SimulationOptions(7));
            var logFile = Path.Combine(Utilities.ConfigurationDir, Utilities.ApplicationName + ".Log");
            // This is the log length before the run, or 0 if the file doesn't exist yet. The
            // reader later seeks here, so only the text this run appended is searched.
            var logged = File.Exists(logFile) ? new FileInfo(logFile).Length : 0;

            var log = await Run(operation, args);

            Assert.Equal(end, log.End());
            // A failed run may have no result bag at all. The check passes either when there is
            // none or when the bag holds no "Exhibits" entry.
            Assert.False(log.Results != null && log.Results.TryGetObject<StandardExhibits>("Exhibits", out _));
            using (var reader = new StreamReader(logFile))
            {
                reader.BaseStream.Seek(logged, SeekOrigin.Begin);
                Assert.Contains("'" + function + "' needs the compiled MATLAB engine", reader.ReadToEnd());
            }
        }

        [Fact]
        public async Task AnOperationWithoutAHandlerGoesToTheEnginesRunService()
        {
            var log = await Run("RvmDiagnostics", new XmlDataBag { Source = "<xml><LOB0001_SheetName>Paid</LOB0001_SheetName></xml>" });

            Assert.Equal(ModelStatusType.Failed, log.End());
            // The engine's refusal is expected as the last message passed to the callback.
            Assert.Contains("'RunService' needs the compiled MATLAB engine", log.Messages[log.Messages.Count - 1]);
        }

        [Fact]
        public async Task RunCompilationAggregatesTwoSimulationFiles()
        {
            // A uniquely named directory keeps runs apart, and the finally block deletes it with
            // its contents even when an assertion fails.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "compilation-" + Guid.NewGuid())).FullName;
            try
            {
                // a.csv starts with a header row and b.csv has none. The numeric rows total 11,
                // 22, 33 in a and 55, 66, 77 in b.
                File.WriteAllText(Path.Combine(dir, "a.csv"), "AY2000,AY2001\n1,10\n2,20\n3,30\n");
                File.WriteAllText(Path.Combine(dir, "b.csv"), "5,50\n6,60\n7,70\n");
                var input = new XElement("xml",
                    new XElement("CompilationType", "Sum"),
                    new XElement("NumModels", 2),
                    new XElement("Input1_File", Path.Combine(dir, "a.csv")),
                    new XElement("Input2_File", Path.Combine(dir, "b.csv")),
                    new XElement("Percentiles", "0.5"),
                    new XElement("CorrCoefMatrix", "1,0;0,1"));

                // This calls the shared worker's engine directly, without ExecuteJob or the
                // callback.
                var compiled = _worker.Engine.RunCompilation(input.ToString());

                // WhenAny returns the delay task if the engine takes more than 90 seconds, so
                // Assert.Same fails instead of the test hanging.
                Assert.Same(compiled, await Task.WhenAny(compiled, Task.Delay(TimeSpan.FromSeconds(90))));
                var output = XElement.Parse(await compiled);
                Assert.Equal("1", output.Element("StatusFlag").Value);
                // Adding the two files' row totals gives 66, 88, 110. Their mean 88, sample
                // standard deviation 22, ratio 22/88 = 0.25, minimum 66, maximum 110 and median 88
                // match the expected string in order.
                Assert.Equal("88,22,0.25,66,110,88", output.Element("AGG0001_ReservesStatsTotal").Value);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// A compilation as the table library runs it (031 CompilationCollection.Run: the input of
        /// CompilationModel.SetElements as a "Compilation" request) comes back as the document
        /// CompilationJob reads, the source of the callback's bag; the job then loads it into the
        /// compilation's tables, which name WPF types and don't load under Mono.
        /// </summary>
        [Fact]
        public async Task ACompilationComesBackAsTheDocumentItsJobReads()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "compilation-" + Guid.NewGuid())).FullName;
            try
            {
                // Neither file has a header row here. The row totals are 11, 22, 33 and 44, 55,
                // 66, which add to 55, 77, 99.
                File.WriteAllText(Path.Combine(dir, "a.csv"), "1,10\n2,20\n3,30\n");
                File.WriteAllText(Path.Combine(dir, "b.csv"), "4,40\n5,50\n6,60\n");
                var compilation = new CompilationModel
                {
                    Name = "Total", CompilationType = CompilationType.Sum, Premiums = new[] { 100.0, 100.0 },
                    CsvFiles = new[] { Path.Combine(dir, "a.csv"), CompilationModel.CreateCsvName(Path.Combine(dir, "b.csv"), "B") },
                    CorrelationMatrix = new[,] { { 1.0, 0.0 }, { 0.0, 1.0 } },
                };
                var input = new XElement("xml");
                // SetElements hands each name and value to the callback, which appends them as a
                // child element, so the request document is built element by element.
                compilation.SetElements(new ProjectSettings { nExpoPeriods = 2, Percentiles = new[] { 0.5 } }, 1, (name, value) => input.Add(new XElement(name, value)));

                var log = await Run("Compilation", new XmlDataBag { Source = input.ToString() });

                Assert.Equal(ModelStatusType.Completed, log.End());
                // On completion the result bag's Source holds the output document as XML text.
                var output = XElement.Parse(log.Results.Source);
                Assert.Equal("1", output.Element("StatusFlag").Value);
                // For the sums 55, 77, 99 the expected values are mean 77, standard deviation 22,
                // ratio 22/77 = 2/7, minimum 55, maximum 99 and median 77.
                Assert.Equal(new[] { 77, 22, 2 / 7.0, 55, 99, 77 }, output.Element("AGG0001_ReservesStatsTotal").Value.Split(',').Select(double.Parse));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// The worker as 038 starts it, with a pipe name: it starts its engine, then stops where it
        /// opens the named pipe, which Mono's WCF cannot do.
        /// </summary>
        [Fact]
        public async Task TheWorkerProgramStartsAndStopsAtThePipe()
        {
            var exe = Path.Combine(Path.GetDirectoryName(typeof(LocalJobTests).Assembly.Location), "Solrotec.LossReserving.ML.Worker.exe");
            // The only argument after the executable is a new GUID, which serves as the pipe name.
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + Guid.NewGuid().ToString("N"))
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
            };
            using (var worker = Process.Start(start))
            {
                // The error stream is read asynchronously before waiting, so a full error pipe
                // can't stall the child while the test waits for it to exit.
                var error = worker.StandardError.ReadToEndAsync();
                // The wait is 60 seconds; on timeout the process is killed so it doesn't outlive
                // the test.
                if (!worker.WaitForExit(60000))
                {
                    worker.Kill();
                    throw new TimeoutException("the worker did not stop");
                }

                // A non-zero exit code and a trace naming the duplex channel types show where the
                // worker stopped.
                Assert.NotEqual(0, worker.ExitCode);
                var trace = await error;
                Assert.Contains("IDuplexSessionChannel", trace);
                Assert.Contains("LocalPipeChannel", trace);
            }
        }
    }
}
