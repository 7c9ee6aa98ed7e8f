/*
 * Combines several table parts into one grid addressed by global row and column. The constructor
 * flattens nested part collections, binds each part to a grid data source read from the source
 * object, and then places each part by following its RelativeTo chain to work out its offset and
 * grow the overall Height and Width. FindCell turns a global point into an accessor that reads and
 * writes the owning part's data in local coordinates, applying transpose, mask and colour map.
 * Each part's own cell changes are raised again through CellChanged in global coordinates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Solrotec.LossReserving.UI.Common
{
    public class MappedGridDataSource : INotifyCellChanged
    {
        Dictionary<string, TablePartHolder> parts;

        public IEnumerable<TablePart> Parts
        {
            get { return parts.Values.Select(h => h.TablePart); }
        }

        public IEnumerable<TablePartHolder> PartHolders
        {
            get { return parts.Values; }
        }

        public MappedGridDataSource(TablePartCollection map, INotifyPropertyChanged source)
        {
            // Every holder is created and subscribed before any layout, because placing one part
            // needs the others' sizes; ToDictionary throws if two parts share a name.
            parts = map.Children.SelectMany(ExpandGroups).ToDictionary(p => p.Name, p => CreateHolder(p, source));
            // Parts laid out earlier as a reference are skipped here. Root parts never get a
            // reference, so they may be laid out more than once, but each run gives the same
            // offset (0,0) and extent.
            foreach (var h in parts)
                if (h.Value.reference == null)
                    InitializeHolder(h.Value);
        }

        IEnumerable<TablePart> ExpandGroups(object arg)
        {
            // Depth-first flattening: a part yields itself, a collection yields its children's
            // parts, and any other child yields nothing.
            if (arg is TablePart p)
                return new[] { p };
            if (arg is TablePartCollection c)
                return c.Children.SelectMany(ExpandGroups);
            return new TablePart[0];
        }

        private TablePartHolder InitializeHolder(TablePartHolder holder)
        {
            if (holder.reference != null)
                return holder;
            // The flag marks holders still being placed, so a cycle such as A relative to B and B
            // relative to A throws when A is entered a second time.
            if (holder.initializing)
                throw new ArgumentException("Recursive relation");
            holder.initializing = true;
            try
            {
                if (string.IsNullOrEmpty(holder.TablePart.RelativeTo))
                    holder.offset = new CellPoint(0, 0);
                else
                {
                    // The reference is placed first, because this offset depends on its offset and
                    // size; a RelativeTo name missing from the dictionary throws
                    // KeyNotFoundException.
                    var reference = InitializeHolder(parts[holder.TablePart.RelativeTo]);
                    switch (holder.TablePart.RelativePosition)
                    {
                        // Example: a reference at (2,0) with height 3 puts this part at (5,0),
                        // directly below it.
                        case TablePart.Position.Bottom:
                            holder.offset = new CellPoint(reference.offset.Row + reference.Height, reference.offset.Column);
                            break;
                        case TablePart.Position.Right:
                            holder.offset = new CellPoint(reference.offset.Row, reference.offset.Column + reference.Width);
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                    holder.reference = reference;
                }
                // The overall extent only grows: a part at row offset 5 with height 4 makes Height
                // at least 9.
                var bottom = holder.offset.Row + holder.Height;
                var right = holder.offset.Column + holder.Width;
                if (bottom > Height)
                    Height = bottom;
                if (right > Width)
                    Width = right;
            }
            finally
            {
                // Cleared in finally so that a failed layout does not leave the holder marked,
                // which would report a false cycle later.
                holder.initializing = false;
            }
            return holder;
        }

        private TablePartHolder CreateHolder(TablePart part, INotifyPropertyChanged source)
        {
            // Cell parts bind through GetCellView; other parts, or a cell view that returns null,
            // bind to the source property named after the part.
            var cellView = GetCellView(part as TableCell, source) ?? Initialize(source, part.Name);
            part.FormatProvider = source as IFormatStringProvider;
            part.NumberFormatInfoProvider = source as INumberFormatInfoProvider;
            var holder = new TablePartHolder { Data = cellView, TablePart = part };
            SetupMatrix(holder, part as TableMatrix, source);
            // The data source reports local coordinates, which are turned into global ones before
            // being raised again.
            cellView.CellChanged += (s, e) =>
            {
                var p = holder.ToGlobalPoint(e.Row, e.Column);
                OnCellChanged(p.Row, p.Column);
            };
            return holder;
        }

        private void SetupMatrix(TablePartHolder holder, TableMatrix tableMatrix, INotifyPropertyChanged source)
        {
            if (tableMatrix == null)
                return;
            // The colour map and mask are optional and only read for matrix parts; holders without
            // them keep null.
            if (!string.IsNullOrWhiteSpace(tableMatrix.ColorMap))
                holder.ColorMap = Solrotec.LossReserving.UI.Common.GridViewSource.GridViewSource.Get<Color>(source, tableMatrix.ColorMap);
            if (!string.IsNullOrWhiteSpace(tableMatrix.Mask))
                holder.Mask = Solrotec.LossReserving.UI.Common.GridViewSource.GridViewSource.Get<bool>(source, tableMatrix.Mask);
        }

        /// <summary>
        /// Set only while parts are laid out, as the furthest bottom row and right column reached
        /// by any part.
        /// </summary>
        public int Height { get; set; }
        public int Width { get; set; }

        private IGridDataSource GetCellView(TableCell part, INotifyPropertyChanged source)
        {
            if (part == null)
                return null;
            // With no Value, the cell first tries a source property named after the part; if there
            // is none, Value becomes an empty string and the cell binds to its own Value property.
            if (part.Value == null)
                try { return Initialize(source, part.Name); }
                catch (KeyNotFoundException) { part.Value = ""; }
            return Initialize(part, "Value");
        }

        private IGridDataSource Initialize(INotifyPropertyChanged source, string propertyName)
        {
            return Solrotec.LossReserving.UI.Common.GridViewSource.GridViewSource.Get(source, propertyName);
        }

        public ICellAccessor FindCell(int row, int column)
        {
            // Returns the first holder, in dictionary order, whose rectangle contains the point,
            // or null when no part covers it.
            return (from p in parts
                    let local = p.Value.ToLocalPoint(row, column)
                    where local.HasValue
                    select new CellAccessor(p.Value, local.Value)
                   ).FirstOrDefault();
        }

        public class TablePartHolder
        {
            public TablePart TablePart { get; set; }
            public IGridDataSource Data { get; set; }
            public TablePartHolder reference;
            public CellPoint offset;
            public bool initializing;

            /// <summary>
            /// Example: offset (5,2), transposed, global (6,4) gives r=1, c=2, which is returned
            /// swapped as local (2,1).
            /// </summary>
            public CellPoint? ToLocalPoint(int row, int column)
            {
                var r = row - offset.Row;
                if (r < 0 || r >= Height)
                    return null;
                var c = column - offset.Column;
                if (c < 0 || c >= Width)
                    return null;
                return TablePart.Transpose ? new CellPoint(c, r) : new CellPoint(r, c);
            }

            /// <summary>
            /// Under transpose the data's rows become columns, so the displayed width is the data
            /// height.
            /// </summary>
            public int Width
            {
                get { return TablePart.Transpose ? Data.Height : Data.Width; }
            }

            public int Height
            {
                get { return TablePart.Transpose ? Data.Width : Data.Height; }
            }

            public IGridDataSource<Color> ColorMap { get; set; }
            public IGridDataSource<bool> Mask { get; set; }

            /// <summary>
            /// Does the reverse of ToLocalPoint: local (2,1) with offset (5,2) and transpose gives
            /// (5+1, 2+2) = (6,4).
            /// </summary>
            public CellPoint ToGlobalPoint(int row, int column)
            {
                return TablePart.Transpose ? new CellPoint(offset.Row + column, offset.Column + row) : new CellPoint(offset.Row + row, offset.Column + column);
            }
        }

        class CellAccessor : ICellAccessor
        {
            /// <summary>
            /// The accessor copies the holder's data, part, mask and colour map when it is created
            /// and holds the local point.
            /// </summary>
            readonly CellPoint point;
            readonly IGridDataSource data;
            readonly TablePart part;
            readonly IGridDataSource<Color> colorMap;
            readonly IGridDataSource<bool> mask;

            public CellAccessor(TablePartHolder holder, CellPoint point)
            {
                mask = holder.Mask;
                data = holder.Data;
                part = holder.TablePart;
                colorMap = holder.ColorMap;
                this.point = point;
            }

            public bool ReadOnly
            {
                get
                {
                    // Checked in this order: the part flag, then the mask, where cells outside the
                    // mask count as read-only, then the data's own answer.
                    if (part.ReadOnly)
                        return true;
                    if (mask != null)
                        return point.Row >= mask.Height || point.Column >= mask.Width || !mask[point.Row, point.Column];
                    return !data.CanSetValue(point.Row, point.Column);
                }
            }

            public object Value
            {
                get { return data[point.Row, point.Column]; }
                set { data[point.Row, point.Column] = value; }
            }

            public System.Windows.Media.Brush Background
            {
                get
                {
                    // The colour map is only used where it covers the cell, and a transparent
                    // entry falls back to the part's backgrounds.
                    if (colorMap != null && point.Column < colorMap.Width && point.Row < colorMap.Height)
                    {
                        var color = colorMap[point.Row, point.Column];
                        if (color != System.Windows.Media.Colors.Transparent)
                            return BrushCache.Get(color);
                    }
                    // A read-only cell uses ReadOnlyBackground when one is set, and otherwise the
                    // normal Background.
                    return (ReadOnly ? part.ReadOnlyBackground : null) ?? part.Background;
                }
            }

            public VerticalAlignment VerticalAlignment
            {
                get { return part.VerticalAlignment; }
            }

            public TypeCode ValueType
            {
                get { return data.GetValueType(point.Row, point.Column); }
            }

            public System.Windows.Data.IValueConverter Converter
            {
                get { return part.Converter; }
            }

            public bool HasValue
            {
                get
                {
                    return data.HasValue(point.Row, point.Column);
                }
            }

            public bool IsExcluded
            {
                get
                {
                    return data.IsExcluded(point.Row, point.Column);
                }
            }

            public TextAlignment TextAlignment
            {
                get { return part.TextAlignment; }
            }


            public IList<TextDecoration> TextDecoration
            {
                get
                {
                    // A format provider, when present, takes precedence over the part's fixed
                    // decoration and is passed the column before the row.
                    if (part.FormatProvider != null)
                        return part.FormatProvider.GetTextDecoration(point.Column, point.Row);
                    return part.TextDecoration;
                }
            }

            public void Clear()
            {
                data.Clear(point.Row, point.Column);
            }

            public TablePartType PartType
            {
                // A missing part is treated as plain data.
                get { return part == null ? TablePartType.Data : part.PartType; }
            }

            public string FormatValue(double value)
            {
                return part.FormatValue(point.Row, point.Column, value);
            }
        }

        /// <summary>
        /// Arguments are already global coordinates, converted by the handler that CreateHolder
        /// attaches.
        /// </summary>
        protected void OnCellChanged(int row, int column)
        {
            if (CellChanged != null)
                CellChanged(this, new CellChangedEventArgs(row, column));
        }

        public event EventHandler<CellChangedEventArgs> CellChanged;


        public void Unload()
        {
        }
    }
}
