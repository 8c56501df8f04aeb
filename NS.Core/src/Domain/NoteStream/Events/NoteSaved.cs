/*
 * Event carrying a saved note, which the stream stores keyed by the event's Created time.
 */
using B3.CQRS.Core.Base;
using NS.Core.Domain.NoteStream.Model.Parts;

namespace NS.Core.Domain.NoteStream.Events
{
    public class NoteSaved : DomainEvent
    {
        public Note Note { get; set; }

        public NoteSaved()
        { 
        }
    }
}
