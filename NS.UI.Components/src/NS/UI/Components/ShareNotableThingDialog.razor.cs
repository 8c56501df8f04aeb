/*
 * Runs a Blazor dialog where the user picks known contacts or types an email address or phone
 * number, then shares a notable thing with each chosen recipient through ShareCommands. The
 * selection list `_selectedContactFriendlyIDs` is the state shared by every handler. Each change
 * to it is followed by ComputeShareButtonEnabled, which toggles the share button's attributes.
 * ShareButtonClicked sends one share per recipient and shows an alert for each, then calls
 * CloseDialog. CloseDialog resets the selection, message and error, hides the dialog and raises
 * the close callbacks.
 */
using B3.Common.Logging;
using B3.Common.SessionState;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json.Linq;
using NS.Core.Model;
using NS.Core.Validators;
using NS.UI.DataAccess.Commands;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Popups;
using System.Net.Mail;

namespace NS.UI.Components;

public partial class ShareNotableThingDialog : ComponentBase
{
    [Inject] private AuthenticationStateProvider AuthenticationStateProvider { get; set; }
    [Inject] private IShareCommands ShareCommands { get; set; }
    [Inject] private IUserSessionState UserSessionState { get; set; }
    [Inject] private SfDialogService DialogService { get; set; }
    [Inject] private IErrorLogger ErrorLogger { get; set; }

    [Parameter] public bool IsVisible { get; set; }
    [Parameter] public EventCallback<bool> IsVisibleChanged { get; set; }
    [Parameter] public Guid CorrelationIDToShare { get; set; }
    [Parameter] public string ShareLinkURI { get; set; }
    [Parameter] public string TenantCode { get; set; }
    [Parameter] public string Title { get; set; }
    [Parameter] public EventCallback OnDialogClose { get; set; }

    private SfDialog _dialog;
    private SfComboBox<string, Contact> _comboBox;
    private string _comboValue;

    private Dictionary<string, Contact> _contactList;

    private List<string> _selectedContactFriendlyIDs;
    private string _addAMessage;

    private string _errorMessage;

    /// <summary>
    /// The getter hands back a fresh empty list when the field is null, so items added to that
    /// result are lost. Callers that add must first make sure the field itself is non-null. The
    /// setter keeps the share button state in step with the new list.
    /// </summary>
    private List<string> SelectedContactFriendlyIDs
    {
        get => _selectedContactFriendlyIDs ?? [];
        set
        {
            _selectedContactFriendlyIDs = value;
            ComputeShareButtonEnabled();
        }
    }

    protected override async Task OnParametersSetAsync()
    {
        try
        {
            _errorMessage = null;
            // Rebuilt on every parameter set, with new Guids each time. Each key equals its
            // contact's ContactFriendlyID, so a selected friendly ID can be looked up directly
            // when sharing.
            _contactList = new()
            {
                { $"Alex Sample (m+e)", new () {_id = Guid.NewGuid(),  FirstName = "Alex", LastName = "Sample", MobilePhone = "555-010-0001",
                        EmailAddress="alex@mail.example", ContactFriendlyID = $"Alex Sample (m+e)"} },
                { $"Sam Sample (phone)", new(){_id = Guid.NewGuid(),  FirstName = "Sam", LastName = "Sample", MobilePhone = "555-010-0002",
                        ContactFriendlyID = $"Sam Sample (phone)"} }
            };
        }
        catch (Exception ex)
        {
            _errorMessage = ex.Message;
            ErrorLogger.AddToErrorLog(ex, LogMetaData.Create(TenantCode));
        }
    }

    /// <summary>
    /// Starts with the "disabled" entry because nothing is selected on first render.
    /// </summary>
    private Dictionary<string, object> _shareButtonAttributes = new Dictionary<string, object>
    {
        {"disabled", "disabled"}
    };

    /// <summary>
    /// With at least one selection, the dictionary is emptied in place, which removes "disabled".
    /// Otherwise a new dictionary with "disabled" replaces it. For example, adding one contact
    /// gives Count 1, which clears it. Removing that contact gives Count 0, which disables the
    /// button again.
    /// </summary>
    private void ComputeShareButtonEnabled()
    {
        if (_selectedContactFriendlyIDs != null && _selectedContactFriendlyIDs.Count > 0)
        {
            _shareButtonAttributes.Clear();
            return;
        }
        _shareButtonAttributes = new Dictionary<string, object>
        {
            {"disabled", "disabled"}
        };
    }

