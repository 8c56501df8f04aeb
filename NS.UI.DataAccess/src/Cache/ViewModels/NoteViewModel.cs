/*
 * Pairs a note with the ID of its note stream. It derives from Note, yet keeps the given note in
 * NoteData instead of copying its fields onto itself.
 */
using NS.Core.Domain.NoteStream.Model.Parts;

namespace NS.UI.DataAccess.Cache.ViewModels;

    public sealed class NoteViewModel : Note
    {
        public Guid NoteStreamID { get; set; }
        public Note NoteData { get; set; }

        public NoteViewModel(Note note, Guid noteStreamID)
        {
            NoteStreamID = noteStreamID;
            NoteData = note;
        }
    }
