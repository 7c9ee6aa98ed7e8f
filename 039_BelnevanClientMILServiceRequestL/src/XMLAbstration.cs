/*
 * Singleton with no members but its one instance; the private constructor keeps Instance the only
 * object.
 */
namespace Belnevan.Client.MIL.ServiceRequestLayer
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public sealed class XMLAbstration
    {
        XMLAbstration()
        {}

        public static XMLAbstration Instance { get { return _instance;} }

        static readonly XMLAbstration _instance = new XMLAbstration();
    }
}
