/*
 * Builds the display settings a chart reads (date format, number format, colour palette, styles
 * and recent-row count) from a chart configuration and a display-settings provider. The
 * constructor copies the initial values, loads the palette, creates a StylesRepository and adds
 * each change subscription to Anchors, so later changes raise this object's property
 * notifications. DateFormat resolves to the styles repository's date format when one is set, and
 * otherwise to the provider's format. UnlinkFromSources is registered last among the anchors; it
 * disposes Styles and drops both source references.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Threading;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using JetBrains.Annotations;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Configs.Styles;
using Solrotec.LossReserving.UI.ViewModel.Options;
using Newtonsoft.Json;

namespace Solrotec.LossReserving.UI.Graphs.Configs
{
	public class DisplaySettings : NotifiableBase, IDisplaySettings
	{
		/// <summary>
		/// Size of the fallback palette; DefaultColors is indexed from 0 up to this count, so it
		/// must hold at least this many entries.
		/// </summary>
		private const int MaxPalleteColorsCount = 20;

		private IChartConfiguration _config;
		private IDisplaySettingsProvider _displaySettings;

		private string _dateFormat;
		/// <summary>
		/// Null means no override, so DateFormat falls back to _dateFormat from the provider.
		/// </summary>
		private string _dateFormatOverride;

		public IChartConfiguration SourceChartConfiguration => _config;
		public IDisplaySettingsProvider SourceDisplaySettingsProvider => _displaySettings;

		public NotifyCollection<ColorEntry> Pallete { get; private set; }

		public string DateFormat
		{
			get => DateFormatOverride ?? _dateFormat;
			private set => SetProperty(ref _dateFormat, value);
		}

		protected string DateFormatOverride
		{
			get => _dateFormatOverride;
			set
			{
				_dateFormatOverride = value;

				// Notifications are queued on the application dispatcher rather than raised
				// inline; if there is no current Application, the value is still stored but no
				// notification is raised.
				Application.Current?.Dispatcher.BeginInvoke(
					() =>
					{
						OnPropertyChanged("DateFormat");
						OnPropertyChanged("IsRed");
					});
			}
		}

		public string NumberFormat { get; }

		public bool IsRed => _displaySettings.IsRed;

		public int? NumChartRecentRows => _config.NumChartRecentRows;

		public IStylesRepository Styles { get; }

		public DisplaySettings([NotNull] IChartConfiguration config, [NotNull] IDisplaySettingsProvider displaySettings, string numberFormat = "N")
		{
			_config = config;
			_displaySettings = displaySettings;
			_dateFormat = displaySettings.DateFormatString;
			NumberFormat = numberFormat;

			InitializePallete(config);

			Styles = new StylesRepository(config);

			// Can return null, so it is only anchored when present (see below).
			IDisposable cultureChanges = SubscribeToCultureChanges();

			// Re-reads the provider's format whenever its RowFormatDate property changes; an
			// active override still takes precedence in the getter.
			Anchors.Add(displaySettings.WhenPropertyChanged(
				"RowFormatDate",
				_ =>
				{
					DateFormat = _displaySettings.DateFormatString;
				}));

			if (cultureChanges != null)
				Anchors.Add(cultureChanges);

			Anchors.Add(
				Styles.WhenPropertyChanged(
					@_ => @_.DateFormat,
					OnDateFormatChanged));

			Anchors.Add(
				config.WhenPropertyChanged(
					x => x.NumChartRecentRows,
					x => OnPropertyChanged("NumChartRecentRows")));

			// Added after the subscriptions so the sources are released together with them.
			Anchors.Add(Disposable.Create(UnlinkFromSources, null));

			// Applies the styles repository's current date format once, because the subscription
			// above reacts only to later changes.
			OnDateFormatChanged(Styles);
		}

		private IDisposable SubscribeToCultureChanges()
		{
			// The cast yields null unless the current culture object also implements this
			// observable, and then no subscription is made.
			IObservable<NumberFormatInfo> changeStream = CultureInfo.CurrentCulture as IObservable<NumberFormatInfo>;
			return changeStream?.ObserveOn(Dispatcher.CurrentDispatcher)?.Subscribe(OnFormatUpdated);
		}

		private void UnlinkFromSources()
		{
			Styles.Dispose();

			_config = null;
			_displaySettings = null;
		}

		public DisplaySettings(IChartConfiguration config, IDisplaySettingsProvider displaySettings, IExhibitModel model) : this(config, displaySettings, model.NumberFormat)
		{

		}

		public DisplaySettings(IChartConfiguration config, IDisplaySettingsProvider displaySettings, IInputModel model) : this(config, displaySettings, model.NumberFormat)
		{

		}

		private void OnFormatUpdated(NumberFormatInfo info)
		{
			OnPropertyChanged("IsRed");
		}

		private void OnDateFormatChanged(IStylesRepository repository)
		{
			// The "Not Set" value clears the override, for example making DateFormat return the
			// provider's format again.
			DateFormatOverride = Styles.DateFormat == "Not Set" ? null : Styles.DateFormat;
		}

		void InitializePallete(IChartConfiguration config)
		{
			Pallete = new NotifyCollection<ColorEntry>();

			// A null or empty palette and an unparsable one both end up with the default colours;
			// valid JSON is added as given, whatever its length.
			if (!string.IsNullOrEmpty(config.Palette))
			{
				try
				{
					Pallete.AddRange(JsonConvert.DeserializeObject<ColorEntry[]>(config.Palette));
				}
				catch
				{
					var pallete = new ColorEntry[MaxPalleteColorsCount];
					for (int i = 0; i < pallete.Length; i++)
					{
						pallete[i] = new ColorEntry(DefaultColors[i]);
					}
					Pallete.AddRange(pallete);
				}
			}
			else
			{
				var pallete = new ColorEntry[MaxPalleteColorsCount];
				for (int i = 0; i < MaxPalleteColorsCount; i++)
				{
					pallete[i] = new ColorEntry(DefaultColors[i]);
				}
				Pallete.AddRange(pallete);
			}
		}

		private static readonly string[] DefaultColors =
		{
			"#FF6291E8", "#FF86DADD", "#FFAFABAD", "#FFE6B48F", "#FFFBA9BD", "#FFD598CB", "#FFA7CDE5", "#FF98DDB6",
			"#FFD2BEAD", "#FF6DBBDA", "#FF78A3A1", "#FFBFB283", "#FFAD9988", "#FFBED77E", "#FFCB838E", "#FFA687A7",
			"#FF82C1A8", "#FF579FA9", "#FFCC9A87", "#FF7986A1",
		};
	}
}
