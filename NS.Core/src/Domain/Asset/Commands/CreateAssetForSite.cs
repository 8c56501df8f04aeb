/*
 * Carries the input for creating a site asset: the related notable thing, title, optional
 * description and friendly-ID prefix, coordinates, display icon, status type friendly ID and
 * owner. Asset.Handle copies it field by field into an AssetForSiteCreated event.
 */
using B3.CQRS.Core.Base;
using NS.Core.Domain.Asset.Model.ValueObjects;

namespace NS.Core.Domain.Asset.Commands
{
    public class CreateAssetForSite: DomainCommand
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
