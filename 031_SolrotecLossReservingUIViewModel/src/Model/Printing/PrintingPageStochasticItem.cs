/*
 * Describes a stochastic model result, either a table or a graph, that can be placed on a print
 * page. It is identified by its .NET type, an ID, a data path, a name and an optional tag. The
 * full constructor sets the data types to constant strings, then derives table-versus-graph and
 * the icon from the type. Serialize saves every field, storing the type as its full name.
 * ToXml/FromXml store only the identifying values and rebuild the rest through the full
 * constructor, and both append the assembly name when resolving the type.
 */
using System;
using System.Linq.Expressions;
using System.Xml.Linq;
using Solrotec.LossReserving.UI.ViewModel.Helper;
using Solrotec.LossReserving.UI.ViewModel.Printing;

namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public class PrintingPageStochasticItem : PrintingPageItem, IPrintToXml
    {
        private readonly string _dataType1;
        private readonly string _dataType2;
        private string _iconPath;
        private readonly string _statusIconPath;
        private Type _type;
        private string _name;
        private string _tag;
        private int _id;
        private string _dataPath;
        private bool _isAggregation;
        private bool _isTable;
        private bool _isGraph;

        #region Constructors

        /// <summary>
        /// All fields stay at their defaults, with _type null, so members that read _type, such as
        /// ToXml, need Serialize to have loaded the item first.
        /// </summary>
        public PrintingPageStochasticItem() : base(string.Empty)
        {
        }

        public PrintingPageStochasticItem(string title, Type type, int id, string dataPath, string name, string tag,
            bool isAggregation) : base(title)
        {
            // These constant strings and the empty icon paths are set before InitializeFields,
            // which then replaces the icon path with one looked up from the type.
            _dataType1 = "System";
            _dataType2 = "Model";
            _iconPath = string.Empty;
            _statusIconPath = string.Empty;

            InitializeFields(title, type, id, dataPath, name, tag, isAggregation);
        }

        #endregion

        #region Properties

        public override string Display => Title;

        public override string ItemDataType1 => _dataType1;

        public override string ItemDataType2 => _dataType2;

        public override string IconPath => _iconPath;

        public override string StatusIconPath => _statusIconPath;

        public virtual Type Type => _type;

        public virtual string DataPath => _dataPath;

        public virtual string Name => _name;

        public virtual string Tag => _tag;

        public virtual bool IsAggregation => _isAggregation;

        #endregion

        #region Methods

        public override void Apply(IPrintingItemVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override bool IsGraph()
        {
            return (_isGraph);
        }

        public override bool IsTable()
        {
            return (_isTable);
        }

        public override void Serialize(Serializer s, bool isLoading)
        {
            if (isLoading)
            {
                var fullTypeName = string.Empty;
                // The type is stored as its namespace-qualified name without an assembly, so the
                // assembly name is appended before resolving; Type.GetType returns null if no such
                // type exists there.
                s.Serialize(() => fullTypeName, "PrintingPageStochasticItem_Type");
                fullTypeName += ",Solrotec.LossReserving.UI";
                _type = Type.GetType(fullTypeName);
            }
            else
            {
                // FullName is read without a null check, so _type must be set before saving.
                var fullTypeName = _type.FullName;
                s.Serialize(() => fullTypeName, "PrintingPageStochasticItem_Type");
            }

            s.Serialize(() => _id, "PrintingPageStochasticItem_ID");
            s.Serialize(() => Title, "PrintingPageStochasticItem_Title");
            s.Serialize(() => _dataPath, "PrintingPageStochasticItem_DataPath");
            s.Serialize(() => _name, "PrintingPageStochasticItem_Name");
            s.Serialize(() => _tag, "PrintingPageStochasticItem_Tag");
            s.Serialize(() => _isAggregation, "PrintingPageStochasticItem_IsAggregation");
            // _isGraph is not saved; only _isTable is restored here, and _isGraph is derived from it
            // after loading.
            s.Serialize(() => _isTable, "PrintingPageStochasticItem_IsTable");
            if (isLoading)
            {
                _isGraph = !_isTable;
            }
            // Unlike ToXml, Serialize also saves the data types and both icon paths, so on loading
            // they keep their saved values instead of being recomputed.
            s.Serialize(() => _dataType1, "PrintingPageStochasticItem_DataType1");
            s.Serialize(() => _dataType2, "PrintingPageStochasticItem_DataType2");
            s.Serialize(() => _iconPath, "PrintingPageStochasticItem_IconPath");
            s.Serialize(() => _statusIconPath, "PrintingPageStochasticItem_StatusIconPath");
        }

        public override bool IsStochastic()
        {
            return true;
        }

        protected virtual void InitializeFields(string title, Type type, int id, string dataPath, string name,
            string tag, bool isAggregation)
        {
            _type = type;
            _id = id;
            _dataPath = dataPath;
            _name = name;
            _tag = tag;
            _isAggregation = isAggregation;

            // Table detection uses the full type name from ToString, while the icon lookup below
            // uses only the short Name; _isGraph is always the opposite of _isTable.
            _isTable = PrintingHelper.IsStochasticTable(_type.ToString());
            _isGraph = !_isTable;

            _iconPath = StochasticIconPath.GetStochasticIconPath(_type.Name);
        }

        public XElement ToXml()
        {
            // Only the identifying values go into XML; FromXml rebuilds the data types, icon paths
            // and table flag through the constructor.
            var psi = new XElement("StochasticItem");
            psi.Add(new XAttribute("Type", _type.FullName));
            // A null Title or Tag is written as an empty string. _dataPath and _name have no such
            // fallback and must be non-null, since XAttribute rejects a null value.
            psi.Add(new XAttribute("Title", Title ?? string.Empty));
            psi.Add(new XAttribute("Id", _id));
            psi.Add(new XAttribute("DataPath", _dataPath));
            psi.Add(new XAttribute("Name", _name));
            psi.Add(new XAttribute("Tag", _tag ?? string.Empty));
            psi.Add(new XAttribute("IsAggregation", _isAggregation));

            return psi;
        }

        public static PrintingPageStochasticItem FromXml(XElement xe)
        {
            // If the type cannot be resolved, type is null and the constructor throws when
            // InitializeFields reads it.
            var type = Type.GetType(xe.Attribute("Type").Value + ",Solrotec.LossReserving.UI");
            var title = xe.Attribute("Title").Value;
            var id = int.Parse(xe.Attribute("Id").Value);
            var dataPath = xe.Attribute("DataPath").Value;
            var name = xe.Attribute("Name").Value;
            var tag = xe.Attribute("Tag").Value;
            // An empty Tag is turned back into null, undoing the ToXml fallback, while an empty
            // Title stays empty. A missing attribute throws when its .Value is read, and
            // bool.Parse accepts only true or false text, ignoring case.
            if (tag == string.Empty) tag = null;
            var isAggregation = bool.Parse(xe.Attribute("IsAggregation").Value);

            return new PrintingPageStochasticItem(title, type, id, dataPath, name, tag, isAggregation);
        }

        #endregion
    }
}
