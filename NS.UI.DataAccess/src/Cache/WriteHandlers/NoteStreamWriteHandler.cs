/*
 * Keeps the tenant's cached NoteStreamViewModel entries in step with note stream events. Both
 * creation events store an empty stream under the aggregate ID. The note saved, attachment added
 * and note deleted handlers each load the stream by that ID, change its Notes list and upsert the
 * whole stream back. These three handlers use the loaded stream with no null check, so they rely
 * on a creation event having been applied first.
 */
using B3.CQRS.Core.ReadModel;
using B3.Data.Core.Repositories;
using NS.Core.Domain.NoteStream.Events;
using NS.UI.DataAccess.Cache.ViewModels;

namespace NS.UI.DataAccess.Cache.WriteHandlers;

    internal sealed class NoteStreamWriteHandler : ISubscribeToAsync<NoteStreamForRecordCreated>,
                                                    ISubscribeToAsync<NoteSaved>,
                                                    ISubscribeToAsync<NoteAttachmentAdded>,
                                                    ISubscribeToAsync<NoteDeleted>,
                                                    ISubscribeToAsync<NoteStreamForMarkCreated>
    {
        private readonly IEntityRepositoryCache<NoteStreamViewModel, Guid> _nsCache;

        public NoteStreamWriteHandler(IEntityRepositoryCache<NoteStreamViewModel, Guid> nsCache)
        {
            _nsCache = nsCache;
        }

        public async Task Apply(NoteStreamForRecordCreated e, string tenantCode)
        {
            // If an entry already exists under this ID, it is replaced by one holding no notes.
            await _nsCache.GetRepositoryForTenant(tenantCode).Upsert(
                new NoteStreamViewModel
                {
                    _id = e.AggregateID
                });
        }
        
        public async Task Apply(NoteStreamForMarkCreated e, string tenantCode)
        {
            await _nsCache.GetRepositoryForTenant(tenantCode).Upsert(
                new NoteStreamViewModel
                {
                    _id = e.AggregateID
                });
        }

        public async Task Apply(NoteSaved e, string tenantCode)
        {
            var repo = _nsCache.GetRepositoryForTenant(tenantCode);
            var noteStreamViewModel = await repo.GetByID(e.AggregateID);
            // Appends without checking whether a note with the same ID is already present, so
            // applying one NoteSaved twice leaves two copies.
            noteStreamViewModel.Notes.Add(e.Note);
            
            await repo.Upsert(noteStreamViewModel);
        }
        
        public async Task Apply(NoteAttachmentAdded e, string tenantCode)
        {
            var repo = _nsCache.GetRepositoryForTenant(tenantCode);
            var noteStreamViewModel = await repo.GetByID(e.AggregateID);
            // An unknown note ID makes note null, so the attachment is dropped, yet the unchanged
            // stream is still written back.
            var note = noteStreamViewModel.Notes.FirstOrDefault(q => q.ID == e.NoteID);
            note?.FileAttachments.Add(e.Attachment);
            
            await repo.Upsert(noteStreamViewModel);
        }

        public async Task Apply(NoteDeleted e, string tenantCode)
        {
            var repo = _nsCache.GetRepositoryForTenant(tenantCode);
            var noteStreamViewModel = await repo.GetByID(e.AggregateID);
            // Removes every note whose ID matches. If none match, the list stays as it was.
            noteStreamViewModel.Notes.RemoveAll(q => q.ID == e.NoteID);
            
            await repo.Upsert(noteStreamViewModel);
        }
    }
