/*
 * Extends the chart so that each series' interior can be filled from the color model's brush at
 * that series' index. This applies only when the palette is Custom and a color model is set, and
 * the interior is cleared to null when the option is off. Changes to the series collection,
 * palette or color model reapply the brushes, and series added later get theirs through a
 * collection-changed handler. Mouse-wheel input with a negative delta is dropped while any
 * extended NumericalAxis has a zoom factor of 1.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Syncfusion.UI.Xaml.Charts;

namespace Solrotec.LossReserving.UI.Graphs.SyncfusionExt
{
    public class AriusChart : SfChart
    {
        #region UseCustomPaletteToSeriesInterior

        public bool UseCustomPaletteToSeriesInterior
        {
            get { return (bool)GetValue(UseCustomPaletteToSeriesInteriorProperty); }
            set { SetValue(UseCustomPaletteToSeriesInteriorProperty, value); }
        }

        public static readonly DependencyProperty UseCustomPaletteToSeriesInteriorProperty =
            DependencyProperty.Register("UseCustomPaletteToSeriesInterior", typeof(bool), typeof(AriusChart), new PropertyMetadata(false, UseCustomPaletteToSeriesInteriorPropertyChanged));

        private static void UseCustomPaletteToSeriesInteriorPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as AriusChart)?.SetSeriesInterior((bool)args.NewValue);
        }

        #endregion

        #region method overrides
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Only series, palette and color-model changes matter here. Only a series-collection
            // change moves the CollectionChanged subscription from the old collection to the new
            // one.
            if (e.Property != SfChart.SeriesProperty && e.Property != ChartBase.PaletteProperty && e.Property != ChartBase.ColorModelProperty)
                return;
            SetSeriesInterior(UseCustomPaletteToSeriesInterior);
            if (e.NewValue is ChartSeriesCollection)
                (e.NewValue as ChartSeriesCollection).CollectionChanged += SeriesCollectionChanged;
            if (e.OldValue is ChartSeriesCollection)
                (e.OldValue as ChartSeriesCollection).CollectionChanged -= SeriesCollectionChanged;
        }

        private void SeriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only added items are brushed, each by its current position in Series; removals
            // change nothing here.
            if (!(sender is ChartSeriesCollection) || Palette != ChartColorPalette.Custom || (ColorModel == null || Series == null) || e.NewItems == null)
                return;
            foreach (ChartSeries newItem in e.NewItems)
            {
                int index = Series.IndexOf(newItem);
                newItem.Interior = UseCustomPaletteToSeriesInterior ? ColorModel.GetBrush(index) : null;
            }
        }

        private void SetSeriesInterior(bool setInterior)
        {
            if (Palette != ChartColorPalette.Custom || ColorModel == null || Series == null)
                return;
            for (int index = 0; index < Series.Count; ++index)
                Series[index].Interior = setInterior ? ColorModel.GetBrush(index) : null;
        }
        #endregion
        #region Overrides

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (e.Delta < 0)
            {
                foreach (var axe in Axes.OfType<Solrotec.LossReserving.UI.Graphs.SyncfusionExt.NumericalAxis>())
                {
                    // Comparing against double.Epsilon is in effect an exact test for a factor of
                    // 1. One such axis is enough to swallow the event.
                    if (Math.Abs(axe.ZoomFactor - 1.0) < double.Epsilon)
                        return;
                }
            }
            base.OnMouseWheel(e);
        }

        #endregion

    }
}
