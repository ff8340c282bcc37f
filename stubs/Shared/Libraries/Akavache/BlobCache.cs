// Stand-in for Akavache: BlobCache's settings and its UserAccount store (IBlobCache), backed by
// Akavache.Sqlite3.SQLitePersistentBlobCache in the app's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;

namespace Akavache
{
    /// <summary>A typed object store. Operations run when called; the observable gives their result.</summary>
    public interface IBlobCache : IDisposable
    {
        IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null);
        /// <summary>Fails with KeyNotFoundException when the key is not stored.</summary>
        IObservable<T> GetObject<T>(string key);
        IObservable<IEnumerable<T>> GetAllObjects<T>();
        IObservable<Unit> InvalidateObject<T>(string key);
        IObservable<Unit> InvalidateObjects<T>(IEnumerable<string> keys);
        IObservable<Unit> InvalidateAllObjects<T>();
    }

    public static class BlobCache
    {
        static string applicationName = "Akavache";
        static IBlobCache userAccount;

        /// <summary>Names the folder of the stores; a new name closes the open store, and the next use opens the new one.</summary>
        public static string ApplicationName
        {
            get => applicationName;
            set
            {
                if (value != applicationName)
                    Shutdown();
                applicationName = value;
            }
        }

        /// <summary>DateTimes read back from a store are given this kind.</summary>
        public static DateTimeKind? ForcedDateTimeKind { get; set; }

        /// <summary>The user's data: Environment.GetFolderPath(LocalApplicationData)/&lt;ApplicationName&gt;/userAccount.db.</summary>
        public static IBlobCache UserAccount
        {
            get => userAccount ?? (userAccount = new Sqlite3.SQLitePersistentBlobCache(Path.Combine(CacheFolder, "userAccount.db")));
            set => userAccount = value;
        }

        static string CacheFolder
        {
            get
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), ApplicationName);
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>Closes the stores (the next use opens them again).</summary>
        public static void Shutdown()
        {
            userAccount?.Dispose();
            userAccount = null;
        }
    }
}
