using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Events;
using Solrotec.LossReserving.UI.ViewModel.ExcelBuilder;
using Solrotec.LossReserving.UI.ViewModel.Export;
using Solrotec.ReservePro.ObjectModel;
using CommonServiceLocator;
using Newtonsoft.Json.Serialization;
using Belnevan.Client.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Linq;
using System.Windows.Threading;
using DataValidation = Solrotec.LossReserving.UI.ViewModel.DataValidation;
using Prism.Events;
using SyvaLio;


namespace Solrotec.LossReserving.UI.ViewModel
{
    public sealed class ObjectManager
    {
        #region Constants
        private const int FuturePaymentsOfIndicatedLossReservesRpid = 301003031;
        private const int PresentValueOfFuturePaymentsOfIndicatedLossReservesRpid = 301003032;

        #endregion
        #region Fields
        private readonly object _lockHoldRecalculation = new object();

        private bool _holdRecalculation;
        private Belnevan.Client.Common.DisposableNamedObjectDictionary
            <Belnevan.Client.Common.DisposableNamedObjectDictionary<VMBase>> ProjectDictionary
            = new Belnevan.Client.Common.DisposableNamedObjectDictionary<Belnevan.Client.Common.DisposableNamedObjectDictionary<VMBase>>();

        public string ProjectLevelLabel = "ProjectLevel";

        private List<string> MasterObjectRenderOrder;

        #endregion
        #region Enumerations

        public enum BehaviorScope
        {
            ALL = 0,
            PROJECT_LEVEL_ONLY = 1,
            SINGLE_LOB = 2,
            SINGLE_OBJECT = 3
        }

        #endregion
        private static readonly ObjectManager _ObjectManager = new ObjectManager();

        public static bool isFromAutomation { get; set; }

        #region Properties

        private int MatlabSegmentIndex { get; set; } //Must Always be a number above 0 - NOT a pointer

        public Structure ProjectStructure { get; private set; }

        /// <summary>
        /// Internal Semaphor to suspend recalculations whenenever the project is loading 
        /// so that you don't recalculate over and over again, for nothing
        /// (Yes, I said nothing)
        /// </summary>
        private bool HoldRecalculation
        {
            get
            {
                lock (_lockHoldRecalculation)
                {
                    return _holdRecalculation;
                }
            }
            set
            {
                lock (_lockHoldRecalculation)
                {
                    _holdRecalculation = value;
                }
            }
        }
        #endregion
        #region Constructor/Destructor

        public ObjectManager()
        {
            var Util = new Belnevan.Client.Common.Utilities();
            MasterObjectRenderOrder = Util.RetrieveMasterOrderList();
        }
        #endregion
        #region Create Methods

        internal void LoadSystemCollections()
        {
            var fileImpl = CreateFileLoader(true);

            var systemCollectionsPath = Belnevan.Client.Common.Utilities.GetRunDirectory(true) + @"ConfigurationData\SystemCollections.xml";
            if (File.Exists(systemCollectionsPath))
            {
                using (var stream = File.OpenRead(systemCollectionsPath))
                {
                    fileImpl.ReadAll(stream, null);
                }

            }
        }

        public NovusFile CreateFileLoader(bool isSystem = false)
        {
            return new NovusFileImpl(new Options.ChartContractResolver(), isSystem);
        }

        /// <summary>
        /// This is a singleton object, only one per study
        /// </summary>
        public static ObjectManager Instance => _ObjectManager;

        /// <summary>
        /// Event aggregator to communicate to other parts of the application
        /// </summary>
        public Prism.Events.IEventAggregator EventAggregator
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the Project Settings object
        /// </summary>
        public ProjectSettings ProjectSettings
        {
            get
            {
                return FindObjectFromExportID(eDataObjectType.Project_Settings) as ProjectSettings;
            }
        }

        /// <summary>
        /// Returns the top level Project VM object
        /// </summary>
        public ProjectViewModel ProjectModel
        {
            get
            {
                return FindObjectFromExportID(eDataObjectType.Project_ViewModel) as ProjectViewModel;
            }
        }
        #endregion
        #region Find Methods
        /// <summary>
        /// Locates a segment (dictionary of objects) based on its ID
        /// </summary>
        /// <param name="SegmentUID">The segment to find</param>
        /// <returns></returns>
        private Belnevan.Client.Common.DisposableNamedObjectDictionary<VMBase> FindSegmentFromUID(string SegmentUID)
        {
            if (ProjectDictionary.ContainsKey(SegmentUID))
            {
                return ProjectDictionary[SegmentUID];
            }
            return null;
        }

        /// <summary>
        /// Locates a ViewModelBase object in the Project Structure using the segments UID and the object's UID or ID
        /// </summary>
        /// <param name="SegmentUID">UID of the segment</param>
        /// <param name="ObjectUID">UID or ID of the ViewModel base object</param>
        /// <param name="title">optional param since object exportid is not guaranteed to be unique</param>
        /// <returns></returns>
        private VMBase FindObjectFromUID(string SegmentUID, string ObjectUID, string title = "")
        {
            // A fixed test ID returns a new dummy object, and nothing is looked up in the
            // registry.
            if (ObjectUID == "DummyID")
            {
                var vm = new DummyTestViewModel();
                vm.ID = "DummyID";
                return vm;
            }

            // With no segment given, every segment is searched and the first match is returned.
            // The title argument is not used in this method.
            if (string.IsNullOrEmpty(SegmentUID))
            //Could be a ProjectLevel Dimension Call, So, walk the dictionaries to find it
            {
                var list_of_segments = ProjectDictionary.Values.ToArray();
                foreach (var segment in list_of_segments)
                {
                    if (segment.ContainsKey(ObjectUID))
                        return segment[ObjectUID];
                }
            }
            else
            {
                // A missing segment or object returns null.
                var Segment = FindSegmentFromUID(SegmentUID);
                //The segment may be missing, SOME objects aren't able to currently register themselves in the object manager
                //Because the ObjectFactory.Create has non OM constructors being used in it
                //Example: Income Methods
                return Segment?.ContainsKey(ObjectUID) == true ? Segment[ObjectUID] : null;
            }

            return null;
        }

