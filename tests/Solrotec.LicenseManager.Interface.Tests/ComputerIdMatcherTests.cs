/*
 * Checks ComputerIdMatcher.Validate, which decides whether a current computer identity matches a
 * stored one by name, shared MAC addresses and, when given, UUID. MAC lists are written as
 * pipe-separated strings.
 */
using Solrotec.LicenseManager.Interface;
using Xunit;

namespace Solrotec.LicenseManager.Interface.Tests
{
    public class ComputerIdMatcherTests
    {
        /// <summary>
        /// In these tests, the first argument to Validate is the current computer and the second is
        /// the stored one.
        /// </summary>
        private static ComputerIdDataObject Pc(string name, string macs, string uuid = null)
        {
            return new ComputerIdDataObject { Name = name, MacAddresses = macs, UUID = uuid };
        }

        [Theory]
        [InlineData("PC", "A|B|C", "PC", "A|B|C", true)]      // identical MAC strings
        [InlineData("PC", "A|B|X", "PC", "A|B|C", true)]      // same count: one may differ
        [InlineData("PC", "A|X|Y", "PC", "A|B|C", false)]     // same count: two differ
        [InlineData("PC", "A|B", "PC", "A|B|C|D", true)]      // 4 stored, 2 current: 2 shared needed
        [InlineData("PC", "A", "PC", "A|B|C|D", false)]       // counts more than 2 apart
        [InlineData("pc", "A|B|C", "PC", "A|B|C", false)]     // names are case-sensitive
        [InlineData(" ", "A", " ", "A", false)]               // a blank name never matches
        public void WithoutUuidTheMacAddressesMustLargelyMatch(string name, string macs, string storedName, string storedMacs, bool expected)
        {
            Assert.Equal(expected, ComputerIdMatcher.Validate(Pc(name, macs), Pc(storedName, storedMacs)));
        }

        [Fact]
        public void WithUuidOneSharedMacAndTheSameUuidAreNeeded()
        {
            // A single shared MAC (A) with equal UUIDs is enough.
            Assert.True(ComputerIdMatcher.Validate(Pc("PC", "A|X|Y", "U1"), Pc("PC", "A|B|C", "U1")));
            // Equal MACs do not help when the UUIDs differ.
            Assert.False(ComputerIdMatcher.Validate(Pc("PC", "A|B|C", "U1"), Pc("PC", "A|B|C", "U2")));
            // Equal UUIDs do not help when no MAC is shared.
            Assert.False(ComputerIdMatcher.Validate(Pc("PC", "X", "U1"), Pc("PC", "A|B|C", "U1")));
        }
    }
}
