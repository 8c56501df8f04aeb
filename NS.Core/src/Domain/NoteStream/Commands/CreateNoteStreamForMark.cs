/*
 * Command that starts a note stream for a mark; NoteStream strips all whitespace from
 * MarkFriendlyID before recording it.
 */
using B3.CQRS.Core.Base;
using System;

namespace NS.Core.Domain.NoteStream.Commands
{
    public class CreateNoteStreamForMark : DomainCommand
    {
        public string TenantCode { get; set; }
        public Guid MarkID { get; set; }
        public string MarkTitle { get; set; }
        public string MarkFriendlyID { get; set; }

        public CreateNoteStreamForMark()
        {
        }
    }
}
