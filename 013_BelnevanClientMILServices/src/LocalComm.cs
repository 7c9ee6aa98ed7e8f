/*
 * Runs a named model service for the client and reports the outcome through a status, a list of
 * messages and an output bag. ExecuteService first looks the name up in a case-insensitive static
 * table that routes four names to in-process methods. Any other name is sent as text through
 * Services.RunService, using a configuration template with the name filled in. Each path sets
 * Status, and the boolean ExecuteService returns is derived from Status alone. The caller must set
 * ServiceName, InputXML and Output before calling.
 */
using Belnevan.Client.Common.Interfaces;
using System;
using System.Collections.Generic;

namespace Belnevan.Client.MIL.Services
{
    /// <summary>
    /// Holds the inputs and results of one service run; Output receives results and must be
    /// assigned by the caller, since nothing here creates it.
    /// </summary>
    public class LocalComm
    {
        public string ServiceName { get; set; }

        public IDataBag InputXML { get; set; }

        /// <summary>
        /// Starts at Initial; only ExecuteService and the mapped methods change it, to Success or
        /// Failure.
        /// </summary>
        public ModelStatusType Status { get; private set; }

        /// <summary>
        /// Filled only from exceptions and from failed external responses; the mapped fit and
        /// simulation paths add nothing when they fail.
        /// </summary>
        public List<string> StatusMessages { get; private set; }

        public IResponse Output { get; set; }

