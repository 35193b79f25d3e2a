using System;
using System.Collections.Generic;
using Lordalor.Infrastructure.Ranges;

namespace Lordalor.Domain.Reservations
{
    /// <summary>The free ranges of one resource on one date.</summary>
    public class ResourceAvailableHours
    {
        public int ResourceId { get; set; }
        public List<Range<DateTimeOffset>> AvailableHours { get; set; } = new List<Range<DateTimeOffset>>();
    }
}
