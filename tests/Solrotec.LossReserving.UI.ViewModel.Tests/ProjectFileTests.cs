using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Xunit;

namespace Solrotec.LossReserving.UI.ViewModel.Tests
{
    /// <summary>
    /// The Shell backstage's Save and Save As, through the controller as they call it. Opening,
    /// changing, saving and reopening a project, and CanShutdown over the close dialog's view
    /// model, need 031's ProjectViewModel and 030's DialogViewModel, which name WPF types and
    /// don't load under Mono.
    /// </summary>
    public class ProjectFileTests
    {
        [Fact]
        public void Save_with_no_project_open_writes_nothing()
        {
            var fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".apj");

            Assert.False(new ProjectController().SaveProject(fileName));
            Assert.False(File.Exists(fileName));
        }

        [Fact]
        public void Upgrading_a_format_0_file_keeps_its_diagnostic_options_for_incurred_too()
        {
            XElement Options(string type, params XElement[] content) =>
                new XElement("DataObject", new XAttribute("eDataObjectType", type), content);
            XElement[] Stored() => new[]
            {
                new XElement("SimpleProperty", "true", new XAttribute("Name", "EnableExpoAdj")),
                new XElement("SimpleProperty", "5", new XAttribute("Name", "ChainLatestN")),
                new XElement("SimpleProperty", "true", new XAttribute("Name", "EnableResZero")),
            };
            var doc = new XDocument(new XElement("Project", new XElement("Segment",
                Options("CL_ModelOptions"), Options("Paid_DiagnosticOptions", Stored()), Options("Incd_DiagnosticOptions", Stored()),
                Options("ODP_ModelOptions", new XElement("ComplexProperty", new XAttribute("Name", "DiagnosticOptions"), Stored())))));

            Assert.True(new VersionTransform().TO_Ver1(ref doc));

            var diagnostics = doc.Descendants("ComplexProperty").Single(e => e.Attribute("Name").Value == "DiagnosticOptions")
                .Elements("SimpleProperty").ToDictionary(e => e.Attribute("Name").Value, e => e.Value);
            Assert.Equal(new[] { "true", "true", "5", "5", "true", "true" },
                new[] { "EnableExpoAdjP", "EnableExpoAdjI", "ChainLatestNP", "ChainLatestNI", "EnableResZeroP", "EnableResZeroI" }.Select(n => diagnostics[n]));
        }
    }
}
