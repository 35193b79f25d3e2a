/*
 * Contract for listing, booking and cancelling reservations, and for the dates and free hours
 * offered; only GetAvailableDates returns without a task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lordalor.Infrastructure.Ranges;

namespace Lordalor.Domain.Reservations
{
    public interface IReservationsService
    {
        Task<List<Reservation>> GetMyReservations();
        IEnumerable<DateTimeOffset> GetAvailableDates(int resourceId);
        Task<List<ResourceAvailableHours>> GetAvailableHoursByLocationId(int locationId, DateTimeOffset date);
        Task<Reservation> Reserve(int resourceId, Range<DateTimeOffset> range);
        Task Cancel(int id);
    }
}
