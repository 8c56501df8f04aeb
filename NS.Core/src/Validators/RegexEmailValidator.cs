using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace NS.Core.Validators
{
    /// <summary>
    /// This is a syntax check only; it never verifies that the domain exists or accepts mail.
    /// </summary>
    public static class RegexEmailValidator
    {
        /// <summary>
        /// Returns true if <paramref name="email"/> is syntactically valid.
        /// <para>
        /// The domain part is first converted to its ASCII-compatible (Punycode) form,
        /// then the address is checked against a simple pattern. Both regex operations
        /// run with a timeout; a timeout counts as invalid.
        /// </para>
        /// </summary>
        public static bool IsValid(string email)
        {
            // Null, empty and whitespace-only input is rejected before any regex runs.
            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }

            // Recompose the host portion from its Unicode (e.g. Cyrillic/Japanese) form
            // into ASCII-compatible ("xn--...") Punycode, leaving the local part untouched.
            // If the domain can't be converted, the address is treated as invalid.
            try
            {
                email = Regex.Replace(
                        email,
                        "(@)(.+)$",
                        ConvertDomainToAscii,
                        RegexOptions.None,
                        TimeSpan.FromMilliseconds(200));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }

            // Matching runs on the rewritten string, so an internationalised domain is checked in
            // its ASCII form.
            try
            {
                return Regex.IsMatch(
                            email,
                            @"^[^@\s]+@[^@\s]+\.[^@\s]+$",
                            RegexOptions.IgnoreCase,
                            TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }

        /// <summary>Punycodes the domain part (the capture group after the <c>@</c>) of an email.</summary>
        internal static string ConvertDomainToAscii(Match match)
        {
            // The Idn class used to normalize the Unicode host into "xn--..." Punycode.
            var idn = new IdnMapping();

            // The domain capture group.
            string domainName = match.Groups[2].Value;

            // Unicode domain -> ASCII-compatible encoding (Punycode).
            domainName = idn.GetAscii(domainName);

            // Reassemble: '@' + punycoded domain.
            return match.Groups[1].Value + domainName;
        }
    }
}
