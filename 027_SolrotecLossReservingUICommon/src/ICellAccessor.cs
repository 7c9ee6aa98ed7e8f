using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Provides a common interface to grid cell values, allowing reading or writing of
    /// an arbitrary grid.
    /// </summary>
    public interface ICellAccessor
    {
        /// <summary>
        /// Consumers should check ReadOnly before assigning Value.
        /// </summary>
        bool ReadOnly { get; }
        TablePartType PartType { get; }
        /// <summary>
        /// Setting Value writes through to the underlying grid; Clear empties the cell rather than
        /// writing a default.
        /// </summary>
        object Value { set; get; }

        /// <summary>
        /// Cell background.
        /// </summary>
        Brush Background { get; }

        /// <summary>
        /// Value vertical alignment to use. Some cell types do not need alignment change,
        /// but supporting it in the interface is still beneficial.
        /// </summary>
        VerticalAlignment VerticalAlignment { get; }

        /// <summary>
        /// Value type, as defined by <see cref="TypeCode"/> to use for this cell. Always
        /// take the value type from the cell, as particular grids or table accessors
        /// might treat the value type differently.
        /// </summary>
        TypeCode ValueType { get; }

        /// <summary>
        /// Cell value converter.
        /// </summary>
        IValueConverter Converter { get; }
        /// <summary>
        /// Distinguishes an empty cell from one holding zero, which Value alone cannot.
        /// </summary>
        bool HasValue { get; }
        /// <summary>
        /// Excluded cells still hold a value but are left out of calculations.
        /// </summary>
        bool IsExcluded { get; }
        TextAlignment TextAlignment { get; }
        /// <summary>
        /// A list, so a cell may combine several decorations.
        /// </summary>
        IList<TextDecoration> TextDecoration { get; }

        /// <summary>
        /// Empties the cell.
        /// </summary>
        void Clear();

        /// <summary>
        /// Formats the cell for display.
        /// </summary>
        /// <param name="value">Unconverted backup value.</param>
        /// <returns>Value to display.</returns>
        string FormatValue(double value);
    }
}
