/*
 * Event-sourced asset aggregate: Handle turns a CreateAssetForSite command into one
 * AssetForSiteCreated event, and Apply replays that event into the aggregate's properties. The
 * friendly ID is not carried in the event. Apply derives it on every replay from the event's
 * prefix and the midpoint of its coordinate rectangle. SiteAssetWriterHandler reads this hydrated
 * state to build the read model.
 */
using B3.CQRS.Core.Base;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using B3.CQRS.Core.CQRS;
using B3.CQRS.Core;
using NS.Core.Domain.Asset.Commands;
using NS.Core.Domain.Asset.Events;
using NS.Core.Domain.Asset.Model.ValueObjects;
using B3.Common.OtherExtensions;
using SkiaSharp;

namespace NS.Core.Domain.Asset.Model
{
    public class Asset : StrictAggregate<Asset>,
        IHandleCommand<CreateAssetForSite>,
        IApplyEvent<AssetForSiteCreated>
    {
        public string? FriendlyID { get; set; }
        public string? InventoryItemFriendlyID { get; set; }
        public Guid AssetNoteStreamID { get; set; }
        [Required]
        public string Title { get; set; }
        public string? Description { get; set; }
        public bool IsActive { get; set; }
        public string? AssetDisplayIcon { get; set; }
        public string? AssetStatusTypeFriendlyID { get; set; }
        public Guid RelatedNotableThingID { get; set; }
        public AssetCoordinates Coordinates { get; set; }
        public string? CreatedBy { get; set; }
        public DateTime DateCreated { get; set; }
        public string? OwnedBy { get; set; }

        /// <summary>
        /// Builds "&lt;prefix&gt;-&lt;midX&gt;x&lt;midY&gt;". For example, prefix "Pump A" and rect
        /// (0,0,100,50) give "PumpA-50x25" after whitespace removal. The floats are formatted with
        /// the current culture, so a fractional midpoint such as 12.5 may print with a comma.
        /// </summary>
        public static string GetAssetFriendlyID(string prefix, SKRect rect)
        {
            return $"{prefix.RemoveAllWhitespace().RemoveExtraneousCommas()}-{rect.MidX}x{rect.MidY}";
        }

        /// <summary>
        /// Yields exactly one event with a fresh event ID and a UTC timestamp. No validation runs,
        /// so every command value passes through unchanged.
        /// </summary>
        public IEnumerable<DomainEvent> Handle(CreateAssetForSite c)
        {
            yield return new AssetForSiteCreated
            {
                ID = Guid.NewGuid(),
                AggregateID = c.AggregateID,
                CreatedBy = c.CreatedBy,
                Created = DateTime.UtcNow,
                Title = c.Title,
                Description = c.Description,
                RelatedNotableThingID = c.RelatedNotableThingID,
                AssetDisplayIcon = c.AssetDisplayIcon,
                AssetStatusTypeFriendlyID = c.AssetStatusTypeFriendlyID,
                FriendlyIDPrefix = c.FriendlyIDPrefix,
                Coordinates = c.Coordinates,
                OwnedBy = c.OwnedBy,
            };
        }

        public void Apply(AssetForSiteCreated e)
        {
            AggregateID = e.AggregateID;
            CreatedBy = e.CreatedBy;
            DateCreated = e.Created;
            Title = e.Title;
            Description = e.Description;
            // A null prefix becomes empty, giving IDs like "-50x25". Coordinates must be non-null
            // because its Rectangle is read here.
            FriendlyID = GetAssetFriendlyID(e.FriendlyIDPrefix ?? string.Empty, e.Coordinates.Rectangle);
            Coordinates = e.Coordinates;
            IsActive = true;
            RelatedNotableThingID = e.RelatedNotableThingID;
            // The note stream ID reuses the aggregate ID.
            AssetNoteStreamID = e.AggregateID;
            AssetDisplayIcon = e.AssetDisplayIcon;
            AssetStatusTypeFriendlyID = e.AssetStatusTypeFriendlyID;
            OwnedBy = e.OwnedBy;
        }

        public Asset() { }
    }
}
