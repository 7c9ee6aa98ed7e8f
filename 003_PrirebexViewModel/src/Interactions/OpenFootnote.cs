using Prism.Interactivity.InteractionRequest;
using System.Collections.Generic;

namespace Prirebex.ViewModel.Interactions
{
    /// <summary>
    /// Model for interaction with opening the footnote for an individual exhibit.
    /// </summary>
    public class OpenFootnote : Confirmation
    {
        /// <summary>
        /// Lets a dialog handler mark that it has processed the request.
        /// </summary>
        public bool Handled { get; set; }

        public bool IsGlobal { get; set; }

        public string Footnote { get; set; }

        public IEnumerable<string> References { get; set; }
    }
}
