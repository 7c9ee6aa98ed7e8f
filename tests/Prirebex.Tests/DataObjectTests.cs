using Xunit;

namespace Prirebex.Tests
{
    public class DataObjectTests
    {
        // The type follows the shape and element names (any case); ToString is the text written
        // back into the project XML, GetAt the cell handed to the native caller.
        [Theory]
        [InlineData("Scalar", "Boolean", "True", "True", true)]
        [InlineData("scalar", "INTEGER", "42", "42", 42)]
        [InlineData("Scalar", "Double", "NaN", "NaN", "")]
        [InlineData("Scalar", "TrendString", "None", "None", "No")]
        [InlineData("Column", "Double", "Infinity,2", "Infinity,2", "Infinity")]
        [InlineData("Triangle", "Double", "1,2;3", "1,2;3,0", 1.0)]
        public void Create_ParsesTheStoredText(string shape, string elementType, string text, string written, object firstCell)
        {
            var dobj = DataObject.Create(text, new StochasticMetaData("T | P", shape, elementType));

            Assert.Equal(written, dobj.ToString());
            Assert.Equal(firstCell, dobj.GetAt(0, 0));
        }

        [Fact]
        public void Create_GivesNullForAShapeItCannotHold()
        {
            Assert.Same(DataObject.Null, DataObject.Create("true", new StochasticMetaData("T | P", "Vector", "Boolean")));
        }

        // A vector's element is (i, 0) or (0, i); a location past its end is refused.
        [Fact]
        public void LocationIsValid_RefusesAnIndexPastTheEndOfAVector()
        {
            var dobj = DataObject.Create("1,2", new StochasticMetaData("T | P", "Column", "Double"));

            Assert.Equal(1, dobj.LocationIsValid(1, 0));
            Assert.Equal(1, dobj.LocationIsValid(0, 1));
            Assert.Equal(0, dobj.LocationIsValid(2, 0));
            Assert.Equal(0, dobj.LocationIsValid(0, 2));
        }
    }
}
