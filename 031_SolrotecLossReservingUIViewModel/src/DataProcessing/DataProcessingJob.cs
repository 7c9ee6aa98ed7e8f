/*
 * Tracks one remote model run on behalf of a UI task and turns its status callbacks into a single
 * awaitable outcome. The service reports progress through ServiceCallback. Intermediate statuses
 * copy the newest system message onto the task. Failed and abort statuses go to
 * UnsuccessfulCompletion. Completed goes to SuccessfulCompletion, which subclasses override.
 * Whoever waits on the job reads the outcome from completionSource. The two static helpers support
 * a diagnostic dump: DumpToString flattens a processor's plot data and results into labelled
 * comma-separated text, and Log appends text to a dump file whose size is capped.
 */
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Belnevan.Client.MIL.ServiceRequestLayer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Solrotec.LossReserving.UI.ViewModel.DataProcessing
{
    /// <summary>
    /// Base job for one model run; a fresh instance is needed per run because its completion source
    /// can be resolved only once.
    /// </summary>
    class DataProcessingJob
    {
        /// <summary>
        /// Fallback text that GetLastMessage returns when the service sends no messages; it is not
        /// assigned in this class, so it is null unless a subclass sets it.
        /// </summary>
        protected string initialMessage;
        /// <summary>
        /// The UI task whose Status shows progress; once ClearState nulls it, UpdateStatus silently
        /// does nothing.
        /// </summary>
        protected ITask _task;
        protected string renderId;

        /// <summary>
        /// Neither Local nor RunDataDump is read in this class; they default to true and false.
        /// </summary>
        public bool Local { get; set; } = true;
        public bool RunDataDump { get; set; } = false;

        /// <summary>
        /// Resolved at most once with the job's final status; a second SetResult would throw, which
        /// is why the error path uses TrySetResult.
        /// </summary>
        protected TaskCompletionSource<ModelStatusType> completionSource = new TaskCompletionSource<ModelStatusType>();

        public DataProcessingJob(ITask task)
        {
            // The "N" format gives 32 hex digits with no hyphens, so each job gets its own id.
            renderId = Guid.NewGuid().ToString("N");
            _task = task;
        }


        /// <summary>
        /// Every section is a header line holding the field path, then the values, then an "End
        /// &lt;path&gt;" line and a blank line. Array values each carry a trailing comma, so a
        /// CalrPer of {1.5, 2} becomes the line "1.5,2,". Numbers use the current culture's
        /// ToString format. Jagged arrays are written one row per line. Each row ends with a bare
        /// "\n" rather than Environment.NewLine.
        /// </summary>
        protected static void DumpToString<T>(DataProcessorBase<T> dataTransform, StringBuilder sb)
        {
            sb.AppendLine("PlotData.CalrPer"); ;
            foreach (double item in dataTransform.PlotData.CalrPer)
                sb.Append(item.ToString() + ",");
            sb.AppendLine("");

            sb.AppendLine("End PlotData.CalrPer");
            sb.AppendLine("");
            sb.AppendLine("PlotData.DevlPer");
            foreach (double item in dataTransform.PlotData.DevlPer)
                sb.Append(item.ToString() + ",");
            sb.AppendLine("");

            sb.AppendLine("End PlotData.DevlPer");
            sb.AppendLine("");
            sb.AppendLine("PlotData.ExpoPer");
            foreach (double item in dataTransform.PlotData.ExpoPer)
                sb.Append(item.ToString() + ",");
            sb.AppendLine("");

            sb.AppendLine("End PlotData.ExpoPer");
            sb.AppendLine("");
            sb.AppendLine("PlotData.MeanResidCalr");
            foreach (double item in dataTransform.PlotData.MeanResidCalr)
                sb.Append(item.ToString() + ",");
            sb.AppendLine("");

            sb.AppendLine("End PlotData.MeanResidCalr");
            sb.AppendLine("");
            sb.AppendLine("PlotData.MeanResidDevl");
            foreach (double item in dataTransform.PlotData.MeanResidDevl)
                sb.Append(item.ToString() + ",");
            sb.AppendLine("");

            sb.AppendLine("End PlotData.MeanResidDevl");
            sb.AppendLine("");
            sb.AppendLine("PlotData.MeanResidDevl");
            foreach (double item in dataTransform.PlotData.MeanResidDevl)
                sb.Append(item.ToString() + ",");
            sb.AppendLine("");

            sb.AppendLine("End PlotData.MeanResidDevl");
            sb.AppendLine("");
            sb.AppendLine("PlotData.MeanResidExpo");
            foreach (double item in dataTransform.PlotData.MeanResidExpo)
                sb.Append(item.ToString() + ",");
            sb.AppendLine("");

            sb.AppendLine("End PlotData.MeanResidExpo");
            sb.AppendLine("");
            sb.AppendLine("PlotData.PredIncTri");
            foreach (double item in dataTransform.PlotData.PredIncTri)
                sb.Append(item.ToString() + ",");
            sb.AppendLine("");

            sb.AppendLine("End PlotData.PredIncTri");
            sb.AppendLine("");
            sb.AppendLine("PlotData.Residuals");
            foreach (double item in dataTransform.PlotData.Residuals)
                sb.Append(item.ToString() + ",");
            sb.AppendLine("");

            sb.AppendLine("End PlotData.Residuals");
            sb.AppendLine("");
            // NormPlotData sections follow the same layout, ending with three scalar fields.
            sb.AppendLine("NormPlotData.Line1");
            foreach (double item in dataTransform.NormPlotData.Line1)
                sb.Append(item.ToString() + ",");
            sb.AppendLine("");

            sb.AppendLine("End NormPlotData.Line1");
            sb.AppendLine("");
            sb.AppendLine("NormPlotData.Line2");
            foreach (double item in dataTransform.NormPlotData.Line2)
                sb.Append(item.ToString() + ",");
            sb.AppendLine("");

            sb.AppendLine("End NormPlotData.Line2");
            sb.AppendLine("");
            sb.AppendLine("NormPlotData.LineX");
            foreach (double item in dataTransform.NormPlotData.LineX)
                sb.Append(item.ToString() + ",");
            sb.AppendLine("");

            sb.AppendLine("End NormPlotData.LineX");
            sb.AppendLine("");
            sb.AppendLine("NormPlotData.LineY");
            foreach (double item in dataTransform.NormPlotData.LineY)
                sb.Append(item.ToString() + ",");
            sb.AppendLine("");

            sb.AppendLine("End NormPlotData.LineY");
            sb.AppendLine("");
            sb.AppendLine("NormPlotData.PValue");
            // Scalar sections write the single value with no trailing comma.
            sb.Append(dataTransform.NormPlotData.PValue.ToString());
            sb.AppendLine("");
            sb.AppendLine("End NormPlotData.PValue");
            sb.AppendLine("");
            sb.AppendLine("NormPlotData.RSqr");
            sb.Append(dataTransform.NormPlotData.RSqr.ToString());
            sb.AppendLine("");

            sb.AppendLine("End NormPlotData.RSqr");
            sb.AppendLine("");
            sb.AppendLine("NormPlotData.N");
            sb.Append(dataTransform.NormPlotData.N.ToString());
            sb.AppendLine("");

            sb.AppendLine("End NormPlotData.N");
            sb.AppendLine("");
            sb.AppendLine("BoxPlotData.OutlierList");
            // Rows come from the outer length and columns from the length of row 0, so each row is
            // written with as many entries as the first row has.
            for (int i = 0; i < dataTransform.BoxPlotData.OutlierList.Length; i++)
            {
                for (int j = 0; j < dataTransform.BoxPlotData.OutlierList[0].Length; j++)
                    sb.Append(dataTransform.BoxPlotData.OutlierList[i][j].ToString() + ",");
                sb.Append("\n");
            }
            sb.AppendLine("");

            sb.AppendLine("End BoxPlotData.OutlierList");
            sb.AppendLine("");
            sb.AppendLine("BoxPlotData.PlotInfo");
            for (int i = 0; i < dataTransform.BoxPlotData.PlotInfo.Length; i++)
            {
                for (int j = 0; j < dataTransform.BoxPlotData.PlotInfo[0].Length; j++)
                    sb.Append(dataTransform.BoxPlotData.PlotInfo[i][j].ToString() + ",");
                sb.Append("\n");
            }
            sb.AppendLine("");

            sb.AppendLine("End BoxPlotData.PlotInfo");
            sb.AppendLine("");
            // Results sections mix flat arrays, jagged matrices and, at the end, four scalars
            // (Aic, Bic, Mu, Sigma).
            sb.AppendLine("Results.A2A");
            foreach (double item in dataTransform.Results.A2A)
                sb.Append(item.ToString() + ",");
            sb.AppendLine("");

            sb.AppendLine("End Results.A2A");
            sb.AppendLine("");
            sb.AppendLine("Results.Covariance");
            for (int i = 0; i < dataTransform.Results.Covariance.Length; i++)
            {
                for (int j = 0; j < dataTransform.Results.Covariance[0].Length; j++)
                    sb.Append(dataTransform.Results.Covariance[i][j].ToString() + ",");
                sb.Append("\n");
            }
            sb.AppendLine("");

            sb.AppendLine("End Results.Covariance");
            sb.AppendLine("");
            sb.AppendLine("Results.CumTriAdj");
            for (int i = 0; i < dataTransform.Results.CumTriAdj.Length; i++)
            {
                for (int j = 0; j < dataTransform.Results.CumTriAdj[0].Length; j++)
                    sb.Append(dataTransform.Results.CumTriAdj[i][j].ToString() + ",");
                sb.Append("\n");
            }
            sb.AppendLine("");

            sb.AppendLine("End Results.CumTriAdj");
            sb.AppendLine("");
            sb.AppendLine("Results.IncTriAdj");
            for (int i = 0; i < dataTransform.Results.IncTriAdj.Length; i++)
            {
                for (int j = 0; j < dataTransform.Results.IncTriAdj[0].Length; j++)
                    sb.Append(dataTransform.Results.IncTriAdj[i][j].ToString() + ",");
                sb.Append("\n");
            }
            sb.AppendLine("");

            sb.AppendLine("End Results.IncTriAdj");
            sb.AppendLine("");
            sb.AppendLine("Results.LinkRatios");
            for (int i = 0; i < dataTransform.Results.LinkRatios.Length; i++)
            {
                for (int j = 0; j < dataTransform.Results.LinkRatios[0].Length; j++)
                    sb.Append(dataTransform.Results.LinkRatios[i][j].ToString() + ",");
                sb.Append("\n");
            }
            sb.AppendLine("");

            sb.AppendLine("End Results.LinkRatios");
            sb.AppendLine("");
            sb.AppendLine("Results.PredIncTri");
            for (int i = 0; i < dataTransform.Results.PredIncTri.Length; i++)
            {
                for (int j = 0; j < dataTransform.Results.PredIncTri[0].Length; j++)
                    sb.Append(dataTransform.Results.PredIncTri[i][j].ToString() + ",");
                sb.Append("\n");
            }
            sb.AppendLine("");

            sb.AppendLine("End Results.PredIncTri");
            sb.AppendLine("");
            sb.AppendLine("Results.PredIncVar");
            for (int i = 0; i < dataTransform.Results.PredIncVar.Length; i++)
            {
                for (int j = 0; j < dataTransform.Results.PredIncVar[0].Length; j++)
                    sb.Append(dataTransform.Results.PredIncVar[i][j].ToString() + ",");
                sb.Append("\n");
            }
            sb.AppendLine("");

            sb.AppendLine("End Results.PredIncVar");
            sb.AppendLine("");
            sb.AppendLine("Results.RelativeRange");
            foreach (double item in dataTransform.Results.RelativeRange)
                sb.Append(item.ToString() + ",");
            sb.AppendLine("");

            sb.AppendLine("End Results.RelativeRange");
            sb.AppendLine("");
            sb.AppendLine("Results.RelativeStDev");
            foreach (double item in dataTransform.Results.RelativeStDev)
                sb.Append(item.ToString() + ",");
            sb.AppendLine("");

            sb.AppendLine("End Results.RelativeStDev");
            sb.AppendLine("");
            sb.AppendLine("Results.Residuals");
            for (int i = 0; i < dataTransform.Results.Residuals.Length; i++)
            {
                for (int j = 0; j < dataTransform.Results.Residuals[0].Length; j++)
                    sb.Append(dataTransform.Results.Residuals[i][j].ToString() + ",");
                sb.Append("\n");
            }
            sb.AppendLine("");

            sb.AppendLine("End Results.Residuals");
            sb.AppendLine("");
            sb.AppendLine("Results.StDevA2ADataO");
            foreach (double item in dataTransform.Results.StDevA2ADataO)
                sb.Append(item.ToString() + ",");
            sb.AppendLine("");

            sb.AppendLine("End Results.StDevA2ADataO");
            sb.AppendLine("");
            sb.AppendLine("Results.Aic");
            // Information-criterion and distribution scalars are written one value per section,
            // like the NormPlotData scalars above.
            sb.Append(dataTransform.Results.Aic.ToString());
            sb.AppendLine("");

            sb.AppendLine("End Results.Aic");
            sb.AppendLine("");
            sb.AppendLine("Results.Bic");
            sb.Append(dataTransform.Results.Bic.ToString());
            sb.AppendLine("");

            sb.AppendLine("End Results.Bic");
            sb.AppendLine("");
            sb.AppendLine("Results.Mu");
            sb.Append(dataTransform.Results.Mu.ToString());
            sb.AppendLine("");

            sb.AppendLine("End Results.Mu");
            sb.AppendLine("");
            sb.AppendLine("Results.Sigma");
            sb.Append(dataTransform.Results.Sigma.ToString());
            sb.AppendLine("");

            sb.AppendLine("End Results.Sigma");
            sb.AppendLine("");
        }
        /// <summary>
        /// Appends one timestamped entry to a dump file in the user's Documents\Belnevan folder.
        /// Model type "M" selects MackDataDump.csv; any other value selects HayneDataDump.csv.
        /// Every exception is swallowed, so a failed dump never interrupts a job.
        /// </summary>
        public static void Log(string Msg, string modelType)
        {
            try
            {
                // SpecialFolder.Personal is the user's Documents folder on Windows; the Belnevan
                // subfolder is created if absent.
                string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Belnevan");

                string fname = modelType == "M" ? "MackDataDump.csv" : "HayneDataDump.csv";

                string strFileName = System.IO.Path.Combine(path, fname);
                System.IO.Directory.CreateDirectory(path);
                // Creating an empty file first means the size check below runs only against a file
                // that already existed.
                if (!System.IO.File.Exists(strFileName))
                {
                    System.IO.File.Create(strFileName).Close();
                }
                else
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(strFileName);
                    // A file over 10,000,000 bytes is deleted and recreated empty before the
                    // append. The dump therefore stays near that size plus one entry, but older
                    // entries are lost at once, not trimmed.
                    if (fi.Length > 10000000)
                    {
                        System.IO.File.Delete(strFileName);
                        System.IO.File.Create(strFileName).Close();
                    }
                }
                // Each entry is the local timestamp, " --> ", the message, CRLF, then a dashed
                // separator line and CRLF.
                System.IO.File.AppendAllText(strFileName, DateTime.Now.ToString() + " --> " + Msg + "\r\n-----------------------------------------------------------------------\r\n");
            }
            catch (Exception)
            {
                // do nothing
            }
        }

        /// <summary>
        /// The engine id and tag arguments are not used here; only status, results and messages
        /// drive the outcome.
        /// </summary>
        protected void ServiceCallback(string renderengineid, object renderenginetag, IDataBag results,
                    List<string> systemmessages, ModelStatusType status)
        {
            try
            {
                switch (status)
                {
                    case ModelStatusType.Initializing:
                    case ModelStatusType.Extracting:
                    case ModelStatusType.Processing:
                        // Intermediate states only refresh the task's status text; the job stays
                        // pending.
                        UpdateStatus(status, GetLastMessage(systemmessages));
                        break;
                    case ModelStatusType.Failed:
                    case ModelStatusType.Aborting:
                    case ModelStatusType.Aborted:
                        UnsuccessfulCompletion(status, systemmessages);
                        break;
                    case ModelStatusType.Completed:
                        SuccessfulCompletion(results, status, systemmessages);
                        break;
                    // Idle changes nothing, neither the task text nor the completion source.
                    case ModelStatusType.Idle:
                        break;
                }
            }
            catch (Exception ex)
            {
                // An exception while handling a terminal status ends the job as failed, so Execute
                // does not wait for good.
                ErrorHandler.Report("Error", ex);
                // A status that could still end the job resolves it as Failed here. If the source
                // is already set, TrySetResult leaves it unchanged, so an earlier result wins.
                if (status == ModelStatusType.Failed || status == ModelStatusType.Aborting ||
                    status == ModelStatusType.Aborted || status == ModelStatusType.Completed)
                    completionSource.TrySetResult(ModelStatusType.Failed);
            }
        }

        /// <summary>
        /// The base does nothing. For a Completed status, completionSource is resolved only if an
        /// override sets it.
        /// </summary>
        protected virtual void SuccessfulCompletion(IDataBag results, ModelStatusType status, List<string> systemmessages)
        {
        }

        /// <summary>
        /// The order matters. The final message is written while _task is still set, ClearState
        /// then drops the task, and only then is the result published. A second terminal callback
        /// makes SetResult throw, and ServiceCallback's catch handles that.
        /// </summary>
        protected virtual void UnsuccessfulCompletion(ModelStatusType status, List<string> systemmessages)
        {
            UpdateStatus(status, GetLastMessage(systemmessages));
            ClearState();
            // Report that analysis is completed
            completionSource.SetResult(status);
        }

        /// <summary>
        /// The base ignores the status argument and only shows msg; overrides can use the status
        /// too.
        /// </summary>
        protected virtual void UpdateStatus(ModelStatusType status, string msg)
        {
            if (_task != null)
            {
                _task.Status = msg;
            }
        }

        /// <summary>
        /// Returns the newest message. For example, {"Extracting", "Step 2"} gives "Step 2", while
        /// null or an empty list gives initialMessage.
        /// </summary>
        protected string GetLastMessage(List<string> systemmessages)
        {
            if (systemmessages != null && systemmessages.Count > 0)
                return systemmessages[systemmessages.Count - 1];

            return initialMessage;
        }

        /// <summary>
        /// Virtual so subclasses can release more references; after this call, status updates no
        /// longer reach the task.
        /// </summary>
        protected virtual void ClearState()
        {
            // Clear the state so we no longer keep the reference
            _task = null;
        }
    }
}
