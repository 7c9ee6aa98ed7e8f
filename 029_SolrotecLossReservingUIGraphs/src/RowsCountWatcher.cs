/*
 * Keeps one graph in step with its series provider. The constructor calls the model function to
 * get a provider and its config, builds a graph view model through the chart function, subscribes
 * to the provider's data-change and before-dispose streams, and records a row count. When a data
 * change alters that count, the watcher tears everything down and rebuilds it from the same
 * functions. A table deletion tears down for good, removes the watcher through the callback and
 * raises TableDeletedEvent on the view. A provider disposal does the same teardown and removal
 * without raising the event.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Windows;

using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Controls.GraphControl.ViewModel;
using Solrotec.LossReserving.UI.Graphs.Controls.View;
using Solrotec.LossReserving.UI.Graphs.Data;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs
{
    internal class RowsCountWatcher
    {
        private readonly GraphControlView _graphControlView;

        private IGraphControlVM _graphVM;
        /// <summary>
        /// Called once in the constructor and again on each rebuild, so each call must return a
        /// fresh provider and config.
        /// </summary>
        private readonly Func<Tuple<ISeriesProvider, ISeriesProviderConfig>> _modelFunc;
        private readonly Func<ISeriesProvider, GraphControlView, GraphControlVM> _chartFunc;
        /// <summary>
        /// Called with this watcher only on final teardown, then cleared so it cannot run twice.
        /// </summary>
        private Action<RowsCountWatcher> _removeme;
        private IDisposable _subscription;
        private IDisposable _modelDisposing;

        /// <summary>
        /// The baseline that each data-change notification compares against; a different recomputed
        /// value triggers a rebuild.
        /// </summary>
        private int _lastRowsCount;
        /// <summary>
        /// Set only in the constructor. Teardown clears it, and a rebuild leaves it null because
        /// the rebuild does not read the config from the model function's result.
        /// </summary>
        private ISeriesProviderConfig _seriesConfig;
        /// <summary>
        /// Makes a nested call to UnsubcsribeFromAll return at once while a teardown is running,
        /// for example one set off by a disposal that fires BeforeDispose.
        /// </summary>
        private bool inprogress;

        public ISeriesProvider SeriesProvider { get; private set; }


        public RowsCountWatcher(
            GraphControlView graphControlView,
            Func<Tuple<ISeriesProvider, ISeriesProviderConfig>> modelFunc,
            Func<ISeriesProvider, GraphControlView, GraphControlVM> chartFunc,
            Action<RowsCountWatcher> removeme)
        {
            _graphControlView = graphControlView;
            _modelFunc = modelFunc;
            _chartFunc = chartFunc;
            _removeme = removeme;


            var modelFuncRes = modelFunc();
            SeriesProvider = modelFuncRes.Item1;
            _seriesConfig = modelFuncRes.Item2;
            _graphVM = chartFunc(SeriesProvider, _graphControlView);

            SubscribeForRowsCountChanges();
            _lastRowsCount = GetLastRowsCount();
        }

        private void SubscribeForRowsCountChanges()
        {
            var observer = Observer.Create<TableUpdateFeedback>(OnNext);

            _subscription = SeriesProvider.GlobalDataChanged.Subscribe(observer);
            // Disposal of the provider counts as a final teardown. Unlike a deletion notification,
            // it raises no TableDeletedEvent.
            _modelDisposing = SeriesProvider.BeforeDispose.Subscribe(Observer.Create<Classes.Stub>(_ =>
            {
                //same as Table was deleted.
                UnsubcsribeFromAll(true);
            }));
        }

        /// <summary>
        /// Tries the provider kinds in order: input, then exhibit, then method, and falls back to
        /// 1. A null source model at any step yields null, so the next kind is tried. For example,
        /// an input model with 12 exposure periods gives 12.
        /// </summary>
        private int GetLastRowsCount()
        {
            int result;

            if (((SeriesProvider as ISeriesProvider<Prirebex.Model.Interface.IInputModel>)
                    ?.SourceModel?.ExposureAxis.Count) is int count)
                result = count;
            else if (GetExhibitsRowsCount(SeriesProvider as ISeriesProvider<Prirebex.Model.Interface.IExhibitModel>) is
                int exhibitRowsCount)
            {
                result = exhibitRowsCount;
            }
            else if (GetMethodsRowsCount(SeriesProvider as ISeriesProvider<Prirebex.Model.Interface.IMethodModel>) is
                         int methodsRowsCount)
                result = methodsRowsCount;
            else
                result = 1;
            return result;
        }

        
        private int? GetMethodsRowsCount(ISeriesProvider<Prirebex.Model.Interface.IMethodModel> provider)
        {
            // Counts the method's columns, plus 3 more when it has an AutoSelector; 5 columns with
            // a selector give 8.
            return provider == null
                ? (int?) null
                : provider.SourceModel.Columns.Count + (provider.SourceModel.AutoSelector != null ? 3 : 0);
        }

        private int? GetExhibitsRowsCount(ISeriesProvider<Prirebex.Model.Interface.IExhibitModel> provider)
        {
            // Uses the exposure axis only when the provider is an ExhibitModelSeriesProvider
            // mapped to a column, and the development axis otherwise. It then adds the head, body,
            // GW and footer block lengths; for example 10 + 2 + 10 + 1 + 1 = 24. A null source
            // model makes the whole sum null.
            return provider == null
                ? (int?) null
                : ((provider as ExhibitModelSeriesProvider)?.MappedToColumn == null
                    ? provider.SourceModel?.DevelopmentAxis.Count
                    : provider.SourceModel?.ExposureAxis.Count) +
                  provider.SourceModel?.GetBlockLength(Prirebex.Model.Interface.ExhibitBlockType.HeadBlock) +
                  provider.SourceModel?.GetBlockLength(Prirebex.Model.Interface.ExhibitBlockType.BodyBlock) +
                  provider.SourceModel?.GetBlockLength(Prirebex.Model.Interface.ExhibitBlockType.GWBlock) +
                  provider.SourceModel?.GetBlockLength(Prirebex.Model.Interface.ExhibitBlockType.FooterBlock);
        }

        private void OnNext(TableUpdateFeedback tableUpdateFeedback)
        {
            var isDelete = tableUpdateFeedback.Update.UpdateType == Prirebex.Model.ReservePro.RpUpdateType.TableDeleted;
            // A deletion always acts. Any other update acts only when the row count has changed,
            // and is otherwise ignored without signalling WorkDone.
            if (isDelete || _lastRowsCount != GetLastRowsCount())
            {
                // Reports through the update feedback that this notification was handled, before
                // the teardown and rebuild run.
                tableUpdateFeedback.WorkDone.OnNext(true);
                // Passing isDelete means a row-count change tears down without removing the
                // watcher from its owner.
                UnsubcsribeFromAll(isDelete);
                if (!isDelete)
                {
                    var modelFuncRes = _modelFunc();

                    // The new view model is built from the new provider before the property is
                    // updated.
                    _graphVM = _chartFunc(modelFuncRes.Item1, _graphControlView);

                    SeriesProvider = modelFuncRes.Item1;

                    // This must follow the assignment above, because GetLastRowsCount reads
                    // SeriesProvider.
                    _lastRowsCount = GetLastRowsCount();

                    SubscribeForRowsCountChanges();
                }
                else
                {
                    _lastRowsCount = 0;
                    // The watcher is the event source, and the event is raised on the graph view
                    // it serves.
                    RoutedEventArgs eventArg = new RoutedEventArgs(AriusWindowBase.TableDeletedEvent, this);
                    _graphControlView.RaiseEvent(eventArg);
                }
            }
        }

        /// <summary>
        /// Removes the watcher first on final teardown. It then disposes the data subscription, the
        /// view model, the config and the disposal subscription, and clears each reference. The
        /// provider is only dropped here, never disposed.
        /// </summary>
        private void UnsubcsribeFromAll(bool finalDispose)
        {
            if (inprogress)
                return;
            inprogress = true;
            if (finalDispose)
                _removeme(this);
            _subscription?.Dispose();
            _graphVM?.Dispose();
            _seriesConfig?.Dispose();
            _modelDisposing?.Dispose();

            _subscription = null;
            _graphVM = null;
            SeriesProvider = null;
            _seriesConfig = null;
            _modelDisposing = null;
            if (finalDispose)
                _removeme = null;
            inprogress = false;
        }
    }
}