        /// <summary>
        /// Helper to find a segment's object
        /// </summary>
        /// <param name="Collection"></param>
        /// <param name="ExportID"></param>
        /// <returns></returns>
        private VMBase InternalFindObjectFromExportID(Belnevan.Client.Common.DisposableNamedObjectDictionary<VMBase> Collection, string ExportID, string title = "")
        {
            foreach (var item in Collection.Values)
            {
                // With an empty title, the first object whose export ID matches, ignoring case, is
                // returned. Otherwise the title has to match as well.
                if (string.IsNullOrEmpty(title))
                {
                    if (string.Equals(ExportID, item.GetObjectExportID().ToString(), StringComparison.OrdinalIgnoreCase) == false)
                        continue;
                    else
                        return item;
                }
                else
                {
                    if (string.Equals(ExportID, item.GetObjectExportID().ToString(), StringComparison.OrdinalIgnoreCase) == true &&
                    string.Equals(title, item.Title, StringComparison.OrdinalIgnoreCase) == true)
                        return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Helper to find a segment's object
        /// </summary>
        /// <param name="Collection"></param>
        /// <param name="ExportID"></param>
        /// <returns></returns>
        private VMBase InternalFindObjectFromExportID(Belnevan.Client.Common.DisposableNamedObjectDictionary<VMBase> Collection, eDataObjectType type, string title = "")
        {
            foreach (var item in Collection.Values)
            {
                if (string.IsNullOrEmpty(title))
                {
                    if (item.GetObjectExportID() != type)
                        continue;
                    else
                        return item;
                }
                else
                {
                    if (item.GetObjectExportID() == type &&
                    string.Equals(title, item.Title, StringComparison.OrdinalIgnoreCase) == true)
                        return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a list of objects based on their export id
        /// </summary>
        /// <param name="ExportID"></param>
        /// <returns></returns>
        public List<VMBase> FindObjectsFromExportID(eDataObjectType ExportID, bool FirstInstanceOnly = false)
        {
            List<VMBase> AList = new List<VMBase>();
            var list_of_segments = ProjectDictionary.Values.ToArray();
            foreach (var segment in list_of_segments)
            {
                var list_of_objects = segment.Values.ToArray();
                foreach (var item in list_of_objects)
                {
                    if (item.GetObjectExportID() == ExportID)
                    {
                        AList.Add(item);
                        // When only the first instance is wanted, the search stops at the first
                        // match across all segments.
                        if (FirstInstanceOnly) return AList;
                    }
                }
            }
            return AList;
        }

        /// <summary>
        /// Returns a list of objects based on their export id
        /// </summary>
        /// <param name="ExportID"></param>
        /// <returns></returns>
        public List<VMBase> FindObjectsFromExportId(string SegmentUID, eDataObjectType ExportID)
        {
            List<VMBase> AList = new List<VMBase>();
            foreach (var item in ProjectDictionary)
            {
                if (item.Key == SegmentUID)
                {
                    foreach (var objectEntry in item.Value)
                    {
                        if (objectEntry.Value.GetObjectExportID() == ExportID)
                        {
                            AList.Add(objectEntry.Value);
                        }
                    }
                }
            }
            return AList;
        }

        //Adding a library (2) type of FindObject overload
        public List<VMBase> FindObjectsFromExportID(string SegmentUID, eDataObjectType[] ExportIDs)
        {
            // Only the segment with exactly this UID is searched. An unknown UID returns an empty
            // list.
            return ProjectDictionary
                .Where(kvp => kvp.Key == SegmentUID)
                .Select(kvp => kvp.Value)
                .SelectMany(kvp => kvp.Values)
                .Where(vm => ExportIDs.Contains(vm.GetObjectExportID()))
                .ToList();
        }

        /// <summary>
        /// Returns an object based on its export id
        /// </summary>
        /// <param name="ExportID"></param>
        /// <returns></returns>
        public VMBase FindObjectFromExportID(eDataObjectType ExportID)
        {
            var list_of_segments = ProjectDictionary.Values.ToArray();
            foreach (var segment in list_of_segments)
            {
                var list_of_objects = segment.Values.ToArray();
                foreach (var item in list_of_objects)
                {
                    if (item.GetObjectExportID() == ExportID)
                        return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Locates an item in a segment based on the ExportID
        /// </summary>
        /// <param name="SegmentUID">UID of the project segment</param>
        /// <param name="type">Type of object</param>
        public VMBase FindObjectFromExportId(string SegmentUID, eDataObjectType type)
        {
            return FindObjectFromExportID(SegmentUID, type, string.Empty);
        }
        /// <summary>
        /// Locates a segment (dictionary of objects) based on its ID
        /// </summary>
        /// <param name="SegmentUID">The segment to find</param>
        /// <param name="ExportID">The export id of the item (could be multiple) - completely unreliable at best, UID better</param>
        /// <returns></returns>
        public VMBase FindObjectFromExportID(string SegmentUID, string ExportID, string title = "")
        {
            // An empty segment ID means the project level.
            if (string.IsNullOrEmpty(SegmentUID))
            {
                SegmentUID = ProjectLevelLabel;
            }
            var Segment = FindSegmentFromUID(SegmentUID);
            if (Segment != null)
            {
                var item = (ExportID != "Dummy") ? InternalFindObjectFromExportID(Segment, ExportID, title) :
                new DummyTestViewModel() { ID = "DummyID" };
                if (item != null) return item;
            }
            return null;
        }

        /// <summary>
        /// Locates a segment (dictionary of objects) based on its ID
        /// </summary>
        /// <param name="SegmentUID">The segment to find</param>
        /// <param name="type">The export id of the item (could be multiple) - completely unreliable at best, UID better</param>
        /// <returns></returns>
        public VMBase FindObjectFromExportID(string SegmentUID, eDataObjectType type, string title = "")
        {
            if (string.IsNullOrEmpty(SegmentUID))
            {
                SegmentUID = ProjectLevelLabel;
            }
            var Segment = FindSegmentFromUID(SegmentUID);
            if (Segment != null)
            {
                var item = (type != eDataObjectType.Dummy) ? InternalFindObjectFromExportID(Segment, type, title) :
                new DummyTestViewModel() { ID = "DummyID" };
                if (item != null) return item;
            }
            return null;
        }

        /// <summary>
        /// Locates an item in a segment based on the ExportID
        /// </summary>
        /// <param name="SegmentUID">UID of the project segment</param>
        /// <param name="ExportID">The export id of the item (could be multiple) - completely unreliable at best, UID better</param>
        public string FindObjectUniqueID(string SegmentUID, string ExportID)
        {
            // "Not_Set" and lookups that fail both return an empty string.
            var Item = (ExportID != "Not_Set") ? FindObjectFromExportID(SegmentUID, ExportID) : null; 
            return Item != null ? Item.ID : string.Empty;
        }
        #endregion
        #region Helper Methods
        /// <summary>
        /// An empty ID maps to the project-level segment. A known ID returns its segment, and an
        /// unknown ID is added only when autoAdd is true; otherwise null is returned.
        /// </summary>
        private Belnevan.Client.Common.DisposableNamedObjectDictionary<VMBase> GetSegmentDictionary(string SegmentID,
            bool autoAdd = true)
        {
            if (ProjectDictionary != null &&
                !string.IsNullOrEmpty(SegmentID) &&
                ProjectDictionary.ContainsKey(SegmentID))
            {
                return ProjectDictionary[SegmentID];
            }
            var NewDictionary = new Belnevan.Client.Common.DisposableNamedObjectDictionary<VMBase>();
            if (!string.IsNullOrEmpty(SegmentID))
            {
                if (autoAdd)
                {
                    ProjectDictionary.Add(SegmentID, NewDictionary);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                if (ProjectDictionary.ContainsKey(ProjectLevelLabel))
                {
                    return ProjectDictionary[ProjectLevelLabel];
                }
                else
                {
                    ProjectDictionary.Add(ProjectLevelLabel, NewDictionary);
                }
            }
            return NewDictionary;
        }
        #endregion
        #region Register/UnRegister

        /// <summary>
        /// Clears the state of the Object Manager
        /// </summary>
        /// <returns></returns>
        public bool ClearAll()
        {
            // Listeners are notified before any segment is cleared, so they can release their
            // references first.
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<PrepareForProjectChangeEvent>().Publish(null);
            }

            foreach (var project in ProjectDictionary)
            {
                //Try to clean up internal dependencies
                project.Value.Clear();

            }
            ProjectDictionary.Clear();
            return true;
        }
        public bool HasData()
        {
            return ProjectDictionary.Count > 0;
        }
        /// <summary>
        /// Registers isn't 100% accurate right now...as the generic on BaseViewModel Create(eDataType)
        /// This particular overload utilizes new creation methodologies (constructors). Unfortunately, this method
        /// doesn't put the object into the Object Manager. However, internally, registry IS taking place.
        /// See: InitializeID or SegmentOwner Call...
        /// </summary>
        /// <param name="AnObject">VMBase class object to Register</param>
        /// <param name="SegmentID">The Segment to Register this object to</param>
        /// <returns></returns>
        public bool Register(VMBase AnObject, string SegmentID)
        {
            // The ID is the key, and a duplicate keeps the object already registered, reports the
            // problem, and still returns true.
            string SegmentOwnerID = AnObject.SegmentOwnerID;
            // An empty segment ID registers the object under the project-level label, which is
            // created if needed.
            var Segment = GetSegmentDictionary(SegmentID);
            if (Segment == null)
            {
                ErrorHandler.Report("Attempt to utilize NULL segment in object manager");
                return false;
            }
            if (!Segment.ContainsKey(AnObject.ID))
            {
                Segment.Add(AnObject.ID, AnObject);

            }
            else
            {
                ErrorHandler.Report("Duplicate key");
            }

            // Store the structure.
            if (AnObject.GetObjectExportID() == eDataObjectType.Project_Structure)
            {
                ProjectStructure = AnObject as Structure;
            }

            return true;
        }

        /// <summary>
        /// Unregisters the object from the system
        /// </summary>
        /// <param name="AnObject">Object to unregister, must not be null</param>
        /// <returns></returns>
        public bool UnRegister(VMBase AnObject)
        {
            string SegmentOwnerID = AnObject.SegmentOwnerID;
            // A segment is never created here. An unknown owner returns false, while a missing
            // object still returns true.
            var Segment = GetSegmentDictionary(AnObject.SegmentOwnerID, false);
            if (Segment == null)
                return false;
            if (Segment.ContainsKey(AnObject.ID))
            {
                Segment.Remove(AnObject.ID);
                return true;
            }
            return true;
        }
        #endregion
        #region Recalculation
        /// <summary>
        /// Recalculates an object using the pattern the ViewModelBase derived objects use for recalculation
        /// currently only: FreshenUp()
        /// </summary>
        /// <param name="Scope">ALL (uses params not required), PROJECT_LEVEL_ONLY (makes ID - required - Project) - SINGLE_LOB (makes ID required Lob),
        /// SINGLE_OBJECT - calls retrieve search method above for single object</param>
        /// <param name="ID">The ID of the object, can be ProjectLevel or Segment (Whole System) or actual dimension ID or segment</param>
        /// <returns></returns>
        public bool ReCalculate(BehaviorScope Scope = BehaviorScope.ALL, // we should just make this boolean, but for now leave it
            string ID = "")
        {
            // Project-level scope is treated as a single segment whose key is the project-level
            // label.
            if (Scope == BehaviorScope.PROJECT_LEVEL_ONLY)
            {
                ID = ProjectLevelLabel;
                Scope = BehaviorScope.SINGLE_LOB;
            }
            switch (Scope)
            {
                case BehaviorScope.ALL:
                    {
                        if (!HoldRecalculation)
                        {
                            /* If we misses the structure changed call, the objects will CRASH and
                             thats the lag when you change the number of periods displayed.*/
                            ProjectStructure.StructureChanged();

                            var list_of_segments = ProjectDictionary.Values.ToArray();
                            foreach (var segment in list_of_segments)
                            {

                                var list_of_objects = segment.Values.ToArray();
                                foreach (var item in list_of_objects)
                                {
                                    FreshenUp(item);
                                }
                            }
                        }
                        break;
                    }
                case BehaviorScope.SINGLE_LOB:
                    {
                        if (!HoldRecalculation)
                        {
                            // The indexer is used without a key check, so an unknown ID is not
                            // caught by the null test that follows.
                            var Segment = ProjectDictionary[ID];
                            if (Segment != null)
                            {
                                var list_of_objects = Segment.Values.ToArray();
                                foreach (var item in list_of_objects)
                                {
                                    FreshenUp(item);
                                }
                            }
                        }
                        break;
                    }
                case BehaviorScope.SINGLE_OBJECT:
                    {
                        if (!HoldRecalculation)
                        {
                            var list_of_segments = ProjectDictionary.Values.ToArray();
                            foreach (var segment in list_of_segments)
                            {
                                var list_of_objects = segment.Values.ToArray();
                                foreach (var item in list_of_objects)
                                {
                                    if (item.ID == ID)
                                    {
                                        FreshenUp(item);
                                        // The break only leaves the current segment. Later
                                        // segments are still searched, so duplicate IDs in other
                                        // segments are refreshed too.
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                    }
            }
            return true;
        }

        public IEnumerable<VMBase> GetObjects(BehaviorScope Scope = BehaviorScope.ALL, // we should just make this boolean, but for now leave it
            string ID = "")
        {
            if (Scope == BehaviorScope.PROJECT_LEVEL_ONLY)
            {
                ID = ProjectLevelLabel;
                Scope = BehaviorScope.SINGLE_LOB;
            }
            switch (Scope)
            {
                case BehaviorScope.ALL:
                    {
                        //
                        // Need to return the project level items first, so that one these are finished
                        // we can refresh project labels on the other lobs.
                        //
                        var uids = ProjectModel.Segments.Select(s => s.UID).ToList();
                        uids.Insert(0, ProjectLevelLabel);
                        for (int i = 0; i < uids.Count; ++i)
                        {
                            // Every segment UID known to the project model has to be registered
                            // here, otherwise the indexer throws partway through enumeration.
                            Belnevan.Client.Common.DisposableNamedObjectDictionary<VMBase> segment = ProjectDictionary[uids[i]];
                            var list_of_objects = segment.Values.ToArray();
                            foreach (var item in list_of_objects)
                            {
                                yield return item;
                            }
                        }
                        break;
                    }
                case BehaviorScope.SINGLE_LOB:
                    {
                        var Segment = ProjectDictionary[ID];
                        if (Segment != null)
                        {
                            var list_of_objects = Segment.Values.ToArray();
                            foreach (var item in list_of_objects)
                            {
                                yield return item;
                            }
                        }
                        break;
                    }
                case BehaviorScope.SINGLE_OBJECT:
                    {

                        var list_of_segments = ProjectDictionary.Values.ToArray();
                        foreach (var segment in list_of_segments)
                        {
                            var list_of_objects = segment.Values.ToArray();
                            foreach (var item in list_of_objects)
                            {
                                if (item.ID == ID)
                                {
                                    yield return item;
                                    break;
                                }
                            }
                        }
                        break;
                    }
            }
        }

        #endregion
        #region Default Values
        /// <summary>
        /// Resets the object to its default values - based on passed in object type: Scope and ID params
        /// </summary>
        /// <param name="Scope">ALL (uses params not required), PROJECT_LEVEL_ONLY (makes ID - required - Project) - SINGLE_LOB (makes ID required Lob),
        /// SINGLE_OBJECT - calls retrieve search method above for single object</param>
        /// <param name="IDList">The IDs of the objects, can be ProjectLevel or Segment (Whole System) or actual dimension ID/Segment</param>
        public void SetToDefaultValues(BehaviorScope Scope = BehaviorScope.ALL, // we should just make this boolean, but for now leave it
                            List<string> IDList = null)
        {
            switch (Scope)
            {
                case BehaviorScope.ALL:
                    {
                        var list_of_segments = ProjectDictionary.Values.ToArray();
                        foreach (var segment in list_of_segments)
                        {
                            var list_of_objects = segment.Values.ToArray();
                            foreach (var item in list_of_objects)
                            {
                                if (item != null) item.SetToDefaultValues();
                            }
                        }
                        break;
                    }
                case BehaviorScope.SINGLE_LOB:
                    {
                        foreach (var id in IDList)
                        {
                            // An unknown segment ID makes FindSegmentFromUID return null, and the
                            // Values call then throws.
                            var list_of_objects = FindSegmentFromUID(id).Values.ToArray();
                            foreach (var item in list_of_objects)
                            {
                                if (item != null) item.SetToDefaultValues();
                            }
                        }
                        break;
                    }
                case BehaviorScope.PROJECT_LEVEL_ONLY:
                    {
                        var list_of_objects = FindSegmentFromUID(ProjectLevelLabel).Values.ToArray();
                        foreach (var item in list_of_objects)
                        {
                            if (item != null) item.SetToDefaultValues();
                        }
                        break;
                    }
                case BehaviorScope.SINGLE_OBJECT:
                    {
                        foreach (var id in IDList)
                        {
                            var item = FindObjectFromUID(string.Empty, id);
                            if (item != null) item.SetToDefaultValues();
                        }
                        break;
                    }
            }
        }

        public void RemoveServiceProvidedData(BehaviorScope Scope, List<string> IDList, bool includeAssumptions)
        {
            switch (Scope)
            {
                case BehaviorScope.ALL:
                    {
                        var list_of_segments = ProjectDictionary.Values.ToArray();
                        foreach (var segment in list_of_segments)
                        {
                            var list_of_objects = segment.Values.ToArray();
                            foreach (var item in list_of_objects)
                            {
                                if (item != null) item.RemoveServiceProvidedData(includeAssumptions);
                            }
                        }
                        break;
                    }
                case BehaviorScope.SINGLE_LOB:
                    {
                        foreach (var id in IDList)
                        {
                            var list_of_objects = FindSegmentFromUID(id).Values.ToArray();
                            foreach (var item in list_of_objects)
                            {
                                if (item != null) item.RemoveServiceProvidedData(includeAssumptions);
                            }
                        }
                        break;
                    }
                case BehaviorScope.PROJECT_LEVEL_ONLY:
                    {
                        var list_of_objects = FindSegmentFromUID(ProjectLevelLabel).Values.ToArray();
                        foreach (var item in list_of_objects)
                        {
                            if (item != null) item.RemoveServiceProvidedData(includeAssumptions);
                        }
                        break;
                    }
                case BehaviorScope.SINGLE_OBJECT:
                    {
                        foreach (var id in IDList)
                        {
                            var item = FindObjectFromUID(string.Empty, id);
                            if (item != null) item.RemoveServiceProvidedData(includeAssumptions);
                        }
                        break;
                    }
            }
        }
        #endregion
        #region Resize Methods

        /// <summary>
        /// Returns the number of segments in the project
        /// </summary>
        /// <returns></returns>
        public int GetNumberSegments()
        {
            List<VMBase> vmList = FindObjectsFromExportID(eDataObjectType.Project_ViewModel, true);
            // This finds only the first project view model. If there is none, or it is another
            // type, the method throws.
            if (vmList.Count == 1)
            {
                ProjectViewModel pRoot = vmList[0] as ProjectViewModel;
                if (pRoot != null)
                { //can be null if HasData() is false - can't overcheck in code sometimes
                    return pRoot.Segments.Count;
                }
            }
            throw new Exception("Failed to find project view model to determine the number of segments available in the project");
        }

        /// <summary>
        /// Requests the UserSelectedCorrelation objects to increase/decrease the correlation matrix size
        /// </summary>
        /// <param name="segRow">The segment row affected</param>
        public bool ResizeCorrelation(int segRow)
        {
            int numSegments = GetNumberSegments();

            // Correlation is resized only at the project level, and only when at least one segment
            // exists.
            if (numSegments > 0)
            {

                //Project Level references the correlation matrix '1' or maybe there was more...this works (we can have multiple correlation matrices, but we don't utilize it right now)
                var List_of_objects = FindSegmentFromUID(ProjectLevelLabel).Values.ToArray();
                foreach (var item in List_of_objects)
                {
                    if (item != null && item is UserSelectedCorrelation)
                        item.ResizeCorrelation(ProjectStructure.NumDevPeriods, ProjectStructure.NumExpPeriods,
                            numSegments, segRow);
                }
            }

            return true;
        }


        /// <summary>
        /// This handles a setting the structure periods changed at the project level by triggering the itmes to
        /// realign their data to the new number of periods
        /// </summary>
        /// <param name="Scope">ALL (uses params not required), PROJECT_LEVEL_ONLY (makes ID - required - Project) - SINGLE_LOB (makes ID required Lob),
        /// SINGLE_OBJECT - calls retrieve search method above for single object</param>
        /// <param name="IDList">The IDs of the objects, can be ProjectLevel or Segment (Whole System) or actual dimension ID/Segment</param>
        /// <returns></returns>
        public bool Resize(BehaviorScope Scope, List<string> IDList = null, int rowOffset = 0)
        {
            int numSegments = GetNumberSegments();

            switch (Scope)
            {
                case BehaviorScope.ALL:
                    {
                        var list_of_segments = ProjectDictionary.Values.ToArray();
                        foreach (var segment in list_of_segments)
                        {
                            var list_of_objects = segment.Values.ToArray();
                            foreach (var item in list_of_objects)
                            {
                                // Every resize uses the current structure's period counts together
                                // with the live segment count.
                                if (item != null) item.Resize(ProjectStructure.NumExpPeriods, ProjectStructure.NumDevPeriods,
                                    numSegments, rowOffset);
                            }
                        }
                        break;
                    }
                case BehaviorScope.SINGLE_LOB:
                    {
                        foreach (var id in IDList)
                        {
                            var list_of_objects = FindSegmentFromUID(id).Values.ToArray();
                            foreach (var item in list_of_objects)
                            {
                                if (item != null) item.Resize(ProjectStructure.NumExpPeriods, ProjectStructure.NumDevPeriods,
                                    numSegments, rowOffset);
                            }
                        }
                        break;
                    }
                case BehaviorScope.PROJECT_LEVEL_ONLY:
                    {
                        var list_of_objects = FindSegmentFromUID(ProjectLevelLabel).Values.ToArray();
                        foreach (var item in list_of_objects)
                        {
                            if (item != null) item.Resize(ProjectStructure.NumExpPeriods, ProjectStructure.NumDevPeriods,
                                numSegments, rowOffset);
                        }
                        break;
                    }
                case BehaviorScope.SINGLE_OBJECT:
                    {
                        foreach (var id in IDList)
                        {
                            var item = FindObjectFromUID(string.Empty, id);
                            if (item != null) item.Resize(ProjectStructure.NumExpPeriods, ProjectStructure.NumDevPeriods,
                                numSegments, rowOffset);
                        }
                        break;
                    }
            }

            return true;
        }
        #endregion
        #region Input Methods

        /// <summary>
        /// Allocates the incoming dictionary to define the matlab input method for all objects in the project
        /// </summary>
        /// <param name="SegmentIndex">the segment where to select input from 0 is no segment</param>
        public bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            return true;

        }

        /// <summary>
        /// Utilized for Hayne-MLE Matlab Service
        /// </summary>
        /// <param name="KVPInfo"></param>
        /// <param name="SegmentIndex"></param>
        /// <returns></returns>
        public bool AddToMatlabInput(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {
            return true;
        }


        public bool AddToProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {

            return true;
        }

        public bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
        {

            return true;
        }

        /// <summary>
        /// Renders objects to excel
        /// </summary>
        /// <param name="Scope"> ALL (uses params not required), PROJECT_LEVEL_ONLY (makes ID - required - Project) - SINGLE_LOB (makes ID required Lob),
        /// SINGLE_OBJECT - calls retrieve search method above for single object</param>
        /// <param name="IDList">The IDs of the objects, can be ProjectLevel or Segment (Whole System) or actual dimension ID/Segment</param>
        /// <param name="Titles">Title left blank means no title</param>
        /// <returns>Void</returns>
        public bool RenderToExcel(BehaviorScope Scope = ObjectManager.BehaviorScope.ALL, // we should just make this boolean, but for now leave it
            List<string> IDList = null, List<string> Titles = null)
        {
            // Excel output is hidden while explicit items are rendered and shown again afterwards.
            // If rendering throws, it stays hidden.
            if (IDList != null && IDList.Count > 0)
            {
                ServiceLocator.Current.GetInstance<ExcelDirector>().ShowExcel = false;
            }


            switch (Scope)
            {
                case BehaviorScope.ALL:
                    {
                        var list_of_segments = ProjectDictionary.Values.ToArray();
                        foreach (var segment in list_of_segments)
                        {
                            var list_of_objects = segment.Values.ToArray();
                            foreach (var item in list_of_objects)
                            {
                                item.RenderToExcel();
                            }
                        }
                        break;
                    }
                case BehaviorScope.SINGLE_LOB:
                    {
                        foreach (var id in IDList)
                        {
                            var Segment = FindSegmentFromUID(id);
                            List<string> rvObjects = new List<string>();
                            if (Segment != null && Segment.Count> 0)
                            {
                                // Within a segment, objects matching the master order list are
                                // rendered in that order first, and the remaining objects follow
                                // in dictionary order.
                                foreach (string item in MasterObjectRenderOrder)
                                {
                                    var segItem = InternalFindObjectFromExportID(Segment,item);
                                    if (segItem != null)
                                    {
                                        rvObjects.Add(segItem.ID);
                                        segItem.RenderToExcel();
                                    }
                                }
                            }

                            if (Segment != null)
                            {
                                foreach (var item in Segment)
                                {
                                    //Dump those remaining objects
                                    if (!rvObjects.Contains(item.Value.ID))
                                        item.Value.RenderToExcel();
                                }
                            }
                        }
                        break;
                    }
                case BehaviorScope.SINGLE_OBJECT:
                    {
                        VMBase item = null;
                        int i = 0;
                        foreach (var id in IDList)
                        {
                            // Titles are paired with IDList by position; a missing title means no title.
                            string title = (Titles != null && i < Titles.Count) ? Titles[i] : string.Empty;
                            item = FindObjectFromUID(string.Empty, id, title);
                            if (item != null) item.RenderToExcel();
                            i++;
                        }
                        break;
                    }
            }


            if (IDList != null && IDList.Count > 0)
            {
                var director = ServiceLocator.Current.GetInstance<ExcelDirector>();
                director.ShowExcel = true;
            }

            return true;
        }

        public bool RenderToExcel(List<Exportable> exportables, ExportToExcelFormattingOption formattingOption)
        {
            if (exportables == null || exportables.Count == 0)
                return true;

            ExcelDirector director = ServiceLocator.Current.GetInstance<ExcelDirector>();
            // The director is reset with the current settings before each export, so earlier
            // output does not carry over.
            director.Reset(ProjectSettings);
            director.ShowExcel = false;
            director.FormattingOption = formattingOption;

            foreach (var exportable in exportables)
            {
                exportable.Export();
            }

            director.ShowExcel = true;
            return true;
        }

        #endregion

        private void FreshenUp(VMBase vm)
        {
            vm.FreshenUp();
        }

        /// <summary>
        /// Tell VMBase instances to refresh the top left corner hierarchy label.
        /// </summary>
        public void RefreshTableTopLeftCorner()
        {
            foreach (var vm in ProjectDictionary.SelectMany(SegmentValue => SegmentValue.Value, (SegmentValue, ObjectValue) => ObjectValue.Value))
            {
                vm.RefreshTopLeftCorner();
            }
        }


        /// <summary>
        /// Tell VMBase instances to refresh their labels.
        /// </summary>
        public void RefreshLabels()
        {
            foreach (var vm in ProjectDictionary.SelectMany(SegmentValue => SegmentValue.Value, (SegmentValue, ObjectValue) => ObjectValue.Value))
            {
                vm.RefreshLabels();
            }
        }

        #region Matlab Methods

        /// <summary>
        /// Method from ADAM matlab service to update the project after calculations from matlab
        /// </summary>
        /// <param name="ProjectContainer"></param>
        /// <param name="SegmentUID"></param>
        /// <param name="UpdateTypes"></param>
        /// <returns></returns>
        public bool UpdateProject(Dictionary<string, Dictionary<string, string>> ProjectContainer,
                    string SegmentUID, params TableExtension.eMethodTableTypesEx[] UpdateTypes)
        {
            try
            {
                //Load the Project Level Information if present (old versions for backwards compatability will not have it)

                MatlabSegmentIndex = 1; //Starts at 1 not 0, because 0 designates the project Level 

                if (!string.IsNullOrEmpty(SegmentUID))
                {
                    if (ProjectContainer.ContainsKey(ProjectLevelLabel))
                    {
                        var ProjectLevelKVPs = ProjectContainer[ProjectLevelLabel];
                        UpdateData(ProjectLevelKVPs, ProjectLevelLabel, UpdateTypes);
                        // The project-level entry is removed from the caller's dictionary so that
                        // the count check below sees only the segment entries. The caller's
                        // dictionary is therefore changed by this call.
                        ProjectContainer.Remove(ProjectLevelLabel);
                    }

                    // The segment data is applied only when exactly one segment entry is left. If
                    // there are several, nothing beyond the project level is loaded.
                    if (ProjectContainer.Count == 1)
                    {
                        //This lob isn't tied to a particular segment, so, we need to concoct one
                        //to satisfy the view model code
                        var SegmentName = ProjectContainer.Keys.First().Replace("lob", "");
                        // The key is expected to be "lob" followed by a number; the number becomes
                        // the segment index passed to the view models, and a key that does not
                        // parse throws into the catch below, which reports the failure and returns
                        // false.
                        MatlabSegmentIndex = Convert.ToInt32(SegmentName);
                        var ProjectKVPs = ProjectContainer.Values.First();
                        UpdateData(ProjectKVPs, SegmentUID, UpdateTypes);
                    }
                }
                else
                {

                    foreach (var ProjectObject in ProjectContainer)
                    {
                        if (ProjectObject.Key == ProjectLevelLabel)
                        {
                            var ProjectLevelKVPs = ProjectContainer[ProjectLevelLabel];
                            UpdateData(ProjectLevelKVPs, ProjectLevelLabel, UpdateTypes);

                        }
                        else
                        {
                            // This takes everything after the first three characters of the key as
                            // a 1-based segment index, so "lob2" maps to ProjectModel.Segments[1].
                            // A key that is not in that form throws, and the whole update is
                            // abandoned through the catch.
                            int SegmentIndex = int.Parse(ProjectObject.Key.Substring(3));
                            if (ProjectContainer.ContainsKey(ProjectObject.Key))
                            {
                                var ProjectKVPs = ProjectContainer[ProjectObject.Key];
                                string ASegmentUID = ProjectModel.Segments[SegmentIndex - 1].UID;
                                UpdateData(ProjectKVPs, ASegmentUID, UpdateTypes);


                            }
                        }
                    }
                }

                if (!isFromAutomation)
                {
                    Global.RefreshSystem();
                }
                return true;
            }
            catch (Exception Ex)
            {
                ErrorHandler.Report("Failed to update project after service execution", Ex);
            }
            return false;
        }

        /// <summary>
        /// The vm needs to resize when we get data that is lacking the size info
        /// </summary>
        /// <param name="Data">Named Value Pairs</param>
        /// <param name="SegmentUID">Segment</param>
        /// <param name="UpdateTypes">List of Methods affected</param>
        /// <returns></returns>
        private bool UpdateData(Dictionary<string, string> Data, string SegmentUID,
            params TableExtension.eMethodTableTypesEx[] UpdateTypes)
        {

            try
            {
                int SegmentIndex = MatlabSegmentIndex;

                // Project-level data is always loaded with index -1, whatever the running segment
                // counter holds.
                if (SegmentUID == ProjectLevelLabel) SegmentIndex = ModelExtensions.NoneIndex;


                if (ProjectDictionary.ContainsKey(SegmentUID))
                {
                    var ProjectKVPs = ProjectDictionary[SegmentUID];
                    var vmList = ProjectKVPs.Values.ToArray();
                    foreach (var item in vmList)
                    {
                        var Update = false;
                        var tableCasted = item as Table;
                        if (tableCasted != null)
                        {
                            Update = UpdateTypes.Contains(tableCasted.TableTypeEx);
                        }
                        if (Update)
                        {
                            if (item.LoadFromMatlabResults(Data, SegmentIndex) == false)
                            {
                                ErrorHandler.Log("Failed to update from matlab results object - " +
                                    item.GetObjectExportID().ToString() + " - " +
                                    item.ID, "UpdateData");
                            }
                            // Project-level label objects are loaded but never recalculated here.
                            if ((item.GetObjectExportID()) != eDataObjectType.Income_ProjectLevelLabels)
                            {
                                if (item.ReCalculate(true) == false)
                                {
                                    ErrorHandler.Log("Failed to recalculate from matlab results  - " +
                                    item.GetObjectExportID().ToString() + " - " +
                                    item.ID, "UpdateData");
                                }
                            }



                        }
                        else if (SegmentIndex == ModelExtensions.NoneIndex)
                        {
                            var ProjectSettings = item as ProjectSettings;
                            if (ProjectSettings != null)
                            {
                                ProjectSettings.LoadFromMatlabResults(Data, SegmentIndex);
                            }
                        }
                    }
                }


                // Only a segment update moves the counter on. A project-level update leaves it
                // alone, so the next segment keeps its number.
                if (SegmentUID != ProjectLevelLabel)
                    MatlabSegmentIndex++;

                return true;
            }
            catch (Exception Ex)
            {
                ErrorHandler.Report("Failed to update specific data after service execution", Ex);
            }
            return false;
        }

        #endregion

        #region Import Project / get project output
        /// <summary>
        /// Complete project imported from RVM - this will modify the current project
        /// with all the data from the RVM monster
        /// </summary>
        /// <param name="ProjectContainer"></param>
        /// <returns></returns>
        public bool ImportProject(Dictionary<string, Dictionary<string, string>> ProjectContainer)
        {
            int CurrentSegmentIndex = 0;
            // The current thread's dispatcher is preferred, and the application dispatcher is used
            // when the current thread has none.
            Dispatcher UIDispatcher = (Dispatcher.FromThread(Thread.CurrentThread) ?? Application.Current.Dispatcher);
            // This assumes one entry in the container is the project level, so the rest are
            // segments. For example, 4 entries mean 3 segments.
            int TotalSegmentCount = ProjectContainer.Count - 1;

            // Every setter below is marshalled to the captured UI dispatcher, because the view
            // models are owned by that thread.
            void ThreadSafeDuplicateSuppressedProjectVariableSetter(ProjectSettings PS, Dictionary<string, string> ProjectLevelKeyedValuePairs)
            {
                UIDispatcher.Invoke(() =>
                {
                    if (PS.LoadFromProjectKVPs(ProjectLevelKeyedValuePairs, -1) == false)
                    {
                        ErrorHandler.Report("Failed to load project settings..");
                    }
                });
            }

            void ThreadSafeDuplicateSuppressedVariableSetter(KeyValuePair<string, VMBase> CurrentItem, Dictionary<string, string> kvp, int SegmentIndex)
            {
                UIDispatcher.Invoke(() =>
                {
                    if (CurrentItem.Value.LoadFromProjectKVPs(kvp, SegmentIndex) == false)
                    {
                        ErrorHandler.Report("Failed to load - " + CurrentItem.Key);
                    }
                });
            }

            void ThreadSafeDuplicateSuppressedResize(KeyValuePair<string, VMBase> CurrentItem, int SegmentCount)
            {
                UIDispatcher.Invoke(() =>
                {
                    if (CurrentItem.Value.Resize(ProjectStructure.NumExpPeriods, ProjectStructure.NumDevPeriods,
                        SegmentCount, 0) == false)
                    {
                        ErrorHandler.Report("Failed to resize - " + CurrentItem.Key);
                    }
                });
            }

            void ThreadSafeDuplicateSuppressedRecalc(KeyValuePair<string, VMBase> CurrentItem)
            {
                UIDispatcher.Invoke(() =>
                {
                    if (CurrentItem.Value.ReCalculate(true) == false)
                    {
                        ErrorHandler.Log("Failed to recalculate - " + CurrentItem.Key, "ImportProject");
                    }
                });
            }

            try
            {
                var PVM = ProjectModel;
                if (PVM != null)
                {
                    //Add the extra structural bits we need to the kvp collection
                    AddExtraDefaultValues(ProjectContainer);
                    var ProjectLevel = FindSegmentFromUID(ProjectLevelLabel);
                    //Load the Project Level Information if present (old versions for backwards compatability will not have it)

                    //Things that don't load at the project or segment level
                    //Structures - because the views depend on it they set their structures themselves
                    //Project Settings - has its own import at project level
                    //Aggregation Container 
                    var StuffToSkip = new List<eDataObjectType>() { eDataObjectType.Aggregation_Container,
                eDataObjectType.Project_Structure, eDataObjectType.Project_Settings,eDataObjectType.Project_ViewModel,
            };
                    if (ProjectContainer.ContainsKey(ProjectLevelLabel))
                    {
                        var ProjectLevelKeyedValuePairs = ProjectContainer[ProjectLevelLabel];
                        var PS = this.ProjectSettings;
                        if (PS != null)
                        {
                            ThreadSafeDuplicateSuppressedProjectVariableSetter(PS, ProjectLevelKeyedValuePairs);
                        }
                        if (ProjectLevelKeyedValuePairs.ContainsKey("ProjectName"))
                        {
                            PVM.Name = ProjectLevelKeyedValuePairs["ProjectName"];
                        }

                        foreach (var CurrentItem in ProjectLevel)
                        {
                            if (!StuffToSkip.Contains(CurrentItem.Value.GetObjectExportID()))
                            {
                                ThreadSafeDuplicateSuppressedVariableSetter(CurrentItem, ProjectLevelKeyedValuePairs, -1);
                            }
                        }
                    }


                    //Add all segments
                    CurrentSegmentIndex = 1;
                    foreach (var kvp in ProjectContainer)
                    {
                        if (string.Compare(kvp.Key, ProjectLevelLabel) != 0)
                        {
                            if (kvp.Value.ContainsKey("segmentname"))
                            {
                                string SegmentName = Belnevan.Client.Common.Utilities.MakeValidSegmentName(kvp.Value["segmentname"]);
                                string SegmentDesc = kvp.Value.ContainsKey("sheetdesc") ? kvp.Value["sheetdesc"] :
                                    "[Imported from RVM/Excel]";


                                // A name that already appears more than once gets a "(n)" suffix.
                                // For example, if two segments are called "Auto", the new one
                                // becomes "Auto(2)".
                                int SegmentNumber = PVM.SegmentNames != null ? (PVM.SegmentNames.Count(s => s == SegmentName)) : 0;
                                if (SegmentNumber > 1)
                                {
                                    SegmentName += $"({SegmentNumber})";
                                }
                                string SegmentID = String.Empty;


                                // AddSegment runs on the UI dispatcher. SegmentID is filled in
                                // only when this call returns, and the line after it depends on
                                // that value.
                                UIDispatcher.Invoke(() =>
                                {
                                    SegmentID = PVM.AddSegment(SegmentName, SegmentDesc, System.Guid.NewGuid()).UID;
                                });


                                var ASegment = ProjectDictionary[SegmentID];
                                // The index comes from the dictionary count after the new segment
                                // has been registered, minus one for the project level. For
                                // example, the project level plus 3 segments gives index 3 for the
                                // newest one.
                                CurrentSegmentIndex = (ProjectDictionary.Count - 1);

                                var _ = PVM.Segments.LastOrDefault();

                                //Assign the default Values from the imported data 
                                //Only from import - can't use the values VM holds right now...?
                                foreach (var CurrentItem in ASegment)
                                {
                                    if (!StuffToSkip.Contains(CurrentItem.Value.GetObjectExportID()))
                                    {

                                        ThreadSafeDuplicateSuppressedVariableSetter(CurrentItem, kvp.Value, CurrentSegmentIndex);

                                        //recalculate the row/columns to correct for newly imported data
                                        ThreadSafeDuplicateSuppressedResize(CurrentItem, TotalSegmentCount);
                                        //Having to walk down into a table grid to update when "AddTableRows" is called...
                                        ThreadSafeDuplicateSuppressedRecalc(CurrentItem);
                                    }
                                }
                            }
                        }
                    }

                    //This is it right here VMs are remaining marked no recalc, EVEN THOUGH, the structure has been updated with items...
                    foreach (var CurrentItem in ProjectLevel)
                    {
                        if (!StuffToSkip.Contains(CurrentItem.Value.GetObjectExportID()))
                        {
                            ThreadSafeDuplicateSuppressedResize(CurrentItem, CurrentSegmentIndex);
                            ThreadSafeDuplicateSuppressedRecalc(CurrentItem);
                        }

                    }
                }


                return true;
            }
            catch (Exception Ex)
            {
                ErrorHandler.Report("Failed to update project from imported data", Ex);
            }
            return false;
        }

        /// <summary>
        /// Adds in the default values that should be present on project import, but, probably aren't
        /// due to the age of the data
        /// </summary>
        /// <param name="ProjectContainer">The Project container of KVPs</param>
        private void AddExtraDefaultValues(Dictionary<string, Dictionary<string, string>> ProjectContainer)
        {
            foreach (var segment in ProjectContainer)
            {
                if (string.Compare(segment.Key, ProjectLevelLabel) != 0)
                {
                    string Mack_ChainLatestN = segment.Key.ToUpper() + "_Mack_ChainLatestN";
                    if (!segment.Value.ContainsKey(Mack_ChainLatestN))
                    {
                        // Older data may not have this key. A default of "99" is added for every
                        // segment entry, with the key built from the entry key in upper case, for
                        // example "LOB1_Mack_ChainLatestN".
                        segment.Value.Add(Mack_ChainLatestN, "99");
                    }
                }
            }
        }

        /// <summary>
        /// Returns a dictionary of named value pairs for all the project data
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, string>> ProjectToNVPs(List<string> IncludeUIDs = null,
            params TableExtension.eMethodTableTypesEx[] ExcludeTypes)
        {
            try
            {
                if (ProjectDictionary == null || !ProjectDictionary.ContainsKey(ProjectLevelLabel)) return null;
                Dictionary<string, Dictionary<string, string>> _Dictionary = new Dictionary<string, Dictionary<string, string>>();

                Dictionary<string, string> AProjectDictionary = new Dictionary<string, string>();


                // The project level is exported only when the caller supplies explicit UIDs. When
                // no UIDs are given, the project level is included as one of the dictionary keys
                // instead.
                if (IncludeUIDs != null)
                {
                    foreach (var item in ProjectDictionary[ProjectLevelLabel])
                    {
                        if (item.Value.AddToMatlabInput(AProjectDictionary, -1) == false)
                        {
                            ErrorHandler.Log("Failed to export - " +
                                item.Value.GetObjectExportID().ToString() + " to KVP for matlab execution - ProjectLevel", "ProjectToNVPs");
                        }
                    }

                    //Add in the project crap
                    _Dictionary.Add(ProjectLevelLabel, AProjectDictionary);
                }


                if (IncludeUIDs == null)
                {
                    IncludeUIDs = new List<string>();
                    foreach (var segment in ProjectDictionary)
                    {
                        IncludeUIDs.Add(segment.Key);
                    }
                }

                //Go thru each segment and create the KVP set for matlab - calc service needs this...
                foreach (var segment in IncludeUIDs)
                {
                    AProjectDictionary = new Dictionary<string, string>();
                    // If a requested UID is not registered, the indexer throws, and the method
                    // reports the error and returns null.
                    foreach (var Avm in ProjectDictionary[segment])
                    {
                        var tableCasted = Avm.Value as Table;
                        // Tables are exported only if their type is not excluded. Other objects
                        // are always exported, and their failures are not logged.
                        if (tableCasted != null && !ExcludeTypes.Contains(tableCasted.TableTypeEx))
                        {
                            if (Avm.Value.AddToMatlabInput(AProjectDictionary, -1) == false)
                            {
                                ErrorHandler.Log("Failed to export - " + Avm.Value.GetObjectExportID().ToString()
                                    + " to KVP for matlab execution - segment -"
                                    + Avm.Value.SegmentOwnerID, "ProjectToNVPs");
                            }
                        }
                        else if (tableCasted == null)
                        {
                            //Objects that are not tables always add their values
                            Avm.Value.AddToMatlabInput(AProjectDictionary, -1);
                        }
                    }
                    _Dictionary.Add(segment, AProjectDictionary);
                }

                // StaticItems runs after every segment has been built, so its forced values win.
                StaticItems(_Dictionary);

                return _Dictionary;
            }
            catch (Exception Ex)
            {
                ErrorHandler.Report("Failed to convert VM to KVpairs for matlab execution", Ex);
            }

            return null;
        }


        /// <summary>
        /// Similar? to above, but only returning the sections we want to return
        /// </summary>
        /// <param name="IncludeUIDs"></param>
        /// <param name="UpdateTypes"></param>
        /// <returns></returns>
        public void UpdateNVPsByTableType(ref Dictionary<string, Dictionary<string, string>> ProjectItems,
            List<string> IncludeUIDs = null,
        params TableExtension.eMethodTableTypesEx[] UpdateTypes)
        {
            try
            {
                if (IncludeUIDs == null)
                {
                    IncludeUIDs = new List<string>();
                    foreach (var segment in ProjectDictionary)
                    {
                        IncludeUIDs.Add(segment.Key);
                    }
                }

                //Go thru each segment and create the KVP set for matlab - calc service needs this...
                foreach (var segment in IncludeUIDs)
                {
                    // Segments that are not already in ProjectItems are skipped. This method only
                    // rewrites sections that exist; it never adds new ones.
                    if (ProjectItems.ContainsKey(segment))
                    {
                        var AProjectDictionary = ProjectItems[segment];
                        var ASegment = ProjectDictionary[segment];
                        //Hack to overwrite the contents of the kvp with those that are valid
                        if (UpdateTypes.Contains(TableExtension.eMethodTableTypesEx.Mack))
                        {
                            if (AProjectDictionary.ContainsKey("LobRunInclude")) AProjectDictionary["LobRunInclude"] = "No;";

                            if (AProjectDictionary.ContainsKey("Paid_ResidualOption")) AProjectDictionary["Paid_ResidualOption"] =
                                    "Residuals";

                            if (AProjectDictionary.ContainsKey("ExposureType"))
                            {
                                // The comparison ignores case. Any value other than "Accident
                                // Period", including an empty one, becomes "Policy".
                                if (string.Compare(AProjectDictionary["ExposureType"], "Accident Period",
                                    true) == 0)
                                {
                                    AProjectDictionary["ExposureType"] = "Accident";
                                }
                                else
                                {
                                    AProjectDictionary["ExposureType"] = "Policy";
                                }
                            }
                            AProjectDictionary.AddOrUpdate("EnableShiftDist", "No");

                            if (AProjectDictionary.ContainsKey("Paid_EnableDoF"))
                                AProjectDictionary.AddOrUpdate("Paid_EnableDoF", "No");

                            if (AProjectDictionary.ContainsKey("Paid_ResZero"))
                                AProjectDictionary.AddOrUpdate("Paid_ResZero", "0");

                            if (AProjectDictionary.ContainsKey("Method_PaidCL_EnableLimitIncHistorical"))
                            {
                                AProjectDictionary.AddOrUpdate("Method_PaidCL_EnableLimitIncHistorical", "No");
                            }

                            if (AProjectDictionary.ContainsKey("Process"))
                                AProjectDictionary.AddOrUpdate("Process", "1");


                            if (AProjectDictionary.ContainsKey("Paid_HeteroGrps"))
                            {
                                // This builds one zero for each development period, separated by
                                // commas. For example, 4 periods give "0,0,0,0". With 0 periods
                                // the result is an empty string.
                                string defaultString = string.Empty;
                                for (int i = 0; i < ProjectStructure.NumDevPeriods; i++)
                                {
                                    defaultString += "0";
                                    if (i != ProjectStructure.NumDevPeriods - 1)
                                    {
                                        defaultString += ",";
                                    }
                                }
                                AProjectDictionary["Paid_HeteroGrps"] = defaultString;
                            }


                            if (AProjectDictionary.ContainsKey("Paid_Outliers"))
                            {
                                //Reset every outlier that is set (not 0 and not NaN) to 0
                                var Outliers = AProjectDictionary["Paid_Outliers"].DoubleMatrixFromString();
                                string ModifiedOutliers = string.Empty;
                                // If the stored value does not parse into a matrix, the key is set
                                // to an empty string.
                                if (Outliers != null)
                                {
                                    for (int AccYearIndex = 0; AccYearIndex < Outliers.GetLength(0); AccYearIndex++)
                                    {
                                        for (int DevPeriodIndex = 0; DevPeriodIndex <
                                            Outliers.GetLength(1); DevPeriodIndex++)
                                        {
                                            // Only cells that are set are cleared. Zeros and NaN
                                            // cells stay as they are, so the matrix keeps its
                                            // shape.
                                            if (Outliers[AccYearIndex, DevPeriodIndex] != 0.0 &&
                                                !double.IsNaN(Outliers[AccYearIndex, DevPeriodIndex]))
                                            {
                                                Outliers[AccYearIndex, DevPeriodIndex] = 0.0;
                                            }
                                        }
                                    }

                                    ModifiedOutliers = Outliers.N_ToMatrixString();
                                }

                                AProjectDictionary["Paid_Outliers"] = ModifiedOutliers;
                            }
                        }

                        //Now utilize it, after we've possibly made changes to it
                        foreach (var Avm in ASegment)
                        {

                            //Are we missing a template table for something needed, or did we 
                            //get a wayward field result from calc
                            var tableCasted = Avm.Value as Table;
                            if (tableCasted != null && UpdateTypes.Contains(tableCasted.TableTypeEx))
                            {
                                if (Avm.Value.AddToMatlabInput(AProjectDictionary, -1) == false)
                                {
                                    ErrorHandler.Log("Failed to export - " + Avm.Value.GetObjectExportID().ToString()
                                        + " to KVP for matlab execution - segment -"
                                        + Avm.Value.SegmentOwnerID, "UpdateNVPsByTableType");
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception Ex)
            {
                ErrorHandler.Report("Failed to convert VM to KVpairs for matlab execution", Ex);
            }


        }
        private void StaticItems(Dictionary<string, Dictionary<string, string>> _Dictionary)
        {


            //Add in staticly set items that need to set before they send them into old services
            if (_Dictionary.ContainsKey(ProjectLevelLabel))
            {
                var _ProjectDataKVPs = _Dictionary[ProjectLevelLabel];
                // The project level is always sent with "Process" set to "1", whatever the objects
                // wrote.
                string key = "Process";
                string value = "1";
                _ProjectDataKVPs.AddOrUpdate(key, value);
            }
        }
        #endregion
        #region RemoveMethods
        /// <summary>
        /// Removal method when user deletes a Segment
        /// </summary>
        /// <param name="SegmentID"></param>
        /// <returns></returns>
        public bool RemoveSegment(string SegmentID)
        {
            //Unregisters the items referenced then removes them from the main collection
            return ProjectDictionary.Remove(SegmentID);

        }
        #endregion
        #region AriusFile Methods
        /// <summary>
        /// Save the current project state to disk.
        /// </summary>
        /// <param name="project"></param>
        public void SaveProjectFile(Belnevan.Client.Common.IAriusProject project)
        {
            if (project == null)
            {
                throw new ArgumentNullException(nameof(project));
            }

            if (project.IsReadOnly)
            {
                throw new ArgumentException("The project is read-only", nameof(project));
            }

            var projectVM = ProjectModel;


            var nsc = new NovusFileImpl(projectVM.Name);

            //ChunkyMemoryStream instead of MemoryStream. Need to avoids Large Object Heap issues.
            //MemoryStream issues are seen when the library is created with MemoryStream (constructor).
            using (var memoryStream = new Belnevan.Client.Common.ChunkyMemoryStream(4096))
            {
                // When there is no alternate XML, the project-level objects are serialized along
                // with each segment's standard serializers. Otherwise only the ReservePro
                // serializers are used for the segments.
                bool isXMLFormatReserveadro = string.IsNullOrEmpty(projectVM.AlternateAriusXML);

                //for Arius (.apj) XML format serializing
                if (isXMLFormatReserveadro)
                {
                    GetObjects(BehaviorScope.PROJECT_LEVEL_ONLY)
                        .ToList()
                        .ForEach(vm => vm.Serialize(nsc));
                }

                foreach (var item in ProjectModel.Segments)
                {
                    (isXMLFormatReserveadro == true ? item.GetSerializers() : item.GetReserveProSerializers())
                        .ToList()
                        .ForEach(vm =>
                            vm.Serialize(nsc.GetSerializer(vm), nsc.IsLoading)
                        );
                }

                nsc.WriteAll(memoryStream, projectVM.AlternateAriusXML);

                // The streams are enumerated inside the using block, which requires Save to
                // consume them before the memory stream is disposed.
                project.Save(EnumerateStreams(memoryStream));
            }
        }

        /// <summary>
        /// Enumerate project file streams.
        /// </summary>
        /// <param name="xmlStream">The project XML.</param>
        /// <returns>A stream enumerable.</returns>
        private IEnumerable<Belnevan.Client.Common.IStreamProvider<Stream>> EnumerateStreams(Stream xmlStream)
        {
            var projects = FindObjectsFromExportID(eDataObjectType.ReservePro_Project).Cast<ReservePro.Project>();
            // The XML part is always yielded first. One binary part follows for each ReservePro
            // project, named after its tag.
            yield return new Belnevan.Client.Common.StreamProviderImpl<Stream>("Novus.xml",
                Belnevan.Client.Common.AriusProject.AriusMimeType, xmlStream)
            ;

            foreach (var item in projects)
            {
                Solrotec.ReservePro.ObjectModel.Project p = item.GetRPProject();
                yield return new Belnevan.Client.Common.StreamProviderImpl<Stream>($"{p.Tag}.bin",
                    "application/octet-stream", new MemoryStream(p.GetBinary()));
            }
        }

        public void GetApjStream(MemoryStream apjStream)
        {
            var projectVM = ProjectModel;

            var nsc = new NovusFileImpl(projectVM.Name);

            //ChunkyMemoryStream instead of MemoryStream. Need to avoids Large Object Heap issues.
            //MemoryStream issues are seen when the library is created with MemoryStream (constructor).
            using (var memoryStream = new Belnevan.Client.Common.ChunkyMemoryStream(4096))
            {
                bool isXMLFormatReserveadro = string.IsNullOrEmpty(projectVM.AlternateAriusXML);

                //for Arius (.apj) XML format serializing
                if (isXMLFormatReserveadro)
                {
                    foreach (var item in GetObjects(ObjectManager.BehaviorScope.PROJECT_LEVEL_ONLY).ToList())
                    {
                        item.Serialize(nsc);
                    }
                }

                foreach (var item in ProjectModel.Segments)
                {
                    (isXMLFormatReserveadro == true ? item.GetSerializers() : item.GetReserveProSerializers())
                        .ToList()
                        .ForEach(vm =>
                            vm.Serialize(nsc.GetSerializer(vm), nsc.IsLoading))
                    ;
                }

                nsc.WriteAll(memoryStream, projectVM.AlternateAriusXML);
                // The package is built while the memory stream is still open, because it reads the
                // XML stream lazily.
                GetApjStream(apjStream, EnumerateStreams(memoryStream));
            }
        }

        public void GetApjStream(MemoryStream apjStream, IEnumerable<Belnevan.Client.Common.IStreamProvider<Stream>> streams)
        {
            // This asks the next collection to compact the large object heap once before the
            // package is built in memory.
            System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
            GetZipStream(apjStream, streams);
            // The stream is flushed and rewound so that callers read the package from the start.
            apjStream.Flush();//Need to flush as sometimes length is zero in Apj stream after Seeking toward starting point
            apjStream.Seek(0, SeekOrigin.Begin);
        }
        private static void GetZipStream(Stream apjStream, IEnumerable<Belnevan.Client.Common.IStreamProvider<Stream>> streams)
        {
            // FileMode.Create rebuilds the package from an empty stream.
            using (Package package = Package.Open(apjStream, FileMode.Create, FileAccess.ReadWrite))
            {
                PackageProperties pp = package.PackageProperties;
                pp.Version = Belnevan.Client.Common.AriusProject.ProjectFormatVersion.ToString();
                foreach (var item in streams)
                {
                    Stream stream = item.GetStream();
                    // Each source stream is rewound before copying, because the XML stream has
                    // just been written to.
                    stream.Position = 0;

                    Uri uri = PackUriHelper
                        .CreatePartUri(new Uri("." + System.IO.Path.DirectorySeparatorChar + Path.GetFileName(item.GetName()),
                        UriKind.Relative));
                    // An existing part with the same name is replaced, so duplicate names keep the
                    // last stream.
                    if (package.PartExists(uri))
                    {
                        package.DeletePart(uri);
                    }
                    using (Stream partStream = package.CreatePart(uri, item.GetMimeType(),
                        CompressionOption.Normal).GetStream())
                    {
                        stream.CopyTo(partStream);
                    }
                }
            }
            apjStream.Flush();
        }
        #endregion
        #region Load Methods

        /// <summary>
        /// Import the project from an APJ file.
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        public ProjectViewModel LoadProjectFile(Belnevan.Client.Common.IAriusProject project, ProjectViewModel projectVM)
        {
            var streams = project.LoadStreams();

            //Setup to hold off calculations till we are done loading...
            HoldRecalculation = true;
            try
            {

            List<Task> tasks = new List<Task>();
            foreach (Belnevan.Client.Common.IStreamProvider<MemoryStream> part in streams.Where(
                p => p.GetMimeType() == "application/octet-stream"))
            {
                // Binary parts load in parallel, and the method blocks until all of them have
                // finished before the XML, which depends on them, is read.
                tasks.Add(Task.Run(() =>
                {
                    Solrotec.ReservePro.Services.XEngine.LoadProjectFromBinary(part.GetName(), part.GetStream().ToArray());
                }));
            }

            Task.WhenAll(tasks).Wait();

            //Read the NOVUS.XML file
            var fileImpl = CreateFileLoader();
            var xmlStream = Belnevan.Client.Common.AriusProjectHelper.GetProjectStream(streams);
            // The XML is read into the view model supplied by the caller.
            fileImpl.ReadAll(xmlStream.GetStream(), projectVM);

            }
            finally
            {
                //End he hold off period, it is time to start calculating again
                HoldRecalculation = false;
            }

            //I don't know why this is needed...but it is...refresh all the labels across the project
            RefreshLabels();

            //Assign License Manager Files
            SetLicenseManagerStuff(projectVM);

            if (project.IsReadOnly)
            {
                projectVM.IsReadOnly = true;
            }

            return projectVM;
        }


        private static void SetLicenseManagerStuff(ProjectViewModel pvm)
        {
            // Automation runs keep their model selections. Interactive runs switch off any run
            // options whose certificate flag is false, at both the project and the segment level.
            if (!isFromAutomation)
            {
                //Drop Project Level settings for A-MCL-DN
                var mcl_settings = pvm.Settings.DefaultModelSelections;

                var vm11 = Solrotec.LossReserving.UI.ViewModel.VM.NovusCertificateVM.OdpBootstrap;
                if (!vm11)
                {
                    mcl_settings.ODP_PaidCLEnable = false;
                    mcl_settings.ODP_IncdCLEnable = false;

                    mcl_settings.ODP_PaidBFEnable = false;
                    mcl_settings.ODP_IncdBFEnable = false;

                    mcl_settings.ODP_PaidCCEnable = false;
                    mcl_settings.ODP_IncdCCEnable = false;
                }


                var vm23 = Solrotec.LossReserving.UI.ViewModel.VM.NovusCertificateVM.Mack;
                if (!vm23)
                {
                    mcl_settings.Mack_PaidUltimate_RunInclude = false;
                    mcl_settings.Mack_PaidTimeHorizon_RunInclude = false;
                }

                var vm = Solrotec.LossReserving.UI.ViewModel.VM.NovusCertificateVM.HayneMLE;
                if (!vm)
                {
                    mcl_settings.HayneMLE_BQ_Severity_RunInclude = false;
                    mcl_settings.HayneMLE_BQ_Frequency_RunInclude = false;

                    mcl_settings.HayneMLE_CC_Severity_RunInclude = false;
                    mcl_settings.HayneMLE_CC_Frequency_RunInclude = false;

                    mcl_settings.HayneMLE_CL_Severity_RunInclude = false;
                    mcl_settings.HayneMLE_CL_Frequency_RunInclude = false;

                    mcl_settings.HayneMLE_HC_Severity_RunInclude = false;
                    mcl_settings.HayneMLE_HC_Frequency_RunInclude = false;
                }

                foreach (var segment in pvm.Segments)
                {
                    var vm1 = Solrotec.LossReserving.UI.ViewModel.VM.NovusCertificateVM.OdpBootstrap;
                    if (!vm1)
                    {
                        segment.ODPBootstrap.ModelSelections.PaidCLEnable = false;
                        segment.ODPBootstrap.ModelSelections.IncdCLEnable = false;

                        segment.ODPBootstrap.ModelSelections.PaidBFEnable = false;
                        segment.ODPBootstrap.ModelSelections.IncdBFEnable = false;

                        segment.ODPBootstrap.ModelSelections.PaidCCEnable = false;
                        segment.ODPBootstrap.ModelSelections.IncdCCEnable = false;
                    }


                    var vm2 = Solrotec.LossReserving.UI.ViewModel.VM.NovusCertificateVM.Mack;
                    if (!vm2)
                    {
                        segment.Mack.PaidUltimate.RunInclude = false;
                        segment.Mack.PaidTimeHorizon.RunInclude = false;
                    }

                    var vmx = Solrotec.LossReserving.UI.ViewModel.VM.NovusCertificateVM.HayneMLE;
                    if (!vmx)
                    {
                        segment.HayneMLE.BQ.Severity.RunInclude = false;
                        segment.HayneMLE.BQ.Frequency.RunInclude = false;

                        segment.HayneMLE.CC.Severity.RunInclude = false;
                        segment.HayneMLE.CC.Frequency.RunInclude = false;

                        segment.HayneMLE.CL.Severity.RunInclude = false;
                        segment.HayneMLE.CL.Frequency.RunInclude = false;

                        segment.HayneMLE.HC.Severity.RunInclude = false;
                        segment.HayneMLE.HC.Frequency.RunInclude = false;
                    }
                }
            }
        }
        #endregion
        #region Data Validation

        /// <summary>
        /// Validates the project data sent in
        /// </summary>
        /// <returns></returns>
        public bool ValidateData(
            BehaviorScope Scope = BehaviorScope.ALL, // we should just make this boolean, but for now leave it
            List<string> IDList = null, DataValidation.ModelClass ServiceClass = DataValidation.ModelClass.All,
            params DataValidation.ModelExecutionTypes[] ForServiceType)
        {
            bool AllValid = true;
            switch (Scope)
            {
                case BehaviorScope.ALL:
                    {
                        foreach (var segment_kvp in ProjectDictionary)
                        {
                            var segment = segment_kvp.Value;
                            foreach (var item_kvp in segment)
                            {
                                var vm = item_kvp.Value;
                                // Every object is validated even after one fails, so that all
                                // validation messages are produced.
                                AllValid &= vm.ValidateData(
                                    ServiceClass, ForServiceType);
                            }
                        }
                        break;
                    }
                case BehaviorScope.SINGLE_LOB:
                    {
                        foreach (var id in IDList)
                        {
                            // An unknown segment ID gives null here, and the loop that follows
                            // throws.
                            var list_of_objects = FindSegmentFromUID(id);
                            foreach (var item_kvp in list_of_objects)
                            {
                                var vm = item_kvp.Value;
                                AllValid &= vm.ValidateData(
                                    ServiceClass, ForServiceType);
                            }
                        }
                        break;
                    }
                case BehaviorScope.SINGLE_OBJECT:
                    {
                        VMBase item = null;
                        foreach (var id in IDList)
                        {
                            item = FindObjectFromUID(string.Empty, id);
                            if (item != null)
                            {
                                AllValid &= item.ValidateData(
                                    ServiceClass, ForServiceType);
                            }
                        }
                        break;
                    }
            }
            return AllValid;
        }
        #endregion

        internal void SaveProjectList(List<Solrotec.ReservePro.ObjectModel.Project> projects, string fileName)
        {
            //When the project was just imported we need to save it from memory into the file system

            var project = Belnevan.Client.Common.AriusProject.Open(fileName, isFromAutomation);
            List<Belnevan.Client.Common.IStreamProvider<Stream>> streams = new List<Belnevan.Client.Common.IStreamProvider<Stream>>();
            foreach (var item in project.LoadStreams())
            {
                var SP = new ImplementIStringProvider(item);
                string itemName = item.GetName();
                // Any stream that does not match a project by tag is saved unchanged.
                try
                {
                    // Only the first project with a matching tag is used.
                    var rpProject = projects.First(p => p.Tag == itemName);
                    SP.SetStream(new MemoryStream(rpProject.GetBinary()));
                }
                catch
                {
                    //We found an orphaned item in the file, just resave it as is
                }
                streams.Add(SP);
            }
            project.Save(streams);
            project.Close();
        }
    }
}
