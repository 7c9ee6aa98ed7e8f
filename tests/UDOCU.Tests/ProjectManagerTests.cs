/*
 * Exercises ProjectManager against .apj packages written to a fresh temporary folder for each
 * test: each test builds a file with WriteApj, opens its segment projects and XML, changes them,
 * saves through SaveProjectList and reopens the file to check the result. The static constructor
 * points the configuration variables at a shared temporary root before the first instance is
 * created, and the instance constructor and Dispose create and remove each test's own folder. Copy
 * follows the copy of one user object from a source project into a target file, mapping user
 * references in its formula onto the target's objects by category and name. The theory checks that
 * CanUpdate and a refused save agree for writable, read-only and older files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml.Linq;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Formula;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.ReservePro.ObjectModel;
using Solrotec.ReservePro.Services;
using Xunit;

namespace UDOCU.Tests
{
    public class ProjectManagerTests : IDisposable
    {
        /// <summary>
        /// Root is one folder per test run, shared by every instance; _dir is a new subfolder for
        /// each instance, and xUnit creates one instance per test case.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "udocu-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string _dir = Path.Combine(Root, Guid.NewGuid().ToString("N"));

        static ProjectManagerTests()
        {
            // AriusProject saves through a temp file in the configuration folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Root);
            // Both variables are set so that whichever of them the configuration folder is taken
            // from points under Root.
            Environment.SetEnvironmentVariable("APPDATA", Root);
        }

        public ProjectManagerTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // The read-only case leaves its .apj read-only, so attributes are cleared first to
            // keep a read-only file from stopping the recursive delete.
            foreach (var file in Directory.GetFiles(_dir))
                File.SetAttributes(file, FileAttributes.Normal);
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// A Project root with one JsonProperty named ExtendedShapes holding an empty JSON object;
        /// the first test rewrites this value and checks that it survives a save.
        /// </summary>
        private const string Xml = "<Project><JsonProperty name=\"ExtendedShapes\">{}</JsonProperty></Project>";

        /// <summary>An .apj as the main program saves it: the project XML and one engine project per segment.</summary>
        private string WriteApj(string name, params string[] segments)
        {
            var path = Path.Combine(_dir, name);
            using (var apj = AriusProject.OpenOrCreate(path, false))
            {
                // Each tag becomes a part named tag + ".bin" holding the binary of a fresh engine
                // project, which is disposed once its bytes are in the MemoryStream; ToList runs
                // this while the package is open.
                var parts = segments.Select(tag =>
                {
                    var project = XEngine.Create(3, 12, 2010, 12, 3, 12, 12, 12, false);
                    try { return new StreamProviderImpl<Stream>(tag + ".bin", "application/octet-stream", new MemoryStream(project.GetBinary())); }
                    finally { project.Dispose(); }
                }).ToList();
                // The XML part goes first, followed by the segments in argument order.
                parts.Insert(0, new StreamProviderImpl<Stream>("Novus.xml", AriusProject.AriusMimeType, new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Xml))));
                apj.Save(parts);
            }
            return path;
        }

        [Fact]
        public void A_copied_udo_and_the_xml_change_are_saved_into_every_segment()
        {
            var path = WriteApj("target.apj", "Seg1", "Seg2");
            var pm = new ProjectManager();
            var projList = pm.OpenProjectAndReturnProjectList(path);
            var xml = pm.OpenProjectAndReturnNovusXml(path);
            // The tags read back match the names passed to WriteApj, in the same order.
            Assert.Equal(new[] { "Seg1", "Seg2" }, projList.Select(p => p.Tag));

            // The same user exhibit with id 501 is added to each segment separately, so the save
            // must keep every segment's copy.
            foreach (var proj in projList)
                proj.AddNewExhibit(501, "Copied", "Cp", DisplayType.Number, 0, false, null, ExhibitType.Loss);
            // The JSON now maps "501" to 39; reading it back after the save shows that the XML
            // passed to SaveProjectList replaces the stored one.
            xml.Root.Element("JsonProperty").Value = "{\"501\":39}";
            pm.SaveProjectList(projList, path, xml);
            // The reopened list below is a separate set of projects read from the saved file.
            projList.ForEach(p => p.Dispose());

            var reopened = pm.OpenProjectAndReturnProjectList(path);
            try
            {
                Assert.Equal(new[] { "Seg1", "Seg2" }, reopened.Select(p => p.Tag));
                // Each segment's "User Defined" folder under "Exhibits" must hold exactly the
                // copied exhibit, by name.
                foreach (var proj in reopened)
                    Assert.Equal(new[] { "Copied" }, proj.GetCatalog()["Exhibits"]["User Defined"].Children.Select(c => c.Name));
            }
            finally
            {
                reopened.ForEach(p => p.Dispose());
            }
            Assert.Equal("{\"501\":39}", pm.OpenProjectAndReturnNovusXml(path).Root.Element("JsonProperty").Value);
        }

        /// <summary>
        /// 040's copy of one user object (MainWindow.btnCopy_Click, a WPF window, followed here link
        /// by link): the next id from the "User Defined" folder of the object's section in the
        /// target, the formula's user references mapped by category and name onto the target's user
        /// objects (its FormulaNamespace), the object added to every segment, the file saved.
        /// </summary>
        private static void Copy(Project source, int id, string target)
        {
            var pm = new ProjectManager();
            var sourceCatalog = source.GetCatalog();
            // The type comes from the source catalogue leaf with that id and is converted by name
            // into DataObjectType; Single throws if no leaf or more than one leaf has the id.
            var type = (DataObjectType)Enum.Parse(typeof(DataObjectType), sourceCatalog.TraverseLeafs().Single(c => c.Id == id).DataObjectType.ToString());
            var projList = pm.OpenProjectAndReturnProjectList(target);
            try
            {
                var catalogRoot = projList[0].GetCatalog();
                // Only the first segment's catalogue is read: the section whose id equals the
                // type's numeric value, and the last three digits of each object in its "User
                // Defined" folder.
                var taken = catalogRoot.Children.First(c => c.Id == (int)type)["User Defined"].Children.Select(c => c.Id % 1000).ToList();
                // The source's local number is kept unless it is taken, in which case the lowest
                // free number from 501 to 999 is used. For example, source 101000501 gives 501; if
                // the target already has 501 and 502, nextId is 503. If all 499 numbers are taken,
                // First throws.
                var nextId = taken.Contains(id % 1000) ? Enumerable.Range(501, 499).First(i => !taken.Contains(i)) : id % 1000;
                var fns = new FormulaNamespace(catalogRoot);
                // htIds maps "category|name" to the ids of the target's user-defined objects
                // across every category; a later object with the same key overwrites an earlier
                // one.
                var htIds = new Dictionary<string, int>();
                foreach (DataObjectCategory cat in Enum.GetValues(typeof(DataObjectCategory)))
                    foreach (var item in fns.LoadDataObjects(cat).Where(t => XEngine.IsUserDefined(t.Item1.Id)))
                        htIds[cat + "|" + item.Item1.Name] = item.Item1.Id;
                var sourceFns = new FormulaNamespace(sourceCatalog);
                var def = source.GetTableDefinition(id);
                // Tokens that reference a user-defined object are rewritten to the target object
                // with the same category and name; all other tokens pass through unchanged.
                var formula = def.Formula.Select(tok =>
                {
                    if (!tok.RefId.HasValue || !XEngine.IsUserDefined(tok.RefId.Value))
                        return tok;
                    // A token with no category takes it from the source namespace's entry for the
                    // referenced id.
                    var cat = tok.Category == DataObjectCategory.None ? sourceFns.GetDataItem(tok.RefId.Value).Category : tok.Category;
                    // A missing match stops the copy before any segment is changed or the file is
                    // saved; the message gives the source object's DataObjectType and local
                    // number, for example "Triangle UDO:501".
                    if (!htIds.TryGetValue(cat + "|" + tok.User, out var refId))
                        throw new ApplicationException("Failed: Target file is missing " + source.GetSourceTable(tok.RefId.Value).DataObjectType + " UDO:" + tok.RefId.Value % 1000);
                    return new FormulaToken(tok.User, refId, cat);
                }).ToList();
                // Every segment gets the same id, names and rewritten formula; exhibits and inputs
                // take different arguments.
                foreach (var proj in projList)
                {
                    if (type == DataObjectType.Exhibit)
                        proj.AddNewExhibit(nextId, def.Name, def.ShortName, DisplayType.Numeric, 0, def.HasSDF, formula, def.ExhibitType);
                    else
                        proj.AddNewInput(nextId, def.Name, def.ShortName, def.Shape, DisplayType.Numeric, 0, formula, def.IsResizable);
                }
                // The stored XML is read back and saved unchanged with the segments.
                pm.SaveProjectList(projList, target, pm.OpenProjectAndReturnNovusXml(target));
            }
            finally
            {
                // The target's projects are disposed even when the mapping throws.
                projList.ForEach(p => p.Dispose());
            }
        }

        [Fact]
        public void User_tables_a_formula_table_and_an_exhibit_copy_into_a_project_without_user_objects()
        {
            var target = WriteApj("target.apj", "Seg1");
            var source = XEngine.Create(3, 12, 2010, 12, 3, 12, 12, 12, false);
            try
            {
                // Paid is a plain triangle input, Paid x2 computes Paid * 2, and the exhibit
                // references Paid, so the last two depend on the first.
                var paid = source.AddNewInput(501, "Paid", "PD", ValueShape.Triangle, DisplayType.Number, 0, null, false);
                // The formula builder (031) names user tables through the namespace of the catalogue.
                var paidToken = new FormulaNamespace(source.GetCatalog()).GetDataItem(paid.Id);
                var doubled = source.AddNewInput(502, "Paid x2", "PD2", ValueShape.Triangle, DisplayType.Number, 0, new[] { paidToken, new FormulaToken("*"), new FormulaToken("2") }, false);
                var exhibit = source.AddNewExhibit(501, "Paid development", "PDD", DisplayType.Number, 3, true, new[] { paidToken }, ExhibitType.AgeToAge);

                // 040 lists the user objects of the four sections; 801 to 804 are system tables.
                var sections = source.GetCatalog().Children.Where(c => new[] { 1000, 5000, 6000, 7000 }.Contains(c.Id));
                Assert.Equal(new[] { "Paid", "Paid x2", "Paid development" }, sections.SelectMany(c => c.TraverseLeafs()).Where(c => XEngine.IsUserDefined(c.Id)).Select(c => c.Name));

                // Copying Paid x2 first fails because the target has no user table named Paid to
                // map its reference onto.
                var error = Assert.Throws<ApplicationException>(() => Copy(source, doubled.Id, target));
                Assert.Equal("Failed: Target file is missing Triangle UDO:501", error.Message);
                // In this order, each referenced table already exists in the target before the
                // objects that use it are copied.
                foreach (var id in new[] { paid.Id, doubled.Id, exhibit.Id })
                    Copy(source, id, target);
            }
            finally
            {
                source.Dispose();
            }

            // Single holds because the target was written with one segment.
            var reopened = new ProjectManager().OpenProjectAndReturnProjectList(target).Single();
            try
            {
                var catalog = reopened.GetCatalog();
                Assert.Equal(new[] { "Paid", "Paid x2" }, catalog.Children.First(c => c.Id == 1000)["User Defined"].Children.Select(c => c.Name));
                // Full ids carry a section prefix before the local number, so the copied reference
                // must equal the target's own id 101000501.
                Assert.Equal(new[] { 101000501 }, reopened.GetTableDefinition(101000502).Formula.Where(t => t.RefId.HasValue).Select(t => t.RefId.Value));
                Assert.Equal(101000501, reopened.GetTableDefinition(401000501).Formula.Single().RefId);
                // The copied formula table computes from the copied table: 2 x 100.
                reopened.GetInput(101000501).SetValue(0, 0, 100);
                Assert.Equal(200, reopened.GetCumulativeData(101000502)[0, 0]);
            }
            finally
            {
                reopened.Dispose();
            }
        }

        /// <summary>
        /// The cases are a current writable file, a read-only file and a file whose package version
        /// is one below the salvage-and-subrogation scalar version; only the first may be updated.
        /// </summary>
        [Theory]
        [InlineData("current", true)]
        [InlineData("read-only", false)]
        [InlineData("before the salvage and subrogation scalar", false)]
        public void Only_a_writable_file_that_needs_no_upgrade_is_updated(string kind, bool canUpdate)
        {
            var path = WriteApj("target.apj", "Seg1");
            if (kind == "read-only")
                File.SetAttributes(path, FileAttributes.ReadOnly);
            // Lowering the package Version property makes the file look as if an older format
            // wrote it.
            if (kind.StartsWith("before"))
                using (var package = Package.Open(path, FileMode.Open))
                    package.PackageProperties.Version = (AriusProject.SalvationAndSubrogationSignScalarAdded - 1).ToString();
            var pm = new ProjectManager();
            // The original bytes are kept to prove that a refused save leaves the file untouched.
            var before = File.ReadAllBytes(path);

            Assert.Equal(canUpdate, pm.CanUpdate(path));
            // Opening still succeeds for files that cannot be updated; only saving is refused.
            var projList = pm.OpenProjectAndReturnProjectList(path);
            try
            {
                Action save = () => pm.SaveProjectList(projList, path, pm.OpenProjectAndReturnNovusXml(path));
                if (canUpdate)
                    save();
                else
                {
                    // A refused save must throw InvalidOperationException and leave every byte as
                    // it was.
                    Assert.Throws<InvalidOperationException>(save);
                    Assert.Equal(before, File.ReadAllBytes(path));
                }
            }
            finally
            {
                projList.ForEach(p => p.Dispose());
            }
        }
    }
}
