/*
 * Command carrying one file attachment for the note with NoteID; if no note has that ID, applying
 * its event changes nothing.
 */
using B3.CQRS.Core.Base;
using NS.Core.Domain.NoteStream.Model.Parts;
using System;

namespace NS.Core.Domain.NoteStream.Commands
{
    public sealed class AddNoteAttachment : DomainCommand
    {
        public Guid NoteID { get; set; }
        public FileAttachment Attachment { get; set; }
        public AddNoteAttachment()
        {
        }
    }
}
