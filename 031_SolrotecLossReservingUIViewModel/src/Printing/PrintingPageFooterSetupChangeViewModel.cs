/*
 * Lets a WPF view edit the left, center and right sections of a page footer item. It copies each
 * section's label, System.Drawing font and System.Drawing color into fields, then exposes them as
 * WPF brushes, font families, sizes, styles, weights and text decorations for binding. Both
 * constructors call SetPageFooterItem, which loads every field from the item without raising
 * change notifications, so a view that is already bound sees new values only when it re-reads the
 * properties. Label setters write through to the item's sections. Color and font setters only
 * update the copied field and notify the derived WPF properties.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;

namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
    /// <summary>
    /// Page footer setup change view model
    /// </summary>
    public class PrintingPageFooterSetupChangeViewModel : Prism.Mvvm.BindableBase
    {
        /// <summary>
        /// The item being edited; label setters write into its sections and GetPageFooterItem
        /// returns it.
        /// </summary>
        private PrintingPageFooterItem _pageFooterItem;
        /// <summary>
        /// Copies taken by SetPageFooterItem from the item's LeftLabel, CenterLabel and RightLabel
        /// properties.
        /// </summary>
        private string _leftPageFooterLabel;
        private string _centerPageFooterLabel;
        private string _rightPageFooterLabel;
        /// <summary>
        /// System.Drawing colors copied from each section; the WPF brush properties are computed
        /// from these on every read.
        /// </summary>
        private System.Drawing.Color _leftPageFooterColor;
        private System.Drawing.Color _centerPageFooterColor;
        private System.Drawing.Color _rightPageFooterColor;
        /// <summary>
        /// System.Drawing fonts copied from each section; when one is null, the size, style, weight
        /// and decoration getters fall back to defaults.
        /// </summary>
        private System.Drawing.Font _leftPageFooterFont;
        private System.Drawing.Font _centerPageFooterFont;
        private System.Drawing.Font _rightPageFooterFont;

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public PrintingPageFooterSetupChangeViewModel()
        {
            // Starts from a new item and passes true, so SetFontColor runs on it before its fonts
            // and colors are copied.
            SetPageFooterItem(new PrintingPageFooterItem(), true);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pageFooterItem"></param>
        /// <param name="setFontColor"></param>
        public PrintingPageFooterSetupChangeViewModel(PrintingPageFooterItem pageFooterItem, bool setFontColor = false)
        {
            // setFontColor defaults to false, so an existing item's fonts and colors are copied as
            // they are unless the caller asks otherwise.
            SetPageFooterItem(pageFooterItem, setFontColor);
        }

        #endregion

        #region Public

        #region Printer Page Settings

        /// <summary>
        /// Page footer item
        /// </summary>
        public PrintingPageFooterItem PageFooterItem
        {
            get
            {
                return _pageFooterItem;
            }

            // Replacing the item raises a change only for this property; the copied label, font
            // and color fields keep their old values until SetPageFooterItem loads them again.
            set
            {
                if (_pageFooterItem == value)
                    return;
                _pageFooterItem = value;
                OnPropertyChanged(() => PageFooterItem);
            }
        }

        /// <summary>
        /// Left page footer label
        /// </summary>
        public string LeftPageFooterLabel
        {
            get
            {
                return _leftPageFooterLabel;
            }
            set
            {
                // String equality skips unchanged text, so setting the same label again neither
                // writes to the item nor raises a change.
                if (_leftPageFooterLabel == value)
                    return;
                _leftPageFooterLabel = value;
                // Writes the edit into the left section of whichever item PageFooterItem currently
                // holds, which is the item GetPageFooterItem later returns.
                PageFooterItem.LeftPageFooter.Label = _leftPageFooterLabel;
                OnPropertyChanged(() => LeftPageFooterLabel);
            }
        }

        /// <summary>
        /// Center page footer label
        /// </summary>
        public string CenterPageFooterLabel
        {
            get
            {
                return _centerPageFooterLabel;
            }
            set
            {
                if (_centerPageFooterLabel == value)
                    return;
                _centerPageFooterLabel = value;
                // Same write-through as the left label, into the center section.
                PageFooterItem.CenterPageFooter.Label = _centerPageFooterLabel;
                OnPropertyChanged(() => CenterPageFooterLabel);
            }
        }

        /// <summary>
        /// Right page footer label
        /// </summary>
        public string RightPageFooterLabel
        {
            get
            {
                return _rightPageFooterLabel;
            }
            set
            {
                if (_rightPageFooterLabel == value)
                    return;
                _rightPageFooterLabel = value;
                // Same write-through as the left label, into the right section.
                PageFooterItem.RightPageFooter.Label = _rightPageFooterLabel;
                OnPropertyChanged(() => RightPageFooterLabel);
            }
        }

        /// <summary>
        /// Left page footer color
        /// </summary>
        public System.Drawing.Color LeftPageFooterColor
        {
            get
            {
                return _leftPageFooterColor;
            }
            // There is no equality check, so every assignment notifies. The notification names
            // LeftPageFooterBrush, so bindings to the brush re-read it, while bindings to this
            // property itself get no notification. The color is not copied back into the item's
            // section.
            set
            {
                _leftPageFooterColor = value;
                OnPropertyChanged(() => LeftPageFooterBrush);
            }
        }

        /// <summary>
        /// Left page footer brush
        /// </summary>
        public Brush LeftPageFooterBrush
        {
            get
            {
                // Converts to a WPF color through ConvertColor and asks BrushCache for the brush
                // on each read; no brush is stored in this class.
                return BrushCache.Get(ConvertColor(_leftPageFooterColor));
            }
        }

        /// <summary>
        /// Center page footer color
        /// </summary>
        public System.Drawing.Color CenterPageFooterColor
        {
            get
            {
                return _centerPageFooterColor;
            }
            set
            {
                // Like the left color setter: no equality check, and only the center brush is
                // notified.
                _centerPageFooterColor = value;
                OnPropertyChanged(() => CenterPageFooterBrush);
            }
        }

        /// <summary>
        /// Center page footer brush
        /// </summary>
        public Brush CenterPageFooterBrush
        {
            get
            {
                return BrushCache.Get(ConvertColor(_centerPageFooterColor));
            }
        }

        /// <summary>
        /// Right page footer color
        /// </summary>
        public System.Drawing.Color RightPageFooterColor
        {
            get
            {
                return _rightPageFooterColor;
            }
            set
            {
                // Like the left color setter: no equality check, and only the right brush is
                // notified.
                _rightPageFooterColor = value;
                OnPropertyChanged(() => RightPageFooterBrush);
            }
        }

        /// <summary>
        /// Right page footer brush
        /// </summary>
        public Brush RightPageFooterBrush
        {
            get
            {
                return BrushCache.Get(ConvertColor(_rightPageFooterColor));
            }
        }

        /// <summary>
        /// Left page footer font
        /// </summary>
        public System.Drawing.Font LeftPageFooterFont
        {
            get
            {
                return _leftPageFooterFont;
            }
            // Stores the font and notifies the five derived WPF properties but not this property
            // itself; the item's section font is left unchanged.
            set
            {
                _leftPageFooterFont = value;
                OnPropertyChanged(() => LeftPageFooterFontFamily);
                OnPropertyChanged(() => LeftPageFooterFontSize);
                OnPropertyChanged(() => LeftPageFooterFontStyle);
                OnPropertyChanged(() => LeftPageFooterFontWeight);
                OnPropertyChanged(() => LeftPageFooterTextDecorations);
            }
        }

        /// <summary>
        /// Left page footer font family
        /// </summary>
        public FontFamily LeftPageFooterFontFamily
        {
            get
            {
                // Builds a new WPF FontFamily from the font's name on each read.
                return new FontFamily(_leftPageFooterFont.Name);
            }
        }

        /// <summary>
        /// Left page footer font size
        /// </summary>
        public float LeftPageFooterFontSize
        {
            get
            {
                // Returns Font.Size as it is, in the font's own unit; a null font gives 0.
                if (_leftPageFooterFont != null)
                    return _leftPageFooterFont.Size;
                return 0;
            }
        }

        /// <summary>
        /// Left page footer font style
        /// </summary>
        public FontStyle LeftPageFooterFontStyle
        {
            get
            {
                // Italic flag only; bold, underline and strikeout are mapped by the weight and
                // decoration getters.
                return GetFontStyle(_leftPageFooterFont);
            }
        }

        /// <summary>
        /// Left page footer font weight
        /// </summary>
        public FontWeight LeftPageFooterFontWeight
        {
            get
            {
                return GetFontWeight(_leftPageFooterFont);
            }
        }

        /// <summary>
        /// Left page footer text decorations
        /// </summary>
        public TextDecorationCollection LeftPageFooterTextDecorations
        {
            get
            {
                // Null when no font is set, otherwise a new collection built on each read.
                return GetTextDecorations(_leftPageFooterFont);
            }
        }

        /// <summary>
        /// Center page footer font
        /// </summary>
        public System.Drawing.Font CenterPageFooterFont
        {
            get
            {
                return _centerPageFooterFont;
            }
            set
            {
                // Same five notifications as the left font setter, for the center section.
                _centerPageFooterFont = value;
                OnPropertyChanged(() => CenterPageFooterFontFamily);
                OnPropertyChanged(() => CenterPageFooterFontSize);
                OnPropertyChanged(() => CenterPageFooterFontStyle);
                OnPropertyChanged(() => CenterPageFooterFontWeight);
                OnPropertyChanged(() => CenterPageFooterTextDecorations);
            }
        }

        /// <summary>
        /// Center page footer font family
        /// </summary>
        public FontFamily CenterPageFooterFontFamily
        {
            get
            {
                return new FontFamily(_centerPageFooterFont.Name);
            }
        }

        /// <summary>
        /// Center page footer font size
        /// </summary>
        public float CenterPageFooterFontSize
        {
            get
            {
                if (_centerPageFooterFont != null)
                    return _centerPageFooterFont.Size;
                return 0;
            }
        }

        /// <summary>
        /// Center page footer font style
        /// </summary>
        public FontStyle CenterPageFooterFontStyle
        {
            get
            {
                return GetFontStyle(_centerPageFooterFont);
            }
        }

        /// <summary>
        /// Center page footer font weight
        /// </summary>
        public FontWeight CenterPageFooterFontWeight
        {
            get
            {
                return GetFontWeight(_centerPageFooterFont);
            }
        }

        /// <summary>
        /// Center page footer text decorations
        /// </summary>
        public TextDecorationCollection CenterPageFooterTextDecorations
        {
            get
            {
                return GetTextDecorations(_centerPageFooterFont);
            }
        }

        /// <summary>
        /// Right page footer font
        /// </summary>
        public System.Drawing.Font RightPageFooterFont
        {
            get
            {
                return _rightPageFooterFont;
            }
            set
            {
                // Same five notifications as the left font setter, for the right section.
                _rightPageFooterFont = value;
                OnPropertyChanged(() => RightPageFooterFontFamily);
                OnPropertyChanged(() => RightPageFooterFontSize);
                OnPropertyChanged(() => RightPageFooterFontStyle);
                OnPropertyChanged(() => RightPageFooterFontWeight);
                OnPropertyChanged(() => RightPageFooterTextDecorations);
            }
        }

        /// <summary>
        /// Right page footer font family
        /// </summary>
        public FontFamily RightPageFooterFontFamily
        {
            get
            {
                return new FontFamily(_rightPageFooterFont.Name);
            }
        }

        /// <summary>
        /// Right page footer font size
        /// </summary>
        public float RightPageFooterFontSize
        {
            get
            {
                if (_rightPageFooterFont != null)
                    return _rightPageFooterFont.Size;
                return 0;
            }
        }

        /// <summary>
        /// Right page footer font style
        /// </summary>
        public FontStyle RightPageFooterFontStyle
        {
            get
            {
                return GetFontStyle(_rightPageFooterFont);
            }
        }

        /// <summary>
        /// Right page footer font weight
        /// </summary>
        public FontWeight RightPageFooterFontWeight
        {
            get
            {
                return GetFontWeight(_rightPageFooterFont);
            }
        }

        /// <summary>
        /// Right page footer text decorations
        /// </summary>
        public TextDecorationCollection RightPageFooterTextDecorations
        {
            get
            {
                return GetTextDecorations(_rightPageFooterFont);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Set page footer item
        /// </summary>
        /// <param name="pageFooterItem"></param>
        /// <param name="setFontColor"></param>
        public void SetPageFooterItem(PrintingPageFooterItem pageFooterItem, bool setFontColor)
        {
            // Assigns fields directly instead of going through the property setters, so no change
            // notifications are raised and nothing is written back to the item.
            _pageFooterItem = pageFooterItem;
            _leftPageFooterLabel = _pageFooterItem.LeftLabel;
            _centerPageFooterLabel = _pageFooterItem.CenterLabel;
            _rightPageFooterLabel = _pageFooterItem.RightLabel;
            // Labels are read before the optional SetFontColor call, and fonts and colors after
            // it, so the fonts and colors copied below reflect whatever that call sets on the
            // item.
            if (setFontColor)
                _pageFooterItem.SetFontColor();
            // Each section object is dereferenced here, so the item must have all three sections
            // set or this throws.
            _leftPageFooterFont = _pageFooterItem.LeftPageFooter.Font;
            _centerPageFooterFont = _pageFooterItem.CenterPageFooter.Font;
            _rightPageFooterFont = _pageFooterItem.RightPageFooter.Font;
            _leftPageFooterColor = _pageFooterItem.LeftPageFooter.Color;
            _centerPageFooterColor = _pageFooterItem.CenterPageFooter.Color;
            _rightPageFooterColor = _pageFooterItem.RightPageFooter.Color;
        }

        /// <summary>
        /// Get page footer item
        /// </summary>
        /// <returns></returns>
        public PrintingPageFooterItem GetPageFooterItem()
        {
            // Returns the item itself, including label edits written through by the label setters;
            // color and font edits live only in this view model's properties.
            return _pageFooterItem;
        }

        #endregion

        #endregion

        #region Protected

        /// <summary>
        /// Convert color
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        protected virtual System.Windows.Media.Color ConvertColor(System.Drawing.Color color)
        {
            // Copies the four ARGB channels one to one, for example A=255, R=0, G=128, B=255 gives
            // the same opaque color in WPF. The method is virtual so a subclass can change the
            // mapping.
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Maps only the Italic bit. Null or Regular gives Normal, and any style with the Italic
        /// bit gives Italic, for example Bold|Italic gives Italic. Any other style, such as
        /// Bold|Underline, falls through to Normal.
        /// </summary>
        protected virtual FontStyle GetFontStyle(System.Drawing.Font font)
        {
            if (font == null)
                return FontStyles.Normal;

            if (font.Style == System.Drawing.FontStyle.Regular)
                return FontStyles.Normal;
            else if ((font.Style & System.Drawing.FontStyle.Italic) != 0)
                return FontStyles.Italic;

            return FontStyles.Normal;
        }

        /// <summary>
        /// Null gives Normal; otherwise the font's Bold flag chooses between Bold and Normal, so no
        /// other WPF weight is ever produced.
        /// </summary>
        protected virtual FontWeight GetFontWeight(System.Drawing.Font font)
        {
            if (font == null)
                return FontWeights.Normal;

            return (font.Bold) ? FontWeights.Bold : FontWeights.Normal;
        }

        /// <summary>
        /// A null font returns null, which leaves the bound text without decorations. Otherwise the
        /// method adds the first entry of WPF's Underline and Strikethrough sets for each flag that
        /// is on. For example, Underline|Strikeout gives two entries, and a font with neither flag
        /// gives an empty collection.
        /// </summary>
        protected virtual TextDecorationCollection GetTextDecorations(System.Drawing.Font font)
        {
            if (font == null)
                return null;

            // A new collection lets both decorations be combined instead of returning one of WPF's
            // shared static sets.
            var tc = new TextDecorationCollection();
            if (font.Underline)
                tc.Add(TextDecorations.Underline[0]);
            if (font.Strikeout)
                tc.Add(TextDecorations.Strikethrough[0]);
            return tc;
        }

        #endregion
    }
}
