/*
 * Holds one slice of profile data as a string-typed DataTable together with its field filters, and
 * links slices into a chain. A slice created from a parent takes a copy of the parent's table and
 * becomes the parent's child. Each SetFilter call on the parent recomputes the child's table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Prism.Commands;
using Prism.Mvvm;

using Solrotec.Data.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.Utility
{
    /// <summary>
    /// This class keeps input data partition. This can be all profiles set, particular time-slice or triangle.
    /// </summary>
    public class DataPartitionModel: BindableBase
    {
        /// <summary>
        /// The next slice in the chain. A slice has at most one child, so creating another slice
        /// from the same parent replaces this link.
        /// </summary>
        DataPartitionModel _child;

        public DataPartitionModel(int number)
        {
            Name = "Slice" + number.ToString();
            // Index is zero-based, so slice number 1 gets index 0 and the name "Slice1".
            Index = number-1;
            Filters = new List<FieldCondition>();
            GroupedColumns = Enumerable.Empty<string>();
        }

        /// <summary>
        /// Links this slice as the parent's child and starts it with a copy of the parent's current
        /// table. The parent's ProfilesTable must already be set.
        /// </summary>
        public DataPartitionModel(int number, DataPartitionModel parent) : this(number)
        {
            parent._child = this;
            ProfilesTable = parent.GetFilteredTable();
        }

        public string Name { get; set; }
        public int Index { get; set; }

        public DataTable _profilesTable;
       
        /// <summary>
        /// Gets or sets the profiles table.
        /// </summary>
        /// <value>
        /// The profiles table.
        /// </value>
        public DataTable ProfilesTable
        {
            get
            {
                return _profilesTable;
            }
            set
            {
                if (_profilesTable != value)
                {
                    _profilesTable = value;
                    OnPropertyChanged(() => ProfilesTable);
                }
            }
        }

        /// <summary>
        /// Gets the filters, locked for deletion.
        /// </summary>
        /// <value>
        /// The filters.
        /// </value>
        public List<FieldCondition> Filters { get;private set; }
        public IEnumerable<string> GroupedColumns { get; set; }

        /// <summary>
        /// Sets the filter.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="fieldValue">The field value.</param>
        /// <param name="isChecked">if set to <c>true</c> [set enabled].</param>
        public void SetFilter(string fieldName, string fieldValue, bool isChecked)
        {
            if(Filters == null)
            {
                throw new InvalidOperationException("Profiles not set");
            }

            var filter = Filters.Where(c => c.Name == fieldName).SingleOrDefault();

            // Creates the field's condition only when one is needed, so a field without a filter
            // has no entry in Filters.
            Action addFilter = new Action(()=>
            {
                                if (filter == null)
                                {
                                    filter = new FieldCondition();
                                    filter.Name = fieldName;
                                    Filters.Add(filter);
                                }
                            });

            if(fieldValue != "*")
            {
                addFilter();
                IEnumerable<string> union = null;
                // The first uncheck starts from every distinct value in the column. For example,
                // with values A, B and C and no filter yet, unchecking B creates a filter holding
                // A and C.
                if (filter.Values == null)
                {
                    union = ProfilesTable.AsEnumerable().Select(row => row.Field<string>(fieldName)).Distinct();
                }
                else
                {
                    union = filter.Values;
                }

                if(isChecked)
                {
                    // Union and Distinct keep the value list free of repeats when a value is
                    // checked twice.
                    filter.Values = union.Union(new string[] { fieldValue }).Distinct().ToArray();
                }
                else
                {
                    filter.Values = union.Where(v => v != fieldValue).ToArray();
                }
            }
            else
            {
                // we have to remove this filter
                if(isChecked && filter != null)
                {
                    Filters.Remove(filter);
                }
                else
                {
                    addFilter();
                    filter.Values = new string[0];
                }
            }

            // propagate
            if (_child != null)
            {
                _child.ProfilesTable = GetFilteredTable();
            }
        }

        /// <summary>
        /// Copies the rows from GetFilteredRows into a new table with the same column names, all
        /// typed as string.
        /// </summary>
        DataTable GetFilteredTable()
        {
            DataTable filteredTable = new DataTable();
            int colCount = 0;
            foreach (DataColumn col in ProfilesTable.Columns)
            {
                filteredTable.Columns.Add(new DataColumn(col.ColumnName, typeof(string)));
                ++colCount;
            }

            // The buffer is reused for every row because Rows.Add copies the values into a new
            // DataRow.
            var row_data = new object[colCount];
            foreach (var row in GetFilteredRows())
            {
                
                for (int i = 0; i < colCount; i++)
                {
                    row_data[i] = row[i];
                }
                filteredTable.Rows.Add(row_data);
            }

            return filteredTable;
        }

        IEnumerable<DataRow> GetFilteredRows()
        {
            return ProfilesTable.AsEnumerable();
        }
    }
}
