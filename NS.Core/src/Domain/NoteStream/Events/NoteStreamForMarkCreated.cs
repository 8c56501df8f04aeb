/*
 * Event that sets up a stream for a mark; the process manager reacts by touching the notable thing
 * linked to that mark.
 */
using B3.CQRS.Core.Base;
using System;

namespace NS.Core.Domain.NoteStream.Events
{
    public class NoteStreamForMarkCreated : DomainEvent
    {
        public string TenantCode { get; set; }
        public Guid MarkID { get; set; }
        public string MarkTitle { get; set; }
        public string MarkFriendlyID { get; set; }

        public NoteStreamForMarkCreated()
        {
           
        }
    }
}
