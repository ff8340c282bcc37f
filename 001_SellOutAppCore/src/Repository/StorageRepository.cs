/*
 * Single shared storage object backed by Akavache's UserAccount blob cache and exposed through
 * Current. The first read of Current runs CreateStorage once, even under concurrent access, and it
 * names the cache after the launch brand code before the object exists. Each method then awaits
 * the cache observable for one key, several keys or a whole type.
 */
using Akavache;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using SellOutApp.Core.Services;

namespace SellOutApp.Core.Repository
{
    public class StorageRepository : IStorageRepository
    {
        private const string APPLICATION_NAME = "SellOutApp";
        private static readonly Lazy<StorageRepository> implementation = new Lazy<StorageRepository>(CreateStorage, System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);

        public static IStorageRepository Current => implementation.Value;

        static StorageRepository CreateStorage()
        {
            BlobCache.ApplicationName = $"{APPLICATION_NAME}.{SettingsWrapper.LaunchBrandCode}";
            // Dates read back from the cache come out with Local kind.
            BlobCache.ForcedDateTimeKind = DateTimeKind.Local;
            return new StorageRepository();
        }

        public async Task SaveAsync<T>(string key, T model) => await BlobCache.UserAccount.InsertObject(key, model);
        /// <summary>
        /// Akavache raises KeyNotFoundException for a missing key; TokenRepository catches it and
        /// returns null.
        /// </summary>
        public async Task<T> LoadAsync<T>(string key) => await BlobCache.UserAccount.GetObject<T>(key);
        public async Task DeleteAsync<T>(string key) => await BlobCache.UserAccount.InvalidateObject<T>(key);
        public async Task DeleteAsync<T>(IEnumerable<string> keys) => await BlobCache.UserAccount.InvalidateObjects<T>(keys);
        public async Task DeleteAllAsync<T>() => await BlobCache.UserAccount.InvalidateAllObjects<T>();
        public async Task<IEnumerable<T>> GetAllAsync<T>() => await BlobCache.UserAccount.GetAllObjects<T>();
    }
}
