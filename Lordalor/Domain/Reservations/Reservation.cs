/*
 * One booking: its id, the resource and location booked, and its start and end times with offsets.
 */
using System;

namespace Lordalor.Domain.Reservations
{
    public class Reservation
    {
        public int Id { get; set; }
        public int ResourceId { get; set; }
        public int LocationId { get; set; }
        public DateTimeOffset StartTime { get; set; }
        public DateTimeOffset EndTime { get; set; }
    }
}
