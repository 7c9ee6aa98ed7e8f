/*
 * WPF options view whose incurred column and its related controls follow a bool dependency
 * property bound to the data context's IsIncurredEnabled. The constructor sets up the binding and
 * applies the starting state. Each later change to the property arrives through OnPropertyChanged,
 * which either sizes the incurred column to match the paid column or collapses it to zero width.
 * It then enables or greys out the dependent controls.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml.XPath;

using Solrotec.ReservePro.Navigation;
using Solrotec.Data.Interfaces;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.Controls;

namespace Solrotec.LossReserving.UI.Views.ContentItems.Options
{
   public partial class ODP_General : View
   {
      /// <summary>
      /// The default of true keeps the column and its controls enabled until the binding supplies a
      /// value.
      /// </summary>
      public static readonly DependencyProperty IncurredColumnEnabledProperty
          = DependencyProperty.Register("IncurredColumnEnabled", typeof(bool), typeof(ODP_General), new PropertyMetadata(true));
      public bool IncurredColumnEnabled
      {
         get { return (bool)GetValue(IncurredColumnEnabledProperty); }
         set { SetValue(IncurredColumnEnabledProperty, value); }
      }

      public ODP_General()
      {
         InitializeComponent();

         SetBinding(IncurredColumnEnabledProperty, new Binding("IsIncurredEnabled"));
         // This call is needed because OnPropertyChanged fires only on a change, so a bound value
         // equal to the default would never reach it.
         UpdateAvailability(IncurredColumnEnabled);
      }

      private void UpdateAvailability(bool enabled)
      {
         SolidColorBrush textColor = enabled ? SystemColors.ControlTextBrush : SystemColors.GrayTextBrush;
         chkEnableRZA.IsEnabled = enabled;
         txtUseLastXP.IsEnabled = enabled;
         cboResidualSD.IsEnabled = enabled;
         lblUseLastXP.Foreground = textColor;
         lblEnableRZ.Foreground = textColor;
         lblResidualSD.Foreground = textColor;
      }

      protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
      {
         base.OnPropertyChanged(e);

         if (e.Property == IncurredColumnEnabledProperty)
         {
            if (IncurredColumnEnabled)
            {
               // The paid column's width and minimum are copied so both columns show at the same
               // size.
               IncurredColumn.Width = PaidColumn.Width;
               IncurredColumn.MinWidth = PaidColumn.MinWidth;
            }
            else
            {
               // The minimum is cleared as well, since a nonzero MinWidth would keep the collapsed
               // column visible.
               IncurredColumn.MinWidth = 0;
               IncurredColumn.Width = new GridLength(0);
            }
            UpdateAvailability(IncurredColumnEnabled);
         }
      }
   }
}
