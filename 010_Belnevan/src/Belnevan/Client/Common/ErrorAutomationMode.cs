/*
 * Three-valued error automation setting, with Interactive as the zero default.
 */
namespace Belnevan.Client.Common
{
    public enum ErrorAutomationMode
    {
        Interactive = 0,
        Legacy = 1,
        Throw = 2
    }
}
