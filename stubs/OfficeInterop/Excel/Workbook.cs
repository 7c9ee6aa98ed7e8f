// Stand-in for Microsoft.Office.Interop.Excel's Styles, Style, Names and Name (Excel can't be had
// here): a workbook's numbered cell styles and its defined names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public class Styles : IEnumerable
    {
        private readonly Dictionary<string, Style> _styles = new Dictionary<string, Style>();

        /// <summary>A style by its number or name; each one is made on first use.</summary>
        public Style this[object Index]
        {
            get
            {
                string key = Convert.ToString(Index);
                if (!_styles.TryGetValue(key, out var style))
                {
                    style = new Style(key);
                    _styles[key] = style;
                }

                return style;
            }
        }

        public int Count => _styles.Count;

        public IEnumerator GetEnumerator() => _styles.Values.GetEnumerator();
    }

    public class Style
    {
        internal Style(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Names : IEnumerable
    {
        internal readonly List<Name> Items = new List<Name>();

        public int Count => Items.Count;

        internal void Add(string name, Range range)
        {
            Items.RemoveAll(n => n.Name == name);
            Items.Add(new NameItem(this, name, range.AddressText()));
        }

        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();

        private class NameItem : Name
        {
            private readonly Names _owner;

            public NameItem(Names owner, string name, string refersTo)
            {
                _owner = owner;
                Name = name;
                RefersTo = refersTo;
            }

            public string Name { get; set; }

            public string RefersTo { get; }

            public void Delete()
            {
                _owner.Items.Remove(this);
            }
        }
    }

    /// <summary>A defined name. (Its members sit on NameMembers: C# does not let a type declare a
    /// member of its own name.)</summary>
    public interface Name : NameMembers
    {
    }

    public interface NameMembers
    {
        string Name { get; set; }

        string RefersTo { get; }

        void Delete();
    }

    public enum XlHAlign
    {
        xlHAlignCenter
    }

    public enum XlVAlign
    {
        xlVAlignBottom,
        xlVAlignTop
    }

    public enum XlLineStyle
    {
        xlContinuous
    }

    public enum XlBorderWeight
    {
        xlThin,
        xlMedium
    }

    public enum XlColorIndex
    {
        xlColorIndexNone
    }

    public enum XlReferenceStyle
    {
        xlR1C1
    }
}
