/*
 * Checks the calculated-segment engine, which builds tables, scalars and exhibits by folding the
 * same item across source segments of a mocked project. Each source segment is a Moq mock holding
 * a one-row triangle, an optional scale factor and a constant factor series. The definition lists
 * the sources with their add or subtract operation. Per-table rules then choose whether the whole
 * fold, one segment or nothing feeds each catalog item. A table without a rule yields null from
 * the engine.
 */
using System;
using Moq;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.SegmentMath;
using Xunit;

namespace Prirebex.Model.Tests
{
    public class CalculatedSegmentTests
    {
        static readonly Guid A = Guid.NewGuid(), B = Guid.NewGuid();
        static readonly CatalogItemReference Tri = new CatalogItemReference(1005, "Paid losses", "Paid", DataObjectType.Input);
        static readonly CatalogItemReference Scale = new CatalogItemReference(803, "Scale factor", "Scale", DataObjectType.Scalar);
        static readonly CatalogItemReference Exh = new CatalogItemReference(5010, "Paid factors", "PF", DataObjectType.Exhibit);

        /// <summary>
        /// Builds one source segment whose triangle row is {tri, 2 × tri}; a null scalar leaves
        /// GetScalar without a setup, so Moq returns null for that segment.
        /// </summary>
        static ISegmentModel Segment(double tri, double? scalar, double factor)
        {
            var seg = new Mock<ISegmentModel>();
            var input = new Mock<IInputModel>();
            input.Setup(i => i.Cumulative).Returns(new TableArrayAdapter(new[,] { { tri, 2 * tri } }));
            seg.Setup(s => s.GetInput(Tri.RPID)).Returns(input.Object);
            if (scalar != null)
            {
                seg.Setup(s => s.GetScalar(Scale.RPID)).Returns(Mock.Of<IScalarModel>(m => m.Value == scalar.Value));
            }
            // The factor series answers the same factor for any index and reports three entries.
            var factors = Mock.Of<IFactorSeries>(f => f.GetValue(It.IsAny<int>()) == factor && f.GetCount() == 3);
            seg.Setup(s => s.GetExhibit(Exh.RPID)).Returns(Mock.Of<IExhibitModel>(e => e.Selected == factors));
            return seg.Object;
        }

        /// <summary>
        /// Segment A holds triangle 10/20, scale 4 and factor 1.5; segment B holds triangle 3/6, no
        /// scale and factor 1.25.
        /// </summary>
        static ISegmentCalculationEngine Engine(CalculatedSegmentDefinition definition)
        {
            var project = new Mock<IProjectModel>();
            project.Setup(p => p.GetSegment(A)).Returns(Segment(10, 4, 1.5));
            project.Setup(p => p.GetSegment(B)).Returns(Segment(3, null, 1.25));
            return new SegmentCalculationEngine(project.Object, definition);
        }

        static CalculatedSegmentDefinition Definition()
        {
            // A first Subtract starts the fold at minus its value, so B then A gives A - B.
            var definition = new CalculatedSegmentDefinition();
            definition.AddSegment(new SourceSegmentReference { SegmentGuid = B, Operation = SegmentOperation.Subtract });
            definition.AddSegment(new SourceSegmentReference { SegmentGuid = A, Operation = SegmentOperation.Add });
            return definition;
        }

        [Fact]
        public void SegmentFormulaFoldsEverySource()
        {
            var definition = Definition();
            foreach (var table in new[] { Tri, Scale, Exh })
            {
                definition.SetTableRule(table, SourceSegmentReference.Default);
            }
            var engine = Engine(definition);

            // Column 1 of the fold is A's 20 minus B's 6, giving 14.
            Assert.Equal(14.0, engine.GetTable(Tri).GetValue(0, 1));
            // B has no scale factor, so only A's counts.
            Assert.Equal(4.0, engine.GetTable(Scale).GetValue(0, 0));
            // Every selected factor is 1.5 - 1.25 = 0.25, compared to 12 decimal places to absorb
            // floating-point rounding.
            Assert.Equal(0.25, engine.GetExhibit(Exh).Selected.GetValue(2), 12);
        }

        [Fact]
        public void TableRuleTakesOneSegmentAndNoRuleMeansNotCalculated()
        {
            var definition = Definition();
            definition.SetTableRule(Tri, new SourceSegmentReference { SegmentGuid = B, Operation = SegmentOperation.Add });
            var engine = Engine(definition);

            // The rule names only B with Add, so column 1 is B's own 2 × 3 = 6, with A ignored.
            Assert.Equal(6.0, engine.GetTable(Tri).GetValue(0, 1));
            // Scale was given no rule in this definition, so the engine returns null rather than a
            // folded value.
            Assert.Null(engine.GetTable(Scale));

            // Setting a null rule removes the existing one, as the following read confirms.
            definition.SetTableRule(Tri, null);
            Assert.Null(definition.GetTableRule(Tri));
        }

        [Fact]
        public void OperationNamesReadBack()
        {
            Assert.Same(SegmentOperation.Subtract, SegmentOperation.FromString("subtract"));
            Assert.Same(SegmentOperation.Add, SegmentOperation.FromString(SegmentOperation.Add.Name));
            Assert.Throws<ArgumentException>(() => SegmentOperation.FromString("Multiply"));
        }
    }
}
