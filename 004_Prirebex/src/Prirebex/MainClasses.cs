/*
 * Builds the caches that unmanaged callers walk to reach stochastic data: project files by name,
 * then segments, then table collections by model name. Every level keys its entries by a trimmed
 * BSTR string and builds each entry on first request. RuntimeDataDictionary indexes an XML
 * element's data properties by system name, so DataObjects can be read from them and written back.
 * It can also strip override entries from that XML for a given part code. Segment ties one
 * dictionary and metadata table to a layer and creates StochasticTables filtered by model name.
 */
using System;
using Bool = System.Boolean;
using System.IO;
using System.Xml.Linq;
using System.Collections.Generic;
using maindata = System.Collections.Generic.Dictionary<string, System.Xml.Linq.XElement>;
using PartCode = AriusAPI.PartCode;
using System.Runtime.InteropServices;

using _Bool = System.Boolean;
using _StringBuilder = System.Text.StringBuilder;
namespace Prirebex
{
    internal abstract class AbstractProjectFileCache
    {

        private Dictionary<object, ProjectFile> m_hMap;

        protected abstract ProjectFile CreateChild(object hKey);

        protected AbstractProjectFileCache([MarshalAs(UnmanagedType.U1)] bool bInit)
        {
            if (bInit)
            {
                this.m_hMap = new Dictionary<object, ProjectFile>();

            }
        }
        protected unsafe ProjectFile GetChildValue(char* input)
        {
            object key;
            ProjectFile result = null;

            // An instance built with false has no map and answers every lookup with
            // ProjectFile.Null without reading the pointer.
            if (this.IsNull())
            {
                return ProjectFile.Null;
            }

            // Trim makes names that differ only by surrounding whitespace share one entry. A null
            // pointer yields a null key.
            var objkey = input == null ? null : Marshal.PtrToStringBSTR((IntPtr)((void*)input)).Trim();

            if (objkey == null)
                key = ProjectFile.Null;
            else
                key = objkey;

            // The stored key for a null pointer is the ProjectFile.Null object, while CreateChild
            // receives null.
            if (!this.m_hMap.TryGetValue(key, out result))
            {
                result = this.CreateChild(objkey);
                this.m_hMap[key] = result; 
            }

            return result;
        }
        /// <summary>
        /// The name is trimmed the same way as in GetChildValue so both find the same entry.
        /// Removing a name that is not cached has no effect.
        /// </summary>
        protected unsafe void RemoveChild(char* input)
        {
            if (this.m_hMap != null)
            {
                var objkey = input == null ? null : Marshal.PtrToStringBSTR((IntPtr)((void*)input)).Trim();

                object key;

                if (objkey == null)
                    key = ProjectFile.Null;
                else
                    key = objkey;

                this.m_hMap.Remove(key);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsNull()
        {
            return this.m_hMap == null;
        }
        private object GetMapKey(object objkey)
        {
            object key;

            if (objkey == null)
                key = ProjectFile.Null;
            else
                key = objkey;

            return key;
        }
    }
	
    internal partial class ProjectFinder : AbstractProjectFileCache
    {
        public ProjectFinder()
            : base(true)
        {
        }
        public unsafe ProjectFile GetProjectFile(char* filename)
        {
            return this.GetChildValue(filename);
        }
        /// <summary>
        /// After a flush, the next GetProjectFile for the same name builds a new ProjectFile.
        /// </summary>
        public unsafe void FlushProjectFile(char* filename)
        {
            this.RemoveChild(filename);
        }
    }

    internal class RuntimeDataDictionary
    {
        /// <summary>
        /// Maps system names to XElements. SetObject writes into the stored XElement itself, so
        /// changes land in that XML node.
        /// </summary>
        private Dictionary<string, XElement> m_dictionary;
        private StochasticMetaTable m_metatable;
        private XElement m_xelement;

        public RuntimeDataDictionary(XElement xelement, StochasticMetaTable metatable)
        {            
            // 1.1   Set the meta data information.
            m_metatable = metatable;

            // Initialize the class value.
            m_xelement = xelement;

            // 1.2   Set the data collector for this class.
            var _dictionary = new Dictionary<string, XElement>();
            m_dictionary = _dictionary;

            // 2.0   Construct a data dictionary from the xml.
            Module1.CollectDataObjectProperties(xelement, _dictionary);

            // 2.1   Construct a fully inflated data dictionary.
            Module1.CollectPropertiesRecursive(xelement, m_dictionary, string.Empty);
        }

        /// <summary>
        /// A name not in the dictionary gives DataObject.Null. A name that is present has its
        /// element text parsed by DataObject.Create, which may throw on bad text.
        /// </summary>
        public DataObject GetObject(StochasticMetaData metadata)
        {
            var systemname = metadata.GetSystemName();

            XElement xelement = null;
            if (m_dictionary.TryGetValue(systemname, out xelement))
                return DataObject.Create(xelement.Value, metadata);

            return DataObject.Null;
        }
        /// <summary>
        /// A name not in the dictionary is ignored. The value is stored as dobj.ToString(), so a 2
        /// by 2 matrix is written as "1,2;3,4".
        /// </summary>
        public void SetObject(StochasticMetaData metadata, DataObject dobj)
        {
            var systemname = metadata.GetSystemName();

            XElement xelement = null;
            if (m_dictionary.TryGetValue(systemname, out xelement))
                xelement.Value = dobj.ToString();

        }
        /// <summary>
        /// Only Loss and SAndS are handled; any other part code returns without changes. Each
        /// DataObject child must have an eDataObjectType attribute, or reading its Value throws
        /// NullReferenceException. The removal then applies to every ReservePro_Exhibit object.
        /// </summary>
        public void RemoveOverrideForSDFs(PartCode partcode, int lRPID)
        {
            if (m_xelement != null)
            {
                string comparenodename;
                switch (partcode)
                {
                    case PartCode.Loss:
                        comparenodename = "OverrideRow";
                        break;
                    case PartCode.SAndS:
                        comparenodename = "SelectedInterpolatedOverrideRow";
                        break;
                    default:
                        return;
                }
                // Formats with the current culture, so an ID of 12 becomes "12".
                var _id = string.Format("{0}", lRPID);

                var _dataobjects = m_xelement.Elements("DataObject");
                foreach (var _dataobject in _dataobjects)
                {
                    if (_dataobject.Attribute("eDataObjectType").Value != "ReservePro_Exhibit") continue;

                    Module1.RemoveMatchingProperty(_dataobject, comparenodename, _id);
                }

            }
        }
        /// <summary>
        /// Each of the five FD ultimate part codes selects one exhibit type, and the match is by
        /// part code alone. From every DataObject of that type, the first SimpleProperty named
        /// ManualSelected is removed.
        /// </summary>
        public void RemoveOverrideForUltimates(PartCode partcode, int lRPID)
        {
            if (m_xelement != null)
            {
                string comparenodename;
                switch (partcode)
                {
                    case PartCode.FDUltimate_Loss:
                        comparenodename = "ReservePro_FDUltimate_Loss";
                        break;
                    case PartCode.FDUltimate_ALAE:
                        comparenodename = "ReservePro_FDUltimate_ALAE";
                        break;
                    case PartCode.FDUltimate_Claims:
                        comparenodename = "ReservePro_FDUltimate_Claims";
                        break;
                    case PartCode.FDUltimate_S_and_S:
                        comparenodename = "ReservePro_FDUltimate_S_and_S";
                        break;
                    case PartCode.FDUltimate_Premiums:
                        comparenodename = "ReservePro_FDUltimate_Premiums";
                        break;
                    default:
                        return;
                }

                var _dataobjects = m_xelement.Elements("DataObject");

                foreach (var _dataobject in _dataobjects)
                {
                    if (_dataobject.Attribute("eDataObjectType").Value != comparenodename) continue;

                    XElement remObj = null;
                    // The loop stops right after Remove, so the lazy Elements sequence is not
                    // advanced past the removed node.
                    foreach (var m in _dataobject.Elements("SimpleProperty"))
                    {
                        remObj = m.Attribute("Name").Value == "ManualSelected" ? m : null;
                        if (remObj != null)
                        {
                            remObj.Remove();
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Eight part codes each select an object type and a property name. For example,
        /// BFUltimate_Claims selects the SimpleProperty named DataPart inside a
        /// Reported_Claims_Cumulative object. Other codes, such as FDUltimate_ALAE, return without
        /// changes.
        /// </summary>
        public void RemoveStocasticOverrides(PartCode partcode, int lRPID)
        {
            if (m_xelement != null)
            {
                string comparenodename, compareitem;
                switch (partcode)
                {
                    case PartCode.FDUltimate_Loss:
                        comparenodename = "UltimateClaimsAndLosses";
                        compareitem = "Col2Data";
                        break;
                    case PartCode.FDUltimate_Claims:
                        comparenodename = "UltimateClaimsAndLosses";
                        compareitem = "Col1Data";
                        break;
                    case PartCode.FDUltimate_Premiums:
                        comparenodename = "Premiums_And_Exposures";
                        compareitem = "UltPremiums";
                        break;
                    case PartCode.BFUltimate_Loss:
                        comparenodename = "Paid_Loss_Cumulative";
                        compareitem = "Paid_CumTri";
                        break;
                    case PartCode.BFUltimate_ALAE:
                        comparenodename = "Incd_Loss_Cumulative";
                        compareitem = "Incd_CumTri";
                        break;
                    case PartCode.BFUltimate_Claims:
                        comparenodename = "Reported_Claims_Cumulative";
                        compareitem = "DataPart";
                        break;
                    case PartCode.BFUltimate_S_and_S:
                        comparenodename = "Premiums_And_Exposures";
                        compareitem = "EarnedExposures";
                        break;
                    case PartCode.BFUltimate_Premiums:
                        comparenodename = "Premiums_And_Exposures";
                        compareitem = "EarnedPremiums";
                        break;
                    default:
                        return;
                }

                var _dataobjects = m_xelement.Elements("DataObject");

                foreach (var _dataobject in _dataobjects)
                {
                    if (_dataobject.Attribute("eDataObjectType").Value != comparenodename) continue;

                    foreach (var _data in _dataobject.Elements("SimpleProperty"))
                    {
                        if (_data.Attribute("Name").Value != compareitem)
                            continue;

                        _data.Remove();
                        // Returning leaves both loops, so one call removes at most one property
                        // across the whole element, and enumeration does not continue after the
                        // change.
                        return;
                    }
                }
            }
        }
    }

    internal abstract class AbstractTableCollectionCache
    {
        private Dictionary<object, TableCollection> m_hMap;

        protected abstract TableCollection CreateChild(object hKey);

        protected AbstractTableCollectionCache([MarshalAs(UnmanagedType.U1)] bool bInit)
        {
            if (bInit)
            {
                this.m_hMap = new Dictionary<object, TableCollection>();
            }
        }
        protected unsafe TableCollection GetChildValue(char* input)
        {
            object key;
            TableCollection result = null;

            // Segment.Null is built with false, so its GetTables always lands here and returns
            // TableCollection.Null.
            if (this.IsNull())
            {
                return TableCollection.Null;
            }

            var objkey = input == null ? null : Marshal.PtrToStringBSTR((IntPtr)((void*)input)).Trim();

            if (objkey == null)
                key = TableCollection.Null;
            else
                key = objkey;

            // This cache has no removal method, so entries last as long as the Segment that owns
            // them.
            if (!this.m_hMap.TryGetValue(key, out result))
            {
                result = this.CreateChild(objkey);
                this.m_hMap[key] = result;
            }

            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsNull()
        {
            return this.m_hMap == null;
        }
        private object GetMapKey(object objkey)
        {
            object key;

            if (objkey == null)
                key = TableCollection.Null;
            else
                key = objkey;

            return key;
        }
    }

    /// <summary>
    /// Caches its table collections per model name. The protected constructor builds the map-less
    /// Segment.Null.
    /// </summary>
    internal class Segment : AbstractTableCollectionCache
    {
        private RuntimeDataDictionary m_hDataDict;
        private StochasticMetaTable m_hMetaTable;
        private int m_layer;

        protected Segment()
            : base(false)
        {
            m_layer = 0;
        }
        public Segment(RuntimeDataDictionary hDict, StochasticMetaTable hMetaTable, int layer)
            : base(true)
        {
            m_hDataDict = hDict;
            m_hMetaTable = hMetaTable;
            m_layer = layer;
        }

        /// <summary>
        /// Built with no dictionary or metadata table and with layer 0. Calling RemoveOverride on
        /// it throws NullReferenceException because m_hDataDict is null.
        /// </summary>
        public static readonly Segment Null = new Segment();
        public unsafe TableCollection GetTables(char* tabletype)
        {
            return this.GetChildValue(tabletype);
        }
        public int GetLayerID()
        {
            return m_layer;
        }
        /// <summary>
        /// All three passes run, and each one ignores part codes it does not handle.
        /// FDUltimate_Loss, for instance, is cleared by both the ultimates pass and the stochastic
        /// pass.
        /// </summary>
        public void RemoveOverride(PartCode partcode, int RPID)
        {
            m_hDataDict.RemoveOverrideForSDFs(partcode, RPID);
            m_hDataDict.RemoveOverrideForUltimates(partcode, RPID);
            m_hDataDict.RemoveStocasticOverrides(partcode, RPID);
        }
        /// <summary>
        /// A null or empty name, which includes a null pointer, gives TableCollection.Null, and the
        /// caller caches it under that key like any other result.
        /// </summary>
        protected override TableCollection CreateChild(object hKey)
        {
            var modelname = hKey as string;

            if (!string.IsNullOrEmpty(modelname))
            {
                var tables = this.m_hMetaTable.FilterRowsByModelName(modelname);

                if (tables != null)
                    return new StochasticTables(modelname, this.m_hDataDict, tables);
            }
            return TableCollection.Null;
        }

    }
}
