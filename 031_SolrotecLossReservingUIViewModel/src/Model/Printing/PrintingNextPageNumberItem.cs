/*
 * A printing directive carrying the page number to use next. It is shown as "Set Page Number: n"
 * and persisted either under one Serializer key or as a NextPageNumberItem element with a
 * PageNumber attribute.
 */
using System;
using System.Xml.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
	public class PrintingNextPageNumberItem : PrintingDirectiveItem, IPrintToXml, ISpecialSerializer
	{
		int _nextPageNumber;

		#region Constructors
		/// <summary>
		/// A directive created without a number carries 0.
		/// </summary>
		public PrintingNextPageNumberItem() : base()
		{
			_nextPageNumber = 0;
		}
		public PrintingNextPageNumberItem(int nextPageNumber) : base()
		{
			this._nextPageNumber = nextPageNumber;
		}
		#endregion

		#region Public accessors
		public override string Display
		{
			get { return "Set Page Number: " + _nextPageNumber.ToString(); }
		}

		public int NextPageNumber
		{
			get { return _nextPageNumber; }
			set { _nextPageNumber = value; }
		}
		#endregion

		#region Public methods
		public override bool IsDirective()
		{
			return true;
		}
		#endregion

		#region ISpecialSerializer
		public override void Serialize(Serializer s, bool isLoading)
		{
			s.Serialize(() => this.NextPageNumber, "PrintingNextPageNumber_NextPageNumber");
		}
		#endregion

		#region IPrintToXml Methods
		public XElement ToXml()
		{
			XElement xe = new XElement("NextPageNumberItem");
			xe.Add(new XAttribute("PageNumber", this._nextPageNumber));
			return xe;
		}

		/// <summary>
		/// int.Parse uses the current culture, and a missing PageNumber attribute throws when its
		/// Value is read.
		/// </summary>
		public static PrintingNextPageNumberItem FromXml(XElement xe)
		{
			int nextPageNumber = int.Parse(xe.Attribute("PageNumber").Value);
			return new PrintingNextPageNumberItem() { NextPageNumber = nextPageNumber };
		}
		#endregion
	}
}
