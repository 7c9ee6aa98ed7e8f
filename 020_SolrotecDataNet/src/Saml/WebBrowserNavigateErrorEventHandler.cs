namespace Solrotec.Data.Net.Saml
{
    /// <summary>
    /// A delegate, for WebBrowser navigate error event.
    /// </summary>
    /// <param name="sender">The object that sent the event</param>
    /// <param name="e">A WebBrowserNavigateErrorEventArgs</param>
    public delegate void WebBrowserNavigateErrorEventHandler(object sender, Microsoft.IdentityModel.Clients.ActiveDirectory.Internal.WebBrowserNavigateErrorEventArgs e);
}
