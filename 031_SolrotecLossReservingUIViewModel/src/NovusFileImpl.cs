/*
 * Saves and loads a project as one XML tree in which each segment gets its own element and each
 * data object's properties are stored as child elements. On save, the project-name constructor
 * builds the root, and GetSerializer hands out save serializers. Those serializers find or create
 * an object's element through GetXElement, which files data objects under the element of their
 * owning segment. On load, the contract-resolver constructor sets IsLoading, and ReadAll reads the
 * project settings first, then the segments, then the remaining global data objects. Before each
 * object gets a load serializer, its element is recorded in _nodeDict. Completed signals the end
 * of ReadAll, even when loading throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Xml.Linq;
using Belnevan.Client.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using SyvaLio;
using Belnevan.Client.Common.Interfaces;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Model;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class NovusFileImpl : NovusFile
    {
        /// <summary>
        /// Set only by the loading constructor; the load serializer uses it to turn JsonProperty
        /// text back into typed values.
        /// </summary>
        private JsonSerializer jsonSerializer;
        /// <summary>
        /// Set by the saving constructor and replaced by ReadSegmentStochasticData. Segment
        /// elements and global data objects are appended to it.
        /// </summary>
        private XElement _root;
        /// <summary>
        /// Written as the root's Version attribute and handed to VersionTransform when reading, so
        /// older documents are brought up to this version first.
        /// </summary>
        private Int32 _CurrentXMLVersion = 1;
        /// <summary>
        /// Holds one element per segment, so every object owned by the same segment lands under a
        /// single Segment element.
        /// </summary>
        private Dictionary<ISegment, XElement> _elementDict = new Dictionary<ISegment, XElement>();
        /// <summary>
        /// Maps any object to the element that holds its properties. Saving fills it lazily in
        /// GetXElement, while loading fills it before a serializer runs, so reads can find the
        /// element by instance.
        /// </summary>
        private Dictionary<Object, XElement> _nodeDict = new Dictionary<Object, XElement>();
        /// <summary>
        /// Objects already written as a ComplexProperty. GetSerializer gives them the no-op
        /// serializer, so their properties are not written a second time elsewhere.
        /// </summary>
        private List<Object> _alreadySerializedObjects = new List<Object>();
        /// <summary>
        /// Completed only once, from the finally block of ReadAll.
        /// </summary>
        private Subject<Object> _completed = new Subject<Object>();

        /// <summary>
        /// The loading constructor leaves _root null. The contract resolver only affects how
        /// JsonProperty values are deserialized.
        /// </summary>
        public NovusFileImpl(IContractResolver contractResolver, bool isSystemFile = false)
        {
            IsLoading = true;
            IsSystemFile = isSystemFile;
            this.jsonSerializer = JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = contractResolver });
        }

        /// <summary>
        /// The saving constructor. The root is named ApplicationName plus "Project", and the Name
        /// attribute is left out when projName is null or empty.
        /// </summary>
        public NovusFileImpl(string projName)
        {
            _root = new XElement(Utilities.ApplicationName + "Project");

            if (!String.IsNullOrEmpty(projName))
            {
                _root.Add(new XAttribute("Name", projName));
            }

            _root.Add(new XAttribute("Version", this._CurrentXMLVersion.ToString()));
            _root.Add(new XAttribute("Build", Belnevan.Client.Common.Version.GetAriusBusinessVersion()));
            _root.Add(new XAttribute("Codename", Utilities.ApplicationCodeName));

            IsLoading = false;
        }

        public Boolean IsLoading { get; private set; }
        public Boolean IsSystemFile { get; private set; }

        public IObservable<object> Completed { get { return _completed.AsObservable(); } }

        /// <summary>
        /// When saving, an object already written as a ComplexProperty gets the no-op serializer,
        /// and any other object gets a save serializer with that object as its fallback parent.
        /// When loading with a given element, the serializer is bound to that element. Otherwise it
        /// looks the element up in _nodeDict at each read.
        /// </summary>
        public virtual Serializer GetSerializer(object obj, XElement element = null)
        {
            if (!IsLoading)
            {
                if (_alreadySerializedObjects.Contains(obj))
                {
                    return new NovusNullFileSerializer();
                }
                else
                {
                    return new NovusFileSerializerForSave(this, obj);
                }
            }
            else
            {
                if (element == null)
                {
                    return new NovusFileSerializerForLoad(this, obj);
                }
                else
                {
                    return new NovusFileSerializerForLoad(this, element);
                }
            }
        }
        #region Accessing XML
        /// <summary>
        /// A null segment maps to the root, because ret keeps its _root value when the condition
        /// short-circuits. The new element is put in _elementDict before segment.Serialize runs.
        /// The segment's properties may be written through GetXElement, which comes back here and
        /// has to find this element instead of creating a second one.
        /// </summary>
        private XElement GetXElementForSegment(ISegment segment)
        {
            XElement ret = this._root;

            if ((segment != null) && (this._elementDict.TryGetValue(segment, out ret) == false))
            {
                /* Need to process for the first time */
                var segElem = new XElement(ElementName.Segment);
                segElem.Add(new XAttribute("Name", segment.Name));
                segElem.Add(new XAttribute("Description", segment.Description ?? String.Empty));
                segElem.Add(new XAttribute(AttributeName.UID, segment.UID));
                this._root.Add(segElem);

                this._elementDict.Add(segment, segElem);

                segment.Serialize(this.GetSerializer(segment), this.IsLoading);

                ret = segElem;
            }

            return ret;
        }

        /// <summary>
        /// Resolution order: first a cached element, then the segment element for a Segment. Next
        /// comes a new DataObject element, typed by export ID, for a data object that is not
        /// ignored; it is appended under its owner's segment element, or under the root when the
        /// owner is null. Last comes the parent's element, found by recursing with no parent. For
        /// example, a plain helper object serialized with parent P shares P's element, so its
        /// properties sit beside P's.
        /// </summary>
        private XElement GetXElement(object obj, object parent)
        {
            XElement ret;

            if (this._nodeDict.TryGetValue(obj, out ret) == false)
            {
                /* Need to process for the first time */

                var serialObj = obj as IDataObjectSerializer;
                // A data object whose Ignore is true gets no element of its own and falls through
                // to its parent's element.
                Boolean doNotSerialize = (obj as IIgnoreDataObjectSerializer)?.Ignore ?? false;
                if (obj is Segment segment)
                {
                    ret = GetXElementForSegment(segment);
                }
                else if ((serialObj != null) && (doNotSerialize == false))
                {
                    ret = new XElement(ElementName.DataObject);
                    ret.Add(new XAttribute(AttributeName.eDataObjectType, serialObj.GetObjectExportID().ToString()));

                    var segXElem = this.GetXElementForSegment(serialObj.SegmentOwner);
                    segXElem.Add(ret);
                }
                else if (parent != null)
                {
                    ret = this.GetXElement(parent, null);
                }

                if (ret != null)
                {
                    // Cached so that later properties of the same object go into the same element.
                    this._nodeDict.Add(obj, ret);
                }
                else
                {
                    // The element is detached and not cached, so properties written to it never
                    // reach the saved document.
                    ret = new XElement("Null");
                }
            }

            return ret;
        }

        private void SetXElement(object obj, XElement element)
        {
            // Uses the indexer rather than Add, so a later mapping for the same object replaces
            // the earlier one.
            this._nodeDict[obj] = element;
        }

        private void SetXElementForConversion(eDataObjectType eType, XElement element, Segment seg)
        {
            // Used when no live serializer handles a type: the segment may supply a view model
            // that reads the older data. The view model is mapped to the element first, so its
            // reads during LoadOldData resolve to this element.
            var vm = seg.GetViewModelForConversion(eType);
            if (vm != null)
            {
                this._nodeDict[vm] = element;
                vm.LoadOldData(this, eType);
            }
        }

        #endregion
        #region Saving to Files
        public void WriteAll(Stream stream)
        {
            // The whole current tree becomes the document. Nothing is merged.
            var doc = new XDocument();
            doc.Add(this._root);
            doc.Save(stream);
        }

        /// <summary>
        /// An empty or null mergeToXml falls back to a plain write. Otherwise the old document is
        /// kept, apart from its green-box data objects. Those are removed, and the current
        /// green-box objects are copied into the old segment whose UID matches. Example: old
        /// segment "A" holds green-box X and other Y, and the current segment "A" holds green-box
        /// X2, so the output segment "A" holds Y and X2. Current segments missing from the old
        /// document add nothing.
        /// </summary>
        public void WriteAll(Stream stream, string mergeToXml)
        {
            if (String.IsNullOrEmpty(mergeToXml))
            {
                this.WriteAll(stream);
                return;
            }

            var oldDoc = XDocument.Parse(mergeToXml);

            /* Purge old data objects */
            List<XElement> oldObjs = oldDoc.Descendants(ElementName.DataObject)
                                           .Where(CanHaveGreenBoxes).ToList();

            oldObjs.ForEach(n => n.Remove());

            // Only green-box objects sitting directly under a Segment element are matched by UID.
            foreach (var segment in oldDoc.Descendants(ElementName.Segment))
            {
                oldObjs = this._root.Descendants(ElementName.DataObject)
                                    .Where(CanHaveGreenBoxes)
                                    .Where(x => x.Parent != null && x.Parent.Name == ElementName.Segment &&
                                                x.Parent.Attribute(AttributeName.UID).Value == segment.Attribute(AttributeName.UID).Value)
                                    .ToList();

                // The elements already have a parent in _root, so LINQ to XML adds clones and the
                // current tree stays intact.
                segment.Add(oldObjs);
            }


            oldDoc.Save(stream);
        }

        /// <summary>
        /// Type strings that are unknown or do not parse count as not green-box, so those objects
        /// survive in the old document.
        /// </summary>
        private static Boolean CanHaveGreenBoxes(XElement x)
        {
            return Enum.TryParse(x.Attribute(AttributeName.eDataObjectType).Value, out eDataObjectType type) &&
                   Segment.GreenBoxTypes.Contains(type);
        }

        #endregion
        #region Reading from Save Files

        public void ReadAll(Stream s, IProjectViewModel project)
        {
            // Rewinds first, so a stream just written to can be passed straight in. The stream has
            // to be seekable.
            s.Position = 0;
            ReadAll(XDocument.Load(s), project);
        }

        public void ReadSegment(Stream s, Segment segment, IProjectViewModel project, Boolean dataOnly)
        {
            s.Position = 0;
            var doc = XDocument.Load(s);
            // Only the first Segment under the root is read. If there is none, nothing happens.
            var segElement = doc.Root.Element(ElementName.Segment);
            ReadSegment(segElement, segment, project, dataOnly);
        }

        public void ReadSegment(XElement segElement, Segment segment, IProjectViewModel project, Boolean dataOnly)
        {
            if (segElement != null)
            {
                ProcessSegment(segElement, project, segment, dataOnly);
            }
        }

        /// <summary>
        /// Order matters. Transforms run first, then project settings (the last such element wins),
        /// so that segments and global objects load against those settings. Segments are collected
        /// and handed to the project in one AddSegments call, so a failure on any segment is
        /// reported and leaves none of them added. Global objects load afterwards either way.
        /// </summary>
        private void ReadAll(XDocument doc, IProjectViewModel project)
        {
            try
            {
                VersionTransform.ApplyTransforms(_CurrentXMLVersion, ref doc);

                /* Process Project Elements */
                XElement projSettingsElement = doc.Root.Elements(ElementName.DataObject).LastOrDefault(e => GetAttribute(e, AttributeName.eDataObjectType) == "Project_Settings");
                if (projSettingsElement != null)
                {
                    ProcessDataObject(null, projSettingsElement, project);
                }

                /* Process Segment Elements */
                try
                {
                    List<Segment> segs = new List<Segment>();
                    foreach (var segElement in doc.Root.Elements(ElementName.Segment))
                    {
                        String name = GetAttribute(segElement, "Name");
                        String description = GetAttribute(segElement, "Description");
                        // The layer comes from the segment's ReservePro_Project data object. "Net"
                        // is used when it has none.
                        String layer = this.GetLayer(segElement) ?? "Net";
                        String uid = GetAttribute(segElement, AttributeName.UID);
                        Segment seg = this.CreateSegmentForLoad(project, name, description, uid, layer);

                        this.ProcessSegment(segElement, project, seg, false);
                        segs.Add(seg);
                    }

                    if (segs.Count > 0)
                    {
                        project.AddSegments(segs);
                    }
                }
                catch (Exception e)
                {
                    ErrorHandler.Report("Error during file load: " + e.Message, null);
                }

                /* Process other (global) data objects */
                foreach (var element in doc.Root.Elements(ElementName.DataObject))
                {
                    // Skipped because it was already applied before the segments.
                    if (element != projSettingsElement)
                    {
                        ProcessDataObject(null, element, project);
                    }
                }
            }
            finally
            {
                // Signals completion even when a transform or a global object throws; the
                // exception still propagates to the caller.
                _completed.OnCompleted();
            }
        }

        /// <summary>
        /// Segments with an empty UID are skipped, and so are all their data objects. With dataOnly
        /// set, SerializeForDataOnly is used in place of the full Serialize. Only DataObject
        /// children are dispatched here; the segment's own property elements are read by its
        /// serializer.
        /// </summary>
        private void ProcessSegment(XElement element, IProjectViewModel project, Segment segment, Boolean dataOnly)
        {
            if (!String.IsNullOrEmpty(segment.UID))
            {
                // Mapped first, so objects that fall back to the segment as their parent resolve
                // to this element.
                this.SetXElement(segment, element);

                if (!dataOnly)
                {
                    segment.Serialize(this.GetSerializer(segment, element), this.IsLoading);
                }
                else
                {
                    segment.SerializeForDataOnly(this.GetSerializer(segment, element), this.IsLoading);
                }

                foreach (var node in element.Elements())
                {
                    if (node.Name == ElementName.DataObject)
                    {
                        ProcessDataObject(segment, node, project);
                    }
                }
            }
        }

        /// <summary>
        /// A blank ID creates the segment with a fresh Guid and no layer. Otherwise the given ID
        /// and layer are used.
        /// </summary>
        private Segment InitSegment(IProjectViewModel project, String name, String description, String segmentID, String layer)
        {
            if (String.IsNullOrWhiteSpace(segmentID))
            {
                return project.AddSegment(name, description, Guid.NewGuid(), true);
            }

            return project.AddSegment(name, description, segmentID, layer);
        }

        private Segment CreateSegmentForLoad(IProjectViewModel project, String name, String description, String segmentID, String layer)
        {
            return project.CreateSegmentForLoad(name, description, segmentID, layer);
        }

        /// <summary>
        /// Returns the text of the first SimpleProperty named Layer on the first ReservePro_Project
        /// data object, or null if either is missing.
        /// </summary>
        private String GetLayer(XElement segmentElement)
        {
            var proj = segmentElement.Elements("DataObject").FirstOrDefault(e => this.HasAttributeValue(e, "eDataObjectType", "ReservePro_Project"));
            if (proj == null)
            {
                return null;
            }

            var prop = proj.Elements("SimpleProperty").FirstOrDefault(e => this.HasAttributeValue(e, "Name", "Layer"));
            if (prop != null)
            {
                return prop.Value;
            }

            return null;
        }

        private Boolean HasAttributeValue(XElement element, XName attrName, String expectedValue)
        {
            XAttribute nameAttr = element.Attribute(attrName);
            return (nameAttr != null) && (nameAttr.Value == expectedValue);
        }

        /// <summary>
        /// Gives an empty string for a null element or a missing attribute. Equality checks and
        /// Enum.TryParse then simply fail instead of throwing.
        /// </summary>
        private static String GetAttribute(XElement e, String attrName)
        {
            if (e == null)
            {
                return String.Empty;
            }

            XAttribute attr = e.Attribute(attrName);
            if (attr == null)
            {
                return String.Empty;
            }

            return attr.Value;
        }

        /// <summary>
        /// Elements whose type attribute does not parse as eDataObjectType are ignored. Global
        /// objects come from ObjectManager, where First throws if no object matches. Segment
        /// objects come from the segment itself. When neither supplies a serializer, the segment's
        /// conversion view model gets the element.
        /// </summary>
        private void ProcessDataObject(Segment segment, XElement element, IProjectViewModel project)
        {
            if (Enum.TryParse(GetAttribute(element, AttributeName.eDataObjectType), out eDataObjectType eType))
            {
                ISpecialSerializer serialObj = null;
                if (segment == null)
                {
                    serialObj = ObjectManager.Instance.FindObjectsFromExportID(eType, true).First();
                }
                else
                {
                    serialObj = segment.FindSerializerFromExportId(eType);
                }

                if (serialObj != null)
                {
                    // Mapped before Serialize, so nested reads that resolve by instance find this
                    // element.
                    this.SetXElement(serialObj, element);
                    var serializer = this.GetSerializer(serialObj, element);
                    serialObj.Serialize(serializer, this.IsLoading);
                }
                else
                {
                    SetXElementForConversion(eType, element, segment);
                }
            }
        }
        #endregion
        #region Reading from Stochastic Save Files

        /// <summary>
        /// Builds a new root holding a single Segment element for this segment, replacing any
        /// earlier tree, so the same instance can be written back later. A null segmentElement
        /// stops after that setup. Otherwise the segment reads its own data, and then each data
        /// object whose type lacks the ReservePro_ prefix is routed by segment UID and type string.
        /// </summary>
        public void ReadSegmentStochasticData(XElement segmentElement, Segment segment)
        {
            /* Create Faux "Document" root element for LDF Import */
            var segEle = new XElement(ElementName.Segment);
            segEle.Add(new XAttribute("Name", segment.Name));
            segEle.Add(new XAttribute("Description", segment.Description ?? String.Empty));
            segEle.Add(new XAttribute(AttributeName.UID, segment.UID));

            this._root = new XElement(Utilities.ApplicationName + "Project");
            this._root.Add(segEle);
            this._elementDict.Add(segment, segEle);

            // parse and import
            if (segmentElement == null)
            {
                return;
            }

            // Add throws if the segment is already mapped, so one instance handles one stochastic
            // read.
            this._nodeDict.Add(segment, segmentElement);

            segment.SerializeMacAndHayneMle(this);

            foreach (var node in segmentElement.Elements())
            {
                if (node.Name == ElementName.DataObject)
                {
                    String objType = GetAttribute(node, AttributeName.eDataObjectType);
                    if (!objType.StartsWith("ReservePro_"))
                    {
                        VMBase vm = ObjectManager.Instance.FindObjectFromExportID(segment.UID, objType, "");
                        if (vm != null)
                        {
                            this.SetXElement(vm, node);
                            vm.Serialize(this);
                        }
                        else
                        {

                            // Types with no matching view model fall back to conversion, as long
                            // as the string parses as eDataObjectType.
                            if (Enum.TryParse(objType, out eDataObjectType eType))
                            {
                                SetXElementForConversion(eType, node, segment);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region SubClasses
        #region Serialization Helpers
        /// <summary>
        /// Writes each property as a child of the element for the property's owning instance. The
        /// parent object passed to GetSerializer is only used when that instance has no element of
        /// its own.
        /// </summary>
        private class NovusFileSerializerForSave : Serializer
        {
            private NovusFileImpl _file;
            private Object _parent;

            public NovusFileSerializerForSave(NovusFileImpl file, Object parent)
            {
                this._file = file;
                this._parent = parent;
            }

            /// <summary>
            /// The name is the abbreviated tag or, when that is empty, the member name. The first
            /// write of a name wins. A second property with the same Name on the same element is
            /// not added, and the method returns false. It also returns false for a null instance
            /// or a null value. Example: Count = 3 adds a SimpleProperty named Count with text 3;
            /// repeating the call adds nothing.
            /// </summary>
            private Boolean SetValue<T>(String abbrTag, Expression<Func<T>> expr, Func<Object, String> converter, Boolean asJson)
            {
                var ret = false;
                var obj = ExpressionHelper.GetInstance<T>(expr); //Slow path, but only used in Save

                if (obj != null)
                {
                    var value = ExpressionHelper.GetValue<T>(expr); // Slow path, but only used in Save
                    if (value != null)
                    {
                        Object val;
                        if (converter == null)
                        {
                            val = value;
                        }
                        else
                        {
                            val = converter(value);
                        }

                        var name = String.IsNullOrEmpty(abbrTag) ? ExpressionHelper.GetMember(expr).Name : abbrTag;

                        XElement elem = this.GetPropertyElement(name, val, asJson);

                        var eleName = GetAttribute(elem, "Name");
                        var eClosest = this._file.GetXElement(obj, this._parent);
                        // The duplicate check is by Name attribute across all property kinds on
                        // the element.
                        ret = eClosest.Elements().Any(e => GetAttribute(e, "Name") == eleName);
                        if (ret == false)
                        {
                            eClosest.Add(elem);
                        }
                    }
                }

                return !ret;
            }

            public override Boolean Serialize<T>(Expression<Func<T>> expr, String abbrTag = "") /* Slow path, but only used in Save */
            {
                return this.SetValue(abbrTag, expr, null, false);
            }

            public override Boolean SerializeJson<T>(Expression<Func<T>> expr, String abbrTag = "")
            {
                return this.SetValue(abbrTag, expr, null, true);
            }

            public override Boolean Serialize<T>(Expression<Func<T[]>> expr, String abbrTag = "")
            {
                // Arrays are turned into a single row-vector string, which is then stored as a
                // SimpleProperty.
                return this.SetValue(abbrTag, expr, a => CalsavexMatlabFormatConversions.N_ToRowVectorString<T>((dynamic)a), false);
            }

            public override Boolean Serialize<T>(Expression<Func<T[,]>> expr, String abbrTag = "")
            {
                // Two-dimensional arrays are stored as one matrix string in a SimpleProperty.
                return this.SetValue(abbrTag, expr, a => CalsavexMatlabFormatConversions.N_ToMatrixString<T>((dynamic)a), false);
            }

            /// <summary>
            /// The kind is chosen in this order: an ISpecialSerializer becomes a ComplexProperty, a
            /// sequence of XElements becomes a ComplexProperty wrapping them, and an XElement
            /// becomes an XMLProperty. Anything asked for as JSON, or a JToken, becomes a
            /// JsonProperty with JSON text. Everything else becomes a SimpleProperty holding the
            /// value's XML text.
            /// </summary>
            private XElement GetPropertyElement(String name, Object value, Boolean asJson)
            {
                XElement elem = null;

                if ((value is ISpecialSerializer serObj))
                {
                    elem = new XElement("ComplexProperty");
                    // Mapped first, so the nested object's properties are written inside this
                    // ComplexProperty rather than under a new element.
                    this._file.SetXElement(value, elem);
                    serObj.Serialize(this._file.GetSerializer(serObj), this._file.IsLoading);
                    // Recorded only after its own Serialize, which therefore still gets a real
                    // save serializer. Later requests for it get the no-op one.
                    this._file._alreadySerializedObjects.Add(value);
                }
                else if (value is IEnumerable<XElement>)
                {
                    elem = new XElement("ComplexProperty", value);
                }
                else if (value is XElement)
                {
                    elem = new XElement("XMLProperty", value);
                }
                else if (asJson || value is JToken)
                {
                    elem = new XElement("JsonProperty", JsonConvert.SerializeObject(value));
                }
                else
                {
                    elem = new XElement("SimpleProperty", value);
                }

                elem.Add(new XAttribute("Name", name));
                return elem;
            }

            public override Boolean AttrExists<T>(Expression<Func<T>> expr, String abbrTag = "")
            {
                // Saving never reports a stored property.
                return false;
            }
        }

        /// <summary>
        /// Reads properties back from an element bound at construction or, failing that, from the
        /// _nodeDict entry for the property's instance, falling back to the parent's entry.
        /// </summary>
        private class NovusFileSerializerForLoad : Serializer
        {
            private NovusFileImpl _file;
            private Object _parent;
            private XElement _element;

            public NovusFileSerializerForLoad(NovusFileImpl file, Object parent)
            {
                this._file = file;
                this._parent = parent;
            }

            public NovusFileSerializerForLoad(NovusFileImpl file, XElement element)
            {
                this._file = file;
                this._element = element;
            }

            /// <summary>
            /// A bound element always wins, so every read through this serializer comes from that
            /// element whatever the instance.
            /// </summary>
            private XElement GetXElement(Object obj)
            {
                if (this._element != null)
                {
                    return this._element;
                }
                else if (this._file._nodeDict.ContainsKey(obj))
                {
                    return this._file._nodeDict[obj];
                }
                else
                {
                    return this._file._nodeDict[this._parent];
                }
            }

            /// <summary>
            /// Looks for the name in SimpleProperty, ComplexProperty, XMLProperty and JsonProperty
            /// elements, in that order, and stops at the first kind that matches. A converter, when
            /// given, replaces typed parsing for SimpleProperty text.
            /// </summary>
            private Boolean SetValue<T>(String abbrTag, Expression<Func<T>> expr, Func<String, Object> converter = null)
            {
                var ret = false;

                var obj = ExpressionHelper.GetInstance<T>(expr);
                if (obj != null)
                {
                    var name = String.IsNullOrEmpty(abbrTag) ? ExpressionHelper.GetMember(expr).Name : abbrTag;
                    var eRoot = this.GetXElement(obj);

                    /* SimpleProperty */
                    var values = eRoot.Elements("SimpleProperty");
                    if (values.Any())
                    {
                        var eValue = values.FirstOrDefault(e => e.Attribute("Name")?.Value == name);
                        if (eValue != null)
                        {
                            if (converter == null)
                            {
                                ExpressionHelper.SetValue(expr, GetTypedValue<T>(eValue));
                            }
                            else
                            {
                                ExpressionHelper.SetValue(expr, converter(eValue.Value));
                            }
                            ret = true;
                        }
                    }

                    /* ComplexProperty */
                    if (!ret)
                    {
                        values = eRoot.Elements("ComplexProperty");
                        if (values.Any())
                        {
                            var eValue = values.FirstOrDefault(e => e.Attribute("Name")?.Value == name);
                            if (eValue != null)
                            {
                                // An existing ISpecialSerializer value is filled in place from the
                                // ComplexProperty rather than replaced. A sequence of XElements
                                // receives the child elements. Any other type is left unchanged
                                // but still counts as found.
                                var serObj = ExpressionHelper.GetValue(expr) as ISpecialSerializer;
                                if (serObj != null)
                                {
                                    if (this._file != null)
                                    {
                                        this._file.SetXElement(serObj, eValue);
                                    }

                                    var serializer = this._file.GetSerializer(serObj, eValue);
                                    serObj.Serialize(serializer, this._file.IsLoading);
                                }
                                else if (typeof(T) == typeof(IEnumerable<XElement>))
                                {
                                    ExpressionHelper.SetValue(expr, eValue.Elements());
                                }
                                ret = true;
                            }
                        }
                    }

                    /* XMLProperty */
                    if (!ret)
                    {
                        values = eRoot.Elements("XMLProperty");
                        if (values.Any())
                        {
                            var eValue = values.FirstOrDefault(e => e.Attribute("Name")?.Value == name);
                            if (eValue != null)
                            {
                                // Single requires exactly one child element inside the
                                // XMLProperty.
                                ExpressionHelper.SetValue(expr, eValue.Elements().Single());
                                ret = true;
                            }
                        }
                    }

                    /* JSONProperty */
                    if (!ret)
                    {
                        values = eRoot.Elements("JsonProperty");
                        if (values.Any())
                        {
                            var eValue = values.FirstOrDefault(e => e.Attribute("Name")?.Value == name);
                            if (eValue != null)
                            {
                                // Deserialized with the contract resolver given to the loading
                                // constructor.
                                ExpressionHelper.SetValue(expr, this._file.jsonSerializer.Deserialize<T>(new JsonTextReader(new StringReader(eValue.Value))));
                            }
                        }
                    }
                }

                return ret;
            }

            public override Boolean Serialize<T>(Expression<Func<T>> expr, String abbrTag = "")
            {
                return this.SetValue(abbrTag, expr);
            }

            public override Boolean Serialize<T>(Expression<Func<T[]>> expr, String abbrTag = "")
            {
                // Comma-separated text becomes a T array. For example "1,2,3" with T as Int32 is
                // split into three parts, each parsed by GetTypedValue.
                return this.SetValue(abbrTag, expr, a => ConvertStringVector<T>(a));
            }

            public override Boolean SerializeJson<T>(Expression<Func<T>> expr, String abbrTag = "")
            {
                return this.SetValue(abbrTag, expr);
            }

            public override Boolean Serialize<T>(Expression<Func<T[,]>> expr, String abbrTag = "")
            {
                // Object matrices are read as string matrices, since the text carries no element
                // type.
                if (typeof(T) == typeof(Object))
                {
                    return this.SetValue(abbrTag, expr, a => a.N_FromMatrixString<String>());
                }
                else
                {
                    return this.SetValue(abbrTag, expr, a => a.N_FromMatrixString<T>());
                }
            }

            /// <summary>
            /// The element's text takes precedence over the value argument. Types that are not
            /// handled return default(T).
            /// </summary>
            private static T GetTypedValue<T>(XElement element, String value = null)
            {
                if (element != null)
                {
                    value = element.Value;
                }

                object retVal = default(T);
                var type = typeof(T);

                if (type == typeof(String))
                {
                    retVal = value;
                }
                else if (type == typeof(Boolean))
                {
                    // Convert.ToBoolean accepts only true or false text, in any case, and gives
                    // false for null.
                    retVal = Convert.ToBoolean(value);
                }
                else if (type == typeof(Double))
                {
                    retVal = value.N_ToDouble();
                }
                else if (type == typeof(Int32))
                {
                    retVal = value.N_ToInt();
                }
                else if (type.IsEnum)
                {
                    retVal = Enum.Parse(typeof(T), value);
                }
                else if (type == typeof(object))
                {
                    // For object, "True", "False" and "NaN" map to those values, and other text is
                    // tried as an invariant-culture double. For example "2.5" gives 2.5, while
                    // "abc" leaves null.
                    switch (value)
                    {
                        case "True": retVal = true; break;
                        case "False": retVal = false; break;
                        case "NaN": retVal = double.NaN; break;
                    }
                    if (retVal == null && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                    {
                        retVal = d;
                    }
                }
                else if ((type == typeof(DateTime)) && (element != null))
                {
                    retVal = (DateTime)element;
                }
                else if (type == typeof(Guid))
                {
                    retVal = Guid.Parse(value);
                }

                return (T)retVal;
            }

            private static Object ConvertStringVector<T>(String input)
            {
                // Each part is parsed without an element, so only the value string is used.
                return input.Split(',').Select(v => GetTypedValue<T>(null, v)).ToArray();
            }

            /// <summary>
            /// Only SimpleProperty and ComplexProperty elements count; XMLProperty and JsonProperty
            /// are not checked.
            /// </summary>
            public override Boolean AttrExists<T>(Expression<Func<T>> expr, String abbrTag = "")
            {
                var obj = ExpressionHelper.GetInstance<T>(expr);
                if (obj != null)
                {
                    var name = String.IsNullOrEmpty(abbrTag) ? ExpressionHelper.GetMember(expr).Name : abbrTag;
                    if (this.GetXElement(obj).Elements("SimpleProperty").Where(e => e.Attribute("Name").Value == name).SingleOrDefault() != null)
                    {
                        return true;
                    }

                    if (this.GetXElement(obj).Elements("ComplexProperty").Where(e => e.Attribute("Name").Value == name).SingleOrDefault() != null)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Writes and reads nothing, and reports false for every call. GetSerializer returns it for
        /// objects already written as a ComplexProperty.
        /// </summary>
        private class NovusNullFileSerializer : Serializer
        {
            public override Boolean Serialize<T>(Expression<Func<T>> expr, String abbrTag = "")
            {
                return false;
            }

            public override Boolean SerializeJson<T>(Expression<Func<T>> expr, String abbrTag = "")
            {
                return false;
            }

            public override Boolean Serialize<T>(Expression<Func<T[]>> expr, String abbrTag = "")
            {
                return false;
            }

            public override Boolean Serialize<T>(Expression<Func<T[,]>> expr, String abbrTag = "")
            {
                return false;
            }

            public override Boolean AttrExists<T>(Expression<Func<T>> expr, String abbrTag = "")
            {
                return false;
            }
        }
        #endregion
        #endregion
    }
}
