/*
 * Builds and edits, in memory, a two-level tree that pairs each project segment with the friendly
 * names of one external factors library's sets, and later writes that tree back to the segments.
 * At construction the view model reads the library's friendly names and the project's ordered
 * segments. It makes one level-1 SegmentExternalFactorsSetsMapper per segment, each seeded with
 * level-2 children for this library's sets that the segment already holds. Map, MapAll, Unmap and
 * UnmapAll change only those children and the selection and expansion flags, and segments are not
 * touched until Commit rebuilds each segment's sets from the children under it. Children are
 * matched by friendly name alone, through Equals and CompareTo, which is what keeps one name from
 * being mapped twice to a segment.
 */
using Prism.Commands;
using Prism.Mvvm;
using System.Windows.Input;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel;

namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    /// <summary>
    /// Maps External Factors Sets to Segments
    /// </summary>
    public class ExternalFactorsSetsToSegmentMapperVM : BindableBase
    {
        #region PROPERTIES

        /// <summary>
        /// Tree depth codes passed to SegmentExternalFactorsSetsMapper: 1 builds a segment row and
        /// 2 a friendly-name row beneath it.
        /// </summary>
        private const int Level1 = 1;
        private const int Level2 = 2;

        private ObservableCollection<SegmentExternalFactorsSetsMapper> _segmentMappers;
        private ObservableCollection<ExternalFactorsSetsFriendlyName> _externalFactorsSetsFriendlyNames;
        /// <summary>
        /// Holds the same list object as the library's ExternalFactorsSets, so it reflects that
        /// list rather than a snapshot of it.
        /// </summary>
        private List<ExternalFactorsSet> _externalFactorsSets;
        /// <summary>
        /// Backing fields for the commands; the constructor creates each as a DelegateCommand with
        /// no can-execute delegate, so enabling in bindings rests on the Can* properties.
        /// </summary>
        private ICommand _mapAllCommand;
        private ICommand _mapCommand;
        private ICommand _unmapCommand;
        private ICommand _unmapAllCommand;
        private ICommand _commitCommand;

        /// <summary>
        /// ProjectViewModel
        /// </summary>
        public ProjectViewModel ProjectViewModel { get; private set; }

        /// <summary>
        /// External Factors Library
        /// </summary>
        public ExternalFactorsLibrary ExternalFactorsLibrary { get; private set; }

        /// <summary>
        /// External Factors Sets
        /// </summary>
        public List<ExternalFactorsSet> ExternalFactorsSets { get; private set; }

        /// <summary>
        /// External Factors Sets' Friendly Names
        /// </summary>
        public ObservableCollection<ExternalFactorsSetsFriendlyName> ExternalFactorsSetsFriendlyNames { get; private set; }

        /// <summary>
        /// Segments
        /// </summary>
        public ObservableCollection<Segment> Segments { get; private set; }

        /// <summary>
        /// External Factors to Segments mappers
        /// </summary>
        public ObservableCollection<SegmentExternalFactorsSetsMapper> SegmentMappers { get; private set; }

        /// <summary>
        /// CanMapAll?
        /// </summary>
        public bool CanMapAll => NumberOfSelectedExternalFactorsSets() > 0;

        /// <summary>
        /// CanMap?
        /// </summary>
        public bool CanMap => NumberOfSelectedExternalFactorsSets() > 0 && NumberOfSelectedSegments() > 0;

        /// <summary>
        /// CanUnmap?
        /// </summary>
        public bool CanUnmap => NumberOfSelectedExternalFactorSetsInSegments() > 0 || NumberOfSelectedSegments() > 0;

        /// <summary>
        /// CanUnmapAll?
        /// </summary>
        public bool CanUnmapAll => true;

        /// <summary>
        /// Map All Command
        /// </summary>
        public ICommand MapAllCommand
        {
            get => _mapAllCommand;
            set => _mapAllCommand = value;
        }

        /// <summary>
        /// Map Command
        /// </summary>
        public ICommand MapCommand
        {
            get => _mapCommand;
            set => _mapCommand = value;
        }
        /// <summary>
        /// Unmap Command
        /// </summary>
        public ICommand UnmapCommand
        {
            get => _unmapCommand;
            set => _unmapCommand = value;
        }

        /// <summary>
        /// Unmap All Command
        /// </summary>
        public ICommand UnmapAllCommand
        {
            get => _unmapAllCommand;
            set => _unmapAllCommand = value;
        }

        /// <summary>
        /// Commit Command
        /// </summary>
        public ICommand CommitCommand
        {
            get => _commitCommand;
            set => _commitCommand = value;
        }

        #endregion

        /// <summary>
        /// The Can* properties are computed from the selection counts on each read, so bindings
        /// only refresh when these notifications fire. CanMapAll needs a selected friendly name,
        /// CanMap also a selected segment, and CanUnmap either a selected child or a selected
        /// segment.
        /// </summary>
        private void RaiseCanMapUnmapChanged()
        {
            OnPropertyChanged(() => CanMapAll);
            OnPropertyChanged(() => CanMap);
            OnPropertyChanged(() => CanUnmap);
            OnPropertyChanged(() => CanUnmapAll);
        }

        #region CONSTRUCTORS

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="externalFactorsLibrary">externalFactorsLibrary</param>
        public ExternalFactorsSetsToSegmentMapperVM(ExternalFactorsLibrary externalFactorsLibrary)
        {
            this.ExternalFactorsLibrary = externalFactorsLibrary;

            // Each friendly name becomes a selectable entry; its IsSelected flag raises no
            // notification, so selection is always read fresh by the counting methods.
            var names = this.ExternalFactorsLibrary.GetExternalFactorsSetsUniqueFriendlyNames();
            _externalFactorsSetsFriendlyNames = new ObservableCollection<ExternalFactorsSetsFriendlyName>();
            foreach (var name in names)
            {
                _externalFactorsSetsFriendlyNames.Add(new ExternalFactorsSetsFriendlyName(name));
            }
            this.ExternalFactorsSetsFriendlyNames = _externalFactorsSetsFriendlyNames;

            // Segments come from the project held by ObjectManager.Instance at construction, not
            // from the library.
            ProjectViewModel = ObjectManager.Instance.ProjectModel;
            this.Segments = this.ProjectViewModel.OrderedSegments;

            _externalFactorsSets = this.ExternalFactorsLibrary.ExternalFactorsSets;
            this.ExternalFactorsSets = _externalFactorsSets;

            _segmentMappers = new ObservableCollection<SegmentExternalFactorsSetsMapper>();
            this.SegmentMappers = _segmentMappers;

            // The mapper tree is built only here, so segments added to the project afterwards get
            // no mapper in this instance.
            InitializeSegmentMappers(this.Segments);

            // The first mapper starts out selected when the project has any segments.
            if (this.SegmentMappers.Count > 0)
            {
                this.SegmentMappers[0].IsSelected = true;
            }

            // The commands carry no can-execute test. Map and MapAll therefore return early when
            // nothing is selected, and Unmap does nothing when neither branch applies.
            _mapAllCommand = new DelegateCommand(MapAll);
            _mapCommand = new DelegateCommand(Map);
            _unmapCommand = new DelegateCommand(Unmap);
            _unmapAllCommand = new DelegateCommand(UnmapAll);
            _commitCommand = new DelegateCommand(Commit);
        }

        #endregion

        /// <summary>
        /// Number of SelectedExternalFactorsSets
        /// </summary>
        /// <returns></returns>
        protected virtual int NumberOfSelectedExternalFactorsSets()
        {
            int iNumber = 0;
            if (ExternalFactorsSetsFriendlyNames != null)
            {
                // Returns 0 when the friendly-name list is null instead of throwing.
                iNumber = (from efsfn in this.ExternalFactorsSetsFriendlyNames
                           where efsfn.IsSelected == true
                           select efsfn)
                           .Count();
            }
            return iNumber;
        }

        /// <summary>
        /// NumberOfSelectedSegments
        /// </summary>
        /// <returns></returns>
        protected virtual int NumberOfSelectedSegments()
        {
            int iNumber = 0;
            if (this.SegmentMappers != null)
            {
                // Counts selected level-1 segment rows only; selected level-2 children are counted
                // separately.
                iNumber = (from sm in this.SegmentMappers
                           where sm.IsSelected == true
                           select sm)
                           .Count();
            }
            return iNumber;
        }
    
        /// <summary>
        /// NumberOfSelectedExternalFactorSetsInSegments
        /// </summary>
        /// <returns></returns>
        protected virtual int NumberOfSelectedExternalFactorSetsInSegments()
        {
            int iNumber = 0;
            // Unlike the two counters above, this has no null check on SegmentMappers. It sums
            // selected level-2 children over every segment, so two selected under one segment and
            // one under another give 3.
            foreach (var sm in this.SegmentMappers)
            {
                iNumber += (from  efsm in sm.ExternalFactorsSetsMappers
                            where efsm.IsSelected == true
                            select efsm)
                            .Count();
            }
            return iNumber;
        }

        /// <summary>
        /// Commit
        /// </summary>
        public virtual void Commit()
        {
            // For each segment, Commit drops the segment's sets from this library and re-adds
            // every library set whose friendly name appears among the segment's level-2 children.
            foreach (var segmentMapper in SegmentMappers)
            {
                // Position stays null when the segment holds no set from this library, and the
                // rebuilt sets are then appended at the end.
                int? position = null;
                var existingExternalFactorsSet = segmentMapper.Segment.ExternalFactorsSets.FirstOrDefault(efs => efs.ExternalFactorsLibrary.Id == ExternalFactorsLibrary.Id);
                if (existingExternalFactorsSet != null)
                {
                    // The index is taken before the removal below, so the rebuilt sets go in where
                    // this library's first set used to sit.
                    position = segmentMapper.Segment.ExternalFactorsSets.IndexOf(existingExternalFactorsSet);
                }
                // Runs before any insertion, so the sets added below are chosen only from the
                // current level-2 children.
                segmentMapper.Segment.RemoveExternalFactorsSets(ExternalFactorsLibrary.Id);
                foreach (var efsm in segmentMapper.ExternalFactorsSetsMappers)
                {
                    // A friendly name can match several sets in the library, and every match is
                    // added.
                    var efsNotMapped = ExternalFactorsLibrary.ExternalFactorsSets.Where(efs => efs.FriendlyName == efsm.FriendlyName);
                    foreach (var efs in efsNotMapped)
                    {
                        // Skips a set the segment already holds, so no set is inserted twice.
                        if (!segmentMapper.Segment.ExternalFactorsSets.Contains(efs))
                        {
                            if (position != null)
                            {
                                // Position advances after each insert so the sets keep the
                                // children's order. With position 1, child F1 matching s1 and s2,
                                // and child F2 matching s3, the sets go in at indexes 1, 2 and 3.
                                segmentMapper.Segment.ExternalFactorsSets.Insert(position.Value, efs);
                                position = position + 1;
                            }
                            else
                            {
                                segmentMapper.Segment.ExternalFactorsSets.Add(efs);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// SelectedExternalFactorsChanged
        /// </summary>
        public void SelectedExternalFactorsChanged()
        {
            // Called after the friendly-name selection changes so that bindings re-read the Can*
            // flags.
            RaiseCanMapUnmapChanged();
        }
        /// <summary>
        /// SelectedSegmentsTreeViewChanged
        /// </summary>
        public void SelectedSegmentsTreeViewChanged()
        {
            // Same refresh after the segment tree's selection changes.
            RaiseCanMapUnmapChanged();
        }

        /// <summary>
        /// MapAll
        /// </summary>
        protected virtual void MapAll()
        {
            // Nothing is mapped unless at least one friendly name is selected.
            if (NumberOfSelectedExternalFactorsSets() == 0) return;

            // Map each one of the selected External Factors Friendly Names
            foreach (var externalFactorsSetsFriendlyName in
                     (from efsfn in this.ExternalFactorsSetsFriendlyNames
                      where efsfn.IsSelected == true
                      select efsfn.FriendlyName).ToList())
            {
                // to all Segments
                foreach (var segmentMapper in SegmentMappers)
                {
                    // The new child equals any existing child with the same friendly name, so
                    // Contains finds a duplicate even though it is a different object.
                    var mapper = new SegmentExternalFactorsSetsMapper(Level2, segmentMapper.Segment, segmentMapper.ExternalFactorsLibrary, externalFactorsSetsFriendlyName);
                    if (!segmentMapper.ExternalFactorsSetsMappers.Contains(mapper))
                    {
                        segmentMapper.ExternalFactorsSetsMappers.Add(mapper);
                    }
                    // This is true after either the add or a found duplicate, so every segment
                    // ends up expanded.
                    if (segmentMapper.ExternalFactorsSetsMappers.Count > 0)
                    {
                        segmentMapper.IsExpanded = true;
                    }
                }
            }
        }

        /// <summary>
        /// Map
        /// </summary>
        protected virtual void Map()
        {
            // Same as MapAll, but only segments whose rows are selected receive the names.
            if (NumberOfSelectedExternalFactorsSets() == 0) return;

            // Map each one of the selected External Factors Friendly Names
            foreach (var externalFactorsSetsFriendlyName in
                     (from efsfn in this.ExternalFactorsSetsFriendlyNames
                      where efsfn.IsSelected == true
                      select efsfn.FriendlyName).ToList())
            {
                // to the selected Segments
                foreach (var segmentMapper in SegmentMappers)
                {
                    if (segmentMapper.IsSelected == true)
                    {
                        var mapper = new SegmentExternalFactorsSetsMapper(Level2, segmentMapper.Segment, segmentMapper.ExternalFactorsLibrary, externalFactorsSetsFriendlyName);
                        if (!segmentMapper.ExternalFactorsSetsMappers.Contains(mapper))
                        {
                            segmentMapper.ExternalFactorsSetsMappers.Add(mapper);
                        }
                        // The segment is expanded even when every name was already mapped there.
                        segmentMapper.IsExpanded = true;
                    }
                }
            }
        }

        /// <summary>
        /// Unmap
        /// </summary>
        protected virtual void Unmap()
        {
            // Selected children take priority. If any child anywhere is selected, only children
            // are removed, and selected segments keep their other children.
            if (NumberOfSelectedExternalFactorSetsInSegments() > 0)
            {
                // unmap External Factors Sets selected
                foreach (var segmentMapper in SegmentMappers)
                {
                    // The unselected children are the ones that survive this unmap.
                    List<SegmentExternalFactorsSetsMapper> externalFactorsSetsMappers =
                        (from efsm in segmentMapper.ExternalFactorsSetsMappers
                         where efsm.IsSelected == false
                         select efsm).ToList();
                    // True when this segment loses at least one child. For example, 3 children
                    // with 1 selected leave 2, which gives true.
                    bool isSelected = externalFactorsSetsMappers.Count < segmentMapper.ExternalFactorsSetsMappers.Count;
                    // The collection is cleared and the survivors re-added in their original
                    // order. Setting IsSelected to false on survivors, already unselected, raises
                    // their notification again.
                    segmentMapper.ExternalFactorsSetsMappers.Clear();
                    foreach (var efsm in externalFactorsSetsMappers)
                    {
                        efsm.IsSelected = false;
                        segmentMapper.ExternalFactorsSetsMappers.Add(efsm);
                    }
                    if (isSelected)
                    {
                        // Selection moves up to the segment whose child was removed.
                        segmentMapper.IsSelected = true;
                    }
                    // Expansion follows whether any child remains, for every segment, including
                    // those this unmap left unchanged.
                    if (segmentMapper.ExternalFactorsSetsMappers.Count > 0)
                    {
                        segmentMapper.IsExpanded = true;
                    }
                    else
                    {
                        segmentMapper.IsExpanded = false;
                    }
                }
            }
            else if (NumberOfSelectedSegments() > 0)
            {
                // Reached only when no child is selected; each selected segment then loses all of
                // its children.
                foreach (var segmentMapper in SegmentMappers)
                {
                    if (segmentMapper.IsSelected == true)
                    {
                        // The segment is deselected before the clear and reselected after it, so
                        // IsSelected raises two notifications and ends true.
                        segmentMapper.IsSelected = false;
                        segmentMapper.ExternalFactorsSetsMappers.Clear();
                        segmentMapper.IsSelected = true;
                        segmentMapper.IsExpanded = false;
                    }
                }
            }
        }

        /// <summary>
        /// UnmapAll
        /// </summary>
        protected virtual void UnmapAll()
        {
            // Clears every segment's children whatever the selection; the segments themselves stay
            // unchanged until Commit.
            foreach (var segmentMapper in SegmentMappers)
            {
                segmentMapper.ExternalFactorsSetsMappers.Clear();
                segmentMapper.IsExpanded = false;
            }
            // The selection moves back to the first segment, if any, after everything has been
            // cleared.
            if (this.SegmentMappers.Count > 0)
            {
                // Selection flags on other segments are not cleared here, so another segment can
                // stay selected as well.
                this.SegmentMappers[0].IsSelected = true;
            }
        }

        private void InitializeSegmentMappers(ObservableCollection<Segment> segments)
        {
            foreach (var segment in segments)
            {
                // The empty friendly name is ignored at level 1, where the mapper takes the
                // segment's Name instead.
                SegmentExternalFactorsSetsMapper segmentMapper = new SegmentExternalFactorsSetsMapper(Level1, segment, ExternalFactorsLibrary, "");
                this.SegmentMappers.Add(segmentMapper);
            }
        }
    }

    /// <summary>
    /// Maps External Factors Sets to Segments
    /// </summary>
    public class SegmentExternalFactorsSetsMapper : BindableBase, System.IComparable
    {
        #region PROPERTIES

        /// <summary>
        /// Same depth codes as in the view model; the constructor compares against Level1 but
        /// passes the literal 2 when it creates children.
        /// </summary>
        private const int Level1 = 1;
        private const int Level2 = 2;

        /// <summary>
        /// Read only inside the constructor to pick which kind of row is built.
        /// </summary>
        int _level;

        string _friendlyName;
        bool _isSelected;
        bool _isExpanded;
        /// <summary>
        /// Set only for level-1 rows. Level-2 rows leave it null, so code that walks children must
        /// stay on level-1 rows.
        /// </summary>
        ObservableCollection<SegmentExternalFactorsSetsMapper> _externalFactorsSetsMappers;

        /// <summary>
        /// Selected?
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Raises a notification on every set, even when the value does not change.
                _isSelected = value;
                OnPropertyChanged(() => IsSelected);
            }
        }

        /// <summary>
        /// IsExpanded?
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                // Also notifies on every set, unchanged value included.
                _isExpanded = value;
                OnPropertyChanged(() => IsExpanded);
            }
        }

        /// <summary>
        /// External Factors Set Mappers
        /// </summary>
        public ObservableCollection<SegmentExternalFactorsSetsMapper> ExternalFactorsSetsMappers
        {
            get => _externalFactorsSetsMappers;
            // Replacing the collection raises no notification, so bindings keep the old instance.
            set => _externalFactorsSetsMappers = value;
        }

        /// <summary>
        /// Segment
        /// </summary>
        public Segment Segment { get; private set; }

        /// <summary>
        /// ExternalFactorsLibrary
        /// </summary>
        public ExternalFactorsLibrary ExternalFactorsLibrary { get; private set; }

        /// <summary>
        /// Friendly Name
        /// </summary>
        public string FriendlyName => _friendlyName;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="level">level</param>
        /// <param name="segment">segment</param>
        /// <param name="externalFactorsLibrary">externalFactorsLibrary</param>
        /// <param name="friendlyName">friendlyName</param>
        public SegmentExternalFactorsSetsMapper(int level, Segment segment, ExternalFactorsLibrary externalFactorsLibrary, string friendlyName)
        {
            _level = level;
            this.Segment = segment;
            this.ExternalFactorsLibrary = externalFactorsLibrary;

            // A level-1 row stands for a segment and carries children; any other level is a leaf
            // holding a friendly name.
            if (_level == Level1)
            {
                _isExpanded = false;
                _friendlyName = this.Segment.Name;
                _externalFactorsSetsMappers = new ObservableCollection<SegmentExternalFactorsSetsMapper>();
                // Seeds children from the sets this segment already holds from this library, one
                // per distinct friendly name. Sets named F1, F1 and F2 give two children.
                foreach (var efsFriendlyName in
                         (from efs in this.Segment.ExternalFactorsSets
                          where efs.ExternalFactorsLibrary.Id == this.ExternalFactorsLibrary.Id
                          select efs.FriendlyName).Distinct())
                {
                    _externalFactorsSetsMappers.Add(new SegmentExternalFactorsSetsMapper(2, segment, externalFactorsLibrary, efsFriendlyName));
                }
                // A segment row starts expanded only when it has at least one child.
                if (_externalFactorsSetsMappers.Count > 0)
                {
                    _isExpanded = true;
                }
            }
            else
            {
                // A leaf keeps the given friendly name and has no child collection.
                _friendlyName = friendlyName;
                _isExpanded = false;
            } 
        }

        #endregion

        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="obj">obj</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Equality reduces to CompareTo returning 0, which happens only for another mapper
            // with the same FriendlyName.
            return this.CompareTo(obj) == 0;
        }

        /// <summary>
        /// GetHashCode
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// CompareTo
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // A null argument counts as not equal.
            if (obj == null)
            {
                return 1;
            }

            SegmentExternalFactorsSetsMapper otherCompElem = obj as SegmentExternalFactorsSetsMapper;
            if (otherCompElem != null)
            {
                // Only FriendlyName is compared; level, segment and library are ignored, so a
                // segment row is equal to a leaf with the same name.
                if (this.FriendlyName == otherCompElem.FriendlyName)
                {
                    return 0;
                }
                // Unequal names return 1 whichever side is asked, so this gives equality only, not
                // an ordering.
                return 1;
            }

            // Objects that are not mappers are never equal.
            return 1;
        }
    }

    /// <summary>
    /// ExternalFactorsSetsFriendlyName
    /// </summary>
    public class ExternalFactorsSetsFriendlyName
    {
        /// <summary>
        /// Fixed at construction and exposed read-only; Map and MapAll copy it into new level-2
        /// mappers.
        /// </summary>
        private string _friendlyName;

        /// <summary>
        /// Selected?
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Friendly Name
        /// </summary>
        public string FriendlyName => _friendlyName;

        /// <summary>
        ///  Constructor
        /// </summary>
        /// <param name="friendlyName">friendlyName</param>
        public ExternalFactorsSetsFriendlyName(string friendlyName)
        {
            // The class has no change notification, so IsSelected updates reach the view model
            // only through its counting methods.
            _friendlyName = friendlyName;
        }
    }

}
