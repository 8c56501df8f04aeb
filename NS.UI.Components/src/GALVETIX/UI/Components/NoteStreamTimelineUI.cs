/*
 * Renders a vertical timeline of notes grouped under DateTime keys, building the render tree by
 * hand instead of from markup. The month of each group key picks a colour for the note's border,
 * line and circle, and the first visible note of a group carries the year and month label. Each
 * visible note becomes a NoteCardView whose top slot holds a collapse toggle and whose bottom slot
 * holds a hide confirmation. The component itself changes only Collapsed; hide, edit and confirm
 * actions go to the parent through callbacks, and the confirmation flags are read back from each
 * NoteOnTimeline on the next render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using GALVETIX.UI.Components.Model;
using NS.UI.Components;

namespace GALVETIX.UI.Components;

public class NoteStreamTimelineUI : ComponentBase
{
    #pragma warning disable 1591
    [Parameter]
    public bool IsLoadingEvents { get; set; }

    [Parameter]
    public string? NoEventsText { get; set; }

    /// <summary>
    /// Defaults to true, so each card hides its subject unless the parent passes false.
    /// </summary>
    [Parameter]
    public bool IsSubjectHidden { get; set; } = true;


    [Parameter]
    public bool AreDetailsHidden { get; set; }


    [Parameter]
    public bool ShowTimeOfDay { get; set; }

    [Parameter]
    public int? MaxEventsCount { get; set; }

    /// <summary>
    /// Each group's Key supplies the label and the colour, and its notes render in enumeration
    /// order. The default empty list leads to the NoEventsText message.
    /// </summary>
    [Parameter]
    public List<IGrouping<DateTime, NoteOnTimeline>> GroupedNotes { get; set; } = new();

    [Parameter]
    public int CollapseEventsAfterThisMany { get; set; }

    /// <summary>
    /// When false, each card gets a default EventCallback with no delegate instead of the hide
    /// handler.
    /// </summary>
    [Parameter]
    public bool CanDeleteNotes { get; set; } = true;

    /// <summary>
    /// Invoked with the wrapping NoteOnTimeline, not the inner Note, so the parent can change that
    /// note's view flags.
    /// </summary>
    [Parameter]
    public EventCallback<NoteOnTimeline> HideEventRequested { get; set; }

    /// <summary>
    /// This callback and ConfirmHideEventRequested are raised by the Cancel and the Yes, Hide It
    /// buttons, which exist only while the note's IsHideConfirmationVisible is true.
    /// </summary>
    [Parameter]
    public EventCallback<NoteOnTimeline> CancelHideEventRequested { get; set; }

    [Parameter]
    public EventCallback<NoteOnTimeline> ConfirmHideEventRequested { get; set; }

    [Parameter]
    public bool ShowEditEventButtonOnEachNote { get; set; }

    /// <summary>
    /// Passed to every card whatever ShowEditEventButtonOnEachNote is; that flag goes to the card
    /// separately.
    /// </summary>
    [Parameter]
    public EventCallback<NoteOnTimeline> EditEventRequested { get; set; }

    #pragma warning restore 1591

    /// <summary>
    /// Added as an attribute without a value to every element built here. The same value is also
    /// written inside each markup string, so a change must be made in both places.
    /// </summary>
    private const string ScopeAttribute = "b-sriigz5fnt";

    /// <summary>
    /// Shared by the loading indicator and the confirm button.
    /// </summary>
    private const string SpinnerMarkup = "<i class=\"fas fa-circle-notch fa-spin\" b-sriigz5fnt></i>";

    /// <summary>
    /// Shown on the toggle while the note is collapsed; CollapseIconMarkup is shown while it is
    /// expanded.
    /// </summary>
    private const string ExpandIconMarkup = "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 512 512\" class=\"icon-timeline\" aria-hidden=\"true\" focusable=\"false\" width=\"12\" b-sriigz5fnt><path d=\"M233.4 406.6c12.5 12.5 32.8 12.5 45.3 0l192-192c12.5-12.5 12.5-32.8 0-45.3s-32.8-12.5-45.3 0L256 338.7 86.6 169.4c-12.5-12.5-32.8-12.5-45.3 0s-12.5 32.8 0 45.3l192 192z\" b-sriigz5fnt></path></svg>";

    private const string CollapseIconMarkup = "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 512 512\" class=\"icon-timeline\" aria-hidden=\"true\" focusable=\"false\" width=\"12\" b-sriigz5fnt><path d=\"M233.4 105.4c12.5-12.5 32.8-12.5 45.3 0l192 192c12.5 12.5 12.5 32.8 0 45.3s-32.8 12.5-45.3 0L256 173.3 86.6 342.6c-12.5 12.5-32.8 12.5-45.3 0s-12.5-32.8 0-45.3l192-192z\" b-sriigz5fnt></path></svg>";

    /// <summary>
    /// True as soon as one group exists, even if every note in it is hidden, and then the no-events
    /// text is not shown.
    /// </summary>
    private bool hasNotes
    {
        get { return GroupedNotes.Count > 0; }
    }

    /// <summary>
    /// Twelve colours indexed by month minus one: a group whose key falls in March (Month 3) uses
    /// index 2, #029c51.
    /// </summary>
    private string[] _monthsColors = new[]
    {
        "#017bbb",
        "#0099d3",
        "#029c51",
        "#74ae36",
        "#abc71a",
        "#e9aa12",
        "#ea870f",
        "#e93510",
        "#e02a52",
        "#b4357b",
        "#6e3f98",
        "#454098"
    };

    /// <summary>
    /// Sequence numbers belong to source positions, not to items, so every note reuses 8 to 99. The
    /// diff relies on each number staying tied to one call site, so a new call needs its own unused
    /// number and existing numbers must not shift.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // While loading, only the indicator is emitted, not even the empty list.
        if (IsLoadingEvents)
        {
            builder.AddMarkupContent(0, "<div data-timeline-loading-indicator b-sriigz5fnt><span b-sriigz5fnt>" + SpinnerMarkup + " Loading</span></div>");
            return;
        }

        // The message is followed by the list, which still renders, but empty.
        if (!hasNotes)
        {
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "m-3 lead");
            builder.AddAttribute(3, ScopeAttribute);
            builder.AddContent(4, NoEventsText);
            builder.CloseElement();
        }

        builder.OpenElement(5, "ul");
        builder.AddAttribute(6, "class", "list-unstyled b3-events-timeline");
        builder.AddAttribute(7, ScopeAttribute);

        foreach (var group in GroupedNotes)
        {
            // Materialised once so the index can tell which visible note comes first in the group.
            var notesInGroup = group.ToList();
            // FindIndex returns -1 when every note is hidden; then every iteration reaches
            // continue and the group draws nothing.
            var firstVisibleIndex = notesInGroup.FindIndex(groupNote => !groupNote.IsHidden);

            for (int index = 0; index < notesInGroup.Count; index++)
            {
                var note = notesInGroup[index];
                // NoteOnTimeline.IsHidden removes the note from the tree entirely, unlike the
                // inner Note.IsHidden below, which keeps the element and hides it with CSS.
                if (note.IsHidden)
                {
                    continue;
                }

                // Taken from the group key, so all notes of a group share one colour: a December
                // key gives Month 12, index 11, #454098.
                var monthColor = _monthsColors[group.Key.Month - 1];

                builder.OpenElement(8, "li");
                builder.AddAttribute(9, "data-timeline-user-event");
                builder.AddAttribute(10, "class", "b-events-timeline__event d-flex");
                // For a visible January note this yields "border-color: #017bbb; ". An inner Note
                // with IsHidden set also gets display:none with !important, so it wins over the
                // display set by the d-flex class.
                builder.AddAttribute(11, "style", "border-color: " + monthColor + "; " + (note.Note.IsHidden ? "display:none!important" : ""));
                builder.AddAttribute(12, ScopeAttribute);

                builder.OpenElement(13, "span");
                builder.AddAttribute(14, "class", "b3-events-timeline__col1");
                builder.AddAttribute(15, ScopeAttribute);
                // The year and month label goes only on the first visible note of a group; the
                // other notes get just the spacer.
                if (index == firstVisibleIndex)
                {
                    builder.OpenElement(16, "span");
                    builder.AddAttribute(17, "data-timeline-user-event-yearmonth");
                    builder.AddAttribute(18, "class", "b3-events-timeline__group-date");
                    builder.AddAttribute(19, ScopeAttribute);

                    builder.OpenElement(20, "span");
                    builder.AddAttribute(21, "class", "b3-events-timeline__group-date-year");
                    builder.AddAttribute(22, ScopeAttribute);
                    builder.AddContent(23, group.Key.Year);
                    builder.CloseElement();

                    builder.AddMarkupContent(24, "<br b-sriigz5fnt>\n");

                    builder.OpenElement(25, "span");
                    builder.AddAttribute(26, "class", "b3-events-timeline__group-date-month");
                    builder.AddAttribute(27, ScopeAttribute);
                    // MMMM gives the full month name in the current culture.
                    builder.AddContent(28, group.Key.ToString("MMMM"));
                    builder.CloseElement();

                    builder.CloseElement();
                }
                // Written for every note, so the first column is never empty even without the
                // label.
                builder.AddMarkupContent(29, " &nbsp;\n");
                builder.CloseElement();

                builder.AddMarkupContent(30, "\n");

                builder.OpenElement(31, "span");
                builder.AddAttribute(32, "class", "b3-events-timeline__col2");
                builder.AddAttribute(33, ScopeAttribute);

                builder.OpenElement(34, "span");
                builder.AddAttribute(35, "class", "b3-events-timeline__line");
                builder.AddAttribute(36, "style", "border-color: " + monthColor);
                builder.AddAttribute(37, ScopeAttribute);
                builder.CloseElement();

                builder.AddMarkupContent(38, "\n");

                builder.OpenElement(39, "span");
                builder.AddAttribute(40, "class", "b3-events-timeline__circle");
                builder.AddAttribute(41, "style", "border-color: " + monthColor);
                builder.AddAttribute(42, ScopeAttribute);
                builder.OpenElement(43, "span");
                builder.AddAttribute(44, "class", "b3-events-timeline__circle-inner");
                builder.AddAttribute(45, "style", "background-color: " + monthColor);
                builder.AddAttribute(46, ScopeAttribute);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();

                builder.AddMarkupContent(47, "\n");

                builder.OpenElement(48, "span");
                builder.AddAttribute(49, "class", "flex-grow-1 b3-events-timeline__col3");
                builder.AddAttribute(50, ScopeAttribute);

                // note is declared inside the loop body, so each lambda here and below captures
                // its own note rather than the last one.
                EventCallback hideCallback = CanDeleteNotes
                    ? EventCallback.Factory.Create(this, async () => await HideEventRequested.InvokeAsync(note))
                    : default;

                builder.OpenComponent<NoteCardView>(51);
                builder.AddComponentParameter(52, "Note", note.Note);
                // Collapsed maps to IsCompact, so toggling changes how the card looks, not which
                // notes appear.
                builder.AddComponentParameter(53, "IsCompact", note.Collapsed);
                builder.AddComponentParameter(54, "IsSubjectHidden", IsSubjectHidden);
                builder.AddComponentParameter(55, "AreDetailsHidden", AreDetailsHidden);
                builder.AddComponentParameter(56, "ShowTimeOfDay", ShowTimeOfDay);
                builder.AddComponentParameter(57, "OnHideEventCallback", hideCallback);
                builder.AddComponentParameter(58, "ShowEditEventButton", ShowEditEventButtonOnEachNote);
                // The edit callback is built for every card, even when its button is not shown.
                builder.AddComponentParameter(59, "OnEditEventCallback", EventCallback.Factory.Create(this, async () => await EditEventRequested.InvokeAsync(note)));
                // The fragment runs when the card renders it and reads the note's Collapsed value
                // at that time.
                builder.AddAttribute(60, "TopPlaceholder", (RenderFragment)(topBuilder =>
                {
                    topBuilder.OpenElement(61, "button");
                    topBuilder.AddAttribute(62, "data-timeline-user-event-toggle-collapsed-state");
                    topBuilder.AddAttribute(63, "type", "button");
                    topBuilder.AddAttribute(64, "class", "bg-transparent border-0 text-muted b3-events-timeline__item-expander-btn");
                    topBuilder.AddAttribute(65, "style", "margin-right: 2px");
                    // ToggleCollapsedState flips the flag and re-renders, and no callback tells
                    // the parent.
                    topBuilder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleCollapsedState(note)));
                    topBuilder.AddAttribute(67, ScopeAttribute);

                    topBuilder.OpenElement(68, "span");
                    topBuilder.AddAttribute(69, ScopeAttribute);
                    // Sequences 70 and 71 sit in different branches, so the diff replaces the icon
                    // when the state changes.
                    if (note.Collapsed)
                    {
                        topBuilder.AddMarkupContent(70, ExpandIconMarkup);
                    }
                    else
                    {
                        topBuilder.AddMarkupContent(71, CollapseIconMarkup);
                    }
                    topBuilder.CloseElement();

                    topBuilder.CloseElement();
                }));
                builder.AddAttribute(72, "BottomPlaceholder", (RenderFragment)(bottomBuilder =>
                {
                    // Renders nothing unless the parent has set IsHideConfirmationVisible on this
                    // note.
                    if (!note.IsHideConfirmationVisible)
                    {
                        return;
                    }

                    bottomBuilder.OpenElement(73, "div");
                    bottomBuilder.AddAttribute(74, "class", "border-top p-3");
                    bottomBuilder.AddAttribute(75, ScopeAttribute);

                    bottomBuilder.OpenElement(76, "div");
                    bottomBuilder.AddAttribute(77, "class", "d-flex justify-content-end align-items-center");
                    bottomBuilder.AddAttribute(78, ScopeAttribute);
                    bottomBuilder.AddMarkupContent(79, "<span class=\"mr-4 me-4\" b-sriigz5fnt>Are you sure you want to hide this event?</span>\n");

                    bottomBuilder.OpenElement(80, "span");
                    bottomBuilder.AddAttribute(81, ScopeAttribute);

                    bottomBuilder.OpenElement(82, "button");
                    // When the bool is false, Blazor leaves out the disabled attribute; when it is
                    // true, both buttons lock while hiding is in progress.
                    bottomBuilder.AddAttribute(83, "disabled", note.IsEventHidingInProgress);
                    bottomBuilder.AddAttribute(84, "data-timeline-user-event-cancel-deletion-btn");
                    bottomBuilder.AddAttribute(85, "type", "button");
                    bottomBuilder.AddAttribute(86, "class", "btn btn-sm btn-outline-secondary");
                    bottomBuilder.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await CancelHideEventRequested.InvokeAsync(note)));
                    bottomBuilder.AddAttribute(88, ScopeAttribute);
                    bottomBuilder.AddContent(89, "Cancel");
                    bottomBuilder.CloseElement();

                    bottomBuilder.AddMarkupContent(90, "\n");

                    bottomBuilder.OpenElement(91, "button");
                    bottomBuilder.AddAttribute(92, "disabled", note.IsEventHidingInProgress);
                    bottomBuilder.AddAttribute(93, "data-timeline-user-event-confirm-deletion-btn");
                    bottomBuilder.AddAttribute(94, "type", "button");
                    bottomBuilder.AddAttribute(95, "class", "btn btn-sm btn-primary");
                    bottomBuilder.AddAttribute(96, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await ConfirmHideEventRequested.InvokeAsync(note)));
                    bottomBuilder.AddAttribute(97, ScopeAttribute);
                    // The spinner appears before the label only while hiding is in progress.
                    if (note.IsEventHidingInProgress)
                    {
                        bottomBuilder.AddMarkupContent(98, "<span b-sriigz5fnt>" + SpinnerMarkup + "</span>");
                    }
                    bottomBuilder.AddMarkupContent(99, " Yes, Hide It\n");
                    bottomBuilder.CloseElement();

                    // Closes the span, then the inner flex div and then the bordered div, matching
                    // the three elements opened above.
                    bottomBuilder.CloseElement();

                    bottomBuilder.CloseElement();

                    bottomBuilder.CloseElement();
                }));
                builder.CloseComponent();

                // Closes col3 and then the li. Each OpenElement in the loop needs its CloseElement
                // in this order.
                builder.CloseElement();

                builder.CloseElement();
            }
        }

        // Closes the list opened before the loop, in both the empty and the non-empty case.
        builder.CloseElement();
    }

    /// <summary>
    /// Changes the NoteOnTimeline object that the parent also holds, so the parent sees the new
    /// Collapsed value. StateHasChanged then re-renders the icon and the card's IsCompact.
    /// </summary>
    private void ToggleCollapsedState(NoteOnTimeline item)
    {
        item.Collapsed = !item.Collapsed;
        StateHasChanged();
    }
}
