using System;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// Settings for a file open or save dialog. DefaultExtension is applied only when AddExtension
    /// is true.
    /// </summary>
    public class PickFileOptions
    {
        /// <summary>
        /// Determines whether this is used to save a file or open a file
        /// </summary>
        public Boolean IsSaving { get; set; }

        /// <summary>
        /// Filter that determines what files to be viewed in the dialog. 
        /// </summary>
        public String Filter { get; set; }

        /// <summary>
        /// Path to the folder the dialog starts in
        /// </summary>
        public String StartingFolder { get; set; }

        /// <summary>
        /// Determines whether an extension will be added
        /// </summary>
        public Boolean AddExtension { get; set; }

        /// <summary>
        /// If "AddExtension" is true, this determines which extension is added
        /// </summary>
        public String DefaultExtension { get; set; }
    }
}
