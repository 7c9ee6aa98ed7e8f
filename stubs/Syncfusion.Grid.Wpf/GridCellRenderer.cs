// Stand-in for Syncfusion's cell models and renderers (GridCellModelBase, GridCellModel<T>,
// IGridCellRenderer, GridVirtualizingCellRenderer<T>, RenderCellArgs, GridTextBoxPaint;
// Syncfusion.Grid.Wpf, not served). A cell model makes the renderer of its cell type and
// measures a cell's text; a renderer holds the current cell's edited value and, while editing,
// an editor element of its type (which the stand-in does not place on screen).
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Syncfusion.Windows.Controls.Cells;

namespace Syncfusion.Windows.Controls.Grid
{
    public interface IGridCellRenderer
    {
        object ControlValue { get; set; }
    }

    public abstract class GridCellModelBase
    {
        private IGridCellRenderer _renderer;

        /// <summary>The model the cell model is registered with.</summary>
        public GridModel Model { get; internal set; }

        /// <summary>The renderer of this cell type, made on first use.</summary>
        public IGridCellRenderer Renderer
        {
            get { return _renderer ?? (_renderer = CreateRenderer()); }
        }

        public abstract IGridCellRenderer CreateRenderer();

        /// <summary>The size the cell's text needs with its font and margins.</summary>
        public virtual Size CalculatePreferredCellSize(int rowIndex, int columnIndex, GridStyleInfo style, GridQueryBounds queryBounds)
        {
            var text = GridTextBoxPaint.CreateFormattedText(style.Text, style);
            var margins = style.TextMargins;
            return new Size(text.WidthIncludingTrailingWhitespace + margins.Left + margins.Right + 4,
                text.Height + margins.Top + margins.Bottom + 4);
        }
    }

    public class GridCellModel<TRenderer> : GridCellModelBase where TRenderer : GridCellRendererBase, new()
    {
        public override IGridCellRenderer CreateRenderer()
        {
            return new TRenderer();
        }
    }

    /// <summary>What a renderer draws a cell into.</summary>
    public class RenderCellArgs
    {
        public RenderCellArgs(Rect cellRect, RowColumnIndex cell)
        {
            CellRect = cellRect;
            CellRowColumnIndex = cell;
        }

        public Rect CellRect { get; private set; }

        public RowColumnIndex CellRowColumnIndex { get; private set; }

        /// <summary>The live elements showing the cell, if any.</summary>
        public UIElementCollection CellUIElements { get; set; }

        /// <summary>The rectangle less the margins; empty when nothing is left.</summary>
        public Rect SubtractBorderMargins(Rect rect, Thickness margins)
        {
            double width = rect.Width - margins.Left - margins.Right;
            double height = rect.Height - margins.Top - margins.Bottom;
            if (width <= 0 || height <= 0)
                return Rect.Empty;
            return new Rect(rect.X + margins.Left, rect.Y + margins.Top, width, height);
        }
    }

    public static class GridTextBoxPaint
    {
        public static FormattedText CreateFormattedText(string text, GridStyleInfo style)
        {
            var font = style.Font;
            var typeface = new Typeface(font.FontFamily ?? new FontFamily("Segoe UI"), font.FontStyle, font.FontWeight, FontStretches.Normal);
            var formatted = new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                typeface, font.FontSize, style.Foreground ?? Brushes.Black);
            if (font.TextDecorations != null)
                formatted.SetTextDecorations(font.TextDecorations);
            return formatted;
        }

