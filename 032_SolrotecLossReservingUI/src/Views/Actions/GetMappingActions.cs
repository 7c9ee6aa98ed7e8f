/*
 * Three trigger actions that show modal mapping dialogs for Prism interaction requests.
 * GetMappingAction confirms the request only when the dialog is accepted and returns at least one
 * mapping entry; it then replaces the content with the mapping, the limit and the missing-data
 * setting. The save and load actions give the request content to their dialogs as data context,
 * set Confirmed from the result and always call back.
 */
using Prism.Interactivity.InteractionRequest;
using Solrotec.LossReserving.UI.ViewModel.Interactions;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.Views.Actions
{
    public class GetMappingAction : TriggerAction<FrameworkElement>
    {
        protected override void Invoke(object parameter)
        {
            InteractionRequestedEventArgs interaction = (InteractionRequestedEventArgs)parameter;

            var confirmation = (ConfigureDataMapping)interaction.Context;

            MapDataToTables dialog = new MapDataToTables() { DataContext = confirmation.Content };
            // Cancel returns without calling back, so the requester is not notified.
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            var mapping = dialog.VM.GetMapping();

            // An accepted but empty mapping is treated like a cancel: no confirmation and no
            // callback.
            if (!mapping.Any())
            {
                return;
            }

            ((Confirmation)interaction.Context).Confirmed = true;
            // Content is replaced with the result, so the original input object is no longer
            // reachable from the request.
            interaction.Context.Content = new ConfiguredDataMapping() { Mapping = mapping, Limit = dialog.VM.Limit, TreatMissingDataAsZero = dialog.VM.TreatMissingDataAsZero };
            interaction.Callback();
        }
    }
    public class SaveMapperToDbAction : TriggerAction<FrameworkElement>
    {
        protected override void Invoke(object parameter)
        {
            InteractionRequestedEventArgs interaction = (InteractionRequestedEventArgs)parameter;

            var confirmation = (Confirmation)interaction.Context;
            SaveMeasureMapperToDb dialog = new SaveMeasureMapperToDb() { DataContext = interaction.Context.Content};
            // Only an explicit accept gives true; a null result counts as not confirmed.
            confirmation.Confirmed = dialog.ShowDialog() == true;
            interaction.Callback();
        }
    }
    public class LoadMapperFromDbAction : TriggerAction<FrameworkElement>
    {
        protected override void Invoke(object parameter)
        {
            InteractionRequestedEventArgs interaction = (InteractionRequestedEventArgs)parameter;

            var confirmation = (Confirmation)interaction.Context;
            LoadMeasureMapperFromDb dialog = new LoadMeasureMapperFromDb() { DataContext = interaction.Context.Content };
            // Same pattern as the save action, with the load dialog.
            confirmation.Confirmed = dialog.ShowDialog() == true;
            interaction.Callback();
        }
    }
}
