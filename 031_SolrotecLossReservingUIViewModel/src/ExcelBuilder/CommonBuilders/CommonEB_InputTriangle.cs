/*
 * Abstract base for exporting triangle-shaped grids whose cells are editable unless IsReadOnly is
 * set. SetDataParts first calls the abstract SetMainTriangleData so subclasses provide Data, then
 * takes one of two paths based on the exported object's type. A Triangle gets column headers
 * derived from ExpLen, its own row headers, input flags and one format for every cell. An
 * IExportable instead runs the virtual totals and post-total hooks, copies its own column headers
 * and lays out its rows with totals. An object of neither type gets nothing beyond what
 * SetMainTriangleData set.
 */
using System;
using Prirebex.Model;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.ExcelBuilder;
using System.Windows;
using System.ComponentModel.Composition;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.CommonBuilders
{
    public abstract class CommonEB_InputTriangle : ExcelPartsBuilder
    {
        protected abstract void SetMainTriangleData();

        /// <summary>
        /// When true, both input-cell setters return at once, so IsDataPartForUserInput and
        /// IsDataCellForUserInput stay as they were.
        /// </summary>
        protected bool IsReadOnly { get; set; }

        /// <summary>
        /// These hooks do nothing by default and run only on the IExportable path; subclasses
        /// override only the ones they need.
        /// </summary>
        protected virtual void SetTotalsData() { }

        protected virtual void SetTotalRowHeader() { }

        protected virtual void SetPostTotalsData() { }

        protected virtual void SetPostTotalRowHeaders() { }

        protected virtual void SetPostTotalData_RowsOffset() { }

        protected override void SetDataParts()
        {
            this.SetMainTriangleData();
            // The Triangle test comes first, so an object that is both a Triangle and IExportable
            // follows this branch.
            if (_novusObject is Triangle)
            {
                Triangle tri = _novusObject as Triangle;
                this.Title = this.SetupTitle();
                this.SetupTableName();
                this.TopLeft = new string[] { tri.TopLeftCorner };
                this.SetInputTriangle_ColumnHeaders(tri);
                this.SetupRowHeaders(tri.RowHeaderPart);
                this.SetInputTriangle_UserInputCells(tri);
                this.GetNaNInfinity_OnDataPartCells(this.Data);
                this.SetupRowsOffset();
                this.SetDataCellFormats();
            }
            else if (_novusObject is IExportable)
            {
                IExportable tri = _novusObject as IExportable;
                // The totals and post-total hooks run before SetupRowsOffsetWithDataTotals
                // computes the row offsets at the end of this branch.
                this.SetTotalRowHeader();
                this.SetTotalsData();
                this.SetPostTotalRowHeaders();
                this.SetPostTotalsData();
                this.Title = this.SetupTitle();
                this.SetupTableName();
                this.TopLeft = new string[] { tri.TopLeftCorner };
                this.SetInputTriangle_ColumnHeaders(tri);
                this.SetupRowHeaders(tri.RowHeaderPart);
                this.SetInputTriangle_UserInputCells(tri);
                this.GetNaNInfinity_OnDataPartCells(this.Data);
                this.SetupRowsOffsetWithDataTotals();
            }
        }

        /// <summary>
        /// One header per column of Data, starting at ExpLen and rising by 12: ExpLen 12 with three
        /// columns gives 12, 24, 36.
        /// </summary>
        private void SetInputTriangle_ColumnHeaders(Triangle tri)
        {
            int expLen = tri.ExpLen;
            this.ColumnHeaders = (string[])Array.CreateInstance(typeof(string), this.Data.GetLength(1));
            for (int colIndex = 0; colIndex < this.Data.GetLength(1); colIndex++)
            {
                this.ColumnHeaders.SetValue(expLen.ToString(), colIndex);
                expLen += 12;
            }
        }

        private void SetInputTriangle_UserInputCells(Triangle tri)
        {
            if (this.IsReadOnly)
            {
                return;
            }
            this.IsDataPartForUserInput = true;

            this.IsDataCellForUserInput =
                (bool[,])Array.CreateInstance(typeof(bool), this.Data.GetLength(0), this.Data.GetLength(1));
            for (int rowIndex = 0; rowIndex < this.Data.GetLength(0); rowIndex++)
            {
                for (int colIndex = 0; colIndex < this.Data.GetLength(1); colIndex++)
                {
                    this.IsDataCellForUserInput[rowIndex, colIndex] = true;
                }
            }
        }

        private void SetDataCellFormats()
        {
            Triangle tri = _novusObject as Triangle;
            string format = tri.GetDataFormat();
            // Every cell gets the triangle's single format, on a grid shaped like tri.DataPart.
            string[,] formats =
                (string[,])Array.CreateInstance(typeof(string), tri.DataPart.GetLength(0), tri.DataPart.GetLength(1));
            for (int rowIndex = 0; rowIndex < formats.GetLength(0); rowIndex++)
            {
                for (int colIndex = 0; colIndex < formats.GetLength(1); colIndex++)
                {
                    formats[rowIndex, colIndex] = format;
                }
            }
            this.DataCellFormats = formats;
        }

        /// <summary>
        /// A null ColumnHeaderPart leaves ColumnHeaders unchanged. Otherwise the array is made as
        /// wide as Data and filled from the start with the ToString of each header part.
        /// </summary>
        private void SetInputTriangle_ColumnHeaders(IExportable tri)
        {
            if (tri.ColumnHeaderPart == null)
            {
                return;
            }
            this.ColumnHeaders = (string[])Array.CreateInstance(typeof(string), this.Data.GetLength(1));
            for (int colIndex = 0; colIndex < tri.ColumnHeaderPart.Length; colIndex++)
            {
                this.ColumnHeaders.SetValue(tri.ColumnHeaderPart[colIndex].ToString(), colIndex);
            }
        }

        /// <summary>
        /// Works like the Triangle overload: every cell of Data is flagged editable unless
        /// IsReadOnly is true.
        /// </summary>
        private void SetInputTriangle_UserInputCells(IExportable tri)
        {
            if (this.IsReadOnly)
            {
                return;
            }
            this.IsDataPartForUserInput = true;
            this.IsDataCellForUserInput =
                (bool[,])Array.CreateInstance(typeof(bool), this.Data.GetLength(0), this.Data.GetLength(1));
            for (int rowIndex = 0; rowIndex < this.Data.GetLength(0); rowIndex++)
            {
                for (int colIndex = 0; colIndex < this.Data.GetLength(1); colIndex++)
                {
                    this.IsDataCellForUserInput[rowIndex, colIndex] = true;
                }
            }
        }

    }
}
