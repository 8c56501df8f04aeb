/*
 * Wraps a domain Note with per-item display state for the timeline: collapsed, hide confirmation
 * visible, hiding in progress and hidden flags, all starting false.
 */
using NS.Core.Domain.NoteStream.Model.Parts;

namespace NS.UI.Components.Model
{
    public class NoteOnTimeline
    {
        public NoteOnTimeline(Note note)
        {
            Note = note;
        }

        public bool Collapsed { get; set; }
        public bool IsHideConfirmationVisible { get; set; } = false;
        public bool IsEventHidingInProgress { get; set; } = false;
        public bool IsHidden { get; set; } = false;

        public Note Note { get; }
    }
}
