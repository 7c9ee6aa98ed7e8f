/*
 * Represents a graph entry on a deterministic print page, adding an optional graph type to the
 * base item's ID and title. Setting a different graph type resets _token to null, and CreateToken
 * copies the current graph type into each token it builds. Serialize and ToXml write the graph
 * type only when it is not blank, and FromXml rebuilds an item from the attributes ToXml writes.
 */
using System.Linq.Expressions;
using System.Xml.Linq;
using Belnevan.Client.Common;


namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing 
{
    public class PrintingPageDeterministicGraphItem : PrintingPageDeterministicItem, IPrintToXml
    {
        private string _graphType;

        public PrintingPageDeterministicGraphItem ( )
            : base(-1, string.Empty )
        {
        }

        public PrintingPageDeterministicGraphItem(int rpid, string title)
            : base(rpid, title)
        {
        }

        public override string Display
        {
            get
            {
                return Title;
            }
        }

        public string GraphType
        {
            get
            {
                return _graphType;
            }
            set
            {
                // An equal value, including null to null, returns early so _token is kept.
                if (string.Equals(_graphType, value))
                {
                    return;
                }

                _graphType = value;
                _token = null;
            }
        }

        protected override RPToken CreateToken(int id, string name)
        {
            return new RPToken(id, name)
            {
                GraphType = GraphType
            };
        }

        public override bool IsGraph()
        {
            return true;
        }

        public override void Serialize(Serializer s, bool isLoading)
        {
            base.Serialize(s, isLoading);
            // Loading always reads the value; saving skips a null or whitespace graph type, so
            // none is written.
            if ( isLoading || !string.IsNullOrWhiteSpace ( GraphType ) )
            {
                s.Serialize<string>(() => GraphType, "GraphType");
            }
        }

        public XElement ToXml ()
        {
            var element = new XElement("DeterministicGraphItem");
            element.Add(new XAttribute("RPID", RPID));
            element.Add(new XAttribute("Title", Title ?? string.Empty));
            if ( !string.IsNullOrWhiteSpace ( GraphType ) )
            {
                element.Add(new XAttribute("GraphType", GraphType));
            }

            return element;
        }

        public static PrintingPageDeterministicGraphItem FromXml (XElement xe)
        {
            // A missing RPID or Title attribute, or a non-integer RPID, throws here.
            var rpid = int.Parse(xe.Attribute("RPID").Value);
            var title = xe.Attribute("Title").Value;
            var item = new PrintingPageDeterministicGraphItem ( rpid, title );

            var graph = xe.Attribute("GraphType");
            if ( graph != null )
            {
                // Trimming turns a whitespace-only attribute into an empty graph type.
                item.GraphType = graph.Value.Trim();
            }

            return item;
        }
    }
}
