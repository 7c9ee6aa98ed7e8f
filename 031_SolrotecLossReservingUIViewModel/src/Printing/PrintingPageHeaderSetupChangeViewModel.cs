/*
 * Backs a page-header setup dialog: it holds left, center and right header labels, colors and
 * fonts taken from a PrintingPageHeaderItem and exposes them in WPF form for binding.
 * SetPageHeaderItem, called by both constructors, copies the item's labels, fonts and colors into
 * private fields without raising notifications. Label setters write through to the item's header
 * parts, while color and font setters only replace the local field and notify the derived WPF
 * properties. The derived Brush, FontFamily, size, style, weight and decoration properties convert
 * the System.Drawing values on every read through the protected virtual helpers at the end.
 */
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Prism.Mvvm;
using System;
using System.Drawing;
using Brush = System.Windows.Media.Brush;
using FontFamily = System.Windows.Media.FontFamily;

namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
    public class PrintingPageHeaderSetupChangeViewModel : 
        BindableBase
    {
        /// <summary>
        /// The item whose header parts receive label edits; GetPageHeaderItem returns this same
        /// instance.
        /// </summary>
        private PrintingPageHeaderItem _pageHeaderItem = null;
        private string _leftPageHeaderLabel  = null;
        private string _centerPageHeaderLabel = null;        
        private string _rightPageHeaderLabel = null;
        private Color _leftPageHeaderColor;
        private Color _centerPageHeaderColor;
        private Color _rightPageHeaderColor;
        /// <summary>
        /// Font fields may be null; the size, style, weight and decoration properties each handle a
        /// null font.
        /// </summary>
        private Font _leftPageHeaderFont;
        private Font _centerPageHeaderFont;
        private Font _rightPageHeaderFont;
        
        /// <summary>
        /// Starts from a new PrintingPageHeaderItem and asks it to set its font and color before
        /// the fields are read from it.
        /// </summary>
        public PrintingPageHeaderSetupChangeViewModel()
        {
            SetPageHeaderItem(new PrintingPageHeaderItem(), true);
        }
        /// <summary>
        /// By default the given item's fonts and colors are read as they are; passing setFontColor
        /// as true calls SetFontColor on the item first.
        /// </summary>
        public PrintingPageHeaderSetupChangeViewModel(PrintingPageHeaderItem pageHeaderItem, bool setFontColor = false)
        {
            SetPageHeaderItem(pageHeaderItem, setFontColor);
        }
        #region Public Properties

        /// <summary>
        /// Read from the ObjectManager singleton on each access rather than stored in this view
        /// model.
        /// </summary>
        public ProjectViewModel ProjectViewModel { get { return ObjectManager.Instance.ProjectModel; } }
        public PrintingPageHeaderItem PageHeaderItem
        {
            get
            {
                return _pageHeaderItem;
            }

            set
            {
                // Assigning the same instance returns early without notification. A newly assigned
                // item does not reload the label, font and color fields; SetPageHeaderItem does
                // that.
                if (_pageHeaderItem == value) return;

                _pageHeaderItem = value;
                this.OnPropertyChanged(() => PageHeaderItem);
            }
        }
        public String LeftPageHeaderLabel
        {
            get
            {
                return _leftPageHeaderLabel;
            }

            set
            {
                // An equal string skips the update; a new value goes to both the field and the
                // item's left header part, so PageHeaderItem must be non-null here.
                if (_leftPageHeaderLabel == value) return;

                _leftPageHeaderLabel = value;
                PageHeaderItem.LeftPageHeader.Label = _leftPageHeaderLabel;
                this.OnPropertyChanged(() => LeftPageHeaderLabel);
            }
        }
        public String CenterPageHeaderLabel
        {
            get
            {
                return _centerPageHeaderLabel;
            }

            set
            {
                if (_centerPageHeaderLabel == value) return;

                _centerPageHeaderLabel = value;
                // Same pattern as the left label, writing to the item's center header part.
                PageHeaderItem.CenterPageHeader.Label = _centerPageHeaderLabel;
                this.OnPropertyChanged(() => CenterPageHeaderLabel);
            }
        }
        public String RightPageHeaderLabel
        {
            get
            {
                return _rightPageHeaderLabel;
            }

            set
            {
                if (_rightPageHeaderLabel == value) return;

                _rightPageHeaderLabel = value;
                // Same pattern as the left label, writing to the item's right header part.
                PageHeaderItem.RightPageHeader.Label = _rightPageHeaderLabel;
                this.OnPropertyChanged(() => RightPageHeaderLabel);
            }
        }
        public Color LeftPageHeaderColor
        {
            get
            {
                return _leftPageHeaderColor;
            }

            set
            {
                // Only the field changes, with no equality check; the notification names
                // LeftPageHeaderBrush because the view binds to the brush, not to this color.
                _leftPageHeaderColor = value;
                this.OnPropertyChanged(() => LeftPageHeaderBrush);
            }
        }
        public Brush LeftPageHeaderBrush
        {
            get
            {
                // The System.Drawing color is converted channel by channel and passed to
                // BrushCache.Get on each read.
                return BrushCache.Get(ConvertColor(_leftPageHeaderColor));
            }            
        }
        public Color CenterPageHeaderColor
        {
            get
            {
                return _centerPageHeaderColor;
            }

            set
            {
                _centerPageHeaderColor = value;
                this.OnPropertyChanged(() => CenterPageHeaderBrush);
            }
        }
        public Brush CenterPageHeaderBrush
        {
            get
            {
                return BrushCache.Get(ConvertColor(_centerPageHeaderColor));
            }
        }
        public Color RightPageHeaderColor
        {
            get
            {
                return _rightPageHeaderColor;
            }

            set
            {
                _rightPageHeaderColor = value;
                this.OnPropertyChanged(() => RightPageHeaderBrush);
            }
        }
        public Brush RightPageHeaderBrush
        {
            get
            {
                return BrushCache.Get(ConvertColor(_rightPageHeaderColor));
            }
        }
        public Font LeftPageHeaderFont
        {
            get
            {
                return _leftPageHeaderFont;
            }

            set
            {
                // Replacing the font raises notifications for all five derived WPF properties so
                // bound text restyles; the font itself is not written to the item.
                _leftPageHeaderFont = value;
                this.OnPropertyChanged(() => LeftPageHeaderFontFamily);
                this.OnPropertyChanged(() => LeftPageHeaderFontSize);
                this.OnPropertyChanged(() => LeftPageHeaderFontStyle);
                this.OnPropertyChanged(() => LeftPageHeaderFontWeight);
                this.OnPropertyChanged(() => LeftPageHeaderTextDecorations);
            }
        }
        public FontFamily LeftPageHeaderFontFamily
        {
            get
            {
                // Only the font's name is carried over; size, style, weight and decorations come
                // from the sibling properties.
                return (new FontFamily(_leftPageHeaderFont.Name));
            }
            
        }
        public float LeftPageHeaderFontSize
        {
            get
            {
                // Font.Size is returned unconverted, in the font's own unit; with no font the size
                // is 0.
                if (_leftPageHeaderFont != null) { return _leftPageHeaderFont.Size; }
                return (0);
            }            
        }
        public System.Windows.FontStyle LeftPageHeaderFontStyle
        {
            get
            {
                return (GetFontStyle(_leftPageHeaderFont));  
            }
        }

        public System.Windows.FontWeight LeftPageHeaderFontWeight
        {
            get
            {
                return (GetFontWeight(_leftPageHeaderFont));   
            }
        }
        public System.Windows.TextDecorationCollection LeftPageHeaderTextDecorations
        {
            get { return (GetTextDecorations(_leftPageHeaderFont)); }
        }
        public Font CenterPageHeaderFont
        {
            get
            {
                return _centerPageHeaderFont;
            }

            set
            {
                _centerPageHeaderFont = value;
                this.OnPropertyChanged(() => CenterPageHeaderFontFamily);
                this.OnPropertyChanged(() => CenterPageHeaderFontSize);
                this.OnPropertyChanged(() => CenterPageHeaderFontStyle);
                this.OnPropertyChanged(() => CenterPageHeaderFontWeight);
                this.OnPropertyChanged(() => CenterPageHeaderTextDecorations);
            }
        }
        public FontFamily CenterPageHeaderFontFamily
        {
            get
            {
                return (new FontFamily(_centerPageHeaderFont.Name));
            }

        }
        public float CenterPageHeaderFontSize
        {
            get
            {
                if (_centerPageHeaderFont != null) { return _centerPageHeaderFont.Size; }
                return (0);
            }
        }
        public System.Windows.FontStyle CenterPageHeaderFontStyle
        {
            get
            {
                return (GetFontStyle(_centerPageHeaderFont));
            }
        }

        public System.Windows.FontWeight CenterPageHeaderFontWeight
        {
            get
            {
                return (GetFontWeight(_centerPageHeaderFont));
            }
        }

        public System.Windows.TextDecorationCollection CenterPageHeaderTextDecorations
        {
            get { return (GetTextDecorations(_centerPageHeaderFont)); }
        }
        public Font RightPageHeaderFont
        {
            get
            {
                return _rightPageHeaderFont;
            }

            set
            {
                _rightPageHeaderFont = value;
                this.OnPropertyChanged(() => RightPageHeaderFontFamily);
                this.OnPropertyChanged(() => RightPageHeaderFontSize);
                this.OnPropertyChanged(() => RightPageHeaderFontStyle);
                this.OnPropertyChanged(() => RightPageHeaderFontWeight);
                this.OnPropertyChanged(() => RightPageHeaderTextDecorations);
            }
        }
        public FontFamily RightPageHeaderFontFamily
        {
            get
            {
                return (new FontFamily(_rightPageHeaderFont.Name));
            }

        }
        public float RightPageHeaderFontSize
        {
            get
            {
                if (_rightPageHeaderFont != null) { return _rightPageHeaderFont.Size; }
                return (0);
            }
        }
        public System.Windows.FontStyle RightPageHeaderFontStyle
        {
            get
            {
                return (GetFontStyle(_rightPageHeaderFont));
            }
        }

        public System.Windows.FontWeight RightPageHeaderFontWeight
        {
            get
            {
                return (GetFontWeight(_rightPageHeaderFont));
            }
        }

        public System.Windows.TextDecorationCollection RightPageHeaderTextDecorations
        {
            get { return (GetTextDecorations(_rightPageHeaderFont)); }
        }
        #endregion

        /// <summary>
        /// Copies labels, fonts and colors from the item into the fields directly, so no change
        /// notifications fire and bound views see new values only after a later notification. The
        /// item must not be null because its members are read at once. When setFontColor is true,
        /// SetFontColor runs before fonts and colors are read, so the fields pick up whatever it
        /// leaves on the header parts.
        /// </summary>
        public void SetPageHeaderItem(PrintingPageHeaderItem pageHeaderItem, bool setFontColor)
        {
            _pageHeaderItem = pageHeaderItem;

            // Labels come from the item's LeftLabel, CenterLabel and RightLabel members, while the
            // label setters write to LeftPageHeader.Label and its siblings.
            _leftPageHeaderLabel = _pageHeaderItem.LeftLabel;
            _centerPageHeaderLabel = _pageHeaderItem.CenterLabel;
            _rightPageHeaderLabel = _pageHeaderItem.RightLabel;

            if (setFontColor)
            {
                _pageHeaderItem.SetFontColor();
            }
            _leftPageHeaderFont = _pageHeaderItem.LeftPageHeader.Font;
            _centerPageHeaderFont = _pageHeaderItem.CenterPageHeader.Font;
            _rightPageHeaderFont = _pageHeaderItem.RightPageHeader.Font;

            _leftPageHeaderColor = _pageHeaderItem.LeftPageHeader.Color;
            _centerPageHeaderColor = _pageHeaderItem.CenterPageHeader.Color;
            _rightPageHeaderColor = _pageHeaderItem.RightPageHeader.Color;
        }

        /// <summary>
        /// Returns the instance held in the field, including label edits already written through to
        /// it.
        /// </summary>
        public PrintingPageHeaderItem GetPageHeaderItem()
        {
            return _pageHeaderItem;
        }
        #region Font Formatting
        /// <summary>
        /// Copies alpha, red, green and blue unchanged, so a System.Drawing color with ARGB (255,
        /// 200, 0, 0) becomes the WPF color with the same four bytes.
        /// </summary>
        protected virtual System.Windows.Media.Color ConvertColor(System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Only the Italic flag matters: null or Regular give Normal, Bold|Italic gives Italic, and
        /// Bold alone gives Normal because boldness is reported by GetFontWeight instead.
        /// </summary>
        protected virtual System.Windows.FontStyle GetFontStyle(Font font)
        {
            if (font == null) { return (System.Windows.FontStyles.Normal); }
            if (font.Style == System.Drawing.FontStyle.Regular) { return System.Windows.FontStyles.Normal; }
            if ((font.Style & System.Drawing.FontStyle.Italic) != 0)
            {
                return System.Windows.FontStyles.Italic;
            }
            return System.Windows.FontStyles.Normal;
        }

        /// <summary>
        /// Maps Font.Bold to Bold; a null or non-bold font gives Normal.
        /// </summary>
        protected virtual System.Windows.FontWeight GetFontWeight(Font font)
        {
            if (font == null) { return (System.Windows.FontWeights.Normal); }

            return (font.Bold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal);
        }

        /// <summary>
        /// A null font yields null; otherwise a new collection gets the first decoration of the WPF
        /// Underline and Strikethrough sets for each flag that is on, so Underline|Strikeout gives
        /// two entries and neither flag gives an empty collection.
        /// </summary>
        protected virtual System.Windows.TextDecorationCollection GetTextDecorations(Font font)
        {
            if (font == null) { return (null); }

            var wpfTextDec = new System.Windows.TextDecorationCollection();
            if (font.Underline == true)
            {
                wpfTextDec.Add(System.Windows.TextDecorations.Underline[0]);
            }
            if (font.Strikeout == true)
            {
                wpfTextDec.Add(System.Windows.TextDecorations.Strikethrough[0]);
            }
            return wpfTextDec;
        }
        #endregion
    }
}
