/*
 * Holds the list of composite views for one owner, either user-defined or system-defined, and
 * hands out new negative IDs for the composites it creates or copies. Create and CopyComposite
 * raise a property change for AllComposites after adding. Serialize either loads the whole list
 * from one XML string via Composite.FromXML, or reads and writes a count followed by each
 * Composite. System-defined lists are never saved. Table deletions are forwarded to every
 * composite.
 */
using Solrotec.LossReserving.UI.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class CompositeVMData : VMBase
    {
        bool _isSystemDefined;

        List<Composite> _AllComposites;

        public List<Composite> AllComposites
        {
            get => _AllComposites;
            set
            {
                _AllComposites = value;
                OnPropertyChanged(()=>AllComposites);
            }
        }

        /// <summary>
        /// System-defined lists export under their own data object type, which Serialize also
        /// checks to skip saving.
        /// </summary>
        protected override eDataObjectType _ExportID =>
            _isSystemDefined ? eDataObjectType.System_Composite_Views : eDataObjectType.Composite_Views;

        public CompositeVMData(bool isSystemDefined = false) : base(null)
        {
            _isSystemDefined = isSystemDefined;
            _AllComposites = new List<Composite>();
        }

        public Composite Create(string name, string description, int rowCount, int columnCount, List<CompositeElement> compositeElements)
        {
            // Elements are copied in by the constructor, then the initializer sets grid size, a
            // fresh negative ID and a new GUID.
            var newComposite = new Composite(compositeElements)
            {
                Name = name,
                Description = description,
                Cols = columnCount,
                Rows = rowCount,
                CompositeID = NextCompositeID(),
                UID = Guid.NewGuid().ToString()
            };

            AllComposites.Add(newComposite);
            OnPropertyChanged(() => AllComposites);

            return newComposite;
        }

        public int NextCompositeID()
        {
            // Starts from count + 1, raises it past the largest absolute ID, then negates, so a
            // new ID's magnitude exceeds every existing one. For example, IDs -1 and -5 with a
            // count of 2 start at 3, then -5 lifts it to 6, giving -6; an empty list gives -1.
            var maxID = AllComposites.Count() + 1;

            foreach (var cv in AllComposites)
            {
                var itemID = Math.Abs(cv.CompositeID);

                if (itemID >= maxID)
                    maxID = itemID + 1;
            }
            maxID *= -1;

            return maxID;
        }

        public int CopyComposite(string NewName, int ID, CompositeVMData systemComposites)
        {
            // Looks in this list first and falls back to systemComposites, which must not be null
            // when the ID is absent here; returns the new ID, or 0 when neither list holds the ID.
            Predicate<Composite> IDComposPredicate = (Composite c) => { return c.CompositeID == ID; };



            var cc = (AllComposites.Find(IDComposPredicate) ?? systemComposites.AllComposites.Find(IDComposPredicate));

            if (cc != null)
            {
                var NewComp = cc.Clone();
                NewComp.Name = NewName;

                NewComp.CompositeID = NextCompositeID();
                AllComposites.Add(NewComp);

                OnPropertyChanged(() => AllComposites);
                return NewComp.CompositeID;
            }
            else
            {
                return 0;
            }




        }


        string ToXML()
        {
            string XML = "<composites>";

            foreach (var comp in _AllComposites)
                XML += "<composite>" + comp.ToXML() + "</composite>";
            XML += "</composites>";

            return XML;
        }

        void FromXML(string XML)
        {
            // Clears before parsing, so XML with no <composite> blocks leaves the list empty.
            _AllComposites.Clear();

            int ElementIndex = 0;
            string InnerXML;
            InnerXML = XMLHelpers.FindTagInnerXML(ElementIndex, "composite", XML, false);

            while (!string.IsNullOrEmpty(InnerXML))
            {
                var c = Composite.FromXML(InnerXML);
                AllComposites.Add(c);
                ElementIndex++;
                InnerXML = XMLHelpers.FindTagInnerXML(ElementIndex, "composite", XML, false);
            }

        }

        public override void Serialize(Serializer s, bool isLoading)
        {
            // System-defined composites are only read, never written.
            if (!isLoading && _ExportID == eDataObjectType.System_Composite_Views)
                return;

            string XML = string.Empty;

            // When a "composites" entry exists, the whole list comes from that one XML string and
            // the count-based form below is not used.
            if (s.AttrExists(() => XML, "composites"))
            {
                s.Serialize(() => XML, "composites");
                FromXML(XML);
            }
            else
            {
                // Loading clears first so the loaded composites replace the current ones; the
                // stored count decides how many Composite1, Composite2 … entries are read.
                if (isLoading)
                {
                    _AllComposites.Clear();
                }

                int numcomp = _AllComposites.Count;
                s.Serialize(() => numcomp, "CompositeCount"); //writes the number of views to prepare for loading them

                for (int i = 0; i < numcomp; i++)
                {
                    Composite comp = isLoading ? new Composite() : _AllComposites[i];
                    s.Serialize(() => comp, "Composite" + (i + 1));
                    if (isLoading)
                    {
                        _AllComposites.Add(comp);
                    }
                }
            }
        }

        /// <summary>
        /// Delete's the table passed in from any composite that contains it.
        /// </summary>
        /// <param name="id"></param>
        public void NotifyTableDeleted(int id)
        {
            if (_AllComposites == null)
                return;
            foreach (var composite in _AllComposites)
            {
                composite.NotifyTableDefinitionDeleted(id);
            }
        }
    }
}
