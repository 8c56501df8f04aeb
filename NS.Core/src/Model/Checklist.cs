/*
 * Stores a checklist for one tenant and one related record. Its items are grouped by name in a
 * dictionary, and each item holds a description, a checked flag and a sort number. Only Checklist
 * is a PersistableEntity; ChecklistItem values live inside it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using B3.Data.Core;
using B3.Data.Core.DapperContrib;

namespace NS.Core.Model
{
    public class Checklist : PersistableEntity
    {
        [Required, ExplicitKey]
        public override Guid _id { get; set; }

        protected override Func<string> FriendlyIDFunc => () => this.ChecklistFriendlyID;

        /// <summary>
        /// The C# required modifier forces object initializers to set this value.
        /// </summary>
        public required string ChecklistFriendlyID { get; set; }
        [Required]
        public string TenantCode { get; set; }
        public string ChecklistType { get; set; }
        /// <summary>
        /// Not nullable, so an unset value is Guid.Empty rather than null.
        /// </summary>
        public Guid RelatedRecordID { get; set; }

        public DateTime ForStartDate { get; set; }


        /// <summary>
        /// Items keyed by group name. The group name is the dictionary key - no stored label on the value.
        /// </summary>
        public Dictionary<string, ChecklistItem[]> ChecklistItemsByGroup { get; set; }


        /// <summary>
        /// DateUpdated is not nullable here, unlike the other entities, so an unset value is
        /// DateTime.MinValue.
        /// </summary>
        public DateTime DateCreated { get; set; }
        public string CreatedBy { get; set; }
        public DateTime DateUpdated { get; set; }
    }

    /// <summary>
    /// Has no key of its own and exists only as an element of a group's array.
    /// </summary>
    public class ChecklistItem
    {
        public string ItemDescription { get; set; }
        public bool IsChecked { get; set; }
        /// <summary>
        /// Only stored here; nothing in this class orders the items by it.
        /// </summary>
        public int SortOrder { get; set; }
    }
}
