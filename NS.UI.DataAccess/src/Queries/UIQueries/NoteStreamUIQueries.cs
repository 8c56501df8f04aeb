/*
 * Serves note streams to the UI, fetching from the API when online and reading a per-tenant local
 * repository when offline. An online hit is not written to the repository directly. Instead, a
 * CreateNoteStreamForRecord command and then one SaveNote command per note are sent through the
 * message dispatcher with addToWriteQueue set. GetNoteStreamNotes builds on GetByID, so it takes
 * the same online or offline path and returns an empty array when no stream is found.
 */
using System;
using System.Threading.Tasks;
using Blazor.ConnectionStatusDetector;
using B3.CQRS.Core.CQRS;
using B3.Data.Core;
using B3.Data.Core.Repositories;
using NS.Core.Domain.NoteStream.Commands;
using NS.Core.Domain.NoteStream.Model;
using NS.Core.Domain.NoteStream.Model.Parts;
using NS.UI.DataAccess.Cache.ViewModels;
using NS.UI.DataAccess.Queries.APIQueries;
using System.Threading;

namespace NS.UI.DataAccess.Queries.UIQueries;

public class NoteStreamUIQueries : INoteStreamUIQueries
{
    private readonly IConnectionStatusDetectorService _connectionStatusDetectorService;
    private readonly IMessageDispatcher _messageDispatcher;
    private IEntityRepositoryCache<NoteStreamViewModel, Guid> _noteStreamRepositoryCache;
    private readonly INoteStreamAPIQueries _noteStreamAPIQueries;

    public NoteStreamUIQueries(IEntityRepositoryCache<NoteStreamViewModel, Guid> noteStreamRepositoryCache,
        IConnectionStatusDetectorService connectionStatusDetectorService,
        IMessageDispatcher messageDispatcher,
        INoteStreamAPIQueries noteStreamAPIQueries)
    {
        _noteStreamRepositoryCache = noteStreamRepositoryCache;
        _connectionStatusDetectorService = connectionStatusDetectorService;
        _messageDispatcher = messageDispatcher;
        _noteStreamAPIQueries = noteStreamAPIQueries;
    }

    public async Task<NoteStreamViewModel> GetByID(string tenantCode, Guid noteStreamID)
    {
        var repo = _noteStreamRepositoryCache.GetRepositoryForTenant(tenantCode);
        
        if (_connectionStatusDetectorService.IsOnline)
        {
            var item = await _noteStreamAPIQueries.GetByID(tenantCode, noteStreamID);

            // A null item sends no commands and is returned as null.
            if (item != null)
            {
                // Since we want our NS be able to handle importing internally created systems that contain
                // an external account ID that is already in use by a local system, we want to create local
                // AND remote NoteStreams if we already have notes for this mark.
                await _messageDispatcher.SendCommand(new CreateNoteStreamForRecord()
                {
                    AggregateID = item._id,
                    TenantCode = tenantCode
                }, tenantCode, CancellationToken.None, addToWriteQueue: true);

                // The notes are sent after the create command, in list order, each as its own
                // SaveNote carrying the stream's ID. A stream with three notes therefore yields
                // four commands in all.
                foreach (var note in item.Notes)
                {
                    await _messageDispatcher.SendCommand(new SaveNote()
                    {
                        AggregateID = item._id,
                        Note = note
                    }, tenantCode, CancellationToken.None, addToWriteQueue: true);
                }
            }

            return item;
        }
        
        // On the offline path this returns whatever the local repository holds for this ID.
        return await repo.GetByID(noteStreamID);
    }

    public async Task<Note[]> GetNoteStreamNotes(string tenantCode, Guid noteStreamID)
    {
        var noteStreamModel = await GetByID(tenantCode, noteStreamID);

        // A missing stream gives an empty array rather than null.
        return noteStreamModel?.Notes.ToArray() ?? [];
    }
}
