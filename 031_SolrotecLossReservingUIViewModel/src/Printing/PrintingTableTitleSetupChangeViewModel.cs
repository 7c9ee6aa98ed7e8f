/*
 * Adapts a PrintingTableTitleItem for a WPF print setup screen. The item holds a label, a
 * System.Drawing color and a System.Drawing font for each of five parts: the left, center and
 * right titles, the center data line and the center footnote. SetTableTitleItem loads the item and
 * copies its labels, fonts and colors into private fields, and the getters serve those fields.
 * Label setters write straight back into the matching part of the item, while color and font
 * setters only update the cached field and announce the derived WPF properties. Every WPF value
 * (brush, family, size, style, weight, decorations) is recomputed on each read through the
 * protected helpers at the end, which subclasses can override.
 */
using System.Drawing;
using System.Windows.Media;
using Prism.Mvvm;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using BrushCache = Solrotec.LossReserving.UI.Common.BrushCache;
using Brush = System.Windows.Media.Brush;
using Color = System.Drawing.Color;
using FontFamily = System.Windows.Media.FontFamily;
using FontStyle = System.Windows.FontStyle;
using FontStyles = System.Windows.FontStyles;
using FontWeight = System.Windows.FontWeight;
using FontWeights = System.Windows.FontWeights;
using TextDecorationCollection = System.Windows.TextDecorationCollection;

namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
    /// <summary>
    /// The Printing Table Title setup change model
    /// </summary>
    public class PrintingTableTitleSetupChangeViewModel : BindableBase
    {
        /// <summary>
        /// The model that label edits are written into and that GetTableTitleItem hands back; the
        /// fields below are copies taken from it when SetTableTitleItem runs.
        /// </summary>
        private PrintingTableTitleItem _tableTitleItem;
        private string _leftTableTitleLabel;
        private string _centerTableTitleLabel;
        private string _rightTableTitleLabel;
        /// <summary>
        /// Colors are kept as System.Drawing values and only turned into WPF brushes when a brush
        /// getter is read.
        /// </summary>
        private Color _leftTableTitleColor;
        private Color _centerTableTitleColor;
        private Color _rightTableTitleColor;
        /// <summary>
        /// Fonts are kept as System.Drawing fonts; the WPF family, size, style, weight and
        /// decorations are all derived from them on demand.
        /// </summary>
        private Font _leftTableTitleFont;
        private Font _centerTableTitleFont;
        private Font _rightTableTitleFont;
        private string _centerTableDataLabel;
        private Color _centerTableDataColor;
        private Font _centerTableDataFont;
        private string _centerTableFootnoteLabel;
        private Color _centerTableFootnoteColor;
        private Font _centerTableFootnoteFont;

        /// <summary>
        /// A fresh item is created and SetFontColor is run on it before the cached fonts and colors
        /// are read, so they come from whatever that call puts on the new item.
        /// </summary>
        public PrintingTableTitleSetupChangeViewModel()
        {
            SetTableTitleItem(new PrintingTableTitleItem(), true);
        }

        /// <summary>
        /// With the default of false the item's existing fonts and colors are taken as they are,
        /// without calling SetFontColor first.
        /// </summary>
        public PrintingTableTitleSetupChangeViewModel(PrintingTableTitleItem item, bool setFontColor = false)
        {
            SetTableTitleItem(item, setFontColor);
        }

        #region Printing Table Title Item

        /// <summary>
        /// Replacing the item through this setter raises a change notice but does not reload the
        /// cached labels, fonts or colors; only SetTableTitleItem copies those from an item.
        /// </summary>
        public PrintingTableTitleItem TableTitleItem
        {
            get
            {
                return _tableTitleItem;
            }
            set
            {
                if (_tableTitleItem != value)
                {
                    _tableTitleItem = value;
                    OnPropertyChanged(() => TableTitleItem);
                }
            }
        }
        /// <summary>
        /// The equality check skips both the write into the item and the change notice when the
        /// same string is assigned again.
        /// </summary>
        public string LeftTableTitleLabel
        {
            get
            {
                return _leftTableTitleLabel;
            }
            set
            {
                if (_leftTableTitleLabel != value)
                {
                    _leftTableTitleLabel = value;
                    // Keeps the model in step with the edit, so the item returned by
                    // GetTableTitleItem carries the new label without a separate save step.
                    TableTitleItem.LeftTableTitle.Label = _leftTableTitleLabel;
                    OnPropertyChanged(() => LeftTableTitleLabel);
                }
            }
        }

        /// <summary>
        /// Same pattern as the left title: compare, cache, write into CenterTableTitle.Label, then
        /// notify.
        /// </summary>
        public string CenterTableTitleLabel
        {
            get
            {
                return _centerTableTitleLabel;
            }
            set
            {
                if (_centerTableTitleLabel != value)
                {
                    _centerTableTitleLabel = value;
                    TableTitleItem.CenterTableTitle.Label = _centerTableTitleLabel;
                    OnPropertyChanged(() => CenterTableTitleLabel);
                }
            }
        }

        /// <summary>
        /// Same pattern as the left title, writing into RightTableTitle.Label.
        /// </summary>
        public string RightTableTitleLabel
        {
            get
            {
                return _rightTableTitleLabel;
            }
            set
            {
                if (_rightTableTitleLabel != value)
                {
                    _rightTableTitleLabel = value;
                    TableTitleItem.RightTableTitle.Label = _rightTableTitleLabel;
                    OnPropertyChanged(() => RightTableTitleLabel);
                }
            }
        }

        /// <summary>
        /// Writes into CenterTableData.Label; assigning null stores null in both the field and the
        /// item.
        /// </summary>
        public string CenterTableDataLabel
        {
            get
            {
                return _centerTableDataLabel;
            }
            set
            {
                if (_centerTableDataLabel != value)
                {
                    _centerTableDataLabel = value;
                    TableTitleItem.CenterTableData.Label = _centerTableDataLabel;
                    OnPropertyChanged(() => CenterTableDataLabel);
                }
            }
        }

        /// <summary>
        /// Writes into CenterTableFootnote.Label under the same compare-then-notify rule.
        /// </summary>
        public string CenterTableFootnoteLabel
        {
            get
            {
                return _centerTableFootnoteLabel;
            }
            set
            {
                if (_centerTableFootnoteLabel != value)
                {
                    _centerTableFootnoteLabel = value;
                    TableTitleItem.CenterTableFootnote.Label = _centerTableFootnoteLabel;
                    OnPropertyChanged(() => CenterTableFootnoteLabel);
                }
            }
        }

        /// <summary>
        /// Unlike the label setters there is no equality check and nothing is written into the
        /// item, so a color chosen here stays in this view model.
        /// </summary>
        public Color LeftTableTitleColor
        {
            get
            {
                return _leftTableTitleColor;
            }
            set
            {
                _leftTableTitleColor = value;
                // Only the brush is announced, because the view binds to the brush rather than to
                // the raw System.Drawing color.
                OnPropertyChanged(() => LeftTableTitleBrush);
            }
        }
        /// <summary>
        /// Built on every read by converting the cached color and looking it up through BrushCache,
        /// so the view sees a new color as soon as the change notice fires.
        /// </summary>
        public Brush LeftTableTitleBrush
        {
            get
            {
                return BrushCache.Get(ConvertColor(_leftTableTitleColor));
            }
        }
        /// <summary>
        /// Same as the left title color: caches the value and announces only CenterTableTitleBrush.
        /// </summary>
        public Color CenterTableTitleColor
        {
            get
            {
                return _centerTableTitleColor;
            }
            set
            {
                _centerTableTitleColor = value;
                OnPropertyChanged(() => CenterTableTitleBrush);
            }
        }
        public Brush CenterTableTitleBrush
        {
            get
            {
                return BrushCache.Get(ConvertColor(_centerTableTitleColor));
            }
        }

        /// <summary>
        /// Caches the value and announces only RightTableTitleBrush.
        /// </summary>
        public Color RightTableTitleColor
        {
            get
            {
                return _rightTableTitleColor;
            }
            set
            {
                _rightTableTitleColor = value;
                OnPropertyChanged(() => RightTableTitleBrush);
            }
        }
        public Brush RightTableTitleBrush
        {
            get
            {
                return BrushCache.Get(ConvertColor(_rightTableTitleColor));
            }
        }

        /// <summary>
        /// Caches the value and announces only CenterTableDataBrush.
        /// </summary>
        public Color CenterTableDataColor
        {
            get { return _centerTableDataColor; }
            set
            {
                _centerTableDataColor = value;
                OnPropertyChanged(() => CenterTableDataBrush);
            }
        }
        public Brush CenterTableDataBrush
        {
            get
            {
                return BrushCache.Get(ConvertColor(_centerTableDataColor));
            }
        }

        /// <summary>
        /// Caches the value and announces only CenterTableFootnoteBrush.
        /// </summary>
        public Color CenterTableFootnoteColor
        {
            get { return _centerTableFootnoteColor; }
            set
            {
                _centerTableFootnoteColor = value;
                OnPropertyChanged(() => CenterTableFootnoteBrush);
            }
        }

        public Brush CenterTableFootnoteBrush
        {
            get
            {
                return BrushCache.Get(ConvertColor(_centerTableFootnoteColor));
            }
        }

        /// <summary>
        /// A single font assignment fans out into five change notices, one for each WPF property
        /// derived from it; the font is not written into the item.
        /// </summary>
        public Font LeftTableTitleFont
        {
            get
            {
                return _leftTableTitleFont;
            }
            set
            {
                _leftTableTitleFont = value;
                OnPropertyChanged(() => LeftTableTitleFontFamily);
                OnPropertyChanged(() => LeftTableTitleFontSize);
                OnPropertyChanged(() => LeftTableTitleFontStyle);
                OnPropertyChanged(() => LeftTableTitleFontWeight);
                OnPropertyChanged(() => LeftTableTitleTextDecorations);
            }
        }
        /// <summary>
        /// Unlike the size getter this reads Name without a null check, so the font must be set
        /// before a binding reads the family.
        /// </summary>
        public FontFamily LeftTableTitleFontFamily
        {
            get
            {
                return new FontFamily(_leftTableTitleFont.Name);
            }
        }
        public float LeftTableTitleFontSize
        {
            get
            {
                // A null font yields size 0 rather than an exception.
                return _leftTableTitleFont?.Size ?? 0f;
            }
        }
        /// <summary>
        /// For example a Bold|Italic font gives Italic here and Bold from the weight getter below.
        /// </summary>
        public FontStyle LeftTableTitleFontStyle
        {
            get
            {
                return GetFontStyle(_leftTableTitleFont);
            }
        }
        public FontWeight LeftTableTitleFontWeight
        {
            get
            {
                return GetFontWeight(_leftTableTitleFont);
            }
        }
        /// <summary>
        /// Returns null for a null font and otherwise a new collection, which is empty for a font
        /// with neither underline nor strikeout.
        /// </summary>
        public TextDecorationCollection LeftTableTitleTextDecorations
        {
            get
            {
                return GetTextDecorations(_leftTableTitleFont);
            }
        }

        /// <summary>
        /// Same fan-out as the left title font, raising the five CenterTableTitle derived
        /// properties.
        /// </summary>
        public Font CenterTableTitleFont
        {
            get
            {
                return _centerTableTitleFont;
            }
            set
            {
                _centerTableTitleFont = value;
                OnPropertyChanged(() => CenterTableTitleFontFamily);
                OnPropertyChanged(() => CenterTableTitleFontSize);
                OnPropertyChanged(() => CenterTableTitleFontStyle);
                OnPropertyChanged(() => CenterTableTitleFontWeight);
                OnPropertyChanged(() => CenterTableTitleTextDecorations);
            }
        }
        /// <summary>
        /// Like the other family getters, this needs a non-null font.
        /// </summary>
        public FontFamily CenterTableTitleFontFamily
        {
            get
            {
                return new FontFamily(_centerTableTitleFont.Name);
            }
        }
        public float CenterTableTitleFontSize
        {
            get
            {
                return _centerTableTitleFont?.Size ?? 0f;
            }
        }
        public FontStyle CenterTableTitleFontStyle
        {
            get
            {
                return GetFontStyle(_centerTableTitleFont);
            }
        }
        public FontWeight CenterTableTitleFontWeight
        {
            get
            {
                return GetFontWeight(_centerTableTitleFont);
            }
        }
        public TextDecorationCollection CenterTableTitleTextDecorations
        {
            get
            {
                return GetTextDecorations(_centerTableTitleFont);
            }
        }

        /// <summary>
        /// Same fan-out for the right title font.
        /// </summary>
        public Font RightTableTitleFont
        {
            get
            {
                return _rightTableTitleFont;
            }
            set
            {
                _rightTableTitleFont = value;
                OnPropertyChanged(() => RightTableTitleFontFamily);
                OnPropertyChanged(() => RightTableTitleFontSize);
                OnPropertyChanged(() => RightTableTitleFontStyle);
                OnPropertyChanged(() => RightTableTitleFontWeight);
                OnPropertyChanged(() => RightTableTitleTextDecorations);
            }
        }
        public FontFamily RightTableTitleFontFamily
        {
            get
            {
                return new FontFamily(_rightTableTitleFont.Name);
            }
        }
        public float RightTableTitleFontSize
        {
            get
            {
                return _rightTableTitleFont?.Size ?? 0f;
            }
        }
        public FontStyle RightTableTitleFontStyle
        {
            get
            {
                return GetFontStyle(_rightTableTitleFont);
            }
        }
        public FontWeight RightTableTitleFontWeight
        {
            get
            {
                return GetFontWeight(_rightTableTitleFont);
            }
        }
        public TextDecorationCollection RightTableTitleTextDecorations
        {
            get
            {
                return GetTextDecorations(_rightTableTitleFont);
            }
        }

        /// <summary>
        /// Same fan-out for the center data font.
        /// </summary>
        public Font CenterTableDataFont
        {
            get
            {
                return _centerTableDataFont;
            }
            set
            {
                _centerTableDataFont = value;
                OnPropertyChanged(() => CenterTableDataFontFamily);
                OnPropertyChanged(() => CenterTableDataFontSize);
                OnPropertyChanged(() => CenterTableDataFontStyle);
                OnPropertyChanged(() => CenterTableDataFontWeight);
                OnPropertyChanged(() => CenterTableDataTextDecorations);
            }
        }
        public FontFamily CenterTableDataFontFamily
        {
            get
            {
                return new FontFamily(_centerTableDataFont.Name);
            }
        }
        public float CenterTableDataFontSize
        {
            get
            {
                return _centerTableDataFont?.Size ?? 0f;
            }
        }
        public FontStyle CenterTableDataFontStyle
        {
            get
            {
                return GetFontStyle(_centerTableDataFont);
            }
        }
        public FontWeight CenterTableDataFontWeight
        {
            get
            {
                return GetFontWeight(_centerTableDataFont);
            }
        }
        public TextDecorationCollection CenterTableDataTextDecorations
        {
            get
            {
                return GetTextDecorations(_centerTableDataFont);
            }
        }

        /// <summary>
        /// Same fan-out for the center footnote font.
        /// </summary>
        public Font CenterTableFootnoteFont
        {
            get
            {
                return _centerTableFootnoteFont;
            }
            set
            {
                _centerTableFootnoteFont = value;
                OnPropertyChanged(() => CenterTableFootnoteFontFamily);
                OnPropertyChanged(() => CenterTableFootnoteFontSize);
                OnPropertyChanged(() => CenterTableFootnoteFontStyle);
                OnPropertyChanged(() => CenterTableFootnoteFontWeight);
                OnPropertyChanged(() => CenterTableFootnoteTextDecorations);
            }
        }
        public FontFamily CenterTableFootnoteFontFamily
        {
            get
            {
                return new FontFamily(_centerTableFootnoteFont.Name);
            }
        }
        public float CenterTableFootnoteFontSize
        {
            get
            {
                return _centerTableFootnoteFont?.Size ?? 0f;
            }
        }
        public FontStyle CenterTableFootnoteFontStyle
        {
            get
            {
                return GetFontStyle(_centerTableFootnoteFont);
            }
        }
        public FontWeight CenterTableFootnoteFontWeight
        {
            get
            {
                return GetFontWeight(_centerTableFootnoteFont);
            }
        }
        public TextDecorationCollection CenterTableFootnoteTextDecorations
        {
            get
            {
                return GetTextDecorations(_centerTableFootnoteFont);
            }
        }

        #endregion

        /// <summary>
        /// Assigns the fields directly, so no change notice is raised; a view that is already bound
        /// is not told about the reload.
        /// </summary>
        public void SetTableTitleItem(PrintingTableTitleItem tableTitle, bool setFontColor)
        {
            _tableTitleItem = tableTitle;
            // Labels are read from the item's own label properties before SetFontColor runs, while
            // fonts and colors are read after it.
            _leftTableTitleLabel = _tableTitleItem.LeftTableTitleLabel;
            _centerTableTitleLabel = _tableTitleItem.CenterTableTitleLabel;
            _rightTableTitleLabel = _tableTitleItem.RightTableTitleLabel;
            _centerTableDataLabel = _tableTitleItem.CenterTableDataLabel;
            _centerTableFootnoteLabel = _tableTitleItem.CenterTableFootnoteLabel;
            // When requested, SetFontColor is applied to the item first so that the fonts and
            // colors copied next reflect what it sets.
            if (setFontColor)
            {
                _tableTitleItem.SetFontColor();
            }
            _leftTableTitleFont = _tableTitleItem.LeftTableTitle.Font;
            _centerTableTitleFont = _tableTitleItem.CenterTableTitle.Font;
            _rightTableTitleFont = _tableTitleItem.RightTableTitle.Font;
            _leftTableTitleColor = _tableTitleItem.LeftTableTitle.Color;
            _centerTableTitleColor = _tableTitleItem.CenterTableTitle.Color;
            _rightTableTitleColor = _tableTitleItem.RightTableTitle.Color;
            _centerTableDataFont = _tableTitleItem.CenterTableData.Font;
            // Reads through the tableTitle argument, which is the same object as _tableTitleItem
            // at this point.
            _centerTableDataColor = tableTitle.CenterTableData.Color;
            _centerTableFootnoteFont = _tableTitleItem.CenterTableFootnote.Font;
            _centerTableFootnoteColor = tableTitle.CenterTableFootnote.Color;
        }
        /// <summary>
        /// Returns the live model, including every label edit written through the setters but not
        /// fonts or colors changed here.
        /// </summary>
        public PrintingTableTitleItem GetTableTitleItem()
        {
            return _tableTitleItem;
        }

        /// <summary>
        /// Copies the four ARGB bytes one to one, e.g. a GDI color with A=255, R=0, G=128, B=255
        /// becomes the WPF color #FF0080FF.
        /// </summary>
        protected virtual System.Windows.Media.Color ConvertColor(System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Maps only the italic bit; every other style maps to Normal.
        /// </summary>
        protected virtual FontStyle GetFontStyle(System.Drawing.Font font)
        {
            if (font == null)
            {
                return FontStyles.Normal;
            }
            // Regular is the empty flag set, so this returns early before the bit test.
            if (font.Style == System.Drawing.FontStyle.Regular)
            {
                return FontStyles.Normal;
            }

            // Italic is a flag, so it is found alongside others: Italic|Underline also returns
            // Italic.
            if ((font.Style & System.Drawing.FontStyle.Italic) != 0)
            {
                return FontStyles.Italic;
            }

            // Reached for styles that have flags but no italic bit, such as Bold or Strikeout
            // alone.
            return FontStyles.Normal;
        }

        /// <summary>
        /// A null font counts as normal weight instead of throwing.
        /// </summary>
        protected virtual FontWeight GetFontWeight(System.Drawing.Font font)
        {
            if (font == null)
            {
                return FontWeights.Normal;
            }
            // Only the Bold flag matters; for example Bold|Italic gives Bold and Italic alone
            // gives Normal.
            return font.Bold ? FontWeights.Bold : FontWeights.Normal;
        }

        /// <summary>
        /// Returns null for a null font, not an empty collection.
        /// </summary>
        protected virtual TextDecorationCollection GetTextDecorations(System.Drawing.Font font)
        {
            if (font == null)
            {
                return null;
            }

            // A new collection is built on each call so underline and strikethrough can be
            // combined.
            var textDecorations = new System.Windows.TextDecorationCollection();

            // Takes the first decoration from WPF's predefined Underline collection; a font with
            // both Underline and Strikeout ends with two entries.
            if (font.Underline)
                textDecorations.Add(System.Windows.TextDecorations.Underline[0]);

            if (font.Strikeout)
                textDecorations.Add(System.Windows.TextDecorations.Strikethrough[0]);

            return textDecorations;
        }
    }
}
