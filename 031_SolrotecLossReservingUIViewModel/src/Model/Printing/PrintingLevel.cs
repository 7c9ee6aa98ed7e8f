/*
 * Describes one level of report numbering: its depth, a name, a number style and a starting value.
 * Display joins the name with the number formatted by NumberStyleHelper. NumberStyleAsString
 * exposes the style as the text listed by NumberStyleAsStringList. The level is persisted either
 * through Serialize or as a PrintingLevel XML element, with the style stored as its integer value.
 */
using System;
using System.Xml.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public class PrintingLevel : IPrintToXml, ISpecialSerializer
    {
        private int _level;
        private string _name;
        private NumberStyle _numberStyle;
        /// <summary>
        /// Last text set through NumberStyleAsString; the getter ignores it and always derives the
        /// text from NumberStyle.
        /// </summary>
        private string _numberStyleAsString;
        private int _startsAt;

        public PrintingLevel(int level, string name = "Enter name", NumberStyle numberStyle = NumberStyle.Integer, int startsAt = 1)
        {
            _level = level;
            _name = name;
            _numberStyle = numberStyle;
            _startsAt = startsAt;
        }

        public PrintingLevel(PrintingLevel printingLevel)
        {
            _level = printingLevel.Level;
            _name = printingLevel.Name;
            _numberStyle = printingLevel.NumberStyle;
            _startsAt = printingLevel.StartsAt;
        }

        public int Level
        {
            get { return _level; }
            set { _level = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public NumberStyle NumberStyle
        {
            get { return _numberStyle; }
            set { _numberStyle = value; }
        }
        public string NumberStyleAsString
        {
            get { return NumberStyleAsStringList.MapNumberStyleToString(this.NumberStyle); }
            set
            {
                // The early return compares with the last text set here, not with the current
                // style. Any text not in NumberStyleAsStringList makes MapStringToNumberStyle
                // throw.
                if (_numberStyleAsString == value) return;
                _numberStyleAsString = value;
                this.NumberStyle = NumberStyleAsStringList.MapStringToNumberStyle(this._numberStyleAsString);
            }
        }
        public int StartsAt
        {
            get { return _startsAt; }
            set { _startsAt = value; }
        }

        /// <summary>
        /// Level 1 named Exhibit, numbered 1,2,3... from 1; also the fallback used by
        /// PrintingPagePrintLevelItem.
        /// </summary>
        public static PrintingLevel DefaultPrintingLevel()
        {
            return new PrintingLevel(1, "Exhibit", NumberStyle.Integer, 1);
        }

        public virtual void Serialize(Serializer s, bool isLoading)
        {
            s.Serialize(() => this._level, "PrintingLevel_Level");
            s.Serialize(() => this._name, "PrintingLevel_Name");
            s.Serialize(() => this._numberStyle, "PrintingLevel_NumberStyle");
            s.Serialize(() => this._startsAt, "PrintingLevel_StartsAt");
        }

        public XElement ToXml()
        {
            XElement xe = new XElement("PrintingLevel");
            xe.Add(new XAttribute("Level", this._level));
            xe.Add(new XAttribute("Name", this._name == null ? string.Empty : this._name));
            int numberStyle = (int)this._numberStyle;
            xe.Add(new XAttribute("NumberStyle", numberStyle));
            xe.Add(new XAttribute("StartsAt", this._startsAt));

            return xe;
        }

        /// <summary>
        /// int.Parse uses the current culture, and a missing attribute throws when its Value is
        /// read.
        /// </summary>
        public static PrintingLevel FromXml(XElement xe)
        {
            int level = int.Parse(xe.Attribute("Level").Value);
            var name = xe.Attribute("Name").Value;
            NumberStyle numberStyle = (NumberStyle)int.Parse(xe.Attribute("NumberStyle").Value);
            int startsAt = int.Parse(xe.Attribute("StartsAt").Value);
            return new PrintingLevel(level, name, numberStyle, startsAt);
        }

        /// <summary>
        /// StartsAt is not applied here; the caller supplies the value. With name Exhibit, style
        /// CapitalLetter and value 3 the text is "Exhibit C", and a blank name gives just "C".
        /// </summary>
        public string Display(int value)
        {
            var text = string.IsNullOrWhiteSpace(this.Name)
                ? NumberStyleHelper.FormatValue(value, this.NumberStyle)
                : this.Name + " " + NumberStyleHelper.FormatValue(value, this.NumberStyle);

            return text;
        }
    }
}
