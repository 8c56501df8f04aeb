/*
 * Contract for sending a tenant's share of a link, with a message, to a contact.
 */
using NS.Core.Model;

namespace NS.UI.DataAccess.Commands;

public interface IShareCommands
{
    Task Share(string tenantCode, Contact contact, string message, string title, string currentUserDisplayName, string shareLinkURI, ShareTypes shareType);
}
