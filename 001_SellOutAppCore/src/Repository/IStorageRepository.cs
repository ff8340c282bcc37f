using System.Collections.Generic;
using System.Threading.Tasks;

namespace SellOutApp.Core.Repository
{
    /// <summary>
    /// Persistent typed object store: objects are kept under a key and their type.
    /// </summary>
    public interface IStorageRepository
    {
        Task SaveAsync<T>(string key, T value);

        /// <summary>
        /// Fails with KeyNotFoundException when nothing is stored under the key.
        /// </summary>
        Task<T> LoadAsync<T>(string key);

        Task DeleteAsync<T>(string key);

        Task DeleteAsync<T>(IEnumerable<string> keys);

        Task DeleteAllAsync<T>();

        Task<IEnumerable<T>> GetAllAsync<T>();
    }
}
