using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Solrotec.Data.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Xunit;

namespace Solrotec.LossReserving.UI.Tests
{
    public class StoreTests
    {
        public StoreTests()
        {
            TestFolders.Init();
        }

        // A data set configuration saved for a data source is read back for it; an owner keeps
        // its configurations apart from another owner's of the same name, and a source without
        // one reads as a new, empty configuration.
        [Fact]
        public void DataConfigurationsAreKeptPerDataSource()
        {
            var store = new LocalDataConfigurationStore();
            var alice = new DataSourceRef { Name = "Claims", Owner = "alice" };
            var bob = new DataSourceRef { Name = "Claims", Owner = "bob" };

            store.Set(alice, new DataSetDescriptor { Name = "Paid", TreatMissingDataAsZero = true });

            var read = store.Get(new DataSourceRef { Name = "Claims", Owner = "alice" });
            Assert.Equal("Paid", read.Name);
            Assert.True(read.TreatMissingDataAsZero);
            Assert.True(store.HasConfig(alice));
            Assert.False(store.HasConfig(bob));
            Assert.Null(store.Get(bob).Name);
        }

        // The recent projects and folders the Shell writes on closing are the lists it reads on
        // the next start.
        [Fact]
        public void RecentListsSurviveARestart()
        {
            var closing = new StorageHelper
            {
                RecentProjects = new ObservableCollection<RecentProjectVM> { new RecentProjectVM { ProjectPath = "/p/a", ProjectName = "A.apj" } },
                RecentFolders = new ObservableCollection<RecentFolderVM> { new RecentFolderVM { FolderPath = "/p/a", FolderName = "a" } }
            };
            closing.SetupIsolatedStorage();
            closing.WriteRecentProjects();
            closing.WriteRecentFolders();

            var starting = new StorageHelper
            {
                RecentProjects = new ObservableCollection<RecentProjectVM>(),
                RecentFolders = new ObservableCollection<RecentFolderVM>()
            };
            starting.ReadRecentProjects();
            starting.ReadRecentFolders();

            Assert.Equal("/p/a/A.apj", starting.RecentProjects.Select(p => p.ProjectPath + "/" + p.ProjectName).Single());
            Assert.Equal("a", starting.RecentFolders.Single().FolderName);
        }
    }
}
