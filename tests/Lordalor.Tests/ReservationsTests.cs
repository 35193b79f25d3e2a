/*
 * Booking tests against the club server: listing the locations, picking a centre, date and hour,
 * reserving, listing and cancelling. Server data is changed between steps to force a taken slot or
 * a missing reservation. NineTomorrow reads the slot straight from the server data, so assertions
 * compare against the same start time the app booked.
 */
using System;
using System.Linq;
using Lordalor.Server;
using Xunit;

namespace Lordalor.Tests
{
	public class ReservationsTests : PhoneTest
	{
		string Reservations()
		{
			Start();
			SignIn("ana@lordalor.test", "ana123");
			return Tap("Navigation.locations0.png");
		}

		/// <summary>Lordalor Centro chosen from the list, tomorrow and 09:00 picked.</summary>
		string CentroTomorrowAtNine(string locations)
		{
			// The leading space in " list" keeps N off other names that contain "list"; ".0" taps
			// the first row, Lordalor Centro.
			var screen = Do($"tap {N(locations, " list")}.0");
			Do($"pick {N(screen, "Pick a date")} 1");
			// Opening hours at Centro run from 07:00 (the yoga room) to 22:00: index 2 is 09:00.
			return Do($"pick {N(screen, "Pick a time")} 2");
		}

		/// <summary>
		/// Slots are hourly from the resource's opening hour, so 9 minus Opens gives the 09:00
		/// slot. For example, a resource opening at 7 gives index 2.
		/// </summary>
		static Server.Range NineTomorrow(int resourceId)
		{
			var resource = ClubServer.Data.resources.Single(r => r.Id == resourceId);
			return ClubServer.Data.Slots(resource, DateTime.Today.AddDays(1)).ElementAt(9 - resource.Opens);
		}

		[Fact]
		public void Booking_flow_reserves_lists_cancels_and_goes_back_to_the_locations()
		{
			var locations = Reservations();
			Assert.Contains("pin Lordalor Centro", locations);
			Assert.Contains("pin Lordalor Playa", locations);
			var byPin = Do($"tap {N(locations, " map")}.1");
			Assert.Contains("[0: Padel, 1: All]", byPin);
			var screen = CentroTomorrowAtNine(Do($"tap {N(byPin, "Back")}"));
			Assert.Contains("Court 1", screen);
			Assert.Contains("Yoga room", screen);
			screen = Do($"pick {N(screen, "Filter by category")} 1");
			Assert.DoesNotContain("Court 1", screen);
			Assert.Contains("Yoga room will be booked", Tap("Reserve"));
			Assert.Contains("Yoga room was booked successfully", Do("OK"));

			screen = Do("OK");
			Assert.Contains("Yoga room |  @  | Lordalor Centro", screen);
			// Exactly one booking exists, for resource 3 (the yoga room) at tomorrow's 09:00.
			Assert.Single(ClubServer.Data.reservations, r => r.ResourceId == 3 && r.StartTime == NineTomorrow(3).Min);
			var booked = ClubServer.Data.reservations.Single();
			// The booking is removed on the server before Cancel, so the server's refusal is
			// shown; it is then put back for a real cancel.
			ClubServer.Data.reservations.Clear();
			Tap("Cancel");
			Assert.Contains("alert \"Error\": No such reservation", Do("OK"));
			Do("OK");
			ClubServer.Data.reservations.Add(booked);
			Assert.Contains("Are you sure you want to cancel?", Tap("Cancel"));
			Do("OK");
			Assert.Empty(ClubServer.Data.reservations);

			Assert.Contains("button \"Back\"", Tap("Reserve"));
			Assert.Contains("pin Lordalor Centro", Tap("Back"));
			Assert.StartsWith("== NewsFeedPage", Tap("sample-host.example"));
		}

		[Fact]
		public void Free_hours_leave_out_what_is_booked()
		{
			var nine = NineTomorrow(1);
			// Court 1 is booked on the server before the app asks for free hours, so only Court 2
			// is offered.
			ClubServer.Data.Reserve("2", 1, nine.Min, nine.Max);

			var screen = CentroTomorrowAtNine(Reservations());
			Assert.DoesNotContain("Court 1", screen);
			Assert.Contains("Court 2", screen);
		}

		[Fact]
		public void A_slot_taken_meanwhile_is_refused_with_the_servers_message()
		{
			CentroTomorrowAtNine(Reservations());
			var nine = NineTomorrow(1);
			// Here the slot is taken after the screen listed Court 1, so the booking is refused by
			// the server's own check and no reservation list ("Manage (") appears.
			ClubServer.Data.Reserve("2", 1, nine.Min, nine.Max);

			Tap("Reserve");
			Assert.Contains("alert \"Error\": Court 1 is already booked at that hour", Do("OK"));
			Assert.DoesNotContain("Manage (", Do("OK"));
			Assert.Single(ClubServer.Data.reservations);
		}
	}
}
