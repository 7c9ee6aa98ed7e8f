/*
 * Backs a print setup editor for the centre table-data text. It copies the label, font and color
 * of a PrintingTableDataItem into its own fields and exposes them, along with a WPF brush, font
 * family, size, style, weight and decorations derived from the System.Drawing font and color. Both
 * constructors load the item through SetTableDataItem before anything else reads the cached
 * fields. Only a label edit is written back to the item; color and font edits update the cached
 * fields and raise change notifications for the derived WPF properties.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
    using System.Drawing;
    using Solrotec.LossReserving.UI.Common;
    using Solrotec.LossReserving.UI.ViewModel.Model.Printing;

    using Prism.Mvvm;

    using System.Windows;
    using System.Windows.Media;

    using Brush = System.Windows.Media.Brush;
    using Color = System.Windows.Media.Color;
    using FontFamily = System.Windows.Media.FontFamily;
    using FontStyle = System.Windows.FontStyle;

    public class PrintingTableDataSetupChangeViewModel : BindableBase
    {
        /// <summary>
        /// Item being edited; the three fields below are snapshots read from it by
        /// SetTableDataItem.
        /// </summary>
        private PrintingTableDataItem _tableDataItem;

        private string _centerTableDataLabel;
        private System.Drawing.Color _centerTableDataColor;
        private Font _centerTableDataFont;

        /// <summary>
        /// Starts from a new item and has SetFontColor applied to it before its font and color are
        /// read.
        /// </summary>
        public PrintingTableDataSetupChangeViewModel()
        {
            SetTableDataItem(new PrintingTableDataItem(), true);
        }

        public PrintingTableDataSetupChangeViewModel(PrintingTableDataItem tableData, bool setFontColor = false)
        {
            SetTableDataItem(tableData, setFontColor);
        }

        public PrintingTableDataItem TableDataItem
        {
            get => _tableDataItem;

            // Replacing the item here does not re-read the cached label, font or color, so those
            // still come from the item last passed to SetTableDataItem.
            set
            {
                if (_tableDataItem == value)
                {
                    return;
                }

                _tableDataItem = value;
                OnPropertyChanged(() => TableDataItem);
            }
        }

        public string CenterTableDataLabel
        {
            get => _centerTableDataLabel;
            // Writes through to the item's CenterTableData.Label, so the item keeps the edited
            // text; an unchanged value returns early and raises nothing.
            set
            {
                if (_centerTableDataLabel == value)
                {
                    return;
                }

                _centerTableDataLabel = value;
                TableDataItem.CenterTableData.Label = _centerTableDataLabel;
                OnPropertyChanged(() => CenterTableDataLabel);
            }
        }

        public System.Drawing.Color CenterTableDataColor
        {
            get => _centerTableDataColor;
            // No equality check; it raises the notification for CenterTableDataBrush, the property
            // that renders this color.
            set
            {
                _centerTableDataColor = value;
                OnPropertyChanged(() => CenterTableDataBrush);
            }
        }

        /// <summary>
        /// A System.Drawing color with A=255, R=200, G=0, B=0 converts to the WPF color with the
        /// same channels, and the brush for it is taken from BrushCache.
        /// </summary>
        public Brush CenterTableDataBrush => BrushCache.Get(ConvertColor(_centerTableDataColor));

        public Font CenterTableDataFont
        {
            get => _centerTableDataFont; 
            // Each assignment raises all five derived font properties, because any of them can
            // differ between two fonts.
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

        /// <summary>
        /// With no font, the family is null and the size is 0.
        /// </summary>
        public FontFamily CenterTableDataFontFamily => _centerTableDataFont == null ? null : new FontFamily(_centerTableDataFont.Name);

        public float CenterTableDataFontSize => _centerTableDataFont?.Size ?? 0;

        public FontStyle CenterTableDataFontStyle => GetFontStyle(_centerTableDataFont);

        public FontWeight CenterTableDataFontWeight => GetFontWeight(_centerTableDataFont);

        public TextDecorationCollection CenterTableDataTextDecorations => GetTextDecorations(_centerTableDataFont);

        /// <summary>
        /// Raises no change notifications, and a null tableData throws at the first dereference.
        /// SetFontColor runs before the font and color are read, so the cached values hold its
        /// result.
        /// </summary>
        public void SetTableDataItem(PrintingTableDataItem tableData, bool setFontColor)
        {
            _tableDataItem = tableData;
            _centerTableDataLabel = _tableDataItem.CenterTableDataLabel;

            if (setFontColor)
            {
                _tableDataItem.SetFontColor();
            }

            _centerTableDataFont = _tableDataItem.CenterTableData.Font;
            _centerTableDataColor = _tableDataItem.CenterTableData.Color;
        }

        /// <summary>
        /// Copies the four 8-bit channels unchanged from the System.Drawing color to the WPF color.
        /// </summary>
        protected virtual Color ConvertColor(System.Drawing.Color color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Only the Italic flag matters here: Bold|Italic gives Italic, while Bold or Underline
        /// alone gives Normal.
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

        protected virtual FontWeight GetFontWeight(Font font)
        {
            if (font == null)
            {
                return FontWeights.Normal;
            }

            return font.Bold ? FontWeights.Bold : FontWeights.Normal;
        }

        /// <summary>
        /// A null font yields null. Otherwise the result is a collection that may be empty or hold
        /// both underline and strikethrough, each taken as the first entry of the predefined WPF
        /// collection.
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
