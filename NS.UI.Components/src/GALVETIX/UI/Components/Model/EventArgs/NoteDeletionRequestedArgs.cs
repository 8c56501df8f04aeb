/*
 * Carries the note whose deletion was requested, with a settable CancelDeletion flag.
 */
namespace GALVETIX.UI.Components.Model.EventArgs;

public sealed class NoteDeletionRequestedArgs
{
    public NoteDeletionRequestedArgs(NoteOnTimeline note)
    {
        Note = note;
    }

    public NoteOnTimeline Note { get; }

    public bool CancelDeletion { get; set; }
}
