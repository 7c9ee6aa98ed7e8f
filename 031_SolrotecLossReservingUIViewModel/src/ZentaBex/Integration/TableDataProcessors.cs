/*
 * Turns Prirebex model objects into jagged double arrays, or a single double, for ZentaBex, each
 * with a HasData flag. TableDataProcessor fills its arrays only when LoadData is called; the other
 * processors fill theirs in the constructor. Row sizes for tables come from the TableShape, except
 * when an axis of the model has a single entry.
 */
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration
{
    /// <summary>
    /// Provides static data in a form ZentaBex can handle.
    /// </summary>
    public class TableDataProcessor
    {
        private readonly global::ZentaBex.DesktopIntegration.Dtos.TableShape _shape;

        public TableDataProcessor(global::ZentaBex.DesktopIntegration.Dtos.TableShape shape)
        {
            _shape = shape;
        }

        public double[][] Data { get; private set; }

        public bool HasData { get; private set; }

        public double[][] Incremental { get; private set; }

        public void LoadData(Prirebex.Model.Interface.IInputModel model)
        {
            // Two separate sets of row buffers are built, one filled by CopyTo with false for
            // Incremental and one with true for Data, so the two properties never share arrays.
            var lengths = GetRowLengths(model);
            var data = lengths.Select((int l) => new double[l]).ToArray();
            model.CopyTo(data, false);
            Incremental = data;
            data = lengths.Select((int l) => new double[l]).ToArray();
            model.CopyTo(data, true);
            this.Data = data;
            HasData = true;
        }

        private int[] GetRowLengths(Prirebex.Model.Interface.IInputModel model)
        {
            // With one development entry, each shape row becomes length 1, so RowLengths {3, 2, 1}
            // gives {1, 1, 1}.
            if (model.DevelopmentAxis.Count == 1)
            {
                return _shape.RowLengths.Select((int l) => 1).ToArray();
            }
            if (model.ExposureAxis.Count == 1)
            {
                // With one exposure entry, a single row as long as the development axis is used;
                // with four development entries this is {4}.
                return new[] { model.DevelopmentAxis.Count };
            }
            // Otherwise the shape's own RowLengths array is returned as it is, not copied.
            return _shape.RowLengths;
        }
    }

    /// <summary>
    /// Provides method ultimates in a form ZentaBex can handle.
    /// </summary>
    public class MethodUltimateTableDataProcessor
    {
        private readonly double[][] _data;

        public MethodUltimateTableDataProcessor(Prirebex.Model.Interface.IMethodModel methodModel)
        {
            _data = InitData(methodModel);
        }

        public double[][] Data => _data;

        public bool HasData { get; private set; }

        protected double[][] InitData(Prirebex.Model.Interface.IMethodModel methodModel)
        {
            var data = new double[methodModel.Axis.Count];
            // HasData is whatever GetUltimate reports, but the single row, sized to the axis, is
            // returned either way.
            HasData = methodModel.GetUltimate(data);
            return new[] { data };
        }
    }

    /// <summary>
    /// Implements a scalar data processor.
    /// </summary>
    public class ScalarTableDataProcessor
    {
        private double _data;

        public ScalarTableDataProcessor(Prirebex.Model.Interface.IScalarModel model)
        {
            _data = InitData(model);
        }

        public double Data => _data;

        public bool HasData { get; private set; }

        protected double InitData(Prirebex.Model.Interface.IScalarModel model)
        {
            // A scalar always counts as having data, whatever Value holds.
            HasData = true;
            return model.Value;
        }
    }

    public class ComparisonOfUltimatesReportUltimateTableDataProcessor
    {
        private readonly double[][] _data;
        private readonly Prirebex.Model.Interface.IMethodModel _methodModel;

        public ComparisonOfUltimatesReportUltimateTableDataProcessor(Prirebex.Model.Interface.IMethodModel methodModel)
        {
            _methodModel = methodModel;
            _data = InitData();
        }

        public double[][] Data => _data;

        public bool HasData { get; private set; }

        protected double[][] InitData()
        {
            var data = new double[_methodModel.Axis.Count];
            // Without an AutoSelector, or with an empty axis, the row keeps its default zeros and
            // HasData stays false.
            if (_methodModel.AutoSelector != null)
            {
                for (int d = 0; d < _methodModel.Axis.Count; d++)
                {
                    var value = (double)_methodModel.AutoSelector.Target.GetValue(d);
                    HasData = true;
                    data[d] = value;
                }
            }
            return new[] { data };
        }
    }
}
