/*
 * In-memory test doubles for the model layer. FakeInputAdapter holds an engine input table in a
 * two-dimensional array, and Fakes builds Moq mocks of a segment and of a method adapter. Tests
 * drive change notifications by calling OnNext on UpdatedSubject or on a method's subject, and can
 * hook Written to react to every cell write. The mocked segment runs scheduled delayed work at
 * once when its predicate allows, so the effects of a model change are visible as soon as the call
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using Moq;
using Prirebex.Model.Interface;

namespace Prirebex.Model.ReservePro.Tests
{
    /// <summary>
    /// An engine table kept in an array (cumulative values); column -1 is the last column.
    /// </summary>
    internal class FakeInputAdapter : IInputAdapter
    {
        /// <summary>
        /// Cumulative values indexed [exposure, development]. Incremental values are derived from
        /// neighbouring columns on both read and write.
        /// </summary>
        public readonly double[,] Values;
        /// <summary>
        /// The adapter never raises updates itself; tests call OnNext on this subject.
        /// </summary>
        public readonly Subject<TableUpdate> UpdatedSubject = new Subject<TableUpdate>();
        /// <summary>
        /// Called after every cumulative write with the row and the resolved column; SetValue
        /// writes go through it too. By default it does nothing.
        /// </summary>
        public Action<int, int> Written = (r, c) => { };
        private readonly int _id;

        public FakeInputAdapter(int id, int rows, int cols, Func<int, int, double> values = null)
        {
            _id = id;
            Values = new double[rows, cols];
            // Every cell starts from the generator when one is given; with no generator, all cells
            // start as NaN (blank).
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                    Values[r, c] = values?.Invoke(r, c) ?? double.NaN;
        }

        /// <summary>
        /// Maps the -1 alias to the last column. All other indexes pass through unchecked.
        /// </summary>
        private int Col(int c) => c == -1 ? DevelopmentCount - 1 : c;

        public int ExposureCount => Values.GetLength(0);
        public int DevelopmentCount => Values.GetLength(1);
        public double GetCumulativeValue(int e, int d) => Values[e, Col(d)];
        /// <summary>
        /// The incremental value is the difference from the previous cumulative column; for
        /// example, cumulative 20 then 40 gives 20. Column 0 is its own increment.
        /// </summary>
        public double GetValue(int e, int d) => Col(d) == 0 ? Values[e, 0] : Values[e, Col(d)] - Values[e, Col(d) - 1];
        public void SetCumulativeValue(int e, int d, double val) { Values[e, Col(d)] = val; Written(e, Col(d)); }
        /// <summary>
        /// An incremental write becomes a cumulative one by adding the previous column's cumulative
        /// value; for example, writing 15 after cumulative 20 stores 35. Later columns are not
        /// shifted.
        /// </summary>
        public void SetValue(int e, int d, double val) => SetCumulativeValue(e, d, Col(d) == 0 ? val : Values[e, Col(d) - 1] + val);
        public CatalogItemReference CatalogRef => new CatalogItemReference(_id, "Table " + _id, "T" + _id, DataObjectType.Input);
        public int GetId() => _id;
        public IObservable<TableUpdate> Updated => UpdatedSubject;
        public DataObjectStatus Status { get; set; } = DataObjectStatus.Input_Manual;
        public string Footnote { get; set; }
        public string NumberFormat => "N2";
        public CellState GetCellState(int e, int d) => CellState.Editable;
        public bool IsResizable { get; set; }
        public bool IsReadOnly => false;
        public bool IsHistoricalArray => false;
        public IList<FormulaToken> GetFormula() => null;
        public IEnumerable<int> GetSources() => Enumerable.Empty<int>();
        public IEnumerable<KeyValuePair<CellIndexes, string>> GetCellNotes() => Enumerable.Empty<KeyValuePair<CellIndexes, string>>();
        /// <summary>
        /// Columns are not translated: every row uses the development index as given.
        /// </summary>
        public int TranslateColumn(int e, int d) => d;
        /// <summary>
        /// The bulk operations throw, so a test that reaches them fails with NotSupportedException.
        /// </summary>
        public void Resize(int exposureCount, int developmentCount) => throw new NotSupportedException();
        public void GetCumulativeValues(ReservePro.I2DDataTarget target) => throw new NotSupportedException();
        public void SetCumulativeValues(IDataTable source) => throw new NotSupportedException();
        public void FillBlanks(double value, bool allCells) { }
        public void BeginUpdate() { }
        public void EndUpdate() { }
        public bool NotificationsDelayed => false;
    }

    internal static class Fakes
    {
        /// <summary>
        /// A segment of <paramref name="exposures"/> exposure periods that runs delayed work at once.
        /// </summary>
        public static Mock<ISegmentModel> Segment(int exposures)
        {
            // The exposure axis reports only its count; its other members return Moq defaults.
            var axis = new Mock<IAbsoluteAxis>();
            axis.Setup(a => a.Count).Returns(exposures);
            var segment = new Mock<ISegmentModel>();
            // These streams never emit, so subscribers never see shape or property changes from
            // the segment.
            segment.Setup(s => s.ShapeChanged).Returns(Observable.Never<RpShape>());
            segment.Setup(s => s.PropertyChanged).Returns(Observable.Never<string>());
            segment.Setup(s => s.ExposureAxis).Returns(axis.Object);
            // Delayed work runs synchronously when its predicate is true and is discarded
            // otherwise. The key is ignored, so repeated schedules under one key each run.
            segment.Setup(s => s.ScheduleDelayedExecution(It.IsAny<ITuple>(), It.IsAny<Action>(), It.IsAny<Func<bool>>()))
                .Callback<ITuple, Action, Func<bool>>((key, action, predicate) => { if (predicate()) action(); });
            return segment;
        }

        /// <summary>
        /// A method whose columns read their values from <paramref name="columns"/>.
        /// </summary>
        public static Mock<IMethodAdapter> Method(int id, Subject<TableUpdate> updated, params Func<int, double>[] columns)
        {
            var method = new Mock<IMethodAdapter>();
            method.Setup(m => m.CatalogRef).Returns(new CatalogItemReference(id, "Method", "M", DataObjectType.Method));
            method.Setup(m => m.Updated).Returns(updated);
            // The count is evaluated on every call, so a later Setup in a test can change what the
            // model sees.
            method.Setup(m => m.ColumnCount).Returns(() => columns.Length);
            method.Setup(m => m.GetAxisType()).Returns(AxisType.Exposure);
            // Each GetColumn call builds fresh mocks whose indexer calls columns[i] only when
            // read, so values reflect state at read time.
            method.Setup(m => m.GetColumn(It.IsAny<int>())).Returns<int>(i =>
            {
                var data = new Mock<IDataSeriesAdapter>();
                data.Setup(d => d[It.IsAny<int>()]).Returns<int>(x => columns[i](x));
                var column = new Mock<INamedDataSeriesAdapter>();
                column.Setup(c => c.Name).Returns("Column " + i);
                column.Setup(c => c.Data).Returns(data.Object);
                // Every column reports itself as a reference source.
                column.Setup(c => c.IsReferenceSource()).Returns(true);
                return column.Object;
            });
            return method;
        }
    }
}
