using System.Text.RegularExpressions;

namespace NS.Core.Validators
{
    /// <summary>
    /// Validates US-style ten-digit phone numbers: optional parentheses around
    /// the area code, with an optional space, dot or dash separating the groups.
    /// </summary>
    public static class RegexPhoneValidator
    {
        /// <summary>
        /// Exactly ten digits, e.g. "(555) 123-4567" or "555.123.4567"; a "+1" prefix or an
        /// extension fails.
        /// </summary>
        public const string Pattern = @"^(\(?\d{3}\)?[-. ]?\d{3}[-. ]?\d{4})$";

        /// <summary>
        /// Null returns false rather than throwing.
        /// </summary>
        public static bool IsValid(string number)
            => number != null && Regex.IsMatch(number, Pattern);
    }
}
