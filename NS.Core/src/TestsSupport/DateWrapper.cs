/*
 * Gives the IDate interface its real clock by returning the system UTC time.
 */
using System;

namespace NS.Core.TestsSupport
{
    public sealed class DateWrapper : IDate
    {
        public DateTime UtcNow { get => DateTime.UtcNow; }
    }
}
