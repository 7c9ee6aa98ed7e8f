/*
 * Builds a small catalog tree in the constructor, and xUnit creates a new instance for each test,
 * so every test gets a fresh tree. The tests cover searching the tree, formula tokens,
 * FormulaNamespace lookups, and splitting a name into a root and a category suffix.
 */
using System.Linq;
using Belnevan.Client.Common.Formula;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Xunit;

namespace Belnevan.Client.Common.Tests
{
    public class CatalogTests
    {
        // Ids with a non-zero hundred-millions digit are data objects; the others are folders.
        private const int PaidId = 312000045, IncurredId = 312000046, PremiumId = 312000050, UserId = 312000501;
        /// <summary>
        /// Tree: root → Claims(2000) → Paid and Detail(2001) → Incurred; root → Premium(1010) →
        /// Earned and Mine.
        /// </summary>
        private readonly CatalogItem _root = new CatalogItem(0, "Catalog", DataObjectType.None);

        public CatalogTests()
        {
            var claims = new CatalogItem(2000, "Claims", DataObjectType.None);
            var sub = new CatalogItem(2001, "Detail", DataObjectType.None);
            sub.AddChild(new CatalogItem(IncurredId, "Incurred", DataObjectType.Local));
            claims.AddChild(new CatalogItem(PaidId, "Paid", DataObjectType.Global, "Paid Claims"));
            claims.AddChild(sub);
            var premium = new CatalogItem(1010, "Premium", DataObjectType.None);
            premium.AddChild(new CatalogItem(PremiumId, "Earned", DataObjectType.Local));
            premium.AddChild(new CatalogItem(UserId, "Mine", DataObjectType.Local));
            _root.AddChild(claims);
            _root.AddChild(premium);
        }

        [Fact]
        public void The_tree_is_searched_by_name_and_by_leaf()
        {
            // FindByName reaches Incurred two levels down. The indexer looks only at direct
            // children and ignores case, so "claims" finds Claims and "Incurred" gives null.
            Assert.Equal(IncurredId, _root.FindByName("Incurred").Id);
            Assert.Equal(2000, _root["claims"].Id);
            Assert.Null(_root["Incurred"]);
            // Leaves come depth-first in insertion order, and Paid comes before Incurred because
            // Paid was added before Detail.
            Assert.Equal(new[] { PaidId, IncurredId, PremiumId, UserId }, _root.TraverseLeafs().Select(c => c.Id));
            Assert.Equal("Data", _root.FindByName("Paid").StringObjectType);
            Assert.Equal("Paid Claims", _root.FindByName("Paid").LongName);
            Assert.True(_root.FindByName("Mine").IsUserDefined);
            Assert.False(_root.FindByName("Earned").IsUserDefined);
            // For PaidId the expected DisplayId is 45.
            Assert.Equal(45, _root.FindByName("Paid").DisplayId);
        }

        [Fact]
        public void Tokens_carry_the_item_name()
        {
            var paid = _root.FindByName("Paid");
            paid.AddToken(PaidId, DataObjectCategory.Claim);
            // The token id is PaidId + 1000 with the Interpolation category, and its user name
            // comes out with an "Interpolated " prefix.
            paid.AddToken(PaidId + 1000, DataObjectCategory.Interpolation);

            Assert.Equal(new[] { "Paid", "Interpolated Paid" }, paid.FormulaTokens.Select(t => t.User));
            Assert.Equal(DataObjectCategory.Interpolation, paid.FormulaTokens.Last().Category);
        }

        [Fact]
        public void The_namespace_resolves_ids_to_named_tokens()
        {
            var ns = new FormulaNamespace(_root);

            var paid = ns.GetDataItem(PaidId);
            Assert.Equal("Paid", paid.User);
            Assert.Equal(DataObjectCategory.Claim, paid.Category);
            // Incurred sits under Detail, yet it still takes the Claim category of Claims; the
            // folder id 2000 resolves to no token.
            Assert.Equal(DataObjectCategory.Claim, ns.GetDataItem(IncurredId).Category);
            Assert.Equal(DataObjectCategory.Premium, ns.GetDataItem(PremiumId).Category);
            Assert.Null(ns.GetDataItem(2000));

            // A known id takes the catalog's current name; the unknown id 42 keeps the token's own
            // name.
            Assert.Equal("Paid", ns.UpdateName(new FormulaToken("old name", PaidId, DataObjectCategory.Claim)).User);
            Assert.Equal("gone", ns.UpdateName(new FormulaToken("gone", 42, DataObjectCategory.Claim)).User);
        }

        /// <summary>
        /// "(SDF)" maps to Claim and "(mid)" to Premium, with or without a space before it; an
        /// unknown suffix such as "(XYZ)" stays part of the root and gives None.
        /// </summary>
        [Theory]
        [InlineData("Paid Claims (SDF)", "Paid Claims", DataObjectCategory.Claim)]
        [InlineData("Earned(mid)", "Earned", DataObjectCategory.Premium)]
        [InlineData("Paid (XYZ)", "Paid (XYZ)", DataObjectCategory.None)]
        [InlineData("Paid", "Paid", DataObjectCategory.None)]
        public void Names_split_into_root_and_category(string name, string root, DataObjectCategory category)
        {
            var parsed = FormulaNamespace.ParseName(name);
            Assert.Equal(root, parsed.Item1);
            Assert.Equal(category, parsed.Item2);
        }

        [Fact]
        public void Suffixes_name_the_category()
        {
            Assert.Equal("SDF", FormulaNamespace.GetSuffix(DataObjectCategory.Claim));
            Assert.Equal("ISDF", FormulaNamespace.GetSuffix(DataObjectCategory.IClaim));
            Assert.Equal("Method", FormulaNamespace.GetSuffix(DataObjectCategory.Method));
        }
    }
}
