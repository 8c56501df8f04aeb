/*
 * Code-behind for a Blazor dialog that lets the signed-in user pick recipients and share a link
 * with them. Recipients are kept as friendly-ID strings: picking a contact from the combo box or
 * typing a valid email or phone adds one, removing a chip drops one, and each change recomputes
 * whether the Share button is enabled. On Share, each recipient gets one call to IShareCommands,
 * then the dialog resets its state and tells the parent it closed. Each handler catches its own
 * exceptions, shows the message through _errorMessage and logs it with the tenant code.
 */
using B3.CQRS.Core;
using B3.Data.Core;
using B3.UI.Components.Basic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NS.Core.Model;
using NS.Core.Validators;
using NS.UI.DataAccess.Commands;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Popups;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GALVETIX.UI.Components
{
    public partial class ShareMarkDialog
    {
        /// <summary>
        /// Splatted onto the Share button as attributes: a "disabled" entry keeps it disabled, and
        /// an empty dictionary enables it. It starts disabled because nothing is selected yet.
        /// </summary>
        private Dictionary< string, object > _shareButtonAttributes = new Dictionary<string, object>() { { "disabled", "disabled" } };

        [Inject]
        private AuthenticationStateProvider AuthenticationStateProvider { get; set; } = null!;

        [Inject]
        private IShareCommands ShareCommands { get; set; } = null!;

        [Inject]
        private B3.Common.SessionState.IUserSessionState UserSessionState { get; set; } = null!;

        [Inject]
        private SfDialogService DialogService { get; set; } = null!;

        [Inject]
        private B3.Common.Logging.IErrorLogger ErrorLogger { get; set; } = null!;

        [Parameter]
        public bool IsVisible { get; set; }

        [Parameter]
        public EventCallback<bool> IsVisibleChanged { get; set; }

        [Parameter]
        public Guid CorrelationIDToShare { get; set; }

        [Parameter]
        public string? ShareLinkURI { get;set; }

        [Parameter]
        public string TenantCode { get; set; } = null!;

        [Parameter]
        public string? Title { get; set; }

        [Parameter]
        public EventCallback OnDialogClose { get; set; }

        private SfDialog _dialog = null!;
        private SfComboBox< string, Contact > _comboBox = null!;
        private string? _comboValue;
        private Dictionary<string, Contact>? _contactList;
        private List<string>? _selectedContactFriendlyIDs;
        /// <summary>
        /// The getter never returns null, but while the backing field is null it hands out a new
        /// list that is not stored, so items added to it are lost. That is why callers create the
        /// field first. The setter also recomputes the Share button state.
        /// </summary>
        private List<string> SelectedContactFriendlyIDs 
        { 
            get
            { 
                return _selectedContactFriendlyIDs ?? new List<string>();
                
            }
            set 
            { 
                _selectedContactFriendlyIDs = value;
                ComputeShareButtonEnabled();
            }
        }
        private string? _addAMessage;
        private string? _errorMessage;

        /// <summary>
        /// Rebuilds the contact dictionary every time parameters are set, with fresh Guids each
        /// time. It is keyed by ContactFriendlyID so that ShareButtonClicked can map a selected ID
        /// back to its full Contact.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            try
            {
                _errorMessage = null;

                _contactList = new Dictionary<string, Contact>
                {
                    {
                        "Alex Sample (m+e)",
                        new Contact
                        {
                            _id = Guid.NewGuid(),
                            FirstName = "Alex",
                            LastName = "Sample",
                            MobilePhone = "555-010-0001",
                            EmailAddress = "alex@mail.example",
                            ContactFriendlyID = "Alex Sample (m+e)",
                        }
                    },
                    {
                        "Jamie Sample (phone)",
                        new Contact
                        {
                            _id = Guid.NewGuid(),
                            FirstName = "Jamie",
                            LastName = "Sample",
                            MobilePhone = "555-010-0002",
                            ContactFriendlyID = "Jamie Sample (phone)"
                        }
                    }
                };
            }
            catch (Exception e)
            {
                _errorMessage = e.Message;
                ErrorLogger.AddToErrorLog(e, B3.Common.Logging.LogMetaData.Create(TenantCode));
            }
        }

        /// <summary>
        /// The button is enabled only when at least one ID is selected. Removing the last of a
        /// single selected ID leaves Count at 0, which puts the "disabled" entry back.
        /// </summary>
        private void ComputeShareButtonEnabled()
        {
            if ((_selectedContactFriendlyIDs != null) && (_selectedContactFriendlyIDs.Count > 0))
            {
                _shareButtonAttributes.Clear();
            }
            else
            {
                _shareButtonAttributes = new Dictionary<string, object>() { { "disabled", "disabled" } };
            }
        }

        /// <summary>
        /// Sends in two passes: first IDs that match keys in the contact dictionary, then every
        /// remaining ID, treated as typed-in email or phone. Each share waits for its alert before
        /// the next one starts. If a send throws, the later recipients are skipped and the dialog
        /// stays open with the error shown. With no selection it goes straight to CloseDialog.
        /// </summary>
        private async Task ShareButtonClicked()
        {
            try
            {
                _errorMessage = null;

                if (_selectedContactFriendlyIDs != null)
                {
                    List<string> sentToContactFriendlyIDs = new List<string>();

                    AuthenticationState? authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
                    // Falls back to "UNKNOWN" when there is no authentication state or no identity
                    // name.
                    string currentUserDisplayName = authState?.User?.Identity?.Name ?? "UNKNOWN";

                    // Check if the selected entry is a name in the contact list
                    if (_contactList != null)
                    {
                        // Filtering on ContainsKey lets the indexer below run without a
                        // missing-key exception.
                        foreach (string contactFriendlyID in SelectedContactFriendlyIDs.Where(x => _contactList.ContainsKey(x)))
                        {
                            await ShareCommands.Share(TenantCode, _contactList[contactFriendlyID], _addAMessage, Title ?? "Site Mark", currentUserDisplayName, ShareLinkURI, ShareTypes.SiteMark);
                            sentToContactFriendlyIDs.Add(contactFriendlyID);
                            await DialogService.AlertAsync($"'{contactFriendlyID}' will be notified", "Cheehoo!");
                        }
                    }

                    // Any composed (+) contacts that weren't selected from the contact list?
                    foreach (string contactFriendlyID in SelectedContactFriendlyIDs.Except(sentToContactFriendlyIDs))
                    {
                        // Assume a composed email or phone contact
                        string notifiedVia;
                        // Only the presence of '@' decides the channel. For example, a selection
                        // of one dictionary name plus one typed entry with '@' and one typed
                        // number sends the name in the first pass, then email for the '@' entry
                        // and a text message for the number. Except also drops duplicate IDs in
                        // this pass.
                        if (contactFriendlyID.Contains("@"))
                        {
                            notifiedVia = "email";
                            await ShareCommands.Share(TenantCode, new Contact { EmailAddress = contactFriendlyID, ContactFriendlyID = contactFriendlyID }, _addAMessage, Title ?? "Some Thing", currentUserDisplayName, ShareLinkURI, ShareTypes.SiteMark);

                        }
                        else
                        {
                            // Assume SMS
                            notifiedVia = "text message";
                            await ShareCommands.Share(TenantCode, new Contact { MobilePhone = contactFriendlyID, ContactFriendlyID = contactFriendlyID }, _addAMessage, Title ?? "Some Thing", currentUserDisplayName, ShareLinkURI, ShareTypes.SiteMark);
                        }

                        sentToContactFriendlyIDs.Add(contactFriendlyID);
                        await DialogService.AlertAsync($"'{contactFriendlyID}' will be notified via {notifiedVia}", "Cheehoo!");
                    }
                }

                await CloseDialog();
            }
            catch (Exception e)
            {
                _errorMessage = e.Message;
                ErrorLogger.AddToErrorLog(e, B3.Common.Logging.LogMetaData.Create(TenantCode));
            }
        }

        /// <summary>
        /// Clears message, selection and error before hiding. When visible, it updates the local
        /// flag, raises IsVisibleChanged for two-way binding and hides the dialog. OnDialogClose is
        /// raised whether or not the dialog was visible.
        /// </summary>
        private async Task CloseDialog()
        {
            try
            {
                _addAMessage = null;
                // Clearing the selection to null hides the recipient list in the markup, and the
                // property disables the Share button again.
                SelectedContactFriendlyIDs = null;
                _errorMessage = null;
                
                if (IsVisible == true)
                {
                    IsVisible = false;
                    await IsVisibleChanged.InvokeAsync(false);
                    await _dialog.HideAsync();
                }

                await OnDialogClose.InvokeAsync();
            }
            catch (Exception e)
            {
                _errorMessage = e.Message;
                ErrorLogger.AddToErrorLog(e, B3.Common.Logging.LogMetaData.Create(TenantCode));
            }
        }

        /// <summary>
        /// Runs when the user types a value that is not in the list. It accepts the text only if it
        /// passes the email or phone regex. The backing field is created directly because the
        /// getter's temporary empty list would not keep the added item.
        /// </summary>
        private async Task CustomValueHandler(CustomValueSpecifierEventArgs<Contact> args)
        {
            try
            {
                _errorMessage = null;

                if (RegexEmailValidator.IsValid(args.Text) || RegexPhoneValidator.IsValid(args.Text))
                {
                    if (_selectedContactFriendlyIDs == null)
                    {
                        _selectedContactFriendlyIDs = new List<string>();
                    }

                    if (args.Item == null)
                    {
                        // Raw typed text is added without a duplicate check, unlike the
                        // matched-item branch below.
                        SelectedContactFriendlyIDs.Add(args.Text);
                    }
                    else if (!SelectedContactFriendlyIDs.Contains(args.Item.FriendlyID))
                    {
                        SelectedContactFriendlyIDs.Add(args.Item.FriendlyID);
                    }

                    // Clears the combo input after a valid entry so the next recipient can be
                    // typed.
                    await _comboBox.ClearAsync();
                    _comboValue = null;
                }
                else
                {
                    _errorMessage = $"Email or phone could not be validated";
                }
            }
            catch (Exception e)
            {
                _errorMessage = e.Message;
                ErrorLogger.AddToErrorLog(e, B3.Common.Logging.LogMetaData.Create(TenantCode));
            }
            finally
            {
                // Adding through the getter mutates the list without going through the setter, so
                // button state is recomputed here and a render is requested explicitly.
                ComputeShareButtonEnabled();
                StateHasChanged();
            }
        }

        /// <summary>
        /// The first selection assigns a new list through the setter. Later selections add in
        /// place, skipping duplicates, and rely on the finally block to refresh the button.
        /// </summary>
        private async Task ContactSelected(SelectEventArgs<Contact> arg)
        {
            try
            {
                _errorMessage = null;

                if (_selectedContactFriendlyIDs == null)
                {
                    SelectedContactFriendlyIDs = new List<string>() { arg.ItemData.FriendlyID };
                }
                else
                {
                    if (!SelectedContactFriendlyIDs.Contains(arg.ItemData.FriendlyID))
                    {
                        SelectedContactFriendlyIDs.Add(arg.ItemData.FriendlyID);
                    }
                }

                _comboValue = null;
            }
            catch (Exception e)
            {
                _errorMessage = e.Message;
                ErrorLogger.AddToErrorLog(e, B3.Common.Logging.LogMetaData.Create(TenantCode));
            }
            finally
            {
                ComputeShareButtonEnabled();
            }
        }

        /// <summary>
        /// Synchronous handler that returns a completed task. It removes the first matching ID, if
        /// any, and rechecks the button so it disables when the list becomes empty.
        /// </summary>
        private Task ContactRemoved(string contactName)
        {
            try
            {
                _errorMessage = null;

                if ((_selectedContactFriendlyIDs != null) && _selectedContactFriendlyIDs.Contains(contactName))
                {
                    _selectedContactFriendlyIDs.Remove(contactName);
                }
            }
            catch (Exception e)
            {
                _errorMessage = e.Message;
                ErrorLogger.AddToErrorLog(e, B3.Common.Logging.LogMetaData.Create(TenantCode));
            }
            finally
            {
                ComputeShareButtonEnabled();
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Closing the dropdown popup clears the error and the combo text but keeps the selected
        /// recipients.
        /// </summary>
        private void PopupClosed(ClosedEventArgs args)
        {
            _errorMessage = null;
            _comboValue = null;
        }
    }
}
