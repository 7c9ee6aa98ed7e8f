/*
 * Series provider over an IMethodModel. It also returns its MethodModelAdapter instances as a
 * read-only collection.
 */
using System.Collections.ObjectModel;

using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;


using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;

using Prirebex.Model;
using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.Graphs.Data.MethodModel
{
	public interface IMethodModelSeriesProvider : ISeriesProvider<IMethodModel>
	{
		ReadOnlyCollection<MethodModelAdapter> GetMethodModelAdapters();
	}
}
