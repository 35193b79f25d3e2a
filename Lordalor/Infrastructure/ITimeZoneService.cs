/*
 * Contract for looking up a TimeZoneInfo by its id string.
 */
using System;

namespace Lordalor.Infrastructure
{
    public interface ITimeZoneService
    {
        TimeZoneInfo GetById(string id);
    }
}
