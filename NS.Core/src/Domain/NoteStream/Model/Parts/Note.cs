using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace NS.Core.Domain.NoteStream.Model.Parts
{
    public class Note
    {
        public Guid ID { get; set; }

        [Required]
        public string NoteType { get; set; }

        public string Content { get; set; }

        public GeoCoordinates GeoCoordinates { get; set; }

        public IList<FileAttachment> FileAttachments { get; set; }

        /// <summary>
        /// Determines whether the note should be visible in the front end.
        /// This field is useful for internal housekeeping in the back office
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// Comma-separated string which can be used to assign tags to the note, for better filtering.
        /// </summary>
        public string TagsCSV { get; set; }

        public DateTime DateCreated { get; set; }

        [Required]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Defaults to empty so notes saved without a subject never carry null.
        /// </summary>
        public string Subject { get; set; } = "";

        public Note()
        {
            // Starts as an empty list so attachment events can add to it without a null check.
            FileAttachments = new List<FileAttachment>();
        }
    }
}
