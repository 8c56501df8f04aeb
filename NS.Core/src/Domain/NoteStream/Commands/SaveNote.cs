/*
 * Command to save one note; an existing note with the same ID is replaced.
 */
using B3.CQRS.Core.Base;
using NS.Core.Domain.NoteStream.Model.Parts;

namespace NS.Core.Domain.NoteStream.Commands
{
    public sealed class SaveNote : DomainCommand
    {
        public Note Note { get; set; }

        public SaveNote()
        {
        }
    }
}
