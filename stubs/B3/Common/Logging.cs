// Stand-in for the B3 framework (the maker's logging, which no registry serves): the logger
// interfaces and a logger that writes to the console.
using B3.Common.Logging;

namespace B3.Common.Logging
{
    public sealed class LogMetaData
    {
        public static LogMetaData None { get; } = new LogMetaData();
        public string TenantCode { get; private init; }
        public string Context { get; private init; }

        public static LogMetaData Create(string tenantCode, string context = null)
            => new LogMetaData { TenantCode = tenantCode, Context = context };

        public override string ToString() => $"tenant '{TenantCode}'{(Context == null ? "" : $", {Context}")}";
    }

    public interface IEventLogger
    {
        void AddToErrorLog(Exception exception, LogMetaData metaData = null);
        void AddToErrorLog(Exception exception, IDictionary<string, object> context, LogMetaData metaData);
        void AddToErrorLog(Exception exception, string detail, LogMetaData metaData);
        void AddWarningToErrorLog(string warning, LogMetaData metaData);
    }

    public interface IErrorLogger : IEventLogger { }
}

namespace B3.Common.SimpleLogging.Console
{
    public sealed class ConsoleEventLogger : IErrorLogger
    {
        public void AddToErrorLog(Exception exception, LogMetaData metaData = null)
            => Write("ERROR", $"{exception.GetType().Name}: {exception.Message}", metaData);

        public void AddToErrorLog(Exception exception, IDictionary<string, object> context, LogMetaData metaData)
            => Write("ERROR", $"{exception.GetType().Name}: {exception.Message} [{string.Join(", ", context?.Select(q => $"{q.Key}={q.Value}") ?? [])}]", metaData);

        public void AddToErrorLog(Exception exception, string detail, LogMetaData metaData)
            => Write("ERROR", $"{exception.GetType().Name}: {exception.Message} {detail}", metaData);

        public void AddWarningToErrorLog(string warning, LogMetaData metaData) => Write("WARN", warning, metaData);

        private static void Write(string level, string text, LogMetaData metaData)
            => System.Console.Error.WriteLine($"{DateTime.UtcNow:O} {level} ({metaData ?? LogMetaData.None}) {text}");
    }
}
