/*
 * Command to remove the note with NoteID from its stream.
 */
using B3.CQRS.Core.Base;
using System;

namespace NS.Core.Domain.NoteStream.Commands
{
    public sealed class DeleteNote : DomainCommand
    {
        public Guid NoteID { get; set; }
        public DeleteNote()
        {
        }
    }
}
