/*
 * Base for a table element that carries display settings such as alignment, brushes and read-only
 * state. It also turns numbers into cell text. A part's type comes from the subclass default until
 * one is set explicitly. Number formatting lets optional per-cell providers override the part's
 * own format and culture.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Globalization;
using System.ComponentModel;


namespace Solrotec.LossReserving.UI.Common
{
  public abstract class TablePart : INotifyPropertyChanged
  {
    private TablePartType? _partType = null;
    protected abstract TablePartType GetDefaultPartType();
    public string Name { get; set; }
    public enum Position { Left, Right, Top, Bottom };
    public string RelativeTo { get; set; }
    public Position RelativePosition { get; set; }
    public object Value { get; set; }
    public string Format { get; set; }
    public IFormatStringProvider FormatProvider { get; set; }
    public NumberFormatInfo NumberFormatInfo { get; set; }
    public INumberFormatInfoProvider NumberFormatInfoProvider { get; set; }
    public bool HasRedForeground { get; set; }
    public TextDecorationCollection TextDecoration { get; set; }
    public IValueConverter Converter { get; set; }
    public Brush Background { get; set; }
    public SolidColorBrush ReadOnlyBackground {get; set; }
    public bool ReadOnly { get; set; }
    public TextAlignment TextAlignment { get; set; }
    public VerticalAlignment VerticalAlignment { get; set; }
    public Style Style { get; set; }
    public bool Transpose { get; set; }
    /// <summary>
    /// Once set, the explicit value replaces the subclass default for good, since the setter takes
    /// a non-nullable value.
    /// </summary>
    public TablePartType PartType
    {
      get
      {
        if (_partType == null)
          return GetDefaultPartType();
        return (TablePartType)_partType;
      }
      set
      {
        _partType = value;
      }
    }


    public event PropertyChangedEventHandler PropertyChanged;


    /// <summary>
    /// NaN becomes an empty cell. Otherwise the number is formatted with the cell's format string,
    /// falling back to Format, and with the cell's culture, falling back to the current culture.
    /// </summary>
    public string FormatValue(int row, int col, double  val)
    {
      if (Double.IsNaN(val))
        return string.Empty;

      // Providers are called with column first and row second, the reverse of this method's
      // parameters.
      string fmt = FormatProvider == null ? null : FormatProvider.GetCellFormatString(col, row);
      // An empty per-cell format counts as none, so Format applies.
      if (fmt != null && fmt.Length == 0)
        fmt = null;

      IFormatProvider nfi = (NumberFormatInfoProvider == null) ? CultureInfo.CurrentCulture : nfi = NumberFormatInfoProvider.GetCellNumberFormatInfo(col, row);
      if (Double.IsNaN(val))
        return string.Empty;
      // For example, with 1234.5, Format "N1", no providers and an en-US current culture, this
      // gives "1,234.5".
      return val.ToString(fmt ?? this.Format, nfi);
    }

    public TablePart()
    {
      // Parts default to an empty name, read-only and left-aligned.
      Name = string.Empty;
      ReadOnly = true;
      TextAlignment = TextAlignment.Left;
    }
  }
}