        public bool ExecuteService()
        {
            try
            {
                // A null ServiceName makes TryGetValue throw ArgumentNullException, which the
                // catch below turns into a failure with the exception text.
                if (serviceMap.TryGetValue(ServiceName, out var action))
                {
                    // The action's boolean is ignored; the mapped method's effect on Status
                    // decides the return value.
                    action(this);
                }
                else
                {
                    // Case-insensitive comparison, so "macksimulation" is also renamed; the new
                    // name stays in ServiceName after the call.
                    if (string.Compare(ServiceName, "MackSimulation", true) == 0) ServiceName = "RvmBootstrap";
                    // Every occurrence of the placeholder in the configuration template is
                    // replaced by the service name.
                    string input = Belnevan.Client.Common.MatlabConfiguration.MatlabConfigXML.Replace("_SERVICENAME_", ServiceName);
                    string strOut = Services.RunService(InputXML.Source, input);
                    // Success needs a flag element with value 1 that appears after the first
                    // character; a null, empty or flagless response takes the failure branch.
                    if (!string.IsNullOrEmpty(strOut) && strOut.IndexOf(@"<StatusFlag>1</StatusFlag>") > 0)
                    {
                        Status = ModelStatusType.Success;
                        Output.AddObject<string>("xml", strOut);
                    }
                    else
                    {
                        Status = ModelStatusType.Failure;
                        // An empty "xml" entry is still added, so readers of Output find the key
                        // on failure too.
                        Output.AddObject<string>("xml", "");
                        string openingTag = @"<StatusMessage>";
                        // The message is the text between the first opening and closing
                        // StatusMessage tags. For example, if the opening tag starts at index 10,
                        // then messageStart = 10 + 15 = 25. If the closing tag is at 40, then messageLength = 15
                        // characters. Anything that throws while reading this text is caught below
                        // and reported as a failure.
                        int messageStart = strOut.IndexOf(openingTag) + openingTag.Length;
                        string closingTag = @"</StatusMessage>";
                        int messageLength = strOut.IndexOf(closingTag) - messageStart;
                        var msg = strOut.Substring(messageStart, messageLength);
                        StatusMessages.Add(@"Matlab message:" + msg);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached from either path, including null InputXML or Output, which throw on
                // first use.
                Status = ModelStatusType.Failure;
                StatusMessages.Add(ex.ToString());
            }
            // For example, a mapped method that set Failure makes this return false, whatever that
            // method itself returned.
            if (Status == ModelStatusType.Success) return true;
            return false;
        }

        static LocalComm()
        {
            // OrdinalIgnoreCase lets "haynefit" and "HAYNEFIT" reach the same method; the table is
            // built once per process and shared by all instances.
            serviceMap = new Dictionary<string, Func<LocalComm, bool>>(StringComparer.OrdinalIgnoreCase)
            {
                { "HayneFit", (c) => c.ExecuteHayneFit() },
                { "HayneSim", (c) => c.ExecuteHayneSim() },
                { "MackFit", (c) => c.ExecuteMackFit() },
                { "Compilation", (c) => c.ExecuteCompilationAggregation() }
            };
        }

        public LocalComm()
        {
            StatusMessages = new List<string>();
            Status = ModelStatusType.Initial;
        }
        private static readonly Dictionary<string, Func<LocalComm, bool>> serviceMap;

        private bool ExecuteMackFit()
        {
            var rvmData = InputXML.GetObject<RVMService.SegmentData>("Data");
            var rvmParam = InputXML.GetObject<RVMService.Parameterization>("Parameters");

            var services = new Services();
            RVMService.BasePlotData basePlot;
            RVMService.NormPlotData normPlot;
            RVMService.BoxPlotData boxPlot;
            RVMService.HeaderDates headers;

            Services.RunTimeStatus status;
            RVMService.ParameterResults fitResults;
            string logFitResults;

            bool result;

            // The && chain short-circuits: graphs run only after a successful fit, and labels only
            // after the graphs, with each step overwriting status. The run status and log text are
            // discarded.
            if (services.ExecuteMackFit(out fitResults, out logFitResults, rvmData, rvmParam, out status)
                && services.ExecuteStandardGraphs(out basePlot, out normPlot, out boxPlot, rvmData, fitResults, out status, "MackFit")
                && services.ExecuteLabels(out headers, rvmData, out status))
            {
                // Results are added only when all three steps succeed, so a failed run leaves
                // Output without partial plots.
                Output.AddObject<RVMService.BasePlotData>("BasePlot", basePlot);
                Output.AddObject<RVMService.NormPlotData>("NormPlot", normPlot);
                Output.AddObject<RVMService.BoxPlotData>("BoxPlot", boxPlot);
                Output.AddObject<RVMService.HeaderDates>("Labels", headers);
                Output.AddObject<RVMService.ParameterResults>("Parameters", fitResults);

                Status = ModelStatusType.Success;
                result = true;
            }
            else
            {
                Status = ModelStatusType.Failure;
                result = false;
            }

            return result;
        }

        private bool ExecuteHayneFit()
        {
            var rvmData = InputXML.GetObject<RVMService.SegmentData>("Data");
            var rvmParam = InputXML.GetObject<RVMService.Parameterization>("Parameters");

            var services = new Services();
            RVMService.BasePlotData basePlot;
            RVMService.NormPlotData normPlot;
            RVMService.BoxPlotData boxPlot;
            RVMService.HeaderDates headers;

            Services.RunTimeStatus status;
            RVMService.ParameterResults fitResults;
            string logFitResults;

            bool result;

            // Same sequence as ExecuteMackFit, with a different fit call and graph tag; exceptions
            // here are caught by ExecuteService.
            if (services.ExecuteHayneMLEFit(out fitResults, out logFitResults, rvmData, rvmParam, out status)
                && services.ExecuteStandardGraphs(out basePlot, out normPlot, out boxPlot, rvmData, fitResults, out status, "HayneMLEFit")
                && services.ExecuteLabels(out headers, rvmData, out status))
            {
                Output.AddObject<RVMService.BasePlotData>("BasePlot", basePlot);
                Output.AddObject<RVMService.NormPlotData>("NormPlot", normPlot);
                Output.AddObject<RVMService.BoxPlotData>("BoxPlot", boxPlot);
                Output.AddObject<RVMService.HeaderDates>("Labels", headers);
                Output.AddObject<RVMService.ParameterResults>("Parameters", fitResults);

                Status = ModelStatusType.Success;
                result = true;
            }
            else
            {
                Status = ModelStatusType.Failure;
                result = false;
            }

            return result;
        }

        private bool ExecuteHayneSim()
        {
            var rvmData = InputXML.GetObject<RVMService.SegmentData>("Data");
            var rvmParam = InputXML.GetObject<RVMService.Parameterization>("Parameters");
            // The simulation also needs fit parameters, which the caller supplies in the input bag
            // under "FitResults".
            var rvmFitParam = InputXML.GetObject<RVMService.ParameterResults>("FitResults");
            var rvmSimOptions = InputXML.GetObject<RVMService.SimulationOptions>("Options");

            var services = new Services();
            RVMService.StandardExhibits exhibits;
            Services.RunTimeStatus status;
            string logResults;

            bool result;

            if (services.ExecuteHayneMleSimulate(out exhibits, out logResults, out status,
                rvmData, rvmParam, rvmSimOptions, rvmFitParam))
            {
                // Only the exhibits go into Output; the log text and run status are dropped.
                Output.AddObject<RVMService.StandardExhibits>("Exhibits", exhibits);

                Status = ModelStatusType.Success;
                result = true;
            }
            else
            {
                Status = ModelStatusType.Failure;
                result = false;
            }

            return result;
        }

        private bool ExecuteCompilationAggregation()
        {
            // This path handles its own exceptions, so the catch in ExecuteService never sees
            // aggregation errors, though the messages still get recorded.
            try
            {
                // The aggregator receives the raw Source of the input bag rather than typed
                // objects.
                var resultXML = CompilationService.CompilationAggregator.RunAggregation(InputXML.Source);

                Output.AddObject<string>("xml", resultXML);
                Status = ModelStatusType.Success;

                return true;
            }
            catch (Exception ex)
            {
                Status = ModelStatusType.Failure;
                StatusMessages.Add(ex.ToString());

                return false;
            }
        }
    }
}
