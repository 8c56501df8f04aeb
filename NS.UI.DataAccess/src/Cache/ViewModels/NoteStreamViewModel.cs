/*
 * Cached read model of a note stream. The constructor starts Notes as an empty list, so write
 * handlers can add to it straight away.
 */
using NS.Core.Domain.NoteStream.Model.Parts;
using B3.Data.Core;

namespace NS.UI.DataAccess.Cache.ViewModels;

    public sealed class NoteStreamViewModel : PersistableEntity
    {
        public List<Note> Notes { get; set; }

        public NoteStreamViewModel()
        {
            Notes = new List<Note>();
        }
    }
