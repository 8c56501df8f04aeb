/*
 * Command that starts a note stream for a site, whose name becomes the stream title.
 */
using B3.CQRS.Core.Base;
using System;

namespace NS.Core.Domain.NoteStream.Commands
{
    public class CreateNoteStreamForSite : DomainCommand
    {
        public string TenantCode { get; set; }
        public string SiteName { get; set; }
        public Guid SiteNotableThingID { get; set; }

        public CreateNoteStreamForSite()
        {
        }
    }
}
