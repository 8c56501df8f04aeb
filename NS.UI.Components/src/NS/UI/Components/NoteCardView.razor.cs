using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Options;
using NS.Core.Configuration;
using NS.Core.Domain.NoteStream.Model.Parts;
using NS.Core.Domain.Services;

namespace NS.UI.Components;

/// <summary>
/// One note on a timeline: its subject, content, date and attachments, with the caller's controls
/// placed above and below.
/// </summary>
public partial class NoteCardView : ComponentBase
{
    [Inject] private IOptionsSnapshot<NoteClientAppConfiguration> NoteClientAppConfigurationSnapshot { get; set; }

    [EditorRequired, Parameter] public Note Note { get; set; }
    /// <summary>
    /// Shows only the first line of the content.
    /// </summary>
    [Parameter] public bool IsCompact { get; set; }
    [Parameter] public bool IsSubjectHidden { get; set; }
    /// <summary>
    /// Hides the attachments.
    /// </summary>
    [Parameter] public bool AreDetailsHidden { get; set; }
    [Parameter] public bool ShowTimeOfDay { get; set; }
    /// <summary>
    /// The hide button shows only when a callback is given.
    /// </summary>
    [Parameter] public EventCallback OnHideEventCallback { get; set; }
    [Parameter] public bool ShowEditEventButton { get; set; }
    [Parameter] public EventCallback OnEditEventCallback { get; set; }
    [Parameter] public RenderFragment TopPlaceholder { get; set; }
    [Parameter] public RenderFragment BottomPlaceholder { get; set; }

    /// <summary>
    /// The note's UTC creation time in the configured zone.
    /// </summary>
    private string FormatCreated()
        => Note.DateCreated.ToUsersLocalTime(NoteClientAppConfigurationSnapshot.Value.TimeZoneName)
            .ToString(ShowTimeOfDay ? "ddd M/d/yy, h:mm tt" : "ddd M/d/yy");

    private static string FirstLine(string content)
        => content?.Split('\n')[0];
}
