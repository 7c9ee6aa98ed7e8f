/*
 * Models a grid layout. A Composite holds a Rows-by-Cols grid and a list of elements, and each
 * CompositeElement places a Token at a row and column with spans. Composites are persisted in one
 * of two ways. FromXML reads the scalar tags and then each element block through
 * CompositeElement.FromXML. The shared Serializer instead uses one Serialize method for both
 * saving and loading. Each element subscribes on construction to user-defined object update
 * events, renames its token when id and type match, and publishes a display refresh;
 * NotifyTableDefinitionDeleted drops elements whose token refers to a deleted table.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Schema;
using Solrotec.ReservePro.Services;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Events;
using Prism.Events;
using CommonServiceLocator;    

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Holds the element list plus descriptive and grid-size fields; Composites exposes the live
    /// collection while Views hands out a copy of it.
    /// </summary>
    public class Composite : ISpecialSerializer, ICompositeView
    {
        //contains the elements, each of which is either a window or a subcomposite
        private readonly ObservableCollection<ICompositeElement> _elements = new ObservableCollection<ICompositeElement>(); 

        private string _Name;
        private int _CompositeID;
        private string _Description;
        private int _Rows;
        private int _Cols;
        private string _UID;
        
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public int CompositeID
        {
            get { return _CompositeID; }
            set { _CompositeID = value; }
        }

        public string Id { get { return CompositeID.ToString(CultureInfo.InvariantCulture); } }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        public int Rows
        {
            get { return _Rows; }
            set { _Rows = value; }
        }

        public int Cols
        {
            get { return _Cols; }
            set { _Cols = value; }
        }

        public string UID
        {
            get { return _UID; }
            set { _UID = value; }
        }

        /// <summary>
        /// Returns the live collection, so adding or removing through it changes this composite
        /// directly and raises the ObservableCollection's change notifications.
        /// </summary>
        public ObservableCollection<ICompositeElement> Composites
        {
            get
            {

                return _elements;
           
            }
        }


        public Composite() { }

        /// <summary>
        /// A null sequence leaves the composite empty; Name, Rows, Cols and UID stay at their
        /// defaults (null, 0, 0, null) with this constructor.
        /// </summary>
        public Composite(IEnumerable<CompositeElement> elements)
        {
            if (elements == null)
                return;

            foreach (var comp in elements)
                _elements.Add(comp);

        }

        /// <summary>
        /// Only this constructor sets a 3 by 3 grid and generates a fresh GUID for UID; the other
        /// two constructors leave both at defaults.
        /// </summary>
        public Composite(string MyName, int MyID, string MyDescription)
        {
            Name = MyName;
            CompositeID = MyID;
            Description = MyDescription;
            _Rows = 3;
            _Cols = 3;
            _UID = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Builds the fragment by string concatenation in a fixed order (name, id, description,
        /// rows, cols, uid, then one element block per entry), which is the tag set FromXML reads
        /// back.
        /// </summary>
        public string ToXML()
        {
            string XML;

            XML = "<name>" + this.Name + "</name><id>" + this.CompositeID.ToString() + "</id><description>" + this.Description + "</description>";
            XML += "<rows>" + _Rows.ToString() + "</rows><cols>" + _Cols.ToString() + "</cols>";
            XML += "<uid>" + _UID + "</uid>";

            XML += "<elements>";
            foreach (CompositeElement composite in this.Composites)
            {
                XML += "<element>" + composite.ToXML() + "</element>";
            }
            XML += "</elements>";

            return XML;
        }

        public void NotifyTableDefinitionDeleted(int id)
        {
            // Walks from the end so that RemoveAt does not shift items still to be visited; a
            // forward loop would skip the item following each removal.
            for (int index = _elements.Count - 1; index >= 0; index--)
            {
                if(TablesMatch(_elements[index].Token.Id, id))
                    _elements.RemoveAt(index);
            }
        }

        private bool TablesMatch(int id1, int id2)
        {
            return new ReserverProIdComparer().Equals(id1, id2);
        }

        /// <summary>
        /// Returns the text from the start of the ElementIndex-th (zero-based) opening element tag
        /// up to the next closing tag, opening tag included: for
        /// "&lt;element&gt;a&lt;/element&gt;&lt;element&gt;b&lt;/element&gt;" and index 1,
        /// StartIndex is 20, EndIndex is 30 and the result is "&lt;element&gt;b".
        /// </summary>
        private string GetCompElementFromXML( int ElementIndex, string XML)
        {
            
            var XMLStartToken = "<element>";
            var XMLEndToken = "</element>";

            int StartIndex;
            int EndIndex;
            int i;
            int StartCurrent;

            i = 0;
            StartCurrent = 0;
            StartIndex = XML.IndexOf(XMLStartToken);

            while (i < ElementIndex)
            {
                StartCurrent = StartIndex + XMLStartToken.Length;
                StartIndex = XML.IndexOf(XMLStartToken, StartCurrent);
                i++;
            }

            EndIndex = XML.IndexOf(XMLEndToken, StartIndex);

            return XML.Substring(StartIndex, EndIndex - StartIndex);

        }

        /// <summary>
        /// Reads each scalar tag with XMLHelpers.FindTagInnerXML, passing a new GUID as the
        /// fallback argument for uid; Convert.ToInt32 turns a null string into 0 and throws
        /// FormatException on non-numeric text.
        /// </summary>
        public static Composite FromXML(string XML)
        {
            var Comp = new Composite();
            
            Comp.Name = XMLHelpers.FindTagInnerXML(0, "name", XML, true);
            Comp.Description = XMLHelpers.FindTagInnerXML(0, "description", XML, true);
            XMLHelpers.FindTagInnerXML(0, "id", XML, true);
            Comp.CompositeID = Convert.ToInt32(XMLHelpers.FindTagInnerXML(0, "id", XML, true));
            Comp.Rows = Convert.ToInt32(XMLHelpers.FindTagInnerXML(0, "rows", XML, true));
            Comp.Cols = Convert.ToInt32(XMLHelpers.FindTagInnerXML(0, "cols", XML, true));
            Comp.UID = XMLHelpers.FindTagInnerXML(0, "uid", XML, true, Guid.NewGuid().ToString());
            var ComponentIndex = 0;
            // Requests element blocks one index at a time and stops at the first null or empty
            // result, so elements are appended in document order.
            var InnerXml = XMLHelpers.FindTagInnerXML(ComponentIndex, "element", XML, false);
            while(!String.IsNullOrEmpty(InnerXml))
            {                
                var E = CompositeElement.FromXML(InnerXml);
                Comp.Composites.Add(E);
                ComponentIndex++;
                InnerXml = XMLHelpers.FindTagInnerXML(ComponentIndex, "element", XML, false);
            }

            return Comp;
        }

        /// <summary>
        /// Serializes an instance of this object type (also inheriting from ICompositeView)
        /// </summary>
        /// <param name="s"> serializer (for isolation and cleanliness) </param>
        /// <param name="isLoading"> false if saving/exporting to local file</param>
        public void Serialize(Serializer s, bool isLoading)
        {
            // The same call sequence serves saving and loading, so a member added here is written
            // and read at the same position.
            s.Serialize(() => Name, "Name");
            s.Serialize(() => CompositeID, "CompositeID");
            s.Serialize(() => Description, "Description");
            s.Serialize(() => Rows, "");
            s.Serialize(() => Cols, "");
            s.Serialize(() => UID, "");

            // When saving, compCount is the current element count; when loading, the loop bound is
            // whatever compCount holds after its Serialize call, and entries use the one-based
            // keys CompositeElement1, CompositeElement2 and so on.
            var compCount = Composites.Count;
            s.Serialize(() => compCount, "CompositeElementCount");

            for (int i = 0; i < compCount; i++)
            {
                // On load a fresh CompositeElement is handed to the serializer and then appended,
                // so loaded elements are added after any already present rather than replacing
                // them.
                ICompositeElement c = isLoading ? new CompositeElement() : Composites[i];
                s.Serialize(() => c, "CompositeElement" + (i + 1));
                if (isLoading)
                {
                    Composites.Add(c);
                }
            }

        }

        /// <summary>
        /// Allocates a new Composite view instance and copies it
        /// </summary>
        /// <returns> A new Composite view instance </returns>
        public Composite Clone()
        {
            // Copies name, description, grid size and a clone of each element; CompositeID and UID
            // are not copied and stay 0 and null in the new instance.
            var newComposite = new Composite();
            newComposite.Name = Name;
            newComposite.Description = Description;

            foreach(CompositeElement e in Composites)
                newComposite.Composites.Add(e.Clone());

            newComposite.Rows = Rows;
            newComposite.Cols = Cols;

            return newComposite;
        }

        public void UpdateContent(IEnumerable<CompositeElement> components)
        {
            // Clearing happens before the null check, so passing null empties the composite.
            _elements.Clear();

            if (components is null)
                return;

            foreach (var comp in components)
                _elements.Add(comp);

        }


        public IList<ICompositeElement> Views
        {
            // The getter returns a new list, so changes to it do not reach the composite; the
            // setter needs every item to be a CompositeElement, since Cast throws
            // InvalidCastException otherwise.
            get { return _elements.ToList(); }
            set { UpdateContent(value.Cast<CompositeElement>()); }
        }



    }

    /// <summary>
    /// Places one Token in the parent grid at Row and Column with RowSpan and ColSpan, and keeps
    /// the token's display name in step with user-defined object update events.
    /// </summary>
    public class CompositeElement : ISpecialSerializer, ICompositeElement
    {
        int _Row;
        int _Column;
        int _RowSpan;
        int _ColSpan;

        /// <summary>
        /// The token identifying what this composite element is.
        /// Can be a token representing a window or representing a sub-composite.
        /// </summary>
        public Belnevan.Client.Common.Token Token
        {
            get;
            set;
        }

        public int Row
        {
            get { return _Row; }
            set { _Row = value; }
        }

        public int Column
        {
            get { return _Column; }
            set { _Column = value; }
        }

        public int RowSpan
        {
            get => _RowSpan;
            set => _RowSpan = value;
        }

        public int ColSpan
        {
            get => _ColSpan;
            set => _ColSpan = value;
        }

        public CompositeElement()
        {
            // Subscribes only when the service locator is set, otherwise this element never
            // receives rename events; every construction path, including Clone and FromXML, runs
            // this.
            var ea = GetEventAggregator();
            ea?.GetEvent<UserDefinedObjectUpdatedEvent>().Subscribe(UpdateUserDefinedObjectName);
        }

        /// <summary>
        /// Gets the data object type name of the table with the given id
        /// </summary>
        /// <param name="rpid"></param>
        /// <returns></returns>

        private string GetDataObjectTypeName(int rpid)
        {
            // The two extreme int values return "Model" without consulting XEngine.
            if (rpid == int.MaxValue || rpid == int.MinValue)
                return "Model";
            return XEngine.GetDataObjectType(rpid).ToString();
        }
        private void UpdateUserDefinedObjectName(UserDefinedObjectUpdatedEventArgs args)
        {
            // Matches on the id's last three digits: a token id of 5012 and an event id of 12 both
            // give 12 and pass, leaving the type-name comparison below to decide.
            if (Token.Id%1000 != args.Id % 1000)
                return;

            var eventTableType = args.ObjectType.ToString();
            var testTableType = GetDataObjectTypeName(Token.Id);

            // Don't want userdefined objects of different types to be updated
            if (eventTableType != testTableType)
                return;

            var doUpdate = false;

            // A non-empty ShortName takes priority over Name; the token changes only when the
            // chosen text differs, so a repeated identical event publishes no refresh.
            if (!string.IsNullOrEmpty(args.ShortName))
            {
                if (Token.Name != args.ShortName)
                {
                    Token.Name = args.ShortName;
                    doUpdate = true;
                }
            }
            else if(Token.Name != args.Name)
            {
                Token.Name = args.Name;
                doUpdate = true;
            }

            if(doUpdate)
                GetEventAggregator()?.GetEvent<UpdateCollectionDisplayEvent>().Publish(null);
        }


        /// <summary>
        /// Synthesizes this instance into an XML fragment
        /// </summary>
        /// <returns></returns>
        public string ToXML()
        {
            throw new InvalidOperationException("Function no longer supported!");
        }

        /// <summary>
        /// Takes an XML fragment and synthesizes an instance of this class out of it.
        /// </summary>
        /// <param name="XML"></param>
        /// <returns></returns>
        public static CompositeElement FromXML(string XML)
        {
            // An rpid tag selects an RPToken built from that id and the name tag; without it the
            // nested token block is parsed by Token.FromXML. Missing rowspan and colspan fall back
            // to "1".
            var CE = new CompositeElement();

            var rpid = XMLHelpers.FindTagInnerXML(0, "rpid", XML, true);

            if (!string.IsNullOrEmpty(rpid))
            {
                CE.Token = new Belnevan.Client.Common.RPToken(Convert.ToInt32(rpid),
                    XMLHelpers.FindTagInnerXML(0, "name", XML, true));
            }
            else
            {
                CE.Token = Belnevan.Client.Common.Token.FromXML(XMLHelpers.GetTagWithin("token", XML));
            }

            CE.Row = Convert.ToInt32(XMLHelpers.FindTagInnerXML(0, "row", XML, true));
            CE.Column = Convert.ToInt32(XMLHelpers.FindTagInnerXML(0, "col", XML, true));
            CE.RowSpan = Convert.ToInt32(XMLHelpers.FindTagInnerXML(0, "rowspan", XML, true, "1"));
            CE.ColSpan = Convert.ToInt32(XMLHelpers.FindTagInnerXML(0, "colspan", XML, true, "1"));

            return CE;
        }

        public CompositeElement Clone()
        {
            // The clone gets the same Token object, so a rename applied through one element's
            // token is seen by the other.
            return new CompositeElement
                { Token = Token, Row = Row, Column = Column, RowSpan = RowSpan, ColSpan = ColSpan };
        }

        public void Serialize(Serializer s, bool isLoading)
        {
            // The token travels as its XML string: on save it is converted first, and on load the
            // string is read and the token rebuilt only after all fields have been read.
            var xToken = isLoading ? null : Token.ToXML();
            s.Serialize(() => xToken, "Token");

            s.Serialize(() => Row, "");
            s.Serialize(() => Column, "");
            s.Serialize(() => ColSpan, "");
            s.Serialize(() => RowSpan, "");

            if (isLoading)
            {
                Token = Belnevan.Client.Common.Token.FromXML(xToken);
            }

        }

        /// <summary>
        /// Returns null until the service locator has been set up.
        /// </summary>
        /// <returns></returns>
        private static IEventAggregator GetEventAggregator()
        {
            return ServiceLocator.IsLocationProviderSet
                ? ServiceLocator.Current.GetInstance<IEventAggregator>()
                : null;
        }

        public string GraphType { get; set; }
    }


}
