/*
 * Holds a page-scaling directive for a print layout: a scaling mode plus the object count and
 * percentage that two of the modes use. The mode and both numbers are kept side by side whichever
 * mode is active, so switching modes keeps the other values. Display turns the current mode into a
 * one-line description. Serialize and ToXml/FromXml persist all three values, and the static
 * helper rewrites a FitToPage setting into the one-object-per-page setting.
 */
using System;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public class PrintingPageScalingItem : PrintingDirectiveItem, IPrintToXml, ISpecialSerializer
    {
        private PageScaling _pageScaling;
        private int _numberOfObjectsPerPage;
        private int _manuallyScalePercent;

        public PrintingPageScalingItem()
        {
            // The default is one object per page, with the percent preset for a later switch to
            // manual scaling.
            _pageScaling = PageScaling.NumberOfObjectsPerPage;
            _numberOfObjectsPerPage = 1;
            _manuallyScalePercent = 100; // default is 100% manual scaling
        }

        /// <summary>
        /// No range checks are done; the count and percent are stored exactly as given, including
        /// zero or negative values.
        /// </summary>
        public PrintingPageScalingItem(PageScaling pageScaling, int numberOfObjectsPerPage, int manuallyScalePercent)
        {
            _pageScaling = pageScaling;
            _numberOfObjectsPerPage = numberOfObjectsPerPage;
            _manuallyScalePercent = manuallyScalePercent;
        }

        public override string Display
        {
            get
            {
                var display = "Page Scaling: ";
                // Each mode maps to fixed text, and only the count and percent modes embed a
                // number. For example, NumberOfObjectsPerPage with 4 gives "Page Scaling: 4
                // objects per page". A value matching no mode returns just the prefix.
                if (_pageScaling == PageScaling.FitToPage) return display + "fit 1 object to the page";
                if (_pageScaling == PageScaling.NumberOfObjectsPerPage)
                    return (display + _numberOfObjectsPerPage + " objects per page");
                if (_pageScaling == PageScaling.ManuallyScalePercent)
                    return (display + "manually scale " + _manuallyScalePercent + "%");
                if (_pageScaling == PageScaling.FitColumnsToPage) return (display + "fit columns to page");
                if (_pageScaling == PageScaling.FitRowsToPage) return (display + "fit rows to page");
                return display;
            }
        }

        public PageScaling Scaling
        {
            get { return _pageScaling; }
            set { _pageScaling = value; }
        }

        public int NumberOfObjectsPerPage
        {
            get { return _numberOfObjectsPerPage; }
            set { _numberOfObjectsPerPage = value; }
        }

        public int ManuallyScalePercent
        {
            get { return _manuallyScalePercent; }
            set { _manuallyScalePercent = value; }
        }

        /// <summary>
        /// Only FitToPage is converted, to one object per page; ManuallyScalePercent keeps its mode
        /// and its percent; the column and row modes are left unchanged; any other
        /// value is not touched.
        /// </summary>
        public static void ChangePageScalingToNumberOfObjectsPerPage(
            ref PageScaling pageScaling,
            ref int numberOfObjectsPerPage,
            ref int manuallyScalePercent)
        {
            // The ref parameters let callers convert values held outside an instance. For example,
            // FitToPage with a count of 3 becomes NumberOfObjectsPerPage with 1, and no branch
            // ever writes manuallyScalePercent.
            if (pageScaling == PageScaling.FitToPage)
            {
                pageScaling = PageScaling.NumberOfObjectsPerPage;
                numberOfObjectsPerPage = 1;
            }
            else if (pageScaling == PageScaling.ManuallyScalePercent)
            {
                pageScaling = PageScaling.ManuallyScalePercent;
            }
            else if (pageScaling == PageScaling.FitColumnsToPage)
            {
                pageScaling = PageScaling.FitColumnsToPage;
            }
            else if (pageScaling == PageScaling.FitRowsToPage)
            {
                pageScaling = PageScaling.FitRowsToPage;
            }
        }

        public override bool IsDirective()
        {
            return (true);
        }

        public bool IsFitToPage() => Scaling == PageScaling.FitToPage;

        public bool IsNumberOfObjectsPerPage() => Scaling == PageScaling.NumberOfObjectsPerPage;

        public bool IsManuallyScalePercent() => Scaling == PageScaling.ManuallyScalePercent;

        public bool IsFitColumnsPerPage() => Scaling == PageScaling.FitColumnsToPage;

        public bool IsFitRowsPerPage() => Scaling == PageScaling.FitRowsToPage;

        /// <summary>
        /// Each value is stored under its own key, and these keys must stay unchanged for
        /// previously saved layouts to load.
        /// </summary>
        public override void Serialize(Serializer s, bool isLoading)
        {
            s.Serialize(() => _pageScaling, "PrintingPageScalingItem_PageScaling");
            s.Serialize(() => _numberOfObjectsPerPage, "PrintingPageScalingItem_NumberOfObjectsPerPage");
            s.Serialize(() => _manuallyScalePercent, "PrintingPageScalingItem_ManuallyScalePercent");
        }

        public XElement ToXml()
        {
            var psi = new XElement("PageScalingItem");
            // The mode is written as its integer value, so renumbering PageScaling changes the
            // meaning of XML saved earlier.
            var pageScaling = (int)Scaling;
            psi.Add(new XAttribute("PageScaling", pageScaling));
            psi.Add(new XAttribute("NumberOfObjectsPerPage", NumberOfObjectsPerPage));
            psi.Add(new XAttribute("ManuallyScalePercent", ManuallyScalePercent));

            return psi;
        }

        public static PrintingPageScalingItem FromXml(XElement xe)
        {
            // PageScaling and NumberOfObjectsPerPage are required. A missing attribute makes
            // Attribute return null, so reading .Value throws, and non-numeric text makes
            // int.Parse throw.
            var ps = int.Parse(xe.Attribute("PageScaling").Value);
            var num = int.Parse(xe.Attribute("NumberOfObjectsPerPage").Value);
            // ManuallyScalePercent is optional and falls back to 100, matching the parameterless
            // constructor.
            var percent = 100;
            if (xe.Attribute("ManuallyScalePercent") != null)
                percent = int.Parse(xe.Attribute("ManuallyScalePercent").Value);

            // The integer is cast without checking that it names a defined PageScaling value; an
            // unknown value makes Display show only the prefix.
            return new PrintingPageScalingItem((PageScaling)ps, num, percent);
        }
    }
}
