/*
 * Abstract base for exporting a one-row FitViewModel parameter vector as an editable grid.
 * Subclasses put the values into Data in SetMainPeriodData, which SetDataParts calls first. The
 * column headers are a copy of ThetaLabels, and there is no corner or row header. Every data cell
 * is marked for user input, and a single format from the view model is applied to a grid sized
 * from its DataPart.
 */
using System;
using Prirebex.Model;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.ExcelBuilder;
using System.Windows;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.CommonBuilders
{
    public abstract class CommonEB_InputThetaData : ExcelPartsBuilder
    {
        protected abstract void SetMainPeriodData();

        /// <summary>
        /// Wraps a vector as a 1-by-n grid; for example, a three-value vector gives one row of
        /// three cells in the same order.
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

            FitViewModel tri = _novusObject as FitViewModel;
            this.Title = this.SetupTitle();
            this.SetupTableName();
            this.TopLeft = null;
            // Cloning the labels keeps the builder's header array separate from the view model's.
            this.ColumnHeaders = (string[])tri.ThetaLabels.Clone();
            this.RowHeaders = null;
            this.SetInputTriangle_UserInputCells();
            this.GetNaNInfinity_OnDataPartCells(this.Data);
            this.SetupRowsOffset();
            this.SetDataCellFormats();
        }

        private void SetDataCellFormats()
        {
            FitViewModel tri = _novusObject as FitViewModel;
            string format = tri.GetDataFormat();
            // The format grid's shape comes from tri.DataPart, not from this.Data, which
            // subclasses fill from other arrays.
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

        private void SetInputTriangle_UserInputCells()
        {
            this.IsDataPartForUserInput = true;

            // Every cell is set to true, so the whole row is flagged for user input.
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
