using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Moq;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Solrotec.ReservePro.Services;
using Xunit;

namespace AriusDataServer.Tests
{
    /// <summary>
    /// The rules of the table adapters behind get_data / set_data / get_column_labels, over model
    /// fakes (the server reaches them through 031's ProjectViewModel, which can't load under Mono).
    /// Blank cells travel as null.
    /// </summary>
    public class AdapterTests
    {
        private static Mock<IDataTable> Table(params double[] row)
        {
            var table = new Mock<IDataTable>();
            table.Setup(t => t.GetValue(0, It.IsAny<int>())).Returns((int x, int y) => row[y]);
            return table;
        }

        private static T Axis<T>(int count) where T : class, IDateAxis
        {
            var axis = new Mock<T>();
            axis.Setup(a => a.Count).Returns(count);
            return axis.Object;
        }

        // partref is a comma list read token by token, untrimmed; the last of cumulative/incremental
        // wins, and a missing representation falls back to the other one.
        [Theory]
        [InlineData("cumulative", true, 10.0)]
        [InlineData("Cumulative,ignoreblanks", true, 10.0)]
        [InlineData("cumulative,incremental", true, 1.0)]
        [InlineData(" cumulative", true, 1.0)]
        [InlineData(null, true, 1.0)]
        [InlineData("incremental", false, 10.0)]
        public void InputData_FollowsThePartRef(string partref, bool hasIncremental, double first)
        {
            var input = new Mock<IInputModel>();
            input.Setup(m => m.ExposureAxis).Returns(Axis<IAbsoluteAxis>(1));
            input.Setup(m => m.DevelopmentAxis).Returns(Axis<IRelativeAxis>(2));
            input.Setup(m => m.Cumulative).Returns(Table(10.0, double.NaN).Object);
            input.Setup(m => m.Incremental).Returns(hasIncremental ? Table(1.0, double.NaN).Object : null);

            Assert.Equal(new object[,] { { first, null } }, new InputAdapter(Mock.Of<ISegmentModel>(), input.Object).GetData(partref));
        }

        // A blank clears the scalar, an array (the spreadsheet's, 1-based) gives its first cell, and
        // text that is no number is refused.
        [Fact]
        public void ScalarWrites_ClearTakeTheFirstCellOrRefuse()
        {
            var scalar = new Mock<IScalarModel>();
            var adapter = new ScalarAdapter(scalar.Object);
            var range = Array.CreateInstance(typeof(object), new[] { 1, 2 }, new[] { 1, 1 });
            range.SetValue("12.5", 1, 1);
            range.SetValue(3.0, 1, 2);

            Assert.True(adapter.SetData(null, " "));
            scalar.Verify(m => m.ClearValue(), Times.Once());
            Assert.True(adapter.SetData(null, range));
            scalar.Verify(m => m.SetValue(12.5), Times.Once());
            Assert.False(adapter.SetData(null, "twelve"));
        }

        // Columns are picked by 1-based number (the auto-selector's columns counted after the
        // method's) or by name token by token; an unknown name has one empty label.
        [Fact]
        public void MethodColumns_ByNumberOrName()
        {
            var axis = Axis<IDateAxis>(2);
            Func<string, double, ISeriesModel> column = (title, value) =>
            {
                var series = new Mock<ISeriesModel>();
                series.Setup(s => s.Title).Returns(title);
                series.Setup(s => s.GetValue(0)).Returns(value);
                series.Setup(s => s.GetValue(1)).Returns(double.NaN);
                return series.Object;
            };
            var selector = new Mock<IAutoSelector>();
            selector.Setup(s => s.AutoSelected).Returns(column("Auto Selected", 3));
            selector.Setup(s => s.Override).Returns(column("Override", 4));
            selector.Setup(s => s.Target).Returns(column("Target", 5));
            var method = new Mock<IMethodModel>();
            method.Setup(m => m.Axis).Returns(axis);
            method.Setup(m => m.Columns).Returns(new List<ISeriesModel> { column("Paid Losses", 1), column("Incurred Losses", 2) });
            method.Setup(m => m.AutoSelector).Returns(selector.Object);
            var adapter = new MethodAdapter(method.Object);

            Assert.Equal(new object[,] { { 4.0 }, { null } }, adapter.GetData("4"));
            Assert.Equal(new object[,] { { 2.0 }, { null } }, adapter.GetData("incurred   LOSSES"));
            Assert.Equal(new object[,] { { 1.0, 2.0, 3.0, 4.0, 5.0 }, { null, null, null, null, null } }, adapter.GetData(null));
            Assert.Equal(new[] { "" }, adapter.GetColumnLabels("Ultimate"));
            Assert.Equal(new[] { "Paid Losses", "Incurred Losses", "Auto Selected", "Override", "Target" }, adapter.GetColumnLabels(null));
        }

