/*
 * Holds, per data object type, how many recent periods each chart shows, in four dictionaries
 * keyed by chart type name. Initialize loads them from key/value pairs, and the bound properties
 * each read and write one key, falling back to DefaultNumRecentRows. GetSettings turns one
 * dictionary back into ChartRows. The empty-string key serves the data bar, box-whisker, method
 * and report charts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Prirebex.Model;
using Solrotec.LossReserving.UI.Infrastructure;
using Prism.Commands;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
	public class ChartOptionsViewModel : DialogViewModel
	{
		private Dictionary<string, int> _inputs;
		private Dictionary<string, int> _exhibits;
		private Dictionary<string, int> _methods;
		private Dictionary<string, int> _reports;

		private int GetValue(IDictionary<string, int> source, string name, int defVal)
		{
			// A null name is looked up as the empty string, and a missing key gives defVal, so
			// charts that were never set follow DefaultNumRecentRows.
			return source.TryGetValue(name ?? string.Empty, out var value) ? value : defVal;
		}

		public ICommand ApplyNumRecentRowsCommand
		{
			get;
			set;
		}

		//
		// Property exposed to the UI for binding against

		public int[] NumRecentExpoPeriodsList
		{
			get;
			set;
		}

		public int DefaultNumRecentRows
		{
			get;
			set;
		}

		public int DataBarNumRecentPeriods
		{
			get => GetValue(this._inputs, string.Empty, this.DefaultNumRecentRows);
			// Setting adds or overwrites the key, so once set the value no longer follows the
			// default.
			set => this._inputs[string.Empty] = value;
		}

		public int DataRowsNumRecentPeriods
		{
			get => GetValue(this._inputs, "Rows", this.DefaultNumRecentRows);
			set => this._inputs["Rows"] = value;
		}

		public int ExhibitRowsNumRecentPeriods
		{
			get => GetValue(this._exhibits, "Rows", this.DefaultNumRecentRows);
			set => this._exhibits["Rows"] = value;
		}

		public int ExhibitColumnsNumRecentPeriods
		{
			get => GetValue(this._exhibits, "Columns", this.DefaultNumRecentRows);
			set => this._exhibits["Columns"] = value;
		}

		public int ExhibitBoxWhiskerNumRecentPeriods
		{
			get => GetValue(this._exhibits, string.Empty, this.DefaultNumRecentRows);
			set => this._exhibits[string.Empty] = value;
		}

		public int MethodNumRecentPeriods
		{
			get => GetValue(this._methods, string.Empty, this.DefaultNumRecentRows);
			set => this._methods[string.Empty] = value;
		}

		public int ReportNumRecentPeriods
		{
			get => GetValue(this._reports, string.Empty, this.DefaultNumRecentRows);
			set => this._reports[string.Empty] = value;
		}

		//
		// Public Methods

		public IEnumerable<ChartRows> GetSettings(DataObjectType objType)
		{
			switch (objType)
			{
				case DataObjectType.Input:
					// The projection is deferred, so the rows reflect the dictionary at the time
					// they are enumerated, not at the time of the call.
					return this._inputs.Select(i => new ChartRows { ChartType = i.Key, NumRows = i.Value });

				case DataObjectType.Exhibit:
					return this._exhibits.Select(i => new ChartRows { ChartType = i.Key, NumRows = i.Value });

				case DataObjectType.Method:
					return this._methods.Select(i => new ChartRows { ChartType = i.Key, NumRows = i.Value });

				case DataObjectType.Report:
					return this._reports.Select(i => new ChartRows { ChartType = i.Key, NumRows = i.Value });

				default:
					return Enumerable.Empty<ChartRows>();
			}
		}

		public void Initialize(
			IEnumerable<KeyValuePair<string, int>> inputs,
			IEnumerable<KeyValuePair<string, int>> exhibits,
			IEnumerable<KeyValuePair<string, int>> methods,
			IEnumerable<KeyValuePair<string, int>> reports)
		{
			// Replaces each dictionary as a whole; a null argument or a repeated key makes
			// ToDictionary throw.
			this._inputs = inputs.ToDictionary(i => i.Key, i => i.Value);
			this._exhibits = exhibits.ToDictionary(i => i.Key, i => i.Value);
			this._methods = methods.ToDictionary(i => i.Key, i => i.Value);
			this._reports = reports.ToDictionary(i => i.Key, i => i.Value);
		}

		public ChartOptionsViewModel()
		{
			// Empty dictionaries let the getters fall back to the default before Initialize runs.
			this._inputs = new Dictionary<string, int>();
			this._exhibits = new Dictionary<string, int>();
			this._methods = new Dictionary<string, int>();
			this._reports = new Dictionary<string, int>();

			OkButtonContent = "Apply";
		}
	}

	public class ChartRows
	{
		public string ChartType
		{
			get;
			set;
		}

		public int NumRows
		{
			get;
			set;
		}
	}
}
