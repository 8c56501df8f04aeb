/*
 * Event-sourced mark aggregate: Handle turns a CreateMarkForNotableThing command into one
 * MarkForNotableThingCreated event, and Apply copies that event into state. Unlike the asset
 * aggregate, the friendly ID is computed once in Handle and stored in the event, so replay reuses
 * it unchanged.
 */
using B3.CQRS.Core;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using B3.CQRS.Core.Base;
using B3.CQRS.Core.CQRS;
using NS.Core.Domain.Mark.Commands;
using NS.Core.Domain.Mark.Events;
using NS.Core.Domain.Mark.Model.ValueObjects;
using B3.Common.OtherExtensions;
using Humanizer;
using SkiaSharp;

namespace NS.Core.Domain.Mark.Model
{
    public class Mark : StrictAggregate<Mark>,
        IHandleCommand<CreateMarkForNotableThing>,
        IApplyEvent<MarkForNotableThingCreated>
    {
        public string? FriendlyID { get; set; }
        public Guid MarkNoteStreamID { get; set; }
        [Required]
        public string Title { get; set; }
        public bool IsActive { get; set; }
        public MarkTypes Type { get; set; }
        public Guid RelatedNotableThingID { get; set; }
        public MarkCoordinates Coordinates { get; set; }
        public string CreatedBy { get; set; }
        public DateTime DateCreated { get; set; }
        public string? OwnedBy { get; set; }

        /// <summary>
        /// Same format as the asset friendly ID: the cleaned prefix, a hyphen, then the rectangle
        /// midpoint.
        /// </summary>
        public static string GetMarkFriendlyID(string prefix, SKRect rect)
        {
            return $"{prefix.RemoveAllWhitespace().RemoveExtraneousCommas()}-{rect.MidX}x{rect.MidY}";
        }

        /// <summary>
        /// The title falls back to "Mark". The prefix falls back to the Pascalized title, then to
        /// "Mark". For example, with no prefix, title "water leak" and rect (10,20,30,60), the ID
        /// is "WaterLeak-20x40". Coordinates must be non-null.
        /// </summary>
        public IEnumerable<DomainEvent> Handle(CreateMarkForNotableThing c)
        {
            yield return new MarkForNotableThingCreated
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                CreatedBy = c.CreatedBy,
                Created = DateTime.UtcNow,
                RelatedNotableThingID = c.RelatedNotableThingID,
                Title = c.Title ?? "Mark",
                MarkFriendlyID = GetMarkFriendlyID(c.FriendlyIDPrefix ?? c.Title?.Pascalize() ?? "Mark", c.Coordinates.Rectangle),
                Coordinates = c.Coordinates,
                Type = c.Type,
                OwnedBy = c.OwnedBy,
            };
        }
        public void Apply(MarkForNotableThingCreated e)
        {
            CreatedBy = e.CreatedBy;
            DateCreated = e.Created;
            Title = e.Title;
            FriendlyID = e.MarkFriendlyID;
            Coordinates = e.Coordinates;
            IsActive = true;
            Type = e.Type;
            RelatedNotableThingID = e.RelatedNotableThingID;
            // The note stream ID reuses the event's aggregate ID.
            MarkNoteStreamID = e.AggregateID;
            OwnedBy = e.OwnedBy;
        }

        public Mark() { }
    }
}
