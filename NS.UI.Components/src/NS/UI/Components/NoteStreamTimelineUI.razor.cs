/*
 * Code-behind for a timeline component that takes notes already grouped under DateTime keys,
 * display options and event callbacks as parameters. The only logic kept here is the hasNotes
 * check and toggling an item's collapsed state.
 */
#nullable disable
using Microsoft.AspNetCore.Components;
using NS.UI.Components.Model;
using NS.UI.Components.Model.EventArgs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NS.UI.Components
{
    public partial class NoteStreamTimelineUI
    {
        /// <summary>
        /// True once GroupedNotes holds at least one group; an empty list, which is the default,
        /// gives false.
        /// </summary>
        bool hasNotes => GroupedNotes.Count > 0;

        [Parameter]
        public bool IsLoadingEvents { get; set; }

        [Parameter]
        public string NoEventsText { get; set; }


        [Parameter]
        public bool AreDetailsHidden { get; set; }
        [Parameter]
        public bool IsSubjectHidden { get; set; } = true;
        [Parameter]
        public int? MaxEventsCount { get; set; }
        [Parameter]
        public int CollapseEventsAfterThisMany { get; set; }


        [Parameter]
        public List<IGrouping<DateTime, NoteOnTimeline>> GroupedNotes { get; set; } = new List<IGrouping<DateTime, NoteOnTimeline>>();


        /// <summary>
        /// Twelve fixed hex color strings, held in order.
        /// </summary>
        readonly string[] _monthsColors = new string[]
        {
            "#017bbb", "#0099d3", "#029c51", "#74ae36", "#abc71a", "#e9aa12", "#ea870f", "#e93510", "#e02a52", "#b4357b", "#6e3f98",
            "#454098"
        };


        [Parameter]
        public EventCallback<NoteOnTimeline> HideEventRequested { get; set; }

        [Parameter]
        public EventCallback<NoteOnTimeline> CancelHideEventRequested { get; set; }

        [Parameter]
        public EventCallback<NoteOnTimeline> ConfirmHideEventRequested { get; set; }
        [Parameter]
        public bool ShowEditEventButtonOnEachNote { get; set; }
        [Parameter]
        public EventCallback<NoteOnTimeline> EditEventRequested { get; set; }

        /// <summary>
        /// Flips the item's own Collapsed flag, then calls StateHasChanged so the component
        /// re-renders with the new state.
        /// </summary>
        void ToggleCollapsedState(NoteOnTimeline item)
        {
            item.Collapsed = !item.Collapsed;
            StateHasChanged();
        }
    }
}
