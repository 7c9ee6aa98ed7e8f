using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.ReservePro.ObjectModel;
using Newtonsoft.Json;
using Belnevan.Client.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
	/// <summary>
	/// Reads project data straight from the saved XML and engine streams, so nothing needs to be
	/// built in memory to answer questions about the project.
	/// </summary>
	internal class UnloadedProject : IProjectDataReader
	{
		private XDocument projectDoc;
		private IDictionary<string, IStreamProvider<MemoryStream>> xprojects;
		private System.Lazy<ProjectShape> _shape;
		private System.Lazy<Dictionary<int, string>> _globalFootnotes;

		public UnloadedProject(IAriusProject project)
		{
			// Streams are loaded once here; the project XML is parsed now, while shape and
			// footnotes are parsed only on first access.
			IList<IStreamProvider<MemoryStream>> allStreamProviders = project.LoadStreams();
			IStreamProvider<MemoryStream> projectStreamProvider = AriusProjectHelper.GetProjectStream(allStreamProviders);
			projectDoc = XDocument.Load(projectStreamProvider.GetStream());

            _shape = new Lazy<ProjectShape>(ReadProjectShape);
            _globalFootnotes = new Lazy<Dictionary<int, string>>(ReadProjectFootnotes);

			// Engine streams are keyed by stream name, which GetXProject looks up by segment UID;
			// two streams with the same name make ToDictionary throw.
			xprojects = AriusProjectHelper.GetXEngineStreams(allStreamProviders).ToDictionary(p => p.GetName());
		}

		public System.IO.Stream GetXmlStream()
		{
			throw new NotImplementedException();
		}

		public IProjectShape Shape
		{
			get { return _shape.Value; }
		}

		public IEnumerable<ISegmentDefinition> Segments
		{
			get { return ReadProjectSegments(); }
		}

		/// <summary>
		/// Gets the project's global footnotes.
		/// </summary>
		public IDictionary<int, string> GlobalFootnotes
		{
			get { return _globalFootnotes.Value; }
		}

		private ProjectShape ReadProjectShape()
		{
			// Returns null when any required setting is absent, so a partially written file gives
			// no shape rather than a half-filled one.
			XElement e = projectDoc.Root.Elements(ElementName.DataObject).FirstOrDefault((x) => GetAttribute(x, AttributeName.eDataObjectType) == "Project_Settings");
			if (e == null)
				return null;

			var spProps = GetSimpleProperties(e);
			string value;

			if (!spProps.TryGetValue("nExpoPeriods", out value))
				return null;

			int nExp = int.Parse(value);

			if (!spProps.TryGetValue("nDevlPeriods", out value))
				return null;

			int nDev = int.Parse(value);

			if (!spProps.TryGetValue("LenExpoPeriods", out value))
				return null;

			string strLenExp = value;
			// Exposure length is stored as an enum name (matched ignoring case), while development
			// length is stored as a plain number.
			int iLenExp = (int)Enum.Parse(typeof(DevelopmentPeriodHelper.DevelopmentPeriodLengthValues), strLenExp, true);

			if (!spProps.TryGetValue("LenDevlPeriods", out value))
				return null;

			int iLenDev = int.Parse(value);

			if (!spProps.TryGetValue("FirstDevelopmentMonth", out value))
				return null;

			int nFirstDevMonth = int.Parse(value);

			if (!spProps.TryGetValue("FirstExposurePeriodYear", out value))
				return null;

			int iFirstExpYear = int.Parse(value);

			if (!spProps.TryGetValue("FirstExposurePeriodEndMonth", out value))
				return null;

			int iFpeEndingMonth = int.Parse(value);

			if (!spProps.TryGetValue("LenLastDevPeriod", out value))
				return null;

			int iLengthOfLastCalPeriod = int.Parse(value);

			if (!spProps.TryGetValue("ExpoType", out value))
				return null;

			string strExpositionType = value;


			return new ProjectShape
			{
				NumberOfExposurePeriods = nExp,
				NumberOfDevelopmentPeriods = nDev,
				ExposurePeriodLength = iLenExp,
				DevelopmentPeriodLength = iLenDev,
				FirstDevelopmentPeriod = nFirstDevMonth,
				FirstExposurePeriodYear = iFirstExpYear,
				EndingMonthOfFirstExposurePeriod = iFpeEndingMonth,
				LengthOfLastCalendarPeriod = iLengthOfLastCalPeriod,
				ExposureType = strExpositionType
			};
		}

		private bool OfType(XElement e, string typeName)
		{
			var attr = e.Attribute(AttributeName.eDataObjectType);
			return (attr != null && attr.Value == typeName);
		}

		/// <summary>
		/// Return the simple properties from the given element.
		/// The dictionary key is the SimpleProperty Name attribute, the value is the text of the SimpleProperty element.
		/// </summary>
		private IDictionary<string, string> GetSimpleProperties(XElement e)
		{
			var dict = new Dictionary<string, string>();
			foreach (var e1 in e.Elements("SimpleProperty"))
			{
				var name = e1.Attribute("Name");
				// A property with no Name attribute is stored under the empty key, and a repeated
				// name keeps the last value.
				dict[(name == null ? "" : name.Value)] = e1.Value;
			}
			return dict;
		}

		/// <summary>
		/// Return the json properties from the given element.
		/// The dictionary key is the JsonProperty Name attribute, the value is the text of the JsonProperty element.
		/// </summary>
		private IDictionary<string, string> GetJsonProperties(XElement e)
		{
			var dict = new Dictionary<string, string>();
			foreach (var e1 in e.Elements("JsonProperty"))
			{
				var name = e1.Attribute("Name");
				dict[(name == null ? "" : name.Value)] = e1.Value;
			}
			return dict;
		}

		/// <summary>
		/// Return the number appended to the base name, or nothing if the base name doesn't match.
		/// </summary>
		/// <example>
		/// GetIndex("ProjectViewModel_GlobalFootnotesDictionary_Key3", "ProjectViewModel_GlobalFootnotesDictionary_Key") is 3
		/// GetIndex("somekey5", "ProjectViewModel_GlobalFootnotesDictionary_Key") is nothing
		/// </example>
		private int? GetIndex(string keyName, string baseName)
		{
			int i;
			// StartsWith is culture-sensitive and ordinal-free; the suffix must parse as a whole
			// int, so "Key3a" gives nothing.
			if (keyName.StartsWith(baseName) && int.TryParse(keyName.Substring(baseName.Length), out i))
				return i;
			return null;
		}

		/// <summary>
		/// Determines whether the given keyValue should be saved into the store, and does so if need be.
		/// Returns true iff the keyValue pair matched the base name and was added to the store.
		/// </summary>
		private bool TryLoadIndexedValue(IDictionary<int, string> store, KeyValuePair<string, string> sp, string baseName)
		{
			int? i = GetIndex(sp.Key, baseName);
			if (i != null) store[i.Value] = sp.Value;
			return (i != null);
		}

        /// <summary>
        /// Extracts project footnotes, indexed by simple property Name attribute.
        /// </summary>
        public Dictionary<int, string> ReadProjectFootnotes()
		{
			var footnotes = new Dictionary<int, string>() ;
			var e = projectDoc.Root.Elements("DataObject").FirstOrDefault((x) => OfType(x, "Project_ViewModel"));
			if (e == null)  // unit test or data damage
				return footnotes;

			var fnDictKeyIdx = new Dictionary<int, string>();
			var fnDictValues = new Dictionary<int, string>();
			foreach (var item in GetSimpleProperties(e))
			{
				// A name matching the key prefix is never also tried as a footnote value, since
				// the two prefixes are distinct.
				if (!TryLoadIndexedValue(fnDictKeyIdx, item, "ProjectViewModel_GlobalFootnotesDictionary_Key"))
					TryLoadIndexedValue(fnDictValues, item, "ProjectViewModel_ApplyFootnoteToAllSegmentsDictionary_Footnote");
			}

			// cheap way to accomplish the legacy task of getting footnote numbers (original keys),
			// and values without an array when not using one.

			foreach (var item in fnDictKeyIdx)
			{
				int footnteNumber;
				string footnoteValue;
				// Key entries hold the footnote number as text and share their index with the
				// value entries; e.g. Key2="7" and Footnote2="See note" give footnotes[7]="See
				// note". Unparsable numbers, missing values and blank values are dropped.
				if (int.TryParse(item.Value, out footnteNumber) && fnDictValues.TryGetValue(item.Key, out footnoteValue) && !String.IsNullOrWhiteSpace(footnoteValue))
				{
					footnotes[footnteNumber] = footnoteValue;
				}
			}
			return footnotes;
		}

		private static string GetAttribute(XElement e, string attrName)
		{
			if (e == null)
				return string.Empty;

			var attr = e.Attribute(attrName);
			if (attr == null)
				return string.Empty;

			return attr.Value;
		}

		/// <summary>
		/// Get data for the items defined in the project segment.
		/// </summary>
		public IEnumerable<ISegmentDefinition> ReadProjectSegments()
		{
            var segments = projectDoc.Root.Elements(ElementName.Segment);

			foreach (var segxml in segments)
			{
				// Name, Description and UID are read without null checks, so a segment missing any
				// of them throws during enumeration.
				string name = segxml.Attribute("Name").Value;
				if (!String.IsNullOrWhiteSpace(name))
				{
					string description = segxml.Attribute("Description").Value;

					string uid = segxml.Attribute(AttributeName.UID).Value;
					if (!String.IsNullOrWhiteSpace(uid))
					{
						// A segment is yielded only when extrapolation count, age increment and
						// default-selection flag all exist and a single ReservePro_Project object
						// is found; otherwise it is silently skipped.
						var splist = GetSimpleProperties(segxml);	// get segment's simple property values

						string ppNumExtrap;
						if (splist.TryGetValue("PaymentPatternNumExtrapolation", out ppNumExtrap))
						{
							int numPatternPeriods = int.Parse(ppNumExtrap);

							string ppAgeIncrement;
							if (splist.TryGetValue("PaymentPatternAgeIncrement", out ppAgeIncrement))
							{
								AgeIncrementEnum ageIncrement = (AgeIncrementEnum)Enum.Parse(typeof(AgeIncrementEnum), ppAgeIncrement);

								string defaultModelSelections;
								if (splist.TryGetValue("UseDefaultModelSelections", out defaultModelSelections))
								{
									bool useDefaultModelSelections = bool.Parse(defaultModelSelections);

									// now get reservepro project data from segment
                                    var rpEl = segxml.Elements(ElementName.DataObject).Where(e => (GetAttribute(e, AttributeName.eDataObjectType) == "ReservePro_Project")).SingleOrDefault();

									if (rpEl != null)
									{
										string layer = "Net";

										// The output variable is reused here only to receive the
										// layer text; line breaks are turned into spaces before
										// trimming.
										if (GetSimpleProperties(rpEl).TryGetValue("Layer", out defaultModelSelections))    // overwrite default based on project setting
											layer = defaultModelSelections.Replace('\n', ' ').Trim();

										string hexString;
										var jsonSimpleProperties = GetJsonProperties(segxml);

										Dictionary<int, ExhibitViewState> exhibitViewState = new Dictionary<int, ExhibitViewState>();
										if (jsonSimpleProperties.TryGetValue("ExhibitViewState", out hexString))
										{
											// Both JSON properties fall back to empty dictionaries
											// when absent.
											exhibitViewState = JsonConvert.DeserializeObject<Dictionary<int, ExhibitViewState>>(hexString);
										}


										Dictionary<int, FormulaDrivenSourceSetting> FD_InputSourceDictionary = new Dictionary<int, FormulaDrivenSourceSetting>();
											if (jsonSimpleProperties.TryGetValue("FormulaDrivenAssociations2", out hexString))
											{
												FD_InputSourceDictionary = JsonConvert.DeserializeObject<Dictionary<int, FormulaDrivenSourceSetting>>(hexString);
											}


										var newSeg = new SegmentDefinition()
										{
											Name = name,
											Description = description,
											Uid = uid,

											NumberOfPeriodsForPaymentPatternExtrapolation = numPatternPeriods,
											AgeIncrement = ageIncrement,
											UseDefaultModelSelections = useDefaultModelSelections,
											Layer = layer,

											ExhibitViewState = exhibitViewState,
											FD_InputSourceDictionary = FD_InputSourceDictionary,
										};

										yield return newSeg;
									}
								}
							}
						}
					}
				}
			}
		}

		public Project GetXProject(ISegmentDefinition seg)
		{
			IStreamProvider<MemoryStream> streamProvider;
			if (xprojects.TryGetValue(seg.Uid, out streamProvider))
			{
				Project xproject = Project.LoadFileFromBinary(seg.Uid, streamProvider.GetStream().ToArray());
				Layer layer;
				// An unrecognised layer name, matched ignoring case, falls back to Net.
				if (!Enum.TryParse<Layer>(seg.Layer, true, out layer))
					layer = Layer.Net;
				xproject.SelectLayer(layer);
				return xproject;
			}

			// old-fashioned ppt should be null here; for unit test, return null
			return null;
		}

		/// <summary>
		/// Get data for the items defined in the exhibit.
		/// </summary>
		public IEnumerable<IExhibitData> ReadProjectSegmentExhibits(string uid)
		{
			var segment = projectDoc.Root.Elements(ElementName.Segment).FirstOrDefault((x) => GetAttribute(x, AttributeName.UID) == uid);
			if (segment == null)
				yield break;    // test failure or data damage

			foreach (var e in segment.Elements())
			{
				if (e.Name.LocalName.Equals(ElementName.DataObject))
				{
					// An exhibit object without the type attribute throws here.
					string type = e.Attribute(AttributeName.eDataObjectType).Value;
					if (!String.IsNullOrWhiteSpace(type) && type.Equals("ReservePro_Exhibit"))
					{
						var rpidSqAttr = e.Elements("SimpleProperty").SingleOrDefault((x) => GetAttribute(x, "Name") == "RPID");
						// This ends the whole loop, so exhibits after one lacking an RPID are
						// never returned.
						if (rpidSqAttr == null)
							break;
						var rpid = Int32.Parse(rpidSqAttr.Value);

						var historyElem = e.Elements("XMLProperty").SingleOrDefault((x) => GetAttribute(x, "Name") == "HistoricalFactors");
						// Exhibits without historical factors are skipped rather than returned
						// empty.
						if (historyElem != null)
						{
							yield return new ExhibitData
							{
								Rpid = rpid,
								HistoricalFactors = historyElem 
							};
						}
					}
				}
			}
		}

		public void ReadSegmentData(ISegmentDefinition segDef, Segment segment, IProjectViewModel pvm)
		{
			// First throws when no segment has the given UID, unlike the other lookups which
			// return null or nothing.
			var segEl = projectDoc.Root.Elements(ElementName.Segment).First((x) => GetAttribute(x, AttributeName.UID) == segDef.Uid);
			var objMgr = ObjectManager.Instance;
			var fileLoader = objMgr.CreateFileLoader(false);
			fileLoader.ReadSegment(segEl, segment, pvm, true);
		}

		/// <summary>
		/// Gets the cell notes stored with the given segment, or null if there are none.
		/// </summary>
		public string GetCellNotes(ISegmentDefinition segDef)
		{
			var segEl = projectDoc.Root.Elements(ElementName.Segment).FirstOrDefault((x) => GetAttribute(x, AttributeName.UID) == segDef.Uid);
			string cellNotes;
			if (segEl != null && GetSimpleProperties(segEl).TryGetValue("CellNotes", out cellNotes))
				return cellNotes;
			return null;
		}
	}



}
