/*
 * Wraps a historical factors library for binding. The constructor builds a scale from the library
 * and asks the project view model for the matching factor view models. It stores them sorted by
 * segment abbreviation and then by exhibit name. Name, ValuationDate and SdfType are read-only
 * pass-throughs, while Comments writes straight back to the library.
 */
using Solrotec.LossReserving.UI.ViewModel.Model;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    public class HistoricalFactorsLibraryVM : BindableBase
    {
        private ProjectViewModel _projectViewModel;
        public HistoricalFactorsLibraryVM( HistoricalFactorsLibrary historicalFactorsLibrary  )
        {
            HistoricalFactorsLibrary = historicalFactorsLibrary;
            // The list must exist before InitializeHistoricalFactors runs, because that method
            // appends to it rather than replacing it.
            HistoricalFactors = new List<HistoricalFactorsVM>();
            var scale = HistoricalFactorScale.FromHistoricalFactorsLibrary( HistoricalFactorsLibrary );
            // Runs inside the constructor, so it reads ProjectViewModel through the lazy getter; a
            // project view model assigned afterwards has no effect on the factors loaded here.
            InitializeHistoricalFactors(scale);
        }

        public ProjectViewModel ProjectViewModel
        {
            // On first read with nothing set, falls back to ObjectManager.Instance.ProjectModel
            // and caches it; a value assigned through the setter takes precedence.
            get { return _projectViewModel ?? (_projectViewModel = ObjectManager.Instance.ProjectModel); }
            set { _projectViewModel = value; }
        }

        public HistoricalFactorsLibrary HistoricalFactorsLibrary { get; set; }

        public List<HistoricalFactorsVM> HistoricalFactors { get; set; }
        public string Name => HistoricalFactorsLibrary.Name;
        public string ValuationDate => HistoricalFactorsLibrary.ValuationDateAsString;
        public string SdfType => HistoricalFactorsLibrary.SdfType;

        public string Comments
        {
            get => HistoricalFactorsLibrary.Comments;
            set => HistoricalFactorsLibrary.Comments = value;
        }

        private static readonly IComparer<HistoricalFactorsVM> InitialSortComparer = Comparer<HistoricalFactorsVM>.Create(InitialSort);

        private void InitializeHistoricalFactors(HistoricalFactorScale scale)
        {
            var list = new List<HistoricalFactorsVM>();
            ProjectViewModel.GetHistoricalFactors(scale, HistoricalFactorsLibrary, list);
            // OrderBy is a stable sort, so factors that tie on both keys keep the order in which
            // GetHistoricalFactors left them in the list.
            HistoricalFactors.AddRange(list.OrderBy(a => a, InitialSortComparer));
        }

        private static int InitialSort(HistoricalFactorsVM f1, HistoricalFactorsVM f2)
        {
            // Ordinal and case-insensitive: "auto" and "AUTO" compare equal, so the exhibit name
            // then decides the order.
            var result = string.Compare(f1.SegmentAbbreviation, f2.SegmentAbbreviation, System.StringComparison.OrdinalIgnoreCase);
            if (result == 0)
            {
                result = string.Compare(f1.ExhibitName, f2.ExhibitName, System.StringComparison.OrdinalIgnoreCase);
            }
            return result;
        }
    }
}
