/*
 * Event whose apply drops every note with NoteID from the stream.
 */
using B3.CQRS.Core.Base;
using System;

namespace NS.Core.Domain.NoteStream.Events
{
    public sealed class NoteDeleted : DomainEvent
    {
        public Guid NoteID { get; set; }
        public NoteDeleted()
        {
        }
    }
}
