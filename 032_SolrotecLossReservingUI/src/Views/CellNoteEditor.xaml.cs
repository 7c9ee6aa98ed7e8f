/*
 * Hosts a note editor whose text box moves its caret to the end of the text after its binding
 * updates the source.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for CellNoteEditor.xaml
    /// </summary>
    [Export("CellNoteEditor", typeof(UserControl))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CellNoteEditor
    {
        public CellNoteEditor()
        {
            InitializeComponent();
        }

        private void CellNoteTextBox_OnSourceUpdated(object sender, DataTransferEventArgs e)
        {
            var txt = sender as TextBox;
            if(txt != null)
            {
                // Puts the caret after the last character, so further typing appends to the note.
                txt.CaretIndex = txt.Text.Length;
            }
        }
    }
}
