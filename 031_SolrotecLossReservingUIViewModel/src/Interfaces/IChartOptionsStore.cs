/*
 * Holds chart configurations by int id and saves or restores them as JSON through ToJson and
 * FromJson.
 */
using Solrotec.LossReserving.UI.ViewModel.Options;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
	public interface IChartOptionsStore
	{
		IChartConfiguration GetDefaultInstance(int id);
		void AddInstance(IChartConfiguration options, int id);
		JToken ToJson();
		void FromJson(JToken value);
		/// <summary>
		/// The callback receives a set of ids and may return one id or null.
		/// </summary>
		void UpdateDefaults(Func<HashSet<int>, int?> newOptions);
	}
}
