/*
 * Holds a font's family, size and style name as change-notifying properties, each set through
 * SetProperty from NotifiableBase so that bound views and cascading parents such as TextStyle are
 * told of edits. Clone makes an independent copy, while CopyFrom overwrites this instance in place
 * so that anything already subscribed to it stays attached.
 */
using Solrotec.LossReserving.UI.Graphs.Classes;

namespace Solrotec.LossReserving.UI.Graphs.Configs.Styles.Entities
{
    public class FontStyle : NotifiableBase
    {
        private string _family;
        private int _size;
        private string _style;

        public string Family
        {
            get { return _family; }
            set { SetProperty(ref _family, value); }
        }

        public int Size
        {
            get { return _size; }
            set { SetProperty(ref _size, value); }
        }

        public string Style
        {
            get { return _style; }
            set { SetProperty(ref _style, value); }
        }

        /// <summary>
        /// Single shared instance: the XAxisStyle and YAxisStyle defaults take a Clone of it, while
        /// changes made to this object itself are seen through every reference to it.
        /// </summary>
        public static FontStyle Default = new FontStyle()
        {
            Family = "Segoe UI",
            Size = 12,
            Style = "Regular"
        };

        public FontStyle Clone()
        {
            return new FontStyle { Family = Family, Size = Size, Style = Style };
        }

        /// <summary>
        /// Assigns through the setters, so each changed value raises its own notification; style
        /// must not be null.
        /// </summary>
        public void CopyFrom(FontStyle style)
        {
            Family = style.Family;
            Size = style.Size;
            Style = style.Style;
        }
    }
}
