/*
 * Abstract WPF view model for an export dialog that builds an ordered tree of segment, category
 * and option to export, for one segment, all segments or the project-level aggregation. The
 * constructor builds sorted option catalogues, groups them into the two full category lists and
 * fills the combo from the project's segments plus two fixed entries. ButtonAction routes each
 * ButtonCommand parameter to add, remove, move, open, save-as or the abstract Export and Cancel.
 * Add methods copy ticked catalogue options into EXHIBITS_TO_EXPORT, remove and move act on ticks
 * inside that tree, and Open and SaveAs round-trip it as XML.
 */
using Microsoft.Win32;
using CommonServiceLocator;
using Belnevan.Client.Common;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// Derived classes supply Export, Cancel and the three path and file-name properties; the
    /// selection combo, the catalogues and the export tree all live here. The catalogue lists are
    /// protected, but IsAnySegementOptionSelected and the add methods read only
    /// SEGMENT_FULL_CATEGORY_LIST and AGGREGATION_FULL_CATEGORY_LIST, so a change to a catalogue
    /// field is seen there only while that same list instance is the one wrapped in the full list.
    /// </summary>
    public abstract class SelectedElementsForExportVM : BindableBase
    {
        /// <summary>
        /// Segments of the current project as (Item1, Item2) pairs taken from
        /// ProjectModel.SegmentNameUIDs, or an empty list when there is no project model. It feeds
        /// the combo list and is the set walked when the All Segment entry is chosen; being private
        /// and assigned only in the constructor, it keeps the segments present when this instance
        /// was created.
        /// </summary>
        List<Tuple<string, string>> _SegmentTupleList;
        /// <summary>
        /// Prism region manager, kept only so the region property below can look up the options
        /// region on demand.
        /// </summary>
        IRegionManager _RegionManager;


        /// <summary>
        /// Option catalogues, one per segment-level category. Each is built and sorted once in the
        /// constructor and then shared by reference with SEGMENT_FULL_CATEGORY_LIST, so the
        /// IsSelected flags the options view toggles on these objects are the very flags the add
        /// methods test.
        /// </summary>
        protected List<CategoryOption> _SEGMENTOPTIONS_Data_Category;
        protected List<CategoryOption> _SEGMENTOPTIONS_Input_Category;
        protected List<CategoryOption> _SEGMENTOPTIONS_PaidLossAnalysis_Category;
        protected List<CategoryOption> _SEGMENTOPTIONS_IncurredLossAnalysis_Category;
        protected List<CategoryOption> _SEGMENTOPTIONS_WeightedResults_Category;
        protected List<CategoryOption> _SEGMENTOPTIONS_CLResults_Category;
        protected List<CategoryOption> _SEGMENTOPTIONS_BFResults_Category;
        protected List<CategoryOption> _SEGMENTOPTIONS_CCResults_Category;
        protected List<CategoryOption> _SEGMENTOPTIONS_Hayne_Category;
        protected List<CategoryOption> _SEGMENTOPTIONS_Mack_Category;
        /// <summary>
        /// Catalogue of project-level aggregation exhibits; it is the only list placed in
        /// AGGREGATION_FULL_CATEGORY_LIST.
        /// </summary>
        protected List<CategoryOption> _AGGREGATIONOPTIONS;

        /// <summary>
        /// Backing store of the export tree: segment nodes holding CategoriesToExport, which hold
        /// OptionsToExport. The options in it are fresh copies of catalogue entries, so ticking an
        /// item in this tree never changes a catalogue tick, and ticking in a catalogue never
        /// changes the tree.
        /// </summary>
        private IList<SegmentToExport> _ExhibitsToExport;
        /// <summary>
        /// Backing field for the warning shown when a node in the tree has no counterpart among the
        /// current project's combo entries.
        /// </summary>
        private Visibility _invalid_segment_message_visibility;

        #region ICONS
        protected const string _NO_ICON = "";
        /// <summary>
        /// Resource paths in the WPF pack form /Assembly;component/path, bound through
        /// CategoryOption.ImageIcon; every catalogue entry built in the constructor uses
        /// _TABLE_ICON, and the constants are protected so derived classes can use the others.
        /// </summary>
        protected const string _TABLE_ICON = @"/Solrotec.LossReserving.UI;component/Assets/TableIcon.png";
        protected const string _GRAPH_ICON = @"/Solrotec.LossReserving.UI;component/Assets/GraphIcon.png";
        protected const string _NOT_DEFINED_ICON = @"/Solrotec.LossReserving.UI;component/Assets/Dark_Sackcloth_Texture.jpg";
        #endregion ICONS

        #region ButtonCommand       
        /// <summary>
        /// One command for every button of the view: the button's CommandParameter string selects
        /// the action in ButtonAction. The setter is private because the command is created once,
        /// at the end of the constructor.
        /// </summary>
        public System.Windows.Input.ICommand ButtonCommand { get; private set; }
        #endregion ButtonCommand
        #region SEGMENTS
        /// <summary>
        /// Combo items: one Segment item per project segment in project order, then the fixed All
        /// Segment and Aggregation items. Because those two are always appended, the list never has
        /// fewer than two entries and index 0 is always valid.
        /// </summary>
        public IList<Segment_SegmentAll_Aggregation_Item> Segment_SegmentAll_Aggregation_LIST { get; set; }
        /// <summary>
        /// Position in the combo list, read by every add method and by
        /// SegmentComboSelectionChanged. It raises no change notification, so setting it from code
        /// does not move the view's selection; it has to stay between 0 and Count - 1, or the list
        /// indexer in those methods throws.
        /// </summary>
        public int Segment_SegmentAll_Aggregation_SELECTEDINDEX { get; set; }
        #endregion SEGMENTS
        #region REGIONS     
        /// <summary>
        /// Looks the region up on every read instead of caching it, so a region registered after
        /// construction is still found; the result is null while no region of that name exists, and
        /// SegmentComboSelectionChanged then does nothing.
        /// </summary>
        IRegion _SegmentOrAggregationOptions_Region
        {
            get
            {
                IRegion segmentOrAggregationOptions_Region = null;
                if (_RegionManager.Regions.ContainsRegionWithName("Export_SegmentOrAggregationOptions"))
                    segmentOrAggregationOptions_Region = _RegionManager.Regions["Export_SegmentOrAggregationOptions"];

                return segmentOrAggregationOptions_Region;
            }
        }
        #endregion REGIONS
        #region FULLOPTIONS
        /// <summary>
        /// Folder under Utilities.ConfigurationDir where export trees are stored. Open and SaveAs
        /// join it to ConfigurationDir by plain string concatenation with no separator added, and
        /// create the folder if it does not exist.
        /// </summary>
        protected abstract string _EXPORT_TREE_STATE_RELATIVE_PATH { get; }
        /// <summary>
        /// File name for the non-interactive Open and SaveAs, prefixed with the project name and an
        /// underscore: for a project Alpha and a value Tree.xml the file is Alpha_Tree.xml inside
        /// the storage folder.
        /// </summary>
        protected abstract string _DEFAULT_EXPORT_TREE_STATE_XML_FILE { get; }
        /// <summary>
        /// File name preselected in both the open and the save-as dialog; the user can type
        /// another.
        /// </summary>
        protected abstract string _DEFAULT_DIALOG_EXPORT_TREE_STATE_XML_FILE { get; }



        /// <summary>
        /// Segment categories in fixed order, Data first and Mack Results last, each wrapping one
        /// sorted catalogue. AddSegmentOptionsToExportList walks it in this order, so categories
        /// created for a segment in one call are appended in this order; a category node that
        /// already exists keeps its place.
        /// </summary>
        public IList<AvailableExhibits> SEGMENT_FULL_CATEGORY_LIST { get; set; }
        public int SEGMENT_FULL_CATEGORY_LIST_SELECTED_INDEX { get; set; }


        /// <summary>
        /// Holds only the Aggregation category; IsAnyAggregationOptionSelected and
        /// AddAggregationOptionsToExportList read this list alone.
        /// </summary>
        public IList<AvailableExhibits> AGGREGATION_FULL_CATEGORY_LIST { get; set; }
        public int AGGREGATION_FULL_CATEGORY_LIST_SELECTED_INDEX { get; set; }
        #endregion FULLOPTIONS
        #region LISTS
        /// <summary>
        /// Export tree bound by the view. Remove, remove-all, move and open build a new collection
        /// and assign it here so the setter raises PropertyChanged, while the add paths add nodes
        /// to the current collection in place, which the view sees because every value assigned in
        /// this class is an ObservableCollection. SaveAs also depends on that concrete type.
        /// </summary>
        public IList<SegmentToExport> EXHIBITS_TO_EXPORT
        {
            get { return _ExhibitsToExport; }
            set
            {
                _ExhibitsToExport = value;
                OnPropertyChanged(() => this.EXHIBITS_TO_EXPORT);
            }
        }
        #endregion LISTS
        #region INVALIDSEGMENTMESSAGE
        /// <summary>
        /// Visible after Open or RemoveFromExportList finds a node whose SegmentTuple.IsMatched is
        /// false; Hidden otherwise, at construction and after RemoveAllFromExportList.
        /// </summary>
        public Visibility INVALID_SEGMENT_MESSAGE_VISIBILITY
        {
            get { return _invalid_segment_message_visibility; }
            set
            {
                _invalid_segment_message_visibility = value;
                OnPropertyChanged(() => this.INVALID_SEGMENT_MESSAGE_VISIBILITY);
            }
        }
        #endregion INVALIDSEGMENTMESSAGE

        #region constructor
        /// <summary>
        /// Builds the catalogues, wraps them in the two full lists, reads the project's segments,
        /// fills the combo, creates an empty export tree and wires the command. The project model
        /// is read through ObjectManager.Instance at this moment only, so segments added to the
        /// project later are not offered by this instance.
        /// </summary>
        public SelectedElementsForExportVM(IRegionManager regionManager)
        {

            #region CATEGORIES
            #region SEGMENT CATEGORIES
            #region DATA
            // Data catalogue. Seven entries share the OptionName from
            // eDataObjectType.ReservePro_InputVM and differ only in OptionDisplay, and the last
            // uses ReservePro_Exhibit. Since OptionName alone cannot separate them,
            // AddSegmentOptionsToExportList also compares OptionDisplay before treating an option
            // as already present.
            _SEGMENTOPTIONS_Data_Category = new List<CategoryOption>
                {
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.ReservePro_InputVM.ToString(),
                        OptionDisplay = "Case ALAE Reserves",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.ReservePro_InputVM.ToString(),
                        OptionDisplay = "Case Loss Reserves",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.ReservePro_InputVM.ToString(),
                        OptionDisplay = "Earned Premium",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.ReservePro_InputVM.ToString(),
                        OptionDisplay = "Exposures",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.ReservePro_InputVM.ToString(),
                        OptionDisplay = "ALAE per Exposure",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.ReservePro_InputVM.ToString(),
                        OptionDisplay = "Ratio of ULAE to Loss",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.ReservePro_InputVM.ToString(),
                        OptionDisplay = "Ultimate Claims",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.ReservePro_Exhibit.ToString(),
                        OptionDisplay = "Paid Loss Development",
                        ImageIcon = _TABLE_ICON
                    }
                };
            // List.Sort without a comparer uses CategoryOption's default comparison, so the order
            // written above is not the order the user sees. CategoryOption has to provide that
            // comparison through IComparable; otherwise this call throws InvalidOperationException
            // and the view model cannot be constructed.
            _SEGMENTOPTIONS_Data_Category.Sort();
            #endregion DATA
            #region INPUT
            // Input catalogue: every entry has its own eDataObjectType name, one per input
            // triangle or table, so OptionName by itself identifies an entry here.
            _SEGMENTOPTIONS_Input_Category = new List<CategoryOption>
                {
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Incd_Loss_Cumulative.ToString(),
                        OptionDisplay = "Incurred Losses Cumulative",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Incd_Loss_Incremental.ToString(),
                        OptionDisplay = "Incurred Losses Incremental",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Paid_Loss_Cumulative.ToString(),
                        OptionDisplay = "Paid Losses Cumulative",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Paid_Loss_Incremental.ToString(),
                        OptionDisplay = "Paid Losses Incremental",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Premiums_And_Exposures.ToString(),
                        OptionDisplay = "Premiums & Exposures",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Reported_Claims_Cumulative.ToString(),
                        OptionDisplay = "Reported Claims Cumulative",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Reported_Claims_Incremental.ToString(),
                        OptionDisplay = "Reported Claims Incremental",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.UltimateClaimsAndLosses.ToString(),
                        OptionDisplay = "Ultimate Claims & Losses",
                        ImageIcon = _TABLE_ICON
                    }
                };
            // Sorted like the Data list. Only the constructor sorts, so anything a derived class
            // appends to a catalogue later stays at the position where it was appended.
            _SEGMENTOPTIONS_Input_Category.Sort();
            #endregion INPUT
            #region PAIDDATAANALYSIS
            // Paid loss analysis catalogue. Most display texts, such as Residual Table and Outlier
            // Table, repeat word for word in the incurred catalogue below; in the export tree they
            // stay apart because each copy is filed under its own CategoryToExport and keeps its
            // own OptionName.
            _SEGMENTOPTIONS_PaidLossAnalysis_Category = new List<CategoryOption>
                {
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Paid_Loss_Residual.ToString(),
                        OptionDisplay = "Residual Table",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Paid_Loss_Outlier.ToString(),
                        OptionDisplay = "Outlier Table",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.ODP_Bootstrap_Paid_Loss_Tail_Factors.ToString(),
                        OptionDisplay = "Tail Factor Table",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.ODP_Bootstrap_Paid_Loss_Extrapolation.ToString(),
                        OptionDisplay = "Extrapolation Table",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.ODP_Bootstrap_Paid_Loss_Standard_Deviation.ToString(),
                        OptionDisplay = "Standard Deviation Age-to-Age Factors Table",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Paid_Loss_Heteroscedasticity.ToString(),
                        OptionDisplay = "Hetero Table",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Paid_Age_To_Age_Factors.ToString(),
                        OptionDisplay = "Paid Losses Age-To-Age",
                        ImageIcon = _TABLE_ICON
                    }
                };
            _SEGMENTOPTIONS_PaidLossAnalysis_Category.Sort();
            #endregion PAIDDATAANALYSIS
            #region INCDDATAANALYSIS
            // Incurred loss analysis catalogue, mirroring the paid one entry for entry with the
            // Incd and Incd_Loss object types; only the age-to-age entry has a differently worded
            // display text.
            _SEGMENTOPTIONS_IncurredLossAnalysis_Category = new List<CategoryOption>
                {
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Incd_Loss_Residual.ToString(),
                        OptionDisplay = "Residual Table",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Incd_Loss_Outlier.ToString(),
                        OptionDisplay = "Outlier Table",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.ODP_Bootstrap_Incd_Loss_Tail_Factors.ToString(),
                        OptionDisplay = "Tail Factor Table",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.ODP_Bootstrap_Incd_Loss_Extrapolation.ToString(),
                        OptionDisplay = "Extrapolation Table",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.ODP_Bootstrap_Incd_Loss_Standard_Deviation.ToString(),
                        OptionDisplay = "Standard Deviation Age-to-Age Factors Table",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Incd_Loss_Heteroscedasticity.ToString(),
                        OptionDisplay = "Hetero Table",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Incd_Age_To_Age_Factors.ToString(),
                        OptionDisplay = "Incurred Losses Age-To-Age Factors",
                        ImageIcon = _TABLE_ICON
                    }
                };
            _SEGMENTOPTIONS_IncurredLossAnalysis_Category.Sort();
            #endregion INCDDATAANALYSIS
            #region WEIGHTEDRESULTS
            // Weighted-result catalogue built from the Summary_ object types: model weights,
            // deterministic calculations, unpaid, cash flow, run-off, loss ratios and mean
            // incrementals.
            _SEGMENTOPTIONS_WeightedResults_Category = new List<CategoryOption>
                {
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Summary_Assumptions_Model_Weights.ToString(),
                        OptionDisplay = "Model Weights",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Summary_Deterministic_Calculations.ToString(),
                        OptionDisplay = "Deterministic Calculations",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Summary_Unpaid.ToString(),
                        OptionDisplay = "Unpaid Table",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Summary_Cash_Flow.ToString(),
                        OptionDisplay = "Cashflow",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Summary_RunOff.ToString(),
                        OptionDisplay = "Run-off",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Summary_Loss_Ratios.ToString(),
                        OptionDisplay = "Loss Ratios",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Summary_Mean_Incrementals.ToString(),
                        OptionDisplay = "Incrementals",
                        ImageIcon = _TABLE_ICON
                    }
                };
            _SEGMENTOPTIONS_WeightedResults_Category.Sort();
            #endregion WEIGHTEDRESULTS
            #region CHAINLADDERRESULTS
            // Chain ladder catalogue: seven paid entries followed by seven incurred entries whose
            // display texts match apart from the Paid or Incurred prefix. The CL, BF and CC
            // catalogues reuse these display texts, so only the OptionName, or the
            // CategoryToExport a copy sits under, tells them apart in the export tree.
            _SEGMENTOPTIONS_CLResults_Category = new List<CategoryOption>
                {
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidCL_Deterministic_Calculations.ToString(),
                        OptionDisplay = "Paid - Deterministic Calculations",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidCL_Unpaid.ToString(),
                        OptionDisplay = "Paid – Unpaid Table",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidCL_Cash_Flow.ToString(),
                        OptionDisplay = "Paid – Cashflow",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidCL_RunOff.ToString(),
                        OptionDisplay = "Paid – Run-off",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidCL_Loss_Ratios.ToString(),
                        OptionDisplay = "Paid – Loss Ratios",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidCL_Mean_Incrementals.ToString(),
                        OptionDisplay = "Paid – Incrementals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidCL_CDR.ToString(),
                        OptionDisplay = "Paid – CDR",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdCL_Deterministic_Calculations.ToString(),
                        OptionDisplay = "Incurred – Deterministic Calculations",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdCL_Unpaid.ToString(),
                        OptionDisplay = "Incurred – Unpaid Table",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdCL_Cash_Flow.ToString(),
                        OptionDisplay = "Incurred – Cashflow",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdCL_RunOff.ToString(),
                        OptionDisplay = "Incurred – Run-off",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdCL_Loss_Ratios.ToString(),
                        OptionDisplay = "Incurred – Loss Ratios",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdCL_Mean_Incrementals.ToString(),
                        OptionDisplay = "Incurred – Incrementals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdCL_CDR.ToString(),
                        OptionDisplay = "Incurred – CDR",
                        ImageIcon = _TABLE_ICON
                    }
                };
            _SEGMENTOPTIONS_CLResults_Category.Sort();
            #endregion CHAINLADDERRESULTS
            #region BORNHUETTERFERGUSONRESULTS
            // Same layout as the chain ladder catalogue, with the PaidBF and IncdBF object types.
            _SEGMENTOPTIONS_BFResults_Category = new List<CategoryOption>
                {
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidBF_Deterministic_Calculations.ToString(),
                        OptionDisplay = "Paid - Deterministic Calculations",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidBF_Unpaid.ToString(),
                        OptionDisplay = "Paid – Unpaid Table",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidBF_Cash_Flow.ToString(),
                        OptionDisplay = "Paid – Cashflow",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidBF_RunOff.ToString(),
                        OptionDisplay = "Paid – Run-off",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidBF_Loss_Ratios.ToString(),
                        OptionDisplay = "Paid – Loss Ratios",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidBF_Mean_Incrementals.ToString(),
                        OptionDisplay = "Paid – Incrementals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidBF_CDR.ToString(),
                        OptionDisplay = "Paid – CDR",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdBF_Deterministic_Calculations.ToString(),
                        OptionDisplay = "Incurred – Deterministic Calculations",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdBF_Unpaid.ToString(),
                        OptionDisplay = "Incurred – Unpaid Table",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdBF_Cash_Flow.ToString(),
                        OptionDisplay = "Incurred – Cashflow",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdBF_RunOff.ToString(),
                        OptionDisplay = "Incurred – Run-off",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdBF_Loss_Ratios.ToString(),
                        OptionDisplay = "Incurred – Loss Ratios",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdBF_Mean_Incrementals.ToString(),
                        OptionDisplay = "Incurred – Incrementals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdBF_CDR.ToString(),
                        OptionDisplay = "Incurred – CDR",
                        ImageIcon = _TABLE_ICON
                    }
                };
            _SEGMENTOPTIONS_BFResults_Category.Sort();
            #endregion BORNHUETTERFERGUSONRESULTS
            #region CAPECODRESULTS
            // Same layout again, with the PaidCC and IncdCC object types.
            _SEGMENTOPTIONS_CCResults_Category = new List<CategoryOption>
                {
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidCC_Deterministic_Calculations.ToString(),
                        OptionDisplay = "Paid - Deterministic Calculations",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidCC_Unpaid.ToString(),
                        OptionDisplay = "Paid – Unpaid Table",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidCC_Cash_Flow.ToString(),
                        OptionDisplay = "Paid – Cashflow",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidCC_RunOff.ToString(),
                        OptionDisplay = "Paid – Run-off",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidCC_Loss_Ratios.ToString(),
                        OptionDisplay = "Paid – Loss Ratios",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidCC_Mean_Incrementals.ToString(),
                        OptionDisplay = "Paid – Incrementals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.PaidCC_CDR.ToString(),
                        OptionDisplay = "Paid – CDR",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdCC_Deterministic_Calculations.ToString(),
                        OptionDisplay = "Incurred – Deterministic Calculations",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdCC_Unpaid.ToString(),
                        OptionDisplay = "Incurred – Unpaid Table",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdCC_Cash_Flow.ToString(),
                        OptionDisplay = "Incurred – Cashflow",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdCC_RunOff.ToString(),
                        OptionDisplay = "Incurred – Run-off",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdCC_Loss_Ratios.ToString(),
                        OptionDisplay = "Incurred – Loss Ratios",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdCC_Mean_Incrementals.ToString(),
                        OptionDisplay = "Incurred – Incrementals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.IncdCC_CDR.ToString(),
                        OptionDisplay = "Incurred – CDR",
                        ImageIcon = _TABLE_ICON
                    }
                };
            _SEGMENTOPTIONS_CCResults_Category.Sort();
            #endregion CAPECODRESULTS
            #region HAYNESRESULTS
            // Hayne catalogue. For each of BQ, CC, CL and HC there is a Frequency block and a
            // Severity block of eight entries (CashFlow, Fit, Incrementals, LossRatio, Outlier,
            // Residuals, RunOff, Unpaid), and the eight Ultimate entries are written last; Sort
            // places them by the comparer anyway. Some Frequency display texts do not follow the
            // object type, for example CashFlow shows as Count Flow and Unpaid as Unreported, so
            // look entries up by OptionName.
            _SEGMENTOPTIONS_Hayne_Category = new List<CategoryOption>
                {
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_BQ_Frequency_CashFlow.ToString(),
                        OptionDisplay = "Hayne BQ Frequency Count Flow",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_BQ_Frequency_Fit.ToString(),
                        OptionDisplay = "Hayne BQ Frequency Fit",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_BQ_Frequency_Incrementals.ToString(),
                        OptionDisplay = "Hayne BQ Frequency Incrementals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_BQ_Frequency_LossRatio.ToString(),
                        OptionDisplay = "Hayne BQ Frequency ClaimRatio",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_BQ_Frequency_Outlier.ToString(),
                        OptionDisplay = "Hayne BQ Frequency Outlier",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_BQ_Frequency_Residuals.ToString(),
                        OptionDisplay = "Hayne BQ Frequency Residuals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_BQ_Frequency_RunOff.ToString(),
                        OptionDisplay = "Hayne BQ Frequency RunOff",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_BQ_Frequency_Unpaid.ToString(),
                        OptionDisplay = "Hayne BQ Frequency Unreported",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_BQ_Severity_CashFlow.ToString(),
                        OptionDisplay = "Hayne BQ Severity CashFlow",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_BQ_Severity_Fit.ToString(),
                        OptionDisplay = "Hayne BQ Severity Fit",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_BQ_Severity_Incrementals.ToString(),
                        OptionDisplay = "Hayne BQ Severity Incrementals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_BQ_Severity_LossRatio.ToString(),
                        OptionDisplay = "Hayne BQ Severity LossRatio",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_BQ_Severity_Outlier.ToString(),
                        OptionDisplay = "Hayne BQ Severity Outlier",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_BQ_Severity_Residuals.ToString(),
                        OptionDisplay = "Hayne BQ Severity Residuals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_BQ_Severity_RunOff.ToString(),
                        OptionDisplay = "Hayne BQ Severity RunOff",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_BQ_Severity_Unpaid.ToString(),
                        OptionDisplay = "Hayne BQ Severity Unpaid",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CC_Frequency_CashFlow.ToString(),
                        OptionDisplay = "Hayne CC Frequency Count Flow",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CC_Frequency_Fit.ToString(),
                        OptionDisplay = "Hayne CC Frequency Fit",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CC_Frequency_Incrementals.ToString(),
                        OptionDisplay = "Hayne CC Frequency Incrementals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CC_Frequency_LossRatio.ToString(),
                        OptionDisplay = "Hayne CC Frequency ClaimRatio",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CC_Frequency_Outlier.ToString(),
                        OptionDisplay = "Hayne CC Frequency Outlier",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CC_Frequency_Residuals.ToString(),
                        OptionDisplay = "Hayne CC Frequency Residuals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CC_Frequency_RunOff.ToString(),
                        OptionDisplay = "Hayne CC_Frequency_RunOff",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CC_Frequency_Unpaid.ToString(),
                        OptionDisplay = "Hayne CC Frequency Unreported",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CC_Severity_CashFlow.ToString(),
                        OptionDisplay = "Hayne CC Severity CashFlow",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CC_Severity_Fit.ToString(),
                        OptionDisplay = "Hayne CC Severity Fit",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CC_Severity_Incrementals.ToString(),
                        OptionDisplay = "Hayne CC Severity Incrementals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CC_Severity_LossRatio.ToString(),
                        OptionDisplay = "Hayne CC Severity LossRatio",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CC_Severity_Outlier.ToString(),
                        OptionDisplay = "Hayne CC Severity Outlier",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CC_Severity_Residuals.ToString(),
                        OptionDisplay = "Hayne CC Severity Residuals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CC_Severity_RunOff.ToString(),
                        OptionDisplay = "Hayne CC Severity RunOff",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CC_Severity_Unpaid.ToString(),
                        OptionDisplay = "Hayne CC Severity Unpaid",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CL_Frequency_CashFlow.ToString(),
                        OptionDisplay = "Hayne CL Frequency Count Flow",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CL_Frequency_Fit.ToString(),
                        OptionDisplay = "Hayne CL Frequency Fit",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CL_Frequency_Incrementals.ToString(),
                        OptionDisplay = "Hayne CL Frequency Incrementals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CL_Frequency_LossRatio.ToString(),
                        OptionDisplay = "Hayne CL Frequency ClaimRatio",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CL_Frequency_Outlier.ToString(),
                        OptionDisplay = "Hayne CL Frequency Outlier",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CL_Frequency_Residuals.ToString(),
                        OptionDisplay = "Hayne CL Frequency Residuals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CL_Frequency_RunOff.ToString(),
                        OptionDisplay = "Hayne CL Frequency RunOff",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CL_Frequency_Unpaid.ToString(),
                        OptionDisplay = "Hayne CL Frequency Unreported",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CL_Severity_CashFlow.ToString(),
                        OptionDisplay = "Hayne CL Severity CashFlow",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CL_Severity_Fit.ToString(),
                        OptionDisplay = "Hayne CL Severity Fit",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CL_Severity_Incrementals.ToString(),
                        OptionDisplay = "Hayne CL Severity Incrementals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CL_Severity_LossRatio.ToString(),
                        OptionDisplay = "Hayne CL Severity LossRatio",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CL_Severity_Outlier.ToString(),
                        OptionDisplay = "Hayne CL Severity Outlier",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CL_Severity_Residuals.ToString(),
                        OptionDisplay = "Hayne CL Severity Residuals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CL_Severity_RunOff.ToString(),
                        OptionDisplay = "Hayne CL Severity RunOff",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CL_Severity_Unpaid.ToString(),
                        OptionDisplay = "Hayne CL Severity Unpaid",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_HC_Frequency_CashFlow.ToString(),
                        OptionDisplay = "Hayne HC Frequency Count Flow",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_HC_Frequency_Fit.ToString(),
                        OptionDisplay = "Hayne HC Frequency Fit",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_HC_Frequency_Incrementals.ToString(),
                        OptionDisplay = "Hayne HC Frequency Incrementals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_HC_Frequency_LossRatio.ToString(),
                        OptionDisplay = "Hayne HC Frequency ClaimRatio",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_HC_Frequency_Outlier.ToString(),
                        OptionDisplay = "Hayne HC Frequency Outlier",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_HC_Frequency_Residuals.ToString(),
                        OptionDisplay = "Hayne HC Frequency Residuals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_HC_Frequency_RunOff.ToString(),
                        OptionDisplay = "Hayne HC Frequency RunOff",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_HC_Frequency_Unpaid.ToString(),
                        OptionDisplay = "Hayne HC Frequency Unreported",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_HC_Severity_CashFlow.ToString(),
                        OptionDisplay = "Hayne HC Severity CashFlow",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_HC_Severity_Fit.ToString(),
                        OptionDisplay = "Hayne HC Severity Fit",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_HC_Severity_Incrementals.ToString(),
                        OptionDisplay = "Hayne HC Severity Incrementals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_HC_Severity_LossRatio.ToString(),
                        OptionDisplay = "Hayne HC Severity LossRatio",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_HC_Severity_Outlier.ToString(),
                        OptionDisplay = "Hayne HC Severity Outlier",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_HC_Severity_Residuals.ToString(),
                        OptionDisplay = "Hayne HC Severity Residuals",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_HC_Severity_RunOff.ToString(),
                        OptionDisplay = "Hayne HC Severity RunOff",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_HC_Severity_Unpaid.ToString(),
                        OptionDisplay = "Hayne HC Severity Unpaid",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_BQ_Severity_Ultimate.ToString(),
                        OptionDisplay = "Hayne BQ Severity Ultimate",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_BQ_Frequency_Ultimate.ToString(),
                        OptionDisplay = "Hayne BQ Frequency Ultimate",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CC_Severity_Ultimate.ToString(),
                        OptionDisplay = "Hayne CC Severity Ultimate",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CC_Frequency_Ultimate.ToString(),
                        OptionDisplay = "Hayne CC Frequency Ultimate",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CL_Severity_Ultimate.ToString(),
                        OptionDisplay = "Hayne CL Severity Ultimate",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_CL_Frequency_Ultimate.ToString(),
                        OptionDisplay = "Hayne CL Frequency Ultimate",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_HC_Severity_Ultimate.ToString(),
                        OptionDisplay = "Hayne HC Severity Ultimate",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption()
                    {
                        OptionName = eDataObjectType.Hayne_HC_Frequency_Ultimate.ToString(),
                        OptionDisplay = "Hayne HC Frequency Ultimate",
                        ImageIcon = _TABLE_ICON
                    }
                };
            _SEGMENTOPTIONS_Hayne_Category.Sort();
            #endregion HAYNESRESULTS
            #region MACKRESULTS
            // Mack catalogue: a diagnostics residual table, a PU block, a PTH block in which only
            // PTH has a CDR entry, and the Mack paid age-to-age factors.
            _SEGMENTOPTIONS_Mack_Category = new List<CategoryOption>
            {
                new CategoryOption {
                    OptionName = eDataObjectType.Mack_Diagnostics_Residual_Table.ToString(),
                    OptionDisplay = "Mack Diagnostics - Residual Table",
                    ImageIcon = _TABLE_ICON
                },
                new CategoryOption {
                    OptionName = eDataObjectType.Mack_PU_Unpaid_Table.ToString(),
                    OptionDisplay = "Mack Paid Ulitimate - Unpaid Table",
                    ImageIcon = _TABLE_ICON
                },
                new CategoryOption {
                    OptionName = eDataObjectType.Mack_PU_Cashflow.ToString(),
                    OptionDisplay = "Mack Paid Ulitimate - Cashflow",
                    ImageIcon = _TABLE_ICON
                },
                new CategoryOption {
                    OptionName = eDataObjectType.Mack_PU_RunOff.ToString(),
                    OptionDisplay = "Mack Paid Ulitimate - RunOff",
                    ImageIcon = _TABLE_ICON
                },
                new CategoryOption {
                    OptionName = eDataObjectType.Mack_PU_Loss_Ratios.ToString(),
                    OptionDisplay = "Mack Paid Ulitimate - Loss Ratios",
                    ImageIcon = _TABLE_ICON
                },
                new CategoryOption {
                    OptionName = eDataObjectType.Mack_PU_Incrementals_Mean_Incrementals.ToString(),
                    OptionDisplay = "Mack Paid Ulitimate - Incrementals",
                    ImageIcon = _TABLE_ICON
                },
                new CategoryOption {
                    OptionName = eDataObjectType.Mack_PTH_Unpaid_Table.ToString(),
                    OptionDisplay = "Mack Paid Time Horizon - Unpaid Table",
                    ImageIcon = _TABLE_ICON
                },
                new CategoryOption {
                    OptionName = eDataObjectType.Mack_PTH_Cashflow.ToString(),
                    OptionDisplay = "Mack Paid Time Horizon - Cashflow",
                    ImageIcon = _TABLE_ICON
                },
                new CategoryOption {
                    OptionName = eDataObjectType.Mack_PTH_CDR.ToString(),
                    OptionDisplay = "Mack Paid Time Horizon - CDR",
                    ImageIcon = _TABLE_ICON
                },
                new CategoryOption {
                    OptionName = eDataObjectType.Mack_PTH_RunOff.ToString(),
                    OptionDisplay = "Mack Paid Time Horizon - RunOff",
                    ImageIcon = _TABLE_ICON
                },
                new CategoryOption {
                    OptionName = eDataObjectType.Mack_PTH_Loss_Ratios.ToString(),
                    OptionDisplay = "Mack Paid Time Horizon - Loss Ratios",
                    ImageIcon = _TABLE_ICON
                },
                new CategoryOption {
                    OptionName = eDataObjectType.Mack_PTH_Incrementals_Mean_Incrementals.ToString(),
                    OptionDisplay = "Mack Paid Time Horizon - Incrementals",
                    ImageIcon = _TABLE_ICON
                },
                new CategoryOption {
                    OptionName = eDataObjectType.Mack_Paid_Age_To_Age_Factors.ToString(),
                    OptionDisplay = "Mack Paid Losses Age-To-Age",
                    ImageIcon = _TABLE_ICON
                }
            };
            _SEGMENTOPTIONS_Mack_Category.Sort();
            #endregion MACKRESULTS
            #endregion SEGMENT CATEGORIES
            #region AGGREGATION CATEGORIES
            // Aggregation catalogue: paid and incurred copula rank-correlation tables with their
            // p-values, each before and after the hetero adjustment, then unpaid, cash flow,
            // run-off, loss ratio and incremental results and the rank and user-selected
            // correlation tables.
            _AGGREGATIONOPTIONS = new List<CategoryOption>
                {
                    new CategoryOption {
                        OptionName = eDataObjectType.Aggregation_Assumptions_MLE_PaidPrior.ToString(),
                        OptionDisplay = "Paid - MLE Copula Rank Correlation of Residuals prior to Hetero Adjustment",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption {
                        OptionName = eDataObjectType.Aggregation_Assumptions_PairWise_PaidPrior.ToString(),
                        OptionDisplay = "Paid  - P-Values of MLE Copula Rank Correlation of Residuals prior to Hetero Adjustment",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption {
                        OptionName = eDataObjectType.Aggregation_Assumptions_MLE_PaidAfter.ToString(),
                        OptionDisplay = "Paid - MLE Copula Rank Correlation of Residuals after Hetero Adjustment",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption {
                        OptionName = eDataObjectType.Aggregation_Assumptions_PairWise_PaidAfter.ToString(),
                        OptionDisplay = "Paid  - P-Values of MLE Copula Rank Correlation of Residuals after Hetero Adjustment",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption {
                        OptionName = eDataObjectType.Aggregation_Assumptions_MLE_IncdPrior.ToString(),
                        OptionDisplay = "Incurred - MLE Copula Rank Correlation of Residuals prior to Hetero Adjustment",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption {
                        OptionName = eDataObjectType.Aggregation_Assumptions_PairWise_IncdPrior.ToString(),
                        OptionDisplay = "Incurred  - P-Values of MLE Copula Rank Correlation of Residuals prior to Hetero Adjustment",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption {
                        OptionName = eDataObjectType.Aggregation_Assumptions_MLE_IncdAfter.ToString(),
                        OptionDisplay = "Incurred - MLE Copula Rank Correlation of Residuals after Hetero Adjustment",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption {
                        OptionName = eDataObjectType.Aggregation_Assumptions_PairWise_IncdAfter.ToString(),
                        OptionDisplay = "Incurred  - P-Values of MLE Copula Rank Correlation of Residuals after Hetero Adjustment",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption {
                        OptionName = eDataObjectType.Aggregation_Unpaid.ToString(),
                        OptionDisplay = "Unpaid Results",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption {
                        OptionName = eDataObjectType.Aggregation_Cash_Flow.ToString(),
                        OptionDisplay = "Cashflow Results",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption {
                        OptionName = eDataObjectType.Aggregation_RunOff.ToString(),
                        OptionDisplay = "Run-off Results",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption {
                        OptionName = eDataObjectType.Aggregation_Loss_Ratios.ToString(),
                        OptionDisplay = "Loss Ratio Results",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption {
                        OptionName = eDataObjectType.Aggregation_Mean_Incrementals.ToString(),
                        OptionDisplay = "Incrementals Results",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption {
                        OptionName = eDataObjectType.Aggregation_Assumptions_Rank_Correlation.ToString(),
                        OptionDisplay = "Rank Correlation Results",
                        ImageIcon = _TABLE_ICON
                    },
                    new CategoryOption {
                        OptionName = eDataObjectType.Aggregation_Assumptions_User_Selected_Correlation.ToString(),
                        OptionDisplay = "User Selected Correlation",
                        ImageIcon = _TABLE_ICON
                    }

                };
            // After this sort the catalogues are wrapped in AvailableExhibits entries below. The
            // wrappers reference the same list instances rather than copies, which is what lets
            // the IsSelected flags set through the options views reach
            // IsAnySegementOptionSelected, IsAnyAggregationOptionSelected and the add methods.
            _AGGREGATIONOPTIONS.Sort();
            #endregion AGGREGATION CATEGORIES
            #endregion CATEGORIES

            #region Assemble Full List
            // Segment
            SEGMENT_FULL_CATEGORY_LIST = new List<AvailableExhibits>
            { 
                new AvailableExhibits { Category = "Data", OptionsToExport = _SEGMENTOPTIONS_Data_Category },
                new AvailableExhibits { Category = "Inputs", OptionsToExport = _SEGMENTOPTIONS_Input_Category },
                new AvailableExhibits { Category = "Paid Loss Analysis", OptionsToExport = _SEGMENTOPTIONS_PaidLossAnalysis_Category },
                new AvailableExhibits { Category = "Incurred Loss Analysis", OptionsToExport = _SEGMENTOPTIONS_IncurredLossAnalysis_Category },
                new AvailableExhibits { Category = "Weighted Results", OptionsToExport = _SEGMENTOPTIONS_WeightedResults_Category },
                new AvailableExhibits { Category = "CL Results", OptionsToExport = _SEGMENTOPTIONS_CLResults_Category },
                new AvailableExhibits { Category = "BF Results", OptionsToExport = _SEGMENTOPTIONS_BFResults_Category },
                new AvailableExhibits { Category = "CC Results", OptionsToExport = _SEGMENTOPTIONS_CCResults_Category },
                new AvailableExhibits { Category = "Hayne Results", OptionsToExport = _SEGMENTOPTIONS_Hayne_Category },
                new AvailableExhibits { Category = "Mack Results", OptionsToExport = _SEGMENTOPTIONS_Mack_Category }
            };

            // Aggregation
            AGGREGATION_FULL_CATEGORY_LIST = new List<AvailableExhibits>
            {
                new AvailableExhibits { Category = "Aggregation", OptionsToExport = _AGGREGATIONOPTIONS }
            };
            #endregion

            #region Assign Variables
            // Stored after the catalogues are built; only the region property reads it, and that
            // happens after construction, so its place in the constructor does not matter.
            _RegionManager = regionManager;

            // ObjectManager.Instance.ProjectModel is null when no project is loaded; the empty
            // list chosen then leaves the combo with only the All Segment and Aggregation items,
            // and All Segment adds nothing because there are no segments to walk.
            var pmodel = ObjectManager.Instance.ProjectModel;
            _SegmentTupleList = pmodel == null ? new List<Tuple<string, string>> { } : pmodel.SegmentNameUIDs;
            #endregion Assign Variables

            // Each project segment becomes a Segment item carrying its own tuple. Example: with
            // segments (Motor, m1) and (Home, h1) the finished list is Motor, Home, All Segment,
            // Aggregation, and the initial index 0 picks Motor.
            Segment_SegmentAll_Aggregation_LIST = _SegmentTupleList.Select
                (
                    segment =>
                        new Segment_SegmentAll_Aggregation_Item()
                        {
                            Tuple = segment,
                            Segment_All_Aggregation = Segment_All_Aggregation_Enum.Segment
                        }
                ).ToList();
            // Item standing for every segment. Its tuple never becomes a node in the export tree,
            // because both add methods expand this choice into the real segments of
            // _SegmentTupleList.
            Segment_SegmentAll_Aggregation_LIST.Add(new Segment_SegmentAll_Aggregation_Item()
            {
                Tuple = new Tuple<string, string>("All Segment", "AllSegment"),
                Segment_All_Aggregation = Segment_All_Aggregation_Enum.AllSegment
            });
            // Item for project-level results. Its tuple does become a node, keyed by Item2
            // ProjectLevel, and Open matches a saved aggregation node back to this item through
            // Item1, the text Aggregation.
            Segment_SegmentAll_Aggregation_LIST.Add(new Segment_SegmentAll_Aggregation_Item()
            {
                Tuple = new Tuple<string, string>("Aggregation", "ProjectLevel"),
                Segment_All_Aggregation = Segment_All_Aggregation_Enum.Aggregation
            });
            // Starts on the first item: the first project segment, or All Segment when the project
            // has none.
            Segment_SegmentAll_Aggregation_SELECTEDINDEX = 0;

            // An ObservableCollection so that the in-place Add calls of the add methods reach the
            // view without reassigning the property, and so that the serializer in SaveAs, built
            // for ObservableCollection<SegmentToExport>, accepts the object.
            EXHIBITS_TO_EXPORT = new System.Collections.ObjectModel.ObservableCollection<SegmentToExport>();               

            // Hidden rather than Collapsed keeps the warning's layout space reserved, so showing
            // it later does not shift the rest of the dialog.
            INVALID_SEGMENT_MESSAGE_VISIBILITY = Visibility.Hidden;

            #region ButtonCommand Delegates
            // DelegateCommand<string> hands the view's CommandParameter to ButtonAction; no
            // CanExecute delegate is given, so this command never disables its buttons.
            ButtonCommand = new DelegateCommand<string>(ButtonAction);
            #endregion ButtonCommand Delegates
        }
        #endregion

        /// <summary>
        /// Supplied by derived classes and reached in this class only through the EXPORT and CANCEL
        /// parameters; the tree to export is EXHIBITS_TO_EXPORT.
        /// </summary>
        protected abstract void Export();
        protected abstract void Cancel();

        #region ButtonAction Methods
        /// <summary>
        /// Routes each command parameter to one action. The strings are compared exactly, case
        /// included, so they must match the view's CommandParameter values; an unknown string
        /// reaches default and does nothing. OPEN and SAVEAS always run the dialog forms, while the
        /// per-project forms of Open and SaveAs are available to callers of those public methods.
        /// </summary>
        void ButtonAction(string param)
        {
            switch (param)
            {
                case "ADD_EXPORT":
                    AddToExportList();
                    break;
                case "REMOVE_EXPORT":
                    RemoveFromExportList();
                    break;
                case "ADD_EXPORT_ALL":
                    AddAllToExportList();
                    break;
                case "REMOVE_EXPORT_ALL":
                    RemoveAllFromExportList();
                    break;
                case "MOVE_UP":
                    MoveExhibitUp();
                    break;
                case "MOVE_DOWN":
                    MoveExhibitDown();
                    break;
                case "OPEN":
                    Open(true);
                    break;
                case "SAVEAS":
                    SaveAs(true);
                    break;
                case "EXPORT":
                    Export();
                    break;
                case "CANCEL":
                    Cancel();
                    break;
                // The combo's selection change comes through the same command, so the bound index
                // must already hold the new selection when this parameter arrives, or the
                // navigation follows the previous choice.
                case "SegmentComboSelectionChanged":
                    SegmentComboSelectionChanged();
                    break;
                default:
                    break;
            }
        }
        #endregion ButtonAction Methods

        /// <summary>
        /// Swaps the panel shown in the Export_SegmentOrAggregationOptions region. Segment and All
        /// Segment both show the segment options view, since both add from
        /// SEGMENT_FULL_CATEGORY_LIST, and Aggregation shows the aggregation view. Example: with
        /// Motor, Home, All Segment, Aggregation, index 3 navigates to
        /// SelectElementForExport_AggregationOptions and index 2 to
        /// SelectElementForExport_SegmentOptions.
        /// </summary>
        public void SegmentComboSelectionChanged()
        {
            if (_SegmentOrAggregationOptions_Region != null)
            {
                switch (Segment_SegmentAll_Aggregation_LIST[Segment_SegmentAll_Aggregation_SELECTEDINDEX].Segment_All_Aggregation)
                {
                    case Segment_All_Aggregation_Enum.Segment:
                    case Segment_All_Aggregation_Enum.AllSegment:
                        _SegmentOrAggregationOptions_Region.RequestNavigate(new Uri("SelectElementForExport_SegmentOptions", UriKind.Relative));
                        break;
                    case Segment_All_Aggregation_Enum.Aggregation:
                        _SegmentOrAggregationOptions_Region.RequestNavigate(new Uri("SelectElementForExport_AggregationOptions", UriKind.Relative));
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Adds the ticked catalogue options to the tree for the current combo choice. The IsAny
        /// checks run first so a choice with nothing ticked leaves no empty segment node, which
        /// AddSegmentToExportList would otherwise create. Segment fills one node, All Segment fills
        /// one node per project segment, Aggregation fills the ProjectLevel node. Ticks stay set
        /// afterwards; pressing add again offers the same options, which the duplicate checks skip.
        /// </summary>
        private void AddToExportList()
        {
            // The three branches match the three enum values the constructor assigns; an item with
            // any other value adds nothing.
            if (Segment_SegmentAll_Aggregation_LIST[Segment_SegmentAll_Aggregation_SELECTEDINDEX].Segment_All_Aggregation == Segment_All_Aggregation_Enum.Segment)
            {
                var selectedSegment = Segment_SegmentAll_Aggregation_LIST[Segment_SegmentAll_Aggregation_SELECTEDINDEX].Tuple;
                if (IsAnySegementOptionSelected())
                {
                    SegmentToExport segment;
                    AddSegmentToExportList(selectedSegment, out segment);
                    AddSegmentOptionsToExportList(segment);
                }
            }
            else if (Segment_SegmentAll_Aggregation_LIST[Segment_SegmentAll_Aggregation_SELECTEDINDEX].Segment_All_Aggregation == Segment_All_Aggregation_Enum.AllSegment)
            {
                if (IsAnySegementOptionSelected())
                {
                    // Walks the project segments only, never the two fixed items, so each real
                    // segment gets or reuses its own node and receives the same ticked options.
                    foreach (var segment in _SegmentTupleList)
                    {
                        SegmentToExport segmentToExport;
                        AddSegmentToExportList(segment, out segmentToExport);
                        AddSegmentOptionsToExportList(segmentToExport);
                    }
                }
            }
            else if (Segment_SegmentAll_Aggregation_LIST[Segment_SegmentAll_Aggregation_SELECTEDINDEX].Segment_All_Aggregation == Segment_All_Aggregation_Enum.Aggregation)
            {
                var selectedSegment = Segment_SegmentAll_Aggregation_LIST[Segment_SegmentAll_Aggregation_SELECTEDINDEX].Tuple;
                if (IsAnyAggregationOptionSelected())
                {
                    AddAggregationOptionsToExportList(selectedSegment);
                }
            }
        }

        /// <summary>
        /// Same dispatch as AddToExportList, but allSelector accepts every option, so every
        /// category of the chosen catalogue goes in whole regardless of ticks. No IsAny check is
        /// needed because each catalogue built in the constructor has entries; options already in a
        /// node are still skipped by the duplicate checks.
        /// </summary>
        private void AddAllToExportList()
        {
            Func<CategoryOption, bool> allSelector = categoryOption => true;
            if (Segment_SegmentAll_Aggregation_LIST[Segment_SegmentAll_Aggregation_SELECTEDINDEX].Segment_All_Aggregation == Segment_All_Aggregation_Enum.Segment)
            {
                var selectedSegment = Segment_SegmentAll_Aggregation_LIST[Segment_SegmentAll_Aggregation_SELECTEDINDEX].Tuple;
                SegmentToExport segment;
                AddSegmentToExportList(selectedSegment, out segment);
                AddSegmentOptionsToExportList(segment, allSelector);
            }
            else if (Segment_SegmentAll_Aggregation_LIST[Segment_SegmentAll_Aggregation_SELECTEDINDEX].Segment_All_Aggregation == Segment_All_Aggregation_Enum.AllSegment)
            {
                foreach (var segment in _SegmentTupleList)
                {
                    SegmentToExport segmentToExport;
                    AddSegmentToExportList(segment, out segmentToExport);
                    AddSegmentOptionsToExportList(segmentToExport, allSelector);
                }
            }
            else if (Segment_SegmentAll_Aggregation_LIST[Segment_SegmentAll_Aggregation_SELECTEDINDEX].Segment_All_Aggregation == Segment_All_Aggregation_Enum.Aggregation)
            {
                var aggregationSegment = Segment_SegmentAll_Aggregation_LIST[Segment_SegmentAll_Aggregation_SELECTEDINDEX].Tuple;
                AddAggregationOptionsToExportList(aggregationSegment, allSelector);
            }
        }

        /// <summary>
        /// True when at least one option in any segment category is ticked. SelectMany flattens the
        /// categories into (category, option) pairs, of which only the option is used, and
        /// FirstOrDefault() != null acts like Any, stopping at the first ticked option; with
        /// nothing ticked the result is false.
        /// </summary>
        private bool IsAnySegementOptionSelected()
        {
            return
                SEGMENT_FULL_CATEGORY_LIST
                        .SelectMany(
                            availableExhibit => availableExhibit.OptionsToExport,
                            (availableExhibit, categoryOption) =>
                                new
                                {
                                    availableExhibit,
                                    categoryOption
                                })
                        .Where(a => a.categoryOption.IsSelected)
                        .Select(a => a.categoryOption)
                        .FirstOrDefault() != null;
        }

        /// <summary>
        /// The same test over the aggregation category only.
        /// </summary>
        private bool IsAnyAggregationOptionSelected()
        {
            return AGGREGATION_FULL_CATEGORY_LIST
                        .SelectMany(
                            availableExhibit => availableExhibit.OptionsToExport,
                            (availableExhibit, categoryOption) =>
                                new
                                {
                                    availableExhibit,
                                    categoryOption
                                })
                        .Where(a => a.categoryOption.IsSelected)
                        .Select(a => a.categoryOption)
                        .FirstOrDefault() != null;
        }

        /// <summary>
        /// Returns through the out parameter the tree node for a segment, appending a new empty
        /// node when none exists. Nodes are matched on Item2 alone, so a segment is never listed
        /// twice; Open rewrites Item2 of matched loaded nodes to the current value, which keeps
        /// this lookup working after a load. The stored tuple is the TupleXMLSerializable wrapper
        /// that SaveAs writes out.
        /// </summary>
        private void AddSegmentToExportList(Tuple<string, string> segmentTuple, out SegmentToExport selectedSegment)
        {
            // The assignment inside the condition leaves the found node in the out parameter when
            // there is one; only a miss reaches the creation below.
            if ((selectedSegment = EXHIBITS_TO_EXPORT.FirstOrDefault(segment => segment.SegmentTuple.Item2 == segmentTuple.Item2)) == null)
            {
                selectedSegment = new SegmentToExport()
                {
                    SegmentTuple = new TupleXMLSerializable<string, string>(segmentTuple),
                    CategoriesToExport = new ObservableCollection<CategoryToExport>()
                };
                EXHIBITS_TO_EXPORT.Add(selectedSegment);
            }
        }

        /// <summary>
        /// Copies options accepted by the predicate into a segment node, defaulting to the ticked
        /// ones. For each catalogue category with at least one accepted option it finds or creates
        /// the matching category node, so untouched categories never get empty nodes, then adds a
        /// new CategoryOption carrying the name, display text and icon, leaving the catalogue
        /// object and its tick out of the tree.
        /// </summary>
        private void AddSegmentOptionsToExportList(SegmentToExport selectedSegment, Func<CategoryOption, bool> predicate = null)
        {
            if (predicate == null)
            {
                predicate = categoryOption => categoryOption.IsSelected;
            }

            foreach (var category in SEGMENT_FULL_CATEGORY_LIST)
            {
                if (category.OptionsToExport.FirstOrDefault(predicate) != null)
                {
                    CategoryToExport categoryToExport;
                    // Category nodes are matched by the Category text, so a category appears once
                    // per segment and later additions join the existing node where it already
                    // stands.
                    if ((categoryToExport = selectedSegment.CategoriesToExport.FirstOrDefault(cat => cat.Category == category.Category)) == null)
                    {
                        categoryToExport = new CategoryToExport()
                        {
                            Category = category.Category,
                            OptionsToExport = new ObservableCollection<CategoryOption>()
                        };
                        selectedSegment.CategoriesToExport.Add(categoryToExport);
                    }

                    foreach (var categoryOption in category.OptionsToExport.Where(predicate))
                    {
                        // An option is added when no option in the node has its OptionName, or
                        // when one does but no option in the node has its OptionDisplay. With Case
                        // ALAE Reserves present, Case Loss Reserves finds the shared name but not
                        // its display text and is added; Case ALAE Reserves again finds both and
                        // is skipped. The display test looks across the whole node, not only
                        // options with that name.
                        if (categoryToExport.OptionsToExport.FirstOrDefault(co => co.OptionName == categoryOption.OptionName) == null ||
                            (categoryToExport.OptionsToExport.FirstOrDefault(co => co.OptionName == categoryOption.OptionName) != null &&
                            categoryToExport.OptionsToExport.FirstOrDefault(co => co.OptionDisplay == categoryOption.OptionDisplay) == null))
                        {
                            categoryToExport.OptionsToExport.Add(new CategoryOption()
                            {
                                OptionName = categoryOption.OptionName,
                                OptionDisplay = categoryOption.OptionDisplay,
                                ImageIcon = categoryOption.ImageIcon
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds or creates the node keyed by the tuple's Item2, ProjectLevel for the combo item,
        /// then copies accepted options category by category. Unlike the segment path the node is
        /// created before anything is checked; AddToExportList calls it only once
        /// IsAnyAggregationOptionSelected is true, and AddAllToExportList accepts every option, so
        /// in both uses something is added.
        /// </summary>
        private void AddAggregationOptionsToExportList(Tuple<string, string> aggregationTuple, Func<CategoryOption, bool> predicate = null)
        {
            SegmentToExport selectedSegment;
            if ((selectedSegment = EXHIBITS_TO_EXPORT.FirstOrDefault(segment => segment.SegmentTuple.Item2 == aggregationTuple.Item2)) == null)
            {
                selectedSegment = new SegmentToExport()
                {
                    SegmentTuple = new TupleXMLSerializable<string, string>(aggregationTuple),
                    CategoriesToExport = new ObservableCollection<CategoryToExport>()
                };
                EXHIBITS_TO_EXPORT.Add(selectedSegment);
            }

            if (predicate == null)
            {
                predicate = categoryOption => categoryOption.IsSelected;
            }

            foreach (var category in AGGREGATION_FULL_CATEGORY_LIST)
            {
                if (category.OptionsToExport.FirstOrDefault(predicate) != null)
                {
                    CategoryToExport categoryToExport;
                    if ((categoryToExport = selectedSegment.CategoriesToExport.FirstOrDefault(cat => cat.Category == category.Category)) == null)
                    {
                        categoryToExport = new CategoryToExport()
                        {
                            Category = category.Category,
                            OptionsToExport = new ObservableCollection<CategoryOption>()
                        };
                        selectedSegment.CategoriesToExport.Add(categoryToExport);
                    }

                    foreach (var categoryOption in category.OptionsToExport.Where(predicate))
                    {
                        // Duplicates are judged by OptionName alone here, and the copy carries
                        // OptionName and OptionDisplay but no ImageIcon.
                        if (categoryToExport.OptionsToExport.FirstOrDefault(co => co.OptionName == categoryOption.OptionName) == null)
                        {
                            categoryToExport.OptionsToExport.Add(new CategoryOption()
                            {
                                OptionName = categoryOption.OptionName,
                                OptionDisplay = categoryOption.OptionDisplay
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes everything ticked in the tree, bottom-up, reusing IsSelected as a removal mark.
        /// Ticked segments go at once; in each survivor ticked categories go, then ticked options
        /// in every remaining category. A category left empty is marked and removed, and a segment
        /// left empty is marked and removed. Example: Motor holds Inputs with one ticked option;
        /// the option goes, Inputs is marked and dropped, Motor is then empty and is dropped too.
        /// </summary>
        private void RemoveFromExportList()
        {
            // A new collection, so the assignment at the end raises PropertyChanged; the surviving
            // segment objects are the same instances, with their inner collections replaced.
            IList<SegmentToExport> tempList = new ObservableCollection<SegmentToExport>(EXHIBITS_TO_EXPORT.Where(segment => !segment.IsSelected));
            foreach (SegmentToExport item in tempList)
            {
                // Filtering into new collections instead of removing items means no collection is
                // changed while it is being enumerated.
                item.CategoriesToExport = new ObservableCollection<CategoryToExport>(item.CategoriesToExport.Where(selectedCategory => !selectedCategory.IsSelected));
                foreach (CategoryToExport category in item.CategoriesToExport)
                {
                    category.OptionsToExport = new ObservableCollection<CategoryOption>(category.OptionsToExport.Where(categoryOption => !categoryOption.IsSelected));
                    // An emptied category is marked so the next step drops it along with nothing
                    // else, since ticked categories are already gone.
                    if (category.OptionsToExport.Count == 0)
                        category.IsSelected = true;
                }
                // Rebuilds the category list only when some category was marked empty above.
                if (item.CategoriesToExport.Count(sc => sc.IsSelected) > 0)
                {
                    item.CategoriesToExport = new ObservableCollection<CategoryToExport>(item.CategoriesToExport.Where(sc => !sc.IsSelected));
                }
                // A segment left with no categories is marked so the final filter below removes
                // it.
                if (item.CategoriesToExport.Count == 0)
                    item.IsSelected = true;
            }
            if (tempList.Count(ss => ss.IsSelected) > 0)
            {
                tempList = new ObservableCollection<SegmentToExport>(tempList.Where(ss => !ss.IsSelected));
            }
            EXHIBITS_TO_EXPORT = tempList;

            // Recomputed from what survives, so removing the last node with SegmentTuple.IsMatched
            // false also hides the warning.
            INVALID_SEGMENT_MESSAGE_VISIBILITY = EXHIBITS_TO_EXPORT.Any(s => !s.SegmentTuple.IsMatched) ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Clears the tree by assigning a new empty collection; with no nodes left nothing can be
        /// unmatched, so the warning is hidden. Catalogue ticks are untouched.
        /// </summary>
        private void RemoveAllFromExportList()
        {
            EXHIBITS_TO_EXPORT = new ObservableCollection<SegmentToExport>();
            if (INVALID_SEGMENT_MESSAGE_VISIBILITY == Visibility.Visible)
                INVALID_SEGMENT_MESSAGE_VISIBILITY = Visibility.Hidden;
        }

        /// <summary>
        /// Moves each ticked item up one place in its own list, at three independent levels:
        /// segments, categories in every segment, options in every category, whether or not the
        /// parent is ticked. A level is left alone when its first item is ticked. Example: [A, B*,
        /// C*] becomes [B*, A, C*] at i=1 and [B*, C*, A] at i=2, so a ticked run shifts up by one;
        /// [A*, B, C*] stays unchanged.
        /// </summary>
        private void MoveExhibitUp()
        {
            // Only the top list is copied, so the final assignment raises PropertyChanged;
            // category and option lists are reordered in place through their indexers.
            IList<SegmentToExport> tempList = new ObservableCollection<SegmentToExport>(EXHIBITS_TO_EXPORT);

            if (tempList.Count > 1)
            {
                // Segments
                if (!tempList[0].IsSelected)
                {
                    // Walking forward, each ticked item swaps with whatever now sits just above
                    // it; inside a ticked run that is the unticked item pushed down by the
                    // previous swap, so the run moves up as a block.
                    for (int i = 1; i < tempList.Count; i++)
                    {
                        if (tempList[i].IsSelected)
                        {
                            SegmentToExport temp = tempList[i - 1];
                            tempList[i - 1] = tempList[i];
                            tempList[i] = temp;
                        }
                    }
                }
            }

            foreach (SegmentToExport segment in tempList)
            {
                // Categories
                if (segment.CategoriesToExport.Count > 1)
                {
                    if (!segment.CategoriesToExport[0].IsSelected)
                    {
                        for (int i = 1; i < segment.CategoriesToExport.Count; i++)
                        {
                            if (segment.CategoriesToExport[i].IsSelected)
                            {
                                CategoryToExport temp = segment.CategoriesToExport[i - 1];
                                segment.CategoriesToExport[i - 1] = segment.CategoriesToExport[i];
                                segment.CategoriesToExport[i] = temp;
                            }
                        }
                    }
                }
            }

            foreach (SegmentToExport segment in tempList)
            {
                foreach (CategoryToExport category in segment.CategoriesToExport)
                {
                    // Options                    
                    if (category.OptionsToExport.Count > 1)
                    {
                        if (!category.OptionsToExport[0].IsSelected)
                        {
                            for (int i = 1; i < category.OptionsToExport.Count; i++)
                            {
                                if (category.OptionsToExport[i].IsSelected)
                                {
                                    CategoryOption temp = category.OptionsToExport[i - 1];
                                    category.OptionsToExport[i - 1] = category.OptionsToExport[i];
                                    category.OptionsToExport[i] = temp;
                                }
                            }
                        }
                    }
                }
            }

            EXHIBITS_TO_EXPORT = tempList;
        }

        /// <summary>
        /// Mirror of MoveExhibitUp: ticked items move down one place at each level, a level is left
        /// alone when its last item is ticked, and the loops run from Count - 2 down to 0. Example:
        /// [A*, B*, C] becomes [A*, C, B*] at i=1 and [C, A*, B*] at i=0; [A*, B, C*] stays
        /// unchanged.
        /// </summary>
        private void MoveExhibitDown()
        {
            IList<SegmentToExport> tempList = new ObservableCollection<SegmentToExport>(EXHIBITS_TO_EXPORT);

            if (tempList.Count > 1)
            {

                // Segments
                if (!tempList[tempList.Count - 1].IsSelected)
                {
                    // Walking backward, each ticked item swaps with whatever now sits just below
                    // it, so a ticked run moves down as a block.
                    for (int i = tempList.Count - 2; i >= 0; i--)
                    {
                        if (tempList[i].IsSelected)
                        {
                            SegmentToExport temp = tempList[i + 1];
                            tempList[i + 1] = tempList[i];
                            tempList[i] = temp;
                        }
                    }
                }
            }

            foreach (SegmentToExport segment in tempList)
            {
                // Categories
                if (segment.CategoriesToExport.Count > 1)
                {
                    if (!segment.CategoriesToExport[segment.CategoriesToExport.Count - 1].IsSelected)
                    {
                        for (int i = segment.CategoriesToExport.Count - 2; i >= 0; i--)
                        {
                            if (segment.CategoriesToExport[i].IsSelected)
                            {
                                CategoryToExport temp = segment.CategoriesToExport[i + 1];
                                segment.CategoriesToExport[i + 1] = segment.CategoriesToExport[i];
                                segment.CategoriesToExport[i] = temp;
                            }
                        }
                    }
                }
            }

            foreach (SegmentToExport segment in tempList)
            {
                foreach (CategoryToExport category in segment.CategoriesToExport)
                {
                    // Options
                    if (category.OptionsToExport.Count > 1)
                    {
                        if (!category.OptionsToExport[category.OptionsToExport.Count - 1].IsSelected)
                        {
                            for (int i = category.OptionsToExport.Count - 2; i >= 0; i--)
                            {
                                if (category.OptionsToExport[i].IsSelected)
                                {
                                    CategoryOption temp = category.OptionsToExport[i + 1];
                                    category.OptionsToExport[i + 1] = category.OptionsToExport[i];
                                    category.OptionsToExport[i] = temp;
                                }
                            }
                        }
                    }
                }
            }

            EXHIBITS_TO_EXPORT = tempList;
        }

        /// <summary>
        /// Loads an export tree from XML and replaces EXHIBITS_TO_EXPORT with it. With interact it
        /// asks for a file through OpenFileDialog; otherwise it builds the per-project path from
        /// the project name and _DEFAULT_EXPORT_TREE_STATE_XML_FILE. A cancelled dialog or a
        /// missing file changes nothing. Exceptions are logged through ErrorHandler without being
        /// rethrown, and the stream is disposed in finally.
        /// </summary>
        public void Open(bool interact = false)
        {
            string exportTreeStatePath = Belnevan.Client.Common.Utilities.ConfigurationDir + _EXPORT_TREE_STATE_RELATIVE_PATH;
            string filename = null;
            FileStream fs = null;

            try
            {
                // Creates the storage folder so the dialog can start in it and the default path
                // has a folder; CreateDirectory also creates any missing parent folders.
                if (!Directory.Exists(exportTreeStatePath))
                {
                    Directory.CreateDirectory(exportTreeStatePath);
                }

                if (interact)
                {
                    OpenFileDialog dialog = new OpenFileDialog();
                    dialog.InitialDirectory = exportTreeStatePath;
                    dialog.DefaultExt = ".xml";
                    dialog.Filter = "XML Document|*.xml";
                    dialog.InitialDirectory = exportTreeStatePath;
                    dialog.Title = "Open - Export To Excel XML File";
                    dialog.FileName = _DEFAULT_DIALOG_EXPORT_TREE_STATE_XML_FILE;

                    // ShowDialog returns a nullable bool; only an explicit true counts as a chosen
                    // file, so on false or null filename stays null and nothing is loaded.
                    if (dialog.ShowDialog() == true)
                    {
                        filename = dialog.FileName;
                    }
                }
                else
                {
                    // A null ProjectVM makes this line throw; the catch below logs it and the tree
                    // stays as it was.
                    string projectName = ServiceLocator.Current.GetInstance<ProjectController>().ProjectVM.Name;
                    // Example: with project Alpha and default file Tree.xml this yields the
                    // storage folder, a backslash, then Alpha_Tree.xml, the same path SaveAs
                    // writes when not interactive.
                    filename = exportTreeStatePath + @"\" + projectName + "_" + _DEFAULT_EXPORT_TREE_STATE_XML_FILE;
                }

                if (filename != null && File.Exists(filename))
                {
                    // Reads the same type SaveAs writes, ObservableCollection<SegmentToExport>;
                    // FileShare.None keeps other openers out while the file is read.
                    XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<SegmentToExport>));
                    fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None);
                    var loadedSegments = (ObservableCollection<SegmentToExport>)serializer.Deserialize(fs);

                    bool isSomeSegmentNotMatched = false;
                    // Reconciles each loaded node with the current combo items by Item1, the
                    // display name, which lets a node saved with a different Item2 still be
                    // matched; on a match Item2 is replaced with the current value so
                    // AddSegmentToExportList's Item2 lookup finds it. Example: saved (Motor, m0)
                    // against current (Motor, m1) becomes (Motor, m1) and is matched; a saved node
                    // with no current name stays as loaded and is flagged.
                    foreach (var segmentToExport in loadedSegments)
                    {
                        segmentToExport.SegmentTuple.IsMatched = false;
                        foreach (var option in Segment_SegmentAll_Aggregation_LIST)
                        {
                            if (option.Tuple.Item1 == segmentToExport.SegmentTuple.Item1)
                            {
                                segmentToExport.SegmentTuple.IsMatched = true;
                                segmentToExport.SegmentTuple.Item2 = option.Tuple.Item2;
                                break;
                            }
                        }

                        if (!segmentToExport.SegmentTuple.IsMatched)
                        {
                            isSomeSegmentNotMatched = true;
                        }
                    }

                    // Unmatched nodes stay in the loaded tree; the warning is the only thing that
                    // reports them.
                    if (isSomeSegmentNotMatched)
                    {
                        INVALID_SEGMENT_MESSAGE_VISIBILITY = Visibility.Visible;
                    }
                    else
                    {
                        INVALID_SEGMENT_MESSAGE_VISIBILITY = Visibility.Hidden;
                    }
                    // The loaded tree replaces the current one entirely rather than merging with
                    // it; being the last step, a failure earlier leaves the old tree in place.
                    EXHIBITS_TO_EXPORT = loadedSegments;
                }
            }
            catch (Exception ex)
            {
                // Failures from file access, the dialog or deserialization end here; they are
                // logged only, with no message to the user from this method.
                ErrorHandler.Report(ex.Message, ex, ErrorHandler.ReportType.Log, null);
            }
            finally
            {
                // fs stays null when no file was opened, as after a cancelled dialog or a missing
                // file.
                if (fs != null)
                {
                    fs.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes EXHIBITS_TO_EXPORT as XML, either to a file chosen in SaveFileDialog or to the
        /// per-project default path. A cancelled dialog, or a null ProjectVM in the non-interactive
        /// case, leaves filename null and nothing is written. Exceptions are logged through
        /// ErrorHandler without being rethrown.
        /// </summary>
        public void SaveAs(bool interact = false)
        {
            string exportTreeStatePath = Belnevan.Client.Common.Utilities.ConfigurationDir + _EXPORT_TREE_STATE_RELATIVE_PATH;
            string filename = null;
            FileStream fs = null;

            try
            {
                if (!Directory.Exists(exportTreeStatePath))
                {
                    Directory.CreateDirectory(exportTreeStatePath);
                }

                if (interact)
                {
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.InitialDirectory = exportTreeStatePath;
                    saveFileDialog.DefaultExt = ".xml";
                    saveFileDialog.Filter = "XML Document|*.xml";
                    saveFileDialog.InitialDirectory = exportTreeStatePath;
                    saveFileDialog.Title = "Save As - Export To Excel XML File";
                    saveFileDialog.FileName = _DEFAULT_DIALOG_EXPORT_TREE_STATE_XML_FILE;

                    // As in Open, only an explicit true from ShowDialog yields a file name.
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        filename = saveFileDialog.FileName;
                    }
                }
                else
                {
                    var projectVM = ServiceLocator.Current.GetInstance<ProjectController>().ProjectVM;
                    if (projectVM != null)
                    {
                        string projectName = projectVM.Name;
                        filename = exportTreeStatePath + @"\" + projectName + "_" + _DEFAULT_EXPORT_TREE_STATE_XML_FILE;
                    }
                }

                if (filename != null)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<SegmentToExport>));
                    // FileMode.Create replaces an existing file. The serializer is built for
                    // ObservableCollection<SegmentToExport>, so EXHIBITS_TO_EXPORT must hold
                    // exactly that type, as every assignment in this class and Open's deserialized
                    // result do; another IList implementation would make Serialize throw, and the
                    // catch would log it.
                    fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None);
                    serializer.Serialize(fs, EXHIBITS_TO_EXPORT);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Report(ex.Message, ex, ErrorHandler.ReportType.Log, null);
            }
            finally
            {
                if (fs != null)
                {
                    // Disposing in finally closes the file even when serialization throws, so the
                    // FileShare.None handle does not block a later Open or SaveAs.
                    fs.Dispose();
                }
            }
        }
    }
}
