/*
 * Exposes an int RPID, the member INamedDataSeriesAdapter also declares without inheriting this.
 */
namespace Prirebex.Model.Interface
{
    public interface ISupportRPID
    {
        int RPID { get; }
    }
}
