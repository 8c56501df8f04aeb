/*
 * Wraps a domain Note with timeline view state: collapsed, hide confirmation shown, hiding in
 * progress and hidden.
 */
using NS.Core.Domain.NoteStream.Model.Parts;

namespace GALVETIX.UI.Components.Model;

public class NoteOnTimeline
{
    public NoteOnTimeline(Note note)
    {
        Note = note;
    }

    public bool Collapsed { get; set; }
    public bool IsHideConfirmationVisible { get; set; }
    public bool IsEventHidingInProgress { get; set; }
    public bool IsHidden { get; set; }
    
    public Note Note { get; }
}
