// Stand-in for Akavache.Sqlite3.SQLitePersistentBlobCache: objects stored as JSON in a SQLite
// table (Microsoft.Data.Sqlite) under their key and type name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;

namespace Akavache.Sqlite3
{
    public class SQLitePersistentBlobCache : IBlobCache
    {
        readonly object gate = new object();
        readonly SqliteConnection connection;

        public SQLitePersistentBlobCache(string databaseFile)
        {
            DatabaseFile = databaseFile;
            connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = databaseFile }.ToString());
            connection.Open();
            Execute("CREATE TABLE IF NOT EXISTS ObjectCache (Key TEXT PRIMARY KEY, TypeName TEXT NOT NULL, Value TEXT NOT NULL, CreatedAt TEXT NOT NULL, Expiration TEXT)");
        }

        public string DatabaseFile { get; }

        static string TypeName<T>() => typeof(T).FullName;

        JsonSerializerSettings Settings => new JsonSerializerSettings
        {
            DateTimeZoneHandling = BlobCache.ForcedDateTimeKind == DateTimeKind.Local ? DateTimeZoneHandling.Local
                : BlobCache.ForcedDateTimeKind == DateTimeKind.Utc ? DateTimeZoneHandling.Utc
                : DateTimeZoneHandling.RoundtripKind,
        };

        public IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null) => Run(() =>
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            Execute("INSERT OR REPLACE INTO ObjectCache (Key, TypeName, Value, CreatedAt, Expiration) VALUES ($key, $type, $value, $created, $expiration)",
                ("$key", key), ("$type", TypeName<T>()), ("$value", JsonConvert.SerializeObject(value, Settings)),
                ("$created", DateTimeOffset.UtcNow.ToString("o")), ("$expiration", absoluteExpiration?.ToUniversalTime().ToString("o")));
            return Unit.Default;
        });

        public IObservable<T> GetObject<T>(string key) => Run(() =>
        {
            var json = Query("SELECT Value FROM ObjectCache WHERE Key = $key AND (Expiration IS NULL OR Expiration > $now)",
                ("$key", key), ("$now", DateTimeOffset.UtcNow.ToString("o"))).FirstOrDefault();
            if (json == null)
                throw new KeyNotFoundException($"The given key '{key}' was not present in the cache.");
            return JsonConvert.DeserializeObject<T>(json, Settings);
        });

        public IObservable<IEnumerable<T>> GetAllObjects<T>() => Run(() =>
            (IEnumerable<T>)Query("SELECT Value FROM ObjectCache WHERE TypeName = $type AND (Expiration IS NULL OR Expiration > $now) ORDER BY CreatedAt",
                ("$type", TypeName<T>()), ("$now", DateTimeOffset.UtcNow.ToString("o")))
            .Select(json => JsonConvert.DeserializeObject<T>(json, Settings)).ToList());

        public IObservable<Unit> InvalidateObject<T>(string key) => Run(() =>
        {
            Execute("DELETE FROM ObjectCache WHERE Key = $key", ("$key", key));
            return Unit.Default;
        });

        public IObservable<Unit> InvalidateObjects<T>(IEnumerable<string> keys) => Run(() =>
        {
            foreach (var key in keys.ToList())
                Execute("DELETE FROM ObjectCache WHERE Key = $key", ("$key", key));
            return Unit.Default;
        });

        public IObservable<Unit> InvalidateAllObjects<T>() => Run(() =>
        {
            Execute("DELETE FROM ObjectCache WHERE TypeName = $type", ("$type", TypeName<T>()));
            return Unit.Default;
        });

        /// <summary>
        /// Runs the operation now and hands back its result (or error) as an observable that completes at
        /// once, so awaiting it never needs another turn of the caller's thread.
        /// </summary>
        static IObservable<TResult> Run<TResult>(Func<TResult> operation)
        {
            try
            {
                // Akavache's SQLite cache queues each operation and delivers its result later on a
                // background scheduler; here the operation has already finished on the caller's
                // thread before this observable is returned, and its value or error goes to each
                // subscriber.
                return Observable.Return(operation());
            }
            catch (Exception ex)
            {
                return Observable.Throw<TResult>(ex);
            }
        }

        void Execute(string sql, params (string Name, object Value)[] parameters)
        {
            lock (gate)
            {
                using (var command = Command(sql, parameters))
                    command.ExecuteNonQuery();
            }
        }

        List<string> Query(string sql, params (string Name, object Value)[] parameters)
        {
            lock (gate)
            {
                using (var command = Command(sql, parameters))
                using (var reader = command.ExecuteReader())
                {
                    var values = new List<string>();
                    while (reader.Read())
                        values.Add(reader.GetString(0));
                    return values;
                }
            }
        }

        SqliteCommand Command(string sql, (string Name, object Value)[] parameters)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var (name, value) in parameters)
                command.Parameters.AddWithValue(name, value ?? DBNull.Value);
            return command;
        }

        public void Dispose()
        {
            lock (gate)
                connection.Dispose();
        }
    }
}
