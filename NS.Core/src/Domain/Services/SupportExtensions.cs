/*
 * Converts a DateTime to the local time of a named system time zone, first bringing it to UTC.
 */
using System;

namespace NS.Core.Domain.Services
{
	public static class SupportExtensions
	{
		public static DateTime ToUsersLocalTime(this DateTime sourceDateTime, string timeZoneName)
		{
			var locationTimeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneName);
			// Unspecified values are taken as already UTC rather than as local time, so an
			// Unspecified 09:00 is treated as 09:00 UTC; Local values are converted.
			var fixedSourceDateTime = (sourceDateTime.Kind == DateTimeKind.Unspecified) ? DateTime.SpecifyKind(sourceDateTime, DateTimeKind.Utc) : sourceDateTime.ToUniversalTime();

			return TimeZoneInfo.ConvertTimeFromUtc(fixedSourceDateTime, locationTimeZone);
		}
	}
}
