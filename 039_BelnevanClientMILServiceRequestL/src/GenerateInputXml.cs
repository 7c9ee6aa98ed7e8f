using SyvaLio;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace Belnevan.Client.MIL.ServiceRequestLayer
{
    /// <summary>
    /// Fills an annotated template with project and segment values. Configuration sits in static
    /// fields that each constructor call overwrites, so two instances alive at once share the most
    /// recent data, prefix and tag mode.
    /// </summary>
    public class GenerateInputXml
    {
        #region annotated.xml tags

        private const string InternalId        = "internal_id";
        private const string RequiredValue     = "required_value";
        private const string LobPrefix         = "lob_prefix";
        private const string ValidateAsType    = "validate_astype";
        private const string ValidateRule      = "validate_rule";
        private const string MatlabShape       = "matlab_shape";

        #endregion

        private static string                                _requestID             = "request1";
        /// <summary>
        /// Prepended to the tag name of every emitted tag whose template marks lob_prefix as true.
        /// </summary>
        private static string                                _lobPrefix             = "LOB0001_"; // default value, needs to be specified
        /// <summary>
        /// When true, only tags without the lob_prefix flag are written. When false, only prefixed
        /// tags are written. The two modes never emit the same tag.
        /// </summary>
        private static bool                                  _ProjectLevelTagsOnly  = true;        // default value, needs to be specified
        private static Dictionary<string, string>            ProjectLevelData;                    // must be set in GenerateInputXml()
        private static Dictionary<string, string>            SegmentData;                         // must be set in GenerateInputXml()
        /// <summary>
        /// Per instance and never cleared, so calling GenerateRvmInput twice on one instance
        /// returns the first output followed by the second.
        /// </summary>
        private        StringBuilder                         _rvmInputXml = new StringBuilder();

        public GenerateInputXml(Dictionary<string, string> _ProjectData
                               ,Dictionary<string, string> _SegmentData
                               ,string LOBPrefix
                               ,bool ProjectLevelTags)
        {
            ProjectLevelData      = _ProjectData;
            SegmentData           = _SegmentData;

            _lobPrefix            = LOBPrefix;
            _ProjectLevelTagsOnly = ProjectLevelTags;
        }

        /// <summary>
        /// generate the rvm input xml
        /// </summary>
        /// <param name="Model"></param>
        /// <returns></returns>
        public string GenerateRvmInput(ModelType Model)
        {
            var xmlWriterSettings = new XmlWriterSettings();
            // Fragment conformance lets the output hold several top-level elements with no single
            // root.
            xmlWriterSettings.ConformanceLevel    = ConformanceLevel.Fragment;
            xmlWriterSettings.OmitXmlDeclaration  = true;

            using (XmlWriter writer = XmlWriter.Create(_rvmInputXml, xmlWriterSettings))
            {
                // Disposing the writer at the end of the using block flushes any buffered output
                // into _rvmInputXml before it is read.
                ParseXmlTemplate(writer, Model);
            }

            return _rvmInputXml.ToString(); 
        }

        /// <summary>
        /// takes a generic xml node consisting of a tag with three attributes and a value
        /// and produces the string output equal to the input, except with the value substituted by 
        /// the values found in the ProjectDict, where the key to the Value is the InternalKey
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="Model"></param>
        private static void ParseXmlTemplate(XmlWriter writer, ModelType Model)
        {
            var readerSettings = new XmlReaderSettings();
            // The template may hold several top-level nodes, and whitespace and comments are
            // dropped so that only Element, Text and EndElement nodes reach BuildRvmInputTag.
            readerSettings.ConformanceLevel             = ConformanceLevel.Fragment;
            readerSettings.IgnoreWhitespace             = true;
            readerSettings.IgnoreComments               = true;
            readerSettings.IgnoreProcessingInstructions = true;

            var util   = new Utilities();
            var xml    = "";
            var appDir = Utilities.GetRunDirectory(true);

            // A ModelType with no case here leaves xml empty, and the reader then yields no nodes,
            // giving empty output.
            switch (Model)
            {
                case ModelType.Diagnostics:     { xml = util.ReadInitializationFile($"{appDir}ConfigurationData\\DiagnosticsAnnotated.xml");  break; }
                case ModelType.Bootstrap:       { xml = util.ReadInitializationFile($"{appDir}ConfigurationData\\BootstrapAnnotated.xml");    break; }
                case ModelType.Heteroscedastic: { xml = util.ReadInitializationFile($"{appDir}ConfigurationData\\HeteroAnnotated.xml");        break; }
                case ModelType.Mack:            { xml = util.ReadInitializationFile($"{appDir}ConfigurationData\\MackAnnotated.xml");         break; }
                case ModelType.NextGenSim:      { xml = util.ReadInitializationFile($"{appDir}ConfigurationData\\NextGenSimAnnotated.xml");   break; }
                // FutureModel1 and FutureModel2 share one template file.
                case ModelType.FutureModel1:
                    //[fallthrough]
                case ModelType.FutureModel2:    { xml = util.ReadInitializationFile($"{appDir}ConfigurationData\\NextGenDiagAnnotated.xml");   break; }
            }

            var xmlReader = XmlReader.Create(new MemoryStream(Encoding.UTF8.GetBytes(xml)), readerSettings);

            // One template object is built up across the Element, Text and EndElement events of a
            // tag, then replaced after each end tag.
            var inputTagTemplate = new InputTagTemplate(_requestID);

            // read within the template until the stream is exhausted
            while (xmlReader.Read())
            {
                // The template is passed by ref because the end-tag case swaps in a fresh
                // instance.
                BuildRvmInputTag(writer, xmlReader, ref inputTagTemplate);
            }

            writer.Flush();
        }

        /// <summary>
        /// the XmlReader is an IEnumerable system class provided in the System.Xml package
        /// the user of the class can select the type of notification desired via the Switch statement below
        /// the Read() method comes from the IEnumerable interface
        /// 
        /// as the reader returns full tags like '<lob_prefix attr1='blah0' attr2='' attr3=''>ACCTYR</lob_prefix>'
        /// we have to limit our view to tags that have depth greater than zero, which removes the outer tag
        /// thus we can extract the tag name and the value
        /// the tag value is a text field and we use the same tag template through the iteration steps to inspect and modify
        /// the value field, if required
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="reader"></param>
        /// <param name="template"></param>
        private static void BuildRvmInputTag(XmlWriter writer, XmlReader reader, ref InputTagTemplate template)
        {
            // An element's attributes arrive with its start node, its text as a separate node, and
            // the write happens on its end node. Self-closing elements raise no EndElement, so
            // they are never emitted.
            switch (reader.NodeType)
            {
                case XmlNodeType.Element:
                {
                    // Depth 0 is the outer wrapper tag. Only its children are turned into output
                    // tags.
                    if (reader.Depth == 0) { break; }

                    template.TagName = reader.Name;

                    ParseTemplateAttributes(reader, template);

                    break;
                }
                case XmlNodeType.Text:
                {
                    // Text can only follow a start element, so it belongs to the tag currently in
                    // the template.
                    template.TagValue = reader.Value;
                    break;
                }
                case XmlNodeType.EndElement:
                {
                    {
                        // Skipping the depth-0 end tag keeps the wrapper element from being
                        // written.
                        if (reader.Depth > 0)
                        {
                            if (_ProjectLevelTagsOnly != template.IsLobPrefixed)
                            {
                                AddCachedTagToXmlWriterEx(writer, template);
                            }

                            // A fresh template stops attributes or values from carrying into the
                            // next tag that lacks them.
                            template = new InputTagTemplate(_requestID); // clear template for next read
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// iterate the pointer until the attribute is found
        /// after assigning the value to the template, back-up without reading
        /// the value, as this causes the value to be cleared
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="template"></param>
        private static void ParseTemplateAttributes(XmlReader reader,InputTagTemplate template)
        {
            // Without attributes the tag keeps its defaults: not required, not prefixed and a null
            // InternalID.
            if (!reader.HasAttributes) { return; } // short-circuit

            for (var index = 0; index < reader.AttributeCount; index++)
            {
                reader.MoveToAttribute(index);

                switch (reader.Name)
                {
                    case InternalId:      { template.InternalID       = reader.Value; break; }
                    // Any value other than a case-insensitive "True", including an empty one,
                    // counts as false.
                    case RequiredValue:   { template.IsValueRequired  = (string.Compare(reader.Value,"True",StringComparison.CurrentCultureIgnoreCase) == 0); break; }
                    case LobPrefix:       { template.IsLobPrefixed    = (string.Compare(reader.Value,"True",StringComparison.CurrentCultureIgnoreCase) == 0); break; }
                    case ValidateAsType:  { template.ValidateAsType   = reader.Value; break; }
                    case ValidateRule:    { template.ValidateRule     = reader.Value; break; }
                    case MatlabShape:     { template.MatlabShape      = reader.Value; break; }
                        
                    // Unknown attributes are ignored.
                    default:              { continue; }
                }
            }

            // Returns the reader from the last attribute to the element node so the next Read
            // continues normally.
            reader.MoveToElement();
        }

        /// <summary>
        /// Segment values take precedence over project-level values for the same key.
        /// </summary>
        private static bool TryGetValue(Dictionary<string,string> SegmentData, string TagName, out string Symbol)
        {
            Symbol = null;

            // A tag without an internal_id has no key to look up, so it counts as not found.
            if (TagName == null) { return false; }

            // A null segment dictionary falls through to the project-level lookup.
            if( SegmentData != null && SegmentData.TryGetValue(TagName,out Symbol) ) { return true; } // short-circuit, object was cloned from segLevel

            // if we are here it means the object does not exist as a segment level object 
            return ProjectLevelData.ContainsKey(TagName) && ProjectLevelData.TryGetValue(TagName, out Symbol); // short-circuit evaluation
        }

        private static void AddCachedTagToXmlWriterEx(XmlWriter writer, InputTagTemplate template)
        {
            //                                  _, TagValue (object can exist but be empty)
            //                        TrueFnd   v  
            //                       ┌────┴─────┐
            // |                     |   TRUE   |      FALSE    |
            //      
            // | REQUIRED AND FOUND  | addValue | SKIP          |
            // | REQUIRED NOT FOUND  | put blank| SKIP          |
            // | NOT REQD   AND FOUND| addValue | show it        |
            // | NOT REQD       NOT F| SKIP     | SKIP          |
            //       
            // TrueFnd contains the pound sign indicating a substitution is needed. 
            //
            // we have six processing cases
            //                                   ValueFound   ValueRequired
            //                                   ___________  _____________
            // | REQUIRED AND FOUND              |   T        |     T      | sub out
            // | REQUIRED NOT FOUND              |   F        |     T      | nop
            // | REQUIRED AND FOUND but DNE      |   F        |     T      | APPEND THE TAG WITH NO VALUE                 JUST 'REQUIREDVAL'+'ValueFound'
            // | NOT REQUIRED BUT FOUND          |   T        |     F      | sub out and SHOW TAG                         JUST 'REQUIREDVAL'+'ValueFound'
            // | NOT REQ       AND     NOT FOUND |   F        |     F      | never show                                   all must be true
            // | NOT REQ       AND NOT FOUND DNE |   F        |     F      | never show                                   all must be true
            //
            // if subordinate set not fulfilled look in project level dict

            var ValueFound = ProjectLevelData != null;
            // Left empty when the project dictionary is null, which counts as not found.
            var Symbol = string.Empty;

            // The lookup key is the internal_id attribute, not the tag name.
            if (ValueFound) { ValueFound = TryGetValue(SegmentData,template.InternalID,out Symbol); }

            // Non-short-circuit & is harmless here because both operands are plain booleans.
            if (  template.IsValueRequired &  ValueFound )
            {
                // add tag with found value
                template.TagName = template.IsLobPrefixed  ? _lobPrefix + template.TagName : template.TagName;  // append the LOB as prefix
                template.TagValue = Symbol;
            }

            // A required tag is always written, with an empty value when no data is found.
            if (  template.IsValueRequired &  !ValueFound )
            {
                // add empty tag
                template.TagName  = template.IsLobPrefixed  ? _lobPrefix + template.TagName : template.TagName;  // append the LOB as prefix
                template.TagValue = string.Empty;
            }

            if ( !template.IsValueRequired &  ValueFound )
            {
                // add tag with found value
                template.TagName = template.IsLobPrefixed  ? _lobPrefix + template.TagName : template.TagName;  // append the LOB as prefix
                template.TagValue = Symbol;

            }

            // A tag that is optional and has no value is left out entirely.
            if( !template.IsValueRequired && !ValueFound )
            { 
                // nop, no tag to add
                return;
            }

            // start the tag
            writer.WriteStartElement(template.TagName);

            // Receives the possibly prefixed name, so the substring match still works after the
            // prefix is added.
            string StrippedTagval = ElPatchemo(template.TagName, template.TagValue);

            writer.WriteValue(StrippedTagval);

            writer.WriteEndElement();
        }

        // if a computed tag is part of earned premiums...
        private static string ElPatchemo(string TagName, string TagValue)
        {
            string Retval = TagValue;

            if (!string.IsNullOrEmpty(TagName) && !string.IsNullOrEmpty(TagValue))
             {
                // The match is a case-insensitive substring test. The leading underscore means the
                // key word must follow an underscore, as it does after a prefix such as
                // "LOB0001_".
                if (TagName.ToLower().IndexOf("_earnedpremiums")   != -1 ||
                    TagName.ToLower().IndexOf("_ultpremiums")      != -1 || 
                    TagName.ToLower().IndexOf("_earnedexposures")  != -1  )
                {
                    Retval = TagValue.Replace(',', ';');
                }
            }

            return Retval;
        }
    }

    /// <summary>
    /// Mutable holder for one template tag's name, text and parsed annotation attributes.
    /// </summary>
    class InputTagTemplate
    {
        public InputTagTemplate(string theRequestId)
        {
            RequestID = theRequestId;
        }

        public string RequestID         { get; set; }
        public string TagName           { get; set; }
        public string TagValue          { get; set; }
        public string InternalID        { get; set; }
        public bool   IsValueRequired   { get; set; }
        public bool   IsLobPrefixed     { get; set; }
        public string ValidateAsType    { get; set; }
        public string ValidateRule      { get; set; }
        public string MatlabShape       { get; set; }
    }

}
