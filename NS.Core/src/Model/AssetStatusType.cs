/*
 * Describes one status that an asset can take. It carries a display colour, a default flag and a
 * sort position, and is persisted as a PersistableEntity keyed by a Guid, with its friendly
 * identifier taken from AssetStatusTypeFriendlyID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using B3.Data.Core;
using B3.Data.Core.DapperContrib;


namespace NS.Core.Model
{
    public class AssetStatusType : PersistableEntity
    {
        //------------------------------------------------------------------------------
        [Required, ExplicitKey]
        public override Guid _id { get; set; }

        /// <summary>
        /// Supplies the friendly identifier from AssetStatusTypeFriendlyID; ToString returns the
        /// base class's FriendlyID.
        /// </summary>
        protected override Func<string> FriendlyIDFunc => () => this.AssetStatusTypeFriendlyID;

        public required string AssetStatusTypeFriendlyID { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Stored as a plain string; no hex format is checked here.
        /// </summary>
        public string ColorHex { get; set; }
        /// <summary>
        /// Nothing in this class stops more than one status from being marked default.
        /// </summary>
        public required bool IsDefault { get; set; }
        public required int SortOrderNumber { get; set; }

        public required DateTime DateCreated { get; set; }
        /// <summary>
        /// Null means no update time is recorded.
        /// </summary>
        public DateTime? DateUpdated { get; set; }


        //------------------------------------------------------------------------------
        public override string ToString()
        {
            return FriendlyID;
        }
    }
}
