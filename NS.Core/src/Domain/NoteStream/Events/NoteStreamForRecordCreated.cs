/*
 * Event that sets up a stream for a record, giving its tenant, related record ID, a type taken
 * from RelatedDataListName, and a title.
 */
using B3.CQRS.Core.Base;
using System;

namespace NS.Core.Domain.NoteStream.Events
{
    public class NoteStreamForRecordCreated : DomainEvent
    {
        public string TenantCode { get; set; }
        public Guid RelatedRecordID { get; set; }
        public string RelatedRecordFriendlyID { get; set; }
        public string RelatedDataListName { get; set; }

        public NoteStreamForRecordCreated()
        {
           
        }
    }
}