        // The spreadsheet's SDF names reach the rows of the exhibit's Selected block (as 002's
        // exhibit numbers them: 3 selected, 4 cumulative, 5 ratio to ultimate), and written factors
        // land only on the cells the exhibit reports Editable.
        [Fact]
        public void SelectedFactors_ReadFromTheSelectedBlockAndWrittenWhereEditable()
        {
            var factors = new Mock<IFactorSeries>();
            factors.Setup(f => f.GetCellState(0)).Returns(CellState.Editable);
            factors.Setup(f => f.GetCellState(1)).Returns(CellState.ReadOnly);
            var exhibit = new Mock<IExhibitModel>();
            exhibit.Setup(m => m.DevelopmentAxis).Returns(Axis<IRelativeAxis>(2));
            exhibit.Setup(m => m.Selected).Returns(factors.Object);
            exhibit.Setup(m => m.GetValue(ExhibitBlockType.Selected, 4, It.IsAny<int>())).Returns((ExhibitBlockType b, int r, int d) => d + 1.5);
            var adapter = new ExhibitAdapter(exhibit.Object);

            Assert.Equal(new object[,] { { 1.5, 2.5 } }, adapter.GetData("Cumulative Selected"));
            Assert.True(adapter.SetData("SDF", new object[] { 1.1, 1.2 }));
            factors.Verify(f => f.SetValue(0, 1.1), Times.Once());
            factors.Verify(f => f.SetValue(1, It.IsAny<double>()), Times.Never());
        }

        // An age-to-age exhibit of a 4x4 triangle as 002 models it over 037's engine (the stand-in):
        // the server reads and writes one column per development age, the last (to the tail) with
        // no triangle factor.
        [Fact]
        public void Exhibit_OverTheEngine_HasOneColumnPerDevelopmentAge()
        {
            var project = new Mock<IProjectModel>();
            project.Setup(m => m.PropertyObservable).Returns(Observable.Never<string>());
            project.Setup(m => m.ExposureType).Returns(ExposurePeriodType.All.First());
            var engine = XEngine.Create(4, 12, 2016, 12, 4, 12, 12, 12, false);
            engine.Tag = "server";
            using (var segment = new SegmentModel(engine, project.Object))
            {
                var paid = XEngine.AddNewInput(501, "Paid", "PD", ValueShape.Triangle, DisplayType.Fixed, 0, null, false);
                var id = XEngine.AddNewExhibit(501, "Paid development", "PDD", DisplayType.Fixed, 3, true,
                    new[] { new FormulaToken("Paid", paid.Id, DataObjectCategory.Inputs) }, ExhibitType.AgeToAge).Id;
                var triangle = segment.GetInput(paid.Id).Cumulative;
                var rows = new[] { new[] { 100.0, 150, 180, 190 }, new[] { 200.0, 280, 322 }, new[] { 120.0, 180 }, new[] { 150.0 } };
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < rows[r].Length; c++)
                        triangle.SetValue(r, c, rows[r][c]);
                var adapter = new ExhibitAdapter(segment.GetExhibit(id));

                // 150/100, 180/150, 190/180 (2016); 280/200, 322/280 (2017); rounded to 4 places.
                var data = (object[,])adapter.GetData(null);
                Assert.Equal(new[] { 4, 4 }, new[] { data.GetLength(0), data.GetLength(1) });
                Assert.Equal(new object[] { 1.5, 1.2, 1.0556, null }, Enumerable.Range(0, 4).Select(c => data[0, c] == null ? null : (object)Math.Round((double)data[0, c], 4)));
                Assert.Equal(new object[] { 1.4, 1.15, null, null }, Enumerable.Range(0, 4).Select(c => data[1, c] == null ? null : (object)Math.Round((double)data[1, c], 4)));
                Assert.True(adapter.SetData("SDF", new object[] { 1.45, 1.17, 1.06, 1.02 }));
                // Products to the tail: 1.45*1.17*1.06*1.02, 1.17*1.06*1.02, 1.06*1.02, 1.02.
                var cumulative = (object[,])adapter.GetData("Cumulative Selected");
                Assert.Equal(new[] { 1.8342558, 1.265004, 1.0812, 1.02 }, Enumerable.Range(0, 4).Select(c => Math.Round((double)cumulative[0, c], 10)));
            }
        }
    }
}
