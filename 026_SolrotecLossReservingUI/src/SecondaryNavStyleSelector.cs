/*
 * Gives navigation items one of two styles derived from BaseStyle: items that are Common.Node get
 * the stochastic navigation manager's DoubleClickToOpen set to true, and every other item gets the
 * deterministic navigation manager's. Each style is built on first use and then shared.
 */
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Solrotec.LossReserving.UI
{
    public class SecondaryNavStyleSelector : StyleSelector
    {
        public SecondaryNavStyleSelector()
        {
            // Lazy creation defers reading BaseStyle until the first SelectStyle call, so
            // BaseStyle must be set by then; changing it afterwards does not affect a style
            // already built.
            LazyStyleForStochastic = new Lazy<Style>(() =>
            {
                var lazyStyle = new Style(BaseStyle.TargetType, BaseStyle)
                {
                    Setters =
                    {
                        new Setter(Views.StochasticNavigationManager.DoubleClickToOpenProperty, true)
                    }
                };
                return lazyStyle;

            });
            LazyStyleForDeterministic = new Lazy<Style>(() =>
            {
                var lazyStyle = new Style(BaseStyle.TargetType, BaseStyle)
                {
                    Setters =
                    {
                        new Setter(ReservePro.Navigation.ReserveProNavigationManager.DoubleClickToOpenProperty, true)
                    }
                };
                return lazyStyle;
            });
        }

        public Style BaseStyle { get; set; }

        private Lazy<Style> LazyStyleForStochastic;
        private Lazy<Style> LazyStyleForDeterministic;

        public override Style SelectStyle(object item, DependencyObject container)
        {


            if (item is Common.Node)
            {
                return LazyStyleForStochastic.Value;
            }
            return LazyStyleForDeterministic.Value;

        }
    }
}
