/*
 * View model for a font-picker dialog. It starts from a System.Drawing font and colour and exposes
 * installed families, the styles each family offers, a size list, underline and strikethrough
 * flags and a colour as bindable properties. It also exposes WPF equivalents of these values for a
 * live preview, and converts the choices back into a Font and a Color. Family, style and size each
 * have a typed-text property and a list-selection property that update each other, and size also
 * keeps the last positive number accepted, which the output uses. Colour is stored as a WPF
 * colour, and the System.Drawing colour is rebuilt from it on every read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Solrotec.LossReserving.UI.ViewModel.Helper;
using Prism.Commands;
using Prism.Mvvm;
using Color = System.Drawing.Color;
using FontStyle = System.Drawing.FontStyle;
using FontFamily = System.Windows.Media.FontFamily;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public sealed class FontDialogViewModel : BindableBase
    {
        #region Constructors

        /// <summary>
        /// The order of steps matters. The family list must exist before GetFontFamilyListItem can
        /// search it. The first InitializeFontStylesList call returns at once because no family is
        /// selected yet; the real style list is built when SelectedFontFamily is assigned below.
        /// </summary>
        public FontDialogViewModel(Font font, Color color, bool allowColorChange = true)
        {
            InitializeFontFamilyList();
            InitializeFontStylesList();
            // This selects size 10 and sets FontSize to 10 by default; the EnteredFontSize
            // assignment below then replaces that with the incoming font's size.
            InitializeFontSizesList();
            _colorChangedCommand = new DelegateCommand<object>(ColorChanged);
            InitializePreviewText();

            // The size goes through text parsing. For example, 12 becomes "12", matches a list
            // entry and selects it; 10.5 becomes "10.5", selects nothing, and sets FontSize to
            // 10.5.
            EnteredFontSize = font.Size.ToString(CultureInfo.InvariantCulture);
            // Assigning the family rebuilds FontStyles and selects its first style, so the style
            // must be applied after this line or it would be overwritten.
            SelectedFontFamily = GetFontFamilyListItem(font.Name);
            IsStrikethrough = font.Strikeout;
            IsUnderline = font.Underline;

            // System.Drawing.FontStyle has flags set.
            // But: Regular is zero, so (font.Style & FontStyle.Regular) == FontStyle.Regular would map ANY font.
            bool bold = (font.Style & FontStyle.Bold) == FontStyle.Bold;
            bool italic = (font.Style & FontStyle.Italic) == FontStyle.Italic;
            bool boldItalic = (font.Style & FontStyle.Bold) == FontStyle.Bold &&
                              (font.Style & FontStyle.Italic) == FontStyle.Italic;

            // Both flags are checked before the single ones, so Bold|Italic maps to "Bold Italic"
            // and not just "Bold". A style the family lacks leaves its first available style
            // selected.
            if (boldItalic)
            {
                EnteredFontStyle = "Bold Italic";
            }
            else if (bold)
            {
                EnteredFontStyle = "Bold";
            }
            else if (italic)
            {
                EnteredFontStyle = "Italic";
            }
            else
            {
                EnteredFontStyle = "Regular";
            }

            // The colour setter converts the value into WpfSelectedFontColor, which is where the
            // colour is actually stored.
            SelectedFontColor = color;
            AllowsColorChange = allowColorChange;
        }

        #endregion // Constructors

        #region Public Properties

        #region Font Family

        // List of all font families
        public List<FontFamilyListItem> FontFamilies
        {
            get
            {
                return _fontFamilies;
            }
            set
            {
                {
                    // The comparison is by reference, so assigning a new list with the same
                    // contents still raises a change notification.
                    if (_fontFamilies == value)
                        return;
                }
                _fontFamilies = value;
                OnPropertyChanged(() => FontFamilies);
            }
        }

        /// <summary>
        /// The currently selected font family
        /// Updates the entered font family
        /// </summary>
        public FontFamilyListItem SelectedFontFamily
        {
            get
            {
                return _selectedFontFamily;
            }
            set
            {
                {
                    if (_selectedFontFamily == value)
                        return;
                }
                // The entered text is written to the field directly rather than through
                // EnteredFontFamily, which would repeat the lookup. Both properties are then
                // announced.
                _selectedFontFamily = value;
                {
                    _enteredFontFamily = _selectedFontFamily.Name;
                    OnPropertyChanged(() => SelectedFontFamily);
                    OnPropertyChanged(() => EnteredFontFamily);
                }

                // Changing family rebuilds the style list and resets the style to the first one
                // the new family supports, so an earlier style choice is lost.
                InitializeFontStylesList();

                OnPropertyChanged(() => WpfSelectedFontFamily);
            }
        }

        /// <summary>
        /// The currently entered font family
        /// Updates the selected font family
        /// </summary>
        public string EnteredFontFamily
        {
            get
            {
                return _enteredFontFamily;
            }
            set
            {
                // Text is kept as typed even when it matches no family, so a partial name like
                // "Ari" leaves the current selection unchanged.
                if (_enteredFontFamily == value)
                    return;
                _enteredFontFamily = value;

                // Do not switch until info is entered
                if (string.IsNullOrWhiteSpace(_enteredFontFamily))
                    return;

                // Look for a match
                FontFamilyListItem match = GetFontFamilyListItem(_enteredFontFamily);

                // Do nothing if no match is found
                if (match == null)
                    return;

                // On a case-insensitive match the text is replaced with the list's spelling, e.g.
                // "arial" becomes "Arial".
                _enteredFontFamily = match.Name;
                SelectedFontFamily = match;
                // This is raised explicitly because, when the match is already selected, the
                // SelectedFontFamily setter returns early and would not announce the corrected
                // text.
                OnPropertyChanged(() => EnteredFontFamily);
            }
        }

        public FontFamily WpfSelectedFontFamily => SelectedFontFamily.WpfFontFamily;

        #endregion // Font Family

        #region Font Style

        public List<string> FontStyles
        {
            get
            {
                return _fontStyles;
            }
            set
            {
                {
                    if (_fontStyles == value)
                        return;
                }
                _fontStyles = value;
                OnPropertyChanged(() => FontStyles);
            }
        }

        public string EnteredFontStyle
        {
            get
            {
                return _enteredFontStyle;
            }
            set
            {
                if (_enteredFontStyle == value)
                    return;
                _enteredFontStyle = value;

                // Do not switch until info is entered
                if (string.IsNullOrWhiteSpace(_enteredFontStyle))
                    return;

                // The lookup ignores case, so "bold italic" selects "Bold Italic". Only styles the
                // current family offers can match.
                string match = FontStyles.FirstOrDefault(fs => fs.ToLower() == _enteredFontStyle.ToLower());

                // Do nothing if no match is found
                if (string.IsNullOrWhiteSpace(match))
                    return;

                _enteredFontStyle = match;

                SelectedFontStyle = match;

                OnPropertyChanged(() => EnteredFontStyle);
            }
        }

        public string SelectedFontStyle
        {
            get
            {
                return _selectedFontStyle;
            }
            set
            {
                if (_selectedFontStyle == value)
                    return;
                _selectedFontStyle = value;

                #region Binding Support

                {
                    // For all other (non-user-typed) changes
                    _enteredFontStyle = _selectedFontStyle;
                    // One style change can affect the text, the WPF style and the WPF weight, so
                    // all of them are announced together.
                    OnPropertyChanged(() => SelectedFontStyle);
                    OnPropertyChanged(() => EnteredFontStyle);
                    OnPropertyChanged(() => WpfSelectedFontStyle);
                    OnPropertyChanged(() => WpfSelectedFontWeight);
                    OnPropertyChanged(() => WpfSelectedFontDecorations);
                }

                #endregion // Binding Support
            }
        }

        #endregion // Font Style

        #region Font Size

        public double FontSize
        {
            get
            {
                return _lastFontSizeSet;
            }
            set
            {
                // The value is stored before the text is pushed through EnteredFontSize, which
                // re-runs list matching and raises the change notifications.
                _lastFontSizeSet = value;
                EnteredFontSize = _lastFontSizeSet.ToString(CultureInfo.InvariantCulture);
            }
        }

        public List<DoubleWrapper> FontSizes
        {
            get
            {
                return _fontSizes;
            }
            set
            {
                {
                    if (_fontSizes == value)
                        return;
                }
                _fontSizes = value;
                OnPropertyChanged(() => FontSizes);
            }
        }

        public string EnteredFontSize
        {
            get
            {
                return _enteredFontSize;
            }
            set
            {
                if (_enteredFontSize == value)
                    return;
                _enteredFontSize = value;

                // Ignore whitespace edits
                if (string.IsNullOrWhiteSpace(_enteredFontSize))
                    return;

                // Text is accepted only in steps. Each character must be a digit or ".", the
                // decimal separator of a new NumberFormatInfo. It must then parse as a double, and
                // only a positive value becomes the size. For example, "12a" and "1,5" are kept as
                // text but change nothing, and "1.2.3" fails to parse.
                double parsedFontSize;
                {
                    // Only allow digits or decimal point
                    foreach (char enteredFontSizeChar in _enteredFontSize)
                        if (!char.IsDigit(enteredFontSizeChar) &&
                            (new NumberFormatInfo().NumberDecimalSeparator !=
                             enteredFontSizeChar.ToString(CultureInfo.InvariantCulture)))
                            return;

                    // If entered text can parse to a double
                    if (!double.TryParse(_enteredFontSize, NumberStyles.Float | NumberStyles.AllowThousands,
                            CultureInfo.InvariantCulture, out parsedFontSize))
                        return;

                    // If it's negative, make it positive
                    if (parsedFontSize < 0)
                    {
                        parsedFontSize *= -1;
                        _enteredFontSize = parsedFontSize.ToString(CultureInfo.InvariantCulture);
                    }

                    #region Matching and Binding Support

                    // Selecting a list entry rewrites _enteredFontSize from the wrapper, so the
                    // user's own text is saved here and restored below; typing "12.0" then stays
                    // "12.0" instead of being reformatted.
                    string tempEnteredFontSize = _enteredFontSize;

                    var doubleWrapper = new DoubleWrapper(parsedFontSize);
                    {
                        // Contains uses DoubleWrapper's equality. A size missing from the list,
                        // such as 100, clears the selection instead of leaving a stale entry
                        // highlighted.
                        if (FontSizes.Contains(doubleWrapper))
                            SelectedFontSize = doubleWrapper;
                        else
                            SelectedFontSize = null;
                    }

                    if (tempEnteredFontSize != _enteredFontSize)
                        _enteredFontSize = tempEnteredFontSize;

                    OnPropertyChanged(() => EnteredFontSize);

                    // Set our variable no matter what, so the FontDialogViewModel.FontSize property doesn't break
                    if (parsedFontSize > 0)
                    {
                        // Zero is parsed but skipped here, so typing "0" keeps the previous
                        // FontSize and the Font output never gets a zero size.
                        _lastFontSizeSet = parsedFontSize;
                        OnPropertyChanged(() => FontSize);
                    }

                    #endregion // Matching and Binding Support
                }
            }
        }

        public DoubleWrapper SelectedFontSize
        {
            get
            {
                return _selectedFontSize;
            }
            set
            {
                // Comparison is by reference, so a new wrapper with the same value still counts as
                // a change.
                if (_selectedFontSize == value)
                    return;
                _selectedFontSize = value;
                OnPropertyChanged(() => SelectedFontSize);

                #region Binding Support

                {
                    // null means that our sizes list doesn't hold the font size we want (ie. larger than 72, not a value in our list)
                    if (_selectedFontSize == null)
                        return;

                    // Update our variables that don't get updated when user hits the dropdown
                    _enteredFontSize = _selectedFontSize.ToString();
                    OnPropertyChanged(() => EnteredFontSize);
                    _lastFontSizeSet = _selectedFontSize.Value;
                    OnPropertyChanged(() => FontSize);
                }

                #endregion // Binding Support
            }
        }

        #endregion // Font Size

        #region Bulk Property Support

        public System.Windows.FontStyle WpfSelectedFontStyle => GetWpfFontStyle();

        public FontWeight WpfSelectedFontWeight => GetWpfFontWeight();

        #endregion // Bulk Property Support

        #region Preview Text Box Properties

        public string PreviewText
        {
            get
            {
                return _previewText;
            }
            set
            {
                if (_previewText == value)
                    return;
                _previewText = value;
                OnPropertyChanged(() => PreviewText);
            }
        }

        #endregion // Preview Text Box Properties

        #region Font Effects

        public bool IsUnderline
        {
            get
            {
                return _isUnderline;
            }
            set
            {
                if (_isUnderline == value)
                    return;
                _isUnderline = value;
                OnPropertyChanged(() => IsUnderline);
                OnPropertyChanged(() => WpfSelectedFontDecorations);
            }
        }

        public bool IsStrikethrough
        {
            get
            {
                return _isStrikethrough;
            }
            set
            {
                if (_isStrikethrough == value)
                    return;
                _isStrikethrough = value;
                OnPropertyChanged(() => IsStrikethrough);
                OnPropertyChanged(() => WpfSelectedFontDecorations);
            }
        }

        public ICommand ColorChangedCommand
        {
            get
            {
                return _colorChangedCommand;
            }
        }

        /// <summary>
        /// Font decorations as a WPF object (Underline, Strikethrough).
        /// Built from IsUnderline and IsStrikethrough.
        /// </summary>
        public TextDecorationCollection WpfSelectedFontDecorations
        {
            get
            {
                // A new collection is built on every read. Underline is added before
                // strikethrough, and with neither flag set the collection is empty.
                var wpfSelectedFontDecorations = new TextDecorationCollection();

                if (IsUnderline)
                {
                    wpfSelectedFontDecorations.Add(TextDecorations.Underline);
                }

                if (IsStrikethrough)
                {
                    wpfSelectedFontDecorations.Add(TextDecorations.Strikethrough);
                }

                return wpfSelectedFontDecorations;
            }
        }

        #endregion // Font Effects

        #region Font Color

        public Color SelectedFontColor
        {
            get
            {
                // Keep internal System.Drawing.Color version in sync, because MyFontDialog will give the user this object
                _selectedFontColor = Color.FromArgb(_wpfSelectedFontColor.A,
                    _wpfSelectedFontColor.R, _wpfSelectedFontColor.G, _wpfSelectedFontColor.B);

                return _selectedFontColor;
            }
            set
            {
                if (_selectedFontColor == value)
                    return;
                _selectedFontColor = value;

                // Keep internal WPF Color version in sync
                WpfSelectedFontColor = System.Windows.Media.Color.FromArgb(_selectedFontColor.A,
                    _selectedFontColor.R, _selectedFontColor.G, _selectedFontColor.B);
            }
        }

        public System.Windows.Media.Color WpfSelectedFontColor
        {
            get
            {
                return _wpfSelectedFontColor;
            }
            set
            {
                if (_wpfSelectedFontColor == value)
                    return;
                _wpfSelectedFontColor = value;
                OnPropertyChanged(() => WpfSelectedFontColor);
                OnPropertyChanged(() => WpfFontBrush);
            }
        }

        /// <summary>
        /// A new brush is created on each read; bindings re-read it when WpfSelectedFontColor
        /// raises its notification.
        /// </summary>
        public SolidColorBrush WpfFontBrush => new SolidColorBrush(WpfSelectedFontColor);

        #endregion // Font Color

        #region Interactability Bools

        public bool AllowsColorChange
        {
            get
            {
                return _allowsColorChange;
            }
            set
            {
                if (_allowsColorChange == value)
                    return;
                _allowsColorChange = value;
                OnPropertyChanged(() => AllowsColorChange);
            }
        }

        #endregion // Interactability Bools

        #region Output Properties

        public bool IsOk => true;

        /// <summary>
        /// The style text maps to flags; any other text, including null, leaves Regular. The effect
        /// flags are OR-ed on top, so "Bold Italic" with underline gives Bold|Italic|Underline.
        /// </summary>
        public Font Font
        {
            get
            {
                // Should have everything we need in local variables
                var fontstyle = FontStyle.Regular;

                if (SelectedFontStyle == "Regular")
                {
                    fontstyle = FontStyle.Regular;
                }
                else if (SelectedFontStyle == "Italic")
                {
                    fontstyle = FontStyle.Italic;
                }
                else if (SelectedFontStyle == "Bold")
                {
                    fontstyle = FontStyle.Bold;
                }
                else if (SelectedFontStyle == "Bold Italic")
                {
                    fontstyle = FontStyle.Bold | FontStyle.Italic;
                }

                if (IsUnderline)
                {
                    fontstyle |= FontStyle.Underline;
                }

                if (IsStrikethrough)
                {
                    fontstyle |= FontStyle.Strikeout;
                }

                // The size comes from _lastFontSizeSet, the last positive value accepted, not from
                // whatever text is currently typed.
                return new Font(SelectedFontFamily.Name, (float)_lastFontSizeSet, fontstyle);
            }
        }

        // If PropertyChanged event fires, this property also gets accessed, but it has no _last______Set value, so it works!
        public Color Color => SelectedFontColor;

        #endregion // Output Properties

        #endregion // Public Properties

        #region Public Methods

        /// <summary>
        /// Names are compared in lower case using the current culture. The result is null when no
        /// installed family matches.
        /// </summary>
        public FontFamilyListItem GetFontFamilyListItem(string fontFamilyName)
        {
            return
                FontFamilies.FirstOrDefault(
                    ff => ff.Name.ToLower() == fontFamilyName.ToLower() // Would break if fontFamilyName is null. Should not occur?
                );
        }

        /// <summary>
        /// WPF keeps slant and weight apart, so "Bold Italic" gives Italic here and Bold from
        /// GetWpfFontWeight.
        /// </summary>
        private System.Windows.FontStyle GetWpfFontStyle()
        {
            if (SelectedFontStyle == "Italic")
                return System.Windows.FontStyles.Italic;
            if (SelectedFontStyle == "Bold Italic")
                return System.Windows.FontStyles.Italic;

            return System.Windows.FontStyles.Normal;
        }

        private FontWeight GetWpfFontWeight()
        {
            if (SelectedFontStyle == "Bold")
                return FontWeights.Bold;
            if (SelectedFontStyle == "Bold Italic")
                return FontWeights.Bold;

            return FontWeights.Normal;
        }

        /// <summary>
        /// The parameter must be a boxed System.Windows.Media.Color; any other value, or null,
        /// throws on the unboxing cast. Only the WPF colour is set, and SelectedFontColor picks it
        /// up on its next read.
        /// </summary>
        private void ColorChanged(object param)
        {
            WpfSelectedFontColor = (System.Windows.Media.Color)param;
        }

        #endregion // Public Methods

        #region Initialize

        private List<FontFamilyListItem> _fontFamilies;

        /// <summary>
        /// Filling the field directly raises no change notification, which is fine because this
        /// runs in the constructor before any binding. It adds one list item per installed family.
        /// </summary>
        private void InitializeFontFamilyList()
        {
            var installedFonts = new InstalledFontCollection();
            var families = installedFonts.Families;

            var installedFontCollectionListItems = new FontFamilyListItem[families.Length];
            var index = 0;

            foreach (var fontFamily in families)
                installedFontCollectionListItems[index++] = new FontFamilyListItem(fontFamily);

            Array.Sort(installedFontCollectionListItems);
            _fontFamilies = new List<FontFamilyListItem>();

            foreach (var fontFamily in families)
                _fontFamilies.Add(new FontFamilyListItem(fontFamily));
        }

        private List<string> _fontStyles;

        /// <summary>
        /// Styles are added in a fixed order, Regular, Italic, Bold, Bold Italic, limited to those
        /// the family reports as available. The first entry is then selected, so at least one of
        /// the four must be available.
        /// </summary>
        private void InitializeFontStylesList()
        {
            if (SelectedFontFamily == null)
                return;

            var fontStyles = new List<string>();

            if (SelectedFontFamily.FontFamily.IsStyleAvailable(FontStyle.Regular))
                fontStyles.Add("Regular");
            if (SelectedFontFamily.FontFamily.IsStyleAvailable(FontStyle.Italic))
                fontStyles.Add("Italic");
            if (SelectedFontFamily.FontFamily.IsStyleAvailable(FontStyle.Bold))
                fontStyles.Add("Bold");
            if (SelectedFontFamily.FontFamily.IsStyleAvailable(FontStyle.Bold | FontStyle.Italic))
                fontStyles.Add("Bold Italic");

            FontStyles = fontStyles;
            SelectedFontStyle = FontStyles[0];
        }

        private List<DoubleWrapper> _fontSizes;

        /// <summary>
        /// Initializes the font size list that the user can choose from
        /// </summary>
        private void InitializeFontSizesList()
        {
            // These are the 16 preset sizes from 8 to 72 offered in the drop-down; any other
            // positive size can still be typed.
            var fontSizes = new double[]
            {
                8,
                9,
                10,
                11,
                12,
                14,
                16,
                18,
                20,
                22,
                24,
                26,
                28,
                36,
                48,
                72
            };

            var comboboxSource = new List<double>();
            comboboxSource.AddRange(fontSizes);

            // The list is assigned before it is filled, so its change notification is raised while
            // it is still empty.
            FontSizes = new List<DoubleWrapper>();
            foreach (var fs in comboboxSource)
                FontSizes.Add(new DoubleWrapper(fs));

            // This is a new wrapper rather than the list entry; the SelectedFontSize setter still
            // syncs the text to it and sets FontSize to 10.
            SelectedFontSize = new DoubleWrapper(10);
        }

        private void InitializePreviewText()
        {
            // The field is set directly because nothing is bound yet during construction.
            _previewText = "AaBbCcYzZz";
        }

        #endregion // Initialize

        #region Private Members

        #region Font Family

        /// <summary>
        /// This holds the family text exactly as typed, which may not match any installed family.
        /// </summary>
        private string _enteredFontFamily;
        private FontFamilyListItem _selectedFontFamily;

        #endregion // Font Family

        #region Font Style

        /// <summary>
        /// This holds the style text as typed; it can differ from _selectedFontStyle until a
        /// case-insensitive match is found.
        /// </summary>
        private string _enteredFontStyle;
        private string _selectedFontStyle;

        #endregion // Font Style

        #region Font Size

        /// <summary>
        /// This holds the size text as typed, including text that is rejected or failed to parse.
        /// </summary>
        private string _enteredFontSize;
        /// <summary>
        /// This is null when the entered size is not one of the preset list entries.
        /// </summary>
        private DoubleWrapper _selectedFontSize;

        /// <summary>
        /// This is the size used for output. It changes only to positive parsed values, list
        /// choices or direct FontSize assignments.
        /// </summary>
        private double _lastFontSizeSet;

        #endregion // Font Size

        #region Font Effects

        private bool _isUnderline;

        private bool _isStrikethrough;

        private readonly ICommand _colorChangedCommand;
        #endregion // Font Effects

        #region Font Color

        /// <summary>
        /// This is a cache refreshed on each read of SelectedFontColor; _wpfSelectedFontColor is
        /// the value that is actually edited.
        /// </summary>
        private Color _selectedFontColor;

        private System.Windows.Media.Color _wpfSelectedFontColor;

        #endregion // Font Color

        #region Preview Text Box Properties

        private string _previewText;

        #endregion // Preview Text Box Properties

        #region Miscellaneous

        /// <summary>
        /// This mirrors the constructor's allowColorChange argument so the view can enable or
        /// disable colour picking.
        /// </summary>
        private bool _allowsColorChange;

        #endregion // Miscellaneous

        #endregion // Private Members
    }
}
