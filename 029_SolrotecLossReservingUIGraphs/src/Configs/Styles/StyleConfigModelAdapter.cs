/*
 * Adapts a StyleConfigModel into bindable settings for a chart style editor. The style entry is
 * stored as JSON in the model's ChartBackground field; the constructor imports it, or creates a
 * blank entry with the model's id and name when that fails. Y-axis limits use NaN to mean
 * automatic, and each limit is exposed as an auto flag, a fixed flag, a number and a text field
 * that all share Entry.YAxisStyle. The four legend-position flags act as a radio group mirrored to
 * Entry.LegendStyle.LegendPosition in both directions.
 */
using System.Diagnostics;
using System.Globalization;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Options;
using Newtonsoft.Json;
using Syncfusion.UI.Xaml.Charts;

namespace Solrotec.LossReserving.UI.Graphs.Configs.Styles
{
	[DebuggerDisplay("Id = {Entry.Id}, Name = {Entry.Name}")]
	internal class StyleConfigModelAdapter : NotifiableBase, IStyleConfigModelAdapter
	{
		/// <summary>
		/// An id of 0 marks the entry as disabled.
		/// </summary>
		public bool IsEnabled => Entry.Id != 0;

		public bool YAxisMinAuto
		{
			get => double.IsNaN(Entry.YAxisStyle.Min);
			set
			{
				if (value != double.IsNaN(Entry.YAxisStyle.Min))
				{
					// Switching from auto stores 0 as the starting fixed limit, and switching to
					// auto stores NaN.
					YAxisMinValue = value ? double.NaN : 0;
					OnPropertyChanged("YAxisMinAuto");
					OnPropertyChanged("YAxisMinFixed");
					OnPropertyChanged("YAxisMinValue");
					OnPropertyChanged("YAxisMinStringValue");
				}
			}
		}

		public bool YAxisMaxAuto
		{
			get => double.IsNaN(Entry.YAxisStyle.Max);
			set
			{
				if (value != double.IsNaN(Entry.YAxisStyle.Max))
				{
					YAxisMaxValue = value ? double.NaN : 0;
					OnPropertyChanged("YAxisMaxAuto");
					OnPropertyChanged("YAxisMaxFixed");
					OnPropertyChanged("YAxisMaxValue");
					OnPropertyChanged("YAxisMaxStringValue");
				}
			}
		}

		public bool YAxisMinFixed
		{
			get => !YAxisMinAuto;
			set
			{
				YAxisMinAuto = !value;

				OnPropertyChanged("YAxisMinFixed");

				if (value)
				{
					// After the auto flag is cleared the limit is already 0, so this assignment
					// normally falls within AboutEqual and raises nothing.
					YAxisMinValue = Entry.YAxisStyle.Min;
				}
			}
		}
		public bool YAxisMaxFixed
		{
			get => !YAxisMaxAuto;
			set
			{
				YAxisMaxAuto = !value;

				OnPropertyChanged("YAxisMaxFixed");

				if (value)
				{
					YAxisMaxValue = Entry.YAxisStyle.Max;
				}
			}
		}

		public string YAxisMinStringValue
		{
			get
			{
				// The text last entered or produced is returned as stored, so "1.50" stays "1.50"
				// rather than being reformatted to "1.5".
				if (!string.IsNullOrEmpty(_yAxisMinStringValue))
				{
					return _yAxisMinStringValue;
				}

				return YAxisMinValue.ToString("0.############", CultureInfo.InvariantCulture);
			}
			set
			{
				// Commas are rejected so that input such as "1,5" cannot pass as a
				// thousands-separated value; rejected text raises a change notification so the
				// binding shows the stored value again.
				if (!value.Contains(",") && double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var result))
				{
					_yAxisMinStringValue = value;
					YAxisMinValue = result;
				}
				else
				{
					OnPropertyChanged("YAxisMinStringValue");
				}
			}
		}

		public double YAxisMinValue
		{
			// Auto (NaN) reads as 0 here; YAxisMinAuto is what distinguishes the two.
			get => !double.IsNaN(Entry.YAxisStyle.Min) ? Entry.YAxisStyle.Min : 0;
			set
			{
				if (!DoubleUtils.AboutEqual(Entry.YAxisStyle.Min, value))
				{
					Entry.YAxisStyle.Min = value;

					// Invariant format without group separators and up to twelve decimals, for
					// example 2.5 becomes "2.5"; NaN is cached as "0" to match the getter.
					_yAxisMinStringValue = double.IsNaN(value) ? "0" : value.ToString("0.############", CultureInfo.InvariantCulture);
					OnPropertyChanged("YAxisMinAuto");
					OnPropertyChanged("YAxisMinValue");
					OnPropertyChanged("YAxisMinStringValue");
				}
			}
		}

