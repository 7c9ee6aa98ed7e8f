using Solrotec.LossReserving.UI.Graphs.Classes;

namespace Solrotec.LossReserving.UI.Graphs.Configs
{
	/// <summary>
	/// One palette colour as text ("#AARRGGBB" or a colour name); the chart configuration keeps
	/// the palette as a JSON array of these.
	/// </summary>
	public class ColorEntry : NotifiableBase
	{
		private string _color;

		public ColorEntry(string color)
		{
			_color = color;
		}

		public string Color
		{
			get { return _color; }
			set { SetProperty(ref _color, value); }
		}
	}
}
