/*
 * Collects the settings of a user-defined table (triangle, projection or exhibit), checks them
 * against the definition manager, and on commit creates or updates the stored definition. Every
 * dependency property change goes through OnPropertyChanged, which adjusts dependent flags when
 * Shape changes and then re-runs Verify. Formula builder changes re-run Verify without
 * re-validating the formula. Assigning ObjectType picks a create/update pair from a static table.
 * The command starts as Create, LoadExisting swaps it to Update, and SetupReplication swaps it
 * back to Create. Two small MEF-exported classes at the end only carry a notification object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Prism.Commands;
using Prirebex.Model;
using Solrotec.ReservePro.ObjectModel;
using Belnevan;
using Solrotec.LossReserving.UI.Common;
using Prirebex.Model.Interface;
using Belnevan.Client.Common.Formula;
using System.ComponentModel.Composition;
using Belnevan.Client.Common.Interfaces;
using Belnevan.Client.Common.Interaction;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// View model for defining custom data tables.
    /// </summary>

    public class UserInputDefinitionVM : TableDefinitionModel, IFormulaValidator
    {
        /// <summary>
        /// Source of ids, name lookups, formula shape checks and the create/update calls; every
        /// validation and commit goes through it.
        /// </summary>
        private readonly IObjectDefinitionManager _definitionManager;
        /// <summary>
        /// Bound to Create at construction and after SetupReplication, and to Update after
        /// LoadExisting; CommitChanges and the Command property expose whichever is current.
        /// </summary>
        private DelegateCommand _command;

        public static readonly DependencyProperty CompletedProperty = DependencyProperty.Register("Completed", typeof(bool?), typeof(UserInputDefinitionVM));
        public static readonly DependencyProperty ShowFactorsOptionProperty = DependencyProperty.Register("ShowFactorsOption", typeof(bool), typeof(UserInputDefinitionVM), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowCurrencyOptionProperty = DependencyProperty.Register("ShowCurrencyOption", typeof(bool), typeof(UserInputDefinitionVM), new PropertyMetadata(false));
        public static readonly DependencyProperty HasFactorsProperty = DependencyProperty.Register("HasFactors", typeof(bool), typeof(UserInputDefinitionVM), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowArrayTypeProperty = DependencyProperty.Register("ShowArrayType", typeof(bool), typeof(UserInputDefinitionVM), new PropertyMetadata(false));
        public static readonly DependencyProperty HasFormulaProperty = DependencyProperty.Register("HasFormula", typeof(bool), typeof(UserInputDefinitionVM));
        public static readonly DependencyProperty IsFormulaOptionalProperty = DependencyProperty.Register("IsFormulaOptional", typeof(bool), typeof(UserInputDefinitionVM), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowDisplayTotalsOptionProperty = DependencyProperty.Register("ShowDisplayTotalsOption", typeof(bool), typeof(UserInputDefinitionVM), new PropertyMetadata(false));
        public static readonly DependencyProperty DisplayTotalsProperty = DependencyProperty.Register("DisplayTotals", typeof(bool), typeof(UserInputDefinitionVM), new PropertyMetadata(false));
        public static readonly DependencyProperty IsHistoricalArrayProperty = DependencyProperty.Register("IsHistoricalArray", typeof(bool), typeof(UserInputDefinitionVM), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowIsHistoricalArrayProperty = DependencyProperty.Register("ShowIsHistoricalArray", typeof(bool), typeof(UserInputDefinitionVM), new PropertyMetadata(false));
        public static readonly DependencyProperty ShapeProperty = DependencyProperty.Register("Shape", typeof(ValueShape), typeof(UserInputDefinitionVM));
        public static readonly DependencyProperty DisplayTypeProperty = DependencyProperty.Register("DisplayType", typeof(DisplayType), typeof(UserInputDefinitionVM));
        public static readonly DependencyProperty CanChangeIdProperty = DependencyProperty.Register("CanChangeId", typeof(bool), typeof(UserInputDefinitionVM), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowExhibitTypeProperty = DependencyProperty.Register("ShowExhibitType", typeof(bool), typeof(UserInputDefinitionVM), new PropertyMetadata(false));
        public static readonly DependencyProperty ExhibitTypeProperty = DependencyProperty.Register("ExhibitType", typeof(ExhibitType), typeof(UserInputDefinitionVM));
        /// <summary>
        /// The key is private, so IsValid can only be written through SetIsValid, which Verify
        /// calls as its last step.
        /// </summary>
        private static readonly DependencyPropertyKey IsValidProperty = DependencyProperty.RegisterReadOnly("IsValid", typeof(bool), typeof(UserInputDefinitionVM), new PropertyMetadata(false));

        /// <summary>
        /// Built-in names a user table may not take. Verify compares Name and ShortName against the
        /// second item with exact, case-sensitive equality; the first item only appears in the
        /// error text.
        /// </summary>
        private readonly Tuple<int, String>[] _reservedNames = new Tuple<int, string>[]
        {
            new Tuple<int, string>(23, "Ultimate ALAE"),
            new Tuple<int, string>(24, "Ultimate Claims"),
            new Tuple<int, string>(25, "Ultimate Loss"),
            new Tuple<int, string>(26, "Ultimate Premiums"),
            new Tuple<int, string>(27, "Ultimate Salvage & Subrogation"),
            new Tuple<int, string>(33, "Historical Ultimate ALAE"),
            new Tuple<int, string>(34, "Historical Ultimate Claims"),
            new Tuple<int, string>(35, "Historical Ultimate Loss"),
            new Tuple<int, string>(36, "Historical Ultimate Premiums"),
            new Tuple<int, string>(37, "Historical Ultimate Salvage & Subrogation")
        };

        /// <summary>
        /// Create/Update pair from GetStrategy, replaced on every ObjectType assignment.
        /// </summary>
        private ObjectTypeStrategy strategy;
        private DataObjectType _objType;
        /// <summary>
        /// Holds Column or Row after Shape changes to one of them; any other shape change resets it
        /// to TwoD. Only IsFormulaValid reads it.
        /// </summary>
        private ValueShape _rowcolumnType = ValueShape.TwoD;

        public bool ShowFactorsOption
        {
            get { return (bool)GetValue(ShowFactorsOptionProperty); }
            set { SetValue(ShowFactorsOptionProperty, value); }
        }

        public bool ShowCurrencyOption
        {
            get { return (bool)GetValue(ShowCurrencyOptionProperty); }
            set { SetValue(ShowCurrencyOptionProperty, value); }
        }

        public ICollectionView DisplayTypes { get; private set; }

        public bool HasFactors
        {
            get { return (bool)GetValue(HasFactorsProperty); }
            set { SetValue(HasFactorsProperty, value); }
        }

        public bool ShowArrayType
        {
            get { return (bool)GetValue(ShowArrayTypeProperty); }
            set { SetValue(ShowArrayTypeProperty, value); }
        }

        public bool IsFormulaOptional
        {
            get { return (bool)GetValue(IsFormulaOptionalProperty); }
            set { SetValue(IsFormulaOptionalProperty, value); }
        }

        public bool ShowDisplayTotalsOption
        {
            get { return (bool)GetValue(ShowDisplayTotalsOptionProperty); }
            set { SetValue(ShowDisplayTotalsOptionProperty, value); }
        }

        public bool DisplayTotals
        {
            get { return (bool)GetValue(DisplayTotalsProperty); }
            set { SetValue(DisplayTotalsProperty, value); }
        }

        public bool IsHistoricalArray
        {
            get { return (bool)GetValue(IsHistoricalArrayProperty); }
            set { SetValue(IsHistoricalArrayProperty, value); }
        }

        public bool ShowIsHistoricalArray
        {
            get { return (bool)GetValue(ShowIsHistoricalArrayProperty); }
            set { SetValue(ShowIsHistoricalArrayProperty, value); }
        }

        /// <summary>
        /// Requires both the flag and its visible option, so a historical flag left set while the
        /// option is hidden neither wraps the formula nor narrows the shape check.
        /// </summary>
        public bool IsHistoricalArrayActive => IsHistoricalArray && ShowIsHistoricalArray;

        // easy to extend this system by adding new cases
        private static readonly Dictionary<DataObjectType, Func<UserInputDefinitionVM, ObjectTypeStrategy>> createActions =
            new Dictionary<DataObjectType, Func<UserInputDefinitionVM, ObjectTypeStrategy>>
            {
                { DataObjectType.Triangle, d => new ObjectTypeStrategy(d.CreateTriangle, d.UpdateTriangle) },
                { DataObjectType.Projection, d => new ObjectTypeStrategy(d.CreateTriangle, d.UpdateTriangle) },
                { DataObjectType.Exhibit, d => new ObjectTypeStrategy(d.CreateExhibit, d.UpdateExhibit) }
            };

        /// <summary>
        /// Source for the DisplayTypes view; the constructor's filter hides Currency for every type
        /// except Exhibit.
        /// </summary>
        private static readonly DataDisplay[] _displayTypes = {
            new DataDisplay { Data = DisplayType.Number, Display = "Number" },
            new DataDisplay { Data = DisplayType.Percent, Display = "Percent" },
            new DataDisplay { Data = DisplayType.Currency, Display = "Currency" }
        };



        public FormulaBuilderVM FormulaBuilder { get; private set; }

        /// <summary>
        /// Holds the two actions one table type needs; the lambdas in createActions bind them to
        /// the instance passed in, so each view model calls its own methods.
        /// </summary>
        private class ObjectTypeStrategy
        {
            public readonly Action Create;
            public readonly Action Update;

            public ObjectTypeStrategy(Action create, Action update)
            {
                Create = create;
                Update = update;
            }
        }

        public DataObjectType ObjectType
        {
            get
            {
                return _objType;
            }

            set
            {
                // FormulaBuilder must exist before this runs, because the cases below write
                // FormulaBuilder.AllowEmpty. Each dependency property set here fires
                // OnPropertyChanged and so Verify.
                _objType = value;
                strategy = GetStrategy(value);
                ShowDisplayTotalsOption = false;

                switch (_objType)
                {
                    case DataObjectType.Triangle:
                        // For triangles the outcome depends on Shape at the moment of assignment.
                        // Left- or top-aligned one-dimensional triangles take no formula, so the
                        // builder accepts an empty one; only the top-aligned form offers totals.
                        if (Shape == ValueShape.OneDLeftAlign)
                        {
                            IsFormulaOptional = false;
                            HasFormula = false;
                            FormulaBuilder.AllowEmpty = true;
                        }
                        else if (Shape == ValueShape.OneDTopAlign)
                        {
                            IsFormulaOptional = false;
                            HasFormula = false;
                            FormulaBuilder.AllowEmpty = true;
                            ShowDisplayTotalsOption = true;
                        }
                        else
                        {
                            IsFormulaOptional = true;
                        }
                        ShowExhibitType = false;
                        break;
                    // Projections never take a formula, so the builder accepts an empty one.
                    case DataObjectType.Projection:
                        IsFormulaOptional = false;
                        HasFormula = false;
                        FormulaBuilder.AllowEmpty = true;
                        break;
                    // Exhibits always carry a formula, and the builder refuses an empty one.
                    case DataObjectType.Exhibit:
                        IsFormulaOptional = false;
                        HasFormula = true;
                        FormulaBuilder.AllowEmpty = false;
                        ShowExhibitType = true;
                        break;
                }
            }
        }

        public bool CanChangeId
        {
            get { return (bool)GetValue(CanChangeIdProperty); }
            set { SetValue(CanChangeIdProperty, value); }
        }

        /// <summary>
        /// Orientation of this input array or computed row
        /// </summary>
        public ValueShape Shape
        {
            get { return (ValueShape)GetValue(ShapeProperty); }
            set { SetValue(ShapeProperty, value); }
        }

        public DisplayType DisplayType
        {
            get { return (DisplayType)GetValue(DisplayTypeProperty); }
            set { SetValue(DisplayTypeProperty, value); }
        }

        public bool DisplayDecimals { get; set; }

        public bool HasFormula
        {
            get { return (bool)GetValue(HasFormulaProperty); }
            set { SetValue(HasFormulaProperty, value); }
        }

        public bool IsValid => (bool)GetValue(IsValidProperty.DependencyProperty);
        private void SetIsValid(bool val)
        {
            SetValue(IsValidProperty, val);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // SetIsValid at the end of Verify lands here too; returning early keeps that write
            // from starting another Verify.
            if (e.Property == IsValidProperty.DependencyProperty)
            {
                return;
            }

            if (e.Property == ShapeProperty)
            {
                // Totals are hidden on any shape change and only turned back on for OneDTopAlign
                // below.
                ShowDisplayTotalsOption = false;
                _rowcolumnType = ValueShape.TwoD;
                // OneD belongs to projections. A triangle switched to OneD becomes a projection
                // and takes the first free id from 501, and any other shape turns a projection
                // back into a triangle the same way. The remaining branches run only when the new
                // shape is not OneD and the type is not Projection.
                if ((ValueShape)e.NewValue == ValueShape.OneD)
                {
                    if (ObjectType == DataObjectType.Triangle)
                    {
                        ObjectType = DataObjectType.Projection;
                        Id = _definitionManager.GetNextIndex(ObjectType, 501);
                    }
                }
                else if (ObjectType == DataObjectType.Projection)
                {
                    ObjectType = DataObjectType.Triangle;
                    Id = _definitionManager.GetNextIndex(ObjectType, 501);
                }
                else if ((ValueShape)e.NewValue == ValueShape.Column || (ValueShape)e.NewValue == ValueShape.Row)
                {
                    // Row and column shapes allow an optional formula; the shape is kept for the
                    // payout-function check in IsFormulaValid.
                    IsFormulaOptional = true;
                    _rowcolumnType = (ValueShape)e.NewValue;
                }
                else if ((ValueShape)e.NewValue == ValueShape.OneDLeftAlign)
                {
                    // Left-aligned one-dimensional arrays drop any formula already in the builder.
                    IsFormulaOptional = false;
                    HasFormula = false;
                    FormulaBuilder.SetFormula(null);
                }
                else if ((ValueShape)e.NewValue == ValueShape.OneDTopAlign)
                {
                    IsFormulaOptional = false;
                    HasFormula = false;
                    FormulaBuilder.SetFormula(null);
                    ShowDisplayTotalsOption = true;
                }
                else if ((ValueShape)e.NewValue == ValueShape.OneDRightAlign)
                { 
                    IsFormulaOptional = true;
                }

            }

            // Recomputed on every property change: the historical option is offered only for
            // triangles shaped OneDRightAlign or TwoD that have a formula.
            ShowIsHistoricalArray = ObjectType == DataObjectType.Triangle
                                && (Shape == ValueShape.OneDRightAlign || Shape == ValueShape.TwoD)
                                && HasFormula;

            Verify(false);
        }

        private void Verify(bool skipFormula)
        {
            // Errors are rebuilt from scratch on each call. skipFormula is true when the call
            // comes from the builder's own change event.
            bool isValid = true;
            Error = String.Empty;
            ClearErrors();

            // Ids 801 to 804 are rejected outright while the id is editable. The uniqueness check
            // runs only for a new table or an editable id, so a loaded table (_id set, CanChangeId
            // false) skips it.
            if (CanChangeId && (Id >= 801 && Id <= 804))
            {
                isValid = false;
                this["Id"] = "801 through 804 in use by System";
            }
            else if (_id == null || CanChangeId)
            {
                try
                {
                    // GetNextIndex returns the requested Id itself only when that Id is free, so
                    // any other result means it is taken. This error sets isValid = false, so
                    // IsValid is false while an Id error is shown.
                    if (_definitionManager.GetNextIndex(ObjectType, Id) != Id)
                    {
                        this["Id"] = "ID already in use.";
                        isValid = false;
                    }
                }
                catch (Exception ex)
                {
                    this["Id"] = ex.Message;
                    isValid = false;
                }
            }

            if (String.IsNullOrWhiteSpace(Name))
            {
                this["Name"] = "Table name cannot be blank";
                isValid = false;
            }
            else
            {
                // A match conflicts only if its id modulo 1000 differs from Id, so the table being
                // edited does not clash with itself: a stored id of 1503 gives 503, which equals
                // Id 503.
                var od = _definitionManager.FindExisting(Name?.Trim(), ObjectType);
                if (od != null && (od.Id % 1000) != Id)
                {
                    this["Name"] = $"Name already in use. Please use an alternative name.\nConflicts with\nTable ID: {od.Id}\nName: {od.LongName}\nAbbreviated Name: {od.ShortName}";
                    isValid = false;
                }
                else
                {
                    // Reserved names are compared against the untrimmed Name, whereas the lookup
                    // above used the trimmed one.
                    var rn = _reservedNames.FirstOrDefault(r => r.Item2 == Name);
                    if (rn != null)
                    {
                        this["Name"] = $"Name already in use. Please use an alternative name.\nConflicts with\nTable ID: {rn.Item1}\nName: {rn.Item2}\nAbbreviated Name: {rn.Item2}";
                        isValid = false;
                    }
                }
            }

            // ShortName is optional; when present it gets the same two checks as Name.
            if (!String.IsNullOrWhiteSpace(ShortName))
            {
                var od = _definitionManager.FindExisting(ShortName?.Trim(), ObjectType);
                if (od != null && (od.Id % 1000) != Id)
                {
                    this["ShortName"] = $"Name already in use. Please use an alternative name.\nConflicts with\nTable ID: {od.Id}\nName: {od.LongName}\nAbbreviated Name: {od.ShortName}";
                    isValid = false;
                }
                else
                {
                    var rn = _reservedNames.FirstOrDefault(r => r.Item2 == ShortName);
                    if (rn != null)
                    {
                        this["ShortName"] = $"Name already in use. Please use an alternative name.\nConflicts with\nTable ID: {rn.Item1}\nName: {rn.Item2}\nAbbreviated Name: {rn.Item2}";
                        isValid = false;
                    }
                }
            }

            // IsValid reflects only the id and name checks above; the formula is handed to the
            // builder's Validate, and its outcome is not folded into isValid.
            if (FormulaBuilder != null && !skipFormula)
            {
                FormulaBuilder.Validate(HasFormula);
            }

            SetIsValid(isValid);
        }

        public bool? Completed
        {
            get { return (bool?)GetValue(CompletedProperty); }
            set { SetValue(CompletedProperty, value); }
        }

        public bool IsResizable { get; private set; }

        public ICommand Command
        {
            get
            {
                return _command;
            }
        }

        public UserInputDefinitionVM(IObjectDefinitionManager definitionManager, DataObjectType objType,
            bool isResizable = false, ExhibitType exhibitType = ExhibitType.Both)
        {
            // Order matters. The builder is created before ObjectType is assigned because the
            // setter touches it, and Id is assigned before Shape because each Shape assignment
            // runs OnPropertyChanged and Verify against that Id.
            _definitionManager = definitionManager;
            var formulaParser = new FormulaNamespace(_definitionManager.GetCatalogRoot());
            FormulaBuilder = new FormulaBuilderVM(formulaParser, this);
            ObjectType = objType;
            _command = new DelegateCommand(Create);

            // New tables start at the first free id from 501 for their type.
            Id = definitionManager.GetNextIndex(objType, 501);
            if (objType == DataObjectType.Exhibit)
            {
                Shape = ValueShape.TwoD;
                DisplayDecimals = true;
                HasFactors = true;
            }
            else
            {
                // Projections start as OneD and triangles as OneDRightAlign; for a triangle,
                // OnPropertyChanged then marks the formula optional.
                Shape = objType == DataObjectType.Projection ? ValueShape.OneD : ValueShape.OneDRightAlign;
                DisplayDecimals = false;
                HasFactors = false;
            }
            DisplayType = DisplayType.Number;

            // Formula edits re-run the id and name checks, and skipFormula keeps this handler from
            // calling back into FormulaBuilder.Validate.
            FormulaBuilder.PropertyChanged += (sender, args) =>
            {
                Verify(true);
            };

            DisplayTypes = System.Windows.Data.CollectionViewSource.GetDefaultView(_displayTypes);
            // Exhibits see all three display types; other types go through CurrencyFilter, which
            // hides Currency.
            DisplayTypes.Filter = objType == DataObjectType.Exhibit ? null : new Predicate<object>(CurrencyFilter);
            DisplayTypes.Refresh();

            strategy = GetStrategy(objType);
            // CurrentExhibitType keeps the starting exhibit type, and UpdateExhibit compares
            // against it to decide whether statistics visibility must be rewritten.
            ExhibitType = exhibitType;
            CurrentExhibitType = exhibitType;
            IsResizable = isResizable;
        }

        private bool IsShapeValid(IList<FormulaToken> formula)
        {
            // The manager reports the shape the formula yields; the flag tells it the target is a
            // column. With the historical wrapper active, only a Row result passes, and only for
            // OneDRightAlign or TwoD targets. Otherwise an exact match passes, OneDRightAlign also
            // accepts OneD or TwoD, left- and top-aligned shapes accept Row, and any exhibit
            // accepts Row.
            var fshape = _definitionManager.GetFormulaShape(formula, Shape == ValueShape.Column);

            if (IsHistoricalArrayActive)
            {
                if (Shape == ValueShape.OneDRightAlign && fshape == ValueShape.Row)
                {
                    return true;
                }
                if (Shape == ValueShape.TwoD && fshape == ValueShape.Row)
                { 
                    return true;
                }
                return false;
            }

            if (Shape == fshape) return true;
            if (Shape == ValueShape.OneDRightAlign && fshape == ValueShape.OneD) return true;
            if (Shape == ValueShape.OneDRightAlign && fshape == ValueShape.TwoD) return true;
            if (Shape == ValueShape.OneDLeftAlign && fshape == ValueShape.Row) return true;
            if (Shape == ValueShape.OneDTopAlign && fshape == ValueShape.Row) return true;
            if (ObjectType == DataObjectType.Exhibit && fshape == ValueShape.Row) return true;
            return false;
        }

        public bool IsFormulaValid(IList<FormulaToken> formula)
        {
            // Rejections come two ways. A formula the manager refuses, or one whose shape does not
            // fit, throws with the reason as its message; a bad prior-SDF function returns false
            // instead.
            if (!_definitionManager.IsFormulaValid(_id, formula))
            {
                throw new Exception("Formula not valid");
            }

            if (_rowcolumnType == ValueShape.Column &&
                FormulaBuilder.HasInvalidPayoutFunction(formula))
            {
                return true;
            }
            if (FormulaBuilder.HasInvalidGetPriorSdfFunction(formula))
            {
                return false;
            }

            // Left- and top-aligned tables with no formula in the builder pass without a shape
            // check.
            if (Shape == ValueShape.OneDLeftAlign && FormulaBuilder.Formula == null)
            {
                return true;
            }
            if (Shape == ValueShape.OneDTopAlign && FormulaBuilder.Formula == null)
            {
                return true;
            }

            if (IsShapeValid(formula))
            {
                return true;
            }

            throw new Exception("Mismatched formula shape.");
        }

        private bool CurrencyFilter(object obj)
        {
            // Anything that is not a DataDisplay holding a DisplayType is hidden; of the rest,
            // only Currency is filtered out.
            var display = obj as DataDisplay;
            if (display == null)
            {
                return false;
            }
            var displayType = display.Data as DisplayType?;
            if (displayType == null)
            {
                return false;
            }

            return displayType != DisplayType.Currency;
        }

        private ObjectTypeStrategy GetStrategy(DataObjectType objType)
        {
            Func<UserInputDefinitionVM, ObjectTypeStrategy> action;
            // Types missing from createActions, such as Dashboard, get a strategy whose two
            // actions both throw ArgumentException through UnsupportedObjectType. Create and
            // Update catch that exception and show a message box.
            if (!createActions.TryGetValue(objType, out action))
            {
                return new ObjectTypeStrategy(() => { UnsupportedObjectType(this); }, () => { UnsupportedObjectType(this); });
            }

            return action(this);
        }

        public override int CommitChanges()
        {
            // Runs whichever command is current, then reports the stored full id. A result of 0
            // means no table exists yet, for example when Create caught an exception before _id
            // was set.
            _command.Execute();
            if (_id == null)
            {
                return 0;
            }
            return _id.Value;
        }

        private void Update()
        {
            // Completed is set only after the strategy succeeds, so a finished update is not
            // repeated but a failed one can be retried. Without _id there is nothing to update.
            if (Completed == true) return;
            if (_id == null) return;

            try
            {
                strategy.Update();
                Completed = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK);
            }
        }

        private void Create()
        {
            // Same guard as Update. Any failure shows one generic message about the id and names
            // instead of the exception's text.
            if (Completed == true) return;

            try
            {
                strategy.Create();
                Completed = true;
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show(@"The table could not be created.  Please verify that the ID Number, Name, and Abbreviated Name are not being used by any other table.", "Arius", System.Windows.MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void CreateTriangle()
        {
            // Serves projections too. DisplayDecimals is passed as -1 when set and 0 otherwise,
            // and the returned definition's id becomes _id, which CommitChanges then reports.
            var input = _definitionManager.CreateNewArray
            (
                Id,
                Name?.Trim(),
                ShortName?.Trim(),
                Shape,
                DisplayType,
                (short)(DisplayDecimals ? -1 : 0),
                GetModifiedInputFormula(),
                IsResizable,
                DisplayTotals
            );
            _id = input.Id;
        }

        private void UpdateTriangle()
        {
            // DisplayDecimals goes over as a bool here, unlike the -1/0 short used on create, and
            // no shape is passed.
            if (_id == null) return;

            _definitionManager.UpdateDefinition
            (
                _id.Value,
                Name?.Trim(),
                ShortName?.Trim(),
                DisplayType,
                DisplayDecimals,
                GetModifiedInputFormula(),
                DisplayTotals
            );
        }

        private IList<FormulaToken> GetModifiedInputFormula()
        {
            // Without a formula, an empty token list is stored. With the historical option active,
            // the builder's tokens are wrapped, so A + B becomes Historical ( A + B );
            // SetModifiedInputFormula unwraps it on load.
            if (!HasFormula)
            {
                return new List<FormulaToken>();
            }

            if (!IsHistoricalArrayActive)
            {
                return FormulaBuilder.Formula;
            }

            var formula = new List<FormulaToken>()
            {
                FormulaToken.Historical,
                FormulaToken.LeftParen
            };
            formula.AddRange(FormulaBuilder.Formula);
            formula.Add(FormulaToken.RightParen);

            return formula;
        }

        private void CreateExhibit()
        {
            // Unlike triangles, the exhibit formula is sent as the builder holds it, with no
            // historical wrapping.
            _id = _definitionManager.CreateNewExhibit
            (
                Id,
                Name?.Trim(),
                ShortName?.Trim(),
                DisplayType,
                (short)(DisplayDecimals ? -1 : 0),
                HasFactors,
                FormulaBuilder.Formula,
                ExhibitType
            ).Id;

            var pm = ObjectManager.Instance.ProjectModel; 
            // Statistics visibility is keyed by Id modulo 1000 and is on only for the Both and
            // Reserve exhibit types.
            var visible = ExhibitType == ExhibitType.Both || ExhibitType == ExhibitType.Reserve;
            pm.SetRpidToStatisticsVisibilityDictionary(Id % 1000, visible);
        }

        private void UpdateExhibit()
        {
            if (_id != null)
            {
                _definitionManager.UpdateExhibit
                (
                    _id.Value,
                    Name?.Trim(),
                    ShortName?.Trim(),
                    DisplayType,
                    (short)(DisplayDecimals ? -1 : 0),
                    HasFactors,
                    FormulaBuilder.Formula,
                    ExhibitType
                );
            }
            // The visibility entry is rewritten only when ExhibitType differs from the value
            // captured in the constructor.
            if (CurrentExhibitType != ExhibitType)
            {
                var pm = ObjectManager.Instance.ProjectModel;
                var visible = ExhibitType == ExhibitType.Both || ExhibitType == ExhibitType.Reserve;
                pm.SetRpidToStatisticsVisibilityDictionary(Id % 1000, visible);
            }
        }

        private static void UnsupportedObjectType(UserInputDefinitionVM data)
        {
            // Shared body of the fallback strategy; the message names the current ObjectType.
            throw new ArgumentException("Cannot create an object of type " + data.ObjectType);
        }

        public bool LoadExisting(int id, DataObjectType objectType)
        {
            // Returns false when no definition exists, and also for dashboards and data quality
            // screens; a requested type that differs from the stored one throws.
            var table = _definitionManager.GetTableDefinition(id);
            if (table == null)
            {
                return false;
            }

            if (table.TableType != objectType)
            {
                throw new ArgumentException($"Object type mismatch. Expected {objectType}, actual {table.TableType}", nameof(objectType));
            }

            // The setter runs first with the current Shape, and the switch then overrides flags
            // per type. For triangles, Shape comes from the table, which runs OnPropertyChanged
            // again.
            ObjectType = objectType;
            switch (objectType)
            {
                case DataObjectType.Projection:
                    IsFormulaOptional = false;
                    FormulaBuilder.AllowEmpty = true;
                    break;
                case DataObjectType.Triangle:
                    IsFormulaOptional = true;
                    ShowArrayType = false;
                    FormulaBuilder.AllowEmpty = true;
                    Shape = table.Shape;
                    if (Shape == ValueShape.OneDTopAlign)
                    {
                        ShowDisplayTotalsOption = true;
                        DisplayTotals = _definitionManager.FdaDisplayTotals(id);
                    }
                    break;
                case DataObjectType.Exhibit:
                    HasFactors = table.HasSDF;
                    HasFormula = true;
                    ShowCurrencyOption = true;
                    ShowFactorsOption = true;
                    break;
                case DataObjectType.Dashboard:
                case DataObjectType.DataQualityScreen:
                    return false;
            }

            // From here the view model edits the stored table. _id keeps the full id while Id
            // shows only id modulo 1000 (1503 shows as 503), and locking the id also makes Verify
            // skip its uniqueness check.
            _id = id;
            FormulaBuilder.CurrentColumnId = id;
            CanChangeId = false;
            _command = new DelegateCommand(Update);

            Id = id % 1000;
            Name = table.Name;
            ShortName = table.ShortName;
            DisplayType = table.DisplayType;
            DisplayDecimals = table.DisplayDecimals;

            // NB: This must happen after the Shape assignment above
            var formula = table.Formula;
            // Assigning a OneDLeftAlign or OneDTopAlign shape calls SetFormula(null) on the
            // builder, so a formula loaded before that assignment would be wiped.
            if (formula != null && formula.Count > 0)
            {
                HasFormula = true;
                SetModifiedInputFormula(formula);
            }

            return true;
        }

        private void SetModifiedInputFormula(IList<FormulaToken> formula)
        {
            (bool isHistoricalArray, IList<FormulaToken> inputFormula) = FormulaHelper.GetModifiedInputFormulaForDisplay(formula);
            // When FormulaHelper reports the stored formula as a historical wrapper, the option is
            // switched on and shown and the builder gets the inner tokens; otherwise it gets the
            // stored formula unchanged.
            if (isHistoricalArray)
            {
                IsHistoricalArray = true;
                ShowIsHistoricalArray = true;
            }

            FormulaBuilder.SetFormula(isHistoricalArray ? inputFormula : formula);
        }

        public bool AllowEditSystemTables => Global.AllowEditSystemTables;
        public void SetupReplication(int sourceId)
        {
            // Turns the currently loaded fields into a new copy. Triangles take the source's
            // shape, a fresh editable id from 501 is drawn, and the command goes back to Create.
            if (ObjectType == DataObjectType.Triangle)
            {
                var definition = _definitionManager.GetTableDefinition(sourceId);
                if (definition != null)
                {
                    Shape = definition.Shape;
                }
            }

            Id = _definitionManager.GetNextIndex(ObjectType, 501);
            CanChangeId = true;
            // The suffix is repeated until no table of this type has the name: Paid becomes Paid -
            // Copy, then Paid - Copy - Copy if that is taken too.
            Name += " - Copy";
            while (_definitionManager.FindExisting(Name, ObjectType) != null)
            {
                Name += " - Copy";
            }
            // An empty ShortName stays empty rather than becoming " - Copy".
            if (!string.IsNullOrEmpty(ShortName))
            {
                ShortName += " - Copy";
                while (_definitionManager.FindExisting(ShortName, ObjectType) != null)
                {
                    ShortName += " - Copy";
                }
            }
            _command = new DelegateCommand(Create);
        }

        public bool ShowExhibitType
        {
            get { return (bool)GetValue(ShowExhibitTypeProperty); }
            set { SetValue(ShowExhibitTypeProperty, value); }
        }

        public ExhibitType ExhibitType
        {
            get { return (ExhibitType)GetValue(ExhibitTypeProperty); }
            set { SetValue(ExhibitTypeProperty, value); }
        }
        private ExhibitType CurrentExhibitType { get; set; }
    }

    /// <summary>
    /// Only carries an ICustomNotification for an interaction template; NonShared makes MEF create
    /// a new instance for each import.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CustomConfirmationInteractionTemplateVM : INotification
    {
        public ICustomNotification CustomNotification { get; set; }

        public CustomConfirmationInteractionTemplateVM()
        {
        }
    }

    /// <summary>
    /// Same shape as the confirmation holder above: one ICustomNotification, with a new MEF
    /// instance per import.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CustomNotificationInteractionTemplateVM : INotification
    {
        public ICustomNotification CustomNotification { get; set; }

        public CustomNotificationInteractionTemplateVM()
        {
        }
    }
}
