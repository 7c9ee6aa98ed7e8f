/*
 * Builds input XML for a model from project and segment key/value data through GenerateInputXml,
 * then removes every non-ASCII character so callers always get a string, possibly empty.
 */
namespace Belnevan.Client.MIL.ServiceRequestLayer
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using Belnevan.Client.Common.Interfaces;

    public class XMLGenerator
    {
        XMLAbstration XMLAbstract;

        public XMLGenerator()
        {
            this.XMLAbstract = XMLAbstration.Instance;
        }

        public string GenerateXML(Dictionary<string, string> ProjectData, Dictionary<string, string> SegmentData, ModelType Model, bool ExecuteLocally, bool ProjectLevelTags = true, string LOBPrefix = "LOB0001_")
        {
            // Creates the input xml from the data given.
            GenerateInputXml GenerateXml = new GenerateInputXml(ProjectData, SegmentData, LOBPrefix, ProjectLevelTags);
            // Matches any character outside U+0000 to U+007F, so "café" becomes "caf".
            const string IGNORE_MUGGLES_ASCII = @"[^\u0000-\u007F]";
            string tmpGenerateXml = GenerateXml.GenerateRvmInput(Model);
            // A null or empty result is returned as "" rather than null.
            if (!string.IsNullOrEmpty(tmpGenerateXml)) { tmpGenerateXml = Regex.Replace(tmpGenerateXml, IGNORE_MUGGLES_ASCII, ""); }
            else { tmpGenerateXml = ""; }
            return tmpGenerateXml;
        }
    }
}
