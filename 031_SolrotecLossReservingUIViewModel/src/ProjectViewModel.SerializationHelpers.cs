/*
 * Converts project view-model state to and from persisted forms. Chart style assignments and
 * comparison chart sets go to JSON tokens through Newtonsoft with a ChartContractResolver.
 * Statistics visibility, statistics flags, per-exhibit statistics, exhibit-type groupings and
 * historical factors libraries go to XML elements, and each XML writer is paired with a loader
 * that reads the same element and attribute names. On load, catalog ids are checked against
 * ObjectDefinitionManager, and entries that no longer resolve are skipped. The remaining members
 * are lookups over external factors libraries, footnote propagation to segments, summary report
 * options and input shape lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Options;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Solrotec.ReservePro.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel
{
	public partial class ProjectViewModel : VMBase, Belnevan.Client.Common.Interfaces.INavigationSource, ISegmentManager, Interfaces.IProjectViewModel, IProjectModel
	{
        internal JToken ChartStyleAssignmentSerializer
		{
			get
			{
				JArray array = new JArray();

				// Serializing the list writes a new JArray, which is added as the single child of
				// the container array.
				using (JTokenWriter writer = new JTokenWriter(array))
				{
					JsonSerializer serializer = new JsonSerializer();
					serializer.ContractResolver = new ChartContractResolver();

					serializer.Serialize(writer, _chartStyleManager.GetAllAssignments());
				}

				// Index 0 is the serialized assignment list itself, not the wrapper container.
				return array[0];
			}
			set
			{
				using (JTokenReader reader = new JTokenReader(value))
				{
					JsonSerializer serializer = new JsonSerializer();
					serializer.ContractResolver = new ChartContractResolver();

					List<StyleAssignment> assignments = serializer.Deserialize<List<StyleAssignment>>(reader);

					// An assignment is applied only when its table id still resolves to a catalog
					// entry and its style id is found in ChartStyleManager.Styles; any other
					// assignment is skipped without error.
					foreach (StyleAssignment assignment in assignments)
					{
						var catalogItem = ObjectDefinitionManager.GetCatalogEntry(assignment.TableId, DataObjectType.Unknown);
						var styleConfig = ChartStyleManager.Styles.FirstOrDefault(s => s.Id == assignment.StyleId);

						if (catalogItem != null && styleConfig != null)
						{
							// A null ChartType maps to the "All" bucket.
							_chartStyleManager.GetStyle(catalogItem.CatalogRef, assignment.ChartType ?? "All").SelectedStyle = styleConfig;
						}
					}
				}
			}
		}
        internal JToken ComparisonCharts
		{
			get
			{
                // Each key's table sets are reduced by StoreTableSets, so sets still at their
                // default are not written.
                return JObject.FromObject(_chartComparison.ToDictionary(a => a.Key, a => StoreTableSets(a.Value)));
			}
			set
			{
				using (JTokenReader reader = new JTokenReader(value))
				{
					JsonSerializer serializer = new JsonSerializer();
					serializer.ContractResolver = new ChartContractResolver();

					var data = serializer.Deserialize<Dictionary<string, Dictionary<int, int[]>>>(reader);
                    // Keys are rebuilt with case-insensitive comparison, and each inner map passes
                    // through LoadTableSets, which drops ids that are no longer valid.
                    _chartComparison = data.ToDictionary(a => a.Key, a => LoadTableSets(a.Value), StringComparer.OrdinalIgnoreCase);
				}
			}
		}

		/// <summary>
		/// Builds a live ObservableTableSet for each stored id, keyed with ReserverProIdComparer;
		/// ids are validated as ChartCategory entries.
		/// </summary>
		internal IDictionary<int, ObservableTableSet> LoadTableSets(IDictionary<int, int[]> source)
		{
			return source
                .Where(i => IsValidTableId(i.Key, DataObjectType.ChartCategory))     //ignore any catalog item ids that are no longer valid
                .ToDictionary(i => i.Key, i => InitializeComparisonSet(i.Key, i.Value), new ReserverProIdComparer());
		}

		private bool IsValidTableId(int id, DataObjectType objType = DataObjectType.Unknown)
		{
			return ObjectDefinitionManager.GetCatalogEntry(id, objType) != null;
		}

		private ObservableTableSet InitializeComparisonSet(int id, int[] initialSet = null)
		{
            // The catalog ref is null when the id has no ChartCategory entry; it is still passed
            // on to GetComparisonSet.
            var chartHelperKey = ObjectDefinitionManager.GetCatalogEntry(id, DataObjectType.ChartCategory)?.CatalogRef;

            // If system defaults, chart options or the comparison set are missing, the
            // null-conditional chain leaves Default null. Default ids that do not resolve as
            // ChartCategory are dropped. The query is deferred, so it is evaluated each time
            // Default is enumerated.
            IEnumerable<int> defaultSet = _systemDefaults?
                .ChartOptions?
                .GetComparisonSet(chartHelperKey)?
                .Select(i => ObjectDefinitionManager.GetCatalogEntry(i, DataObjectType.ChartCategory))
                .Where(a => a != null)
                .Select(a => a.Id);

            return new ObservableTableSet(initialSet)
            {
                Catalog = ObjectDefinitionManager,
                Default = defaultSet,
            };
		}

        /// <summary>
        /// Writes only sets that differ from their default and whose id resolves as any object
        /// type; each set is stored as the RPIDs of its items.
        /// </summary>
        private IDictionary<int, int[]> StoreTableSets(IDictionary<int, ObservableTableSet> source)
		{
            return source.Where(a => !a.Value.IsDefault && IsValidTableId(a.Key)).ToDictionary(a => a.Key, a => a.Value.Select(cr => cr.RPID).ToArray());     //ignore any table ids that are no longer valid
		}

		/// <summary>
		/// Writes one Exhibit element per dictionary key, with RPID and Visibility attributes.
		/// XAttribute writes the bool as "true" or "false", which bool.Parse reads back.
		/// </summary>
		private XElement StatisticsVisibilityToXml()
		{
			XElement statisticsVisibilityElement = new XElement("StatisticsVisibility");

			foreach (int exhibitType in StatisticsVisibilityDictionary.Keys)
			{
				XElement exhibitElement = new XElement("Exhibit");
				exhibitElement.Add(new XAttribute("RPID", exhibitType));
				exhibitElement.Add(new XAttribute("Visibility", StatisticsVisibilityDictionary[exhibitType]));
				statisticsVisibilityElement.Add(exhibitElement);
			}

			return statisticsVisibilityElement;
		}

		/// <summary>
		/// A missing attribute makes Attribute(...) return null, so .Value throws. A repeated RPID
		/// makes Add throw.
		/// </summary>
		private Dictionary<int, bool> LoadStatisticsVisibilityFromXml(XElement element)
		{
			Dictionary<int, bool> statisticsVisibilityDictionary = new Dictionary<int, bool>();

			foreach (var child in element.Elements())
			{
				int exhibitType = int.Parse(child.Attribute("RPID").Value);
				bool visibility = bool.Parse(child.Attribute("Visibility").Value);
				statisticsVisibilityDictionary.Add(exhibitType, visibility);
			}

			return statisticsVisibilityDictionary;
		}

		/// <summary>
		/// The attribute names must match the ones LoadStatisticsFlagsFromXml reads.
		/// </summary>
		private XElement StatisticsFlagsToXml()
		{
			XElement statisticsFlagsElement = new XElement("StatisticsFlags");
			statisticsFlagsElement.Add(new XAttribute("ExcludeAllPriorRowFromStatistics", ExcludeAllPriorRowFromStatistics));
			statisticsFlagsElement.Add(new XAttribute("AbbreviateStatisticLabels", AbbreviateStatisticLabels));

			return statisticsFlagsElement;
		}

		/// <summary>
		/// Both attributes are required. The values are applied through SetStatisticsFlags instead
		/// of being returned.
		/// </summary>
		private void LoadStatisticsFlagsFromXml(XElement element)
		{
			bool excludeAllPriorRowFromStatistics = bool.Parse(element.Attribute("ExcludeAllPriorRowFromStatistics").Value);
			bool abbreviateStatisticLabels = bool.Parse(element.Attribute("AbbreviateStatisticLabels").Value);

			SetStatisticsFlags(excludeAllPriorRowFromStatistics, abbreviateStatisticLabels);
		}

		/// <summary>
		/// Each exhibit type becomes an element named after its enum value, holding one Statistic
		/// element per StatItem. The attribute names, including ExclHiLo for ExclHiLow, must stay
		/// in step with LoadStatisticsPerExhibitTypesFromXml.
		/// </summary>
		private XElement StatisticsPerExhibitTypesToXml()
		{
			XElement statisticsPerExhibitTypeElement = new XElement("StatisticsPerExhibitType");

			foreach (ExhibitType exhibitType in ExhibitTypesStatisticsDictionary.Keys)
			{
				XElement exhibitTypeElement = new XElement(exhibitType.ToString());

				foreach (StatItem statItem in ExhibitTypesStatisticsDictionary[exhibitType].Stats)
				{
					XElement statisticElement = new XElement("Statistic");
					statisticElement.Add(new XAttribute("Type", statItem.StatType));
					statisticElement.Add(new XAttribute("Weight", statItem.Weight));
					statisticElement.Add(new XAttribute("UseLast", statItem.UseLast));
					statisticElement.Add(new XAttribute("ExclHiLo", statItem.ExclHiLow));
					statisticElement.Add(new XAttribute("ExclFirst", statItem.ExclFirst));
					statisticElement.Add(new XAttribute("ExclLast", statItem.ExclLast));
					statisticElement.Add(new XAttribute("InclZeros", statItem.InclZeros));

					exhibitTypeElement.Add(statisticElement);
				}

				statisticsPerExhibitTypeElement.Add(exhibitTypeElement);
			}

			return statisticsPerExhibitTypeElement;
		}

		/// <summary>
		/// The element name is parsed back with Enum.Parse, which is case-sensitive and throws for
		/// a name not in ExhibitType. Every Statistic attribute is required, and a repeated exhibit
		/// element makes Add throw.
		/// </summary>
		private Dictionary<ExhibitType, StatOptions> LoadStatisticsPerExhibitTypesFromXml(XElement element)
		{
			Dictionary<ExhibitType, StatOptions> statisticsDictionary = new Dictionary<ExhibitType, StatOptions>();

			foreach (var child in element.Elements())
			{
				string exhibitTypeString = child.Name.ToString();
				ExhibitType exhibitType = (ExhibitType)Enum.Parse(typeof(ExhibitType), exhibitTypeString);
                StatOptions statOptions = new StatOptions();
				List<StatItem> statItems = new List<StatItem>();

				foreach (var grandchild in child.Elements())
				{
                    StatItem statItem = new StatItem();
                    statItem.StatType = (StatTypeEnum)Enum.Parse(typeof(StatTypeEnum), grandchild.Attribute("Type").Value);
                    statItem.Weight = (StatWeightEnum)Enum.Parse(typeof(StatWeightEnum), grandchild.Attribute("Weight").Value);
					statItem.UseLast = int.Parse(grandchild.Attribute("UseLast").Value);
					statItem.ExclHiLow = bool.Parse(grandchild.Attribute("ExclHiLo").Value);
					statItem.ExclFirst = int.Parse(grandchild.Attribute("ExclFirst").Value);
					statItem.ExclLast = int.Parse(grandchild.Attribute("ExclLast").Value);
					statItem.InclZeros = bool.Parse(grandchild.Attribute("InclZeros").Value);

					statItems.Add(statItem);
				}

				// The stats list is built completely before being assigned, so each StatOptions
				// receives a finished list.
				statOptions.Stats = statItems;

				statisticsDictionary.Add(exhibitType, statOptions);
			}

			return statisticsDictionary;
		}

		/// <summary>
		/// Inverts _exhibitTypeMap from id-to-type into groups by type. For example, {5→A, 7→A,
		/// 9→B} gives A with NumberOfRpids="2" and RPIDs="5,7", and B with NumberOfRpids="1" and
		/// RPIDs="9".
		/// </summary>
		private XElement UdosExhibitTypesRpidsToXml()
		{
			XElement exhibitTypeElement = new XElement("ExhibitsPerExhibitType");

			// The lookup keeps groups in the order their type first appears in the map.
			var udosGroupByExhibitType = _exhibitTypeMap.ToLookup(i => i.Value, i => i.Key);
			foreach (var grp in udosGroupByExhibitType)
			{
				XElement exhibitTypeElem = new XElement(grp.Key.ToString());
				var rpids = grp.ToList();
				var count = rpids.Count();
				exhibitTypeElem.Add(new XAttribute("NumberOfRpids", count));
				var rpidsAsString = new System.Text.StringBuilder();
				// A comma is appended after every id except the last, so the list has no trailing
				// separator.
				for (var idxRpid = 0; idxRpid < count; ++idxRpid)
				{
					var rpid = rpids[idxRpid];
					rpidsAsString.Append(rpid);
					if (idxRpid < count - 1)
					{
						rpidsAsString.Append(",");
					}
				}
				exhibitTypeElem.Add(new XAttribute("RPIDs", rpidsAsString.ToString()));
				exhibitTypeElement.Add(exhibitTypeElem);
			}
			return exhibitTypeElement;
		}

		/// <summary>
		/// Rebuilds the id-to-type map from the grouped elements.
		/// </summary>
		private Dictionary<int, ExhibitType> LoadUdosExhibitTypesRpidsFromXml(XElement element)
		{
			Dictionary<int, ExhibitType> exhibitTypeDictionary = new Dictionary<int, ExhibitType>();

			foreach (var child in element.Elements())
			{
				string exhibitTypeString = child.Name.ToString();
				ExhibitType exhibitType = (ExhibitType)Enum.Parse(typeof(ExhibitType), exhibitTypeString);
				int numberOfRpids = int.Parse(child.Attribute("NumberOfRpids").Value);
				// RPIDs is read only when the count is positive; beyond that, the count is not
				// compared with the number of ids listed.
				if (numberOfRpids > 0)
				{
					var rpidsAsString = child.Attribute("RPIDs").Value;
					var rpidStrings = rpidsAsString.Split(',');
					foreach (var rpidString in rpidStrings)
					{
						var rpid = int.Parse(rpidString);
						// Only the remainder modulo 1000 is kept, so 12034 is stored as 34.
						var reservoOnlyId = rpid % 1000;
						// The indexer is used, so a later id with the same remainder overwrites
						// the earlier entry instead of throwing.
						exhibitTypeDictionary[reservoOnlyId] = exhibitType;
					}
				}
			}

			return exhibitTypeDictionary;
		}

		/// <summary>
		/// Flattens the nested dictionary into a flat list of library elements. The scale keys are
		/// not written; the loader recomputes them from each library.
		/// </summary>
		private XElement HistoricalFactorsLibrariesToXml()
		{
			XElement HistoricalFactorsLibrariesElement = new XElement("HistoricalFactorsLibraries");
			foreach (var libGroup in HistoricalFactorsLibraryDictionary.Values)
			{
				foreach (var lib in libGroup.Values)
				{
					HistoricalFactorsLibrariesElement.Add(lib.ToXml());
				}
			}

			return HistoricalFactorsLibrariesElement;
		}

		/// <summary>
		/// Rebuilds the scale-keyed dictionary. The key comes from each library's FirstPeriod and
		/// the period length derived from its PeriodName, and keys are compared with
		/// HistoricalFactorScaleComparer.
		/// </summary>
		private Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> LoadHistoricalFactorsLibrariesFromXml(XElement element)
		{
			Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> historicalFactorsLibraryDictionary =
				new Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>>(new HistoricalFactorScaleComparer());
			foreach (var child in element.Elements())
			{
				HistoricalFactorsLibrary hfLibrary = HistoricalFactorsLibrary.FromXml(child);
				int lengthOfDevelopmentPeriod = DevelopmentPeriodHelper.GetDevelopmentPeriodLengthAsEnum(hfLibrary.PeriodName);
				HistoricalFactorScale scale = new HistoricalFactorScale
				{
					FirstPeriod = hfLibrary.FirstPeriod,
					LengthOfDevelopmentPeriod = lengthOfDevelopmentPeriod
				};
				InsertOrUpdateHistoricalFactorsLibraryDictionary(historicalFactorsLibraryDictionary, scale, hfLibrary);
			}

			return historicalFactorsLibraryDictionary;
		}

		/// <summary>
		/// Builds the same grouping as the XML loader, but from libraries already in memory.
		/// </summary>
		public Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> LoadHistoricalFactorsLibrariesFromList(IEnumerable<HistoricalFactorsLibrary> libraries)
		{
			Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> historicalFactorsLibraryDictionary =
				new Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>>(new HistoricalFactorScaleComparer());
			foreach (var hfLibrary in libraries)
			{
				int lengthOfDevelopmentPeriod = DevelopmentPeriodHelper.GetDevelopmentPeriodLengthAsEnum(hfLibrary.PeriodName);
				HistoricalFactorScale scale = new HistoricalFactorScale
				{
					FirstPeriod = hfLibrary.FirstPeriod,
					LengthOfDevelopmentPeriod = lengthOfDevelopmentPeriod
				};
				InsertOrUpdateHistoricalFactorsLibraryDictionary(historicalFactorsLibraryDictionary, scale, hfLibrary);
			}

			return historicalFactorsLibraryDictionary;
		}

		/// <summary>
		/// Returns the first library with a matching Id, or null when none matches.
		/// </summary>
		public ExternalFactorsLibrary LookUpExternalFactorsLibraryById(System.Guid id)
		{
			return ExternalFactorsLibraries.FirstOrDefault(efl => efl.Id == id);
		}

		public ExternalFactorsLibrary LookUpExternalFactorsLibraryBySourceFileName(string sourceFile)
		{
			// Uses ordinal string equality, so a path with different casing does not match.
			return ExternalFactorsLibraries.FirstOrDefault(efl => efl.SourceFile == sourceFile);
		}

		/// <summary>
		/// Concatenates the sets of every library, in library order, into a new list that the
		/// caller may modify.
		/// </summary>
		public List<ExternalFactorsSet> GetExternalFactorsSets()
		{
			List<ExternalFactorsSet> factorsSets = new List<ExternalFactorsSet>();
			var libraries = ExternalFactorsLibraries;
			foreach (var efl in libraries)
			{
				foreach (var efs in efl.ExternalFactorsSets)
				{
					factorsSets.Add(efs);
				}
			}

			return factorsSets;
		}

		/// <summary>
		/// Equivalent to SelectedPrintedSegments.Contains(segment).
		/// </summary>
		public bool IsSelectedPrintedSegment(Segment segment)
		{
			if (SelectedPrintedSegments.Contains(segment))
			{
				return true;
			}

			return false;
		}

        public void ApplyFootnoteToAllSegments(ReservePro.TableIdentifier tableIdentifier, string footnote)
        {
            var tableId = tableIdentifier.Id;
            // The footnote is stored once at project level, keyed by table id, and the table is
            // marked as globally applied.
            GlobalFootnotesDictionary[tableId] = footnote;
            FootnotesApplicationDictionary[tableId] = true;
            foreach (var segment in Segments)
            {
                // Each segment's own footnote for the table is cleared to an empty string, so the
                // global text takes its place.
                segment.UpdateFootnote(tableIdentifier, string.Empty);
            }
        }

        void IProjectModel.SetFootnote(ISegmentModel segmentModel, int id, string footnote, bool global)
        {
            // The id is resolved with an unspecified object type; an unknown id makes the call do
            // nothing.
            var catalogItem = XEngine.GetCatalogEntry(id, DataObjectType.Unknown);
            if (catalogItem != null)
            {
                var tableIdentifier = new ReservePro.TableIdentifier(catalogItem.DataObjectType, catalogItem.Id);
                if (global)
                {
                    this.ApplyFootnoteToAllSegments(tableIdentifier, footnote);
                }
                else
                {
                    // The matching segment is found with Matches; FirstOrDefault yields null when
                    // no segment matches.
                    var segment = Segments.FirstOrDefault(s => s.Matches(segmentModel));
                    this.ApplyFootnoteToCurrentSegment(segment, tableIdentifier, footnote);
                }
            }
        }

        public void SetSummaryReportMethods(ITableReference tableRef, SummaryReportOptions options)
        {
            foreach (Segment segment in Segments)
            {
                // The project is not closing, so the floor is set along with the options.
                segment.SetSummaryReportMethods(tableRef, options, isProjectClosing: false);
            }
        }

        public bool SummaryReportsEnabled { get; private set; }
		/// <summary>
		/// Returns the value shape of a table definition, throwing ArgumentException that names the
		/// id when it has no definition.
		/// </summary>
		public ValueShape GetInputShape(int id)
		{
			var tableDef = ObjectDefinitionManager.GetTableDefinition(id);
			if (tableDef == null)
			{
				throw new ArgumentException(string.Format("Input {0} is not defined", id), nameof(id));
			}
			return tableDef.Shape;
		}
	}
}
