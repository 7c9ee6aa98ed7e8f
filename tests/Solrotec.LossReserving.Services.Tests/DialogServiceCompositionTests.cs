using System.ComponentModel.Composition.Hosting;
using Solrotec.LossReserving.Services;
using Xunit;

namespace Solrotec.LossReserving.Services.Tests
{
    // The dialogs themselves are WPF windows and can't run under Mono; what runs here is that the
    // catalog 026 loads for this assembly hands 031 and 032 an IDialogService.
    public class DialogServiceCompositionTests
    {
        [Fact]
        public void TheAssemblyCatalogExportsOneSharedDialogService()
        {
            using (var container = new CompositionContainer(new AssemblyCatalog(typeof(Module).Assembly)))
            {
                var service = container.GetExportedValue<IDialogService>();
                Assert.IsType<DialogService>(service);
                Assert.Same(service, container.GetExportedValue<IDialogService>());
            }
        }
    }
}
