/*
 * Event recording one attachment for the note with NoteID; applying it appends to that note's
 * FileAttachments.
 */
using B3.CQRS.Core.Base;
using NS.Core.Domain.NoteStream.Model.Parts;
using System;

namespace NS.Core.Domain.NoteStream.Events
{
    public sealed class NoteAttachmentAdded: DomainEvent
    {
        public Guid NoteID { get; set; }
        public FileAttachment Attachment { get; set; }
        public NoteAttachmentAdded()
        {
        }
    }
}
