/*
 * Holds the editable state of a print page-setup dialog for WPF binding. That state covers
 * orientation, one of five scaling modes, page size and margins. It also covers labels, colors and
 * fonts for the page header, table title, table data, footnote and page footer, plus a list of one
 * to five printing levels. Constructors seed fields through Set methods that raise no change
 * notification; after that, bound setters raise Prism notifications. Text inputs are parsed in
 * their AsString setters, which record failures in a dictionary keyed by property name that both
 * the IDataErrorInfo indexer and IsOk read. System.Drawing colors and fonts are converted to WPF
 * brushes and font values only when read.
 */
using Prism.Mvvm;
using Prism.Commands;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
  /// <summary>
  /// Implements IDataErrorInfo so WPF bindings with error validation ask the indexer for each bound
  /// property name. BindableBase supplies OnPropertyChanged, which is called here with lambda
  /// expressions so each property name comes from the expression rather than a string.
  /// </summary>
  public class PrintingPageSetupViewModel : BindableBase,IDataErrorInfo
  {
    /// <summary>
    /// Created in each constructor and never replaced afterwards; the black-and-white table
    /// background get and set methods read and write through it.
    /// </summary>
    private PrintingPrintOptionsChangeViewModel _options = null;
    /// <summary>
    /// Kept as mirror images by the two orientation setters. Both start false, so in the second
    /// constructor SetPageOrientation always sees a change for whichever flag it sets.
    /// </summary>
    private bool _isPortrait = false;
    private bool _isLandscape = false;
    /// <summary>
    /// Single store behind Scaling and the five Is... scaling flags; each flag getter just compares
    /// this value against its own mode.
    /// </summary>
    private PageScaling _pageScaling;
    private int _numberOfObjectsPerPage;
    /// <summary>
    /// Raw text behind a bound text box. It may hold invalid input while _numberOfObjectsPerPage
    /// keeps the last value that passed validation.
    /// </summary>
    private string _numberOfObjectsPerPageAsString;
    private int _manuallyScalePercent;
    private string _manuallyScalePercentAsString;
    private string _selectedPageSize;
    private List<string> _pageSizesList;
    /// <summary>
    /// Numeric margins change only through SetPageMargins, the public margin setters, or a valid
    /// parse in the matching AsString setter.
    /// </summary>
    private double _left;
    private double _top;
    private double _right;
    private double _bottom;
    private string _leftAsString;
    private string _topAsString;
    private string _rightAsString;
    private string _bottomAsString;
    /// <summary>
    /// Model object that the header label setters write into, so edits reach it as soon as they are
    /// made.
    /// </summary>
    private PrintingPageHeaderItem _pageHeaderItem;
    private string _leftPageHeaderLabel;
    private string _centerPageHeaderLabel;
    private string _rightPageHeaderLabel;
    /// <summary>
    /// Colors are kept in System.Drawing form and converted to WPF only when the matching Brush
    /// property is read.
    /// </summary>
    private System.Drawing.Color _leftPageHeaderColor;
    private System.Drawing.Color _centerPageHeaderColor;
    private System.Drawing.Color _rightPageHeaderColor;
    /// <summary>
    /// Fonts may be null. The size, style, weight and decoration getters handle null by returning
    /// 0, normal values or null.
    /// </summary>
    private System.Drawing.Font _leftPageHeaderFont;
    private System.Drawing.Font _centerPageHeaderFont;
    private System.Drawing.Font _rightPageHeaderFont;
    private PrintingTableTitleItem _tableTitleItem;
    private string _leftTableTitleLabel;
    private string _centerTableTitleLabel;
    private string _rightTableTitleLabel;
    private System.Drawing.Color _leftTableTitleColor;
    private System.Drawing.Color _centerTableTitleColor;
    private System.Drawing.Color _rightTableTitleColor;
    private System.Drawing.Font _leftTableTitleFont;
    private System.Drawing.Font _centerTableTitleFont;
    private System.Drawing.Font _rightTableTitleFont;
    private string _centerTableDataLabel;
    private System.Drawing.Color _centerTableDataColor;
    private System.Drawing.Font _centerTableDataFont;
    private string _centerTableFootnoteLabel;
    private System.Drawing.Color _centerTableFootnoteColor;
    private System.Drawing.Font _centerTableFootnoteFont;
    private PrintingPageFooterItem _pageFooterItem;
    private string _leftPageFooterLabel;
    private string _centerPageFooterLabel;
    private string _rightPageFooterLabel;
    private System.Drawing.Color _leftPageFooterColor;
    private System.Drawing.Color _centerPageFooterColor;
    private System.Drawing.Color _rightPageFooterColor;
    private System.Drawing.Font _leftPageFooterFont;
    private System.Drawing.Font _centerPageFooterFont;
    private System.Drawing.Font _rightPageFooterFont;
    /// <summary>
    /// Maps a bound property name, such as "LeftAsString", to its current message. Each add first
    /// checks ContainsKey, so there is at most one entry per name. Any entry makes IsOk false.
    /// </summary>
    private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();
    /// <summary>
    /// Backs PrintingLevels, PrintingLevelItems and both level commands. InitPrintingLevels
    /// reassigns it only when it finds the field null.
    /// </summary>
    private ObservableCollection<PrintingLevelViewModel> _printingLevels = new ObservableCollection<PrintingLevelViewModel>();
    /// <summary>
    /// Builds defaults: portrait orientation and NumberOfObjectsPerPage scaling with 1 object and
    /// 100 percent stored. It also sets margins of 0.5 on every side, fresh header, title and
    /// footer items, default options and a single default printing level. Colors and fonts are not
    /// set here, so every font field stays null.
    /// </summary>
    public PrintingPageSetupViewModel(string pageSize, List<string> pagesSizes)
    {
      _isPortrait = true;
      _isLandscape = false;
      // Seeds both numbers and their text together, so the text boxes start as "1" and "100" with
      // no error entries.
      SetPageScaling(Model.Printing.PageScaling.NumberOfObjectsPerPage, 1, 100);
      _selectedPageSize = pageSize;
      _pageSizesList = pagesSizes;
      // Each margin is also written as invariant-culture text, so each margin box starts showing
      // "0.5".
      SetPageMargins(0.5, 0.5, 0.5, 0.5);
      // The Set methods read labels out of the item at once, so each new item must exist before
      // the call.
      SetPageHeaderItem(new PrintingPageHeaderItem());
      SetTableTitleItem(new PrintingTableTitleItem());
      SetPageFooterItem(new PrintingPageFooterItem());
      _options = new PrintingPrintOptionsChangeViewModel();
      // Runs last. The field initializer left the collection empty, so InitPrintingLevels passes
      // its early return and wires the view and commands.
      InitPrintingLevels();
    }
    /// <summary>
    /// Restores a saved setup from the composite item: page setup values, titles, print options and
    /// levels. item, its PageSetupItem and its PageTitlesItem are dereferenced without checks, so
    /// none of them may be null.
    /// </summary>
    public PrintingPageSetupViewModel(List<string> pagesSizes, PrintingPageSetupCompositeItem item)
    {
      _pageSizesList = pagesSizes;
      // Goes through the public orientation setters. Both flags start false, so the chosen flag
      // always changes and the other is set to its opposite.
      SetPageOrientation(item.PageSetupItem.Orientation);
      SetPageScaling(item.PageSetupItem.Scaling, item.PageSetupItem.NumberOfObjectsPerPage, item.PageSetupItem.ManuallyScalePercent);
      _selectedPageSize = item.PageSetupItem.Size;
      SetPageMargins(item.PageSetupItem.Margin.Left, item.PageSetupItem.Margin.Top, item.PageSetupItem.Margin.Right, item.PageSetupItem.Margin.Bottom);
      SetPageHeaderItem(item.PageTitlesItem.PageHeader);
      SetTableTitleItem(item.PageTitlesItem.TableTitle);
      SetPageFooterItem(item.PageTitlesItem.PageFooter);
      // Options are built from the saved print options item rather than defaults.
      _options = new PrintingPrintOptionsChangeViewModel(item.PrintOptionsItem);
      // Colors and fonts go through the public setters, which raise notifications for the derived
      // brush and font properties. Nothing can have subscribed during construction, so this only
      // stores the values.
      this.LeftPageHeaderColor = item.PageTitlesItem.LeftPageHeaderColor;
      this.CenterPageHeaderColor = item.PageTitlesItem.CenterPageHeaderColor;
      this.RightPageHeaderColor = item.PageTitlesItem.RightPageHeaderColor;
      this.LeftTableTitleColor = item.PageTitlesItem.LeftTableTitleColor;
      this.CenterTableTitleColor = item.PageTitlesItem.CenterTableTitleColor;
      this.RightTableTitleColor = item.PageTitlesItem.RightTableTitleColor;
      this.CenterTableDataColor = item.PageTitlesItem.CenterTableDataColor;
      this.CenterTableFootnoteColor = item.PageTitlesItem.CenterTableFootnoteColor;
      this.LeftTableTitleColor = item.PageTitlesItem.LeftTableTitleColor;
      this.CenterTableTitleColor = item.PageTitlesItem.CenterTableTitleColor;
      this.RightTableTitleColor = item.PageTitlesItem.RightTableTitleColor;
      this.LeftPageFooterColor = item.PageTitlesItem.LeftPageFooterColor;
      this.CenterPageFooterColor = item.PageTitlesItem.CenterPageFooterColor;
      this.RightPageFooterColor = item.PageTitlesItem.RightPageFooterColor;
      this.LeftPageHeaderFont = item.PageTitlesItem.LeftPageHeaderFont;
      this.CenterPageHeaderFont = item.PageTitlesItem.CenterPageHeaderFont;
      this.RightPageHeaderFont = item.PageTitlesItem.RightPageHeaderFont;
      this.LeftTableTitleFont = item.PageTitlesItem.LeftTableTitleFont;
      this.CenterTableTitleFont = item.PageTitlesItem.CenterTableTitleFont;
      this.RightTableTitleFont = item.PageTitlesItem.RightTableTitleFont;
      this.CenterTableDataFont = item.PageTitlesItem.CenterTableDataFont;
      this.CenterTableFootnoteFont = item.PageTitlesItem.CenterTableFootnoteFont;
      this.LeftPageFooterFont = item.PageTitlesItem.LeftPageFooterFont;
      this.CenterPageFooterFont = item.PageTitlesItem.CenterPageFooterFont;
      this.RightPageFooterFont = item.PageTitlesItem.RightPageFooterFont;
      // A null or empty saved list falls back to one default level; otherwise each saved level is
      // wrapped in its own view model, keeping the saved order.
      InitPrintingLevels(item.PageSetupItem.PrintingLevels);
    }
    ///<summary>
    ///  Id the page orientation Landscape?
    ///</summary>
    public bool IsLandscape
    {
      get
      {
        return _isLandscape;
      }
      set
      {
        if (_isLandscape != value)
        {
          _isLandscape = value;
          _isPortrait = !_isLandscape;
          this.OnPropertyChanged(() => this.IsPortrait);
          this.OnPropertyChanged(() => this.IsLandscape);
        }
      }
    }

    ///<summary>
    ///  Id the page orientation Portrait?
    ///</summary>
    public bool IsPortrait
    {
      get
      {
        return _isPortrait;
      }
      set
      {
        if (_isPortrait != value)
        {
          _isPortrait = value;
          _isLandscape = !_isPortrait;
          this.OnPropertyChanged(() => this.IsPortrait);
          this.OnPropertyChanged(() => this.IsLandscape);
        }
      }
    }

    ///<summary>
    ///  Id the scaling FitToPage?
    ///</summary>
    public bool IsFitToPage
    {
      get
      {
        return _pageScaling == PageScaling.FitToPage;
      }
      set
      {
        if (value == true)
        {
          _pageScaling = PageScaling.FitToPage;
        }
        this.OnPropertyChanged(() => this.IsFitToPage);
        this.OnPropertyChanged(() => this.IsNumberOfObjectsPerPage);
        this.OnPropertyChanged(() => this.IsManuallyScalePercent);
        this.OnPropertyChanged(() => this.IsFitColumnsToPage);
        this.OnPropertyChanged(() => this.IsFitRowsToPage);
      }
    }

    ///<summary>
    ///  Id the scaling NumberOfObjectsPerPage?
    ///</summary>
    public bool IsNumberOfObjectsPerPage
    {
      get
      {
        return _pageScaling == PageScaling.NumberOfObjectsPerPage;
      }
      set
      {
        if (value == true)
        {
          _pageScaling = PageScaling.NumberOfObjectsPerPage;
        }
        this.OnPropertyChanged(() => this.IsFitToPage);
        this.OnPropertyChanged(() => this.IsNumberOfObjectsPerPage);
        this.OnPropertyChanged(() => this.IsManuallyScalePercent);
        this.OnPropertyChanged(() => this.IsFitColumnsToPage);
        this.OnPropertyChanged(() => this.IsFitRowsToPage);
      }
    }

    ///<summary>
    ///  Id the scaling ManuallyScalePercent?
    ///</summary>
    public bool IsManuallyScalePercent
    {
      get
      {
        return _pageScaling == PageScaling.ManuallyScalePercent;
      }
      set
      {
        if (value == true)
        {
          _pageScaling = PageScaling.ManuallyScalePercent;
        }
        this.OnPropertyChanged(() => this.IsFitToPage);
        this.OnPropertyChanged(() => this.IsNumberOfObjectsPerPage);
        this.OnPropertyChanged(() => this.IsManuallyScalePercent);
        this.OnPropertyChanged(() => this.IsFitColumnsToPage);
        this.OnPropertyChanged(() => this.IsFitRowsToPage);
      }
    }

    ///<summary>
    ///  Id the scaling FitColumnsToPage?
    ///</summary>
    public bool IsFitColumnsToPage
    {
      get
      {
        return _pageScaling == PageScaling.FitColumnsToPage;
      }
      set
      {
        if (value == true)
        {
          _pageScaling = PageScaling.FitColumnsToPage;
        }
        this.OnPropertyChanged(() => this.IsFitToPage);
        this.OnPropertyChanged(() => this.IsNumberOfObjectsPerPage);
        this.OnPropertyChanged(() => this.IsManuallyScalePercent);
        this.OnPropertyChanged(() => this.IsFitColumnsToPage);
        this.OnPropertyChanged(() => this.IsFitRowsToPage);
      }
    }

    /// <summary>
    /// Same pattern as the other flags, for fitting rows.
    /// </summary>
    public bool IsFitRowsToPage
    {
      get
      {
        return _pageScaling == PageScaling.FitRowsToPage;
      }
      set
      {
        if (value == true)
        {
          _pageScaling = PageScaling.FitRowsToPage;
        }
        this.OnPropertyChanged(() => this.IsFitToPage);
        this.OnPropertyChanged(() => this.IsNumberOfObjectsPerPage);
        this.OnPropertyChanged(() => this.IsManuallyScalePercent);
        this.OnPropertyChanged(() => this.IsFitColumnsToPage);
        this.OnPropertyChanged(() => this.IsFitRowsToPage);
      }
    }

    /// <summary>
    /// Writes the same field as the five flags but notifies only Scaling. Flags bound in the view
    /// are not told about a change made through this property.
    /// </summary>
    public PageScaling Scaling
    {
      get
      {
        return _pageScaling;
      }
      set
      {
        if (_pageScaling != value)
        {
          _pageScaling = value;
          this.OnPropertyChanged(() => this.Scaling);
        }
      }
    }

    /// <summary>
    /// Simple equality check; the code does not require the value to appear in PageSizes.
    /// </summary>
    public string SelectedPageSize
    {
      get
      {
        return _selectedPageSize;
      }
      set
      {
        if (_selectedPageSize != value)
        {
          _selectedPageSize = value;
          this.OnPropertyChanged(() => this.SelectedPageSize);
        }
      }
    }
    /// <summary>
    /// Returns the list passed to the constructor or SetPageSize itself, not a copy, so changes
    /// made through either reference are seen by both.
    /// </summary>
    public List<string> PageSizes
    {
      get
      {
        return _pageSizesList;
      }
    }

    /// <summary>
    /// Setting a margin directly notifies only the number. LeftAsString is not rewritten, so a
    /// bound text box keeps its old text.
    /// </summary>
    public double Left
    {
      get
      {
        return _left;
      }
      set
      {
        if (_left != value)
        {
          _left = value;
          this.OnPropertyChanged(() => this.Left);
        }
      }
    }

    public double Top
    {
      get
      {
        return _top;
      }
      set
      {
        if (_top != value)
        {
          _top = value;
          this.OnPropertyChanged(() => this.Top);
        }
      }
    }

    public double Right
    {
      get
      {
        return _right;
      }
      set
      {
        if (_right != value)
        {
          _right = value;
          this.OnPropertyChanged(() => this.Right);
        }
      }
    }

    public double Bottom
    {
      get
      {
        return _bottom;
      }
      set
      {
        if (_bottom != value)
        {
          _bottom = value;
          this.OnPropertyChanged(() => this.Bottom);
        }
      }
    }
    /// <summary>
    /// Replacing the item here does not reload the three header label fields; SetPageHeaderItem
    /// does that.
    /// </summary>
    public PrintingPageHeaderItem PageHeader
    {
      get
      {
        return _pageHeaderItem;
      }
      set
      {
        if (_pageHeaderItem != value)
        {
          _pageHeaderItem = value;
          this.OnPropertyChanged(() => this.PageHeader);
        }
      }
    }

    /// <summary>
    /// Writes the text both to the field the view binds and into the left entry of the held header
    /// item, so the item always carries the latest label. PageHeader must be non-null when this
    /// runs.
    /// </summary>
    public string LeftPageHeaderLabel
    {
      get
      {
        return _leftPageHeaderLabel;
      }
      set
      {
        if (_leftPageHeaderLabel != value)
        {
          _leftPageHeaderLabel = value;
          this.PageHeader.LeftPageHeader.Label = _leftPageHeaderLabel;
          this.OnPropertyChanged(() => this.LeftPageHeaderLabel);
        }
      }
    }

    /// <summary>
    /// Same flow for the center header entry.
    /// </summary>
    public string CenterPageHeaderLabel
    {
      get
      {
        return _centerPageHeaderLabel;
      }
      set
      {
        if (_centerPageHeaderLabel != value)
        {
          _centerPageHeaderLabel = value;
          this.PageHeader.CenterPageHeader.Label = _centerPageHeaderLabel;
          this.OnPropertyChanged(() => this.CenterPageHeaderLabel);
        }
      }
    }

    /// <summary>
    /// Same flow for the right header entry.
    /// </summary>
    public string RightPageHeaderLabel
    {
      get
      {
        return _rightPageHeaderLabel;
      }
      set
      {
        if (_rightPageHeaderLabel != value)
        {
          _rightPageHeaderLabel = value;
          this.PageHeader.RightPageHeader.Label = _rightPageHeaderLabel;
          this.OnPropertyChanged(() => this.RightPageHeaderLabel);
        }
      }
    }

    /// <summary>
    /// Replacing the item here leaves the five table label fields unchanged; SetTableTitleItem
    /// reloads them.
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
          this.OnPropertyChanged(() => this.TableTitleItem);
        }
      }
    }

    /// <summary>
    /// Writes through to the left table title entry of the held item as well as to the bound field.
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
          this.TableTitleItem.LeftTableTitle.Label = _leftTableTitleLabel;
          this.OnPropertyChanged(() => this.LeftTableTitleLabel);
        }
      }
    }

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
          this.TableTitleItem.CenterTableTitle.Label = _centerTableTitleLabel;
          this.OnPropertyChanged(() => this.CenterTableTitleLabel);
        }
      }
    }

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
          this.TableTitleItem.RightTableTitle.Label = _rightTableTitleLabel;
          this.OnPropertyChanged(() => this.RightTableTitleLabel);
        }
      }
    }

    /// <summary>
    /// The table data and footnote labels are stored on the table title item, alongside the three
    /// title labels.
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
          this.TableTitleItem.CenterTableData.Label = _centerTableDataLabel;
          this.OnPropertyChanged(() => this.CenterTableDataLabel);
        }
      }
    }

    /// <summary>
    /// Writes through to the footnote entry of the table title item; TableTitleItem must be
    /// non-null.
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
          this.TableTitleItem.CenterTableFootnote.Label = _centerTableFootnoteLabel;
          this.OnPropertyChanged(() => this.CenterTableFootnoteLabel);
        }
      }
    }
    /// <summary>
    /// Like PageHeader, replacing the item here does not refresh the footer label fields;
    /// SetPageFooterItem does.
    /// </summary>
    public PrintingPageFooterItem PageFooterItem
    {
      get
      {
        return _pageFooterItem;
      }
      set
      {
        if (_pageFooterItem != value)
        {
          _pageFooterItem = value;
          this.OnPropertyChanged(() => this.PageFooterItem);
        }
      }
    }

    /// <summary>
    /// Writes through to the left entry of the held footer item so it stays in step with the bound
    /// field.
    /// </summary>
    public string LeftPageFooterLabel
    {
      get
      {
        return _leftPageFooterLabel;
      }
      set
      {
        if (_leftPageFooterLabel != value)
        {
          _leftPageFooterLabel = value;
          this.PageFooterItem.LeftPageFooter.Label = _leftPageFooterLabel;
          this.OnPropertyChanged(() => this.LeftPageFooterLabel);
        }
      }
    }

    public string CenterPageFooterLabel
    {
      get
      {
        return _centerPageFooterLabel;
      }
      set
      {
        if (_centerPageFooterLabel != value)
        {
          _centerPageFooterLabel = value;
          this.PageFooterItem.CenterPageFooter.Label = _centerPageFooterLabel;
          this.OnPropertyChanged(() => this.CenterPageFooterLabel);
        }
      }
    }

    public string RightPageFooterLabel
    {
      get
      {
        return _rightPageFooterLabel;
      }
      set
      {
        if (_rightPageFooterLabel != value)
        {
          _rightPageFooterLabel = value;
          this.PageFooterItem.RightPageFooter.Label = _rightPageFooterLabel;
          this.OnPropertyChanged(() => this.RightPageFooterLabel);
        }
      }
    }

    /// <summary>
    /// Has no equality check and notifies only LeftPageHeaderBrush, not this property, so every
    /// assignment makes the view re-read the brush.
    /// </summary>
    public System.Drawing.Color LeftPageHeaderColor
    {
      get
      {
        return _leftPageHeaderColor;
      }
      set
      {
        _leftPageHeaderColor = value;
        this.OnPropertyChanged(() => this.LeftPageHeaderBrush);
      }
    }

    /// <summary>
    /// On every read, converts the stored color to a WPF color and returns the result of
    /// BrushCache.Get for it.
    /// </summary>
    public System.Windows.Media.Brush LeftPageHeaderBrush
    {
      get
      {
        return BrushCache.Get(ConvertColor(_leftPageHeaderColor));
      }
    }

    /// <summary>
    /// Same color-to-brush pattern as the left header: the setter notifies only the derived brush.
    /// </summary>
    public System.Drawing.Color CenterPageHeaderColor
    {
      get
      {
        return _centerPageHeaderColor;
      }
      set
      {
        _centerPageHeaderColor = value;
        this.OnPropertyChanged(() => this.CenterPageHeaderBrush);
      }
    }

    public System.Windows.Media.Brush CenterPageHeaderBrush
    {
      get
      {
        return BrushCache.Get(ConvertColor(_centerPageHeaderColor));
      }
    }

    public System.Drawing.Color RightPageHeaderColor
    {
      get
      {
        return _rightPageHeaderColor;
      }
      set
      {
        _rightPageHeaderColor = value;
        this.OnPropertyChanged(() => this.RightPageHeaderBrush);
      }
    }

    public System.Windows.Media.Brush RightPageHeaderBrush
    {
      get
      {
        return BrushCache.Get(ConvertColor(_rightPageHeaderColor));
      }
    }

    /// <summary>
    /// Table title colors follow the same pattern; each set notifies only its own brush.
    /// </summary>
    public System.Drawing.Color LeftTableTitleColor
    {
      get
      {
        return _leftTableTitleColor;
      }
      set
      {
        _leftTableTitleColor = value;
        this.OnPropertyChanged(() => this.LeftTableTitleBrush);
      }
    }

    public System.Windows.Media.Brush LeftTableTitleBrush
    {
      get
      {
        return BrushCache.Get(ConvertColor(_leftTableTitleColor));
      }
    }

    public System.Drawing.Color CenterTableTitleColor
    {
      get
      {
        return _centerTableTitleColor;
      }
      set
      {
        _centerTableTitleColor = value;
        this.OnPropertyChanged(() => this.CenterTableTitleBrush);
      }
    }

    public System.Windows.Media.Brush CenterTableTitleBrush
    {
      get
      {
        return BrushCache.Get(ConvertColor(_centerTableTitleColor));
      }
    }

    public System.Drawing.Color RightTableTitleColor
    {
      get
      {
        return _rightTableTitleColor;
      }
      set
      {
        _rightTableTitleColor = value;
        this.OnPropertyChanged(() => this.RightTableTitleBrush);
      }
    }

    public System.Windows.Media.Brush RightTableTitleBrush
    {
      get
      {
        return BrushCache.Get(ConvertColor(_rightTableTitleColor));
      }
    }

    /// <summary>
    /// The table data color drives only CenterTableDataBrush.
    /// </summary>
    public System.Drawing.Color CenterTableDataColor
    {
      get
      {
        return _centerTableDataColor;
      }
      set
      {
        _centerTableDataColor = value;
        this.OnPropertyChanged(() => this.CenterTableDataBrush);
      }
    }

    public System.Windows.Media.Brush CenterTableDataBrush
    {
      get
      {
        return BrushCache.Get(ConvertColor(_centerTableDataColor));
      }
    }

    /// <summary>
    /// The footnote color drives only CenterTableFootnoteBrush.
    /// </summary>
    public System.Drawing.Color CenterTableFootnoteColor
    {
      get
      {
        return _centerTableFootnoteColor;
      }
      set
      {
        _centerTableFootnoteColor = value;
        this.OnPropertyChanged(() => this.CenterTableFootnoteBrush);
      }
    }

    public System.Windows.Media.Brush CenterTableFootnoteBrush
    {
      get
      {
        return BrushCache.Get(ConvertColor(_centerTableFootnoteColor));
      }
    }

    /// <summary>
    /// Footer colors follow the same pattern as the header colors.
    /// </summary>
    public System.Drawing.Color LeftPageFooterColor
    {
      get
      {
        return _leftPageFooterColor;
      }
      set
      {
        _leftPageFooterColor = value;
        this.OnPropertyChanged(() => this.LeftPageFooterBrush);
      }
    }

    public System.Windows.Media.Brush LeftPageFooterBrush
    {
      get
      {
        return BrushCache.Get(ConvertColor(_leftPageFooterColor));
      }
    }

    public System.Drawing.Color CenterPageFooterColor
    {
      get
      {
        return _centerPageFooterColor;
      }
      set
      {
        _centerPageFooterColor = value;
        this.OnPropertyChanged(() => this.CenterPageFooterBrush);
      }
    }

    public System.Windows.Media.Brush CenterPageFooterBrush
    {
      get
      {
        return BrushCache.Get(ConvertColor(_centerPageFooterColor));
      }
    }

    public System.Drawing.Color RightPageFooterColor
    {
      get
      {
        return _rightPageFooterColor;
      }
      set
      {
        _rightPageFooterColor = value;
        this.OnPropertyChanged(() => this.RightPageFooterBrush);
      }
    }

    public System.Windows.Media.Brush RightPageFooterBrush
    {
      get
      {
        return BrushCache.Get(ConvertColor(_rightPageFooterColor));
      }
    }

    /// <summary>
    /// Accepts null and raises the five derived properties the view binds, but does not notify the
    /// Font property itself.
    /// </summary>
    public System.Drawing.Font LeftPageHeaderFont
    {
      get
      {
        return _leftPageHeaderFont;
      }
      set
      {
        _leftPageHeaderFont = value;
        this.OnPropertyChanged(() => this.LeftPageHeaderFontFamily);
        this.OnPropertyChanged(() => this.LeftPageHeaderFontSize);
        this.OnPropertyChanged(() => this.LeftPageHeaderFontStyle);
        this.OnPropertyChanged(() => this.LeftPageHeaderFontWeight);
        this.OnPropertyChanged(() => this.LeftPageHeaderTextDecorations);
      }
    }

    /// <summary>
    /// Builds a new WPF FontFamily from the GDI font's Name on every read.
    /// </summary>
    public System.Windows.Media.FontFamily LeftPageHeaderFontFamily
    {
      get
      {
        return new System.Windows.Media.FontFamily(_leftPageHeaderFont.Name);
      }
    }

    /// <summary>
    /// Returns the GDI font's Size unchanged, in that font's own unit, or 0 when no font is set.
    /// </summary>
    public float LeftPageHeaderFontSize
    {
      get
      {
        if (_leftPageHeaderFont != null)
        {
          return _leftPageHeaderFont.Size;
        }
        else
        {
          return 0;
        }
      }
    }

    /// <summary>
    /// Delegates to GetFontStyle, which maps only the italic bit of the GDI style.
    /// </summary>
    public System.Windows.FontStyle LeftPageHeaderFontStyle
    {
      get
      {
        return GetFontStyle(_leftPageHeaderFont);
      }
    }

    public System.Windows.FontWeight LeftPageHeaderFontWeight
    {
      get
      {
        return GetFontWeight(_leftPageHeaderFont);
      }
    }

    /// <summary>
    /// Returns null when no font is set; otherwise returns a new collection, which is empty for a
    /// font with no underline or strikeout.
    /// </summary>
    public System.Windows.TextDecorationCollection LeftPageHeaderTextDecorations
    {
      get
      {
        return GetTextDecorations(_leftPageHeaderFont);
      }
    }

    /// <summary>
    /// Center header font: same fan-out of five notifications as the left header font.
    /// </summary>
    public System.Drawing.Font CenterPageHeaderFont
    {
      get
      {
        return _centerPageHeaderFont;
      }
      set
      {
        _centerPageHeaderFont = value;
        this.OnPropertyChanged(() => this.CenterPageHeaderFontFamily);
        this.OnPropertyChanged(() => this.CenterPageHeaderFontSize);
        this.OnPropertyChanged(() => this.CenterPageHeaderFontStyle);
        this.OnPropertyChanged(() => this.CenterPageHeaderFontWeight);
        this.OnPropertyChanged(() => this.CenterPageHeaderTextDecorations);
      }
    }

    public System.Windows.Media.FontFamily CenterPageHeaderFontFamily
    {
      get
      {
        return new System.Windows.Media.FontFamily(_centerPageHeaderFont.Name);
      }
    }

    /// <summary>
    /// 0 when the center header font is null, otherwise its Size.
    /// </summary>
    public float CenterPageHeaderFontSize
    {
      get
      {
        if (_centerPageHeaderFont != null)
        {
          return _centerPageHeaderFont.Size;
        }
        else
        {
          return 0;
        }
      }
    }

    public System.Windows.FontStyle CenterPageHeaderFontStyle
    {
      get
      {
        return GetFontStyle(_centerPageHeaderFont);
      }
    }

    public System.Windows.FontWeight CenterPageHeaderFontWeight
    {
      get
      {
        return GetFontWeight(_centerPageHeaderFont);
      }
    }

    public System.Windows.TextDecorationCollection CenterPageHeaderTextDecorations
    {
      get
      {
        return GetTextDecorations(_centerPageHeaderFont);
      }
    }

    /// <summary>
    /// Right header font uses the same derived-property set.
    /// </summary>
    public System.Drawing.Font RightPageHeaderFont
    {
      get
      {
        return _rightPageHeaderFont;
      }
      set
      {
        _rightPageHeaderFont = value;
        this.OnPropertyChanged(() => this.RightPageHeaderFontFamily);
        this.OnPropertyChanged(() => this.RightPageHeaderFontSize);
        this.OnPropertyChanged(() => this.RightPageHeaderFontStyle);
        this.OnPropertyChanged(() => this.RightPageHeaderFontWeight);
        this.OnPropertyChanged(() => this.RightPageHeaderTextDecorations);
      }
    }

    public System.Windows.Media.FontFamily RightPageHeaderFontFamily
    {
      get
      {
        return new System.Windows.Media.FontFamily(_rightPageHeaderFont.Name);
      }
    }

    public float RightPageHeaderFontSize
    {
      get
      {
        if (_rightPageHeaderFont != null)
        {
          return _rightPageHeaderFont.Size;
        }
        else
        {
          return 0;
        }
      }
    }

    public System.Windows.FontStyle RightPageHeaderFontStyle
    {
      get
      {
        return GetFontStyle(_rightPageHeaderFont);
      }
    }

    public System.Windows.FontWeight RightPageHeaderFontWeight
    {
      get
      {
        return GetFontWeight(_rightPageHeaderFont);
      }
    }

    public System.Windows.TextDecorationCollection RightPageHeaderTextDecorations
    {
      get
      {
        return GetTextDecorations(_rightPageHeaderFont);
      }
    }

    /// <summary>
    /// Table title fonts follow the same pattern; each setter refreshes family, size, style, weight
    /// and decorations.
    /// </summary>
    public System.Drawing.Font LeftTableTitleFont
    {
      get
      {
        return _leftTableTitleFont;
      }
      set
      {
        _leftTableTitleFont = value;
        this.OnPropertyChanged(() => this.LeftTableTitleFontFamily);
        this.OnPropertyChanged(() => this.LeftTableTitleFontSize);
        this.OnPropertyChanged(() => this.LeftTableTitleFontStyle);
        this.OnPropertyChanged(() => this.LeftTableTitleFontWeight);
        this.OnPropertyChanged(() => this.LeftTableTitleTextDecorations);
      }
    }

    public System.Windows.Media.FontFamily LeftTableTitleFontFamily
    {
      get
      {
        return new System.Windows.Media.FontFamily(_leftTableTitleFont.Name);
      }
    }

    /// <summary>
    /// 0 when the left table title font is null.
    /// </summary>
    public float LeftTableTitleFontSize
    {
      get
      {
        if (_leftTableTitleFont != null)
        {
          return _leftTableTitleFont.Size;
        }
        else
        {
          return 0;
        }
      }
    }

    public System.Windows.FontStyle LeftTableTitleFontStyle
    {
      get
      {
        return GetFontStyle(_leftTableTitleFont);
      }
    }

    public System.Windows.FontWeight LeftTableTitleFontWeight
    {
      get
      {
        return GetFontWeight(_leftTableTitleFont);
      }
    }

    public System.Windows.TextDecorationCollection LeftTableTitleTextDecorations
    {
      get
      {
        return GetTextDecorations(_leftTableTitleFont);
      }
    }

    public System.Drawing.Font CenterTableTitleFont
    {
      get
      {
        return _centerTableTitleFont;
      }
      set
      {
        _centerTableTitleFont = value;
        this.OnPropertyChanged(() => this.CenterTableTitleFontFamily);
        this.OnPropertyChanged(() => this.CenterTableTitleFontSize);
        this.OnPropertyChanged(() => this.CenterTableTitleFontStyle);
        this.OnPropertyChanged(() => this.CenterTableTitleFontWeight);
        this.OnPropertyChanged(() => this.CenterTableTitleTextDecorations);
      }
    }

    public System.Windows.Media.FontFamily CenterTableTitleFontFamily
    {
      get
      {
        return new System.Windows.Media.FontFamily(_centerTableTitleFont.Name);
      }
    }

    public float CenterTableTitleFontSize
    {
      get
      {
        if (_centerTableTitleFont != null)
        {
          return _centerTableTitleFont.Size;
        }
        else
        {
          return 0;
        }
      }
    }

    public System.Windows.FontStyle CenterTableTitleFontStyle
    {
      get
      {
        return GetFontStyle(_centerTableTitleFont);
      }
    }

    public System.Windows.FontWeight CenterTableTitleFontWeight
    {
      get
      {
        return GetFontWeight(_centerTableTitleFont);
      }
    }

    public System.Windows.TextDecorationCollection CenterTableTitleTextDecorations
    {
      get
      {
        return GetTextDecorations(_centerTableTitleFont);
      }
    }

    public System.Drawing.Font RightTableTitleFont
    {
      get
      {
        return _rightTableTitleFont;
      }
      set
      {
        _rightTableTitleFont = value;
        this.OnPropertyChanged(() => this.RightTableTitleFontFamily);
        this.OnPropertyChanged(() => this.RightTableTitleFontSize);
        this.OnPropertyChanged(() => this.RightTableTitleFontStyle);
        this.OnPropertyChanged(() => this.RightTableTitleFontWeight);
        this.OnPropertyChanged(() => this.RightTableTitleTextDecorations);
      }
    }

    public System.Windows.Media.FontFamily RightTableTitleFontFamily
    {
      get
      {
        return new System.Windows.Media.FontFamily(_rightTableTitleFont.Name);
      }
    }

    public float RightTableTitleFontSize
    {
      get
      {
        if (_rightTableTitleFont != null)
        {
          return _rightTableTitleFont.Size;
        }
        else
        {
          return 0;
        }
      }
    }

    public System.Windows.FontStyle RightTableTitleFontStyle
    {
      get
      {
        return GetFontStyle(_rightTableTitleFont);
      }
    }

    public System.Windows.FontWeight RightTableTitleFontWeight
    {
      get
      {
        return GetFontWeight(_rightTableTitleFont);
      }
    }

    public System.Windows.TextDecorationCollection RightTableTitleTextDecorations
    {
      get
      {
        return GetTextDecorations(_rightTableTitleFont);
      }
    }

    /// <summary>
    /// The table data font has its own five derived properties, separate from the title fonts.
    /// </summary>
    public System.Drawing.Font CenterTableDataFont
    {
      get
      {
        return _centerTableDataFont;
      }
      set
      {
        _centerTableDataFont = value;
        this.OnPropertyChanged(() => this.CenterTableDataFontFamily);
        this.OnPropertyChanged(() => this.CenterTableDataFontSize);
        this.OnPropertyChanged(() => this.CenterTableDataFontStyle);
        this.OnPropertyChanged(() => this.CenterTableDataFontWeight);
        this.OnPropertyChanged(() => this.CenterTableDataTextDecorations);
      }
    }

    public System.Windows.Media.FontFamily CenterTableDataFontFamily
    {
      get
      {
        return new System.Windows.Media.FontFamily(_centerTableDataFont.Name);
      }
    }

    /// <summary>
    /// 0 when no table data font is set.
    /// </summary>
    public float CenterTableDataFontSize
    {
      get
      {
        if (_centerTableDataFont != null)
        {
          return _centerTableDataFont.Size;
        }
        else
        {
          return 0;
        }
      }
    }

    public System.Windows.FontStyle CenterTableDataFontStyle
    {
      get
      {
        return GetFontStyle(_centerTableDataFont);
      }
    }

    public System.Windows.FontWeight CenterTableDataFontWeight
    {
      get
      {
        return GetFontWeight(_centerTableDataFont);
      }
    }

    public System.Windows.TextDecorationCollection CenterTableDataTextDecorations
    {
      get
      {
        return GetTextDecorations(_centerTableDataFont);
      }
    }

    /// <summary>
    /// The footnote font follows the same five-notification pattern.
    /// </summary>
    public System.Drawing.Font CenterTableFootnoteFont
    {
      get
      {
        return _centerTableFootnoteFont;
      }
      set
      {
        _centerTableFootnoteFont = value;
        this.OnPropertyChanged(() => this.CenterTableFootnoteFontFamily);
        this.OnPropertyChanged(() => this.CenterTableFootnoteFontSize);
        this.OnPropertyChanged(() => this.CenterTableFootnoteFontStyle);
        this.OnPropertyChanged(() => this.CenterTableFootnoteFontWeight);
        this.OnPropertyChanged(() => this.CenterTableFootnoteTextDecorations);
      }
    }

    public System.Windows.Media.FontFamily CenterTableFootnoteFontFamily
    {
      get
      {
        return new System.Windows.Media.FontFamily(_centerTableFootnoteFont.Name);
      }
    }

    public float CenterTableFootnoteFontSize
    {
      get
      {
        if (_centerTableFootnoteFont != null)
        {
          return _centerTableFootnoteFont.Size;
        }
        else
        {
          return 0;
        }
      }
    }

    public System.Windows.FontStyle CenterTableFootnoteFontStyle
    {
      get
      {
        return GetFontStyle(_centerTableFootnoteFont);
      }
    }

    public System.Windows.FontWeight CenterTableFootnoteFontWeight
    {
      get
      {
        return GetFontWeight(_centerTableFootnoteFont);
      }
    }

    public System.Windows.TextDecorationCollection CenterTableFootnoteTextDecorations
    {
      get
      {
        return GetTextDecorations(_centerTableFootnoteFont);
      }
    }

    /// <summary>
    /// Footer fonts mirror the header fonts one for one.
    /// </summary>
    public System.Drawing.Font LeftPageFooterFont
    {
      get
      {
        return _leftPageFooterFont;
      }
      set
      {
        _leftPageFooterFont = value;
        this.OnPropertyChanged(() => this.LeftPageFooterFontFamily);
        this.OnPropertyChanged(() => this.LeftPageFooterFontSize);
        this.OnPropertyChanged(() => this.LeftPageFooterFontStyle);
        this.OnPropertyChanged(() => this.LeftPageFooterFontWeight);
        this.OnPropertyChanged(() => this.LeftPageFooterTextDecorations);
      }
    }

    public System.Windows.Media.FontFamily LeftPageFooterFontFamily
    {
      get
      {
        return new System.Windows.Media.FontFamily(_leftPageFooterFont.Name);
      }
    }

    /// <summary>
    /// 0 when the left footer font is null, otherwise its Size.
    /// </summary>
    public float LeftPageFooterFontSize
    {
      get
      {
        if (_leftPageFooterFont != null)
        {
          return _leftPageFooterFont.Size;
        }
        else
        {
          return 0;
        }
      }
    }

    public System.Windows.FontStyle LeftPageFooterFontStyle
    {
      get
      {
        return GetFontStyle(_leftPageFooterFont);
      }
    }

    public System.Windows.FontWeight LeftPageFooterFontWeight
    {
      get
      {
        return GetFontWeight(_leftPageFooterFont);
      }
    }

    public System.Windows.TextDecorationCollection LeftPageFooterTextDecorations
    {
      get
      {
        return GetTextDecorations(_leftPageFooterFont);
      }
    }

    public System.Drawing.Font CenterPageFooterFont
    {
      get
      {
        return _centerPageFooterFont;
      }
      set
      {
        _centerPageFooterFont = value;
        this.OnPropertyChanged(() => this.CenterPageFooterFontFamily);
        this.OnPropertyChanged(() => this.CenterPageFooterFontSize);
        this.OnPropertyChanged(() => this.CenterPageFooterFontStyle);
        this.OnPropertyChanged(() => this.CenterPageFooterFontWeight);
        this.OnPropertyChanged(() => this.CenterPageFooterTextDecorations);
      }
    }

    public System.Windows.Media.FontFamily CenterPageFooterFontFamily
    {
      get
      {
        return new System.Windows.Media.FontFamily(_centerPageFooterFont.Name);
      }
    }

    public float CenterPageFooterFontSize
    {
      get
      {
        if (_centerPageFooterFont != null)
        {
          return _centerPageFooterFont.Size;
        }
        else
        {
          return 0;
        }
      }
    }

    public System.Windows.FontStyle CenterPageFooterFontStyle
    {
      get
      {
        return GetFontStyle(_centerPageFooterFont);
      }
    }

    public System.Windows.FontWeight CenterPageFooterFontWeight
    {
      get
      {
        return GetFontWeight(_centerPageFooterFont);
      }
    }

    public System.Windows.TextDecorationCollection CenterPageFooterTextDecorations
    {
      get
      {
        return GetTextDecorations(_centerPageFooterFont);
      }
    }

    /// <summary>
    /// The last of the eleven font slots; same pattern as the others.
    /// </summary>
    public System.Drawing.Font RightPageFooterFont
    {
      get
      {
        return _rightPageFooterFont;
      }
      set
      {
        _rightPageFooterFont = value;
        this.OnPropertyChanged(() => this.RightPageFooterFontFamily);
        this.OnPropertyChanged(() => this.RightPageFooterFontSize);
        this.OnPropertyChanged(() => this.RightPageFooterFontStyle);
        this.OnPropertyChanged(() => this.RightPageFooterFontWeight);
        this.OnPropertyChanged(() => this.RightPageFooterTextDecorations);
      }
    }

    public System.Windows.Media.FontFamily RightPageFooterFontFamily
    {
      get
      {
        return new System.Windows.Media.FontFamily(_rightPageFooterFont.Name);
      }
    }

    public float RightPageFooterFontSize
    {
      get
      {
        if (_rightPageFooterFont != null)
        {
          return _rightPageFooterFont.Size;
        }
        else
        {
          return 0;
        }
      }
    }

    /// <summary>
    /// Maps the right footer font through the shared style helper, so a null font gives Normal.
    /// </summary>
    public System.Windows.FontStyle RightPageFooterFontStyle
    {
      get
      {
        return GetFontStyle(_rightPageFooterFont);
      }
    }

    public System.Windows.FontWeight RightPageFooterFontWeight
    {
      get
      {
        return GetFontWeight(_rightPageFooterFont);
      }
    }

    public System.Windows.TextDecorationCollection RightPageFooterTextDecorations
    {
      get
      {
        return GetTextDecorations(_rightPageFooterFont);
      }
    }

    /// <summary>
    /// Read-only here; the instance is fixed at construction.
    /// </summary>
    public PrintingPrintOptionsChangeViewModel Options
    {
      get
      {
        return _options;
      }
    }

    /// <summary>
    /// Set by NumberOfObjectsPerPageAsString after validation, or directly. Setting it here does
    /// not update the text.
    /// </summary>
    public int NumberOfObjectsPerPage
    {
      get
      {
        return _numberOfObjectsPerPage;
      }
      set
      {
        if (_numberOfObjectsPerPage != value)
        {
          _numberOfObjectsPerPage = value;
          this.OnPropertyChanged(() => this.NumberOfObjectsPerPage);
        }
      }
    }

    /// <summary>
    /// Stores the raw text first, then validates it. Non-integer text, or an integer outside 1 to
    /// 9, records the message and leaves NumberOfObjectsPerPage unchanged; a valid value clears the
    /// entry and updates the number. For example, "12" keeps the old number and shows the message,
    /// and then "3" removes the message and sets 3.
    /// </summary>
    public string NumberOfObjectsPerPageAsString
    {
      get
      {
        return _numberOfObjectsPerPageAsString;
      }
      set
      {
        if (_numberOfObjectsPerPageAsString != value)
        {
          _numberOfObjectsPerPageAsString = value;

          int numberOfObjectsPerPage;
          // int.TryParse uses the current culture with integer style: surrounding whitespace and a
          // sign are accepted, but "2.0" and null fail.
          if (int.TryParse(_numberOfObjectsPerPageAsString, out numberOfObjectsPerPage) == false)
          {
            if (_errors.ContainsKey("NumberOfObjectsPerPageAsString") == false)
            {
              _errors.Add("NumberOfObjectsPerPageAsString", "Number of objects per page must be between 1 and 9.");
            }
          }
          else if ((numberOfObjectsPerPage < 1) || (numberOfObjectsPerPage > 9))
          {
            if (_errors.ContainsKey("NumberOfObjectsPerPageAsString") == false)
            {
              _errors.Add("NumberOfObjectsPerPageAsString", "Number of objects per page must be between 1 and 9.");
            }
          }
          else
          {
            if (_errors.ContainsKey("NumberOfObjectsPerPageAsString") == true)
            {
              _errors.Remove("NumberOfObjectsPerPageAsString");
            }
            this.NumberOfObjectsPerPage = numberOfObjectsPerPage;
          }
          // IsOk is re-raised on every edit because the error dictionary may have just gained or
          // lost this entry.
          this.OnPropertyChanged(() => this.NumberOfObjectsPerPageAsString);
          this.OnPropertyChanged(() => this.IsOk);
        }
      }
    }

    public int ManuallyScalePercent
    {
      get
      {
        return _manuallyScalePercent;
      }
      set
      {
        if (_manuallyScalePercent != value)
        {
          _manuallyScalePercent = value;
          this.OnPropertyChanged(() => this.ManuallyScalePercent);
        }
      }
    }

    /// <summary>
    /// Same flow with an inclusive range of 10 to 100. "5" and "abc" both record the same message,
    /// while "75" clears it and sets ManuallyScalePercent to 75.
    /// </summary>
    public string ManuallyScalePercentAsString
    {
      get
      {
        return _manuallyScalePercentAsString;
      }
      set
      {
        if (_manuallyScalePercentAsString != value)
        {
          _manuallyScalePercentAsString = value;

          int manuallyScalePercent;
          if (int.TryParse(_manuallyScalePercentAsString, out manuallyScalePercent) == false)
          {
            if (_errors.ContainsKey("ManuallyScalePercentAsString") == false)
            {
              _errors.Add("ManuallyScalePercentAsString", "Manually Scale Percent must be between 10 and 100.");
            }
          }
          else if ((manuallyScalePercent < 10) || (manuallyScalePercent > 100))
          {
            if (_errors.ContainsKey("ManuallyScalePercentAsString") == false)
            {
              _errors.Add("ManuallyScalePercentAsString", "Manually Scale Percent must be between 10 and 100.");
            }
          }
          else
          {
            if (_errors.ContainsKey("ManuallyScalePercentAsString") == true)
            {
              _errors.Remove("ManuallyScalePercentAsString");
            }
            this.ManuallyScalePercent = manuallyScalePercent;
          }

          this.OnPropertyChanged(() => this.ManuallyScalePercentAsString);
          this.OnPropertyChanged(() => this.IsOk);
        }
      }
    }

    /// <summary>
    /// Parses a margin in the current culture first, then in the invariant culture, without
    /// group separators.
    /// </summary>
    private static bool TryParseMargin(string text, out double value)
    {
      // NumberStyles.Float accepts whitespace, a leading sign, a decimal point and an exponent,
      // but not group separators. In a culture whose decimal mark is a comma, "0,5" parses as 0.5
      // on the first try; "0.5" fails there and then parses as 0.5 under the invariant culture.
      // Null text fails both tries.
      return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)
        || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    /// <summary>
    /// Parsed through TryParseMargin. Unparseable text or a value below 0.0 records the message and
    /// keeps Left; 0 and above clears the entry and sets Left. For example, "-1" records the
    /// message, "0" passes, and "0.25" sets Left to 0.25.
    /// </summary>
    public string LeftAsString
    {
      get
      {
        return _leftAsString;
      }
      set
      {
        if (_leftAsString != value)
        {
          _leftAsString = value;

          double left;
          if (TryParseMargin(_leftAsString, out left) == false)
          {
            if (_errors.ContainsKey("LeftAsString") == false)
            {
              _errors.Add("LeftAsString", "Left margin of page must greater than 0.");
            }
          }
          else if (left < 0.0)
          {
            if (_errors.ContainsKey("LeftAsString") == false)
            {
              _errors.Add("LeftAsString", "Left margin of page must greater than 0.");
            }
          }
          else
          {
            if (_errors.ContainsKey("LeftAsString") == true)
            {
              _errors.Remove("LeftAsString");
            }
            this.Left = left;
          }

          this.OnPropertyChanged(() => this.LeftAsString);
          this.OnPropertyChanged(() => this.IsOk);
        }
      }
    }

    /// <summary>
    /// Same flow for the top margin, keyed "TopAsString" in the error dictionary.
    /// </summary>
    public string TopAsString
    {
      get
      {
        return _topAsString;
      }
      set
      {
        if (_topAsString != value)
        {
          _topAsString = value;
          double top;
          if (TryParseMargin(_topAsString, out top) == false)
          {
            if (_errors.ContainsKey("TopAsString") == false)
            {
              _errors.Add("TopAsString", "Top margin of page must greater than 0.");
            }
          }
          else if (top < 0.0)
          {
            if (_errors.ContainsKey("TopAsString") == false)
            {
              _errors.Add("TopAsString", "Top margin of page must greater than 0.");
            }
          }
          else
          {
            if (_errors.ContainsKey("TopAsString") == true)
            {
              _errors.Remove("TopAsString");
            }
            this.Top = top;
          }
          this.OnPropertyChanged(() => this.TopAsString);
          this.OnPropertyChanged(() => this.IsOk);
        }
      }
    }
    /// <summary>
    /// Same flow for the right margin, keyed "RightAsString".
    /// </summary>
    public string RightAsString
    {
      get
      {
        return _rightAsString;
      }
      set
      {
        if (_rightAsString != value)
        {
          _rightAsString = value;

          double right;
          if (TryParseMargin(_rightAsString, out right) == false)
          {
            if (_errors.ContainsKey("RightAsString") == false)
            {
              _errors.Add("RightAsString", "Right margin of page must greater than 0.");
            }
          }
          else if (right < 0.0)
          {
            if (_errors.ContainsKey("RightAsString") == false)
            {
              _errors.Add("RightAsString", "Right margin of page must greater than 0.");
            }
          }
          else
          {
            if (_errors.ContainsKey("RightAsString") == true)
            {
              _errors.Remove("RightAsString");
            }
            this.Right = right;
          }
          this.OnPropertyChanged(() => this.RightAsString);
          this.OnPropertyChanged(() => this.IsOk);
        }
      }
    }

    /// <summary>
    /// Same flow for the bottom margin, keyed "BottomAsString".
    /// </summary>
    public string BottomAsString
    {
      get
      {
        return _bottomAsString;
      }
      set
      {
        if (_bottomAsString != value)
        {
          _bottomAsString = value;

          double bottom;
          if (TryParseMargin(_bottomAsString, out bottom) == false)
          {
            if (_errors.ContainsKey("BottomAsString") == false)
            {
              _errors.Add("BottomAsString", "Bottom margin of page must greater than 0.");
            }
          }
          else if (bottom < 0.0)
          {
            if (_errors.ContainsKey("BottomAsString") == false)
            {
              _errors.Add("BottomAsString", "Bottom margin of page must greater than 0.");
            }
          }
          else
          {
            if (_errors.ContainsKey("BottomAsString") == true)
            {
              _errors.Remove("BottomAsString");
            }
            this.Bottom = bottom;
          }
          this.OnPropertyChanged(() => this.BottomAsString);
          this.OnPropertyChanged(() => this.IsOk);
        }
      }
    }

    /// <summary>
    /// ToList builds a new list on each call, so adding to or removing from the result does not
    /// change the levels. IsOk iterates this copy.
    /// </summary>
    public List<PrintingLevelViewModel> PrintingLevels
    {
      get
      {
        return _printingLevels.ToList<PrintingLevelViewModel>();
      }
    }
    /// <summary>
    /// Default collection view over the levels, set by InitPrintingLevels. Its current item is the
    /// level the delete command removes.
    /// </summary>
    public System.ComponentModel.ICollectionView PrintingLevelItems { get; private set; }
    /// <summary>
    /// Both commands are assigned in InitPrintingLevels and stay null until it has wired them.
    /// </summary>
    public ICommand AddPrintingLevelCommand { get; private set; }
    public ICommand DeletePrintingLevelCommand { get; private set; }

    /// <summary>
    /// Any value other than Landscape is treated as portrait.
    /// </summary>
    public void SetPageOrientation(PageOrientation pageOrientation)
    {
      if (pageOrientation == PageOrientation.Landscape)
      {
        this.IsLandscape = true;
      }
      else
      {
        this.IsPortrait = true;
      }
    }

    /// <summary>
    /// Derived from the flag, so it reflects the last orientation setter used.
    /// </summary>
    public PageOrientation GetPageOrientation()
    {
      if (this.IsLandscape == true)
      {
        return Model.Printing.PageOrientation.Landscape;
      }
      else
      {
        return Model.Printing.PageOrientation.Portrait;
      }
    }

    /// <summary>
    /// Writes the fields and their invariant-culture text directly, without notification or range
    /// checks. Out-of-range numbers are stored as given, and existing error entries are left in
    /// place.
    /// </summary>
    public void SetPageScaling(PageScaling pageScaling, int numberOfObjectsPerPage, int manuallyScalePercent)
    {
      _pageScaling = pageScaling;
      _numberOfObjectsPerPage = numberOfObjectsPerPage;
      _numberOfObjectsPerPageAsString = numberOfObjectsPerPage.ToString(CultureInfo.InvariantCulture);
      _manuallyScalePercent = manuallyScalePercent;
      _manuallyScalePercentAsString = manuallyScalePercent.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Replaces both the selection and the list without notification, so a bound view is not told.
    /// </summary>
    public void SetPageSize(string selectedPageSize, List<string> pageSizes)
    {
      _selectedPageSize = selectedPageSize;
      _pageSizesList = pageSizes;
    }

    public string GetPageSize()
    {
      return _selectedPageSize;
    }

    /// <summary>
    /// Both overloads write each number and its invariant text together, so every AsString property
    /// starts matching its number; for example, 0.75 gives "0.75". No notifications are raised and
    /// the error dictionary is left untouched.
    /// </summary>
    public void SetPageMargins(Model.Printing.Margin margin)
    {
      _left = margin.Left;
      _leftAsString = margin.Left.ToString(CultureInfo.InvariantCulture);
      _top = margin.Top;
      _topAsString = margin.Top.ToString(CultureInfo.InvariantCulture);
      _right = margin.Right;
      _rightAsString = margin.Right.ToString(CultureInfo.InvariantCulture);
      _bottom = margin.Bottom;
      _bottomAsString = margin.Bottom.ToString(CultureInfo.InvariantCulture);
    }

    public void SetPageMargins(double left, double top, double right, double bottom)
    {
      _left = left;
      _leftAsString = left.ToString(CultureInfo.InvariantCulture);
      _top = top;
      _topAsString = top.ToString(CultureInfo.InvariantCulture);
      _right = right;
      _rightAsString = right.ToString(CultureInfo.InvariantCulture);
      _bottom = bottom;
      _bottomAsString = bottom.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Builds a new Margin from the numeric values. While a box holds invalid text, its side
    /// contributes the last valid number.
    /// </summary>
    public Model.Printing.Margin GetPageMargins()
    {
      return new Model.Printing.Margin(this.Left, this.Top, this.Right, this.Bottom);
    }

    /// <summary>
    /// Keeps the item by reference so the label setters can edit it later. Its three labels are
    /// copied into the bound fields without notification.
    /// </summary>
    public void SetPageHeaderItem(PrintingPageHeaderItem pageHeaderItem)
    {
      _pageHeaderItem = pageHeaderItem;
      _leftPageHeaderLabel = _pageHeaderItem.LeftLabel;
      _centerPageHeaderLabel = _pageHeaderItem.CenterLabel;
      _rightPageHeaderLabel = _pageHeaderItem.RightLabel;
    }

    public PrintingPageHeaderItem GetPageHeaderItem()
    {
      return _pageHeaderItem;
    }

    /// <summary>
    /// Same idea for the table item, copying all five labels: three titles, data and footnote.
    /// </summary>
    public void SetTableTitleItem(PrintingTableTitleItem tableTitleItem)
    {
      this._tableTitleItem = tableTitleItem;
      _leftTableTitleLabel = tableTitleItem.LeftTableTitleLabel;
      _centerTableTitleLabel = tableTitleItem.CenterTableTitleLabel;
      _rightTableTitleLabel = tableTitleItem.RightTableTitleLabel;
      _centerTableDataLabel = tableTitleItem.CenterTableDataLabel;
      _centerTableFootnoteLabel = tableTitleItem.CenterTableFootnoteLabel;
    }

    public PrintingTableTitleItem GetTableTitleItem()
    {
      return _tableTitleItem;
    }

    /// <summary>
    /// Keeps the footer item by reference and copies its three labels.
    /// </summary>
    public void SetPageFooterItem(PrintingPageFooterItem pageFooterItem)
    {
      _pageFooterItem = pageFooterItem;
      _leftPageFooterLabel = _pageFooterItem.LeftLabel;
      _centerPageFooterLabel = _pageFooterItem.CenterLabel;
      _rightPageFooterLabel = _pageFooterItem.RightLabel;
    }

    public PrintingPageFooterItem GetPageFooterItem()
    {
      return _pageFooterItem;
    }

    /// <summary>
    /// Copies the alpha, red, green and blue bytes unchanged; for example, ARGB 255, 0, 128, 0
    /// becomes the same WPF color. It is virtual so derived classes can change the mapping.
    /// </summary>
    protected virtual System.Windows.Media.Color ConvertColor(System.Drawing.Color color)
    {
      return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
    }
    /// <summary>
    /// null and Regular give Normal. Any style with the Italic bit gives Italic, so Bold|Italic
    /// gives Italic. Other styles, such as Bold alone, give Normal because weight and decorations
    /// come from the other helpers.
    /// </summary>
    protected virtual System.Windows.FontStyle GetFontStyle(System.Drawing.Font font)
    {
      if (font == null)
      {
        return System.Windows.FontStyles.Normal;
      }
      if (font.Style == System.Drawing.FontStyle.Regular)
      {
        return System.Windows.FontStyles.Normal;
      }
      else if ((font.Style & System.Drawing.FontStyle.Italic) != 0)
      {
        return System.Windows.FontStyles.Italic;
      }
      return System.Windows.FontStyles.Normal;
    }
    /// <summary>
    /// Reads only the Bold flag of the GDI font; null gives Normal.
    /// </summary>
    protected virtual System.Windows.FontWeight GetFontWeight(System.Drawing.Font font)
    {
      if (font == null)
      {
        return System.Windows.FontWeights.Normal;
      }
      if (font.Bold == false)
      {
        return System.Windows.FontWeights.Normal;
      }
      return System.Windows.FontWeights.Bold;
    }
    /// <summary>
    /// Underline and Strikeout each add the first decoration of the matching WPF preset, so
    /// Underline|Strikeout gives two entries. A plain font gives an empty collection rather than
    /// null.
    /// </summary>
    protected virtual System.Windows.TextDecorationCollection GetTextDecorations(System.Drawing.Font font)
    {
      if (font == null)
      {
        return null;
      }
      System.Windows.TextDecorationCollection textDecorations = new System.Windows.TextDecorationCollection();
      if (font.Underline == true)
      {
        textDecorations.Add(System.Windows.TextDecorations.Underline[0]);
      }
      if (font.Strikeout == true)
      {
        textDecorations.Add(System.Windows.TextDecorations.Strikethrough[0]);
      }
      return textDecorations;
    }

    /// <summary>
    /// Pass-throughs to the options view model, so the page setup can expose this single option
    /// without callers reaching into Options.
    /// </summary>
    public bool GetTableBackgroundIsBlackAndWhite()
    {
      return _options.TableBackgroundIsBlackAndWhite;
    }

    public void SetTableBackgroundIsBlackAndWhite(bool isBlackAndWhite)
    {
      _options.TableBackgroundIsBlackAndWhite = isBlackAndWhite;
    }

    /// <summary>
    /// Fills the level collection once and wires the view, commands and handlers. If levels already
    /// exist it returns before any wiring, so a repeated call adds no second set of commands or
    /// handlers.
    /// </summary>
    protected void InitPrintingLevels(List<Model.Printing.PrintingLevel> vmList = null)
    {
      if (_printingLevels == null)
      {
        _printingLevels = new ObservableCollection<PrintingLevelViewModel>();
      }

      if (_printingLevels.Count > 0)
      {
        return;
      }
      else if (vmList == null)
      {
        PrintingLevelViewModel vm01 = new PrintingLevelViewModel(Model.Printing.PrintingLevel.DefaultPrintingLevel());
        _printingLevels.Add(vm01);
      }
      else if (vmList.Count == 0)
      {
        PrintingLevelViewModel vm01 = new PrintingLevelViewModel(Model.Printing.PrintingLevel.DefaultPrintingLevel());
        _printingLevels.Add(vm01);
      }
      else
      {
        // Each model level is wrapped in a new view model, in list order.
        foreach (var plVM in vmList.Select(vm => new PrintingLevelViewModel(vm)))
        {
          _printingLevels.Add(plVM);
        }
      }

      // GetDefaultView returns the view WPF shares for this collection, so the current item
      // selected in a bound list is the one the delete command sees.
      this.PrintingLevelItems = System.Windows.Data.CollectionViewSource.GetDefaultView(_printingLevels);

      DelegateCommand addPrintingLevelCommand = new DelegateCommand(() =>
      {
        // The new level number is the count before adding plus one; with 3 levels the new one
        // becomes level 4. This matches the contiguous numbering kept by RenumberPrintingLevels.
        PrintingLevelViewModel newPLVM = new PrintingLevelViewModel(new Model.Printing.PrintingLevel(this._printingLevels.Count + 1, "Enter name",NumberStyle.Integer, 1));
        this._printingLevels.Add(newPLVM);
        ICollectionView newView = System.Windows.Data.CollectionViewSource.GetDefaultView(this._printingLevels);
        if (newView != null)
        {
          // Makes the new level current so bound lists select it. When the current item changes,
          // CurrentChanged fires and both commands re-query.
          newView.MoveCurrentTo(newPLVM);
        }
        // Subscribed so IsOk changes of the new level reach RaiseUpdate.
        newPLVM.PropertyChanged += vm_PropertyChanged;
        // The list grew, so IsOk is re-raised to include the new level.
        RaiseUpdate();
      }, CanAddPrintingLevel);
      AddPrintingLevelCommand = addPrintingLevelCommand;

      DelegateCommand deletePrintingLevelCommand = new DelegateCommand(() =>
      {
        ICollectionView view = System.Windows.Data.CollectionViewSource.GetDefaultView(this._printingLevels);
        if (view == null)
        {
          return;
        }
        // CanDeletePrintingLevel has already required a non-null current item and more than one
        // level before this runs.
        PrintingLevelViewModel svm = (PrintingLevelViewModel)view.CurrentItem;
        // Unsubscribed before removal so the removed level no longer triggers RaiseUpdate.
        svm.PropertyChanged -= vm_PropertyChanged;
        this._printingLevels.Remove(svm);
        // Closes the gap in the numbering; deleting level 2 of 1, 2, 3 leaves levels numbered 1
        // and 2.
        RenumberPrintingLevels();
        RaiseUpdate();
      }, CanDeletePrintingLevel);
      DeletePrintingLevelCommand = deletePrintingLevelCommand;

      // Whether each command can run depends on the current item, so both commands are asked to
      // re-query whenever the current item moves.
      this.PrintingLevelItems.CurrentChanged += (s, e) =>
      {
        addPrintingLevelCommand.RaiseCanExecuteChanged();
        deletePrintingLevelCommand.RaiseCanExecuteChanged();
      };

      // Existing levels are subscribed last, once the view and commands exist.
      foreach (var vm in this._printingLevels)
      {
        vm.PropertyChanged += vm_PropertyChanged;
      }
    }

    /// <summary>
    /// Only a level's IsOk change matters here, because this class's IsOk combines the IsOk of
    /// every level.
    /// </summary>
    void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "IsOk")
      {
        RaiseUpdate();
      }
    }

    /// <summary>
    /// Allows at most five levels: adding stays enabled while there are 0 to 4.
    /// </summary>
    protected bool CanAddPrintingLevel()
    {
      return (_printingLevels.Count < 5);
    }

    /// <summary>
    /// Deleting needs at least two levels and a current item in the default view, so the delete
    /// command cannot remove the last level.
    /// </summary>
    protected bool CanDeletePrintingLevel()
    {
      if (_printingLevels.Count <= 1)
      {
        return false;
      }
      else
      {
        ICollectionView view = System.Windows.Data.CollectionViewSource.GetDefaultView(this._printingLevels);
        if (view == null)
        {
          return false;
        }
        else
        {
          if (view.CurrentItem == null)
          {
            return false;
          }
          else
          {
            return true;
          }
        }
      }
    }

    /// <summary>
    /// Assigns 1 to Count in collection order, overwriting whatever numbers the levels had.
    /// </summary>
    protected void RenumberPrintingLevels()
    {
      for (int idx = 0; idx < _printingLevels.Count; idx += 1)
      {
        _printingLevels[idx].Level = idx + 1;
      }
    }



    #region UpdateUI Events
    /// <summary>
    /// Virtual so derived classes can raise more; here only IsOk is re-raised.
    /// </summary>
    public virtual void RaiseUpdate()
    {
      this.OnPropertyChanged(() => this.IsOk);
    }

    #endregion UpdateUI Events

    #region IDataErrorInfo
    /// <summary>
    /// The object-level error is always empty; all messages come per property through the indexer.
    /// </summary>
    public string Error
    {
      get
      {
        return string.Empty;
      }
    }

    /// <summary>
    /// Returns the message stored for the bound property name, or null when there is none, which
    /// WPF treats as valid.
    /// </summary>
    public string this[string columnName]
    {
      get
      {
        string error = null;
        if (_errors.ContainsKey(columnName) == true)
        {
          error = _errors[columnName];
        }
        return error;
      }
    }
    #endregion IDataErrorInfo

    /// <summary>
    /// False while any text input has an error entry. Otherwise it is true only when every level
    /// reports IsOk, and All returns true for an empty list.
    /// </summary>
    public bool IsOk
    {
      get
      {
        if (_errors.Count > 0)
        {
          return false;
        }
        return PrintingLevels.All(pl => pl.IsOk);
      }
    }

  }
}
