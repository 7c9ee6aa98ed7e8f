/*
 * Backs a dialog for writing formulas. It offers a catalog of built-in functions grouped by
 * category, a filtered list of data arrays loaded from an IFormulaNamespace, and an Expression
 * text that is checked each time it is set. The check first runs the ANTLR ReserveProLexer and
 * ReserveProParser. BuildFormula then lexes the text again into FormulaToken values, resolving
 * quoted names through LookupArtifact against the loaded arrays and the current column's position,
 * and the resulting token list becomes Formula. Problems are funneled into Hint, which drives the
 * IsValid dependency property and the ShowErrors command. SetFormula goes the other way, rendering
 * a stored token list back into text without checking it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Antlr.Runtime;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using Solrotec.ReservePro.ObjectModel;
using Solrotec.ReservePro.Services;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Formula;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Belnevan.Client.Common.Interfaces;
using Prism.Commands;
using MessageBox = Belnevan.Client.Common.MessageBox;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// Validity is held in a read-only dependency property, while ordinary notifications go through
    /// the base FirePropertyChanged. Through IDataErrorInfo the class reports Hint against the
    /// Expression property, so a control bound to Expression can show parser, lookup and
    /// column-rule errors.
    /// </summary>
    public class FormulaBuilderVM : DialogViewModel, IDataErrorInfo, INotifyPropertyChanged, IEditableObject
    {
        /// <summary>
        /// Supplies the selectable arrays and the category suffixes used to qualify duplicate
        /// names. It is kept so that UpdateNamespace and GetUniqueName can query it again after
        /// construction.
        /// </summary>
        private readonly IFormulaNamespace formulaNamespace;
        /// <summary>
        /// An optional last check on a token list that has already parsed and resolved. When it is
        /// null, VerifyExpression accepts any such list as Formula.
        /// </summary>
        private readonly IFormulaValidator validator;

        /// <summary>
        /// These names are shared by the function catalog and ReserveProReservedWordsComparer. As a
        /// result, numbered forms typed in a formula, such as Diagonal2 or Column1, match the
        /// catalog entries Diagonal and Column.
        /// </summary>
        private const string Diagonal = "Diagonal";
        private const string DiagonalAsRow = "DiagonalAsRow";
        private const string Column = "Column";
        /// <summary>
        /// Each entry holds a category flag set, the name matched against formula identifiers, a
        /// signature, a description and a sample formula. Categories are bit flags, so an entry
        /// tagged MostCommon and Actuarial, such as Develop, appears under both groups. The names
        /// here also seed the static functions set, which decides which identifiers BuildFormula
        /// accepts without a hint.
        /// </summary>
        private static readonly List<FunctionDefinition> FunctionDefs = new List<FunctionDefinition>
                                                                        {
                                                                            new FunctionDefinition(
                                                                                FunctionCategory.Actuarial,
                                                                                "BSAdjInc", "BSAdjInc(Unadjusted Triangle Array, Triangle Index Array)",
                                                                                "Creates an exhibit or triangle of Berquist Sherman Adjusted Average Case Reserves.",
                                                                                "BSAdjInc ( ( Cumulate ( \"Case Loss Reserves\" ) / Cumulate ( \"Open Claims\" ) ) * \"Scaling Factor\" , \"Loss Trend Index - BS Adjusted Incurred\" )"),
                                                                            new FunctionDefinition(FunctionCategory.Actuarial,
                                                                                                   "ConvertSDFToCol",
                                                                                                   "ConvertSDFToCol(Row Array)",
                                                                                                   "Converts a selected development factor row to a column.",
                                                                                                   "ConvertSDFToCol (\"Paid Loss Development (SDF)\")"),
                                                                            new FunctionDefinition(
                                                                                FunctionCategory.MostCommon | FunctionCategory.Actuarial,
                                                                                "Develop", "Develop(Array)",
                                                                                "Calculates age-to-age development factors from any array.",
                                                                                "Develop ( Cumulate ( \"Paid Loss\" ))"),
                                                                            new FunctionDefinition(FunctionCategory.Actuarial,
                                                                                                   "Undevelop",
                                                                                                   "Undevelop(Triangular Array, row of SDFs, # diagonal)",
                                                                                                   "Returns a triangle of \"fitted\" data resulting from developing backwards a given cumulative array.",
                                                                                                   "Decumulate ( Undevelop ( Cumulate (\"Paid Loss\") ,\"Paid Loss Development (SDF)\" ,1))"),
                                                                            new FunctionDefinition(FunctionCategory.Actuarial,
                                                                                                   "SpreadTail",
                                                                                                   "SpreadTail(Row Array)",
                                                                                                   "Spreads the tail factor out to the appropriate number of cells in the array.",
                                                                                                   "ConvertRowToCol ( SpreadTail ( Shift ( \"Paid Loss Development (SDF)\" ) ) )"),
                                                                            new FunctionDefinition(FunctionCategory.Array, Column,
                                                                                                   "Column#(Array)", "Retrieves the specified column from any triangle array (1 = first column)",
                                                                                                   "Column2 ( Cumulate ( \"Paid Loss\" ) ) / Column1 ( Cumulate ( \"Paid Loss\" ) )"),
                                                                            new FunctionDefinition(FunctionCategory.Array,
                                                                                                   "ConvertRowToCol", "ConvertRowToCol(Row Array)",
                                                                                                   "Converts a row object to a column object.",
                                                                                                   "ConvertRowToCol ( 1/CumulateSDF (\"Paid Loss Development (SDF)\" ))"),
                                                                            new FunctionDefinition(FunctionCategory.Array, "Invert", "Invert(Row or Column Array)",
                                                                                                   "Returns an array that has been flipped or inverted.",
                                                                                                   "1/Invert(CumulateSDF (\"Paid Loss Development (SDF)\" ))"),
                                                                            new FunctionDefinition(FunctionCategory.Array, "Shift", "Shift(Array)",
                                                                                                   "Shifts values forward one evaluation (e.g. left for row array, down for column array).",
                                                                                                   "Shift (\"Closed Claims\")/Cumulate (\"Open Claims\")"),
                                                                            new FunctionDefinition(FunctionCategory.Array, "ShiftX", "ShiftX(Array, Scalar)",
                                                                                                   "Shifts values forward one evaluation or more (e.g. left for row array, down for column array) as specified by the value in the scalar.\nThe scalar array can be input directly in the formula, or linked to a UDO scalar object. ",
                                                                                                   "ShiftX (\"Paid Loss Development(SDF)\", 3) where 3 represents the number of times to shift the cell."),
                                                                            new FunctionDefinition(FunctionCategory.MostCommon |
                                                                                                   FunctionCategory.Array, "Cumulate", "Cumulate(Array)",
                                                                                                   "Sums each row of an array from left to right.", "Cumulate (\"Paid Loss\")"),
                                                                            new FunctionDefinition(FunctionCategory.MostCommon | FunctionCategory.Array,
                                                                                                   "Decumulate", "Decumulate(Array)",
                                                                                                   "Subtracts each row of an array from right to left.",
                                                                                                   "Decumulate (Cumulate( \"Incurred Loss\") - Cumulate (\"Paid Loss\"))"),
                                                                            new FunctionDefinition(FunctionCategory.MostCommon
                                                                                                   | FunctionCategory.Array, "CumulateSDF", "CumulateSDF(Row or Column Array)",
                                                                                                   "Multiplies a row of data from right to left.", "CumulateSDF(\"Paid Loss Development (SDF)\")"),
                                                                            new FunctionDefinition(FunctionCategory.Array, "DecumulateCDF",
                                                                                                   "DecumulateCDF(Row or Column Array)", "Divides a row of data from left to right",
                                                                                                   "DecumulateCDF(\"Ultimate Loss\" /Diagonal1 (Cumulate (\"Paid Loss\"))) "),
                                                                            new FunctionDefinition(FunctionCategory.MostCommon
                                                                                                   | FunctionCategory.Array, Diagonal, "Diagonal#(Array)",
                                                                                                   "Retrieves the specified diagonal from any array (1=most recent).",
                                                                                                   "Diagonal1 (Cumulate (\"Paid Loss\"))"),
                                                                            new FunctionDefinition(FunctionCategory.Array, DiagonalAsRow,
                                                                                                   "DiagonalAsRow#(Array)",
                                                                                                   "Retrieves the specified diagonal as a row from any array (1 = most recent).",
                                                                                                   "ConvertRowToCol (DiagonalAsRow1 (Cumulate (GetSystemDevelopmentAges)))"),
                                                                            new FunctionDefinition(FunctionCategory.Array, "DiagonalX", "DiagonalX(Array, Scalar)",
                                                                                                   "Retrieves the specified diagonal from any array (1 = most recent).  Scalar array can be input directly in the formula, or linked to a UDO scalar object.",
                                                                                                   "DiagonalX (Cumulate (\"Historical Ultimate Loss\") , 2)  or  DiagonalX (Cumulate (\"Historical Ultimate Loss\") , \"UDOScalar\")"),
                                                                            new FunctionDefinition(FunctionCategory.CashFlow, "MatrixTotal", "MatrixTotal(Payout Function)",
                                                                                                   "Returns only the final total column from a Payout Matrix (see Payout function).",
                                                                                                   "MatrixTotal (Payout (\"Ultimate Loss\" - Diagonal1 (Cumulate (\"Paid Loss\" ))))"),
                                                                            new FunctionDefinition(FunctionCategory.CashFlow, "Payout", "Payout(Column Array)",
                                                                                                   "Returns a matrix of future payments, as specified by the Payment Pattern array.",
                                                                                                   "Payout (\"Ultimate Loss\" - Diagonal1 (Cumulate (\"Paid Loss\" )))"),
                                                                            new FunctionDefinition(FunctionCategory.CashFlow, "Payout2",
                                                                                                   "Payout2(Column Array, Payment Pattern Array)",
                                                                                                   "Returns a matrix of future payments, as specified by the Payment Pattern array explicitly specified in the formula.",
                                                                                                   "Payout2 (\"Ultimate Loss\" - Diagonal1 (Cumulate (\"Paid Loss\" )), \"Loss Payment Pattern\")"),
                                                                            new FunctionDefinition(FunctionCategory.CashFlow, "PVFactors",
                                                                                                   "PVFactors(Effective Interest Rate)",
                                                                                                   "Returns a column of present value factors for each future period specified in Payment Pattern array.",
                                                                                                   "PVFactors(\"Effective Interest Rate\")"),
                                                                            new FunctionDefinition(FunctionCategory.Mathematical, "Abs", "Abs(Array)",
                                                                                                   "Returns the absolute value of an array of numbers.", "Decumulate (Abs (Cumulate (\"Paid Loss\" )))"),
                                                                            new FunctionDefinition(FunctionCategory.Mathematical, "FitExponential",
                                                                                                   "FitExponential(Row or Column Array)",
                                                                                                   "Returns values along an Exponential curve (using least-squares regression).",
                                                                                                   "FitExponential(\"Average Loss - Average Loss Method\" )"),
                                                                            new FunctionDefinition(FunctionCategory.Mathematical, "FitInversePower",
                                                                                                   "FitInversePower(Row or Column Array)",
                                                                                                   "Returns values along an Inverse Power curve (using least-squares regression).",
                                                                                                   "FitInversePower(\"Average Loss - Average Loss Method\" )"),
                                                                            new FunctionDefinition(FunctionCategory.Mathematical, "FitLinear",
                                                                                                   "FitLinear(Row or Column Arrray)",
                                                                                                   "Returns values along a straight line (using least-squares regression).",
                                                                                                   "FitLinear(\"Average Loss - Average Loss Method\" )"),
                                                                            new FunctionDefinition(FunctionCategory.Mathematical, "FitWeibull",
                                                                                                   "FitWeibull(Row or Column Array)",
                                                        @"Returns values along a Weibull curve (using least-squares regression).",
"FitWeibull(\"Average Loss - Average Loss Method\" )"),
                                                                            new FunctionDefinition(FunctionCategory.Mathematical,
                                                                                                   "InterpolateExponential",
                                                                                                   "InterpolateExponential(Array of known y\"s, Array of known ages, Array of new ages)",
                                                                                                   "Returns interpolated development factors based on an Exponential fit.",
                                                                                                   "InterpolateExponential((1/CumulateSDF(\"Paid Loss Development (SDF)\")),(Diagonal1(Cumulate(System Development Ages))),(Diagonal1(Cumulate(System Development Ages+3))))"),
                                                                            new FunctionDefinition(FunctionCategory.Mathematical,
                                                                                                   "InterpolateInversePower",
                                                                                                   "InterpolateInversePower(Array of known y\"s, Array of known ages, Array of new ages)",
                                                                                                   "Returns interpolated development factors based on an Inverse Power fit.",
                                                                                                   "InterpolateInversePower((1/CumulateSDF(\"Paid Loss Development (SDF)\")),(Diagonal1(Cumulate(System Development Ages))),(Diagonal1(Cumulate(System Development Ages+3))))"),
                                                                            new FunctionDefinition(FunctionCategory.Mathematical, "InterpolateLinear",
                                                                                                   "InterpolateLinear(Array of known y's, Array of known ages, Array of new ages)",
                                                                                                   "Returns interpolated development factors based on a Linear fit.",
                                                                                                   "InterpolateLinear((1/CumulateSDF(\"Paid Loss Development (SDF)\")),(Diagonal1(Cumulate(System Development Ages))),(Diagonal1(Cumulate(System Development Ages+3))))"),
                                                                            new FunctionDefinition(FunctionCategory.Mathematical,
                                                                                                   "InterpolateWeibull",
                                                                                                   "InterpolateWeibull(Array of known y's, Array of known ages, Array of new ages)",
                                                                                                   "Returns interpolated development factors based on a Weibull fit.",
                                                                                                   "InterpolateWeibull((1/CumulateSDF(\"Paid Loss Development (SDF)\")),(Diagonal1(Cumulate(System Development Ages))),(Diagonal1(Cumulate(System Development Ages+3))))"),
                                                                            new FunctionDefinition(FunctionCategory.Mathematical, "Max", "Max(Array1, Array2)",
                                                                                                   "Returns the maximum of two values within comparable arrays.",
                                                                                                   "Max(Diagonal1(Cumulate(\"Incurred Loss\")),\"Ultimate Loss\")"),
                                                                            new FunctionDefinition(FunctionCategory.Mathematical, "Min", "Min(Array1, Array2)",
                                                                                                   "Returns the minimum of two values within comparable arrays.",
                                                                                                   "Min(Diagonal1(Cumulate(\"Incurred Loss\")),\"Ultimate Loss\")"),
                                                                            new FunctionDefinition(FunctionCategory.Mathematical, "Round",
                                                                                                   "Round(Array, Number of decimals)",
                                                                                                   "Rounds all values of an array to the specified number of decimal places.",
                                                                                                   "Round(\"Paid Loss\",2) or Round(\"Ultimate Loss\", 0-3)"),
                                                                            new FunctionDefinition(FunctionCategory.Mathematical, "Sqrt", "Sqrt(Array)",
                                                                                                   "Returns the positive square root of an array of numbers.", "Sqrt(Abs(\"Paid Loss\"))"),
                                                                            new FunctionDefinition(FunctionCategory.Mathematical, "Sum", "Sum(Row or Column Array)",
                                                                                                   "Returns the sum of any row or column array. ",
                                                                                                   "\"Ultimate Loss\"/Sum(\"Ultimate Loss\")"),
                                                                            new FunctionDefinition(FunctionCategory.Mathematical, "Trend", "Trend(Scalar Array)",
                                                                                                   "Returns a column of trend indices given a single trend rate.",
                                                                                                   "Trend(\"Trend Rate - Initial Expected Loss Ratio\")"),
                                                                            new FunctionDefinition(FunctionCategory.Mathematical, "WeightedAvg",
                                                                                                   "WeightedAvg(Column Array, Column of weights)",
                                                                                                   "Returns the weighted average of an array based on a column of weights.",
                                                                                                   "WeightedAvg ( \"Loss Ratio - BF Method\" , \"Weights - Cape Cod Using Ultimate Premiums and Paid Loss\" )"),
                                                                            new FunctionDefinition(FunctionCategory.Mathematical, "WeightedAvgWithDecay",
                                                                                                   "WeightedAvgwithDecay(Column Array, Column of weights, Decay Factor)",
                                                                                                   "Returns the weighted average of an array based on a column of weights and a \"decay ratio\".",
                                                                                                   "WeightedAvgWithDecay(\"TrendDevLossRatio\",\"OnLevelPrms\" * \"RatioCumPaidLosstoUltLoss\" * \"ExpPdWght\",\"DecayRatio\" )"),
                                                                            new FunctionDefinition(FunctionCategory.System, "GetSystemDevelopmentAges",
                                                                                                   "GetSystemDevelopmentAges()",
                                                                                                   "Returns the development ages (in months) corresponding to the file's data structure.",
                                                                                                   "Cumulate(GetSystemDevelopmentAges)"),
                                                                            new FunctionDefinition(FunctionCategory.System, "IfInterpolate",
                                                                                                   "IfInterpolate(Array if TRUE, Array if FALSE)",
                                                                                                   "Returns the first parameter of the function if TRUE and second parameter if FALSE.",
                                                                                                   "IfInterpolate(\"Interpolated Paid Loss Development\", \"Paid Loss Development (SDF)\")"),
                                                                            new FunctionDefinition(FunctionCategory.System, "ZeroOutBlanks", "ZeroOutBlanks(Array)",
                                                                                                   "Replaces any blank cells with zeros during the calculation.", "ZeroOutBlanks(\"Paid Loss\")"),
                                                                            new FunctionDefinition(FunctionCategory.System, "GetProportionEarned", "GetProportionEarned(Array of Ages)",
                                                                                                   "Returns the proportion of the exposure period earned based on the Exposure Period Type and given array of ages (assumes uniform exposures).",
                                                                                                   "GetProportionEarned(Diagonal1(Cumulate(\"System Development Ages\")))"),
                                                                            new FunctionDefinition(FunctionCategory.System, "GetPriorSDF",
                                                                                                   "GetPriorSDF(SDF row array)",
                                                                                                   "Returns an array that represents the historical selected factors from the prior Valuation Date.",
                                                                                                   "ConvertRowToCol(GetPriorSDF(\"Paid Loss Development (SDF)\"))"),
                                                                            new FunctionDefinition(FunctionCategory.System, "GetPriorSDFX",
                                                                                                   "GetPriorSDFX(SDF row array, Scalar)",
                                                                                                   "Returns an array that represents the historical selected factors based on the number of months prior to the current valuation date as specified in the scalar.\nScalar array can be input directly in the formula, or linked to a UDO scalar object.",
                                                                                                   "ConvertRowToCol(GetPriorSDFX(\"Paid Loss Development (SDF)\", 3)) or ConvertRowToCol(GetPriorSDFX(\"Paid Loss Development (SDF)\", UDOScalar))"),
                                                                            new FunctionDefinition(FunctionCategory.System, "GetWeights", "GetWeights(FDA or Ultimate array, Input or Method name)",
                                                                                                   "Returns a columnar array that represents the weights associated with an input or method selected within a formula-driven assumption data array\nor a system “Comparison of Ultimate” report.",
                                                                                                   "GetWeights(\"Ultimate Loss\", \"Paid Loss Development(ULT)\")  or  GetWeights(\"Loss Rate - BF Method\", \"Prior Ultimate Loss Rate\")")
                                                                        };

        /// <summary>
        /// Held in its own field so that the same instance can be placed second in
        /// functionCategories.
        /// </summary>
        private static FunctionCategoryDefinition allFunctions = new FunctionCategoryDefinition(FunctionCategory.All, "All");
        /// <summary>
        /// A static collection shared by every instance and exposed through FunctionCategories. Its
        /// order is the display order, with Most Commonly Used first, which matches the
        /// constructor's initial SelectedCategory.
        /// </summary>
        private static ObservableCollection<FunctionCategoryDefinition> functionCategories = new ObservableCollection<FunctionCategoryDefinition>
                                                                                             {
                                                                                                   new FunctionCategoryDefinition(FunctionCategory.MostCommon, "Most Commonly Used"),
                                                                                                   allFunctions,
                                                                                                   new FunctionCategoryDefinition(FunctionCategory.Actuarial, "Actuarial"),
                                                                                                   new FunctionCategoryDefinition(FunctionCategory.Array, "Array"),
                                                                                                   new FunctionCategoryDefinition(FunctionCategory.CashFlow, "Cash Flow"),
                                                                                                   new FunctionCategoryDefinition(FunctionCategory.Mathematical, "Mathematical"),
                                                                                                   new FunctionCategoryDefinition(FunctionCategory.System, "System")
                                                                                             };

        /// <summary>
        /// Both sets compare with ReserveProReservedWordsComparer. For operators this changes
        /// nothing, because no operator begins with a numbered function prefix. IsReserved consults
        /// both sets together.
        /// </summary>
        private static readonly HashSet<string> operators;
        private static readonly HashSet<string> functions;

        /// <summary>
        /// A static constructor body runs after every static field initializer, including
        /// _operators, which is declared near the end of the class. That ordering lets both sets be
        /// built here from fields that are declared later in the text.
        /// </summary>
        static FormulaBuilderVM()
        {
            var comparer = new ReserveProReservedWordsComparer();
            functions = new HashSet<string>(FunctionDefs.Select(fd => fd.Name), comparer);
            operators = new HashSet<string>(_operators, comparer);
        }

        /// <summary>
        /// NameWidth never drops below this width.
        /// </summary>
        private const double _MIN_NAME_WIDTH = 300.0;
        private double _nameWidth = _MIN_NAME_WIDTH;

        public double NameWidth
        {
            get { return _nameWidth; }
            // Values at or below the minimum are raised to it: 250 becomes 300, while 450 is kept.
            // A change notification fires even when the stored value does not change.
            set
            {
                if (value > _MIN_NAME_WIDTH)
                {
                    _nameWidth = value;
                }
                else
                {
                    _nameWidth = _MIN_NAME_WIDTH;
                }

                FirePropertyChanged("NameWidth");
            }
        }

        /// <summary>
        /// Function names sorted alphabetically, built once per instance from the static catalog.
        /// </summary>
        public ReadOnlyCollection<string> Functions { get; private set; }
        /// <summary>
        /// Wraps the static operator array in its declared order.
        /// </summary>
        public ReadOnlyCollection<string> Operators { get; private set; }
        /// <summary>
        /// The token list from the last successful check or from SetFormula. VerifyExpression sets
        /// it to null for blank text. A check that fails before the assignment leaves the previous
        /// list in place.
        /// </summary>
        public IList<FormulaToken> Formula { get; private set; }

        public FormulaBuilderVM(IFormulaNamespace formulaNamespace, IFormulaValidator validator)
        {
            // Both dependencies are stored first because Expression, assigned below, already runs
            // VerifyExpression and may use the validator.
            this.validator = validator;
            this.formulaNamespace = formulaNamespace;
            Functions = new ReadOnlyCollection<string>(FunctionDefs.Select(fd => fd.Name).OrderBy(f => f).Select(f => f).ToList());
            Operators = new ReadOnlyCollection<string>(_operators);
            // The command can run only while IsValid is false. OnPropertyChanged raises
            // CanExecuteChanged when IsValid changes, so the button's enabled state follows the
            // validity.
            showErrors = new DelegateCommand(() => MessageBox.Show(Hint, "Error in formula"), () => !IsValid);
            Error = string.Empty;
            // Assigning through the setter runs VerifyExpression on empty text before the array
            // views exist. At this point AllowEmpty still has its default value and
            // CurrentColumnDefinitions is null, so the column checks are skipped.
            Expression = string.Empty;
            // Assigning the category through its property fills FunctionDefinitionsByCategory with
            // the matching catalog entries.
            SelectedCategory = FunctionCategory.MostCommon;

            _selectedArrayCategory = DataObjectCategory.Loss;

            // The group view wraps the static topLevel list. Its filter hides the Columns group
            // while CurrentColumnId is negative.
            SourceArrayCategories = CollectionViewSource.GetDefaultView(topLevel);
            SourceArrayCategories.Filter = ArrayCategoryFilter;

            // LoadDataSources also rebuilds _duplicateNames. It must run before any formula text
            // is resolved, because LookupArtifact and GetUniqueName read that set.
            _dataSources = LoadDataSources(formulaNamespace);
            SourceArrays = CollectionViewSource.GetDefaultView(_dataSources);
            // The array list is ordered by display id and is filtered by SelectedArrayCategory and
            // by the current column's position.
            SourceArrays.SortDescriptions.Add(new SortDescription("ShortID", ListSortDirection.Ascending));
            SourceArrays.Filter = ArrayFilter;

            // This is set last because the setter calls SourceArrays.Refresh, which needs the view
            // created above. The value -1 differs from the field's default of 0, so the refresh
            // does happen. A negative id hides the Columns group.
            CurrentColumnId = -1;
        }

        // The groups are the categories LoadDataSources tags its items with (FormulaNamespace's).
        private static List<TopLevelDescriptor> topLevel = new List<TopLevelDescriptor>
                                                           {
                                                               new TopLevelDescriptor(DataObjectCategory.Loss, "Inputs", false),
                                                               new TopLevelDescriptor(DataObjectCategory.Premium, "Assumptions", false),
                                                               new TopLevelDescriptor(DataObjectCategory.Ultimate, "Results", false),
                                                               new TopLevelDescriptor(DataObjectCategory.Claim, "Selected Development Factors", false),
                                                               new TopLevelDescriptor(DataObjectCategory.IClaim, "Interpolated Development Factors", false),
                                                               new TopLevelDescriptor(DataObjectCategory.ULAE, "Calculated Ultimates", false),
                                                               new TopLevelDescriptor(DataObjectCategory.ReportColumn, "Columns", true)
                                                           };

        /// <summary>
        /// The same collection instance stays in place for the life of the object, so the
        /// SourceArrays view remains attached to it. UpdateNamespace replaces the contents rather
        /// than the collection.
        /// </summary>
        private ObservableCollection<ListItemVM> _dataSources;

        public void UpdateNamespace()
        {
            // Each Add raises a collection change on the bound view. The call to LoadDataSources
            // inside the loop header recomputes _duplicateNames before the first item is added.
            _dataSources.Clear();
            foreach (var item in LoadDataSources(formulaNamespace))
            {
                _dataSources.Add(item);
            }
        }

        private HashSet<string> FindDuplicateNames(ObservableCollection<ListItemVM> dataSources)
        {
            // Groups all items by exact Name, across every category, and keeps the names that
            // occur more than once. For example, "Paid Loss" loaded under two categories lands in
            // the set, while a name loaded once does not.
            return new HashSet<string>(
                dataSources.ToLookup(i => i.Name).Where(g => g.Count() > 1).Select(g => g.Key));
        }

        /// <summary>
        /// Holds null outside an edit. A non-null value marks an edit in progress and holds the
        /// text to restore.
        /// </summary>
        private string _savedExpression;
        private bool _savedDirtyState;

        public void BeginEdit()
        {
            // A second BeginEdit before EndEdit or CancelEdit throws, so nested edits are not
            // possible.
            if (_savedExpression != null)
            {
                throw new InvalidOperationException("FormulaBuilderVM.BeginEdit() called twice");
            }

            _savedExpression = Expression;
            _savedDirtyState = IsDirty;
            // Clearing the flag lets IsDirty report only the changes made during this edit. The
            // prior state is returned only by CancelEdit.
            IsDirty = false;
        }

        public void EndEdit()
        {
            // Keeps the current expression and dirty flag. It performs no check, so calling it
            // outside an edit simply leaves the state idle.
            _savedExpression = null;
        }

        public void CancelEdit()
        {
            if (_savedExpression == null)
            {
                throw new InvalidOperationException("FormulaBuilderVM.CancelEdit() called without BeginEdit()");
            }

            // Restoring through the setter revalidates the saved text. A changed value sets
            // IsDirty to true, which the next line then overwrites with the saved state.
            Expression = _savedExpression;
            IsDirty = _savedDirtyState;
            _savedExpression = null;
        }

        private bool ColumnFormulaReferencesSelf(int id)
        {
            // Compares ids directly. Callers pass either catalog item ids or the current column id
            // itself.
            if (id == _currentColumnId)
            {
                return true;
            }

            return false;
        }

        private int GetColumnPosition(int id)
        {
            // Returns the zero-based index of the column in CurrentColumnDefinitions. It returns
            // -1 when there are no definitions or when the id is not listed.
            if (CurrentColumnDefinitions == null)
            {
                return -1;
            }

            var position = -1;
            foreach (var col in CurrentColumnDefinitions)
            {
                ++position;

                if (col.Id == id)
                {
                    return position;
                }
            }

            return -1;
        }

        private bool ColumnFormulaReferencesColumnToTheRight(int id)
        {
            var currentPosition = GetColumnPosition(CurrentColumnId);
            var otherPosition = GetColumnPosition(id);
            // For example, with columns A, B and C and B current (position 1), C at position 2
            // counts as to the right, and A at position 0 does not. If the current column is not
            // listed (-1), every listed column counts. Ids that are not listed get -1 and never
            // count.
            if (otherPosition > currentPosition)
            {
                return true;
            }

            return false;
        }

        private bool ArrayFilter(object obj)
        {
            // Items that are not FormulaListItem, which includes any other ListItemVM, are never
            // shown.
            var item = obj as FormulaListItem;
            if (item == null)
            {
                return false;
            }

            // Template items are shown only while the Ultimate category, labelled Results, is
            // selected. Every other item is shown only under its own category.
            if (item.Category == DataObjectCategory.Template)
            {
                if (SelectedArrayCategory != DataObjectCategory.Ultimate)
                {
                    return false;
                }
            }
            else
            {
                if (item.Category != SelectedArrayCategory)
                {
                    return false;
                }
            }

            // A development-factor item is shown unless it is the one tied to the current column.
            // That is decided by finding a report column with the item's name whose id matches the
            // current column's, then comparing that column's short and long names with the item's
            // table definition. A missing table definition also hides the item.
            if (item.Category == DataObjectCategory.Claim)
            {
                //  Exclude references to the SDF selected for this column
                var existing = XEngine.FindExisting(item.Name, DataObjectType.ReportColumn);
                if (existing == null || existing.Id != CurrentColumnId % 1000)
                {
                    return true;
                }
                var tableDef = XEngine.GetTableDefinition(item.Id);
                if (tableDef == null)
                {
                    return false;
                }
                if (tableDef.ShortName == existing.ShortName && tableDef.Name == existing.LongName)
                {
                    return false;
                }
            }
            else
            {
                // Every other category follows the same self and position rules that
                // LookupArtifact applies to typed names, so the picker never offers a reference
                // that the check would reject.
                if (ColumnFormulaReferencesSelf(item.Id))
                {
                    return false;
                }
                if (ColumnFormulaReferencesColumnToTheRight(item.Id))
                {
                    return false;
                }
            }

            return true;
        }

        private int _currentColumnId;
        public int CurrentColumnId
        {
            get
            {
                return _currentColumnId;
            }

            set
            {
                // Refreshes only on a real change. A refresh re-runs ArrayFilter, whose self and
                // right-of-current rules depend on this id.
                if (_currentColumnId == value)
                {
                    return;
                }

                _currentColumnId = value;
                SourceArrays.Refresh();
            }
        }

        /// <summary>
        /// Null means there is no column context. In that case GetColumnPosition returns -1, and
        /// VerifyExpression skips the Payout and GetPriorSDF column checks.
        /// </summary>
        public ColumnDefinitionCollectionVM CurrentColumnDefinitions { get; set; }

        public ICollectionView SourceArrays { get; private set; }

        private DataObjectCategory _selectedArrayCategory;

        public DataObjectCategory SelectedArrayCategory
        {
            get
            {
                return _selectedArrayCategory;
            }

            set
            {
                // A real change refreshes SourceArrays so that ArrayFilter shows only the newly
                // selected category.
                if (_selectedArrayCategory == value)
                {
                    return;
                }

                _selectedArrayCategory = value;
                SourceArrays.Refresh();
            }
        }

        private ObservableCollection<ListItemVM> LoadDataSources(IFormulaNamespace ns)
        {
            // Walks every value of the DataObjectCategory enum, asks the namespace for that
            // category's objects, and wraps each one with that category's suffix. The result holds
            // one FormulaListItem per loaded object, in enum order.
            var items = new ObservableCollection<ListItemVM>(
                Enum.GetValues(typeof(DataObjectCategory))
                .Cast<DataObjectCategory>()
                .SelectMany(dc =>
                            ns.LoadDataObjects(dc)
                            .Select(obj => new FormulaListItem(obj, dc, ns.GetSuffix(dc)))));
            // A side effect that both the constructor and UpdateNamespace rely on to keep
            // duplicate detection in step with the loaded items.
            _duplicateNames = FindDuplicateNames(items);
            return items;
        }

        private bool ArrayCategoryFilter(object obj)
        {
            var descriptor = obj as TopLevelDescriptor;
            if (descriptor == null)
            {
                return false;
            }

            // The Columns group is offered only when a current column is set (id zero or above).
            // Every other descriptor is always shown.
            if (descriptor.Category == DataObjectCategory.ReportColumn && CurrentColumnId < 0)
            {
                return false;
            }

            return true;
        }

        public ICollectionView SourceArrayCategories { get; private set; }

        public string this[string columnName]
        {
            get
            {
                // Only Expression carries an error, and that error is the current Hint. Every
                // other property reports the empty string.
                if ("Expression".Equals(columnName))
                {
                    return Hint;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Only the constructor assigns this, to the empty string. Per-property errors come from
        /// the indexer.
        /// </summary>
        public string Error { get; private set; }

        public void Validate(bool hasFormula)
        {
            // With a formula, the full check runs on the current text. Without one, the hint is
            // cleared, which through the Hint setter also makes IsValid true, and no parsing is
            // done.
            if (hasFormula)
            {
                VerifyExpression(Expression);
            }
            else
            {
                Hint = "";
            }
        }

        public Tuple<string, int> GetStringId(object item)
        {
            // Builds the text inserted for an item picked from either list: a function definition
            // is tried first, then an array item. Anything else yields null.
            return TryGetFunctionDef(item) ?? TryGetSourceArray(item);
        }

        private Tuple<string, int> TryGetSourceArray(object item)
        {
            var formulaListItem = item as FormulaListItem;
            if (formulaListItem == null)
            {
                return null;
            }
            // Duplicate names are inserted in qualified form, for example "Paid Loss (suffix)", so
            // that LookupArtifact can later resolve them through FormulaNamespace.ParseName
            // instead of reporting them as ambiguous.
            string name = _duplicateNames.Contains(formulaListItem.Name)
                          ? formulaListItem.QualifiedName
                          : formulaListItem.Name;
            return new Tuple<string, int>("\"" + name + "\"", 0);
        }

        private Tuple<string, int> TryGetFunctionDef(object item)
        {
            var fd = item as FunctionDefinition;
            if (fd == null)
            {
                return null;
            }
            // A function is inserted as its name followed by "(  )", paired with 2. Arrays are
            // paired with 0.
            return new Tuple<string, int>(fd.Name + "(  )", 2);
        }

        /// <summary>
        /// Explicit INotifyPropertyChanged subscribers are routed to the base class's
        /// PropertyChanged event, so FirePropertyChanged reaches them.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add
            {
                base.PropertyChanged += value;
            }

            remove
            {
                base.PropertyChanged -= value;
            }
        }

        /// <summary>
        ///  ReserveProReservedWordsComparer can compare for equality strings that might need special handling.
        ///  All system functions that take an integer as part of their name (e.g. Diagonal1) fall into this category.
        /// </summary>
        private class ReserveProReservedWordsComparer : IEqualityComparer<string>
        {
            /// <summary>
            /// Maps numbered function names onto their catalog name before comparison. "Diagonal3"
            /// becomes "Diagonal" and "DiagonalAsRow12" becomes "DiagonalAsRow". "Diagonally" and
            /// "Column100" pass through unchanged, and so does null or whitespace. All other
            /// strings are compared as they are.
            /// </summary>
            private static string ConvertSpecial(string s)
            {
                if (string.IsNullOrWhiteSpace(s))
                {
                    return s;
                }
                // DiagonalAsRow must be tested before Diagonal. "DiagonalAsRow1" also starts with
                // "Diagonal", and under that test its remainder "AsRow1" would not parse as a
                // number, so the string would be left unchanged and would not match its catalog
                // entry.
                if (s.StartsWith(DiagonalAsRow))
                {
                    if (!ExactOrEndsWithNumber(s, DiagonalAsRow))
                    {
                        return s;
                    }
                    s = DiagonalAsRow;
                }
                else if (s.StartsWith(Diagonal))
                {
                    if (!ExactOrEndsWithNumber(s, Diagonal))
                    {
                        return s;
                    }
                    s = Diagonal;
                }
                else if (s.StartsWith(Column))
                {
                    if (!ExactOrEndsWithNumber(s, Column))
                    {
                        return s;
                    }
                    s = Column;
                }
                return s;
            }

            /// <summary>
            ///  Returns TRUE if s is exactly 'start' or 'start' followed by an integer between 0 and 99.
            ///  Assumes s.StartsWith(start) is true.
            /// </summary>
            /// <param name="s">String to check</param>
            /// <param name="start">String to search against</param>
            /// <returns>TRUE if string matches.</returns>
            private static bool ExactOrEndsWithNumber(string s, string start)
            {
                if (s.Length == start.Length)
                {
                    return true;
                }

                int n;
                // The remainder after the prefix must parse as an int from 1 to 99. "Column1" and
                // "Column99" pass, while "Column0", "Column100" and "ColumnX" do not.
                return int.TryParse(s.Substring(start.Length), out n) && n > 0 && n < 100;
            }

            public bool Equals(string x, string y)
            {
                // Compares the converted forms with ordinal, case-sensitive equality, so
                // "diagonal1" does not match "Diagonal".
                return string.Equals(ConvertSpecial(x), ConvertSpecial(y));
            }

            public int GetHashCode(string obj)
            {
                // The hash is taken from the same converted form that Equals uses. This keeps
                // every numbered variant in the same bucket as its base name, so HashSet lookups
                // agree with Equals.
                var s = ConvertSpecial(obj);
                return s != null ? s.GetHashCode() : 0;
            }
        }

        /// <summary>
        /// Takes a snapshot of one catalog object at construction, together with its category and
        /// qualified name. Later changes to the catalog show only after UpdateNamespace reloads the
        /// items.
        /// </summary>
        public class FormulaListItem : ListItemVM
        {
            public int Id { get; private set; }

            private int _shortId;
            public override int ShortID
            {
                get
                {
                    return _shortId;
                }
            }

            private string _name;
            public override string Name
            {
                get
                {
                    return _name;
                }

                set
                {
                }
            }

            private string _tableType1;
            public override string TableType1
            {
                get
                {
                    return _tableType1;
                }
            }

            private string _tableType2;
            public override string TableType2
            {
                get
                {
                    return _tableType2;
                }
            }

            private DataObjectType _dataObjectType;
            public override DataObjectType DataObjectType
            {
                get
                {
                    return _dataObjectType;
                }
            }

            private DataObjectStatus _dataObjectStatus;
            public override DataObjectStatus DataObjectStatus
            {
                get
                {
                    return _dataObjectStatus;
                }
            }

            public Prirebex.Model.Interface.DataObjectCategory Category{ get; private set; }
            public string QualifiedName { get; private set; }

            public FormulaListItem(Tuple<CatalogItem, DataObjectStatus> tuple, Prirebex.Model.Interface.DataObjectCategory dc, string suffix)
            {
                var obj = tuple.Item1;

                Id = obj.Id;
                _shortId = obj.DisplayId;
                _name = obj.Name;
                // Asks XEngine whether the object is user defined and records the result as "User"
                // or "System".
                _tableType1 = XEngine.IsUserDefined(obj.Id) ? "User" : "System";
                _tableType2 = obj.StringObjectType;
                _dataObjectType = obj.DataObjectType;
                _dataObjectStatus = tuple.Item2;

                this.Category = dc;
                // The name followed by the category suffix in parentheses, for example "Paid Loss
                // (X)" for suffix "X". It uses the same format as GetUniqueName.
                QualifiedName = string.Format("{0} ({1})", _name, suffix);
            }
        }

        /// <summary>
        /// Top-level group nodes in the formula's arrays picker
        /// Inputs, Results, etc.
        /// </summary>
        public class TopLevelDescriptor
        {
            /// <summary>
            /// Among the shared topLevel entries, only Columns sets this to true.
            /// </summary>
            public bool HideIfEmpty { get; set; }
            public string Label { get; private set; }
            public DataObjectCategory Category { get; private set; }

            public TopLevelDescriptor(DataObjectCategory category, string label, bool hideIfEmpty)
            {
                HideIfEmpty = hideIfEmpty;
                Label = label;
                Category = category;
            }
        }

        /// <summary>
        /// The default is true. Only the private key can write the value, so outside code changes
        /// validity through the IsValid setter or by setting a new expression.
        /// </summary>
        private static readonly DependencyPropertyKey IsValidProperty =
            DependencyProperty.RegisterReadOnly("IsValid", typeof(bool), typeof(FormulaBuilderVM), new PropertyMetadata(true));

        private string _expression;
        public string Expression
        {
            get
            {
                return _expression;
            }

            set
            {
                // The check runs before the equality test. Assigning the same text again still
                // refreshes Hint, IsValid and Formula, but it neither marks the model dirty nor
                // raises a change for Expression.
                VerifyExpression(value);
                if (value == _expression)
                {
                    return;
                }
                _expression = value;
                IsDirty = true;
                FirePropertyChanged("Expression");
            }
        }

        public ObservableCollection<FunctionCategoryDefinition> FunctionCategories
        {
            get
            {
                return functionCategories;
            }
        }

        public static readonly DependencyProperty FunctionDefinitionsByCategoryProperty =
            DependencyProperty.Register("FunctionDefinitionsByCategory", typeof(ObservableCollection<FunctionDefinition>), typeof(FormulaBuilderVM), new UIPropertyMetadata(null));

        private FunctionCategory _selectedCategory;
        public FunctionCategory SelectedCategory
        {
            get
            {
                return _selectedCategory;
            }

            set
            {
                if (_selectedCategory == value)
                {
                    return;
                }
                _selectedCategory = value;

                // Keeps each entry that shares at least one flag bit with the selection. For
                // example, selecting Array picks Cumulate, which is tagged MostCommon and Array.
                // The result is a new collection, which replaces the dependency property's value.
                var functions = FunctionDefs.Where(fd => (fd.Category & _selectedCategory) != FunctionCategory.None).ToList();
                FunctionDefinitionsByCategory = new ObservableCollection<FunctionDefinition>(functions);
            }
        }

        public ObservableCollection<FunctionDefinition> FunctionDefinitionsByCategory
        {
            get
            {
                return (ObservableCollection<FunctionDefinition>)GetValue(FunctionDefinitionsByCategoryProperty);
            }

            set
            {
                SetValue(FunctionDefinitionsByCategoryProperty, value);
            }
        }

        public bool IsValid
        {
            get
            {
                return (bool)GetValue(IsValidProperty.DependencyProperty);
            }

            set
            {
                // Writes through the read-only key, which raises OnPropertyChanged and so
                // refreshes the ShowErrors command.
                SetValue(IsValidProperty, value);
            }
        }

        public static readonly DependencyProperty AllowEmptyProperty =
            DependencyProperty.Register("AllowEmpty", typeof(bool), typeof(FormulaBuilderVM), new PropertyMetadata(false));

        public bool AllowEmpty
        {
            get
            {
                // Decides whether blank text counts as valid. OnPropertyChanged applies a change
                // at once while the expression is blank.
                return (bool)GetValue(AllowEmptyProperty);
            }

            set
            {
                SetValue(AllowEmptyProperty, value);
            }
        }

        private bool _excludeEmpty;
        public bool ExcludeEmpty
        {
            get
            {
                return _excludeEmpty;
            }

            set
            {
                _excludeEmpty = value;
            }
        }

        /// <summary>
        /// Shows Hint in a message box. It is enabled only while the formula is invalid.
        /// </summary>
        private readonly DelegateCommand showErrors;

        public ICommand ShowErrors
        {
            get
            {
                return showErrors;
            }
        }

        private string _hint;
        public string Hint
        {
            get
            {
                return _hint;
            }

            set
            {
                if (_hint == value)
                {
                    return;
                }
                // The change notification is raised for Expression, not for Hint, so bindings
                // re-read the IDataErrorInfo indexer, which returns this hint for Expression.
                // Validity is derived here: any non-whitespace hint makes IsValid false.
                _hint = value;
                FirePropertyChanged("Expression");
                IsValid = string.IsNullOrWhiteSpace(_hint);
            }
        }

        /// <summary>
        /// Check for a Payout or Payout2 formula
        /// </summary>
        public bool HasInvalidPayoutFunction(IList<FormulaToken> formula)
        {
            if (formula == null)
                return false;

            // The first Payout or Payout2 token rejects the whole list with a generic hint,
            // whatever its arguments. A null list is accepted.
            foreach (var token in formula)
            {
                if (token.User == "Payout2")
                {
                    SetHint("Formula not valid");
                    return true;
                }
                if (token.User == "Payout")
                {
                    SetHint("Formula not valid");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Check for a Payout2 formula and greater than one column in report or method columns
        /// </summary>
        public bool HasInvalidPayoutFunction(ColumnDefinitionVM col)
        {
            // The rule applies only when the report or method has more than one column. The list
            // being checked is this instance's Formula if it is set, otherwise the column's stored
            // formula.
            if (CurrentColumnDefinitions == null || CurrentColumnDefinitions.Count <= 1)
                return false;

            var formula = this.Formula ?? col.Formula;
            if (formula == null)
                return false;

            var project = ObjectManager.Instance.ProjectModel;
            if (project == null)
                return false;

            foreach (var token in formula)
            {
                if (token.User == "Payout2")
                {
                    // The shape is computed for the whole formula, not just the Payout call. The
                    // first Payout or Payout2 token decides the result: a column shape passes and
                    // any other shape fails with the one-column hint.
                    var shape = project.CurrentLOB.Project.GetRPProject().GetFormulaShape(formula);
                    if (shape == ValueShape.Column)
                    {
                        return false;
                    }

                    SetHint("Can only have 1 column in report or method if using Payout2 in a formula that returns a matrix.");
                    return true;
                }
                if (token.User == "Payout")
                {
                    var shape = project.CurrentLOB.Project.GetRPProject().GetFormulaShape(formula);
                    if (shape == ValueShape.Column)
                    {
                        return false;
                    }

                    SetHint("Can only have 1 column in report or method if using Payout in a formula that returns a matrix.");
                    return true;
                }
            }
            return false;
        }

        public bool HasInvalidGetPriorSdfFunction(IList<FormulaToken> formula)
        {
            if (formula == null)
            {
                return false;
            }

            int cnt = 0;
            // cnt tracks the index of the current token, so the tokens after a GetPriorSDF or
            // GetPriorSDFX call can be read by position.
            foreach (var token in formula)
            {
                if (token.User == "GetPriorSDF" || token.User == "GetPriorSDFX")
                {
                    // The call must be followed directly by "(" and then by a token with a RefId
                    // that XEngine recognizes as a selected or interpolated development factor.
                    // For example, GetPriorSDF ( "Paid Loss Development (SDF)" ) passes.
                    // GetPriorSDF ( Shift ( ... ) ) fails because Shift carries no RefId.
                    var pos = cnt + 1;
                    if (formula.Count <= pos)
                    {
                        SetHint("Formula not valid");
                        return true;
                    }

                    if (!formula[pos].User.Equals("("))
                    {
                        SetHint("Formula not valid");
                        return true;
                    }

                    var nextPos = pos + 1;
                    if (formula.Count <= nextPos)
                    {
                        SetHint("Formula not valid");
                        return true;
                    }

                    var element = formula[nextPos];
                    if (!element.RefId.HasValue)
                    {
                        SetHint("Formula not valid");
                        return true;
                    }

                    if (!XEngine.IsSelectedOrInterpolatedSdf(element.RefId.Value))
                    {
                        SetHint("Formula not valid");
                        return true;
                    }

                    var nextPosTwo = nextPos + 1;
                    if (formula.Count <= nextPosTwo)
                    {
                        SetHint("Formula not valid");
                        return true;
                    }

                    var elem = formula[nextPosTwo];
                    // After the array, GetPriorSDF must close with ")", while GetPriorSDFX must
                    // continue with "," before its scalar. The scalar itself is not checked.
                    if (token.User == "GetPriorSDF" && !elem.User.Equals(")"))
                    {
                        SetHint("Formula not valid");
                        return true;

                    }

                    if (token.User == "GetPriorSDFX" && !elem.User.Equals(","))
                    {
                        SetHint("Formula not valid");
                        return true;
                    }
                }

                ++cnt;
            }
            return false;
        }

        public bool HasInvalidGetPriorSdfFunction(ColumnDefinitionVM col)
        {
            // Unlike the Payout rule, a single column is enough to apply this check. The list used
            // is chosen in the same way: Formula first, then the column's formula.
            if (CurrentColumnDefinitions == null || CurrentColumnDefinitions.Count == 0)
            {
                return false;
            }

            var formula = this.Formula ?? col.Formula;
            if (formula == null)
            {
                return false;
            }

            return HasInvalidGetPriorSdfFunction(formula);
        }

        public void SetFormula(IList<FormulaToken> formula)
        {
            // Resets validity and clears the hint, so a stored formula is shown as valid without
            // being parsed or resolved again.
            IsValid = true;
            SetHint(String.Empty);
            var previousToken_IsFunction = false;
            var builder = new System.Text.StringBuilder();
            if (formula != null)
            {
                foreach (var token in formula)
                {
                    if (token == null)
                    {
                        continue;
                    }
                    if (token.RefId != null)
                    {
                        // A referenced array that follows a function token is wrapped in
                        // parentheses as well as quotes. Tokens [Cumulate, ref "Paid Loss"] give
                        // `Cumulate ` and then `("Paid Loss") `. Without a function before it, the
                        // reference renders as just "Paid Loss".
                        builder.Append(previousToken_IsFunction ? "(\"" : "\"")
                            .Append(GetUniqueName(token))
                            .Append(previousToken_IsFunction ? "\")" : "\"");
                    }
                    else
                    {
                        builder.Append(token.User);
                    }
                    // Uses the comparer-backed function set, so numbered names such as Diagonal1
                    // also cause the next reference to be wrapped in parentheses.
                    previousToken_IsFunction = IsFunction(token);
                    builder.Append(' ');
                }
            }
            // Each token is followed by a space. Only the final trailing space is trimmed, giving
            // `Cumulate ("Paid Loss")` in the example above.
            if (builder.Length > 0 && builder[builder.Length - 1] == ' ')
            {
                builder.Length--;
            }
            // Writes the field directly, bypassing the Expression setter, so no check runs.
            // IsDirty is then cleared, because the text now matches the stored formula.
            _expression = builder.ToString();
            FirePropertyChanged("Expression");
            IsDirty = false;
            Formula = formula;
        }

        public static bool IsFunction(FormulaToken token)
        {
            // Matching is ordinal but ignores the numeric suffix on Diagonal, DiagonalAsRow and
            // Column. "Diagonal3" counts as a function, while "diagonal3" does not.
            return functions.Contains(token.User);
        }

        private HashSet<String> _duplicateNames;

        private string GetUniqueName(FormulaToken token)
        {
            // The namespace may return an updated token, for example one carrying an object's
            // current name. Only names that appear in _duplicateNames are qualified with their
            // category suffix, so that the text resolves again without ambiguity.
            token = formulaNamespace.UpdateName(token);
            if (!_duplicateNames.Contains(token.User))
            {
                return token.User;
            }
            return String.Format("{0} ({1})", token.User, formulaNamespace.GetSuffix(token.Category));
        }

        /// <summary>
        /// Also listed in the operator picker through Operators. "(" , ")" and "," are included so
        /// that IsReserved accepts them.
        /// </summary>
        private static readonly string[] _operators = new[] { "+", "-", "*", "/", "^", "±%", "(", ")", "," };

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // When AllowEmpty changes while the expression is blank, its new value becomes the
            // validity at once, without running a check.
            if (e.Property == AllowEmptyProperty)
            {
                if (string.IsNullOrWhiteSpace(Expression))
                {
                    SetValue(IsValidProperty, e.NewValue);
                }
            }
            else if (e.Property == IsValidProperty.DependencyProperty)
            {
                if (e.NewValue != e.OldValue)
                {
                    // Keeps the ShowErrors button in step with validity.
                    showErrors.RaiseCanExecuteChanged();
                }
            }
            // Every dependency property change, including IsValid, FunctionDefinitionsByCategory
            // and AllowEmpty, is forwarded under its own name to ordinary property-change
            // subscribers.
            FirePropertyChanged(e.Property.Name);
        }

        public void CheckIfIsValid()
        {
            // Re-runs the full check on the current text. This picks up changes to arrays, columns
            // or AllowEmpty made since the text was set.
            VerifyExpression(Expression);
        }

        /// <summary>
        /// Set IsValid property, true if the formula is valid; for a blank formula, the value of AllowEmpty.
        /// </summary>
        /// <param name="expression">test string</param>
        private void VerifyExpression(string expression)
        {
            // Starts from an empty hint and invalid state. Each later step either adds a hint or
            // leaves the hint empty, and the empty-hint test near the end makes the state valid.
            SetHint(String.Empty);
            SetValue(IsValidProperty, false);

            if (string.IsNullOrWhiteSpace(expression))
            {
                SetValue(IsValidProperty, AllowEmpty);
                // Formula is cleared for blank text whether or not blank text is allowed.
                Formula = null;
                if (AllowEmpty)
                {
                    return;
                }
            }

            // A blank expression that AllowEmpty permits returns above with its validity; a
            // forbidden one goes on to the parser, whose error becomes the hint.
            var lexer = new ReserveProLexer(new ANTLRStringStream(expression));
            var tokens = new CommonTokenStream(lexer);
            var parser = new ReserveProParser(tokens);
            try
            {
                var writer = new System.IO.StringWriter();
                // Gives the parser a writer to use as its trace destination. The writer's contents
                // become the hint when syntax errors are counted.
                parser.TraceDestination = writer;
                parser.formula();
                if (parser.NumberOfSyntaxErrors > 0)
                {
                    writer.Flush();
                    SetHint(writer.GetStringBuilder().ToString());
                }
                else
                {
                    // The text is resolved only after a clean parse. BuildFormula reports unknown
                    // identifiers and array names through SetHint, and the validator is consulted
                    // only if none were found.
                    var formula = BuildFormula(expression);
                    if (string.IsNullOrWhiteSpace(Hint))
                    {
                        if (validator == null)
                        {
                            Formula = formula;
                        }
                        else if (validator.IsFormulaValid(formula))
                        {
                            Formula = formula;
                        }
                        else if (string.IsNullOrWhiteSpace(Hint))
                        {
                            // The generic message is used only if the validator rejected the list
                            // without leaving a hint of its own.
                            SetHint("Formula not valid");
                        }
                    }
                }

                // The column rules run only after everything else passed. They use the current
                // column and may set a hint, which then makes the result invalid.
                if (Hint == string.Empty && CurrentColumnDefinitions != null)
                {
                    var col = CurrentColumnDefinitions.FirstOrDefault(c => c.Id == CurrentColumnId);
                    if (col != null)
                    {
                        HasInvalidPayoutFunction(col);
                        HasInvalidGetPriorSdfFunction(col);
                    }
                }

                if (Hint == string.Empty)
                {
                    SetValue(IsValidProperty, true);
                }
                else
                {
                    SetValue(IsValidProperty, false);
                }

                if (CurrentColumnDefinitions != null)
                {
                    // The final validity is copied to the current column's definition, so the
                    // column list can show which column holds a bad formula.
                    var col = CurrentColumnDefinitions.FirstOrDefault(c => c.Id == CurrentColumnId);
                    if (col != null)
                    {
                        col.IsValid = IsValid;
                        SetValue(IsValidProperty, IsValid);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception from lexing, parsing, resolution or the column checks ends up as
                // the hint, and the formula is marked invalid instead of the exception
                // propagating.
                SetHint(ex.Message);
                SetValue(IsValidProperty, false);
            }
        }

        private IList<FormulaToken> BuildFormula(string expression)
        {
            var formula = new List<FormulaToken>();
            var lexer = new ReserveProLexer(new ANTLRStringStream(expression));
            // Reads the text again with a new lexer, independent of the parser's token stream. The
            // loop stops at a negative token type, which is how ANTLR reports end of input.
            for (var t = lexer.NextToken(); t.Type >= 0; t = lexer.NextToken())
            {
                switch (t.Type)
                {
                    case ReserveProParser.ID:
                        // An identifier that is neither a known function nor an operator sets a
                        // hint, but it is still added to the list. Later identifiers can replace
                        // that hint.
                        if (!IsReserved(t.Text))
                        {
                            SetHint(string.Format("Unrecognized function '{0}'", t.Text));
                        }
                        formula.Add(new FormulaToken(t.Text));
                        break;

                    case ReserveProParser.STRING:
                        var user = t.Text;
                        // String tokens keep their quotes in the user text. Only the surrounding
                        // double quotes are trimmed from the name before lookup.
                        var name = t.Text.Trim(new[] { '\"' });
                        var item = LookupArtifact(name);
                        if (item == null)
                        {
                            formula.Add(new FormulaToken(user));
                            // A null lookup means no item matched at all. When a lookup fails for
                            // a rule instead, it returns a plain token and sets its own more
                            // specific hint, which this message would otherwise overwrite.
                            SetHint(string.Format("Cannot find object '{0}'", name));
                        }
                        else
                        {
                            formula.Add(item);
                        }
                        break;

                    default:
                        // Operators, numbers and punctuation are kept as plain tokens carrying
                        // their text.
                        formula.Add(new FormulaToken(t.Text));
                        break;
                }
            }
            return formula;
        }

        private FormulaToken LookupArtifact(string name)
        {
            // ParseName splits the text into a base name and an optional category taken from a
            // suffix. Item2 is Unknown or None when there is no suffix. Every path returns null
            // only when no item matches.
            var qName = FormulaNamespace.ParseName(name);
            switch (qName.Item2)
            {
                // An unqualified name is resolved in steps. A rejected name still returns a plain
                // token, so the caller keeps the rule-specific hint.
                case DataObjectCategory.Unknown:
                case DataObjectCategory.None:
                    // If 1) this token's name is ambiguous, can't reference it without a qualification
                    if (_duplicateNames.Contains(qName.Item1))
                    {
                        SetHint(string.Format("Ambiguous name {0}", qName.Item1));
                        return new FormulaToken(name);
                    }

                    // 2) a name matching the current column may not reference itself
                    var ro = XEngine.FindExisting(qName.Item1, DataObjectType.ReportColumn);
                    // This pre-check compares the named report column with the current column's
                    // own table definition by short and long name, and rejects it before the
                    // general search below runs.
                    if (ro != null && ro.Id == CurrentColumnId % 1000)
                    {
                        var tableDef = XEngine.GetTableDefinition(CurrentColumnId);
                        if (tableDef.ShortName == ro.ShortName && tableDef.Name == ro.LongName && ColumnFormulaReferencesSelf(CurrentColumnId))
                        {
                            SetHint(string.Format("{0} references self", qName.Item1));
                            return new FormulaToken(name);
                        }
                    }

                    // 3) look for a matching report column or input
                    var item = _dataSources.OfType<FormulaListItem>()
                               .FirstOrDefault(s => (s.Category == DataObjectCategory.ReportColumn || s.Category == DataObjectCategory.Input)
                                                     && s.Name == qName.Item1);
                    // Columns and inputs are preferred over other categories. An input resolves to
                    // a token with a "DO" text reference, while a report column resolves to one
                    // that carries its id and category.
                    if (item != null)
                    {
                        if (ColumnFormulaReferencesSelf(item.Id))
                        {
                            SetHint(string.Format("{0} references self", qName.Item1));
                            return new FormulaToken(name);
                        }
                        if (ColumnFormulaReferencesColumnToTheRight(item.Id))
                        {
                            SetHint(string.Format("{0} references column to the right", qName.Item1));
                            return new FormulaToken(name);
                        }

                        if (item.Category == DataObjectCategory.Input)
                        {
                            return new FormulaToken(item.Name, string.Format("DO{0}", item.Id));
                        }
                        else
                        {
                            return new FormulaToken(item.Name, item.Id, item.Category);
                        }
                    }

                    // 4) check everything for a match
                    item = _dataSources.OfType<FormulaListItem>()
                                       .FirstOrDefault(s => string.Equals(s.Name, qName.Item1));
                    // This last search uses ordinal equality on the name across every loaded
                    // category. It is reached only for unique names that are not columns or
                    // inputs.
                    if (item == null)
                    {
                        return null;
                    }
                    return new FormulaToken(item.Name, string.Format("DO{0}", item.Id));

                case DataObjectCategory.Report:

                    // prefer the lower category when a name matches both
                    var reportItem = _dataSources.OfType<FormulaListItem>()
                                            .Where(s => string.Equals(s.Name, qName.Item1)
                                                         && (s.Category == DataObjectCategory.Report || s.Category == DataObjectCategory.Result))
                                            .OrderBy(s => s.Category)
                                            .FirstOrDefault();
                    // When a name matches both a Report and a Result item, the one with the lower
                    // enum value wins, because the matches are ordered by category before the
                    // first is taken.
                    if (reportItem == null)
                    {
                        return null;
                    }
                    return new FormulaToken(reportItem.Name, string.Format("DO{0}", reportItem.Id));

                case DataObjectCategory.ReportColumn:
                    // When more than one column shares the name, the last loaded one is used. It
                    // must still pass the self and right-of-current rules.
                    var columnItem = _dataSources.OfType<FormulaListItem>()
                                            .LastOrDefault(s => s.Category == DataObjectCategory.ReportColumn && s.Name == qName.Item1);
                    if (columnItem == null)
                    {
                        return null;
                    }
                    if (ColumnFormulaReferencesSelf(columnItem.Id))
                    {
                        SetHint(string.Format("{0} references self", qName.Item1));
                        return new FormulaToken(name);
                    }
                    if (ColumnFormulaReferencesColumnToTheRight(columnItem.Id))
                    {
                        SetHint(string.Format("{0} references column to the right", qName.Item1));
                        return new FormulaToken(name);
                    }
                    return new FormulaToken(columnItem.Name, columnItem.Id, columnItem.Category);

                default:
                    var cat = qName.Item2;
                    // Any other qualified category is searched only within that category. A name
                    // listed in _duplicateNames resolves to the item's qualified name, so the
                    // category suffix is carried into the token.
                    var qualifiedItem = _dataSources.OfType<FormulaListItem>()
                                            .FirstOrDefault(s => s.Category == cat
                                                                 && string.Equals(s.Name, qName.Item1));
                    if (qualifiedItem == null)
                    {
                        return null;
                    }
                    if (_duplicateNames.Contains(qName.Item1))
                    {
                        return new FormulaToken(qualifiedItem.QualifiedName, string.Format("DO{0}", qualifiedItem.Id));
                    }
                    if (qualifiedItem.Name != qualifiedItem.QualifiedName)
                    {
                        return new FormulaToken(qualifiedItem.QualifiedName, string.Format("DO{0}", qualifiedItem.Id));
                    }
                    return new FormulaToken(qualifiedItem.Name, string.Format("DO{0}", qualifiedItem.Id));
            }
        }

        public static bool IsReserved(string token)
        {
            // True for catalog function names, including numbered forms, and for operators. Any
            // other identifier makes BuildFormula report an unrecognized function.
            return functions.Contains(token) || operators.Contains(token);
        }

        private void SetHint(string error)
        {
            // Routes every message through the Hint setter, so IsValid and the Expression error
            // notification update together.
            Hint = error;
        }
    }
}
