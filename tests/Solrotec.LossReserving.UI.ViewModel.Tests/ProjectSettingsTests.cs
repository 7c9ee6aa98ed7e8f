using System.Runtime.Serialization;
using Xunit;

namespace Solrotec.LossReserving.UI.ViewModel.Tests
{
    /// <summary>
    /// The project settings dialog's edit cycle. ProjectViewModel's constructor names WPF types,
    /// which Mono lacks, so the project is built bare. The settings register with the shared
    /// object manager, as the factor-library tests' do.
    /// </summary>
    [Collection("XEngine")]
    public class ProjectSettingsTests
    {
        [Fact]
        public void A_cancelled_edit_restores_the_percentiles()
        {
            var settings = new ProjectSettings((ProjectViewModel)FormatterServices.GetUninitializedObject(typeof(ProjectViewModel)), null);
            settings.BeginEdit();
            settings.Percentiles0 = 0.6;

            settings.CancelEdit();

            Assert.Equal(0.5, settings.Percentiles0);
        }
    }
}
