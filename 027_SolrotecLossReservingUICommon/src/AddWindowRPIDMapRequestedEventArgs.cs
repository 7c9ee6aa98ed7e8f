using System;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// The event preceeding the creation of a screen and
    /// signaling that the sending of the mapping Window->RPID should occur.
    /// </summary>
    public class AddWindowRPIDMapRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the window, the token and the segment name needed to map the window to its RPID
        /// before the screen is created.
        /// </summary>
        public AddWindowRPIDMapRequestedEventArgs(System.Windows.Window window, Token token, string segmentName)
        {
            Window = window;
            Token = token;
            SegmentName = segmentName;
        }

        public System.Windows.Window Window { get; private set; }
        public Token Token { get; private set; }
        public string SegmentName { get; private set; }
    }
}
