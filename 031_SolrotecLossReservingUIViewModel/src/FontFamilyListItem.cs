using System;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// One installed font family of the font dialog, by name, as the drawing family (for its
    /// styles) and as the WPF family (for the preview). Items sort by name.
    /// </summary>
    public class FontFamilyListItem : IComparable<FontFamilyListItem>, IComparable
    {
        public FontFamilyListItem(System.Drawing.FontFamily fontFamily)
        {
            FontFamily = fontFamily;
            Name = fontFamily.Name;
        }

        public string Name { get; }

        public System.Drawing.FontFamily FontFamily { get; }

        public System.Windows.Media.FontFamily WpfFontFamily => new System.Windows.Media.FontFamily(Name);

        public int CompareTo(FontFamilyListItem other)
        {
            return string.Compare(Name, other?.Name, StringComparison.CurrentCultureIgnoreCase);
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as FontFamilyListItem);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
