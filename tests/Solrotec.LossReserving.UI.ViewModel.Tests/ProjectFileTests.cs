using System;
using System.IO;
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
    }
}
