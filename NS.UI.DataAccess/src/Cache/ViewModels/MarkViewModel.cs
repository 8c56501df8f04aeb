/*
 * Cached read model of a mark tied to a notable thing, holding its friendly ID, title, type and
 * coordinates, with a page path built from the tenant code and entity ID.
 */
using NS.Core.Domain.Mark.Model;
using NS.Core.Domain.Mark.Model.ValueObjects;
using B3.Data.Core;
using Newtonsoft.Json;

namespace NS.UI.DataAccess.Cache.ViewModels;

    public sealed class MarkViewModel : PersistableEntity
    {
        public string MarkFriendlyID { get; set; }
        public string Title { get; set; }
        public MarkTypes Type { get; set; }
        public MarkCoordinates Coordinates { get; set; }
        public Guid RelatedNotableThingID { get; set; }

        public string GetPageURL(string tenantCode)
        {
            return $"/app/{tenantCode}/SiteMarkNotes/{_id}";
        }
    }
