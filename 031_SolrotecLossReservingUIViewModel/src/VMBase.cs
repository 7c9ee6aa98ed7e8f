/*
 * Base for the loss reserving view models. It ties each object to an owning segment, registers it
 * with ObjectManager, and uses the visibility and dirty flags to choose between recalculating at
 * once and deferring the work through NeedsCalculating. Calculation, resizing, key-value and
 * Matlab exchange, grid data access and serialization are virtual hooks, mostly no-ops returning
 * true, false, null or empty for subclasses to override. Excel export resolves a parts builder and
 * a director through the service locator. A static counter, raised and lowered by disposable lock
 * objects, reports whether asynchronous updates are allowed.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using System.ComponentModel;
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Threading;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.Common;



namespace Solrotec.LossReserving.UI.ViewModel
{
    public abstract class VMBase : BindableBase, IDataObjectSerializer, ISpecialSerializer, IPersistentViewModel, ISupportTitle, INotifyPropertyChanged
    {
        #region - Fields -----------------------------------------------
        /// <summary>
        /// Static, so one dispatcher set through SetUIDispatcher is shared by every view model.
        /// </summary>
        protected static Dispatcher _dispatcher;
        /// <summary>
        /// Number of AsyncUpdateLock instances not yet disposed. It is changed only with
        /// Interlocked, so locks can be taken and released from any thread.
        /// </summary>
        private static int asyncUpdateLock;

        private bool _NeedsCalculating;
        private string _SegmentOwnerID;
        private Segment _SOwner;
        private Belnevan.Client.Common.ITaskManager taskManager;
        protected object _dataContext;
        private bool _isVisible;
        private bool _isDirty;
        /// <summary>
        /// Starts empty so an object built with the parameterless constructor still has a non-null
        /// ID. The segment constructor replaces it with a new GUID.
        /// </summary>
        private string _ID = "";
        #endregion

        #region - Constructors -----------------------------------------
        /// <summary>
        /// Assigns no ID and does not register with ObjectManager.
        /// </summary>
        public VMBase()
        {
        }

        /// <summary>
        /// The ID and the segment reference are set before SegmentOwnerID, because setting
        /// SegmentOwnerID registers this object with ObjectManager.
        /// </summary>
        public VMBase(Segment SOwner)
        {
            ID = Guid.NewGuid().ToString();

            // A null segment registers the object under the project-level label instead of a
            // segment UID.
            if (SOwner != null)
            {
                SegmentOwner = SOwner;
                SegmentOwnerID = SOwner.UID;
            }
            else
                SegmentOwnerID = ObjectManager.ProjectLevelLabel;
        }
        #endregion

        #region Public And Protected Properties
        protected bool CalculationsON = true;
        public static DataValidation  Validation = new DataValidation(); 


        /// <summary>
        /// True only while no lock is outstanding. For example, with two locks taken and one
        /// disposed the counter is 1 and this returns false.
        /// </summary>
        public static bool AsyncUpdates
        {
            get { return asyncUpdateLock == 0; }
        }
        /// <summary>
        /// The caller must dispose the returned object to release the lock. If it is not disposed,
        /// the lock lasts until the finalizer runs.
        /// </summary>
        public static IDisposable GetAsyncLock()
        {
            return new AsyncUpdateLock();
        }

        public static void SetUIDispatcher(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }


        #region -- IsVisible / IsDirty ----------------------------
        public bool IsVisible 
        { 
            // Automation runs always count as visible, so their calculations are never deferred.
            get { return _isVisible || ObjectManager.isFromAutomation; }
            set 
            {
                // The check below reads the old visibility. It fires only when a hidden object
                // that is dirty becomes visible, which runs the deferred recalculation once. Any
                // change of visibility then clears the dirty flag.
                if (_isVisible != value)
                {
                    if (IsDirty && !IsVisible)
                        ReCalculate(OverrideDirtyFlag : true);
                    _isDirty = false;
                    _isVisible = value;
                }
            }
        }

        public bool IsDirty   
        { 
            get { return _isDirty;}
            set 
            {
                if (_isDirty != value )
                {
                    // A visible object recalculates immediately and stays clean, whatever value
                    // was assigned.
                    if (IsVisible)
                    {
                        //Re do the calculations softly
                        RecalculateSoftly();
                        NeedsCalculating = false;
                        _isDirty = false;
                        
                    }
                    else 
                    {
                        // A hidden object only records the flag. Setting it true also marks
                        // NeedsCalculating, while setting it false leaves that flag as it was.
                        if( value)
                            NeedsCalculating = true;

                        _isDirty = value;
                    }
                }
                    

            } 
        }

        /// <summary>
        /// Called by the IsDirty setter for visible objects. Subclasses can override it with a
        /// lighter refresh than a full forced ReCalculate.
        /// </summary>
        protected virtual void RecalculateSoftly()
        {
            ReCalculate(OverrideDirtyFlag: true);
        }
   
        public bool NeedsCalculating { get{return _NeedsCalculating;} set{_NeedsCalculating = value;}}

        public string ID { get{return _ID; }  set{ _ID = value;}}

        public string SegmentOwnerID 
        { 
            get{return _SegmentOwnerID;}

            private set
            {
                _SegmentOwnerID = value;

                // Objects that implement IIgnoreDataObjectSerializer with Ignore set are kept out
                // of ObjectManager's registry. All other objects are registered under the new
                // owner ID.
                if (!(this is IIgnoreDataObjectSerializer && (this as IIgnoreDataObjectSerializer).Ignore))
                    ObjectManager.Register(this , _SegmentOwnerID);
            }
        }

        public Segment SegmentOwner 
        {
            // Prefers the segment given to the constructor. Otherwise it resolves the segment from
            // the project model by the stored ID, returning null when no project model is loaded.
            get 
            {
                if (_SOwner != null)
                    return _SOwner;

                if (ObjectManager.ProjectModel == null)
                    return null;
                return ObjectManager.ProjectModel.ResolveSegmentById(_SegmentOwnerID); 
            }
            set { _SOwner = value; }
        }

        public virtual string SegmentName
        {
            get
            {
                if (SegmentOwner != null)
                    return SegmentOwner.Name;

                return string.Empty; 
            }

        }
        /// <summary>
        /// Exposes the owning segment through the interface's ISegment type.
        /// </summary>
        Belnevan.Client.Common.Interfaces.ISegment IDataObjectSerializer.SegmentOwner
        {
            get
            {
                return this.SegmentOwner;
            }
        }

        #endregion


        #region -- ObjectManager And its dependant properties ----------
        /// <summary>
        /// Every member in this class reaches the manager through this virtual property, and by
        /// default it returns the shared ObjectManager.Instance.
        /// </summary>
        protected virtual ObjectManager ObjectManager
        {
            get 
            {
                return ObjectManager.Instance; 
            }
        }
        #endregion

        protected ProjectSettings ProjectSettings
        {
            get 
            {
                if (ObjectManager == null)
                    return null;

                return ObjectManager.ProjectSettings; 
            }
        }

        /// <summary>
        /// Defaults to Not_Set. Subclasses override it to give the export type used by
        /// RenderToExcel() and GetObjectExportID.
        /// </summary>
        protected virtual eDataObjectType _ExportID
        {
            get{ return  eDataObjectType.Not_Set;}
        }

        /// <summary>
        /// Uses the instance task manager if one is held, otherwise the global one.
        /// </summary>
        protected virtual Belnevan.Client.Common.ITaskManager TaskManager
        {
            get { return taskManager ?? Global.TaskManager; }
        }

        #endregion

        #region - Core interfaces for data objects ---------------------

        public virtual void SetToDefaultValues()
        {
        }
        
       
        /// <summary>
        /// The base version ignores OverrideDirtyFlag, clears NeedsCalculating and refreshes all
        /// bindings through Invalidate.
        /// </summary>
        public virtual bool ReCalculate(bool OverrideDirtyFlag = false)
        {
            NeedsCalculating = false;
            Invalidate();
            return true;
        }

        public virtual bool Resize(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int rowOffset)
        {
            return true;
        }

        public virtual bool ResizeCorrelation(int NumberExposures, int NumberDevelopmentPeriods, int NumberSegments, int segRow)
        {
            return true;
        }

        public virtual bool Resize()
        {
            return true;
        }

        /// <summary>
        /// An empty property name tells bindings that every property may have changed.
        /// </summary>
        public virtual bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            this.OnPropertyChanged("");
            return true;
        }

        public virtual bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            return true;
        }

        public virtual bool AddToProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            return true;
        }
        public virtual bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            return true;
        }

        public virtual bool RenderToExcel()
        {
            RenderToExcel(_ExportID);
            return true;
        }

        /// <summary>
        /// Keeps the text after the last "&gt;", trimmed. For example, "Segment A &gt; Residuals"
        /// gives "Residuals", and a title without "&gt;" is returned unchanged.
        /// </summary>
        protected virtual String GetExportTitle()
        {
            int lastAngleBracket = Title.LastIndexOf(">");
            if (lastAngleBracket > -1)
            {
                return Title.Substring(lastAngleBracket + 1).Trim();
            }

            return Title;
        }

        eDataObjectType _currentObjectType;

        protected virtual eDataObjectType CurrentObjectType
        {
            get
            {
                return _currentObjectType;
            }

            set
            {
                _currentObjectType = value;
            }
        }

        /// <summary>
        /// CurrentObjectType is set before building so overrides can read which type is being
        /// exported. An IExportableProvider supplies its own exportable object; anything else is
        /// exported as itself.
        /// </summary>
        protected void RenderToExcel(eDataObjectType objectType)
        {
            CurrentObjectType = objectType;

            var partsBuilder = ServiceLocator.Current.GetInstance<ExcelBuilder.ExcelPartsBuilderFactory>().CreateInstance(objectType, GetExportTitle());
            var exportable = this as Interfaces.IExportableProvider;

            partsBuilder.Build(exportable != null ? exportable.GetExportable() : this);

            var renderer = ServiceLocator.Current.GetInstance<ExcelBuilder.ExcelDirector>();
            renderer.ExportToExcel(partsBuilder);
        }

        /// <summary>
        /// Writes the field directly rather than through IsDirty, so no recalculation is triggered
        /// here and NeedsCalculating is not changed.
        /// </summary>
        public virtual void RemoveServiceProvidedData(bool includeAssumptions)
        {
            _isDirty = true;
            Invalidate();
        }

        public virtual eDataObjectType GetObjectExportID()
        {
            return _ExportID;
        }

        /// <summary>
        /// Raises change notification for every property and clears NeedsCalculating.
        /// </summary>
        public virtual void Invalidate()
        {
            this.OnPropertyChanged("");
            NeedsCalculating = false;
        }

        /// <summary>
        /// In automation the recalculation runs at once on the calling thread and dataContext is
        /// not stored. Otherwise the context is stored, then recalculation and invalidation run
        /// through Global.TaskManager.Invoke.
        /// </summary>
        public void FreshenUp(object dataContext = null)
        {
            if (ObjectManager.isFromAutomation)
            {
                ReCalculate(OverrideDirtyFlag : true);

                return;
            }

            Global.TaskManager.Invoke(() =>
            {
                _dataContext = dataContext;
                ReCalculate(OverrideDirtyFlag: true);
                Invalidate();
            });
        }

        #endregion


        #region - ISpecialSerializer -----------------------------------

        public virtual void Serialize(NovusFile file)
        {
            Serialize(file.GetSerializer(this), file.IsLoading);
        }

        /// <summary>
        /// No-op by default. Subclasses list the members they persist.
        /// </summary>
        public virtual void Serialize(Serializer serializer, bool isLoading)
        {
        }

        public virtual void LoadOldData(NovusFile file, eDataObjectType eType)
        {
        }
        #endregion


        #region - Public Properties -----------------------------------

        public TableExtension.eMethodTableTypes TableType { get; set; }

        public TableExtension.eMethodTableTypesEx TableTypeEx { get; set; }
        #endregion


        #region - table EXT

        /// <summary>
        /// These three overloads forward scalar, one-dimensional and two-dimensional property
        /// expressions to PropertyObjectArray.Resync.
        /// </summary>
        protected static void Resync<T>(Expression<Func<T>> expr)
        {
            PropertyObjectArray.Resync<T>(expr);
        }
        protected static void Resync<T>(Expression<Func<T[]>> expr)
        {
            PropertyObjectArray.Resync<T>(expr);
        }
        protected static void Resync<T>(Expression<Func<T[,]>> expr)
        {
            PropertyObjectArray.Resync<T>(expr);
        }
        #endregion
        #region - ISupportTitle Members


        public virtual string Title { get { return InternalTitle; } }

        public virtual string CompositeTitle { get{return Title;}  }

        protected virtual string InternalTitle { get { return string.Empty; } }

        /// <summary>
        /// Title is used as a composite format string, so a "{0}" placeholder in it is replaced by
        /// stateName.
        /// </summary>
        public virtual string GetStateTitle(string stateName)
        {
            return string.Format(Title, stateName);
        }
        #endregion

        #region - Core Alerts for IO ----------------

        public virtual bool ValidateData(DataValidation.ModelClass ForClass = DataValidation.ModelClass.All, params DataValidation.ModelExecutionTypes[] ForServiceType)
        { 
            return true;
        }

       

        #endregion

        #region - IPersistentViewModel -- Object model used for saving and loading data, as well as environment switching -----

     

        public virtual string ObjectType { get { return string.Empty; } }

        /// <summary>
        /// Finds the view models in this object's segment whose export IDs match, invalidates each
        /// one and also refreshes the header of any that is a Table.
        /// </summary>
        protected void RefreshThisSegmentsDataWithIDs(params eDataObjectType[] typeids)
        {
            List<VMBase> vm = this.ObjectManager.FindObjectsFromExportID(this.SegmentOwnerID, typeids);
            vm.ForEach(delegate(VMBase p)
            {
                p.Invalidate();
                if (p is Table)
                    ((Table) p).TableHeader.UpdateTableHeader(); 
            });
        }

        public virtual void RefreshTopLeftCorner()
        {
        }

        public virtual void RefreshLabels()
        {
        }

        public virtual void UpdateAfterSettingsChange()
        {
        }

      
        public virtual object[,] GetObjectData()
        {
            return null;
        }

        public virtual bool SetObjectData(object[,] Values)
        {
            return false;
        }

        public virtual bool CopyObjectData(object[,] toData)
        {
            return false;
        }

        public virtual object[,] GetSubObjectValue(string SubobjectID)
        {
            return null;
        }

        public virtual bool SetSubObjectValue(string SubobjectID, object[,] Values)
        {
            return false;
        }

        /// <summary>
        /// One empty ID stands for the object as a whole.
        /// </summary>
        public virtual string[] GetSubObjectIDs()
        {
            return new string[1] { "" };
        }
        #endregion



        #region - .H Compatible Format Methods for Bydefault tables -------

        /// <summary>
        /// Returns .NET standard numeric format specifiers. For example, Currency with 2 decimals
        /// gives {"C2","N2"}, Percentage with Default gives {"P"}, and any other display type gives
        /// {"G"}.
        /// </summary>
        protected static string[] MakeFormatString(Prirebex.Model.Interface.DisplayType displayType, Prirebex.Model.Interface.DisplayDecimals showDecimals)
        {
            var decimals = string.Empty;

            if (showDecimals != Prirebex.Model.Interface.DisplayDecimals.Default)
            {
                // Both branches yield "0" for a zero value. Otherwise the enum's integer value is
                // written with the invariant culture.
                decimals = showDecimals == 0 ? "0" : ((int)showDecimals).ToString(global::System.Globalization.CultureInfo.InvariantCulture);
            }

            switch (displayType)
            {
                case Prirebex.Model.Interface.DisplayType.Currency:
                    return new string[] { $"C{decimals}", $"N{decimals}" };
                case Prirebex.Model.Interface.DisplayType.Number:
                    return new string[] { $"N{decimals}" };
                case Prirebex.Model.Interface.DisplayType.Percentage:
                    return new string[] { $"P{decimals}" };
                default:
                    return new  string[] { $"G"};
            }
        }
        #endregion


        #region HELPERS -------------------

        /// <summary>
        /// Packs the columns into one matrix sized by the longest column, as rows by columns, or
        /// columns by rows when transpose is set. At least one column must be passed, because Max
        /// throws on an empty sequence. For example, {1,2,3}, null and {4} give a 3x3 matrix whose
        /// first row is 1, NaN, 4.
        /// </summary>
        protected double[,] JoinColumns(bool transpose, params double[][] columns)
        {
            // Length of the longest column
            int lenghtOfArrays = columns.Select(c => c == null ? 0 : c.Length).Max();

            // Create result storage, where we will be copying the values to
            double[,] result = transpose ? new double[columns.Length, lenghtOfArrays] : new double[lenghtOfArrays, columns.Length];

            // Fill the result storage
            for (int col = 0; col < columns.Length; col++)
            {
                double[] column = columns[col];
                for (int row = 0; row < lenghtOfArrays; row++)
                {
                    // Null columns and the rows past a short column's end are filled with NaN.
                    double value = (column == null) || (row >= column.Length) ? double.NaN : column[row];
                    if (transpose)
                        result[col, row] = value;
                    else
                        result[row, col] = value;
                }
            }

            return result;
        }
        #endregion

        #region - ISupportTitles Interface - Support for double titles ----


        private string _leftTitleLabel = string.Empty;
        private string _centerTitleLabel = string.Empty;
        private string _rightTitleLabel = string.Empty;
        /// <summary>
        /// Title font size defaults to 11 until a caller sets it.
        /// </summary>
        private double _titleFontSize = 11;

        public string LeftTitleLabel
        {
            get { return _leftTitleLabel; }
            set
            {
                _leftTitleLabel = value;
                OnPropertyChanged(() => LeftTitleLabel);
            }
        }

        public string CenterTitleLabel
        {
            get { return _centerTitleLabel; }
            set
            {
                _centerTitleLabel = value;
                OnPropertyChanged(() => CenterTitleLabel);
            }
        }

        public string RightTitleLabel
        {
            get { return _rightTitleLabel; }
            set
            {
                _rightTitleLabel = value;
                OnPropertyChanged(() => RightTitleLabel);
            }
        }

        public double TitleFontSize
        {
            get { return _titleFontSize; }
            set
            {
                _titleFontSize = value;
                OnPropertyChanged(() => TitleFontSize);
            }
        }

        public virtual void RefreshFootnote()
        {
        }
        #endregion

        #region - AsyncUpdateLock --------------------------------------

        /// <summary>
        /// Raises the shared counter when created and lowers it exactly once, on Dispose or in the
        /// finalizer.
        /// </summary>
        private class AsyncUpdateLock : IDisposable
        {
            private bool disposedValue;

            public AsyncUpdateLock()
            {
                Interlocked.Increment(ref asyncUpdateLock);
            }

            protected virtual void Dispose(bool disposing)
            {
                // The flag stops a second Dispose, or a later finalizer run, from decrementing the
                // counter again.
                if (!disposedValue)
                {
                    Interlocked.Decrement(ref asyncUpdateLock);
                    disposedValue = true;
                }
            }

            /// <summary>
            /// If the lock is never disposed, the counter drops only when the garbage collector
            /// finalizes it. Dispose suppresses this finalizer.
            /// </summary>
            ~AsyncUpdateLock()
            {
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }
        #endregion
    }
}
