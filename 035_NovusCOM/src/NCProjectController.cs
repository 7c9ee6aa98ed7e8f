using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Belnevan.Client.Common.Interfaces;
using Belnevan.Client.MIL.ServiceRequestLayer;
using Solrotec.LossReserving.UI.ViewModel;
using SyvaLio;

namespace NovusCOM
{
    /// <summary>
    /// The project controller of the automation clients (RunHelper, the data server): one project
    /// at a time, opened, changed, run and saved through 031's ProjectController without a window.
    /// The view models run in automation mode, so they ask nothing of the user.
    /// </summary>
    public class NCProjectController
    {
        protected ProjectController projectController;

        public NCProjectController()
        {
            ObjectManager.isFromAutomation = true;
            this.projectController = new ProjectController();
        }

        public bool LoadProject(string filename)
        {
            return this.projectController.LoadProject(filename);
        }

        public bool SaveProject(string filename)
        {
            return this.projectController.SaveProject(filename);
        }

        public void CloseProject()
        {
            this.projectController.CloseProject();
        }

        /// <summary>
        /// Runs the named model service (a ModelType name such as Mack or Bootstrap) on one segment,
        /// where the project's settings say (locally or on the server), and loads its results into
        /// the segment. True when the service completed and its results were loaded.
        /// </summary>
        public async Task<bool> RunService(string segmentName, string service)
        {
            var segment = this.GetSegment(segmentName);
            var model = (ModelType)Enum.Parse(typeof(ModelType), service, true);
            var data = ObjectManager.Instance.ProjectToNVPs(new List<string> { segment.UID });
            if (data == null)
                return false;

            var done = new TaskCompletionSource<bool>();
            ServiceRequests.ServiceStatus callback = (id, tag, results, messages, status) =>
            {
                switch (status)
                {
                    case ModelStatusType.EXECUTION_SUCCESSFUL:
                        done.TrySetResult(results?.Data != null && ObjectManager.Instance.UpdateProject(results.Data, segment.UID,
                            Enum.GetValues(typeof(TableExtension.eMethodTableTypesEx)).Cast<TableExtension.eMethodTableTypesEx>().ToArray()));
                        break;
                    case ModelStatusType.EXECUTION_ERROR:
                    case ModelStatusType.EXECUTION_CANCELED:
                    case ModelStatusType.PARSING_ERROR:
                        done.TrySetResult(false);
                        break;
                }
            };
            var request = new ServiceRequest(callback, CancellationToken.None, data, model, segment.UID,
                executeLocally: this.projectController.ProjectVM.Settings.RunLocal);
            if (!await ServiceRequests.Instance.ExecuteService(request))
                return false;

            return await done.Task;
        }

        /// <summary>
        /// Deletes the segment; returns an empty string (an unknown segment throws).
        /// </summary>
        public string RemoveSegment(string segmentName)
        {
            this.projectController.ProjectVM.DeleteSegment(this.GetSegment(segmentName));
            return string.Empty;
        }

        /// <summary>
        /// Copies a segment under a new name. Returns an empty string, or why it was not copied.
        /// </summary>
        public string CopySegment(string sourceName, string copyName)
        {
            var source = this.GetSegment(sourceName);
            return this.projectController.ProjectVM.CopySegment(sourceName, copyName, source.Description)
                ? string.Empty
                : "Segment '" + sourceName + "' could not be copied to '" + copyName + "'.";
        }

        /// <summary>
        /// Whether the segment takes part in a run: some model of it is selected to run.
        /// </summary>
        public bool GetLobRunInclude(string segmentName)
        {
            return this.GetSegment(segmentName).RequestedServicesForSegment().Length > 0;
        }

        public void RecalcSegments()
        {
            this.projectController.ProjectVM.RecalculateAllSegments();
        }

        /// <summary>
        /// The rank correlation of the aggregation (LOBAggr_CorrMatrixRHO) in the engine's matrix
        /// form, rows separated by ';' and values by ','.
        /// </summary>
        public string GetCorrMatrixDataPart()
        {
            return this.projectController.ProjectVM.Aggregation.LOBAggr_RankCorr.DataPart.N_ToMatrixString();
        }

        /// <summary>
        /// The exposure period type as the stochastic models name it ("Accident Period" or
        /// "Policy Period").
        /// </summary>
        public string GetPeriodType()
        {
            return this.projectController.ProjectVM.Settings.ExpoType.Stochastic;
        }

        public bool GetHasAllPrior()
        {
            return this.projectController.ProjectVM.Settings.IsFirstExpPerIncAllPrior;
        }

        public int GetLenLastCalPeriod()
        {
            return this.projectController.ProjectVM.Settings.LenLastCalPeriod;
        }

        public string GetValuationDate()
        {
            return this.projectController.ProjectVM.Settings.AsOfDate;
        }

        private Segment GetSegment(string name)
        {
            var segment = this.projectController.ProjectVM.Segments.FirstOrDefault(s => s.Name == name);
            if (segment == null)
                throw new ArgumentException("Segment '" + name + "' not found.");
            return segment;
        }
    }
}
