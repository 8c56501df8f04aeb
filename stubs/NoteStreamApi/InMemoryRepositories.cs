// Part of the stand-in for the NoteStream API server (which can't be had here): the stores, kept in
// memory, one per tenant and record type, and the uploaded files.
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using B3.Data.Core;
using B3.Data.Core.Repositories;
using Newtonsoft.Json;
using NS.Core.Model;
using NS.Core.Repositories;

namespace NoteStreamApi;

/// <summary>
/// One tenant's records of one type. Each is kept as JSON, so a caller changing what it read never
/// changes what is stored.
/// </summary>
public class InMemoryRepository<T> : IEntityRepository<T, Guid> where T : PersistableEntity
{
    private readonly Dictionary<Guid, string> _rows = new();

    protected static T Read(string json) => JsonConvert.DeserializeObject<T>(json, Json.Settings);

    public List<T> All()
    {
        lock (_rows) return _rows.Values.Select(Read).ToList();
    }

    public Task<T> GetByID(Guid id)
    {
        lock (_rows) return Task.FromResult(_rows.TryGetValue(id, out var json) ? Read(json) : null);
    }

    public virtual Task Upsert(T entity, bool includeManualDTOConversion = false)
    {
        lock (_rows) _rows[entity._id] = JsonConvert.SerializeObject(entity, Json.Settings);
        return Task.CompletedTask;
    }

    /// <summary>Changes a stored record in place; false when there is none with that id.</summary>
    public bool Update(Guid id, Action<T> change)
    {
        lock (_rows)
        {
            if (!_rows.TryGetValue(id, out var json)) return false;
            var entity = Read(json);
            change(entity);
            _rows[id] = JsonConvert.SerializeObject(entity, Json.Settings);
            return true;
        }
    }

    public Task Delete(Guid id)
    {
        lock (_rows) _rows.Remove(id);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The records whose public property <paramref name="fieldName"/> (any case) reads as the text of
    /// <paramref name="fieldValue"/>, ignoring case; an enum matches by name or by number.
    /// </summary>
    public Task<IEnumerable<T>> GetBy(string fieldName, object fieldValue, bool includeManualDTOConversion = false)
    {
        var property = typeof(T).GetProperty(fieldName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                       ?? throw new BadRequestException($"{typeof(T).Name} has no field '{fieldName}'.");
        var wanted = Convert.ToString(fieldValue, CultureInfo.InvariantCulture);
        return Task.FromResult<IEnumerable<T>>(All().Where(q => Matches(property.GetValue(q), wanted)).ToList());
    }

    public Task<T> GetByFriendlyID(string friendlyID, bool shouldTrimBeforeComparing = true)
    {
        string Clean(string s) => shouldTrimBeforeComparing ? s?.Trim() : s;
        return Task.FromResult(All().FirstOrDefault(q => Clean(q.FriendlyID) == Clean(friendlyID)));
    }

    private static bool Matches(object value, string wanted)
        => string.Equals(Convert.ToString(value, CultureInfo.InvariantCulture), wanted, StringComparison.OrdinalIgnoreCase)
           || (value is Enum && Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture) == wanted);
}

/// <summary>The repository of each tenant; the store tag picks no other store here.</summary>
public class InMemoryRepositoryCache<T> : IEntityRepositoryCache<T, Guid> where T : PersistableEntity
{
    private readonly ConcurrentDictionary<string, InMemoryRepository<T>> _byTenant = new();

    protected virtual InMemoryRepository<T> Create() => new();

    public InMemoryRepository<T> For(string tenantCode) => _byTenant.GetOrAdd(tenantCode, _ => Create());

    public IEntityRepository<T, Guid> GetRepositoryForTenant(string tenantCode, string tag = null) => For(tenantCode);
}

/// <summary>Notable things, with a copy of each version upserted and the touch the subscribers call.</summary>
public sealed class NotableThingRepository : InMemoryRepository<NotableThing>, INotableThingRepository
{
    private readonly Dictionary<Guid, List<string>> _versions = new();

    public override async Task Upsert(NotableThing thing, bool includeManualDTOConversion = false)
    {
        await base.Upsert(thing, includeManualDTOConversion);
        lock (_versions)
        {
            if (!_versions.TryGetValue(thing._id, out var list)) _versions[thing._id] = list = new();
            list.Add(JsonConvert.SerializeObject(thing, Json.Settings));
        }
    }

    /// <summary>Every version upserted, oldest first.</summary>
    public List<NotableThing> Versions(Guid id)
    {
        lock (_versions) return _versions.TryGetValue(id, out var list) ? list.Select(Read).ToList() : [];
    }

    /// <summary>A thing that isn't stored is left alone, as an update of no row would.</summary>
    public Task Touch(Guid notableThingID, string? updatedBy = null)
    {
        Update(notableThingID, q => q.DateUpdated = DateTime.UtcNow);
        return Task.CompletedTask;
    }

    public async Task<bool> TestIfExists(Guid thingID) => await GetByID(thingID) != null;
}

public sealed class NotableThingRepositoryFactory : InMemoryRepositoryCache<NotableThing>, INotableThingRepositoryFactory
{
    protected override InMemoryRepository<NotableThing> Create() => new NotableThingRepository();

    public new NotableThingRepository For(string tenantCode) => (NotableThingRepository)base.For(tenantCode);

    Task<INotableThingRepository> ITenantDependentRepositoryFactory<INotableThingRepository>.GetRepositoryForTenant(
        string tenantCode, string? tag) => Task.FromResult<INotableThingRepository>(For(tenantCode));
}

/// <summary>Uploaded files and their thumbnails, by the path their URL ends with.</summary>
public sealed class NoteFileStore
{
    private readonly ConcurrentDictionary<string, (byte[] Bytes, string ContentType)> _files = new();

    public void Save(string key, byte[] bytes, string contentType) => _files[key] = (bytes, contentType);

    public bool TryGet(string key, out (byte[] Bytes, string ContentType) file) => _files.TryGetValue(key, out file);
}
