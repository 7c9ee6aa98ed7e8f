/*
 * Saves and restores a project's persisted state by passing a single Serializer through one fixed
 * sequence of named entries. The same method both writes and reads, depending on isLoading. Each
 * value is exposed through a lambda, so the serializer can read the current value on save or
 * assign the stored one on load; that is why counts are captured into locals first and then reused
 * as loop bounds. Collections are flattened into a count entry plus indexed entries, and
 * dictionaries into separate key and value runs that are paired by position. Several parts go
 * through XElement or JToken properties that convert between the stored form and the live models,
 * and the entry names and their order together form the file format.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xml.Linq;

using CommonServiceLocator;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;

using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;

using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.ViewModel.Utility;
using System.Xml.Serialization;
using Solrotec.Data;
using Solrotec.ReservePro.Services;
using Solrotec.LossReserving.UI.ViewModel.Options;
using Solrotec.LossReserving.UI.ViewModel.Serialization;
using Newtonsoft.Json;
using Prirebex.Model.ReservePro;
using Newtonsoft.Json.Linq;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public partial class ProjectViewModel : VMBase, INavigationSource, ISegmentManager, IProjectViewModel, IProjectModel
    {
        /// <summary>
        /// Serializes and deserializes the save-file data for the ProjectViewModel.
        /// </summary>
        /// <param name="s">The serializer instance that will be used for serializing/deserializing.  Each
        /// value that should be serialized/deserialized should call Serializer.Serialize().</param>
        /// <param name="isLoading">The serializer in currently in loading mode.</param>
        public override void Serialize(Serializer s, bool isLoading)
        {
            // save off variables
            s.Serialize(() => Compilations, "");

            // PrintPreview
            s.Serialize(() => PrintingPageSetupItem, "ProjectViewModel_PrintingPageSetupItem");
            s.Serialize(() => PrintingPageTitlesItem, "ProjectViewModel_PrintingPageTitlesItem");
            s.Serialize(() => PrintingPrintOptionsItem, "ProjectViewModel_PrintingPrintOptionsItem");

            // These values are stored under fixed names, so renaming any of these keys means files
            // saved with the old name no longer restore that value.
            s.Serialize(() => SourceDataServer, "SourceDataServer");
            s.Serialize(() => DataSourceRef, "DataSourceRef");
            s.Serialize(() => SerializedMeasureMap, "MeasureMap");
            s.Serialize(() => TreatMissingDataAsZero, "TreatMissingDataAsZero");
            s.Serialize(() => ValuationDate, "ValuationDate");

            // On load the list is emptied so restored items are appended rather than mixed with
            // existing ones, and the composite item is put back at index 0 after the loop.
            if (isLoading)
                PrintingItemsList.Clear();

            // First serialize the collection 
            int printinListCount = PrintingItemsList.Count;
            // On save the stored count includes the composite at index 0. For example, a list of
            // the composite plus two items writes 3, and the loop then handles indices 1 and 2
            // only. On load this local receives the stored count.
            s.Serialize(() => printinListCount, "ProjectViewModel_PrintingItemsList_Count");

            // Serializing each item of collection. Starting the cycle from 1st element because 0th element is PrintingPageSetupCompositeItem that
            // is serializing by serializing its components.
            for (int i = 1; i < printinListCount; i++)
            {
                // do not serialize PrintingPageSetupCompositeItem separately 
                PrintingItem printingItem = null;
                // On load, each item's runtime type name is read first so an instance of the right
                // subclass exists before its own entry is filled in. An empty name leaves that
                // index out of the list.
                if (isLoading)
                {
                    // For the later deserialization given printing item should be serialized as PrintingItem object. 
                    string printingItemType = String.Empty;
                    s.Serialize(() => printingItemType, String.Format("ProjectViewModel_PrintingItem_Type{0}", i.ToString()));
                    if (!String.IsNullOrEmpty(printingItemType))
                    {
                        Type itemType = Type.GetType(printingItemType);
                        // A resolved type outside the PrintingItem hierarchy throws
                        // InvalidCastException before any instance is created.
                        if (itemType != null && !typeof(PrintingItem).IsAssignableFrom(itemType))
                            throw new InvalidCastException(String.Format("{0} is not a printing item type.", printingItemType));
                        // Activator.CreateInstance needs a public parameterless constructor here,
                        // and the new instance's contents are then filled by the following
                        // Serialize call under the same index.
                        object objItem = Activator.CreateInstance(itemType);
                        printingItem = (PrintingItem)objItem;
                        s.Serialize(() => printingItem, String.Format("ProjectViewModel_PrintingItem{0}", i.ToString()));
                        PrintingItemsList.Add(printingItem);
                    }
                }
                else
                {
                    // Serialize specific type of PrintingItem 
                    printingItem = PrintingItemsList[i];
                    printingItem.GetType();
                    // The full type name from ToString is what Type.GetType receives on load, so
                    // the item's class must be resolvable from that name without an assembly
                    // qualifier.
                    string printingItemType = printingItem.GetType().ToString();
                    s.Serialize(() => printingItemType, String.Format("ProjectViewModel_PrintingItem_Type{0}", i.ToString()));

                    //  Serialzie printing item
                    s.Serialize(() => printingItem, String.Format("ProjectViewModel_PrintingItem{0}", i.ToString()));
                }
            }

            // deserialize 
            if (isLoading)
            {
                // When the stored count is zero, a fresh list replaces the existing one before the
                // composite is inserted, so after loading the list always starts with
                // PrintingPageSetupCompositeItem.
                if (printinListCount == 0)
                    PrintingItemsList = new List<PrintingItem>();
                PrintingItemsList.Insert(0, PrintingPageSetupCompositeItem);
            }

            s.Serialize(() => PrintJobOptions, "ProjectViewModel_PrintJobOptions");


            // The count is written before any entries, and on load a stored count of zero skips
            // the whole block, leaving whatever the dictionary already holds.
            int globalFootnotesDictionaryCount = GlobalFootnotesDictionary.Count;
            s.Serialize(() => globalFootnotesDictionaryCount, "ProjectViewModel_GlobalFootnotesDictionary_Count");


            if (globalFootnotesDictionaryCount > 0)
            {
                List<int> idsBuffer;
                if (isLoading)
                {
                    // All keys are read before any footnote text because the save branch writes
                    // every key entry first and every value entry afterwards. The two buffers are
                    // then zipped by position.
                    idsBuffer = new List<int>();

                    for (int fnIndex = 0; fnIndex < globalFootnotesDictionaryCount; fnIndex++)
                    {
                        int _id = 0;
                        s.Serialize(() => _id, "ProjectViewModel_GlobalFootnotesDictionary_Key" + (fnIndex + 1).ToString());
                        idsBuffer.Add(_id);
                    }

                    List<string> footnotesBuffer = new List<string>();
                    for (int fnIndex = 0; fnIndex < globalFootnotesDictionaryCount; fnIndex++)
                    {
                        string _footnote = string.Empty;
                        // The footnote text uses a different name prefix from the keys, and both
                        // prefixes are part of the stored format, so they must stay identical in
                        // the save and load branches.
                        s.Serialize(() => _footnote, "ProjectViewModel_ApplyFootnoteToAllSegmentsDictionary_Footnote" + (fnIndex + 1).ToString());
                        footnotesBuffer.Add(_footnote);
                    }

                    for (int fnIndex = 0; fnIndex < globalFootnotesDictionaryCount; fnIndex++)
                    {
                        int _id = idsBuffer[fnIndex];
                        string _footnote = footnotesBuffer[fnIndex];
                        GlobalFootnotesDictionary.Add(_id, _footnote);
                    }
                }
                else
                {
                    int fnIndex = 0;
                    // Keys and values are written by separate enumerations, so correct pairing on
                    // load depends on Keys and Values enumerating in the same order. Entry names
                    // are 1-based; for example, the first pair is stored as ..._Key1 and
                    // ..._Footnote1.
                    foreach (int _id in GlobalFootnotesDictionary.Keys)
                    {
                        s.Serialize(() => _id, "ProjectViewModel_GlobalFootnotesDictionary_Key" + (fnIndex + 1).ToString());
                        fnIndex++;
                    }

                    fnIndex = 0;
                    foreach (string _fn in GlobalFootnotesDictionary.Values)
                    {
                        string fn = _fn;
                        s.Serialize(() => fn, "ProjectViewModel_ApplyFootnoteToAllSegmentsDictionary_Footnote" + (fnIndex + 1).ToString());
                        fnIndex++;
                    }
                }
            }


            // This uses the same layout as the global footnotes: a count, then all ids, then all
            // bool flags, paired by position on load.
            int footnotesApplicationDictionaryCount = FootnotesApplicationDictionary.Count;
            s.Serialize(() => footnotesApplicationDictionaryCount, "ProjectViewModel_FootnotesApplicationDictionary_Count");

            if (footnotesApplicationDictionaryCount > 0)
            {
                if (isLoading)
                {
                    List<int> idList_App = new List<int>();

                    for (int fnIndex = 0; fnIndex < footnotesApplicationDictionaryCount; fnIndex++)
                    {
                        int _id = 0;
                        s.Serialize(() => _id, "ProjectViewModel_FootnotesApplicationDictionary_Key" + (fnIndex + 1).ToString());
                        idList_App.Add(_id);
                    }

                    List<bool> valuesList_App = new List<bool>();

                    for (int fnIndex = 0; fnIndex < footnotesApplicationDictionaryCount; fnIndex++)
                    {
                        bool _value = false;
                        s.Serialize(() => _value, "ProjectViewModel_FootnotesApplicationDictionary_Value" + (fnIndex + 1).ToString());
                        valuesList_App.Add(_value);
                    }

                    for (int fnIndex = 0; fnIndex < footnotesApplicationDictionaryCount; fnIndex++)
                    {
                        int id = idList_App[fnIndex];
                        bool _value = valuesList_App[fnIndex];
                        FootnotesApplicationDictionary.Add(id, _value);
                    }
                }
                else
                {
                    int fnIndex = 0;

                    foreach (int id in FootnotesApplicationDictionary.Keys)
                    {
                        s.Serialize(() => id, "ProjectViewModel_FootnotesApplicationDictionary_Key" + (fnIndex + 1).ToString());
                        fnIndex++;
                    }

                    fnIndex = 0;

                    foreach (bool _value in FootnotesApplicationDictionary.Values)
                    {
                        bool value = _value;
                        s.Serialize(() => value, "ProjectViewModel_FootnotesApplicationDictionary_Value" + (fnIndex + 1).ToString());
                        fnIndex++;
                    }
                }
            }

            s.Serialize(() => LastExportToPdfFolder, "ProjectViewModel_LastExportToPdfFolder");
            s.Serialize(() => LastExportToPdfFileName, "ProjectViewModel_LastExportToPdfFileName");

            // On load the loop bound comes from the stored count, and each library is deserialized
            // into a new instance appended to ExternalFactorsLibraries. On save, the existing
            // libraries are written in list order with 1-based names.
            int externalFactorsLibrariesCount = ExternalFactorsLibraries.Count;
            s.Serialize(() => externalFactorsLibrariesCount, "ProjectViewModel_ExternalFactorsLibraries_Count");

            for (int ind = 0; ind < externalFactorsLibrariesCount; ind++)
            {
                ExternalFactorsLibrary correctExtFactLibrary = isLoading ? new ExternalFactorsLibrary() : ExternalFactorsLibraries[ind];
                s.Serialize(() => correctExtFactLibrary, "ProjectViewModel_ExternalFactorsLibrary" + (ind + 1).ToString());
                if (isLoading)
                {
                    ExternalFactorsLibraries.Add(correctExtFactLibrary);
                }
            }


            /* Segment - SAVED to DataObject
	        * */

            int segmentsCount = Segments.Count;
            // Only the link from each segment to its external factor sets is stored here, as a
            // library id and a set id. When loading, segments are matched by UID against Segments,
            // which must already be populated, and libraries must already be restored by the block
            // above.
            s.Serialize(() => segmentsCount, "ProjectViewModel_Segments_Count");

            for (int segIndex = 1; segIndex <= segmentsCount; segIndex++)
            {
                // On save the segment is taken by position. On load it starts as null and is
                // replaced by the segment whose UID equals the stored id.
                Segment segForSerialization = isLoading ? null : Segments[segIndex - 1];
                string segmentId = segForSerialization == null ? null : segForSerialization.UID;

                s.Serialize(() => segmentId, "ProjectViewModel_Segment_Id" + segIndex.ToString());
                if (isLoading)
                    segForSerialization = Segments.FirstOrDefault(seg => seg.UID == segmentId);

                // When no existing segment matches the stored UID, that segment's set count and
                // set entries are not read at all.
                if (segForSerialization != null)
                {
                    int segmentExternalFactorsSetsCount = segForSerialization.ExternalFactorsSets.Count;
                    s.Serialize(() => segmentExternalFactorsSetsCount, "ProjectViewModel_Segment_ExternalFactorsSets_Count" + segIndex.ToString());
                    for (int ind = 0; ind < segmentExternalFactorsSetsCount; ind++)
                    {
                        if (isLoading)
                        {
                            string extFactorsLibraryId = string.Empty;
                            s.Serialize(() => extFactorsLibraryId, "ProjectViewModel_Segment_Id_ExternalFactorsSets_ExternalFactorsLibrary_Id" + segIndex.ToString() + "_" + (ind + 1).ToString());
                            // Guid.Parse throws FormatException on an empty or malformed id, which
                            // ends the load at this point.
                            Guid extFactorsLibraryIdGuid = Guid.Parse(extFactorsLibraryId);
                            ExternalFactorsLibrary extFactLibrary = LookUpExternalFactorsLibraryById(extFactorsLibraryIdGuid);
                            // The set id is read only when its library is found. A missing
                            // library, or a set id the library cannot resolve, simply drops that
                            // link.
                            if (extFactLibrary != null)
                            {
                                string extFactorsSetId = string.Empty;
                                s.Serialize(() => extFactorsSetId, "ProjectViewModel_Segment_Id_ExternalFactorsSets_Id" + segIndex.ToString() + "_" + (ind + 1).ToString());
                                Guid extFactorsSetIdGuid = Guid.Parse(extFactorsSetId);
                                ExternalFactorsSet extFactorsSet = extFactLibrary.LookUpExternalFactorsSet(extFactorsSetIdGuid);
                                if (extFactorsSet != null)
                                {
                                    segForSerialization.ExternalFactorsSets.Add(extFactorsSet);
                                }
                            }
                        }
                        else
                        {
                            ExternalFactorsSet curSet = segForSerialization.ExternalFactorsSets[ind];

                            // Each set is stored as a pair, the owning library's id and then its
                            // own id, under names combining the 1-based segment index and set
                            // index. For example, segment 2's first set uses the suffix "2_1".
                            string elem = curSet.ExternalFactorsLibrary.Id.ToString();
                            s.Serialize(() => elem, "ProjectViewModel_Segment_Id_ExternalFactorsSets_ExternalFactorsLibrary_Id" + segIndex.ToString() + "_" + (ind + 1).ToString());

                            elem = curSet.Id.ToString();
                            s.Serialize(() => elem, "ProjectViewModel_Segment_Id_ExternalFactorsSets_Id" + segIndex.ToString() + "_" + (ind + 1).ToString());
                        }
                    }
                }
            }

            // Selected printed segments use 0-based entry names, unlike the 1-based segment names
            // above, so the first id is stored as ..._Id0.
            int selectedPrintedSegmentsCount = 0;

            if (isLoading)
            {
                s.Serialize(() => selectedPrintedSegmentsCount, "ProjectViewModel_SelectedPrintedSegments_Count");

                for (int ind = 0; ind < selectedPrintedSegmentsCount; ind++)
                {
                    string segmentId = string.Empty;
                    s.Serialize(() => segmentId, "ProjectViewModel_SelectedPrintedSegments_Id" + ind.ToString());
                    // Blank ids, and ids that ResolveSegmentById cannot find, are skipped, so the
                    // restored selection can be shorter than the stored count.
                    if (!string.IsNullOrWhiteSpace(segmentId))
                    {
                        Segment seg = ResolveSegmentById(segmentId);
                        if (seg != null)
                        {
                            SelectedPrintedSegments.Add(seg);
                        }
                    }
                }
            }
            else
            {
                // Null entries are filtered out before counting so the written count equals the
                // number of id entries that follow.
                IEnumerable<Segment> selectedPrintedSegments = SelectedPrintedSegments.Where(seg => seg != null);

                selectedPrintedSegmentsCount = selectedPrintedSegments.Count();
                s.Serialize(() => selectedPrintedSegmentsCount, "ProjectViewModel_SelectedPrintedSegments_Count");

                int index = 0;
                foreach (Segment seg in selectedPrintedSegments)
                {
                    string segmentId = seg.UID;
                    s.Serialize(() => segmentId, "ProjectViewModel_SelectedPrintedSegments_Id" + index.ToString());
                    index++;
                }
            }


            // The XML-backed sections below share one pattern. On save, the element is built from
            // the live state. On load, the local starts as null and is filled by the serializer,
            // and a null result leaves the current state as it is or applies the default shown.
            XElement historicalFactorsLibrariesElement = null;

            if (!isLoading)
            {
                historicalFactorsLibrariesElement = HistoricalFactorsLibrariesToXml();
            }

            s.Serialize(() => historicalFactorsLibrariesElement, "HistoricalFactorsLibraries");

            if (isLoading && historicalFactorsLibrariesElement != null)
            {
                HistoricalFactorsLibraryDictionary = LoadHistoricalFactorsLibrariesFromXml(historicalFactorsLibrariesElement);
            }

            XElement udoExhibitTypesElement = null;

            if (!isLoading)
            {
                udoExhibitTypesElement = UdosExhibitTypesRpidsToXml();
            }

            s.Serialize(() => udoExhibitTypesElement, "ExhibitsPerExhibitType");

            if (isLoading && udoExhibitTypesElement != null)
            {
                // After the exhibit type map is replaced, every segment is refreshed through
                // UpdateUdoExhibitTypes so it reflects the loaded map.
                _exhibitTypeMap = LoadUdosExhibitTypesRpidsFromXml(udoExhibitTypesElement);
                foreach (Segment seg in Segments)
                {
                    UpdateUdoExhibitTypes(seg);
                }
            }

            XElement statisticsPerExhibitTypesElement = null;

            if (!isLoading)
            {
                statisticsPerExhibitTypesElement = StatisticsPerExhibitTypesToXml();
            }

            s.Serialize(() => statisticsPerExhibitTypesElement, "StatisticsPerExhibitType");

            if (isLoading && statisticsPerExhibitTypesElement != null)
            {
                ExhibitTypesStatisticsDictionary = LoadStatisticsPerExhibitTypesFromXml(statisticsPerExhibitTypesElement);
            }

            XElement statisticsFlagsElement = null;

            if (!isLoading)
            {
                statisticsFlagsElement = StatisticsFlagsToXml();
            }

            s.Serialize(() => statisticsFlagsElement, "StatisticsFlags");

            if (isLoading)
            {
                if (statisticsFlagsElement != null)
                {
                    LoadStatisticsFlagsFromXml(statisticsFlagsElement);
                }
                else
                {
                    // Without a stored flags element, both statistics flags are taken from the
                    // engine's current settings instead of keeping their prior values.
                    StatFlags statFlags = XEngine.GetStatisticsFlags(); // get settings from Engine, as these may have been not initiated
                    ExcludeAllPriorRowFromStatistics = statFlags.ExcludeAPInStats;
                    AbbreviateStatisticLabels = statFlags.AbbreviateLabels;
                }
            }


            XElement statisticsVisibilityElement = null;

            if (!isLoading)
            {
                statisticsVisibilityElement = StatisticsVisibilityToXml();
            }

            s.Serialize(() => statisticsVisibilityElement, "StatisticsVisibility");

            if (isLoading)
            {
                if (statisticsVisibilityElement != null)
                {
                    StatisticsVisibilityDictionary = LoadStatisticsVisibilityFromXml(statisticsVisibilityElement);
                }
                else
                {
                    // Absent visibility data falls back to the StatisticsVisibilityMap defaults
                    // rather than keeping the previous dictionary.
                    StatisticsVisibilityDictionary = StatisticsVisibilityMap.DefaultStatisticsVisibility();
                }
            }

            // Chart defaults serialization
            string chartOptions = null;
            if (!isLoading)
            {
                // Chart defaults are stored as a single compact JSON string.
                chartOptions = JsonConvert.SerializeObject(_chartDefaultOptions, Formatting.None);
            }
            s.Serialize(() => chartOptions, "ChartDefaultOptions");
            if (isLoading)
            {
                // A missing or blank string yields a new ChartDefaultOptions with its default
                // values.
                _chartDefaultOptions = string.IsNullOrWhiteSpace(chartOptions) ? new ChartDefaultOptions() : JsonConvert.DeserializeObject<ChartDefaultOptions>(chartOptions);
            }

            // These properties convert between JToken and the live models. Their getters produce
            // the saved form, and their setters, defined in the region below, apply the loaded
            // data.
            s.Serialize(() => ExtendedShapesSerializer, "ExtendedShapes");
            s.Serialize(() => FdaDisplayTotalsSerializer, "FdaDisplayTotals");

            s.Serialize(() => ChartStylesSerializer, "ChartStyles");
            s.SerializeJson(() => ChartOptionsSerializer, "ChartOptions");
            s.Serialize(() => ChartStyleAssignmentSerializer, "ChartStyleAssignment");
            s.Serialize(() => ComparisonCharts, "ComparisonCharts");

            // serialize exhibit defaults
            s.Serialize(() => ExhibitDefaultsSerializer, "ExhibitDefaults");

            // serialize ExportToExcelOptions
            s.Serialize(() => ExportToExcelOptionsSerializer, "ExportToExcelOptions");

            // fill blanks
            s.Serialize(() => FillBlanksSerializer, "FillBlankSettings");

            s.SerializeJson(() => InterpolationSelectionForHistoricals, "InterpolationSelectionForHistoricals");
        }

        #region serializer methods

        internal JToken ExtendedShapesSerializer
        {
            // A null dictionary is saved as an empty JSON object, so the load side always receives
            // an object to convert.
            get { return _extendedShapes == null ? new JObject() : JObject.FromObject(_extendedShapes); }
            // Loading converts the token to an int-keyed ValueShape dictionary and hands it to
            // ResetExtendedShapes. Reading lazyOdm.Value creates the lazily held object if it does
            // not exist yet.
            set { lazyOdm.Value.ResetExtendedShapes(value.ToObject<IDictionary<int, ValueShape>>()); }
        }

        internal JToken FdaDisplayTotalsSerializer
        {
            get { return _fdaDisplayTotals == null ? new JObject() : JObject.FromObject(_fdaDisplayTotals); }
            // This follows the same pattern as extended shapes, with int-keyed bool flags passed
            // to ResetFdaDisplayTotals.
            set { lazyOdm.Value.ResetFdaDisplayTotals(value.ToObject<IDictionary<int, bool>>()); }
        }

        internal JToken FillBlanksSerializer
        {
            // The settings and their segments are written together as one token.
            get { return Serialization.FillBlanksSerializer.Serialize(FillBlanksSettings, FillBlanksSettings.Segments); }
            set
            {
                // A null token leaves the current fill-blank settings untouched. A token that
                // fails to deserialize is logged and also leaves them unchanged, so this section's
                // failure does not stop the rest of Serialize.
                if (value == null)
                {
                    return;
                }
                try
                {
                    FillBlanksSettings = Serialization.FillBlanksSerializer.Deserialize(value);
                }
                catch (Exception ex)
                {
                    ErrorHandler.Log(string.Format("Cannot deserialize fill blanks settings from {0}", value), ex, nameof(FillBlanksSerializer));
                }
            }
        }

        internal JToken ExhibitDefaultsSerializer
        {
            // All rules and the segments they apply to are stored in one token.
            get { return ExhibitDefaultSelectionSerializer.Serialize(_exhibitDefaultsModel.GetAll(), _exhibitDefaultsModel.Segments); }
            set
            {
                if (value == null)
                {
                    return;
                }
                try
                {
                    var data = ExhibitDefaultSelectionSerializer.Deserialize(value);
                    // Rules are updated before segments are assigned. An exception at either step
                    // is logged, and if it comes from the second step, the rules already applied
                    // stay in place.
                    _exhibitDefaultsModel.Update(data.Rules);
                    _exhibitDefaultsModel.Segments = data.Segments;
                }
                catch (Exception ex)
                {
                    ErrorHandler.Log(string.Format("Cannot deserialize exhibit defaults from {0}", value), ex, nameof(ExhibitDefaultsSerializer));
                }
            }
        }

        public ExportToExcelOptionsSelection ExportToExcelOptionsSelection
        {
            get { return _exportToExcelOptionsSelection; }
        }

        private JToken ExportToExcelOptionsSerializer
        {
            // Only the formatting option and the segments of the selection are stored.
            get { return ExportToExcelOptionsSelectionSerializer.Serialize(ExportToExcelOptionsSelection.FormattingOption, ExportToExcelOptionsSelection.Segments); }
            set
            {
                // The existing selection object is updated in place rather than replaced, so code
                // holding ExportToExcelOptionsSelection keeps seeing the current values.
                var data = ExportToExcelOptionsSelectionSerializer.Deserialize(value);
                _exportToExcelOptionsSelection.FormattingOption = data.FormattingOption;
                _exportToExcelOptionsSelection.Segments = data.Segments;
            }
        }

        internal JToken ChartOptionsSerializer
        {
            get
            {
                // JTokenWriter adds the serialized value as the array's only child, so element 0
                // is the whole options dictionary as a JSON object.
                var jarray = new JArray();
                using (var writer = new JTokenWriter(jarray))
                {
                    // The same ChartContractResolver is used for writing and reading, so both
                    // directions map chart types in the same way.
                    var serializer = new JsonSerializer() { ContractResolver = new ChartContractResolver() };
                    serializer.Serialize(writer, _chartOptionStores);
                }
                return jarray[0];
            }
            set
            {
                using (var reader = new JTokenReader(value))
                {
                    var serializer = new JsonSerializer() { ContractResolver = new ChartContractResolver() };
                    // The loaded dictionary replaces the existing option stores entirely rather
                    // than merging into them.
                    _chartOptionStores = serializer.Deserialize<Dictionary<string, IChartOptionsStore>>(reader);
                }
            }
        }

        internal JToken ChartStylesSerializer
        {
            get
            {
                var jarray = new JArray();
                using (var writer = new JTokenWriter(jarray))
                {
                    var serializer = new JsonSerializer() { ContractResolver = new ChartContractResolver() };
                    // Styles are copied to an array and written through the same JArray wrapper,
                    // with element 0 returned as the saved token.
                    serializer.Serialize(writer, ChartStyleManager.Styles.ToArray());
                }
                return jarray[0];
            }
            set
            {
                using (var reader = new JTokenReader(value))
                {
                    var serializer = new JsonSerializer() { ContractResolver = new ChartContractResolver() };
                    var styles = serializer.Deserialize<List<StyleConfigModel>>(reader);
                    // Loaded styles are handed to ChartStyleManager.UpdateStyles rather than being
                    // assigned directly.
                    ChartStyleManager.UpdateStyles(styles);
                }
            }
        }

        #endregion serializer methods
    }
}