		public string YAxisMaxStringValue
		{
			get
			{
				if (!string.IsNullOrEmpty(_yAxisMaxStringValue))
				{
					return _yAxisMaxStringValue;
				}

				return YAxisMaxValue.ToString("0.############", CultureInfo.InvariantCulture);
			}
			set
			{
				if (!value.Contains(",") && double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var result))
				{
					_yAxisMaxStringValue = value;
					YAxisMaxValue = result;
				}
				else
				{
					OnPropertyChanged("YAxisMaxStringValue");
				}
			}
		}

		public double YAxisMaxValue
		{
			get => !double.IsNaN(Entry.YAxisStyle.Max) ? Entry.YAxisStyle.Max : 0;
			set
			{
				if (!DoubleUtils.AboutEqual(Entry.YAxisStyle.Max, value))
				{
					Entry.YAxisStyle.Max = value;

					_yAxisMaxStringValue = double.IsNaN(value) ? "0" : value.ToString("0.############", CultureInfo.InvariantCulture);
					OnPropertyChanged("YAxisMaxAuto");
					OnPropertyChanged("YAxisMaxValue");
					OnPropertyChanged("YAxisMaxStringValue");
				}
			}
		}

		public bool LegendPosTop
		{
			get => _legendPosTop;
			set
			{
				// Only a change to true clears the other three flags and sets the entry's
				// position; setting false leaves the position unchanged.
				if(SetProperty(ref _legendPosTop, value) && _legendPosTop)
				{
					LegendPosBottom = false;
					LegendPosLeft = false;
					LegendPosRight = false;
					Entry.LegendStyle.LegendPosition = ChartDock.Top;
				}
			}
		}

		public bool LegendPosBottom
		{
			get => _legendPosBottom;
			set
			{
				if (SetProperty(ref _legendPosBottom, value) && _legendPosBottom)
				{
					LegendPosTop = false;
					LegendPosLeft = false;
					LegendPosRight = false;
					Entry.LegendStyle.LegendPosition = ChartDock.Bottom;
				}
			}
		}

		public bool LegendPosLeft
		{
			get => _legendPosLeft;
			set
			{
				if (SetProperty(ref _legendPosLeft, value) && _legendPosLeft)
				{
					LegendPosTop = false;
					LegendPosBottom = false;
					LegendPosRight = false;
					Entry.LegendStyle.LegendPosition = ChartDock.Left;
				}
			}
		}

		public bool LegendPosRight
		{
			get => _legendPosRight;
			set
			{
				if (SetProperty(ref _legendPosRight, value) && _legendPosRight)
				{
					LegendPosTop = false;
					LegendPosBottom = false;
					LegendPosLeft = false;
					Entry.LegendStyle.LegendPosition = ChartDock.Right;
				}
			}
		}

		public StyleConfigModel SourceModel => _sourceModel;

		public IStyleConfigEntry Entry
		{
			get => _entry;
			set
			{
				// Drops the subscriptions this adapter owns on the previous entry before
				// subscribing to the new one.
				DisposeByOwner(this);

				SetProperty(ref _entry, value);

				// Keeps the four flags in step when the position is changed on the entry directly,
				// for example by CopyFrom during an import.
				Entry.LegendStyle.WhenPropertyChanged(x => x.LegendPosition, x =>
				{
					LegendPosLeft = Entry.LegendStyle.LegendPosition == ChartDock.Left;
					LegendPosTop = Entry.LegendStyle.LegendPosition == ChartDock.Top;
					LegendPosRight = Entry.LegendStyle.LegendPosition == ChartDock.Right;
					LegendPosBottom = Entry.LegendStyle.LegendPosition == ChartDock.Bottom;
				}, this);
			}
		}

		public StyleConfigModelAdapter(StyleConfigModel sourceModel)
		{
			_sourceModel = sourceModel;

			// On a successful import Entry has already been set from the JSON.
			if (!Import(sourceModel.ChartBackground))
			{
				Entry =
					new StyleConfigEntry
					{
						Id = sourceModel.Id,
						Name = sourceModel.Name
					};
			}

			// Initialises the radio flags from whichever entry was set above.
			LegendPosLeft = Entry.LegendStyle.LegendPosition == ChartDock.Left;
			LegendPosTop = Entry.LegendStyle.LegendPosition == ChartDock.Top;
			LegendPosRight = Entry.LegendStyle.LegendPosition == ChartDock.Right;
			LegendPosBottom = Entry.LegendStyle.LegendPosition == ChartDock.Bottom;
		}

		public void Save()
		{
			// The serialized entry is written into the model's ChartBackground field, the same
			// field the constructor imports from.
			SourceModel.ChartBackground = JsonConvert.SerializeObject(Entry);
		}

		public string Export()
		{
			return JsonConvert.SerializeObject(Entry);
		}

		public bool Import(string serialized)
		{
			StyleConfigEntry sourceEntry = null;

			// A null or malformed string throws inside the try and is swallowed; an empty string
			// deserializes to null. Both return false.
			try
			{
				sourceEntry = JsonConvert.DeserializeObject<StyleConfigEntry>(serialized);
			}
			catch
			{
				/* Ignore Parser exceptions */
			}

			if (sourceEntry != null)
			{
				if (Entry == null)
				{
					Entry = sourceEntry;
					Entry.CopyFrom(Entry);
				}
				else
				{
					// An existing entry keeps its Id and Name and takes only the imported styling.
					Entry.CopyFrom(sourceEntry, true);
				}

				OnPropertyChanged("Entry");

				return true;
			}

			return false;
		}

		public IStyleConfigModelAdapter Clone()
		{
			var result = new StyleConfigModelAdapter(new StyleConfigModel
			{
				Id = (int)(System.DateTime.Now.Ticks & 0xFFFFFFFF),
				Name = SourceModel.Name,
				ChartBackground = SourceModel.ChartBackground,
				ChartBorderBrush = SourceModel.ChartBorderBrush,
				ChartHeader = SourceModel.ChartHeader,
			})
			{
				// Replaces the entry that the new adapter's constructor imported from
				// ChartBackground with a clone of the current, possibly unsaved, entry.
				Entry = Entry.Clone()
			};

			// Aligns the cloned entry's id with the new model's id.
			result.Entry.Id = result.SourceModel.Id;

			return result;
		}

		private StyleConfigModel _sourceModel;

		private IStyleConfigEntry _entry;

		private bool _legendPosTop;
		private bool _legendPosBottom;
		private bool _legendPosLeft;
		private bool _legendPosRight;

		private string _yAxisMinStringValue;
		private string _yAxisMaxStringValue;
	}
}
