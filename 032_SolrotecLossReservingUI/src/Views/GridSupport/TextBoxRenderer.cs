/*
 * Draws and edits grid cells as plain text through a popup text box. When a cell has no live
 * editor, OnRender paints its text straight into the cell rectangle. Entering edit mode fills the
 * popup's text box from the style, shows it, and makes closing the popup end the edit;
 * OnEditingComplete undoes that hook and repaints the cell. While editing, each text change is
 * pushed into the control text and rolled back if rejected, and the key and text-input overrides
 * decide which keys stay in the text box and which move the current cell. An optional CellManager
 * supplies the editing text, the read-only state, the next cell for Tab and Enter, and the host
 * window whose moves the open popup follows.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Solrotec.LossReserving.UI.Controls.Grid;
using Syncfusion.Windows.Controls.Cells;
using Syncfusion.Windows.Controls.Grid;

namespace Solrotec.LossReserving.UI.Views.GridSupport
{
    /// <summary>
    /// Edits happen in a PopupTextBox whose text, background and read-only state UpdateTextBoxText
    /// reloads each time edit mode is entered.
    /// </summary>
    class TextBoxRenderer : GridVirtualizingCellRenderer<PopupTextBox>
    {
        /// <summary>
        /// The popup whose Closed event was hooked on entering edit mode. It is kept so
        /// OnEditingComplete unhooks that same instance. It is null outside an edit, which makes
        /// the LocationChanged handler do nothing.
        /// </summary>
        private PopupTextBox currentPopup;

        public TextBoxRenderer()
        {
            this.SupportsRenderOptimization = true;
            this.AllowRecycle = true;
            this.IsControlTextShown = true;
            this.IsEditable = true;
        }

        /// <summary>
        /// Optional. When it is null the renderer falls back: the raw CellValue is edited, the text
        /// box is never read-only, Tab is left to the grid, Enter follows the grid's
        /// EnterKeyBehaviour, and no host window is watched for moves.
        /// </summary>
        public ISmartCellManager CellManager { get; set; }

        #region Rendering

        protected override void OnRender(DrawingContext dc, RenderCellArgs rca, GridRenderStyleInfo style)
        {
            // A cell that already shows live UI elements draws itself, so only cells without them
            // are painted here.
            if (rca.CellUIElements != null)
                return;

            //rect to draw text into
            Thickness marginInfo = style.TextMargins.ToThickness();

            // The text margins make room for an image when the style has one, and otherwise for
            // error info, so the text overlaps neither.
            if (style.HasImageIndex)
                marginInfo = style.AdjustImageWidthAndHeightToMargin(marginInfo, rca.CellRect.Size);
            else
                marginInfo = style.ErrorInfo.AdjustErrorInfoMargin(marginInfo, rca.CellRect.Size);

            Rect rectToDraw = rca.SubtractBorderMargins(rca.CellRect, marginInfo);
            // A cell too small for its borders and margins leaves an empty rectangle, and nothing
            // is drawn.
            if (rectToDraw.IsEmpty)
                return;

            string ctrlText = GetControlText(style);

            GridTextBoxPaint.DrawText(dc, rectToDraw, ctrlText, style);
        }

        #endregion

        #region Editing

        protected override void OnEnteredEditMode()
        {
            // The text is loaded before the popup is shown, so it opens with the current value.
            // Hooking Closed afterwards makes any closing of the popup end the edit.
            if (CurrentCellUIElement != null)
            {
                UpdateTextBoxText();

                CurrentCellUIElement.ShowTextBox();

                currentPopup = CurrentCellUIElement;
                currentPopup.Closed += CurrentCellUIElement_Closed;
            }
        }

        private void CurrentCellUIElement_Closed(object sender, EventArgs e)
        {
            // Closing the popup commits through the current cell's normal end-edit path.
            CurrentCell.EndEdit();
        }

        protected override void OnEditingComplete()
        {
            if (currentPopup != null)
            {
                // Unhooked first, so a Closed event raised from here on no longer calls EndEdit
                // while completion is already running.
                currentPopup.Closed -= CurrentCellUIElement_Closed;
                currentPopup.PrepareToStop();
            }
            currentPopup = null;

            // Repaints the cell so OnRender draws the committed text in place of the editor.
            GridControl.InvalidateCell(CellRowColumnIndex);
        }

        private void UpdateTextBoxText()
        {
            if (CurrentCellUIElement != null)
            {
                GridRenderStyleInfo style = this.CurrentStyle;
                // Without a manager the raw CellValue is used; a null CellValue gives empty text.
                string txt = CellManager != null ? CellManager.GetValueForEditing(style) : Convert.ToString(style.CellValue);
                CurrentCellUIElement.TextBox.Text = txt;
                CurrentCellUIElement.TextBox.Background = style.Background;
                // The text box is read-only only when a manager says so; without one it is always
                // editable.
                CurrentCellUIElement.TextBox.IsReadOnly = CellManager != null && CellManager.GetActualReadonly(style);
                // The caret goes after the last character, e.g. index 4 for "1234", so typing
                // appends.
                CurrentCellUIElement.TextBox.CaretIndex = txt.Length;
                //BUG: we need to trigger the validation here so that if the ControlText remains unchanged,
                //the current value of cell is marked as invalid if it is invalid.
                this.ControlText = txt;
            }
            else
                GridControl.InvalidateCell(CellRowColumnIndex);
        }

        protected override string GetControlTextFromEditorCore(PopupTextBox popup)
        {
            // The control text of the editor is the inner text box's text.
            return popup.TextBox.Text;
        }

        #endregion

        #region Binding

        protected override void OnWireUIElement(PopupTextBox uiElement)
        {
            base.OnWireUIElement(uiElement);
            // Hooked on the PopupTextBox here, and OnUnwireUIElement unhooks from the same
            // PopupTextBox.
            uiElement.TextChanged += TextBox_TextChanged;

            // Wiring and unwiring must stay paired: each wired element adds one LocationChanged
            // handler to the host window, and OnUnwireUIElement removes one.
            if (CellManager != null)
            {
                var w = CellManager.GetHostWindow();
				if (w != null)
					w.LocationChanged += TextBoxRenderer_LocationChanged;
			}
        }

        protected override void OnUnwireUIElement(PopupTextBox uiElement)
        {
            base.OnUnwireUIElement(uiElement);
            uiElement.TextChanged -= TextBox_TextChanged;
            //Since we dont dispose this object, this is required to release the dependent object
            if (CellManager != null)
            {
                var w = CellManager.GetHostWindow();
				if (w != null)
					w.LocationChanged -= TextBoxRenderer_LocationChanged;
			}
        }

        void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            PopupTextBox uiElement = (PopupTextBox)sender;
            TextBox textBox = uiElement.TextBox;
            // Text.Equals(CellValue) compares a string with the stored object, so a non-string
            // value such as a number never counts as equal. Unchanged text is ignored only while
            // the cell is not already modified.
            if (!textBox.Text.Equals(CurrentStyle.CellValue) || IsModified)
            {
                // Only typing in the current cell's own editor, outside layout and outside
                // EndEdit, is pushed. When SetControlText returns false the text is rejected and
                // the box is restored.
                if (!IsInArrange && IsCurrentCell(uiElement) && !CurrentCell.IsInEndEdit && !SetControlText(textBox.Text))
                {
                    RollbackTextChange(textBox);
                }
            }
        }

        void TextBoxRenderer_LocationChanged(object sender, EventArgs e)
        {
            if (currentPopup != null)
            {
                var p = currentPopup.Popup;
                if (p != null)
                {
                    // WPF does not move an open popup along with its window. Setting the offset to
                    // a different value and back makes the popup be placed again at the same
                    // offset; assigning the unchanged value alone would raise no change.
                    var db = p.HorizontalOffset;
                    p.HorizontalOffset = db + 1;
                    p.HorizontalOffset = db;
                }
            }
        }


        #endregion

        #region KeyboardNavigation

        /// <summary>
        /// Returning true lets the grid act on the key, usually by moving the current cell.
        /// Returning false leaves the key to the text box. e.Handled is set where the renderer has
        /// already done the work itself.
        /// </summary>
        protected override bool ShouldGridTryToHandlePreviewKeyDown(KeyEventArgs e)
        {
            //For handling keyboard shortcut issue in editor
            //Ctrl + Shortcut key alwasy undo/redo the edit value changes even though the cell is in edit mode
            //suppose if edit cell and made delete changes, and if Ctrl + Z is pressed it undo the delete instead of deleting the edit value delete.
            if ((e.Key == Key.Delete || e.Key == Key.Back) && (!CurrentCell.IsEditing)) return false;

            bool ctrl = (e.KeyboardDevice.Modifiers & ModifierKeys.Control) != 0;
            bool shift = (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) != 0;
            // Outside edit mode every Ctrl shortcut goes to the grid.
            if (ctrl && !CurrentCell.IsEditing) return true;

            TextBox textBox = null;
            if (CurrentCellUIElement != null && CurrentCellUIElement.TextBox != null)
                textBox = CurrentCellUIElement.TextBox;

            switch (e.Key)
            {
                // With a manager, Tab moves to the cell the manager chooses and the key is
                // consumed. Without one, the grid's own Tab handling runs.
                case Key.Tab:
                    if (CellManager != null)
                    {
                        SmartCellMove(e.Key);
                        e.Handled = true;
                        return false;
                    }
                    return true;
                // While editing, Shift+Left extends the selection in the box, and Ctrl+Left at the
                // start is swallowed. Plain Left at index 0 with nothing selected leaves the cell.
                // With the whole text selected, Left collapses the caret to the start. Any other
                // Left moves the caret.
                case Key.Left:
                    if (CurrentCell.IsEditing)
                    {
                        if (shift) return false;

                        if (ctrl && (textBox != null && textBox.CaretIndex <= 0))
                        {
                            e.Handled = true;
                            return false;
                        }
                        if (textBox != null)
                        {
                            if (textBox.CaretIndex == 0 && textBox.SelectionLength == 0)
                            {
                                e.Handled = true;
                                return true;
                            }

                            if (textBox.SelectionLength == textBox.Text.Length)
                            {
                                textBox.CaretIndex = 0;
                                e.Handled = true;
                                return false;
                            }

                            return false;
                        }
                    }
                    return true;
                // Right mirrors Left, but the cell is left only when the caret is already at the
                // end, e.g. index 4 in "1234". For empty text the caret is both 0 and at the end;
                // the index-0 check runs first, so Right stays in the box.
                case Key.Right:
                    if (CurrentCell.IsEditing)
                    {
                        if(shift) return false;
                        
                        if (ctrl && (textBox != null && textBox.CaretIndex >= textBox.Text.Length))
                        {
                            e.Handled = true;
                            return false;
                        }


                        if (textBox != null)
                        {
                            if (textBox.CaretIndex == 0 && textBox.SelectionLength == 0)
                            {
                                return false;
                            }

                            if (textBox.SelectionLength == textBox.Text.Length)
                            {
                                textBox.CaretIndex = textBox.Text.Length;
                                e.Handled = true;
                                return false;
                            }

                            if (textBox.CaretIndex == textBox.Text.Length)
                                return true;

                            return false;
                        }
                    }
                    return true;
                case Key.End:
                case Key.Home:
                    // Home and End move the caret while editing and move the cell otherwise.
                    if (CurrentCell.IsEditing)
                    {
                        return false;
                    }
                    return true;
                // Wrapped text keeps Up and Down for moving between its lines. Ctrl+Down puts the
                // caret at the end, and Shift+Down selects from the caret onward.
                case Key.Down:
                    if (CurrentCell.IsEditing && CurrentCellUIElement != null)
                    {
                        if (textBox.TextWrapping == TextWrapping.Wrap) return false;
                        else if (ctrl)
                        {
                            textBox.CaretIndex = textBox.Text.Length;
                            e.Handled = true;
                            return false;
                        }
                        if (shift)
                        {
                            textBox.Select(textBox.CaretIndex, textBox.Text.Length);
                            e.Handled = true;
                            return false;
                        }
                    }
                    return true;
                // Ctrl+Up and Shift+Up are consumed and leave the text box unchanged.
                case Key.Up:
                    if (CurrentCell.IsEditing && CurrentCellUIElement != null)
                    {
                        if (textBox.TextWrapping == TextWrapping.Wrap) return false;
                        else if (ctrl)
                        {
                            e.Handled = true;
                            return false;
                        }

                        if (shift)
                        {
                            e.Handled = true;
                            return false;
                        }
                    }
                    return true;
                case Key.ImeProcessed:
                    // An IME composition starts editing first, so the composed text lands in the
                    // editor.
                    if (!CurrentCell.IsEditing)
                        CurrentCell.BeginEdit();
                    return true;
                case Key.Back:
                case Key.Delete:
                    // Reached only while editing: the Delete/Back check at the top passes these on
                    // outside edit mode, where the grid behaviour's KeyDown clears the selection.
                    CurrentCell.BeginEdit(true);
                    return false;
                case Key.Return:
                    // Enter inserts a line break when the style accepts returns or when Shift is
                    // held, turning on the box's AcceptsReturn if needed. Otherwise it moves the
                    // current cell.
                    if (CurrentStyle.AcceptsReturn || shift)
                    {
                        if (this.CurrentCellUIElement != null)
                        {
                            if (!textBox.AcceptsReturn)
                                textBox.AcceptsReturn = true;
                        }
                        //Allow entering characters in TextBox if AcceptsReturn is enabled.
                        return false;
                    }
                    else
                    {
                        // Only a GridControl has the Model options read here; other grid types
                        // always move right.
                        if (GridControl is Syncfusion.Windows.Controls.Grid.GridControl)
                        {
                            if (CellManager != null)
                            {
                                SmartCellMove(e.Key);
                            }
                            else
                            {
                                if (this.GridControl.Model.Options.EnterKeyBehaviour == EnterKeyBehaviour.SameColumnNextRow)
                                    CurrentCell.MoveDown();
                                else
                                    CurrentCell.MoveRight();
                            }
                        }
                        else
                        {
                            CurrentCell.MoveRight();
                        }

                        return true;
                    }
                case Key.F2:
                    if (textBox != null)
                    {
                        // F2 with the whole text selected collapses the selection to a caret at
                        // the end.
                        if (CurrentCell.IsEditing && textBox.SelectionLength == textBox.Text.Length)
                        {
                            textBox.CaretIndex = textBox.Text.Length;
                            e.Handled = true;
                            return false;
                        }
                    }
                    break;

            }
            return base.ShouldGridTryToHandlePreviewKeyDown(e);
        }

        /// <summary>
        /// The move starts from the current cell, and the manager changes the index through ref.
        /// When the manager returns false, the cell first moves to (1, 1), and the final MoveTo
        /// still runs with the index as the manager left it.
        /// </summary>
        private void SmartCellMove(Key key)
        {
            var currentCell = CurrentCell;
            var nextCell = new RowColumnIndex(currentCell.RowIndex, currentCell.ColumnIndex);
            if (!CellManager.GetNextAppropriateCellIndex(key, ref nextCell))
            {
                CurrentCell.MoveTo(1, 1);
            }
            CurrentCell.MoveTo(nextCell.RowIndex, nextCell.ColumnIndex);
        }


        #endregion

        #region Text Input

        protected override void OnGridPreviewTextInput(TextCompositionEventArgs e)
        {
            // A cell already in edit mode receives typed text in its text box directly.
            if (CurrentCell.IsEditing)
                return;

            CurrentCell.ScrollInView();
            // The first typed character starts the edit.
            CurrentCell.BeginEdit(true);

            if (CurrentCellUIElement != null)
            {
                TextBox textBox = CurrentCellUIElement.TextBox;
                if (textBox != null)
                {
                    var re = new Regex("[\b]"); //removes anything that looks like a backspace character  
                    var s = re.Replace(e.Text, "");
                    // Casing is applied by hand because CharacterCasing only affects typed input,
                    // not text assigned through Text.
                    switch (textBox.CharacterCasing)
                    {
                        case CharacterCasing.Lower:
                            s = s.ToLower();
                            break;
                        case CharacterCasing.Upper:
                            s = s.ToUpper();
                            break;
                    }
                    // A lone carriage return is appended to the cell's text. Any other input
                    // replaces the text, so typing "7" over "1234" leaves "7".
                    if (s == "\r")
                        textBox.Text += s;
                    else
                        textBox.Text = s;

                    textBox.CaretIndex = textBox.Text.Length;
                }
                // Marked handled so the grid does not also process the character.
                e.Handled = true;
            }
        }

        #endregion
    }
}
