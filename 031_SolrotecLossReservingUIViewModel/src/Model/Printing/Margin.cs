/*
 * Holds four page margins, each defaulting to 0.5, and persists them two ways. Serialize passes
 * each side to the Serializer under a Printing_Margin key, and ToXml/FromXml write and read them
 * as attributes of a Margin element. The properties and the four-argument constructor store values
 * as given, with no range check.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
	public class Margin : ISpecialSerializer, IPrintToXml
	{
		#region Private instance fields
		private const double DefaultLeftMargin = 0.5;
		private const double DefaultTopMargin = 0.5;
		private const double DefaultRightMargin = 0.5;
		private const double DefaultBottomMargin = 0.5;

		private double _left;
		private double _top;
		private double _right;
		private double _bottom;
		#endregion

		public Margin()
		{
			this.SetDefaultMargins();
		}

		public Margin(double left, double top, double right, double bottom)
		{
			this._left = left;
			this._top = top;
			this._right = right;
			this._bottom = bottom;
		}

		public double Left
		{
			get { return _left; }
			set { _left = value; }
		}
		public double Top
		{
			get { return _top; }
			set { _top = value; }
		}
		public double Right
		{
			get { return _right; }
			set { _right = value; }
		}
		public double Bottom
		{
			get { return _bottom; }
			set { _bottom = value; }
		}

		public string Display
		{
			// The order is Top, Bottom, Left, Right, formatted with the current culture. Defaults
			// give [Top:0.5, Bottom:0.5, Left:0.5, Right:0.5] where the decimal separator is a
			// dot.
			get { return "[Top:" + _top.ToString() + ", Bottom:" + _bottom.ToString() + ", Left:" + _left.ToString() + ", Right:" + _right.ToString() + "]"; }
		}

		/// <summary>
		/// Also called by the parameterless constructor, so it restores the same state as new
		/// Margin().
		/// </summary>
		public void SetDefaultMargins()
		{
			this._left = DefaultLeftMargin;
			this._top = DefaultTopMargin;
			this._right = DefaultRightMargin;
			this._bottom = DefaultBottomMargin;
		}

		#region ISpecialSerializer
		public void Serialize(Serializer s, bool isLoading)
		{
			s.Serialize(() => this.Left, "Printing_Margin_Left");
			s.Serialize(() => this.Top, "Printing_Margin_Top");
			s.Serialize(() => this.Right, "Printing_Margin_Right");
			s.Serialize(() => this.Bottom, "Printing_Margin_Bottom");
		}
		#endregion

		#region IPrintToXml Members
		public XElement ToXml()
		{
			XElement xe = new XElement("Margin");
			xe.Add(new XAttribute("Left", this._left));
			xe.Add(new XAttribute("Top", this._top));
			xe.Add(new XAttribute("Right", this._right));
			xe.Add(new XAttribute("Bottom", this._bottom));
			return xe;
		}

		/// <summary>
		/// XAttribute stores doubles in invariant form, so parsing with the invariant culture
		/// round-trips ToXml output on any machine. A missing attribute makes Attribute return
		/// null, and the Value access then throws.
		/// </summary>
		public static Margin FromXml(XElement xe)
		{
			double left = Double.Parse(xe.Attribute("Left").Value, CultureInfo.InvariantCulture);
			double top = Double.Parse(xe.Attribute("Top").Value, CultureInfo.InvariantCulture);
			double right = Double.Parse(xe.Attribute("Right").Value, CultureInfo.InvariantCulture);
			double bottom = Double.Parse(xe.Attribute("Bottom").Value, CultureInfo.InvariantCulture);

			return new Margin(left, top, right, bottom);
		}
		#endregion
	}
}
