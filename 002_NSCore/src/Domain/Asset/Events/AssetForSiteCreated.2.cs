using B3.CQRS.Core.Base;
using NS.Core.Domain.Asset.Model.ValueObjects;

namespace NS.Core.Domain.Asset.Events;

/// <summary>
/// Event raised for a created asset. It repeats the command fields and adds CreatedBy.
/// </summary>
public class AssetForSiteCreated : DomainEvent
{
    public string Title { get; set; }
    public string Description { get; set; }
    public Guid RelatedNotableThingID { get; set; }
    public string AssetDisplayIcon { get; set; }
    public string AssetStatusTypeFriendlyID { get; set; }
    public string FriendlyIDPrefix { get; set; }
    public AssetCoordinates Coordinates { get; set; }
    public string OwnedBy { get; set; }
    public string CreatedBy { get; set; }
}
