/*
 * Records a created site asset with the same fields as CreateAssetForSite. Asset.Apply turns it
 * into aggregate state, and SiteAssetWriterHandler reacts to it by rebuilding the read-model row.
 */
using B3.CQRS.Core.Base;
using NS.Core.Domain.Asset.Model.ValueObjects;

namespace NS.Core.Domain.Asset.Events
{
    public class AssetForSiteCreated : DomainEvent
    {
        public Guid RelatedNotableThingID { get; set; }
        public string Title { get; set; }
        public string? Description { get; set; }
        public string? FriendlyIDPrefix { get; set; }
        public AssetCoordinates Coordinates { get; set; }
        public string? AssetDisplayIcon { get; set; }
        public string? AssetStatusTypeFriendlyID { get; set; }
        public string? OwnedBy { get; set; }
    }
}