    private async Task ShareButtonClicked()
    {
        try
        {
            _errorMessage = null;
            // With no selection nothing is sent, but the dialog is still closed.
            if (_selectedContactFriendlyIDs != null)
            {
                List<string> sentToContactFriendlyIDs = [];
                var authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
                var currentUserDisplayName = authState?.User?.Identity?.Name ?? "UNKNOWN";
                if (_contactList != null)
                {
                    // Selected IDs that match a known contact are shared using the full stored
                    // Contact record.
                    var contactsToSendFriendlyIDs = SelectedContactFriendlyIDs.Where(x => _contactList.ContainsKey(x));

                    foreach (var contactFriendlyID in contactsToSendFriendlyIDs)
                    {
                        await ShareCommands.Share(TenantCode, _contactList[contactFriendlyID], _addAMessage,
                            Title ?? "Some Thing",
                            currentUserDisplayName, ShareLinkURI, ShareTypes.NotableThing);
                        sentToContactFriendlyIDs.Add(contactFriendlyID);
                        await DialogService.AlertAsync($"'{contactFriendlyID}' will be notified", "Cheehoo!");
                    }
                }
                // The rest are free-text entries. Except also drops duplicates, so each typed
                // value is shared once.
                var contactsWithoutIdsFriendlyIDs = SelectedContactFriendlyIDs.Except(sentToContactFriendlyIDs);

                foreach (var contactFriendlyID in contactsWithoutIdsFriendlyIDs)
                {
                    string notifiedVia;
                    if (contactFriendlyID.Contains('@'))
                    {
                        notifiedVia = "email";
                        await ShareCommands.Share(TenantCode, new Contact() { EmailAddress = contactFriendlyID, ContactFriendlyID = contactFriendlyID },
                            _addAMessage, Title ?? "Some Thing",
                            currentUserDisplayName, ShareLinkURI, ShareTypes.NotableThing);
                    }
                    else
                    {
                        notifiedVia = "text message";
                        await ShareCommands.Share(TenantCode, new Contact() { MobilePhone = contactFriendlyID, ContactFriendlyID = contactFriendlyID },
                            _addAMessage, Title ?? "Some Thing",
                            currentUserDisplayName, ShareLinkURI, ShareTypes.NotableThing);
                    }
                    sentToContactFriendlyIDs.Add(contactFriendlyID);
                    await DialogService.AlertAsync($"'{contactFriendlyID}' will be notified via {notifiedVia}", "Cheehoo!");
                }
            }
            // Reached only if every share succeeded. If one throws, earlier recipients have
            // already been sent to, and the dialog stays open showing the error.
            await CloseDialog();
        }
        catch (Exception ex)
        {
            _errorMessage = ex.Message;
            ErrorLogger.AddToErrorLog(ex, LogMetaData.Create(TenantCode));
        }
    }

    /// <summary>
    /// Resetting through the property rather than the field also disables the share button again.
    /// </summary>
    private async Task CloseDialog()
    {
        try
        {
            _addAMessage = null;
            SelectedContactFriendlyIDs = null;
            _errorMessage = null;

            // The hide steps run only while visible. IsVisibleChanged supports two-way binding of
            // IsVisible. OnDialogClose is raised even when the dialog was already hidden.
            if (IsVisible)
            {
                IsVisible = false;
                await IsVisibleChanged.InvokeAsync(false);
                await _dialog.HideAsync();
            }
            await OnDialogClose.InvokeAsync();
        }
        catch (Exception ex)
        {
            _errorMessage = ex.Message;
            ErrorLogger.AddToErrorLog(ex, LogMetaData.Create(TenantCode));
        }
    }

    private void PopupClosed(ClosedEventArgs args)
    {
        // Clears any leftover typed combo text when the popup closes.
        _errorMessage = null;
        _comboValue = null;
    }

    private async Task CustomValueHandler(CustomValueSpecifierEventArgs<Contact> args)
    {
        try
        {
            _errorMessage = null;
            // Only text that passes the email or phone validator is accepted. Anything else sets
            // an error and adds nothing.
            if (RegexEmailValidator.IsValid(args.Text) || RegexPhoneValidator.IsValid(args.Text))
            {
                // Required because the property getter returns a throwaway list when the field is
                // null.
                _selectedContactFriendlyIDs ??= [];
                // A null Item means the typed text matched no known contact, so the raw text
                // itself becomes the friendly ID.
                if (args.Item == null)
                {
                    SelectedContactFriendlyIDs.Add(args.Text);
                }
                else
                {
                    if (!SelectedContactFriendlyIDs.Contains(args.Item.FriendlyID))
                        SelectedContactFriendlyIDs.Add(args.Item.FriendlyID);
                }

                // Clears the combo box so the next value can be typed.
                await _comboBox.ClearAsync();
                _comboValue = null;
            }
            else
            {
                _errorMessage = "Email or phone could not be validated";
                // The finally block still runs, so the button state and render refresh happen even
                // on rejected input.
                return;
            }
        }
        catch (Exception ex)
        {
            _errorMessage = ex.Message;
            ErrorLogger.AddToErrorLog(ex, LogMetaData.Create(TenantCode));
            return;
        }
        finally
        {
            ComputeShareButtonEnabled();
            // Forces a re-render, since the selection and error can change after an awaited call.
            StateHasChanged();
        }
    }

    private async Task ContactSelected(SelectEventArgs<Contact> arg)
    {
        try
        {
            _errorMessage = null;

            // The first selection goes through the setter to create the list. The return skips
            // resetting _comboValue, but finally still recomputes the button.
            if (_selectedContactFriendlyIDs == null)
            {
                SelectedContactFriendlyIDs = [arg.ItemData.FriendlyID];
                return;
            }
            else
            {
                // Duplicate picks are ignored, so each friendly ID appears at most once.
                if (!SelectedContactFriendlyIDs.Contains(arg.ItemData.FriendlyID))
                    SelectedContactFriendlyIDs.Add(arg.ItemData.FriendlyID);
            }
            _comboValue = null;
        }
        catch (Exception ex)
        {
            _errorMessage = ex.Message;
            ErrorLogger.AddToErrorLog(ex, LogMetaData.Create(TenantCode));
        }
        finally
        {
            ComputeShareButtonEnabled();
        }
    }

    /// <summary>
    /// Removes through the field, so the setter does not run. The finally block recomputes the
    /// button instead. The work is synchronous and returns a completed task.
    /// </summary>
    private Task ContactRemoved(string contactName)
    {
        try
        {
            _errorMessage = null;
            if (_selectedContactFriendlyIDs != null && _selectedContactFriendlyIDs.Contains(contactName))
            {
                _selectedContactFriendlyIDs.Remove(contactName);
            }
        }
        catch (Exception ex)
        {
            _errorMessage = ex.Message;
            ErrorLogger.AddToErrorLog(ex, LogMetaData.Create(TenantCode));
        }
        finally
        {
            ComputeShareButtonEnabled();
        }
        return Task.CompletedTask;
    }
}
