/*
 * Yes/No dialog view model that asks whether to save library changes, with an optional comment.
 * The prompt text depends on two flags set by the caller: missing edit rights are checked first,
 * then a lock, and otherwise the dialog offers to save as a new version.
 */
using System;
using System.ComponentModel;
using Solrotec.LossReserving.UI.Infrastructure;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    class TableLibraryUpdateConfirmation : DialogViewModel, INotifyPropertyChanged
    {
        private string _comment;

        public string OkButtonContent
        {
            get { return "Yes"; }
        }

        public string CancelButtonContent
        {
            get { return "No"; }
        }

        public string Prompt
        {
            get
            {
                // Checked before the lock, so a user who is both unauthorized and facing a locked
                // library sees the authorization message.
                if (!CanEdit)
                    return "You are not authorized to make changes to the UDO library." + Environment.NewLine +
                           "Do you want to proceed and save your project?";
                if (TableLibraryIsLocked)
                    return "You cannot change the UDO library because it is locked." + Environment.NewLine +
                           "Do you want to proceed and save your project?";

                return "New updates to the UDO Library have been detected." + Environment.NewLine +
                       "Do you want to save as new version?";
            }
        }

        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value); }
        }
        public bool CanEdit { get; set; }
        public bool TableLibraryIsLocked { get; set; }

        public bool CannotUpdateUdoLibrary
        {
            // True exactly when Prompt shows one of the two "proceed and save your project"
            // messages.
            get { return (CanEdit == false) || TableLibraryIsLocked; }
        }
    }
}
