/*
 * Creates a site mark for a notable thing from a dialog. A parent calls OpenDialog with the
 * thing's ID, title and coordinates, and the user picks a mark type. Saving sends a create-mark
 * command, reads the mark back by ID, then sends a command creating a note stream for it under the
 * same aggregate ID. On success the dialog hides and OnDialogClose receives the new mark. Failures
 * set _errorMessage and are logged with the tenant code.
 */
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Options;
using NS.Core.Configuration;
using NS.Core.Domain.Mark.Commands;
using NS.Core.Domain.Mark.Model;
using NS.Core.Domain.Mark.Model.ValueObjects;
using NS.Core.Domain.Mark.ReadModel;
using NS.Core.Domain.NoteStream.Commands;
using NS.UI.DataAccess.Commands;
using NS.UI.DataAccess.Queries;
using NS.UI.DataAccess.Queries.UIQueries;
using NS.UI.DataAccess.Commands.UICommands;
using NS.UI.DataAccess.Cache.ViewModels;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using B3.Common.Logging;
using System.Linq.Expressions;

namespace NS.UI.Components
{
    public partial class AddNewMarkDialog
    {
        private Boolean _isVisible;
        /// <summary>
        /// Set by OpenDialog together with the next two fields and read by CreateNewMark, so
        /// OpenDialog must run before a save.
        /// </summary>
        private Guid _relatedNotableThingID;
        private String _relatedNotableThingTitle;
        private MarkCoordinates _markCoordinates;
        /// <summary>
        /// A null title falls back to "Site Mark" when the command is built.
        /// </summary>
        private String _title;
        /// <summary>
        /// Changed by the four selection handlers at the end of the class; GetButtonStyle
        /// highlights whichever type is held here.
        /// </summary>
        private MarkTypes _selectedMarkType = MarkTypes.InfoMark;
        private SfDialog _dialog;
        /// <summary>
        /// Null means no error; cleared at the start of a save, a close and each type selection.
        /// </summary>
        private String? _errorMessage;
        private NoteClientAppConfiguration _clientAppConfiguration;
        private Boolean _isDebugMode;

        [Inject] private ISiteMarkUIQueries MarkQueries { get; set; }
        [Inject] private IOptionsSnapshot<NoteClientAppConfiguration> NoteClientAppConfigurationSnapshot { get; set; }
        [Inject] private INoteStreamUICommands NoteStreamCommands { get; set; }
        [Inject] private IMarkUICommands MarkCommands { get; set; }
        [Inject] private IErrorLogger ErrorLogger { get; set; }

        [EditorRequired, Parameter] public String TenantCode { get; set; }
        [Parameter] public EventCallback<MarkViewModel> OnDialogClose { get; set; }

        protected override void OnInitialized()
        {
            // Configuration is read once per component instance, so the debug flag does not follow
            // later changes while the dialog lives.
            _clientAppConfiguration = NoteClientAppConfigurationSnapshot.Get("");
            _isDebugMode = _clientAppConfiguration.DebugMode;
        }

        /// <summary>
        /// Highlights only the button matching the current type, e.g. with InfoMark selected only
        /// the InfoMark button gets the background colour.
        /// </summary>
        private String GetButtonStyle(MarkTypes buttonType)
        {
            if (_selectedMarkType != buttonType)
            {
                return "";
            }
            return "background-color: #C2CFE0;";
        }

        public void OpenDialog(Guid notableThingID, String notableThingTitle, MarkCoordinates markCoordinates)
        {
            _relatedNotableThingID = notableThingID;
            _relatedNotableThingTitle = notableThingTitle;
            _markCoordinates = markCoordinates;
            _isVisible = true;
            // The caller's render does not reach this dialog when its parameters are unchanged.
            StateHasChanged();
        }

        /// <summary>
        /// A null result from CreateNewMark shows a message and keeps the dialog open; an exception
        /// shows its message and is logged.
        /// </summary>
        private async Task SaveButtonClicked()
        {
            try
            {
                _errorMessage = null;
                var siteMark = await CreateNewMark();

                if (siteMark == null)
                {
                    _errorMessage = "Could not create site mark.";
                    return;
                }

                // CloseDialog catches its own exceptions, so a failure while closing is not
                // reported as a failed save.
                await CloseDialog(siteMark);
            }
            catch (Exception exception)
            {
                _errorMessage = exception.Message;
                ErrorLogger!.AddToErrorLog(exception, LogMetaData.Create(TenantCode));
            }
        }

        private async Task<MarkViewModel> CreateNewMark()
        {
            // One ID serves as the aggregate ID of both the mark and its note stream, and is used
            // to read the mark back.
            Guid newMarkAndNoteStreamID = Guid.NewGuid();

            CreateMarkForNotableThing createMarkForNotableThingCommand = new CreateMarkForNotableThing()
            {
                ID = Guid.NewGuid(),
                AggregateID = newMarkAndNoteStreamID,
                Coordinates = _markCoordinates,
                CreatedBy = "Test",
                FriendlyIDPrefix = _relatedNotableThingTitle.Pascalize(),
                Title = _title ?? "Site Mark",
                Type = _selectedMarkType,
                RelatedNotableThingID = _relatedNotableThingID,
                OwnedBy = "Test"
            };

            await MarkCommands.SendCreateMarkForNotableThingCommand(TenantCode, createMarkForNotableThingCommand);
            MarkViewModel? siteMark = await MarkQueries.GetByID(TenantCode, newMarkAndNoteStreamID);
            // A mark not yet readable back is reported by SaveButtonClicked.
            if (siteMark == null)
            {
                return null;
            }

            // Friendly ID and title come from the read-back mark, which is why this command runs
            // only after the mark was found.
            await NoteStreamCommands.SendCreateNoteStreamForMarkCommand(TenantCode, new CreateNoteStreamForMark()
            {
                ID = Guid.NewGuid(),
                AggregateID = newMarkAndNoteStreamID,
                TenantCode = TenantCode,
                CreatedBy = "test",
                MarkID = siteMark._id,
                MarkFriendlyID = siteMark.MarkFriendlyID,
                MarkTitle = siteMark.Title
            });

            return siteMark;
        }

        private async Task CloseDialog(MarkViewModel? siteMark = null)
        {
            try
            {
                _errorMessage = null;

                // Guards against hiding an already hidden dialog; OnDialogClose is still raised
                // either way.
                if (_isVisible)
                {
                    _isVisible = false;
                    await _dialog.HideAsync();
                }

                // Receives null when CloseDialog is called without a mark.
                await OnDialogClose.InvokeAsync(siteMark);
            }
            catch (Exception exception)
            {
                _errorMessage = exception.Message;
                ErrorLogger!.AddToErrorLog(exception, LogMetaData.Create(TenantCode));
            }
        }

        private void RedXSelected()
        {
            _errorMessage = null;
            _selectedMarkType = MarkTypes.RedX;
        }

        private void GreenCheckSelected()
        {
            _errorMessage = null;
            _selectedMarkType = MarkTypes.GreenCheckMark;
        }

        private void InfoIconSelected()
        {
            _errorMessage = null;
            _selectedMarkType = MarkTypes.InfoMark;
        }

        private void QuestionMarkSelected()
        {
            _errorMessage = null;
            _selectedMarkType = MarkTypes.QuestionMark;
        }
    }
}
