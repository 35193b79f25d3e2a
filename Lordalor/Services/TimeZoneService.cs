/*
 * Resolves an id through the system time zone database; an unknown id throws
 * TimeZoneNotFoundException.
 */
using System;
using Lordalor.Infrastructure;

namespace Lordalor.Services
{
    public class TimeZoneService : ITimeZoneService
    {
        public TimeZoneInfo GetById(string id)
        {
            return TimeZoneInfo.FindSystemTimeZoneById(id);
        }
    }
}
