/*
 * A decorator carrying a bindable Scale dependency property that defaults to 1.0; the class itself
 * applies no scaling.
 */
using System.Windows;
using System.Windows.Controls;
namespace Solrotec.LossReserving.UI.Common
{
    public class TablePresenter : Decorator
    {
        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scale", typeof(double), typeof(TablePresenter), new PropertyMetadata(1.0));

        public double Scale
        {
            get { return (double)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }

    }
}
