/*
 * Holds a page label's text, an id, a font and a color, and persists them two ways. Serialize
 * stores the text under PageLabel_Label and turns the font and color into invariant strings with
 * FontConverter and ColorConverter. When a loaded string is blank it falls back to Arial 10 and
 * black, and the id is not part of it. ToXml writes an element named from the id with Id, Label,
 * Font and Color attributes, and FromXml reads the same four back.
 */
using System;
using System.Drawing;
using System.Xml.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
	public class PageLabel : ISpecialSerializer, IPrintToXml
    {
        #region Private instance fields
        private string _id;
        private string _pageLabel;
        private Font _font;
        private Color _color;
        #endregion

		/// <summary>
		/// Font stays null and Color stays the default Color value until set or loaded.
		/// </summary>
		public PageLabel()
		{
			_id = string.Empty;
			_pageLabel = string.Empty;
		}
		public PageLabel(string id, string pageLabel)
		{
			_id = id;
			_pageLabel = pageLabel;
		}
		/// <summary>
		/// The Font reference is shared with the source, while Color, a struct, is copied.
		/// </summary>
		public PageLabel(PageLabel pageLabel) : this(pageLabel._id, pageLabel.Label)
		{
			_font = pageLabel.Font;
			_color = pageLabel.Color;
		}

        public string Label
        {
            get { return _pageLabel; }
            set { _pageLabel = value; }
        }
        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }
        public Font Font
        {
            get { return _font; }
            set { _font = value; }
        }
        public virtual void SetFontColor(Font font, Color color)
        {
            this._font = font;
            this._color = color;
        }
        public virtual void Serialize(Serializer s, bool isLoading)
        {
            s.Serialize(() => this._pageLabel, "PageLabel_Label");
            FontConverter fc = new FontConverter();
            ColorConverter cc = new ColorConverter();
            // On load each local starts empty and is passed as an expression so the serializer can
            // fill it before it is converted; a blank result selects the fallback.
            if (isLoading)
            {
                string fontString = string.Empty;
                s.Serialize(() => fontString, "PageLabel_Font");

                if (!string.IsNullOrWhiteSpace(fontString))
                    this._font = fc.ConvertFromInvariantString(fontString) as Font;
                else
                    this._font = new Font("Arial", 10);

                string colorString = string.Empty;
                s.Serialize(() => colorString, "PageLabel_Color");
                if (!string.IsNullOrWhiteSpace(colorString))
                    this._color = (Color)cc.ConvertFromInvariantString(colorString);
                else
                    this._color = Color.Black;
            }
            else
            {
                string fontString = fc.ConvertToInvariantString(this._font);
                s.Serialize(() => fontString, "PageLabel_Font");
                string colorString = cc.ConvertToInvariantString(this._color);
                s.Serialize(() => colorString, "PageLabel_Color");
            }
        }

        public XElement ToXml()
        {
            // The element name is PageLabel_ followed by the id, so the id must be usable in an
            // XML name.
            XElement xe = new XElement("PageLabel_" + this._id);
            xe.Add(new XAttribute("Id", _id));
            xe.Add(new XAttribute("Label", _pageLabel));
            FontConverter fc = new FontConverter();
            string fontString = fc.ConvertToInvariantString(this._font);
            xe.Add(new XAttribute("Font", fontString));
            ColorConverter cc = new ColorConverter();
            string colorString = cc.ConvertToInvariantString(this._color);
            xe.Add(new XAttribute("Color", colorString));

            return xe;
        }

        /// <summary>
        /// Each of the four attributes must be present, or the Value access throws. Unlike
        /// Serialize's load path, there is no fallback font or color here.
        /// </summary>
        public static PageLabel FromXml(XElement xe)
        {
            string id = xe.Attribute("Id").Value;
            string label = xe.Attribute("Label").Value;
            PageLabel pageLabel = new PageLabel(id, label);
            FontConverter fc = new FontConverter();
            string fontString = xe.Attribute("Font").Value;
            pageLabel.Font = fc.ConvertFromInvariantString(fontString) as Font;
            ColorConverter cc = new ColorConverter();
            string colorString = xe.Attribute("Color").Value;
            pageLabel.Color = (Color)cc.ConvertFromInvariantString(colorString);

            return pageLabel;
        }
    }
}
