using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prirebex.Model.Interface;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    /// <summary>
    /// FootnoteViewModel
    /// </summary>
    public partial class FootnoteViewModel : BindableBase
    {
        private readonly bool _startingIsGlobal;
        private string _footnote;
        private bool _applyToAllSegments;

        private readonly InteractionRequest<Confirmation> _confirmationInteractionRequest;

        private readonly List<String> _fieldsFromFormula;

        /// <summary>
        /// FootnoteViewModel
        /// </summary>
        public FootnoteViewModel(bool isGlobal, IEnumerable<string> dataReferences)
        {
            _startingIsGlobal = isGlobal;
            _applyToAllSegments = isGlobal;

            _confirmationInteractionRequest = new InteractionRequest<Confirmation>();
            _fieldsFromFormula = new List<string>();

            ProcessSources(dataReferences);
        }

        private IProjectModel ProjectModel { get; set; }

        /// <summary>
        /// The segment whose table the footnote is written for: the project's current segment.
        /// </summary>
        private Segment SegmentOwner => ObjectManager.Instance.ProjectModel?.CurrentLOB;

        /// <summary>
        /// ApplyToAllSegments set by the user
        /// </summary>
        public bool ApplyToAllSegments
        {
            get => _applyToAllSegments;
            set => SetProperty(ref _applyToAllSegments, value);
        }

        /// <summary>
        /// The table footnote entered by the user
        /// </summary>
        public string Footnote
        {
            get => _footnote;
            set => SetProperty(ref _footnote, value);
        }

        /// <summary>
        /// The confirmation interaction request
        /// </summary>
        public InteractionRequest<Confirmation> ConfirmationInteractionRequest => _confirmationInteractionRequest;

        /// <summary>
        /// The fields from the source(s) 
        /// </summary>
        public List<string> FieldsFromFormula => _fieldsFromFormula;

        /// <summary>
        /// Can Save
        /// </summary>
        public async Task<bool> CanClose()
        {
            // Confirmation is only asked for when a footnote that was not global is being changed
            // to apply to all segments.
            if (_startingIsGlobal || !ApplyToAllSegments)
                return true;

            // Raise runs the callback-free overload, and Confirmed is read right after it returns,
            // so this depends on the dialog being shown synchronously.
            var result = new Confirmation { Title = "Arius", Content = "This table footnote applies to all segments and will replace other existing footnotes.\nDo you want to continue?" };
            _confirmationInteractionRequest.Raise(result);

            return result.Confirmed;
        }
        /// <summary>
        /// Add to FieldsFromSource
        /// </summary>
        /// <param name="field"></param>
        protected void AddToFieldsFromSource(string field)
        {
            // Fields are kept unique and in the order they were first seen.
            if (!_fieldsFromFormula.Contains(field))
                _fieldsFromFormula.Add(field);
        }

        /// <summary>
        /// Return Source Tables
        /// </summary>
        /// <param name="formula"></param>
        /// <returns></returns>
        protected IEnumerable<CatalogItem> GetSourceTables(IEnumerable<FormulaToken> formula)
        {
            if (formula == null) yield break;

            var sourceIds = new HashSet<int>();
            foreach (var token in formula)
            {
                // sourceIds holds both token RefIds and resolved table ids, so each table is
                // returned only once, even when several references resolve to it.
                if (token.RefId.HasValue && sourceIds.Add(token.RefId.Value))
                {
                    var source = SegmentOwner.LookupTable(token);
                    // A lookup that resolves to the token's own id is already recorded in the set;
                    // any other table is returned only when its id is new.
                    if (source != null && (token.RefId.Value == source.Id || sourceIds.Add(source.Id)))
                        yield return source;
                }
            }
        }

        /// <summary>
        /// Return the FdSources
        /// </summary>
        /// <param name="rpid"></param>
        /// <returns></returns>
        protected IEnumerable<CatalogItem> GetFdSources(int rpid)
        {
            return Enumerable.Empty<CatalogItem>();
        }

        /// <summary>
        /// ProcessSources in order to customize the AddToFieldsFromSource method
        /// </summary>
        /// <param name="sources"></param>
        protected void ProcessSources(IEnumerable<string> sources)
        {
            if (sources != null)
            {
                foreach (string field in sources)
                    AddToFieldsFromSource(field);
            }
        }
    }
}
