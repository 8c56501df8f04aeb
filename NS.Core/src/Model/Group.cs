/*
 * Defines a tenant-scoped group that may sit under a parent group. Its Title is computed from the
 * friendly ID and is left out of JSON.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Humanizer;
using B3.Data.Core;
using B3.Data.Core.DapperContrib;
using Newtonsoft.Json;

namespace NS.Core.Model
{
    public sealed class Group : PersistableEntity
    {
        [Required, ExplicitKey]
        public override Guid _id { get; set; }

        protected override Func<string> FriendlyIDFunc => () => this.GroupFriendlyID;

        public required string GroupFriendlyID { get; set; }
        [Required]
        public string TenantCode { get; set; }

        /// <summary>
        /// The null-conditional returns null instead of calling Titleize when GroupFriendlyID is
        /// null.
        /// </summary>
        [JsonIgnore, Computed]
        public string Title => this.GroupFriendlyID?.Titleize();

        /// <summary>
        /// Null means the group has no parent.
        /// </summary>
        public Guid? ParentGroupID { get; set; }

        public string CreatedBy { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? DateUpdated { get; set; }
    }

}
