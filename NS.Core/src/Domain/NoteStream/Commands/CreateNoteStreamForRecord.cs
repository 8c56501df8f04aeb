/*
 * Command that starts a note stream for a record; RelatedDataListName becomes the stream's
 * RelatedRecordType and the friendly ID its title.
 */
using B3.CQRS.Core.Base;
using System;

namespace NS.Core.Domain.NoteStream.Commands
{
    public class CreateNoteStreamForRecord : DomainCommand
    {
        public string TenantCode { get; set; }
        public Guid RelatedRecordID { get; set; }
        public string RelatedRecordFriendlyID { get; set; }
        public string RelatedDataListName { get; set; }

        public CreateNoteStreamForRecord()
        {
        }
    }
}
