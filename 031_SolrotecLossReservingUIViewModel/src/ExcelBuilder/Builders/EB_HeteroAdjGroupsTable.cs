/*
 * Builds the Excel parts for a heteroscedasticity adjustment table made of three stacked blocks
 * with no column headers. The blocks are an integer PreData block of two rows, the main Data
 * block, and a three-row PostData block whose first row is marked for user input. SetDataParts
 * fills the blocks in that order and passes Data and PostData through the base GetNaNInfinity
 * methods. It then computes row offsets with its own method, which places PreData on the top-left
 * row. Cell formats are set last, once Data and PostData have their final sizes.
 */
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [PartCreationPolicy(CreationPolicy.NonShared)] //User can generate multiple tables
    [Export("Paid_Loss_Heteroscedasticity", typeof(ExcelPartsBuilder))] //Table can be download multiple times     
    [Export("Incd_Loss_Heteroscedasticity", typeof(ExcelPartsBuilder))]
    public class EB_HeteroAdjGroupsTable : ExcelPartsBuilder
    {
        protected override void SetDataParts()
        {
            var novus = _novusObject as HeteroAdjGroupsTable;

            Title = SetupTitle();
            SetupTableName();

            TopLeft = novus.TopLeft;
            // there is no Column Headers in this table
            RowHeaders = novus.RowHeaders;

            SetHeteroAdjGroupsTable_PreDataPart(novus);
            // Data is a clone of DataPart, so writes during building leave the source table
            // unchanged.
            Data = (double[,])novus.DataPart.Clone();
            GetNaNInfinity_OnDataPartCells(Data);
            
            SetHeteroAdjGroupsTable_PostDataPart(novus);
            GetNaNInfinity_OnPostDataPartCells();

            // Runs only after PreData and Data are built, because the offsets below are computed
            // from their row counts.
            SetHeteroAdjGroupsTable_RowsOffset();

            //data cell formats
            SetDataCellFormats();
            SetPostDataCellFormats();
        }

        private void SetHeteroAdjGroupsTable_PreDataPart(HeteroAdjGroupsTable tbl)
        {
            // PreData has two rows and one column per RowData1 entry. Row 0 takes RowData1 and row
            // 1 takes RowData2, so RowData2 must be at least as long as RowData1.
            PreData = (int[,])Array.CreateInstance(typeof(int), 2, tbl.RowData1.GetLength(0));
            for (int i = 0; i < PreData.GetLength(0); i++)
            {
                for (int j = 0; j < tbl.RowData1.GetLength(0); j++)
                {
                    if (i == 0) PreData.SetValue(tbl.RowData1[j], i, j);
                    else PreData.SetValue(tbl.RowData2[j], i, j);
                }
            }
        }
        private void SetHeteroAdjGroupsTable_PostDataPart(HeteroAdjGroupsTable tbl)
        {
            // PostData is 3 rows by the length of RowData7. Rows 0, 1 and 2 take RowData7,
            // RowData8 and RowData9, so the last two need at least that many entries.
            PostData = (double[,])Array.CreateInstance(typeof(double), 3, tbl.RowData7.GetLength(0));
            //for user interface
            IsPostDataPartForUserInput = true;
            // The input mask matches PostData's shape, and any cell left unset stays false.
            IsPostDataCellForUserInput = (bool[,])Array.CreateInstance(typeof(bool), PostData.GetLength(0), PostData.GetLength(1));

            for (int i = 0; i < PostData.GetLength(0); i++)
            {
                for (int j = 0; j < tbl.RowData7.GetLength(0); j++)
                {
                    if (i == 0)
                    {
                        PostData.SetValue(tbl.RowData7[j], i, j);
                        // Only row 0 is flagged as user input; rows 1 and 2 keep the default
                        // false.
                        IsPostDataCellForUserInput[i, j] = true;
                    }
                    if (i == 1)
                    {
                        PostData.SetValue(tbl.RowData8[j], i, j); //User override
                    }
                    if (i == 2) PostData.SetValue(tbl.RowData9[j], i, j);
                }
            }
        }
   
     private void SetHeteroAdjGroupsTable_RowsOffset()
        {
            // Offsets stack downward from row 1. With SegmentInfoLength 3, the title lands on row
            // 4, the top-left cell and PreData on row 5, and the row headers on row 6. Data starts
            // on row 7, after the two PreData rows, and PostData starts on row 7 plus the row
            // count of Data.
            SegmentInfoOffset = 1;
            TitleRowOffset = SegmentInfoOffset + SegmentInfoLength;
            TopLeftRowOffset = TitleRowOffset + 1;
            RowHeadersRowOffset = TopLeftRowOffset + 1;
            PreDataRowOffset = TopLeftRowOffset; 
            DataRowOffset = PreDataRowOffset + PreData.GetLength(0);
            PostDataRowOffset = DataRowOffset + Data.GetLength(0); 
        }

       private void SetDataCellFormats()
        {
            var novus = _novusObject as HeteroAdjGroupsTable;

            string[,] dataCellFormats = (string[,])Array.CreateInstance(typeof(string), Data.GetLength(0), Data.GetLength(1));

            //column format     
            for (int i = 0; i < dataCellFormats.GetLength(0); i++)
            {
                for (int j = 0; j < dataCellFormats.GetLength(1); j++)
                {
                    dataCellFormats[i, j] = "N";
                }
            }
            DataCellFormats = dataCellFormats;
        }

       private void SetPostDataCellFormats()
        {
            var novus = _novusObject as HeteroAdjGroupsTable;
            string[,] dataCellFormats = (string[,])Array.CreateInstance(typeof(string), PostData.GetLength(0), PostData.GetLength(1));

            //column format   
            for (int i = 0; i < dataCellFormats.GetLength(0); i++)
            {
                for (int j = 0; j < dataCellFormats.GetLength(1); j++)
                {
                    // Rows 0 and 1 of PostData show as whole numbers, and row 2 uses N.
                    if (i == 0 || i == 1) dataCellFormats[i, j] = "N0";
                    else if(i == 2) dataCellFormats[i, j] = "N";
                }
            }
            PostDataCellFormats = dataCellFormats;
        }

    }
}
