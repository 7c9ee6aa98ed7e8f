/*
 * Holds one project in memory: a globals LOB seeded from shared default values, a persisted-state
 * LOB, a keyed set of further LOBs, and a name, description, id and save path. The constructor
 * calls NewProject, so every container exists before any read or XML load. GetValueSync picks a
 * LOB by ValueLocation, then either reads or calculates a tag's value and converts it to the
 * requested shape and type. DefaultedGetValueSync wraps that lookup with a fallback value. ReadXml
 * and WriteXml handle the same fields in the same order: name, description, UID, path, globals,
 * state, then ALL_LOBS.
 */
namespace Belnevan.Client.BIL.BusinessLogic.DataObjects
{
    using Microsoft.CSharp.RuntimeBinder;
    using Belnevan.Client.Common;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    public class Project : IXmlSerializable
    {
        private string _ProjectName;
        private string _ProjectDescription;
        /// <summary>
        /// Shared defaults instance, used by NewProject to seed the globals LOB.
        /// </summary>
        private Defaults DefaultValues;

        public Project()
        {
            this.DefaultValues = Defaults.Instance;
            this.ProjectSavePath = string.Empty;
            // Must run in the constructor, because ReadXml fills the existing ProjectGlobals,
            // ProjectState and LOBs objects rather than creating them.
            this.NewProject(null, "", null);
        }

        /// <summary>
        /// Resets the project's own flag and the flag on each LOB. NewProject calls it last, so
        /// setting the name and loading defaults do not leave a fresh project marked dirty.
        /// </summary>
        private void ClearDirtyFlags()
        {
            this.IsDirty = false;
            if (this.ProjectGlobals != null)
            {
                this.ProjectGlobals.IsDirty = false;
            }
            if (this.ProjectGlobals != null)
            {
                this.ProjectState.IsDirty = false;
            }
            if (this.LOBs != null)
            {
                foreach (KeyValuePair<string, LOB> pair in this.LOBs)
                {
                    pair.Value.IsDirty = false;
                }
            }
        }

        /// <summary>
        /// Returns FailsafeValue whenever GetValueSync reports false. For example, a non-calculated
        /// tag that is missing from the chosen LOB yields FailsafeValue, which defaults to null.
        /// </summary>
        public object DefaultedGetValueSync(DataMap.DataMapItem DMI, ValueInfo VI, ValueLocation Location = ValueLocation.PROJECT_GLOBAL, object FailsafeValue = null)
        {
            try
            {
                object value = "";
                // The lookup uses the Location that was passed in.
                if (this.GetValueSync(DMI, VI, out value, Location))
                {
                    return value;
                }
                return FailsafeValue;
            }
            catch (Exception exception)
            {
                ErrorHandler.Report("Failed to find item: " + DMI.GUIName + " value in cache - code default provided", exception, ErrorHandler.ReportType.CONSOLE, null);
            }
            return FailsafeValue;
        }

        /// <summary>
        /// Returns true only when a non-null value was found and converted. Every exception,
        /// including conversion failures, is reported to the console and turned into false, with
        /// Value left unconverted or null.
        /// </summary>
        public bool GetValueSync(DataMap.DataMapItem TagInfo, ValueInfo MyValueInfo, out object Value, ValueLocation Location = ValueLocation.PROJECT_GLOBAL)
        {
            Value = null;
            try
            {
                LOB project = this.ProjectGlobals;
                if (Location == ValueLocation.PERSISTED_STATE)
                {
                    project = this.ProjectState;
                }
                // A stored entry is used only for non-calculated tags. Calculated tags always go
                // to their calculator, even when the LOB holds an entry under the same name.
                if (project.SymbolData.ContainsKey(TagInfo.MatlabTagName) && !TagInfo.IsCalculated)
                {
                    Value = project.SymbolData[TagInfo.MatlabTagName];
                }
                else if (TagInfo.IsCalculated)
                {
                    // The calculator receives ProjectGlobals symbol data in both data slots,
                    // whichever Location was requested.
                    BusinessLogic.ValueInfoEnvelope envelope = new BusinessLogic.ValueInfoEnvelope(this.UID, "", TagInfo, MyValueInfo, this.ProjectGlobals.SymbolData, this.ProjectGlobals.SymbolData, BusinessLogic.ValueInfoEnvelope.RequestType.GET_DATA_GUI_FORMAT, false, null);
                    Value = envelope.RequestItem.Calculator(envelope);
                }
                // Dynamic dispatch means the fetched object must expose MatlabFormattedValue at
                // runtime. If it does not, a RuntimeBinderException is caught below and false is
                // returned.
                dynamic dynamicValue = Value;
                if (dynamicValue != null)
                {
                    object matlabFormattedValue = ShapeConverter.MatlabStringToShape(dynamicValue.MatlabFormattedValue, MyValueInfo.MyShape);
                    Value = TypeConverter.ConvertTypes(matlabFormattedValue, MyValueInfo.ValueType);
                    return true;
                }
            }
            catch (Exception exception)
            {
                ErrorHandler.Report("SyncGetValue failed", exception, ErrorHandler.ReportType.CONSOLE, null);
            }
            return false;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Replaces all three containers and issues a new UID, so earlier LOB data is dropped. The
        /// callback fires only on success, with an empty message. If any step throws, false is
        /// returned and the callback is not called.
        /// </summary>
        public bool NewProject(ProjectCallback Callback, string NewProjectName = "", object Callbackbag = null)
        {
            try
            {
                this.ProjectGlobals = new LOB(this);
                this.ProjectState = new LOB(this);
                this.LOBs = new SynchronizedDictionary<string, LOB>();
                this.UID = Guid.NewGuid().ToString();
                this.ProjectSavePath = "";
                this.ProjectName = NewProjectName;
                // Defaults are added after the containers are recreated, so they land in the new
                // globals LOB.
                var globalDefaults = this.DefaultValues.GetGlobalDefaults();
                this.ProjectGlobals.SymbolData.AddDictionary(globalDefaults);
                this.ClearDirtyFlags();
                if (Callback != null)
                {
                    Callback(this, "", true, Callbackbag);
                }
                return true;
            }
            catch (Exception exception)
            {
                ErrorHandler.Report("Failed request for new project", exception, ErrorHandler.ReportType.CONSOLE, null);
            }
            return false;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Sets name and description through their properties, which marks the project dirty
            // after a load.
            reader.ReadStartElement("Project");
            this.ProjectName = reader.ReadSimpleItem("ProjectName");
            this.ProjectDescription = reader.ReadSimpleItem("ProjectDescription");
            this.UID = reader.ReadSimpleItem("UID");
            this.ProjectSavePath = reader.ReadSimpleItem("ProjectSavePath");
            this.ProjectGlobals.ReadXml(reader);
            this.ProjectState.ReadXml(reader);
            reader.ReadStartElement("ALL_LOBS");
            this.LOBs.ReadXml(reader);
            reader.ReadEndElement();
            reader.ReadEndElement();
            // Deserialized LOBs get their Parent reset to this project, because the XML carries no
            // back-reference.
            foreach (KeyValuePair<string, LOB> pair in this.LOBs)
            {
                pair.Value.Parent = this;
            }
        }

        /// <summary>
        /// Each fixed LOB is wrapped in its own "LOB" element. ProjectSavePath is written here even
        /// though it is marked XmlIgnore, because this method controls the output itself.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteSimpleItem("ProjectName", this.ProjectName);
            writer.WriteSimpleItem("ProjectDescription", this.ProjectDescription);
            writer.WriteSimpleItem("UID", this.UID);
            writer.WriteSimpleItem("ProjectSavePath", this.ProjectSavePath);
            writer.WriteStartElement("LOB");
            this.ProjectGlobals.WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("LOB");
            this.ProjectState.WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("ALL_LOBS");
            this.LOBs.WriteXml(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Set by the ProjectName and ProjectDescription setters, and cleared only by
        /// ClearDirtyFlags.
        /// </summary>
        private bool IsDirty { get; set; }

        public string ProjectName
        {
            get
            {
                return this._ProjectName;
            }
            set
            {
                this._ProjectName = value;
                this.IsDirty = true;
            }
        }

        public string ProjectDescription
        {
            get
            {
                return this._ProjectDescription;
            }
            set
            {
                this._ProjectDescription = value;
                this.IsDirty = true;
            }
        }

        public string UID { get; set; }

        [XmlIgnore]
        public string ProjectSavePath { get; set; }

        public LOB ProjectGlobals { get; set; }

        public LOB ProjectState { get; set; }

        public SynchronizedDictionary<string, LOB> LOBs { get; set; }

        /// <summary>
        /// Signature for the completion notification passed to NewProject. CallbackBag is handed
        /// back unchanged.
        /// </summary>
        public delegate bool ProjectCallback(Project ActiveProject, string Message, bool Success, object CallbackBag = null);

        /// <summary>
        /// Chooses the LOB that GetValueSync reads stored values from: ProjectGlobals or
        /// ProjectState.
        /// </summary>
        public enum ValueLocation
        {
            PROJECT_GLOBAL,
            PERSISTED_STATE
        }
    }
}
