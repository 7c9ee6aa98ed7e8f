/*
 * Fills the defaults dialog's exhibit list and copies stored default selections onto its items.
 * Initialize gathers the catalogue exhibits whose table definition has selected development
 * factors. It matches them to the project's saved rules by DisplayId, sorts the list and wraps it
 * in a filtered collection view. SetExhibits later overwrites the items from JSON. Both paths go
 * through SetItem, which turns a rule's ClearManual flags into the two clear checkboxes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.ViewModel.Serialization;
using Newtonsoft.Json.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// The exhibit list of the defaults dialog: every exhibit of the table library that has
    /// selected development factors, with the project's defaults for it.
    /// </summary>
    public partial class ExhibitAutoSelectionOverviewViewModel
    {
        protected override void Initialize()
        {
            var project = ProjectVM;
            if (project == null) return;

            // Keyed by exhibit display id; a later rule for the same id replaces an earlier one.
            var saved = new Dictionary<int, ExhibitDefaultSelections>();
            foreach (var rule in project.ExhibitDefaults.GetAll())
            {
                saved[rule.Item1] = rule.Item2;
            }

            var odm = project.ObjectDefinitionManager;
            _exhibits = new List<ExhibitAutoSelectionListItemViewModel>();
            foreach (var ci in odm.GetCatalogRoot().TraverseLeafs().Where(ci => ci.DataObjectType == DataObjectTypes.TableUIExhibit))
            {
                var td = odm.GetTableDefinition(ci.Id);
                // Exhibits with no table definition, or with no selected development factors, are
                // not listed.
                if (td == null || !td.HasSDF) continue;

                var item = new ExhibitAutoSelectionListItemViewModel(ci.Id, td, null, null);
                if (saved.TryGetValue(item.DisplayId, out ExhibitDefaultSelections rule))
                {
                    SetItem(item, rule);
                }
                _exhibits.Add(item);
            }
            _exhibits.Sort(DefaultSort);

            _typeFilter = ExhibitType.All;
            Exhibits = CollectionViewSource.GetDefaultView(_exhibits);
            // The filter reads _typeFilter when the view evaluates its items, so a new value takes
            // effect at the view's next refresh.
            Exhibits.Filter = e => _typeFilter == ExhibitType.All || ((ExhibitAutoSelectionListItemViewModel)e).ExhibitType == _typeFilter;
            // Offers each exhibit type present in the list once, in enum order.
            AvailableTypes = CollectionViewSource.GetDefaultView(_exhibits.Select(e => e.ExhibitType).Distinct().OrderBy(t => t).ToList());
            FirePropertyChanged(nameof(Exhibits));
            FirePropertyChanged(nameof(AvailableTypes));
        }

        /// <summary>
        /// Loads defaults in the form GetDtoJson writes (a file or an exported list). The loaded
        /// set replaces the dialog's: an exhibit it leaves out is cleared.
        /// </summary>
        private void SetExhibits(string json)
        {
            var rules = new Dictionary<int, ExhibitDefaultSelections>();
            // JToken.Parse throws on malformed JSON before any item is changed.
            foreach (var rule in ExhibitDefaultSelectionSerializer.Deserialize(JToken.Parse(json)).Rules)
            {
                rules[rule.Item1] = rule.Item2;
            }

            foreach (var item in _exhibits)
            {
                if (rules.TryGetValue(item.DisplayId, out ExhibitDefaultSelections rule))
                {
                    SetItem(item, rule);
                }
                else
                {
                    item.Clear();
                }
            }
        }

        private static void SetItem(ExhibitAutoSelectionListItemViewModel item, ExhibitDefaultSelections rule)
        {
            item.Selected = rule.Selected;
            // ClearManual holds bit flags. A rule with ZscFactors | InterpolatedFactors sets both
            // ClearSelected and ClearInterpolated; a rule with None sets neither.
            item.ClearSelected = (rule.ClearManual & FactorType.ZscFactors) != FactorType.None;
            item.Interpolated = rule.Interpolated;
            item.ClearInterpolated = (rule.ClearManual & FactorType.InterpolatedFactors) != FactorType.None;
            item.Value = rule.Value;
            item.Floor = rule.Floor;
            item.Ceiling = rule.Ceiling;
        }
    }
}
