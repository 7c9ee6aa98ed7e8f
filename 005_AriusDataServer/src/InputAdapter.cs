/*
 * Reads and writes an input triangle as an exposure-by-development object grid. Each public call
 * first runs PrepareModel, which parses partref into two instance flags: cumulative versus
 * incremental table, and whether blanks are ignored. The protected overloads then choose the table
 * from those flags. Reads come from the input model itself. Writes go to the override column of an
 * auto-selector when the segment's summary report or the model provides one, and to the input
 * model otherwise.
 */
using System;
using System.Linq;

using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;

namespace AriusDataServer
{
    internal class InputAdapter : DataAdapter
    {
        private readonly ISegmentModel _segment;
        readonly IInputModel _model;

        public InputAdapter(ISegmentModel segment, IInputModel model)
        {
            this._segment = segment;
            this._model = model;
        }

        public override object GetData(object partref)
        {
            this.PrepareModel(partref);
            return this.GetData(_model);
        }
        
        protected object GetData(IInputModel series)
        {
            if (series == null)
                return null;

            int e = series.ExposureAxis.Count;
            int d = series.DevelopmentAxis.Count;

            object[,] data = new object[e, d];
            // Prefers the table the flag asks for and falls back to the other one when that table
            // is null.
            IDataTable table = this._cumulative
                ? series.Cumulative ?? series.Incremental
                : series.Incremental ?? series.Cumulative;

            for (int iExposure = 0; iExposure < e; iExposure++)
                for (int iDevelopment = 0; iDevelopment < d; iDevelopment++)
                    data[iExposure, iDevelopment] = new double?(table.GetValue(iExposure, iDevelopment)).GetValueForExcel();

            return data;
        }


        int TableId { get { return this._model.CatalogRef.RPID; } }

        public override bool SetData(object partref, object value)
        {
            this.PrepareModel(partref);
            // Writes target the adapter built by GetAutoSelectModel when there is one, and the
            // input model only otherwise.
            return this.SetData(this.GetAutoSelectModel() ?? this._model, value);
        }

        protected bool SetData(IInputModel series, object value)
        {
            if (series == null)
                return false;

            int e = series.ExposureAxis.Count;
            int d = series.DevelopmentAxis.Count;

            IDataTable table = this._cumulative
                ? series.Cumulative ?? series.Incremental
                : series.Incremental ?? series.Cumulative;

            // BeginUpdate runs before the type check, so a non-array value still passes through
            // EndUpdate in finally before false is returned.
            series.BeginUpdate();
            try
            {
                var array = value as Array;
                if (array == null)
                    return false;

                var helper = new ArrayHelper(array, true);
                for (int iExposure = 0; iExposure < e; iExposure++)
                {
                    for (int iDevelopment = 0; iDevelopment < d; iDevelopment++)
                    {
                        // Locked cells keep their values. Blank cells become NaN unless
                        // IgnoreBlanks is set, in which case they are skipped.
                        if (table.GetCellState(iExposure, iDevelopment) == CellState.NotLocked)
                        {
                            double? v = helper.GetValueFromExcel(iExposure, iDevelopment);
                            if (!this.IgnoreBlanks || v.HasValue)
                                table.SetValue(iExposure, iDevelopment, v.GetValueOrDefault(double.NaN));
                        }
                    }
                }
            }
            finally
            {
                series.EndUpdate();
            }
            return true;
        }

        /// <summary>
        /// Looks up the summary report for this input's table id, falling back to the input model
        /// itself when it is also an IMethodModel. Without an auto-selector there is nothing to
        /// redirect to, so null is returned. Otherwise the override column is wrapped as an input
        /// model on the input's own axes.
        /// </summary>
        private IInputModel GetAutoSelectModel()
        {
            IMethodModel model = this._segment.GetSummaryReportForInput(this.TableId) ?? this._model as IMethodModel;
            if (model == null || model.AutoSelector == null)
                return null;

            return new MethodColumnToInputAdapter(model, model.AutoSelector.Override, this._model.ExposureAxis, this._model.DevelopmentAxis);
        }

        /// <summary>
        /// Resets both flags on every call, so settings never carry over between calls. Tokens
        /// apply left to right and later ones win: "cumulative,ignoreblanks" reads the cumulative
        /// table and skips blanks, while "cumulative,incremental" ends up incremental. An empty
        /// token also selects incremental, and unknown tokens are ignored.
        /// </summary>
        private void PrepareModel(object partref)
        {
            this._cumulative = false;
            this.IgnoreBlanks = false;

            var str = partref as string;
            if (str != null)
            {
                var tokens = str.Split(',');
                foreach (var token in tokens)
                {
                    if (token.EqualIgnoreCase("cumulative"))
                        this._cumulative = true;
                    else if (token.EqualIgnoreCase("incremental") || token == string.Empty)
                        this._cumulative = false;
                    else if (token.EqualIgnoreCase("ignoreblanks"))
                        this.IgnoreBlanks = true;
                }
            }
        }

        /// <summary>
        /// Per-instance state set by PrepareModel and read by the protected GetData and SetData
        /// overloads.
        /// </summary>
        bool _cumulative;

        public override object GetColumnLabels(object partref)
        {
            return AxisHelper.GetLabels(this._model.DevelopmentAxis).ToArray();
        }
    }
}
