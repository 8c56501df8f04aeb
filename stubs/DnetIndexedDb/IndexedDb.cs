// Stand-in for DnetIndexedDb (a browser IndexedDB wrapper that no registry serves). The stores are
// kept in memory for the life of the page: a record's key is its [IndexDbKey] property, and an
// auto-increment key is assigned from 1.
using System.Collections.Concurrent;
using System.Reflection;
using DnetIndexedDb.Models;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace DnetIndexedDb
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IndexDbKeyAttribute : Attribute
    {
        public bool AutoIncrement { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IndexDbIndexAttribute : Attribute { }

    public class IndexedDbOptions
    {
        public IndexedDbDatabaseModel Database { get; private set; }

        public void UseDatabase(IndexedDbDatabaseModel database) => Database = database;
    }

    public class IndexedDbOptions<T> : IndexedDbOptions where T : IndexedDbInterop { }

    public static class IndexedDbServiceCollectionExtensions
    {
        /// <summary>Registers the database type, opened with the model the options name.</summary>
        public static IServiceCollection AddIndexedDbDatabase<T>(this IServiceCollection services,
            Action<IndexedDbOptions<T>> configure) where T : IndexedDbInterop
        {
            services.AddSingleton(_ =>
            {
                var options = new IndexedDbOptions<T>();
                configure(options);
                return options;
            });
            services.AddScoped<T>();
            return services;
        }
    }

    public abstract class IndexedDbInterop
    {
        private readonly IndexedDbDatabaseModel _database;

        /// <summary>
        /// The jsRuntime argument is ignored in this stub, so nothing reaches the browser's
        /// IndexedDB, unlike the library, which stores its records there through JS interop.
        /// </summary>
        protected IndexedDbInterop(IJSRuntime jsRuntime, IndexedDbOptions options)
        {
            _database = options.Database;
        }

        /// <summary>The database version, or -1 when no database was configured.</summary>
        public Task<int> OpenIndexedDb() => Task.FromResult(_database?.Version ?? -1);

        public Task AddItems<T>(List<T> items)
        {
            var store = _database.Store<T>();
            foreach (var item in items)
            {
                if (store.AutoIncrement) store.KeyProperty.SetValue(item, Convert.ChangeType(store.NextKey(), store.KeyProperty.PropertyType));
                if (!store.Items.TryAdd(store.KeyProperty.GetValue(item)!, item))
                    throw new InvalidOperationException($"Key already exists in store '{typeof(T).Name}'.");
            }
            return Task.CompletedTask;
        }

        public Task UpdateItems<T>(List<T> items)
        {
            var store = _database.Store<T>();
            foreach (var item in items) store.Items[store.KeyProperty.GetValue(item)!] = item;
            return Task.CompletedTask;
        }

        public Task<T> GetByKey<TKey, T>(TKey key)
            => Task.FromResult(_database.Store<T>().Items.TryGetValue(key!, out var item) ? (T)item : default);

        public Task<IList<T>> GetAll<T>()
            => Task.FromResult<IList<T>>(_database.Store<T>().Items.Values.Cast<T>().ToList());

        public Task DeleteByKey<TKey, T>(TKey key)
        {
            _database.Store<T>().Items.TryRemove(key!, out _);
            return Task.CompletedTask;
        }

        /// <summary>The lowest key in the store, or the key type's default when it is empty.</summary>
        public Task<TKey> GetMinKey<TKey, T>()
            => Task.FromResult(_database.Store<T>().Items.Keys.Cast<TKey>().DefaultIfEmpty().Min());
    }
}

namespace DnetIndexedDb.Models
{
    public sealed class IndexedDbDatabaseModel
    {
        private readonly ConcurrentDictionary<Type, IndexedDbStore> _stores = new();

        public string Name { get; set; }
        public int Version { get; set; }

        internal void Add(Type type) => _stores.TryAdd(type, new IndexedDbStore(type));

        internal IndexedDbStore Store<T>()
            => _stores.TryGetValue(typeof(T), out var store) ? store : throw new InvalidOperationException($"No store for '{typeof(T).Name}' in database '{Name}'.");
    }

    internal sealed class IndexedDbStore
    {
        private int _lastKey;

        public IndexedDbStore(Type type)
        {
            KeyProperty = type.GetProperties().Single(p => p.GetCustomAttribute<IndexDbKeyAttribute>() != null);
            AutoIncrement = KeyProperty.GetCustomAttribute<IndexDbKeyAttribute>()!.AutoIncrement;
        }

        public PropertyInfo KeyProperty { get; }
        public bool AutoIncrement { get; }
        public ConcurrentDictionary<object, object> Items { get; } = new();

        public int NextKey() => Interlocked.Increment(ref _lastKey);
    }
}

namespace DnetIndexedDb.Fluent
{
    public static class IndexedDbDatabaseModelExtensions
    {
        public static IndexedDbDatabaseModel WithName(this IndexedDbDatabaseModel model, string name)
        {
            model.Name = name;
            return model;
        }

        public static IndexedDbDatabaseModel WithVersion(this IndexedDbDatabaseModel model, int version)
        {
            model.Version = version;
            return model;
        }

        public static IndexedDbDatabaseModel AddStore<T>(this IndexedDbDatabaseModel model)
        {
            model.Add(typeof(T));
            return model;
        }
    }
}
