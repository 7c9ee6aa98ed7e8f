/*
 * Opens the filter-and-grouping dialog for a ConfigureTriangleImport request, with the request's
 * Content passed in as the dialog's profiles. On acceptance it turns each configured partition
 * into a PartitionSet, stores the list in Projects, marks the request confirmed and calls back. On
 * cancel nothing is set and the callback is not invoked.
 */
using Solrotec.Data;
using Prism.Interactivity.InteractionRequest;
using CommonServiceLocator;
using Microsoft.Win32;
using Solrotec.LossReserving.UI.ViewModel.Interactions;
using Solrotec.LossReserving.UI.Views.Dialogs;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.Data.Interfaces;
using System.Collections.Generic;
using Solrotec.LossReserving.UI.ViewModel.Utility;

namespace Solrotec.LossReserving.UI.Views.Actions
{
    public class GetFilterAction : TriggerAction<FrameworkElement>
    {
        protected override void Invoke(object parameter)
        {
            InteractionRequestedEventArgs interaction = (InteractionRequestedEventArgs)parameter;



            FilterAndGroupingDataView dialog = new FilterAndGroupingDataView();
            // This cast throws if the context is any other notification type.
            ConfigureTriangleImport t = (ConfigureTriangleImport)interaction.Context;
            dialog.VM.Profiles = interaction.Context.Content;
            if (dialog.ShowDialog() == true)
            {
                t.Confirmed = true;
                // ToList materializes the lazy projection while the dialog's view model is still
                // available.
                t.Projects = GetSampleFilter(dialog.VM.Partitions).ToList();
                interaction.Callback();
            }
        }

        /// <summary>
        /// Maps each partition model to one PartitionSet holding a single Partition: its name, its
        /// grouped columns as split fields, and one record condition carrying all its filters.
        /// Every set gets the same fixed name text.
        /// </summary>
        IEnumerable<Solrotec.Data.Interfaces.PartitionSet> GetSampleFilter(IEnumerable<DataPartitionModel> partitions)
        {
            return partitions.Select(p => new PartitionSet()
            {
                Name = "Name of the project when we'll get to it",
                Partitions = new Partition[]
                {
                    new Partition()
                    {
                        Name = p.Name,
                        SplitFields = p.GroupedColumns.ToArray(),
                        RecordConditions = new[]
                        {
                            new RecordCondition()
                            {
                                FieldConditions = p.Filters.ToArray()
                            }
                        }
                    }

                }
            });
        }
    }
}
