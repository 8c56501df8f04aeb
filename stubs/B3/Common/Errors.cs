// Stand-in for the B3 framework (the maker's error handling, which no registry serves): the
// exceptions the project throws and the check of an HTTP response that raises them.
using B3.Common.ErrorHandling.Exceptions;

namespace B3.Common.ErrorHandling.Exceptions
{
    /// <summary>An error whose message can be shown to the user, with a hint on what to do.</summary>
    public class SimpleFriendlyException : Exception
    {
        public string Resolution { get; }
        public IDictionary<string, object> ExceptionContext { get; }

        public SimpleFriendlyException(string message, string resolution, IDictionary<string, object> exceptionContext = null)
            : base(message)
        {
            Resolution = resolution;
            ExceptionContext = exceptionContext;
        }
    }

    /// <summary>A call to another service failed; the message says what could not be done and why.</summary>
    public class GeneralServiceException : Exception
    {
        public string Resolution { get; }
        public string DependencyName { get; }

        public GeneralServiceException(string message, string detail, string resolution, string dependencyName,
            IDictionary<string, object> exceptionContext)
            : base($"{message} {detail}".Trim())
        {
            Resolution = resolution;
            DependencyName = dependencyName;
        }

        public GeneralServiceException(HttpResponseMessage response, string actionDescription, string resolution)
            : this($"Could not {actionDescription}. Server returned {(int)response.StatusCode} {response.StatusCode}.",
                BufferedBody(response), resolution, response.RequestMessage?.RequestUri?.ToString(), null)
        {
        }

        /// <summary>The body when it is already buffered (HttpClient's default), else nothing.</summary>
        private static string BufferedBody(HttpResponseMessage response)
        {
            var read = response.Content?.ReadAsStringAsync();
            return read is { IsCompletedSuccessfully: true } ? read.Result : null;
        }
    }
}

namespace B3.Common.ErrorHandling
{
    public static class HttpResponseMessageExtensions
    {
        public static async Task EnsureSuccessStatusCodeOrThrowServiceException(this HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode) return;
            var body = response.Content == null ? null : await response.Content.ReadAsStringAsync();
            throw new GeneralServiceException(
                $"Could not complete {response.RequestMessage?.Method} {response.RequestMessage?.RequestUri}. Server returned {(int)response.StatusCode} {response.StatusCode}.",
                body, "Please try again.", response.RequestMessage?.RequestUri?.ToString(), null);
        }
    }
}
