/*
 * A GroupBar that passes selected-object changes to the base handler only while ItemsSource is
 * null; with an ItemsSource set, the change goes no further.
 */
using System.Windows;
using Syncfusion.Windows.Tools.Controls;

namespace Solrotec.LossReserving.UI.Views
{
    public class AriusGroupBar : GroupBar
    {
        protected override void OnSelectedObjectChanged(DependencyPropertyChangedEventArgs e)
        {
            if (ItemsSource == null)
            {
                base.OnSelectedObjectChanged(e);
                return;
            }            
        }
    }
}
