/*
 * Checks formula tokens, which pair a user-facing name with an internal "DO" name carrying a
 * numeric reference id. The tests render a formula both ways and round-trip it through the
 * internal-use and display conversions. They remap column references through an id map and reject
 * internal names that are not "DO" followed by a number.
 */
using System;
using System.Collections.Generic;
using Prirebex.Model.Interface;
using Xunit;

namespace Prirebex.Model.Tests
{
    public class FormulaTests
    {
        [Fact]
        public void TokensRenderWithUserOrInternalNames()
        {
            var oil = new FormulaToken("Oil", "DO7");
            var formula = new List<FormulaToken> { oil, new FormulaToken("*"), new FormulaToken("2") };

            Assert.Equal(7, oil.RefId);
            Assert.Equal(DataObjectCategory.Unknown, oil.Category);
            // The user rendering wraps data-object names in double quotes; operators and literals
            // are written as they are.
            Assert.Equal("\"Oil\" * 2", FormulaToken.ToString(formula, true));
            Assert.Equal("DO7 * 2", FormulaToken.ToString(formula, false));

            // After conversion for internal use the formula still renders with user names and
            // converts back to a token list equal to the original.
            var stored = FormulaHelper.GetModifiedInputFormulaForInternalUse(formula);
            Assert.True(stored.IsHistoricalOrEmpty());
            Assert.Equal("\"Oil\" * 2", stored.ToFormulaString());
            Assert.True(FormulaHelper.Equals(FormulaHelper.GetModifiedInputFormulaForDisplay(stored).formula, formula));
        }

        [Fact]
        public void ColumnReferencesAreRemapped()
        {
            // The formula builder makes column tokens under the name Column.
            var column = new FormulaToken("Col A", 3, DataObjectCategory.Column);
            var map = new Dictionary<int, int> { { 3, 9 } };

            Assert.Equal(9, FormulaToken.UpdateColumnRef(column, map).RefId);
            var plain = new FormulaToken("*");
            // Tokens that are not single-column references come back as the very same instance,
            // untouched.
            Assert.Same(plain, FormulaToken.UpdateColumnRef(plain, map));
            // The plural Columns category is rejected with ArgumentException instead of being
            // remapped.
            Assert.Throws<ArgumentException>(() => FormulaToken.UpdateColumnRef(new FormulaToken("B", 4, DataObjectCategory.Columns), map));
        }

        [Theory]
        [InlineData("X7")]
        [InlineData("DOx")]
        public void InternalNameMustBeDoAndAnId(string intern)
        {
            Assert.Throws<ArgumentException>(() => new FormulaToken("Oil", intern));
        }
    }
}
