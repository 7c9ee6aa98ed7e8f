/*
 * Holds the display options used when printing and persists them in two ways: through the keyed
 * Serializer used by the printing item hierarchy, and as attributes of one XML element via ToXml
 * and FromXml. Three array-format flags (cumulative, incremental, both) have setters that switch
 * the others off, and cumulative is on by default. The summary report option and the two method
 * display options are newer. When stored data lacks them, both loading paths derive them from
 * DisplayDefaultAndManualSdf and DisplayBordersOnDefault. Copies are made through LoadFrom.
 */
using System;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    /// <summary>
    /// Counts as a directive rather than a page: IsDirective is overridden to true, while
    /// IsPrintable keeps the base false.
    /// </summary>
    public class PrintingPrintOptionsItem : PrintingDirectiveItem, IPrintToXml
    {
        private bool _tableBackgroundIsBlackAndWhite;
        private bool _displayHiddenColumns;
        private bool _displayHeatMaps;
        private bool _displayBordersOnDefault;
        private bool _presentArrayInCalendarFormat;
        /// <summary>
        /// Backing fields for the three array-format flags; turning one on through its property
        /// clears the other two.
        /// </summary>
        private bool _presentArrayInCumulativeFormat;
        private bool _presentArrayInIncrementalFormat;
        private bool _presentArrayInIncrementalAndCumulativeFormats;
        private bool _displayDefaultAndManualSdf;

        /// <summary>
        /// Cumulative format starts on and the other two formats off. DisplayDefaultAndManualSdf
        /// and DisplayMethodExtendedSelection start on, and the border options start off,
        /// DisplayMethodDefaultsBorders by the auto-property default.
        /// </summary>
        public PrintingPrintOptionsItem()
        {
            _tableBackgroundIsBlackAndWhite = true;
            _displayHiddenColumns = false;
            _displayHeatMaps = false;
            _displayBordersOnDefault = false;
            _presentArrayInCalendarFormat = false;

            _presentArrayInCumulativeFormat = true;
            _presentArrayInIncrementalFormat = false;
            _presentArrayInIncrementalAndCumulativeFormats = false;

            _displayDefaultAndManualSdf = true;
            DisplayMethodExtendedSelection = true;
            SummaryReportOption = SummaryReportPrintOptions.WeightsInline;
        }

        /// <summary>
        /// Copy constructor: every value, including the three newer options, is taken from item
        /// through LoadFrom.
        /// </summary>
        public PrintingPrintOptionsItem(PrintingPrintOptionsItem item)
        {
            LoadFrom(item);
        }

        /// <summary>
        /// Overwrites every option from other. The format flags are copied straight into the
        /// fields, so the clearing setters do not run and other's exact combination is kept.
        /// </summary>
        public void LoadFrom(PrintingPrintOptionsItem other)
        {
            _tableBackgroundIsBlackAndWhite = other.TableBackgroundIsBlackAndWhite;
            _displayHiddenColumns = other.DisplayHiddenColumns;
            _displayHeatMaps = other.DisplayHeatMaps;
            _displayBordersOnDefault = other._displayBordersOnDefault;
            _presentArrayInCalendarFormat = other.PresentArrayInCalendarFormat;

            _presentArrayInCumulativeFormat = other.PresentArrayInCumulativeFormat;
            _presentArrayInIncrementalFormat = other.PresentArrayInIncrementalFormat;
            _presentArrayInIncrementalAndCumulativeFormats = other.PresentArrayInIncrementalAndCumulativeFormats;

            _displayDefaultAndManualSdf = other.DisplayDefaultAndManualSdf;
            DisplayMethodExtendedSelection = other.DisplayMethodExtendedSelection;
            // Copied even though the default constructor never sets it, so a copy keeps whatever
            // the source holds.
            DisplayMethodDefaultsBorders = other.DisplayMethodDefaultsBorders;

            SummaryReportOption = other.SummaryReportOption;
        }

        public override string Display => "Display Options";

        public bool TableBackgroundIsBlackAndWhite
        {
            get
            {
                return true;
            }

            set
            {
                _tableBackgroundIsBlackAndWhite = value;
            }
        }

        public bool DisplayHiddenColumns
        {
            get
            {
                return _displayHiddenColumns;
            }

            set
            {
                _displayHiddenColumns = value;
            }
        }

        public bool DisplayHeatMaps
        {
            get
            {
                return _displayHeatMaps;
            }

            set
            {
                _displayHeatMaps = value;
            }
        }

        public bool DisplayBordersOnDefault
        {
            get
            {
                return _displayBordersOnDefault;
            }

            set
            {
                _displayBordersOnDefault = value;
            }
        }

        public bool PresentArrayInCalendarFormat
        {
            get
            {
                return _presentArrayInCalendarFormat;
            }

            set
            {
                _presentArrayInCalendarFormat = value;
            }
        }

        public bool PresentArrayInCumulativeFormat
        {
            get
            {
                return _presentArrayInCumulativeFormat;
            }

            // Turning cumulative on clears the other two through their setters. Turning it off
            // changes nothing else, so all three flags can end up false.
            set
            {
                _presentArrayInCumulativeFormat = value;
                if (_presentArrayInCumulativeFormat)
                {
                    PresentArrayInIncrementalFormat = false;
                    PresentArrayInIncrementalAndCumulativeFormats = false;
                }
            }
        }

        public bool PresentArrayInIncrementalFormat
        {
            get
            {
                return _presentArrayInIncrementalFormat;
            }

            // Turning incremental on clears the other two fields directly, without running their
            // setters. Example: on a default item, setting this true leaves cumulative false and
            // incremental-and-cumulative false.
            set
            {
                _presentArrayInIncrementalFormat = value;
                if (_presentArrayInIncrementalFormat)
                {
                    _presentArrayInCumulativeFormat = false;
                    _presentArrayInIncrementalAndCumulativeFormats = false;
                }
            }
        }

        public bool PresentArrayInIncrementalAndCumulativeFormats
        {
            get
            {
                return _presentArrayInIncrementalAndCumulativeFormats;
            }

            // Turning the combined format on clears cumulative and incremental directly; turning
            // it off leaves them as they are.
            set
            {
                _presentArrayInIncrementalAndCumulativeFormats = value;
                if (_presentArrayInIncrementalAndCumulativeFormats)
                {
                    _presentArrayInCumulativeFormat = false;
                    _presentArrayInIncrementalFormat = false;
                }
            }
        }

        public bool DisplayDefaultAndManualSdf
        {
            get
            {
                return _displayDefaultAndManualSdf;
            }

            set
            {
                _displayDefaultAndManualSdf = value;
            }
        }

        /// <summary>
        /// Newer options; InitializeMethodOptions and FromXml fill them when older stored data
        /// lacks them.
        /// </summary>
        public SummaryReportPrintOptions SummaryReportOption { get; set; }
        public bool DisplayMethodExtendedSelection { get; set; }
        public bool DisplayMethodDefaultsBorders { get; set; }

        public override bool IsDirective()
        {
            return true;
        }

        /// <summary>
        /// The key strings identify each value in the stored data, so changing one breaks the match
        /// with data written under the old key.
        /// </summary>
        public override void Serialize(Serializer s, bool isLoading)
        {
            s.Serialize(() => TableBackgroundIsBlackAndWhite, "PrintingPrintOptionsItem_TableBackgroundIsBlackAndWhite");
            s.Serialize(() => DisplayHiddenColumns, "PrintingPrintOptionsItem_DisplayHiddenColumns");
            s.Serialize(() => DisplayHeatMaps, "PrintingPrintOptionsItem_DisplayHeatMaps");
            s.Serialize(() => DisplayBordersOnDefault, "PrintingPrintOptionsItem_DisplayBordersOnDefault");
            s.Serialize(() => PresentArrayInCalendarFormat, "PrintingPrintOptionsItem_PresentArrayInCalendarFormat");

            s.Serialize(() => PresentArrayInCumulativeFormat, "PrintingPrintOptionsItem_PresentArrayInCumulativeFormat");
            s.Serialize(() => PresentArrayInIncrementalFormat, "PrintingPrintOptionsItem_PresentArrayInIncrementalFormat");
            s.Serialize(() => PresentArrayInIncrementalAndCumulativeFormats, "PrintingPrintOptionsItem_PresentArrayInIncrementalAndCumulativeFormats");

            s.Serialize(() => DisplayDefaultAndManualSdf, "PrintingPrintOptionsItem_DisplayDefaultAndManualSdf");

            // On load, defaults for the newer options are set here. This comes after
            // DisplayDefaultAndManualSdf and DisplayBordersOnDefault have been read and before the
            // newer keys are, so the newer options start from the loaded flags rather than from
            // constructor values.
            if (isLoading == true)
            {
                InitializeMethodOptions();
            }

            s.Serialize(() => SummaryReportOption, "SummaryReportOption");
            s.Serialize(() => DisplayMethodExtendedSelection, "MethodExtendedSelection");
            s.Serialize(() => DisplayMethodDefaultsBorders, "MethodDefaultsBorders");
        }

        /// <summary>
        /// Extended selection follows DisplayDefaultAndManualSdf and default borders follow
        /// DisplayBordersOnDefault, while the summary option resets to WeightsInline.
        /// </summary>
        private void InitializeMethodOptions()
        {
            //sets the new options to their default values.
            SummaryReportOption = SummaryReportPrintOptions.WeightsInline;
            DisplayMethodExtendedSelection = DisplayDefaultAndManualSdf;
            DisplayMethodDefaultsBorders = DisplayBordersOnDefault;
        }

        /// <summary>
        /// Writes one PrintingPrintOptionsItem element with one attribute per option, which FromXml
        /// reads back. The nine older flags come from the fields through bool.ToString, giving True
        /// or False. The two newer bools go through XAttribute's own conversion, which writes
        /// lowercase true or false. bool.Parse in GetAttribute accepts both forms.
        /// </summary>
        public XElement ToXml()
        {
            XElement xe = new XElement("PrintingPrintOptionsItem");

            var value = _tableBackgroundIsBlackAndWhite.ToString();
            xe.Add(new XAttribute("TableBackgroundIsBlackAndWhite", value));

            value = _displayHiddenColumns.ToString();
            xe.Add(new XAttribute("DisplayHiddenColumns", value));

            value = _displayHeatMaps.ToString();
            xe.Add(new XAttribute("DisplayHeatMaps", value));

            value = _displayBordersOnDefault.ToString();
            xe.Add(new XAttribute("DisplayBordersOnDefault", value));

            value = _presentArrayInCalendarFormat.ToString();
            xe.Add(new XAttribute("PresentArrayInCalendarFormat", value));

            value = _presentArrayInCumulativeFormat.ToString();
            xe.Add(new XAttribute("PresentArrayInCumulativeFormat", value));

            value = _presentArrayInIncrementalFormat.ToString();
            xe.Add(new XAttribute("PresentArrayInIncrementalFormat", value));

            value = _presentArrayInIncrementalAndCumulativeFormats.ToString();
            xe.Add(new XAttribute("PresentArrayInIncrementalAndCumulativeFormats", value));

            value = _displayDefaultAndManualSdf.ToString();
            xe.Add(new XAttribute("DisplayDefaultAndManualSdf", value));

            //new options
            xe.Add(new XAttribute("SummaryReportOption", SummaryReportOption.ToString()));
            xe.Add(new XAttribute("MethodExtendedSelection", DisplayMethodExtendedSelection));
            xe.Add(new XAttribute("MethodDefaultsBorders", DisplayMethodDefaultsBorders));

            return xe;
        }

        /// <summary>
        /// Starts from the default constructor, but the object initializer replaces each plain
        /// flag: a missing attribute yields the default passed here, not the constructor's.
        /// DisplayDefaultAndManualSdf falls back to true and the other plain flags to false.
        /// </summary>
        public static PrintingPrintOptionsItem FromXml(XElement xe)
        {
            PrintingPrintOptionsItem item = new PrintingPrintOptionsItem
            {
                TableBackgroundIsBlackAndWhite = GetAttribute(xe, "TableBackgroundIsBlackAndWhite", false),
                DisplayHiddenColumns = GetAttribute(xe, "DisplayHiddenColumns", false),
                DisplayHeatMaps = GetAttribute(xe, "DisplayHeatMaps", false),
                DisplayBordersOnDefault = GetAttribute(xe, "DisplayBordersOnDefault", false),
                PresentArrayInCalendarFormat = GetAttribute(xe, "PresentArrayInCalendarFormat", false),
                DisplayDefaultAndManualSdf = GetAttribute(xe, "DisplayDefaultAndManualSdf", true),
            };

            // The PresentArrayInCumulativeFormat attribute is never read. Cumulative keeps the
            // constructor's setting unless incremental or incremental-and-cumulative is stored as
            // true, and those setters then clear it. If both are stored true, incremental wins
            // because it is tested first. Example: PresentArrayInIncrementalFormat="True" gives
            // incremental on and cumulative off.
            if (GetAttribute(xe, "PresentArrayInIncrementalFormat", false))
            {
                item.PresentArrayInIncrementalFormat = true;
            }
            else if (GetAttribute(xe, "PresentArrayInIncrementalAndCumulativeFormats", false))
            {
                item.PresentArrayInIncrementalAndCumulativeFormats = true;
            }

            //defaults will trigger if options wasn't serialized.
            item.SummaryReportOption = GetSummaryReportOption(xe, "SummaryReportOption", SummaryReportPrintOptions.WeightsInline);
            // Missing attributes fall back to the values just loaded. An older element with
            // DisplayBordersOnDefault="True" and no MethodDefaultsBorders therefore yields
            // DisplayMethodDefaultsBorders true, matching InitializeMethodOptions on the
            // Serializer path.
            item.DisplayMethodExtendedSelection = GetAttribute(xe, "MethodExtendedSelection", item.DisplayDefaultAndManualSdf);
            item.DisplayMethodDefaultsBorders = GetAttribute(xe, "MethodDefaultsBorders", item.DisplayBordersOnDefault);

            return item;
        }

        /// <summary>
        /// Returns defValue only when the attribute is absent. A value that is present must parse
        /// as a case-insensitive true or false, or bool.Parse throws FormatException.
        /// </summary>
        private static bool GetAttribute(XElement xe, string name, bool defValue)
        {
            XAttribute attribute = xe.Attribute(name);
            if (attribute == null)
            {
                return defValue;
            }

            return bool.Parse(attribute.Value);
        }

        /// <summary>
        /// Falls back to defValue when the attribute is absent or Enum.TryParse rejects it, so
        /// unlike GetAttribute it never throws on bad text. This TryParse overload is
        /// case-sensitive. It also accepts a numeric string, which yields that number even if no
        /// member has it.
        /// </summary>
        private static SummaryReportPrintOptions GetSummaryReportOption(XElement xe, string name, SummaryReportPrintOptions defValue)
        {
            XAttribute attribute = xe.Attribute(name);
            if (attribute == null)
            {
                return defValue;
            }

            SummaryReportPrintOptions value;
            if(Enum.TryParse(attribute.Value, out value) == false)
            {
                return defValue;
            }

            return value;
        }
    }
}
