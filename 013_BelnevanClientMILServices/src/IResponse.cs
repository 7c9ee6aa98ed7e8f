/*
 * Declares a contract for storing values under string keys, as single items, arrays or jagged
 * arrays.
 */
namespace Belnevan.Client.MIL.Services
{
    public interface IResponse
    {
        void AddObject<T>(string key, T value);
        void AddObject<T>(string key, T[] value);
        void AddObject<T>(string key, T[][] value);
    }
}
