using System;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels
{
    /// <summary>
    /// Provides an item unto itself.
    /// </summary>
    public class InterimProject : BindableBase, IInterimProject
    {
        private bool _isSelected;
        private string _workspaceName;
        private string _projectGuid;
        private string _projectName;
        private string _fileName;
        private int? _projectId;
        private int _workspaceId;
        /// <summary>
        /// The status reads "Checking..." until UpdateStatus is called.
        /// </summary>
        private string _checkoutStatus = "Checking...";

        /// <summary>
        /// Determines if this instance has been selected.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// Provides a reference to the descriptor.
        /// </summary>
        public InterimProjectFileDescriptor Descriptor { get; set; }

        /// <summary>
        /// Provides the name of the workspace this project belongs to. If this is not relevant, this can be null.
        /// </summary>
        public string WorkspaceName
        {
            get => _workspaceName;
            set => SetProperty(ref _workspaceName, value);
        }

        /// <summary>
        /// Provides the projects valuation date.
        /// </summary>
        public DateTime ValuationDate => Descriptor.ValuationDate;

        /// <summary>
        /// Provides the data structure of the project.
        /// </summary>
        public string DataStructure => Descriptor.DataStructure;

        /// <summary>
        /// Provides the timestamp of the project file.
        /// </summary>
        public DateTime LocalTimestamp => Descriptor.LocalTimestamp;

        /// <summary>
        /// Provides the exposure type of the project.
        /// </summary>
        public string ExposureType => Descriptor.ExposureType;

        public int WorkspaceId
        {
            get => _workspaceId;
            set => SetProperty(ref _workspaceId, value);
        }

        public string ProjectGuid
        {
            get => _projectGuid;
            set => SetProperty(ref _projectGuid, value);
        }

        public int? ProjectId
        {
            get => _projectId;
            set => SetProperty(ref _projectId, value);
        }

        public string ProjectName
        {
            get => _projectName;
            set => SetProperty(ref _projectName, value);
        }

        public string FileName
        {
            get => _fileName;
            set => SetProperty(ref _fileName, value);
        }

        public string CheckoutStatus
        {
            get => _checkoutStatus;
            set => SetProperty(ref _checkoutStatus, value);
        }

        public void UpdateStatus(string status)
        {
            // Only "Owned" marks the descriptor as checked out.
            if (status == "Owned")
            {
                CheckoutStatus = "Checked out";
                Descriptor.CheckedOut = true;
                return;
            }
            // "NotSupported" and "Failed" change only the text and leave Descriptor.CheckedOut
            // untouched.
            if (status == "NotSupported")
            {
                CheckoutStatus = "Not supported by the server";
                return;
            }
            if (status == "Failed")
            {
                CheckoutStatus = "Cannot check status";
                return;
            }
            // Any other status, including null, is treated as no longer checked out.
            CheckoutStatus = "No longer checked out by you";
            Descriptor.CheckedOut = false;
        }
    }
}
