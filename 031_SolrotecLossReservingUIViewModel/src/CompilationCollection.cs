using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Belnevan.Client.Common;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.DataProcessing;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// The project's compilations, in run order: a compilation may take another one's results as
    /// an input, so it must come after it. Adding a compilation makes this collection its owner.
    /// </summary>
    public class CompilationCollection : ObservableCollection<CompilationModel>, ISpecialSerializer
    {
        /// <summary>
        /// The number of extrapolation periods every compilation is run with.
        /// </summary>
        public int NumExtrapolationPeriods { get; set; } = 1;

        public CompilationModel GetCompilation(Guid guid)
        {
            return this.FirstOrDefault(c => c.Guid == guid);
        }

        /// <summary>
        /// A compilation that another one takes as an input is kept, and the message names the
        /// compilations that use it.
        /// </summary>
        public void RemoveCompilation(CompilationModel compilation, out string errorMessage)
        {
            var users = this.Where(c => c != compilation && (c.CsvFiles ?? new string[0])
                                .Any(f => CompilationModel.TryParseUniqueName(f, out Guid guid) && guid == compilation.Guid))
                            .Select(c => c.Name)
                            .ToList();
            if (users.Count > 0)
            {
                errorMessage = $"'{compilation.Name}' cannot be deleted: it is an input of {string.Join(", ", users.Select(u => "'" + u + "'"))}.";
                return;
            }

            errorMessage = string.Empty;
            Remove(compilation);
        }

        /// <summary>
        /// Puts the compilations in the given order; those not listed follow in their old order.
        /// </summary>
        public void Reorder(IEnumerable<CompilationModel> newOrder)
        {
            var ordered = newOrder.Where(Contains).Distinct().ToList();
            ordered.AddRange(this.Where(c => !ordered.Contains(c)).ToList());
            for (int i = 0; i < ordered.Count; i++)
            {
                Move(IndexOf(ordered[i]), i);
            }
        }

        /// <summary>
        /// Runs the compilation on the calculation service and loads its results into its tables.
        /// </summary>
        public async Task Run(ProjectViewModel pvm, CompilationModel compilation)
        {
            var input = new XElement("xml");
            compilation.SetElements(pvm.Settings, NumExtrapolationPeriods, (name, value) => input.Add(new XElement(name, value)));

            var task = Global.TaskManager.CreateNewTask(false);
            var job = new CompilationJob(compilation, input, task);
            await job.Execute();
        }

        /// <summary>
        /// Runs every compilation one after another, in order.
        /// </summary>
        public async Task RunAll(ProjectViewModel pvm)
        {
            foreach (var compilation in this.ToList())
            {
                await Run(pvm, compilation);
            }
        }

        protected override void InsertItem(int index, CompilationModel item)
        {
            item.Owner = this;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, CompilationModel item)
        {
            item.Owner = this;
            base.SetItem(index, item);
        }

        /// <summary>
        /// Stores the extrapolation periods, the count and then each compilation; loading builds
        /// each compilation's tables before reading it.
        /// </summary>
        public void Serialize(Serializer serializer, bool isLoading)
        {
            int numExtrapolationPeriods = NumExtrapolationPeriods;
            serializer.Serialize(() => numExtrapolationPeriods, nameof(NumExtrapolationPeriods));
            int count = Count;
            serializer.Serialize(() => count, "Count");

            if (isLoading)
            {
                NumExtrapolationPeriods = numExtrapolationPeriods;
                Clear();
                for (int i = 0; i < count; i++)
                {
                    var compilation = new CompilationModel();
                    compilation.GenerateTables();
                    Add(compilation);
                }
            }

            for (int i = 0; i < count; i++)
            {
                var compilation = this[i];
                serializer.Serialize(() => compilation, "Compilation" + i);
            }
        }
    }
}
