/*
 * A chart style entry holding an id, name, header text and four nested style objects for the
 * title, both axes and the legend. Each nested setter detaches the old object with
 * UnsubscribeCascaded before replacing it and attaches the new one with SubscribeCascaded. Clone
 * builds an independent copy, and CopyFrom writes values into the existing nested objects instead
 * of swapping them, so their subscriptions remain.
 */
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Configs.Styles.Entities;

namespace Solrotec.LossReserving.UI.Graphs.Configs.Styles
{
	internal class StyleConfigEntry: StyleNotifiableBase, IStyleConfigEntry
	{
		public StyleConfigEntry()
		{
			// Clones of the shared defaults give each entry its own nested objects, so editing one
			// entry does not alter the defaults.
			GraphTitle = GraphTitleStyle.Default.Clone();
			XAxisStyle = XAxisStyle.Default.Clone();
			YAxisStyle = YAxisStyle.Default.Clone();
			LegendStyle = LegendStyle.Defalut.Clone();
		}

		public int Id
		{
			get => _id;
			set => SetProperty(ref _id, value);
		}

		public string Name
		{
			get => _name;
			set => SetProperty(ref _name, value);
		}

		public string ChartHeader
		{
			get => _chartHeader;
			set => SetProperty(ref _chartHeader, value);
		}

		public GraphTitleStyle GraphTitle
		{
			get => _graphTitle;
			set
			{
				UnsubscribeCascaded(_graphTitle);
				SetProperty(ref _graphTitle, value);
				SubscribeCascaded(_graphTitle);
			}
		}
		public YAxisStyle YAxisStyle
		{
			get => _yAxisStyle;
			set
			{
				UnsubscribeCascaded(_yAxisStyle);
				SetProperty(ref _yAxisStyle, value);
				SubscribeCascaded(_yAxisStyle);
			}
		}
		public XAxisStyle XAxisStyle
		{
			get => _xAxisStyle;
			set
			{
				UnsubscribeCascaded(_xAxisStyle);
				SetProperty(ref _xAxisStyle, value);
				SubscribeCascaded(_xAxisStyle);
			}
		}

		public LegendStyle LegendStyle
		{
			get => _legendStyle;
			set
			{
				UnsubscribeCascaded(_legendStyle);
				SetProperty(ref _legendStyle, value);
				SubscribeCascaded(_legendStyle);
			}
		}

		public IStyleConfigEntry Clone()
		{
			return new StyleConfigEntry
			{
				Id = Id,
				Name = Name,
				ChartHeader = ChartHeader,
				GraphTitle = GraphTitle.Clone(),
				YAxisStyle = YAxisStyle.Clone(),
				XAxisStyle = XAxisStyle.Clone(),
				LegendStyle = LegendStyle.Clone(),
			};
		}

		public void CopyFrom(IStyleConfigEntry configEntry, bool skipIds = false)
		{
			// With skipIds set, this entry keeps its own Id and Name and takes only the styling.
			if(!skipIds)
			{
				Id = configEntry.Id;
				Name = configEntry.Name;
			}

			ChartHeader = configEntry.ChartHeader;

			// Only Visible and the font style are copied for the title.
			GraphTitle.Visible = configEntry.GraphTitle.Visible;
			GraphTitle.FontStyle.CopyFrom(configEntry.GraphTitle.FontStyle);

			XAxisStyle.CopyFrom(configEntry.XAxisStyle);
			YAxisStyle.CopyFrom(configEntry.YAxisStyle);
			LegendStyle.CopyFrom(configEntry.LegendStyle);
		}

		private int _id;
		private string _name;
		private string _chartHeader;
		private GraphTitleStyle _graphTitle;
		private YAxisStyle _yAxisStyle;
		private XAxisStyle _xAxisStyle;
		private LegendStyle _legendStyle;
	}
}
