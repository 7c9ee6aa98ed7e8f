/*
 * Backs a dialog where the user picks a primary exhibit row and an optional backup row from
 * AvailableRowReferences. AY and NCY rows also need a 1-based block position. ParseSelected loads
 * an existing ExhibitReference into the two row indexes and position strings, and GetSelected
 * rebuilds a reference from them. Changing a row index recomputes whether a position is needed,
 * and an empty position then gets "1". Position, interpolation-option and limit-error changes call
 * UpdateSaveStatus, which is answered by CanSave.
 */
using Prirebex.Model.Interface;
using Prirebex.ViewModel.Interactions;
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.ReservePro.ObjectModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class ExhibitAutoSelectorViewModel : DialogViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Position choices "1" to "24", built once and shared by every instance through Positions.
        /// </summary>
        static ObservableCollection<String> PositionList = new ObservableCollection<string>(
            Enumerable.Range(1, 24).Select(i => i.ToString()));
        public ExhibitAutoSelectorViewModel()
        {
            // The limits start at 1 for ceiling, floor and value, and any change in their errors
            // re-evaluates whether saving is allowed.
            _limits = new ExhibitLimitsViewModel() { Ceiling = 1, Floor = 1, Value = 1 };
            _limits.ErrorsChanged += (sender, args) => UpdateSaveStatus();
        }

        /// <summary>
        /// Routes subscriptions made through the interface to the base class event, so those
        /// subscribers get the notifications SetProperty raises.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { base.PropertyChanged += value; }
            remove { base.PropertyChanged -= value; }
        }

        public bool ClearManualOverrides { get; set; }
        public IList<Object> AvailableRowReferences { get; set; }

        public int SelectedReferenceIndex
        {
            get => _selectedIndex;
            set
            {
                // GetSelection gives null for an index outside the list, so an index of -1 from
                // ParseSelected makes a position not required.
                if (SetProperty(ref _selectedIndex, value))
                    SelectionRequiresIndex = RequiresIndex(GetSelection(_selectedIndex)?.Reference);
            }
        }
        public int SecondaryReferenceIndex
        {
            get => _secondaryIndex;
            set
            {
                if (SetProperty(ref _secondaryIndex, value))
                    SecondarySelectionRequiresIndex = RequiresIndex(GetSelection(_secondaryIndex)?.Reference);
            }
        }

        public string BlockIndexString
        {
            get => _blockIndexString;
            set
            {
                if (SetProperty(ref _blockIndexString, value))
                    UpdateSaveStatus();
            }
        }
        public ObservableCollection<String> Positions => PositionList;

        public bool SelectionRequiresIndex
        {
            get => _requireIndex;
            set
            {
                // A position is filled in only when the flag turns on and no text is present, so a
                // typed position is kept. Setting it through the property also re-evaluates save
                // status.
                if (SetProperty(ref _requireIndex, value) && value && string.IsNullOrWhiteSpace(BlockIndexString))
                    BlockIndexString = "1";
            }
        }

        public bool SecondarySelectionRequiresIndex
        {
            get => _secondaryRequireIndex;
            set
            {
                if (SetProperty(ref _secondaryRequireIndex, value) && value && string.IsNullOrWhiteSpace(SecondaryBlockIndexString))
                    SecondaryBlockIndexString = "1";
            }
        }

        public string SecondaryBlockIndexString
        {
            get => _secondaryBlockIndexString;
            set
            {
                if (SetProperty(ref _secondaryBlockIndexString, value))
                    UpdateSaveStatus();
            }
        }

        public ExhibitReference GetSelected()
        {
            // The backup is built first with no backup of its own, so the result is at most two
            // levels deep.
            var secondary = GetReference(AvailableRowReferences, _secondaryIndex, _secondaryBlockIndexString, null);
            return GetReference(AvailableRowReferences, _selectedIndex, _blockIndexString, secondary);
        }

        #region Manual Selection
        /// <summary>
        /// Gives the list position of the n-th item matching the predicate, or -1 when fewer match.
        /// Items that aren't TypedExhibitReference reach the predicate as null. For example, with n
        /// = 2 and a predicate on Free, the list [Free, AY, Free] gives 2.
        /// </summary>
        private static int NthIndex(IList<Object> list, Func<TypedExhibitReference, bool> predicate, int n = 1)
        {
            var i = 0;
            foreach (var cur in list)
            {
                var type = cur as TypedExhibitReference;
                if (predicate(type) && --n == 0)
                    return i;
                i++;
            }
            return -1;
        }

        private static void ParseSelected(ExhibitReference exRef,
            IList<Object> list,
            Action<int, string> update)
        {
            if (exRef == null)
                return;
            // AY and NCY pick the first row of that block and store Index + 1 as text, so Index 0
            // shows "1". FactorExhibit matches block and index together. Free picks the (Index +
            // 1)-th Free row, so Index 2 picks the third Free row. Any other block selects row 0.
            switch (exRef.Block)
            {
                case ExhibitBlockType.AY:
                case ExhibitBlockType.NCY:
                    update(NthIndex(list, i => i?.Reference.Block == exRef.Block), (exRef.Index + 1).ToString());
                    break;
                case ExhibitBlockType.FactorExhibit:
                    update(NthIndex(list, i =>
                        i?.Reference.Block == exRef.Block &&
                        i.Reference.Index == exRef.Index, 1), string.Empty);
                    break;
                case ExhibitBlockType.Free:
                    update(NthIndex(list, i => i?.Reference.Block == exRef.Block, exRef.Index + 1), string.Empty);
                    break;
                default:
                    update(0, string.Empty);
                    break;
            }
        }

        public void ParseSelected(ExhibitReference exRef)
        {
            if (exRef == null)
                return;
            // The primary is loaded first, then the backup. A null Backup returns early and leaves
            // the secondary fields as they were.
            ParseSelected(exRef, AvailableRowReferences, (v, s) =>
            {
                SelectedReferenceIndex = v;
                BlockIndexString = s;
            });
            ParseSelected(exRef.Backup, AvailableRowReferences, (v, s) =>
            {
                SecondaryReferenceIndex = v;
                SecondaryBlockIndexString = s;
            });
        }

        /// <summary>
        /// Returns null for a missing list, an out-of-range selection or a non-typed item. For AY
        /// and NCY, the position text becomes a 0-based index, so "3" gives Index 2. The text must
        /// parse as an integer, which CanSave checks. With a backup, the row's block and index are
        /// copied into a new reference that carries it. Otherwise the row's own reference is
        /// returned.
        /// </summary>
        private ExhibitReference GetReference(IList<Object> list, int selection, string index, ExhibitReference backup)
        {
            if (list == null || selection < 0 || selection >= list.Count)
                return null;
            var type = list[selection] as TypedExhibitReference;
            if (type == null)
                return null;
            return RequiresIndex(type.Reference)
                ? new ExhibitReference(type.Reference.Block, int.Parse(index) - 1, true, backup)
                : backup != null
                    ? new ExhibitReference(type.Reference.Block, type.Reference.Index, true, backup)
                    : type.Reference;
        }
        #endregion
        #region Interpolated Selection
        private InterpolatedSdfsOption _interpolatedOption;

        public IList<InterpolationSelection> AvailableInterpolations { get; set; }

        public int SelectedInterpolationIndex { get; set; }

        public bool ClearInterpolatedManualOverrides { get; set; }
        public InterpolatedSdfsOption CurrentInterpolatedSdfOption
        {
            get => _interpolatedOption;
            // A changed option re-evaluates save status.
            set { if (SetProperty(ref _interpolatedOption, value)) UpdateSaveStatus(); }
        }
        #endregion

        #region Interpolated Limits
        private ExhibitLimitsViewModel _limits;

        public ExhibitLimitsViewModel Limits => _limits;

        #region Selection Types
        /// <summary>
        /// Yields null for an out-of-range index or an item that isn't a TypedExhibitReference. It
        /// reads AvailableRowReferences.Count, so the list has to be set first.
        /// </summary>
        public TypedExhibitReference GetSelection(int idx) =>
            idx >= 0 && idx < AvailableRowReferences.Count
                ? AvailableRowReferences[idx] as TypedExhibitReference
                : null;

        /// <summary>
        /// Only AY and NCY blocks take a user-entered position. A null reference needs none.
        /// </summary>
        public bool RequiresIndex(ExhibitReference exRef) =>
            exRef != null &&
            (exRef.Block == ExhibitBlockType.AY ||
             exRef.Block == ExhibitBlockType.NCY);

        #endregion

        #endregion

        #region Save Flags
        /// <summary>
        /// The primary index is checked if the primary needs one, the backup index is checked if
        /// the backup needs one, and the limits must have no errors in every case.
        /// </summary>
        protected override bool CanSave(Window arg) =>
            (!(GetSelection(SelectedReferenceIndex)?.Reference is ExhibitReference selected && RequiresIndex(selected))
                || int.TryParse(_blockIndexString, out var index) && index > 0)
            && (!(GetSelection(SecondaryReferenceIndex)?.Reference is ExhibitReference backup && RequiresIndex(backup))
                || int.TryParse(_secondaryBlockIndexString, out var backupIndex) && backupIndex > 0)
            && !_limits.HasErrors;

        #endregion

        #region Instance Data
        /// <summary>
        /// Both indexes start at 0, so the first row counts as selected until the view or
        /// ParseSelected changes them.
        /// </summary>
        private int _selectedIndex;
        private int _secondaryIndex;
        private string _blockIndexString;
        private string _secondaryBlockIndexString;
        private bool _requireIndex;
        private bool _secondaryRequireIndex;
        #endregion
    }
}
