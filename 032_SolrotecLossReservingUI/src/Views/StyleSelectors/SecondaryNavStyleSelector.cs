/*
 * Picks an item style for secondary navigation. Items of type Node get a copy of BaseStyle that
 * sets the stochastic double-click-to-open attached property. Every other item, null included,
 * gets a copy that sets the deterministic one.
 */
using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.Common;
using Solrotec.ReservePro.Navigation;

namespace Solrotec.LossReserving.UI.Views.StyleSelectors
{
    public class SecondaryNavStyleSelector : StyleSelector
    {
        public SecondaryNavStyleSelector()
        {
            // Each derived style is built once, on first use, and then reused. BaseStyle must
            // therefore be set before the first SelectStyle call, because the factories read its
            // TargetType at that point.
            LazyStyleForStochastic = new System.Lazy<Style>(() =>
            {
                var newStyle = new Style(this.BaseStyle.TargetType, this.BaseStyle);
                newStyle.Setters.Add(new Setter(StochasticNavigationManager.DoubleClickToOpenProperty, true));
                return newStyle;
            });
            LazyStyleForDeterministic = new System.Lazy<Style>(() =>
            {
                var newStyle = new Style(this.BaseStyle.TargetType, this.BaseStyle);
                newStyle.Setters.Add(new Setter(ReserveProNavigationManager.DoubleClickToOpenProperty, true));
                return newStyle;
            });
        }

        public Style BaseStyle { get; set; }

        private System.Lazy<Style> LazyStyleForStochastic;
        private System.Lazy<Style> LazyStyleForDeterministic;

        /// <summary>
        /// The container is not used. Only the item's type decides which style is returned.
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is Node)
                return LazyStyleForStochastic.Value;
            return LazyStyleForDeterministic.Value;
        }
    }
}
