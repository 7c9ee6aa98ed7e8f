/*
 * Backs a print setup editor for the centre table-footnote text. It loads the label, font and
 * color from a PrintingTableFootnoteItem into cached fields and turns the System.Drawing font and
 * color into WPF brush, family, size, style, weight and decoration values for binding. The
 * constructors run SetTableFootnoteItem first, which fills the cache. Label edits are also stored
 * on the item's CenterTableFootnote, while font and color edits only change the cache and raise
 * notifications for the derived properties.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
    using Solrotec.LossReserving.UI.Common;
    using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
    using Prism.Mvvm;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Media;

    using Brush = System.Windows.Media.Brush;
    using Color = System.Windows.Media.Color;
    using FontFamily = System.Windows.Media.FontFamily;
    using FontStyle = System.Windows.FontStyle;

    public class PrintingTableFootnoteSetupChangeViewModel : BindableBase
    {
        /// <summary>
        /// Source item; the label, color and font fields are copies read from it when
        /// SetTableFootnoteItem runs.
        /// </summary>
        private PrintingTableFootnoteItem _tableFootnoteItem;

        private string _centerTableFootnoteLabel;
        private System.Drawing.Color _centerTableFootnoteColor;
        private Font _centerTableFootnoteFont;

        /// <summary>
        /// Uses a fresh item and applies SetFontColor to it before its font and color are cached.
        /// </summary>
        public PrintingTableFootnoteSetupChangeViewModel()
        {
            SetTableFootnoteItem(new PrintingTableFootnoteItem(), true);
        }

        public PrintingTableFootnoteSetupChangeViewModel(PrintingTableFootnoteItem tableFootnote, bool setFontColor = false)
        {
            SetTableFootnoteItem(tableFootnote, setFontColor);
        }

        public PrintingTableFootnoteItem TableFootnoteItem
        {
            get => _tableFootnoteItem;

            // Swapping the item does not refresh the cached label, font or color.
            set
            {
                if (_tableFootnoteItem == value)
                {
                    return;
                }

                _tableFootnoteItem = value;
                OnPropertyChanged(() => TableFootnoteItem);
            }
        }

        public string CenterTableFootnoteLabel
        {
            get => _centerTableFootnoteLabel;
            // Equal values return without notifying; a new label is stored both here and on
            // TableFootnoteItem.CenterTableFootnote.Label.
            set
            {
                if (_centerTableFootnoteLabel == value)
                {
                    return;
                }

                _centerTableFootnoteLabel = value;
                TableFootnoteItem.CenterTableFootnote.Label = _centerTableFootnoteLabel;
                OnPropertyChanged(() => CenterTableFootnoteLabel);
            }
        }

        public System.Drawing.Color CenterTableFootnoteColor
        {
            get => _centerTableFootnoteColor;
            // Assigns without comparing and notifies CenterTableFootnoteBrush so the rendered
            // color updates.
            set
            {
                _centerTableFootnoteColor = value;
                OnPropertyChanged(() => CenterTableFootnoteBrush);
            }
        }

        /// <summary>
        /// The brush for the converted WPF color comes from BrushCache; for example, channels
        /// A=128, R=0, G=0, B=255 carry over unchanged.
        /// </summary>
        public Brush CenterTableFootnoteBrush => BrushCache.Get(ConvertColor(_centerTableFootnoteColor));

        public Font CenterTableFootnoteFont
        {
            get => _centerTableFootnoteFont;
            // Notifies all five font-derived properties together on every assignment.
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

        /// <summary>
        /// Unlike the family getter for table data, a missing font falls back to the system message
        /// font family here rather than null, while the size still falls back to 0.
        /// </summary>
        public FontFamily CenterTableFootnoteFontFamily => _centerTableFootnoteFont == null
            ? System.Windows.SystemFonts.MessageFontFamily
            : new FontFamily(_centerTableFootnoteFont.Name);

        public float CenterTableFootnoteFontSize => _centerTableFootnoteFont?.Size ?? 0;

        public FontStyle CenterTableFootnoteFontStyle => GetFontStyle(_centerTableFootnoteFont);

        public FontWeight CenterTableFootnoteFontWeight => GetFontWeight(_centerTableFootnoteFont);

        public TextDecorationCollection CenterTableFootnoteTextDecorations => GetTextDecorations(_centerTableFootnoteFont);

        /// <summary>
        /// Order matters: SetFontColor runs before the font and color are copied, so the cache
        /// reflects its changes. No notifications are raised, and a null tableFootnote throws.
        /// </summary>
        public void SetTableFootnoteItem(PrintingTableFootnoteItem tableFootnote, bool setFontColor)
        {
            _tableFootnoteItem = tableFootnote;
            _centerTableFootnoteLabel = _tableFootnoteItem.CenterTableFootnoteLabel;

            if (setFontColor)
            {
                _tableFootnoteItem.SetFontColor();
            }

            _centerTableFootnoteFont = _tableFootnoteItem.CenterTableFootnote.Font;
            _centerTableFootnoteColor = _tableFootnoteItem.CenterTableFootnote.Color;
        }

        /// <summary>
        /// Builds the WPF color from the same alpha, red, green and blue bytes.
        /// </summary>
        protected virtual Color ConvertColor(System.Drawing.Color color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Maps to Italic whenever the Italic flag is set, even combined with Bold; every other
        /// style, including Regular, maps to Normal.
        /// </summary>
        protected virtual FontStyle GetFontStyle(Font font)
        {
            if (font == null)
            {
                return FontStyles.Normal;
            }

            if (font.Style == System.Drawing.FontStyle.Regular)
            {
                return FontStyles.Normal;
            }

            if ((font.Style & System.Drawing.FontStyle.Italic) != 0)
            {
                return FontStyles.Italic;
            }

            return FontStyles.Normal;
        }

        /// <summary>
        /// Uses the font's Bold flag alone; a null font gives Normal.
        /// </summary>
        protected virtual FontWeight GetFontWeight(Font font)
        {
            if (font == null)
            {
                return FontWeights.Normal;
            }

            return font.Bold ? FontWeights.Bold : FontWeights.Normal;
        }

        /// <summary>
        /// Returns null for no font; otherwise a new collection holding underline, strikethrough,
        /// both or neither, each copied from the first entry of the predefined WPF decorations.
        /// </summary>
        protected virtual TextDecorationCollection GetTextDecorations(Font font)
        {
            if (font == null)
            {
                return null;
            }

            var textDecorations = new TextDecorationCollection();

            if (font.Underline)
            {
                textDecorations.Add(System.Windows.TextDecorations.Underline[0]);
            }

            if (font.Strikeout)
            {
                textDecorations.Add(System.Windows.TextDecorations.Strikethrough[0]);
            }

            return textDecorations;
        }
    }
}
