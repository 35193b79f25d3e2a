/*
 * Calls the club's reservation endpoints on the injected HttpClient for the member given at
 * construction, escaping that member's user_id into each member-specific query. Each request ends
 * in ReadJson, so a non-success status becomes an exception with the server's text. Available
 * dates are computed locally, without any request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Lordalor.Data;
using Lordalor.Domain.Reservations;
using Lordalor.Infrastructure.Ranges;
using Lordalor.Json;

namespace Lordalor.Services
{
    /// <summary>
    /// The signed-in member's bookings at the club.
    /// </summary>
    public class ReservationsService : IReservationsService
    {
        private readonly HttpClient _client;
        /// <summary>
        /// Captured once: if the stored member changes later, this service keeps using the old id.
        /// </summary>
        private readonly tblUser _user;

        public ReservationsService(HttpClient client, tblUser user)
        {
            _client = client;
            _user = user;
        }

        public Task<List<Reservation>> GetMyReservations()
        {
            return _client.GetAsync(Constants.API_MyReservations + "user_id=" + Uri.EscapeDataString(_user.user_id))
                .ReadJson<List<Reservation>>();
        }

        /// <summary>Today and the six days after it.</summary>
        public IEnumerable<DateTimeOffset> GetAvailableDates(int resourceId)
        {
            // Ignores resourceId. It yields seven local midnights, from today to six days on, each
            // with the local offset in force on that date.
            return Enumerable.Range(0, 7).Select(day => new DateTimeOffset(DateTime.Today.AddDays(day)));
        }

        public Task<List<ResourceAvailableHours>> GetAvailableHoursByLocationId(int locationId, DateTimeOffset date)
        {
            // The date is sent as it reads in its own offset, with no conversion to UTC.
            return _client.GetAsync(Constants.API_AvailableHours + "location_id=" + locationId + "&date=" + date.ToString("yyyy-MM-dd"))
                .ReadJson<List<ResourceAvailableHours>>();
        }

        public Task<Reservation> Reserve(int resourceId, Range<DateTimeOffset> range)
        {
            // The round-trip "o" format keeps the offset; escaping turns its '+' and ':' into %2B
            // and %3A, so '+' is not read as a space.
            var query = "user_id=" + Uri.EscapeDataString(_user.user_id) + "&resource_id=" + resourceId
                + "&start=" + Uri.EscapeDataString(range.Min.ToString("o")) + "&end=" + Uri.EscapeDataString(range.Max.ToString("o"));
            return _client.PostAsync(Constants.API_Reserve + query, null).ReadJson<Reservation>();
        }

        public Task Cancel(int id)
        {
            // ReadJson<object> serves only to check the status; the parsed body is not returned to
            // the caller.
            return _client.PostAsync(Constants.API_CancelReservation + "user_id=" + Uri.EscapeDataString(_user.user_id) + "&id=" + id, null)
                .ReadJson<object>();
        }
    }
}
