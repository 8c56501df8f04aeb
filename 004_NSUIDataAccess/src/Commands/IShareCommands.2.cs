using NS.Core.Model;

namespace NS.UI.DataAccess.Commands;

    public interface IShareCommands
    {
        /// <summary>
        /// Sends a share link to one contact, with sender name and message.
        /// </summary>
        Task Share(string tenantCode, Contact contact, string message, string title, string currentUserDisplayName, string shareLinkURI,
            ShareTypes shareType);
    }
