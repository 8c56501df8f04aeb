/*
 * Read-model row for a site asset. SiteAssetWriterHandler writes it from a rehydrated Asset plus
 * its status type's friendly ID and color.
 */
using B3.Data.Core;
using B3.Data.Core.Adapters;
using B3.Data.Core.DapperContrib;
using Newtonsoft.Json;
using NS.Core.Domain.Asset.Model.ValueObjects;
using System.ComponentModel.DataAnnotations;

namespace NS.Core.Domain.Asset.ReadModel
{
    public class SiteAsset : PersistableEntity
    {
        /// <summary>
        /// The key value is supplied by code. The handler sets it to the asset's aggregate ID, so
        /// every upsert for that asset targets the same row.
        /// </summary>
        [ExplicitKey]
        public override Guid _id { get; set; }

        /// <summary>
        /// The entity's friendly ID is the asset friendly ID.
        /// </summary>
        protected override Func<string> FriendlyIDFunc => () => SiteAssetFriendlyID;

        public required string SiteAssetFriendlyID { get; set; }
        public Guid AssetNoteStreamID { get; set; }
        public Guid RelatedNotableThingID { get; set; }
        [Required]
        public required string Title { get; set; }
        public string? Description { get; set; }
        public required bool IsActive { get; set; }
        public required string AssetDisplayIcon { get; set; }
        public required string AssetStatusTypeFriendlyID { get; set; }
        public string? AssetStatusColor { get; set; }
        /// <summary>
        /// Coordinates go through JsonStringToTypeConverter instead of the default JSON handling.
        /// </summary>
        [JsonConverter(typeof(JsonStringToTypeConverter<AssetCoordinates>))]
        public AssetCoordinates Coordinates { get; set; }
        public string? CreatedBy { get; set; }
        public string? OwnedBy { get; set; }
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// Set from the Created time of the last event in the asset's stream.
        /// </summary>
        public DateTime? DateUpdated { get; set; }
    }
}
