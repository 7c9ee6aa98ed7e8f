/*
 * Converts a reserving exhibit between a live model and a saved form made of primitive fields and
 * XML fragments. LoadFrom reads an IExhibitModel into the private fields. It builds the reference
 * collections, the tail source, the history and the smoothing range elements. Serialize passes
 * those fields to a Serializer under fixed keys; when loading, it parses the XML back into
 * reference maps, historical factors and smoothing ranges. GetConfiguration packs the state into
 * an ExhibitConfig, and Apply hands that to a segment. The comparer and scale class at the end
 * match historical factor scales by first period and development period length.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.ViewModel.Export;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    internal class ExhibitSerializer : IDataObjectSerializer, ISpecialSerializer, IDelayedSerializer
    {
        #region Fields

        /// <summary>
        /// Runs at most once, at the end of the first Serialize call, even if that call throws,
        /// because Serialize clears the field before invoking it.
        /// </summary>
        private Action<ExhibitSerializer> _onLoaded;

        /// <summary>
        /// Filled in the static constructor by inverting string2BlockMap, which works because every
        /// block type in that map appears only once.
        /// </summary>
        private static readonly Dictionary<ExhibitBlockType, string> block2StringMap;

        /// <summary>
        /// Saved names of the block types. When reading references, any name missing from this map
        /// is skipped; when writing, GetBlockName falls back to the enum name.
        /// </summary>
        private static readonly Dictionary<string, ExhibitBlockType> string2BlockMap = new Dictionary<string, ExhibitBlockType>
        {
            { "Statistics", ExhibitBlockType.Statistics },
            { "StatisticFactors", ExhibitBlockType.StatisticFactors },
            { "TFA", ExhibitBlockType.TailAnalysis },
            { "ExternalFactors", ExhibitBlockType.External },
            { "SelectedInterpolatedStatistics", ExhibitBlockType.InterpolatedStatistics },
            { "HistoricalFactors", ExhibitBlockType.HistoricalFactors }
        };

        private int _exhibitId;
        /// <summary>
        /// These three stay NaN until LoadFrom or a loading Serialize supplies values, and
        /// GetConfiguration passes them on as they are.
        /// </summary>
        private double _defaultFactor = double.NaN;
        private double _ceiling = double.NaN;
        private double _floor = double.NaN;
        /// <summary>
        /// LoadFrom sizes both override arrays to the development axis count and uses NaN where the
        /// model has no selected or interpolated row.
        /// </summary>
        private double[] _interpolatedOverride;
        private double[] _override;
        private XElement _historical;
        private XElement _tfaSource;
        /// <summary>
        /// Flat sequences of SimpleProperty and ComplexProperty elements; null when the exhibit had
        /// no references.
        /// </summary>
        private IEnumerable<XElement> _autoSelect;
        private IEnumerable<XElement> _interpolatedAutoSelect;
        private XElement _smoothingRanges;

        #endregion // Fields

        #region Static constructor

        static ExhibitSerializer()
        {
            block2StringMap = string2BlockMap.ToDictionary(a => a.Value, a => a.Key);
        }
        #endregion Static constructor

        #region Contructors

        public ExhibitSerializer(ISegment owner, Action<ExhibitSerializer> onLoaded)
        {
            _onLoaded = onLoaded;
            SegmentOwner = owner;
        }

        #endregion // Contructors

        #region Properties

        public int Id
        {
            get { return _exhibitId; }
        }

        public double[] Override
        {
            get { return _override; }
            // ToArray stores a copy, so later changes to the caller's array do not reach this
            // object; assigning null throws ArgumentNullException.
            set { _override = value.ToArray(); }
        }

        /// <summary>
        /// Keyed by development column (the saved Y value). Set only by a loading Serialize, so it
        /// stays null after LoadFrom alone.
        /// </summary>
        public IDictionary<int, ExhibitReference> AutoSelectRefs { get; private set; }

        public double[] InterpolatedOverride
        {
            get{ return _interpolatedOverride; }
            set { _interpolatedOverride = value.ToArray(); }
        }

        public IDictionary<int, ExhibitReference> InterpolatedAutoSelectRefs { get; private set; }

        public IEnumerable<HistoricalFactor> History { get; private set; }

        public IEnumerable<ExhibitSmoothingRange> SmoothingRanges { get; private set; }

        public ISegment SegmentOwner { get; private set; }

        #endregion // Properties

        #region Methods

        public ExhibitConfig GetConfiguration()
        {
            // The tail analysis reference is rebuilt from the Block, Row and Auto attributes that
            // LoadFrom writes, so those attribute names must stay in step on both sides.
            return new ExhibitConfig(Override, AutoSelectRefs, InterpolatedOverride, InterpolatedAutoSelectRefs, History, SmoothingRanges)
            {
                DefaultFactor = _defaultFactor,
                Ceiling = _ceiling,
                Floor = _floor,
                TailAnalysisSource = _tfaSource == null ? null : new ExhibitReference(
                    XmlHelper.Value<ExhibitBlockType>(_tfaSource, "Block"),
                    XmlHelper.Value<int>(_tfaSource, "Row"),
                    XmlHelper.Value<bool>(_tfaSource, "Auto"),
                    null)
            };
        }

        /// <summary>
        /// The same key sequence serves both saving and loading. The parsing in the loading branch
        /// relies on the calls above having filled the XML fields first.
        /// </summary>
        public void Serialize(Serializer s, bool isLoading)
        {
            try
            {
                s.Serialize(() => _exhibitId, "RPID");
                s.Serialize(() => _override, "OverrideRow");
                s.Serialize(() => _interpolatedOverride, "SelectedInterpolatedOverrideRow");
                s.Serialize(() => _autoSelect, "ActiveCellReferences");
                s.Serialize(() => _interpolatedAutoSelect, "SelectedInterpolatedActiveCellReferences");
                s.Serialize(() => _smoothingRanges, "SmoothingRanges");

                s.Serialize(() => _historical, "HistoricalFactors");
                s.Serialize(() => _tfaSource, "TailAnalysisSource");

                s.Serialize(() => _defaultFactor, "DefaultFactor");
                s.Serialize(() => _ceiling, "Ceiling");
                s.Serialize(() => _floor, "Floor");

                if (isLoading)
                {
                    AutoSelectRefs = ParseReferences(_autoSelect);
                    InterpolatedAutoSelectRefs = ParseReferences(_interpolatedAutoSelect);
                    // A missing history or smoothing element gives an empty list rather than null,
                    // so consumers can enumerate without checking.
                    History = _historical == null ? Enumerable.Empty<HistoricalFactor>().ToList() : _historical.Elements().Select(FromXml).ToList();
                    SmoothingRanges = _smoothingRanges == null ? Enumerable.Empty<ExhibitSmoothingRange>().ToList() : _smoothingRanges.Elements().Select(SmoothingRangesFromXml).ToList();
                }
            }
            finally
            {
                if (_onLoaded != null)
                {
                    // Copying the delegate and clearing the field before the call stops a nested
                    // or later Serialize from running the callback again.
                    var action = _onLoaded;
                    _onLoaded = null;
                    action(this);
                }
            }
        }

        public eDataObjectType GetObjectExportID()
        {
            return eDataObjectType.ReservePro_Exhibit;
        }

        /// <summary>
        /// Only children whose Name starts with "Ref" are read, so the Count and
        /// isInSelectedInterpolatedArea properties are skipped. For example, Ref31 with X=2, Y=3
        /// and BlockType=TFA gives result[3] = a TailAnalysis reference at index 2 with auto
        /// refresh on. A repeated row keeps the last entry. A missing X, Y or BlockType throws
        /// KeyNotFoundException, and non-numeric text throws from int.Parse.
        /// </summary>
        private IDictionary<int, ExhibitReference> ParseReferences(IEnumerable<XElement> refElements)
        {
            SortedList<int, ExhibitReference> result = new SortedList<int, ExhibitReference>();
            if (refElements != null)
            {
                foreach (XElement refElem in refElements)
                {
                    // GetName returns an empty string rather than null, so StartsWith is safe on
                    // elements without a Name attribute.
                    if (GetName(refElem).StartsWith("Ref"))
                    {
                        Dictionary<string, string> refProps = LoadSimpleProperties(refElem);
                        int col = int.Parse(refProps["X"]);
                        int row = int.Parse(refProps["Y"]);

                        ExhibitBlockType block;
                        if (string2BlockMap.TryGetValue(refProps["BlockType"], out block))
                        {
                            ExhibitReference newRef = new ExhibitReference(block, col, true, null);
                            result[row] = newRef;
                        }
                    }
                }
            }
            return result;
        }

        private string GetName(XElement e)
        {
            XAttribute attr = e == null ? null : e.Attribute("Name");
            return attr == null ? string.Empty : attr.Value;
        }

        /// <summary>
        /// Children with no usable Name are ignored, and a repeated name keeps the last value.
        /// </summary>
        private Dictionary<string, string> LoadSimpleProperties(XElement e)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();
            foreach (XElement child in e.Elements())
            {
                string name = GetName(child);
                if (!string.IsNullOrWhiteSpace(name))
                {
                    properties[name] = child.Value;
                }
            }
            return properties;
        }

        /// <summary>
        /// The axis count n fixes the length of both override arrays and the range of columns
        /// scanned for references.
        /// </summary>
        internal void LoadFrom(IExhibitModel exhibit)
        {
            _exhibitId = exhibit.CatalogRef.RPID;
            var n = exhibit.DevelopmentAxis.Count;
            _override = new double[n];
            _interpolatedOverride = new double[n];

            _defaultFactor = exhibit.DefaultFactor;
            _ceiling = exhibit.Ceiling;
            _floor = exhibit.Floor;

            List<XElement> refList = new List<XElement>();
            List<XElement> interpolatedRefList = new List<XElement>();
            var selected = exhibit.Selected;
            var interpolated = exhibit.Interpolated;
            for (int i = 0; i < n; ++i)
            {
                if (selected == null)
                {
                    _override[i] = double.NaN;
                }
                else
                {
                    _override[i] = selected.GetOverride(i);
                    ExhibitReference eRef = selected.GetReference(i);
                    if (eRef != null)
                    {
                        // The suffix is the column followed by "1", so column 3 gives "31" and the
                        // element name Ref31.
                        string suffix = i + "1";
                        refList.Add(CreateSimpleProperty("isInSelectedInterpolatedArea" + suffix, false));
                        // The selected flag is written before its reference, so each reference
                        // adds exactly two elements; CreateReferenceCollectionElement depends on
                        // that when it counts.
                        refList.Add(CreateReferenceElement(i, eRef, suffix, false));
                    }
                }

                if (interpolated == null)
                {
                    _interpolatedOverride[i] = double.NaN;
                }
                else
                {
                    _interpolatedOverride[i] = interpolated.GetOverride(i);
                    ExhibitReference eRef = interpolated.GetReference(i);
                    if (eRef != null)
                    {
                        string suffix = i + "1";
                        interpolatedRefList.Add(CreateSimpleProperty("isInSelectedInterpolatedArea" + suffix, true));
                        interpolatedRefList.Add(CreateReferenceElement(i, eRef, suffix, true));
                    }
                }
            }

            // Empty lists come back as null, not as a collection holding only a zero Count.
            _autoSelect = CreateReferenceCollectionElement("ActiveCellReferences", refList);
            _interpolatedAutoSelect = CreateReferenceCollectionElement("SelectedInterpolatedActiveCellReferences", interpolatedRefList);

            ExhibitReference tfaSourceReference = exhibit.GetTailFactorReference();
            if (tfaSourceReference != null)
            {
                // The attribute names here are the ones GetConfiguration reads back with
                // XmlHelper.
                _tfaSource = new XElement("ExhibitRowRef", new XAttribute("Block", tfaSourceReference.Block), new XAttribute("Row", tfaSourceReference.Index), new XAttribute("Auto", tfaSourceReference.AutoRefresh));
            }

            var history = exhibit.GetHistory();
            if (history != null)
            {
                // With no history in the model, _historical keeps its earlier value, which is null
                // on a new instance.
                _historical = new XElement("HistoricalFactors", history.Select(ToXml));
            }

            IList<ExhibitSmoothingRange> smoothingRanges = exhibit.SmoothingRanges;
            if (smoothingRanges != null)
            {
                _smoothingRanges = new XElement("SmoothingRanges", smoothingRanges.Select(SmoothingRangesToXml));
            }
        }

        public void Apply(ISegmentModel segment)
        {
            segment.InitializeExhibit(Id, GetConfiguration());
        }

        /// <summary>
        /// Count is half the list length because each reference adds two elements, so three
        /// references give six elements and Count 3.
        /// </summary>
        private IEnumerable<XElement> CreateReferenceCollectionElement(string name, List<XElement> refList)
        {
            if (refList == null || refList.Count == 0)
            {
                return null;
            }

            List<XElement> elements = new List<XElement>
            {
                CreateSimpleProperty("Count", refList.Count/2)
            };
            elements.AddRange(refList);
            return elements;
        }

        private XElement CreateSimpleProperty(string name, object val)
        {
            XElement result = new XElement("SimpleProperty", val);
            result.SetAttributeValue("Name", name);
            return result;
        }

        private XElement CreateReferenceElement(int col, ExhibitReference eRef, string suffix, bool isInterpolated)
        {
            List<XElement> refList = new List<XElement>();
            refList.Add(CreateSimpleProperty("X", eRef.Index));
            // X holds the reference's own index and Y the development column; ParseReferences uses
            // Y as the map key and X as the index.
            refList.Add(CreateSimpleProperty("Y", col));
            refList.Add(CreateSimpleProperty("BlockType", GetBlockName(eRef.Block)));
            refList.Add(CreateSimpleProperty("isInSelectedInterpolatedArea", isInterpolated));

            XElement result = new XElement("ComplexProperty", refList);
            result.SetAttributeValue("Name", "Ref" + suffix);
            return result;
        }

        /// <summary>
        /// Block types missing from the map are written by enum name, and ParseReferences drops
        /// them on reading unless that name is also a map key.
        /// </summary>
        private object GetBlockName(ExhibitBlockType block)
        {
            string val;
            return block2StringMap.TryGetValue(block, out val) ? val : block.ToString();
        }

        /// <summary>
        /// Factors are joined with commas using the invariant culture, and missing values become
        /// empty tokens, so [1.2, null, 1.05] becomes "1.2,,1.05". FromXml reverses this.
        /// </summary>
        private XElement ToXml(HistoricalFactor historyItem)
        {
            XElement element = new XElement("HistoricalFactor");
            var historyType = (int)historyItem.Type;
            element.Add(new XAttribute("Type", historyType));
            element.Add(new XAttribute("ValuationDate", historyItem.ValuationDate));
            element.Add(new XAttribute("NumberOfDevelopmentPeriods", historyItem.NumberOfDevelopmentPeriods));
            element.Add(new XAttribute("NumberOfExposurePeriods", historyItem.NumberOfExposurePeriods));
            element.Add(new XAttribute("LengthOfDevelopmentPeriod", historyItem.LengthOfDevelopmentPeriod));
            element.Add(new XAttribute("LengthOfExposurePeriod", historyItem.LengthOfExposurePeriod));
            element.Add(new XAttribute("ExposureType", historyItem.ExposureType));
            element.Add(new XAttribute("FirstPeriod", historyItem.FirstPeriod));
            element.Value = string.Join(",", historyItem.Factors.Select(f => f.HasValue ? f.Value.ToString(CultureInfo.InvariantCulture) : string.Empty));
            return element;
        }

        /// <summary>
        /// Enums are stored as integers, and SmoothingRangesFromXml casts them back.
        /// </summary>
        private XElement SmoothingRangesToXml(ExhibitSmoothingRange smoothingRanges)
        {
            XElement element = new XElement("SmoothingRanges");
            element.Add(new XAttribute("SmoothingType", (int)smoothingRanges.SmoothingType));
            element.Add(new XAttribute("BlockType", (int)smoothingRanges.BlockType));
            element.Add(new XAttribute("Row", smoothingRanges.Row));
            element.Add(new XAttribute("StartingColumn", smoothingRanges.StartingColumn));
            element.Add(new XAttribute("EndingColumn", smoothingRanges.EndingColumn));
            return element;
        }
        #endregion // Methods

        #region FromXml

        /// <summary>
        /// Every attribute is required: a missing one fails when .Value is read, and non-numeric
        /// text throws from int.Parse.
        /// </summary>
        public static HistoricalFactor FromXml(XElement element)
        {
            HistoricalFactor item = new HistoricalFactor
            {
                Type = (HistoricalFactorsType)int.Parse(element.Attribute("Type").Value),
                ValuationDate = DateTime.Parse(element.Attribute("ValuationDate").Value),
                NumberOfDevelopmentPeriods = int.Parse(element.Attribute("NumberOfDevelopmentPeriods").Value),
                NumberOfExposurePeriods = int.Parse(element.Attribute("NumberOfExposurePeriods").Value),
                LengthOfDevelopmentPeriod = int.Parse(element.Attribute("LengthOfDevelopmentPeriod").Value),
                LengthOfExposurePeriod = int.Parse(element.Attribute("LengthOfExposurePeriod").Value),
                ExposureType = element.Attribute("ExposureType").Value,
                FirstPeriod = int.Parse(element.Attribute("FirstPeriod").Value)
            };
            // "1.2,,1.05" splits into three tokens and gives [1.2, null, 1.05]. An empty element
            // gives one empty token and so a single null factor. Tokens that cannot be parsed also
            // become null instead of throwing.
            string[] tokens = element.Value.Split(',');
            double?[] factors = new double?[tokens.Length];
            for (int i = 0; i < factors.Count(); ++i)
            {
                double num;
                if (!string.IsNullOrWhiteSpace(tokens[i]) && double.TryParse(tokens[i], NumberStyles.Any, CultureInfo.InvariantCulture, out num))
                {
                    factors[i] = num;
                }
                else
                {
                    factors[i] = null;
                }
            }
            item.Factors = factors;
            return item;
        }

        /// <summary>
        /// Inverse of SmoothingRangesToXml; missing or non-numeric attributes throw as they do in
        /// FromXml.
        /// </summary>
        public static ExhibitSmoothingRange SmoothingRangesFromXml(XElement element)
        {
            return new ExhibitSmoothingRange
            {
                SmoothingType = (ExhibitSmoothingType)int.Parse(element.Attribute("SmoothingType").Value),
                BlockType = (ExhibitBlockType)int.Parse(element.Attribute("BlockType").Value),
                Row = int.Parse(element.Attribute("Row").Value),
                StartingColumn = int.Parse(element.Attribute("StartingColumn").Value),
                EndingColumn = int.Parse(element.Attribute("EndingColumn").Value)
            };
        }

        #endregion // FromXml
    }

    /// <summary>
    /// Two scales are equal when they have the same runtime type, first period and development
    /// period length. Hashing only on FirstPeriod stays consistent with that, because equal scales
    /// share FirstPeriod.
    /// </summary>
    public class HistoricalFactorScaleComparer : IEqualityComparer<HistoricalFactorScale>
    {
        public bool Equals(HistoricalFactorScale x, HistoricalFactorScale y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null)) return false;
            if (ReferenceEquals(y, null)) return false;
            if (x.GetType() != y.GetType()) return false;
            return x.FirstPeriod == y.FirstPeriod && x.LengthOfDevelopmentPeriod == y.LengthOfDevelopmentPeriod;
        }

        public int GetHashCode(HistoricalFactorScale obj)
        {
            // A null argument throws here, unlike Equals, which handles nulls.
            return obj.FirstPeriod;
        }
    }

    public class HistoricalFactorScale
    {
        public int FirstPeriod { get; set; }
        public int LengthOfDevelopmentPeriod { get; set; }

        public static HistoricalFactorScale FromHistoricalFactorsLibrary(HistoricalFactorsLibrary library)
        {
            // The library's PeriodLength becomes LengthOfDevelopmentPeriod, the second field the
            // comparer matches on.
            return new HistoricalFactorScale { FirstPeriod = library.FirstPeriod, LengthOfDevelopmentPeriod = library.PeriodLength };
        }
    }
}
