/*
 * Keeps the print settings for the titles around a report page. Each left, center and right slot
 * of the page header, table title, table footnote and page footer has a font and a color, and the
 * center also has a table data slot. Three nested items hold the slot texts. The default
 * constructor seeds Arial fonts, black colors and placeholder labels, and the copy constructor
 * clones an existing set. SetFontsAndColors pulls edited values from the page setup view model.
 * Serialize reads or writes every value as text under fixed keys, while ToXml and FromXml do the
 * same through attributes of one XML element whose first three child elements are the nested
 * items.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    using Solrotec.LossReserving.UI.ViewModel.Printing;

    using System.Xml.Linq;

    /// <summary>
    /// A directive entry among the printing items: IsDirective returns true, Display shows "Page
    /// Titles", and ToXml and FromXml write it to XML and read it back. It holds thirteen fonts and
    /// thirteen colors. There are four slots each on the left and right and five in the center,
    /// because table data has only a center slot.
    /// </summary>
    public class PrintingPageTitlesItem : PrintingDirectiveItem, IPrintToXml
    {
        /// <summary>
        /// Nested item with the texts of the header slots. The default constructor sets its center
        /// and right labels. Serialize, ToXml and FromXml handle it only after every font and
        /// color.
        /// </summary>
        private PrintingPageHeaderItem _pageHeader;
        /// <summary>
        /// Nested item with the table title texts and, going by the default constructor, the center
        /// footnote label as well. It is the second child element in the XML form.
        /// </summary>
        private PrintingTableTitleItem _tableTitle;
        /// <summary>
        /// Nested item with the footer texts. It is the third child element in the XML form, so
        /// FromXml reads it from position two.
        /// </summary>
        private PrintingPageFooterItem _pageFooter;

        // Page Header
        private Font _leftPageHeaderFont;
        
        /// <summary>
        /// Font is a reference type. The copy constructor and SetFontsAndColors assign these fields
        /// by reference, so one Font instance can be held by several items at once.
        /// </summary>
        private Font _leftTableTitleFont;

        /// <summary>
        /// Starts at Arial 9 point. SetLeftTableFootnote can swap it for a 9 point font of another
        /// family.
        /// </summary>
        private Font _leftTableFootnoteFont;

        /// <summary>
        /// Footer fonts on all three sides start one point smaller than the title fonts, at 8
        /// point.
        /// </summary>
        private Font _leftPageFooterFont;



        /// <summary>
        /// Header fonts on all three sides start at 10 point, the largest of the defaults.
        /// </summary>
        private Font _centerPageHeaderFont;

        private Font _centerTableTitleFont;

        /// <summary>
        /// The only font for table data. It is optional in FromXml, so XML that lacks it leaves the
        /// Arial 9 point default in place.
        /// </summary>
        private Font _centerTableDataFont;

        /// <summary>
        /// Starts at Arial 9 point. SetCenterTableFootnote can replace it with a 9 point font of
        /// another family.
        /// </summary>
        private Font _centerTableFootnoteFont;

        private Font _centerPageFooterFont;




        /// <summary>
        /// The right slot mirrors the left one: header, table title, table footnote and footer, but
        /// no table data.
        /// </summary>
        private Font _rightPageHeaderFont;

        private Font _rightTableTitleFont;

        /// <summary>
        /// Starts at Arial 9 point. SetRightTableFootnote can replace it with a 9 point font of
        /// another family.
        /// </summary>
        private Font _rightTableFootnoteFont;

        private Font _rightPageFooterFont;

        /// <summary>
        /// Color is a struct, so unlike the fonts, each assignment copies the value. All colors
        /// start as Color.Black.
        /// </summary>
        private Color _leftPageHeaderColor;

        private Color _leftTableTitleColor;

        private Color _leftTableFootnoteColor;

        private Color _leftPageFooterColor;



        private Color _centerPageHeaderColor;

        private Color _centerTableTitleColor;

        /// <summary>
        /// The only color for table data. Like its font, it is optional in FromXml and otherwise
        /// stays black.
        /// </summary>
        private Color _centerTableDataColor;

        private Color _centerTableFootnoteColor;

        private Color _centerPageFooterColor;





        private Color _rightPageHeaderColor;

        private Color _rightTableTitleColor;

        private Color _rightTableFootnoteColor;

        private Color _rightPageFooterColor;



        /// <summary>
        /// Builds a fresh set of defaults. FromXml starts from this too, so any blank attribute
        /// there falls back to these values.
        /// </summary>
        public PrintingPageTitlesItem()
        {
            // Sizes by row: header slots 10 point, table title, data and footnote slots 9 point,
            // footer slots 8 point, all in regular style.
            _leftPageHeaderFont = new Font("Arial", 10.0f, FontStyle.Regular);
            _leftTableTitleFont = new Font("Arial", 9.0f, FontStyle.Regular);
            _leftTableFootnoteFont = new Font("Arial", 9.0f, FontStyle.Regular);
            _leftPageFooterFont = new Font("Arial", 8.0f, FontStyle.Regular);

            _centerPageHeaderFont = new Font("Arial", 10.0f, FontStyle.Regular);
            _centerTableTitleFont = new Font("Arial", 9.0f, FontStyle.Regular);
            _centerTableDataFont = new Font("Arial", 9.0f, FontStyle.Regular);
            _centerTableFootnoteFont = new Font("Arial", 9.0f, FontStyle.Regular);
            _centerPageFooterFont = new Font("Arial", 8.0f, FontStyle.Regular);

            
            _rightPageHeaderFont = new Font("Arial", 10.0f, FontStyle.Regular);
            _rightTableTitleFont = new Font("Arial", 9.0f, FontStyle.Regular);
            _rightTableFootnoteFont = new Font("Arial", 9.0f, FontStyle.Regular);
            _rightPageFooterFont = new Font("Arial", 8.0f, FontStyle.Regular);

            // Every slot starts black. A loaded value only replaces a color when its stored text
            // is not blank.
            _leftPageHeaderColor = Color.Black;
            _leftTableTitleColor = Color.Black;
            _leftTableFootnoteColor = Color.Black;
            _leftPageFooterColor = Color.Black;


            _centerPageHeaderColor = Color.Black;
            _centerTableTitleColor = Color.Black;
            _centerTableDataColor = Color.Black;
            _centerTableFootnoteColor = Color.Black;
            _centerPageFooterColor = Color.Black;

            _rightPageHeaderColor = Color.Black;
            _rightTableTitleColor = Color.Black;
            _rightTableFootnoteColor = Color.Black;
            _rightPageFooterColor = Color.Black;

            // The nested items must exist before the label lines below, which reach into them
            // through the PageHeader, TableTitle and PageFooter properties.
            _pageHeader = new PrintingPageHeaderItem();
            _tableTitle = new PrintingTableTitleItem();
            _pageFooter = new PrintingPageFooterItem();

            // Labels hold &[...] tokens separated by CRLF, so one slot prints several lines. The
            // center header has two lines and the right header five. This class never replaces the
            // tokens; it stores them as plain text.
            this.PageHeader.CenterPageHeader.Label = $"&[Company/Business Unit]\r\n&[Segment Description]";
            this.PageHeader.RightPageHeader.Label = $"&[Report Level 1]\r\n&[Report Level 2]\r\n&[Report Level 3]\r\n&[Report Level 4]\r\n&[Report Level 5]";
            // Two lines. The second mixes literal words with a token, so the label is free text
            // with tokens embedded, not just a list of tokens.
            this.TableTitle.CenterTableTitle.Label = $"&[Table Name]\r\nData Evaluated as of &[Valuation Date]";
            this.TableTitle.CenterTableFootnote.Label = $"&[Table Footnote]";
            // Only the right footer gets a label here. The other slots keep whatever their nested
            // item's own constructor sets.
            this.PageFooter.RightPageFooter.Label = $"&[File Name]";
        }



        /// <summary>
        /// Clones another item, which must not be null because each of its properties is read.
        /// Fonts end up shared with the source, while the colors and the three nested items are
        /// separate.
        /// </summary>
        public PrintingPageTitlesItem(PrintingPageTitlesItem item)
        {
            // The font references are copied, not the fonts. If code later disposes or changes one
            // of these Font objects, both items see the effect.
            _leftPageHeaderFont = item.LeftPageHeaderFont;
            _leftTableTitleFont = item.LeftTableTitleFont;
            _leftTableFootnoteFont = item.LeftTableFootnoteFont;
            _leftPageFooterFont = item.LeftPageFooterFont;

            _centerPageHeaderFont = item.CenterPageHeaderFont;
            _centerTableTitleFont = item.CenterTableTitleFont;
            _centerTableDataFont = item.CenterTableDataFont;
            _centerTableFootnoteFont = item.CenterTableFootnoteFont;
            _centerPageFooterFont = item.CenterPageFooterFont;

            _rightPageHeaderFont = item.RightPageHeaderFont;
            _rightTableTitleFont = item.RightTableTitleFont;
            _rightTableFootnoteFont = item.RightTableFootnoteFont;
            _rightPageFooterFont = item.RightPageFooterFont;

            // Color values are copied, so setting a color on either item afterwards leaves the
            // other unchanged.
            _leftPageHeaderColor = item.LeftPageHeaderColor;
            _leftTableTitleColor = item.LeftTableTitleColor;
            _leftTableFootnoteColor = item.LeftTableFootnoteColor;
            _leftPageFooterColor = item.LeftPageFooterColor;

            _centerPageHeaderColor = item.CenterPageHeaderColor;
            _centerTableTitleColor = item.CenterTableTitleColor;
            _centerTableDataColor = item.CenterTableDataColor;
            _centerTableFootnoteColor = item.CenterTableFootnoteColor;
            _centerPageFooterColor = item.CenterPageFooterColor;

            _rightPageHeaderColor = item.RightPageHeaderColor;
            _rightTableTitleColor = item.RightTableTitleColor;
            _rightTableFootnoteColor = item.RightTableFootnoteColor;
            _rightPageFooterColor = item.RightPageFooterColor;

            // The nested items are rebuilt through their own copy constructors. The copy therefore
            // does not hold the same three objects as the source.
            _pageHeader = new PrintingPageHeaderItem(item.PageHeader);
            _tableTitle = new PrintingTableTitleItem(item.TableTitle);
            _pageFooter = new PrintingPageFooterItem(item.PageFooter);
        }



        /// <summary>
        /// Text this entry shows wherever printing items are listed by Display.
        /// </summary>
        public override string Display => "Page Titles";
        /// <summary>
        /// A plain setter with no null check. ToXml calls ToXml on this value, so a null here makes
        /// ToXml fail.
        /// </summary>
        public PrintingPageHeaderItem PageHeader
        {
            get { return _pageHeader; }
            set { _pageHeader = value; }
        }

        /// <summary>
        /// Replaced wholesale by FromXml after the defaults are built, which discards the title
        /// label set by the default constructor.
        /// </summary>
        public PrintingTableTitleItem TableTitle
        {
            get { return _tableTitle; }
            set { _tableTitle = value; }
        }

        /// <summary>
        /// Like the other two nested items, Serialize handles it through its own property lambda
        /// after all fonts and colors.
        /// </summary>
        public PrintingPageFooterItem PageFooter
        {
            get { return _pageFooter; }
            set { _pageFooter = value; }
        }

        /// <summary>
        /// Font properties are plain get/set with no change notification and no null check.
        /// Serialize, ToXml and FromXml all go through these properties, not the fields.
        /// </summary>
        public Font LeftPageHeaderFont
        {
            get { return _leftPageHeaderFont; }
            set { _leftPageHeaderFont = value; }
        }

        public Font LeftTableTitleFont
        {
            get { return _leftTableTitleFont; }
            set { _leftTableTitleFont = value; }
        }

        public Font LeftTableFootnoteFont
        {
            get { return _leftTableFootnoteFont; }
            set { _leftTableFootnoteFont = value; }
        }

        public Font LeftPageFooterFont
        {
            get { return _leftPageFooterFont; }
            set { _leftPageFooterFont = value; }
        }

        
        public Font CenterPageHeaderFont
        {
            get { return _centerPageHeaderFont; }
            set { _centerPageHeaderFont = value; }
        }

        public Font CenterTableTitleFont
        {
            get { return _centerTableTitleFont; }
            set { _centerTableTitleFont = value; }
        }

        /// <summary>
        /// Set by SetFontsAndColors, Serialize, FromXml and the copy constructor, just like the
        /// header and title fonts.
        /// </summary>
        public Font CenterTableDataFont
        {
            get { return _centerTableDataFont; }
            set { _centerTableDataFont = value; }
        }

        public Font CenterTableFootnoteFont
        {
            get { return _centerTableFootnoteFont; }
            set { _centerTableFootnoteFont = value; }
        }

        public Font CenterPageFooterFont
        {
            get { return _centerPageFooterFont; }
            set { _centerPageFooterFont = value; }
        }


        public Font RightPageHeaderFont
        {
            get { return _rightPageHeaderFont; }
            set { _rightPageHeaderFont = value; }
        }

        public Font RightTableTitleFont
        {
            get { return _rightTableTitleFont; }
            set { _rightTableTitleFont = value; }
        }

        public Font RightTableFootnoteFont
        {
            get { return _rightTableFootnoteFont; }
            set { _rightTableFootnoteFont = value; }
        }

        public Font RightPageFooterFont
        {
            get { return _rightPageFooterFont; }
            set { _rightPageFooterFont = value; }
        }

        /// <summary>
        /// Color properties are plain get/set with no notification. Because Color is a value type,
        /// no null case arises.
        /// </summary>
        public Color LeftPageHeaderColor
        {
            get { return _leftPageHeaderColor; }
            set { _leftPageHeaderColor = value; }
        }

        public Color LeftTableTitleColor
        {
            get { return _leftTableTitleColor; }
            set { _leftTableTitleColor = value; }
        }

        public Color LeftTableFootnoteColor
        {
            get { return _leftTableFootnoteColor; }
            set { _leftTableFootnoteColor = value; }
        }

        public Color LeftPageFooterColor
        {
            get { return _leftPageFooterColor; }
            set { _leftPageFooterColor = value; }
        }


        public Color CenterPageHeaderColor
        {
            get { return _centerPageHeaderColor; }
            set { _centerPageHeaderColor = value; }
        }

        public Color CenterTableTitleColor
        {
            get { return _centerTableTitleColor; }
            set { _centerTableTitleColor = value; }
        }

        /// <summary>
        /// The center table data color is written by ToXml under its own attribute, even though
        /// FromXml reads that attribute only if it is present.
        /// </summary>
        public Color CenterTableDataColor
        {
            get { return _centerTableDataColor; }
            set { _centerTableDataColor = value; }
        }

        public Color CenterTableFootnoteColor
        {
            get { return _centerTableFootnoteColor; }
            set { _centerTableFootnoteColor = value; }
        }


        public Color CenterPageFooterColor
        {
            get { return _centerPageFooterColor; }
            set { _centerPageFooterColor = value; }
        }


        public Color RightPageHeaderColor
        {
            get { return _rightPageHeaderColor; }
            set { _rightPageHeaderColor = value; }
        }

        public Color RightTableTitleColor
        {
            get { return _rightTableTitleColor; }
            set { _rightTableTitleColor = value; }
        }

        public Color RightTableFootnoteColor
        {
            get { return _rightTableFootnoteColor; }
            set { _rightTableFootnoteColor = value; }
        }

        public Color RightPageFooterColor
        {
            get { return _rightPageFooterColor; }
            set { _rightPageFooterColor = value; }
        }


        /// <summary>
        /// Copies colors and then fonts from the page setup view model, which must not be null.
        /// Each assignment stands alone, so their order does not matter. Fonts come across by
        /// reference. Left and right table footnote values are not among the copied ones.
        /// </summary>
        public void SetFontsAndColors(PrintingPageSetupViewModel viewModel)
        {
            LeftPageHeaderColor = viewModel.LeftPageHeaderColor;
            CenterPageHeaderColor = viewModel.CenterPageHeaderColor;
            RightPageHeaderColor = viewModel.RightPageHeaderColor;

            LeftTableTitleColor = viewModel.LeftTableTitleColor;
            CenterTableTitleColor = viewModel.CenterTableTitleColor;
            RightTableTitleColor = viewModel.RightTableTitleColor;
            // Table data and table footnote are copied only for the center slot, in line with the
            // center-only table data slot.
            CenterTableDataColor = viewModel.CenterTableDataColor;
            CenterTableFootnoteColor = viewModel.CenterTableFootnoteColor;

            LeftPageFooterColor = viewModel.LeftPageFooterColor;
            CenterPageFooterColor = viewModel.CenterPageFooterColor;
            RightPageFooterColor = viewModel.RightPageFooterColor;

            // The same eleven slots as the colors above, now for fonts. Any null font from the
            // view model is stored as it is.
            LeftPageHeaderFont = viewModel.LeftPageHeaderFont;
            CenterPageHeaderFont = viewModel.CenterPageHeaderFont;
            RightPageHeaderFont = viewModel.RightPageHeaderFont;

            LeftTableTitleFont = viewModel.LeftTableTitleFont;
            CenterTableTitleFont = viewModel.CenterTableTitleFont;
            RightTableTitleFont = viewModel.RightTableTitleFont;
            CenterTableDataFont = viewModel.CenterTableDataFont;
            CenterTableFootnoteFont = viewModel.CenterTableFootnoteFont;

            LeftPageFooterFont = viewModel.LeftPageFooterFont;
            CenterPageFooterFont = viewModel.CenterPageFooterFont;
            RightPageFooterFont = viewModel.RightPageFooterFont;
        }

        /// <summary>
        /// Replaces the left footnote font with a new 9 point font in regular style and points as
        /// the unit, taking only the family name from the caller. Derived classes may override it.
        /// Nothing in this class calls it.
        /// </summary>
        protected virtual void SetLeftTableFootnote(string fontName)
        {
            this.LeftTableFootnoteFont = new Font(fontName, 9.0f);
        }

        /// <summary>
        /// Same 9 point rule for the center footnote. It creates a new Font instead of changing the
        /// shared one, so other items holding the old reference keep it.
        /// </summary>
        protected virtual void SetCenterTableFootnote(string fontName)
        {
            this.CenterTableFootnoteFont = new Font(fontName, 9.0f);
        }

        /// <summary>
        /// Same 9 point rule for the right footnote. The size is fixed here, unlike the 8 and 10
        /// point defaults used for other rows.
        /// </summary>
        protected virtual void SetRightTableFootnote(string fontName)
        {
            this.RightTableFootnoteFont = new Font(fontName, 9.0f);
        }

        /// <summary>
        /// Always true for this item, marking it as a directive rather than printable content.
        /// </summary>
        public override bool IsDirective()
        {
            return true;
        }

        /// <summary>
        /// One method serves both directions. When isLoading is true it reads text under each key
        /// and converts it into fonts and colors; otherwise it converts the current values to text
        /// and writes them. Both branches use the same keys, and the three nested items follow in a
        /// shared tail. Renaming a key on one side only breaks the round trip for that value.
        /// </summary>
        public override void Serialize(Serializer s, bool isLoading)
        {
            // New converters are made on each call. Their invariant-string methods keep the text
            // free of the current culture, so a file saved under one locale reads back under
            // another.
            FontConverter fontConverter = new FontConverter();
            ColorConverter colorConverter = new ColorConverter();

            // Loading. Each value is read into a local through the lambda, and then it is
            // converted only if the text is not blank.
            if (isLoading)
            {
                // One local serves for every font key. After each Serialize call the code reads
                // whatever that local then holds.
                string fontString = null;
                s.Serialize(() => fontString, "PrintingPageTitlesItem_LeftPageHeaderFont");
                // Blank or whitespace text keeps the current font, which on a freshly built item
                // is the Arial default.
                if (!string.IsNullOrWhiteSpace(fontString))
                {
                    // The as cast yields null if the converter returns something other than a
                    // Font, and that null is stored.
                    this.LeftPageHeaderFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
                }

                s.Serialize(() => fontString, "PrintingPageTitlesItem_LeftTableTitleFont");
                if (!string.IsNullOrWhiteSpace(fontString))
                {
                    this.LeftTableTitleFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
                }

                s.Serialize(() => fontString, "PrintingPageTitlesItem_LeftTableFootnoteFont");
                if (!string.IsNullOrWhiteSpace(fontString))
                {
                    this.LeftTableFootnoteFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
                }

                s.Serialize(() => fontString, "PrintingPageTitlesItem_LeftPageFooterFont");
                if (!string.IsNullOrWhiteSpace(fontString))
                {
                    this.LeftPageFooterFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
                }

                s.Serialize(() => fontString, "PrintingPageTitlesItem_CenterPageHeaderFont");
                if (!string.IsNullOrWhiteSpace(fontString))
                {
                    this.CenterPageHeaderFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
                }

                s.Serialize(() => fontString, "PrintingPageTitlesItem_CenterTableTitleFont");
                if (!string.IsNullOrWhiteSpace(fontString))
                {
                    this.CenterTableTitleFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
                }

                // The local is cleared before the table data key, so the blank check below sees
                // null unless this read puts text into it.
                fontString = null;
                s.Serialize(() => fontString, "PrintingPageTitlesItem_CenterTableDataFont");
                if (!string.IsNullOrWhiteSpace(fontString))
                {
                    this.CenterTableDataFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
                }

                s.Serialize(() => fontString, "PrintingPageTitlesItem_CenterTableFootnoteFont");
                if (!string.IsNullOrWhiteSpace(fontString))
                {
                    this.CenterTableFootnoteFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
                }

                s.Serialize(() => fontString, "PrintingPageTitlesItem_CenterPageFooterFont");
                if (!string.IsNullOrWhiteSpace(fontString))
                {
                    this.CenterPageFooterFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
                }


                s.Serialize(() => fontString, "PrintingPageTitlesItem_RightPageHeaderFont");
                if (!string.IsNullOrWhiteSpace(fontString))
                {
                    this.RightPageHeaderFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
                }

                s.Serialize(() => fontString, "PrintingPageTitlesItem_RightTableTitleFont");
                if (!string.IsNullOrWhiteSpace(fontString))
                {
                    this.RightTableTitleFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
                }

                s.Serialize(() => fontString, "PrintingPageTitlesItem_RightTableFootnoteFont");
                if (!string.IsNullOrWhiteSpace(fontString))
                {
                    this.RightTableFootnoteFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
                }

                s.Serialize(() => fontString, "PrintingPageTitlesItem_RightPageFooterFont");
                if (!string.IsNullOrWhiteSpace(fontString))
                {
                    this.RightPageFooterFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
                }



                // Colors are read the same way through their own local, using the same blank rule
                // as the fonts.
                string colorString = null;
                s.Serialize(() => colorString, "PrintingPageTitlesItem_LeftPageHeaderColor");
                if (!string.IsNullOrWhiteSpace(colorString))
                {
                    // The converter returns an object, so the cast unboxes it into a Color struct.
                    this.LeftPageHeaderColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
                }

                s.Serialize(() => colorString, "PrintingPageTitlesItem_LeftTableTitleColor");
                if (!string.IsNullOrWhiteSpace(colorString))
                {
                    this.LeftTableTitleColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
                }

                s.Serialize(() => colorString, "PrintingPageTitlesItem_LeftTableFootnoteColor");
                if (!string.IsNullOrWhiteSpace(colorString))
                {
                    this.LeftTableFootnoteColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
                }

                s.Serialize(() => colorString, "PrintingPageTitlesItem_LeftPageFooterColor");
                if (!string.IsNullOrWhiteSpace(colorString))
                {
                    this.LeftPageFooterColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
                }

                s.Serialize(() => colorString, "PrintingPageTitlesItem_CenterPageHeaderColor");
                if (!string.IsNullOrWhiteSpace(colorString))
                {
                    this.CenterPageHeaderColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
                }

                s.Serialize(() => colorString, "PrintingPageTitlesItem_CenterTableTitleColor");
                if (!string.IsNullOrWhiteSpace(colorString))
                {
                    this.CenterTableTitleColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
                }

                // Cleared before the table data color key, just like the font local before the
                // table data font key.
                colorString = null;
                s.Serialize(() => colorString, "PrintingPageTitlesItem_CenterTableDataColor");
                if (!string.IsNullOrWhiteSpace(colorString))
                {
                    this.CenterTableDataColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
                }

                s.Serialize(() => colorString, "PrintingPageTitlesItem_CenterTableFootnoteColor");
                if (!string.IsNullOrWhiteSpace(colorString))
                {
                    this.CenterTableFootnoteColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
                }

                s.Serialize(() => colorString, "PrintingPageTitlesItem_CenterPageFooterColor");
                if (!string.IsNullOrWhiteSpace(colorString))
                {
                    this.CenterPageFooterColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
                }


                s.Serialize(() => colorString, "PrintingPageTitlesItem_RightPageHeaderColor");
                if (!string.IsNullOrWhiteSpace(colorString))
                {
                    this.RightPageHeaderColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
                }

                s.Serialize(() => colorString, "PrintingPageTitlesItem_RightTableTitleColor");
                if (!string.IsNullOrWhiteSpace(colorString))
                {
                    this.RightTableTitleColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
                }

                s.Serialize(() => colorString, "PrintingPageTitlesItem_RightTableFootnoteColor");
                if (!string.IsNullOrWhiteSpace(colorString))
                {
                    this.RightTableFootnoteColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
                }

                s.Serialize(() => colorString, "PrintingPageTitlesItem_RightPageFooterColor");
                if (!string.IsNullOrWhiteSpace(colorString))
                {
                    this.RightPageFooterColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
                }
            }
            else
            {
                //Save
                string fontString = fontConverter.ConvertToInvariantString(LeftPageHeaderFont);
                // Saving. Each font turns into invariant text, e.g. the default Arial 10 point
                // regular becomes "Arial, 10pt", written under the key the loading branch reads.
                s.Serialize(() => fontString, "PrintingPageTitlesItem_LeftPageHeaderFont");

                fontString = fontConverter.ConvertToInvariantString(LeftTableTitleFont);
                s.Serialize(() => fontString, "PrintingPageTitlesItem_LeftTableTitleFont");

                fontString = fontConverter.ConvertToInvariantString(LeftTableFootnoteFont);
                s.Serialize(() => fontString, "PrintingPageTitlesItem_LeftTableFootnoteFont");

                fontString = fontConverter.ConvertToInvariantString(LeftPageFooterFont);
                s.Serialize(() => fontString, "PrintingPageTitlesItem_LeftPageFooterFont");

                fontString = fontConverter.ConvertToInvariantString(CenterPageHeaderFont);
                s.Serialize(() => fontString, "PrintingPageTitlesItem_CenterPageHeaderFont");

                fontString = fontConverter.ConvertToInvariantString(CenterTableTitleFont);
                s.Serialize(() => fontString, "PrintingPageTitlesItem_CenterTableTitleFont");

                fontString = fontConverter.ConvertToInvariantString(CenterTableDataFont);
                s.Serialize(() => fontString, "PrintingPageTitlesItem_CenterTableDataFont");

                fontString = fontConverter.ConvertToInvariantString(CenterTableFootnoteFont);
                s.Serialize(() => fontString, "PrintingPageTitlesItem_CenterTableFootnoteFont");

                fontString = fontConverter.ConvertToInvariantString(CenterPageFooterFont);
                s.Serialize(() => fontString, "PrintingPageTitlesItem_CenterPageFooterFont");


                fontString = fontConverter.ConvertToInvariantString(RightPageHeaderFont);
                s.Serialize(() => fontString, "PrintingPageTitlesItem_RightPageHeaderFont");

                fontString = fontConverter.ConvertToInvariantString(RightTableTitleFont);
                s.Serialize(() => fontString, "PrintingPageTitlesItem_RightTableTitleFont");

                fontString = fontConverter.ConvertToInvariantString(RightTableFootnoteFont);
                s.Serialize(() => fontString, "PrintingPageTitlesItem_RightTableFootnoteFont");

                fontString = fontConverter.ConvertToInvariantString(RightPageFooterFont);
                s.Serialize(() => fontString, "PrintingPageTitlesItem_RightPageFooterFont");

                // Colors become invariant text. A named color such as the default Black is written
                // as its name.
                string colorString = colorConverter.ConvertToInvariantString(LeftPageHeaderColor);
                s.Serialize(() => colorString, "PrintingPageTitlesItem_LeftPageHeaderColor");

                colorString = colorConverter.ConvertToInvariantString(LeftTableTitleColor);
                s.Serialize(() => colorString, "PrintingPageTitlesItem_LeftTableTitleColor");

                colorString = colorConverter.ConvertToInvariantString(LeftTableFootnoteColor);
                s.Serialize(() => colorString, "PrintingPageTitlesItem_LeftTableFootnoteColor");

                colorString = colorConverter.ConvertToInvariantString(LeftPageFooterColor);
                s.Serialize(() => colorString, "PrintingPageTitlesItem_LeftPageFooterColor");

                colorString = colorConverter.ConvertToInvariantString(CenterPageHeaderColor);
                s.Serialize(() => colorString, "PrintingPageTitlesItem_CenterPageHeaderColor");

                colorString = colorConverter.ConvertToInvariantString(CenterTableTitleColor);
                s.Serialize(() => colorString, "PrintingPageTitlesItem_CenterTableTitleColor");

                colorString = colorConverter.ConvertToInvariantString(CenterTableDataColor);
                s.Serialize(() => colorString, "PrintingPageTitlesItem_CenterTableDataColor");

                colorString = colorConverter.ConvertToInvariantString(CenterTableFootnoteColor);
                s.Serialize(() => colorString, "PrintingPageTitlesItem_CenterTableFootnoteColor");

                colorString = colorConverter.ConvertToInvariantString(CenterPageFooterColor);
                s.Serialize(() => colorString, "PrintingPageTitlesItem_CenterPageFooterColor");


                colorString = colorConverter.ConvertToInvariantString(RightPageHeaderColor);
                s.Serialize(() => colorString, "PrintingPageTitlesItem_RightPageHeaderColor");

                colorString = colorConverter.ConvertToInvariantString(RightTableTitleColor);
                s.Serialize(() => colorString, "PrintingPageTitlesItem_RightTableTitleColor");

                colorString = colorConverter.ConvertToInvariantString(RightTableFootnoteColor);
                s.Serialize(() => colorString, "PrintingPageTitlesItem_RightTableFootnoteColor");

                colorString = colorConverter.ConvertToInvariantString(RightPageFooterColor);
                s.Serialize(() => colorString, "PrintingPageTitlesItem_RightPageFooterColor");
            }

            // Runs after either branch, so in both directions the nested items come after all
            // fonts and colors. Each is handed to the serializer through its property.
            s.Serialize(() => PageHeader, "PrintingPageTitlesItem_PageHeader");
            s.Serialize(() => TableTitle, "PrintingPageTitlesItem_TableTitle");
            s.Serialize(() => PageFooter, "PrintingPageTitlesItem_PageFooter");
        }

        /// <summary>
        /// Builds one element whose attributes hold all fonts and colors as invariant text,
        /// followed by the three nested elements. FromXml reads this shape back.
        /// </summary>
        public XElement ToXml()
        {
            FontConverter fontConverter = new FontConverter();
            ColorConverter colorConverter = new ColorConverter();

            // The root element named after the class. FromXml reads its attributes and child
            // elements but never checks the name.
            XElement xe = new XElement("PrintingPageTitlesItem");

            // Attribute names are the property names without the key prefix that Serialize uses,
            // so the two formats are not interchangeable.
            string fontString = fontConverter.ConvertToInvariantString(LeftPageHeaderFont);
            xe.Add(new XAttribute("LeftPageHeaderFont", fontString));

            fontString = fontConverter.ConvertToInvariantString(LeftTableTitleFont);
            xe.Add(new XAttribute("LeftTableTitleFont", fontString));

            fontString = fontConverter.ConvertToInvariantString(LeftTableFootnoteFont);
            xe.Add(new XAttribute("LeftTableFootnoteFont", fontString));

            fontString = fontConverter.ConvertToInvariantString(LeftPageFooterFont);
            xe.Add(new XAttribute("LeftPageFooterFont", fontString));

            fontString = fontConverter.ConvertToInvariantString(CenterPageHeaderFont);
            xe.Add(new XAttribute("CenterPageHeaderFont", fontString));

            fontString = fontConverter.ConvertToInvariantString(CenterTableTitleFont);
            xe.Add(new XAttribute("CenterTableTitleFont", fontString));

            fontString = fontConverter.ConvertToInvariantString(CenterTableDataFont);
            xe.Add(new XAttribute("CenterTableDataFont", fontString));

            fontString = fontConverter.ConvertToInvariantString(CenterTableFootnoteFont);
            xe.Add(new XAttribute("CenterTableFootnoteFont", fontString));

            fontString = fontConverter.ConvertToInvariantString(CenterPageFooterFont);
            xe.Add(new XAttribute("CenterPageFooterFont", fontString));

            fontString = fontConverter.ConvertToInvariantString(RightPageHeaderFont);
            xe.Add(new XAttribute("RightPageHeaderFont", fontString));

            fontString = fontConverter.ConvertToInvariantString(RightTableTitleFont);
            xe.Add(new XAttribute("RightTableTitleFont", fontString));

            fontString = fontConverter.ConvertToInvariantString(RightTableFootnoteFont);
            xe.Add(new XAttribute("RightTableFootnoteFont", fontString));

            fontString = fontConverter.ConvertToInvariantString(RightPageFooterFont);
            xe.Add(new XAttribute("RightPageFooterFont", fontString));

            // Colors follow the fonts. An ARGB color with no name is written as number components,
            // and a named color is written as its name.
            string colorString = colorConverter.ConvertToInvariantString(LeftPageHeaderColor);
            xe.Add(new XAttribute("LeftPageHeaderColor", colorString));

            colorString = colorConverter.ConvertToInvariantString(LeftTableTitleColor);
            xe.Add(new XAttribute("LeftTableTitleColor", colorString));

            colorString = colorConverter.ConvertToInvariantString(LeftTableFootnoteColor);
            xe.Add(new XAttribute("LeftTableFootnoteColor", colorString));

            colorString = colorConverter.ConvertToInvariantString(LeftPageFooterColor);
            xe.Add(new XAttribute("LeftPageFooterColor", colorString));

            colorString = colorConverter.ConvertToInvariantString(CenterPageHeaderColor);
            xe.Add(new XAttribute("CenterPageHeaderColor", colorString));

            colorString = colorConverter.ConvertToInvariantString(CenterTableTitleColor);
            xe.Add(new XAttribute("CenterTableTitleColor", colorString));

            colorString = colorConverter.ConvertToInvariantString(CenterTableDataColor);
            xe.Add(new XAttribute("CenterTableDataColor", colorString));

            colorString = colorConverter.ConvertToInvariantString(CenterTableFootnoteColor);
            xe.Add(new XAttribute("CenterTableFootnoteColor", colorString));

            colorString = colorConverter.ConvertToInvariantString(CenterPageFooterColor);
            xe.Add(new XAttribute("CenterPageFooterColor", colorString));

            colorString = colorConverter.ConvertToInvariantString(RightPageHeaderColor);
            xe.Add(new XAttribute("RightPageHeaderColor", colorString));

            colorString = colorConverter.ConvertToInvariantString(RightTableTitleColor);
            xe.Add(new XAttribute("RightTableTitleColor", colorString));

            colorString = colorConverter.ConvertToInvariantString(RightTableFootnoteColor);
            xe.Add(new XAttribute("RightTableFootnoteColor", colorString));

            colorString = colorConverter.ConvertToInvariantString(RightPageFooterColor);
            xe.Add(new XAttribute("RightPageFooterColor", colorString));

            // Child order is a contract: FromXml takes header, title and footer by position 0, 1
            // and 2, so inserting another child ahead of these breaks loading.
            xe.Add(PageHeader.ToXml());
            xe.Add(TableTitle.ToXml());
            xe.Add(PageFooter.ToXml());

            return xe;
        }

        /// <summary>
        /// Rebuilds an item from the element ToXml makes. Every font and color attribute must be
        /// present except the two table data ones. Blank values keep the defaults from the new
        /// instance.
        /// </summary>
        public static PrintingPageTitlesItem FromXml(XElement xe)
        {
            FontConverter fontConverter = new FontConverter();
            ColorConverter colorConverter = new ColorConverter();

            // Starting from the default constructor gives every slot its Arial and black value
            // before any attribute is read.
            PrintingPageTitlesItem ppts = new PrintingPageTitlesItem();
            // XElement.Attribute returns null when the attribute is absent, so reading Value here
            // needs the attribute to exist.
            string fontString = xe.Attribute("LeftPageHeaderFont").Value;
            if (!string.IsNullOrWhiteSpace(fontString))
            {
                ppts.LeftPageHeaderFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
            }

            // Same pattern for each remaining font: required attribute, blank skipped, otherwise
            // converted through the invariant string.
            fontString = xe.Attribute("LeftTableTitleFont").Value;
            if (!string.IsNullOrWhiteSpace(fontString))
            {
                ppts.LeftTableTitleFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
            }

            fontString = xe.Attribute("LeftTableFootnoteFont").Value;
            if (!string.IsNullOrWhiteSpace(fontString))
            {
                ppts.LeftTableFootnoteFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
            }

            fontString = xe.Attribute("LeftPageFooterFont").Value;
            if (!string.IsNullOrWhiteSpace(fontString))
            {
                ppts.LeftPageFooterFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
            }


            fontString = xe.Attribute("CenterPageHeaderFont").Value;
            if (!string.IsNullOrWhiteSpace(fontString))
            {
                ppts.CenterPageHeaderFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
            }

            fontString = xe.Attribute("CenterTableTitleFont").Value;
            if (!string.IsNullOrWhiteSpace(fontString))
            {
                ppts.CenterTableTitleFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
            }

            // Table data is the one font checked for presence first. Elements without this
            // attribute still load and keep Arial 9 point.
            if (xe.Attribute("CenterTableDataFont") != null)
            {
                fontString = xe.Attribute("CenterTableDataFont").Value;
                if (!string.IsNullOrWhiteSpace(fontString))
                {
                    ppts.CenterTableDataFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
                }
            }

            // Back to required attributes for the center footnote and footer fonts.
            fontString = xe.Attribute("CenterTableFootnoteFont").Value;
            if (!string.IsNullOrWhiteSpace(fontString))
            {
                ppts.CenterTableFootnoteFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
            }

            fontString = xe.Attribute("CenterPageFooterFont").Value;
            if (!string.IsNullOrWhiteSpace(fontString))
            {
                ppts.CenterPageFooterFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
            }


            // The right column is read like the left: four required font attributes in header,
            // title, footnote, footer order.
            fontString = xe.Attribute("RightPageHeaderFont").Value;
            if (!string.IsNullOrWhiteSpace(fontString))
            {
                ppts.RightPageHeaderFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
            }

            fontString = xe.Attribute("RightTableTitleFont").Value;
            if (!string.IsNullOrWhiteSpace(fontString))
            {
                ppts.RightTableTitleFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
            }

            fontString = xe.Attribute("RightTableFootnoteFont").Value;
            if (!string.IsNullOrWhiteSpace(fontString))
            {
                ppts.RightTableFootnoteFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
            }

            fontString = xe.Attribute("RightPageFooterFont").Value;
            if (!string.IsNullOrWhiteSpace(fontString))
            {
                ppts.RightPageFooterFont = fontConverter.ConvertFromInvariantString(fontString) as Font;
            }


            // Colors use the same rule, with each cast unboxing the converter's result into a
            // Color.
            string colorString = xe.Attribute("LeftPageHeaderColor").Value;
            if (!string.IsNullOrWhiteSpace(colorString))
            {
                ppts.LeftPageHeaderColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
            }

            colorString = xe.Attribute("LeftTableTitleColor").Value;
            if (!string.IsNullOrWhiteSpace(colorString))
            {
                ppts.LeftTableTitleColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
            }

            colorString = xe.Attribute("LeftTableFootnoteColor").Value;
            if (!string.IsNullOrWhiteSpace(colorString))
            {
                ppts.LeftTableFootnoteColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
            }

            colorString = xe.Attribute("LeftPageFooterColor").Value;
            if (!string.IsNullOrWhiteSpace(colorString))
            {
                ppts.LeftPageFooterColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
            }


            colorString = xe.Attribute("CenterPageHeaderColor").Value;
            if (!string.IsNullOrWhiteSpace(colorString))
            {
                ppts.CenterPageHeaderColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
            }

            colorString = xe.Attribute("CenterTableTitleColor").Value;
            if (!string.IsNullOrWhiteSpace(colorString))
            {
                ppts.CenterTableTitleColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
            }

            // The table data color is optional in the same way as the font, so missing data keeps
            // black.
            if (xe.Attribute("CenterTableDataColor") != null)
            {
                colorString = xe.Attribute("CenterTableDataColor").Value;
                if (!string.IsNullOrWhiteSpace(colorString))
                {
                    ppts.CenterTableDataColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
                }
            }

            // The remaining center colors and the whole right column are required attributes
            // again.
            colorString = xe.Attribute("CenterTableFootnoteColor").Value;
            if (!string.IsNullOrWhiteSpace(colorString))
            {
                ppts.CenterTableFootnoteColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
            }

            colorString = xe.Attribute("CenterPageFooterColor").Value;
            if (!string.IsNullOrWhiteSpace(colorString))
            {
                ppts.CenterPageFooterColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
            }


            colorString = xe.Attribute("RightPageHeaderColor").Value;
            if (!string.IsNullOrWhiteSpace(colorString))
            {
                ppts.RightPageHeaderColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
            }

            colorString = xe.Attribute("RightTableTitleColor").Value;
            if (!string.IsNullOrWhiteSpace(colorString))
            {
                ppts.RightTableTitleColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
            }

            colorString = xe.Attribute("RightTableFootnoteColor").Value;
            if (!string.IsNullOrWhiteSpace(colorString))
            {
                ppts.RightTableFootnoteColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
            }

            colorString = xe.Attribute("RightPageFooterColor").Value;
            if (!string.IsNullOrWhiteSpace(colorString))
            {
                ppts.RightPageFooterColor = (Color)colorConverter.ConvertFromInvariantString(colorString);
            }

            // The nested items are taken by position, not by name. The element needs at least
            // three children in header, title, footer order, and any children after the third are
            // ignored.
            List<XElement> xeChildren = xe.Elements().ToList();
            PrintingPageHeaderItem pph = PrintingPageHeaderItem.FromXml(xeChildren[0]);
            // Replacing the default header discards the placeholder labels set by the constructor;
            // the labels now come only from the XML.
            ppts.PageHeader = pph;
            PrintingTableTitleItem ptt = PrintingTableTitleItem.FromXml(xeChildren[1]);
            ppts.TableTitle = ptt;
            PrintingPageFooterItem ppf = PrintingPageFooterItem.FromXml(xeChildren[2]);
            ppts.PageFooter = ppf;

            // The returned item owns newly created fonts for every attribute it converted, and
            // default fonts for blank or optional ones left unread.
            return ppts;
        }
    }
}
