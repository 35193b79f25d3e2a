using System;
using Lordalor.Infrastructure;
using Lordalor.Domain.Resources;
using Lordalor.Domain.Reservations;
using Lordalor.Domain.Locations;
using System.Net.Http;

namespace Lordalor.Pages.Reservations {
	public class ReservationVm {
		private readonly Reservation _reservation;

		public string Location { get; set; }
		public string Resource { get; set; }

		/// <summary>
		/// Id has no setter, so it always comes from the wrapped reservation.
		/// </summary>
		public int Id => _reservation.Id;


		public DateTimeOffset StartTime {
			get => _reservation.StartTime;
			set => _reservation.StartTime = value;
		}

		public DateTimeOffset EndTime {
			get => _reservation.EndTime;
			set => _reservation.EndTime = value;
		}

		public ReservationVm(Reservation reservation, Location location, Resource resource, ITimeZoneService timeZoneService) {
			_reservation = reservation;
			// With no location start and end keep their incoming offsets, and Location stays null.
			if (location != null) {
				var timeZoneInfo = timeZoneService.GetById(location.TimeZone);
				// Changes the wrapped Reservation itself, not a copy, so every other holder of
				// that object sees the converted times. Start and end are both converted, so the
				// range stays in the location's time.
				reservation.StartTime = TimeZoneInfo.ConvertTime( reservation.StartTime, timeZoneInfo);
				reservation.EndTime = TimeZoneInfo.ConvertTime( reservation.EndTime, timeZoneInfo);
			}

			Location = location?.Name;
			Resource = resource?.Name;
		}
	}
}
