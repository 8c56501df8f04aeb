/*
 * Holds a person's name, email address and mobile phone as a persisted entity. DisplayName chooses
 * a readable label from those fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using B3.Data.Core;
using B3.Data.Core.DapperContrib;

namespace NS.Core.Model
{
    public class Contact : PersistableEntity
    {
        [Required, ExplicitKey]
        public override Guid _id { get; set; }

        protected override Func<string> FriendlyIDFunc => () => this.ContactFriendlyID;

        public required string ContactFriendlyID { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string MobilePhone { get; set; }

        /// <summary>
        /// With FirstName "Ana" and LastName null, the result is "Ana "; Trim then gives "Ana".
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Uses the email only when both name parts are null or empty, so the result can be
                // null if EmailAddress is also null.
                if (!string.IsNullOrEmpty(FirstName) || !string.IsNullOrEmpty(LastName))
                    return $"{FirstName} {LastName}".Trim();
                else
                    return EmailAddress;
            }
        }
    }
}
