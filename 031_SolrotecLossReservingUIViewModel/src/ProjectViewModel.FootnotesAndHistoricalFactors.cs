namespace Solrotec.LossReserving.UI.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using Prirebex.Model;
    using Prirebex.Model.Interface;
    using Belnevan.Client.Common;
    using VM;
    using Interfaces;
    using Templates;
    using ReservePro;
    using Belnevan.Client.Common.Interfaces;
    using Solrotec.Data.Interfaces;
    using Model;
    using Common;

    public partial class ProjectViewModel : VMBase, INavigationSource, ISegmentManager, IProjectViewModel, IProjectModel
    {      
        #region Methods
        #region Footnotes methods

        /// <summary>
        /// This method is used when updating the footnotes dictionaries.
        /// </summary>
        /// <param name="segment">The current segment for apply the given footnote.</param>
        /// <param name="tableIdentifier">The table identifier that has a footnote.</param>
        /// <param name="footnote">The footnote that will be applied to the current segment.</param>
        /// <exception cref="ArgumentNullException">segment is null.</exception>
        public void ApplyFootnoteToCurrentSegment(Segment segment, TableIdentifier tableIdentifier, string footnote)
        {
            if(segment == null)
            {
                throw new ArgumentNullException("segment");
            }

            // The default is read before the loop and before the global entry is removed below, so
            // it reflects the state before this change.
            var defaultFootnote = this.GetDefaultFootnote(tableIdentifier.Id);

            foreach (var seg in this.Segments)
            {
                // Reference equality on purpose: only this exact instance gets the given footnote,
                // even if another segment would compare equal to it.
                if(seg == segment)
                {
                    seg.UpdateFootnote(tableIdentifier, footnote);
                }
                else
                {
                    // Every other segment is reset to the table's default footnote. When that
                    // default is blank or whitespace, those segments keep whatever footnote they
                    // already had.
                    if (!string.IsNullOrWhiteSpace(defaultFootnote))
                    {
                        seg.UpdateFootnote(tableIdentifier, defaultFootnote);
                    }
                }
            }

            // Remove the table identifier from FootnotesDictionary if only for the new added tables.
            var tableId = tableIdentifier.Id;
            // Once the footnote is per segment, the table must no longer have a project-wide text.
            // Remove does nothing if the id was never present.
            this.GlobalFootnotesDictionary.Remove(tableId);

            // Update the Application Footnotes Dictionary. The value becomes false because the footnote will be applied only to the current segment.
            this.FootnotesApplicationDictionary[tableId] = false;
        }

        /// <summary>
        /// This method returns a value indicating whether the current table 
        /// has custom footnote in the current segment or not.
        /// </summary>
        /// <param name="id">The table's id that is tested.</param>
        /// <returns>True if the table has custom footnotes; otherwise, false.</returns>
        public bool HasCustomFootnotes(int id)
        {
            bool value = false;

            // A table missing from the application dictionary counts as custom. So does a table
            // whose entry is false. Only an explicit true means the footnote is shared.
            if(!this.FootnotesApplicationDictionary.TryGetValue(id, out value))
            {
                return true;
            }
            else
            {
                if (!value)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// This method returns a value indicating whether the footnotes of this table and 
        /// the current table are all the same in all segments.
        /// </summary>
        /// <param name="tableIdentifier">The TableIdentifier to test.</param>
        /// <returns>True if all footnotes are equal in all segements; otherwise, false.</returns>
        public bool AreAllFootnotesEqualInAllSegments(TableIdentifier tableIdentifier)
        {
            bool result = false;

            // Missing ids give false here, which agrees with HasCustomFootnotes reporting them as
            // custom.
            if (this.FootnotesApplicationDictionary.ContainsKey(tableIdentifier.Id))
            {
                result = this.FootnotesApplicationDictionary[tableIdentifier.Id];
            }

            return result;
        }

        /// <summary>
        /// This method returns a value indicating whether the footnote is applied to the current segment only or not.
        /// </summary>
        /// <param name="tableIdentifier">The TableIdentifier to test.</param>
        /// <returns>True if the footnote is applied to the current segment only; otherwise, false.</returns>
        public bool FootnoteIsAppliedToCurrentSegmentOnly(TableIdentifier tableIdentifier)
        {
            bool result = false;

            result = this.AreAllFootnotesEqualInAllSegments(tableIdentifier);

            // This is simply the negation of the shared flag, so an unknown table also reads as
            // "current segment only".
            return !result;
        }

        /// <summary>
        /// This method updates the footnotes application dictionary.
        /// </summary>
        /// <param name="application">The value that indicates the footnote application.</param>
        public void SetFootnotesApplicationDictionary(bool application)
        {
            // With no segments there is no first segment to read defaults from. The dictionary is
            // left empty, and IsAnOldProjectVersionAccordingToFootnotes will keep reporting true.
            if(this.Segments.Count == 0)
            {
                return;
            }

            // The dictionary is only built once. Later calls keep the existing per-table flags
            // instead of overwriting them with the application argument.
            if(this.FootnotesApplicationDictionary.Count > 0)
            {
                return;
            }
            
            // At this time all segents are the same, so, the default footnote dictionary is created taking the first one.
            var firstSegment = this.Segments[0];

            var leafElements = this.GetCatalogRoot().TraverseLeafs();

            foreach (var item in leafElements)
            {
                string footnote = null;

                switch (item.DataObjectType)
                {
                    case DataObjectType.LossInput:
                        // The null coalescing matters for the check below: a table with no
                        // footnote still gets a flag entry, stored as an empty string.
                        footnote = firstSegment.GetInputModel(item.Id).Footnote ?? string.Empty;
                        break;
                    case DataObjectType.MethodTable:
                        footnote = firstSegment.GetMethodModel(item.Id).Footnote ?? string.Empty;
                        break;
                    case DataObjectType.ReportTable:
                        footnote = firstSegment.GetReportModel(item.Id).Footnote ?? string.Empty;
                        break;
                    case DataObjectType.ExhibitRetro:
                        footnote = firstSegment.GetExhibitModel(item.Id).Footnote ?? string.Empty;
                        break;
                    // Linked exhibits never get an application flag, so HasCustomFootnotes treats
                    // them as custom.
                    case DataObjectType.ExhibitLinked:
                        continue;
                }

                // Footnote stays null only for leaf types not handled by the switch, and those are
                // skipped. The Add would throw if the catalog yielded the same id twice.
                if (footnote != null)
                {
                    this.FootnotesApplicationDictionary.Add(item.Id, application);

                    // The global text is recorded only when footnotes apply to all segments. With
                    // false, every table is flagged custom and has no global entry.
                    if (application)
                    {
                        this.GlobalFootnotesDictionary[item.Id] = footnote;
                    }
                }
            }
        }
        #endregion

        public string LastExportToPdfFolder
        {
            get
            {
                // An unset folder, or one that no longer exists on disk, falls back to the data
                // directory. The getter also writes that fallback back into the field.
                if (string.IsNullOrEmpty(_lastExportToPdfFolder))
                    _lastExportToPdfFolder = Utilities.DataDir;
                else if (!Directory.Exists(_lastExportToPdfFolder))
                    _lastExportToPdfFolder = Utilities.DataDir;

                return _lastExportToPdfFolder;
            }
            set
            {
                _lastExportToPdfFolder = value;
            }
        }

        public string LastExportToPdfFileName
        {
            get
            {
                // The getter never returns null; an unset name comes back as an empty string.
                if (string.IsNullOrEmpty(_lastExportToPdfFileName))
                    return string.Empty;

                return _lastExportToPdfFileName;
            }
            set
            {
                _lastExportToPdfFileName = value;
            }
        }

        /// <summary>
        /// This methos determine if the project file is an old version.
        /// </summary>
        /// <returns>true if this is an old project version, otherwise false.</returns>
        public bool IsAnOldProjectVersionAccordingToFootnotes()
        {
            // Older project files carried no application flags. An empty dictionary is therefore
            // the marker, which also holds for a project with no segments.
            return this.FootnotesApplicationDictionary.Count == 0;
        }
       
        public bool ContainsKey(ExternalDataReference dataRef)
        {
            if (dataRef == null)
            {
                throw new ArgumentNullException("dataRef");
            }

            // The match uses ExternalDataReference.Equals, so a segment with a null DataLink never
            // matches.
            return this.Segments.Any(segment => dataRef.Equals(segment.DataLink));            
        }

        public bool HasLinkedSegments
        {
            get
            {
                // A link counts only if it has a non-blank QueryRef. A DataLink object with an
                // empty query is treated as unlinked.
                return this.Segments.Any(segment => segment.DataLink != null && !string.IsNullOrWhiteSpace(segment.DataLink.QueryRef));
            }
        }

        public bool IsCurrentSegmentLinked
        {
            get
            {
                var currentLOB = this.CurrentLOB;
                return currentLOB != null && currentLOB.HasDataTypes;
            }
        }

        private string EnsureUniqueSegmentName(string namePrefix)
        {
            string newSegmentName = namePrefix;
            int copyNumber = 1;

            // Names are compared case-insensitively. If "Auto" exists, the next names tried are
            // "Auto - Copy 1", then "Auto - Copy 2". The suffix is always added to the original
            // prefix, so copies do not pile up.
            while (this.Segments.FirstOrDefault(s => StringComparer.OrdinalIgnoreCase.Equals(s.Name, newSegmentName)) != null)
            {
                newSegmentName = namePrefix + string.Format(" - Copy {0}", copyNumber++);
            }

            return newSegmentName;
        }

        public IList<ISegment> GetOrCreateSegments(ExternalDataReference dataRef,
                                                   string name,
                                                   List<string[]> dimensionNamesAndValues = null,
                                                   IList<string> dimensions = null,
                                                   IList<ISegment> targetSegments = null)
        {
            List<Segment> selectedSegments;

            // With no target list, a single new segment is created, linked to dataRef, and set to
            // use the default model selections. Otherwise only targets already linked to an equal
            // reference are updated, and no new segment is created.
            if (targetSegments == null)
            {
                selectedSegments = new List<Segment>();

                var segment = AddSegment(EnsureUniqueSegmentName(name), "");
                segment.DataLink = dataRef;
                segment.UseDefaultModelSelections = true;

                selectedSegments.Add(segment);
            }
            else
            {
                // The cast throws if a target is an ISegment that is not a Segment.
                selectedSegments = targetSegments.Cast<Segment>()
                                                 .Where(s => dataRef.Equals(s.DataLink))
                                                 .ToList();
            }

            foreach (var segment in selectedSegments)
            {
                // Each selected segment's DataLink is non-null here: it was either just assigned
                // or matched dataRef via Equals. LimitName is copied onto the segment's own link
                // object.
                segment.DataLink.LimitName = dataRef.LimitName;

                // Dimensions are updated only when both lists are given, and only when the segment
                // already knows the dimension. Unknown dimensions are never added.
                if (dimensionNamesAndValues != null && dimensions != null)
                {
                    foreach (var dimension in dimensions)
                    {
                        if (segment.DimensionInfo.ContainsKey(dimension))
                        {
                            // Each entry is matched by its first element as the name, with the
                            // second element as the value. A dimension absent from the list is
                            // recorded as "rolled up".
                            var dViewModel = dimensionNamesAndValues.FirstOrDefault(d => d[0] == dimension);
                            segment.DimensionInfo[dimension] = dViewModel == null ? "rolled up" : dViewModel[1];
                        }
                    }
                }
            }

            return selectedSegments.Cast<ISegment>().ToList();
        }

        public string SourceDataServer { get; set; }

        public string DataSourceRef { get; set; }

        public DateTime ValuationDate { get; set; }

        public IList<DataField> MeasureMap { get; set; }

        public bool TreatMissingDataAsZero { get; set; }

        public void LoadTemplate(string projectTemplate)
        {
            try
            {
                // A missing template file is silently ignored.
                if (File.Exists(projectTemplate))
                {
                    TemplateProcessor tp = new TemplateProcessor(this.ObjectDefinitionManager, this.NavigationRoot);

                    tp.ImportTemplate(projectTemplate);
                    tp.ApplyTemplate();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Report("Project template could not be applied: " + ex.Message, ex);
            }
        }

        public void SaveTemplate(string projectTemplate)
        {
            // Unlike LoadTemplate, exceptions here go to the caller.
            TemplateProcessor tp = new TemplateProcessor(this.ObjectDefinitionManager, this.NavigationRoot);

            tp.ExportTemplate(projectTemplate);
        }

        #region IViewModelManager Methods

        public bool TableLibraryChanged => _changedTables.Count > 0;

        public VM.NavNodeElement NavigationRoot
        {
            get
            {
                // This throws rather than returning null, so template processing cannot start
                // without a navigation tree.
                var navigationItem = this.ObjectManager.FindObjectFromExportID(eDataObjectType.Navigation) as VM.Navigation;
                if (navigationItem == null)
                {
                    throw new InvalidOperationException("Cannot obtain reference to navigation root");
                }
                return navigationItem.NavigationRoot;
            }
        }

        public IObjectDefinitionManager ObjectDefinitionManager
        {
            get
            {
                return lazyOdm.Value;
            }
        }

        /// <summary>
        /// This method should be called for any segments that were flagged for saving SDF's
        /// through the lifecycle of an SDFTable's view model.
        /// </summary>
        public void SaveExhibitSelectedAndInterpolatedDevelopmentFactors()
        {
            // Segments must store their SDFs first, because the dictionary below is rebuilt from
            // what the segments now hold.
            this.TraverseCatalogSavingSdfs();

            // Update the historical Factor library dictionary.
            // Call it after traversing catalog and Saving SDF's.
            this.UpdateHistoricalFactorsDictionary(this.Segments);
        }

        private void TraverseCatalogSavingSdfs()
        {
            foreach(Segment s in this.Segments)
            {
                s.SaveExhibitSelectedAndInterpolatedDevelopmentFactors();
            }
        }

        /// <summary>
        /// This method returns a value indicating whether the a history Library exists or not.
        /// </summary>
        /// <returns>True if the History library is not empty.</returns>
        public bool HistoricalFactorsLibraryExists()
        {
            // A HistoricalFactorsLibrary exists if there is two HistoricalFactorsLibraries with the similar
            // HistoricalFactorScale (FirstPeriod, LengthOfDevelopmentPeriod) and AsOfDate, so for simplicity 
            // we just test HistoricalFactorsLibraryDictionary to see if contains any keys
            var hfs = new HistoricalFactorScale() { FirstPeriod = this.ProjectSettings.FirstDevelopmentMonth, LengthOfDevelopmentPeriod = this.ProjectSettings.LenDevlPeriods, };

            if (this.HistoricalFactorsLibraryDictionary.ContainsKey(hfs))
            {
                var dicType = this.HistoricalFactorsLibraryDictionary[hfs];

                Tuple<DateTime, HistoricalFactorsType> keyRa = new Tuple<DateTime, HistoricalFactorsType>(this.Settings.AsOfDateAsDateTime, HistoricalFactorsType.AgeToAgeFactors);
                Tuple<DateTime, HistoricalFactorsType> keySda = new Tuple<DateTime, HistoricalFactorsType>(this.Settings.AsOfDateAsDateTime, HistoricalFactorsType.SelectedAndInterpolatedDevelopmentFactors);
                if (dicType.ContainsKey(keyRa) || dicType.ContainsKey(keySda))
                {
                    return true;
                }
            }

            return false;
        }

        private void InsertOrUpdateHistoricalFactorsLibraryDictionary(Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> dictionary, 
                                                                      HistoricalFactorScale hfs, 
                                                                      HistoricalFactorsLibrary library)
        {
            Tuple<DateTime, HistoricalFactorsType> key;

            // Keep in mind that if the hfs key exists then the Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary> collection have at least an element
            if (dictionary.ContainsKey(hfs))
            {
                var itemDictionary = dictionary[hfs];

                // It is possible to insert or update
                key = new Tuple<DateTime, HistoricalFactorsType>(library.ValuationDate, library.Type);

                // This set method represents a replace or an insertion
                itemDictionary[key] = library;
            }
            else
            {
                // The hfs key never existed, so, obviously the element is never exixted
                var newItemDictionary = new Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>()
                {
                    {
                        new Tuple<DateTime, HistoricalFactorsType>(library.ValuationDate, library.Type),
                        library
                    }
                };

                dictionary.Add(hfs, newItemDictionary);
            }
        }

        public bool CanDisplayHistoricalFactorLibrary(HistoricalFactorScale hfs, DateTime valuationDate, HistoricalFactorsType type)
        {
            // HFS key does not exist
            if (!this.HistoricalFactorsLibraryDictionary.ContainsKey(hfs)) { return false; }

            var item = this.HistoricalFactorsLibraryDictionary[hfs];
            var key = new Tuple<DateTime, HistoricalFactorsType>(valuationDate, type);

            // Valuation Date and HistoricalFactorsType key does not exist
            if (!item.ContainsKey(key)) { return false; }

            var lib = item[key];
            // Both conditions are needed: a library that is hidden, or one that is not valid, is
            // not displayed.
            return lib.Display && lib.IsValid;
        }

        public void ClearHistoricalFactorsDictionary()
        {
            this.HistoricalFactorsLibraryDictionary.Clear();
        }

        /// <summary>
        /// The Display and Interpolate choices from the current dictionary carry over into the
        /// rebuilt one for matching scale, date and type. Libraries with no match keep whatever the
        /// segments set.
        /// </summary>
        private void UpdateHistoricalFactorsLibraryDisplay(Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> hflDictionary)
        {
            foreach (var newKeyValuePair in hflDictionary)
            {
                var hfs = newKeyValuePair.Key;

                // If the current collection has the hfs key then try to update the new collection with the "display" value
                if (this.HistoricalFactorsLibraryDictionary.ContainsKey(hfs))
                {
                    var currentKeyValuePair = this.HistoricalFactorsLibraryDictionary[hfs];

                    foreach (var hflNotCheck in newKeyValuePair.Value.Values)
                    {
                        var key = new Tuple<DateTime, HistoricalFactorsType>(hflNotCheck.ValuationDate, hflNotCheck.Type);

                        if (currentKeyValuePair.ContainsKey(key))
                        {
                            var hflCheck = currentKeyValuePair[key];
                            hflNotCheck.Display = hflCheck.Display;
                            hflNotCheck.Interpolate = hflCheck.Interpolate;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the one-argument overload, unmatched libraries get the given display value, and
        /// Interpolate is not copied.
        /// </summary>
        private void UpdateHistoricalFactorsLibraryDisplay(Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> currentHflDictionary,
                                                           Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> newHflDictionary,
                                                           bool display)
        {
            foreach (var newKeyValuePair in newHflDictionary)
            {
                var hfs = newKeyValuePair.Key;

                // If the current collection has the hfs key then try to update the new collection with the "display" value
                if (!currentHflDictionary.ContainsKey(hfs))
                {
                    foreach (var hflNotCheck in newHflDictionary[hfs].Values)
                    {
                        hflNotCheck.Display = display;
                    }

                    continue;
                }
                else
                {
                    var currentKeyValuePair = currentHflDictionary[hfs];

                    foreach(var hflNotCheck in newHflDictionary[hfs].Values)
                    {
                        var key = new Tuple<DateTime, HistoricalFactorsType>(hflNotCheck.ValuationDate, hflNotCheck.Type);

                        if (!currentKeyValuePair.ContainsKey(key))
                        {
                            hflNotCheck.Display = display;
                            continue;
                        }
                        else
                        {
                            var hflCheck = currentKeyValuePair[key];
                            hflNotCheck.Display = hflCheck.Display;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Returns the historical factors library name given the HFS scale and a valuation date.
        /// </summary>
        /// <param name="hfs">historical factors library scale.</param>
        /// <param name="dt">valuatin date.</param>
        /// <returns>String library name or empty string if the scale or the valuation date does not exist.</returns>
        public string GetHistoricalFactorsLibraryName(HistoricalFactorScale hfs, DateTime dt, HistoricalFactorsType type)
        {
            if (!this.HistoricalFactorsLibraryDictionary.ContainsKey(hfs)) { return string.Empty; }

            var item = this.HistoricalFactorsLibraryDictionary[hfs];
            var key = new Tuple<DateTime, HistoricalFactorsType>(dt, type);

            // Valuation Date key does not exist
            if (!item.ContainsKey(key)) { return string.Empty; }

            return item[key].Name;
        }

        /// <summary>
        /// Update the historical library dictionary given a list of segments.
        /// </summary>
        /// <param name="segments"></param>
        public virtual void UpdateHistoricalFactorsDictionary(IEnumerable<Segment> segments)
        {
            // The comparer decides which scales are the same key. Lookups elsewhere build new
            // HistoricalFactorScale instances and rely on the dictionary having been created with
            // it.
            var newHistoricalFactorsLibraryDictionary = new Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>>(new HistoricalFactorScaleComparer());

            foreach(var segment in segments)
            {
                segment.UpdateHistoricalFactorsDictionary(newHistoricalFactorsLibraryDictionary);
            }

            // This must run while the old dictionary still holds the user's display choices,
            // before it is cleared below.
            this.UpdateHistoricalFactorsLibraryDisplay(newHistoricalFactorsLibraryDictionary);

            // Clear current dictionary and updatet it.
            this.HistoricalFactorsLibraryDictionary.Clear();
            this.HistoricalFactorsLibraryDictionary = newHistoricalFactorsLibraryDictionary;
        }

        /// <summary>
        /// Update the current historical factors library dictionary after import rp file.
        /// </summary>
        public virtual void UpdateHistoricalFactorsDictionaryAfterImportRpFile()
        {
            // There is not any segment
            if (this.CurrentLOB == null) { return; }

            if (this.GetCatalogRoot() == null) { return; }

            // Get the current historical factors library from the imported file
            var newHistoricalFactorsLibraryDictionary = new Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>>(new HistoricalFactorScaleComparer());
            this.CurrentLOB.UpdateHistoricalFactorsDictionary(newHistoricalFactorsLibraryDictionary);

            // Update the "display" value in historical factors library.
            // If the current historical factors library dictionary has a key of HistoricalFactorsLibrary that matches with the imported HistoricalFactorsLibrary
            // then assign the display value to that HistoricalFactorsLibrary
            // otherwise, assign FALSE.
            this.UpdateHistoricalFactorsLibraryDisplay(this.HistoricalFactorsLibraryDictionary, newHistoricalFactorsLibraryDictionary, false);

            // This merges the new libraries in, and existing entries win. A library with the same
            // scale, date and type that is already present is neither replaced nor updated.
            this.InsertOrUpdateHistoricalFactorsLibraryDictionary(this.HistoricalFactorsLibraryDictionary, newHistoricalFactorsLibraryDictionary);
        }

        /// <summary>
        /// Update the current historical factors library dictionary after import rp file.
        /// </summary>
        /// <param name="segment">The segment on which SDF Pre-Processing was performed.</param>
        public virtual void UpdateHistoricalFactorsDictionaryAfterImportRpFile(Segment segment)
        {
            if (segment == null) { return; }

            var newHistoricalFactorsLibraryDictionary = new Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>>(new HistoricalFactorScaleComparer());

            segment.UpdateHistoricalFactorsDictionary(newHistoricalFactorsLibraryDictionary);

            // Update the "display" value in historical factors library.
            this.UpdateHistoricalFactorsLibraryDisplay(this.HistoricalFactorsLibraryDictionary, newHistoricalFactorsLibraryDictionary, false);

            // Update the current historical factor library dictionary.
            this.InsertOrUpdateHistoricalFactorsLibraryDictionary(this.HistoricalFactorsLibraryDictionary, newHistoricalFactorsLibraryDictionary);
        }

        /// <summary>
        /// This method inserts or updates the historical factors library.
        /// </summary>
        /// <param name="currentHflDictionary"></param>
        /// <param name="newHflDictionary"></param>
        private void InsertOrUpdateHistoricalFactorsLibraryDictionary(Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> currentHflDictionary,
                                                                      Dictionary<HistoricalFactorScale, Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary>> newHflDictionary)
        {
            foreach (var newKeyValuePair in newHflDictionary)
            {
                var hfs = newKeyValuePair.Key;

                // If the current collection has not the hfs key then updates it with the new collection
                if (!currentHflDictionary.ContainsKey(hfs))
                {
                    var newItemDictionary = newHflDictionary[hfs];
                    // The new inner dictionary is added by reference, so it is now shared with
                    // newHflDictionary.
                    currentHflDictionary.Add(hfs, newItemDictionary);
                    continue;
                }
                else
                {
                    var currentKeyValuePair = currentHflDictionary[hfs];

                    foreach (var newHfl in newHflDictionary[hfs].Values)
                    {
                        var key = new Tuple<DateTime, HistoricalFactorsType>(newHfl.ValuationDate, newHfl.Type);

                        if (!currentKeyValuePair.ContainsKey(key))
                        {
                            currentKeyValuePair.Add(key, newHfl);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Delete the selected historical factors library from all segments and the catalogs.
        /// </summary>
        /// <param name="hfl">HistoricalFactorsLibrary that is to be deleted.</param>
        public virtual void DeleteHistoricalFactorsLibrary(HistoricalFactorsLibrary hfl)
        {
            // The scale key is rebuilt from the library, so deletion depends on the comparer
            // matching FirstPeriod and PeriodLength.
            var hfs = new HistoricalFactorScale { FirstPeriod = hfl.FirstPeriod, LengthOfDevelopmentPeriod = hfl.PeriodLength };

            if (!this.HistoricalFactorsLibraryDictionary.ContainsKey(hfs)) { return; }

            var itemDictionary = this.HistoricalFactorsLibraryDictionary[hfs];
            var key = new Tuple<DateTime, HistoricalFactorsType>(hfl.ValuationDate, hfl.Type);

            // An unknown library returns before the segments are touched, so the segment catalogs
            // are only cleaned for libraries still in the dictionary.
            if (!itemDictionary.ContainsKey(key)) { return; }

            itemDictionary.Remove(key);

            // Also remove the HFS from the dictionary if there are not any more HistoricalFactorsLibraryies
            if (itemDictionary.Count == 0)
            {
                this.HistoricalFactorsLibraryDictionary.Remove(hfs);
            }

            // Remove the HistoricalFactorsLibrary from the AgeToAgeFactorCatalog and the SelectedAndInterpolatedAgeToAgeFactorCatalog catalogs
            foreach (var segment in this.Segments)
            {
                segment.DeleteHistoricalFactorsLibrary(hfl);
            }
        }

        /// <summary>
        /// Obtains the historical factors from all segments concatenated by 
        /// the HistoricalFactorScale and HistoricalFactorsLibrary.
        /// </summary>
        /// <param name="hfs">HFS of each segment.</param>
        /// <param name="hfl">HFL of each segment.</param>
        /// <param name="factors">The resulting list that contains the factors from all segments.</param>
        public virtual void GetHistoricalFactors(HistoricalFactorScale hfs, HistoricalFactorsLibrary hfl, List<HistoricalFactorsVM> factors)
        {
            // Results are appended to the caller's list. Nothing is added when the scale is
            // unknown.
            if (!this.HistoricalFactorsLibraryDictionary.ContainsKey(hfs)) { return; }

            foreach(var segment in this.Segments)
            {
                segment.GetHistoricalFactors(hfs, hfl, factors);
            }
        }

        /// <summary>
        /// Gets the historical factros with data in all segments.
        /// </summary>
        /// <returns>An enumerable of HistoricalFactor grouped by the segment name.</returns>
        public IEnumerable<(string SegmentName, string TableName, HistoricalFactor Factor)> GetHistiricalFactorsWithData()
        {
            var result = new List<(string SegmentName, string TableName, HistoricalFactor Factor)>();

            foreach (var segment in this.Segments)
            {
                foreach(var historical in segment.GetHistoricalFactorsWithData())
                {
                    result.Add((segment.Name, historical.Item1, historical.Item2));
                }
            }

            return result;
        }

        public bool HistoryFilter(HistoricalFactor arg)
        {
            var hfs = new HistoricalFactorScale { FirstPeriod = arg.FirstPeriod, LengthOfDevelopmentPeriod = arg.LengthOfDevelopmentPeriod };

            Dictionary<Tuple<DateTime, HistoricalFactorsType>, HistoricalFactorsLibrary> dic;
            // Factors whose scale, date and type have no library are filtered out, as are hidden
            // or invalid ones.
            if (this.HistoricalFactorsLibraryDictionary.TryGetValue(hfs, out dic))
            {
                Tuple<DateTime, HistoricalFactorsType> key = Tuple.Create<DateTime, HistoricalFactorsType>(arg.ValuationDate, arg.Type);
                HistoricalFactorsLibrary hfl;

                if (dic.TryGetValue(key, out hfl))
                {
                    // Display == true
                    return hfl.Display && hfl.IsValid;
                }
            }

            return false;
        }

        public void ExportFactors(string fileName)
        {
            if(string.IsNullOrWhiteSpace(fileName))
            {
                return;
            }

            // The exhibits list is not used in the export below.
            var exhibits = this.GetCatalogRoot().TraverseLeafs().Where(a => a.DataObjectType == DataObjectType.ExhibitRetro).ToList();

            // Every row shares this first column label, built from the as-of date.
            var exhibitSelected = $"Selections at {this.Settings.AsOfDate}";

            // StreamWriter overwrites an existing file. Text fields are written unquoted, so a
            // comma inside a segment or exhibit name shifts the columns.
            using (var outputFile = new StreamWriter(fileName))
            {
                // The header numbers the development periods from 1 to nDevlPeriods. For example,
                // 3 periods gives "1,2,3" after "First Period".
                outputFile.WriteLine("Library Name,Segment,Exhibit Name,Number Periods,Period Length,First Period,{0}", string.Join(",", Enumerable.Range(1, this.Settings.nDevlPeriods)));

                foreach(var segment in this.Segments)
                {
                    foreach((string Name, HistoricalFactor Factors) in segment.GetAllFactors())
                    {
                        outputFile.Write(exhibitSelected);
                        outputFile.Write(',');
                        outputFile.Write(segment.Name);
                        outputFile.Write(',');
                        outputFile.Write(Name);
                        outputFile.Write(',');

                        this.WriteFactors(outputFile, Factors);

                        outputFile.WriteLine();
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
