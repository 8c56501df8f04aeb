/*
 * Describes a tenant-owned item with a type, an image URI, tags, archive and sort fields, and
 * creator and owner names. JSON attributes control how its enum, tags and computed title are
 * serialized.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Humanizer;
using B3.Data.Core;
using B3.Data.Core.DapperContrib;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using B3.Data.Core.Adapters;

namespace NS.Core.Model
{
    public class NotableThing : PersistableEntity
    {
        //------------------------------------------------------------------------------
        [Required, ExplicitKey]
        public override Guid _id { get; set; }

        /// <summary>
        /// Supplies the friendly identifier that the base class exposes.
        /// </summary>
        protected override Func<string> FriendlyIDFunc => () => this.NotableThingFriendlyID;

        public required string NotableThingFriendlyID { get; set; }
        [Required]
        public string TenantCode { get; set; }
        /// <summary>
        /// Derived from the friendly ID on each read, and excluded from JSON.
        /// </summary>
        [JsonIgnore, Computed]
        public string Title => this.NotableThingFriendlyID.Titleize();

        /// <summary>
        /// Nullable, so an item can have no sort position at all.
        /// </summary>
        public int? SortOrder { get; set; }
        public bool IsArchived { get; set; }

        /// <summary>
        /// Serializes the enum as its member name rather than its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public NotableThingTypes NotableThingType { get; set; }

        public string ImageURI { get; set; }
        public bool HasUserDefinedEventStream { get; set; }

        /// <summary>
        /// Tags go through a custom converter from B3.Data.Core.Adapters instead of the default
        /// array handling.
        /// </summary>
        [JsonConverter(typeof(JsonStringToNullableTypeConverter<string[]>))]
        public string[] Tags { get; set; }

        public string CreatedBy { get; set; }
        /// <summary>
        /// Kept separate from CreatedBy, so the owner can differ from the creator.
        /// </summary>
        public string OwnedBy { get; set; }

        public DateTime DateCreated { get; set; }
        public DateTime? DateUpdated { get; set; }
    }
}
