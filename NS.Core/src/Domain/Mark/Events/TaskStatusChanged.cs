/*
 * Declares TaskStatusChanged as an internal class with no members.
 */
namespace NS.Core.Domain.Mark.Events
{
    internal class TaskStatusChanged
    {
    }
}
