/*
 * Backs the profile slicing view with an ordered list of partitions. The list starts with one
 * partition whose table comes from the Profiles setter. AddPartitionCommand appends a new
 * partition that is chained to the last one and copies its table. Any change to the list renumbers
 * every partition's Index by its position.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using System.Data;

using Prism.Commands;
using Prism.Mvvm;

using Solrotec.Data.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.Utility
{
    /// <summary>
    /// Data profiles view-model, this one is common for SingleSlice and SevertalSlices controllers.
    /// </summary>
    public class DataProfilesViewModel : BindableBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataProfilesViewModel"/> class.
        /// </summary>
        public DataProfilesViewModel()
        {
            Partitions = new ObservableCollection<DataPartitionModel>(
                new DataPartitionModel[]{new DataPartitionModel(1)});
            
            AddPartitionCommand = new DelegateCommand(() =>
            {
                // The new slice is numbered one past the current count and takes the last slice as
                // its parent. For example, with two slices it creates Slice3 from Slice2.
                var last = Partitions.Count;
                var lastPartition = Partitions[last-1];
                Partitions.Add(new DataPartitionModel(last + 1, lastPartition));
            });

            Partitions.CollectionChanged += Partitions_CollectionChanged;
        }

        /// <summary>
        /// Keeps Index equal to the list position after any add, remove or move, while Name keeps
        /// its original number.
        /// </summary>
        private void Partitions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            int idx = 0;
            foreach (DataPartitionModel item in Partitions)
            {
                item.Index = idx;
                idx++;
            }
        }

        /// <summary>
        /// Write-only property that accepts only a ProfileSet. Any other value, including null,
        /// throws NotSupportedException.
        /// </summary>
        public object Profiles
        {
            set
            {
                if (value is ProfileSet profileSet)
                {
                    // Each field becomes a string column, and each record becomes one row of the
                    // first partition's table.
                    DataTable dataTable = new DataTable();
                    foreach (var @field in profileSet.Fields)
                    {
                        dataTable.Columns.Add(new DataColumn(@field, typeof(string)));
                    }

                    foreach (var record in profileSet.Records)
                    {
                        dataTable.Rows.Add(record);
                    }

                    // Only the first partition is given this table.
                    Partitions[0].ProfilesTable = dataTable;
                }
                else
                {
                    throw new NotSupportedException("No support for this profile set");
                }
            }
        }

        public ObservableCollection<DataPartitionModel> Partitions { get; private set; }
        public ICommand AddPartitionCommand { get; private set; }
      }
    }
