/*
 * Tests that call loss-reserving engine functions through the IRVM interface and through the
 * compilation aggregator, and check the results against values worked out by hand from a small
 * triangle. The Mack test chains MackFit, calcBaseGraph and setDates. The fit and segment data
 * from the first call feed the next two. The aggregation test writes two simulation CSV files into
 * a temporary folder, describes them in an XML request and parses the XML reply. The last test
 * checks that an engine function without an implementation here fails with NotSupportedException.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RVMService;
using Xunit;

namespace EngineJobs.Tests
{
    public class EngineJobTests
    {
        /// <summary>
        /// Three accident periods by three development ages of cumulative values. NaN marks cells
        /// not yet observed, so the known cells form the upper-left triangle.
        /// </summary>
        private static readonly double[][] Triangle =
        {
            new[] { 100.0, 150.0, 165.0 },
            new[] { 110.0, 176.0, double.NaN },
            new[] { 120.0, double.NaN, double.NaN },
        };

        [Fact]
        public void MackFitThroughTheIrvmGivesTheChainLadderFactorsAndTheirGraphs()
        {
            IRVM rvm = new LossReservingIRVM.LossReservingIRVM();
            var data = new SegmentData(Triangle);

            rvm.MackFit(out RVMStatus status, out ParameterResults fit, data, new Parameterization(Triangle, "Mack"));
            rvm.calcBaseGraph(out BasePlotData plot, out NormPlotData norm, out BoxPlotData box, fit, data);
            HeaderDates labels = rvm.setDates(data);

            Assert.True(status.StatusFlag);
            // The first factor is volume-weighted over the rows that have both ages: (150 + 176) /
            // (100 + 110) = 326 / 210. The second can use only row 0: 165 / 150 = 1.1.
            Assert.Equal(326.0 / 210.0, fit.A2A[0], 12);
            Assert.Equal(1.1, fit.A2A[1], 12);
            // The link ratio of row 1 at the first age is 176 / 110 = 1.6.
            Assert.Equal(1.6, fit.LinkRatios[1][0], 12);
            Assert.Equal(2, plot.Residuals.Length);
            Assert.Equal(2, norm.N);
            Assert.Equal(new[] { 12.0, 24.0, 36.0 }, labels.DevDate);
            // The second accident label is a year end, expressed as an OLE Automation date value.
            Assert.Equal(new DateTime(2001, 12, 31).ToOADate(), labels.AccDate[1]);
        }

        [Fact]
        public void CompilationSumsTheSimulationsIterationByIteration()
        {
            var dir = Path.Combine(Path.GetTempPath(), "compilation-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            try
            {
                // File a has a header row and three iterations for two columns. File b has no
                // header, and the expected sums show that its three rows pair with a's iterations
                // in order.
                File.WriteAllText(Path.Combine(dir, "a.csv"), "AY2000,AY2001\n1,10\n2,20\n3,30\n");
                File.WriteAllText(Path.Combine(dir, "b.csv"), "5,50\n6,60\n7,70\n");
                var input = new XElement("xml",
                    new XElement("CompilationType", "Sum"),
                    new XElement("NumModels", 2),
                    new XElement("Input1_File", Path.Combine(dir, "a.csv")),
                    new XElement("Input2_File", Path.Combine(dir, "b.csv")),
                    new XElement("Percentiles", "0.5"),
                    new XElement("CorrCoefMatrix", "1,0;0,1"));

                var output = XElement.Parse(CompilationService.CompilationAggregator.RunAggregation(input.ToString()));

                Assert.Equal("1", output.Element("StatusFlag").Value);
                // Summing column 1 per iteration gives 1+5, 2+6, 3+7 = 6, 8, 10. The expected
                // figures fit mean 8, sample standard deviation 2, coefficient of variation 2 / 8
                // = 0.25, minimum 6, maximum 10 and 50th percentile 8. The second column is ten
                // times the first.
                Assert.Equal("8,2,0.25,6,10,8;80,20,0.25,60,100,80", output.Element("AGG0001_ReservesStats").Value);
                // The total adds both columns per iteration (66, 88, 110), so each figure is the
                // sum of the two column figures.
                Assert.Equal("88,22,0.25,66,110,88", output.Element("AGG0001_ReservesStatsTotal").Value);
            }
            finally
            {
                // The recursive delete runs in finally, so the CSV files are removed even when an
                // assertion fails.
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void AnEngineFunctionTheStandInCannotComputeFailsWithAClearError()
        {
            IRVM rvm = new LossReservingIRVM.LossReservingIRVM();

            var error = Assert.Throws<NotSupportedException>(() =>
                rvm.MleFit(out RVMStatus status, out ParameterResults fit, new SegmentData(Triangle), new Parameterization(Triangle)));

            // The message names the method that was called.
            Assert.Contains("'MleFit' needs the compiled MATLAB engine", error.Message);
        }
    }
}
