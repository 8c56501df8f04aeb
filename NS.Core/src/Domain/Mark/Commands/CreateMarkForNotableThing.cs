/*
 * Input for creating a mark on a notable thing: title, friendly-ID prefix, coordinates, mark type
 * and owner. Mark.Handle falls back to defaults when the title or prefix is null.
 */
using B3.CQRS.Core.Base;
using NS.Core.Domain.Mark.Model;
using NS.Core.Domain.Mark.Model.ValueObjects;

namespace NS.Core.Domain.Mark.Commands
{
    public class CreateMarkForNotableThing: DomainCommand
    {
        public Guid RelatedNotableThingID { get; set; }
        public string Title { get; set; }
        public string FriendlyIDPrefix { get; set; }
        public MarkCoordinates Coordinates { get; set; }
        public MarkTypes Type { get; set; }
        public string? OwnedBy { get; set; }
    }
}
