/*
 * Cached read model of a notable thing, built either by copying a NotableThing or through the
 * parameterless constructor. It carries helpers that build in-app page paths from the tenant code
 * and the entity ID.
 */
using B3.Data.Core;
using Humanizer;
using NS.Core.Model;
using Newtonsoft.Json;

namespace NS.UI.DataAccess.Cache.ViewModels;

    public sealed class NoteThingViewModel : PersistableEntity
    {
        public string TenantCode { get; set; }
        public string FriendlyID { get; set; }
        public NotableThingTypes NotableThingType { get; set; }
        [JsonIgnore]
        public string Title { get => FriendlyID.Titleize(); }
        public DateTime DateCreated { get; set; }
        public DateTime? DateUpdated { get; set; }
        public bool HasUserDefinedEventStream { get; set; }
        public string OwnedBy { get; set; }
        public string ImageURI { get; set; }
        /// <summary>
        /// Holds a placeholder value when the parameterless constructor is used. The copying
        /// constructor overwrites it with the source's CreatedBy.
        /// </summary>
        public string CreatedBy { get; set; } = "todo";

        public NoteThingViewModel()
        {

        }

        public NoteThingViewModel(NotableThing thing)
        {
            _id = thing._id;
            TenantCode = thing.TenantCode;
            NotableThingType = thing.NotableThingType;
            DateCreated = thing.DateCreated;
            DateUpdated = thing.DateUpdated;
            ImageURI = thing.ImageURI;
            HasUserDefinedEventStream = thing.HasUserDefinedEventStream;
            OwnedBy = thing.OwnedBy;
            FriendlyID = thing.FriendlyID;
            CreatedBy = thing.CreatedBy;
        }

        public string GetPageURL()
        {
            // An image URI chooses the site page, and a null or empty one chooses the simple page.
            // For example, tenant "t1" with no image gives "/app/t1/SimpleThing/" followed by the
            // ID.
            return string.IsNullOrEmpty(ImageURI)
                ? $"/app/{TenantCode}/SimpleThing/{_id}"
                : $"/app/{TenantCode}/SiteThing/{_id}";
        }

        public string GetNotesPageURL()
        {
            return $"/app/{TenantCode}/NotableThingNotes/{_id}";
        }

        public static string GetSiteThingPageURL(string tenantCode, Guid notableThingID)
        {
            return $"/app/{tenantCode}/SiteThing/{notableThingID}";
        }
    }
