/*
 * Contract for objects that decide whether a token fits a segment, then build its control
 * asynchronously.
 */
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Belnevan.Client.Common
{
    public interface ISupportTokens
    {
        bool CanAccept(object segment, Token token);

        Task<Control> GetObjectForToken(object segment, Token token);
    }
}
