using B3.CQRS.Core.Base;
using B3.CQRS.Core.CQRS;
using B3.Data.Core.Dictionaries;
using B3.Common.ErrorHandling.Exceptions;
using B3.Common.OtherExtensions;
using NS.Core.Domain.NoteStream.Commands;
using NS.Core.Domain.NoteStream.Events;
using NS.Core.Domain.NoteStream.Model.Parts;
using NS.Core.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NS.Core.Domain.NoteStream.Model
{
    /// <summary>
    /// Keeps track of all notes in the same stream
    /// </summary>
    public class NoteStream : StrictAggregate<NoteStream>, 
        IHandleCommand<CreateNoteStreamForSite>,
        IHandleCommand<CreateNoteStreamForRecord>,
        IHandleCommand<CreateNoteStreamForMark>,
        IHandleCommand<SaveNote>, 
        IHandleCommand<AddNoteAttachment>,
        IHandleCommand<DeleteNote>,
        IApplyEvent<NoteStreamForSiteCreated>,
        IApplyEvent<NoteStreamForRecordCreated>,
        IApplyEvent<NoteSaved>, 
        IApplyEvent<NoteStreamForMarkCreated>,
        IApplyEvent<NoteAttachmentAdded>,
        IApplyEvent<NoteDeleted>
    {
        public string TenantCode { get; set; }

        public string Title { get; set; }

        public Guid RelatedRecordID { get; set; }

        public string RelatedRecordFriendlyID { get; set; }

        /// <summary>
        /// For sites, this will be the "Site" string
        /// For tasks, this will be "Task" string
        /// For events, this will be "Event"
        /// For assets, this will be "Asset"
        /// </summary>
        public string RelatedRecordType { get; set; }

        /// <summary>
        /// User ID who created this stream (note)
        /// </summary>
        public string CreatedBy { get; set; }

        /// <summary>
        /// Dictionary of 'notes' in this stream. 
        /// 'Note' values can be a string, or a URI to a link (ie. file:// tcp:// ftp://)
        /// Arranged in time created
        /// </summary>
        public SortedDictionary<DateTime, Note> Notes { get; set; }

        public NoteStream()
        {
            Notes = new SortedDictionary<DateTime, Note>();
        }

        #region Initializations

        /// <summary>
        /// Set by all three create events; an empty tenant code means no create event has been
        /// applied.
        /// </summary>
        public bool IsStreamInitialized => !string.IsNullOrEmpty(TenantCode);

        #endregion

        #region Notes

        /// <summary>
        /// Save a note to the note stream
        /// </summary>
        public IEnumerable<DomainEvent> Handle(SaveNote c)
        {
            // A stream has a tenant only after one of the create events, so this is the check that
            // a create command ran first.
            if (!IsStreamInitialized)
            {
                var ctxt = new Dictionary<string, object>(ObjectToDictionaryConverters.ToDictionary(c, false));

                throw new SimpleFriendlyException($"NoteStream not found for ID '{c.AggregateID}'", "Make sure to call one of the CreateNoteStream commands before saving notes", exceptionContext: ctxt);
            }

            // Avoid DateTime.MinValue ('0001-01-01') being stored in case of an optional field within serialized content not being passed in
            if (c.Note.DateCreated == default) c.Note.DateCreated = DateTime.UtcNow;

            //Testing if the note already exits
            if (TestIfNoteExists(c.Note.ID)) yield return BuildNoteDeletedEvent(c.AggregateID, c.CreatedBy, c.Note.ID);

            yield return new NoteSaved()
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.Note.CreatedBy,
                Note = c.Note
            };
        }

        public void Apply(NoteSaved e)
        {
            // Notes are keyed by the event's Created time; another note saved at the exact same
            // time goes one tick after it, so neither is lost.
            var created = e.Created;
            while (Notes.TryGetValue(created, out var savedNote) && savedNote.ID != e.Note.ID)
            {
                created = created.AddTicks(1);
            }
            if (!Notes.ContainsKey(created))
            {
                Notes.Add(created, e.Note);
            }
        }

        /// <summary>
        /// Check if a note id already exits witihin the note stream
        /// </summary>
        /// <returns>True if the note id passed in exists within the note stream</returns>
        private bool TestIfNoteExists(Guid noteID) 
        {
            KeyValuePair<DateTime, Note> note = Notes.FirstOrDefault(q => q.Value.ID == noteID);

            // A missing match yields a default pair with a null note, which is what this compares
            // against.
            return !note.Equals(default(KeyValuePair<DateTime, Note>));
        }

        #endregion

        #region Note Stream

        /// <summary>
        /// Handle <see cref="CreateNoteStreamForSite"/> command
        /// </summary>
        public IEnumerable<DomainEvent> Handle(CreateNoteStreamForSite c)
        {
            yield return new NoteStreamForSiteCreated()
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                SiteNotableThingID = c.SiteNotableThingID,
                TenantCode = c.TenantCode,
                SiteName = c.SiteName,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy
            };
        }

        public void Apply(NoteStreamForSiteCreated e)
        {
            TenantCode = e.TenantCode;
            Title = e.SiteName;
            CreatedBy = e.CreatedBy;
            RelatedRecordID = e.SiteNotableThingID;
            RelatedRecordType = NotableThingTypes.Site.ToString();
        }

        /// <summary>
        /// Handle <see cref="CreateNoteStreamForRecord"/> command
        /// </summary>
        public IEnumerable<DomainEvent> Handle(CreateNoteStreamForRecord c)
        {
            yield return new NoteStreamForRecordCreated()
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                TenantCode = c.TenantCode,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                RelatedRecordID = c.RelatedRecordID,
                RelatedDataListName = c.RelatedDataListName,
                RelatedRecordFriendlyID = c.RelatedRecordFriendlyID
            };
        }

        public void Apply(NoteStreamForRecordCreated e)
        {
            TenantCode = e.TenantCode;
            CreatedBy = e.CreatedBy;
            RelatedRecordID = e.RelatedRecordID;
            // The data list name becomes the type, so record streams match none of Site, Asset or
            // Mark unless the list has one of those names.
            RelatedRecordType = e.RelatedDataListName;
            // Record streams use the friendly ID as their title, since the create event carries no
            // separate name.
            Title = RelatedRecordFriendlyID = e.RelatedRecordFriendlyID;
        }

        /// <summary>
        /// Handle <see cref="CreateNoteStreamForMark"/> command
        /// </summary>
        public IEnumerable<DomainEvent> Handle(CreateNoteStreamForMark c)
        {
            yield return new NoteStreamForMarkCreated() 
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                TenantCode = c.TenantCode,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                MarkID = c.MarkID,
                MarkTitle = c.MarkTitle,
                MarkFriendlyID = c.MarkFriendlyID.RemoveAllWhitespace()
            };
        }

        public void Apply(NoteStreamForMarkCreated e)
        {
            TenantCode = e.TenantCode;
            CreatedBy = e.CreatedBy;
            Title = e.MarkTitle;
            RelatedRecordID = e.MarkID;
            RelatedRecordType = "Mark";
            RelatedRecordFriendlyID = e.MarkFriendlyID;
        }

        #endregion

        public IEnumerable<DomainEvent> Handle(AddNoteAttachment c)
        {
            yield return new NoteAttachmentAdded
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = c.CreatedBy,
                Attachment = c.Attachment,
                NoteID = c.NoteID
            };
        }

        public void Apply(NoteAttachmentAdded e)
        {
            // Attachments for a note ID not in the stream, such as one already deleted, are
            // silently ignored.
            Note? note = Notes.FirstOrDefault(q => q.Value.ID == e.NoteID).Value;

            if (note != null)
                note.FileAttachments.Add(e.Attachment);
        }

        public IEnumerable<DomainEvent> Handle(DeleteNote c)
        {
            yield return BuildNoteDeletedEvent(c.AggregateID, c.CreatedBy, c.NoteID);
        }

        private static NoteDeleted BuildNoteDeletedEvent(Guid aggregateID, string createdBy, Guid noteID)
        {
            return new NoteDeleted()
            {
                ID = Guid.NewGuid(),
                AggregateID = aggregateID,
                Created = DateTime.UtcNow,
                CreatedBy = createdBy,
                NoteID = noteID
            };
        }

        public void Apply(NoteDeleted e)
        {
            // Rebuilding keeps the sort by creation time; deleting an ID that is not present
            // leaves the notes unchanged.
            Notes = new SortedDictionary<DateTime, Note>(Notes.Where(q => q.Value.ID != e.NoteID)
                                    .ToDictionary(q => q.Key, q => q.Value));
        }
    }
}
