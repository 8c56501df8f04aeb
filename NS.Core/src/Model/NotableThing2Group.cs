/*
 * Links one Group to one NotableThing by their IDs, so a thing can belong to many groups and a
 * group can hold many things.
 */
using System;
using System.ComponentModel.DataAnnotations;
using B3.Data.Core;
using B3.Data.Core.DapperContrib;

namespace NS.Core.Model
{
    public sealed class NotableThing2Group : PersistableEntity
    {
        [Required, ExplicitKey]
        public override Guid _id { get; set; }

        public Guid GroupID { get; set; }
        public Guid NotableThingID { get; set; }

        /// <summary>
        /// The ID is built from both keys, for example "group{GroupID}-thing{NotableThingID}".
        /// </summary>
        protected override Func<string> FriendlyIDFunc => () => $"group{GroupID}-thing{NotableThingID}";
    }
}
