/*
 * Supplies the current UTC time through an injectable interface instead of a static call.
 */
namespace NS.Core.TestsSupport;

public interface IDate
{
    DateTime UtcNow { get; }
}
