/*
 * Event that sets up a stream of type Site; the process manager reacts by touching that site's
 * notable thing.
 */
using B3.CQRS.Core.Base;
using NS.Core.Domain.NoteStream.Model;
using System;

namespace NS.Core.Domain.NoteStream.Events
{
    public class NoteStreamForSiteCreated : DomainEvent
    {
        public string TenantCode { get; set; }
        public string SiteName { get; set; }
        public Guid SiteNotableThingID { get; set; }

        public NoteStreamForSiteCreated()
        {
           
        }
    }
}
