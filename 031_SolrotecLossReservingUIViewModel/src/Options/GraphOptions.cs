using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reactive.Linq;
using Prirebex.Model;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel.Options
{
   /// <summary>
   /// Chart configuration. The selected style is kept in the shared style provider rather than
   /// here.
   /// </summary>
   internal class GraphOptions: BindableBase, IChartConfiguration
   {
      /// <summary>
      /// Create GraphOptions with the given set of selected table rows
      /// </summary>
      /// <param name="selectedSeries"></param>
      public GraphOptions(IEnumerable<GraphSeriesEntry> selectedSeries)
      {
         UpdateSelectedSeries(selectedSeries);
      }

      /// <summary>
      /// Create a copy of the given options
      /// </summary>
      /// <param name="other"></param>
      private GraphOptions(IChartConfiguration other) : this(other.SelectedSeries)
      {
         ComparisonTables = other.ComparisonTables;
         _numChartRecentRows = other.NumChartRecentRows;
         Processing = other.Processing;
         Palette = other.Palette;
      }

      public void SetStyleProvider(IChartStyleProvider provider)
      {
         // Setting the same provider again keeps the existing subscription rather than rebuilding
         // it.
         if (ReferenceEquals(_styleProvider, provider))
            return;

         // Dispose the old subscription first, so events from a replaced provider no longer reach
         // this object.
         DisposeHelper.DisposeAndClear(ref _styleSubscription);
         _styleProvider = provider;
         if (_styleProvider != null)
         {
            _styleSubscription = Observable.FromEventPattern<PropertyChangedEventArgs>(_styleProvider, nameof(_styleProvider.PropertyChanged))
               .Select(a => a.EventArgs.PropertyName)
               .Subscribe(OnStyleProviderChanged);
         }
      }

      /// <summary>
      /// Copy a set of options.  This will share the style provider.
      /// </summary>
      /// <param name="other"></param>
      /// <returns></returns>
      internal static GraphOptions CreateFrom(IChartConfiguration other)
      {
         return other == null ? new GraphOptions((IEnumerable<GraphSeriesEntry>)null) : new GraphOptions(other);
      }

      public IObservableTableSet ComparisonTables { get; set; }

      private IChartStyleProvider _styleProvider;
      private IDisposable _styleSubscription;

      private void OnStyleProviderChanged(string propertyName)
      {
         if (propertyName == nameof(IChartStyleProvider.SelectedStyle))
         {
            OnPropertyChanged(nameof(SelectedStyle));
         }
      }

      /// <summary>
      /// Returns whether a series selection or processing configuration has been set.
      /// </summary>
      /// <returns></returns>
      internal bool HasCustomSettings()
      {
         // NumChartRecentRows doesn't count as a custom setting.
         return _selectedSeries != null || _processing != null;
      }

      public int? NumChartRecentRows
      {
         get => _numChartRecentRows;
         set => SetProperty(ref _numChartRecentRows, value);
      }

      public void SelectMostRecentSeries(int? numRecentRows)
      {
         // check if there are explicit selections.  If so reset.
         if (_selectedSeries != null)
         {
            // Series that point at a specific "Row" clash with a most-recent-rows limit, so the
            // whole selection is cleared.
            var hasExplicit = _selectedSeries.Any(a => 
               a.Reference.Kind == "Row");
            if (hasExplicit)
            {
               UpdateSelectedSeries(null);
            }
         }
         NumChartRecentRows = numRecentRows;
      }

      public IReadOnlyList<GraphSeriesEntry> SelectedSeries => _selectedSeries;

      public void UpdateSelectedSeries(IEnumerable<GraphSeriesEntry> selection)
      {
         // Null means no selection. It is kept distinct from an empty list, which
         // HasCustomSettings treats as custom.
         _selectedSeries = selection?.ToList();
         OnPropertyChanged(nameof(SelectedSeries));
      }

      private List<GraphSeriesEntry> _selectedSeries;

      private int? _numChartRecentRows;

      public StyleConfigModel SelectedStyle
      {
         get => _styleProvider?.SelectedStyle;
         set
         {
            // Without a provider the assignment is dropped and the getter returns null.
            if (_styleProvider != null)
            {
               _styleProvider.SelectedStyle = value;
            }
         }
      }

      ObservableCollection<StyleConfigModel> IChartConfiguration.Styles => ChartStyleManager.Styles;

      private ProcessingConfigModel _processing;
      
      /// <summary>
      /// The selected Processing configuration instance
      /// </summary>
      public ProcessingConfigModel Processing
      {
         get => _processing;
         set => SetProperty(ref _processing, value);
      }

      public string Palette { get; set; }
   }

   /// <summary>
   /// Defines a reference to a specific value, and an additional chart type to show
   /// </summary>
   public class GraphSeriesEntry
   {
      /// <summary>
      /// Gets and Sets the reference item
      /// </summary>
      public Interfaces.GraphSeriesRef Reference { get; set; }

      /// <summary>
      /// Defines the type of series in this line.
      /// </summary>
      public string ChartType { get; set; }
   }
}
