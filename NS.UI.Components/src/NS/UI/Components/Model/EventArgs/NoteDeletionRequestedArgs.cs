/*
 * Carries the timeline note whose deletion was requested, plus a settable CancelDeletion flag.
 */
using NS.UI.Components.Model;

namespace NS.UI.Components.Model.EventArgs
{
    public sealed class NoteDeletionRequestedArgs
    {
        public NoteDeletionRequestedArgs(NoteOnTimeline note)
        {
            Note = note;
        }

        public NoteOnTimeline Note { get; }
        public bool CancelDeletion { get; set; }
    }
}
