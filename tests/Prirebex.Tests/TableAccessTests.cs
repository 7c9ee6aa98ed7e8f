/*
 * These tests open a project package through ProjectFinder with names passed as BSTR pointers,
 * walk to a segment and its tables, and check values read from and written back into the project
 * XML. Which tables exist comes from the StochasticMetaData.txt file beside the assembly. The
 * constructor saves that file's shipped text and replaces it with MetaData, and Dispose writes the
 * saved text back and deletes the temporary folder. A test's tables therefore come only from the
 * rows here. Each test writes its own package with WriteProject before opening it.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using AriusAPI;
using Xunit;

namespace Prirebex.Tests
{
    public class TableAccessTests : IDisposable
    {
        /// <summary>
        /// One segment whose data objects are plain simple properties, one complex property
        /// (Stochastic/ODP/Runs) and two exhibits told apart by RPID 7 and 8.
        /// </summary>
        private const string Xml =
            "<Project Name=\"P\">" +
            "<Segment Name=\"Seg A\" UID=\"1\">" +
            "<DataObject eDataObjectType=\"ReservePro_Project\"><SimpleProperty Name=\"Layer\">Gross</SimpleProperty></DataObject>" +
            "<DataObject eDataObjectType=\"Paid_Loss_Cumulative\"><SimpleProperty Name=\"Paid_CumTri\">1,2;3</SimpleProperty></DataObject>" +
            "<DataObject eDataObjectType=\"Stochastic_Options\"><SimpleProperty Name=\"Trend\">Input1</SimpleProperty></DataObject>" +
            "<ComplexProperty Name=\"Stochastic\"><ComplexProperty Name=\"ODP\"><SimpleProperty Name=\"Runs\">1000</SimpleProperty></ComplexProperty></ComplexProperty>" +
            "<DataObject eDataObjectType=\"UltimateClaimsAndLosses\"><SimpleProperty Name=\"Col2Data\">5,6</SimpleProperty></DataObject>" +
            "<DataObject eDataObjectType=\"ReservePro_FDUltimate_Loss\"><SimpleProperty Name=\"ManualSelected\">1</SimpleProperty></DataObject>" +
            "<DataObject eDataObjectType=\"ReservePro_Exhibit\"><SimpleProperty Name=\"RPID\">8</SimpleProperty><SimpleProperty Name=\"OverrideRow\">8</SimpleProperty></DataObject>" +
            "<DataObject eDataObjectType=\"ReservePro_Exhibit\"><SimpleProperty Name=\"RPID\">7</SimpleProperty><SimpleProperty Name=\"OverrideRow\">7</SimpleProperty></DataObject>" +
            "</Segment>" +
            "</Project>";

        // The meta table beside Prirebex.dll: SystemName, ModelName, TableName, PartName, ShapeName,
        // ElementType. The last row lacks its shape and is skipped.
        private const string MetaData =
            "SystemName\tModelName\tTableName\tPartName\tShapeName\tElementType\n" +
            "Paid_Loss_Cumulative | Paid_CumTri\tODP\tPaid\tCumulative\tTriangle\tDouble\n" +
            "Stochastic_Options | Trend\tODP\tOptions\tTrend\tScalar\tTrendString\n" +
            "Stochastic ODP | Runs\tODP\tOptions\tRuns\tScalar\tInteger\n" +
            "Stochastic ODP | Runs\tODP\tOptions\tRuns2\t\tInteger\n";

        /// <summary>
        /// A folder of its own for each test instance, so the written packages do not collide.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "prirebex-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The meta table is read from the folder of the ProjectFinder assembly, so it is swapped
        /// there.
        /// </summary>
        private readonly string _metaPath = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ProjectFinder).Assembly.CodeBase).LocalPath), "StochasticMetaData.txt");
        private readonly string _shippedMetaData;

        public TableAccessTests()
        {
            Directory.CreateDirectory(_dir);
            _shippedMetaData = File.ReadAllText(_metaPath);
            // Must run before any ProjectFinder is used in the test.
            File.WriteAllText(_metaPath, MetaData);
        }

        public void Dispose()
        {
            File.WriteAllText(_metaPath, _shippedMetaData);
            Directory.Delete(_dir, true);
        }

        [Fact]
        public unsafe void ModelTable_IsReadAndWrittenBackIntoTheProjectXml()
        {
            var finder = new ProjectFinder();
            // The path is padded with spaces and still found.
            var file = finder.GetProjectFile(Bstr("  " + WriteProject() + " "));
            var segment = file.GetSegment(Bstr("Seg A"));
            // The Layer property Gross is reported as 2.
            Assert.Equal(2, segment.GetLayerID());
            // A blank model name gives the shared Null collection.
            Assert.Same(TableCollection.Null, segment.GetTables(Bstr(" ")));

            var tables = segment.GetTables(Bstr("ODP"));
            // "1,2;3" has no cell (1, 1), which reads as 0.0.
            var triangle = tables.GetObject(Bstr("Paid"), Bstr("Cumulative"));
            Assert.Equal(0.0, triangle.GetAt(1, 1));
            triangle.SetAt(1, 1, 4.0);
            // The change reaches the project XML only after SetObject; the file text then has
            // "1,2;3,4".
            tables.SetObject(Bstr("Paid"), Bstr("Cumulative"), triangle);
            // Trend is a TrendString scalar, and the stored Input1 reads as "Yes".
            Assert.Equal("Yes", tables.GetObject(Bstr("Options"), Bstr("Trend")).GetAt(0, 0));
            // Runs is found inside the nested complex property and parsed as an integer.
            Assert.Equal(1000, tables.GetObject(Bstr("Options"), Bstr("Runs")).GetAt(0, 0));
            // The Runs2 row has no shape, so no table is made for it.
            Assert.Same(DataObject.Null, tables.GetObject(Bstr("Options"), Bstr("Runs2")));

            Assert.Contains(">1,2;3,4<", file.ToString());
            Assert.Equal(4.0, tables.GetObject(Bstr("Paid"), Bstr("Cumulative")).GetAt(1, 1));
        }

        // A native caller may pass a null BSTR for an empty name: it finds the Null entries.
        [Fact]
        public unsafe void NullName_GivesTheNullEntries()
        {
            var finder = new ProjectFinder();
            // Flushing a null name is also expected not to throw.
            Assert.Same(ProjectFile.Null, finder.GetProjectFile(null));
            finder.FlushProjectFile(null);
            var file = finder.GetProjectFile(Bstr(WriteProject()));
            Assert.Same(Segment.Null, file.GetSegment(null));
            Assert.Same(TableCollection.Null, file.GetSegment(Bstr("Seg A")).GetTables(null));
        }

        // Each entry is "data object type/property name/value".
        [Theory]
        [InlineData(0, 7, new[] { "ReservePro_Exhibit/OverrideRow/7" }, "ReservePro_Exhibit/OverrideRow/8")]
        [InlineData(2, 0, new[] { "ReservePro_FDUltimate_Loss/ManualSelected/1", "UltimateClaimsAndLosses/Col2Data/5,6" }, "Paid_Loss_Cumulative/Paid_CumTri/1,2;3")]
        [InlineData(7, 0, new[] { "Paid_Loss_Cumulative/Paid_CumTri/1,2;3" }, "ReservePro_FDUltimate_Loss/ManualSelected/1")]
        public unsafe void RemoveOverride_DropsThePartsOverrides(int partCode, int rpid, string[] removed, string kept)
        {
            var file = new ProjectFinder().GetProjectFile(Bstr(WriteProject()));
            // Part 0 with RPID 7 drops only exhibit 7's override. Part 2 drops ManualSelected and
            // Col2Data, and part 7 drops Paid_CumTri.
            file.GetSegment(Bstr("Seg A")).RemoveOverride((PartCode)partCode, rpid);

            // Each remaining simple property flattened as "type/name/value"; properties under the
            // complex property have no type attribute and give an empty type.
            var properties = XElement.Parse(file.ToString()).Descendants("SimpleProperty")
                .Select(e => (string)e.Parent.Attribute("eDataObjectType") + "/" + e.Attribute("Name").Value + "/" + e.Value)
                .ToList();
            foreach (var property in removed)
                Assert.DoesNotContain(property, properties);
            Assert.Contains(kept, properties);
        }

        private string WriteProject()
        {
            var path = Path.Combine(_dir, "project.apj");
            using (var package = Package.Open(path, FileMode.Create))
            {
                // The project XML goes into the package part Novus.xml.
                var part = package.CreatePart(PackUriHelper.CreatePartUri(new Uri("Novus.xml", UriKind.Relative)), "text/xml");
                using (var stream = part.GetStream())
                {
                    var bytes = Encoding.UTF8.GetBytes(Xml);
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            return path;
        }

        private static unsafe char* Bstr(string text)
        {
            // Released with the test process; BSTRs are what the native callers pass.
            return (char*)Marshal.StringToBSTR(text);
        }
    }
}
