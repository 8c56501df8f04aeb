using B3.CQRS.Core.Base;
using NS.Core.Domain.Asset.Model.ValueObjects;

namespace NS.Core.Domain.Asset.Commands;

/// <summary>
/// Command to create an asset tied to an existing notable thing. It carries no CreatedBy, unlike
/// the event it leads to.
/// </summary>
public class CreateAssetForSite : DomainCommand
{
    public string Title { get; set; }
    public string Description { get; set; }
    public Guid RelatedNotableThingID { get; set; }
    public string AssetDisplayIcon { get; set; }
    public string AssetStatusTypeFriendlyID { get; set; }
    public string FriendlyIDPrefix { get; set; }
    public AssetCoordinates Coordinates { get; set; }
    public string OwnedBy { get; set; }
}
