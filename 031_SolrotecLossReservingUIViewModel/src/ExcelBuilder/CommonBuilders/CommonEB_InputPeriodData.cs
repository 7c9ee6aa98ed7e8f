/*
 * Abstract base for exporting a single period row from a Triangle as an editable grid with no
 * corner or row headers. Subclasses set Data in SetMainPeriodData, which SetDataParts calls first.
 * The later steps read Data's width for the column headers and its shape for the user-input flags,
 * and they mark every cell editable.
 */
using System;
using Prirebex.Model;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.ExcelBuilder;
using System.Windows;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.CommonBuilders
{
    public abstract class CommonEB_InputPeriodData : ExcelPartsBuilder
    {
        protected abstract void SetMainPeriodData();

        /// <summary>
        /// Copies a vector into a one-row grid: {1.5, 2.5} becomes a 1-by-2 array with [0,0]=1.5
        /// and [0,1]=2.5, and an empty vector gives a 1-by-0 grid.
        /// </summary>
        protected double[,] Get2DArrayFrom1DArray(double[] dataPart1D)
        {
            double[,] dataPart2D = (double[,])Array.CreateInstance(typeof(double), 1, dataPart1D.GetLength(0));
            for (int threeRowIndex = 0; threeRowIndex < dataPart2D.GetLength(1); threeRowIndex++)
            {
                dataPart2D[0, threeRowIndex] = dataPart1D[threeRowIndex];
            }
            return dataPart2D;
        }

        protected override void SetDataParts()
        {
            this.SetMainPeriodData();

            Triangle tri = _novusObject as Triangle;
            this.Title = this.SetupTitle();
            this.SetupTableName();
            this.TopLeft = null;
            this.SetInputTriangle_ColumnHeaders(tri);
            this.RowHeaders = null;
            this.SetInputTriangle_UserInputCells();
            this.GetNaNInfinity_OnDataPartCells(this.Data);
            this.SetupRowsOffset();
        }

        /// <summary>
        /// Headers start at the triangle's ExpLen and rise by 12, one for each column of Data; for
        /// example, ExpLen 3 gives 3, 15, 27.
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

        private void SetInputTriangle_UserInputCells()
        {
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
