/*
 * Keeps two static registries keyed by series-provider type: one holds creation delegates and the
 * other holds cloning delegates. A provider type must be registered before either Create overload
 * can build it. Creating from a model looks up the exact requested type. Cloning instead looks for
 * a registered type that the parent instance belongs to. The registries are shared process-wide
 * and are filled only through RegisterSeriesProvider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Options;

namespace Solrotec.LossReserving.UI.Graphs.Data
{
    internal static class SeriesProviderFactory
    {
        public delegate TType SeriesProviderClonningDelegate<out TType>(ISeriesProvider provider, CatalogItemReference reference)
            where TType : ISeriesProvider;

        public delegate TType SeriesProviderCreationDelegate<out TType>(
            ITableModel model,
            IChartConfiguration configuration,
            ProjectDisplayFormatSettings displaySettings,
            int? mappedToColumn) where TType : ISeriesProvider;

        #region Static Fields

        private static readonly Dictionary<Type, SeriesProviderCreationDelegate<ISeriesProvider>> ProvidersRepository;
        private static readonly Dictionary<Type, SeriesProviderClonningDelegate<ISeriesProvider>> ClonningRepository;

        static SeriesProviderFactory()
        {
            ProvidersRepository = new Dictionary<Type, SeriesProviderCreationDelegate<ISeriesProvider>>();
            ClonningRepository = new Dictionary<Type, SeriesProviderClonningDelegate<ISeriesProvider>>();
        }

        #endregion

        #region Static Methods

        public static void RegisterSeriesProvider<TType>(
            SeriesProviderCreationDelegate<TType> provider,
            SeriesProviderClonningDelegate<TType> clonner)
            where TType : ISeriesProvider
        {
            // The typed delegates are wrapped so they can be stored under the base interface;
            // registering a type again replaces both of its earlier delegates.
            ProvidersRepository[typeof(TType)] = (model, configuration, settings, mapping) => provider(model, configuration, settings, mapping);
            ClonningRepository[typeof(TType)] = (model, reference) => clonner(model, reference);
        }

        public static TType Create<TType>(
            ITableModel model,
            IChartConfiguration configuration,
            ProjectDisplayFormatSettings displaySettings,
            int? mappedToColumn = null)
            where TType : ISeriesProvider
        {
            SeriesProviderCreationDelegate<ISeriesProvider> creationDelegate;
            // Lookup uses the exact generic type, so a subtype or an interface that was not
            // registered itself is not found.
            if (!ProvidersRepository.TryGetValue(typeof(TType), out creationDelegate))
                throw new InvalidOperationException(Resources.HaveNoSuchTypeRegistered);

            return (TType)creationDelegate(model, configuration, displaySettings, mappedToColumn);
        }

        public static TType Create<TType>(TType parentSeriesProvider, CatalogItemReference reference)
            where TType : ISeriesProvider
        {
            // Takes the first registered type that the parent is an instance of; when several
            // match, dictionary key order decides which one is used.
            var type = ClonningRepository.Keys.FirstOrDefault(x => x.IsInstanceOfType(parentSeriesProvider));
            if (type == null)
                throw new ArgumentOutOfRangeException(nameof(reference));

            return (TType)ClonningRepository[type](parentSeriesProvider, reference);
        }

        #endregion
    }
}
