using System.Windows;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Views.Printing.PrintingHelper
{
    /// <summary>
    /// The content control a printed view is measured and rendered in (IPrintToFileHelper's
    /// WrapPrintableControl): it holds the view with its title and a busy state that the print job
    /// keeps hidden, so no busy indicator shows on the page.
    /// </summary>
    public class WrapperControl : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(WrapperControl), new PropertyMetadata(null));

        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(WrapperControl), new PropertyMetadata(false));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }
    }
}
