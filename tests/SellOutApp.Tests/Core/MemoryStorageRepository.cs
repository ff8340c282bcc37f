using Newtonsoft.Json;
using SellOutApp.Core.Repository;

namespace SellOutApp.Tests.Core
{
    /// <summary>
    /// IStorageRepository in memory, like the blob cache: one JSON value per key, tagged with the
    /// type it was saved as (for the all-of-a-type calls), so every load gives new instances.
    /// A missing key fails with KeyNotFoundException. Writes and deletes take WriteDelay ms, as a
    /// store on a busy phone may.
    /// </summary>
    public class MemoryStorageRepository : IStorageRepository
    {
        readonly Dictionary<string, (Type Type, string Json)> _items = new();

        public int WriteDelay { get; set; }

        public async Task SaveAsync<T>(string key, T value)
        {
            await Task.Delay(WriteDelay);
            lock (_items) _items[key] = (typeof(T), JsonConvert.SerializeObject(value));
        }

        public Task<T> LoadAsync<T>(string key)
        {
            lock (_items)
            {
                if (!_items.TryGetValue(key, out var item))
                    throw new KeyNotFoundException(key);
                return Task.FromResult(JsonConvert.DeserializeObject<T>(item.Json));
            }
        }

        public Task DeleteAsync<T>(string key)
        {
            lock (_items) _items.Remove(key);
            return Task.CompletedTask;
        }

        public async Task DeleteAsync<T>(IEnumerable<string> keys)
        {
            foreach (var key in keys) await DeleteAsync<T>(key);
        }

        public async Task DeleteAllAsync<T>()
        {
            await Task.Delay(WriteDelay);
            lock (_items)
                foreach (var k in _items.Where(i => i.Value.Type == typeof(T)).Select(i => i.Key).ToList()) _items.Remove(k);
        }

        public Task<IEnumerable<T>> GetAllAsync<T>()
        {
            lock (_items)
                return Task.FromResult<IEnumerable<T>>(_items.Values.Where(i => i.Type == typeof(T))
                    .Select(i => JsonConvert.DeserializeObject<T>(i.Json)).ToList());
        }
    }
}
