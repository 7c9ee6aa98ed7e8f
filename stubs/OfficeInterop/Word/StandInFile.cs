// Stand-in for Word's document files (Word can't be had here): the stand-in reads and writes its own
// small XML form, whatever the file's extension, so that a report's content can be checked:
//   <document format="..."><run style="" font="" size="" bold="" color="">text</run>
//     <picture alt="" src="" /><pagebreak /><toc><entry>heading</entry></toc></document>
// Paragraph marks are "\r" inside the text. Templates for the stand-in are written in this form.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Word
{
    internal static class StandInFile
    {
        public static void Save(string path, List<Node> nodes, WdSaveFormat? format)
        {
            var root = new XElement("document");
            if (format.HasValue)
                root.SetAttributeValue("format", format.Value.ToString());
            XElement run = null;
            Node runFormat = null;
            foreach (var node in nodes)
            {
                if (node.Shape != null)
                    root.Add(new XElement("picture", new XAttribute("alt", node.Shape.AlternativeText ?? ""), new XAttribute("src", node.Shape.SourceFile ?? "")));
                else if (node.IsPageBreak)
                    root.Add(new XElement("pagebreak"));
                else if (node.Toc != null)
                    root.Add(new XElement("toc", node.Toc.Entries.Select(e => new XElement("entry", e))));
                else
                {
                    if (run == null || !SameFormat(runFormat, node))
                    {
                        run = new XElement("run",
                            Attr("style", node.Style), Attr("font", node.FontName), Attr("size", node.FontSize),
                            Attr("bold", node.Bold), Attr("color", node.Color));
                        runFormat = node;
                        root.Add(run);
                    }
                    run.Value += node.Char;
                    continue;
                }
                run = null;
            }
            var settings = new XmlWriterSettings { Indent = true, NewLineHandling = NewLineHandling.Entitize };
            using (var writer = XmlWriter.Create(path, settings))
                root.Save(writer);
        }

        public static List<Node> Load(string path, _Document document)
        {
            XElement root;
            try
            {
                root = XElement.Load(path, LoadOptions.PreserveWhitespace);
            }
            catch (XmlException e)
            {
                throw new InvalidDataException("'" + path + "' is not a Word stand-in document.", e);
            }
            if (root.Name != "document")
                throw new InvalidDataException("'" + path + "' is not a Word stand-in document.");
            var nodes = new List<Node>();
            foreach (var element in root.Elements())
            {
                switch (element.Name.LocalName)
                {
                    case "picture":
                        nodes.Add(new Node { Shape = new InlineShape(document, (string)element.Attribute("src")) { AlternativeText = (string)element.Attribute("alt") ?? "" } });
                        break;
                    case "pagebreak":
                        nodes.Add(new Node { IsPageBreak = true });
                        break;
                    case "toc":
                        nodes.Add(new Node { Toc = new TableOfContents(document) { Entries = element.Elements("entry").Select(e => e.Value).ToList() } });
                        break;
                    case "run":
                        foreach (var c in element.Value)
                            nodes.Add(new Node
                            {
                                Char = c,
                                Style = (string)element.Attribute("style"),
                                FontName = (string)element.Attribute("font"),
                                FontSize = (float?)element.Attribute("size"),
                                Bold = (int?)element.Attribute("bold"),
                                Color = element.Attribute("color") == null ? (WdColor?)null : (WdColor)System.Enum.Parse(typeof(WdColor), (string)element.Attribute("color"))
                            });
                        break;
                    default:
                        throw new InvalidDataException("'" + path + "' holds an unknown element <" + element.Name + ">.");
                }
            }
            return nodes;
        }

        private static XAttribute Attr(string name, object value) => value == null ? null : new XAttribute(name, value);

        private static bool SameFormat(Node a, Node b) =>
            a.Style == b.Style && a.FontName == b.FontName && a.FontSize == b.FontSize && a.Bold == b.Bold && a.Color == b.Color;
    }
}
