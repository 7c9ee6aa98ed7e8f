/*
 * Declares the cell-handling contract used with Syncfusion grid styles: moving a cell index on a
 * key press, getting and setting a cell's value and read-only state, producing its editing text,
 * and finding the host window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Syncfusion.Windows.Controls.Cells;
using Syncfusion.Windows.Controls.Grid;

namespace Solrotec.LossReserving.UI.Views.GridSupport
{
    internal interface ISmartCellManager
    {
        /// <summary>
        /// The index is passed by ref, so an implementation can move it in place as well as return
        /// a bool.
        /// </summary>
        bool GetNextAppropriateCellIndex(Key key, ref RowColumnIndex index);
        void SetActualValue(GridStyleInfo style, object value);
        Object GetActualValue(GridStyleInfo style);
        void SetActualReadonly(GridStyleInfo style, bool readOnly);
        bool GetActualReadonly(GridStyleInfo style);
        string GetValueForEditing(GridStyleInfo style);
        Window GetHostWindow();
    }
}
