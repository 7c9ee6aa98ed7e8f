namespace Belnevan.Client.MIL.ServiceExecutionLayer.Properties
{
    /// <summary>
    /// The resources of the server login dialog. The seal picture it shows is not in the repository,
    /// so the dialog gets a blank picture of the seal's size.
    /// </summary>
    internal static class Resources
    {
        internal static System.Drawing.Bitmap godaddy_secured_seal => new System.Drawing.Bitmap(133, 59);
    }
}
