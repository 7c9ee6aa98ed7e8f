/*
 * Checks four business-logic conversions, each in its own test: reshaping a one-row matrix,
 * turning mixed object rows into typed arrays, building development labels from a DataStructure,
 * and reading a LOB back from the XML it wrote.
 */
using System;
using System.IO;
using System.Xml;
using Belnevan.Client.BIL.BusinessLogic.DataObjects;
using Belnevan.Client.BIL.BusinessLogic.UDF;
using Xunit;

namespace Belnevan.Client.BIL.BusinessLogic.Tests
{
    /// <summary>Shape and type conversions, development labels and a LOB read back from XML.</summary>
    public class ConversionTests
    {
        [Fact]
        public void A_two_dimensional_row_keeps_all_its_elements()
        {
            // A 1×3 row. MATRIX keeps it 1×3, and COL_ARRAY turns it into 3×1, so all three
            // elements survive in their original order.
            var row = new object[,] { { 1.0, 2.0, 3.0 } };
            Assert.Equal(new object[,] { { 1.0, 2.0, 3.0 } }, (object[,])ShapeConverter.ConvertShapeTo(row, ValueShape.MATRIX));
            Assert.Equal(new object[,] { { 1.0 }, { 2.0 }, { 3.0 } }, (object[,])ShapeConverter.ConvertShapeTo(row, ValueShape.COL_ARRAY));
        }

        [Fact]
        public void A_mixed_row_is_converted_element_by_element()
        {
            // Each element is converted on its own. "2.5" is parsed to 2.5, and in the string case
            // a null element becomes an empty string rather than staying null.
            Assert.Equal(new[] { 1.0, 2.5 }, (double[])TypeConverter.ConvertTypes(new object[] { 1.0, "2.5" }, typeof(double)));
            Assert.Equal(new[] { "", "x" }, (string[])TypeConverter.ConvertTypes(new object[] { null, "x" }, typeof(string)));
        }

        [Fact]
        public void Development_labels_step_by_the_development_length()
        {
            // Quarterly exposures, annual development.
            var ds = new DataStructure(5, 20, 12, 3, 12, 3, 2010, 12, new DateTime(2014, 12, 31));
            // The expected labels are four values that rise in steps of 12: 12, 24, 36, 48.
            Assert.Equal(new[] { 12, 24, 36, 48 }, new DevLabelsToSuit(ds, 1).devs);
        }

        [Fact]
        public void A_LOB_with_an_empty_description_reads_back()
        {
            // The LOB writes only its content, so the caller opens and closes the surrounding LOB
            // element.
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text))
            {
                writer.WriteStartElement("LOB");
                new LOB(null) { Name = "Motor", Description = "" }.WriteXml(writer);
                writer.WriteEndElement();
            }

            var lob = new LOB(null);
            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                // MoveToContent puts the reader on the LOB element before ReadXml starts. An empty
                // description must come back as "" rather than null.
                reader.MoveToContent();
                lob.ReadXml(reader);
            }
            Assert.Equal("Motor", lob.Name);
            Assert.Equal("", lob.Description);
        }
    }
}
