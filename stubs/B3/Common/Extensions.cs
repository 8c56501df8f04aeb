// Stand-in for the B3 framework (the maker's extensions, which no registry serves): the string,
// JSON, URI, collection and exception helpers the project calls.
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace B3.Common.OtherExtensions;

public static class OtherExtensions
{
    public static string ToJson(this object value) => JsonConvert.SerializeObject(value);

    public static string RemoveAllWhitespace(this string value) => value == null ? null : Regex.Replace(value, @"\s+", "");

    /// <summary>Drops leading, trailing and repeated commas: ",a,,b," gives "a,b".</summary>
    public static string RemoveExtraneousCommas(this string value)
        => value == null ? null : Regex.Replace(value, ",{2,}", ",").Trim(',');

    public static string EnsureLastSlash(this string value) => value.EndsWith('/') ? value : value + "/";

    public static string EnsureNoLastSlash(this string value) => value.TrimEnd('/');

    public static Uri ToAbsoluteUri(this string value) => new Uri(value, UriKind.Absolute);

    public static bool IsNullOrEmpty<T>(this IEnumerable<T> items) => items == null || !items.Any();

    /// <summary>The message of the exception and of each inner exception, one per line.</summary>
    public static string GetAllMessages(this Exception exception)
    {
        var messages = new List<string>();
        for (var e = exception; e != null; e = e.InnerException) messages.Add(e.Message);
        return string.Join(Environment.NewLine, messages);
    }
}
