/*
 * Contract for storing a record set stream asynchronously under an integer id and reopening it.
 */
using System.IO;
using System.Threading.Tasks;

namespace Solrotec.Data.Interfaces
{
    public interface IRecordsetStorage
    {
        Task StoreAsync(int id, Stream rs);

        Stream Open(int id);
    }
}
