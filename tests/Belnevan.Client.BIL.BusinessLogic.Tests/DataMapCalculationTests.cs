/*
 * Builds a project symbol table that holds the triangle's structure and its paid cumulative
 * triangle as text, runs the PaidLinkRatios DataMap item's Calculator on it, and expects the same
 * link ratios that CalculationCoreTests gets from the core directly.
 */
using Belnevan.Client.BIL.BusinessLogic.DataObjects;
using Belnevan.Client.Common;
using Xunit;
using static Belnevan.Client.BIL.BusinessLogic.Tests.CalculationCoreTests;

namespace Belnevan.Client.BIL.BusinessLogic.Tests
{
    /// <summary>A calculated DataMap item reads its inputs from the symbol table as MATLAB text.</summary>
    public class DataMapCalculationTests
    {
        [Fact]
        public void LinkRatiosFromTheSymbolTable()
        {
            var project = new SynchronizedDictionary<string, SymbolEntry>();
            // Each tag goes in with an empty first constructor argument, and the tag is used as
            // both key and name.
            void Set(string tag, string value) => project.Add(tag, new SymbolEntry("", tag, value));
            Set("nDevlPeriods", "3");
            Set("nExpoPeriods", "3");
            Set("LenDevlPeriods", "12");
            Set("LenExpoPeriods", "12");
            Set("LenInitDevlPeriod", "12");
            Set("FirstExposurePeriodEndMonth", "12");
            Set("FirstExposurePeriodYear", "2010");
            Set("LenLastCalPeriod", "12");
            // The month and the year are joined by an underscore.
            Set("AsOfDate", "12_2012");
            // Rows are separated by ';' and cells by ','; NaN marks the cells past the as-of date,
            // which is the same layout as PaidCum.
            Set("Paid_CumTri", "100,150,165;200,310,NaN;300,NaN,NaN");

            var item = DataMap.Instance["PaidLinkRatios"];
            // The request asks for a double matrix, and a second, empty symbol table goes in after
            // the project one.
            var request = new BusinessLogic.ValueInfoEnvelope("project", "lob", item,
                new ValueInfo(ValueShape.MATRIX, typeof(double), null, null), project, new SynchronizedDictionary<string, SymbolEntry>());

            AssertClose(new[,] { { 1.5, 1.1 }, { 1.55, double.NaN } }, (double[,])item.Calculator(request));
        }
    }
}