        /// <summary>Draws the text in the rectangle, aligned as the style says.</summary>
        public static void DrawText(DrawingContext dc, Rect rect, string text, GridStyleInfo style)
        {
            var formatted = CreateFormattedText(text, style);
            formatted.MaxTextWidth = rect.Width;
            formatted.MaxTextHeight = rect.Height;
            formatted.Trimming = style.TextTrimming;
            switch (style.HorizontalAlignment)
            {
                case HorizontalAlignment.Right:
                    formatted.TextAlignment = TextAlignment.Right;
                    break;
                case HorizontalAlignment.Center:
                    formatted.TextAlignment = TextAlignment.Center;
                    break;
            }
            dc.DrawText(formatted, rect.TopLeft);
        }
    }

    /// <summary>
    /// The renderer of a cell type. For the current cell it holds the value being edited
    /// (ControlValue, ControlText); setting it marks the cell modified and raises
    /// CurrentCellChanged.
    /// </summary>
    public class GridCellRendererBase : IGridCellRenderer
    {
        private object _controlValue;

        public GridCellRendererBase()
        {
            IsEditable = true;
        }

        public GridControlBase GridControl { get; private set; }

        public GridCurrentCell CurrentCell { get; private set; }

        public GridRenderStyleInfo CurrentStyle { get; private set; }

        public RowColumnIndex CellRowColumnIndex { get; private set; }

        public bool IsEditable { get; set; }

        public bool IsModified { get; set; }

        public bool SupportsRenderOptimization { get; set; }

        public bool AllowRecycle { get; set; }

        public bool IsControlTextShown { get; set; }

        /// <summary>Whether the grid is laying out its cells (never in the stand-in).</summary>
        public bool IsInArrange { get; protected set; }

        public object ControlValue
        {
            get { return _controlValue; }
            set
            {
                if (Equals(_controlValue, value))
                    return;
                _controlValue = value;
                IsModified = true;
                if (CurrentCell != null)
                    CurrentCell.RaiseChanged();
            }
        }

        public string ControlText
        {
            get { return Convert.ToString(ControlValue, CultureInfo.CurrentCulture) ?? string.Empty; }
            set { ControlValue = value; }
        }

        /// <summary>Takes an edited text as the cell's value; false rejects it.</summary>
        public virtual bool SetControlText(string text)
        {
            if (CurrentStyle != null && CurrentStyle.ReadOnly)
                return false;
            ControlText = text;
            return true;
        }

        protected virtual string GetControlText(GridStyleInfo style)
        {
            return style.Text;
        }

        internal void Activate(GridControlBase grid, GridCurrentCell cell, GridStyleInfo style)
        {
            GridControl = grid;
            CurrentCell = cell;
            CellRowColumnIndex = cell.CellRowColumnIndex;
            CurrentStyle = new GridRenderStyleInfo(style);
            _controlValue = style.CellValue;
            IsModified = false;
        }

        internal void Deactivate()
        {
            CurrentCell = null;
            CurrentStyle = null;
            _controlValue = null;
            IsModified = false;
        }

        internal virtual void BeginEdit()
        {
            OnEnteredEditMode();
        }

        internal virtual void EndEdit()
        {
            OnEditingComplete();
        }

        internal virtual void CancelEdit()
        {
            _controlValue = CurrentStyle != null ? CurrentStyle.CellValue : null;
            IsModified = false;
            OnEditingComplete();
        }

        protected virtual void OnEnteredEditMode()
        {
        }

        protected virtual void OnEditingComplete()
        {
        }

        internal void GridPreviewTextInput(TextCompositionEventArgs e)
        {
            OnGridPreviewTextInput(e);
        }

        /// <summary>Text typed while the cell is current; starts an edit with it.</summary>
        protected virtual void OnGridPreviewTextInput(TextCompositionEventArgs e)
        {
            if (CurrentCell == null || CurrentCell.IsEditing || string.IsNullOrEmpty(e.Text) || char.IsControl(e.Text[0]))
                return;
            if (CurrentCell.BeginEdit(true))
            {
                SetControlText(e.Text);
                e.Handled = true;
            }
        }

        internal bool ShouldGridHandleKey(KeyEventArgs e)
        {
            return ShouldGridTryToHandlePreviewKeyDown(e);
        }

        /// <summary>True lets the grid act on the key; false leaves it to the editor.</summary>
        protected virtual bool ShouldGridTryToHandlePreviewKeyDown(KeyEventArgs e)
        {
            return true;
        }

        public void Render(DrawingContext dc, RenderCellArgs rca, GridRenderStyleInfo style)
        {
            OnRender(dc, rca, style);
        }

        protected virtual void OnRender(DrawingContext dc, RenderCellArgs rca, GridRenderStyleInfo style)
        {
            var rect = rca.SubtractBorderMargins(rca.CellRect, style.TextMargins.ToThickness());
            if (!rect.IsEmpty)
                GridTextBoxPaint.DrawText(dc, rect, GetControlText(style), style);
        }
    }

    /// <summary>A renderer whose editor is an element of type T, made when editing starts and
    /// dropped when it ends.</summary>
    public class GridVirtualizingCellRenderer<T> : GridCellRendererBase where T : FrameworkElement, new()
    {
        public T CurrentCellUIElement { get; private set; }

        internal override void BeginEdit()
        {
            CurrentCellUIElement = new T();
            OnWireUIElement(CurrentCellUIElement);
            base.BeginEdit();
        }

        internal override void EndEdit()
        {
            var element = CurrentCellUIElement;
            if (element != null)
            {
                var text = GetControlTextFromEditorCore(element);
                if (text != null && text != ControlText)
                    SetControlText(text);
            }
            base.EndEdit();
            Unwire(element);
        }

        internal override void CancelEdit()
        {
            var element = CurrentCellUIElement;
            base.CancelEdit();
            Unwire(element);
        }

        private void Unwire(T element)
        {
            if (element == null)
                return;
            OnUnwireUIElement(element);
            CurrentCellUIElement = null;
        }

        protected virtual void OnWireUIElement(T uiElement)
        {
        }

        protected virtual void OnUnwireUIElement(T uiElement)
        {
        }

        /// <summary>The text in the editor; null when the editor holds no text.</summary>
        protected virtual string GetControlTextFromEditorCore(T uiElement)
        {
            return null;
        }

        protected bool IsCurrentCell(T uiElement)
        {
            return uiElement != null && ReferenceEquals(uiElement, CurrentCellUIElement);
        }

        /// <summary>Puts the editor's text back to the cell's value after a rejected change.</summary>
        protected void RollbackTextChange(TextBox textBox)
        {
            textBox.Text = ControlText;
            textBox.CaretIndex = textBox.Text.Length;
        }
    }
}
