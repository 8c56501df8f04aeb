/*
 * Records a created mark and carries the friendly ID already computed by Mark.Handle. Mark.Apply
 * and SiteMarkWriterHandler consume it.
 */
using NS.Core.Domain.Mark.Model;
using NS.Core.Domain.Mark.Model.ValueObjects;
using B3.CQRS.Core.Base;

namespace NS.Core.Domain.Mark.Events
{
    public class MarkForNotableThingCreated : DomainEvent
    {
        public Guid RelatedNotableThingID { get; set; }
        public string Title { get; set; }
        public string MarkFriendlyID { get; set; }
        public MarkCoordinates Coordinates { get; set; }
        public MarkTypes Type { get; set; }
        public string? OwnedBy { get; set; }
    }
}
