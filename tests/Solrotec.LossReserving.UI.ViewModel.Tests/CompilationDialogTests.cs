using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;

namespace Solrotec.LossReserving.UI.ViewModel.Tests
{
    /// <summary>
    /// The compilation editor's CSV input edit (the Compilation Library's create/edit dialog and
    /// its EditCsvFile box). ProjectViewModel's constructor names WPF types, so the editor runs
    /// over an uninitialized one whose settings give no exposure periods.
    /// </summary>
    public class CompilationDialogTests
    {
        [Fact]
        public void Editing_a_csv_input_keeps_its_short_name()
        {
            var project = (ProjectViewModel)FormatterServices.GetUninitializedObject(typeof(ProjectViewModel));
            typeof(ProjectViewModel).GetField("_settings", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(project, FormatterServices.GetUninitializedObject(typeof(ProjectSettings)));
            var stored = CompilationModel.CreateCsvName("/sims/paid.csv", "Paid");
            var editor = new CompilationCreateEditVM(project, new CompilationModel { Name = "A", CsvFiles = new[] { stored } });

            // EditCsvFile.SetPath, then a plain OK (GetPath, GetAbbreviatedName), then SetCSVFile.
            var handed = editor.GetCSVFile(0);
            Assert.True(CompilationModel.TryParseUniqueName(handed, out string shortName));
            var path = CompilationModel.StripShortName(handed);
            editor.SetCSVFile(0, Path.Combine(Path.GetDirectoryName(path), Path.GetFileName(path)), shortName);

            Assert.Equal(stored, editor.CsvFiles[0]);
            Assert.Equal("Paid", editor.InputNames[0]);
        }
    }
}
